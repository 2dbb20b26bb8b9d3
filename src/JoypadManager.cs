/*
 * Lets a gamepad drive the button UI: every frame Update polls joystick names, buttons and axes,
 * turns a fresh stick push into a directional search, and turns a press and release of button 0
 * into a click on the selected button. InputJoyPadUpdateTry, after a delay, calls
 * InputJoyPadUpdateDone, which rebuilds m_lstInputJoyPad from the CUI button table.
 * InputJoyPadSearch and InputJoyPadSearchPrev pick a name into m_strCurrentInputJoyPad.
 * InputJoyPadSelect then moves a pointer prefab onto that button, nudges any enclosing scroll
 * view, and records the choice in m_lstInputJoyPadSave for the next refresh. SetUI must be called
 * before Update handles button 1 or the mode changes, because m_CUI is used unchecked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using ClientDefine;

public class JoypadManager : MonoBehaviour
{
    /// <summary>
    /// One remembered selection: the scene, the name of the nearest "UI Root (2D)" or "(Clone)"
    /// ancestor without a UIDragScrollView (found in InputJoyPadSelect), and the selected button
    /// name. InputJoyPadSearchPrev matches entries on strScene alone.
    /// </summary>
    public class cInputJoyPadSave
    {
        public string strScene = string.Empty;
        public string strUI = string.Empty;
        public string strSelectUI = string.Empty;
    }

    /// <summary>
    /// Kind of refresh request. InputJoyPadUpdateTry lets a refresh through in the gameplay scene
    /// only for add together with one of four popup names.
    /// </summary>
    public enum e_TryType
    {
        init = 0
        ,
        add
        ,
        remove
    }

    /// <summary>
    /// Gate for every entry point below; each returns early while it is false.
    /// </summary>
    private bool m_bUseInputJoypadMode = false;
    /// <summary>
    /// Time.time until which new refresh requests are dropped outside the main scene; 0 means no
    /// window has been set yet.
    /// </summary>
    private float m_fInputJoyPadUpdate = 0.0f;
    /// <summary>
    /// Name of the selected button. Empty means nothing is selected, and InputJoyPadSearch then
    /// makes a first selection instead of moving.
    /// </summary>
    private string m_strCurrentInputJoyPad = string.Empty;
    /// <summary>
    /// Selection captured when button 0 goes down. InputJoyPadClick fires only if the selection is
    /// unchanged at release, so moving the stick while holding the button cancels the click.
    /// </summary>
    private string m_strKeydownInputJoyPad = string.Empty;
    /// <summary>
    /// Candidates for navigation and clicks. Lookups go by GameObject name, so when two buttons
    /// share a name the first in the list wins.
    /// </summary>
    private List<UIButtonMessage> m_lstInputJoyPad = new List<UIButtonMessage>();
    /// <summary>
    /// One entry per scene and panel-name pair, updated in place by InputJoyPadSelect.
    /// </summary>
    private List<cInputJoyPadSave> m_lstInputJoyPadSave = new List<cInputJoyPadSave>();
    private CUI m_CUI = null;
    /// <summary>
    /// Quantized stick value from the last frame. Navigation fires only on the change from zero to
    /// non-zero, so holding the stick moves one step.
    /// </summary>
    private Vector2 m_v2PrevAxis = Vector2.zero;

    public void Init()
    {

    }

    /// <summary>
    /// Stores the CUI used for every UI lookup, popup check and pointer placement in this class.
    /// </summary>
    public void SetUI(CUI pUI)
    {
        m_CUI = pUI;
    }

    void Awake()
    {
        // Keeps the manager and its saved selections alive across scene loads.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
    }

    /// <summary>
    /// Per-frame polling. Button handlers run before stick handling, and each Input call reads the
    /// current frame's state.
    /// </summary>
    void Update()
    {
        // The mode is on while any slot in the name list holds a pad.
        // An empty name counts as no pad there.
        bool bAnyJoypad = false;
        for( int i = 0; i < Input.GetJoystickNames().Length; ++i )
        {
            if( string.IsNullOrEmpty(Input.GetJoystickNames()[i]) == false )
                bAnyJoypad = true;
        }
        // The mode is only updated when the name array is non-empty, so an empty array leaves it
        // at its last value.
        if( Input.GetJoystickNames().Length > 0 )
            SetUseInputJoypadMode(bAnyJoypad);

        // The key-down snapshot pairs with the key-up check below to make a click.
        if( Input.GetKeyDown("joystick button 0") )
        {
            m_strKeydownInputJoyPad = m_strCurrentInputJoyPad;
        }

        if( Input.GetKeyUp("joystick button 0") )
        {
            InputJoyPadClick();
        }

        // Button 1 acts as a back key. It is ignored while popup_set_empty is open; otherwise
        // every singleton UI that currently exists gets its escape call, so several can run in the
        // same frame.
        if( Input.GetKeyUp("joystick button 1") )
        {
            if( m_CUI.IsExistPopUIName("popup_set_empty(Clone)") )
                return;
            if( CSingletonMono<CCharacterUI>.Instance != null )
                CSingletonMono<CCharacterUI>.Instance.EscProcess();
            if( CSingletonMono<CMainUI>.Instance != null )
                CSingletonMono<CMainUI>.Instance.EscProcess();
            if( CSingletonMono<CChildResultUI>.Instance != null )
                CSingletonMono<CChildResultUI>.Instance.Escape();
            if( CSingletonMono<CTitleUI>.Instance != null )
                CSingletonMono<CTitleUI>.Instance.EscProcess();
        }

        // Buttons 6, 4 and 9 only reach the gameplay UI; with no CGamePlayUI instance they do
        // nothing.
        if( Input.GetKeyUp("joystick button 6") )
        {
            if( CSingletonMono<CGamePlayUI>.Instance != null )
                CSingletonMono<CGamePlayUI>.Instance.OpenStop();
        }

        if( Input.GetKeyUp("joystick button 4") )
        {
            if( CSingletonMono<CGamePlayUI>.Instance != null )
                CSingletonMono<CGamePlayUI>.Instance.EH_btn_Pause();
        }

        if( Input.GetKeyUp("joystick button 9") )
        {
            if( CSingletonMono<CGamePlayUI>.Instance != null )
                CSingletonMono<CGamePlayUI>.Instance.EH_btn_ScreenShot();
        }

        Vector2 v2Axis = new Vector2();
        // Floors each axis to 0.1 steps as a dead zone. For example, 0.37 gives floor(3.7)/10 =
        // 0.3 and 0.05 gives 0, but -0.05 gives floor(-0.5)/10 = -0.1, so small negative readings
        // still count as movement.
        v2Axis.x = Mathf.Floor(Input.GetAxis("X axis") * 10.0f) / 10.0f;
        v2Axis.y = Mathf.Floor(Input.GetAxis("Y axis") * 10.0f) / 10.0f;
        // Falls back to the 5th and 6th axes, sign-flipped, only while the primary stick reads
        // exactly zero.
        if( v2Axis == Vector2.zero )
        {
            v2Axis.x = Mathf.Floor(Input.GetAxis("5th axis") * 10.0f) / 10.0f * -1.0f;
            v2Axis.y = Mathf.Floor(Input.GetAxis("6th axis") * 10.0f) / 10.0f * -1.0f;
        }

        // Horizontal movement takes priority. A diagonal such as (0.3, 0.5) searches Left or Right
        // only, and positive y maps to Top.
        if( m_v2PrevAxis == Vector2.zero && v2Axis != Vector2.zero )
        {
            if( v2Axis.x < 0.0f )
                InputJoyPadSearch(UIWidget.Pivot.Left);
            else if( v2Axis.x > 0.0f )
                InputJoyPadSearch(UIWidget.Pivot.Right);
            else if( v2Axis.y > 0.0f )
                InputJoyPadSearch(UIWidget.Pivot.Top);
            else if( v2Axis.y < 0.0f )
                InputJoyPadSearch(UIWidget.Pivot.Bottom);
        }
        m_v2PrevAxis = v2Axis;
    }

    /// <summary>
    /// Acts only on a change of value. Turning the mode on schedules a refresh 0.1 s later; turning
    /// it off removes the pointer prefab.
    /// </summary>
    public void SetUseInputJoypadMode(bool bValue)
    {
        if (m_bUseInputJoypadMode != bValue)
        {
            m_bUseInputJoypadMode = bValue;

            // The enumerator comes from CSingletonMono<JoypadManager>.newInstance but is run by
            // this component's StartCoroutine.
            if (bValue)
                StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init));
            else
                m_CUI.RemoveDynamicUI("demong_joypad_point(Clone)", true);
        }
    }

    public bool GetUseInputJoypadMode()
    {
        return m_bUseInputJoypadMode;
    }

    /// <summary>
    /// Narrows the candidates to the single OnClick button registered for strUI. It then restores a
    /// saved selection for the scene, or else makes a first selection from that one button.
    /// </summary>
    public void InputJoyPadOne(e_TryType eTryType, string strUI = "")
    {
        if (GetUseInputJoypadMode() == false)
            return;
        m_strCurrentInputJoyPad = string.Empty;
        m_lstInputJoyPad.Clear();

        // Whatever GetUIButtonMessage returns is added as is; a null entry is later skipped by
        // every loop over the list.
        m_lstInputJoyPad.Add(m_CUI.GetUIButtonMessage(strUI, UIButtonMessage.Trigger.OnClick));
        if (InputJoyPadSearchPrev(m_CUI.strThisScene) == false)
        {
            InputJoyPadSearch(UIWidget.Pivot.Center, strUI);
        }
    }

    /// <summary>
    /// Filters a refresh request, throttles it, waits fDelay, then rebuilds candidates through
    /// InputJoyPadUpdateDone.
    /// </summary>
    public IEnumerator InputJoyPadUpdateTry(float fDelay, e_TryType eTryType, string strUI = "")
    {
        if (GetUseInputJoypadMode() == false)
            yield break;

        // Requests raised for these UI names, including the pointer prefab itself, never trigger a
        // refresh.
        if (strUI.Contains("comment_set"))
            yield break;

        if (strUI.Contains("demong_joypad_point"))
            yield break;

        if( strUI.Contains("popup_Tutorial") )
            yield break;

        if( strUI.Contains("popup_kamcord_Panel") )
            yield break;

        if (m_CUI.strThisScene == CDefine.strSceneGamePlay)
        {
            // The condition passes (and cancels) every request except add together with one of the
            // four listed popups. So in gameplay the pointer is removed unless one of those popups
            // is being added.
            if ((eTryType == e_TryType.add && (strUI.Contains("popup_set_reload02") || strUI.Contains("popup_ScreenShot") || strUI.Contains("popup_stop_Panel") || strUI.Contains("popup_giveup_Panel")) == false) || eTryType != e_TryType.add)
            {
                m_CUI.RemoveDynamicUI("demong_joypad_point(Clone)", true);
                yield break;
            }
        }


        // Outside the main scene, a request inside the current window is dropped. For example, a
        // request at t=5.0 with a 0.1 s delay sets the window to 5.1, so another at 5.05 is
        // ignored; in the main scene every request goes through.
        if ((m_CUI.strThisScene.Equals(CDefine.strSceneMain) == false) && (m_fInputJoyPadUpdate != 0.0f && Time.time < m_fInputJoyPadUpdate))
            yield break;

        m_fInputJoyPadUpdate = Time.time + fDelay;
        // WaitForSeconds runs on scaled time and does not finish while Time.timeScale is 0, so the
        // pause below is applied only after the wait and rebuild.
        yield return new WaitForSeconds(fDelay);

        InputJoyPadUpdateDone(strUI);

        if (m_CUI.strThisScene == CDefine.strSceneGamePlay && eTryType == e_TryType.add)
        {
            if (strUI.Contains("popup_ScreenShot") || strUI.Contains("popup_stop_Panel") || strUI.Contains("popup_giveup_Panel"))
                Time.timeScale = 0.0f;
        }
    }

    /// <summary>
    /// Rebuilds m_lstInputJoyPad. It first collects occluding colliders, then keeps each active,
    /// enabled OnClick button that no occluder covers, and finally restores or makes a selection.
    /// </summary>
    private void InputJoyPadUpdateDone(string strUI = "")
    {
        if (GetUseInputJoypadMode() == false)
            return;

        m_strCurrentInputJoyPad = string.Empty;
        m_lstInputJoyPad.Clear();

        // Layer 8 objects that have an active collider but no UIButton are treated as blockers,
        // such as panels that cover buttons beneath them.
        GameObject[] goAll = (GameObject[])FindObjectsOfType(typeof(GameObject));
        Collider box = null;
        List<Collider> lstBlockedBox = new List<Collider>();
        for (int i = 0; i < goAll.Length; ++i)
        {
            if (goAll[i].layer == 8)
            {
                if (goAll[i].GetComponent(typeof(UIButton)) != null)
                    continue;

                box = (Collider)goAll[i].GetComponent(typeof(Collider));
                if (box == null)
                    continue;

                if (goAll[i].activeInHierarchy == false)
                    continue;

                lstBlockedBox.Add(box);
            }
        }

        foreach (string key in m_CUI.dicUIButtonMessage.Keys)
        {
            // Keys containing "Kamcord_" are never offered for navigation.
            if( key.Contains("Kamcord_") == true  )
                continue;

            if( m_CUI.dicUIButtonMessage[key].ContainsKey(UIButtonMessage.Trigger.OnClick) == false )
                continue;

            if( m_CUI.dicUIButtonMessage[key][UIButtonMessage.Trigger.OnClick].gameObject.activeInHierarchy == false )
                continue;

            box = (Collider)m_CUI.dicUIButtonMessage[key][UIButtonMessage.Trigger.OnClick].GetComponent(typeof(Collider));
            if (box == null)
                continue;

            if (box.enabled == false)
                continue;

            // Builds the world-space min and max corners of the button collider from its centre
            // and half size.
            Vector3 v3Min = box.bounds.center;
            Vector3 v3Max = box.bounds.center;
            v3Min.x -= box.bounds.size.x * 0.5f;
            v3Max.x += box.bounds.size.x * 0.5f;
            v3Min.y -= box.bounds.size.y * 0.5f;
            v3Max.y += box.bounds.size.y * 0.5f;
            v3Min.z -= box.bounds.size.z * 0.5f;
            v3Max.z += box.bounds.size.z * 0.5f;

            bool bAddElement = true;
            for (int i = 0; i < lstBlockedBox.Count; ++i)
            {
                Collider tempBox = lstBlockedBox[i];
                if (tempBox == null)
                    continue;
                if (tempBox.enabled == false)
                    continue;

                Vector3 v3TempMin = tempBox.bounds.center;
                Vector3 v3TempMax = tempBox.bounds.center;
                v3TempMin.x -= tempBox.bounds.size.x * 0.5f;
                v3TempMax.x += tempBox.bounds.size.x * 0.5f;
                v3TempMin.y -= tempBox.bounds.size.y * 0.5f;
                v3TempMax.y += tempBox.bounds.size.y * 0.5f;
                v3TempMin.z -= tempBox.bounds.size.z * 0.5f;
                v3TempMax.z += tempBox.bounds.size.z * 0.5f;

                // A button is blocked when a blocker overlaps it in x and y and the button's whole
                // z range lies beyond the blocker's. For example, a button with z 1..2 behind a
                // blocker with z -1..0 passes 1 > 0 and is dropped.
                if (v3Min.x < v3TempMax.x && v3Max.x > v3TempMin.x &&
                    v3Min.y < v3TempMax.y && v3Max.y > v3TempMin.y &&
                    v3Min.z > v3TempMax.z )
                {
                    bAddElement = false;
                    break;
                }
            }
            if (bAddElement)
            {
                m_lstInputJoyPad.Add(m_CUI.dicUIButtonMessage[key][UIButtonMessage.Trigger.OnClick]);
            }
        }

        // A remembered selection for this scene wins; otherwise a first selection is made, with
        // strUI passed on for the scene overrides.
        if (InputJoyPadSearchPrev(m_CUI.strThisScene) == false)
        {
            InputJoyPadSearch(UIWidget.Pivot.Center, strUI);
        }
    }

    /// <summary>
    /// Walks the saved entries in insertion order, keeps those for strScene, and looks for a
    /// currently usable candidate named after the entry's saved button. The first hit becomes the
    /// selection and is applied with the Center pivot, so no sound plays. Returns whether anything
    /// was restored.
    /// </summary>
    private bool InputJoyPadSearchPrev(string strScene = "")
    {
        if (GetUseInputJoypadMode() == false)
            return false;

        cInputJoyPadSave sPrev = null;
        bool bFind = false;
        for (int i = 0; i < m_lstInputJoyPadSave.Count; ++i)
        {
            sPrev = m_lstInputJoyPadSave[i];
            if (sPrev == null)
                continue;

            if (sPrev.strScene == strScene)
            {
                UIButtonMessage btnMsg = null;
                for (int j = 0; j < m_lstInputJoyPad.Count; ++j)
                {
                    btnMsg = m_lstInputJoyPad[j];
                    if (btnMsg == null)
                        continue;

                    if (btnMsg.gameObject.activeInHierarchy == false)
                        continue;

                    Collider box = (Collider)btnMsg.GetComponent(typeof(Collider));
                    if (box == null)
                        continue;

                    if (box.enabled == false)
                        continue;

                    if (UICamera.currentCamera != null)
                    {
                        Vector3 v3 = UICamera.currentCamera.WorldToScreenPoint(box.bounds.center);
                        // Off-screen test shared with InputJoyPadSearch. The button is skipped
                        // when the sum of its screen point, world centre and half size falls
                        // outside 0..Screen.width or 0..Screen.height; the test only runs when
                        // UICamera.currentCamera is set.
                        if (v3.x + box.bounds.center.x + box.bounds.size.x * 0.5f < 0.0f ||
                            v3.x + box.bounds.center.x - box.bounds.size.x * 0.5f > Screen.width ||
                            v3.y + box.bounds.center.y + box.bounds.size.y * 0.5f < 0.0f ||
                            v3.y + box.bounds.center.y - box.bounds.size.y * 0.5f > Screen.height )
                            continue;
                    }
                    
                    if (btnMsg.name == sPrev.strSelectUI)
                    {
                        m_strCurrentInputJoyPad = sPrev.strSelectUI;
                        bFind = true;
                        break;
                    }
                }
            }

            if (bFind)
            {
                InputJoyPadSelect();
                break;
            }
        }

        return bFind;
    }

    /// <summary>
    /// Works on reuse-grid item names of the form "prefix: AxB", with B read as the line. Top and
    /// Bottom build the same name with B minus or plus one, and that name is returned if a
    /// candidate has it. Otherwise it returns "prefix: AxiLineValue". For example, "item: 2x5" with
    /// Bottom gives "item: 2x6", or "item: 2x0" when iLineValue is 0 and 2x6 is absent.
    /// </summary>
    private string strNextReuseItem(string strCurrent, UIWidget.Pivot pivot, int iLineValue, int iIndex)
    {
        string[] arrCurrent = strCurrent.Split(':');
        // A name without ":" or without "x" yields an empty string, which sends InputJoyPadSearch
        // to its geometric search. Non-numeric parts make int.Parse throw.
        if (arrCurrent.Length < 2)
            return string.Empty;

        string trimCurrent = arrCurrent[arrCurrent.Length - 1].Trim();
        string[] arrReuseIndexCurrent = trimCurrent.Split('x');
        if (arrReuseIndexCurrent.Length < 2)
            return string.Empty;

        int iLineCurrent = int.Parse(arrReuseIndexCurrent[arrReuseIndexCurrent.Length-1]);
        int iColumnCurrent = int.Parse(arrReuseIndexCurrent[0]);
        string strResult = string.Empty;
        if (pivot == UIWidget.Pivot.Top)
            strResult = arrCurrent[0] + ": " + arrReuseIndexCurrent[0] + "x" + (iLineCurrent - 1);
        else if (pivot == UIWidget.Pivot.Bottom)
            strResult = arrCurrent[0] + ": " + arrReuseIndexCurrent[0] + "x" + (iLineCurrent + 1);

        bool bFind = false;
        for (int i = 0; i < m_lstInputJoyPad.Count; ++i)
        {
            UIButtonMessage btnMsg = m_lstInputJoyPad[i];
            if (btnMsg == null)
                continue;

            if (btnMsg.name == strResult)
            {
                bFind = true;
                break;
            }
        }

        if (bFind)
            return strResult;

        return arrCurrent[0] + ": " + arrReuseIndexCurrent[0] + "x" + iLineValue;
    }

    /// <summary>
    /// Moves or creates the selection. With no current selection it picks a starting button.
    /// Otherwise it finds the current button, tries a reuse-grid scroll step for Top and Bottom,
    /// and falls back to choosing the nearest candidate in the pushed direction.
    /// </summary>
    private void InputJoyPadSearch(UIWidget.Pivot pivot, string strUI = "")
    {
        if (GetUseInputJoypadMode() == false)
            return;

        UIButtonMessage btnMsg = null;
        //Init
        string strResult = string.Empty;
        float fNearValue = float.MinValue;
        //Begine First Selection
        if (string.IsNullOrEmpty(m_strCurrentInputJoyPad))
        {
            // First selection: among visible candidates, the one whose collider centre has the
            // largest x + y wins, i.e. towards upper-right. For example, centres (1,2) scoring 3
            // beat (-1,0.5) scoring -0.5.
            for (int i = 0; i < m_lstInputJoyPad.Count; ++i)
            {
                btnMsg = m_lstInputJoyPad[i];
                if (btnMsg == null)
                    continue;
                if (btnMsg.gameObject.activeInHierarchy == false)
                    continue;

                Collider box = (Collider)btnMsg.GetComponent(typeof(Collider));
                if (box == null)
                    continue;
                if (box.enabled == false)
                    continue;

                if (UICamera.currentCamera != null)
                {
                    Vector3 v3 = UICamera.currentCamera.WorldToScreenPoint(box.bounds.center);
                    if (v3.x + box.bounds.center.x + box.bounds.size.x * 0.5f < 0.0f ||
                        v3.x + box.bounds.center.x - box.bounds.size.x * 0.5f > Screen.width ||
                        v3.y + box.bounds.center.y + box.bounds.size.y * 0.5f < 0.0f ||
                        v3.y + box.bounds.center.y - box.bounds.size.y * 0.5f > Screen.height )
                        continue;
                }

                Vector3 v3Center = box.bounds.center;
                float fValue = v3Center.x + v3Center.y;
                if (fNearValue < fValue)
                {
                    fNearValue = fValue;
                    strResult = btnMsg.name;
                }
            }

            m_strCurrentInputJoyPad = strResult;
            // Scene-specific starting buttons replace the geometric pick, but only when the
            // request came for the "UI Root (2D)" root.
            if (m_CUI.strThisScene == CDefine.strSceneMain && strUI == "UI Root (2D)")
                m_strCurrentInputJoyPad = "Btt_select_mission";
            else if (m_CUI.strThisScene == CDefine.strSceneResult || m_CUI.strThisScene == CDefine.strSceneResultMuhan || m_CUI.strThisScene == CDefine.strSceneResultPVP)
            {
                if (strUI == "UI Root (2D)")
                    m_strCurrentInputJoyPad = "Btt_reward_onemore";
            }
            InputJoyPadSelect();

            return;
        }

        //Find Existance
        UIButtonMessage btnMsgSelect = null;
        for (int i = 0; i < m_lstInputJoyPad.Count; ++i)
        {
            btnMsg = m_lstInputJoyPad[i];
            if (btnMsg == null)
                continue;

            if (btnMsg.gameObject.activeInHierarchy == false)
                continue;

            if (btnMsg.name == m_strCurrentInputJoyPad)
            {
                btnMsgSelect = btnMsg;
                break;
            }
        }

        // If the selected name is no longer among active candidates, or its collider is missing or
        // disabled, the stick push does nothing.
        if (btnMsgSelect == null)
            return;

        Collider boxSelect = (Collider)btnMsgSelect.GetComponent(typeof(Collider));
        if( boxSelect == null )
            return;

        if (boxSelect.enabled == false)
            return;

        bool bScroll = false;
        //Scroll Check
        strResult = string.Empty;
        // The scroll step applies only to a button whose parent has a UIReuseGrid and whose
        // grandparent has a UIReuseScrollView.
        Transform goParent = btnMsgSelect.transform.parent;
        if( goParent != null )
        {
            UIReuseGrid rGrid = (UIReuseGrid)goParent.GetComponent(typeof(UIReuseGrid));
            if(rGrid != null  && btnMsgSelect.transform.parent.parent != null)
            {
                Transform goGrandParent = btnMsgSelect.transform.parent.parent;
                UIReuseScrollView rSView = (UIReuseScrollView)goGrandParent.GetComponent(typeof(UIReuseScrollView));
                if(rSView != null)
                {
                    int iCurruntIndex = rGrid.GetScrollCellIndex(btnMsgSelect.name);
                    // iColum is the number of whole rows visible in the panel. iCurrentLine rounds
                    // the cell index up to a row: with 3 columns, index 7 gives 2 + 1 = 3 and
                    // index 6 gives 2.
                    int iColum = Mathf.FloorToInt(rSView.panel.height / rGrid.m_cellHeight);
                    int iCurrentLine = Mathf.FloorToInt(iCurruntIndex / rGrid.m_Column);

                    if(iCurruntIndex % rGrid.m_Column > 0)
                        iCurrentLine += 1;

                    int iMaxDataCount = rGrid.MaxCellData;
                    int iMaxLineReuse = Mathf.FloorToInt(rSView.bounds.size.y);
                    // fMaxIndex is the scrollbar fraction for one row. For example, cell height
                    // 100, content height 1000 and panel height 400 give 100/600 ≈ 0.167, with 4
                    // rows visible.
                    float fMaxIndex = rGrid.m_cellHeight / (iMaxLineReuse - rSView.panel.height);
                    if(pivot == UIWidget.Pivot.Bottom)
                    {
                        if (iCurrentLine + 1 > iColum)
                        {
                            float fCurrentValue = Mathf.Round(rSView.verticalScrollBar.value * 10.0f) / 10.0f;
                            float fMoveValue = (iCurrentLine + 1 - iColum) * fMaxIndex;
                            if (fMoveValue > 1.0f)
                                fMoveValue = 1.0f;
                            if (rSView.verticalScrollBar.value < fMoveValue)
                            {
                                rSView.verticalScrollBar.value = fMoveValue;
                                rSView.UpdateScrollbars(false);
                                rSView.RestrictWithinBounds(false);

                                bScroll = true;

                                string strMIN = btnMsgSelect.name;
                                // Near the end of the data the first number of the name is reduced
                                // by the overflow. For example, "item: 3x9" at index 10 with 3
                                // columns and 12 items overflows by 1 and becomes "item: 2x9"
                                // before the next name is built.
                                if (iCurruntIndex + rGrid.m_Column > iMaxDataCount)
                                {
                                    string[] arrValue = btnMsgSelect.name.Split(':');
                                    if (arrValue.Length == 2)
                                    {
                                        string trimValue = arrValue[arrValue.Length - 1].Trim();
                                        string[] arrReuseIndex = trimValue.Split('x');
                                        if (arrReuseIndex.Length == 2)
                                        {
                                            int indexValue = int.Parse(arrReuseIndex[arrReuseIndex.Length - 1]);
                                            int maxValue = int.Parse(arrReuseIndex[0]);
                                            strMIN = arrValue[0] + ": " + (maxValue - (iCurruntIndex + rGrid.m_Column - iMaxDataCount)) + "x" + indexValue;
                                        }
                                    }
                                }

                                strResult = strNextReuseItem(strMIN, pivot, 0, iCurruntIndex);
                            }
                        }
                    }
                    else if(pivot == UIWidget.Pivot.Top)
                    {
                        // Scrolls up only when the row above is within the scroll range and at or
                        // above the current bar value rounded to 0.1. It moves to two rows up,
                        // clamped at 0.
                        if ((iCurrentLine - 1) <= Mathf.FloorToInt(1.0f / fMaxIndex))
                        {
                            float fCurrentValue = Mathf.Round(rSView.verticalScrollBar.value * 10.0f) / 10.0f;
                            if ((iCurrentLine - 1) * fMaxIndex <= fCurrentValue)
                            {
                                float fMoveValue = (iCurrentLine - 2) * fMaxIndex;
                                if( fMoveValue < 0.0f )
                                    fMoveValue = 0.0f;
                                rSView.verticalScrollBar.value = fMoveValue;
                                rSView.UpdateScrollbars(false);
                                rSView.RestrictWithinBounds(false);
                                
                                // When the new or previous bar value is 0, no target is named, so
                                // the geometric search below chooses instead.
                                if (fMoveValue != 0.0f && fCurrentValue != 0.0f)
                                {
                                    bScroll = true;
                                    strResult = strNextReuseItem(btnMsgSelect.name, pivot, iColum, iCurruntIndex);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Geometric search. A candidate must lie on the pushed side, at least 0.1 away on the main
        // axis and within 1.5 on the cross axis. It scores main distance plus three times cross
        // distance. For example, pushing Right from (0,0): (2,0.5) scores 3.5 and beats (1,1.4) at
        // 5.2. With the Center pivot no score is set, so nothing is chosen.
        if( bScroll == false || string.IsNullOrEmpty(strResult) )
        {
            float fMinValue = float.MaxValue;
            Vector3 v3Select = boxSelect.bounds.center;

            for (int i = 0; i < m_lstInputJoyPad.Count; ++i)
            {
                btnMsg = m_lstInputJoyPad[i];
                if (btnMsg == null)
                    continue;
                if (btnMsg.name == btnMsgSelect.name)
                    continue;
                if (btnMsg.gameObject.activeInHierarchy == false)
                    continue;

                Collider boxInput = (Collider)btnMsg.GetComponent(typeof(Collider));
                if (boxInput == null)
                    continue;
                if (boxInput.enabled == false)
                    continue;

                Vector3 v3Input = boxInput.bounds.center;
                float fValue = float.MaxValue;

                switch (pivot)
                {
                    case UIWidget.Pivot.Left:
                        if (v3Select.x < v3Input.x)
                            continue;
                        else if (0.1f > Mathf.Abs(v3Select.x - v3Input.x))
                            continue;
                        else if (1.5f < Mathf.Abs(v3Select.y - v3Input.y))
                            continue;

                        fValue = Mathf.Abs(v3Select.x - v3Input.x) + Mathf.Abs(v3Select.y - v3Input.y) * 3.0f;
                        break;
                    case UIWidget.Pivot.Right:
                        if (v3Select.x > v3Input.x)
                            continue;
                        else if (0.1f > Mathf.Abs(v3Select.x - v3Input.x))
                            continue;
                        else if (1.5f < Mathf.Abs(v3Select.y - v3Input.y))
                            continue;

                        fValue = Mathf.Abs(v3Select.x - v3Input.x) + Mathf.Abs(v3Select.y - v3Input.y) * 3.0f;
                        break;
                    case UIWidget.Pivot.Top:
                        if (v3Select.y > v3Input.y)
                            continue;
                        else if (0.1f > Mathf.Abs(v3Select.y - v3Input.y))
                            continue;
                        else if (1.5f < Mathf.Abs(v3Select.x - v3Input.x))
                            continue;

                        fValue = Mathf.Abs(v3Select.x - v3Input.x) * 3.0f + Mathf.Abs(v3Select.y - v3Input.y);
                        break;
                    case UIWidget.Pivot.Bottom:
                        if (v3Select.y < v3Input.y)
                            continue;
                        else if (0.1f > Mathf.Abs(v3Select.y - v3Input.y))
                            continue;
                        else if (1.5f < Mathf.Abs(v3Select.x - v3Input.x))
                            continue;

                        fValue = Mathf.Abs(v3Select.x - v3Input.x) * 3.0f + Mathf.Abs(v3Select.y - v3Input.y);
                        break;
                }

                // Name-based overrides run on every iteration before the score test, so strResult
                // ends as whichever assignment came last in list order. A later override replaces
                // an earlier best score, and a later better score replaces an override.
                switch (pivot)
                {
                    case UIWidget.Pivot.Left:
                        if (btnMsgSelect.name == "Btt_shop_gold")
                        {
                            strResult = "Btt_community_menu";
                        }
                        else if (btnMsgSelect.name == "Btt_select_mission")
                        {
                            strResult = "Btt_shop_gold";
                        }
                        else if (btnMsgSelect.name == "Btt_equip_Upgrade")
                        {
                            if (m_CUI.GetUIButtonEnable("Btt_equip_Upgrade_ruby"))
                                strResult = "Btt_equip_Upgrade_ruby";
                        }
                        break;
                    case UIWidget.Pivot.Right:
                        if (btnMsgSelect.name == "Btt_shop_gold")
                        {
                            strResult = "Btt_select_mission";
                        }
                        else if (btnMsgSelect.name == "Btt_community_menu")
                        {
                            strResult = "Btt_shop_gold";
                        }
                        else if (btnMsgSelect.name == "Btt_equip_Upgrade_ruby")
                        {
                            if (m_CUI.GetUIButtonEnable("Btt_equip_Upgrade"))
                                strResult = "Btt_equip_Upgrade_ruby";
                        }
                        break;
                }

                if (fValue < fMinValue)
                {
                    fMinValue = fValue;
                    strResult = btnMsg.name;
                }
            }

            if (string.IsNullOrEmpty(strResult))
                return;

            m_strCurrentInputJoyPad = strResult;
            // Passing a directional pivot makes InputJoyPadSelect play the move sound.
            InputJoyPadSelect(pivot);
        }
        else
        {
            // After a scroll step the target is selected 0.1 s later through
            // InputJoyPadSelectForce. It uses the Center pivot, so no sound plays.
            StartCoroutine(InputJoyPadSelectForce(0.1f, strResult));
        }
    }

    /// <summary>
    /// Sets the selection to strValue after the delay and applies it. The mode is checked only
    /// before the wait.
    /// </summary>
    public IEnumerator InputJoyPadSelectForce(float fDelay, string strValue)
    {
        if (GetUseInputJoypadMode() == false)
            yield break;

        yield return new WaitForSeconds(fDelay);
        m_strCurrentInputJoyPad = strValue;
        InputJoyPadSelect();
    }

    /// <summary>
    /// Applies m_strCurrentInputJoyPad to the first candidate of that name whose collider is
    /// enabled. It places the pointer prefab, plays a sound for directional moves, scrolls a plain
    /// UIScrollView by one cell if the button's drag view is hidden, and saves the choice for its
    /// panel.
    /// </summary>
    public void InputJoyPadSelect(UIWidget.Pivot pivot = UIWidget.Pivot.Center)
    {
        if (GetUseInputJoypadMode() == false)
            return;

        if (string.IsNullOrEmpty(m_strCurrentInputJoyPad))
            return;

        UIButtonMessage btnMsg = null;
        for ( int i = 0; i < m_lstInputJoyPad.Count; ++i )
        {
            btnMsg = m_lstInputJoyPad[i];
            if (btnMsg == null)
                continue;

            if (btnMsg.name == m_strCurrentInputJoyPad)
            {
                Collider box = (Collider)btnMsg.GetComponent(typeof(Collider));
                if (box == null)
                    continue;

                if (box.enabled == false)
                    continue;

                GameObject go = null;
                // The pointer prefab is created once, under the "Anchor" parent, and reused
                // afterwards.
                if(m_CUI.GetUI("demong_joypad_point(Clone)") == null)
                {
                    go = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_joypad_point")) as GameObject;
                    m_CUI.AddDynamicUI( go.transform, "Anchor", string.Empty);
                }

                m_CUI.ActiveUI("demong_joypad_point(Clone)", true, false);
                m_CUI.SetLocalPosition("demong_joypad_point_local", Vector3.zero);

                // Reuse-scroll items get the pointer at the collider's world position, with its
                // inner child offset by (35,-35). Other buttons have the pointer attached to them
                // by name.
                UIReuseDragScrollView rsv = (UIReuseDragScrollView)btnMsg.GetComponent(typeof(UIReuseDragScrollView));
                if(rsv != null)
                {
                    m_CUI.SetGlobalPosition("demong_joypad_point(Clone)", box.transform.position);
                    m_CUI.SetLocalPosition("demong_joypad_point_local", new Vector3(35.0f, -35.0f, 0.0f));
                }
                else
                {
                    m_CUI.Attach(m_strCurrentInputJoyPad, "demong_joypad_point(Clone)");
                }

                CSoundControl soundcontrol;
                if (pivot != UIWidget.Pivot.Center)
                {
                    soundcontrol = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    soundcontrol.Play("fx_ui_button");
                }

                bool bScrollView = false;
                string strPanelName = string.Empty;
                UIDragScrollView dragScrollView = null;
                // Climbs the parents. The first "UI Root (2D)" or "(Clone)" ancestor without a
                // UIDragScrollView names the panel for the save entry; matching ancestors that do
                // carry one mark the button as inside a scroll view.
                for ( Transform transParent = btnMsg.transform.parent; transParent != null; transParent = transParent.parent )
                {
                    if (transParent.name.Contains("UI Root (2D)") || transParent.name.Contains("(Clone)"))
                    {
                        if (transParent.GetComponent(typeof(UIDragScrollView)) == null)
                        {
                            strPanelName = transParent.name;
                            break;
                        }
                        else
                        {
                            dragScrollView = (UIDragScrollView)transParent.GetComponent(typeof(UIDragScrollView));
                            bScrollView = true;
                        }
                    }
                }

                if (bScrollView)
                {
                    GameObject goScrollView = null;
                    for (Transform transParent = btnMsg.transform.parent; transParent != null; transParent = transParent.parent)
                    {
                        if (transParent.GetComponent(typeof(UIScrollView)) != null)
                        {
                            goScrollView = transParent.gameObject;
                            break;
                        }
                    }

                    // In the scroll-view case a UIScrollView ancestor with a UIPanel, and a UIGrid
                    // below that panel, are required.
                    UIPanel panel = (UIPanel)goScrollView.GetComponent(typeof(UIPanel));
                    UIScrollView sv = (UIScrollView)goScrollView.GetComponent(typeof(UIScrollView));
                    if (panel.IsVisible(dragScrollView.transform.position) == false)
                    {
                        // Shifts the stored scroll position by one cell against the move
                        // direction, then forces the view back within bounds. An exact 0.0 x
                        // result is replaced by 0.1.
                        Vector3 v3 = m_CUI.GetUIScrollViewLastPos(panel.name);
                        UIGrid grid = (UIGrid)panel.GetComponentInChildren(typeof(UIGrid));
                        switch (grid.arrangement)
                        {
                        case UIGrid.Arrangement.Horizontal:
                            if (pivot == UIWidget.Pivot.Right)
                            {
                                v3.x = v3.x - grid.cellWidth;
                                if (v3.x == 0.0f)
                                    v3.x = 0.1f;
                            }
                            else
                            {
                                v3.x = v3.x + grid.cellWidth;
                                if (v3.x == 0.0f)
                                    v3.x = 0.1f;
                            }
                            break;
                        case UIGrid.Arrangement.Vertical:
                            if (pivot == UIWidget.Pivot.Top)
                                v3.y = v3.y - grid.cellHeight;
                            else
                                v3.y = v3.y + grid.cellHeight;
                            break;
                        }

                        m_CUI.SetUIScrollViewLastPos(panel.name, v3);
                        sv.RestrictWithinBoundsForce();
                    }
                }

                cInputJoyPadSave sPrev = null;
                bool bFind = false;
                // Updates the saved entry for this scene and panel, or adds one, so
                // InputJoyPadSearchPrev can restore this button after the next refresh.
                for (int i2 = 0; i2 < m_lstInputJoyPadSave.Count; ++i2)
                {
                    sPrev = m_lstInputJoyPadSave[i2];
                    if (sPrev == null)
                        continue;

                    if (sPrev.strScene == m_CUI.strThisScene && sPrev.strUI == strPanelName)
                    {
                        sPrev.strSelectUI = m_strCurrentInputJoyPad;
                        bFind = true;
                        break;
                    }
                }
                if (bFind == false)
                {
                    sPrev = new cInputJoyPadSave();
                    sPrev.strScene = m_CUI.strThisScene;
                    sPrev.strUI = strPanelName;
                    sPrev.strSelectUI = m_strCurrentInputJoyPad;
                    m_lstInputJoyPadSave.Add(sPrev);
                }

                // Only the first usable candidate with the selected name is processed.
                break;
            }
        }
    }

    /// <summary>
    /// Clicks the selected button on release of button 0. It does nothing while listed popups or
    /// effects are shown, with no selection, or when the selection changed since the press. It then
    /// sends NGUI's "OnClick" to the first candidate with that name.
    /// </summary>
    private void InputJoyPadClick()
    {
        if (GetUseInputJoypadMode() == false)
            return;

        if (m_CUI.IsExistPopUIName("popup_set_empty(Clone)"))
            return;

        if (m_CUI.GetUI("core_gacha_fx_set(Clone)") != null)
            return;

        if (m_CUI.GetUI("core_mix_set(Clone)") != null)
            return;

        if (string.IsNullOrEmpty(m_strCurrentInputJoyPad))
            return;

        if (m_strKeydownInputJoyPad != m_strCurrentInputJoyPad)
            return;

        UIButtonMessage btnMsg = null;
        for (int i = 0; i < m_lstInputJoyPad.Count; ++i)
        {
            btnMsg = m_lstInputJoyPad[i];
            if (btnMsg == null)
                continue;

            if (btnMsg.name == m_strCurrentInputJoyPad)
            {
                if (btnMsg.gameObject != null)
                {
                    UICamera.Notify(btnMsg.gameObject, "OnClick", null);
                }

                break;
            }
        }
    }
}
