/*
 * On start, looks up the unit at the trigger's index in the unit manager and marks it as died; if
 * no unit is found, nothing happens.
 */
using UnityEngine;
	
public class CTriggerUnitStateDie : CTrigger
{
  public CTriggerUnitStateDie( float fStartTime, float fDurationTime, int iIndex )
    : base( fStartTime, fDurationTime, iIndex )
  {
  }

  public override void Start()
  {
    CUnitManager unitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
    CUnit unit = unitManager.GetUnit( iIndex, false );

    if( unit == null )
      return;

    unit.pUnitInfo.bDied = true;
  }

  public override void OnDestroy()
  {
  }

  public override void Update()
  {
  }
}
