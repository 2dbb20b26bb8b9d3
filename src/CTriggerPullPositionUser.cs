using UnityEngine;

/// <summary>
/// The monster form of CTriggerPullPosition: pulls every user unit the caster may attack, within
/// range of a fixed point, toward it, once, at Start.
/// </summary>
public class CTriggerPullPositionUser : CTrigger {

    private float m_fDistance;
    private float m_fPullPower;
    private float m_fLimit;

    private Vector3 m_v3TargetPos = Vector3.zero;

    public CTriggerPullPositionUser (float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f) : base (fStartTime, fDurationTime, iIndex)
	{
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
    }

    public override void		Start ()
	{
        CUnitManager pUnitManger = (CUnitManager)Manager (CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pCaster = pUnitManger.GetUnit (iIndex);
        if (pCaster == null)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager (CManager.EManagerID.MI_TRIGGER_MANAGER);
        CUnit pUnit = null;
        for(int i=0;i<pUnitManger.lstUnit.Count;i++)
        {
            pUnit = pUnitManger.lstUnit[i];

            if(pUnit.eUnitType != CUnit.e_UnitType.user)
                continue;

            if(!pUnitManger.AttackAble(pCaster, pUnit, true, true, false))
                continue;

            // A rolling user slips the pull.
            if (pUnit.GetAnimState () == CAnimatorController.e_State.Roll)
                continue;

            float fDistance = CDefine.GetDistance2D (m_v3TargetPos, pUnit.pMove.vPosition);
			if( fDistance < m_fDistance && fDistance > m_fLimit )
			{
                // Same step as CTriggerPullPosition: the unit's distance times the pull power,
                // straight toward the point.
                Vector3 vDir = m_v3TargetPos - pUnit.pMove.vPosition;
                vDir.y = 0f;
                CDefine.v3Temp = pUnit.pMove.vPosition + vDir * m_fPullPower;

                pTriggerManager.CreateTrigger (new CTriggerMove (Time.time, 0.1f, pUnit.iIndex, pUnit.pMove.vPosition, CDefine.v3Temp, true, 0f, false));
            }
        }
    }

    public override void	OnDestroy ()
	{

    }

    public override void	Update ()
	{
	}
}
