/*
 * Runs one game session through its event states: LoadFromFile counts and preloads monster and
 * missile resources, then signals the game main manager. Update moves units each tick and advances
 * the state machine whenever the current event state equals the pending one. INIT waits for
 * loading to finish and then builds the game once through CreateGame, which consumes the preload
 * lists that LoadFromFile filled. INTRO, RESULT and END_GAME each do their work and queue the next
 * state, and the three MoveCharacter methods script team movement through trigger objects outside
 * PVP maps. ResultMoveCharacter fills m_dicResultTeam, which NextStageMoveCharacter later reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CSimulationManager : CManager
{
	public CSimulationManager(CManager.EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
	{
	}

	/// <summary>
	/// Tops up pUnit.lstAfterEffect to iCount entries by cloning the unit's own visual path and
	/// scale; if the list already holds iCount or more, the loop body never runs, so repeated calls
	/// only add what is missing.
	/// </summary>
	public void CreateAfterEffect(CUnit pUnit, int iCount)
	{
		CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CVisualManager cvisualManager = (CVisualManager)this.Manager(CManager.EManagerID.MI_START_INIT);
		for (int i = pUnit.lstAfterEffect.Count; i < iCount; i++)
		{
			CVisual cvisual = cvisualManager.AddNotUseVisual(pUnit.pVisual.strPath, true, Vector3.zero, Quaternion.identity, true);
			// Parented under the player model root rather than the unit, so each clone keeps its
			// own world position independent of the unit's movement.
			cvisual.pTransform.parent = cunitManager.goModelPlayer.transform;
			cvisual.pTransform.localScale = pUnit.pVisual.pTransform.localScale;
			pUnit.lstAfterEffect.Add(new CTriggerAfterEffect.cAfterEffect(cvisual, cvisual.pAnimator));
			// Parks the new clone at y = -100, below the play area, until an after-effect places
			// it.
			cvisualManager.SetLocalPosition(cvisual.sVisualIndex, new Vector3(0f, -100f, 0f));
		}
	}

	public override void OnDestroy()
	{
	}

	/// <summary>
	/// Builds every unit, UI element, camera link and preloaded resource for the session.
	/// m_bCreateGame makes it run only once, because the INIT state keeps calling it on every tick
	/// until the fade alpha drops below zero.
	/// </summary>
	private void CreateGame()
	{
		if (this.m_bCreateGame)
		{
			return;
		}
		this.m_bCreateGame = true;
		CAdvanceControl cadvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CEventControl ceventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
		ceventControl.DestroyMessageProcessCommentList();
		CUserControl cuserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		CMapManager cmapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		CUIManager cuimanager = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
		// UI base layout and gold display are set before any unit exists, so the HP bar and name
		// label updates below have their widgets.
		cuimanager.pGamePlayUI.SetUIBaseSet();
		cuimanager.UpdateGold();
		CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUser cuser = null;
		// Running spawn slot shared by both PVP sides. GetRegenIndexPosition(iRegenSlot) therefore gives
		// every unit from every user its own position.
		int iRegenSlot = 0;
		foreach (long lUserSeq in cuserControl.dicUser.Keys)
		{
			cuser = cuserControl.dicUser[lUserSeq];
			if (cuser != null)
			{
				cTeamInfo team = cuser.pUserInfo.GetTeam(0);
				// Only the local user and users whose friend type is play get units; every other
				// entry in dicUser is skipped.
				if (cuser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || cuser.eFriendType == CUser.e_FriendType.play)
				{
					if (cmapManager.sMapInfo.IsPVP())
					{
						if (cuser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
						{
							cuimanager.pGamePlayUI.EditUILabelText("player_name", cuser.pUserInfo.strName);
						}
						else
						{
							cuimanager.pGamePlayUI.EditUILabelText("enemy_name", cuser.pUserInfo.strName);
						}
						// In PVP each side spawns its whole team 0, one unit per team slot, and
						// the slot-to-unit link stored by SetUnitIndex is what later lookups by
						// team slot use.
						foreach (byte index in team.dicTeamCharacter.Keys)
						{
							CCharacter character = cuser.pUserInfo.GetCharacter(team.dicTeamCharacter[index].iCharacterIndex);
							CUnit unit = cunitManager.CreateUser(cuser.lUserSeq, character, cmapManager.GetRegenIndexPosition(iRegenSlot), cmapManager.GetRegenCenterPosition());
							team.SetUnitIndex(index, unit.iIndex);
							iRegenSlot++;
							// Opponent units have attack, defence and HP overwritten from the PVP
							// rank data of l3v3UserSeq, taking the character at the same slot
							// index as this team entry.
							if (cuser.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
							{
								cPvpRank pvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
								cCharPvpInfo charPvpInfo = CSingletonMono<PvpRankManager>.newInstance.GetCharPvpInfo(pvpRank.lstCharacter[(int)index].iIndex);
								unit.pUnitInfo.fAttack = charPvpInfo.fAttack;
								unit.pUnitInfo.fDeffence = charPvpInfo.fDeffence;
								CUnitInfo pUnitInfo = unit.pUnitInfo;
								float fMaxHP;
								// Chained assignment: fHP and fMaxHP both receive the rank HP, so
								// the opponent starts at full health.
								float fHP = (float)(fMaxHP = charPvpInfo.fHP);
								unit.pUnitInfo.fHP = fHP;
								pUnitInfo.fMaxHP = fMaxHP;
								// Bound for the random start gauge: half the character level,
								// passed through CDefine.ToHalfAdjust, plus one. Random.Range with
								// ints excludes its upper end, so a bound of 5 gives a fill of 0
								// to 4 percent of fMaxSkillGage.
								int iGaugeBound = (int)CDefine.ToHalfAdjust((double)((float)unit.pCharacter.sLevel * 0.5f), 0.0) + 1;
								for (byte b = 0; b < unit.pPlayerInfo.lstEquipSkill.Count; b += 1)
								{
									CPlayerInfo.cEquipSkill cequipSkill = unit.pPlayerInfo.lstEquipSkill[(int)b];
									if (cequipSkill != null)
									{
										cequipSkill.fSkillGage = cequipSkill.fMaxSkillGage * ((float)UnityEngine.Random.Range(0, iGaugeBound) * 0.01f);
									}
								}
							}
							// The first unit created in this pass becomes the selected unit,
							// because the selection is only set while it is still 0.
							if (cunitManager.Get3v3SelectUnit() == 0)
							{
								cunitManager.Set3v3SelectUnit(unit.iIndex);
							}
							cuimanager.UpdateHPBarLabel(unit, 0f);
							ceventControl.AddSelectComment(ceventControl.CommentTypeToIndex(stCommentInfo.e_Type.skill), 0, unit, 0, Vector3.zero);
							if (unit.pObject3v3MarkVisual == null)
							{
								// Each unit gets at most one shadow mark; an existing one is
								// reused and only its sprite colour changes below.
								unit.pObject3v3MarkVisual = cuimanager.CreateAttachShadow(unit, null, "Prefabs/FX/FX_3v3shadow", unit.sCharacterInfo.fShadowScale);
							}
							if (cuser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
							{
								cuimanager.pGamePlayUI.EditUILabelText("player_name", cuser.pUserInfo.strName);
								UISprite uisprite = (UISprite)unit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
								// Local units' marks are red and opponent marks use a fixed blue,
								// so the two PVP sides can be told apart.
								uisprite.color = Color.red;
							}
							else
							{
								cuimanager.pGamePlayUI.EditUILabelText("enemy_name", cuser.pUserInfo.strName);
								UISprite uisprite2 = (UISprite)unit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
								uisprite2.color = new Color(0f, 0.54509807f, 1f, 1f);
							}
						}
					}
					else if (cuser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
					{
						CCharacterControl ccharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
						foreach (byte index2 in team.dicTeamCharacter.Keys)
						{
							int iCharacterIndex = team.dicTeamCharacter[index2].iCharacterIndex;
							CCharacter user = cuser.pUserInfo.GetCharacter(team.dicTeamCharacter[index2].iCharacterIndex);
							stCharacterInfo _characterInfo = ccharacterControl.GetCharacterInfo(iCharacterIndex);
							Vector3 v = Vector3.zero;
							v.z -= 3f;
							// Non-PVP formation around the start position, with every slot pushed
							// 3 back on z: slot 0 stays centred, even slots step right and back,
							// odd slots step left and back. Worked: slot 1 gives (-1, -4), slot 2
							// gives (1, -4), slot 3 gives (-2, -5), slot 4 gives (2, -5).
							if (index2 > 0)
							{
								if (index2 % 2 == 0)
								{
									v.x += (float)(index2 / 2);
									v.z -= (float)(index2 / 2);
								}
								else
								{
									v.x -= (float)(index2 / 2 + 1);
									v.z -= (float)(index2 / 2 + 1);
								}
							}
							CUnit unit2 = cunitManager.CreateUser(cuser.lUserSeq, user, cmapManager.GetStartPosition() + v, default(Vector3));
							team.SetUnitIndex(index2, unit2.iIndex);
							if (cunitManager.Get3v3SelectUnit() == 0)
							{
								cunitManager.Set3v3SelectUnit(unit2.iIndex);
							}
							ceventControl.AddSelectComment(ceventControl.CommentTypeToIndex(stCommentInfo.e_Type.skill), 0, unit2, 0, Vector3.zero);
							if (unit2.pObject3v3MarkVisual == null)
							{
								unit2.pObject3v3MarkVisual = cuimanager.CreateAttachShadow(unit2, null, "Prefabs/FX/FX_3v3shadow", unit2.sCharacterInfo.fShadowScale);
							}
							UISprite uisprite3 = (UISprite)unit2.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
							uisprite3.color = Color.green;
						}
					}
					else
					{
						// Play-type companions in non-PVP maps spawn only their main character at
						// the start position, not a full team.
						CUnit cunit = cunitManager.CreateUser(cuser.lUserSeq, cuser.pUserInfo.pMainCharacter, cmapManager.GetStartPosition(), default(Vector3));
						if (cunit.eUnitType == CUnit.e_UnitType.user && cunit.pUser.eFriendType == CUser.e_FriendType.play)
						{
							cuimanager.pGamePlayUI.ActiveUI("team_hp_bar", true, false);
							// The team name label shows the character code name only when the
							// companion's sequence equals the local sequence minus 2000000000;
							// otherwise it shows the user name.
							if (CSingleton<CClient>.Instance.pUser.lUserSeq - 2000000000L == cunit.pUser.lUserSeq)
							{
								cuimanager.pGamePlayUI.EditUILabelText("team_name", cunit.sCharacterInfo.iCodeName);
							}
							else
							{
								cuimanager.pGamePlayUI.EditUILabelText("team_name", cuser.pUserInfo.strName);
							}
						}
						ceventControl.AddSelectComment(ceventControl.CommentTypeToIndex(stCommentInfo.e_Type.skill), 0, cunit, 0, Vector3.zero);
						if (cunit.pObject3v3MarkVisual == null)
						{
							cunit.pObject3v3MarkVisual = cuimanager.CreateAttachShadow(cunit, null, "Prefabs/FX/FX_3v3shadow", cunit.sCharacterInfo.fShadowScale);
						}
						UISprite uisprite4 = (UISprite)cunit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
						uisprite4.color = Color.green;
					}
				}
			}
		}
		cuimanager.pGamePlayUI.SetJoystick(true);
		// Per-round counters of the local user are reset here, after units exist and before play
		// starts.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow = cmapManager.GetRound();
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetEvadeCount();
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetSkillUseCount();
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetHittedCount();
		CCameraManager ccameraManager = (CCameraManager)this.Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		// CameraTarget is looked up by name in the scene and moved under the game-play scene root;
		// Find returns null if no such object exists. GetUserUnit must return a unit here, so the
		// user's unit has to be created above.
		GameObject pCameraTarget = GameObject.Find("CameraTarget");
		CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		pCameraTarget.transform.parent = cmapControl.GetGamePlayScene().transform;
		ccameraManager.pSoldierCamera.target = (Transform)pCameraTarget.GetComponent(typeof(Transform));
		ccameraManager.pSoldierCamera.soldier = cunitManager.GetUserUnit().pVisual.pTransform;
		ccameraManager.pSoldierCamera.mainCamera = ccameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
		ccameraManager.pSoldierCamera.Start();
		CSingleton<CClient>.Instance.pGameMode.ClearMode();
		COptionControl coptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// FX are turned off for the preload pass below and put back to this saved setting at the
		// end, so the throwaway monsters produce no effects.
		COptionControl.E_FX e_FX = coptionControl.eFx;
		coptionControl.eFx = COptionControl.E_FX.FX_OFF;
		coptionControl.SetFX();
		CSoundControl csoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		// Requests an audio source for every sound counted by LoadFromFile, then empties the table
		// so it is not reused.
		foreach (string strSound in this.m_dicTotalSoundCount.Keys)
		{
			csoundControl.GetAudioSource(strSound);
		}
		this.m_dicTotalSoundCount.Clear();
		cunitManager.lackProcess();
		CCardControl ccardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		CItemManager citemManager = (CItemManager)this.Manager(CManager.EManagerID.MI_ITEM_MANAGER);
		CUnit userUnit = cunitManager.GetUserUnit();
		string firstRegen = cmapManager.GetFirstRegen();
		// Each preloaded monster card is spawned at the first regen point, damaged and killed by
		// the user unit, its die motion suppressed and then removed at once, so its damage and
		// death paths run once before real play.
		for (int i = 0; i < this.m_lstPreLoadMonster.Count; i++)
		{
			stCardInfo cardInfo = ccardControl.GetCardInfo(this.m_lstPreLoadMonster[i]);
			// CDefine.v3Temp is a shared scratch vector; it is set to (1, 1, 1) here just before
			// CreateMonster reads it.
			CDefine.v3Temp.x = CDefine.v3Temp.y = CDefine.v3Temp.z = 1f;
			Vector3 zero = Vector3.zero;
			CUnit cunit2 = cunitManager.CreateMonster(0, 0, cardInfo.iIndex, firstRegen, CDefine.v3Temp, 0f, string.Empty);
			if (cunit2 != null)
			{
				cunitManager.DamageProcess(userUnit, cunit2, zero, 1f, true, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, 0, 0, 1f, CInput.e_AutoFire.none, stMissileInfo.e_damageType.NONE, false);
				cunitManager.DieProcess(userUnit, cunit2, false, 0f);
				if (cunit2.pAnimatorController != null)
				{
					cunit2.pAnimatorController.SetDoDieMotion(false);
				}
				cunitManager.RemoveUnit(cunit2.iIndex, true, 0f);
			}
		}
		this.m_lstPreLoadMonster.Clear();
		// Clears what the preload kills may have left behind: queued map actions, reserved monster
		// spawns, dropped items, boss HP UI, hunt records, hit counts, kill points and map counts.
		cmapManager.ClearAction();
		cunitManager.ClearReserveCreateMonster();
		citemManager.ClearDropItem();
		cuimanager.pGamePlayUI.ActiveUI("play_bossHP(Clone)boss", false, false);
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		userUnit.pPlayerInfo.ClearHitCount();
		userUnit.pPlayerInfo.ClearKillPoint();
		cmapManager.ClearAllCount();
		cunitManager.ActivePassiveSkill();
		coptionControl.eFx = e_FX;
		coptionControl.SetFX();
		// Reset only after the preload pass so the flag stays as set during those kills.
		cunitManager.m_bPreLoadDamageProcess = false;
	}

	/// <summary>
	/// Starts the state machine in INIT; the zero delay makes INIT the active state right away, so
	/// Update can act on it.
	/// </summary>
	public override void Init()
	{
		CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_INIT);
		CSingleton<CState>.Instance.AddEventStateChangeTime(0f, true);
	}

	/// <summary>
	/// Outside PVP, walks each living team 0 unit over fTime seconds to the start position plus a
	/// slot offset on x only: slot 1 gives x -1, slot 2 gives x +1, slot 3 gives x -2. Any older
	/// follow trigger on the unit is removed first so two of them never drive one unit.
	/// </summary>
	public void IntroMoveCharacter(float fTime)
	{
		CMapManager cmapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (cmapManager.sMapInfo.IsPVP())
		{
			return;
		}
		CTriggerManager ctriggerManager = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUser cuser = CSingleton<CClient>.Instance.pUser;
		cTeamInfo team = cuser.pUserInfo.GetTeam(0);
		foreach (byte index in team.dicTeamCharacter.Keys)
		{
			CUnit unit = cunitManager.GetUnit(team.GetUnitIndex(index), false);
			if (unit != null)
			{
				if (!unit.pUnitInfo.bDied)
				{
					Vector3 v = Vector3.zero;
					if (index > 0)
					{
						if (index % 2 == 0)
						{
							v.x += (float)(index / 2);
						}
						else
						{
							v.x -= (float)(index / 2 + 1);
						}
					}
					unit.pMove.v3IntroPosition = cmapManager.GetStartPosition() + v;
					ctriggerManager.RemoveTrigger(unit.iIndex, typeof(CTriggerFollowTarget));
					ctriggerManager.CreateTrigger(new CTriggerFollowTarget(Time.time, fTime, unit.iIndex, cmapManager.GetStartPosition() + v, 0f, false));
				}
			}
		}
		// The camera late-update trigger is replaced rather than added, leaving one camera trigger
		// lasting the same fTime as the walk.
		ctriggerManager.RemoveTrigger(typeof(CTriggerCameraLateUpdate));
		ctriggerManager.CreateTrigger(new CTriggerCameraLateUpdate(Time.time, fTime));
	}

	/// <summary>
	/// Coroutine that waits one frame, then counts and preloads monster and missile resources for
	/// the map. It fills m_lstPreLoadMonster and m_dicTotalSoundCount, which CreateGame consumes,
	/// and AddManagerLoadComplete is what IsManagerLoadComplete in the INIT state checks.
	/// </summary>
	public override System.Collections.IEnumerator LoadFromFile()
	{
		yield return null;
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		Dictionary<string, int> totalAfterEffectModel = new Dictionary<string, int>();
		List<int> waveIndex = new List<int>();
		CMapManager mapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		mapManager.CalcCountPreMonster(ref totalAfterEffectModel, ref dictionary, ref this.m_lstPreLoadMonster, ref waveIndex);
		mapManager.LoadPreMonster(totalAfterEffectModel, dictionary);
		// The same dictionary is reused for the missile count, so it is cleared first to keep
		// monster counts out of it.
		dictionary.Clear();
		CMissileManager missileManager = (CMissileManager)this.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		missileManager.CalcCountPreMissile(ref dictionary, ref this.m_dicTotalSoundCount, this.m_lstPreLoadMonster);
		missileManager.LoadPreMissile(dictionary);
		dictionary.Clear();
		CGameMain gameMain = (CGameMain)this.Manager(CManager.EManagerID.MI_GAME_MAIN);
		gameMain.AddManagerLoadComplete();
		yield break;
	}

	/// <summary>
	/// Moves every living unit recorded in m_dicResultTeam, so it has an effect only after
	/// ResultMoveCharacter has filled that table. Targets sit 10 ahead of the start position on z,
	/// with the same x steps per key as the intro, and every trigger waits fDelay seconds first.
	/// </summary>
	public void NextStageMoveCharacter(float fTime, float fDelay)
	{
		CMapManager cmapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (cmapManager.sMapInfo.IsPVP())
		{
			return;
		}
		CTriggerManager ctriggerManager = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		foreach (byte key in this.m_dicResultTeam.Keys)
		{
			CUnit unit = cunitManager.GetUnit(this.m_dicResultTeam[key], false);
			if (unit != null)
			{
				if (unit.pUnitInfo.bDied == false)
				{
					Vector3 v3Offset = Vector3.zero;
					v3Offset.z += 10f;
					if (key > 0)
					{
						if (key % 2 == 0)
						{
							v3Offset.x += (float)(key / 2);
						}
						else
						{
							v3Offset.x -= (float)((int)key / 2 + 1);
						}
					}
					ctriggerManager.RemoveTrigger(unit.iIndex, typeof(CTriggerFollowTarget));
					ctriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + fDelay, 0f, unit.iIndex, 0, false));
					ctriggerManager.CreateTrigger(new CTriggerFollowTarget(Time.time + fDelay, fTime, unit.iIndex, cmapManager.GetStartPosition() + v3Offset, 0f, false));
				}
			}
		}
		ctriggerManager.RemoveTrigger(typeof(CTriggerCameraLateUpdate));
		// float.MaxValue keeps this camera trigger running until something removes it.
		ctriggerManager.CreateTrigger(new CTriggerCameraLateUpdate(Time.time + fDelay, float.MaxValue));
	}

	/// <summary>
	/// Outside PVP, gathers the surviving team 0 units and their living slime summons into
	/// m_dicResultTeam and walks them to the start position at double animator speed after fDelay.
	/// The table is never cleared here; each entry's key is the table's count at insertion, so keys
	/// stay 0, 1, 2 and so on and never collide.
	/// </summary>
	public void ResultMoveCharacter(float fTime, float fDelay)
	{
		CMapManager cmapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (cmapManager.sMapInfo.IsPVP())
		{
			return;
		}
		CTriggerManager ctriggerManager = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUser cuser = CSingleton<CClient>.Instance.pUser;
		cTeamInfo team = cuser.pUserInfo.GetTeam(0);
		foreach (byte index in team.dicTeamCharacter.Keys)
		{
			CUnit unit = cunitManager.GetUnit(team.GetUnitIndex(index), false);
			if (unit != null)
			{
				// Summons held by the slime attribute skill are read and recorded before
				// ClearPlayerSKill runs on their owner; a summon needs both bDied false and HP
				// above zero to be kept.
				CPlayerSkill havePlayerSkill = unit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
				if (havePlayerSkill != null)
				{
					CPlayerSkill_Slime7_Attribute cplayerSkill_Slime7_Attribute = (CPlayerSkill_Slime7_Attribute)havePlayerSkill;
					for (int i = 0; i < cplayerSkill_Slime7_Attribute.GetCount(); i++)
					{
						CUnit unit2 = cplayerSkill_Slime7_Attribute.GetUnit(i);
						if (!unit2.pUnitInfo.bDied && unit2.pUnitInfo.fHP > 0f)
						{
							// Summons are recorded before their owner, so the owner takes the next
							// key. Worked: two living summons get keys 0 and 1 and the owner gets
							// 2, which puts it at x +1.
							this.m_dicResultTeam.Add((byte)this.m_dicResultTeam.Count, unit2.iIndex);
						}
					}
				}
				// Runs for dead owners too, so every team unit's skills are cleared.
				unit.pPlayerInfo.ClearPlayerSKill(true, false);
				if (!unit.pUnitInfo.bDied)
				{
					this.m_dicResultTeam.Add((byte)this.m_dicResultTeam.Count, unit.iIndex);
				}
			}
		}
		// Walks the whole table, including entries from earlier calls; units that GetUnit no
		// longer finds are skipped.
		foreach (byte key in this.m_dicResultTeam.Keys)
		{
			CUnit unit3 = cunitManager.GetUnit(this.m_dicResultTeam[key], false);
			if (unit3 != null)
			{
				if (unit3.pUnitInfo.bDied == false)
				{
					Vector3 v3Offset = Vector3.zero;
					if (key > 0)
					{
						if (key % 2 == 0)
						{
							v3Offset.x += (float)(key / 2);
						}
						else
						{
							v3Offset.x -= (float)((int)key / 2 + 1);
						}
					}
					unit3.pPlayerInfo.ClearPlayerSKill(true, false);
					// Obstacle avoidance is switched off and all triggers on both the unit index
					// and visual index are removed, so nothing can block or override the scripted
					// walk.
					unit3.SetNavObstacleAvoidanceType(UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance);
					ctriggerManager.RemoveTrigger(unit3.iIndex);
					ctriggerManager.RemoveTrigger(unit3.sVisualIndex);
					// bMotionStop is cleared before the walk, as AllMonsterMotionStop or similar
					// effects could otherwise leave the unit frozen in place.
					unit3.pUnitInfo.bMotionStop = false;
					ctriggerManager.CreateTrigger(new CTriggerFollowTarget(Time.time + fDelay, fTime, unit3.iIndex, cmapManager.GetStartPosition() + v3Offset, 0f, true));
					ctriggerManager.CreateTrigger(new CTriggerAnimatorSpeed(Time.time + fDelay, fTime, unit3.iIndex, 2f));
				}
			}
		}
		ctriggerManager.RemoveTrigger(typeof(CTriggerCameraLateUpdate));
		ctriggerManager.CreateTrigger(new CTriggerCameraLateUpdate(Time.time + fDelay, float.MaxValue));
		ctriggerManager.RemoveTrigger(typeof(CTriggerBackGroundShaderBlack));
		ctriggerManager.RemoveTrigger(typeof(CTriggerBackGroundShaderRevert));
		// Any pending darken or revert background trigger is removed before the shader is reverted
		// directly, so none can re-apply it afterwards.
		cmapManager.BackGroundShaderRevert();
	}

	/// <summary>
	/// During boss appearance only shadows follow their units; in every other state all unit
	/// positions update.
	/// </summary>
	public override void Update()
	{
		if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
		{
			CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			cunitManager.UpdatePosition();
		}
		else
		{
			CUnitManager cunitManager2 = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			cunitManager2.UpdateAllShadowPosition();
		}
		// The state machine acts only once the current state equals the pending one, so states
		// queued with a delay wait until that delay has passed.
		if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
		{
			this.UpdateEventState();
		}
	}

	/// <summary>
	/// Each handled state does its work once, then calls ChangeEventState followed by
	/// AddEventStateChangeTime to queue the next state. BOSS_APPEAR, PLAYING and CONTINUE do
	/// nothing here.
	/// </summary>
	private void UpdateEventState()
	{
		switch (CSingleton<CState>.Instance.EventState)
		{
		case CState.E_EVENT_STATES.ESTATE_INIT:
		{
			CGameMain cgameMain = (CGameMain)this.Manager(CManager.EManagerID.MI_GAME_MAIN);
			if (cgameMain.IsManagerLoadComplete())
			{
				this.CreateGame();
				// INIT moves on only after the fade alpha drops below zero, so it repeats every
				// tick until then; CreateGame's own guard keeps the game from being built twice.
				if (CSingletonMono<CGamePlay>.Instance.fAlpha < 0f)
				{
					CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_INTRO);
					CSingleton<CState>.Instance.AddEventStateChangeTime(0f, true);
				}
			}
			break;
		}
		case CState.E_EVENT_STATES.ESTATE_INTRO:
		{
			CSoundManager csoundManager = (CSoundManager)this.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			CUnitManager cunitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			csoundManager.PlayMotionSound(cunitManager.GetUserUnit().sCharacterInfo.iIndex, "시작대사", false, 0f);
			CUIManager cuimanager = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
			cuimanager.pGamePlayUI.ActiveUI("Btt_search", false, false);
			cuimanager.pGamePlayUI.ActiveUI("select_toggle_search", false, false);
			// The intro walk lasts 2 seconds; PLAYING becomes active after 2 seconds on PVP maps
			// and 1 second otherwise, while IntroMoveCharacter does nothing on PVP maps.
			float fTime = 2f;
			this.IntroMoveCharacter(fTime);
			CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
			CMapManager cmapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
			if (cmapManager.sMapInfo.IsPVP())
			{
				CSingleton<CState>.Instance.AddEventStateChangeTime(2f, true);
			}
			else
			{
				CSingleton<CState>.Instance.AddEventStateChangeTime(1f, true);
			}
			break;
		}
		case CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR:
			break;
		case CState.E_EVENT_STATES.ESTATE_PLAYING:
			break;
		case CState.E_EVENT_STATES.ESTATE_RESULT:
		{
			// Queues END_GAME 2 seconds ahead, then stops monster motions and touch UI before
			// showing the outcome.
			CCameraManager ccameraManager = (CCameraManager)this.Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
			ccameraManager.SetPlayingCameraView(CCameraManager.e_PlayingCameraView.normal);
			CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_END_GAME);
			CSingleton<CState>.Instance.AddEventStateChangeTime(2f, true);
			CUnitManager cunitManager2 = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			cunitManager2.AllMonsterMotionStop();
			CUIManager cuimanager2 = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
			cuimanager2.pGamePlayUI.RemoveAllTouchUI();
			bool flag = false;
			if (!flag)
			{
				CSoundControl csoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
				CMapManager cmapManager2 = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
				if (cmapManager2.sMapInfo.IsPVP())
				{
					// In PVP every living user unit gets animation state 32 or 33 by side: on a
					// win the local user's units take 32 and the opponent's take 33, on a loss the
					// two are swapped. If neither bWin nor bLose is set, no state is changed.
					for (int i = 0; i < cunitManager2.lstUnit.Count; i++)
					{
						if (cunitManager2.lstUnit[i] != null)
						{
							if (cunitManager2.lstUnit[i].eUnitType == CUnit.e_UnitType.user)
							{
								if (cunitManager2.lstUnit[i].pUnitInfo.bDied == false)
								{
									if (CSingleton<CClient>.Instance.pGameMode.bWin)
									{
										if (cunitManager2.lstUnit[i].lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
										{
											cunitManager2.lstUnit[i].SetAnimState(32, false);
										}
										else
										{
											cunitManager2.lstUnit[i].SetAnimState(33, false);
										}
									}
									else if (CSingleton<CClient>.Instance.pGameMode.bLose)
									{
										if (cunitManager2.lstUnit[i].lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
										{
											cunitManager2.lstUnit[i].SetAnimState(33, false);
										}
										else
										{
											cunitManager2.lstUnit[i].SetAnimState(32, false);
										}
									}
								}
							}
						}
					}
				}
				// Takes the failure branch whenever bWin is false or bLose is true, so a result
				// with neither flag set also counts as a failure.
				if (CSingleton<CClient>.Instance.pGameMode.bWin == false || CSingleton<CClient>.Instance.pGameMode.bLose)
				{
					UnityEngine.Object @object = ResourceSwitcher.Load("Atlas/grayDot", typeof(Texture2D));
					CSingletonMono<CGamePlay>.Instance.textureBlack = (Texture2D)@object;
					// Gray background fade with the gray dot texture, then the PVP or stage
					// failure panel for 3 seconds; living team 0 units take animation state 33.
					CSingletonMono<CGamePlay>.Instance.BackTextureColor(Color.gray, CGamePlay.e_BackColorMode.fadeOut, 1f);
					if (cmapManager2.sMapInfo.IsPVP())
					{
						cuimanager2.Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_lose_set", UITweener.Style.Once, 3f, false);
					}
					else
					{
						cuimanager2.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_fail_set", UITweener.Style.Once, 3f, false);
					}
					CTriggerManager ctriggerManager = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					CUser cuser = CSingleton<CClient>.Instance.pUser;
					cTeamInfo team = cuser.pUserInfo.GetTeam(0);
					foreach (byte index in team.dicTeamCharacter.Keys)
					{
						CUnit unit = cunitManager2.GetUnit(team.GetUnitIndex(index), false);
						if (unit != null)
						{
							if (unit.pUnitInfo.bDied == false)
							{
								ctriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time, 0f, unit.iIndex, 33, false));
							}
						}
					}
					csoundControl.Play("fx_ui_fail");
				}
				else
				{
					if (cmapManager2.sMapInfo.IsPVP())
					{
						cuimanager2.Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_win_set", UITweener.Style.Once, 3f, false);
					}
					else
					{
						cuimanager2.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_clear_set", UITweener.Style.Once, 3f, false);
					}
					CTriggerManager ctriggerManager2 = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					CUser cuser2 = CSingleton<CClient>.Instance.pUser;
					cTeamInfo team = cuser2.pUserInfo.GetTeam(0);
					foreach (byte index2 in team.dicTeamCharacter.Keys)
					{
						CUnit unit2 = cunitManager2.GetUnit(team.GetUnitIndex(index2), false);
						if (unit2 != null)
						{
							if (unit2.pUnitInfo.bDied == false)
							{
								// Each living winner is turned to face 10 units toward negative z
								// from where it stands before switching to animation state 32.
								unit2.SetTargetRotation(unit2.pMove.vPosition, unit2.pMove.vPosition + new Vector3(0f, 0f, -10f));
								ctriggerManager2.CreateTrigger(new CTriggerAnimStateChange(Time.time, 0f, unit2.iIndex, 32, false));
							}
						}
					}
					csoundControl.Play("fx_ui_success");
				}
				// m_bBGMOff is set before StopLastBGM, so after the result no background music is
				// started again.
				csoundControl.m_bBGMOff = true;
				csoundControl.StopLastBGM();
			}
			break;
		}
		case CState.E_EVENT_STATES.ESTATE_END_GAME:
		{
			CUIManager cuimanager3 = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
			// Starts the result screen coroutine with a 1.5 second delay and queues NONE on the
			// same delay, which leaves the state machine idle.
			cuimanager3.pGamePlayUI.StartCoroutine(cuimanager3.pGamePlayUI.GoResult(1.5f));
			CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_NONE);
			CSingleton<CState>.Instance.AddEventStateChangeTime(1.5f, true);
			break;
		}
		case CState.E_EVENT_STATES.ESTATE_CONTINUE:
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Set the first time CreateGame runs and never reset here, so CreateGame builds the session at
	/// most once per manager instance.
	/// </summary>
	private bool m_bCreateGame;

	/// <summary>
	/// Monster card indexes that LoadFromFile fills through CalcCountPreMonster; CreateGame spawns,
	/// kills and removes one monster per entry, then clears the list.
	/// </summary>
	private List<int> m_lstPreLoadMonster = new List<int>();

	/// <summary>
	/// Sound keys with counts from CalcCountPreMissile; CreateGame only uses the keys to request
	/// audio sources, then clears the table.
	/// </summary>
	private Dictionary<string, int> m_dicTotalSoundCount = new Dictionary<string, int>();

	/// <summary>
	/// Keys are placement slots used for x offsets, and values are unit indexes for GetUnit; filled
	/// by ResultMoveCharacter and read by both it and NextStageMoveCharacter.
	/// </summary>
	private Dictionary<byte, int> m_dicResultTeam = new Dictionary<byte, int>();
}
