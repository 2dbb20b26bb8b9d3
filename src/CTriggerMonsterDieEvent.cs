/*
 * Plays a drawn-out death for a monster. Start freezes the victim in its hit pose, makes every
 * user unit briefly invulnerable, starts a final-shot trigger and may show the last-hit message.
 * Update keeps the hit animation nearly still and spawns small explosions with sound at random bip
 * sockets. OnDestroy finishes the death with a large explosion, a knockback trigger and the unit
 * manager's DieProcess, and after the last monster of the final round it clears the remaining
 * monsters. Update and OnDestroy use the units fetched in Start, so Start must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTriggerMonsterDieEvent : CTrigger
{
	int m_iAttackIndex;
	CUnit m_pAttack;
	CUnit m_pUnit;
	bool m_bFirstAttack;
	float m_fDamage;

	List<Transform> m_lstBipSocket = new List<Transform>();
	List<Transform> m_lstTransform = new List<Transform>();

	bool m_bMotion;
	float m_fStartTime;
	float m_fUpdateTime;

	CAnimatorController.e_State m_eState;
	int m_iFXCount;

	public CTriggerMonsterDieEvent(float fStartTime, float fDurationTime, int iIndex, int iAttack, bool bFirstAttack, float fDamage)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_iAttackIndex = iAttack;
		m_bFirstAttack = bFirstAttack;
		m_fDamage = fDamage;
	}

	public override void Start()
	{
		m_fStartTime = Time.time;

		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		
		m_pAttack = pUnitManager.GetUnit(m_iAttackIndex);
		m_pUnit = pUnitManager.GetUnit(iIndex);
		m_pUnit.pUnitInfo.bMotionStop = true;
		m_pUnit.pUnitInfo.bDieEvent = true;

		m_eState = CAnimatorController.e_State.Hit;
		m_pUnit.SetAnimState((int)m_eState);

		m_lstBipSocket.AddRange(m_pUnit.pVisual.dicBipSocket.Values);

		float fTime = 4f;
		for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
		{
			if (pUnitManager.lstUnit[i].eUnitType == CUnit.e_UnitType.user)
			{
				// Each user unit is invulnerable until 4 seconds from now, which outlasts the
				// 2.9-second CTriggerFinalShoot created below.
				pUnitManager.lstUnit[i].pUnitInfo.fUnBeatableFinalShot = Time.time + fTime;				
			}
		}
		pUnitManager.SetLastHitUnit(m_pUnit);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerFinalShoot(Time.time, 2.9f));
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		// The last-hit message needs a stage with non-zero experience and an existing user
		// attacker whose card index is 0.
		if (pMapManager.sMapInfo.iStageExp != 0 && m_pAttack != null && m_pAttack.eUnitType == CUnit.e_UnitType.user && m_pAttack.sCardInfo.iIndex == 0)
		{
			m_pAttack.pPlayerInfo.bLastHit = true;
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			pUIManager.pGamePlayUI.StartCoroutine(pUIManager.FinishAttack(0f, m_pAttack.iIndex, pLanguageControl.GetText(20001361), false));	
		}
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bDied == true)
		{
			return;
		}

		// Until the unit is seen in the hit state, that state is requested again on each Update;
		// once it is seen, m_bMotion stays true.
		if(m_bMotion == false)
		{
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			if(eState == m_eState)
			{
				m_bMotion = true;
				m_pUnit.SetAnimSpeed(0.05f);
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState);
			}
		}
		else
		{
			// From then on, the hit state plays at 0.05 speed and any other state is frozen at
			// speed 0.
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			if(eState == m_eState)
			{
				m_pUnit.SetAnimSpeed(0.05f);
			}
			else
			{
				m_pUnit.SetAnimSpeed(0f);
			}
		}		 

		// m_fUpdateTime starts at 0, so the first pass here spawns an explosion right away; each
		// later one waits a random 0.1 to 0.2 seconds.
		if(m_fUpdateTime < Time.time)
		{
			m_fUpdateTime = Time.time + Random.Range(0.1f, 0.2f);

			Transform pParent = m_lstBipSocket[CSingleton<CRandomTable>.Instance.GetRandom(m_iFXCount, 0, m_lstBipSocket.Count)];
			m_lstTransform.Add(pParent);

			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			pUIManager.AddDamageFX("Prefabs/Missile/Fx_fireball_boom", pParent.position, m_pUnit.GetRadius());

			CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
			pSoundManager.AddPlay("Fx_boom01");
		}
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		if (pMapManager.GetRound() == pMapManager.GetMaxRound() 
			&& pMapManager.IsLastMonster(m_pUnit.sCardInfo.iIndex) == true)
		{
			CSingleton<CClient>.Instance.pGameMode.bMonsterDieEvent = true;
			pUnitManager.AllMonsterSelfDestruct();
			pUnitManager.ClearReserveCreateMonster();
		}

		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);	
		pUIManager.AddDamageFX("Prefabs/Missile/Fx_explode", m_pUnit.pMove.vPosition, m_pUnit.GetRadius() * 10f);

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

		pTriggerManager.CreateTrigger(new CTriggerDieKnockback(Time.time + 0.1f, 0f, m_pUnit.iIndex, m_pUnit.iIndex));

		pUnitManager.DieProcess(m_pAttack, m_pUnit, m_bFirstAttack, m_fDamage);

		// Undoes the slowed or frozen speed that Update left on the unit.
		m_pUnit.SetAnimSpeed(1f);
	}
}
