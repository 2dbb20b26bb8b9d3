using UnityEngine;

/// <summary>
/// Deals damage worked out earlier (by the skill) once, when the option's time runs out.
/// </summary>
public class CTriggerAfterDamage : CTrigger
{
	int		m_iTargetIndex;
	int		m_iMissileIndex;
	float	m_fDamage;

	public CTriggerAfterDamage(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex, int iMissileIndex, float fDamage) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iTargetIndex = iTargetIndex;
		m_iMissileIndex = iMissileIndex;
		m_fDamage = fDamage;
	}

	public override void Start()
	{
		// The damage is a fixed amount worked out beforehand, not a percent. Only a hit that
		// returns ok shows the explosion.
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
		if (pAttack == null || pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(pAttack, pTarget, pTarget.GetHitPos(), m_fDamage, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, m_iMissileIndex);
		if (eResult != CUnitManager.e_DamageResult.ok)
			return;

		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_iMissileIndex);
		// A missile index of 0 from the lookup means there is no such missile, so no explosion
		// effect is shown.
		if (sMissileInfo.iIndex == 0)
			return;
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, pTarget.GetHitPos(), sMissileInfo.fExplosionScale);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
