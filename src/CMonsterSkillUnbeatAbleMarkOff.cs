using UnityEngine;

/// <summary>
/// On start, destroys the unit's unbeatableMarkOn skill if it has one, then destroys itself; Update
/// does nothing.
/// </summary>
public class CMonsterSkillUnbeatAbleMarkOff : CMonsterSkill {
	public override void Start()
	{
		CMonsterSkill pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.unbeatableMarkOn);
		
		if (pSkill != null)
			pSkill.OnDestroy ();
	
		OnDestroy ();
	}
	
	public override void Update()
	{
	}
}
