using UnityEngine;
using System.Collections.Generic;

//==================================================
// CPlayerSkill_Pica1_TrickShot: btAttackCount 발을 fAttackInterval 간격으로 가장 가까운 적에게 쏜다.
// 탄 하나는 같은 몬스터를 한 번만 맞히고, 탄이 모두 사라지면 끝난다.
//==================================================
public class CPlayerSkill_Pica1_TrickShot : CPlayerSkill
{
	protected CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill1;
	private bool m_bMotion = false;
	private int m_iShotCount = 0;
	private float m_fNextShotTime = 0f;
	/// <summary>
	/// Missile index to the units that missile has hit. Each launched missile gets its own list, so
	/// one shot never hits the same monster twice.
	/// </summary>
	private Dictionary<int, List<int>> m_dicHitMonster = new Dictionary<int, List<int>>();

	public CPlayerSkill_Pica1_TrickShot() {}

	public override void Start()
	{
		m_bMotion = false;
		m_iShotCount = 0;
		m_fNextShotTime = 0f;
		m_dicHitMonster.Clear();
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		// A roll cancels the skill only before the first shot. Once a shot is out, rolling no
		// longer ends it.
		if (m_pUnit.pUnitInfo.bRoll == true && m_iShotCount == 0)
		{
			OnDestroy();
			return;
		}

		CAnimatorController.e_State eState = m_pUnit.GetAnimState();
		CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
		if (m_bMotion == false)
		{
			// The state may only be queued. Until it is current or next, SetAnimState is asked for
			// again every frame.
			if (eState == m_eState || eNextState == m_eState)
			{
				m_bMotion = true;
				// The first shot waits fMotionDelay scaled by animation speed, e.g. 0.3 / 1.5 =
				// 0.2 s.
				m_fNextShotTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
			}
			else
				m_pUnit.SetAnimState((int)m_eState, false);
			return;
		}

		// An attackCount of 0 still fires one shot.
		int iMaxShot = Mathf.Max(1, (int)m_sSkillLevel.btAttackCount);
		if (m_iShotCount < iMaxShot)
		{
			if (Time.time < m_fNextShotTime)
				return;

			m_iShotCount++;
			m_fNextShotTime = Time.time + m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;

			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
			Vector3 v3Target = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;
			// An enemy beyond fSearchDistance, measured in 2D, is ignored, and the shot flies
			// fMissileDistance straight ahead.
			if (pTarget != null && CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition) < m_sSkillLevel.fSearchDistance)
				v3Target = pTarget.GetHitPos();

			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Target);
			m_pUnit.pMove.v2UIPosition = Vector2.zero;

			List<int> lstMissile = BaseLaunchMissile(v3Target, m_sSkillLevel.iMissileIndex);
			if (lstMissile != null)
			{
				// A missile index seen before starts over with an empty hit list.
				for (int i = 0; i < lstMissile.Count; i++)
					m_dicHitMonster[lstMissile[i]] = new List<int>();
			}
			return;
		}

		// Ends when the motion is over and every shot is gone.
		if (eState != m_eState && eNextState != m_eState)
		{
			CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			// Keys are only cleared in Start, so every missile of the cast is checked, and any one
			// still alive keeps the skill running.
			foreach (int iMissile in m_dicHitMonster.Keys)
			{
				if (pMissileManager.GetMissile(iMissile) != null)
					return;
			}
			OnDestroy();
		}
	}

	public bool IsHitMonster(CMissile pMissile, int iUnitIndex)
	{
		if (pMissile == null || !m_dicHitMonster.ContainsKey(pMissile.iIndex))
			return false;

		return m_dicHitMonster[pMissile.iIndex].Contains(iUnitIndex);
	}

	public void AddHitMonster(CMissile pMissile, int iUnitIndex)
	{
		if (pMissile == null)
			return;

		// Nothing checks for duplicates here, so a unit added twice is stored twice.
		if (!m_dicHitMonster.ContainsKey(pMissile.iIndex))
			m_dicHitMonster[pMissile.iIndex] = new List<int>();
		m_dicHitMonster[pMissile.iIndex].Add(iUnitIndex);
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
	}
}
