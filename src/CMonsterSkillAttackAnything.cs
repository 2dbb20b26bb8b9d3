/*
 * Sets the owning monster's attack target to anything and resets its follow-target index to 0. The
 * skill then ends on its first Update.
 */
using UnityEngine;

public class CMonsterSkillAttackAnything : CMonsterSkill
{
    public CMonsterSkillAttackAnything()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////

    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        m_pUnit.pMonsterInfo.eAttackTarget = CMonsterInfo.e_AttackTarget.anything;

		m_pUnit.pMonsterInfo.iFollowTargetIndex = 0;
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        // All the work is done in Start, so the skill lasts one frame.
        OnDestroy();
    }
}
