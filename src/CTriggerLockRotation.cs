/*
 * Holds a unit's facing fixed: Start records the rotation of the unit's animator controller
 * transform, and each Update writes that rotation back, overriding any turning made in between.
 * OnDestroy does nothing, so the unit keeps whatever rotation it has when the trigger ends.
 */
using UnityEngine;

public class CTriggerLockRotation : CTrigger
{
    private Quaternion m_qNavStopRotation;

    /** @brief 생성자
     */
    public CTriggerLockRotation(float fStartTime, float fDurationTime, int iIndex)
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

        if (cUnit.pAnimatorController == null)
        {
            return;
        }

        // If the unit or its controller is missing at Start, the stored rotation stays at the
        // default Quaternion value, and Update would apply that value if the controller appears
        // later.
        m_qNavStopRotation = cUnit.pAnimatorController.transform.rotation;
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

        if (cUnit.pAnimatorController == null)
        {
            return;
        }

        // This runs each time Update is called, and it replaces any rotation set since the last
        // call.
        cUnit.pAnimatorController.transform.rotation = m_qNavStopRotation;
    }
};
