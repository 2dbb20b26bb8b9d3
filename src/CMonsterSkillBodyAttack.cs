/*
 * Each Update re-enables the unit's body collision part and sets this skill's index on that part;
 * Start does nothing.
 */
using UnityEngine;

public class CMonsterSkillBodyAttack : CMonsterSkill {
	public override void Start()
	{
		
	}
	
	public override void Update ()
	{
		m_pUnit.EnableCollision (CCollisionProcess.e_CollisionPart.BODY,true,0);
		m_pUnit.SetCollisionSkillIndex (CCollisionProcess.e_CollisionPart.BODY,m_iIndex);
	}
}
