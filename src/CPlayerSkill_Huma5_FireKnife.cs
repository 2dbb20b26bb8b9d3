using UnityEngine;
using System.Collections.Generic;

//==================================================
// CPlayerSkill_Huma5_FireKnife: 관통하는 불칼을 가장 가까운 적에게 던진다. 한 번 던진 칼은 같은
// 몬스터를 두 번 맞히지 않는다. 칼이 모두 사라지면 끝난다.
//==================================================
public class CPlayerSkill_Huma5_FireKnife : CPlayerSkill
{
	private CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill5;
	private bool m_bMotion = false;
	private bool m_bAttack = false;
	private List<int> m_lstMissile = new List<int>();
	private List<int> m_lstHitMonster = new List<int>();

	public CPlayerSkill_Huma5_FireKnife() {}

	public override void Start()
	{
		m_bMotion = false;
		m_bAttack = false;
		m_lstMissile.Clear();
		m_lstHitMonster.Clear();
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bRoll == true && m_bAttack == false)
		{
			OnDestroy();
			return;
		}

		CAnimatorController.e_State eState = m_pUnit.GetAnimState();
		CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
		if (m_bMotion == false)
		{
			// The skill motion is asked for every frame until the animator takes it.
			if (eState == m_eState || eNextState == m_eState)
				m_bMotion = true;
			else
				m_pUnit.SetAnimState((int)m_eState, false);
			return;
		}

		if (m_bAttack == false)
		{
			m_bAttack = true;

			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
			Vector3 v3Target = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;
			if (pTarget != null && CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition) < m_sSkillLevel.fSearchDistance)
			{
				// Thrown through the target, out to the full missile distance.
				Vector3 v3Dir = pTarget.pMove.vPosition - m_pUnit.pMove.vPosition;
				v3Dir.y = 0f;
				if (v3Dir != Vector3.zero)
					v3Target = m_pUnit.pMove.vPosition + v3Dir.normalized * m_sSkillLevel.fMissileDistance;
			}

			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Target);
			m_pUnit.pMove.v2UIPosition = Vector2.zero;

			List<int> lstMissile = BaseLaunchMissile(v3Target, m_sSkillLevel.iMissileIndex);
			if (lstMissile != null)
				m_lstMissile.AddRange(lstMissile);
		}

		// Ends when the motion is over and every knife is gone, so the hit list lasts the flight.
		if (eState != m_eState && eNextState != m_eState)
		{
			CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			for (int i = 0; i < m_lstMissile.Count; i++)
			{
				if (pMissileManager.GetMissile(m_lstMissile[i]) != null)
					return;
			}
			OnDestroy();
		}
	}

	public bool IsHitMonster(int iUnitIndex)
	{
		return m_lstHitMonster.Contains(iUnitIndex);
	}

	public void AddHitMonster(int iUnitIndex)
	{
		m_lstHitMonster.Add(iUnitIndex);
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
