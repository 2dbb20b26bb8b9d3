/// <summary>
/// Has empty Start and Update, so it performs no action itself.
/// </summary>
public class CMonsterSkillStunOptionImmune : CMonsterSkill
{
    public CMonsterSkillStunOptionImmune()
    {
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
