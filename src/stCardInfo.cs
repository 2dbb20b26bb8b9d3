using UnityEngine;
using System.Collections.Generic;
using System;

//0----------------------------------------------------
public class stCardInfo {
	/// <summary>
	/// Type values are stored as ints and compared by number, so members must keep their order;
	/// reordering or inserting one shifts every later value.
	/// </summary>
	public enum e_Type : int
	{
		monster = 0,
		mercenary,//용병
		Object,//나무, 풀숲, 집, 다리 등등등...
	}
	/// <summary>
	/// none is 0, so a card that is never assigned an attack type reads as none.
	/// </summary>
	public enum e_AttackType : int
	{	
		none = 0,
		melee,//- 근접
		range,//- 원거리
		mage,//- 마법
	}
	public enum e_AttackAI : int
	{
		normal = 0,//- 현재 위치에서 공격
		move,//- 이동
		range,//- 원거리
	}

	/// <summary>
	/// normal has the implicit value 0, so an unassigned grade is normal.
	/// </summary>
	public enum e_Grade : int
	{		
		normal,//- 일반 
		boss,//- 보스
		boss_hp,//- 보스 + 체력바사용
	}
	/// <summary>
	/// Used both for what a card is (eObType) and what it may hit (eObAttackType); all is a
	/// separate value, not a bit mask, so it cannot be combined with the others.
	/// </summary>
	public enum e_ObType : int
	{
		none = 0,//해당 없음
		monster,//몬스터
		player,//플레이어
		Object,//오브젝트
		all,//총합적인 타입

	}
	public enum e_Obstacle : int
	{//장애물에 대한 대처 방식
		byPass = 0,//- 우회
		attack,//- 공격
		jump,//- 점프해서 장애물을 건너뛰거나, 장애물을 뛰어넘음, 구름타고 이동 등등
		pass,//- 장애물을 무시, 부딛히지 않고 통과할 수 있음, 대미지를 받지 않음
	}
	//대상이 색깔이 존재할때 해당 아이템같은로 잡을 수 있을지에 대한 타입
	public enum e_Color : int
	{
		none = 0,//해당 없음 : 이 캐릭터 이외에는 잡을 수 없음
		gray,//회색 : 숫자가 많이 부족
		black,//검은색 : 숫자가 조금 부족
		white,//흰색 : 숫자 충분함, 통과 할 수 있음
	}
	//QTE 추가
	public enum e_QTE : int
	{
		none = 0,//해당 없음 : 이 캐릭터 이외에는 잡을 수 없음
		
		upCastleAttackPlayer = 1001,//성벽에서 플래이어 공격 몹
	}

	//ex 여우의 경우 붙는 모션 1초 (팔에 붙어 있는 여우 포함)
	//ex 박쥐의 경우 붙는 모션 0.36초
	//fHittedMotionSpeed는 라인전 중일때 공격 빈도가 잦을때 몬스터가 행동을 하지 못해 허공을 보며 경직에 빠진는것을 방지하기 위해 모션 빠르기 조절하는 용도입니다.
	public int iIndex;//index
	public bool bCharacter;//Character인지 구분
	public int iCharacterIndex;//character index
	public int iSkillSet;
	public int iMonster;//몬스터 index : 플레이어이면 -1
	public e_Type eType;//여부 : 0 몬스터, 1 용병
	public e_AttackType eAttackType;
	public e_AttackAI eAttackAI;
	public e_Grade eGrade;
	public e_ObType eObType;// 오브젝트 타입
	public e_ObType eObAttackType;// 공격 가능한 오브젝트 타입
	public e_Obstacle eObstacle;//장애물에 대한 방식 정의
	public e_Color eColor;//캐릭터 컬러
	public e_QTE eQTE;//QTE 타입
	public bool bRushSkillPass;//돌진스킬일때 무시하면 true
	public bool bBodyHit;// true이면 body collider때문에 이동이 막힘, false이면 regist collider때문에 이동이 막힘
	public string strName;//이름
	public short sLevel;//최소시작레벨
	public string strModelFile;//모델파일 경로 및 이름
	public byte btDirectionCheck;// 0 = 기본, 1 = 왼쪽 보기, 2 = 오른쪽 보기

	public Dictionary<string, List<string>> dicTexturePart;//똑같은 스트링을 중복으로 Resources.Load하지 않게 보관만
	public string strDieEffect;//죽을때 파티클 이펙트
	public int iCodeName;
	public bool bRegistDestruct;//빽스텝 말고 저 멀리 캐릭터 오브젝트에 건너서 통과하느냐의 여부
	public bool bClick;
	/// <summary>
	/// The default of 0 means no speed-up is applied to the hit motion.
	/// </summary>
	public float fHittedMotionSpeed =0.0f;// 몬스터가 강경직을 받는 중인데 또 맞을 경우 모션이 씹이게 되는데 이건 방어하는 함수 .
	public ushort usLink = 0;// usLink에 적혀있는 번호의 UniqueID에 대해서만 EffectAttackToHitted을 날린다
	/// <summary>
	/// Both decision times default to 0; a start time of 0 turns the attack decision window off.
	/// </summary>
	public float fAttackStartDecisionTime = 0.0f;	// 0이면 disable.
	public float fAttackEndDecisionTime = 0.0f;

	//-------------------------------------->
	// ANTI CHEAT
	//-------------------------------
	private int m_iExperience = CDefine.ANTI_CHEAT_I;//경험치
	private int m_iPoint = CDefine.ANTI_CHEAT_I;//점수
	private float m_fModelSize = CDefine.ANTI_CHEAT_F;//모델 크기
	private float m_fShadowScale = CDefine.ANTI_CHEAT_F;//캐릭터 자체의 그림자 크기
	private int m_iAniNo = CDefine.ANTI_CHEAT_I;//공격모션 번호 :2가지까지 사용
	private float m_fWeekUISize = CDefine.ANTI_CHEAT_F;//약점 UI 크기 : 현재 보스에만 사용하도록 되어 있으며 상황에 따라 조정해서 사용
	private byte m_btRank = CDefine.ANTI_CHEAT_BT;//현재 캐릭터 랭크
	private float m_fSpeedMS = CDefine.ANTI_CHEAT_F;//이동속도
	private float m_fRunSpeedMS = CDefine.ANTI_CHEAT_F;//뜀박질 이동속도

	//desc : 이놈은 기본 데이터이다.

	private float m_fDefence = CDefine.ANTI_CHEAT_F;	//방어력 기본수치
	private float m_fHP = CDefine.ANTI_CHEAT_F;			//체력 기본수치
	private float m_fHPCoefficient = CDefine.ANTI_CHEAT_F;	//체력계수 레벨당
	private float m_fAttack = CDefine.ANTI_CHEAT_F;		//공격력 기본수치
	private float m_fAttackSpeed = CDefine.ANTI_CHEAT_F;	//공격속도 기본수치
	private float m_fAICheckTime = CDefine.ANTI_CHEAT_F;	//AI 체크주기
	private int m_iMissileIndex = CDefine.ANTI_CHEAT_I;	//미사일 index
	private float m_fAttackRange = CDefine.ANTI_CHEAT_F;	//공격거리
	private float m_fSearchRange = CDefine.ANTI_CHEAT_F;	//타겟발견시 추격 가능거리
	private byte m_btGoldPer = CDefine.ANTI_CHEAT_BT;	//골드 드랍 확율
	private short m_sGoldMin = CDefine.ANTI_CHEAT_S;		//드랍 골드 최소량
	private short m_sGoldMax = CDefine.ANTI_CHEAT_S;    //최대 골드 드랍량
	//<--------------------------->
	//+++++++++++++++++++++++++++++++++++++++++++++++++>

	//ANTI CHEAT
	public int iExperience
	{
		// Every property below adds the offset on set and subtracts it on get; the raw field never
		// holds the real value, so code inside this class must go through the property.
		get{ return m_iExperience - CDefine.ANTI_CHEAT_I; }
		set{ m_iExperience = value + CDefine.ANTI_CHEAT_I; }
	}
	public int iPoint
	{
		get{ return m_iPoint - CDefine.ANTI_CHEAT_I; }
		set{ m_iPoint = value + CDefine.ANTI_CHEAT_I; }
	}
	public float fModelSize
	{
		get{ return m_fModelSize - CDefine.ANTI_CHEAT_F; }
		set{ m_fModelSize = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fShadowScale
	{
		get{ return m_fShadowScale - CDefine.ANTI_CHEAT_F; }
		set{ m_fShadowScale = value + CDefine.ANTI_CHEAT_F; }
	}
	public int  iAniNo
	{
		get{ return m_iAniNo - CDefine.ANTI_CHEAT_I; }
		set{ m_iAniNo = value + CDefine.ANTI_CHEAT_I; }
	}
	public float fWeekUISize
	{
		get{ return m_fWeekUISize - CDefine.ANTI_CHEAT_F; }
		set{ m_fWeekUISize = value + CDefine.ANTI_CHEAT_F; }
	}
	public byte btRank
	{
		// Byte and short sums may wrap past their range; the cast on both sides undoes the wrap,
		// so any value of the type reads back as written. For example, a byte written as 250 still
		// reads as 250.
		get{ return (byte)(m_btRank - CDefine.ANTI_CHEAT_BT); }
		set{ m_btRank = (byte)(value + CDefine.ANTI_CHEAT_BT); }
	}
	public float fSpeedMS
	{
		// For floats the sum is rounded to float precision before it is stored, so a value read
		// back may differ slightly from the one written when it is small next to the offset.
		get{ return m_fSpeedMS - CDefine.ANTI_CHEAT_F; }
		set{ m_fSpeedMS = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fRunSpeedMS
	{
		get{ return m_fRunSpeedMS - CDefine.ANTI_CHEAT_F; }
		set{ m_fRunSpeedMS = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fDefence
	{
		get{ return m_fDefence - CDefine.ANTI_CHEAT_F; }
		set{ m_fDefence = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fHP
	{
		get{ return m_fHP - CDefine.ANTI_CHEAT_F; }
		set{ m_fHP = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fHPCoefficient
	{
		get{ return m_fHPCoefficient - CDefine.ANTI_CHEAT_F; }
		set{ m_fHPCoefficient = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAttack
	{
		get{ return m_fAttack - CDefine.ANTI_CHEAT_F; }
		set{ m_fAttack = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAttackSpeed
	{
		get{ return m_fAttackSpeed - CDefine.ANTI_CHEAT_F; }
		set{ m_fAttackSpeed = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAICheckTime
	{
		get{ return m_fAICheckTime - CDefine.ANTI_CHEAT_F; }
		set{ m_fAICheckTime = value + CDefine.ANTI_CHEAT_F; }
	}
	public int iMissileIndex
	{
		get{ return m_iMissileIndex - CDefine.ANTI_CHEAT_I; }
		set{ m_iMissileIndex = value + CDefine.ANTI_CHEAT_I; }
	}
	public float fAttackRange
	{
		get{ return m_fAttackRange - CDefine.ANTI_CHEAT_F; }
		set{ m_fAttackRange = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fSearchRange
	{
		get{ return m_fSearchRange - CDefine.ANTI_CHEAT_F; }
		set{ m_fSearchRange = value + CDefine.ANTI_CHEAT_F; }
	}
	public byte btGoldPer
	{
		get{ return (byte)(m_btGoldPer - CDefine.ANTI_CHEAT_BT); }
		set{ m_btGoldPer = (byte)(value + CDefine.ANTI_CHEAT_BT); }
	}
	public short sGoldMin
	{
		get{ return (short)(m_sGoldMin - CDefine.ANTI_CHEAT_S); }
		set{ m_sGoldMin = (short)(value + CDefine.ANTI_CHEAT_S); }
	}
	public short sGoldMax
	{
		get{ return (short)(m_sGoldMax - CDefine.ANTI_CHEAT_S); }
		set{ m_sGoldMax = (short)(value + CDefine.ANTI_CHEAT_S); }
	}
	//+++++++++++++++++++++++++++++++++++++++++++++++++>

	//*생성자
	public stCardInfo()
	{
	}
	public void OnDestroy()
	{
	}
	public void Init()
	{
	}
}
