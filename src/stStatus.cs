using UnityEngine;

//0----------------------------------------------------
public class stStatus  {
	//*---------------------------------------------------
	//기본수치 : 캐릭터는 기본 수치가 다름
	////HP(체력), MP(마력), 방어력, 공격력
	//
	//- 능력치 : 캐릭터 마다 다르며 버프만 다르다 
	//-------------
	//기본 체력값
	//기본 공격력
	//기본 방어값
	//
	//치명타 확률(광역기 아님) : 10%
	//크리티컬 데미지 : 2배
	//
	//공격속도
	//이속 : 전투 이동+기본
	//
	//회피율 : 터치에 사용되는 기본값 : 공격타입 : 범위아이템으로 레벨이 올라감
	//회피 이동거리(서버에서 검사) : 2미터? 현재 기본 수치 2로 세팅됨
	//회피 쿨타임(서버에서 검사) : 1초? 현재 기본 수치 1로 세팅됨

	//-------------------------------------->
	//ANTI CHEAT
	//-------------------------------
	private int m_iIndex = CDefine.ANTI_CHEAT_I;//index
	private short m_sLevel = CDefine.ANTI_CHEAT_S;//레벨
	private float m_fBaseHP = CDefine.ANTI_CHEAT_F;//기본 체력값, 버프효과를 가진다
	private float m_fBaseAttack = CDefine.ANTI_CHEAT_F;//기본 공격력, 버프효과를 가진다
	private float m_fBaseDeffence = CDefine.ANTI_CHEAT_F;//기본 방어값, 버프효과를 가진다
	private float m_fAttackSpeed = CDefine.ANTI_CHEAT_F;//공격속도, 버프효과를 가진다
	/// <summary>
	/// The critical chance is a fraction, not a percent: 0.1 means 10%.
	/// </summary>
	private float m_fCritical = CDefine.ANTI_CHEAT_F;//치명타 확률 ex) 0.1 = 10%
	private float m_fMoveSpeed = CDefine.ANTI_CHEAT_F;//이속 : 전투 이동 + 기본
	private float m_fAvoidPercent = CDefine.ANTI_CHEAT_F;//회피율
	private float m_fAvoidDistance = CDefine.ANTI_CHEAT_F;//회피이동거리
	private float m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F;//최소한 1초~.7\초사이
	//rt
	private float	m_fSearchRange = CDefine.ANTI_CHEAT_F;//범위 
	private float   m_fAutoRange = CDefine.ANTI_CHEAT_F; //수동일경우 그것으로 진입
	//<--------------------------->

	// ANTI CHEAT
	public int iIndex
	{
		// Even the index and level are stored offset, so a freshly built stStatus reports index 0
		// and level 0 until they are assigned.
		get{ return m_iIndex - CDefine.ANTI_CHEAT_I; }
		set{ m_iIndex = value + CDefine.ANTI_CHEAT_I; }
	}
	public short sLevel
	{
		// The short cast restores values that wrapped when the offset was added, so the whole
		// short range reads back as written.
		get{ return (short)(m_sLevel - CDefine.ANTI_CHEAT_S); }
		set{ m_sLevel = (short)(value + CDefine.ANTI_CHEAT_S); }
	}
	public float fBaseHP
	{
		get{ return m_fBaseHP - CDefine.ANTI_CHEAT_F; }
		set{ m_fBaseHP = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fBaseAttack
	{
		get{ return m_fBaseAttack - CDefine.ANTI_CHEAT_F; }
		set{ m_fBaseAttack = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fBaseDeffence
	{
		get{ return m_fBaseDeffence - CDefine.ANTI_CHEAT_F; }
		set{ m_fBaseDeffence = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAttackSpeed
	{
		get{ return m_fAttackSpeed - CDefine.ANTI_CHEAT_F; }
		set{ m_fAttackSpeed = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fCritical
	{
		// Float stats are rounded after the offset is added, so a read can differ slightly from
		// the value written.
		get{ return m_fCritical - CDefine.ANTI_CHEAT_F; }
		set{ m_fCritical = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fMoveSpeed
	{
		get{ return m_fMoveSpeed - CDefine.ANTI_CHEAT_F; }
		set{ m_fMoveSpeed = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAvoidPercent
	{
		get{ return m_fAvoidPercent - CDefine.ANTI_CHEAT_F; }
		set{ m_fAvoidPercent = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAvoidDistance
	{
		get{ return m_fAvoidDistance - CDefine.ANTI_CHEAT_F; }
		set{ m_fAvoidDistance = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAvoidCoolTime
	{
		get{ return m_fAvoidCoolTime - CDefine.ANTI_CHEAT_F; }
		set{ m_fAvoidCoolTime = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fSearchRange
	{
		get{ return m_fSearchRange - CDefine.ANTI_CHEAT_F; }
		set{ m_fSearchRange = value + CDefine.ANTI_CHEAT_F; }
	}
	public float fAutoRange
	{
		get{ return m_fAutoRange - CDefine.ANTI_CHEAT_F; }
		set{ m_fAutoRange = value + CDefine.ANTI_CHEAT_F; }
	}
}
