using UnityEngine;

/// <summary>
/// Fires a passive skill that was rolled on an attack or a hit: its effect, sound and text on the
/// unit, its extra damage and damage over time on the other unit, and its charge refill.
/// </summary>
public class CTriggerPassiveLauncher : CTrigger
{
	int		m_iPassiveIndex;
	int		m_iTargetIndex;

	public CTriggerPassiveLauncher(float fStartTime, float fDurationTime, int iPassiveIndex, int iIndex, int iTargetIndex = 0) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iPassiveIndex = iPassiveIndex;
		m_iTargetIndex = iTargetIndex;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		stSkillPassive sPassive = pSkillControl.GetSkillPassive(m_iPassiveIndex);
		if (sPassive == null || sPassive.iIndex == 0)
			return;

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		if (!string.IsNullOrEmpty(sPassive.strInvokeEffect))
			pUIManager.AddDamageFX(sPassive.strInvokeEffect, pUnit.GetHitPos(), 1f, 2f, false, true);

		if (!string.IsNullOrEmpty(sPassive.strSound))
		{
			CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			pSoundManager.AddPlay(sPassive.strSound);
		}

		if (sPassive.iCodeInvoke != 0)
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pUIManager.AddText2DUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, pLanguageControl.GetText(sPassive.iCodeInvoke), false);
		}

		if (sPassive.btCharge != 0 && pUnit.eUnitType == CUnit.e_UnitType.user)
			pUnit.pPlayerInfo.btChargeCount = (byte)Mathf.Min(pUnit.pPlayerInfo.btChargeMax, pUnit.pPlayerInfo.btChargeCount + sPassive.btCharge);

		CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
		if (pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		// Extra blow: the passive's percent of a normal hit, not a first attack so it does not chain.
		if (sPassive.fDamagePercent > 0f)
			pUnitManager.DamageProcess(pUnit, pTarget, pTarget.GetHitPos(), 0f, false, CCollisionProcess.e_CollisionPart.BODY, sPassive.fDamagePercent);

		if (sPassive.fDotDamagePercent > 0f && sPassive.fDuration > 0f)
		{
			float fDamage = pUnitManager.CalcDamage(pUnit, pTarget, 0f, CUnitManager.e_CriticalType.none, sPassive.fDotDamagePercent);
			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, sPassive.fDuration, pUnit.iIndex, pTarget.iIndex, fDamage, pTarget.GetHitPos(), Color.red, 1f, true, stMissileInfo.e_damageType.DOT, 0));
		}
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
