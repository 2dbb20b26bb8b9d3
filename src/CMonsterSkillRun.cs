using UnityEngine;

public class CMonsterSkillRun : CMonsterSkill
{
    public CMonsterSkillRun()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        // The walk state is set before Walk so the unit starts moving in run mode; Update then
        // ends the skill on its first frame.
        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
        m_pUnit.Walk(true);
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
