/*
 * Runs a one-shot napalm skill as a per-frame state machine. It keeps requesting the Skill4
 * animation until the unit enters it, waits the motion delay, then fires one missile at the
 * nearest enemy in range or at a point straight ahead. It also schedules a circular damage trigger
 * for the missile's arrival and ends itself shortly after. DamageAfterProcess spreads damage from
 * the struck unit to other attackable units nearby and plays explosion effects for hits that
 * succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Crow4_Napalm : CPlayerSkill
{
	/// <summary>
	/// Fire time: the motion delay divided by animation speed, so a delay of 0.6 at speed 1.5 fires
	/// 0.4 s after Skill4 is entered.
	/// </summary>
	float m_fStartTime;
	float m_fDestroyTime;
	/// <summary>
	/// Set once Skill4 is confirmed; m_bAttack is then set once firing is attempted, so each phase
	/// runs a single time.
	/// </summary>
	bool m_bMotion = false;
	bool m_bAttack = false;
	
	public CPlayerSkill_Crow4_Napalm()
	{
	}
	
	public override void Start()
	{
	}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}
	
	public override void Update ()
	{
		if(!m_bMotion)
		{
			CAnimatorController.e_State eCurstate = m_pUnit.GetAnimState();
			if(eCurstate == CAnimatorController.e_State.Skill4 )
			{
				m_bMotion = true;
				m_fStartTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
			}
			else
				m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill4);
		}
		else if(!m_bAttack)
		{
			// 시작
			if(m_fStartTime < Time.time)
			{
				// Set before the missile lookup, so a failed lookup is not retried; the destroy
				// time then stays zero and the skill ends on the next frame.
				m_bAttack = true;
				
				// 미사일 생성
				CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo tMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
				if(tMissileInfo.iIndex == 0)
					return;

				//탄착지 구하기
				CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
				CUnit pNearCrow = pUnitManager.SearchToNearestEnemy(m_pUnit, false );			
			
				// Default impact point is fSearchDistance ahead along the unit's facing.
				Vector3 v3TargetPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

				if ( pNearCrow != null )
				{
					float fDist = Vector3.Distance(m_pUnit.pMove.vPosition, pNearCrow.pMove.vPosition);
					// The nearest enemy replaces the default only when it is strictly closer than
					// the search distance.
					if (fDist < m_sSkillLevel.fSearchDistance)
					{
						v3TargetPos = pNearCrow.pMove.vPosition; 
					}
				}
			
				
				CAnimatorController.e_State eCurstate = m_pUnit.GetAnimState();
				CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
				// Turning is skipped while a roll is current or queued, so the roll's facing is
				// kept.
				if(eCurstate != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
				{
					m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos );
					m_pUnit.pMove.v2UIPosition = Vector2.zero;
				}
				
				pMissileManager.CreateMissile(m_pUnit, null, v3TargetPos, 
					tMissileInfo.iIndex, tMissileInfo.strLaunchSound, 
					m_sSkillInfo.iIndex, 
					Time.time,
					"ArrowSocket" );
				
				float fMissileSpeed = tMissileInfo.fSpeedS;
				// fSpeedS is used as the flight time, so 2.0 ends the skill 2.2 s after firing.
				m_fDestroyTime = Time.time + fMissileSpeed + fMissileSpeed * 0.1f;
				
				float fRange = m_sSkillLevel.fAttackDistance;

                // 트리거 생성
				CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                // The trigger starts when the missile should land and covers fAttackDistance
                // around the impact point.
                pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + fMissileSpeed, 0, m_pUnit.iIndex, v3TargetPos, m_sSkillInfo.iIndex, fRange, 0.5f, false ) );
			}
		}

		// Checked every frame, including the frame the missile is fired.
		if(m_bAttack && m_fDestroyTime < Time.time)
			OnDestroy();
	}
	
	public override bool Shoot(Ray ray )
	{
		// Always false, because firing is driven by the timer in Update.
		return false;
	}
	
	public override void DamageAfterProcess()
	{
		// m_pOtherUnit is the centre of the splash, so nothing can be done without it.
		if(m_pOtherUnit == null)
		   return;
		
		float fRange = m_sSkillLevel.fAttackDistance;
		
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit tUnit = null;
		int i;
		List<CUnit> lstDamageUnit = new List<CUnit>();
		// 원안에 들어온 적에게 데미지 처리
		for(i=0; i < pUnitManager.lstUnit.Count; i++)
		{
			tUnit =  pUnitManager.lstUnit[i];
			
			// The struck unit is skipped, so only units around it take this damage; distance is
			// measured in 2D.
			if(m_pOtherUnit.iIndex == tUnit.iIndex || !pUnitManager.AttackAble(m_pUnit, tUnit, true, true, false) )
			   continue;
			
			float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, tUnit.pMove.vPosition);
			if(fDistance < fRange)
			{
				lstDamageUnit.Add(tUnit);
			}
		}
		
		
		// 데미지
		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
		
		for(i=0; i < lstDamageUnit.Count; i++)
		{
			CUnitManager.e_DamageResult eResult =  pUnitManager.DamageProcess(m_pUnit, lstDamageUnit[i], lstDamageUnit[i].GetHitPos(), 0, false, 
			                                          CCollisionProcess.e_CollisionPart.BODY, 0, 0, 
			                                          m_sSkillLevel.iMissileIndex, 
			                                          m_sSkillInfo.iIndex, 1, 
			                                          CSingleton<CInput>.Instance.eAutoFire );
			
			// Effects play only for ok or autoRoll results.
			if(eResult == CUnitManager.e_DamageResult.ok || eResult == CUnitManager.e_DamageResult.autoRoll)
			{
				// 맞은놈 이펙트, 사운드 처리
				CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo tMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
				if(tMissileInfo.iIndex != 0)
				{
					pUIManager.AddDamageFX(tMissileInfo.strExplosionFile, lstDamageUnit[i].GetHitPos(), tMissileInfo.fExplosionScale );
					pSoundManager.AddPlay(tMissileInfo.strExplosionSound);
				}									
			}
		}

	}
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
		// Returns early on null; otherwise it also does nothing.
		if(m_pOtherUnit == null)
			return;// 파편류는 처리 안한다
	}
}
