using UnityEngine;

//==================================================
// CPlayerSkill_Huma4_Illusion: 곁에 분신을 불러낸다 (huma7, ginger7 도 같은 분신). 분신은 주인 옆을
// 따라다니며 주인의 공격을 fAttackInterval 뒤에 따라 하고, 주인 능력치로 싸운다. fAttackDelay 가
// 지나거나 분신이 죽으면 끝난다.
//==================================================
public class CPlayerSkill_Huma4_Illusion : CPlayerSkill
{
	private CUnit m_pUnitIllusion = null;
	private float m_fEndTime = 0f;

	public CPlayerSkill_Huma4_Illusion() {}

	public override void Start()
	{
		m_fEndTime = 0f < m_sSkillLevel.fAttackDelay ? Time.time + m_sSkillLevel.fAttackDelay : 0f;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

		// The illusion's user is found from the owner's by CUnitManager.GetIllusion.
		long lIllusionSeq = m_pUnit.lUserSeq - 1000000000L;
		CUser pUser = pUserControl.GetUser(lIllusionSeq);
		if (pUser == null)
		{
			pUser = new CUser();
			pUser.lUserSeq = lIllusionSeq;
			pUser.eFriendType = CUser.e_FriendType.illusion;
			pUser.pUserInfo.strName = m_pUnit.pUser.pUserInfo.strName;
			pUser.pUserInfo.btPVPTeam = m_pUnit.pUser.pUserInfo.btPVPTeam;
			pUserControl.AddUser(pUser);
		}

		CCharacter pCharacter = new CCharacter();
		pCharacter.iCharacterIndex = m_pUnit.pCharacter.iCharacterIndex;
		pCharacter.iSkin = m_pUnit.pCharacter.iSkin;
		pCharacter.iExperience = m_pUnit.pCharacter.iExperience;
		pCharacter.bSelected = true;
		pUser.pUserInfo.AddCharacter(pCharacter);

		m_pUnitIllusion = pUnitManager.CreateUser(lIllusionSeq, pCharacter, IllusionPosition(), m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward);
		m_pUnitIllusion.iParentIndex = m_pUnit.iIndex;

		// The illusion fights with the owner's stats; its damage share is set in CalcDamage.
		m_pUnitIllusion.pUnitInfo.fAttack = m_pUnit.pUnitInfo.fAttack;
		m_pUnitIllusion.pUnitInfo.fDeffence = m_pUnit.pUnitInfo.fDeffence;
		m_pUnitIllusion.pUnitInfo.fHP = m_pUnitIllusion.pUnitInfo.fMaxHP = m_pUnit.pUnitInfo.fMaxHP;

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pUIManager.AddDamageFX("Prefabs/FX/FX_teleport2", m_pUnitIllusion.pMove.vPosition, 0f, 2f, false, false);
	}

	/// <summary>
	/// 주인 왼쪽 1.5 거리.
	/// </summary>
	private Vector3 IllusionPosition()
	{
		return m_pUnit.pMove.vPosition - m_pUnit.pVisual.pTransform.right * 1.5f;
	}

	public override void OnDestroy()
	{
		if (m_pUnitIllusion != null && m_pUnitIllusion.pUnitInfo.bDied == false)
		{
			// Leaves the way a dead illusion does: faded out, then removed.
			m_pUnitIllusion.pUnitInfo.bDied = true;
			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, m_pUnitIllusion.sVisualIndex, "_Color"));
			pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0.0f, m_pUnitIllusion.iIndex));
		}
		m_pUnitIllusion = null;

		CommonOnDestroy();
	}

	public override void Update()
	{
		if (m_pUnitIllusion == null || m_pUnitIllusion.pUnitInfo.bDied || m_pUnit.pUnitInfo.bDied || (m_fEndTime != 0f && m_fEndTime < Time.time))
		{
			OnDestroy();
			return;
		}

		// The illusion keeps beside the owner and faces the same way.
		m_pUnitIllusion.pMove.vPosition = Vector3.Lerp(m_pUnitIllusion.pMove.vPosition, IllusionPosition(), Time.deltaTime * 5f);
		m_pUnitIllusion.pMove.vRotation = m_pUnit.pMove.vRotation;
		m_pUnitIllusion.pVisual.pTransform.rotation = m_pUnit.pVisual.pTransform.rotation;
	}

	public CUnit GetUnitIllusion()
	{
		if (m_pUnitIllusion == null || m_pUnitIllusion.pUnitInfo.bDied)
			return null;

		return m_pUnitIllusion;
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
