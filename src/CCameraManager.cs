/*
 * Drives the main, sub and UI cameras of a Unity scene and runs scripted boss-entrance sequences.
 * At startup Init binds the scene cameras and records their default poses, and LoadFromFile
 * decrypts and parses a boss-entrance table into two dictionaries. Each frame LateUpdate either
 * plays back recorded camera motion or runs UpdateEventState. In normal play, UpdateEventState
 * feeds queued boss units to CreateBossAppear. When a boss qualifies, CState is switched to the
 * boss-appear state, and successive camera-table steps move the camera and play motions until the
 * end step or a skip touch returns to play. Shake offsets are added after the regular
 * follow-camera update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Registered as a CManager; other managers are fetched through Manager(EManagerID) each time they
/// are needed, not cached in fields.
/// </summary>
public class CCameraManager : CManager
{
    //-------------------------------------------------------------------------
    //
    //-------------------------------------------------------------------------
    public enum E_CAMERA
    {
        CAMERA_MAIN,    //메인 카메라 - 게임내에서 보여지는 카메라
        CAMERA_SUB,     //보조 카메라 - 미니맵 랜더 텍스쳐를 랜더링하기 위함
        /// <summary>
        /// GetCamera and GetCameraTrans fall back to the UI camera for this value and for any other
        /// value; ResetCamera and CameraRotation do nothing for it.
        /// </summary>
        CAMERA_UI,
    }

    /// <summary>
    /// Prefix of the decryption key; LoadFromFile appends the table's file name to it before
    /// decrypting.
    /// </summary>
    private const string Iocrypt = "FILE_KEY_PLACEHOLDER";

    private bool m_bSubCameraOff = true;       //서브 카메라(미니맵 표시를 위함) 끄기

    private Projector m_pSkillProjector = null;
    /// <summary>
    /// Default pose of the main camera, captured by SetCamera and restored by ResetCamera; the
    /// public properties let callers replace it.
    /// </summary>
    private Vector3 m_v3MainCameraPosition = Vector3.zero;
    private Quaternion m_qMainCameraAngle  = Quaternion.identity;

    /// <summary>
    /// Default pose of the sub camera, captured and restored the same way as the main camera's.
    /// </summary>
    private Vector3 m_v3SubCameraPosition = Vector3.zero;
    private Quaternion m_qSubCameraAngle  = Quaternion.identity;

    /// <summary>
    /// Current shake displacement in the main camera's local space; the shake methods subtract the
    /// previous frame's value before adding the new one so the displacement never builds up.
    /// </summary>
    private Vector3 m_v3OffSet = Vector3.zero;
    /// <summary>
    /// Shake amplitude in local units and oscillation frequency in cycles per second;
    /// SetShakeOption changes both.
    /// </summary>
    private float m_fAmp = 0.1f, m_fFreq = 20.0f;

    private float x ;
    private float y ;

    /// <summary>
    /// Works with m_fSkillProjectEndTime in IsSkillProjector: when the normal view is seen with
    /// this flag set, the flag is cleared and a one-second linger window opens.
    /// </summary>
    private bool m_bSkillActive = false;
    private float m_fSkillProjectEndTime = 0.0f;

    /// <summary>
    /// Cache for Convert3Dto2D: once the flag is set, the screen-ratio correction and m_fWide are
    /// not recomputed.
    /// </summary>
    private bool m_bCalcScreenRate = false;
    private float m_fCalcScreenRate = 0.0f;
    /// <summary>
    /// Extra design-space width when the device is wider than the design resolution; it stays 0 for
    /// taller or equal devices.
    /// </summary>
    private float m_fWide = 0.0f;

    //보스 등장씬
    private int m_iBossIndex = 0;
    /// <summary>
    /// Time of the last dequeue attempt in CreateBossAppear, allowing at most one attempt every 0.1
    /// seconds.
    /// </summary>
    private float m_fReserveCreateMonster = 0.0f;
    /// <summary>
    /// Boss-scene row chosen by SelectBossApeear for the sequence in progress; it supplies the
    /// start and end steps, the fixed-position flag and the comment code.
    /// </summary>
    private CCameraManager.stBossApper m_sBossApper = new CCameraManager.stBossApper();
    /// <summary>
    /// Boss-scene rows keyed by the boss's card index (sCardInfo.iIndex), not by the unit index.
    /// </summary>
    private Dictionary<int, CCameraManager.stBossApper> m_dicBossApper   = new Dictionary<int, CCameraManager.stBossApper>();
    /// <summary>
    /// Camera steps keyed by step index; a sequence walks the indices upward from iStartTable, one
    /// entry per step.
    /// </summary>
    private Dictionary<int, CCameraManager.stBossApperTable> m_dicBossApperTable = new Dictionary<int, CCameraManager.stBossApperTable>();

    private Vector3 m_v3PrevPosition		= Vector3.zero;
    private Vector3 m_v3PrevTargetPosition	= Vector3.zero;
    private Vector3 m_v3BlendPosition		= Vector3.zero;
    private Vector3 m_v3BlendTargetPosition	= Vector3.zero;
    private ushort m_usPrevCamIdx			= 0;
    private Vector3 m_v3OverFencePosition	= Vector3.zero;

    public enum e_PlayingCameraView
    {
        normal = 0,
        attackReady,
        AttackIdle,
        attackShoot,        
    }
    /// <summary>
    /// Read by IsSkillProjector, where only the normal value changes any state.
    /// </summary>
    private e_PlayingCameraView m_ePlayingCameraView = e_PlayingCameraView.normal;

    //boss appear
    private Vector3 m_v3UserBossApearPrevPosition = Vector3.zero;
    /// <summary>
    /// Card indices whose entrance has already been decided; through CreateBossAppear a card index
    /// gets at most one entrance sequence.
    /// </summary>
    private List<int> m_lstBossApearDone = new List<int>();

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   : 생성자
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public CCameraManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {

    }

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   : 소멸자
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public override void OnDestroy()
    {
        
    }

    /// <summary>
    /// Must run after the CHierarchy singleton holds its cameras, because SetCamera snapshots their
    /// current poses and lens settings as the defaults.
    /// </summary>
    public override void Init()
    {
        SetCamera(CSingletonMono<CHierarchy>.Instance.camMain, CSingletonMono<CHierarchy>.Instance.camSub, CSingletonMono<CHierarchy>.Instance.camUI);
    }

    /// <summary>
    /// Coroutine: on the WWW route it suspends until the download finishes. Then it decrypts,
    /// parses and reports completion to CGameMain.
    /// </summary>
    public override System.Collections.IEnumerator LoadFromFile()
    {
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "boss_apper.lkt";
        string strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;

    
        if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES ||
			Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
			// The using block disposes the request once the bytes are decrypted and parsed.
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				// Yielding the WWW object suspends the coroutine until the request completes.
				yield return wwwUrl;

				// An error is only logged; execution continues and decrypts whatever bytes the
				// request returned.
				if (wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error);
				}

				// The key is the prefix plus the file name without its extension: strFile already
				// had the extension stripped, and GetFileName leaves it unchanged.
				System.IO.Stream stream = new System.IO.MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, Iocrypt + System.IO.Path.GetFileName(strFile)));
				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
				Xmldoc = XElement.Load(reader);
			}
        }
        else
        {
			// Same key and parse steps as the WWW route, but the file is decrypted straight from
			// disk.
			System.IO.Stream stream = new System.IO.MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, Iocrypt + System.IO.Path.GetFileName(strFile)));
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
			Xmldoc = XElement.Load(reader);
        }

        if (Xmldoc != null)
        {
            LoadBossApperTable(Xmldoc);
        }

        // Reports this manager's load as finished to CGameMain, after the table dictionaries are
        // filled.
        CGameMain game = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        game.AddManagerLoadComplete();
    }

    /// <summary>
    /// Reads two sections under the root. Children of boss_scene become stBossApper rows, and
    /// children of camera become stBossApperTable rows. Elements with other names, and unknown
    /// attribute names, are ignored.
    /// </summary>
    void LoadBossApperTable(XElement Xmldoc)
    {
        IEnumerable<XElement> xElementDocument = Xmldoc.Elements();

        foreach (XElement xElement in xElementDocument)
        {
            switch (xElement.Name.ToString())
            {
                case "boss_scene":
                    {
                        IEnumerable<XElement> xElements = xElement.Elements();

                        foreach (XElement xSub in xElements)
                        {
                            CCameraManager.stBossApper data = new CCameraManager.stBossApper();
                            IEnumerable<XAttribute> xSubs = xSub.Attributes();

                            foreach (XAttribute xSubAttributes in xSubs)
                            {
                                // Empty attribute values are skipped, so the field keeps its
                                // struct default: 0, null, false or a zero vector component.
                                if (string.IsNullOrEmpty(xSubAttributes.Value))
                                    continue;

                                switch (xSubAttributes.Name.ToString())
                                {
                                    // A row with no index attribute is keyed as 0, which is also
                                    // the index GetBossAppear returns for a missing entry.
                                    case "index":
                                        data.iIndex = int.Parse(xSubAttributes.Value);
                                        break;
                                    case "name":
                                        data.strName = xSubAttributes.Value.ToString();
                                        break;
                                    case "delayTime":
                                        data.fDelayTime = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "startTable":
                                        data.iStartTable = int.Parse(xSubAttributes.Value);
                                        break;
                                    case "endTable":
                                        data.iEndTable = int.Parse(xSubAttributes.Value);
                                        break;
                                    // This attribute fills bCharacterPos; only the byte value 1
                                    // gives true, every other byte value gives false.
                                    case "고정위치":
                                        data.bCharacterPos = byte.Parse(xSubAttributes.Value) == 1 ? true : false;
                                        break;
                                    case "comment_code":
                                        data.iCommentCode = int.Parse(xSubAttributes.Value);
                                        break;
                                }
                            }

                            // For a duplicate index the first row wins; later rows are only
                            // logged.
                            if (m_dicBossApper.ContainsKey(data.iIndex) == false)
                            {
                                m_dicBossApper.Add(data.iIndex, data);

                            }
                            else
                            {
                                CDefine.DebugLog("m_dicBossApper 중복키:" + data.iIndex);
                            }
                        }
                    }
                    break;
                case "camera":
                    {
                        IEnumerable<XElement> xElements = xElement.Elements();

                        foreach (XElement xSub in xElements)
                        {
                            // Each camera child element becomes one step; attributes fill its
                            // fields in any order.
                            CCameraManager.stBossApperTable boosApperTable = new CCameraManager.stBossApperTable();

                            IEnumerable<XAttribute> xSubs = xSub.Attributes();

                            foreach (XAttribute xSubAttributes in xSubs)
                            {
                                if (string.IsNullOrEmpty(xSubAttributes.Value))
                                    continue;

                                switch (xSubAttributes.Name.ToString())
                                {
                                    case "index":
                                        boosApperTable.iIndex = int.Parse(xSubAttributes.Value);
                                        break;
                                    case "duration":
                                        boosApperTable.fDuration = float.Parse(xSubAttributes.Value);
                                        break;
                                    // An absent or empty motion attribute leaves the value at 0,
                                    // not -1, so that step plays motion 0 instead of skipping the
                                    // motion.
                                    case "userMotion":
                                        boosApperTable.iUserMotion = int.Parse(xSubAttributes.Value);
                                        break;
                                    case "bossMotion":
                                        boosApperTable.iBossMotion = int.Parse(xSubAttributes.Value);
                                        break;
                                    // Horizontal distance of the camera from its anchor point,
                                    // passed as fDistance to MainCameraBatterViewLerpPosition.
                                    case "distance":
                                        boosApperTable.fCameraDistance = float.Parse(xSubAttributes.Value);
                                        break;
                                    // UpdateEventState matches startTarget and endTarget against
                                    // "user" and "boss"; empty or other values fall back to the
                                    // user unit.
                                    case "startTarget":
                                        boosApperTable.strStartTarget = xSubAttributes.Value.ToString();
                                        break;
                                    // The start and end X/Y/Z values are offsets added to the
                                    // chosen target unit's position, not absolute positions.
                                    case "startX":
                                        boosApperTable.v3StartPosition.x = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "startY":
                                        boosApperTable.v3StartPosition.y = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "startZ":
                                        boosApperTable.v3StartPosition.z = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "endTarget":
                                        boosApperTable.strEndTarget = xSubAttributes.Value.ToString();
                                        break;
                                    case "endX":
                                        boosApperTable.v3EndPosition.x = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "endY":
                                        boosApperTable.v3EndPosition.y = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "endZ":
                                        boosApperTable.v3EndPosition.z = float.Parse(xSubAttributes.Value);
                                        break;
                                    // Multiplied by Time.deltaTime to form the per-frame lerp and
                                    // slerp factor.
                                    case "cameraSpeed":
                                        boosApperTable.fCameraSpeed = float.Parse(xSubAttributes.Value);
                                        break;
                                    case "inverse":
                                        // Same rule as the other flags: only 1 is true.
                                        boosApperTable.bInverse = byte.Parse(xSubAttributes.Value) == 1 ? true : false;
                                        break;
                                    case "skip":
                                        boosApperTable.bSkip = byte.Parse(xSubAttributes.Value) == 1 ? true : false;
                                        break;
                                }
                            }

                            // Duplicate step indices keep the first row and log the rest.
                            if (m_dicBossApperTable.ContainsKey(boosApperTable.iIndex) == false)
                            {
                                m_dicBossApperTable.Add(boosApperTable.iIndex, boosApperTable);

                            }
                            else
                            {
                                CDefine.DebugLog("m_dicBossApperTable 중복키:" + boosApperTable.iIndex);
                            }
                        }
                    }
                    break;
            }
        }

        // Clears the parsed tree once its data is copied into the dictionaries; assigning null
        // affects only this parameter.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   :
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public override void Update()
    {
        
    }

    /// <summary>
    /// In replay mode, recorded camera playback replaces all event handling, including boss
    /// entrances, UI restore and shakes.
    /// </summary>
    public void LateUpdate()
    {
        if (m_bReplay)
        {
            pSoldierCamera.Replay();
        }
        else
        {
            UpdateEventState();
        }
    }

    #region replay
    /// <summary>
    /// Regular follow camera. Its LateUpdate places the main camera in normal play, and the boss
    /// sequence resets its last replay pose.
    /// </summary>
    public CSoldierCamera pSoldierCamera = new CSoldierCamera();
    private bool m_bReplay = false;
    /// <summary>
    /// Recorded replay data is cleared before the flag changes, whichever way it goes.
    /// </summary>
    public void SetReplay(bool bReplay)
    {
        pSoldierCamera.ClearReplay();
        m_bReplay = bReplay;
    }
    #endregion

    /// <summary>
    /// Per-frame state machine. The boss-appear state runs the entrance steps. Every other state
    /// runs the follow camera, boss-queue processing, UI restore and shakes.
    /// </summary>
    private void UpdateEventState()
    {
        // Does nothing while a state change is pending, so setup and camera moves only run once
        // CState's current and next states agree.
        if (CSingleton<CState>.Instance.EventState != CSingleton<CState>.Instance.NextEventState)
        {
            return;
        }

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR:
                {
                    // A start time of 0 marks the first frame of a sequence. SelectBossApeear sets
                    // it to 0, and this block replaces it with the current time, so the setup runs
                    // once.
                    if (m_fStartTimeBossAppear == 0.0f)
                    {
                        m_fStartTimeBossAppear = Time.time;

                        CUnit pUserUnit = pUnitManager.GetUserUnit();
                        CUnit pBossUnit = pUnitManager.GetUnit(m_iBossIndex);

                        // A missing, dead or dying boss cancels the sequence at once and returns
                        // to play with no delay.
                        if (pBossUnit == null || pBossUnit.pUnitInfo.bDied || pBossUnit.pUnitInfo.bDieEvent)
                        {
                            CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                            CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f);
                            return;
                        }

                        // The boss is held in idle while the sequence is set up.
                        pBossUnit.Idle(true);

                        // With the replay camera's last position zeroed, the map check in the
                        // default case does not return early after the sequence.
                        pSoldierCamera.v3LastReplayCamPosition = Vector3.zero;
                        pSoldierCamera.qLastReplayCamRotation = Quaternion.identity;

                        // Hides the play UI except the boss HP bar; m_bHideAllBossAppear lets the
                        // default case bring the UI back once afterwards.
                        pUIManager.pGamePlayUI.HideAll();
                        pUIManager.pGamePlayUI.ActiveUI("play_bossHP(Clone)boss");
                        m_bHideAllBossAppear = true;

                        // Fixed-position scenes save the user's position, move the user to a set
                        // point facing the boss and clear its UI position. The saved position is
                        // used later to move the user back.
                        if (m_sBossApper.bCharacterPos == true)
                        {
                            m_v3UserBossApearPrevPosition = pUserUnit.pMove.vPosition;

                            CMove pMove = pUserUnit.pMove;
                            Vector3 v3CharacterPosition = new Vector3(0.0f, 1.023399f, 13.68855f);
                            pUserUnit.pVisual.pTransform.position = v3CharacterPosition;
                            pMove.vPosition = v3CharacterPosition;
                            pUserUnit.SetTargetRotation(pUserUnit.pMove.vPosition, pBossUnit.pMove.vPosition);

                            pUserUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                        else
                        {
                            // Otherwise, every unit with card index 0 gets timed triggers. They
                            // turn off its renderers (5.0 is the trigger's second time argument)
                            // and particles, and fade its skinned-mesh alpha.
                            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                            for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                            {
                                CUnit pUnit = pUnitManager.lstUnit[i];

                                if (pUnit == null)
                                    continue;

                                if (pUnit.sCardInfo.iIndex != 0)
                                    continue;

                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 5.0f, pUnit.sVisualIndex, false, string.Empty));
                                pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time, 0.0f, pUnit.sVisualIndex, false));
                                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 0.0f, pUnit.sVisualIndex, "_Color"));
                            }
                        }

                        // The boss turns toward the user. Without the fixed position it gets an
                        // extra random yaw. Random.Range with int arguments excludes the upper
                        // bound, so the yaw runs from -30 to 29 degrees.
                        pBossUnit.SetTargetRotation(pBossUnit.pMove.vPosition, pUserUnit.pMove.vPosition);
                        if (m_sBossApper.bCharacterPos == false)
                        {
                            pBossUnit.pVisual.pTransform.Rotate(new Vector3(0.0f, UnityEngine.Random.Range(-30, 30), 0.0f));
                        }
                    }

                    // If the current step has no table entry, nothing below runs, so the camera
                    // holds and the step index never advances.
                    if (m_dicBossApperTable.ContainsKey(m_iProgressBossAppear))
                    {
                        CCameraManager.stBossApperTable boosApperTable = m_dicBossApperTable[m_iProgressBossAppear];

                        // A step stays active while under its duration. Example: a start of 10.0
                        // with duration 2.0 covers frames before 12.0. The first frame at or after
                        // 12.0 advances to the next step and restarts the clock.
                        if (Time.time < m_fStartTimeBossAppear + boosApperTable.fDuration)
                        {
                            // Both anchors default to the user unit unless the step names a
                            // target.
                            string strStartPosTarget = "user";
                            string strEndPosTarget = "user";

                            if (string.IsNullOrEmpty(boosApperTable.strStartTarget) == false)
                                strStartPosTarget = boosApperTable.strStartTarget;

                            if (string.IsNullOrEmpty(boosApperTable.strEndTarget) == false)
                                strEndPosTarget = boosApperTable.strEndTarget;

                            CUnit pStartTarget = pUnitManager.GetUserUnit();
                            CUnit pEndTarget = pUnitManager.GetUserUnit();

                            switch (strStartPosTarget)
                            {
                                case "user":
                                    pStartTarget = pUnitManager.GetUserUnit();
                                    break;
                                case "boss":
                                    pStartTarget = pUnitManager.GetUnit(m_iBossIndex);
                                    break;
                            }

                            switch (strEndPosTarget)
                            {
                                case "user":
                                    pEndTarget = pUnitManager.GetUserUnit();
                                    break;
                                case "boss":
                                    pEndTarget = pUnitManager.GetUnit(m_iBossIndex);
                                    break;
                            }

                            // The camera is placed from the start anchor toward the end anchor and
                            // eased with a factor of speed times deltaTime. Example: speed 5 at
                            // 0.02 seconds per frame closes 10% of the remaining gap each frame.
                            MainCameraBatterViewLerpPosition(boosApperTable.fCameraDistance,
                                                 pStartTarget.pMove.vPosition + boosApperTable.v3StartPosition,
    pEndTarget.pMove.vPosition + boosApperTable.v3EndPosition,
    Time.deltaTime * boosApperTable.fCameraSpeed,
                                                 Vector3.zero,
                                                 boosApperTable.bInverse);

                            // Motions, sounds and end-of-sequence handling run once per step; the
                            // flag is cleared when the step advances.
                            if (m_bMotionBossAppear == false)
                            {
                                m_bMotionBossAppear = true;

                                // A value of -1 leaves the user's animation untouched, and a dead
                                // user is skipped.
                                if (boosApperTable.iUserMotion != -1)
                                {
                                    if (pUnitManager.GetUserUnit().pUnitInfo.bDied == false)
                                    {
                                        pUnitManager.GetUserUnit().SetAnimState(boosApperTable.iUserMotion);

                                        // The crow character also gets its sub-animation state set
                                        // to 1 for this motion.
                                        if(pUnitManager.GetUserUnit().sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow)
                                        {
                                            pUnitManager.GetUserUnit().SetAnimSubState(1.0f);
                                        }

                                        CSoundManager pSound = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                                        pSound.PlayMotionSoundAtState(pUnitManager.GetUserUnit().sCardInfo.iAniNo, (CAnimatorController.e_State)boosApperTable.iUserMotion);
                                    }
                                }

                                // Boss motion 0 maps to Idle, 1 and 2 map to Walk, and any other
                                // value goes straight to SetAnimState. The sound always uses the
                                // raw value as an animator state.
                                if (boosApperTable.iBossMotion != -1)
                                {
                                    if (boosApperTable.iBossMotion == 0)
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).Idle();
                                    }
                                    else if (boosApperTable.iBossMotion == 1 || boosApperTable.iBossMotion == 2)
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).Walk();
                                    }
                                    else
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).SetAnimState(boosApperTable.iBossMotion);
                                    }

                                    CSoundManager pSound = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                                    pSound.PlayMotionSoundAtState(pUnitManager.GetUnit(m_iBossIndex).sCardInfo.iAniNo, (CAnimatorController.e_State)boosApperTable.iBossMotion);
                                }

                                // Reaching the end step, or any later index, requests the return
                                // to play. This step's duration is passed to
                                // AddEventStateChangeTime, and the restore triggers below are
                                // timed to the same moment.
                                if (m_sBossApper.iEndTable <= m_iProgressBossAppear)
                                {
                                    CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                                    CSingleton<CState>.Instance.AddEventStateChangeTime(boosApperTable.fDuration);

                                    // The boss comment appears at most once per sequence.
                                    if (m_bBossComment == false)
                                    {
                                        m_bBossComment = true;
                                        pUIManager.pGamePlayUI.SetBossComment(pUnitManager.GetUnit(m_iBossIndex), m_sBossApper.iCommentCode);
                                    }

                                    // A non-zero saved position means the fixed-position path ran.
                                    // The user is moved back by a trigger timed at the end of this
                                    // step, and the saved value is cleared. A saved position of
                                    // exactly zero is treated as not saved.
                                    if (m_v3UserBossApearPrevPosition != Vector3.zero)
                                    {
                                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                                        pTriggerManager.CreateTrigger(
                                        new CTriggerPosition(Time.time + boosApperTable.fDuration, 0.0f, pUnitManager.GetUserUnit().iIndex, m_v3UserBossApearPrevPosition));

                                        m_v3UserBossApearPrevPosition = Vector3.zero;

                                        // Resets the sub-animation state of every living unit with
                                        // card index 0.
                                        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                                        {
                                            CUnit pUnit = pUnitManager.lstUnit[i];

                                            if (pUnit == null)
                                                continue;

                                            if (pUnit.sCardInfo.iIndex != 0)
                                                continue;

                                            if (pUnit.pUnitInfo.bDied == true)
                                                continue;

                                            pUnit.SetAnimSubState(0.0f);
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the hidden units are shown again when the step
                                        // ends. The earlier renderer trigger is removed, and
                                        // renderers, particles and shaders are restored. The named
                                        // weapon parts on huma and boltz stay turned off.
                                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                                        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                                        {
                                            CUnit pUnit = pUnitManager.lstUnit[i];

                                            if (pUnit == null)
                                                continue;

                                            if (pUnit.sCardInfo.iIndex != 0)
                                                continue;

                                            if (pUnit.pUnitInfo.bDied == true)
                                                continue;

                                            pUnit.SetAnimSubState(0.0f);

                                            pTriggerManager.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerRendererEnable));
                                            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex, true, string.Empty));
                                            pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex, true));
                                            pTriggerManager.CreateTrigger(new CTriggerRestoreShader(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex));

                                            if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                            {
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex, false, "sword"));
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex, false, "weapon"));
                                            }
                                            else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.boltz)
                                            {
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + boosApperTable.fDuration, 0.0f, pUnit.sVisualIndex, false, "sword02"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The step's time is up: restart the clock, allow motions again and
                            // move to the next step index.
                            m_fStartTimeBossAppear = Time.time;
                            m_bMotionBossAppear = false;

                            m_iProgressBossAppear++;
                        }

                        //input skip
                        if (boosApperTable.bSkip == true)
                        {
                            // On a skippable step, any touch ends the sequence at once with no
                            // delay. The setup is undone immediately instead of when the step
                            // ends.
                            if (CSingleton<CInput>.Instance.Touch == true)
                            {
                                CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                                CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f);

                                // Fixed-position case: the user is placed back directly instead of
                                // through a timed trigger.
                                if (m_v3UserBossApearPrevPosition != Vector3.zero)
                                {
                                    CMove pMove = pUnitManager.GetUserUnit().pMove;
                                    Vector3 v3CharacterPosition = m_v3UserBossApearPrevPosition;
                                    pUnitManager.GetUserUnit().pVisual.pTransform.position = v3CharacterPosition;
                                    pMove.vPosition = v3CharacterPosition;
                                    m_v3UserBossApearPrevPosition = Vector3.zero;

                                    for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                                    {
                                        CUnit pUnit = pUnitManager.lstUnit[i];

                                        if (pUnit == null)
                                            continue;

                                        if (pUnit.sCardInfo.iIndex != 0)
                                            continue;

                                        if (pUnit.pUnitInfo.bDied == true)
                                            continue;

                                        pUnit.SetAnimSubState(0.0f);
                                    }
                                }
                                else
                                {
                                    // Hidden-unit case: renderers, particles and shaders are
                                    // restored now. The same weapon parts on huma and boltz stay
                                    // off.
                                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                                    for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                                    {
                                        CUnit pUnit = pUnitManager.lstUnit[i];

                                        if (pUnit == null)
                                            continue;

                                        if (pUnit.sCardInfo.iIndex != 0)
                                            continue;

                                        if (pUnit.pUnitInfo.bDied == true)
                                            continue;

                                        pUnit.SetAnimSubState(0.0f);

                                        pTriggerManager.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerRendererEnable));
                                        pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, true, string.Empty));
                                        pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time, 0.0f, pUnit.sVisualIndex, true));
                                        pTriggerManager.CreateTrigger(new CTriggerRestoreShader(Time.time, 0.0f, pUnit.sVisualIndex));

                                        if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                        {
                                            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "sword"));
                                            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "weapon"));
                                        }
                                        else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.boltz)
                                        {
                                            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "sword02"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // Every state other than the boss entrance runs the follow camera; queued boss
            // entrances are checked only in the playing state.
            default:
                {                   
                    if(CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING)
                    {
                        CreateBossAppear();
                    }

                    // On the map with index 20117, camera updates, the UI restore and shakes are
                    // skipped while the replay camera holds a non-zero last position.
                    if (pSoldierCamera.v3LastReplayCamPosition != Vector3.zero)
                    {
                        CMapManager			pMapManager			= (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                        if (pMapManager.sMapInfo.iIndex == 20117)
                        {
                            return;
                        }
                    }

                    // Restores the UI hidden by the boss sequence exactly once per sequence.
                    if (m_bHideAllBossAppear && !m_bActiveAllBossAppear)
                    {
                        pUIManager.pGamePlayUI.ActiveAll();
                        m_bActiveAllBossAppear = true;
                    }

                    // The shake runs after the follow camera, so its offset is added to the
                    // freshly placed camera. The two shakes are exclusive, and up-down takes
                    // priority.
                    if (m_bUpDown)
                    {
                        pSoldierCamera.LateUpdate();
                        UpDownShake();
                    }
                    else if (m_bLeftRight)
                    {
                        pSoldierCamera.LateUpdate();
                        LeftRightShake();
                    }
					else
					{
						pSoldierCamera.LateUpdate();
					}
                }
                break;
        }
    }

    /// <summary>
    /// Read-only access to the projector that IsSkillProjector shows and hides.
    /// </summary>
    public Projector pSkillProjector
    {
        get
        {
            return m_pSkillProjector;
        }
    }
    //-------------------------------------------------------------------------
    //Method    :
    //Summary   : 
    //Return    :
    //-------------------------------------------------------------------------
    bool IsSkillProjector()
    {
        // Returns false when no unit manager is registered. Otherwise it returns true while the
        // one-second linger window is open. The projector's active state follows m_bSkillActive,
        // and the aim UI shows whenever the projector is inactive.
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        if(pUnitManager == null)
        {
            return false;
        }

        bool bOn = false;
        switch(m_ePlayingCameraView)
        {
            case e_PlayingCameraView.normal:
                bOn = false;
                if(m_bSkillActive == true)
                {
                    m_bSkillActive = false;
                    // Example: if the normal view is seen at time 20.0, the window ends at 21.0.
                    // The first call after 21.0 resets it to 0.
                    m_fSkillProjectEndTime = Time.time + 1.0f;
                }
                break;
            case e_PlayingCameraView.attackReady:
                break;
            case e_PlayingCameraView.AttackIdle:
                break;
            case e_PlayingCameraView.attackShoot:
                break;
        }

        if(m_pSkillProjector != null)
        {
            if (m_pSkillProjector.gameObject.activeInHierarchy != m_bSkillActive)
            {
                m_pSkillProjector.gameObject.SetActive(m_bSkillActive);
            }

            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            pUIManager.pGamePlayUI.ActiveUI("aim_point", !m_bSkillActive);
            pUIManager.pGamePlayUI.ActiveUI("aim_round", !m_bSkillActive);

            // The window only expires while a projector exists, because this check sits inside the
            // null test.
            if(m_fSkillProjectEndTime != 0.0f)
            {
                if(m_fSkillProjectEndTime < Time.time)
                {
                    m_fSkillProjectEndTime = 0.0f;
                }
            }
        }

        return bOn || m_fSkillProjectEndTime != 0.0f;
    }

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   :
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    void MainCameraBatterView(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, bool bInverse = false)
    {
        // The angle is 360 minus CDefine.CalDegree of the two XZ points. Since cos(360−a)=cos a
        // and −sin(360−a)=sin a, the camera lands at anchor + fDistance·(cos a, sin a) on the XZ
        // plane. Example: a = 90 gives an offset of (0, 0, fDistance).
        CDefine.fTemp = 360.0f - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        // CDefine.fTemp and v3Temp are shared static scratch fields; their values are consumed
        // here before any other code that uses them runs.
        CDefine.v3Temp = Vector3.zero;

        // Without inverse the offset starts at v3Position; with inverse it starts at the target.
        // The height always comes from v3Position.y.
        if (bInverse == false)
        {
            CDefine.v3Temp.x = fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.x;
            CDefine.v3Temp.z = -fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.z;
        }
        else
        {
            CDefine.v3Temp.x = fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3TargetPosition.x;
            CDefine.v3Temp.z = -fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3TargetPosition.z;
        }
        CDefine.v3Temp.y = v3Position.y;

        // Position snaps at once, while rotation slerps toward the target by fSlerp.
        CameraPosition(E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval);
        CameraLookRotation(E_CAMERA.CAMERA_MAIN, v3TargetPosition, fSlerp);
    }

    /// <summary>
    /// Same placement as MainCameraBatterView, but the position is also eased by fSlerp; the boss
    /// sequence uses this for smooth camera moves.
    /// </summary>
    void MainCameraBatterViewLerpPosition(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, bool bInverse = false)
    {
        CDefine.fTemp = 360.0f - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        CDefine.v3Temp = Vector3.zero;

        if (bInverse == false)
        {
            CDefine.v3Temp.x = fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.x;
            CDefine.v3Temp.z = -fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.z;
        }
        else
        {
            CDefine.v3Temp.x = fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3TargetPosition.x;
            CDefine.v3Temp.z = -fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3TargetPosition.z;
        }
        CDefine.v3Temp.y = v3Position.y;

        CameraLerpPosition(E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval, fSlerp);
        CameraLookRotation(E_CAMERA.CAMERA_MAIN, v3TargetPosition, fSlerp);
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 디폴트 방식 카메라가 플레이어 오브젝트 뒤쪽
    //Argument  : Vector3 v3Position        - 
    //          : Vector3 v3TargetPosition  - 
    //Return    :
    //-------------------------------------------------------------------------
    void MainCameraBatterView(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, float fYBuffer)
    {
        // The target height is clamped to at least 1.5 before the angle is taken, so the camera
        // never aims below that height.
        if(v3TargetPosition.y <= 1.5f) v3TargetPosition.y = 1.5f;

        CDefine.fTemp = 360.0f - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        CDefine.v3Temp = Vector3.zero;

        CDefine.v3Temp.x = fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.x;
        CDefine.v3Temp.z = -fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3Position.z;

        // fYBuffer raises the camera above the anchor height.
        CDefine.v3Temp.y = v3Position.y + fYBuffer;

        CameraPosition(E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval);
        // Looks from the computed position rather than the transform's current one; they match
        // because CameraPosition has just placed the camera there.
        CameraLookRotation(E_CAMERA.CAMERA_MAIN, v3TargetPosition, CDefine.v3Temp, fSlerp);
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 도감에서 사용하는 카메라 배치
    //Argument  : Vector3 v3Position        - 
    //          : Vector3 v3Rotation        - 
    //Return    :
    //-------------------------------------------------------------------------
    public void MainCameraBatterView(Vector3 v3Position, Vector3 v3Rotation)
    {
        // Resets to the default pose first, so the given position and Euler rotation apply from a
        // known state.
        ResetCamera(E_CAMERA.CAMERA_MAIN);

        CameraPosition(E_CAMERA.CAMERA_MAIN, v3Position);
        CameraRotation(E_CAMERA.CAMERA_MAIN, v3Rotation);
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 화면 전환시 카메라 세팅
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void SetCamera(Camera main, Camera sub, Camera ui)
    {
        // A null main or sub camera leaves the previous reference and default pose untouched. The
        // UI camera reference is replaced even with null, but its old transform is then kept.
        if (main != null)
        {
            m_camMain = main;
            m_transMain = m_camMain.transform;

            // These snapshots are the defaults that ResetCamera and SetDefaultFov restore.
            m_v3MainCameraPosition = m_transMain.position;
            m_qMainCameraAngle = m_transMain.rotation;

            m_fMainCameraNear = m_camMain.nearClipPlane;
            m_fMainCameraFar = m_camMain.farClipPlane;
            m_fMainCameraFov = m_camMain.fieldOfView;
        }

        if (sub != null)
        {
            m_camSub = sub;
            m_transSub = m_camSub.transform;

            m_v3SubCameraPosition = m_transSub.position;
            m_qSubCameraAngle = m_transSub.rotation;
        }

        // Assigned before the null test, unlike the main and sub cameras.
        m_camUI = ui;
        if (ui != null)
        {
            m_transUI = m_camUI.transform;
        }
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   :
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void ResetCamera(E_CAMERA eCamera)
    {
        // The UI camera has no stored pose and is left alone.
        if (eCamera == E_CAMERA.CAMERA_MAIN)
        {
            m_transMain.position = m_v3MainCameraPosition;
            m_transMain.rotation = m_qMainCameraAngle;
        }
        else if (eCamera == E_CAMERA.CAMERA_SUB)
        {
            m_transSub.position = m_v3SubCameraPosition;
            m_transSub.rotation = m_qSubCameraAngle;
        }
    }

    public void CameraLerpPosition(E_CAMERA eCamera, Vector3 v3Position,float fSlerp)
    {
        // Vector3.Lerp clamps the factor to 0..1. Called each frame with a fixed factor, it closes
        // that fraction of the remaining gap, so the camera eases in without overshooting.
        GetCameraTrans(eCamera).position = Vector3.Lerp(GetCameraTrans(eCamera).position, v3Position, fSlerp);
    }

    public void CameraLerpRotation(E_CAMERA eCamera, Vector3 v3Rotation, float fSlerp)
    {
        // Lerps each Euler component numerically, so moving from 350 to 10 degrees passes through
        // 180 instead of crossing 0.
        GetCameraTrans(eCamera).eulerAngles = Vector3.Lerp(GetCameraTrans(eCamera).eulerAngles, v3Rotation, fSlerp);
    }

    public void CameraPosition(E_CAMERA eCamera, Vector3 v3Position)
    {
        GetCameraTrans(eCamera).position = v3Position;
    }

    public void CameraRotation(E_CAMERA eCamera, Vector3 v3Rotation)
    {
        // Only the main and sub cameras are handled; the UI camera is ignored.
        if (eCamera == E_CAMERA.CAMERA_MAIN)
        {
            m_transMain.eulerAngles = v3Rotation;
        }
        else if (eCamera == E_CAMERA.CAMERA_SUB)
        {
            m_transSub.eulerAngles = v3Rotation;
        }
    }

    public void CameraLookRotation(E_CAMERA eCamera, Vector3 v3TargetPosition, float fSlerp)
    {
        // Uses the transform's current position as the eye point.
        CameraLookRotation(eCamera, v3TargetPosition, GetCameraTrans(eCamera).position, fSlerp);
    }

    public void CameraLookRotation(E_CAMERA eCamera, Vector3 v3TargetPosition, Vector3 v3Position, float fSlerp)
    {
        // Quaternion.Slerp clamps the factor to 0..1, so a factor of 1 or more snaps straight to
        // the look direction.
        Quaternion v3TargetRotation = Quaternion.LookRotation(v3TargetPosition - v3Position);

        GetCameraTrans(eCamera).rotation = Quaternion.Slerp(GetCameraTrans(eCamera).rotation, v3TargetRotation, fSlerp);
    }

    public void CameraRotateAround(E_CAMERA eCamera, Vector3 v3TargetPosition, float fDegree)
    {
        // Orbits around the world up axis through the target point, changing both the position and
        // the rotation.
        GetCameraTrans(eCamera).RotateAround(v3TargetPosition, Vector3.up, fDegree);
    }

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   :
    //Argument  : E_CAMERA eCamera  - 
    //Return    : Camera            - 
    //-------------------------------------------------------------------------
    public Camera GetCamera(E_CAMERA eCamera)
    {
        // Any value other than main or sub returns the UI camera.
        if (eCamera == E_CAMERA.CAMERA_MAIN)
        {
            return m_camMain;
        }
        else if (eCamera == E_CAMERA.CAMERA_SUB)
        {
            return m_camSub;
        }

        return m_camUI;
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   :
    //Argument  : E_CAMERA eCamera  - 
    //Return    : Transform         - 
    //-------------------------------------------------------------------------
    public Transform GetCameraTrans(E_CAMERA eCamera)
    {
        if (eCamera == E_CAMERA.CAMERA_MAIN)
        {
            return m_transMain;
        }
        else if (eCamera == E_CAMERA.CAMERA_SUB)
        {
            return m_transSub;
        }

        return m_transUI;
    }

    public void CameraOn(E_CAMERA eCamera, bool bOn)
    {
        // Toggles the camera's whole GameObject, not just the Camera component.
        GetCamera(eCamera).gameObject.gameObject.SetActive(bOn);
    }

    public bool bSubCameraOff
    {
        get { return m_bSubCameraOff; }
        set { m_bSubCameraOff = value; }
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 상하로 흔들림
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void StartUpDownShake(float fTime)
    {
        // The decay time is fTime plus the gap between Time.fixedTime and Time.time at the start,
        // because UpDownShake measures elapsed time as fixedTime minus this Time.time stamp. The
        // shake ends once fixedTime has advanced by fTime. Example: fTime 0.5, time 10.02 and
        // fixedTime 10.00 give decay 0.48, so the shake stops when fixedTime reaches 10.5.
        m_fStartTime = Time.time;
        m_fUpDownDecayTime = fTime * 1.0f + Time.fixedTime - m_fStartTime;
        // Both shakes share m_fStartTime, so starting one restarts the clock of a shake already
        // running.
        m_bUpDown = true;
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 좌우로 흔듬
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void StartLeftRightShake(float fTime)
    {
        // Same timing rule as StartUpDownShake, applied to the horizontal shake.
        m_fStartTime = Time.time;
        m_fLeftRightDecayTime = fTime * 1.0f + Time.fixedTime - m_fStartTime;
        m_bLeftRight = true;
    }

    /// <summary>
    /// New values take effect on the next frame of a shake already running.
    /// </summary>
    public void SetShakeOption(float fAmp, float fFreq)
    {
        m_fAmp = fAmp;
        m_fFreq = fFreq;
    }

    public void SetDefaultFov()
    {
        // Restores the field of view and clip planes captured by SetCamera.
        GetCamera(E_CAMERA.CAMERA_MAIN).fieldOfView = m_fMainCameraFov;
        GetCamera(E_CAMERA.CAMERA_MAIN).nearClipPlane = m_fMainCameraNear;
        GetCamera(E_CAMERA.CAMERA_MAIN).farClipPlane = m_fMainCameraFar;
    }

    public void TestCameraController(int nMode)
    {
        // Modes 0 and 1 set mirrored fixed poses with a narrow 8.2-degree field of view; mode 2
        // restores the defaults; other values do nothing. The field of view is set on Camera.main,
        // the camera tagged MainCamera, which may not be the managed main camera.
        switch (nMode)
        {
            case 0:
                {
                    Camera.main.fieldOfView = 8.2f;
                    GetCameraTrans(E_CAMERA.CAMERA_MAIN).position = new Vector3(-2.12f, 2.59f, -35.5f);
                    GetCameraTrans(E_CAMERA.CAMERA_MAIN).eulerAngles = new Vector3(3.78f, 4.64f, 0.0f);
                }
                break;
            case 1:
                {
                    Camera.main.fieldOfView = 8.2f;
                    GetCameraTrans(E_CAMERA.CAMERA_MAIN).position = new Vector3(2.12f, 2.59f, -35.5f);
                    GetCameraTrans(E_CAMERA.CAMERA_MAIN).eulerAngles = new Vector3(3.78f, -4.64f, 0.0f);
                }
                break;
            case 2:
                {
                    ResetCamera(E_CAMERA.CAMERA_MAIN);
                    SetDefaultFov();
                }
                break;
        }
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 상하로 흔들림
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void UpDownShake()
    {
        // The vertical offset is sin(2π·freq·t + phase)·amp, scaled down linearly to 0 as t
        // reaches the decay time. Example: amp 0.1, freq 20 and t = 0.0125 give sin(π/2) = 1, so
        // the offset is 0.1·(decay − 0.0125)/decay.
        CDefine.fTemp = Time.fixedTime - m_fStartTime;

        if (CDefine.fTemp < m_fUpDownDecayTime)
        {
            CDefine.v3Temp = GetCameraTrans(E_CAMERA.CAMERA_MAIN).localPosition;
            // Removes last frame's offset before adding the new one, so the displacement never
            // builds up.
            CDefine.v3Temp -= m_v3OffSet;
            m_v3OffSet.y = Mathf.Sin(Mathf.PI * 2.0f * (CDefine.fTemp * m_fFreq) + m_fPhase) * m_fAmp * (m_fUpDownDecayTime - CDefine.fTemp) / m_fUpDownDecayTime;
            CDefine.v3Temp += m_v3OffSet;

            GetCameraTrans(E_CAMERA.CAMERA_MAIN).localPosition = CDefine.v3Temp;
        }
        else
        {
            // Once the time is up, the shake flag and the stored offset are cleared.
            m_bUpDown = false;
            m_v3OffSet = Vector3.zero;
        }
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 좌우로 흔들림
    //Argument  :
    //Return    :
    //-------------------------------------------------------------------------
    public void LeftRightShake()
    {
        // Same envelope as UpDownShake, applied to the local x axis.
        CDefine.fTemp = Time.fixedTime - m_fStartTime;

        if (CDefine.fTemp < m_fLeftRightDecayTime)
        {
            CDefine.v3Temp = GetCameraTrans(E_CAMERA.CAMERA_MAIN).localPosition;
            CDefine.v3Temp -= m_v3OffSet;
            m_v3OffSet.x = Mathf.Sin(Mathf.PI * 2.0f * (CDefine.fTemp * m_fFreq) + m_fPhase) * m_fAmp * (m_fLeftRightDecayTime - CDefine.fTemp) / m_fLeftRightDecayTime;
            CDefine.v3Temp += m_v3OffSet;

            GetCameraTrans(E_CAMERA.CAMERA_MAIN).localPosition = CDefine.v3Temp;
        }
        else
        {
            m_v3OffSet = Vector3.zero;
            m_bLeftRight = false;
        }
    }

    //-------------------------------------------------------------------------
    //Method    :
    //Summary   : 카메라 모션 플레이
    //Argument  : string strMotion  - 
    //Return    :
    //-------------------------------------------------------------------------
    public void AnimationPlay(string strMotion)
    {
        // Needs an Animation component on the main camera object or a child; it is looked up on
        // every call.
        Animation pAnimation = m_camMain.gameObject.GetComponentInChildren<Animation>();
        pAnimation.Play(strMotion);
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   : 카메라 모션 스톱
    //Argument  : string strMotion  - 
    //Return    :
    //-------------------------------------------------------------------------
    public void AnimationStop(string strMotion)
    {
        Animation pAnimation = m_camMain.gameObject.GetComponentInChildren<Animation>();
        pAnimation.Stop(strMotion);
    }

    //-------------------------------------------------------------------------
    //Method    : 
    //Summary   :
    //Argument  : string strMotion          - 
    //Return    : bool                      - 
    //-------------------------------------------------------------------------
    public bool AnimaitonIsPlaying(string strMotion)
    {
        Animation pAnimation = m_camMain.gameObject.GetComponentInChildren<Animation>();
        return pAnimation.IsPlaying(strMotion);
    }

    public void Convert3Dto2D(Vector3 v3Source, ref Vector3 v3Result)
    {
        // Correction values are computed only on the first call and reused, so later changes to
        // the screen size are not picked up.
        if (!m_bCalcScreenRate)
        {
            m_bCalcScreenRate = true;

            //비율을 다시 계산하는 이유는 와이드 계열의 폰의 경우와 와이드계열이 아닌폰에서
            //값 차의 오차가 발생하므로 이 부분을 보정하기 위함이다.
            float fCheckScreenRate = CDefine.v2Resolution.y / CDefine.v2Resolution.x;
            float fCheckScreenDevice = (float)Screen.height / (float)Screen.width;

            // A design ratio below the device ratio means a taller device. The correction is half
            // the design height times the unused fraction, and m_fWide stays 0.
            if (fCheckScreenRate < fCheckScreenDevice)
            {
                float fApple = fCheckScreenRate / fCheckScreenDevice;
                fApple = 1.0f - fApple;

                m_fCalcScreenRate = CDefine.v2ResolutionHalf.y * fApple;
            }
            else if (fCheckScreenRate > fCheckScreenDevice)
            {
                // A wider device uses the inverse ratio. Example: a 1280x720 design on a 2436x1125
                // screen gives ratios 0.5625 and 0.4618, so fApple = 1 − 0.4618/0.5625 ≈ 0.179.
                float fApple = fCheckScreenDevice / fCheckScreenRate;
                fApple = 1.0f - fApple;

                // With a design half width of 640, that example gives a rate of 640 · 0.179 ≈
                // 114.6.
                m_fCalcScreenRate = CDefine.v2ResolutionHalf.x * fApple;

                // Extra width in design units. Example: 2436 / (1125 / 720) − 1280 = 1559.04 −
                // 1280 ≈ 279.
                m_fWide = ((float)Screen.width / ((float)Screen.height / CDefine.v2Resolution.y)) - CDefine.v2Resolution.x; 
            }
        }

        // Screen-space pixels from the managed main camera, not Camera.main.
        CDefine.v3Temp = m_camMain.WorldToScreenPoint(v3Source);

        // Maps the screen fraction from CDefine.CalPercent onto a design width widened by m_fWide,
        // then shifts it so the screen centre is 0. The y axis uses the plain design height.
        v3Result.x = (CDefine.v2Resolution.x + m_fWide) * CDefine.CalPercent((float)Screen.width, CDefine.v3Temp.x) -
                     (CDefine.v2ResolutionHalf.x + m_fWide * 0.5f);
        v3Result.y = CDefine.v2Resolution.y * CDefine.CalPercent((float)Screen.height, CDefine.v3Temp.y) - CDefine.v2ResolutionHalf.y;
    }

    public float GetCalcScreenRate()
    {
        return m_fCalcScreenRate;
    }

    #region BossAppear
    /// <summary>
    /// Marks the first frame of a sequence; 0 means setup has not run yet.
    /// </summary>
    private float m_fStartTimeBossAppear = 0.0f;
    /// <summary>
    /// Current step index into m_dicBossApperTable.
    /// </summary>
    private int m_iProgressBossAppear = 0;
    /// <summary>
    /// Set when the sequence hides the UI; together with m_bActiveAllBossAppear it lets the default
    /// case restore the UI once.
    /// </summary>
    private bool m_bHideAllBossAppear = false;
    private bool m_bActiveAllBossAppear = false;
    /// <summary>
    /// Makes motions fire once per step; cleared when the step advances.
    /// </summary>
    private bool m_bMotionBossAppear = false;
    private bool m_bBossComment = false;
    /// <summary>
    /// Arms a sequence for the unit's card index. It stores the unit index, loads the scene row,
    /// starts at iStartTable and clears every per-sequence flag. A unit without a scene row changes
    /// nothing.
    /// </summary>
    public void SelectBossApeear(CUnit pUnit)
    {
        if (m_dicBossApper.ContainsKey(pUnit.sCardInfo.iIndex))
        {
            m_iBossIndex = pUnit.iIndex;
            m_sBossApper = m_dicBossApper[pUnit.sCardInfo.iIndex];
            m_iProgressBossAppear = m_sBossApper.iStartTable;
            m_fStartTimeBossAppear = 0.0f;
            m_bHideAllBossAppear = false;
            m_bActiveAllBossAppear = false;
            m_bMotionBossAppear = false;
            m_bBossComment = false;
        }
    }

    /// <summary>
    /// Returns a default row with iIndex 0 when the key is missing. Callers treat iIndex 0 as no
    /// entrance, so a row actually indexed 0 behaves the same way.
    /// </summary>
    public CCameraManager.stBossApper GetBossAppear(int iIndex)
    {
        if(m_dicBossApper.ContainsKey(iIndex))
        {
            return m_dicBossApper[iIndex];
        }
        
        return new CCameraManager.stBossApper();
    }

    public void SetPlayingCameraView(CCameraManager.e_PlayingCameraView view)
    {
        m_ePlayingCameraView = view;
    }

    public CCameraManager.e_PlayingCameraView GetPlayingCameraView()
    {
        return m_ePlayingCameraView;
    }

    /// <summary>
    /// Linear scan over the done list.
    /// </summary>
    public bool GetBossAppearDone(int iIndex)
    {
        for (int i = 0; i < m_lstBossApearDone.Count; i++)
        {
            if (m_lstBossApearDone[i] == iIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds without checking for duplicates; CreateBossAppear checks GetBossAppearDone first.
    /// </summary>
    public void AddBossAppearDone(int iIndex)
    {
        m_lstBossApearDone.Add(iIndex);
    }

    public bool GetCameraMovement()
    {
        return pSoldierCamera.GetCameraMovement();
    }

    /// <summary>
    /// Holds unit indices (iIndex), unlike the card indices used as dictionary keys and in the done
    /// list.
    /// </summary>
    Queue<int> m_queueReserveBossApear = new Queue<int>();
    /// <summary>
    /// Processes at most one queued unit every 0.1 seconds. An entrance starts only for a
    /// boss-grade unit whose card has a scene row and has not been seen before.
    /// </summary>
    private void CreateBossAppear()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // Example: a fight UI starting at 30.0 lets the queue be processed from 29.5 on.
        if (Time.time < pUIManager.fFightUIStartTime - 0.5f)
        {
            return;
        }
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = null;
        // The timestamp updates even when the queue is empty. Example: a check at 5.00 allows the
        // next dequeue after 5.10.
        if (m_fReserveCreateMonster + 0.1f < Time.time)
        {
            m_fReserveCreateMonster = Time.time;
            if(m_queueReserveBossApear.Count == 0)
            {
                return;
            }
            int iIndex = m_queueReserveBossApear.Dequeue();
            pUnit = pUnitManager.GetUnit(iIndex);
            // A missing, dead or dying unit is dropped from the queue and not queued again.
            if (pUnit == null)
            {
                return;
            }

            if (pUnit.pUnitInfo.bDied == true)
            {
                return;
            }

            if(pUnit.pUnitInfo.bDieEvent == true)
            {
                return;
            }

            bool bBossApper = false;
            
            CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
            CCameraManager.stBossApper boosApper = GetBossAppear(pUnit.sCardInfo.iIndex);
            bool bDone = GetBossAppearDone(pUnit.sCardInfo.iIndex);
            // The card is marked done on first sight, whether or not it gets an entrance, so each
            // card index is considered only once.
            if (!bDone)
            {
            	AddBossAppearDone(pUnit.sCardInfo.iIndex);
            }
            if(boosApper.iIndex != 0 && !bDone)
            {
                bBossApper = true;
            }

            // Gold, exp and illusion maps update the gold HP display for every dequeued unit, boss
            // or not.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold ||
                pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp)
            {
                pUIManager.UpdateGoldHP(pUnit);
            }
            else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
            {
                pUIManager.UpdateGoldHP(pUnit);
            }

            // Boss and boss_hp grades update the boss HP bar; only these grades can start an
            // entrance.
            if (pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss ||
                pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
            {
                pUIManager.UpdateBossHP(pUnit);

                if (bBossApper)
                {
                    // Units with card index 0 are frozen: idle animation, zero speed and no
                    // direction.
                    for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                    {
                        if (pUnitManager.lstUnit[i].sCardInfo.iIndex == 0)
                        {
                            pUnitManager.lstUnit[i].SetAnimState((int)CAnimatorController.e_State.Idle);
                            pUnitManager.lstUnit[i].pMove.fSpeed = 0.0f;
                            pUnitManager.lstUnit[i].pMove.v2Direction = Vector3.zero;
                        }
                    }

                    SelectBossApeear(pUnit);

                    // fDelayTime from the scene row is handed to CState together with the state
                    // change.
                    CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR);
                    CSingleton<CState>.Instance.AddEventStateChangeTime(boosApper.fDelayTime);

                    if (bBossApper)
                    {
                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                        // The boss turns toward the user through a trigger, with 0.5 as its second
                        // time argument.
                        pTriggerManager.CreateTrigger(new CTriggerTargetRotation(Time.time, 0.5f, pUnit.iIndex, pUnitManager.GetUserUnit().iIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues only units whose card index has a scene row with a non-zero index. Duplicates are not
    /// filtered here, but the done list prevents a second entrance.
    /// </summary>
    public void AddReserveBossAppear(CUnit pUnit)
    {
        if(GetBossAppear(pUnit.sCardInfo.iIndex).iIndex == 0)
        {
            return;
        }
        m_queueReserveBossApear.Enqueue(pUnit.iIndex);
    }
    #endregion

    #region CameraManagerVar

    //Camera
    private float m_fCameraViewStartTime = 0.0f;
    /// <summary>
    /// Camera references set by SetCamera; the transforms below are cached from them.
    /// </summary>
    private Camera m_camMain = null;
    private Camera m_camSub = null;
    private Camera m_camUI = null;

    private Transform m_transMain = null;
    private Transform m_transSub = null;
    private Transform m_transUI = null;

    private float m_fMainCameraFov = 0.0f;
    private float m_fMainCameraNear = 0.0f;
    private float m_fMainCameraFar = 0.0f;

    /// <summary>
    /// Shake lengths computed by the start methods, in the shifted time base explained in
    /// StartUpDownShake.
    /// </summary>
    private float m_fUpDownDecayTime = 0.0f;
    private float m_fLeftRightDecayTime = 0.0f;

    //shake
    private float m_fStartTime = 0.0f;
    /// <summary>
    /// Phase term inside both shake sines.
    /// </summary>
    private float m_fPhase = 0.0f;
    private bool m_bUpDown = false;
    private bool m_bLeftRight = false;

    #endregion

    #region CameraManagerProperty
    public float fCameraViewStartTime
    {
        get
        {
            return m_fCameraViewStartTime;
        }
        set
        {
            m_fCameraViewStartTime = value;
        }
    }

    public Camera camMain
    {
        get
        {
            return m_camMain;
        }
        set
        {
            m_camMain = value;
        }
    }

    /// <summary>
    /// Replacing this changes the pose that ResetCamera restores.
    /// </summary>
    public Vector3 v3MainCameraPosition
    {
        get
        {
            return m_v3MainCameraPosition;
        }
        set
        {
            m_v3MainCameraPosition = value;
        }
    }

    public Quaternion qMainCameraAngle
    {
        get
        {
            return m_qMainCameraAngle;
        }
        set
        {
            m_qMainCameraAngle = value;
        }
    }

    #endregion

    /// <summary>
    /// One boss-scene row: the step range to play, the delay handed to CState when the sequence
    /// starts, whether the user moves to a fixed spot, and the comment code shown at the end.
    /// </summary>
    public struct stBossApper
    {
        public int iIndex;
        public int iMonsterIndex;
        public string strName;
        public float fDelayTime;
        /// <summary>
        /// First and last step indices. UpdateEventState starts at iStartTable and ends the
        /// sequence once the step index reaches iEndTable.
        /// </summary>
        public int iStartTable;
        public int iEndTable;
        public bool bCharacterPos;
        public int iCommentCode;
    }

    /// <summary>
    /// One camera step: its length, the motions it starts, and how the camera is placed relative to
    /// the start and end anchors.
    /// </summary>
    public struct stBossApperTable
    {
        public int iIndex;
        public float fDuration;
        /// <summary>
        /// For both motions, -1 means no motion and no sound for that side.
        /// </summary>
        public int iUserMotion;
        public int iBossMotion;

        /// <summary>
        /// Distance, targets, offsets and speed feed MainCameraBatterViewLerpPosition each frame of
        /// the step.
        /// </summary>
        public float fCameraDistance;
        public string strStartTarget;
        public Vector3 v3StartPosition;

        public string strEndTarget;
        public Vector3 v3EndPosition;
        public float fCameraSpeed;

        /// <summary>
        /// bInverse anchors the camera offset at the end point instead of the start; bSkip lets a
        /// touch end the sequence during this step.
        /// </summary>
        public bool bInverse;
        public bool bSkip;
    }
}
