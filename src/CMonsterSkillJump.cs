/*
 * Moves a monster in one or more scripted jumps toward a regen point. Start resolves the target,
 * optionally replacing it with a point a fixed distance from the unit, and removes the move
 * trigger. Update then steps through phases driven by the animator state: it waits for the
 * jump-start animation, then waits for the mid animation or two seconds, carries the unit along a
 * CJumpLine arc held to the nav mesh, and on the end animation restores navigation, shakes the
 * camera, plays a sound and attacks. Reset followed by Start repeats this until the jump count is
 * used up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CMonsterSkillJump : CMonsterSkill
{
	/// <summary>
	/// Counts the jumps started so far; it survives Reset and is compared with m_iMaxCount once a
	/// landing animation has finished.
	/// </summary>
	int						m_iCount;
	int						m_iMaxCount;

	Vector3					m_v3Target;
	
	float					m_fStartTime;
	/// <summary>
	/// Holds the time the airborne phase began; zero means the unit is still on the ground, which
	/// gates the first phase of Update.
	/// </summary>
	float					m_fMidTime;

	bool					m_bStart;
	bool					m_bEnd;
	bool					m_bDoEndMotion;

	List<stMapRegen>		m_lstMapRegen = new List<stMapRegen>();
	/// <summary>
	/// Heading for fixed-distance jumps. Reset leaves it alone, so each later jump reuses the first
	/// heading from the unit's new position.
	/// </summary>
	Vector3					m_v3Direction = Vector3.zero;

	CJumpLine				pJump = new CJumpLine();

	public CMonsterSkillJump()
	{
	}

	public override void Start()
	{
		//지정된 횟수 만큼 돌릴 수 있게 해줌 1이면 1회 돌림
		m_iMaxCount = m_sMonsterSkill.iJumpCount;
		// A jump count of zero still runs one jump.
		if (m_sMonsterSkill.iJumpCount == 0)
		{
			m_iMaxCount = 1;
		}

		CMapManager _pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		m_lstMapRegen = _pMapManager.GetlstMapRegen(m_sMonsterSkill.strRegenPoint, m_pUnit);
		// When no regen point resolves, the skill ends at once and no jump happens.
		if (m_lstMapRegen == null || m_lstMapRegen.Count == 0 || string.IsNullOrEmpty(m_lstMapRegen[0].strIndex))
		{
			OnDestroy();
			return;
		}

		m_v3Target = m_lstMapRegen[0].v3Position;

		if (m_v3Direction == Vector3.zero && m_sMonsterSkill.fJumpDistance != 0)
		{
			CDefine.fTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, m_v3Target.x, m_v3Target.z);

			m_v3Direction.x = Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad);
			m_v3Direction.z = Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad);
		}

		if (m_v3Direction != Vector3.zero)
		{
			// The target becomes fJumpDistance away from the unit along the heading, with the x
			// part negated. Distance 5, heading (0.6, 0, 0.8) and position (10, y, 10) give the
			// target (7, y, 14). With a distance of zero, the regen point itself stays the target.
			m_v3Target.x = -m_sMonsterSkill.fJumpDistance * m_v3Direction.x + m_pUnit.pMove.vPosition.x;
			m_v3Target.z = m_sMonsterSkill.fJumpDistance * m_v3Direction.z + m_pUnit.pMove.vPosition.z;
		}

		CTriggerManager _pTriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		//move trigger 제거.
		_pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));

		m_iCount++;
	}

	public override void Update()
	{
		// A dead unit freezes the jump where it is; the skill does not end here.
		if (m_pUnit.pUnitInfo.bDied)
		{
			return;
		}

		if (m_fMidTime == 0)
		{
			if (!m_bStart)
			{
				CAnimatorController.e_State eState = m_pUnit.GetAnimState();
				if (eState == CAnimatorController.e_State.mon_jump_start)
				{
					// The unit turns to face the target only once the animator confirms the start
					// state; until then, the start state is requested every frame.
					m_pUnit.SetNavStopRotation(m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3Target));

					m_fStartTime = Time.time;
					m_bStart = true;

					CSoundManager _pSoundMgr = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
					_pSoundMgr.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "점프시작");
				}
				else
				{
					//도약 시작 애니메이션 진입.
					m_pUnit.SetAnimState((int)CAnimatorController.e_State.mon_jump_start, true);
				}
			}
			else
			{
				CAnimatorController.e_State eState = m_pUnit.GetAnimState();
				// The two-second fallback moves the jump on even if the mid animation never
				// reports.
				if (eState == CAnimatorController.e_State.mon_jump_mid || m_fStartTime + 2f < Time.time)
				{
					//도약 중간 애니메이션 진입했거나... 자체 타임으로 넘어가기.
					m_fMidTime = Time.time;
					// The nav agent is switched off so the transform can be placed directly along
					// the arc; it is switched back on at landing.
					m_pUnit.NavMeshAgentEnable(false);

					pJump.v3StartPos = m_pUnit.pMove.vPosition;

					pJump.fStartTime = Time.time;
					pJump.fDurationTime = sMonsterSkill.fTime;
					pJump.fEndTime = pJump.fStartTime + pJump.fDurationTime;
					pJump.fDistance = Vector3.Distance(pJump.v3StartPos, m_v3Target);
				}
			}
		}

		if (!m_bEnd && m_fMidTime != 0f)
		{
			// Attack mode 2 arms the weapon collider with this skill's index on every airborne
			// frame and disarms it at landing.
			if (m_sMonsterSkill.btJumpAttack == 2)
			{
				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
				m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);
			}

			if (Time.time <= pJump.fEndTime)
			{
				// Progress along the arc: with fTime 1.5 and a start at 10.0, a frame at 10.6
				// gives 0.4; a zero duration gives 0.
				pJump.fScaledTime = pJump.fDurationTime > 0 ? ((float)(Time.time - pJump.fStartTime)) / pJump.fDurationTime : 0;
				pJump.Update(m_v3Target, sMonsterSkill.fJumpHeight);

				// Each arc point is snapped to the nearest nav mesh within 100 units. Its x and z
				// always take the mesh point, while y is only raised to the ground, so the unit
				// can arc above the ground but never sink below it.
				if (NavMesh.SamplePosition(pJump.v3Position, out CDefine.pNavMeshHit, 100f, -1))
				{
					if (pJump.v3Position.y < CDefine.pNavMeshHit.position.y)
					{
						pJump.v3Position.y = CDefine.pNavMeshHit.position.y;
					}

					pJump.v3Position.x = CDefine.pNavMeshHit.position.x;
					pJump.v3Position.z = CDefine.pNavMeshHit.position.z;
				}

				m_pUnit.pVisual.pTransform.position = pJump.v3Position;
				m_pUnit.SetNavStopPosition(m_pUnit.pVisual.pTransform.position);
			}

			// Once the arc time has passed, jump_end is requested every frame; the landing work
			// runs only once, on the first frame the animator reports that state.
			if (pJump.fEndTime < Time.time && !m_bDoEndMotion)
			{
				CAnimatorController.e_State eState = m_pUnit.GetAnimState();
				if (eState == CAnimatorController.e_State.mon_jump_end)
				{
					//도약 끝 애니메이션에 진입.
					m_bDoEndMotion = true;
					m_bEnd = true;
					m_pUnit.NavMeshAgentEnable(true);

					CAIManager _pAIMgr = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
					// Navigation resumes toward the resolved regen points.
					_pAIMgr.PathActionMoveRegenPoint(m_pUnit, m_lstMapRegen);

					if (m_sMonsterSkill.btJumpCamera != 0)
					{
						CTriggerManager _pTriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
						_pTriggerMgr.CreateTrigger(new CTriggerShakeCamera(Time.time + 0.1f, 0, 0.3f, 20, 0.5f, CTriggerShakeCamera.e_ShakeDirection.upDown));

						// Boss grades also get a vibration on top of the camera shake.
						if (m_pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || m_pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
						{
							_pTriggerMgr.CreateTrigger(new CTriggerVibrate(Time.time + 0.1f, 0, 50));
						}
					}
					CSoundManager	_pSoundMgr =	(CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
					_pSoundMgr.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "점프끝");

					//점프 끝에 공격.
					switch (m_sMonsterSkill.btJumpAttack)
					{
						// Mode 1 damages every unit in the unit manager that AttackAble allows,
						// passing this skill's index to CalcDamage.
						case 1:
							CUnitManager _pUnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
							for (int _i = 0; _i < _pUnitMgr.lstUnit.Count; ++_i)
							{
								CUnit _pUnit = _pUnitMgr.lstUnit[_i];
								if (_pUnitMgr.AttackAble(m_pUnit, _pUnit, false, true, false))
								{
									float fDamage = _pUnitMgr.CalcDamage(m_pUnit, _pUnit, 0, 0, 0, 0, m_sMonsterSkill.iIndex);
									_pUnitMgr.DamageProcess(m_pUnit, _pUnit, _pUnit.GetHitPos(), fDamage);
								}
							}
							break;
						case 2:
							m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
							break;
						// Mode 3 fires a missile at the live follow target, or at the unit's own
						// position when there is none.
						case 3:
						{
							Vector3 v3Target = m_pUnit.pMove.vPosition;
							CUnit pTarget = _pAIMgr.CalcFollowTargetIndex(m_pUnit, false);
							if (pTarget != null && pTarget.pUnitInfo != null && !pTarget.pUnitInfo.bDied)
							{
								v3Target = pTarget.pMove.vPosition;
							}

							LaunchMissile(v3Target);
							break;
						}
					}
				}
				else
				{
					//도약 끝 애니메이션 진입.
					m_pUnit.SetAnimState((int)CAnimatorController.e_State.mon_jump_end, true);
				}
			}
		}

		if (m_bEnd)
		{
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			// Waits until the animator has left jump_end, then either ends the skill or starts the
			// next jump if the count allows.
			if (eState != CAnimatorController.e_State.mon_jump_end)
			{
				if (m_iCount >= m_iMaxCount)
				{
					OnDestroy();
				}
				else
				{
					Reset();
					Start();
				}
			}
		}
	}

	/// <summary>
	/// Clears the per-jump timing, flags, target and arc so Start can begin a fresh jump; the
	/// count, heading and max count carry over.
	/// </summary>
	private void Reset()
	{
		m_fStartTime = 0;
		m_fMidTime = 0;

		m_bStart = false;
		m_bEnd = false;
		m_bDoEndMotion = false;

		m_v3Target = Vector3.zero;
	
		pJump = new CJumpLine();
	}
}
