/*
 * Runs the loading screen between scenes. Awake marks the game as loading, initialises the client
 * and UI, and records the start time. Start picks a PvP or a standard loading panel from the
 * selected map, resets play state, and starts a coroutine that loads the map's data. The PvP panel
 * also fills in both teams. Each frame, Update ticks the client and shows the progress of the
 * `async` operation on the bar that Start created.
 */
using UnityEngine;

public class CLoadingUI : CUI
{
    private void OnDestroy()
    {
        baseOnDestroy();
    }

    private void Awake()
    {
        // Awake runs before Start, so the client is initialised here before Start looks up its
        // controls.
        m_strThisScene = CDefine.strSceneLoading;
        CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_LOADING;
        CSingleton<CClient>.Instance.Init();
        InitUI();
        // Records the loading start time in the shared CGlobalUI so it is kept outside this scene
        // object.
        CSingleton<CGlobalUI>.Instance.fLoadingStartTime = Time.time;
    }

    private void Start()
    {
        
        // Shows the same long toast three times in a row through the Android bridge below.
        ShowToastMessage("Modded by SampleAuthor @mods.example");
        ShowToastMessage("Modded by SampleAuthor @mods.example");
        ShowToastMessage("Modded by SampleAuthor @mods.example");

        CSingleton<CGlobalUI>.Instance.LoadingNumber(this);
        CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CAdvanceControl cadvanceControl =
            (CAdvanceControl)CSingleton<CClient>.Instance.Control(
                CControl.EControlID.CI_ADVANCE_CONTROL);
        stMapInfo mapInfo = cmapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // The bar lives inside the panel chosen here, so m_LoadingBar must be assigned in both
        // branches before the first Update reads it.
        if (mapInfo.IsPVP())
        {
            GameObject gobj =
                (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/Loading_PvP_Panel"));
            AddDynamicUI(gobj.transform, "Anchor", string.Empty);
            m_LoadingBar = (UISlider)GetUI("Loading_set_Progress_Bar");
            m_LoadingBar.sliderValue = 0f;
            DisplayTeamMatch();
            DisplayEnemyMatch();
        }
        else
        {
            GameObject gobj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/Loading_Panel"));
                
            AddDynamicUI(gobj.transform, "Anchor", string.Empty);
            m_LoadingBar = (UISlider)GetUI("Loading_set_Progress_Bar");
            m_LoadingBar.sliderValue = 0f;
            int iLoadingCode =
                ((CLoadingControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LOADING_CONTROL)).
                GetLoadingCode();
            string strHint =
                ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)).GetText
                    (iLoadingCode);
            // An empty hint leaves the loading text that CGlobalUI already holds, so an earlier
            // tip is shown again rather than a blank label.
            if (strHint != string.Empty)
            {
                CSingleton<CGlobalUI>.Instance.strLoadingText = strHint;
            }

            EditUILabelText("Loading_set_txt_hint", "[Tip] " + CSingleton<CGlobalUI>.Instance.strLoadingText);
        }

        CSingleton<CClient>.Instance.pUser.pUserInfo.GetMainPlayer().ClearHitCount();
        cmapControl.InitGamePlayScene();
        // An index of 0 is only logged, and loading goes on with that map info.
        if (mapInfo.iIndex == 0)
        {
            CDefine.DebugLog("Error iSelectMap: " + CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        }

        CMapManager cmapManager = new CMapManager(CManager.EManagerID.MI_MAP_MANAGER, 0f);
        // Challenge and mirror maps keep their selected round; every other map type starts again
        // at round 1.
        if (mapInfo.eType != stMapInfo.e_Type.challenge && mapInfo.eType != stMapInfo.e_Type.mirror)
        {
            CSingleton<CClient>.Instance.pGameMode.iSelectRound = 1;
        }

        // The map file is loaded through a coroutine, so Start returns while the map loads over
        // later frames.
        StartCoroutine(cmapManager.LoadMapInfo(mapInfo.strMapFile, 0f));
    }

    private void DisplayTeamMatch()
    {
        EditUILabelText("txt_player_name", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        // Uses the PvP team by default and switches to the tournament team only on tournament
        // maps.
        cTeamInfo cteamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp);
        CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo mapInfo = cmapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        if (mapInfo.eType == stMapInfo.e_Type.tournament)
        {
            cteamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.tournament);
        }

        CAdvanceControl cadvanceControl =
            (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // Team positions are dictionary keys 0 to 4, and the UI names are 1-based. For example,
        // key 2 fills "team_slot3" and "slot_image03", and any key that is not present hides its
        // slot.
        for (byte b = 0; b < 5; b += 1)
        {
            if (cteamInfo.dicTeamCharacter.ContainsKey(b))
            {
                CCharacter character =
                    CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(
                        cteamInfo.dicTeamCharacter[b].iCharacterIndex);
                ActiveUI("team_slot" + (b + 1), true, false);
                EditUISprite("slot_image0" + (b + 1), character.sCharacterInfo.strIcon);
                EditUILabelText("txt_slot_Lv0" + (b + 1), "Lv." + character.sLevel);
                // Stars 1 to 7 are each shown when the grade is at least that number. A grade of 3
                // shows stars 1 to 3 and hides stars 4 to 7.
                for (byte b2 = 1; b2 < 8; b2 += 1)
                {
                    ActiveUI("slot_star0" + (b + 1) + "_0" + b2, character.btGrade >= b2, false);
                }

                SetColor(
                    "slot_rarity_line_0" + (b + 1),
                    cadvanceControl.GetMasteryColor(character.btMastery),
                    false);
                // Wires a click on the slot to EH_btn_team_discard on this component and passes
                // the slot's btSlot as its data.
                EditButtonLinkScript("team_slot" + (b + 1), this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("team_slot" + (b + 1), "EH_btn_team_discard", UIButtonMessage.Trigger.OnClick);
                SetUIData("team_slot" + (b + 1), cteamInfo.dicTeamCharacter[b].btSlot, UIButtonMessage.Trigger.OnClick);
                // The "+rank" label appears only for a master rank above zero and uses the same
                // mastery colour as the slot's rarity line.
                if (character.btMasterRank > 0)
                {
                    ActiveUI("team_item_txt_rarity0" + (b + 1), true, false);
                    EditUILabelText("team_item_txt_rarity0" + (b + 1), "+" + character.btMasterRank);
                    SetColor(
                        "team_item_txt_rarity0" + (b + 1),
                        cadvanceControl.GetMasteryColor(character.btMastery),
                        false);
                }
                else
                {
                    ActiveUI("team_item_txt_rarity0" + (b + 1), false, false);
                }

                // The HP bar is always drawn full on this screen.
                float sliderValue = 1f;
                EditUISpriteFillAmount("uisprite_hp_bar" + (b + 1), sliderValue);
            }
            else
            {
                ActiveUI("team_slot" + (b + 1), false, false);
            }
        }
    }

    private void DisplayEnemyMatch()
    {
        CAdvanceControl cadvanceControl =
            (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl ccharacterControl =
            (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // Finds the opponent by the sequence number stored in the game mode and uses their entry
        // for the name and team.
        cPvpRank pvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
        EditUILabelText("txt_enemy_name", pvpRank.strName);
        // Here the slot count comes from the opponent's character list, not a fixed five.
        for (byte b = 0; b < pvpRank.lstCharacter.Count; b += 1)
        {
            ActiveUI("enemy_slot" + (b + 1), true, false);
            // Takes the icon from the shared character data, the level and mastery from the
            // per-character PvP record, and the grade from the list entry.
            stCharacterInfo characterInfo = ccharacterControl.GetCharacterInfo(pvpRank.lstCharacter[(int)b].iCharacterIndex);
            cCharPvpInfo charPvpInfo = CSingletonMono<PvpRankManager>.newInstance.GetCharPvpInfo(pvpRank.lstCharacter[(int)b].iIndex);
            EditUISprite("slot_enemy_image0" + (b + 1), characterInfo.strIcon);
            EditUILabelText("txt_slot_enemy_Lv0" + (b + 1), "Lv." + charPvpInfo.sLevel);
            for (byte b2 = 1; b2 < 8; b2 += 1)
            {
                ActiveUI("slot_enemy_star0" + (b + 1) + "_0" + b2, pvpRank.lstCharacter[(int)b].btGrade >= b2, false);
            }

            SetColor(
                "slot_enemy_rarity_line_0" + (b + 1),
                cadvanceControl.GetMasteryColor(charPvpInfo.btMastery),
                false);
            if (charPvpInfo.btMasterRank > 0)
            {
                ActiveUI("enemy_item_txt_rarity0" + (b + 1), true, false);
                EditUILabelText("enemy_item_txt_rarity0" + (b + 1), "+" + charPvpInfo.btMasterRank);
                SetColor("enemy_item_txt_rarity0" + (b + 1), cadvanceControl.GetMasteryColor(charPvpInfo.btMastery), false);
            }
            else
            {
                ActiveUI("enemy_item_txt_rarity0" + (b + 1), false, false);
            }
        }
    }

    private void Update()
    {
        // Keeps the client ticking every frame while the loading screen is up.
        CSingleton<CClient>.Instance.Update();
        UpdateUI();
        CSingleton<CGlobalUI>.Instance.UseItemUpdate(this, false);
        if (base.async != null)
        {
            // Progress below 0.8 is shown as it is, and anything at 0.8 or above fills the bar. So
            // 0.5 shows half, and 0.85 shows full.
            m_LoadingBar.sliderValue = ((base.async.progress < 0.8f) ? base.async.progress : 1f);
            // The percentage is sliderValue times 100 after CDefine.FloorPoint. A bar at 0.5
            // passes 50 into it.
            EditUILabelText(
                "Loading_set_txt_loading",
                "Loading..." + CDefine.FloorPoint(m_LoadingBar.sliderValue * 100f, 0f).ToString());
        }
    }

    /// <summary>
    /// Posts an Android Toast through Unity's Java bridge, using the UnityPlayer class's current
    /// activity and its application context.
    /// </summary>
    public static void ShowToastMessage(string message)
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
        AndroidJavaObject
            androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = androidJavaObject.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
        // The Toast is built and shown inside a runnable on the activity's UI thread, because
        // Android expects Toasts to be created on a thread with a message loop.
        androidJavaObject.Call(
            "runOnUiThread",
            new object[]
            {
                new AndroidJavaRunnable(() =>
                {
                    // LENGTH_LONG is read from the Java Toast class instead of being hard-coded.
                    toastClass.CallStatic<AndroidJavaObject>(
                        "makeText",
                            context,
                            message,
                        toastClass.GetStatic<int>("LENGTH_LONG")).
                        Call("show");
                })
            });
    }

    public float fMapDownLoadPercent;

    /// <summary>
    /// Assigned in Start from the instantiated panel, and read each frame by Update once `async` is
    /// set.
    /// </summary>
    private UISlider m_LoadingBar;
}
