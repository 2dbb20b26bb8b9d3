/*
 * Trigger that, when it starts, applies a skill's after-hit option to one unit through the unit
 * manager. It looks up the struck unit by m_iOtherIndex and passes it, with the attacker index,
 * the option, a time, a point, a type value, a skill index and a slow percentage, to
 * SkillHitAfterOption. The base index is fixed at 0, and nothing is done afterwards.
 */
using UnityEngine;

public class CTriggerSkillHitAfterOption : CTrigger
{
    int m_iOtherIndex;
    int m_iAttackIndex;
    stMonsterSkill.e_Option m_eOption;
    float m_fTime;
    Vector3 m_v3Point;
    float m_fTypeValue;
    int   m_iSkillIndex;
    float m_fSlowPercent;

    /** @brief 생성자
     */
    public CTriggerSkillHitAfterOption(float fStartTime, float fDurationTime, int iOtherIndex, int iAttackIndex, stMonsterSkill.e_Option eOption, float fTime, Vector3 v3Point, float fTypeValue = 0.0f, int iSkillIndex = 0, float fSlowPercent = 0.0f)
        : base(fStartTime, fDurationTime, 0)
    {
        m_iOtherIndex = iOtherIndex;
        m_iAttackIndex = iAttackIndex;
        m_eOption = eOption;
        m_fTime = fTime;
        m_v3Point = v3Point;
        m_fTypeValue = fTypeValue;
        m_iSkillIndex = iSkillIndex;
        m_fSlowPercent = fSlowPercent;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // The result of this lookup goes to SkillHitAfterOption without a null check here.
        CUnit cOther = cUnitManager.GetUnit(m_iOtherIndex);

        cUnitManager.SkillHitAfterOption(cOther, m_iAttackIndex, m_eOption, m_fTime, m_v3Point, m_fTypeValue, m_iSkillIndex, m_fSlowPercent);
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
