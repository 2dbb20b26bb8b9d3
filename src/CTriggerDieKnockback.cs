using UnityEngine;

/// <summary>
/// Throws a dead unit back, away from its killer (or backwards when it is its own killer), with a
/// small hop over 0.3 seconds.
/// </summary>
public class CTriggerDieKnockback : CTrigger
{
	int		m_iDieIndex;

	public CTriggerDieKnockback(float fStartTime, float fDurationTime, int iIndex, int iDieIndex) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iDieIndex = iDieIndex;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(m_iDieIndex);
		if (pUnit == null || pUnit.pVisual == null)
			return;

		// Units that never move or resist knockback stay where they fell.
		if (pUnit.eUnitType != CUnit.e_UnitType.user)
		{
			if (pUnit.pMonsterInfo.fSpeedMS == 0f || pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
				return;
		}

		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		Vector3 v3Dir = -pUnit.pVisual.pTransform.forward;
		if (pAttack != null && pAttack != pUnit && pAttack.pMove.vPosition != pUnit.pMove.vPosition)
			v3Dir = pUnit.pMove.vPosition - pAttack.pMove.vPosition;
		v3Dir.y = 0f;
		v3Dir.Normalize();

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.3f, pUnit.iIndex, pUnit.pMove.vPosition, pUnit.pMove.vPosition + v3Dir * 2f, true, 0.5f, true));
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
