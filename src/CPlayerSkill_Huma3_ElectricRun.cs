/*
 * Runs a charge. After the Skill3 motion starts, the unit turns toward the enemy returned by
 * SearchToNearestEnemy if it is within search range, and a CTriggerMove pushes it forward by
 * fAttackDistance. Until a hit is registered, that push is re-aimed and re-issued at least 0.01
 * seconds apart, with slowly shrinking distance and time. The first DamageAfterProcess call
 * switches to the S_Second3 motion, moves the unit back, stores the struck unit and sets a
 * two-second destroy timeout; Update later places an area damage circle at that unit's position,
 * with a camera shake. Any later DamageAfterProcess call clears the timeout and adds follow-up
 * damage with a trail effect. m_fStartTime and m_fDuration, which grows in each phase, decide when
 * the skill ends.
 */
using UnityEngine;

//==================================================
// 1) CPlayerSkill_Huma3_ElectricRun (개조된 댄디 부활 스킬중 하나)
//==================================================
public class CPlayerSkill_Huma3_ElectricRun : CPlayerSkill
{
	private float m_fUpdateTime				= 0f;
	/// <summary>
	/// Time of the first DamageAfterProcess call; the area explosion is timed from it.
	/// </summary>
	private float m_fFirstAttackTime		= 0f;
	/// <summary>
	/// Length of the window counted from m_fStartTime; it starts at 0.2/fAnimSpeed and grows by the
	/// push time and by the recoil time after a hit.
	/// </summary>
	private float m_fDuration				= 0f;
	// 시간 카운팅
	private float m_fStartTime;
	/// <summary>
	/// Set to two seconds after the first hit; zero means no timeout is pending.
	/// </summary>
	private float m_fDestroyTime			= 0f;
	/// <summary>
	/// Time of the last push, which keeps re-aims at least 0.01 seconds apart.
	/// </summary>
	private float m_fAttackTime				= 0f;
	/// <summary>
	/// Number of re-issued pushes; each one shortens the next push's distance and time.
	/// </summary>
	private int m_iAttackCount				= 0;
	private bool m_bMotion					= false;
	/// <summary>
	/// Becomes true once S_Second3 is the next animation state after the first hit.
	/// </summary>
	private bool m_bMotion2					= false;

	private bool m_bAttack					= false;
	private bool m_bDamage					= false;
	/// <summary>
	/// Guards the single area explosion after the first hit.
	/// </summary>
	private bool m_bDamage2					= false;
	// 특정 스킬 표현 위해 상태 변경
	private CAnimatorController.e_State m_eState;
	/// <summary>
	/// Unit struck by the first hit; the explosion circle is placed at its position.
	/// </summary>
	private CUnit m_pFirstAttackUnit		= null;
	// 다음 공격을 위한 카운팅
	private byte m_btAttackCount			= 0;			// 체토 다음 공격 패킷을 위한 카운팅
	private bool m_bHitAfterProcess			= false;		// 데미지 처리를 한번 했는가?

	public CPlayerSkill_Huma3_ElectricRun() { }

	//==================================================
	// 시작
	//==================================================
	public override void Start()
	{
		m_fUpdateTime						= 0f;
		m_fDestroyTime						= 0f;
		// With fAnimSpeed 2, the initial window is 0.1 seconds, before the push time is added.
		m_fDuration							= 0.2f / m_sSkillLevel.fAnimSpeed;
		m_bMotion							= false;
		m_bAttack							= false;
		m_fStartTime						= Time.time;
		// Weapon collision stays off until Update sees the charge motion start.
		m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
		// Reset to Skill3 because an earlier hit may have left it at S_Second3.
		m_eState							= CAnimatorController.e_State.Skill3;
	}

	//==================================================
	// 파괴될 때
	//==================================================
	public override void OnDestroy()
	{
		CTriggerManager pTriggerMgr			= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

		// 체토 피격 이후가 아닐 때, 돌진 삭제
		if (m_bHitAfterProcess == false)
		{
			// After a hit, the move trigger is the recoil from DamageAfterProcess, so it is kept;
			// before a hit, the charge push is removed.
			pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
		}
		// These two removals pass only the trigger type, not this unit's index.
		pTriggerMgr.RemoveTrigger(typeof(CTriggerShakeCamera));
		pTriggerMgr.RemoveTrigger(typeof(CTriggerVibrate));

		CommonOnDestroy();
	}

	//==================================================
	// 변경 처리
	//==================================================
	public override void Update()
	{
		// Rolling cancels the charge through OnDestroy, which also removes its triggers.
		if (m_pUnit.pUnitInfo.bRoll == true)
		{
			OnDestroy();
			return;
		}

		m_fUpdateTime						+= Time.deltaTime;
		// 애니 실행
		if (m_bMotion == false)
		{
			CAnimatorController.e_State eState	= m_pUnit.GetNextAnimState();
			if (eState == m_eState)
			{
				m_bMotion					= true;
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState, false);
			}
		}
		else
		{
			// First frame after the motion starts: enables weapon collision, aims and launches the
			// first push.
			if (m_bAttack == false)
			{
				m_fAttackTime				= Time.time;
				m_bAttack					= true;
				m_btAttackCount++;

				// 몸을 멈추지 않고 끊김 없이 이동 및 회전
				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true, 0);

                // Tags weapon hits with this skill's index.
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

				CUnitManager pUnitManager2		= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit						= pUnitManager2.SearchToNearestEnemy(m_pUnit, false, true);

				// The default target is fSearchDistance ahead along the visual's facing; the
				// returned enemy replaces it only when its 3D distance is strictly less than
				// fSearchDistance.
				Vector3 v3TargetPosition		= m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
				if(pUnit != null)
				{
					float fDist				= Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
					// 서치 범위
					if (fDist < m_sSkillLevel.fSearchDistance)
					{
						v3TargetPosition		= pUnit.pMove.vPosition;
					}
				}

				// 방향전환
				m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition);
				m_pUnit.pMove.v2UIPosition	= Vector2.zero;

                float fMoveDistance			= m_sSkillLevel.fAttackDistance;

                float fAnimationTime		= m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;
                // The window grows by the push time; fAttackDelay 0.6 with fAnimSpeed 1.5 adds 0.4
                // seconds.
                m_fDuration					+= fAnimationTime;

                // The shared static fields CDefine.fTemp and v3Temp hold the bearing from
                // CalDegree and a destination fMoveDistance from the current position along that
                // bearing; the trigger below reads them right away.
                CDefine.fTemp				= 360f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPosition.x, v3TargetPosition.z);
                CDefine.v3Temp				= Vector3.zero;
                CDefine.v3Temp.x			= (-fMoveDistance) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
                CDefine.v3Temp.z			= (fMoveDistance) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;

                CTriggerManager pTriggerMgr	= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                // The push runs from the current position to that destination over fAnimationTime.
                pTriggerMgr.CreateTrigger(new CTriggerMove(Time.time, fAnimationTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));
			}
			// 계속 돌진 중
			else if (m_bHitAfterProcess == false && (m_fAttackTime + 0.01f) <= Time.time)
			{
				// Runs at most once every 0.01 seconds until the first hit, re-aiming each time.
				m_iAttackCount++;
				m_fAttackTime				= Time.time;

				CUnitManager pUnitManager2		= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit						= pUnitManager2.SearchToNearestEnemy(m_pUnit, false, true);

				Vector3 v3TargetPosition		= m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
				if(pUnit != null)
				{
					float fDist					= Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
					// 서치 범위
					if (fDist < m_sSkillLevel.fSearchDistance)
					{
						v3TargetPosition		= pUnit.pMove.vPosition;
					}
				}

				// 방향전환
				m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition);
				m_pUnit.pMove.v2UIPosition	= Vector2.zero;
				
				float fMoveDistance				= m_sSkillLevel.fAttackDistance;
				float fAnimationTime				= m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;

				// Distance is cut using the time before that time is shortened: fAttackDistance
				// 10, fAttackDelay 1, fAnimSpeed 1 and m_iAttackCount 5 give 10 - 1*0.05 = 9.95
				// units over 1 - 0.05 = 0.95 seconds.
				fMoveDistance -= fAnimationTime * (m_iAttackCount * 0.01f);
				fAnimationTime -= m_iAttackCount * 0.01f;

				CDefine.fTemp					= 360f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPosition.x, v3TargetPosition.z);
				CDefine.v3Temp					= Vector3.zero;
				CDefine.v3Temp.x			= (-fMoveDistance) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
				CDefine.v3Temp.z			= (fMoveDistance) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;

				// 이펙트 끌림 현상 조정
				CTriggerManager pTrigger		= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// Removing the old push before creating the new one keeps a single move trigger
				// for this unit.
				pTrigger.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
				pTrigger.CreateTrigger(new CTriggerMove(Time.time, fAnimationTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));
			}

			if (m_bDamage == false && m_fStartTime + m_fDuration <= Time.time)
			{
				m_bDamage					= true;
			}

			// 돌진 이어서 쓰면 자세 초기화 되는 현상 수정
			// 체토 공격 또는 체토 세컨 재생 중인지 체크
			CAnimatorController.e_State eState	= m_pUnit.GetAnimState();
			CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();

			// 체토 피격 이후 세컨 모션 및 폭발 처리
			if (m_bHitAfterProcess == true)
			{
				// After the hit, requests S_Second3 until the animator reports it as the next
				// state.
				if (m_bMotion2 == false)
				{
					if (eNextState == m_eState)
					{
						m_bMotion2				= true;
					}
					else
					{
						m_pUnit.SetAnimState((int)m_eState, false);
					}
				}
				else if (m_bDamage2 == false && m_fFirstAttackTime + m_fDuration - m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed < Time.time)
				{
					// Fires once, when Time.time passes m_fFirstAttackTime + m_fDuration -
					// fMotionDelay/fAnimSpeed.
					m_bDamage2					= true;

					CTriggerManager pTriggerMgr	= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					// The damage circle at the first struck unit's position uses fAttackDistance
					// and this skill's index.
					pTriggerMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0f, m_pUnit.iIndex, m_pFirstAttackUnit.pMove.vPosition,
						m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f, false));
					pTriggerMgr.CreateTrigger(new CTriggerShakeCamera(Time.time, 0f, 0.3f, 20f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));

					// 내 캐릭터일 때만 진동
					if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
					{
						// Vibrates only when this unit belongs to the local client's user.
						pTriggerMgr.CreateTrigger(new CTriggerVibrate(Time.time, 0f, 50L));
					}
				}
			}

			// 체토 공격 도중 False 때 같은 상황
			if (eState != CAnimatorController.e_State.Skill3 && eNextState != CAnimatorController.e_State.Skill3 &&
				eState != CAnimatorController.e_State.S_Second3 && eNextState != CAnimatorController.e_State.S_Second3)
			{
				// 체토 피격 처리 이전이며 지속 시간이 지났을 때
				// 체토 캔슬 해프닝과 공격 도중 False 상황 분리되어 순서 바뀜
				if (m_bHitAfterProcess == false && m_fStartTime + m_fDuration <= Time.time ||
					// 또는 체토 피격 처리 이후이며 체토 데미지 처리가 실행된 경우
					m_bHitAfterProcess == true && m_bDamage2 && m_fDestroyTime == 0f)
				{
					// && binds tighter than ||, so this reads as (no hit and window elapsed) or
					// (hit, explosion done and no pending timeout), checked only when neither
					// Skill3 nor S_Second3 is current or next; CommonOnDestroy is called directly,
					// so OnDestroy's trigger removals do not run on this path.
					CommonOnDestroy();
				}
			}
		}

		// The timeout from the first hit ends the skill even when the animation checks above do
		// not.
		if (m_fDestroyTime != 0f && m_fDestroyTime < Time.time)
		{
			CommonOnDestroy();
		}
	}

	//==================================================
	// 스킬 발사
	//==================================================
	public override bool Shoot(Ray ray)
	{
		// Returns false without firing anything.
		return false;
	}

	//==================================================
	// 뎀지 처리 후
	//==================================================
	public override void DamageAfterProcess()
	{
		if (m_pOtherUnit == null)
		{
			return;
		}

		if (m_bHitAfterProcess == false)
		{
			// The first hit sets this flag, so every later call takes the else branch.
			m_bHitAfterProcess			= true;
			// Starts a two-second timeout, which a second DamageAfterProcess call clears.
			m_fDestroyTime				= Time.time + 2.0f;

			// 상태 변경
			m_eState					= CAnimatorController.e_State.S_Second3;
			m_pUnit.SetAnimState((int)m_eState, false);

			// 넉백 효과와 비슷하게 하쿠가 뒤로 빠지도록
			Vector3 v3NearPosition			= m_pUnit.pMove.vPosition + ((m_pUnit.pVisual.pTransform.forward * (-1f)) * 3f); 
			float fMoveDistance				= 3f;

			// With fAnimSpeed 1, the window grows by 0.77 seconds and the recoil push lasts 0.77 -
			// 0.2 = 0.57 seconds.
			float fAnimationTime			= 0.77f / m_sSkillLevel.fAnimSpeed;
			m_fDuration						+= fAnimationTime;

            CDefine.fTemp					= 360f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3NearPosition.x, v3NearPosition.z);
            CDefine.v3Temp					= Vector3.zero;
            CDefine.v3Temp.x				= (-fMoveDistance) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
            CDefine.v3Temp.z				= (fMoveDistance) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;

			CTriggerManager pTriggerMgr		= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// 솜 1타의 돌진 삭제 후 피격 후 돌진 애니메이션 귀속
			pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
            pTriggerMgr.CreateTrigger(new CTriggerMove(Time.time, fAnimationTime - 0.2f / m_sSkillLevel.fAnimSpeed,
				m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));

			// Stored for the area explosion that Update triggers later.
			m_pFirstAttackUnit				= m_pOtherUnit;
			// 돌진 후 폭발 시킨다...
			m_fFirstAttackTime				= Time.time;

			CVisualManager pVisualMgr		= (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			CVisual pVisual					= pVisualMgr.AddNotUseVisual(m_sSkillLevel.strEffect1, false);
			if (pVisual != null)
			{
                // Attaches effect1 to the hit unit's head socket when it exists, otherwise to a
                // socket named after its game object.
                if (m_pOtherUnit.pVisual.dicBipSocket != null && m_pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                {
                    pVisualMgr.Attach(m_pOtherUnit.sVisualIndex, pVisual.sVisualIndex, "Bip01 Head");
                }
                else
                {
                    pVisualMgr.Attach(m_pOtherUnit.sVisualIndex, pVisual.sVisualIndex, m_pOtherUnit.pVisual.pGameObject.name);
                }

				// Effect size follows the hit unit's height times fEffectScale.
				pVisualMgr.SetScale(pVisual.sVisualIndex, m_pOtherUnit.GetHeight() * m_sSkillLevel.fEffectScale);
				pVisualMgr.SetParticleScale(pVisual.sVisualIndex, m_pOtherUnit.GetHeight() * m_sSkillLevel.fEffectScale);

				// 이펙트가 꺼지도록 함
                pTriggerMgr.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDuration,
					0f, pVisual.sVisualIndex, false));
			}
		}
		else
		{
			// Later hits clear the timeout, so the skill then ends only through Update's animation
			// check.
			m_fDestroyTime					= 0f;

			// 체토 추가 데미지 적용
			CTriggerManager pTriggerMgr		= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// Follow-up damage on the unit now being hit, applied by a trigger that starts
			// immediately.
			pTriggerMgr.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, m_pOtherUnit.pMove.vPosition,
				m_sSkillInfo, m_sSkillLevel, 0f));

			CVisualManager pVisualMgr		= (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

			// Falls back to the unit's position raised by its height when there is no head socket;
			// the target's point below is found the same way.
			Vector3 v3BipPos1				= m_pUnit.pMove.vPosition + new Vector3(0, m_pUnit.GetHeight(), 0);
			if (m_pUnit.pVisual.dicBipSocket != null && m_pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
			{
				v3BipPos1 = pVisualMgr.GetPositionBip(m_pUnit.sVisualIndex, "Bip01 Head");
			}

			Vector3 v3BipPos2				= m_pOtherUnit.pMove.vPosition + new Vector3(0, m_pOtherUnit.GetHeight(), 0);
			if (m_pOtherUnit.pVisual.dicBipSocket != null && m_pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
			{
				v3BipPos2 = pVisualMgr.GetPositionBip(m_pOtherUnit.sVisualIndex, "Bip01 Head");
			}

			CVisual pVisual					= pVisualMgr.AddNotUseVisual(m_sSkillLevel.strEffect2, false,
				v3BipPos1, Quaternion.LookRotation(v3BipPos2 - v3BipPos1));

			if (pVisual != null)
			{
				// 적 위치까지 이펙트가 도착하도록 수정
				pVisualMgr.TrailRendererEnable(pVisual.sVisualIndex, true); 

                // Moves the effect over 0.05 seconds to a point 1.5 times the head-to-head
                // distance away along the CalDegree bearing.
                CDefine.fTemp				= 360f - CDefine.CalDegree(v3BipPos1.x, v3BipPos1.z, v3BipPos2.x, v3BipPos2.z);
                CDefine.v3Temp				= v3BipPos1;
                CDefine.v3Temp.x			= -(Vector3.Distance(v3BipPos1, v3BipPos2) * 1.5f) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3BipPos1.x;
                CDefine.v3Temp.z			= (Vector3.Distance(v3BipPos1, v3BipPos2) * 1.5f) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3BipPos1.z;

                pTriggerMgr.CreateTrigger(new CTriggerMove(Time.time, 0.05f, pVisual.sVisualIndex, CDefine.v3Temp, false));
                // Hides the effect after m_fDuration seconds.
                pTriggerMgr.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDuration,
					0f, pVisual.sVisualIndex, false));

				// 이펙트를 캐릭터에 어태치
				CUnitManager pUnitMgr		= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				// Reparents the effect under goModelPlayer's transform.
				pVisual.pTransform.parent	= pUnitMgr.goModelPlayer.transform;
			}
		}
	}

	//==================================================
	// 맞춘 후
	//==================================================
	// 체토 데미지 처리 하지 않고 DamageAfterProcess에서 해당 함수에 들어올 때만 데미지 처리를 한번만 하도록... 하여 중복 삭제.
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
	{
	}
}
