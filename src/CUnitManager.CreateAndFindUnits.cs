/*
 * Creates monster units from card data and finds, moves and removes the units held in m_lstUnit.
 * CreateMonster looks up the card and its regen list and picks a spawn point from the first regen
 * entry. Character cards go to CreateUserMonster, which builds the unit through CreateUser under a
 * shared user whose seq is long.MaxValue. Every other card is built here: its visual is loaded,
 * the animator, collision and AI are wired up, the unit is appended to m_lstUnit, and triggers
 * schedule its fade-in or its later removal. The lookups scan m_lstUnit front to back and return
 * the first match. RemoveUnit hides a unit at once but drops it from m_lstUnit only after a delay,
 * so lookups can still find it during that time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SmartNet;

public partial class CUnitManager : CManager 
{
	/// <summary>
	/// Builds a character-card monster as a player-style unit. The first call creates one shared
	/// CUser with seq long.MaxValue, named after that card's character, and later calls reuse it
	/// with that name. Each call adds a new CCharacter to that user. lstMapRegen must hold at least
	/// one entry, because index 0 is read below.
	/// </summary>
	public CUnit CreateUserMonster(stCardInfo sCardInfo, Vector3 v3CreatePoint, List<stMapRegen> lstMapRegen)
	{
		CLanguageControl pLangControl = ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
		CCharacterControl pCharacterControl = ((CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL));
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(sCardInfo.iCharacterIndex);

		CUserControl pUserControl	= ((CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL));

		// CreateMonster gives plain monsters the same long.MaxValue seq, so GetUnitAtSeq with this
		// seq must also match on the character index.
		CUser pUser = pUserControl.GetUser(long.MaxValue);
		if (pUser == null)
		{
			pUser = new CUser();
			pUser.lUserSeq = long.MaxValue;
			
			pUser.pUserInfo = new CUserInfo();
			pUser.pUserInfo.strName = pLangControl.GetText(sCharacterInfo.iCodeName);
			pUser.pUserInfo.btPVPTeam = 1;
			pUserControl.AddUser(pUser);
		}

		CCharacter pCharacter = new CCharacter();
		pCharacter.iCharacterIndex = sCardInfo.iCharacterIndex;
		pCharacter.iExperience = 0;
		pCharacter.bSelected = true;
		pUser.pUserInfo.AddCharacter(pCharacter);

		// Active skills go into slots in list order (first skill in slot 0), all at level 0.
		for (int k = 0 ; k < sCharacterInfo.lstSkillActive.Count ; k++)
		{
			CCharacter.cSkillInfo pSkillInfo = new CCharacter.cSkillInfo();
			pSkillInfo.bEquipSkill 	= true;
			pSkillInfo.btSlot 		= (byte)k;
			pSkillInfo.btSkillLevel = 0;
			pSkillInfo.iIndex 		= sCharacterInfo.lstSkillActive[k];
			pCharacter.SetSkillActive(pSkillInfo);
		}

		CItemControl pItemControl = ((CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL));

		// Runs over every item part from weapon up to, but not including, max.
		for (CItem.e_ItemPart i = CItem.e_ItemPart.weapon; i < CItem.e_ItemPart.max; i++)
		{
			pCharacter.SetItemUpgrade(pItemControl.GetEquipInfo(pCharacter.iCharacterIndex, i).iIndex, 1, 0);
		}

		CUnit pUnit = CreateUser(pUser.lUserSeq, pCharacter, v3CreatePoint, new Vector3(0f, 0f, 0.01f));

		// Lowers the max gauge by a quarter, then starts the gauge at 75% of the new max. For
		// example, a max of 100 becomes 75 and the gauge starts at 56.25.
		for (byte i = 0 ; i < pUnit.pPlayerInfo.lstEquipSkill.Count ; i++)
		{
			CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.lstEquipSkill[i];
			
			if (pEquipSkill != null)
			{
				pEquipSkill.fMaxSkillGage = pEquipSkill.fMaxSkillGage - (pEquipSkill.fMaxSkillGage * 0.25f);
				pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage * 0.75f;
			}
		}

		pUser.pUserInfo.AddTeamCharacter(sCardInfo.iCharacterIndex, pUnit.iIndex);

		pUnit.pPlayerInfo.sCardInfo = sCardInfo;

		// Card stats overwrite whatever CreateUser set, and HP starts full.
		pUnit.pUnitInfo.fAttack 	= sCardInfo.fAttack;
		pUnit.pUnitInfo.fDeffence 	= sCardInfo.fDefence;
		pUnit.pUnitInfo.fHP = pUnit.pUnitInfo.fMaxHP	= sCardInfo.fHP;

		// The scale is reset to the base scale first, so repeated calls don't compound it. A zero
		// fModelSize keeps the base scale, while 1.5 turns a base of (1,1,1) into (1.5,1.5,1.5).
		pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
		if (pUnit.sCardInfo.fModelSize != 0)
		{
			pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale * pUnit.sCardInfo.fModelSize;
		}

		CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
		pCameraManager.AddReserveBossAppear(pUnit);

		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		pVisualManager.SetShaderCardColor(pUnit.pVisual.sVisualIndex, sCardInfo.eColor);

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		// Only the first regen entry's effect is used.
		stMapRegen sRegen = lstMapRegen[0];
		if (!string.IsNullOrEmpty(sRegen.strRegenEffect))
		{
			CVisual pLaidEffect = pVisualManager.AddNotUseVisual("Prefabs/" + lstMapRegen[0].strRegenEffect, false, v3CreatePoint, default(Quaternion), false);
			if (pLaidEffect != null)
			{
				// The effect follows the unit visual. With m_bPreLoadDamageProcess set it is
				// hidden at once; otherwise a trigger hides it 2 seconds after spawn.
				pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pLaidEffect.sVisualIndex, pUnit.pVisual.pGameObject.name);
				
				// 전투 모드 일경우 강제로 Off
				if (m_bPreLoadDamageProcess)
					pVisualManager.SetUseVisual(pLaidEffect.sVisualIndex, false);
				else
					pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time+2f, 0f, pLaidEffect.sVisualIndex, false));
			}
		}
		
		// Alpha is zeroed first so the fade-in trigger starts from fully transparent.
		pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 0);
	
		pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeIn(Time.time, 1f, pUnit.sVisualIndex, "_Color"));

		return pUnit;
	}

	/// <summary>
	/// Returns null when the card lookup yields index 0 or the regen index has no list. A nonzero
	/// v3RegenPosition replaces the random spawn point. A nonzero fDegree swaps the fade-in for a
	/// short push-out move. strGroup is only stored on the monster info.
	/// </summary>
	public CUnit CreateMonster(int iActionIndex, byte btSection, int iMonsterIndex, string strRegenIndex, Vector3 v3RegenPosition = default(Vector3), float fDegree = 0, string strGroup = "")
	{
		CCardControl pCardControl = ((CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL));

		stCardInfo sCardInfo = pCardControl.GetCardInfo(iMonsterIndex);
		if (sCardInfo.iIndex == 0)
			return null;

		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

		List<stMapRegen> lstMapRegen = pMapManager.CheckedGetlstMapRegen(strRegenIndex);
		if (lstMapRegen == null)
			return null;

		// The seed is reset before the two draws. Each draw gives an offset within plus or minus
		// fRange, so a regen point at (5,y,5) with range 2 spawns with x and z between 3 and 7; y
		// stays at the regen height.
		CSingleton<CRandomTable>.Instance.CreateSeed();

		Vector3 v3CreatePosition = lstMapRegen[0].v3Position;
		v3CreatePosition.x += CSingleton<CRandomTable>.Instance.GetRandom(10, -lstMapRegen[0].fRange, lstMapRegen[0].fRange);
		v3CreatePosition.z += CSingleton<CRandomTable>.Instance.GetRandom(11, -lstMapRegen[0].fRange, lstMapRegen[0].fRange);
		v3CreatePosition.y = lstMapRegen[0].v3Position.y;

		// Vector3.zero means "no override", so a spawn at the exact origin can't be requested this
		// way.
		if (v3RegenPosition != Vector3.zero)
			v3CreatePosition = v3RegenPosition;

		// Character cards skip everything below, including strRegenIndex, strGroup, fDegree and
		// the card-specific triggers.
		if (sCardInfo.bCharacter)
			return CreateUserMonster(sCardInfo, v3CreatePosition, lstMapRegen);
		else
		{
			CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

			CMonsterInfo pMonsterInfo = new CMonsterInfo();
			pCardControl.FillCard(0, sCardInfo, pMonsterInfo);

			pMonsterInfo.strRegenIndex = strRegenIndex;
			pMonsterInfo.strGroup = strGroup;

			CUnit pUnit = new CUnit();
			// The counter is incremented before use, so each new monster gets a larger index than
			// the one before.
			pUnit.iIndex = ++m_iIndexCount;
			pUnit.lUserSeq = long.MaxValue;
			pUnit.fSpawnTime = Time.time;
			pUnit.fResetPassiveTime = Time.time;

			// Card types other than these three leave eUnitType at its default value.
			switch (sCardInfo.eType)
			{
			case stCardInfo.e_Type.monster:	pUnit.eUnitType = CUnit.e_UnitType.monster;		break;
			case stCardInfo.e_Type.mercenary:	pUnit.eUnitType = CUnit.e_UnitType.mercenary;	break;
			case stCardInfo.e_Type.Object:		pUnit.eUnitType = CUnit.e_UnitType.Object;		break;
			}
			pUnit.pUnitInfo = pMonsterInfo;
			// InitUnit runs before ActiveChangeStats, so the map's stat changes apply to an
			// initialised unit.
			pUnit.InitUnit();
			
			pMapManager.ActiveChangeStats(pUnit);			

			// Plain monsters, unless the regen index contains "group", turn toward the world
			// origin; a spawn at (10,0,0) faces along (-10,0,0). A nonzero regen rotation
			// overrides both cases.
			Quaternion qRegenAngle = Quaternion.identity;
			if(pUnit.eUnitType == CUnit.e_UnitType.monster && strRegenIndex.Contains("group") == false)
			{
				qRegenAngle = Quaternion.LookRotation(Vector3.zero - v3CreatePosition);
			}
			if(lstMapRegen[0].v3CreateRotation != Vector3.zero)
			{
				qRegenAngle = Quaternion.Euler(lstMapRegen[0].v3CreateRotation);
			}

			// Cards with this animation number preload their model under m_goModelPlayer and show
			// it right away. Other cards get a visual placed at the spawn point with the chosen
			// rotation.
			if (pUnit.sCardInfo.iAniNo == 613)
			{
				pUnit.pVisual = pVisualManager.PreLoadVisual(pUnit.sCardInfo.strModelFile, m_goModelPlayer, true);
				pVisualManager.SetUseVisual(pUnit.pVisual.sVisualIndex, true);
			}
			else	
				pUnit.pVisual = pVisualManager.AddNotUseVisual(pUnit.sCardInfo.strModelFile, true, v3CreatePosition, qRegenAngle, false);

			pUnit.sVisualIndex = pUnit.pVisual.sVisualIndex;

			// The visual is parented under m_goModelPlayer on both paths.
			pUnit.pVisual.pTransform.parent = m_goModelPlayer.transform;
			pVisualManager.SetShaderCardColor(pUnit.sVisualIndex, sCardInfo.eColor);

			// Every monster gets a shadow. Animation 508 or the boss grade also fills
			// pObjectArrowVisual, which RemoveUnit hides.
			pUnit.pObjectShadowVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_blackshadow", pUnit.sCardInfo.fShadowScale);
			if(sCardInfo.iAniNo == 508)
				pUnit.pObjectArrowVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_goblin_shadow", pUnit.sCardInfo.fShadowScale);
			else if(sCardInfo.eGrade == stCardInfo.e_Grade.boss)
				pUnit.pObjectArrowVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_boss_shadow", pUnit.sCardInfo.fShadowScale);
			CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

			// Handles the regen effect the same way as CreateUserMonster.
			if (!string.IsNullOrEmpty(lstMapRegen[0].strRegenEffect))
			{
				CVisual pLaidEffect = pVisualManager.AddNotUseVisual("Prefabs/" + lstMapRegen[0].strRegenEffect, false, v3CreatePosition, default(Quaternion), false);
				if (pLaidEffect != null)
				{
					pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pLaidEffect.sVisualIndex, pUnit.pVisual.pGameObject.name);

					// 전투 모드 일경우 강제로 Off
					if (m_bPreLoadDamageProcess)
						pVisualManager.SetUseVisual(pLaidEffect.sVisualIndex, false);
					else
						pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time+2f, 0f, pLaidEffect.sVisualIndex, false));
				}
			}

			// The create position and rotation are recorded, and the animator is started, only
			// when the visual has an animator controller.
			pUnit.pAnimatorController = pUnit.pVisual.pAnimatorController;
			if (pUnit.pAnimatorController != null)
			{
				pUnit.pAnimatorController.pNavMeshAgent = pUnit.pVisual.pNavMeshAgent;
				pUnit.pAnimatorController.SetUnit(pUnit);
				pUnit.pAnimatorController.SetAnimState(CAnimatorController.e_State.Idle);

				pUnit.pMonsterInfo.bCreatePosition = true;
				pUnit.pMonsterInfo.v3CreatePosition = pUnit.pMove.v3StartPosition = v3CreatePosition;
				pUnit.pMonsterInfo.v3CreateRotation = qRegenAngle.eulerAngles;

				pUnit.AnimatorMonsterStart();
			}

			// Scale is applied as in CreateUserMonster, with the same zero-size rule.
			pUnit.pVisual.pTransform.localScale	= pUnit.pVisual.v3Scale;
			if (pUnit.sCardInfo.fModelSize != 0)
			{
				pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale * pUnit.sCardInfo.fModelSize;
			}

			// The transform, previous position and current position all start at the spawn point,
			// so the first movement update doesn't jump.
			pUnit.pVisual.pTransform.position	= pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = v3CreatePosition;
			pUnit.pVisual.pTransform.rotation	= qRegenAngle;

			// Collision is set up after the transform is placed.
			pUnit.InitCollision();
			
			// From here on, GetUnit and the searches can find this unit, including the AI and
			// skill setup that follows.
			m_lstUnit.Add(pUnit);

			pUnit.pDangerMark = pUIManager.CreateAttachDangerMark(pUnit, null);
	
			// Restores the textures before applying the card's part textures, so parts from an
			// earlier use of the visual don't carry over.
			pVisualManager.RestoreMonsterPartTexture(pUnit.sVisualIndex);
			pVisualManager.SetMonsterPartTexture(pUnit.sVisualIndex, pUnit.sCardInfo.dicTexturePart);

			// The move AI receives the whole regen list, not just the first entry.
			pMonsterInfo.SetMoveAI(lstMapRegen);

			CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
			pAIManager.CreateMonsterPassiveSkill(pUnit, true);

			CreateAfterUseSkill(pUnit);

			// With fDegree set, there is no fade-in. Alpha is forced to 1 below only when the
			// regen effect is empty, so with both set the alpha is left untouched here.
			if(fDegree == 0)
			{
				pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 0);
				pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeIn(Time.time, 1f, pUnit.sVisualIndex, "_Color"));
			}

			CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
			pCameraManager.AddReserveBossAppear(pUnit);

			CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
			pSoundManager.PlayMotionSound(pUnit.sCardInfo.iAniNo, "생성", false);

			if (fDegree != 0)
			{
				if(string.IsNullOrEmpty(lstMapRegen[0].strRegenEffect) == true)
				{
					// The push target lies 1.5 units from the spawn point, with x reduced by the
					// cosine and z increased by the sine of the angle. At 90 degrees it is the
					// spawn point plus (0,0,1.5); at 180 degrees it is the spawn point plus
					// (1.5,0,0).
					float fDegreeToRadian = fDegree * Mathf.Deg2Rad;

					Vector3 vTargetPos = pUnit.pMove.vPosition;
					vTargetPos.x = pUnit.pMove.vPosition.x - 1.5f * Mathf.Cos(fDegreeToRadian);
					vTargetPos.z = pUnit.pMove.vPosition.z + 1.5f * Mathf.Sin(fDegreeToRadian);

					pUnit.SetTargetRotation(pUnit.pMove.vPosition, vTargetPos);
					
					// The nav mesh agent is off during the 0.5-second move and is turned back on
					// at its end. Invulnerability is extended to now plus 0.5 only if it would
					// otherwise already have ended.
					pTriggerManager.CreateTrigger( new CTriggerNavMeshAgentEnable(Time.time, 			0.5f, 	pUnit.iIndex, false));
					pTriggerManager.CreateTrigger( new CTriggerMove(Time.time,							0.5f, 	pUnit.iIndex, vTargetPos, true, 2, false));
					pTriggerManager.CreateTrigger( new CTriggerNavMeshAgentEnable(Time.time+0.5f, 		0f, 	pUnit.iIndex, true));
					// 몬스터가 이동 효과 발생시 무적 시간 발생
					if(pUnit.pUnitInfo.fUnBeatableTime < Time.time)
						pUnit.pUnitInfo.fUnBeatableTime = Time.time + 0.5f;

					pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 1f);
				}
			}

			// None of these triggers, messages or touch UI are created in preload damage mode.
			if (m_bPreLoadDamageProcess == false)
			{
				// These two cards remove themselves: a skill and a fade-out fire at 19 seconds,
				// death at 19.5 seconds, and removal at 20 seconds. Each card shows its own
				// message.
				if (sCardInfo.iIndex == 1 || sCardInfo.iIndex == 8)
				{
					pTriggerManager.CreateTrigger( new CTriggerRemoveUnit(Time.time+20f, 0f, pUnit.iIndex) );
					pTriggerManager.CreateTrigger( new CTriggerCreateMonsterSkill(Time.time+19f, 0f, pUnit.iIndex, stMonsterSkill.e_Type.clearQuestTarget, true, true) );
					pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time+19f, 1f, pUnit.sVisualIndex, "_Color"));
					pTriggerManager.CreateTrigger( new CTriggerUnitStateDie(Time.time+19.5f, 0f, pUnit.iIndex));

					CSystemMessageControl pSystemMessageControl = ((CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL));
					CLanguageControl pLangControl = ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
					if (sCardInfo.iIndex == 1)
						pSystemMessageControl.Add(E_SYS_MESSAGE.dropitem, 4f, pLangControl.GetText(10000170));
					else
						pSystemMessageControl.Add(E_SYS_MESSAGE.dropitem, 4f, pLangControl.GetText(10000274));
				}

				if (sCardInfo.iIndex == 200002 && pMapManager.sMapInfo.iIndex != 100)
				{
					CSystemMessageControl pSystemMessageControl = ((CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL));
					CLanguageControl pLangControl = ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
					pSystemMessageControl.Add(E_SYS_MESSAGE.dropitem, 4f, pLangControl.GetText(10000169));
				}

				// Clickable cards get a touch UI, which RemoveUnit takes down again.
				if (sCardInfo.bClick)
					pUIManager.pGamePlayUI.CreateTouchUI(pUnit.iIndex);
			}

			return pUnit;
		}
	}
	/// <summary>
	/// Moves the unit in a straight line from v3StartPosition to v3TargetPosition between
	/// fStartTime and fEndTime. A zero target means there is nothing to do, so the origin can't be
	/// a destination. The direction is computed once, while fDirection is 0, from the start
	/// position. A zero fEndTime stops the method after the direction is set.
	/// </summary>
	public void MoveTarget(CUnit pUnit)
	{
		if (pUnit.pMove.v3TargetPosition.Equals(Vector3.zero))
			return;

		Vector3 pos = pUnit.pMove.vPosition;

		if (pUnit.pMove.bArrival)
			return;

		if (pUnit.pMove.fDirection == 0)
		{
			pUnit.pMove.v3PreTargetPoition = pUnit.pMove.v3TargetPosition;

			pos = pUnit.pMove.v3StartPosition;
			
			float fDirection = 360 - CDefine.CalDegree(pos.x, pos.z, pUnit.pMove.v3TargetPosition.x, pUnit.pMove.v3TargetPosition.z);
			pUnit.pMove.fDirection = fDirection * Mathf.Deg2Rad;
		}

		if (pUnit.pMove.fEndTime == 0)
			return;

		// A missing start position or start time falls back to the current position or the current
		// time.
		if (pUnit.pMove.v3StartPosition.Equals(Vector3.zero))
			pUnit.pMove.v3StartPosition = pUnit.pMove.vPosition;

		if (pUnit.pMove.fStartTime == 0)
			pUnit.pMove.fStartTime = Time.time;

		// Once the end time has passed, the unit snaps to the target, the target is cleared and
		// the arrival flag is set, so later calls return early.
		if (pUnit.pMove.fEndTime < Time.time)
		{
			pos = pUnit.pMove.v3TargetPosition;
			pUnit.pMove.vPosition = pos;
			pUnit.pMove.v3TargetPosition = Vector3.zero;

			pUnit.pMove.bArrival = true;
			pUnit.pMove.bRunAdvance = false;

			pUnit.pMove.bReturn = false;

			return;
		}

		// CDefine.fTemp is shared scratch space. If CalPercent yields 0.25 for a move from (0,0,0)
		// to (4,0,8), the position becomes (1,0,2).
		CDefine.fTemp = CDefine.CalPercent(pUnit.pMove.fEndTime - pUnit.pMove.fStartTime, Time.time - pUnit.pMove.fStartTime);		

		pos = pUnit.pMove.v3StartPosition + (pUnit.pMove.v3TargetPosition - pUnit.pMove.v3StartPosition) * CDefine.fTemp;
		pUnit.pMove.vPosition = pos;
	}

	public void BeforeAttach(CUnit pUnit, CUnitInfo pUnitInfo)
	{
	}

	/// <summary>
	/// pAnimatorController must be non-null here, because it is used without a check.
	/// </summary>
	public void AfterAttach(CUnit pUnit, CUnitInfo pUnitInfo)
	{
		pUnit.pAnimatorController.SetAnimState(CAnimatorController.e_State.Idle);
	}

	public void ResetMove()
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			m_lstUnit[i].pMove.Reset();
		}
	}

	public void ResetPosition()
	{
		UpdatePosition();
	}

	public void InitSpeed()
	{
		CUnit pUnit = null;

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			pUnit = m_lstUnit[i];
			pUnit.pMove.InitSpeed();
		}
	}

	/// <summary>
	/// Units already passed to RemoveUnit stay findable until their delayed removal runs; bDieCheck
	/// skips units flagged as dead.
	/// </summary>
	public CUnit GetUnit(int iIndex, bool bDieCheck=false)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (bDieCheck && m_lstUnit[i].pUnitInfo.bDied)
				continue;

			if (m_lstUnit[i].iIndex == iIndex)
				return m_lstUnit[i];
		}

		return null;
	}


	/// <summary>
	/// Both the seq and the character index must match, because one seq can own several units.
	/// </summary>
	public CUnit GetUnitAtSeq(long lUserSeq, int iCharacterIndex)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].lUserSeq == lUserSeq && m_lstUnit[i].iCharacterIndex == iCharacterIndex)
				return m_lstUnit[i];
		}

		return null;
	}

	/// <summary>
	/// 다른 유저의 캐릭터를 느낌표 위치로 타게팅 잡기.
	/// </summary>
	public CUnit GetOtherUserUnit(long lUserSeq)
	{
		// Returns the first user-type unit whose seq differs from the given one.
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user && m_lstUnit[i].lUserSeq != lUserSeq)
				return m_lstUnit[i];
		}

		return null;
	}


	/// <summary>
	/// Counts units whose card index is nonzero and which aren't flagged dead, including units
	/// still waiting for removal.
	/// </summary>
	public int GetLiveMonsterCount()
	{
		int iLiveMonsterCount = 0;

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			// 캐릭터 카드는 pass
			if (m_lstUnit[i].sCardInfo.iIndex == 0)
				continue;

			if (m_lstUnit[i].pUnitInfo.bDied)
				continue;

			iLiveMonsterCount++;
		}

		return iLiveMonsterCount;
	}

	/// <summary>
	/// Skips units with no user and returns the first whose friend type matches.
	/// </summary>
	public CUnit GetFriend(CUser.e_FriendType eFriendType)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].pUser == null)
				continue;

			if (m_lstUnit[i].pUser.eFriendType == eFriendType)
				return m_lstUnit[i];
		}

		return null;
	}

	/// <summary>
	/// Matches the seq minus 1000000000, so a call with 1000000005 finds the unit whose seq is 5.
	/// </summary>
	public CUnit GetIllusion(long lUserSeq, bool bDieCheck=false)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (bDieCheck && m_lstUnit[i].pUnitInfo.bDied)
				continue;

			if (m_lstUnit[i].lUserSeq == lUserSeq - 1000000000L)
				return m_lstUnit[i];
		}

		return null;
	}



	/// <summary>
	/// Appends to the caller's list without clearing it. Users, units without monster info and
	/// units with card index 0 are skipped.
	/// </summary>
	public void GetCardUnit(int iCardIndex, ref List<CUnit> lstUnit, bool bDieCheck=false)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
				continue;
			
			if (m_lstUnit[i].pMonsterInfo == null)
				continue;

			if (m_lstUnit[i].sCardInfo.iIndex == 0)
				continue;

			if (bDieCheck && m_lstUnit[i].pUnitInfo.bDied)
				continue;
			
			if (m_lstUnit[i].sCardInfo.iIndex == iCardIndex)
				lstUnit.Add(m_lstUnit[i]);
		}
	}

	/// <summary>
	/// Like the list version, but returns the first match and never skips dead units.
	/// </summary>
	public CUnit GetCardUnit(int iCardIndex)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
				continue;
			
			if (m_lstUnit[i].pMonsterInfo == null)
				continue;

			if (m_lstUnit[i].sCardInfo.iIndex == 0)
				continue;
			
			if (m_lstUnit[i].sCardInfo.iIndex == iCardIndex)
				return m_lstUnit[i];
		}

		return null;
	}

	/// <summary>
	/// Only clickable non-user monsters match, either by their visual's object name or by the name
	/// of their BODY collision process.
	/// </summary>
	public CUnit GetTouchMonster(string name)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
				continue;
			
			if (m_lstUnit[i].pMonsterInfo == null)
				continue;
			
			if (m_lstUnit[i].sCardInfo.iIndex == 0)
				continue;

			if (m_lstUnit[i].sCardInfo.bClick)
			{
				if (m_lstUnit[i].pVisual.pGameObject.name == name)
					return m_lstUnit[i];
				else
				{
					CCollisionProcess collProc = m_lstUnit[i].GetCCollisionProcess(CCollisionProcess.e_CollisionPart.BODY);
					if(collProc != null && collProc.name == name)
						return m_lstUnit[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// GetUserUnit matches against this stored index.
	/// </summary>
	public void Set3v3SelectUnit(int iIndex) { m_i3v3SelectUnit = iIndex; }

	public int Get3v3SelectUnit( ) { return m_i3v3SelectUnit; }

	/// <summary>
	/// The overload is chosen by argument type, so an int argument calls the unit-index version,
	/// not this one.
	/// </summary>
	public CUnit GetUnit(short sVisualIndex)
	{
		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].sVisualIndex == sVisualIndex)
				return m_lstUnit[i];
		}

		return null;
	}

	public CUnit GetUserUnit()
	{
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user && m_lstUnit[i].iIndex == m_i3v3SelectUnit)
				return m_lstUnit[i];
		}

		return null;
	}

	/// <summary>
	/// Scans from the end, so the most recently added boss or boss_hp unit wins.
	/// </summary>
	public CUnit GetBossUnit()
	{
		for (int i = m_lstUnit.Count-1 ; i >= 0 ; i--)
		{
			if (m_lstUnit[i].sCardInfo.eGrade == stCardInfo.e_Grade.boss ||
				m_lstUnit[i].sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
				return m_lstUnit[i];
		}

		return null;
	}


	/// <summary>
	/// Distance divided by speed; a zero speed gives infinity, or NaN when the distance is also
	/// zero.
	/// </summary>
	public float CalcArrivalTime(Vector3 v3Position, Vector3 v3TargetPosition, float fSpeed)
	{
		return CDefine.GetDistance2D(v3Position, v3TargetPosition) / fSpeed;
	}

	/// <summary>
	/// Returns an absolute time, the form MoveTarget expects in fEndTime.
	/// </summary>
	public float CalcMoveEndTime(Vector3 v3Position, Vector3 v3TargetPosition, float fSpeed)
	{
		return (CDefine.GetDistance2D(v3Position, v3TargetPosition) / fSpeed) + Time.time;
	}

	/// <summary>
	/// Hides and detaches every attached marker, clears the unit's triggers by both unit index and
	/// visual index, and calls OnDestroy at once. The list entry is dropped fRemoveTime seconds
	/// later by a coroutine on pGamePlayUI. An unknown index does nothing beyond reseeding.
	/// </summary>
	public void RemoveUnit(int iIndex, bool bPVPSynk=false, float fRemoveTime = 10)
	{
		CSingleton<CRandomTable>.Instance.CreateSeed();

		CUnit pUnit = GetUnit(iIndex);

		if (pUnit != null)
		{
			pUnit.pUnitInfo.bMotionStop = true;

			CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

			if (pUnit.pDangerMark != null)
			{
				pVisualManager.SetUseVisual(pUnit.pDangerMark.sVisualIndex, false);
				pUnit.pDangerMark = null;
			}
			
			if (pUnit.pObjectShadowVisual != null)
			{
				pVisualManager.SetUseVisual(pUnit.pObjectShadowVisual.sVisualIndex, false);
				pUnit.pObjectShadowVisual = null;
			}

			if (pUnit.pObjectArrowVisual != null)
			{
				pVisualManager.SetUseVisual(pUnit.pObjectArrowVisual.sVisualIndex, false);
				pUnit.pObjectArrowVisual = null;
			}
			
			if (pUnit.pObject3v3MarkVisual != null)
			{
				pVisualManager.SetUseVisual(pUnit.pObject3v3MarkVisual.sVisualIndex, false);
				pUnit.pObject3v3MarkVisual = null;
			}

			if (pUnit.pObjectFuryVisual != null)
			{
				pVisualManager.SetUseVisual(pUnit.pObjectFuryVisual.sVisualIndex, false);
				pUnit.pObjectFuryVisual = null;
			}

			if (pUnit.pObjectFuryRotationVisual != null)
			{
				pVisualManager.SetUseVisual(pUnit.pObjectFuryRotationVisual.sVisualIndex, false);
				pUnit.pObjectFuryRotationVisual = null;
			}

			pVisualManager.RestoreShader(pUnit.sVisualIndex);

			pVisualManager.DestroyVisual(pUnit.sText);

			pVisualManager.SetUseVisual(pUnit.sVisualIndex, false);

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.RemoveTrigger(pUnit.iIndex);
			pTriggerManager.RemoveTrigger(pUnit.sVisualIndex);

			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			pUIManager.TimeOverHpBar2DUI(pUnit);

			pUnit.OnDestroy();

			pUIManager.pGamePlayUI.StartCoroutine(RemoveUnitAtList(fRemoveTime, iIndex));

			// Losing the playing user's unit fades out and hides the team HP bar.
			if (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.pUser.eFriendType == CUser.e_FriendType.play)
			{
				pUIManager.pGamePlayUI.AddFadeUI("team_hp_bar", 0f, 1f, false);
				pUIManager.pGamePlayUI.ActiveUI("team_hp_bar", false);
			}

			if ( pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.sCardInfo.bClick)
				pUIManager.pGamePlayUI.RemoveTouchUI(pUnit.iIndex);

			pUnit = null;
		}
	}

	/// <summary>
	/// Looks the unit up again by index after the delay, so nothing happens if it is already gone.
	/// </summary>
	IEnumerator RemoveUnitAtList(float fDelay, int iIndex)
	{
		yield return new WaitForSeconds(fDelay);

		CUnit pUnit = GetUnit(iIndex);

		if (pUnit != null)
			m_lstUnit.Remove(pUnit);
	}

	/// <summary>
	/// Counts attackable units, limited to strictly inside fSearchRange when bSearchRange is set.
	/// </summary>
	public int AttackAbleCount(CUnit pUnit, bool bSearchRange=true, bool bDieCheck=true)
	{
		int iCount = 0;

		CUnit target = null;

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			target = m_lstUnit[i];

			if (AttackAble(pUnit, target, true, bDieCheck))
			{
				float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, target.pMove.vPosition);
				if ((bSearchRange && fDistance < pUnit.sCardInfo.fSearchRange) || !bSearchRange)
					iCount++;
			}
		}

		return iCount;
	}

	/// <summary>
	/// Projects each attackable target to screen space with z zeroed and picks the one closest to
	/// the screen origin. Monsters with bSelfDestructCount set are skipped, and the result is null
	/// when no target qualifies.
	/// </summary>
	public CUnit SearchScreenToNearestEnemy(CUnit pUnit, bool bDieCheck = true)
	{
		CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

		CUnit nearestUnit = null;
		CUnit target = null;
		
		float fMinDistance = 99999f;

		for (int i = 0; i < m_lstUnit.Count; ++i)
		{
			target = m_lstUnit[i];
			
			if (AttackAble(pUnit, target, true, bDieCheck))
			{
				// 소환사라면 피하기
				if (target.eUnitType == CUnit.e_UnitType.monster && target.pMonsterInfo.bSelfDestructCount == true)
					continue;

				pCameraManager.Convert3Dto2D(target.pMove.vPosition, ref CDefine.v3Temp);
				CDefine.v3Temp.z = 0f;
				float fDistance = Vector3.Distance(Vector3.zero, CDefine.v3Temp);
				if (fDistance < fMinDistance)
				{
					fMinDistance = fDistance;
					nearestUnit = target;
				}
			}
		}
		
		return nearestUnit;
	}

	/// <summary>
	/// Same nearest search, limited to one unit type and passing false as AttackAble's fifth
	/// argument.
	/// </summary>
	public CUnit SearchToNearestEnemy(CUnit pUnit, CUnit.e_UnitType eUnitType, bool bSearchRange=true, bool bDieCheck=true)
	{
		CUnit nearestUnit = null;
		CUnit target = null;

		float fMinDistance = 99999f;

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			target = m_lstUnit[i];

			if (target == null)
				continue;

			if (target.eUnitType != eUnitType)
				continue;

			if (AttackAble(pUnit, target, true, bDieCheck, false))
			{
				float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, target.pMove.vPosition);
				if (fDistance < fMinDistance)
				{
					if ((bSearchRange && fDistance < pUnit.sCardInfo.fSearchRange) || !bSearchRange)
					{
						fMinDistance  = fDistance;
						nearestUnit = target;
					}
				}
			}
		}

		return nearestUnit;
	}

	/// <summary>
	/// For 5 seconds after fTargetUnitTime, the remembered target is returned if still attackable,
	/// regardless of range; otherwise the nearest attackable unit is chosen.
	/// </summary>
	public CUnit SearchToNearestEnemy(CUnit pUnit, bool bSearchRange=true, bool bDieCheck=true)
	{
		CUnit nearestUnit = null;
		CUnit target = null;

		float fMinDistance = 99999f;
		if (Time.time < pUnit.pUnitInfo.fTargetUnitTime + 5f)
		{
			target = GetUnit(pUnit.pUnitInfo.iTargetUnitIndex, bDieCheck);
			if (AttackAble(pUnit, target, true, bDieCheck, false))
			{
				return target;
			}
		}

		for (int i = 0 ; i < m_lstUnit.Count ; i++)
		{
			target = m_lstUnit[i];

			if (AttackAble(pUnit, target, true, bDieCheck, false))
			{
				float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, target.pMove.vPosition);
				if (fDistance < fMinDistance)
				{
					if ((bSearchRange && fDistance < pUnit.sCardInfo.fSearchRange) || !bSearchRange)
					{
						fMinDistance  = fDistance;
						nearestUnit = target;
					}
				}
			}
		}

		return nearestUnit;
	}
}
