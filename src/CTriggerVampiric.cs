using UnityEngine;

/// <summary>
/// Life drained from a hit: after fDelay the unit gets iHp back, spread over the rest of the span,
/// with a "+HP" text over it. v3From is where the life was taken.
/// </summary>
public class CTriggerVampiric : CTrigger
{
	int		m_iHp;
	Vector3	m_v3From;
	float	m_fDelay;
	float	m_fRecovered	= 0f;
	bool	m_bText			= false;

	public CTriggerVampiric(float fStartTime, float fDurationTime, int iIndex, int iHp, Vector3 v3From, float fDelay = 0f) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iHp = iHp;
		m_v3From = v3From;
		m_fDelay = fDelay;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		float fHealStart = fStartTime + m_fDelay;
		if (Time.time < fHealStart || m_iHp <= 0)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		if (!m_bText)
		{
			m_bText = true;
			pUIManager.AddText2DUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, "+" + m_iHp + " HP", false);
		}

		float fRate = 1f;
		if (fHealStart < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fHealStart) / (fEndTime - fHealStart));

		float fHeal = m_iHp * fRate - m_fRecovered;
		if (fHeal <= 0f)
			return;
		m_fRecovered += fHeal;

		float fBefore = pUnit.pUnitInfo.fHP;
		pUnit.pUnitInfo.fHP = Mathf.Min(pUnit.pUnitInfo.fMaxHP, fBefore + fHeal);

		if (pUnit.eUnitType == CUnit.e_UnitType.user)
			pUIManager.UpdateHPBarLabel(pUnit, fBefore);
		else if (pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
			pUIManager.UpdateBossHP(pUnit, fBefore);
	}
}
