/*
 * Runs an arrow skill whose hit arms a delayed area shock. Shoot launches the missile.
 * DamageAfterProcess records the struck unit and schedules a shock one second later. Update then
 * damages every attackable unit within a radius of that unit's current position. If the gold arrow
 * option is equipped, a second shock follows 0.2 seconds later using the gold arrow damage option.
 * HitAfterProcess applies knockback, and rolling ends the skill at once.
 */
using UnityEngine;
using System.Collections.Generic;

/************************************************************************/
/* 스킬 설명: 쇼크화살 슈팅
/*************************************************************************/
public class CPlayerSkillSilverArrow : CPlayerSkill
{
	/// <summary>
	/// Zero means no shock is scheduled; otherwise it holds the Time.time at which the shock fires.
	/// </summary>
	float m_fShockTime;
	/// <summary>
	/// Index of the unit hit by the arrow, looked up again when the shock fires so the center
	/// follows that unit's current position.
	/// </summary>
	int m_iShockUnit;
	/// <summary>
	/// Set when a shock starts so later frames do nothing; it is cleared only to allow the one gold
	/// arrow repeat.
	/// </summary>
	bool m_bShockProcess;

	/// <summary>
	/// False for the first shock and true for the gold arrow repeat, which picks a different damage
	/// option.
	/// </summary>
	bool m_bGoldArrow;

	public CPlayerSkillSilverArrow() { }

	public override void Start()
	{
		m_fShockTime = 0.0f;
		m_iShockUnit = 0;
		m_bShockProcess = false;
		m_bGoldArrow = false;
		m_pUnit.SetAnimSubState(1);
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return;
		}

		if (m_bShockProcess)
			return;

		// Stays idle until DamageAfterProcess sets a time.
		if (m_fShockTime != 0.0f && m_fShockTime < Time.time)
		{
			m_bShockProcess = true;
			float fRadius = m_sSkillInfo.fValue2;
			// 피해를 주는 반경 스킬 강화 계산
			CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
			stSkillOption skillOption = pSkillControl.GetSkillOption(stSkillOption.e_Type.silverArrow_shockRange);
			byte cOptionLevel = m_pEquipSkill.GetOptionLevel(stSkillOption.e_Type.silverArrow_shockRange);
			if (0 != cOptionLevel)
				fRadius = m_sSkillInfo.fValue2 + (skillOption.fBaseValue1 + skillOption.fLevelValue1 * (cOptionLevel - 1) * 0.01f);

			CUnitManager pUnitManager = Manager(CManager.EManagerID.MI_UNIT_MANAGER) as CUnitManager;
			CUnit pShockUnit = null;
			List<CUnit> lstHitUnit = new List<CUnit>();
			// 충격을 가한 위치 기준으로 충격대상 선정
			CUnit pCenterUnit = pUnitManager.GetUnit(m_iShockUnit);
			// If the struck unit is gone, no unit is hit, but the gold arrow repeat below is still
			// scheduled.
			if (pCenterUnit != null)
			{
				for (int cnt = 0; cnt < pUnitManager.lstUnit.Count; cnt++)
				{
					pShockUnit = pUnitManager.lstUnit[cnt];
					if (pUnitManager.AttackAble(m_pUnit, pShockUnit) == false)
						continue;

					float fDist = CDefine.GetDistance2D(pCenterUnit.pMove.vPosition, pShockUnit.pMove.vPosition);
					// Strictly inside the radius; the center unit is at distance 0, so it is
					// included when attackable.
					if (fDist < fRadius)
					{
						lstHitUnit.Add(pShockUnit);
					}
				}
			}

			CUIManager pUIManager = Manager(CManager.EManagerID.MI_UI_MANAGER) as CUIManager;
			CSoundManager pSoundManager = Manager(CManager.EManagerID.MI_SOUND_MANAGER) as CSoundManager;

			float fDamage = m_sSkillInfo.fValue3;
			stSkillOption.e_Type eSkillOption = stSkillOption.e_Type.silverArrow_shockDamage;
			if (m_bGoldArrow)
				eSkillOption = stSkillOption.e_Type.silverArrow_goldArrow;
			// 데미지를 계산
			skillOption = pSkillControl.GetSkillOption(eSkillOption);
			cOptionLevel = m_pEquipSkill.GetOptionLevel(eSkillOption);
			if (0 != cOptionLevel)
				fDamage = m_sSkillInfo.fValue3 + (skillOption.fBaseValue1 + skillOption.fLevelValue1 * (cOptionLevel - 1));

			for (int cnt = 0; cnt < lstHitUnit.Count; cnt++)
			{
				CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(m_pUnit, lstHitUnit[cnt], lstHitUnit[cnt].GetHitPos(), fDamage);
				// Explosion effect and sound play only for ok or autoRoll results.
				if (eResult == CUnitManager.e_DamageResult.ok || eResult == CUnitManager.e_DamageResult.autoRoll)
				{
					CMissileManager pMissileManager = Manager(CManager.EManagerID.MI_MISSILE_MANAGER) as CMissileManager;
					stMissileInfo stMissile = pMissileManager.GetMissileInfo(m_sSkillInfo.iMissileIndex);
					if (stMissile.iIndex != 0)
					{
						pUIManager.AddDamageFX(stMissile.strExplosionFile, lstHitUnit[cnt].GetHitPos(), stMissile.fExplosionScale);
						pSoundManager.AddPlay(stMissile.strExplosionSound);
					}
				}
			}

			byte cTempOptionLevel = m_pEquipSkill.GetOptionLevel(stSkillOption.e_Type.silverArrow_goldArrow);

			// Runs after the first shock only; after the gold arrow shock, m_bShockProcess stays
			// true, so nothing more fires.
			if (!m_bGoldArrow)
			{
				if (0 < cTempOptionLevel)
				{
					m_fShockTime = Time.time + 0.2f;
					m_bShockProcess = false;
					m_bGoldArrow = true;
				}
			}
		}
	}

	public override bool Shoot(Ray ray)
	{
		int iMissileIndex = m_sSkillInfo.iMissileIndex;
		// 능력치에 따른 파일
		CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
		stSkillOption skillOption = pSkillControl.GetSkillOption(stSkillOption.e_Type.silverArrow_goldArrow);
		byte cOptionLevel = m_pEquipSkill.GetOptionLevel(stSkillOption.e_Type.silverArrow_goldArrow);
		// Any gold arrow option level swaps in that option's missile.
		if (0 != cOptionLevel)
			iMissileIndex = skillOption.iMissileIndex;

		CMissileManager pMissileManager = Manager(CManager.EManagerID.MI_MISSILE_MANAGER) as CMissileManager;
		stMissileInfo stMissile = pMissileManager.GetMissileInfo(iMissileIndex);
		// An index of 0 means no missile info was found, so nothing is fired.
		if (stMissile.iIndex == 0)
			return false;

		// Aims at a point 100 units along the ray.
		pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * 100.0f, iMissileIndex, stMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket", Vector3.zero, ray.origin);

		return true;
	}

	// 피해 적용 후 처리
	public override void DamageAfterProcess()
	{
		if (m_pOtherUnit == null)
			return;

		// Only the first damage arms the shock; later hits see a nonzero time and are ignored.
		if (m_fShockTime == 0.0f)
		{
			m_fShockTime = Time.time + 1.0f;
			m_iShockUnit = m_pOtherUnit.iIndex;
		}
	}

	// 탄착지점 판단이 끝나고 처리
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if (m_pOtherUnit == null)
			return;

		CUnitManager pUnitManager = Manager(CManager.EManagerID.MI_UNIT_MANAGER) as CUnitManager;
		// Knocks the hit unit back from the caster's position, with strength fValue1.
		pUnitManager.SkillHitAfterOption(m_pOtherUnit, m_pUnit.iIndex, stMonsterSkill.e_Option.knockBack, 0.1f, m_pUnit.pMove.vPosition, m_sSkillInfo.fValue1, m_sSkillInfo.iIndex, SLOW_PERCENT);
	}
}
