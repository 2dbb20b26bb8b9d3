using UnityEngine;

/// <summary>
/// Damage over time on the unit iIndex: fDamage every fInterval seconds for the trigger's span.
/// The trigger belongs to the damaged unit, so a second dot on it only resets the timer.
/// </summary>
public class CTriggerDotDamage : CTrigger
{
	int								m_iAttackIndex;
	float							m_fDamage;
	Vector3							m_v3Point;
	Color							m_color;
	float							m_fInterval;
	bool							m_bImmediately;
	stMissileInfo.e_damageType		m_eDamageType;
	int								m_iRelicIndex;
	float							m_fNextTime		= 0f;

	public CTriggerDotDamage(float fStartTime, float fDurationTime, int iAttackIndex, int iIndex, float fDamage, Vector3 v3Point, Color color, float fInterval, bool bImmediately, stMissileInfo.e_damageType eDamageType, int iRelicIndex) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iAttackIndex = iAttackIndex;
		m_fDamage = fDamage;
		m_v3Point = v3Point;
		m_color = color;
		m_fInterval = fInterval;
		m_bImmediately = bImmediately;
		m_eDamageType = eDamageType;
		m_iRelicIndex = iRelicIndex;
	}

	public override void Start()
	{
		m_fNextTime = m_bImmediately ? Time.time : Time.time + m_fInterval;

		if (m_iRelicIndex > 0)
		{
			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pAttack = pUnitManager.GetUnit(m_iAttackIndex);
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			if (pAttack != null)
				pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pAttack, m_iRelicIndex);
		}
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		if (Time.time < m_fNextTime)
			return;
		m_fNextTime = Time.time + m_fInterval;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pTarget = pUnitManager.GetUnit(iIndex);
		if (pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		// With the attacker gone the dot goes on as the unit's own damage, past the hostility check.
		CUnit pAttack = pUnitManager.GetUnit(m_iAttackIndex);
		bool bSkipAttackAble = (pAttack == null);
		if (pAttack == null)
			pAttack = pTarget;

		pUnitManager.DamageProcess(pAttack, pTarget, pTarget.GetHitPos(), m_fDamage, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, 0, 0, 1f, CInput.e_AutoFire.none, m_eDamageType, bSkipAttackAble);
	}
}
