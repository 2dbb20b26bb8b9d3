/*
 * Trigger that launches one missile when it starts. At that point it resolves the owning unit by
 * the base index and the parent missile by m_iParentMissileIndex, then passes them, with every
 * setting captured at construction, to the missile manager's CreateMissile. Launch position,
 * relative and absolute offsets, target unit type, interval and the sync flag are optional. They
 * default to an empty string, zero vectors, user units and false, and they are forwarded
 * unchanged. After Start the trigger holds nothing, and destroying it does not affect the missile.
 */
using UnityEngine;

public class CTriggerCreateMissile : CTrigger
{
    private Vector3 m_v3Target;
    private int     m_iParentMissileIndex;
    private int     m_iMissileIndex;
    private string  m_strLaunchSound;
    private int     m_iSkillIndex;
    /// <summary>
    /// This is the missile's own start time, given to CreateMissile, and it is different from the
    /// trigger start time given to the base constructor.
    /// </summary>
    private float   m_fStartTime;
    private string  m_strStartPosition = string.Empty;
    private Vector3 m_v3RelativePosition = Vector3.zero;
    private Vector3 m_v3AbsolutePosition = Vector3.zero;
    private CUnit.e_UnitType    m_eTargetUnitType;
    private Vector3 m_v3Interval;
    private bool    m_bPVPSynk;

    /** @brief 생성자
     */
    public CTriggerCreateMissile(float fStartTime, float fDurationTime, int iIndex, int iParentMissileIndex, Vector3 v3Target, int iMissileIndex, string strLaunchSound, int iSkillIndex, float _fStartTime = 0f, string strStartPosition = "", Vector3 v3RelativePosition = default(Vector3), Vector3 v3AbsolutePosition = default(Vector3), CUnit.e_UnitType eTargetUnitType = CUnit.e_UnitType.user, Vector3 v3Interval = default(Vector3), bool bPVPSynk = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iParentMissileIndex = iParentMissileIndex;
        m_v3Target = v3Target;
        m_iMissileIndex = iMissileIndex;
        m_strLaunchSound = strLaunchSound;
        m_iSkillIndex = iSkillIndex;
        m_fStartTime = _fStartTime;
        m_strStartPosition = strStartPosition;
        m_v3RelativePosition = v3RelativePosition;
        m_v3AbsolutePosition = v3AbsolutePosition;
        m_eTargetUnitType = eTargetUnitType;
        m_v3Interval = v3Interval;
        m_bPVPSynk = bPVPSynk;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CMissileManager cMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // Neither the unit lookup nor the parent missile lookup is checked here; both results are
        // handed to CreateMissile as returned.
        cMissileManager.CreateMissile(cUnitManager.GetUnit(iIndex), cMissileManager.GetMissile(m_iParentMissileIndex), m_v3Target, m_iMissileIndex, m_strLaunchSound, m_iSkillIndex, m_fStartTime, m_strStartPosition, m_v3RelativePosition, m_v3AbsolutePosition, m_eTargetUnitType, m_v3Interval, m_bPVPSynk);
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
