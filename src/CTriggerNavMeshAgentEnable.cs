/*
 * Turns a unit's NavMeshAgent on or off, setting it in Start and again on each Update so it stays
 * at the stored value while the trigger runs; OnDestroy leaves the last value in place.
 */
using UnityEngine;

public class CTriggerNavMeshAgentEnable : CTrigger
{
    private bool m_bEnable;

    /** @brief 생성자
     */
    public CTriggerNavMeshAgentEnable(float fStartTime, float fDurationTime, int iIndex, bool bEnable)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_bEnable = bEnable;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit == null)
        {
            return;
        }

        cUnit.NavMeshAgentEnable(m_bEnable);
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
    }

    /** @brief 갱신
     */
    public override void Update()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit == null)
        {
            return;
        }

        // Applying the value again each Update overrides any change made elsewhere while the
        // trigger is active.
        cUnit.NavMeshAgentEnable(m_bEnable);
    }
};
