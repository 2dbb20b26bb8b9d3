/// <summary>
/// Trigger that, when it starts, sets the walk state in a non-user unit's monster info to the
/// stored value and then leaves it as it is; Update and OnDestroy do nothing, so nothing is
/// restored.
/// </summary>
public class CTriggerChangeWalkState : CTrigger
{
    private CMonsterInfo.e_WalkState m_eWalkState;         // 상태

    /** @brief 생성자
     */
    public CTriggerChangeWalkState(float fStartTime, float fDurationTime, int iIndex, CMonsterInfo.e_WalkState eWalkState)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_eWalkState = eWalkState;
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

        // User units are skipped, as are units without monster info, so only monster-type data is
        // written.
        if (cUnit.eUnitType == CUnit.e_UnitType.user)
        {
            return;
        }

        if (cUnit.pMonsterInfo == null)
        {
            return;
        }

        cUnit.pMonsterInfo.eWalkState = m_eWalkState;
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
    }
};
