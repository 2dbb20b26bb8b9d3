/// <summary>
/// Start and Update are empty here, so the skill does no work of its own.
/// </summary>
public class CMonsterSkillLinkImmune : CMonsterSkill
{
    public CMonsterSkillLinkImmune()
    {
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
