/*
 * Waits for a monster's skill animation to start and then finish. After that it ends any
 * backGroundBlackOn skill the monster has and then ends itself. Start turns the animation name
 * into a state. Update has two phases: first it reissues SetSkillAnimation until the unit is in
 * that state, then it watches for the unit to leave it. With no animation named, the state is None
 * and both phases pass on successive updates.
 */
using UnityEngine;

public class CMonsterSkillBackGroundBlackOff : CMonsterSkill
{
    CAnimatorController.e_State m_eStartState;
    bool m_bAnimStart = false;
    bool m_bFireSkill = false;

    public CMonsterSkillBackGroundBlackOff()
    {

    }

    public override void Start()
    {
        CVisualControl pkVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        if(string.IsNullOrEmpty(m_sMonsterSkill.strAnimation))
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
        // Phase one: keep requesting the skill animation until the unit reports being in it.
        if(m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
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
                // m_bFireSkill keeps the teardown from running twice if Update is called again
                // before the skill is removed.
                if (m_bFireSkill == false)
                {
                    m_bFireSkill = true;

                    CMonsterSkill pkSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.backGroundBlackOn);
                    if (pkSkill != null)
                    {
                        pkSkill.OnDestroy();
                    }

                    this.OnDestroy();
                }
            }
        }
    }
}
