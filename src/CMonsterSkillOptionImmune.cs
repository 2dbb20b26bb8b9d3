/// <summary>
/// Monster skill with no behaviour of its own: Start and Update do nothing.
/// </summary>
public class CMonsterSkillOptionImmune : CMonsterSkill
{
    public CMonsterSkillOptionImmune()
    {
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
