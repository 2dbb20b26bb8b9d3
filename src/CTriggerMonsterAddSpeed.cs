using UnityEngine;

/// <summary>
/// Scales a monster's walk and run speed by fRate for the trigger's span, then restores its card
/// speed.
/// </summary>
public class CTriggerMonsterAddSpeed : CTrigger
{
	float	m_fRate;

	public CTriggerMonsterAddSpeed(float fStartTime, float fDurationTime, int iIndex, float fRate) : base(fStartTime, fDurationTime, iIndex)
	{
		m_fRate = fRate;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.pMonsterInfo.fAddedSpeed = pUnit.pMonsterInfo.fSpeedMS * m_fRate;
		pUnit.pMonsterInfo.fAddedRunSpeed = pUnit.pMonsterInfo.fRunSpeedMS * m_fRate;
		Update();
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.pMonsterInfo.fAddedSpeed = 0f;
		pUnit.pMonsterInfo.fAddedRunSpeed = 0f;
		pUnit.SetNavMeshAgentSpeed(pUnit.pMonsterInfo.eWalkState == CMonsterInfo.e_WalkState.run ? pUnit.pMonsterInfo.fRunSpeedMS : pUnit.pMonsterInfo.fSpeedMS);
		pUnit.SetMonsterCurrentMotionSpeed();
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		// The agent speed follows the monster's walk state, every frame, since the AI sets it too.
		pUnit.SetNavMeshAgentSpeed(pUnit.pMonsterInfo.eWalkState == CMonsterInfo.e_WalkState.run ? pUnit.pMonsterInfo.fAddedRunSpeed : pUnit.pMonsterInfo.fAddedSpeed);
	}
}
