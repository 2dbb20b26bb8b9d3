using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill damage to every attackable unit inside a cone of fAngle degrees and fRange length, at
/// start and then every fInterval seconds until the end. The cone points at iTargetIndex when it
/// is given, otherwise the way the attacker faces.
/// </summary>
public class CTriggerDamageAreaAngle : CTrigger
{
	Vector3		m_v3Position;
	int			m_iSkillIndex;
	float		m_fRange;
	float		m_fAngle;
	int			m_iTargetIndex;
	float		m_fDamagePercent;
	bool		m_bFirstAttack;
	float		m_fAddDamage;
	float		m_fInterval;
	float		m_fNextTime		= 0f;

	public CTriggerDamageAreaAngle(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position, int iSkillIndex, float fRange, float fAngle, int iTargetIndex, float fDamagePercent, bool bFirstAttack, float fAddDamage, float fInterval) : base(fStartTime, fDurationTime, iIndex)
	{
		m_v3Position = v3Position;
		m_iSkillIndex = iSkillIndex;
		m_fRange = fRange;
		m_fAngle = fAngle;
		m_iTargetIndex = iTargetIndex;
		m_fDamagePercent = fDamagePercent;
		m_bFirstAttack = bFirstAttack;
		m_fAddDamage = fAddDamage;
		m_fInterval = fInterval;
	}

	public override void Start()
	{
		// Setting the next time to now makes the first Update hit at once.
		m_fNextTime = Time.time;
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		if (Time.time < m_fNextTime)
			return;
		// The next tick counts from this frame, not from the due time, so late frames push later
		// ticks back. An interval of 0 hits every frame.
		m_fNextTime = Time.time + m_fInterval;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		if (pAttack == null || pAttack.pVisual == null)
			return;

		Vector3 v3Forward = pAttack.pVisual.pTransform.forward;
		CUnit pTarget = m_iTargetIndex != 0 ? pUnitManager.GetUnit(m_iTargetIndex) : null;
		// The cone points from the fixed origin toward the target. With no target, or a target
		// standing on the origin, the attacker's facing is used.
		if (pTarget != null && pTarget.pMove.vPosition != m_v3Position)
			v3Forward = pTarget.pMove.vPosition - m_v3Position;
		// Flattened so that height differences do not tilt the cone.
		v3Forward.y = 0f;

		int iMissileIndex = 0;
		// Only user units with a skill index get a missile, which supplies the hit effect and
		// sound. All others pass 0 and show none.
		if (pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.pCharacter != null && m_iSkillIndex != 0)
			iMissileIndex = pAttack.pCharacter.GetSkillLevel(m_iSkillIndex).iMissileIndex;

		// A percent of 0 means 100%, as in CalcDamage; the added damage is a percent on top.
		float fDamagePercent = (m_fDamagePercent == 0f ? 1f : m_fDamagePercent) * (1f + m_fAddDamage * 0.01f);

		// Example: a percent of 1.5 with 20 added gives 1.5 × 1.2 = 1.8, and a percent of 0 with 0
		// added gives 1.
		List<CUnit> lstHit = new List<CUnit>();
		for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
		{
			CUnit pUnit = pUnitManager.lstUnit[i];
			if (pUnit == pAttack || !pUnitManager.AttackAble(pAttack, pUnit, true))
				continue;

			// Height is ignored, and a unit at exactly fRange is outside.
			if (CDefine.GetDistance2D(m_v3Position, pUnit.pMove.vPosition) >= m_fRange)
				continue;

			Vector3 v3Dir = pUnit.pMove.vPosition - m_v3Position;
			v3Dir.y = 0f;
			// fAngle is split evenly to each side, so 90 accepts up to 45 degrees off the forward
			// line. A unit on the origin is always inside.
			if (v3Dir != Vector3.zero && Vector3.Angle(v3Forward, v3Dir) > m_fAngle * 0.5f)
				continue;

			lstHit.Add(pUnit);
		}

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		for (int i = 0; i < lstHit.Count; ++i)
		{
			CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(pAttack, lstHit[i], lstHit[i].GetHitPos(), 0f, m_bFirstAttack, CCollisionProcess.e_CollisionPart.BODY, fDamagePercent, 0f, iMissileIndex, m_iSkillIndex, 1f, CSingleton<CInput>.Instance.eAutoFire);
			if (eResult != CUnitManager.e_DamageResult.ok || iMissileIndex == 0)
				continue;

			stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
			if (sMissileInfo.iIndex == 0)
				continue;
			pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstHit[i].GetHitPos(), sMissileInfo.fExplosionScale);
			pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
		}
	}
}
