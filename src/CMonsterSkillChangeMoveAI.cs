/*
 * Hands the monster's movement over to a new regen point. It copies the first regen entry of the
 * monster's info and places it at the unit's current position, with no regen effect and with the
 * skill's move AI and roaming range. It registers that point with the map manager, sends the unit
 * there through the AI manager, and ends itself within Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMonsterSkillChangeMoveAI : CMonsterSkill
{
	public static int			g_iChangeMoveAI;

	public CMonsterSkillChangeMoveAI()
	{
		return;
	}

	public override void Start()
	{
		stMapRegen _pMapRegen = new stMapRegen();
		_pMapRegen.Copy(m_pUnit.pMonsterInfo.lstMapRegen[0]);
		// Pre-incrementing the shared static counter keeps indices unique across calls: unit 7
		// yields "ChangeMoveAI7:1", then "ChangeMoveAI7:2".
		_pMapRegen.strIndex = "ChangeMoveAI" + m_pUnit.iIndex + ":" + ++g_iChangeMoveAI;
		_pMapRegen.v3Position = m_pUnit.pMove.vPosition;
		_pMapRegen.strRegenEffect = string.Empty;
		_pMapRegen.eMoveAI = m_sMonsterSkill.eMoveAI;
		_pMapRegen.fRoamingRange = m_sMonsterSkill.fRoamingRange;

		List<stMapRegen> _lstMapRegen = new List<stMapRegen>();
		_lstMapRegen.Add(_pMapRegen);

		CMapManager _pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		_pMapManager.AddMapRegenList(_lstMapRegen);

		CAIManager _pAIMgr = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
		_pAIMgr.PathActionMoveRegenPoint(m_pUnit, _pMapRegen.strIndex);

		OnDestroy();
	}

	public override void Update()
	{
		return;
	}
}
