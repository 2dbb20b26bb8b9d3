using UnityEngine;

//==================================================
// CPlayerSkill_Luci1_TripleShockWave: 세 번의 충격파. Skill1 동작 뒤 fMotionDelay 에 가장 가까운 적(탐색 거리 밖이면 앞)을 보고
// 충격파 미사일을 fMissileDelay 간격으로 세 번 앞으로 날린다. 충격파는 fAttackDistance 까지 가며 닿는 몬스터마다 스킬 데미지를 준다.
//==================================================
public class CPlayerSkill_Luci1_TripleShockWave : CPlayerSkill
{
	const byte WAVE_COUNT = 3;

	float m_fStartTime;
	float m_fDestroyTime;
	bool m_bMotion = false;
	bool m_bAttack = false;

	public CPlayerSkill_Luci1_TripleShockWave()
	{
	}

	public override void Start()
	{
	}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return;
		}

		if(!m_bMotion)
		{
			if(m_pUnit.GetAnimState() == CAnimatorController.e_State.Skill1)
			{
				m_bMotion = true;
				m_fStartTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
			}
			else
				m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill1);
		}
		else if(!m_bAttack && m_fStartTime < Time.time)
		{
			m_bAttack = true;

			CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
			stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
			if(sMissileInfo.iIndex == 0)
			{
				OnDestroy();
				return;
			}

			// 방향 : 탐색 거리 안의 가장 가까운 적, 없으면 앞
			Vector3 v3Direction = m_pUnit.pVisual.pTransform.forward;
			CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			CUnit pNear = pUnitManager.SearchToNearestEnemy(m_pUnit, false);
			if(pNear != null && Vector3.Distance(m_pUnit.pMove.vPosition, pNear.pMove.vPosition) < m_sSkillLevel.fSearchDistance)
				v3Direction = pNear.pMove.vPosition - m_pUnit.pMove.vPosition;
			v3Direction.y = 0f;
			v3Direction.Normalize();

			Vector3 v3TargetPos = m_pUnit.pMove.vPosition + v3Direction * m_sSkillLevel.fAttackDistance;
			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
			m_pUnit.pMove.v2UIPosition = Vector2.zero;

			// 충격파 세 번 : 발사음은 첫 번째만
			float fDelay = m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;
			for(byte i = 0; i < WAVE_COUNT; i++)
			{
				pMissileManager.CreateMissile(m_pUnit, null, v3TargetPos, sMissileInfo.iIndex, i == 0 ? sMissileInfo.strLaunchSound : string.Empty,
					m_sSkillInfo.iIndex, Time.time + i * fDelay, string.Empty, Vector3.zero, Vector3.zero, CUnit.e_UnitType.user);
			}

			// 마지막 충격파가 끝까지 갈 때까지 스킬이 남아 맞은 몬스터의 후처리를 한다 (fSpeedS 는 초당 거리).
			m_fDestroyTime = Time.time + (WAVE_COUNT - 1) * fDelay + m_sSkillLevel.fAttackDistance / Mathf.Max(sMissileInfo.fSpeedS, 1f);
		}

		if(m_bAttack && m_fDestroyTime < Time.time)
			OnDestroy();
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	// 충격파에 맞은 몬스터마다 불린다.
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;

		CDefine.DebugLog("TripleShockWave : hit " + m_pOtherUnit.sCardInfo.strName);
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
	}
}
