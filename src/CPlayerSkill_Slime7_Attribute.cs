using UnityEngine;
using System.Collections.Generic;

//==================================================
// CPlayerSkill_Slime7_Attribute: 분열. 주인 곁에 btAttackCount 마리(최소 2)의 분열체를 만든다.
// 분열체는 주인 체력을 나눠 가지고 공격력은 fAttackAddDamage % 로 싸운다. 주인이 쓰러져도 분열체가
// 살아 있으면 팀은 지지 않고 (IsAllDie), 분열체가 모두 쓰러지면 끝난다.
//==================================================
public class CPlayerSkill_Slime7_Attribute : CPlayerSkill
{
	private List<CUnit> m_lstUnit = new List<CUnit>();

	public CPlayerSkill_Slime7_Attribute() {}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

		// Every split of this owner shares one user record at lUserSeq minus 2000000000. It is
		// made once and reused on later casts.
		long lDivisionSeq = m_pUnit.lUserSeq - 2000000000L;
		CUser pUser = pUserControl.GetUser(lDivisionSeq);
		if (pUser == null)
		{
			pUser = new CUser();
			pUser.lUserSeq = lDivisionSeq;
			pUser.eFriendType = CUser.e_FriendType.division;
			pUser.pUserInfo.strName = m_pUnit.pUser.pUserInfo.strName;
			pUser.pUserInfo.btPVPTeam = m_pUnit.pUser.pUserInfo.btPVPTeam;
			pUserControl.AddUser(pUser);
		}

		int iCount = Mathf.Max(2, (int)m_sSkillLevel.btAttackCount);
		// A percent from the table, e.g. 70 gives 0.7 times the owner's attack. Zero or less keeps
		// full attack.
		float fAttackPercent = 0f < m_sSkillLevel.fAttackAddDamage ? m_sSkillLevel.fAttackAddDamage * 0.01f : 1f;
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		for (int i = 0; i < iCount; i++)
		{
			// Spread evenly on a circle of 1.5 around the owner.
			float fAngle = i * Mathf.PI * 2f / iCount;
			// With 4 splits the angles are 0, 90, 180 and 270 degrees. The second point passed
			// lies further out along the same line from the owner.
			Vector3 v3Position = m_pUnit.pMove.vPosition + new Vector3(Mathf.Cos(fAngle), 0f, Mathf.Sin(fAngle)) * 1.5f;

			CCharacter pCharacter = new CCharacter();
			pCharacter.iCharacterIndex = m_pUnit.pCharacter.iCharacterIndex;
			pCharacter.iSkin = m_pUnit.pCharacter.iSkin;
			pCharacter.iExperience = m_pUnit.pCharacter.iExperience;
			pUser.pUserInfo.AddCharacter(pCharacter);

			CUnit pUnit = pUnitManager.CreateUser(lDivisionSeq, pCharacter, v3Position, v3Position + (v3Position - m_pUnit.pMove.vPosition));
			pUnit.iParentIndex = m_pUnit.iIndex;
			pUnit.pUnitInfo.fAttack = m_pUnit.pUnitInfo.fAttack * fAttackPercent;
			pUnit.pUnitInfo.fDeffence = m_pUnit.pUnitInfo.fDeffence;
			// HP is split evenly, e.g. 300 / 3 = 100 each. Current HP never drops below 1, so even
			// a nearly dead owner makes living splits.
			pUnit.pUnitInfo.fMaxHP = m_pUnit.pUnitInfo.fMaxHP / iCount;
			pUnit.pUnitInfo.fHP = Mathf.Max(1f, m_pUnit.pUnitInfo.fHP / iCount);
			pUnit.pVisual.pTransform.localScale = pUnit.pVisual.pTransform.localScale * 0.7f;
			pUnit.sCardInfo.fModelSize = 0.7f;
			m_lstUnit.Add(pUnit);

			pUIManager.AddDamageFX("Prefabs/FX/FX_teleport2", v3Position, 0f, 2f, false, false);
		}
	}

	public override void OnDestroy()
	{
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		for (int i = 0; i < m_lstUnit.Count; i++)
		{
			// Units already down are skipped, so each is faded and removed only once.
			if (m_lstUnit[i].pUnitInfo.bDied)
				continue;

			m_lstUnit[i].pUnitInfo.bDied = true;
			pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, m_lstUnit[i].sVisualIndex, "_Color"));
			// Removal is scheduled for when the one-second fade ends.
			pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0.0f, m_lstUnit[i].iIndex));
		}

		CommonOnDestroy();
	}

	public override void Update()
	{
		// The skill ends once every split is down or at 0 HP. An empty list ends it at once.
		for (int i = 0; i < m_lstUnit.Count; i++)
		{
			if (!m_lstUnit[i].pUnitInfo.bDied && 0f < m_lstUnit[i].pUnitInfo.fHP)
				return;
		}

		OnDestroy();
	}

	public int GetCount()
	{
		return m_lstUnit.Count;
	}

	public CUnit GetUnit(int iIndex)
	{
		return m_lstUnit[iIndex];
	}

	/// <summary>
	/// True when pUnit's fall leaves nothing standing: the owner and every division unit are down
	/// (pUnit counts as down).
	/// </summary>
	public bool IsAllDie(CUnit pUnit)
	{
		// The owner keeps the team alive unless it is the unit falling.
		if (m_pUnit != pUnit && !m_pUnit.pUnitInfo.bDied && 0f < m_pUnit.pUnitInfo.fHP)
			return false;

		for (int i = 0; i < m_lstUnit.Count; i++)
		{
			if (m_lstUnit[i] != pUnit && !m_lstUnit[i].pUnitInfo.bDied && 0f < m_lstUnit[i].pUnitInfo.fHP)
				return false;
		}

		return true;
	}

	/// <summary>
	/// The division units' HP and max HP together, which their HP bars show.
	/// </summary>
	public void GetHP(ref float fHP, ref float fMaxHP)
	{
		fHP = 0f;
		fMaxHP = 0f;
		for (int i = 0; i < m_lstUnit.Count; i++)
		{
			// Dead splits still count toward max HP, so the bar shows them as lost. Negative HP
			// counts as 0.
			fMaxHP += m_lstUnit[i].pUnitInfo.fMaxHP;
			if (!m_lstUnit[i].pUnitInfo.bDied)
				fHP += Mathf.Max(0f, m_lstUnit[i].pUnitInfo.fHP);
		}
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
