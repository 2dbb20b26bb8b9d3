/*
 * Grants a timed evasion bonus to the living members of the owner's team 0. Start adds
 * fAttackAddDamage to each one's fAvoidPercent, shows head and buff effects until the end time,
 * and records who got it. OnDestroy, run by Update once fAttackDelay has passed, subtracts the
 * bonus from those recorded members only.
 */
using UnityEngine;
using System.Collections.Generic;

//=================================================================
public class CPlayerSkill_Jin7_Attribute : CPlayerSkill
{
	private float				m_fEndTime				= 0.0f;
	/// <summary>
	/// Team character keys that received the bonus. Remove in OnDestroy clears each entry, so a
	/// bonus is never taken back twice even if OnDestroy runs again.
	/// </summary>
	private List<byte>			m_listBuffed			= new List<byte>();

	//-------------------------------------------------------------
	public override void Start()
	{
		CUIManager				pUIManager				= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		CTriggerManager			pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager			pUnitManager			= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

		cTeamInfo				pTeamInfo				= m_pUnit.pUser.pUserInfo.GetTeam(0);
		foreach (byte btCharacter in pTeamInfo.dicTeamCharacter.Keys)
		{
			CUnit				pPlayer					= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btCharacter), false);

			if(pPlayer == null || pPlayer.pUnitInfo.bDied == true)
			{
				continue;
			}

	        pUIManager.AddHeadFx(pPlayer, m_sSkillLevel.strEffect1, string.Empty, 1.0f, true, false, m_sSkillLevel.fAttackDelay);
			// The bonus is added rather than set, so it must be undone by subtracting the same
			// value: 20 + 10 = 30 here, then back to 20 in OnDestroy.
			pPlayer.pPlayerInfo.fAvoidPercent += m_sSkillLevel.fAttackAddDamage;
			m_listBuffed.Add(btCharacter);

	        // The buff icon expires at the same moment the skill's end time is reached.
	        pUIManager.AddBuffUnit(pPlayer, 4, Time.time + m_sSkillLevel.fAttackDelay);
		}
		m_fEndTime	= Time.time + m_sSkillLevel.fAttackDelay;
	}
	
	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CUnitManager			pUnitManager			= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		cTeamInfo				pTeamInfo				= m_pUnit.pUser.pUserInfo.GetTeam(0);
		foreach (byte btCharacter in pTeamInfo.dicTeamCharacter.Keys)
		{
			CUnit				pPlayer					= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btCharacter), false);
			
			// Absent members and members that got no bonus at Start are skipped, so a member who
			// died after Start still has the bonus removed.
			if(pPlayer == null || m_listBuffed.Remove(btCharacter) == false)
			{
				continue;
			}

			pPlayer.pPlayerInfo.fAvoidPercent -= m_sSkillLevel.fAttackAddDamage;
		}

		CommonOnDestroy();
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		if(m_fEndTime < Time.time)
		{
			OnDestroy();
		}
	}

	//-------------------------------------------------------------
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	//-------------------------------------------------------------
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
	}

	//-------------------------------------------------------------
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
	}
}
