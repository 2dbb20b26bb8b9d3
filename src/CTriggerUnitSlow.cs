/// <summary>
/// Slows or speeds a unit's animation while the trigger runs. Start and each Update set the stored
/// animation speed. OnDestroy does not restore a saved value. Instead it asks the unit to recompute
/// its current motion speed, through the user or the monster path depending on unit type.
/// </summary>
public class CTriggerUnitSlow : CTrigger
{
    private float m_fAnimSpeed;

    public CTriggerUnitSlow(float fStartTime, float fDurationTime, int iIndex, float fAnimSpeed)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fAnimSpeed = fAnimSpeed;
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

        cUnit.SetAnimSpeed(m_fAnimSpeed);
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

        // Recomputing the speed at the end, instead of restoring one saved in Start, means any
        // speed changes made while the trigger ran are reflected afterwards.
        if (cUnit.eUnitType == CUnit.e_UnitType.user)
        {
            cUnit.SetUserCurrentMotionSpeed();
        }
        else
        {
            cUnit.SetMonsterCurrentMotionSpeed();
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

        cUnit.SetAnimSpeed(m_fAnimSpeed);
    }
};
