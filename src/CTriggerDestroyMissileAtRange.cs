/*
 * On Start, passes the unit index, centre position, range and both check flags to the missile
 * manager's DestroyMissileAtRange in a single call. Both flags default to false, and there is no
 * per-frame work.
 */
using UnityEngine;

public class CTriggerDestroyMissileAtRange : CTrigger
{
	Vector3 m_v3Position;
	float m_fRange;
	
	bool m_bCheckStart;
	bool m_bCheckHeigh;
	
	public CTriggerDestroyMissileAtRange(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position, float fRange, bool bCheckStart = false, bool bCheckHeigh = false)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_v3Position = v3Position;
		m_fRange = fRange;
		m_bCheckStart = bCheckStart;
		m_bCheckHeigh = bCheckHeigh;
	}

	public override void Start()
	{		
		CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
		pMissileManager.DestroyMissileAtRange(iIndex, m_v3Position, m_fRange, m_bCheckStart, m_bCheckHeigh);
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{

	}
}
