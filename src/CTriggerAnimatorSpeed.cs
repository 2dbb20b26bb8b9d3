/// <summary>
/// Overrides a unit's animation speed for the life of the trigger and restores it afterwards. Start
/// saves the current speed and applies the new one. Update reapplies it each time it runs, so other
/// code cannot hold a different speed while the trigger is active. OnDestroy writes the saved speed
/// back.
/// </summary>
public class CTriggerAnimatorSpeed : CTrigger
{
    private float m_fSpeed;
    private float m_fOriginSpeed;

    /** @brief 생성자
     */
    public CTriggerAnimatorSpeed(float fStartTime, float fDurationTime, int iIndex, float fSpeed)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fSpeed = fSpeed;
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

        // This value is saved only if the unit exists at Start; otherwise it stays at the float
        // default of 0.
        m_fOriginSpeed = cUnitManager.GetUnit(iIndex).GetAnimSpeed();
        cUnitManager.GetUnit(iIndex).SetAnimSpeed(m_fSpeed);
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

        // A saved speed of 0, either because Start returned early or because the unit was stopped,
        // is restored as 1.0, so the unit is never left frozen by this trigger.
        if (m_fOriginSpeed == 0.0f)
        {
            m_fOriginSpeed = 1.0f;
        }
        cUnitManager.GetUnit(iIndex).SetAnimSpeed(m_fOriginSpeed);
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

        cUnitManager.GetUnit(iIndex).SetAnimSpeed(m_fSpeed);
    }
};
