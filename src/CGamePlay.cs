/*
 * A Unity component that boots the game once the play scene has loaded, then drives the main
 * manager and draws a full-screen fade overlay. Update waits for the map control to report the
 * selected round's scene as loaded. It then creates CGameMain, sets fog from the graphics option,
 * initialises play state and the managers, and starts every manager's LoadFromFile coroutine.
 * After that it updates CGameMain each frame while the game state is play. FixedUpdate and OnGUI
 * act only after all managers report loaded, and OnGUI fades m_fAlpha according to the mode set by
 * BackTextureColor, drawing textureBlack at that alpha.
 */
using UnityEngine;

public class CGamePlay : MonoBehaviour {

    // geometry
    public bool         bLoadingPanel = false;
    /// <summary>
    /// Overlay alpha. Fade-in lowers it with no lower bound, and CGameMain starts its play clock
    /// only once it falls below zero. With accelerator 1, falling from 1.3 to 0 takes 1.3 seconds
    /// of camera movement.
    /// </summary>
    public float        m_fAlpha = 1.3f;
    public float        TEST_VALUE1 = -1.25f;
    public float        TEST_VALUE2 = 0f;
    public float        TEST_VALUE3 = 0f;


    public float        TEST_VALUE4 = 11f;
    public float        TEST_VALUE5 = -1.25f;
    public float        TEST_VALUE6 = 0f;
    public float        TEST_VALUE7 = 0f;


    public float        TEST_VALUE8 = 11f;
    public float        TEST_VALUE9 = 40f;
    public float        TEST_VALUE10 = 40f;

    public float        TEST_VALUE11 = 0f;
    public float        TEST_VALUE12 = 0f;
    public float        TEST_VALUE13 = 0f;
    public float        TEST_VALUE14 = 0f;
    public float        TEST_VALUE15 = 0f;
    public float        TEST_VALUE16 = 0f;
    public float        TEST_VALUE17 = 0f;
    public float        TEST_VALUE18 = 0f;
    public float        TEST_VALUE19 = 0f;
    public float        TEST_VALUE20 = 0f;
    public float        TEST_VALUE21 = 0f;
    public float        TEST_VALUE22 = 0f;
    public float        TEST_VALUE23 = 0f;
    public float        TEST_VALUE24 = 0f;
    public float        TEST_VALUE25 = 0f;
    public float        TEST_VALUE26 = 0f;
    public float        TEST_VALUE27 = 0f;
    public float        TEST_VALUE28 = 0f;
    public float        TEST_VALUE29 = 0f;



    public float        TEST_VALUE30 = 0f;





    public Texture2D    textureBlack;

    public enum e_BackColorMode
    {
        fadeIn,
        fadeOut,
    }

    /// <summary>
    /// Tint set by BackTextureColor. Fade-out compares it with black and white to choose how far to
    /// darken.
    /// </summary>
    private Color       m_colorBack;
    private float       m_fAccelerator = 1.0f;
    private e_BackColorMode m_eBackColorMode;

    /// <summary>
    /// Created in Update once the scene is loaded. It is null before then and after OnDestroy,
    /// which IsInit and Manager rely on.
    /// </summary>
    private CGameMain   m_pGameMain;
    
    bool                m_bOnDestroyManager;
    private bool        m_bInitialize;


    void OnDestroy() {
        // Set before teardown, so GetOnDestroyManager reports true from here on.
        m_bOnDestroyManager = true;

        if(m_pGameMain != null) {
            m_pGameMain.OnDestroy();
            m_pGameMain = null;
        }
    }

    void Awake() {
    }

    void Start() {

    }

    void LoadFromFileManager() {
        CGameMain    pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
        // Starts from index 0, so CGameMain's own LoadFromFile also runs and counts toward the
        // load total.
        for(int i = 0; i < pGameMain.lstManager.Count; ++i) {
            StartCoroutine(pGameMain.lstManager[i].LoadFromFile());
        }
    }

    void Update() {

        // 로딩이 안끝났으면 로딩시키기.
        if(m_bInitialize == false) {

            // The whole setup is retried each frame until the selected round's play scene has
            // loaded. m_bInitialize then keeps it from running a second time.
            CMapControl     pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            if(pMapControl.IsGamePlaySceneLoadComplete((int)CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false) {
                return;
            }
            
            m_bInitialize = true;


            
            // USER CONTROL

            // 사운드 매니저 참조.
            CSoundControl   pSoundControl   = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            pSoundControl.strGamePlayBGM = string.Empty;


            // Manager returns null until this assignment.
            m_pGameMain = new CGameMain(CManager.EManagerID.MI_GAME_MAIN, 0.0f);

            COptionControl  pOptionControl  = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            // High graphics turns fog on, while normal and low turn it off.
            switch(pOptionControl.eGraphic) {
            case COptionControl.E_GRAPHIC.GRAPHIC_HIGH:
                RenderSettings.fog     = true;
                break;
            case COptionControl.E_GRAPHIC.GRAPHIC_NORMAL:
            case COptionControl.E_GRAPHIC.GRAPHIC_LOW:
                RenderSettings.fog     = false;
                break;
            }
            
            // 게임 스태이트 초기화.
            CSingleton<CState>.Instance.InitGamePlayState();

            // Init runs before the load coroutines start, so every manager already holds the
            // shared list when its LoadFromFile begins.
            m_pGameMain.Init();

            LoadFromFileManager();
        }
    
        // Can also run in the setup frame itself. It does not wait for manager loading to
        // complete.
        if(CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY && m_pGameMain != null) {
            m_pGameMain.Update();
        }
    }

    void FixedUpdate() {

        // Uses the same scene gate as Update, then also requires full manager loading before the
        // camera is driven.
        CMapControl     pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        if(pMapControl.IsGamePlaySceneLoadComplete((int)CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false) {
            return;
        }

        if(m_pGameMain == null) {
            return;
        }

        if(m_pGameMain.IsManagerLoadComplete() == false) {
            return;
        }

        CCameraManager  pCameraManager  = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        // The camera's LateUpdate is called from FixedUpdate, so it runs at the physics step rate
        // rather than once per rendered frame.
        pCameraManager.LateUpdate();
    }

    void LateUpdate() {
        
    }

    void OnBecameVisible() {
    }

    void OnBecameInvisible() {
    }

    public float fAlpha {
        get        { return m_fAlpha; }
    }

    void OnGUI() {

        if(m_pGameMain == null) {
            return;
        }

        // Nothing is drawn until every manager has reported loading complete.
        if(m_pGameMain.IsManagerLoadComplete() == true) {
            // geometry

            CUIManager      pUIManager      = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            switch(m_eBackColorMode) {
            case e_BackColorMode.fadeIn:
                CCameraManager  pCameraManager  = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
                // Fade-in advances only while the camera reports movement.
                if(pCameraManager.GetCameraMovement() == true) {
                    
                    m_fAlpha -= Time.deltaTime * m_fAccelerator;
                    // The loading panels are swapped for the play UI once, on the first fade-in
                    // frame with camera movement. bLoadingPanel blocks any repeat.
                    if(bLoadingPanel == false) {
                        
                        pUIManager.pGamePlayUI.RemoveDynamicUI("Loading_PvP_Panel(Clone)", true);
                        pUIManager.pGamePlayUI.RemoveDynamicUI("Loading_Panel(Clone)", true);

                        pUIManager.pGamePlayUI.ActiveUI("play_base_set(Clone)", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("play_pvp_base_set(Clone)", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("play_stick_set(Clone)", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("popup_kamcord_Panel(Clone)", true, false);     // Test Code

                        CSingleton<CGlobalUI>.Instance.UseItemPanel(pUIManager.pGamePlayUI);
                        
                        bLoadingPanel = true;
                    }

                }
                break;
            case e_BackColorMode.fadeOut:
                // Black or white tints fade up toward full opacity, while any other tint stops
                // near 0.6 so the scene stays visible. The last step can overshoot the limit
                // slightly.
                if(m_colorBack == Color.black || m_colorBack == Color.white) {
                    if(m_fAlpha < 1f) {
                        m_fAlpha += Time.deltaTime * m_fAccelerator;
                    }
                }
                else if(m_fAlpha < 0.6f) { // 어둡에 깔
                    m_fAlpha += Time.deltaTime * m_fAccelerator;
                }

                break;
            }

            // An alpha of 0 or below draws nothing, which is the usual state after a finished
            // fade-in.
            if(m_fAlpha > 0) {
                // GUI.color is saved and restored so the overlay alpha does not tint later GUI
                // drawing.
                Color   colorBack       = GUI.color;

                Color   colorFilter     = colorBack;
                colorFilter.a           = m_fAlpha;
                GUI.color = colorFilter;

                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), textureBlack);

                GUI.color = colorBack;
            }
        }
    }

    /// <summary>
    /// Fade-in starts at 1.3, or at 0.6 for gray, and counts down. Fade-out starts at 0 and counts
    /// up. fAccelerator scales the alpha change per second in OnGUI.
    /// </summary>
    public void BackTextureColor(Color color, e_BackColorMode eBackColorMode, float fAccelerator = 1.0f) {

        m_colorBack = color;

        // Every pixel is set to the tint. Unity's SetPixels needs a readable texture, and Apply
        // uploads the change to the GPU.
        Color[]     colors      = new Color[textureBlack.width * textureBlack.height];
        for(int i = 0; i < colors.Length; ++i) {
            colors[i] = color;
        }
        textureBlack.SetPixels(0, 0, textureBlack.width, textureBlack.height, colors);
        textureBlack.Apply();

        m_eBackColorMode    = eBackColorMode;
        m_fAccelerator      = fAccelerator;

        switch(eBackColorMode) {
        case e_BackColorMode.fadeIn:
            if(color == Color.gray) {
                m_fAlpha    = 0.6f;
            }
            else {
                m_fAlpha    = 1.3f;
            }
            break;
        case e_BackColorMode.fadeOut:
            m_fAlpha = 0f;
            break;
        }
    }

    public CManager Manager(CManager.EManagerID eManagerID) {
        // Returns null until CGameMain exists, so callers during loading get no manager.
        if(IsInit() == false) {
            return null;
        }

        return m_pGameMain.Manager(eManagerID);
    }

    public bool IsInit() {
        if(m_pGameMain == null) {
            return false;
        }       

        return true;
    }

    public bool GetOnDestroyManager() {
        return m_bOnDestroyManager;
    }
}
