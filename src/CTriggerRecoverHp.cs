using UnityEngine;

/// <summary>
/// Heals iHp to the unit, spread evenly over the trigger's span (all at once for a zero span),
/// never above its max HP, and refreshes its HP bar.
/// </summary>
public class CTriggerRecoverHp : CTrigger
{
	int		m_iHp;
	float	m_fRecovered	= 0f;

	public CTriggerRecoverHp(float fStartTime, float fDurationTime, int iIndex, int iHp) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iHp = iHp;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		float fRate = 1f;
		if (fStartTime < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));

		float fHeal = m_iHp * fRate - m_fRecovered;
		if (fHeal <= 0f)
			return;
		m_fRecovered += fHeal;

		float fBefore = pUnit.pUnitInfo.fHP;
		pUnit.pUnitInfo.fHP = Mathf.Min(pUnit.pUnitInfo.fMaxHP, fBefore + fHeal);

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		if (pUnit.eUnitType == CUnit.e_UnitType.user)
			pUIManager.UpdateHPBarLabel(pUnit, fBefore);
		else if (pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
			pUIManager.UpdateBossHP(pUnit, fBefore);
		else
			pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pUnit, CUIManager.cGameText.e_Type.hpbar, string.Empty, false, pUnit.pUnitInfo.fHP, pUnit.pUnitInfo.fMaxHP);
	}
}
