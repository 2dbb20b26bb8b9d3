/*
 * Keeps the list of live units for a match and drives their per-frame bookkeeping. Update runs
 * three steps in order: a one-time roll for the event and box monsters, a throttled spawn from the
 * queue of reserved monsters, and then the event, box and saved-dungeon spawns. The event and box
 * spawns wait until a reserved spawn has produced a unit. CreateUser builds a player unit with its
 * visual, attached shadows, collision and sorted equipped-skill list. UpdatePosition syncs each
 * unit's move data with its transform and ticks AI timers. Several boolean fields are latches that
 * this code only ever sets to true, so each one-off spawn happens at most once per manager
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public partial class CUnitManager : CManager {

	/// <summary>
	/// Set by CreateUser to the unit it just built, immediately before that unit's skill list is
	/// sorted.
	/// </summary>
	public static CUnit			m_pSortSkillUnit;
	/// <summary>
	/// Time of the last queue check; UpdateReserveCreateMonster uses it to handle at most one
	/// reserved spawn every 0.1 seconds.
	/// </summary>
	private float				m_fReserveCreateMonster = 0f;
	/// <summary>
	/// Becomes true only after a reserved spawn actually produced a unit. Event and box monsters
	/// stay blocked until then.
	/// </summary>
	private bool				bCheckedMonsterCreate = false;
	/// <summary>
	/// Units owned by this manager. ClearUnit calls OnDestroy on each one before dropping it.
	/// </summary>
	private List<CUnit>			m_lstUnit;
	private int					m_i3v3SelectUnit;
	private CUnit				m_pLastHitUnit;
	private GameObject			m_goModelPlayer;
	private GameObject			m_goSpriteText;
	/// <summary>
	/// Pre-incremented in CreateUser, so the first user unit gets index 1. Indices only grow and
	/// are never reused.
	/// </summary>
	private int					m_iIndexCount;
	/// <summary>
	/// Latch so the event and box rolls in UpdateEventState run only once, even though the INIT
	/// state lasts several frames.
	/// </summary>
	private bool				m_bInitEventMonster;
	/// <summary>
	/// Rolled once: the integer Random.Range(0, 1000) yields 0..999, so values 0..200 give 201
	/// chances in 1000.
	/// </summary>
	private bool				m_bEventMonster;
	/// <summary>
	/// Earliest time the event monster may appear. The integer Random.Range(3, 10) adds 3 to 9
	/// whole seconds.
	/// </summary>
	private float				m_fEventMonsterTime;
	/// <summary>
	/// Latch set when the event monster is spawned, so it is spawned only once.
	/// </summary>
	private bool				m_bEventActive;
	/// <summary>
	/// True when today's box roll picked the current map.
	/// </summary>
	private bool				m_bBoxMonster;
	private float				m_fBoxMonsterTime;
	/// <summary>
	/// Latch set when the box monster is spawned.
	/// </summary>
	private bool				m_bBoxActive;
	/// <summary>
	/// Latch so saved dungeon monsters are restored only on the first pass through
	/// UpdateCreateEventMonster after the preload gate.
	/// </summary>
	private bool				m_bChallengeActive;
	private CCollisionProcess.cHitInfo.e_Type m_eHitType;
	private Vector3				m_v3HitPoint;
	/// <summary>
	/// FIFO of monster spawns requested by map actions; UpdateReserveCreateMonster drains one entry
	/// per 0.1 seconds.
	/// </summary>
	private Queue<stReserveCreateMonster> m_queueReserveCreateMonster = new Queue<stReserveCreateMonster>();
	/// <summary>
	/// Starts true. While it stays true, UpdateCreateEventMonster returns immediately, so no event,
	/// box or dungeon spawns happen.
	/// </summary>
	public bool					m_bPreLoadDamageProcess = true;

	public CUnitManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime) {
		m_lstUnit = new List<CUnit>();
	}

	/// <summary>
	/// Destroys every unit and then nulls the list, so no other method of this manager may run
	/// afterwards.
	/// </summary>
	public override void OnDestroy() {
		ClearUnit();
		m_lstUnit = null;
	}

	void ClearUnit() {
		for (int i = 0; i < m_lstUnit.Count; i++) {
			// Each unit's OnDestroy runs before its slot is nulled and the list is cleared.
			m_lstUnit[i].OnDestroy();
			m_lstUnit[i] = null;
		}
		m_lstUnit.Clear();
	}

	public override void Init() {
		// CreateUser parents every player visual under this object, so Init must run before any
		// user is created.
		m_goModelPlayer = GameObject.Find("ModelPlayer");
	}
	
	public override IEnumerator LoadFromFile() {
		// Waits one frame, then reports this manager's load as complete to the game main manager.
		yield return null;

		CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
		pGameMain.AddManagerLoadComplete();
	}
	
	public override void Update () {
		// The event state roll has to run before the spawn checks in the same frame, because those
		// checks read the flags the roll sets.
		UpdateEventState();
		UpdateReserveCreateMonster();
		UpdateCreateEventMonster();
	}

	void UpdateEventState() {
		// Only the INIT state does any work, and the m_bInitEventMonster latch limits it to once.
		switch (CSingleton<CState>.Instance.EventState) {
		case CState.E_EVENT_STATES.ESTATE_INIT:
			if (!m_bInitEventMonster) {
				m_bInitEventMonster = true;
				m_bEventMonster = (UnityEngine.Random.Range(0, 1000) <= 200);
				m_fEventMonsterTime = Time.time + UnityEngine.Random.Range(3, 10);

				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime();
				// Turns the server time into a 14-digit number of the form yyyyMMddHHmmss.
				long dateTimeNowCode = long.Parse(now.ToString("yyyyMMddHHmmss"));
				CMapControl pControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				CMapManager pManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
				if (pManager.sMapInfo.eType == stMapInfo.e_Type.normal) {
					// Multiplying by 0.000001 and casting to long drops the last six digits (the
					// time of day). For example, 12345678123456 becomes 12345678. The box roll
					// therefore only happens if the stored key is from an earlier day.
					if ((long)(pUserInfo.lMapNormalRubyDateKey * 0.000001d) < (long)(dateTimeNowCode * 0.000001d)) {
						// The random table input depends only on the day part, so every attempt
						// within one day feeds it the same value.
						int iRandomNumber = CSingleton<CRandomTable>.Instance.GetRandomNumber((int)(dateTimeNowCode * 0.000001d));
						// The random number modulo the number of maps of this type picks one map
						// order. For example, 17 with 5 normal maps gives 2, so only the normal
						// map whose type number is 2 gets the box.
						int iSelectMapOrder = iRandomNumber % pControl.GetTypeMaxMapCount(pManager.sMapInfo.eType);
						if (iSelectMapOrder == pControl.GetMapTypeNumber(pManager.sMapInfo.iIndex)) {
							m_bBoxMonster = true;
							m_fBoxMonsterTime = Time.time + UnityEngine.Random.Range(3, 10);
							CSingleton<CClient>.Instance.TrackEvent("Stage", "Ruby", pManager.sMapInfo.eType.ToString(), string.Empty, 1);
						}
					}
				}
				else if (pManager.sMapInfo.eType == stMapInfo.e_Type.hard) {
					if ((long)(pUserInfo.lMapHardRubyDateKey * 0.000001d) < (long)(dateTimeNowCode * 0.000001d)) {
						// Hard maps add 100 to the day value, so they feed the table a different
						// input than normal maps on the same day.
						int iRandomNumber = CSingleton<CRandomTable>.Instance.GetRandomNumber((int)((dateTimeNowCode * 0.000001d) + 100d));
						int iSelectMapOrder = iRandomNumber % pControl.GetTypeMaxMapCount(pManager.sMapInfo.eType);
						if (iSelectMapOrder == pControl.GetMapTypeNumber(pManager.sMapInfo.iIndex)) {
							m_bBoxMonster = true;
							m_fBoxMonsterTime = Time.time + UnityEngine.Random.Range(3, 10);
							CSingleton<CClient>.Instance.TrackEvent("Stage", "Ruby", pManager.sMapInfo.eType.ToString(), string.Empty, 1);
						}
					}
				}
				
				// Tracks the event monster roll only once, after both rolls are done.
				if (m_bEventMonster) {
					CSingleton<CClient>.Instance.TrackEvent("Stage", "Goblin", pManager.sMapInfo.eType.ToString(), string.Empty, 1);
				}
			}
			break;

		case CState.E_EVENT_STATES.ESTATE_INTRO:
			break;

		case CState.E_EVENT_STATES.ESTATE_PLAYING:
			break;

		case CState.E_EVENT_STATES.ESTATE_RESULT:
			break;

		case CState.E_EVENT_STATES.ESTATE_END_GAME:
			break;
		}
	}
	
	/// <summary>
	/// Rotates the XZ part of the relative offset by the unit's Y rotation in degrees and adds it
	/// to the position; Y is added unrotated. For example, rotation 90 and offset (1,0,0) give a
	/// radian of -π/2 + 0, so the result moves 0 in x and -1 in z.
	/// </summary>
	public Vector3 CalcAbsoluteLocation(Vector3 v3UnitPosition, float fRotation, Vector3 v3RelativePosition) {
		float radian = -(fRotation * Mathf.PI / 180.0f);
		Vector2 current = new Vector2(v3RelativePosition.x, v3RelativePosition.z);
		
		// Adds the offset's own angle, so the final angle is the offset's direction after
		// rotation, and its length is kept through current.magnitude.
		radian += Mathf.Atan2(current.y, current.x);
		
		Vector3 result = v3UnitPosition;
		result.x += Mathf.Cos (radian) * current.magnitude;
		result.y += v3RelativePosition.y;
		result.z += Mathf.Sin (radian) * current.magnitude;
		
		return result;
	}

	/// <summary>
	/// Called each frame to sync every unit with a visual. Monsters, mercenaries and objects take
	/// their position from the transform and tick their AI. User units get shadow placement,
	/// optional navmesh height snapping and a position write-back.
	/// </summary>
	public void UpdatePosition() {
		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
		CUnit pUnit = null;
		for (int i=0; i<m_lstUnit.Count; ++i) {
			pUnit = m_lstUnit[i];
			if (pUnit == null || pUnit.pVisual == null) { continue; }
			
			// For AI-driven units the transform is authoritative. The old position is stored as
			// vPrePosition before it is overwritten.
			if (pUnit.eUnitType == CUnit.e_UnitType.monster || pUnit.eUnitType == CUnit.e_UnitType.mercenary || pUnit.eUnitType == CUnit.e_UnitType.Object) {
				pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
				pUnit.pMove.vPosition = pUnit.pVisual.pTransform.position;
				pUnit.pMove.vRotation = pUnit.pVisual.pTransform.rotation.eulerAngles;
				
				pUIManager.UpdatePositionToShadow (pUnit.pObjectShadowVisual, pUnit.pVisual);
				pUIManager.UpdatePositionToShadow (pUnit.pObjectArrowVisual, pUnit.pVisual);
				pUIManager.UpdatePositionToDangerMark(pUnit.pDangerMark, pUnit.pMove, pUnit.pVisual, pUnit);

				// fightui start time
				if (pUIManager.fFightUIStartTime != 0 && pUIManager.fFightUIStartTime <= Time.time) {
					// AI updates and timers only run once the fight UI start time has been set
					// (nonzero) and has been reached.
					pAIManager.UpdateSkill(pUnit);
					pAIManager.UpdateSkillCoolTime(pUnit);
					pAIManager.UpdatePathAction(pUnit);
					pAIManager.UpdatePath(pUnit);
					pAIManager.AICheckTime(pUnit);
					pAIManager.UpdateAddRemovePassiveTime(pUnit);
					
					pUnit.fDoMotionTime += Time.deltaTime;
					pUnit.pMonsterInfo.fDoAICheckTime += Time.deltaTime;
					pUnit.pMonsterInfo.fDoAttackTime += Time.deltaTime;
					pUnit.pMonsterInfo.fDoFollowTime += Time.deltaTime;
					// The retarget and path-action check timers only accumulate while no path
					// action is running (fDoPathActionTime is 0).
					if (pUnit.pMonsterInfo.fDoPathActionTime == 0) {
						pUnit.pMonsterInfo.fDoReTargetTime += Time.deltaTime;
						pUnit.pMonsterInfo.fDoPathactionAICheckTime += Time.deltaTime;
					}
					// Once the accumulated time passes the card's AI check interval, the
					// path-action check timer restarts from zero.
					if (pUnit.sCardInfo.fAICheckTime < pUnit.pMonsterInfo.fDoPathactionAICheckTime) { pUnit.pMonsterInfo.fDoPathactionAICheckTime = 0; }
				}
			}
			else {
				if (pUnit.eUnitType == CUnit.e_UnitType.user) {
					pUnit.pMove.vRotation = pUnit.pVisual.pTransform.rotation.eulerAngles;
	
					// The main shadow follows the "Bip01 Spine" socket. This dictionary lookup
					// throws if the model lacks that socket.
					pUIManager.UpdatePositionToShadow (pUnit.pObjectShadowVisual, pUnit.pVisual, pUnit.pVisual.dicBipSocket["Bip01 Spine"].transform.position);
					pUIManager.UpdatePositionToShadow (pUnit.pObjectArrowVisual, pUnit.pVisual);
					pUIManager.UpdatePositionToShadow (pUnit.pObject3v3MarkVisual, pUnit.pVisual);
					pUIManager.UpdatePositionToShadow (pUnit.pObjectFuryVisual, pUnit.pVisual);
					pUIManager.UpdatePositionToShadow (pUnit.pObjectFuryRotationVisual, pUnit.pVisual);
					pUnit.fDoMotionTime += Time.deltaTime;
					pAIManager.UpdatePlayerSkill(pUnit);
				}
	
				switch (CSingleton<CInput>.Instance.eMoveControl) {
				case CInput.e_MoveControl.normal:
					if (pUnit.eUnitType == CUnit.e_UnitType.user) {
						// In normal control, samples the navmesh within 100 units. The height is
						// taken only if it lies within 0.1 of the transform's y, so large vertical
						// gaps are ignored.
						if (NavMesh.SamplePosition (pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas)) {
							CDefine.v3Temp = CDefine.pNavMeshHit.position;
							if (Mathf.Abs (pUnit.pVisual.pTransform.position.y - CDefine.v3Temp.y) < 0.1f) {
								pUnit.pMove.vPosition.y = CDefine.v3Temp.y;
							}
						}
					}
					break;
				case CInput.e_MoveControl.drag:
					// In drag control the transform is authoritative for the user. The continue
					// skips TargetRotation, SetPosition and the animation bookkeeping below.
					if (pUnit.eUnitType == CUnit.e_UnitType.user) {
						pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
						pUnit.pMove.vPosition = pUnit.pVisual.pTransform.position;
						continue;
					}
					break;
				}
				// Runs for all non-AI units that reach this point.
				pUnit.pMove.TargetRotation();
				
				Vector3 v3Position = pUnit.pMove.vPosition;
				Vector3 v3Temp = pVisualManager.GetPositionBip(pUnit.sVisualIndex, "Bip01 Pelvis");
				pUnit.pMove.vPosition = v3Position;
				v3Temp.y = pUnit.pMove.vPosition.y;

				switch (pUnit.eUnitType) {
				case CUnit.e_UnitType.user:
					// Only user units have their move position written back to the visual.
					pVisualManager.SetPosition(pUnit.sVisualIndex, pUnit.pMove.vPosition);
					break;
				}

				// Records the previous animation and position for the next frame's comparison.
				pUnit.pVisual.strPrevAnimation = pUnit.pVisual.strLastAnimation;
				pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
			}
		}
	}
	
	/// <summary>
	/// Repositions all five attached objects of every unit that has a visual, whatever its type,
	/// without touching AI or move data.
	/// </summary>
	public void UpdateAllShadowPosition() {
		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		CUnit pUnit = null;
		for (int i=0; i<m_lstUnit.Count; ++i) {
			pUnit = m_lstUnit[i];
			if (pUnit == null || pUnit.pVisual == null) { continue; }

			pUIManager.UpdatePositionToShadow (pUnit.pObjectShadowVisual, pUnit.pVisual);
			pUIManager.UpdatePositionToShadow (pUnit.pObjectArrowVisual, pUnit.pVisual);
			pUIManager.UpdatePositionToShadow (pUnit.pObject3v3MarkVisual, pUnit.pVisual);
			pUIManager.UpdatePositionToShadow (pUnit.pObjectFuryVisual, pUnit.pVisual);
			pUIManager.UpdatePositionToShadow (pUnit.pObjectFuryRotationVisual, pUnit.pVisual);
		}
	}
	
	/// <summary>
	/// Shows one board mark per unit (runner_mark01, 02, ...) and hides the rest up to mark 04. For
	/// example, with 2 units, marks 01 and 02 are placed and 03 and 04 are hidden.
	/// </summary>
	void UpdateRunnerMark() {
		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		if (pUIManager.pGamePlayUI.GetActiveUI("base_board") == false) { return; }

		CUnit pUnit = null;
		byte btIndex = 0;
		for (int i=0; i<m_lstUnit.Count; ++i) {
			pUnit = m_lstUnit[i];
			
			// Incremented before use, so mark names start at 01.
			btIndex++;
			pUIManager.pGamePlayUI.ActiveUI("runner_mark0" + btIndex, true);
			
			// Maps the world x and z onto board coordinates by dividing by a constant, scaling by
			// a resolution-derived factor and negating. The y axis also gets a fixed offset.
			CDefine.v3Temp.x = pUnit.pMove.vPosition.x / 18.9f * (CDefine.v2Resolution.x / 12.307692f) * -1;
			CDefine.v3Temp.y = pUnit.pMove.vPosition.z / 19.3f * (CDefine.v2Resolution.y / 10.909f) * -1 - (CDefine.v2Resolution.y / 10.909f * 0.85f);
			CDefine.v3Temp.z = -1.499344f;
			pUIManager.pGamePlayUI.SetLocalPosition("runner_mark0" + btIndex, CDefine.v3Temp);
		}
		
		// Moves past the last used mark, so the hiding loop starts at the first unused one.
		btIndex++;
		for (byte i=btIndex; i<=4; ++i) {
			pUIManager.pGamePlayUI.ActiveUI("runner_mark0" + i, false);
		}
	}

	/// <summary>
	/// Builds and registers a player unit. It sets identity fields, optionally restores saved HP,
	/// loads the model at a navmesh-snapped point facing the center, and attaches shadows and the
	/// animator. It then adds the unit to the list, inits collision and builds its equipped skills.
	/// </summary>
	public CUnit CreateUser(long lUserSeq, CCharacter pCharacter, Vector3 v3CreatePoint, Vector3 v3CenterPoint = default(Vector3)) {
		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

		CUnit pUnit = new CUnit();
		pUnit.iIndex = ++m_iIndexCount;
		pUnit.eUnitType = CUnit.e_UnitType.user;
		pUnit.pCharacter = pCharacter;
		pUnit.pUnitInfo = pCharacter.GetMainPlayer();
		pUnit.lUserSeq = lUserSeq;
		pUnit.iCharacterIndex = pCharacter.iCharacterIndex;
		pUnit.fSpawnTime = Time.time;
		pUnit.fResetPassiveTime = Time.time;
		
		pUnit.InitUnit(true);

		pCharacter.ResetStatsPoint();

		// A user sequence of long.MaxValue skips restoring the saved dungeon HP.
		if (lUserSeq != long.MaxValue) {
			if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.challenge) {
				// Challenge and boss maps restore the character's HP from the matching save, if
				// the save has an entry for that character.
				cDungeonSaveInfo.cChar pSaveChar = pUnit.pUser.pUserInfo.pDungeonChallengeInfo.GetChar(pCharacter.iCharacterIndex);
				if (pSaveChar != null) {
					pUnit.pUnitInfo.fHP = pSaveChar.fHP;
				}
			}
			else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss) {
				cDungeonSaveInfo.cChar pSaveChar = pUnit.pUser.pUserInfo.pDungeonBossInfo.GetChar(pCharacter.iCharacterIndex);
				if (pSaveChar != null) {
					pUnit.pUnitInfo.fHP = pSaveChar.fHP;
				}
			}
		}
		
		string strModelFile = "Prefabs/Player/van";
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);

		pCharacterControl.FillCard(0, sCharacterInfo, pUnit.pPlayerInfo);
		// The default model path is always replaced by the path for this character and skin.
		strModelFile = pCharacterControl.GetStringModelFile(pCharacter.iCharacterIndex, pCharacter.iSkin);

		// Snaps the spawn height to the nearest navmesh point within 100 units; x and z are kept.
		if (NavMesh.SamplePosition (v3CreatePoint, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas)) {
			CDefine.v3Temp = CDefine.pNavMeshHit.position;
			v3CreatePoint.y = CDefine.v3Temp.y;
		}

		Vector3 v3Dir = Vector3.zero;
		// A zero center keeps the default facing. A center that really is the world origin is
		// treated the same way.
		if (v3CenterPoint != Vector3.zero) {
			Quaternion v3ResultDir = Quaternion.LookRotation (v3CenterPoint - v3CreatePoint);
			v3Dir = v3ResultDir.eulerAngles;
		}

		pUnit.pVisual = pVisualManager.AddNotUseVisual(strModelFile, true, v3CreatePoint, Quaternion.Euler (v3Dir));
		pUnit.sVisualIndex = pUnit.pVisual.sVisualIndex;
		pUnit.pVisual.pTransform.parent = m_goModelPlayer.transform;
		pUnit.pObjectShadowVisual = pUIManager.CreateAttachShadow (pUnit, null, "Prefabs/FX/FX_blackshadow", sCharacterInfo.fShadowScale);
		pUnit.pObjectFuryVisual = pUIManager.CreateAttachShadow (pUnit, null, "Prefabs/FX/FX_furyshadow", sCharacterInfo.fShadowScale);
		pUnit.pObjectFuryRotationVisual = pUIManager.CreateAttachShadow (pUnit, null, "Prefabs/FX/FX_fury_rotation_shadow", sCharacterInfo.fShadowScale);
		// Both fury shadows start fully transparent.
		pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 0f, pUnit.pObjectFuryVisual.pGameObject);
		pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 0f, pUnit.pObjectFuryRotationVisual.pGameObject);
		pUnit.pAnimatorController = pUnit.pVisual.pAnimatorController;
		if (pUnit.pAnimatorController != null) {
			pUnit.pAnimatorController.pNavMeshAgent = pUnit.pVisual.pNavMeshAgent;
			pUnit.pAnimatorController.SetAnimState(0);
			pUnit.pAnimatorController.SetUnit(pUnit);
			pUnit.AnimatorUserStart();
		}
		pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
		// All position fields start equal, so the first UpdatePosition sees no movement.
		pUnit.pVisual.pTransform.position = pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = pUnit.pMove.v3StartPosition = v3CreatePoint;
		pUnit.pMove.vRotation = v3Dir;
		pUnit.pVisual.pTransform.rotation = Quaternion.Euler(v3Dir);
		
		// The unit joins the list before its skills are built.
		m_lstUnit.Add(pUnit);

		pUnit.pPlayerInfo.ClearHitCount();
		pUnit.pPlayerInfo.ClearKillPoint();
		
		// collision
		pUnit.InitCollision();

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		sCharacterInfo = pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);
		pUnit.pPlayerInfo.lstEquipSkill.Clear();
		
		int iActiveTeamBuffValue = 0;
		int iSuperTeamBuffValue = 0;
		if (pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.activecool, pUnit.pUser.pUserInfo)) {
			// Team buff percentages are rounded to whole numbers before use.
			iActiveTeamBuffValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.activecool, pCharacter.iCharacterIndex, pUnit.pUser.pUserInfo), 0);
		}
		if (pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.supercool, pUnit.pUser.pUserInfo)) {
			iSuperTeamBuffValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.supercool, pCharacter.iCharacterIndex, pUnit.pUser.pUserInfo), 0);
		}

		foreach (int btSkillOrder in pCharacter.dicSkillInfo.Keys) {
			stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(pCharacter.dicSkillInfo[btSkillOrder].iIndex);
			// Skills the character doesn't have are skipped, except fury skills, which are always
			// equipped.
			if (pCharacter.HaveSkill(pCharacter.dicSkillInfo[btSkillOrder].iIndex) == false && sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.fury) { continue; }
			// Skips skill entries with a zero index or no level data.
			if (sSkillInfo.iIndex == 0 || sSkillInfo.lstLevel.Count == 0) { continue; }
			
			stSkillLevel sSkillLevel = pCharacter.GetSkillLevel(sSkillInfo.iIndex); 
			CPlayerInfo.cEquipSkill pEquipSkill = new CPlayerInfo.cEquipSkill();
			pEquipSkill.iIndex = sSkillInfo.iIndex;
			// Stored slots are one-based; equip slots are zero-based.
			pEquipSkill.btSlot = (byte) (pCharacter.dicSkillInfo[btSkillOrder].btSlot - 1);
			pEquipSkill.fSkillGage = 0;
			pEquipSkill.btChargeCount = 0;
			pEquipSkill.btChargeMax = sSkillLevel.btChargeMax;
			pEquipSkill.bChargeUseAll = sSkillInfo.bChargeUseAll;
			pEquipSkill.btActiveLevel = sSkillInfo.btActiveLevel;
			pEquipSkill.bInactiveEvade = sSkillInfo.bInactiveEvade;
			// Cooldown is reduced by the summed fraction. For example, a cooldown of 10 with
			// reductions of 0.1 and 0.05 gives 10 - 1.5 = 8.5.
			pEquipSkill.fMaxSkillGage = sSkillInfo.fCoolTime - (sSkillInfo.fCoolTime * (pUnit.pPlayerInfo.fSkillCoolTimeReduce + pUnit.pCharacter.SkillCoolTimeReduce(sSkillInfo.iIndex)));
			// Only an exact zero is replaced by 1.
			if (pEquipSkill.fMaxSkillGage == 0) { pEquipSkill.fMaxSkillGage = 1; }
			if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury) {
				// Fury gauge: the needed fury minus the same fractional reduction, minus the
				// floored rage reduction. For example, 100 with a 0.2 reduction and 5.7 rage
				// reduction gives 100 - 20 - 5 = 75.
				pEquipSkill.fMaxSkillGage = sSkillInfo.fNeedFury - (sSkillInfo.fNeedFury * (pUnit.pPlayerInfo.fSkillCoolTimeReduce + pUnit.pCharacter.SkillCoolTimeReduce(sSkillInfo.iIndex))) - Mathf.FloorToInt(pUnit.pPlayerInfo.RageMaxiumReduce);
			}
			else if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.attribute) {
				// Attribute skills use the raw requirement and ignore every reduction above.
				pEquipSkill.fMaxSkillGage = sSkillInfo.fNeedAttribute;
			}
			for (byte j=0; j<sSkillInfo.lstOption.Count; ++j) {
				// Add throws if the skill lists the same option twice.
				pEquipSkill.dicOption.Add(sSkillInfo.lstOption[j], pUnit.pCharacter.GetOptionLevel(sSkillInfo.iIndex, sSkillInfo.lstOption[j]));
			}
			pEquipSkill.fRhythm = 0;
			pEquipSkill.bPerfect = false;
			
			// The character's button skill is checked before the fury case, so a button skill that
			// is also a fury skill takes this branch. The team buff subtracts a percentage of the
			// base cooldown; for example, 15 on a cooldown of 10 removes 1.5.
			if (sCharacterInfo.iButtonSkill == sSkillInfo.iIndex) {
				pEquipSkill.fMaxRhythm = 10;
				if (iActiveTeamBuffValue > 0) {
					pEquipSkill.fMaxSkillGage -= sSkillInfo.fCoolTime * (iActiveTeamBuffValue * 0.01f);
				}

				// Rank point stats are read with selector 1 for the button skill and 2 for fury
				// skills.
				float fCooltimeValue = pUnit.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_cooltime, 1, pUnit.sCharacterInfo.eGender, pUnit.sCharacterInfo.eUIType);
				if (fCooltimeValue > 0) {
					pEquipSkill.fMaxSkillGage -= sSkillInfo.fCoolTime * (fCooltimeValue * 0.01f);
				}
			}
			else if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury) {
				pEquipSkill.fMaxRhythm = 12;
				if (iSuperTeamBuffValue > 0) {
					pEquipSkill.fMaxSkillGage -= sSkillInfo.fNeedFury * (iSuperTeamBuffValue * 0.01f);
				}

				float fCooltimeValue = pUnit.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_cooltime, 2, pUnit.sCharacterInfo.eGender, pUnit.sCharacterInfo.eUIType);
				if (fCooltimeValue > 0) {
					pEquipSkill.fMaxSkillGage -= sSkillInfo.fNeedFury * (fCooltimeValue * 0.01f);
				}
			}
			else { pEquipSkill.fMaxRhythm = 0; }
			
			pEquipSkill.bReserve = false;
			pEquipSkill.sSkillInfo = sSkillInfo;
			pEquipSkill.sSkillLevel = sSkillLevel;

			float fSkillGage = CDefine.CalPercent(100, pCharacter.dicSkillInfo[btSkillOrder].btFirstCoolTime);
			// The starting gauge is the maximum gauge scaled by the value CalPercent returns for
			// the skill's first cooldown setting.
			pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage * fSkillGage;
			
			pUnit.pPlayerInfo.lstEquipSkill.Add(pEquipSkill);
		}

		m_pSortSkillUnit = pUnit;
		// Sorts equipped skills by descending invoke level.
		pUnit.pPlayerInfo.lstEquipSkill.Sort(SortByOrder);
		return pUnit;
	}

	public static int SortByOrder(CPlayerInfo.cEquipSkill a, CPlayerInfo.cEquipSkill b) {
		// Returns a positive value when b has the higher invoke level, which puts b first. For
		// example, a=1 and b=3 give 2.
		return b.sSkillInfo.btInvokeLevel - a.sSkillInfo.btInvokeLevel;
	}
	
	/// <summary>
	/// Gives each unit in team 0 the skill 9000 as a started CPlayerSkill_AutoGetItem. Units that
	/// already have it are skipped, so repeated calls add nothing.
	/// </summary>
	public void ActivePassiveSkill() {
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);

		foreach (byte btSlot in pTeamInfo.dicTeamCharacter.Keys) {
			CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btSlot));
			if (pUnit == null) { continue; }
			
			CPlayerSkill pHaveSkill = pUnit.pPlayerInfo.GetHavePlayerSkill(9000);
			if (pHaveSkill != null) { continue; }
			
			pHaveSkill = new CPlayerSkill_AutoGetItem();
			pUnit.pPlayerInfo.AddSkill(pHaveSkill);
			CPlayerInfo.cEquipSkill pEquipSkill = new CPlayerInfo.cEquipSkill();
			// The skill is placed in equip slot 8.
			pEquipSkill.btSlot = 8;
			pHaveSkill.SetData(pUnit, pSkillControl.GetSkillInfo(9000), pSkillControl.GetEmptySkillLevel(), pEquipSkill);
			pHaveSkill.lstManager = pTriggerManager.lstManager;
			// Start runs only after the data and trigger managers are set.
			pHaveSkill.Start();
		}
	}

	public void ClearReserveCreateMonster() {
		m_queueReserveCreateMonster.Clear();
	}
	
	/// <summary>
	/// Only queues the request. The monster is created later by UpdateReserveCreateMonster, one
	/// entry per 0.1 seconds.
	/// </summary>
	public void ReserveCreateMonster(int iActionIndex, byte btSection, int iMonsterIndex, string strRegenIndex, float fDegree = 0f, string strGroup = "", bool bSpawnMonster = false) {
		stReserveCreateMonster sReserveCreateMonster = new stReserveCreateMonster();
		sReserveCreateMonster.iActionIndex = iActionIndex;
		sReserveCreateMonster.btSection = btSection;
		sReserveCreateMonster.iMonsterIndex = iMonsterIndex;
		sReserveCreateMonster.strRegenIndex = strRegenIndex;
		sReserveCreateMonster.fDegree = fDegree;
		sReserveCreateMonster.strGroup = strGroup;
		sReserveCreateMonster.bSpawnMonster = bSpawnMonster;
		m_queueReserveCreateMonster.Enqueue(sReserveCreateMonster);
	}
	
	void UpdateReserveCreateMonster() {
		// Throttles the queue. For example, 10 queued entries take about one second to drain.
		if (m_fReserveCreateMonster + 0.1f < Time.time) {
			// The timer is reset even when the queue is empty.
			m_fReserveCreateMonster = Time.time;

			if (m_queueReserveCreateMonster.Count == 0) { return; }
			stReserveCreateMonster sReserveCreateMonster = m_queueReserveCreateMonster.Dequeue();

			// An entry with monster index 0, or one dequeued during a monster-die event, is
			// consumed without spawning.
			if (sReserveCreateMonster.iMonsterIndex == 0) { return; }
			if (CSingleton<CClient>.Instance.pGameMode.bMonsterDieEvent) { return; }

			// Passes Vector3.zero as the position and the queued rotation and group.
			CUnit pUnit = CreateMonster(sReserveCreateMonster.iActionIndex, sReserveCreateMonster.btSection, sReserveCreateMonster.iMonsterIndex, sReserveCreateMonster.strRegenIndex, Vector3.zero, sReserveCreateMonster.fDegree, sReserveCreateMonster.strGroup);
			if (pUnit == null) { return; }
			pUnit.bSpawnMonster = sReserveCreateMonster.bSpawnMonster;

			CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
			CMapAction pMapAction = pMapManager.GetMapAction(sReserveCreateMonster.iActionIndex);
			if (pMapAction != null) {
				switch (pMapAction.eAction) {
				case CMapAction.e_Action.createMonster:
					CMapActCreateMonster pMapActCreateMonster = (CMapActCreateMonster) pMapAction;
					// Gives the map action the new unit's index so it can track that unit.
					pMapActCreateMonster.SetSaveUnit(pUnit.iIndex);
					break;
					
				case CMapAction.e_Action.waveInvoke:
					CMapActWaveInvoke pMapActWaveInvoke = (CMapActWaveInvoke) pMapAction;
					pMapActWaveInvoke.SetSaveUnit(pUnit.iIndex, sReserveCreateMonster.btSection);
					if (pMapManager.dicWaveInfo.ContainsKey(pMapActWaveInvoke.iWaveIndex)) {
						stWaveInfo sWaveInfo = pMapManager.dicWaveInfo[pMapActWaveInvoke.iWaveIndex];
						// Wave stats override the unit's stats only where they are nonzero. HP
						// sets both current and maximum HP.
						if (sWaveInfo.fAttack != 0) { pUnit.pUnitInfo.fAttack = sWaveInfo.fAttack; }
						if (sWaveInfo.fDeffence != 0) { pUnit.pUnitInfo.fDeffence = sWaveInfo.fDeffence; }
						if (sWaveInfo.fHP != 0) { pUnit.pUnitInfo.fHP = pUnit.pUnitInfo.fMaxHP = sWaveInfo.fHP; }
					}
					break;
				}
			}
			
			// Set only after a reserved spawn succeeded, which opens the gate for event and box
			// spawns.
			bCheckedMonsterCreate = true;
		}
	}
	
	void UpdateCreateEventMonster() {
		if (m_bPreLoadDamageProcess) { return; }
		
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		// Because of the else-if, while the event monster is pending but its time hasn't come, the
		// box check is skipped. The box can only appear after the event monster has spawned, or
		// when no event applies.
		if (pMapManager.sMapInfo.bEventMonster && !m_bEventActive && bCheckedMonsterCreate && m_bEventMonster) {
			if (m_fEventMonsterTime < Time.time) {
				m_bEventActive = true;
				
				string strRegenIndex = pMapManager.GetFirstRegen();
				// Spawns near the user. The integer Random.Range(-3, 3) offsets x and z by -3 to
				// 2.
				Vector3 v3CreatePoint = GetUserUnit().pMove.vPosition;
				v3CreatePoint.x += UnityEngine.Random.Range(-3, 3);
				v3CreatePoint.z += UnityEngine.Random.Range(-3, 3);
				
				CreateMonster(0, 0, 1, strRegenIndex, v3CreatePoint, 0f, string.Empty);
			}
		}
		else if (!m_bBoxActive && bCheckedMonsterCreate && m_bBoxMonster && m_fBoxMonsterTime < Time.time) {
			m_bBoxActive = true;

			string strRegenIndex = pMapManager.GetFirstRegen();
			Vector3 v3CreatePoint = GetUserUnit().pMove.vPosition;
			v3CreatePoint.x += UnityEngine.Random.Range(-3, 3);
			v3CreatePoint.z += UnityEngine.Random.Range(-3, 3);

			CreateMonster(0, 0, 200002, strRegenIndex, v3CreatePoint, 0f, string.Empty);
		}

		// Runs on the first call past the preload gate, whether or not a reserved spawn has
		// happened.
		if (!m_bChallengeActive) {
			m_bChallengeActive = true;
			
			if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.challenge || pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss || pMapManager.sMapInfo.eType == stMapInfo.e_Type.time) {
				cDungeonSaveInfo pDungeonInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo;
				if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss) {
					pDungeonInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonBossInfo;
				}
				else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time) {
					// Time maps pick their save by map number minus one.
					pDungeonInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.lstDungeonTimeInfo[pMapManager.sMapInfo.usMapNo-1];
				}
				
				if (pDungeonInfo.lstMon.Count > 0) {
					CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
					string strRegenIndex = pMapManager.GetFirstRegen();
					cDungeonSaveInfo.cMon pBossInfo = null;
					for (int i=0; i<pDungeonInfo.lstMon.Count; ++i) {
						pBossInfo = pDungeonInfo.lstMon[i];

						// Recreates each saved monster at its saved position and restores its
						// attack, defence, HP and maximum HP.
						CUnit pUnit = CreateMonster(0, 0, pBossInfo.iIndex, strRegenIndex, pBossInfo.v3Pos, 0f, string.Empty);
						pUnit.pUnitInfo.fAttack = pBossInfo.fAttack;
						pUnit.pUnitInfo.fDeffence = pBossInfo.fDeffence;
						pUnit.pUnitInfo.fHP = pBossInfo.fHP;
						pUnit.pUnitInfo.fMaxHP = pBossInfo.fMaxHP;
						// Boss-grade monsters also refresh the boss HP bar.
						if (pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp) {
							pUIManager.UpdateBossHP(pUnit, pUnit.pUnitInfo.fMaxHP);
						}
					}
					
					// Uses the number of restored monsters as the map's destroy count.
					pMapManager.SetConDestroyCount(pDungeonInfo.lstMon.Count);
				}
			}
		}
	}
}
