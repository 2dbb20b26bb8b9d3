/*
 * Opens, stacks and closes popup panels for this UI controller, and handles special shop purchase
 * rewards. Each Open method instantiates a prefab, registers it with AddDynamicUI using the
 * current popup count as a suffix, then pushes it onto m_lstPopupUI through AddPopupUI, which
 * pushes it forward in z and raises its panel depths by stack position. Buttons are wired by
 * method name to this component, and cancel buttons usually point at RemovePopupUI, which pops the
 * top popup. RemovePopupUI(string) removes a named entry and re-layers the entries above it.
 * ExistProcessEscape decides what an escape press does. CheckBuySpecial records a special purchase
 * and, after an optional gacha effect delay, shows its reward popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;
using U3DXT.Utils.Extension;
using Random = System.Random;

public partial class CUI : MonoBehaviour
{
  //#####################################################################
  #region ~ POPUP UI

  //--------- NEED_CASH ----------
  public void OpenNeedCashPopup(int iCash = 0)
  {
    // The prefab is instantiated before it is registered, so PopupUICount still returns the size
    // of the stack without it. That value becomes its suffix: with two popups open, strIndex is
    // "2", which is also the list index AddPopupUI gives the new entry.
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_cash_Panel"));
    string strIndex;

    // SbString is called with this same strIndex to build each child widget name below, so every
    // widget lookup uses the suffix chosen here.
    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(objUI.name);

    CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
    string strMessage = pLanguageControl.GetText((int)eFIXATION_STRING_CODE.CODE_10008562);
    // Any nonzero amount, negative included, puts "x <amount>" and four line breaks in front of
    // the help text. For example, iCash 500 gives "x 500", a gap of blank lines, then the text.
    // With 0 only the text is shown.
    if (iCash != 0)
    {
      strMessage = "x " + iCash + "\n\n\n\n" + pLanguageControl.GetText((int)eFIXATION_STRING_CODE.CODE_10008562);
    }
    EditUILabelText(SbString("popup_txt_cash_help", strIndex), strMessage);
    // Each button takes two calls: the script that receives the message (this component) and the
    // name of the method called on click. Both must be set for the click to reach this class.
    EditButtonLinkScript(SbString("Btt_buy_cash_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_buy_cash_ok", strIndex), "EH_btn_NeedBuyCash", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript(SbString("Btt_need_cash_cancel", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_need_cash_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  //--------- NEED_POINT ----------
  public void OpenNeedPointPopup()
  {
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_point_Panel"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(objUI.name);

    // The point popup wires only a cancel button, so the only way out is popping it from the
    // stack.
    EditButtonLinkScript(SbString("Btt_need_point_cancel", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_need_point_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  //--------- NEED_GOLD ----------
  public void OpenNeedGoldPopup()
  {
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_gold_Panel"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(objUI.name);

    EditButtonLinkScript(SbString("Btt_buy_gold_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_buy_gold_ok", strIndex), "EH_btn_NeedBuyGold", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript(SbString("Btt_need_gold_cancel", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_need_gold_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  //--------- NEED_AUTO ----------
  public void OpenNeedAutoPopup()
  {
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_auto_Panel"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(objUI.name);

    // Shows the user's current iLife value in the auto_num label when the popup opens. The ok
    // button leads to the same EH_btn_GoShopLife handler as the life popup.
    EditUILabelText(SbString("auto_num", strIndex), CSingleton<CClient>.Instance.pUser.pUserInfo.iLife.ToString());
    EditButtonLinkScript(SbString("Btt_buy_auto_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_buy_auto_ok", strIndex), "EH_btn_GoShopLife", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript(SbString("Btt_need_auto_cancel", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_need_auto_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  //--------- NEED_LIFE ----------
  public void OpenNeedLifePopup()
  {
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_life_Panel"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(objUI.name);

    EditButtonLinkScript(SbString("Btt_buy_life_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_buy_life_ok", strIndex), "EH_btn_GoShopLife", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript(SbString("Btt_need_life_cancel", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_need_life_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  /// <summary>
  /// Any earlier level-up popup is removed and its pending timer is stopped before a new one opens,
  /// so an old timer cannot close the new popup early. StopCoroutine by name stops only coroutines
  /// started by name, and the StartCoroutine call below uses the name too. The popup closes after
  /// its tween time, and that time is returned so the caller can wait for it.
  /// </summary>
  public float OpenPopup_equipment_levelup()
  {
    // The unsuffixed name still matches because GetPopupUI compares with Contains, so
    // "popup_equipment_levelup(Clone)" finds the entry whatever index suffix it carries.
    RemovePopupUI("popup_equipment_levelup(Clone)", true);
    StopCoroutine("DestroyCopytxtLvUp");
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_equipment_levelup"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(SbString("popup_equipment_levelup(Clone)", strIndex));

    float fTweenTime = GetTweenTime(SbString("popup_equipment_levelup(Clone)", strIndex));
    StartCoroutine("DestroyCopytxtLvUp", fTweenTime);
    return fTweenTime;
  }

  /// <summary>
  /// Follows the same pattern as OpenPopup_equipment_levelup for the failure popup, with its own
  /// coroutine name so each timer is stopped separately.
  /// </summary>
  protected float OpenPopup_equipment_levelupfail()
  {
    RemovePopupUI("popup_equipment_levelup_fail(Clone)", true);
    StopCoroutine("DestroyCopytxtLvUpfail");
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_equipment_levelup_fail"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(SbString("popup_equipment_levelup_fail(Clone)", strIndex));

    float fTweenTime = GetTweenTime(SbString("popup_equipment_levelup_fail(Clone)", strIndex));
    StartCoroutine("DestroyCopytxtLvUpfail", fTweenTime);
    return fTweenTime;
  }

  /// <summary>
  /// Waits fDelay seconds, then removes the first stacked popup whose name contains the level-up
  /// name, together with its child UI.
  /// </summary>
  IEnumerator DestroyCopytxtLvUp(float fDelay)
  {
    yield return new WaitForSeconds(fDelay);
    RemovePopupUI("popup_equipment_levelup(Clone)", true);
  }

  IEnumerator DestroyCopytxtLvUpfail(float fDelay)
  {
    yield return new WaitForSeconds(fDelay);
    RemovePopupUI("popup_equipment_levelup_fail(Clone)", true);
  }

  /// <summary>
  /// strMessage is not used in this method. The ready button leads to EH_btn_GoPlayReadyScene, and
  /// cancel pops the top popup.
  /// </summary>
  public void OpenWarningStagePopup(string strMessage)
  {
    GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_warning_stage"));
    string strIndex;

    strIndex = PopupUICount().ToString();
    AddDynamicUI(objUI.transform, "Anchor", strIndex);
    AddPopupUI(SbString("popup_warning_stage(Clone)", strIndex));

    EditButtonLinkScript(SbString("Btt_ready_stage", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_ready_stage", strIndex), "EH_btn_GoPlayReadyScene", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript(SbString("Btt_cancel_stage", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("Btt_cancel_stage", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
  }

  #region ---------- Special event ----------
  /// <summary>
  /// Delays a named popup removal. The caller must start it with StartCoroutine, since calling it
  /// alone only builds the iterator.
  /// </summary>
  public IEnumerator DelayRemovePopupUI(float fDelay, string strPopup)
  {
    yield return new WaitForSeconds(fDelay);
    RemovePopupUI(strPopup, true);
  }
  /// <summary>
  /// Delays toggling a named UI element active or inactive by fDelay seconds.
  /// </summary>
  public IEnumerator DelayActiveEffect(float fDelay, string strEffect, bool bActive)
  {
    yield return new WaitForSeconds(fDelay);
    ActiveUI(strEffect, bActive);
  }
  /// <summary>
  /// Destroys the given object after fDelay seconds.
  /// </summary>
  public IEnumerator DelayRemoveEffect(float fDelay, GameObject obj)
  {
    yield return new WaitForSeconds(fDelay);
    Destroy(obj);
  }
  #endregion // ////////////////// class Event Function ////////////////// 

  /// <summary>
  /// Changes the child ID of the first stacked popup whose name contains strUI. Nothing happens
  /// unless GetUI finds the widget and the popup is already registered.
  /// </summary>
  public void SetPopupChildID(string strUI, CChildUI.EChildID eChildID = CChildUI.EChildID.none)
  {
    Component com = GetUI(strUI);
    if (com == null) return;
    cPopupUI pPUI = GetPopupUI(strUI);
    if (pPUI != null)
    {
      pPUI.eChildID = eChildID;
    }
  }

  /// <summary>
  /// Registers a popup on top of the stack, or updates it if a registered name already contains
  /// strUI. An update destroys the old entry's child UI (except for the demong_map_select_set
  /// popup) and takes the new child ID, but does not move or re-layer the popup.
  /// </summary>
  public void AddPopupUI(string strUI, CChildUI.EChildID eChildID = CChildUI.EChildID.none)
  {
    Component com = GetUI(strUI);
    if (com == null) return;
    cPopupUI pPUI = GetPopupUI(strUI);
    if (pPUI != null)
    {
      // 같은 팝업이 있을 경우
      // 방어구 해금 해서 옵션 변경 OK 창 안 보이는 버그 문제로 추가 하였음
      if (strUI != "demong_map_select_set(Clone)")
      {
        DestroyChildUI(pPUI.eChildID);
      }
            
      pPUI.eChildID = eChildID;
    }
    else
    {
      // A new entry's z is -300 times its 1-based stack position, so later popups sit nearer the
      // camera. With one popup open, Count is 1 and z becomes -600.
      pPUI = new cPopupUI(strUI, eChildID, m_lstPopupUI.Count);
      // CDefine.v3Temp holds the position only while it is changed. The popup's x and y stay the
      // same.
      CDefine.v3Temp = com.transform.localPosition;
      CDefine.v3Temp.z = -300 * (m_lstPopupUI.Count + 1);
      com.transform.localPosition = CDefine.v3Temp;
      // The includeInactive argument true also collects panels that are currently hidden, so they
      // are layered too and sit right when shown later.
      UIPanel[] arPanel = com.GetComponentsInChildren<UIPanel>(true);
      if (arPanel != null && 0 < arPanel.Length)
      {
        for (int i = 0; i < arPanel.Length; i++)
        {
          // The first depth seen for each panel name is saved, so RemovePopupUI(string) can
          // rebuild depths later. A later panel with the same name keeps the first one's saved
          // value.
          if(!pPUI.dicDepth.ContainsKey(arPanel[i].name))
            pPUI.dicDepth.Add(arPanel[i].name, arPanel[i].depth);
          // The new depth is the original plus the panel's order in the hierarchy plus ten per
          // stack level. For the second popup (Count 1), a panel at i = 2 with depth 5 becomes 5 +
          // 2 + 20 = 27.
          arPanel[i].depth = arPanel[i].depth + i + ((m_lstPopupUI.Count + 1) * 10);
        }
      }
      m_lstPopupUI.Add(pPUI);
    }
  }

  /// <summary>
  /// Returns true while at least one popup is on the stack. ExistProcessEscape uses it before
  /// popping.
  /// </summary>
  public bool RestPopupUI()
  {
    return (0 < m_lstPopupUI.Count);
  }

  public int PopupUICount()
  {
    return m_lstPopupUI.Count;
  }

  /// <summary>
  /// Returns the 1-based stack position of the first popup with this child ID, or 0 when none has
  /// it. With entries [none, result], asking for result returns 2.
  /// </summary>
  public int PopupChildUISequence(CChildUI.EChildID eChildID)
  {
    cPopupUI pPUI = null;
    for (int i = 0; i < m_lstPopupUI.Count; i++)
    {
      pPUI = m_lstPopupUI[i];
      if (pPUI != null && pPUI.eChildID == eChildID)
      {
        return i + 1;
      }
    }
    return 0;
  }

  /// <summary>
  /// Finds which of two popups sits higher on the stack by substring match on their names. For each
  /// string the last matching index is kept. A name that contains both strings counts only for
  /// str1. With [..str2.., ..str1..], iFirst is 1 and iSecond is 0, so str1 is returned.
  /// </summary>
  public string PopupUICompareLast(string str1, string str2)
  {
    cPopupUI pPUI = null;
    int iFirst = -1;
    int iSecond = -1;

    for (int i = 0; i < m_lstPopupUI.Count; i++)
    {
      pPUI = m_lstPopupUI[i];
      if (pPUI != null)
      {
        if (pPUI.strName.Contains(str1))
        {
          iFirst = i;
        }
        else if (pPUI.strName.Contains(str2))
        {
          iSecond = i;
        }
      }
    }

    if (iFirst != -1 && iSecond != -1)
    {
      if (iFirst > iSecond)
        return str1;
      return str2;
    }
    else if (iFirst != -1)
      return str1;
    else if (iSecond != -1)
      return str2;
    // Neither string matched any stacked popup.
    return string.Empty;
  }

  /// <summary>
  /// Returns the name of the top popup, or an empty string when the stack is empty.
  /// </summary>
  public string GetLastPopupUIName()
  {
    if (0 < m_lstPopupUI.Count)
    {
      return m_lstPopupUI[m_lstPopupUI.Count - 1].strName;
    }
    return string.Empty;
  }

  /// <summary>
  /// Matches by Contains, not equality, and scans from the bottom of the stack, so when several
  /// names contain strName the lowest one is returned.
  /// </summary>
  public cPopupUI GetPopupUI(string strName)
  {
    for (int i = 0; i < m_lstPopupUI.Count; i++)
    {
      if (m_lstPopupUI[i].strName.Contains(strName))
      {
        return m_lstPopupUI[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Returns the lowest stacked popup with this child ID, or null if none has it.
  /// </summary>
  public cPopupUI GetPopupUI(CChildUI.EChildID eChildID)
  {
    for (int i = 0; i < m_lstPopupUI.Count; i++)
    {
      if (m_lstPopupUI[i].eChildID == eChildID)
      {
        return m_lstPopupUI[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Uses the same substring match as GetPopupUI(string). ExistProcessEscape relies on it to spot
  /// popups whose names carry an index suffix.
  /// </summary>
  public bool IsExistPopUIName(string strName)
  {
    for (int i = 0; i < m_lstPopupUI.Count; i++)
    {
      if (m_lstPopupUI[i].strName.Contains(strName))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Pops the top popup: its child UI is destroyed, its widget deactivated and its dynamic UI
  /// removed before the list entry goes. Popups below it keep their depths, so no re-layering is
  /// needed.
  /// </summary>
  public void RemovePopupUI()
  {
    if (0 < m_lstPopupUI.Count)
    {
      // The child ID is read before the entry is removed, because it is needed after removal to
      // decide whether to return to the main screen.
      CChildUI.EChildID eID = m_lstPopupUI[m_lstPopupUI.Count - 1].eChildID;
      DestroyChildUI(eID);
      ActiveUI(m_lstPopupUI[m_lstPopupUI.Count - 1].strName, false);
      RemoveDynamicUI(m_lstPopupUI[m_lstPopupUI.Count - 1].strName);
      m_lstPopupUI.RemoveAt(m_lstPopupUI.Count - 1);

      // Closing a result popup during game play also leads back to the main screen through
      // EH_btn_PlayGoMain.
      if (eID == CChildUI.EChildID.result && m_strThisScene == CDefine.strSceneGamePlay)
      {
        EH_btn_PlayGoMain();
      }
    }
  }

  /// <summary>
  /// Removes the first popup whose name contains strUI from anywhere in the stack. bDestroyChildUI
  /// false keeps its child UI alive. Nothing happens when the stack is empty or nothing matches.
  /// </summary>
  public void RemovePopupUI(string strUI, bool bDestroyChildUI = true)
  {
    if (0 < m_lstPopupUI.Count)
    {
      cPopupUI pPUI = GetPopupUI(strUI);
      if (pPUI != null)
      {
        if (bDestroyChildUI) DestroyChildUI(pPUI.eChildID);
        ActiveUI(pPUI.strName, false);
        RemoveDynamicUI(pPUI.strName);
        int iRemoved = m_lstPopupUI.IndexOf(pPUI);
        m_lstPopupUI.Remove(pPUI);

        // After a removal the popups above it are re-layered from their saved original depths so
        // there is no gap; iRemoved is the removed popup's index just before removal, so the loop
        // starts at the first popup that moved down.
        for (int i = iRemoved; i < m_lstPopupUI.Count; i++)
        {
          cPopupUI pTemp = m_lstPopupUI[i];
          Component com = GetUI(pTemp.strName);
          if (com != null)
          {
            UIPanel[] arPanel = com.GetComponentsInChildren<UIPanel>(true);
            if (arPanel != null && 0 < arPanel.Length)
            {
              for (int j = 0; j < arPanel.Length; j++)
              {
                 // Depths are rebuilt with the same formula AddPopupUI uses, with i + 1 as the new
                 // level. A popup moved down to index 1 with a panel at j = 0 and saved depth 3
                 // gets 3 + 0 + 20 = 23.
                 if(pTemp.dicDepth.ContainsKey(arPanel[j].name))
                    arPanel[j].depth = pTemp.dicDepth[arPanel[j].name];
                 arPanel[j].depth = arPanel[j].depth + j + ((i + 1) * 10);

              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Decides what an escape press does and returns true when the press has been handled. Checks run
  /// in a fixed order: a PvP wait panel takes the press and leaves it there, then the confirmation
  /// popups, then popups that must not close on escape, and last a plain pop of the top popup.
  /// </summary>
  public bool ExistProcessEscape()
  {
    if (IsExistPopUIName("pvp_wait_panel(Clone)")) return true;

    // The button names use the fixed index 9999 in place of a stack count. If the no button is
    // wired to a handler other than RemovePopupUI, that handler is sent to its linked script with
    // the button as argument, the same as a real click.
    if (IsExistPopUIName("popup_set_ok_no(Clone)"))
    {
      int iIndex = 9999;
      if (GetButtonLinkFunction("Btt_popup_set_ok_no_no" + iIndex, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
      {
        GetButtonLinkScript("Btt_popup_set_ok_no_no" + iIndex, UIButtonMessage.Trigger.OnClick).SendMessage(GetButtonLinkFunction("Btt_popup_set_ok_no_no" + iIndex, UIButtonMessage.Trigger.OnClick), GetUI("Btt_popup_set_ok_no_no" + iIndex).gameObject, SendMessageOptions.DontRequireReceiver);
        return true;
      }
    }

    if (IsExistPopUIName("popup_set_ok(Clone)"))
    {
      int iIndex = 9999;
      if (GetButtonLinkFunction("Btt_popup_set_ok" + iIndex, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
      {
        GetButtonLinkScript("Btt_popup_set_ok" + iIndex, UIButtonMessage.Trigger.OnClick).SendMessage(
          GetButtonLinkFunction("Btt_popup_set_ok" + iIndex, UIButtonMessage.Trigger.OnClick),
          GetUI("Btt_popup_set_ok" + iIndex).gameObject, SendMessageOptions.DontRequireReceiver);
        return true;
      }
    }

    // The error popup's button names use a different fixed index.
    if (IsExistPopUIName("popup_set_ok_error(Clone)"))
    {
      int iIndex = 99995555;

      if (GetButtonLinkFunction("popup_set_ok_error" + iIndex, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
      {
        GetButtonLinkScript("Btt_popup_set_ok" + iIndex, UIButtonMessage.Trigger.OnClick).SendMessage(
          GetButtonLinkFunction("Btt_popup_set_ok" + iIndex, UIButtonMessage.Trigger.OnClick),
          GetUI("Btt_popup_set_ok" + iIndex).gameObject, SendMessageOptions.DontRequireReceiver);
        return true;
      }
    }

    // The empty popup and the review popup take the press without closing.
    if (IsExistPopUIName("popup_set_empty(Clone)"))
    {
      return true;
    }

    if (IsExistPopUIName("popup_review_ok(Clone)"))
    {
      return true;
    }

    if (RestPopupUI())
    {
      RemovePopupUI();
      return true;
    }
    return false;
  }

  /// <summary>
  /// data is the clicked button's GameObject, and its OnClick data must be a stShopPrice. The
  /// method returns early if none is attached. The top popup is popped before the event check, so
  /// it closes even when the index turns out not to be a special event.
  /// </summary>
  public void CheckBuySpecial(object data)
  {
    if(GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
    {
      return;
    }
    stShopPrice shopData =(stShopPrice) GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
    RemovePopupUI();

    CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
    // Only first-buy events, the Limited index and the Donate index continue past this point.
    if (!pDailyControl.dicFirstBuyEvent.ContainsKey(shopData.iIndex) && shopData.iIndex != (int)eEVENT_SHOP_INDEX.Limited && shopData.iIndex != (int)eEVENT_SHOP_INDEX.Donate)
    {
      return;
    }

    // Each branch stores one value in dicSpecialPackage: the limited key under Limited, 0 under
    // Donate, and for other events the server date under the event's own iIndex. Existing entries
    // are overwritten.
    stFirstBuyEvent sEvent = new stFirstBuyEvent();
    if (shopData.iIndex == (int)eEVENT_SHOP_INDEX.Limited)
    {
      sEvent = pDailyControl.GetLimitedEvent();
      int iLimitedKey = pDailyControl.GetLimitedKey();
      // 3. 클라이언트에 기록
      if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey((int)eEVENT_SHOP_INDEX.Limited))
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add((int)eEVENT_SHOP_INDEX.Limited, iLimitedKey);
      }
      else
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[(int)eEVENT_SHOP_INDEX.Limited] = iLimitedKey;
      }
    }
    else if (shopData.iIndex == (int)eEVENT_SHOP_INDEX.Donate)
    {
      sEvent = pDailyControl.GetDonateEvent((int)eEVENT_SHOP_INDEX.Donate);
      int iDonateKey = 0;
      // 3. 클라이언트에 기록
      if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey((int)eEVENT_SHOP_INDEX.Donate))
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add((int)eEVENT_SHOP_INDEX.Donate, iDonateKey);
      }
      else
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[(int)eEVENT_SHOP_INDEX.Donate] = iDonateKey;
      }
    }
    else //기타 이벤트
    {
      sEvent = pDailyControl.dicFirstBuyEvent[shopData.iIndex];

      // 2. 서버 타임 가져옴
      System.DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime();
      // The server date is formatted as eight digits, year then month then day, and parsed as an
      // int. Eight digits always fit in int.
      string year = dt.ToString("yyyyMMdd");
      int key = int.Parse(year);
      // 3. 클라이언트에 기록
      if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey(sEvent.iIndex))
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add(sEvent.iIndex, key);
      }
      else
      {
        CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[sEvent.iIndex] = key;
      }
    }
    // When gacha indexes are queued, the gacha effect starts and the reward popup waits 1.5
    // seconds. Otherwise the popup opens on the next wait with no delay.
    float fGatcha = 0;
    if (m_lstGachaIndex.Count > 0)
    {
      fGatcha = 1.5f;
      GachaEffectInvoke();
    }
    StartCoroutine(CheckBuySpecialPopup(fGatcha, sEvent));
  }

  /// <summary>
  /// Builds the reward popup for a special purchase after fDelay seconds. GachaEffectEnd runs even
  /// when no effect was started. The prefab depends on the event: Donate and Ad each have their
  /// own, and all other events use the first-reward panel.
  /// </summary>
  public IEnumerator CheckBuySpecialPopup(float fDelay, stFirstBuyEvent sEvent)
  {
    yield return new WaitForSeconds(fDelay);
    GachaEffectEnd();
    CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
    CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
    string strIndex;

    // The suffix is the fixed "_event" rather than a stack count, so one reward popup is reused.
    // It is created only when no widget named prefab + "(Clone)" + "_event" exists, but its labels
    // and slots are always refreshed.
    strIndex = "_event";
    string strUI = "popup_first_reward_panel";
    if(sEvent.iIndex == (int)eEVENT_SHOP_INDEX.Donate)
    {
      strUI = "popup_donate_reward_panel";
    }
    if (sEvent.iIndex == (int)eEVENT_SHOP_INDEX.Ad)
    {
      strUI = "popup_ads_pack_reward_panel";
    }

    if (GetUI(strUI + "(Clone)" + strIndex) == null)
    {
      GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strUI));
      AddDynamicUI(objUI.transform, "Anchor", strIndex);
      AddPopupUI(objUI.name);
    }
    EditButtonLinkScript(SbString("btn_first_event_reward", strIndex), this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction(SbString("btn_first_event_reward", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    if (sEvent.iIndex != (int)eEVENT_SHOP_INDEX.Ad)
    {
      EditUILabelText(SbString("first_event_element_title", strIndex), sEvent.iCodeName);
      EditUILabelText(SbString("first_event_element_txt002", strIndex), sEvent.iRubyCount.ToString());
      EditUILabelText(SbString("btn_first_event_txt_reward", strIndex), (int)eFIXATION_STRING_CODE.CODE_10003004);

      // 리스트에 있는 것을 표시한다.
      for (int i = 1; i < 7; i++)
      {
        if (sEvent.lstReward.Count < i)
        {
          ActiveUI(SbString("first_event_reward", i, strIndex), false);
          continue;
        }
        ActiveUI(SbString("first_event_reward", i, strIndex), true);

        CItem pItem = sEvent.lstReward[i - 1];
        CItem.e_Type eItemType = pItemControl.GetItemType(pItem.iItemIndex);
        // Exactly one slot sprite matches the item type and is shown, and the switch below sets
        // its icon and rarity color. A type outside these six leaves every sprite hidden.
        ActiveUI(SbString("slot_sprite_rune", i, strIndex), eItemType == CItem.e_Type.rune);
        ActiveUI(SbString("slot_sprite_material", i, strIndex), eItemType == CItem.e_Type.material);
        ActiveUI(SbString("slot_sprite_etc", i, strIndex), eItemType == CItem.e_Type.etc);
        ActiveUI(SbString("slot_sprite_part", i, strIndex), eItemType == CItem.e_Type.part);
        ActiveUI(SbString("slot_sprite_relic", i, strIndex), eItemType == CItem.e_Type.relic);
        ActiveUI(SbString("slot_sprite_cha", i, strIndex), eItemType == CItem.e_Type.character);

        switch (eItemType)
        {
          case CItem.e_Type.rune:
            {
              stRuneInfo st = pItemControl.GetRuneInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_rune", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor((byte)st.eGrade));
            }
            break;
          case CItem.e_Type.material:
            {
              stMaterialInfo st = pItemControl.GetMaterialInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_material", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor(st.btGrade));
            }
            break;
          case CItem.e_Type.etc:
            {
              stEtcInfo st = pItemControl.GetEtcInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_etc", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor(st.btGrade));
            }
            break;
          case CItem.e_Type.part:
            {
              stPartInfo st = pItemControl.GetPartInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_part", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor(st.btGrade));
            }
            break;
          case CItem.e_Type.relic:
            {
              stRelicInfo st = pItemControl.GetRelicInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_relic", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor(st.btGrade));
            }
            break;
          case CItem.e_Type.character:
            {
              stItemChaInfo st = pItemControl.GetItemChaInfo(pItem.iItemIndex);
              EditUISprite(SbString("slot_sprite_cha", i, strIndex), st.strIcon);
              SetColor(SbString("first_event_reward_rarity", i, strIndex), pAdvanceControl.GetMasteryColor(st.btGrade));
            }
            break;
        }

        // The count label appears only for more than one item, with thousands commas, so 1500
        // shows as 1,500.
        if (pItem.iItemCount > 1)
        {
          ActiveUI(SbString("first_event_reward_count", i, strIndex), true);
          EditUILabelText(SbString("first_event_reward_count", i, strIndex), InsertComma(pItem.iItemCount.ToString()));
        }
        else
        {
          ActiveUI(SbString("first_event_reward_count", i, strIndex), false);
        }

        // Pressing a slot calls EH_btn_PressItemDetail with the item index as data, and releasing
        // calls EH_btn_ReleaseItemDetail.
        EditButtonLinkScript(SbString("first_event_reward", i, strIndex), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("first_event_reward", i, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        SetUIData(SbString("first_event_reward", i, strIndex), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript(SbString("first_event_reward", i, strIndex), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("first_event_reward", i, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
      }
    }
    else
    {
      // The ad pack shows only the title and the count of its first reward, so lstReward must hold
      // at least one item here.
      EditUILabelText(SbString("first_event_element_title", strIndex), sEvent.iCodeName);
      EditUILabelText(SbString("first_event_element_txt002", strIndex), sEvent.lstReward[0].iItemCount.ToString());
      EditUILabelText(SbString("first_event_element_reward", strIndex), (int)eFIXATION_STRING_CODE.CODE_10003004);
    }

    
    // After the popup is filled in, the item sound plays, this UI is set as the main UI, the save
    // file is written, and any open special event UI is refreshed.
    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
    pSoundControl.Play("fx_Get_item");
    CSingleton<CGlobalUI>.Instance.SetMainUI(this);
    CSingleton<CFileControl>.Instance.SaveFile(false, false);

    // 상점 UI쑈
    if (CSingletonMono<CChildSpecialEventUI>.Instance != null)
    {
      CSingletonMono<CChildSpecialEventUI>.Instance.DisplayEvent();
    }
  }

  #endregion // ////////////////// class Static Function ////////////////// 
}
