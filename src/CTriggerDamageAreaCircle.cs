using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill damage to every attackable unit inside a circle: once at start and then every fInterval
/// seconds until the end. With bFollow the circle moves with the attacker.
/// </summary>
public class CTriggerDamageAreaCircle : CTrigger
{
	Vector3		m_v3Position;
	int			m_iSkillIndex;
	float		m_fRange;
	float		m_fInterval;
	bool		m_bFollow;
	float		m_fNextTime		= 0f;

	public CTriggerDamageAreaCircle(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position, int iSkillIndex, float fRange, float fInterval, bool bFollow = false) : base(fStartTime, fDurationTime, iIndex)
	{
		m_v3Position = v3Position;
		m_iSkillIndex = iSkillIndex;
		m_fRange = fRange;
		m_fInterval = fInterval;
		m_bFollow = bFollow;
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
		// The next tick counts from this frame, so late frames delay later ticks. An interval of 0
		// hits every frame.
		m_fNextTime = Time.time + m_fInterval;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		// If the attacker is missing this tick is lost, since the timer has already moved on.
		if (pAttack == null)
			return;

		// With bFollow the centre is taken at each tick only, so between ticks it stays where the
		// attacker was.
		if (m_bFollow)
			m_v3Position = pAttack.pMove.vPosition;

		// The missile of the attacker's skill level gives the hit effect and sound.
		int iMissileIndex = 0;
		if (pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.pCharacter != null && m_iSkillIndex != 0)
			iMissileIndex = pAttack.pCharacter.GetSkillLevel(m_iSkillIndex).iMissileIndex;

		List<CUnit> lstHit = new List<CUnit>();
		for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
		{
			CUnit pUnit = pUnitManager.lstUnit[i];
			if (pUnit == pAttack || !pUnitManager.AttackAble(pAttack, pUnit, true))
				continue;

			// Height is ignored, and a unit at exactly fRange is not hit.
			if (CDefine.GetDistance2D(m_v3Position, pUnit.pMove.vPosition) < m_fRange)
				lstHit.Add(pUnit);
		}

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		for (int i = 0; i < lstHit.Count; ++i)
		{
			// A percent of 0 means 100%, as in the cone trigger. The skill index decides the rest.
			CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(pAttack, lstHit[i], lstHit[i].GetHitPos(), 0f, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, iMissileIndex, m_iSkillIndex, 1f, CSingleton<CInput>.Instance.eAutoFire);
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
