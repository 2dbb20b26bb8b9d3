using UnityEngine;

/// <summary>
/// Gives the unit the monster skill of the given type when the trigger starts.
/// </summary>
public class CTriggerCreateMonsterSkill : CTrigger
{
	stMonsterSkill.e_Type	m_eType;
	bool					m_bActiveSkill;
	bool					m_bImmediately;

	public CTriggerCreateMonsterSkill(float fStartTime, float fDurationTime, int iIndex, stMonsterSkill.e_Type eType, bool bActiveSkill, bool bImmediately) : base(fStartTime, fDurationTime, iIndex)
	{
		m_eType = eType;
		m_bActiveSkill = bActiveSkill;
		m_bImmediately = bImmediately;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		// User units never get monster skills.
		if (pUnit == null || pUnit.eUnitType == CUnit.e_UnitType.user)
			return;

		CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(m_eType);
		// Index 0 means the card data has no skill of this type, so nothing is created.
		if (sMonsterSkill.iIndex == 0)
			return;

		CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
		pAIManager.CreateMonsterSkill(pUnit, sMonsterSkill.iIndex, m_bActiveSkill, m_bImmediately);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
