/// <summary>
/// Sets a unit's NavMeshAgent avoidance priority for as long as the trigger runs. Start does
/// nothing, and each Update applies the stored priority. When the trigger is destroyed, it does not
/// restore an earlier value. Instead it chooses 99 or 98 depending on whether the unit is moving or
/// attacking.
/// </summary>
public class CTriggerNavMeshAgentAvoidancePriority : CTrigger
{
    private int m_iAvoidancePriority;

    /** @brief 생성자
     */
    public CTriggerNavMeshAgentAvoidancePriority(float fStartTime, float fDurationTime, int iIndex, int iAvoidancePriority)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iAvoidancePriority = iAvoidancePriority;
    }

    /** @brief 시작
     */
    public override void Start()
    {
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit == null)
        {
            return;
        }

        CAnimatorController.e_State eState = cUnit.GetAnimState();
        // Walk, Run, or any state for which AttackTotalMotion returns true gets 99; every other
        // state, such as idle, gets 98.
        if (eState == CAnimatorController.e_State.Walk || eState == CAnimatorController.e_State.Run || CAnimatorController.AttackTotalMotion(eState) == true)
        {
            cUnit.NavMeshAgentAvoidancePriority(99);
        }
        else
        {
            cUnit.NavMeshAgentAvoidancePriority(98);
        }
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

        // The stored priority is applied again on each Update, so the unit holds it even if other
        // code changes the priority in between.
        cUnit.NavMeshAgentAvoidancePriority(m_iAvoidancePriority);
    }
};
