/*
 * On Start, applies ThePause around the unit at iIndex, passing its position, the stored distance,
 * the stored time and the all-flag. The same arguments go first to the missile manager and then to
 * the unit manager. Nothing happens if the unit is missing.
 */
using UnityEngine;

public class CTriggerThePause : CTrigger
{
	float m_fDistance;
	float m_fTime;
	bool m_bAll;

	public CTriggerThePause(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fTime, bool bAll = false)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDistance = fDistance;
		m_fTime = fTime;
		m_bAll = bAll;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}

		CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
		pMissileManager.ThePause(true, pUnit, pUnit.pMove.vPosition, m_fDistance, m_fTime, m_bAll);		

		pUnitManager.ThePause(true, pUnit, pUnit.pMove.vPosition, m_fDistance, m_fTime, m_bAll);
	}
	
	public override void OnDestroy()
	{

	}

	public override void Update()
	{

	}
}
