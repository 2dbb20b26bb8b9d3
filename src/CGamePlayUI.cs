/*
 * Runs the in-battle screen. It waits for the map scene and then the game managers to finish
 * loading, and it charges the stage's life cost once. After that, Update drives the battle input
 * and HUD every frame. Input arrives through named UI buttons bound at runtime, and the EH_btn_
 * handlers read back each button's stored data (a slot byte or a unit index) to choose the unit,
 * skill or team slot. Pause, give-up, stop and continue popups share guards on the event state and
 * on which popups are open, and they set or restore Time.timeScale. Team switching rewrites the
 * team-slot dictionary and then rebuilds the controls through SetJoystick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CGamePlayUI : CUI
{
    /// <summary>
    /// Unit indexes that currently have a tap marker. UpdateTouchUI walks this list every frame to
    /// keep each marker over its unit, and RemoveAllTouchUI empties it after destroying every
    /// marker.
    /// </summary>
    private List<int> m_lstTouchUI = new List<int>();
    /// <summary>
    /// Unit index of the current auto-fire target. ResetAutoFire sets it to 0, and UpdateAutoFire
    /// keeps it only while AttackAble still accepts that unit.
    /// </summary>
    private int m_iAutoFireMonsterIndex = 0;
    /// <summary>
    /// World position of the auto-fire target, refreshed together with the index by UpdateAutoFire
    /// and zeroed by ResetAutoFire; other classes read it through GetAutoTarget.
    /// </summary>
    private Vector3 m_v3AutoTarget = Vector3.zero;
    /// <summary>
    /// Latch for the deerHunter_Press joypad type. It is set on the first attack press, so holding
    /// the button (which the per-frame poll re-reports) attacks only once; only
    /// EH_btn_OnRelease_Attack0 clears it.
    /// </summary>
    private bool m_bDeerPress_Button = false;
    /// <summary>
    /// Read and written only through the bSendGameCompleteLoading property; nothing else in this
    /// class changes it.
    /// </summary>
    private bool m_bSendGameCompleteLoading = false;

    /// <summary>
    /// Pending character speech bubble. UpdateComment shows it once after fCommentTime has passed,
    /// and bBoss lets it appear even during the boss-appear event state.
    /// </summary>
    private struct stCharacterCommentInfo 
    {
        public int iCommentIndex;
        public float fCommentTime;
        public bool bCommentView;
        public CUnit pUnit;
        public bool bBoss;
    }
    private stCharacterCommentInfo m_sCharacterCommentInfo;

    /// <summary>
    /// Absolute Time.time at which the continue countdown ends. 0 means no countdown is running,
    /// which makes UpdateContinueTimeUI return at once.
    /// </summary>
    private float m_fContinueTime = 0.0f;
    /// <summary>
    /// Set when the first load phase is done: the map scene is ready, the loading panel is built,
    /// and life has been charged. This guards that block so it runs only once per scene.
    /// </summary>
    private bool m_bInitialize = false;
    /// <summary>
    /// Set when the second load phase is done: the game managers are loaded and the notice control
    /// is started. Until it is set, Update returns before any per-frame work.
    /// </summary>
    private bool m_bInitialize2 = false;

    void OnDestroy()
    {
        baseOnDestroy();
    }

    private void Awake()
    {
        // 기존 UIPanel 제거 처리
        GameObject oUIPanel = GameObject.Find("BackBlack(Clone)");
        if (oUIPanel != null)
        {
            UnityEngine.Object.Destroy(oUIPanel);
        }

        // Both base-class setup calls run in Awake, so they finish before this component's Start
        // and its first Update.
        InitUI();
        Init3DUI();
    }

    public bool bSendGameCompleteLoading
    {
        get { return m_bSendGameCompleteLoading; }
        set { m_bSendGameCompleteLoading = value; }
    }

    /// <summary>
    /// Telephone callback, registered in the first load phase of Update. Any state string
    /// containing "ring" pauses the battle through OpenStop; every other state is ignored.
    /// </summary>
    public void onTelephoneState(string strApp)
    {
        // string.Contains is case-sensitive, so only the lower-case "ring" matches.
        if (strApp.Contains("ring"))
        {
            OpenStop();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // The base handler runs first, on both pause and resume.
        base.OnApplicationPause(pauseStatus);

        // Returning from an ad: the review flag is reset and EH_btn_popup_empty runs instead of
        // OpenStop, so the ad round-trip does not open the stop popup.
        if (m_eReview == e_Review.ad)
        {
            m_eReview = e_Review.none;
            EH_btn_popup_empty();
            return;
        }
        
        // Pause and resume both call OpenStop. OpenStop refuses when a battle popup already exists
        // or the state is not init, intro or playing, so the second call does not stack a second
        // popup.
        if (pauseStatus == true)
        {
            OpenStop();
        }
        else
        {
            OpenStop();
        }
    }

	// Use this for initialization
	private void Start () 
    {
        // Turns background music back on for the battle; the flag lives on the client-wide sound
        // control, not on this component.
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.m_bBGMOff = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // First load phase: polls every frame until the selected round's game-play scene reports
        // loaded, then runs the block below once.
        if (m_bInitialize == false)
        {
            CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

            // Returning here also skips all the per-frame work at the bottom of Update, so nothing
            // battle-related updates while loading.
            if (pMapControl.IsGamePlaySceneLoadComplete(CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false)
                return;

            m_bInitialize = true;
            m_strThisScene = CDefine.strSceneGamePlay;
            CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_PLAY;

            CSingleton<CClient>.Instance.Init();

            stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
            // PvP maps get the versus loading panel with both teams drawn; other maps get the
            // plain panel with a tip line. In both cases the bar is set straight to full, because
            // loading has already finished at this point.
            if (sMapInfo.IsPVP() == true)
            {
                GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/Loading_PvP_Panel"));
                AddDynamicUI(oObject.transform, "Anchor");

                UISlider pSlider = (UISlider)GetUI("Loading_set_Progress_Bar");
                pSlider.sliderValue = 1.0f;

                DisplayTeamMatch();
                DisplayEnemyMatch();
            }
            else
            {
                GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/Loading_Panel"));
                AddDynamicUI(oObject.transform, "Anchor");

                UISlider pSlider = (UISlider)GetUI("Loading_set_Progress_Bar");
                pSlider.sliderValue = 1.0f;

                EditUILabelText("Loading_set_txt_loading", "Loading...100");
                EditUILabelText("Loading_set_txt_hint", "[Tip] " + CSingleton<CGlobalUI>.Instance.strLoadingText);
            }

            // The timestamp check below uses the larger of the lose and win energy costs, while
            // the deduction uses btLoseEnergy only. Example: top life 5, current life 5, lose 1,
            // win 2 gives a check value of 2; 5 - 2 = 3 is under 5, so the timestamp is set, and
            // then life drops to 4.
            byte btLoseEnergy = sMapInfo.btLoseEnergy;
            if (sMapInfo.btLoseEnergy < sMapInfo.btWinEnergy)
            {
                btLoseEnergy = sMapInfo.btWinEnergy;                
            }

            CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
            int iTopLife = pUnitControl.GetLifeCount(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank);
            // Runs only when life is at or above the cap for the hunter rank. If the charge would
            // take it below the cap, lLifeDateKey is stamped with the server time as a 14-digit
            // yyyyMMddHHmmss number parsed into a long.
            if (iTopLife <= CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
            {
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.iLife - btLoseEnergy < iTopLife)
                {
                    DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                    CSingleton<CClient>.Instance.pUser.pUserInfo.lLifeDateKey = long.Parse(now.ToString("yyyyMMddHHmmss"));
                }
            }

            // Life is charged once per scene entry, because this block only runs while
            // m_bInitialize is false; the save right after it persists the charge.
            CSingleton<CClient>.Instance.pUser.pUserInfo.iLife -= sMapInfo.btLoseEnergy;

            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            // From here on, incoming-call events reach onTelephoneState.
            AndroidManager.Instance.onTelephoneStateEvent = onTelephoneState;
        }

        // Second load phase: waits until CGameMain exists and reports its managers loaded,
        // returning each frame until then.
        if (m_bInitialize == true && m_bInitialize2 == false)
        {
            CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
            if (pGameMain == null)
                return;
            if (pGameMain.IsManagerLoadComplete() == false)
                return;

            m_bInitialize2 = true;

            CNoticeControl pNoticeControl = (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
            pNoticeControl.init();

            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            // Sends a stage-entrance tracking event with the current map index as its label and a
            // count of 1.
            CSingleton<CClient>.Instance.TrackEvent("Stage", "Entrance", pMapManager.sMapInfo.iIndex.ToString(), string.Empty, 1);
        }

        // Per-frame order once both phases are done: client and UI updates, continue countdown,
        // item use, Escape key, held attack and skill buttons, comment bubble, tutorial touch,
        // then touch-marker placement.
        CSingleton<CClient>.Instance.Update();

        UpdateUI();
     
        UpdateContinueTimeUI();

        CSingleton<CGlobalUI>.Instance.UseItemUpdate(this, true);

		// On Android, Unity reports the back key as KeyCode.Escape, so the back key also goes
		// through EscProcess.
		if (Input.GetKeyDown (KeyCode.Escape))
        {
            EscProcess();
        }

        UpdateAttackButton();
        UpdateComment();
        if (CSingleton<CInput>.Instance.Touch == true)
        {
            tutorial_touch();
        }

        // Markers are placed after every other update in this frame.
        UpdateTouchUI();
    }

    /// <summary>
    /// Fills the player's half of the PvP loading panel. Each of five slot keys is shown only if
    /// the team dictionary has it, and UI names are built with i + 1, so dictionary key 0 fills the
    /// widgets numbered 1.
    /// </summary>
    private void DisplayTeamMatch()
    {
        EditUILabelText("txt_player_name", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);

        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp);

        CMapControl m_pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo m_sMapInfo = m_pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // Tournament maps show the tournament team instead of the PvP team.
        if (m_sMapInfo.eType == stMapInfo.e_Type.tournament)
        {
            pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.tournament);
        }

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // Slots 0 to 4 are probed directly rather than by iterating the dictionary, so a missing
        // key hides its slot.
        for (byte i = 0; i < 5; i++)
        {
            if (pTeamInfo.dicTeamCharacter.ContainsKey(i) == true)
            {
                CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[i].iCharacterIndex);
                
                ActiveUI(SbString("team_slot", (i + 1)), true);
                EditUISprite(SbString("slot_image0", (i + 1)), pCharacter.sCharacterInfo.strIcon);
                EditUILabelText(SbString("txt_slot_Lv0", (i + 1)), SbString("Lv.", pCharacter.sLevel));
                // Stars 1 to 7: star j is visible when the grade is at least j. A grade of 3
                // lights stars 1 to 3 and hides stars 4 to 7.
                for (byte j = 1; j < 8; j++)
                {
                    ActiveUI(SbString("slot_star0", (i + 1), "_0", j), pCharacter.btGrade >= j);
                }
                
                SetColor(SbString("slot_rarity_line_0", (i + 1)), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                EditButtonLinkScript(SbString("team_slot", (i + 1)), this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction(SbString("team_slot", (i + 1)), "EH_btn_team_discard", UIButtonMessage.Trigger.OnClick);
                // Stores the team slot byte as the click data of this slot button.
                SetUIData(SbString("team_slot", (i + 1)), pTeamInfo.dicTeamCharacter[i].btSlot, UIButtonMessage.Trigger.OnClick);
                // The master-rank label shows "+N" in the mastery colour only when the rank is
                // above 0; otherwise it is hidden.
                if (0 < pCharacter.btMasterRank)
                {
                    ActiveUI(SbString("team_item_txt_rarity0", (i + 1)), true);
                    EditUILabelText(SbString("team_item_txt_rarity0", (i + 1)), SbString("+", pCharacter.btMasterRank));
                    SetColor(SbString("team_item_txt_rarity0", (i + 1)), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                }
                else
                {
                    ActiveUI(SbString("team_item_txt_rarity0", (i + 1)), false);
                }

                // HP bars always start full on the loading panel.
                float fHPValue = 1.0f;
                EditUISpriteFillAmount(SbString("uisprite_hp_bar", (i + 1)), fHPValue);
            }
            else
            {
                ActiveUI(SbString("team_slot", (i + 1)), false);
            }
        }
    }

    /// <summary>
    /// Fills the opponent's half from the rank entry found by the game mode's opponent sequence,
    /// one slot per listed character, numbered from 1 like the player's side. Level and mastery
    /// come from each character's PvP info; the grade comes from the list entry.
    /// </summary>
    private void DisplayEnemyMatch()
    {
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        cPvpRank pPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
        EditUILabelText("txt_enemy_name", pPvpRank.strName);
        // A byte counter compared with Count: only listed characters get a slot shown, and slots
        // beyond the list are left as they are.
        for (byte i = 0; i < pPvpRank.lstCharacter.Count; i++)
        {
            ActiveUI(SbString("enemy_slot", (i + 1)), true);

            stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(pPvpRank.lstCharacter[i].iCharacterIndex);
            cCharPvpInfo sCharPvpInfo = CSingletonMono<PvpRankManager>.newInstance.GetCharPvpInfo(pPvpRank.lstCharacter[i].iIndex);
            EditUISprite(SbString("slot_enemy_image0", (i + 1)), pCharacterInfo.strIcon);
            EditUILabelText(SbString("txt_slot_enemy_Lv0", (i + 1)), SbString("Lv.", sCharPvpInfo.sLevel));
            for (byte j = 1; j < 8; j++)
            {
                ActiveUI(SbString("slot_enemy_star0", (i + 1), "_0", j), pPvpRank.lstCharacter[i].btGrade >= j);
            }
            SetColor(SbString("slot_enemy_rarity_line_0", (i + 1)), pAdvanceControl.GetMasteryColor(sCharPvpInfo.btMastery));

            if (0 < sCharPvpInfo.btMasterRank)
            {
                ActiveUI(SbString("enemy_item_txt_rarity0", (i + 1)), true);
                EditUILabelText(SbString("enemy_item_txt_rarity0", (i + 1)), SbString("+", sCharPvpInfo.btMasterRank));
                SetColor(SbString("enemy_item_txt_rarity0", (i + 1)), pAdvanceControl.GetMasteryColor(sCharPvpInfo.btMastery));
            }
            else
            {
                ActiveUI(SbString("enemy_item_txt_rarity0", (i + 1)), false);
            }
        }
    }

    /// <summary>
    /// Adds a tappable marker for the unit with this index. The prefab is instantiated once per
    /// index, registered under the clone name with the index appended, and its button is bound to
    /// EH_btn_ClickMonster with the index stored as click data.
    /// </summary>
    public void CreateTouchUI(int iIndex)
    {
        string strIndex = iIndex.ToString();

        // An existing marker for this index is reused; only its bindings are refreshed.
        if (GetUI(SbString("click_monster_ui_set(Clone)", strIndex)) == null)
        {
            GameObject oUI = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/click_monster_ui_set"));

            AddDynamicUI(oUI.transform, "Anchor", strIndex);
        }

        EditButtonLinkScript(SbString("Btt_click_monster", strIndex), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_click_monster", strIndex), "EH_btn_ClickMonster", UIButtonMessage.Trigger.OnClick);
        // Stored as a boxed int, and EH_btn_ClickMonster unboxes it as int, so the stored type has
        // to stay int.
        SetUIData(SbString("Btt_click_monster", strIndex), iIndex, UIButtonMessage.Trigger.OnClick);
                
        // The index is appended even when the marker was reused, so the list can hold it twice;
        // List.Remove in RemoveTouchUI removes one occurrence per call.
        m_lstTouchUI.Add(iIndex);

        // Places the new marker immediately instead of waiting for the next frame.
        UpdateTouchUI();
    }

    /// <summary>
    /// Destroys the marker whose name carries this index and drops one occurrence of the index from
    /// the list.
    /// </summary>
    public void RemoveTouchUI(int iIndex)
    {
        string strIndex = iIndex.ToString();
        RemoveDynamicUI(SbString("click_monster_ui_set(Clone)", strIndex));
        m_lstTouchUI.Remove(iIndex);
    }

    /// <summary>
    /// Destroys every listed marker first and then clears the list in one step, so the loop never
    /// removes entries from the list it is walking.
    /// </summary>
    public void RemoveAllTouchUI()
    {
        for (int i = 0; i < m_lstTouchUI.Count; i++)
        {
             string strIndex = m_lstTouchUI[i].ToString();
             RemoveDynamicUI(SbString("click_monster_ui_set(Clone)", strIndex));
        }
        m_lstTouchUI.Clear();
    }


    /// <summary>
    /// Projects each tracked unit's world position into UI space through the camera manager and
    /// moves its marker there. Indexes whose unit no longer exists are skipped, so their marker
    /// stays where it was last placed.
    /// </summary>
    private void UpdateTouchUI()
    {
        if (m_lstTouchUI.Count == 0)
            return;

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        
        for (int i = 0; i < m_lstTouchUI.Count; i++)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.GetUnit(m_lstTouchUI[i]);
            if (pUnit != null)
            {
                string strIndex = m_lstTouchUI[i].ToString();
                {
                    Vector3 vAxis = Vector3.zero;
                    pCameraManager.Convert3Dto2D(pUnit.pMove.vPosition, ref vAxis);
                    SetLocalPosition(SbString("click_monster_ui_set(Clone)", strIndex), vAxis);
                }
            }
        }
    }

	/// <summary>
	/// Marker tap: reads the unit index stored on the tapped button and runs DamageProcess from the
	/// user's unit onto that unit, at the unit's current position, on the body collision part.
	/// </summary>
	private void EH_btn_ClickMonster(object data)
	{
        // No stored data means the button was not bound by CreateTouchUI, and the tap is ignored.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            pUnitManager.DamageProcess(pUnitManager.GetUserUnit(), pUnit, pUnit.pMove.vPosition, 0.0f, true, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f);
        }
        
	}

    public Vector3 GetAutoTarget()
    {
        return m_v3AutoTarget;
    }

    public void SetAutoTarget(Vector3 v3Target)
    {
        m_v3AutoTarget = v3Target;
    }

    /// <summary>
    /// Chooses the auto-fire target for the unit with this index and stores the target's position
    /// and index. It runs only while the state is playing and the next state is not the boss
    /// entrance, and only for range or mage attack types.
    /// </summary>
    public void UpdateAutoFire(int iIndex)
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pCurUnit = pUnitManager.GetUnit(iIndex);
        if (pCurUnit == null)
            return;
        
        if (pCurUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.range && pCurUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.mage)
            return;

        // The previous target is kept while AttackAble still accepts it; otherwise the nearest
        // enemy is searched for.
        CUnit pAutoFireMonster = pUnitManager.GetUnit(m_iAutoFireMonsterIndex);
        if (pUnitManager.AttackAble(pCurUnit, pAutoFireMonster, true, true) == false)
        {
            // No candidate, a candidate without unit info, or a dead candidate all clear the
            // target and stop.
            pAutoFireMonster = pUnitManager.AutoFireSearchToNearestEnemy(pCurUnit, false, true);
            if (pAutoFireMonster == null)
            {
                ResetAutoFire();
                return;
            }
            if (pAutoFireMonster.pUnitInfo == null)
            {
                ResetAutoFire();
                return;
            }
            if (pAutoFireMonster.pUnitInfo.bDied == true)
            {
                ResetAutoFire();
                return;
            }
        }
        else
        {
            // A kept monster target whose self-destruct count has started is dropped instead of
            // fired on.
            if (pAutoFireMonster != null)
            {
                if (pAutoFireMonster.eUnitType == CUnit.e_UnitType.monster)
                {
                    if (pAutoFireMonster.pMonsterInfo != null)
                    {
                        if (pAutoFireMonster.pMonsterInfo.bSelfDestructCount == true)
                        {
                            ResetAutoFire();
                            return;
                        }
                    }
                }
            }
        }

        // Position and index are written together, so GetAutoTarget and the next call refer to the
        // same unit.
        m_v3AutoTarget = pAutoFireMonster.pMove.vPosition;
        m_iAutoFireMonsterIndex = pAutoFireMonster.iIndex;
    }

    /// <summary>
    /// Returns to the reset values: the zero vector and index 0.
    /// </summary>
    public void ResetAutoFire()
    {
        m_v3AutoTarget = Vector3.zero;
        m_iAutoFireMonsterIndex = 0;
    }

    /// <summary>
    /// On a pending level-up this clears the main character's level-up flag and refills the main
    /// player's HP to max. It gives at least 2 seconds of invulnerability, attaches the
    /// resurrection effect to the user's unit for 2 seconds, refreshes its HP bar, and adds the
    /// looping level-up banner.
    /// </summary>
    private void UpdateCheckLevelUp()
    {
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckLevelUp() == true)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.pMainCharacter.bLevelUp = false;

            CPlayerInfo pPlayerInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetMainPlayer();
            pPlayerInfo.fHP = pPlayerInfo.fMaxHP;
            // Invulnerability is only extended, never shortened. Example: at time 10 with an end
            // time of 9 it becomes 12, while an end time of 15 stays 15.
            if (pPlayerInfo.fUnBeatableTime < Time.time)
            {
                pPlayerInfo.fUnBeatableTime = Time.time + 2.0f;
            }

            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUserUnit = pUnitManager.GetUserUnit();

            GameObject oFX_UnBeatable_Time = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/FX/Resurrection"));
            // Parented to the unit's visual transform at local zero, so the effect moves with the
            // unit.
            oFX_UnBeatable_Time.transform.parent = pUserUnit.pVisual.pTransform;
            oFX_UnBeatable_Time.transform.localPosition = Vector3.zero;
                
            StartCoroutine(DelayRemoveEffect(2.0f, oFX_UnBeatable_Time));

            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            pUIManager.UpdateHPBarLabel(pUserUnit);

            pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/UI/play_levelup", UITweener.Style.Loop);
        }
    }

    /// <summary>
    /// Handles the back key in priority order. First it closes the chat overlay, then it lets a
    /// child popup consume the key. Next it closes a battle popup or opens the stop panel.
    /// Otherwise it restores the option game speed.
    /// </summary>
    public void EscProcess()
    {
        if (CSingletonMono<SendBirdManager>.newInstance.GetActiveUI() == true)
        {
            CSingletonMono<SendBirdManager>.newInstance.ActiveUI(false);
            return;
        }

		// 새로운 팝업들에서 뒤로가기 
		bool isUicantBack = false;
		// Stops at the first child UI whose Escape returns true, which means that child consumed
		// the key.
		foreach (CChildUI pUI in m_dicChildUI.Values)
		{
			isUicantBack = pUI.Escape();
			if (isUicantBack == true)
				break;
		}
		if (isUicantBack == true)
			return;

        // A visible notice popup, or no other escape handler taking the key, sends it to
        // GamePlayEscProcess; otherwise Time.timeScale is restored to the option speed.
        if (IsExistPopUIName("popup_notice(Clone)") || ExistProcessEscape() == false)
        {
            GamePlayEscProcess();            
        }
        else
        {
            COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            Time.timeScale = pOptionCtrl.GetGameSpeed();
        }

        
    }

    /// <summary>
    /// Runs only after the loading panel flag is set, in the init, intro or playing state, and when
    /// result is not next. It closes the first open popup among notice, give-up, stop and
    /// screenshot. A tutorial talk box or a non-zero tutorial check blocks it. Otherwise it opens
    /// the stop panel if ExistProcessEscape reports nothing else handled the key.
    /// </summary>
    public void GamePlayEscProcess()
    {
        if (CSingletonMono<CGamePlay>.Instance.bLoadingPanel == false)
        {
            return;
        }

        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (IsExistPopUIName("popup_notice(Clone)"))
        {
            EH_btn_Notice_close();
            return;
        }

        if (IsExistPopUIName("popup_giveup_Panel(Clone)"))
        {
            EH_btn_Close_GiveUpPanel();
            return;
        }

        if (IsExistPopUIName("popup_stop_Panel(Clone)"))
        {
            EH_btn_Close_StopPanel();
            return;
        }

        if (IsExistPopUIName("popup_ScreenShot(Clone)"))
        {
            EH_btn_Close_ScreenShotPanel();
            return;
        }

        if (GetUI("popup_talk_set(Clone)talkBox") != null) // 튜토리얼 메세지 창 뜬상태면 안닫히게
            return;


        CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        // Any non-zero result from the tutorial check leaves the key unhandled here.
        int Check_a = (int)(pTutorialControl.CheckProcessTutorial());
        if (Check_a != 0)
        {
            return;
        }

        if (ExistProcessEscape() == false)
        {
            OpenStop();
        }
    }

    /// <summary>
    /// Team button. While Btt_team_1 is hidden, a tap expands the team picker; a tap on an expanded
    /// button switches to that slot through ClickTeam. The tap is ignored during or just before the
    /// result state, and when team 0 has at most one character.
    /// </summary>
    private void EH_btn_ClickTeam(object data)
    {
        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        byte btIndexUnit = 0;
        CUser pUser = CSingleton<CClient>.Instance.pUser;
        cTeamInfo pTeamInfo = pUser.pUserInfo.GetTeam(0);
        if (pTeamInfo.CharacterCount() <= 1)
            return;

        // Expand: Btt_team_0 takes the slot of the character the user's unit currently plays. Each
        // other character fills Btt_team_1, 2 and so on, which first jump to Btt_team_0's position
        // and then animate back to their own saved positions over 0.2 seconds.
        if (GetActiveUI("Btt_team_1") == false)
        {
            CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            int iTeamCount = 0;
            foreach (byte btSlot in pTeamInfo.dicTeamCharacter.Keys)
            {
                if (pUnitManager.GetUserUnit().sCharacterInfo.iIndex == pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex)
                {
                    btIndexUnit = btSlot;
                    SetUIData(SbString("Btt_team_", 0), btSlot, UIButtonMessage.Trigger.OnClick);
                }
                else
                {
                    iTeamCount++;
                    stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex);
                    EditUISprite(SbString("team_sprite", iTeamCount), pCharacterInfo.strIcon);
                    Vector3 vPos = GetLocalPosition(SbString("Btt_team_", iTeamCount));
                    SetLocalPosition(SbString("Btt_team_", iTeamCount), GetLocalPosition("Btt_team_0"));
                    AddMovingUI(SbString("Btt_team_", iTeamCount), 0.0f, 0.2f, CUI.E_MOVING_UI_POSITION.E_TARGET, vPos);

                    CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btSlot));
                    // A dead character stays selectable only when it has the slimemong7 attribute
                    // skill with at least one living sub-unit with HP above 0; otherwise its
                    // button is disabled.
                    bool bUnSelectable = pUnit.pUnitInfo.bDied;
                    CPlayerSkill pPlayerSkill = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
                    if (pPlayerSkill != null)
                    {
                        CPlayerSkill_Slime7_Attribute pPlayerSkill_Slime7 = (CPlayerSkill_Slime7_Attribute)pPlayerSkill;
                        for (int Slime = 0; Slime < pPlayerSkill_Slime7.GetCount(); Slime++)
                        {
                            pUnit = pPlayerSkill_Slime7.GetUnit(Slime);
                            if (pUnit.pUnitInfo.bDied == false && 0.0f < pUnit.pUnitInfo.fHP)
                            {
                                bUnSelectable = false;
                                break;
                            }
                        }
                    }
                    SetUIButtonEnabled(SbString("Btt_team_", iTeamCount), !bUnSelectable);
                    // The slot is stored as a boxed byte, and the collapse branch below unboxes it
                    // as byte.
                    SetUIData(SbString("Btt_team_", iTeamCount), btSlot, UIButtonMessage.Trigger.OnClick);
                }
            }
            // Hides the picker buttons above the ones used, up to index 4. Example: three
            // characters fill buttons 1 and 2, so buttons 3 and 4 are hidden.
            for (int i = iTeamCount + 1; i < 5; i++)
            {
                ActiveUI(SbString("Btt_team_", i), false);
            }
        }
        else
        {
            if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
                return;

            byte btSlotUnit = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

            ClickTeam(btSlotUnit);
        }
    }

    /// <summary>
    /// Switches control to the unit in the given slot of team 0 and puts its icon on Btt_team_0.
    /// The picker is collapsed first in every case. Returns false if the unit is missing, or if it
    /// is dead with no living slime sub-unit; returns true after Set3v3SelectUnit.
    /// </summary>
    public bool ClickTeam(byte btSlotUnit)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUser pUser = CSingleton<CClient>.Instance.pUser;
        cTeamInfo pTeamInfo = pUser.pUserInfo.GetTeam(0);
        // Stays 0 when the slot key is absent, and the unit lookup then uses index 0.
        int iIndex = 0;
        foreach (byte btSlot in pTeamInfo.dicTeamCharacter.Keys)
        {
            if (btSlot == btSlotUnit)
            {
                iIndex = pTeamInfo.GetUnitIndex(btSlot);
                break;
            }
        }

        for (int i = 1; i < 5; i++)
        {
            ActiveUI(SbString("Btt_team_", i), false);
        }

        CUnit pTeamUnit = pUnitManager.GetUnit(iIndex);
        if (pTeamUnit == null)
            return false;

        // If the slot's unit is dead or out of HP, pTeamUnit is reassigned to the first living
        // slimemong7 sub-unit, so that sub-unit is the one selected and whose icon is shown.
        if (pTeamUnit.pUnitInfo.bDied == true || pTeamUnit.pUnitInfo.fHP <= 0.0f)
        {
            CPlayerSkill pPlayerSkill = pTeamUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
            if (pPlayerSkill != null)
            {
                bool bExistSlimeUnit = false;
                CPlayerSkill_Slime7_Attribute pPlayerSkill_Slime7 = (CPlayerSkill_Slime7_Attribute)pPlayerSkill;
                for (int Slime = 0; Slime < pPlayerSkill_Slime7.GetCount(); Slime++)
                {
                    pTeamUnit = pPlayerSkill_Slime7.GetUnit(Slime);
                    if (pTeamUnit.pUnitInfo.bDied == false && 0.0f < pTeamUnit.pUnitInfo.fHP)
                    {
                        bExistSlimeUnit = true;
                        break;
                    }
                }
                if (bExistSlimeUnit == false)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
        pUnitManager.Set3v3SelectUnit(pTeamUnit.iIndex);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamUnit.iCharacterIndex);
        EditUISprite("team_sprite0", pCharacterInfo.strIcon);

        return true;
    }
    
    /// <summary>
    /// Handler for the team HP buttons for slots 1 to 4 bound in SetUIBaseSet. It is ignored around
    /// the result state and when no slot byte is stored.
    /// </summary>
    private void EH_btn_SelectTeam(object data)
    {
        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        byte btSlotUnit = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        SelectTeam(btSlotUnit);
    }

    /// <summary>
    /// Swaps the character in slot 0 with the one in the given slot of the PvP team (the tournament
    /// team on tournament maps), then makes the swapped-in unit the controlled one. Returns false
    /// with nothing changed if that unit is dead or has no HP.
    /// </summary>
    public bool SelectTeam(byte btSlotUnit)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUser pUser = CSingleton<CClient>.Instance.pUser;
        cTeamInfo pTeamInfo = pUser.pUserInfo.GetTeam(e_TeamType.pvp);
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.tournament)
        {
            pTeamInfo = pUser.pUserInfo.GetTeam(e_TeamType.tournament);
        }

        int iIndex = 0;
        int iIndexGoUnit = 0;
        // One pass finds both the slot-0 character and the target slot's character; if the target
        // slot is missing, iIndexGoUnit stays 0.
        foreach (byte btSlot in pTeamInfo.dicTeamCharacter.Keys)
        {
            if (btSlot == 0)
            {
                iIndex = pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex;
            }
            if (btSlot == btSlotUnit)
            {
                iIndexGoUnit = pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex;
            }
        }

        // Units are looked up by the user's sequence and the character index rather than by unit
        // index.
        CUnit pTeamUnit = pUnitManager.GetUnitAtSeq(pUser.lUserSeq, iIndexGoUnit);
        if (pTeamUnit.pUnitInfo.bDied == true || pTeamUnit.pUnitInfo.fHP <= 0.0f)
        {
            return false;
        }

        // Both slots are cleared and then refilled with their characters swapped. Slot 0 gets the
        // new character and its unit; the old slot gets the former slot-0 character with the user
        // unit's index.
        pTeamInfo.RemoveTeamUser(0);
        pTeamInfo.RemoveTeamUser(btSlotUnit);

        cTeamCharacter sTeamCharacter = new cTeamCharacter();
        sTeamCharacter.btSlot = 0;
        sTeamCharacter.iCharacterIndex = iIndexGoUnit;
        sTeamCharacter.iUnitIndex = pTeamUnit.iIndex;
        pTeamInfo.AddTeamCharacter(sTeamCharacter);

        sTeamCharacter = new cTeamCharacter();
        sTeamCharacter.btSlot = btSlotUnit;
        sTeamCharacter.iCharacterIndex = iIndex;
        // This value is read before Set3v3SelectUnit runs below.
        sTeamCharacter.iUnitIndex = pUnitManager.GetUserUnit().iIndex;
        pTeamInfo.AddTeamCharacter(sTeamCharacter);

        pUnitManager.Set3v3SelectUnit(pTeamUnit.iIndex);

        // Rebuilds the control buttons for the new slot order; passing false makes the bars show
        // current HP instead of max HP.
        SetJoystick(false);

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // After the swap, refreshes every team member's HP bar with its current HP.
        foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
        {
            pTeamUnit = pUnitManager.GetUnitAtSeq(pUser.lUserSeq, pTeamInfo.dicTeamCharacter[Slot].iCharacterIndex);
            pUIManager.UpdateHPBarLabel(pTeamUnit, pTeamUnit.pUnitInfo.fHP);
        }

        return true;
    }

    /// <summary>
    /// Closes the give-up popup and restores Time.timeScale to the option speed, ending the pause
    /// OpenGiveUp may have set.
    /// </summary>
    private void EH_btn_Close_GiveUpPanel()
	{
        COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        Time.timeScale = pOptionCtrl.GetGameSpeed();
		RemovePopupUI("popup_giveup_Panel");
	}
      
    // 일시정지 버튼 클릭
    public void EH_btn_Pause()
    {
        // Allowed only in the init, intro or playing state and when result is not next; once the
        // match is won or lost, no give-up popup opens.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT 
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO 
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (CSingleton<CClient>.Instance.pGameMode.bWin == false && CSingleton<CClient>.Instance.pGameMode.bLose == false)
        {
            OpenGiveUp();
        }
    }

    /// <summary>
    /// Copies the full-auto checkbox into the options and saves the account so the choice persists.
    /// </summary>
    private void EH_btn_CheckAutoBox()
    {
        COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        pOptionCtrl.bCheckAutoSkill = GetUICheckbox("full_auto_Checkbox");
        
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    /// <summary>
    /// Reads the speed checkbox, labels it x2 or x1, applies the option speed to Time.timeScale at
    /// once, and saves the account.
    /// </summary>
    private void EH_btn_CheckGameSpeed()
    {
        COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        pOptionCtrl.bGameSpeed = GetUICheckbox("Checkbox_gamespeed");

        if (pOptionCtrl.bGameSpeed == true)
        {
            EditUILabelText("txt_gamespeed", "x2");
        }
        else
        {
            EditUILabelText("txt_gamespeed", "x1");
        }

        Time.timeScale = pOptionCtrl.GetGameSpeed();

        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    // 포기 창 띄우기
    private void OpenGiveUp()
    {
        // 중복 오픈 금지
        if (GetUI("popup_giveup_Panel(Clone)OpenGiveUp") == null &&
            GetUI("popup_stop_Panel(Clone)stop") == null &&
            GetUI("popup_ScreenShot(Clone)") == null &&
            GetUI("popup_set_reload02(Clone)") == null)
        {
            // Reached only when none of the give-up, stop, screenshot or continue popups exists,
            // so repeated presses open at most one.
            GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_giveup_Panel"));

            // The suffix is appended to the clone and button names, giving names such as
            // popup_giveup_Panel(Clone)OpenGiveUp, which is the name the open checks look up.
            string strName = "OpenGiveUp";

            AddDynamicUI(oObject.transform, "Anchor", strName);

            AddPopupUI("popup_giveup_Panel(Clone)" + strName);

            // 중요. Awake가 다 돌고난 다음에 아래 함수가 실행돼야 한다
            EditButtonLinkScript("Btt_giveup_ok" + strName, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_giveup_ok" + strName, "EH_btn_GiveUp_OK", UIButtonMessage.Trigger.OnClick);

            EditButtonLinkScript("Btt_giveup_cancel" + strName, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_giveup_cancel" + strName, "EH_btn_Close_GiveUpPanel", UIButtonMessage.Trigger.OnClick);

            // Time is frozen only outside joypad input mode; with a joypad the battle keeps
            // running behind the popup.
            if (CSingletonMono<JoypadManager>.newInstance.GetUseInputJoypadMode() == false)
            {
                Time.timeScale = 0.0f;
            }
        }
    }

    /// <summary>
    /// Confirms giving up. It moves the event state to none with an immediate change and discards
    /// earned experience and the hunted-monster list. It sets Time.timeScale back to 1, since the
    /// popup may have set it to 0, and then leaves for the main screen.
    /// </summary>
    private void EH_btn_GiveUp_OK()
    {
        CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_NONE);
        CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true);

        CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

        Time.timeScale = 1.0f;

        EH_btn_PlayGoMain();
    }

    // 일시정지 버튼 클릭
    public void EH_btn_Stop()
    {
        OpenStop();
    }

    /// <summary>
    /// Opens the stop popup with the same state guards as EH_btn_Pause, plus a check that none of
    /// the four battle popups is open. Phone rings, app pauses and the back key can therefore call
    /// it repeatedly and still get at most one popup.
    /// </summary>
    public void OpenStop()
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO
            && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (CSingleton<CClient>.Instance.pGameMode.bWin == false
            && CSingleton<CClient>.Instance.pGameMode.bLose == false
            && GetUI("popup_giveup_Panel(Clone)OpenGiveUp") == null
            && GetUI("popup_stop_Panel(Clone)stop") == null
            && GetUI("popup_ScreenShot(Clone)") == null
            && GetUI("popup_set_reload02(Clone)") == null)
        {
            GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_stop_Panel"));

            string strName = "stop";

            AddDynamicUI(oObject.transform, "Anchor", strName);

            AddPopupUI("popup_stop_Panel(Clone)" + strName);

            // 중요. Awake가 다 돌고난 다음에 아래 함수가 실행돼야 한다
            EditButtonLinkScript("Btt_stop_ok" + strName, this, UIButtonMessage.Trigger.OnClick);
            // The OK button and the close button both just close the panel; the community button
            // opens the notice.
            EditButtonLinkFunction("Btt_stop_ok" + strName, "EH_btn_Close_StopPanel", UIButtonMessage.Trigger.OnClick);

            EditButtonLinkScript("Btt_stop_close" + strName, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_stop_close" + strName, "EH_btn_Close_StopPanel", UIButtonMessage.Trigger.OnClick);
           
            EditButtonLinkScript("Btt_stop_Community" + strName, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_stop_Community" + strName, "EH_btn_Notice_Open", UIButtonMessage.Trigger.OnClick);

            if (CSingletonMono<JoypadManager>.newInstance.GetUseInputJoypadMode() == false)
            {
                Time.timeScale = 0.0f;
            }

            // Asks the content manager singleton to show its content for the user-pause placement.
            CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.User_Pause);
        }
    }

    /// <summary>
    /// Restores game speed and removes the stop popup; PopupContinue also calls it to clear a stop
    /// panel before showing the continue offer.
    /// </summary>
    private void EH_btn_Close_StopPanel()
    {
        COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        Time.timeScale = pOptionCtrl.GetGameSpeed();
        RemovePopupUI("popup_stop_Panel");
    }

    // 공격 버튼
    private void UpdateAttackButton()
    {
        // Runs every frame and polls held on-screen buttons and gamepad keys, so a held attack or
        // skill button keeps firing instead of acting only on the first press.
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (pUnitManager == null)
            return;
        if (pUnitManager.GetUserUnit() == null)
            return;

        // 버튼을 때면 예약을 초기화 시킨다
        if (GetUIButtonPressed("Joystick_attack0") == false)
        {
            // Reservations are cleared only when both the on-screen attack button and gamepad
            // button 0 are up.
            if (Input.GetKey("joystick button 0") == false)
            {
                pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1 = false;
                pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo2 = false;
                pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo3 = false;
                pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo4 = false;
            }
        }

        // While either is held, the attack press handler runs every frame; the deerHunter_Press
        // latch is what turns this into a single attack.
        if (GetUIButtonPressed("Joystick_attack0") == true || Input.GetKey("joystick button 0") == true)
        {
            EH_btn_OnPress_Attack0();
        }

        // For these joypad types held skill buttons also repeat. Gamepad buttons 2, 3 and 1 stand
        // in for skill slots 0, 1 and 2; slots 3 and 4 respond only to the on-screen buttons.
        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter || 
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
        {
            if (GetUIButtonPressed("btt_skill_set0") == true || Input.GetKey("joystick button 2") == true)
            {
                Component pBtt = GetUI("btt_skill_set0");
                if (pBtt != null)
                {
                    EH_btn_OnPressSkill(pBtt.gameObject);
                }
            }
            if (GetUIButtonPressed("btt_skill_set1") == true || Input.GetKey("joystick button 3") == true)
            {
                Component pBtt = GetUI("btt_skill_set1");
                if (pBtt != null)
                {
                    EH_btn_OnPressSkill(pBtt.gameObject);
                }
            }
            if (GetUIButtonPressed("btt_skill_set2") == true || Input.GetKey("joystick button 1") == true)
            {
                Component pBtt = GetUI("btt_skill_set2");
                if (pBtt != null)
                {
                    EH_btn_OnPressSkill(pBtt.gameObject);
                }
            }
            if (GetUIButtonPressed("btt_skill_set3") == true)
            {
                Component pBtt = GetUI("btt_skill_set3");
                if (pBtt != null)
                {
                    EH_btn_OnPressSkill(pBtt.gameObject);
                }
            }
            if (GetUIButtonPressed("btt_skill_set4") == true)
            {
                Component pBtt = GetUI("btt_skill_set4");
                if (pBtt != null)
                {
                    EH_btn_OnPressSkill(pBtt.gameObject);
                }
            }
            // Fury buttons respond only to their on-screen buttons and have no gamepad key.
            if (GetUIButtonPressed("btt_skill_super_set0") == true)
            {
                EH_btn_OnPressSkillFury(GetUI("btt_skill_super_set0").gameObject);
            }
            if (GetUIButtonPressed("btt_skill_super_set1") == true)
            {
                EH_btn_OnPressSkillFury(GetUI("btt_skill_super_set1").gameObject);
            }
            if (GetUIButtonPressed("btt_skill_super_set2") == true)
            {
                EH_btn_OnPressSkillFury(GetUI("btt_skill_super_set2").gameObject);
            }
            if (GetUIButtonPressed("btt_skill_super_set3") == true)
            {
                EH_btn_OnPressSkillFury(GetUI("btt_skill_super_set3").gameObject);
            }
            if (GetUIButtonPressed("btt_skill_super_set4") == true)
            {
                EH_btn_OnPressSkillFury(GetUI("btt_skill_super_set4").gameObject);
            }
        }

        // Normal joypad: a melee unit with any combo reserved attacks again every frame, while
        // other attack types start their aim whenever combo 1 is reserved.
        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal && pUnitManager.GetUserUnit() != null)
        {
            if (pUnitManager.GetUserUnit().sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee)
            {
                if (pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1 == true || 
                    pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo2 == true || 
                    pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo3 == true ||
                    pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo4 == true)
                {
                    pUnitManager.GetUserUnit().Attack();
                }
            }
            else
            {
                if (pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1 == true)
                {
                    pUnitManager.GetUserUnit().AttackReady(false);
                }
            }
        }
    }

    /// <summary>
    /// Builds the battle HUD from the PvE or PvP base prefab, binds the top-bar buttons and both
    /// checkboxes, and loads the checkbox states and speed label from the options.
    /// </summary>
    public void SetUIBaseSet()
    {
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        if (pMapManager.sMapInfo.IsPVP() == false)
        {
            string strPath = "Prefabs/UI/play_base_set";
            GameObject oUIObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load(strPath));
            oUIObject.SetActive(true);
            AddDynamicUI(oUIObject.transform, "Anchor");
        }
        else
        {
            string strPath = "Prefabs/UI/play_pvp_base_set";
            GameObject oUIObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load(strPath));
            oUIObject.SetActive(true);
            AddDynamicUI(oUIObject.transform, "Anchor");
        }
        
        EditButtonLinkScript("Btt_stop", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_stop", "EH_btn_Stop", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_option", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_option", "EH_btn_Pause", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_search", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_search", "EH_btn_Search", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_screenshot", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_screenshot", "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);

         EditButtonLinkScript("Btt_chat", this, UIButtonMessage.Trigger.OnClick);
         EditButtonLinkFunction("Btt_chat", "EH_btn_Chat", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("full_auto_Checkbox", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("full_auto_Checkbox", "EH_btn_CheckAutoBox", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Checkbox_gamespeed", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Checkbox_gamespeed", "EH_btn_CheckGameSpeed", UIButtonMessage.Trigger.OnClick);

        COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        SetUICheckbox("full_auto_Checkbox", pOptionCtrl.bCheckAutoSkill);

        SetUICheckbox("Checkbox_gamespeed", pOptionCtrl.bGameSpeed);

        if (pOptionCtrl.bGameSpeed == true)
        {
            EditUILabelText("txt_gamespeed", "x2");
        }
        else
        {
            EditUILabelText("txt_gamespeed", "x1");
        }

        // 3vs3 정보

        EditButtonLinkScript("Btt_team_hp1", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_team_hp1", "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
        // The team HP buttons carry slots 1 to 4 as bytes. The cast matters: EH_btn_SelectTeam
        // unboxes the data as byte, and unboxing a boxed int as byte throws InvalidCastException.
        SetUIData("Btt_team_hp1", (byte)1, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_team_hp2", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_team_hp2", "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_team_hp2", (byte)2, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_team_hp3", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_team_hp3", "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_team_hp3", (byte)3, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_team_hp4", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_team_hp4", "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_team_hp4", (byte)4, UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Rebuilds the control layout for the current joypad type, then the per-slot skill buttons, HP
    /// bars and team buttons, and ends by selecting slot 0 through ClickTeam. bInit true puts max
    /// HP on the bars, while false (as SelectTeam passes) puts current HP.
    /// </summary>
    public void SetJoystick(bool bInit)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        ActiveUI("hp_bar");

        // Returns the aim and hit markers to their original positions before the new layout is
        // built.
        RevertOriginalPosition("aim_set");
        RevertOriginalPosition("Hit_wind_001_set");

        switch (CSingleton<CInput>.Instance.eJoypadType)
        {
            // Both deer-hunter types use the second stick prefab. Both stick prefabs are removed
            // first, so switching types does not leave an old one behind.
            case CInput.e_JoypadType.deerHunter:
            case CInput.e_JoypadType.deerHunter_Press:
                RemoveDynamicUI("play_stick_set(Clone)");
                RemoveDynamicUI("play_stick_set2(Clone)");
                GameObject oUIObject3 = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/play_stick_set2"));
                oUIObject3.SetActive(true);
                AddDynamicUI(oUIObject3.transform, "Anchor");

                EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnPress_Attack0", UIButtonMessage.Trigger.OnPress);
                EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);
                
                EditButtonLinkScript("btt_skill_set0", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("btt_skill_set0", "EH_btn_OnPressSkill0", UIButtonMessage.Trigger.OnPress);

                EditButtonLinkScript("btt_skill_set1", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("btt_skill_set1", "EH_btn_OnPressSkill1", UIButtonMessage.Trigger.OnPress);

                EditButtonLinkScript("btt_skill_set2", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("btt_skill_set2", "EH_btn_OnPressSkill2", UIButtonMessage.Trigger.OnPress);

                // Releasing any of the three skill buttons also goes to the attack release
                // handler.
                EditButtonLinkScript("btt_skill_set0", this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("btt_skill_set0", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkScript("btt_skill_set1", this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("btt_skill_set1", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkScript("btt_skill_set2", this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("btt_skill_set2", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);

                EditButtonLinkScript("Joystick_move", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("Joystick_move", "EH_btn_OnPressMoveLeft", UIButtonMessage.Trigger.OnPress);
                EditButtonLinkScript("Joystick_move2", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("Joystick_move2", "EH_btn_OnPressMoveRight", UIButtonMessage.Trigger.OnPress);

                EditButtonLinkScript("btt_auto", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("btt_auto", "EH_btn_ClickAutoFire0", UIButtonMessage.Trigger.OnClick);
                break;
            // Every other type uses the standard stick prefab with five skill buttons and five
            // fury buttons, each storing its index as a byte for the press handlers to unbox.
            default:
                RemoveDynamicUI("play_stick_set(Clone)");
                GameObject oUIObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/play_stick_set"));
                oUIObject.SetActive(true);
                AddDynamicUI(oUIObject.transform, "Anchor");

                EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnPress_Attack0", UIButtonMessage.Trigger.OnPress);
                EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);

                EditButtonLinkScript("btt_attack1_set", this, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkFunction("btt_attack1_set", "EH_btn_OnPressAttack1", UIButtonMessage.Trigger.OnPress);
                                
                for (byte i = 0; i < 5; i++ )
                {
                    EditButtonLinkScript(SbString("btt_skill_set", i), this, UIButtonMessage.Trigger.OnPress);
                    EditButtonLinkFunction(SbString("btt_skill_set", i), "EH_btn_OnPressSkill", UIButtonMessage.Trigger.OnPress);
                    SetUIData(SbString("btt_skill_set", i), i, UIButtonMessage.Trigger.OnPress);

                    EditButtonLinkScript(SbString("btt_skill_super_set", i), this, UIButtonMessage.Trigger.OnPress);
                    EditButtonLinkFunction(SbString("btt_skill_super_set", i), "EH_btn_OnPressSkillFury", UIButtonMessage.Trigger.OnPress);
                    SetUIData(SbString("btt_skill_super_set", i), i, UIButtonMessage.Trigger.OnPress);
                }

                EditButtonLinkScript("btt_auto", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("btt_auto", "EH_btn_ClickAutoFire0", UIButtonMessage.Trigger.OnClick);

                UIJoystick pJoyStick = (UIJoystick)GetUIJoystick("Joystick_move");
                if (pJoyStick != null)
                {
                    COptionControl pOptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                    // Free control recentres the stick where it is pressed. Fixed control dims the
                    // ring to 0.2 alpha and fades the stick to 0.2 after 1 second; other modes
                    // fade with no delay.
                    pJoyStick.centerOnPress = (pOptionCtrl.eControl == COptionControl.E_CONTROL.CONTROL_FREE);

                    switch (pOptionCtrl.eControl)
                    {
                        case COptionControl.E_CONTROL.CONTROL_FIX:
                            SetAlpha("joystickRing", 0.2f);
                            pJoyStick.fadeOutAlpha = 0.2f;
                            pJoyStick.fadeOutDelay = 1.0f;
                            break;
                        default:
                            pJoyStick.fadeOutDelay = 0.0f;
                            break;
                    }
                }
                break;
        }

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.UpdateComboUI(true);

        SetJoystickAtStage();

        // Auto fire starts on only when the game mode allows it, and the auto button is shown only
        // in that case.
        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire == true)
        {
            CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.autoFire;
        }
        else
        {
            CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.none;
        }

        ActiveUI("btt_auto", CSingleton<CClient>.Instance.pGameMode.bAutoFire);
        SetAutoFireButtonColor();

        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        int iSlotCount = 0;
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        // Skill widgets are named by slot key, while the hiding loop below starts at the number of
        // slots. With keys 0 to 2 it hides indexes 3 and 4.
        foreach (byte btSlot in pTeamInfo.dicTeamCharacter.Keys)
        {
            ++iSlotCount;
            stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex);
            EditUISprite(SbString("ui_btt_skill_icon", btSlot), pCharacterInfo.strIMapcon);
                                    
            // 속성 아이콘 셋팅
            CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btSlot));
            if (pUnit != null)
            {
                CPlayerInfo.cEquipSkill pCSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(pUnit.sCharacterInfo.iButtonSkill);
                if (pCSkillInfo != null)
                {
                    EditUISprite(SbString("ui_btt_skill_attribute", btSlot), pCSkillInfo.sSkillInfo.strIcon);
                }
                // The attribute icon is set and then hidden, together with every feedback label,
                // mark and effect, so each slot starts without leftover feedback.
                ActiveUI(SbString("ui_btt_skill_attribute", btSlot), false);

                ActiveUI(SbString("select_toggle_set", btSlot), false);

                ActiveUI(SbString("txt_good_", btSlot), false);
                ActiveUI(SbString("txt_good_num_", btSlot), false);

                ActiveUI(SbString("txt_super_good_", btSlot), false);
                ActiveUI(SbString("txt_super_good_num_", btSlot), false);

                ActiveUI(SbString("txt_lucky_", btSlot), false);
                ActiveUI(SbString("txt_lucky_num_", btSlot), false);

                ActiveUI(SbString("txt_super_lucky_", btSlot), false);
                ActiveUI(SbString("txt_super_lucky_num_", btSlot), false);

                EditUISpriteFillAmount(SbString("skill_bar_fill", btSlot), 0.0f);
                EditUISpriteFillAmount(SbString("team_super_bar_fill", btSlot), 0.0f);

                // Delayed coroutines set the render queue of each touch effect against the HP bar
                // fill after 0.1 seconds.
                StartCoroutine(SetParticleRenderQ(0.1f, SbString("team_hp_bar_fill", btSlot), SbString("fx_touch_critical_", btSlot)));
                StartCoroutine(SetParticleRenderQ(0.1f, SbString("team_hp_bar_fill", btSlot), SbString("fx_touch_normal_", btSlot)));
                ActiveUI(SbString("fx_touch_critical_", btSlot), false);
                ActiveUI(SbString("fx_touch_normal_", btSlot), false);
                ActiveUI(SbString("new_mark_skill_", btSlot), false);
                ActiveUI(SbString("new_mark_super_", btSlot), false);

                // Fury buttons start hidden.
                ActiveUI(SbString("btt_skill_super_set", btSlot), false);
                StartCoroutine(SetParticleRenderQ(0.1f, SbString("team_hp_bar_fill", btSlot), SbString("fx_touch_critical_super_", btSlot)));
                StartCoroutine(SetParticleRenderQ(0.1f, SbString("team_hp_bar_fill", btSlot), SbString("fx_touch_normal_super_", btSlot)));

                pCSkillInfo = pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
                if (pCSkillInfo != null)
                {
                    EditUISprite(SbString("ui_btt_skill_super_attribute", btSlot), pCSkillInfo.sSkillInfo.strIcon);
                }

                if (bInit == true)
                {
                    pUIManager.UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.fMaxHP);
                }
                else
                {
                    pUIManager.UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.fHP);
                }
            }
        }

        // Hides both skill and fury buttons for indexes the team does not fill, up to index 4.
        for (int i = iSlotCount; i < 5; ++i)
        {
            ActiveUI(SbString("btt_skill_set", i), false);
            ActiveUI(SbString("btt_skill_super_set", i), false);
        }

        // 팀 셋팅
        for (byte i = 0; i < 5; i++)
        {
            // Only Btt_team_0 is visible at first. Every button stores its index as a byte,
            // because EH_btn_ClickTeam unboxes the data as byte.
            ActiveUI(SbString("Btt_team_", i), (i == 0));
            EditButtonLinkScript(SbString("Btt_team_", i), this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction(SbString("Btt_team_", i), "EH_btn_ClickTeam", UIButtonMessage.Trigger.OnClick);
            SetUIData(SbString("Btt_team_", i), i, UIButtonMessage.Trigger.OnClick);    
        }

        // Selecting slot 0 makes the controlled unit and the Btt_team_0 icon match the rebuilt
        // layout.
        ClickTeam(0);

        ActiveUI("btt_potion", false);

        ActiveUI("aim_bar_set", false);
    }

    /// <summary>
    /// Coroutine for the end of the stage: after the delay, it clears every team unit's player
    /// skills and opens the infinity result or the normal result depending on map type. It then
    /// stops the last background music and clears the battle target texts.
    /// </summary>
    public IEnumerator GoResult(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
        {
            CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(Slot));
            if (pUnit == null)
                continue;

            // Team units that no longer exist are skipped.
            pUnit.pPlayerInfo.ClearPlayerSKill(true, true);
        }

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // Infinity-type maps use their own result handler; every other type uses the normal one.
        if (sMapInfo.eType == stMapInfo.e_Type.infinity)
        {
            EH_btn_GoResultMuhan();
        }
        else
        {
            EH_btn_GoResult();
        }

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.StopLastBGM();

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        StartCoroutine(pUIManager.ClearBattleTargetTextList(0.0f));
    }

    /// <summary>
    /// Forwards to the game-play singleton and returns null when it does not exist;
    /// UpdateAttackButton checks for that null.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (CSingletonMono<CGamePlay>.Instance == null)
            return null;

        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    // 공격버튼
    public void EH_btn_OnPress_Attack0()
    {
        // Attack press from the button or the per-frame poll. It acts only while playing, with
        // result not next and the attack button active.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (GetActiveUI("Joystick_attack0") == false)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUserUnit();
        OnPressAttack0(pUnit.iIndex);
    }

    /// <summary>
    /// Applies one attack press to the unit with this index: melee units attack (or dash first),
    /// while range and mage units start aiming. The delayed overload calls it for illusion units
    /// too.
    /// </summary>
    public void OnPressAttack0(int iIndex)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee)
        {
            // deerHunter_Press fires once per press: the latch blocks repeats from the per-frame
            // poll until release clears it.
            if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
            {
                if (m_bDeerPress_Button == false)
                {
                    pUnit.Attack();
                    m_bDeerPress_Button = true;
                }
            }
            else
            {
                // Other joypad types try a dash first and attack only when no dash started.
                if (pUnit.DashStart() == false)
                {
                    pUnit.Attack();
                }
            }
        }
        else if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range)
        {
            if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
            {
                if (m_bDeerPress_Button == false)
                {
                    pUnit.AttackReady(false);
                    m_bDeerPress_Button = true;
                }
            }
            else
            {
                pUnit.AttackReady(false);
            }
        }
        else if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
        {
            // Mage units always ready an attack, with no latch.
            pUnit.AttackReady(false);
        }

        // 공격하면 인형 스킬 발동되야 한다
        if (pUnit.pUser.eFriendType != CUser.e_FriendType.illusion)
        {
            // Looks for an illusion skill among huma4_Illusion, huma7_Attribute and ginger7, in
            // that order, and casts the first one found to the illusion skill type. If that skill
            // has an illusion unit, the unit repeats the press after the skill level's attack
            // interval.
            if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
            {
                CPlayerSkill pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma4_Illusion);
                if (pHuma4_Illusion == null)
                {
                    pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma7_Attribute);
                }
                if (pHuma4_Illusion == null)
                {
                    pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.ginger7);
                }
                if (pHuma4_Illusion != null)
                {
                    CPlayerSkill_Huma4_Illusion pPlayerSkill_Huma4_Illusion = (CPlayerSkill_Huma4_Illusion)pHuma4_Illusion;
                    CUnit pUnit_Illusion = pPlayerSkill_Huma4_Illusion.GetUnitIllusion();
                    if (pUnit_Illusion != null)
                    {
                        StartCoroutine(OnPressAttack0(pPlayerSkill_Huma4_Illusion.sSkillLevel.fAttackInterval, pUnit_Illusion.iIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delayed replay of a press for another unit; WaitForSeconds counts scaled time, so a frozen
    /// timescale also holds the replay.
    /// </summary>
    IEnumerator OnPressAttack0(float fDelay, int iIndex) 
    {
        yield return new WaitForSeconds(fDelay);
        OnPressAttack0(iIndex);
    }

    /// <summary>
    /// Attack release. Normal joypad: clears all combo reservations and does not shoot.
    /// deerHunter_Press: clears the latch. Fast type: releasing before the aim reaches 100% while
    /// skill slot 0 is in use cancels the animation instead of shooting. Every other case shoots.
    /// </summary>
    public void EH_btn_OnRelease_Attack0()
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal && pUnitManager.GetUserUnit() != null)
        {
            pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1 = false;
            pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo2 = false;
            pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo3 = false;
            pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo4 = false;
            return;
        }

        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
        {
            m_bDeerPress_Button = false;
        }

        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.fast)
        {
            if (pUnitManager.GetUserUnit().pPlayerInfo.btUseSkillSlot == 0)
            {
                if (pUnitManager.GetUserUnit().GetAnimatorUser().GetAimPercent() < 1.0f)
                {
                    pUnitManager.GetUserUnit().GetAnimatorUser().SetAnimState(0);
                    return;
                }
            }
        }

        pUnitManager.GetUserUnit().AttackShoot();
    }

    //  구르기 버튼
    public void EH_btn_OnPressAttack1()
    {
        // Roll only while playing, with result not next and the roll button active.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (GetActiveUI("btt_attack1_set") == false)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        pUnitManager.GetUserUnit().Roll();
    }

    /// <summary>
    /// Shows a skill press's touch feedback once per reservation. For the button skill and then the
    /// fury skill, it acts only when that skill's slot equals btSlot and bReserve is false, and it
    /// then sets bReserve so repeat calls do nothing. A null data tints the rings cyan; a real
    /// button tints them red.
    /// </summary>
    private void SkillFXTouch(CUnit pUnit, byte btSlot, object data)
    {
        CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(pUnit.sCharacterInfo.iButtonSkill);
        if (pEquipSkill != null)
        {
            if (pEquipSkill.btSlot == btSlot && pEquipSkill.bReserve == false)
            {
                pEquipSkill.bReserve = true;
                
                Color color = Color.red;
                if (data == null)
                {
                    color = Color.cyan;
                }

                cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
                foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
                {
                    if (pTeamInfo.GetUnitIndex(Slot) == pUnit.iIndex)
                    {
                        SetColor(SbString("round_ring", Slot, "_0"), color);
                        SetColor(SbString("round_ring", Slot, "_1"), color);
                        SetColor(SbString("skill_bar_fill", Slot), color);

                        RemoveActiveUI(SbString("select_toggle_set", Slot));
                        ActiveUI(SbString("select_toggle_set", Slot), false);
                        ActiveUI(SbString("new_mark_skill_", Slot), false);
                       
                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                        
                        // When the rhythm value exceeds its maximum, the slot shows AUTO! and 100%
                        // without any luck roll.
                        if (pEquipSkill.fMaxRhythm < pEquipSkill.fRhythm)
                        {
                            pSoundManager.Play("fx_rhythm_good");
                            ActiveUI(SbString("fx_touch_normal_", Slot), true);
                            ActiveParticle(SbString("fx_touch_normal_", Slot));
                            ActiveUI(SbString("txt_good_", Slot), true);
                            SetTweenerEnable(SbString("txt_good_", Slot));
                            // Each label hides itself after its tween time plus 0.5 seconds.
                            ActiveUI(SbString("txt_good_", Slot), false, true, GetTweenTime(SbString("txt_good_", Slot)) + 0.5f);
                            ActiveUI(SbString("txt_good_num_", Slot), true);
                            SetTweenerEnable(SbString("txt_good_num_", Slot));
                            ActiveUI(SbString("txt_good_num_", Slot), false, true, GetTweenTime(SbString("txt_good_num_", Slot)) + 0.5f);
                            EditUILabelText(SbString("txt_good_", Slot), "AUTO!");
                            EditUILabelText(SbString("txt_good_num_", Slot), "100%");
                        }
                        else
                        {
                            CCharacter.cSkillInfo sCharacterSkill = pUnit.pCharacter.GetSkill(pEquipSkill.iIndex);
                            float fLuck = pUnit.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_luck, 1, pUnit.sCharacterInfo.eGender, pUnit.sCharacterInfo.eUIType);
                            // Luck chance in percent is 8, plus 0.5 per skill luck point, plus the
                            // unit's bonus and the rank-point bonus. Example: luck 4, bonus 2 and
                            // rank bonus 0 give 12, so a Random.Range(0, 100) roll from 0 to 11
                            // hits, a 12% chance.
                            float fLucy = 8.0f + sCharacterSkill.btLuck * 0.5f + pUnit.pPlayerInfo.iLucyPercent + fLuck;
                            int iRandom = UnityEngine.Random.Range(0, 100);
                            if (iRandom < fLucy)
                            {
                                pSoundManager.Play("fx_rhythm_perpect");
                                ActiveUI(SbString("fx_touch_critical_", Slot), true);
                                ActiveParticle(SbString("fx_touch_critical_", Slot));
                                ActiveUI(SbString("txt_lucky_", Slot), true);
                                SetTweenerEnable(SbString("txt_lucky_", Slot));
                                ActiveUI(SbString("txt_lucky_", Slot), false, true, GetTweenTime(SbString("txt_lucky_", Slot)) + 0.5f);
                                ActiveUI(SbString("txt_lucky_num_", Slot), true);
                                SetTweenerEnable(SbString("txt_lucky_num_", Slot));
                                ActiveUI(SbString("txt_lucky_num_", Slot), false, true, GetTweenTime(SbString("txt_lucky_num_", Slot)) + 0.5f);
                                EditUILabelText(SbString("txt_lucky_", Slot), "LUCKY!");
                                EditUILabelText(SbString("txt_lucky_num_", Slot), "125%");
                                // bPerfect records the lucky roll on the equipped skill; for
                                // button skills the label shows 125%.
                                pEquipSkill.bPerfect = true;
                            }
                            else
                            {
                                pSoundManager.Play("fx_rhythm_good");
                                ActiveUI(SbString("fx_touch_normal_", Slot), true);
                                ActiveParticle(SbString("fx_touch_normal_", Slot));
                                ActiveUI(SbString("txt_good_", Slot), true);
                                SetTweenerEnable(SbString("txt_good_", Slot));
                                ActiveUI(SbString("txt_good_", Slot), false, true, GetTweenTime(SbString("txt_good_", Slot)) + 0.5f);
                                ActiveUI(SbString("txt_good_num_", Slot), true);
                                SetTweenerEnable(SbString("txt_good_num_", Slot));
                                ActiveUI(SbString("txt_good_num_", Slot), false, true, GetTweenTime(SbString("txt_good_num_", Slot)) + 0.5f);
                                EditUILabelText(SbString("txt_good_", Slot), "GOOD!");
                                EditUILabelText(SbString("txt_good_num_", Slot), "100%");
                            }
                        }

                        break;
                    }
                }
            }
        }

        // The same feedback for the fury skill with its own widgets. It passes 2 instead of 1 to
        // the rank-point luck bonus and shows 150% on a lucky roll.
        pEquipSkill = pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
        if (pEquipSkill != null)
        {
            if (pEquipSkill.btSlot == btSlot && pEquipSkill.bReserve == false)
            {
                pEquipSkill.bReserve = true;

                Color color = Color.red;
                if (data == null)
                {
                    color = Color.cyan;
                }

                cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
                foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
                {
                    if (pTeamInfo.GetUnitIndex(Slot) == pUnit.iIndex)
                    {
                        SetColor(SbString("team_super_bar_fill", Slot), color);
                        SetColor(SbString("skill_super_bar_fill", Slot), color);

                        RemoveActiveUI(SbString("select_toggle_super_set", Slot));
                        ActiveUI(SbString("select_toggle_super_set", Slot), false);
                        ActiveUI(SbString("new_mark_super_", Slot), false);

                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                        if (pEquipSkill.fMaxRhythm < pEquipSkill.fRhythm)
                        {
                            pSoundManager.Play("fx_rhythm_good");
                            ActiveUI(SbString("fx_touch_normal_super_", Slot), true);
                            ActiveParticle(SbString("fx_touch_normal_super_", Slot));
                            ActiveUI(SbString("txt_super_good_", Slot), true);
                            SetTweenerEnable(SbString("txt_super_good_", Slot));
                            ActiveUI(SbString("txt_super_good_", Slot), false, true, GetTweenTime(SbString("txt_super_good_", Slot)) + 0.5f);
                            ActiveUI(SbString("txt_super_good_num_", Slot), true);
                            SetTweenerEnable(SbString("txt_super_good_num_", Slot));
                            ActiveUI(SbString("txt_super_good_num_", Slot), false, true, GetTweenTime(SbString("txt_super_good_num_", Slot)) + 0.5f);
                            EditUILabelText(SbString("txt_super_good_", Slot), "AUTO!");
                            EditUILabelText(SbString("txt_super_good_num_", Slot), "100%");
                        }
                        else
                        {
                            CCharacter.cSkillInfo sCharacterSkill = pUnit.pCharacter.GetSkill(pEquipSkill.iIndex);
                            float fLuck = pUnit.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_luck, 2, pUnit.sCharacterInfo.eGender, pUnit.sCharacterInfo.eUIType);
                            float fLucy = 8.0f + sCharacterSkill.btLuck * 0.5f + pUnit.pPlayerInfo.iLucyPercent + fLuck;
                            int iRandom = UnityEngine.Random.Range(0, 100);
                            if (iRandom < fLucy)
                            {
                                pSoundManager.Play("fx_rhythm_perpect");
                                ActiveUI(SbString("fx_touch_critical_super_", Slot), true);
                                ActiveParticle(SbString("fx_touch_critical_super_", Slot));
                                ActiveUI(SbString("txt_super_lucky_", Slot), true);
                                SetTweenerEnable(SbString("txt_super_lucky_", Slot));
                                ActiveUI(SbString("txt_super_lucky_", Slot), false, true, GetTweenTime(SbString("txt_super_lucky_", Slot)) + 0.5f);
                                ActiveUI(SbString("txt_super_lucky_num_", Slot), true);
                                SetTweenerEnable(SbString("txt_super_lucky_num_", Slot));
                                ActiveUI(SbString("txt_super_lucky_num_", Slot), false, true, GetTweenTime(SbString("txt_super_lucky_num_", Slot)) + 0.5f);
                                EditUILabelText(SbString("txt_super_lucky_", Slot), "LUCKY!");
                                EditUILabelText(SbString("txt_super_lucky_num_", Slot), "150%");
                                pEquipSkill.bPerfect = true;
                            }
                            else
                            {
                                pSoundManager.Play("fx_rhythm_good");
                                ActiveUI(SbString("fx_touch_normal_super_", Slot), true);
                                ActiveParticle(SbString("fx_touch_normal_super_", Slot));
                                ActiveUI(SbString("txt_super_good_", Slot), true);
                                SetTweenerEnable(SbString("txt_super_good_", Slot));
                                ActiveUI(SbString("txt_super_good_", Slot), false, true, GetTweenTime(SbString("txt_super_good_", Slot)) + 0.5f);
                                ActiveUI(SbString("txt_super_good_num_", Slot), true);
                                SetTweenerEnable(SbString("txt_super_good_num_", Slot));
                                ActiveUI(SbString("txt_super_good_num_", Slot), false, true, GetTweenTime(SbString("txt_super_good_num_", Slot)) + 0.5f);
                                EditUILabelText(SbString("txt_super_good_", Slot), "GOOD!");
                                EditUILabelText(SbString("txt_super_good_num_", Slot), "100%");
                            }
                        }

                        break;
                    }
                }
            }
        }
    } 

	/// <summary>
	/// Skill button press. The stored byte picks a team slot, whose unit uses its button skill; if
	/// the slot key is absent, the user's unit is used. Feedback shows only when
	/// IsPossibleActiveSkill allows the slot, but the skill is attempted either way, and control
	/// then moves to that slot through ClickTeam.
	/// </summary>
	public void EH_btn_OnPressSkill(object data)
	{
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        // Reached both from the button message and from UpdateAttackButton's poll, which passes
        // the button's GameObject, so data is a GameObject on both paths.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        byte btSlot = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        if (GetActiveUI(SbString("btt_skill_set", btSlot)) == false)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUserUnit();
        int iIndex = pUnit.iIndex;
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
        {
            if (Slot == btSlot)
            {
                iIndex = pTeamInfo.GetUnitIndex(Slot);
                break;
            }
        }

        pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            if (pUnit.pUnitInfo == null)
                return;

            if (pUnit.pUnitInfo.bDied == true)
                return;

            CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(pUnit.sCharacterInfo.iButtonSkill);
            if (pEquipSkill != null)
            {
                if (pUnit.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot) == true)
                {
                    // bReserve is set here, so the second SkillFXTouch inside OnPressSkill does
                    // not show the feedback again.
                    SkillFXTouch(pUnit, pEquipSkill.btSlot, data);
                }
                OnPressSkill(data, pEquipSkill.btSlot, iIndex);
            }

            // A skill press on another character's button also hands control to that character.
            ClickTeam(btSlot);
        }
	}

    /// <summary>
    /// Fury version of the skill press. It resolves the slot the same way and also requires the
    /// matching normal skill button to be active. It uses the fury-invoke skill and does not switch
    /// team control.
    /// </summary>
    public void EH_btn_OnPressSkillFury(object data)
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        byte btSlot = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        if (GetActiveUI(SbString("btt_skill_set", btSlot)) == false)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUserUnit();
        int iIndex = pUnit.iIndex;
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        foreach (byte Slot in pTeamInfo.dicTeamCharacter.Keys)
        {
            if (Slot == btSlot)
            {
                iIndex = pTeamInfo.GetUnitIndex(Slot);
                break;
            }
        }

        pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            if (pUnit.pUnitInfo == null)
                return;

            if (pUnit.pUnitInfo.bDied == true)
                return;

            CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
            if (pEquipSkill != null)
            {
                if (pUnit.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot) == true)
                {
                    SkillFXTouch(pUnit, pEquipSkill.btSlot, data);
                }
                OnPressSkill(data, pEquipSkill.btSlot, iIndex);
            }
        }
    }

	/// <summary>
	/// Fires a skill slot for a unit. For the listed joypad types, AttackReady(true) must accept
	/// first; CreatePlayerSkill then creates the skill. On success it handles the matching equipped
	/// character skill, shows feedback, reloads, and may replay the press on an illusion unit.
	/// </summary>
	public void OnPressSkill(object data, byte btSlot, int iIndex)
	{
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        bool bReady = true;
        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
        {
            bReady = pUnit.AttackReady(true);
        }
        if (bReady == true)
        {
            CAIManager pManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
            if (pManager.CreatePlayerSkill(pUnit, btSlot, false) == true)
            {
                CCharacter pCharacter = pUnit.pUser.pUserInfo.GetCharacter(pUnit.iCharacterIndex);
                foreach (int iSlot in pCharacter.dicSkillInfo.Keys)
                {
                    if (pCharacter.dicSkillInfo[iSlot].bEquipSkill == false)
                        continue;

                    // Character skill slots are one higher than button slots, so button slot 0
                    // matches a character skill whose btSlot is 1.
                    if (pCharacter.dicSkillInfo[iSlot].btSlot != btSlot + 1)
                        continue;

                    CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                    stSkillInfo pCSkill = pSkillControl.GetSkillInfo(pCharacter.dicSkillInfo[iSlot].iIndex);
                    if (pCSkill.bImmediateFire == false)
                    {
                        // Skills that do not fire immediately also start the normal aim.
                        pUnit.AttackReady(false);
                    }

                    // A skill counts as ultimate when it has bust damage above 0, or, for the two
                    // huma skills checked below, when its attack count is non-zero.
                    bool bUltimateSkill = false;
                    CPlayerSkill pHave = pUnit.pPlayerInfo.GetHavePlayerSkill(btSlot);
                    if (pHave != null)
                    {
                        if (0.0f < pHave.fBustDamage)
                        {
                            bUltimateSkill = true;
                        }
                        if (pCSkill.eType == stSkillInfo.e_Type.huma1_ShadowCutter)
                        {
                            if (((CPlayerSkill_Huma1_ShadowCutter)pHave).GetAttackCount() != 0)
                            {
                                bUltimateSkill = true;
                            }
                        }
                        if (pCSkill.eType == stSkillInfo.e_Type.huma2_ExplosionKnife)
                        {
                            if (((CPlayerSkill_Huma2_ExplosionKnife)pHave).GetAttackCount() != 0)
                            {
                                bUltimateSkill = true;
                            }
                        }
                    }

                    if (pUnit.sCardInfo.iIndex == 0)//데몬 일때
                    {
                        if (pCSkill.eInvokeType == stSkillInfo.e_InvokeType.fury && bUltimateSkill == false)
                        {
                            if (0 < pCSkill.iNameCode)
                            {
                                CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                // A non-ultimate fury skill with a positive name code shows its
                                // localised name through FinishAttack, run on the UI manager's
                                // game-play UI as the coroutine host.
                                pUIManager.pGamePlayUI.StartCoroutine(pUIManager.FinishAttack(0.0f, pUnit.iIndex, pLanguageControl.GetText(pCSkill.iNameCode), true));
                            }
                        }
                    }
                    // Only the first matching equipped skill is handled.
                    break;
                }

                SkillFXTouch(pUnit, btSlot, data);

                // PicaReLoad runs after every successful skill creation, for every character type.
                pUnit.pPlayerInfo.PicaReLoad();

                // 공격하면 인형 스킬 발동되야 한다
                if (pUnit.pUser.eFriendType != CUser.e_FriendType.illusion)
                {
                    if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                        pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
                    {
                        // Stops when this slot has no equipped skill, or when the skill is
                        // huma7_Attribute or ginger7 itself; such skills are not replayed on the
                        // illusion unit.
                        CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.GetEquipSkillInfo(btSlot);
                        if (pEquipSkill == null)
                            return;
                        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                        stSkillInfo pSkill = pSkillControl.GetSkillInfo(pEquipSkill.iIndex);
                        if (pSkill.eType == stSkillInfo.e_Type.huma7_Attribute)
                        {
                            return;
                        }
                        if (pSkill.eType == stSkillInfo.e_Type.ginger7)
                        {
                            return;
                        }
                        CPlayerSkill pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma4_Illusion);
                        if (pHuma4_Illusion == null)
                        {
                            pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma7_Attribute);
                        }
                        if (pHuma4_Illusion == null)
                        {
                            pHuma4_Illusion = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.ginger7);
                        }
                        if (pHuma4_Illusion != null)
                        {
                            CPlayerSkill_Huma4_Illusion pPlayerSkill_Huma4_Illusion = (CPlayerSkill_Huma4_Illusion)pHuma4_Illusion;
                            CUnit pUnit_Illusion = pPlayerSkill_Huma4_Illusion.GetUnitIllusion();
                            if (pUnit_Illusion != null)
                            {
                                StartCoroutine(OnPressSkill(pPlayerSkill_Huma4_Illusion.sSkillLevel.fAttackInterval, data, btSlot, pUnit_Illusion.iIndex));
                            }
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Delayed replay of a skill press for the illusion unit; the wait runs in scaled time.
    /// </summary>
    IEnumerator OnPressSkill(float fDelay, object data, byte btSlot, int iIndex) 
    {
        yield return new WaitForSeconds(fDelay);
        OnPressSkill(data, btSlot, iIndex);
    }

    /// <summary>
    /// Both deer-hunter move buttons call the same Roll, under the playing-state guards.
    /// </summary>
    public void EH_btn_OnPressMoveLeft()
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        pUnitManager.GetUserUnit().Roll();
    }

    public void EH_btn_OnPressMoveRight()
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        pUnitManager.GetUserUnit().Roll();
    }

    /// <summary>
    /// Toggles between autoFire and none, then refreshes the button display.
    /// </summary>
    public void EH_btn_ClickAutoFire0()
    {
        if (CSingleton<CInput>.Instance.eAutoFire == CInput.e_AutoFire.autoFire)
        {
            CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.none;
        }
        else
        {
            CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.autoFire;
        }

        SetAutoFireButtonColor();
    }

    /// <summary>
    /// Shows the on or off label and the toggle for the current auto-fire mode. It does nothing
    /// when the game mode disallows auto fire, because SetJoystick hides the button in that case.
    /// </summary>
    private void SetAutoFireButtonColor()
    {
        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire == false)
            return;

        switch (CSingleton<CInput>.Instance.eAutoFire)
        {
            case CInput.e_AutoFire.none:
                ActiveUI("txt_auto_on", false);
                ActiveUI("txt_auto_off");
                ActiveUI("auto_toggle_set0", false);
                break;
            case CInput.e_AutoFire.autoFire:
                ActiveUI("txt_auto_on");
                ActiveUI("txt_auto_off", false);
                ActiveUI("auto_toggle_set0");
                break;
        }
    }

    /// <summary>
    /// Continue offer. It closes the stop, give-up and screenshot popups (restoring game speed),
    /// shows the cost and current cash, and binds the give-up, continue and ad buttons. It also
    /// starts an 11-second timer that gives up automatically.
    /// </summary>
    public void PopupContinue()
    {
        if (GetActiveUI("popup_set_reload02(Clone)"))
            return;

        EH_btn_Close_StopPanel();
        EH_btn_Close_GiveUpPanel();
        EH_btn_Close_ScreenShotPanel();

        GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_set_reload02"));
        AddDynamicUI(oObject.transform, "Anchor");

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // The cost is the map's continue value, except that map index 99099 charges one per
        // started ten rounds. Example: round 23 gives 23 / 10 = 2 plus 1 = 3; round 20 gives 2.
        int Cash = sMapInfo.btContinue;
        if (sMapInfo.iIndex == 99099)
        {
            Cash = Mathf.FloorToInt(CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow / 10);
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow % 10 > 0)
            {
                Cash += 1;
            }
        }
        
        EditUILabelText("txt_ruby_pay03", SbString("-", Cash));

        EditButtonLinkScript("Btt_popup_set_giveup_reload", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_set_giveup_reload", "EH_btn_Giveup", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_popup_set_continue_reload", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_set_continue_reload", "EH_btn_Continue", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_popup_set_ads_reload", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_set_ads_reload", "EH_btn_ContinueAD", UIButtonMessage.Trigger.OnClick);

        COptionControl pCOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The ad button is enabled only when the option control allows a video ad now.
        SetUIButtonEnabled("Btt_popup_set_ads_reload", pCOption.CanSelectVideoAds());

        EditUILabelText("txt_ruby_pay_num", "(" + InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()) + ")");

        // Started by name because Unity's StopCoroutine(string), used by both button handlers,
        // stops only coroutines that were started by name.
        StartCoroutine("Second_10_Giveup", 11.0f);
    }

    /// <summary>
    /// Popup shown when no continue is offered, with a single OK that gives up. The message code
    /// depends on whether the game mode's continue count is 0.
    /// </summary>
    public void PopupDontContinue()
    {
        if (GetActiveUI("popup_set_reload02(Clone)"))
            return;

        GameObject oObject = (GameObject)GameObject.Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_set_ok"));
        AddDynamicUI(oObject.transform, "Anchor");

        EditButtonLinkScript("Btt_popup_set_ok", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_set_ok", "EH_btn_Giveup", UIButtonMessage.Trigger.OnClick);

        if (CSingleton<CClient>.Instance.pGameMode.btContinue == 0)
        {
            EditUILabelText("txt_popup_set_ok_contents", 10008576);
        }
        else
        {
            EditUILabelText("txt_popup_set_ok_contents", 10008577);
        }
    }

    /// <summary>
    /// Sets the absolute deadline that UpdateContinueTimeUI counts down to, waits that many scaled
    /// seconds, then gives up.
    /// </summary>
    IEnumerator Second_10_Giveup(object fDelay)
    {
        m_fContinueTime = Time.time + (float)fDelay;
        
        yield return new WaitForSeconds((float)fDelay);

        EH_btn_Giveup();
    }

    /// <summary>
    /// Countdown label: the whole seconds left plus a localised suffix, redrawn only when the text
    /// changes, so the pulse runs once per second. Example: 7.6 s left shows 7 in yellow, under 6
    /// it turns red, and once the time is negative nothing is drawn.
    /// </summary>
    void UpdateContinueTimeUI()
    {
        if (m_fContinueTime == 0.0f)
            return;

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        float fTime = m_fContinueTime - Time.time;
        string strTime = string.Empty;
        // The int cast truncates toward zero, so the label reads 0 during the final second.
        int Time_second = (int)fTime % 60;
        if (Time_second < 0)
            return;
        strTime = strTime + Time_second + pLanguageControl.GetText(10008570);

        if (GetUILabelText("txt_time_second") != strTime)
        {
            EditUILabelText("txt_time_second", strTime);
            AddImpactUI("txt_time_second", 0.0f, 0.2f, true, false);

            Color color = Color.yellow;
            if (Time_second < 6)
            {
                color = Color.red;
            }
            SetUISpriteColor("txt_time_second", color);
        }
    }

    /// <summary>
    /// Gives up the continue: it cancels the timer, removes both continue popups, uses up one
    /// continue if any remain, and moves to the result state.
    /// </summary>
    void EH_btn_Giveup()
    {
        StopCoroutine("Second_10_Giveup");
        m_fContinueTime = 0.0f;
        RemoveDynamicUI("popup_set_reload02(Clone)");
        RemoveDynamicUI("popup_set_ok(Clone)");

        // The count is decremented only when it is above 0, so it never wraps below zero.
        if (0 < CSingleton<CClient>.Instance.pGameMode.btContinue)
        {
            CSingleton<CClient>.Instance.pGameMode.btContinue--;
        }

        CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_RESULT);
            
    }

    /// <summary>
    /// Pays for a continue with the same cost rule as PopupContinue. With enough cash and a cost
    /// above 0, it deducts the cost, resurrects, records the spend for quests and saves; otherwise
    /// it gives up. Example: a cost of 3 with 2 cash gives up.
    /// </summary>
    void EH_btn_Continue()
    {
        StopCoroutine("Second_10_Giveup");
        m_fContinueTime = 0.0f;
        RemoveDynamicUI("popup_set_reload02(Clone)");

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        int Cash = sMapInfo.btContinue;
        if (sMapInfo.iIndex == 99099)
        {
            Cash = Mathf.FloorToInt(CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow / 10);
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow % 10 > 0)
            {
                Cash += 1;
            }
        }

        // A cost of 0 also gives up, so a free continue is never granted here.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash >= Cash && 0 < Cash)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= Cash;

            ContinueSuccess();

            CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, Cash);

            CSingleton<CFileControl>.Instance.SaveFile(false, false);
        }
        else
        {
            EH_btn_Giveup();
        }
    }

    /// <summary>
    /// Resumes after a paid continue. It resets the game main's stop time and adds a resurrection
    /// trigger for the user's unit with 100 as its last value. It then uses one continue, clears
    /// the lose flag, returns to playing immediately, and restarts monster motion.
    /// </summary>
    void ContinueSuccess()
    {
        CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
        pGameMain.ResetStopTime();

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerResurrectionPlayer(Time.time, 0.0f, pUnitManager.GetUserUnit().iIndex, 100.0f));

        if (0 < CSingleton<CClient>.Instance.pGameMode.btContinue)
        {
            CSingleton<CClient>.Instance.pGameMode.btContinue--;
        }

        // The lose flag is cleared before returning to playing; OpenStop and EH_btn_Pause refuse
        // while it is set.
        CSingleton<CClient>.Instance.pGameMode.bLose = false;

        CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
        CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true);

        pUnitManager.AllMonsterMostionStart();
    }

    /// <summary>
    /// Empty; SetJoystick calls it after building the layout.
    /// </summary>
    void SetJoystickAtStage()
    {
    }

    /// <summary>
    /// Shows the pending speech bubble once, after its time passes. During the boss entrance it
    /// shows only a boss comment. bCommentView stays true afterwards, so the bubble is not
    /// repeated.
    /// </summary>
    private void UpdateComment()
    {
        if (m_sCharacterCommentInfo.bCommentView == true)
            return;

        if (m_sCharacterCommentInfo.fCommentTime < Time.time)
        {
            if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR || m_sCharacterCommentInfo.bBoss == true)
            {
                m_sCharacterCommentInfo.bCommentView = true;

                CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
                pEventControl.AddSelectComment(m_sCharacterCommentInfo.iCommentIndex, 0, m_sCharacterCommentInfo.pUnit);
            }
        }
    }

    /// <summary>
    /// Queues a boss comment. fCommentTime is left unchanged, so if that time has already passed,
    /// the bubble appears on the next frame even during the boss entrance.
    /// </summary>
    public void SetBossComment(CUnit pUnit, int iCommentCode)
    {
        m_sCharacterCommentInfo.iCommentIndex = iCommentCode;
        m_sCharacterCommentInfo.bCommentView = false;
        m_sCharacterCommentInfo.pUnit = pUnit;
        m_sCharacterCommentInfo.bBoss = true;
    }

    /// <summary>
    /// Each touch reported by the input singleton advances the tutorial to its next event.
    /// </summary>
    void tutorial_touch()
    {
        CTutorialControl pCAdvanceControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        pCAdvanceControl.NextTutorialEvent();
    }
}
