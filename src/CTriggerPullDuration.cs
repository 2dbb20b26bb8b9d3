/*
 * Spawns pull triggers toward a fixed target point for as long as this trigger lives. When the
 * owning unit is a user, or cannot be found, a CTriggerPullPosition is spawned each time the
 * accumulated time passes m_fDelay. For any other unit type, a CTriggerPullPositionUser is spawned
 * on every Update. Both kinds are given the stored distance, power, target point and limit.
 */
using UnityEngine;

public class CTriggerPullDuration : CTrigger {

    private float m_fUpdateTime;
    private float m_fDistance;
    private float m_fPullPower;
    private float m_fLimit;
    private float m_fDelay;

    private Vector3 m_v3TargetPos = Vector3.zero;

    public CTriggerPullDuration (float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fDelay, float fLimit = 1f) : base (fStartTime, fDurationTime, iIndex)
	{
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fDelay = fDelay;
        m_fLimit = fLimit;
    }

    public override void		Start ()
    {

    }

    public override void	OnDestroy ()
	{

    }

    public override void	Update ()
	{
        // Seconds since the last delayed spawn, reset when a pull fires; with m_fDelay 0.5 a pull
        // fires about every half second.
        m_fUpdateTime += Time.deltaTime;

        // Defaults to user, so a missing unit takes the delayed path.
        CUnit.e_UnitType eType = CUnit.e_UnitType.user;
        CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManger.GetUnit (iIndex);
        if (pUnit != null)
        {
            eType = pUnit.eUnitType;
        }

        if(eType == CUnit.e_UnitType.user)
        {
            if(m_fUpdateTime > m_fDelay)
            {
                m_fUpdateTime = 0;

                CTriggerManager pTriggerManger = (CTriggerManager)Manager (EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManger.CreateTrigger (new CTriggerPullPosition (Time.time, 0f, iIndex, m_fDistance, m_fPullPower, m_v3TargetPos, m_fLimit));
            }
        }
		else
		{
			CTriggerManager pTriggerManger = (CTriggerManager)Manager (EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManger.CreateTrigger (new CTriggerPullPositionUser (Time.time, 0f, iIndex, m_fDistance, m_fPullPower, m_v3TargetPos, m_fLimit));
		}
    }
}
