using UnityEngine;

/// <summary>
/// Puts the stun stars effect over the unit's head for fTime seconds.
/// </summary>
public class CTriggerAddStunStar : CTrigger
{
	string	m_strPrefab;
	float	m_fTime;
	string	m_strBip;
	float	m_fScale;

	public CTriggerAddStunStar(float fStartTime, float fDurationTime, int iIndex, string strPrefab, float fTime = 0f, string strBip = "", float fScale = 1f) : base(fStartTime, fDurationTime, iIndex)
	{
		m_strPrefab = strPrefab;
		m_fTime = fTime;
		m_strBip = strBip;
		m_fScale = fScale;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		// Dead or missing units get no effect. m_fTime goes to the UI manager with the effect, so
		// this trigger needs no Update or cleanup of its own.
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pUIManager.AddHeadFx(pUnit, m_strPrefab, m_strBip, m_fScale, true, true, m_fTime);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
