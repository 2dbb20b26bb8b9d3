/*
 * Uses the same two-phase wait as the black-off skill. Once the skill animation has finished, it
 * switches the map background to the "Mobile/BlackScale" shader. It never ends itself, so it stays
 * on the monster until something else destroys it, such as the black-off skill.
 */
using UnityEngine;

public class CMonsterSkillBackGroundBlackOn : CMonsterSkill
{
    CAnimatorController.e_State m_eStartState;
    bool m_bAnimStart = false;
    bool m_bFireSkill = false;

    public CMonsterSkillBackGroundBlackOn()
    {

    }

    public override void Start()
    {
        CVisualControl pkVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation))
        {
            m_eStartState = CAnimatorController.e_State.None;
        }
        else
        {
            m_eStartState = pkVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        }
    }

    public override void Update()
    {
        if (m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // A None start state, from an empty animation name, skips both waits, so the shader is
            // applied on the second Update.
            if (eState == m_eStartState || m_eStartState == CAnimatorController.e_State.None)
            {
                m_bAnimStart = true;
            }
            else
            {
                SetSkillAnimation();
            }
        }
        else
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            // 해당 애니메이션이 끝나면
            if (eState != m_eStartState || m_eStartState == CAnimatorController.e_State.None)
            {
                // m_bFireSkill keeps the shader from being set again on later updates while this
                // skill lives.
                if (m_bFireSkill == false)
                {
                    m_bFireSkill = true;

                    CMapManager pkMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                    pkMapManager.BackGroundShaderBlack("Mobile/BlackScale");
                }
            }
        }
    }
}
