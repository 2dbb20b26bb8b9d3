/*
 * Holds one unit's combat state: status flags, the indices and times of whom it last attacked, was
 * hit by or targeted, its stats and its invincibility timers. Stats and timers are stored offset
 * by CDefine.ANTI_CHEAT_F and exposed through properties that add the offset on write and subtract
 * it on read, so a new instance reads them all as 0. OnDestroy clears flags and timers for reuse.
 */
using UnityEngine;

public class CUnitInfo  {
	//속성
	public long lGUID;
	public bool bDBSave;
	public bool bHitted;
	public bool bAttacked;
	public bool bDied;
	public bool bMotionStop;
	public bool bNet;
	public bool bRevival;
	public bool bRevivalIng;

	public int iAttackedUnitIndex;
	public int iAttackedSkillIndex;
	public float fAttackedUnitTime;
	public int iAttackUnitIndex;
	public float fAttackUnitTime;
	public int iTargetUnitIndex;
	public float fTargetUnitTime;

	/// <summary>
	/// These fields hold value plus ANTI_CHEAT_F; use them only through the matching properties
	/// below, since a raw read returns the offset sum.
	/// </summary>
	float m_fHP = CDefine.ANTI_CHEAT_F;
	float m_fMaxHP = CDefine.ANTI_CHEAT_F;
	float m_fAttack = CDefine.ANTI_CHEAT_F;
	float m_fDeffence = CDefine.ANTI_CHEAT_F;
	float m_fRecoverHP = CDefine.ANTI_CHEAT_F;

	//Invinsible
	float m_fUnBeatableTime = CDefine.ANTI_CHEAT_F;
	float m_fUnBeatableFinalShot = CDefine.ANTI_CHEAT_F;
	
	float m_fUnBeatableHanjoRollInvisible = CDefine.ANTI_CHEAT_F;
	float m_fUnBeatableHanjoRoll = CDefine.ANTI_CHEAT_F;								//회피 구르기

	public bool bRoll;

	public bool bCyonicGrip;
	public bool bDieEvent;
	
	public CUnitInfo()
	{	
	}

	/// <summary>
	/// Clears flags, attack records and invincibility timers but leaves lGUID, bDBSave, bDieEvent,
	/// the target record and all stats as they were, so those carry over if the instance is reused.
	/// </summary>
	public void OnDestroy()
	{	
		bHitted = false;
		bAttacked = false;
		bDied = false;
		bMotionStop = false;
		bNet = false;
		bRevival = false;
		bRevivalIng = false;

		iAttackedUnitIndex = 0;
		iAttackedSkillIndex = 0;
		fAttackedUnitTime = 0.0f;
		iAttackUnitIndex = 0;
		fAttackUnitTime = 0.0f;
		
		fUnBeatableTime = 0.0f;
		fUnBeatableFinalShot = 0.0f;
		
		fUnBeatableHanjoRollInvisible = 0.0f;
		fUnBeatableHanjoRoll = 0.0f;
		
		bRoll = false;
		bCyonicGrip = false;
	}

	public void Init()
	{
	}

	public CUnitInfo CloneUnitInfo()
	{
		return null;
	}

	/// <summary>
	/// Each property stores value + ANTI_CHEAT_F and returns the stored value minus it; setting fHP
	/// to 120 stores ANTI_CHEAT_F + 120 and reads back as 120, apart from float rounding of the
	/// sum.
	/// </summary>
	public float fHP { get { return (m_fHP - CDefine.ANTI_CHEAT_F); } set { m_fHP = (CDefine.ANTI_CHEAT_F + value); } }
	public float fMaxHP { get { return (m_fMaxHP - CDefine.ANTI_CHEAT_F); } set { m_fMaxHP = (CDefine.ANTI_CHEAT_F + value); } }
	public float fAttack { get { return (m_fAttack - CDefine.ANTI_CHEAT_F); } set { m_fAttack = (CDefine.ANTI_CHEAT_F + value); } }
    public float fDeffence { get { return (m_fDeffence - CDefine.ANTI_CHEAT_F); } set { m_fDeffence = (CDefine.ANTI_CHEAT_F + value); } }
    public float fRecoverHP { get { return (m_fRecoverHP - CDefine.ANTI_CHEAT_F); } set { m_fRecoverHP = (CDefine.ANTI_CHEAT_F + value); } }

    public float fUnBeatableTime { get { return (m_fUnBeatableTime - CDefine.ANTI_CHEAT_F); } set { m_fUnBeatableTime = (CDefine.ANTI_CHEAT_F + value); } }
    public float fUnBeatableFinalShot { get { return (m_fUnBeatableFinalShot - CDefine.ANTI_CHEAT_F); } set { m_fUnBeatableFinalShot = (CDefine.ANTI_CHEAT_F + value); } }
    public float fUnBeatableHanjoRollInvisible { get { return (m_fUnBeatableHanjoRollInvisible - CDefine.ANTI_CHEAT_F); } set { m_fUnBeatableHanjoRollInvisible = (CDefine.ANTI_CHEAT_F + value); } }
    public float fUnBeatableHanjoRoll { get { return (m_fUnBeatableHanjoRoll - CDefine.ANTI_CHEAT_F); } set { m_fUnBeatableHanjoRoll = (CDefine.ANTI_CHEAT_F + value); } }
}
