/*
 * Enlarges the unit for a duration derived from its skill power and grade and tints it with a red
 * rim shader, restoring normal size when the time runs out. The first Update applies the scale,
 * starts the shader trigger and sets the end time. Later passes only wait for that time, and
 * OnDestroy undoes the scale.
 */
using UnityEngine;

//=================================================================
public class CPlayerSkill_FuryExplosion : CPlayerSkill
{
	private bool				m_bMotion				= false;
	private float				m_fEndTime				= 0.0f;

	//-------------------------------------------------------------
	public override void Start()
	{
	}

	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CommonOnDestroy();

		// Scale is restored only when the unit has neither jcob7_Attribute nor slimemong6_Impact,
		// the same test used when scaling up, so units with those skills are left alone both ways.
		// The body returns to pVisual.v3Scale, and the shadow and 3v3 mark return to 1.0.
		if(m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob7_Attribute) == null && m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong6_Impact) == null)
		{
			CVisualManager			pVisual					= (CVisualManager)Manager(EManagerID.MI_START_INIT);
			pVisual.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale);
			if(m_pUnit.pObjectShadowVisual != null)
				pVisual.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, 1.0f);
			if(m_pUnit.pObject3v3MarkVisual != null)
				pVisual.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1.0f);
		}
		return;
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		if(m_bMotion == false)
		{
			m_bMotion = true;

			if(m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob7_Attribute) == null && m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong6_Impact) == null)
			{
				CVisualManager			pVisual					= (CVisualManager)Manager(EManagerID.MI_START_INIT);
				// The body is scaled relative to its own v3Scale, while the shadow and mark are
				// set straight to fEffectScale.
				pVisual.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale * m_sSkillLevel.fEffectScale);
				if(m_pUnit.pObjectShadowVisual != null)
					pVisual.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
				if(m_pUnit.pObject3v3MarkVisual != null)
					pVisual.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
			}

			// The duration in seconds is base + increase * skill power + gradeValue * skill grade.
			// For example, 5 + 0.5 * 4 + 1 * 2 = 9.
			float				fSkillTime				= m_sSkillInfo.fBaseValue + m_sSkillInfo.fIncreaseValue * m_pUnit.pCharacter.GetSkillPower(m_sSkillInfo.iIndex) + m_sSkillInfo.fGradeValue * m_pUnit.pCharacter.GetSkillGrade(m_sSkillInfo.iIndex);

			CTriggerManager			pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			CTriggerUpdateChangeShaderColor	pTriggerShader; 
			// The shader trigger is given the same fSkillTime that sets m_fEndTime below.
			pTriggerShader									= new CTriggerUpdateChangeShaderColor(Time.time, fSkillTime, m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.white, "_RimColor", Color.red, "_RimPower", 10.0f);
			pTriggerManager.CreateTrigger(pTriggerShader);

			m_fEndTime										= Time.time + fSkillTime;
		}
		else
		{
			// This sits in the else branch, so the end check starts on the frame after setup.
			if(m_fEndTime != 0.0f && m_fEndTime < Time.time)
			{
				OnDestroy();
			}
		}
	}

	//-------------------------------------------------------------
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	//-------------------------------------------------------------
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
	}

	//-------------------------------------------------------------
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
	}
}
