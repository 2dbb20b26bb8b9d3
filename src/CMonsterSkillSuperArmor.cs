using UnityEngine;

/// <summary>
/// Holds no behaviour of its own: Start and Update are empty, so the skill never ends itself
/// through OnDestroy.
/// </summary>
public class CMonsterSkillSuperArmor : CMonsterSkill
{
    public CMonsterSkillSuperArmor()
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
