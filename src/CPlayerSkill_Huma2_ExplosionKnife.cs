/*
 * Throws a knife missile each time the skill motion starts, and chains further throws by calling
 * Start again from Update until the level's attack count is used up. Each target is the first
 * attackable unit in the unit manager's list that is in search range and has not been thrown at
 * yet. Update works in two phases for each throw: it keeps requesting the animation state until
 * that state is the next one, then fires once and ends the skill when the animation leaves that
 * state. m_btAttackCount and m_lstAttackUnitIndex are not reset by Start, so they carry the throw
 * count and the units already targeted through the whole chain. For the violet character,
 * DamageAfterProcess spreads each hit as splash damage to attackable units around the struck unit.
 */
using UnityEngine;
using System.Collections.Generic;

//==================================================
// 1) CPlayerSkill_Huma2_ExplosionKnife (개조된 댄디 부활 스킬중 하나)
//==================================================
public class CPlayerSkill_Huma2_ExplosionKnife : CPlayerSkill
{
	/// <summary>
	/// Seconds since the last Start; IsPossibleNextAttack compares it with the level's scaled
	/// attack delay.
	/// </summary>
	private float m_fUpdateTime				= 0f;
	private byte m_btAttackCount				= 0;		// 패킷 전송시 참조되는 카운트
	/// <summary>
	/// Becomes true once the unit's next animation state matches m_eState, which switches Update
	/// from requesting the motion to firing.
	/// </summary>
	private bool m_bMotion					= false;
	/// <summary>
	/// Set on the first firing frame so each throw fires only once; IsPossibleNextAttack also
	/// requires it.
	/// </summary>
	private bool m_bAttack					= false;
	// 무기 타입에 따라 공격 모션 구분 변수
	private CAnimatorController.e_State m_eState;
	// 다음 타겟에 재사용되지 않도록 유닛 인덱스 리스트
	private List<int> m_lstAttackUnitIndex = new List<int>();

	public CPlayerSkill_Huma2_ExplosionKnife() {}

	//==================================================
	// 시작
	//==================================================
	public override void Start()
	{
		// Resets only the timing and flags for one throw, leaving the count and the targeted list
		// intact for chained throws; the branch below flips m_eState between Skill2 and S_Second2
		// on every call, so consecutive throws alternate motions.
		m_fUpdateTime							= 0f;
		m_bMotion								= false;
		m_bAttack								= false;

		// 무기 타입에 따라 공격 모션 구분
		if (m_eState == CAnimatorController.e_State.Skill2)
			m_eState = CAnimatorController.e_State.S_Second2;
		else
			m_eState = CAnimatorController.e_State.Skill2;
	}

	//==================================================
	// 파괴될 때
	//==================================================
	public override void OnDestroy() {
		CommonOnDestroy();
	}

	//==================================================
	// 변경 처리
	//==================================================
	public override void Update()
	{
		// Rolling cancels the skill at once, before any timer or animation work.
		if (m_pUnit.pUnitInfo.bRoll == true)
		{
			OnDestroy();
			return;
		}

		m_fUpdateTime					+= Time.deltaTime;
		// 애니 실행
		if (m_bMotion == false)
		{
			CAnimatorController.e_State eState	= m_pUnit.GetNextAnimState();
			// Requests m_eState every frame until the animator reports it as the next state; only
			// then does the motion count as started.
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
			// 애니가 끝났는지 검사
			CAnimatorController.e_State eState	= m_pUnit.GetAnimState();
			CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();

			if (m_bAttack == false)
			{
				// The flag and count are set before the missile lookup, so a missing missile entry
				// below still uses up this throw without firing.
				m_bAttack				= true;
                // 패킷으로 날릴 횟수
				m_btAttackCount++;

				// 발사 처리
				CMissileManager pMissileMgr			= (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				stMissileInfo sMissileInfo			= pMissileMgr.GetMissileInfo(m_sSkillLevel.iMissileIndex);
				// An iIndex of 0 means no missile data was found for the level's missile index.
				if (sMissileInfo.iIndex == 0)
				{
					return;
				}
				Vector3 v3ShootPosition	= m_pUnit.pMove.vPosition;
				// Launches from half a unit above the unit's stored position.
				v3ShootPosition.y			+= 0.5f;
				Vector3 v3TargetPosition	= Vector3.zero;

				// 가장 가까운 유닛에게 발사한다.
				CUnit pNearUnit				= null;
				CUnit pTemp				= null;
				CUnitManager pUnitManager			= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				// Takes the first unit in list order that is attackable, within fSearchDistance in
				// 2D and not already in m_lstAttackUnitIndex; it does not compare distances
				// between candidates.
				for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
				{
					pTemp						= pUnitManager.lstUnit[i];

					if (pUnitManager.AttackAble(m_pUnit, pTemp, true) == false)
					{
						continue;
					}

					// 서치 범위
					float fDist				= CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTemp.pMove.vPosition);
					if (fDist > m_sSkillLevel.fSearchDistance)
					{
						continue;
					}

					bool bContinue				= false;
					for (int j = 0; j < m_lstAttackUnitIndex.Count; j++)
					{
						if (m_lstAttackUnitIndex[j] == pTemp.iIndex)
						{
							bContinue			= true;
							break;
						}
					}
					if (bContinue == true)
					{
						continue;
					}

					pNearUnit					= pTemp;
					break;
				}

				// When every candidate in range has already been targeted, the list is cleared and
				// the same search runs again, so the cycle restarts from the first eligible unit.
				if (m_lstAttackUnitIndex.Count != 0 && pNearUnit == null)
				{
					m_lstAttackUnitIndex.Clear();
					for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
					{
						pTemp					= pUnitManager.lstUnit[i];

						// 적대행위 검사
						if (pUnitManager.AttackAble(m_pUnit, pTemp, true) == false)
						{
							continue;
						}

						// 서치 범위
						float fDist			= CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTemp.pMove.vPosition);
						if (fDist > m_sSkillLevel.fSearchDistance)
						{
							continue;
						}

						bool bContinue			= false;
						for (int j = 0; j < m_lstAttackUnitIndex.Count; j++)
						{
							if (m_lstAttackUnitIndex[j] == pTemp.iIndex)
							{
								bContinue		= true;
								break;
							}
						}
						if (bContinue == true)
						{
							continue;
						}

						pNearUnit				= pTemp;
						break;
					}
				}

				if (pNearUnit != null)
				{
					v3TargetPosition	= pNearUnit.pMove.vPosition;
					// Recording the target keeps later throws in the chain off this unit until the
					// list is cleared.
					m_lstAttackUnitIndex.Add(pNearUnit.iIndex);
				}
				else
				{
					// With no eligible unit, aims at a point 50 units ahead of the visual's
					// facing.
					v3TargetPosition	= m_pUnit.pVisual.pTransform.position + (m_pUnit.pVisual.pTransform.forward * 50f);
				}

				// The normalized direction from the launch point to the target forms the ray given
				// to ShootNormalMissile.
				Vector3 v3ShootForward		= v3TargetPosition - v3ShootPosition;
				v3ShootForward				= v3ShootForward.normalized;

				Ray ray						= new Ray(v3ShootPosition, v3ShootForward);

				// 미사일 발사
				ShootNormalMissile(ray);

				// 구르기중 스킬 사용 시, 방향 바꾸지 않음
				if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
				{
					// 방향전환
					m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition);
					m_pUnit.pMove.v2UIPosition	= Vector2.zero;
				}
			}

			// The skill ends once neither the current nor the next animation state is this throw's
			// motion.
			if (eState != m_eState && eNextState != m_eState)
			{
				OnDestroy();
			}
		}

		// 쿨타임 동안 다른 행동 가능하도록 수정
		if (m_btAttackCount < 4 && IsPossibleNextAttack())
		{
			// Both branches call StartEffect and Start when IsPossibleNextAttack allows it; Start
			// clears the flags so the next frame begins a new throw.
			StartEffect();

			Start();
		}
		else if (IsPossibleNextAttack())
		{
			StartEffect();

			Start();
		}
	}

	//==================================================
	// 다음 공격 가능
	//==================================================
	public bool IsPossibleNextAttack()
	{
		// Stops chaining once m_btAttackCount reaches the level's btAttackCount; with
		// btAttackCount 3, the check after the third throw returns false.
		if (m_sSkillLevel.btAttackCount <= m_btAttackCount)
		{
			return false;
		}

		// 공격중이고 공격 딜레이 이후
		if (m_bAttack == true && m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed < m_fUpdateTime)
		{
			// The delay is scaled by animation speed: fAttackDelay 0.6 with fAnimSpeed 1.5 needs
			// more than 0.4 seconds since Start.
			return true;
		}

		return false;
	}

	//==================================================
	// 스킬 발사
	//==================================================
	public override bool Shoot(Ray ray)
	{

		// Returns false without firing; throws go out through ShootNormalMissile in Update.
		return false;
	}

	//==================================================
	// 뎀지 처리 후
	//==================================================
	public override void DamageAfterProcess()
	{
		// 체토 특화 스킬 강화
		if (m_pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.violet)
		{
			// Only the violet character gets the splash; every other character returns here.
			return;
		}

		// 직격당한 적 주변의 적들 찾기
		CUnitManager pUnitManager			= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit						= null;
		List<CUnit> pRangeUnitList		= new List<CUnit>();
		for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
		{
			pUnit						= pUnitManager.lstUnit[i];
			// Skips m_pOtherUnit, the unit that took the direct hit.
			if (m_pOtherUnit.iIndex == pUnit.iIndex)
			{
				continue;
			}

			// 적대행위 검사
			if (pUnitManager.AttackAble(m_pUnit, pUnit, true) == false)
			{
				continue;
			}

			float fDistance				= CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pUnit.pMove.vPosition);
			// Splash range is measured in 2D from the struck unit, not from the thrower, with a
			// strict less-than against fAttackDistance.
			if (fDistance < m_sSkillLevel.fAttackDistance)
			{
				pRangeUnitList.Add(pUnit);
			}
		}

		CUIManager pUIMgr				= (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundMgr			= (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		for (int i = 0; i < pRangeUnitList.Count; ++i)
		{
			// 적들에게 스킬 처리
			CUnitManager.e_DamageResult eDamageResult = pUnitManager.DamageProcess(m_pUnit, pRangeUnitList[i], pRangeUnitList[i].GetHitPos(), 0f,
				false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f, CSingleton<CInput>.Instance.eAutoFire);

			// Effect and sound play only for the ok and autoRoll results.
			if (eDamageResult == CUnitManager.e_DamageResult.ok ||
				eDamageResult == CUnitManager.e_DamageResult.autoRoll)
			{
				// 평타 처리
				CMissileManager pMissileMgr		= (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				stMissileInfo sMissileInfo		= pMissileMgr.GetMissileInfo(m_sSkillLevel.iMissileIndex);
				if (sMissileInfo.iIndex == 0)
				{
					// Missing missile data skips only the feedback for this unit; its damage was
					// already applied above.
					continue;
				}

				// 이펙트 플레이
				pUIMgr.AddDamageFX(sMissileInfo.strExplosionFile, pRangeUnitList[i].GetHitPos(), sMissileInfo.fExplosionScale);

				// 사운드 플레이
				pSoundMgr.AddPlay(sMissileInfo.strExplosionSound);
			}
		}
	}

	//==================================================
	// 맞춘 후
	//==================================================
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
	{
		if (m_pOtherUnit == null)
		{
			// Returns when no unit was hit; otherwise there is nothing further to do.
			return;
		}
	}

	//==================================================================================================
	// 함수
	//==================================================================================================
	// 공격 횟수
	public byte GetAttackCount()
	{
		return m_btAttackCount;
	}
}
