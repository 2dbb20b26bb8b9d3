using UnityEngine;

/// <summary>
/// Removes the unit from the battle when the trigger starts.
/// </summary>
public class CTriggerRemoveUnit : CTrigger
{
	public CTriggerRemoveUnit(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
	{
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		if (pUnitManager.GetUnit(iIndex) != null)
			pUnitManager.RemoveUnit(iIndex);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
