using UnityEngine;

public class CMonsterSkillAttackObject : CMonsterSkill
{
    public CMonsterSkillAttackObject()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////

    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
		// Switches targeting to objects and ends on the first Update.
		m_pUnit.pMonsterInfo.eAttackTarget = CMonsterInfo.e_AttackTarget.Object;

		//	거점으로 변경
		m_pUnit.pMonsterInfo.iFollowTargetIndex = 0;
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
