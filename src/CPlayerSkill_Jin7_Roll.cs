/*
 * Handles a roll that damages nearby enemies, deletes enemy missiles around the roller and
 * attaches two slash effects to the unit. Start creates a damage circle of radius 1.5 and the
 * effects. SetEndTime supplies the roll's length and end moment. Update, in 0.1 s steps, clears
 * missiles, returns the effects halfway through, and ends the roll at the end moment, refilling
 * the evasion gauge if any missile was caught.
 */
using UnityEngine;

//=================================================================
public class CPlayerSkill_Jin7_Roll : CPlayerSkill
{
	private float				m_fUpdateTime			= 0.0f;
	/// <summary>
	/// Stays true once any step has deleted a missile, so the refill depends on the whole roll, not
	/// just the last step.
	/// </summary>
	private bool				m_bDestroyMissile		= false;
	/// <summary>
	/// m_fEndTime is the roll's length and m_fDestroyTime the moment it ends; both come from
	/// SetEndTime. While m_fDestroyTime is 0, the first step ends the roll.
	/// </summary>
	private float				m_fEndTime				= 0.0f;
	private float				m_fDestroyTime			= 0.0f;
	private CVisual				m_pVisualSlash			= null;
	private CVisual				m_pVisualSlash2			= null;
	private bool				m_bDestroySlash			= false;
	private float				m_fStartTime			= 0.0f;

	//-------------------------------------------------------------
	public override void Start()
	{
		m_fStartTime					= Time.time;

		CTriggerManager			pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		// The radius of 1.5 matches the missile-clearing range used in Update.
		CTriggerDamageAreaCircle pTriggerDamageArea			= new CTriggerDamageAreaCircle(Time.time, m_fEndTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, 1.5f, 0.1f, true);

		pTriggerManager.CreateTrigger(pTriggerDamageArea);

		CVisualManager			pVisualManager				= (CVisualManager)Manager(EManagerID.MI_START_INIT);
		m_pVisualSlash										= pVisualManager.AddNotUseVisual("Prefabs/FX/FX_Luci2_5", false, m_pUnit.pMove.vPosition, default(Quaternion), false);
		pVisualManager.SetParticleScale(m_pVisualSlash.sVisualIndex, 1.0f);
		// Parenting to the unit's transform makes the slashes follow the roll.
		m_pVisualSlash.pTransform.parent					= m_pUnit.pVisual.pTransform;

		m_pVisualSlash2										= pVisualManager.AddNotUseVisual("Prefabs/FX/FX_Luci2_6", false, m_pUnit.pMove.vPosition, default(Quaternion), false);
		pVisualManager.SetParticleScale(m_pVisualSlash2.sVisualIndex, 1.0f);
		m_pVisualSlash2.pTransform.parent					= m_pUnit.pVisual.pTransform;
	}

	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CVisualManager			pVisualManager				= (CVisualManager)Manager(EManagerID.MI_START_INIT);
		CMissileManager			pMissileManager				= (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
		// Each effect is marked unused and moved back under the missile model root, the same
		// return that Update does halfway through.
		if(m_pVisualSlash != null)
		{
			pVisualManager.SetUseVisual(m_pVisualSlash.sVisualIndex, false);
			m_pVisualSlash.pTransform.parent				= pMissileManager.goModelMissile.transform;
		}

		if(m_pVisualSlash2 != null)
		{
			pVisualManager.SetUseVisual(m_pVisualSlash2.sVisualIndex, false);
			m_pVisualSlash2.pTransform.parent				= pMissileManager.goModelMissile.transform;
		}

		CommonOnDestroy();
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		m_fUpdateTime										+= Time.deltaTime;

		// Work runs at most about ten times a second. The timer is reset rather than reduced, so
		// leftover time is dropped.
		if(0.1f < m_fUpdateTime)
		{
			m_fUpdateTime									= 0.0f;

			CMissileManager			pMissileManager			= (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);						

			bool bDestroyMissile							= false;
			bDestroyMissile = pMissileManager.DestroyMissileAtRange(m_pUnit.iIndex, m_pUnit.pMove.vPosition, 1.5f, true, true);
			if(bDestroyMissile == true)
			{
				m_bDestroyMissile								= true;
			}

			// This is the halfway point: for a 0.6 s roll started at 10.0, the slashes are
			// returned at the first step after 10.3.
			if(m_fStartTime + m_fEndTime * 0.5f < Time.time && m_bDestroySlash == false)
			{
				m_bDestroySlash = true;
				CVisualManager			pVisualManager			= (CVisualManager)Manager(EManagerID.MI_START_INIT);
				if(m_pVisualSlash != null)
				{
					pVisualManager.SetUseVisual(m_pVisualSlash.sVisualIndex, false);
					m_pVisualSlash.pTransform.parent				= pMissileManager.goModelMissile.transform;
				}
	
				if(m_pVisualSlash2 != null)
				{
					pVisualManager.SetUseVisual(m_pVisualSlash2.sVisualIndex, false);
					m_pVisualSlash2.pTransform.parent				= pMissileManager.goModelMissile.transform;
				}
			}
			if(m_fDestroyTime < Time.time)
			{
				if(m_bDestroyMissile == true)
				{
					// The evasion gauge is set to its cooldown value only if this roll deleted at
					// least one missile.
					m_pUnit.pPlayerInfo.fAvoidGage			= m_pUnit.pPlayerInfo.fAvoidCoolTime;
				}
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
	}

	//-------------------------------------------------------------
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
		CUnitManager			pUnitManager			= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		// Every hit pushes the target with the knockBack option, using the roller's current
		// position as the origin.
		pUnitManager.SkillHitAfterOption(m_pOtherUnit, m_pUnit.iIndex, stMonsterSkill.e_Option.knockBack, 0.1f, m_pUnit.pMove.vPosition, 0.5f, 0, 0.0f);
	}

	//-------------------------------------------------------------
	public void SetEndTime(float fTime)
	{
		m_fEndTime = fTime;

		// The end moment is measured from this call: a length of 0.6 at time 10.0 ends at 10.6.
		m_fDestroyTime = Time.time + m_fEndTime;
		return;
	}
}
