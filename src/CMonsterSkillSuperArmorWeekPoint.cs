using UnityEngine;

/// <summary>
/// Start and Update are both empty, so this skill does nothing here and never calls OnDestroy.
/// </summary>
public class CMonsterSkillSuperArmorWeekPoint : CMonsterSkill
{
    public CMonsterSkillSuperArmorWeekPoint()
    {
    }
    

    /////////////////////////////////////////////////////////////////////////////////////////


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
    }
}
