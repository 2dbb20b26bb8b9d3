/*
 * Clears bPullPosition once, when the trigger starts, on every unit in the list that is not a user
 * and has monster info. This undoes the marking that the pull-position triggers set.
 */
using UnityEngine;

public class CTriggerPullEnd : CTrigger {

    public CTriggerPullEnd (float fStartTime, float fDurationTime, int iIndex) : base (fStartTime, fDurationTime, iIndex)
	{

    }

    public override void		Start ()
    {
        CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = null;
        for(int i=0;i<pUnitManger.lstUnit.Count;i++)
        {
            pUnit = pUnitManger.lstUnit[i];
            if(pUnit == null)
            {
                continue;
            }
            else if(pUnit.eUnitType == CUnit.e_UnitType.user)
            {
                continue;
            }
            else if(pUnit.pMonsterInfo == null)
            {
                continue;
            }

            // Null units, users and units without monster info were skipped above, so only
            // monsters get here.
            pUnit.pMonsterInfo.bPullPosition = false;
        }
    }

    public override void	OnDestroy ()
	{

    }

    public override void	Update ()
	{
	}
}
