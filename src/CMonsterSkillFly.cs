/// <summary>
/// Switches the monster's walk state to fly and restarts walking in Start, then ends itself on the
/// first Update.
/// </summary>
public class CMonsterSkillFly : CMonsterSkill
{
    public CMonsterSkillFly()
    {
    }

    public override void Start()
    {
        this.m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.fly;
        this.m_pUnit.Walk(true);
    }

    public override void Update()
    {
        this.OnDestroy();
    }
}
