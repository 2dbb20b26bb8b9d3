using UnityEngine;
using System.Collections.Generic;
using System;

//0----------------------------------------------------
public class stCharacterInfo  {
	//-------------------------------------->
	// 플레이어 캐릭터 정보
	//-------------------------------->
	public enum e_Gender // 캐릭터 종류
	{
		/// <summary>
		/// Gender values are 1 for male and 2 for female, which matches the field comment on
		/// eGender.
		/// </summary>
		none = 0,
		male,//남자
		female,//여자
	}

	public enum e_ChargeType // 차지 타입
	{
		none = 0,
		one,//일반적인 CHARGE
		total,//연속적인 CHARGE
	}

	/// <summary>
	/// Characters are identified by their enum position, starting at lucy = 0; new characters must
	/// go at the end so existing values keep their numbers.
	/// </summary>
	public enum e_Character
	{
		lucy= 0,//루시 
		crow,//크로우
		freyja,//프레이아
		jcob,//젭크
		slimemong,//슬라임몽
		irene,//이레네
		huma,//휴마
		pica,//피카
		xiao,//샤오
		shura,//수라
		jin,//징
		dubhe,//두베
		merak,//메라크
		fekda,//페그다
		alcarid,//알카이드
		megrez,//메그레즈
		aliots,//알리오스
		mizar,//미자르
		gang,//강가
		dami,//다미
		jaina,//제이나
		sera,//세라
		slimemong_flower,//슬라임몽(꽃)
		slimemong_fun,//슬라임몽(장난감)
		slimemong_angry,//슬라임몽(화남)
		slimemong_agent,//슬라임몽(요원)
		irene_korea,//이레네(한복 : 꽃)
		mike,//마이크
		engi,//엔지
		mari,//마리
		kayla,//카일라
		violet,//바이올렛
		candy,//캔디
		cherry,//체리
		ginger,//진저
		boltz,
	}
	public e_Character eCharacter;//캐릭터명
	public int iIndex;//index
	public int iOrder;//정렬 순서 : 0부터 시작
	public string strName;//캐릭터명
	public stCardInfo.e_AttackType eAttackType;//캐릭터 공격 타입
	public e_Gender eGender;//성별 : 1 남자, 2 여자
	public stCardInfo.e_AttackType eUIType;//유아이 타입
	public int iButtonSkill;//배운스킬중 버튼에 표시할것
	public Dictionary<int, stSkin> dicSkin;//스킨리스트 dicSkin<스킨인덱스, 스킨정보>
	public bool bActive;
	public int iCharacterItem;
	public int iCharacterPart;
	public int iLuckyItem1;
	public int iLuckyItem2;

	
	//연속 공격 시간 체크
	public float fAttackAfterDelay;//공격후 경직
	/// <summary>
	/// Per-slot decision times are read only through the getters below, which tolerate a null or a
	/// short list.
	/// </summary>
	public List<float> lstAttackStartDecisionTime;
	public List<float> lstAttackEndDecisionTime;

	public string strIcon;//스킬 아이콘 or 프로필 (dds)
	public string strIMapcon;//지도상에서 보일떄 마크 (썸네일)
	//스킬 배우는 UI 개편하면서 스킬 셋들을 지우고 아래 리스트로 만들었다.
	//클라에서 get전용으로만 사용합니다.
	public List<int> lstSkillActive;//배울수 있는 스킬
	public Dictionary<short, stStatus> dicStatus;//dicStatus [레벨, 능력치정보]

	//*2016-10-06 : 캐릭터 종류에 따라 3D캐릭터의 크기를 조절할 수 있는 기능
	//---------------------------------------------------------------------------------------------------
	public int iCodeName;
	public float fScale;//characterPlayer_-_초기값으로 인스펙터상의 값을 사용하지만 클래스 변수를 넣어주었음
	public float fShadowScale;//캐릭터 자체의 그림자 크기
	public byte btMinimunRank = 0;//미니멈! 랭크 표시
	//---------------------------------------------------------------------------------------------------

	//*2016-11-14 : 공격한방에 돌진하는 기능 추가, 2016-11-21 전사캐릭터에서만 사용하기로
	public bool bDashAttack = false;
	/// <summary>
	/// Hidden like the card fields: it starts at the offset, so fDashRange reads 0 until it is set.
	/// </summary>
	private float m_fDashRange = CDefine.ANTI_CHEAT_F;
	//---------------------------------------------------------------------------------------------------

	// *2017-01-11 : 일반공격 콤보 카운트 :
	//---------------------------------------------------------------------------------------------------
	private byte m_btComboCount = CDefine.ANTI_CHEAT_BT;//몇번 공격하면 콤보인지에 대한 카운트
	//---------------------------------------------------------------------------------------------------

	//*2017-03-30 : 차지 스킬 추가
	public e_ChargeType eChargeType = e_ChargeType.none;//차지 타입
	private byte m_btChargeMax = CDefine.ANTI_CHEAT_BT;//차지할 수 있는 맥스 수치
	private float m_fChargeCoolTime = CDefine.ANTI_CHEAT_F;//차지 쿨타임
	//---------------------------------------------------------------------------------------------------

	//근딜일때 미사일 인덱스
	private int m_iMissileIndex = CDefine.ANTI_CHEAT_I;//미사일 index
	//---------------------------------------------------------------------------------------------------
	// 2016-12-20 : 징
	private int m_iMissileIndex2 = CDefine.ANTI_CHEAT_I;//미사일 index
	//---------------------------------------------------------------------------------------------------

	//ANTI CHEAT
	public float fDashRange
	{
		get{ return m_fDashRange - CDefine.ANTI_CHEAT_F; }
		set{ m_fDashRange = value + CDefine.ANTI_CHEAT_F; }
	}
	public byte btComboCount
	{
		get{ return (byte)(m_btComboCount - CDefine.ANTI_CHEAT_BT); }
		set{ m_btComboCount = (byte)(value + CDefine.ANTI_CHEAT_BT); }
	}
	public byte btChargeMax
	{
		get{ return (byte)(m_btChargeMax - CDefine.ANTI_CHEAT_BT); }
		set{ m_btChargeMax = (byte)(value + CDefine.ANTI_CHEAT_BT); }
	}
	public float fChargeCoolTime
	{
		get{ return m_fChargeCoolTime - CDefine.ANTI_CHEAT_F; }
		set{ m_fChargeCoolTime = value + CDefine.ANTI_CHEAT_F; }
	}
	public int iMissileIndex
	{
		get{ return m_iMissileIndex - CDefine.ANTI_CHEAT_I; }
		set{ m_iMissileIndex = value + CDefine.ANTI_CHEAT_I; }
	}
	public int iMissileIndex2
	{
		get{ return m_iMissileIndex2 - CDefine.ANTI_CHEAT_I; }
		set{ m_iMissileIndex2 = value + CDefine.ANTI_CHEAT_I; }
	}

	//*생성자
	public stCharacterInfo()
	{
	}

	/// <summary>
	/// Returns 0 when the list is null or the slot lies past its end, so a missing entry behaves
	/// like a disabled window. A negative slot is not guarded and makes the list index throw.
	/// </summary>
	public float GetAttackStartDecisionTime(int iSlot)
	{
		if( lstAttackStartDecisionTime == null )
			return 0;

		if( iSlot < lstAttackStartDecisionTime.Count )
		{
			return lstAttackStartDecisionTime[iSlot];
		}
		return 0;
	}

	/// <summary>
	/// Same fallback as the start time: a null list or a slot past the end gives 0, and a negative
	/// slot throws.
	/// </summary>
	public float GetAttackEndDecisionTime(int iSlot)
	{
		if( lstAttackEndDecisionTime == null )
			return 0;

		if( iSlot < lstAttackEndDecisionTime.Count )
		{
			return lstAttackEndDecisionTime[iSlot];
		}
		return 0;
	}
}
