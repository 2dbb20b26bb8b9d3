using UnityEngine;

public class CMonsterSkillWalk : CMonsterSkill
{
    public CMonsterSkillWalk()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        // The walk state is set before Walk so the unit starts moving in walk mode; Update ends
        // the skill on its first frame.
        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
        m_pUnit.Walk(true);
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
