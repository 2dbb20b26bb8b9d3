using UnityEngine;

/// <summary>
/// Removes a monster that leaves the battle and counts it as removed, for remove conditions.
/// </summary>
public class CTriggerRemoveUnitAddRemoveCount : CTrigger
{
	public CTriggerRemoveUnitAddRemoveCount(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
	{
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		// The count is kept per card index, which is what CMapConRemove reads.
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		pMapManager.AddRemoveCount(pUnit.sCardInfo.iIndex, 1);

		pUnitManager.RemoveUnit(iIndex);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
