/// <summary>
/// Sets the monster's walk state to swim and restarts walking. When lstSwimHeight is non-null, its
/// first entry becomes the swim height. The first Update ends the skill.
/// </summary>
public class CMonsterSkillSwim : CMonsterSkill
{
    public CMonsterSkillSwim()
    {
    }

    public override void Start()
    {
        this.m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.swim;
        this.m_pUnit.Walk(true);
        if (this.sMonsterSkill.lstSwimHeight != null)
        {
            this.m_pUnit.pMonsterInfo.fSwimHeight = this.sMonsterSkill.lstSwimHeight[0];
        }
    }

    public override void Update()
    {
        this.OnDestroy();
    }
}
