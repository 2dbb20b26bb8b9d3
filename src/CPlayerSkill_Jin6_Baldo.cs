/*
 * Runs a multi-stage sword skill through the animation states Skill6, S_Second6, S_Third6 and
 * S_Fourth6. The Skill6 windup schedules an area hit after fMissileDelay. If no target is recorded
 * by HitAfterProcess, the skill ends; otherwise the background darkens, nearby missiles are
 * cleared, and Second/Third repeat btMotionCount extra times before Attack and UpperCut switch to
 * the Fourth finisher. Update drives every stage from the flags and times below and calls UpperCut
 * last. Each ending goes through OnDestroy, which removes triggers and restores the background and
 * animation speed.
 */
using UnityEngine;
using System.Collections.Generic;

//=================================================================
public class CPlayerSkill_Jin6_Baldo : CPlayerSkill
{
	/// <summary>
	/// Set once the darkened background and the missile clearing have been created, so each is made
	/// only once per cast.
	/// </summary>
	private bool				m_bDisplay				= false;
	private float				m_fUpdateTime			= 0.0f;
	private float				m_fEffectTime1			= 0.0f;
	/// <summary>
	/// m_fMotionTime1 opens the Second/Third stage 0.2 s after the area hit, and resetting it to 0
	/// keeps that stage open for repeats. m_fMotionTime2 is the moment Third may follow Second.
	/// </summary>
	private float				m_fMotionTime1			= 0.0f;
	private float				m_fMotionTime2			= 0.0f;
	private bool				m_bMotion				= false;
	private bool				m_bMotion2				= false;
	private bool				m_bMotion3				= false;
	private bool				m_bMotion4				= false;
	private bool				m_bAttack				= false;
	private bool				m_bDamage				= false;
	private CAnimatorController.e_State	m_eState;
	private int					m_iRepeatCount			= 0;
	private int					m_iMaxRepeatCount		= 0;
	private Vector3				m_v3StartPos			= Vector3.zero;
	/// <summary>
	/// Units already hit by this cast. HitAfterProcess uses it to apply effects once per target,
	/// and Update treats an empty list as a miss.
	/// </summary>
	private List<int>			m_lstTargetIndex		= new List<int>();

	//-------------------------------------------------------------
	public override void Start()
	{
		m_fUpdateTime						= 0.0f;
		m_bMotion							= false;
		m_bAttack							= false;
		m_eState							= CAnimatorController.e_State.Skill6;

		m_iMaxRepeatCount					= m_sSkillLevel.btMotionCount;
	}

	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CTriggerManager			pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

		// This unit's move, damage-area, missile-clearing and damage-FX triggers are removed by
		// unit index. The shake, vibration and background triggers are removed by type alone,
		// without an index.
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
		pTriggerManager.RemoveTrigger(typeof(CTriggerShakeCamera));
		pTriggerManager.RemoveTrigger(typeof(CTriggerVibrate));
		pTriggerManager.RemoveTrigger(typeof(CTriggerBackGroundShaderBlack));
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDamageAreaCircle));
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDestroyMissileAtRange));
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerAddDamageFX));

		CMapManager				pMapManager				= (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		pMapManager.BackGroundShaderRevert();
		
		CommonOnDestroy();

		// Animation speed is reset last, after the common cleanup.
		m_pUnit.SetAnimSpeed(1.0f);
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		// A roll cancels the skill at any stage.
		if(m_pUnit.pUnitInfo.bRoll == true)
		{
			OnDestroy();
			return;
		}

		if(m_bMotion == false)
		{
			// Uses the next animation state, so the windup is caught as soon as the transition
			// starts. Until then, Skill6 is requested every frame.
			if(m_pUnit.GetNextAnimState() == m_eState)
			{
				m_bMotion = true;
				m_v3StartPos = m_pUnit.pMove.vPosition;
				m_fEffectTime1 = Time.time + m_sSkillLevel.fMissileDelay;
				m_fMotionTime1 = Time.time + m_sSkillLevel.fMissileDelay + (0.2f);

				CTriggerManager			pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
				CTriggerDamageAreaCircle	pTriggerDamageArea;
				pTriggerDamageArea								= new CTriggerDamageAreaCircle(Time.time + m_sSkillLevel.fMissileDelay, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f, false);
				pTriggerManager.CreateTrigger(pTriggerDamageArea);

				CDefine.v3Temp							= m_pUnit.pMove.vPosition;
				// The ground warning effect is placed at the nav-mesh height found within 100
				// units. If no sample is found, the unit's own y is kept.
				if(UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100, -1) == true)
					CDefine.v3Temp.y					= CDefine.pNavMeshHit.position.y;

				CUIManager				pUIManager 				= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
				pUIManager.AddDamageFX(m_sSkillLevel.strEffect2, CDefine.v3Temp, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fMissileDelay, false, true);
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState, false);
			}
		}
		else
		{
			// When the area hit is due, effect1 appears above the unit, but only if a target is
			// already recorded at that moment.
			if(m_fEffectTime1 != 0.0f && m_fEffectTime1 <= Time.time)
			{
				m_fEffectTime1 = 0.0f;
				if(m_lstTargetIndex.Count != 0)
				{
					CUIManager				pUIManager 				= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
					pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, m_pUnit.pMove.vPosition + new Vector3(0.0f, 0.5f, 0.0f), m_sSkillLevel.fEffectScale, 2.0f, false, true);
				}
			}

			CAnimatorController.e_State		eState					= m_pUnit.GetAnimState();
			CAnimatorController.e_State		eNextState				= m_pUnit.GetNextAnimState();
			m_fUpdateTime											+= Time.deltaTime;

			if(m_fMotionTime1 < Time.time)
			{
				// Reached 0.2 s after the area hit. No recorded target means the strike missed,
				// and the skill ends.
				if(m_lstTargetIndex.Count == 0)
				{
					OnDestroy();
					return;
				}
				if(m_bDisplay == false)
				{
					m_bDisplay					= true;
					CTriggerManager			pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
					
					CTriggerBackGroundShaderBlack pTrigger				= new CTriggerBackGroundShaderBlack(Time.time, 0.0f, "Mobile/BlackScale");

					pTriggerManager.CreateTrigger(pTrigger);


					CTriggerDestroyMissileAtRange			pTriggerMissile;
					pTriggerMissile									= new CTriggerDestroyMissileAtRange(Time.time, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillLevel.fAttackDistance, false, false);
					pTriggerManager.CreateTrigger(pTriggerMissile);
				}

				if(m_bMotion2 == false)
				{
					m_eState							= CAnimatorController.e_State.S_Second6;
					if(eNextState == m_eState)
					{
						m_bMotion2							= true;
						// Third is held back for fMotionDelay divided by the animation speed: 0.6
						// / 1.5 gives 0.4 s.
						m_fMotionTime2						= Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
					}
					else
					{
						m_pUnit.SetAnimState((int)m_eState, false);
					}
				}
				else if(m_fMotionTime2 < Time.time)
				{
					if(m_bMotion3 == false)
					{
						m_eState						= CAnimatorController.e_State.S_Third6;
						if(eNextState == m_eState)
						{
							m_bMotion3						= true;
							// Each entry into Third while repeats remain resets the Second/Third
							// flags and times, so the pair plays again at once. With btMotionCount
							// 2, it plays three times in all. Only the last pass leaves m_bMotion3
							// set, so the next frame calls Attack.
							if(m_iRepeatCount < m_iMaxRepeatCount)
							{
								m_iRepeatCount++;

								m_fMotionTime1				= 0.0f;
								m_fMotionTime2				= 0.0f;
								m_bMotion2					= false;
								m_bMotion3					= false;
							}
						}
						else
						{
							m_pUnit.SetAnimState((int)m_eState, false);
						}
					}
					else
					{
						Attack();
					}
				}
			}

			// After UpperCut starts the finisher, speed is set back to 1 and Fourth is requested
			// until the next state confirms it.
			if(m_bDamage == true)
			{
				if(m_bMotion4 == false)
				{
					m_pUnit.SetAnimSpeed(1.0f);
					m_eState								= CAnimatorController.e_State.S_Fourth6;
					if(eNextState == m_eState)
					{
						m_bMotion4								= true;
					}
					else
					{
						m_pUnit.SetAnimState((int)m_eState, false);
					}
				}
			}

			// The skill ends once the finisher has begun and neither the current nor the next
			// animation state is any of the four skill states.
			if(m_bDamage == true && eState != CAnimatorController.e_State.Skill6 && eNextState != CAnimatorController.e_State.Skill6 && eState != CAnimatorController.e_State.S_Second6 && eNextState != CAnimatorController.e_State.S_Second6 && eState != CAnimatorController.e_State.S_Third6 && eNextState != CAnimatorController.e_State.S_Third6 && eState != CAnimatorController.e_State.S_Fourth6 && eNextState != CAnimatorController.e_State.S_Fourth6)
			{
				OnDestroy();
			}
		}

		// Called after the stage logic, so an Attack raised this frame starts the finisher in the
		// same Update.
		UpperCut();
	}

	//-------------------------------------------------------------
	public bool IsPossibleNextAttack()
	{
		// True once the windup animation has been caught.
		return m_bMotion;
	}

	//-------------------------------------------------------------
	public void Attack()
	{
		// Only raises the flag; UpperCut acts on it at the end of Update.
		m_bAttack								= true;
	}

	//-------------------------------------------------------------
	void UpperCut()
	{
		if(m_bAttack == false)
		{
			return;
		}

		// The finish plays only once every repeat has been used.
		if(m_iRepeatCount < m_iMaxRepeatCount)
		{
			return;
		}

		// Runs once. Forcing every stage flag true and both times to 0 stops the Second/Third
		// logic from requesting its states again, and m_bDamage hands control to the finisher and
		// end checks.
		if(m_bDamage == false)
		{
			m_fMotionTime1	= 0.0f;
			m_fMotionTime2	= 0.0f;
			m_bMotion		= true;
			m_bMotion2		= true;
			m_bMotion3		= true;
			m_bDamage		= true;

			m_eState		= CAnimatorController.e_State.S_Fourth6;
			m_pUnit.SetAnimState((int)m_eState, false);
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

		// Each unit is processed on its first hit only.
		if(m_lstTargetIndex.Exists(
			delegate(int value)
			{
				return (m_pOtherUnit.iIndex == value);
			}) == false)
		{
			m_lstTargetIndex.Add(m_pOtherUnit.iIndex);

			CTriggerManager			pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER); 

			// Requires lstOption, lstOptionTime and lstOptionValue to have at least one entry.
			// Option 0 uses the cast's start position as its origin. The damage trigger starts
			// when lstOptionTime[0] ends and is given a length of fAttackDelay * btAttackCount,
			// for example 0.2 * 5 = 1.0.
			CTriggerSkillHitAfterOption	pTriggerOption		= new CTriggerSkillHitAfterOption(Time.time, 0.0f, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_v3StartPos, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex, 0.0f);

			pTriggerManager.CreateTrigger(pTriggerOption);

			CTriggerSkillDamage		pTriggerDamage			= new CTriggerSkillDamage(Time.time + m_sSkillLevel.lstOptionTime[0], m_sSkillLevel.fAttackDelay * m_sSkillLevel.btAttackCount, m_pUnit.iIndex, m_pOtherUnit.iIndex, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDelay);

			pTriggerManager.CreateTrigger(pTriggerDamage);

			// A second option, when configured, starts after option 0's time and uses the
			// attacker's current position as its origin.
			if(m_sSkillLevel.lstOption.Count > 1)
			{
				CTriggerSkillHitAfterOption	pTriggerOption2		= new CTriggerSkillHitAfterOption(Time.time + m_sSkillLevel.lstOptionTime[0], 0.0f, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[1], m_sSkillLevel.lstOptionTime[1], m_pUnit.pMove.vPosition, m_sSkillLevel.lstOptionValue[1], m_sSkillInfo.iIndex, 0.0f);

				pTriggerManager.CreateTrigger(pTriggerOption2);
			}
		}
	}
}
