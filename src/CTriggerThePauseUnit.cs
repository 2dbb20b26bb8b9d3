/// <summary>
/// Pauses one unit for the life of the trigger: Start sets the unit's pause flag and OnDestroy
/// clears it, each looking the unit up again and skipping a unit that no longer exists.
/// </summary>
public class CTriggerThePauseUnit : CTrigger
{
    /** @brief 생성자
     */
    public CTriggerThePauseUnit(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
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

        cUnit.bThePause = true;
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

        // The flag is cleared without checking whether something else also paused this unit.
        cUnit.bThePause = false;
    }

    /** @brief 갱신
     */
    public override void Update()
    {
    }
};
