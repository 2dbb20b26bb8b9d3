/*
 * Implements part of the CUI MonoBehaviour: a handler that grants a one-time first-purchase reward
 * and shows it in a popup, a press-and-hold popup for live buff items, and a long run of thin
 * accessors that read or write NGUI widgets by object name. Most accessors first call SetUI with
 * the widget name and return a neutral default (empty string, zero, null, false or white) when it
 * fails. Otherwise they cast the shared m_pComponent field to the widget type they expect. Because
 * that field is shared, each value is read or written right after the SetUI that located it, and
 * callers must pass names of widgets of the matching type. The overloads that take a delay are
 * coroutines and only run when passed to StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
    /// <summary>
    /// Handles a shop click that may qualify for a first-purchase bonus, where the clicked object's
    /// OnClick data is expected to be an stShopPrice. The bonus is granted once per price index,
    /// and only when the daily control has an event for that index with at least one reward and the
    /// user's lstFirstBuyEvent lacks the index. Granting adds the rewards, records the index, fills
    /// the reward popup, plays a sound, refreshes the main UI, saves the file and restarts the
    /// special event UI if it exists.
    /// </summary>
    public void CheckBuyEvent(object data)
    {
        // A button with no OnClick data is ignored. The value is cast to stShopPrice, so a payload
        // of any other type throws an InvalidCastException.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        stShopPrice price = (stShopPrice)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // The current popup is removed before any eligibility check, so it closes even when no
        // bonus follows.
        RemovePopupUI();

        CDailyControl dailyControl = ((CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL));


        // A price index without a first-purchase event ends the handler here.
        if (!dailyControl.dicFirstBuyEvent.ContainsKey(price.iIndex))
        {
            return;
        }

        stFirstBuyEvent stEventData = dailyControl.dicFirstBuyEvent[price.iIndex];

        if (stEventData.lstReward.Count == 0)
        {
            return;
        }


        // Linear search of the indices this user has already claimed. A match means the bonus was
        // given before and must not be given again.
        bool bEvent = false;
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Count > 0)
        {
            for (int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Count; i++)
            {
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent[i] == price.iIndex)
                {
                    bEvent = true;
                    break;
                }
            }
        }

        if (bEvent)
        {
            return;
        }


        CAdvanceControl AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // Read from the same key as stEventData; the two values are used interchangeably below.
        stFirstBuyEvent firstBuyData = dailyControl.dicFirstBuyEvent[price.iIndex];

        List<stNewCharacter> lstCharacter = new List<stNewCharacter>();

        // Every reward is added to the inventory, including any beyond the six slots the popup can
        // show. Character rewards are also collected so the tutorial control can present them
        // afterwards.
        for (int i = 0; i < firstBuyData.lstReward.Count; i++)
        {
            CItem item = firstBuyData.lstReward[i];
            CItem.e_Type eType = ItemControl.GetItemType(item.iItemIndex);
            if (eType == CItem.e_Type.character)
            {
                stItemChaInfo itemChaInfo = ItemControl.GetItemChaInfo(item.iItemIndex);
                // Evaluated before the AddItem call below, so it reflects whether the user held
                // this character before this reward was granted.
                bool isNew = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(itemChaInfo.iCharacterIndex) != null;
                lstCharacter.Add(new stNewCharacter(itemChaInfo.iCharacterIndex, isNew));
            }
            CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(item.iItemIndex, item.iItemCount);
        }

        if (lstCharacter.Count != 0)
        {
            CTutorialControl TutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            // Runs as a coroutine on this component, so the character presentation continues after
            // this method returns.
            StartCoroutine(TutorialControl.GetNewCharacter(0.5f, lstCharacter));
        }

        // Recording the index here is what makes the earlier search reject a repeat claim.
        CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Add(price.iIndex);


        // Every widget name in the popup carries this suffix, and the same tag is passed to
        // AddDynamicUI when the popup is created. For example, btn_first_event_reward_event
        // addresses this popup's button.
        string strTag = "_event";


        // The prefab is instantiated only when no clone is open; an already open popup is refilled
        // in place.
        if (GetUI("popup_first_reward_panel(Clone)") == null)
        {
            GameObject message = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_first_reward_panel"));
            AddDynamicUI(message.transform, "Anchor", strTag);
            AddPopupUI(message.name);
        }

        // The confirm button is wired to RemovePopupUI on this component, so pressing it only
        // closes the popup.
        EditButtonLinkScript("btn_first_event_reward" + strTag, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("btn_first_event_reward" + strTag, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        EditUILabelText("first_event_element_title" + strTag, stEventData.iCodeName);
        EditUILabelText("first_event_element_txt002" + strTag, stEventData.iRubyCount.ToString());

        // The popup has six fixed slots numbered from 1, while rewards are indexed from 0. With
        // four rewards, slots 1 to 4 show rewards 0 to 3 and slots 5 and 6 are hidden.
        for (int i = 1; i <= 6; i++)
        {
            if (firstBuyData.lstReward.Count < i)
            {
                ActiveUI("first_event_reward" + i + strTag, false);
                continue;
            }

            ActiveUI("first_event_reward" + i + strTag, true);

            CItem item = firstBuyData.lstReward[i - 1];

            CItem.e_Type eType = ItemControl.GetItemType(item.iItemIndex);

            // One icon sprite per slot is activated, the one matching the item type. A type
            // outside these six leaves all of them hidden, and in the switch below it keeps the
            // slot's previous icon and rarity color.
            ActiveUI("slot_sprite_rune" + i + strTag, eType == CItem.e_Type.rune);
            ActiveUI("slot_sprite_material" + i + strTag, eType == CItem.e_Type.material);
            ActiveUI("slot_sprite_etc" + i + strTag, eType == CItem.e_Type.etc);
            ActiveUI("slot_sprite_part" + i + strTag, eType == CItem.e_Type.part);
            ActiveUI("slot_sprite_relic" + i + strTag, eType == CItem.e_Type.relic);
            ActiveUI("slot_sprite_cha" + i + strTag, eType == CItem.e_Type.character);

            switch (eType)
            {
                // Each branch reads the type-specific table entry for its icon and maps the
                // entry's grade to a rarity color through the advance control.
                case CItem.e_Type.rune:
                    stRuneInfo runeInfo = ItemControl.GetRuneInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_rune" + i + strTag, runeInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor((byte)runeInfo.eGrade));
                    break;
                case CItem.e_Type.material:
                    stMaterialInfo materialInfo = ItemControl.GetMaterialInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_material" + i + strTag, materialInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor(materialInfo.btGrade));
                    break;
                case CItem.e_Type.etc:
                    stEtcInfo etcInfo = ItemControl.GetEtcInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_etc" + i + strTag, etcInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor(etcInfo.btGrade));
                    break;
                case CItem.e_Type.part:
                    stPartInfo partInfo = ItemControl.GetPartInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_part" + i + strTag, partInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor(partInfo.btGrade));
                    break;
                case CItem.e_Type.relic:
                    stRelicInfo relicInfo = ItemControl.GetRelicInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_relic" + i + strTag, relicInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor(relicInfo.btGrade));
                    break;
                case CItem.e_Type.character:
                    stItemChaInfo characterInfo = ItemControl.GetItemChaInfo(item.iItemIndex);
                    EditUISprite("slot_sprite_cha" + i + strTag, characterInfo.strIcon);
                    SetColor("first_event_reward_rarity" + i + strTag, AdvanceControl.GetMasteryColor(characterInfo.btGrade));
                    break;
                default:
                    break;
            }

            // A count of 1 or less hides the count label. Larger counts are shown after formatting
            // through InsertComma.
            if (item.iItemCount > 1)
            {
                ActiveUI("first_event_reward_count" + i + strTag, true);
                EditUILabelText("first_event_reward_count" + i + strTag, InsertComma(item.iItemCount.ToString()));
            }
            else
            {
                ActiveUI("first_event_reward_count" + i + strTag, false);
            }

            // Pressing a slot sends the item index to EH_btn_PressItemDetail, and releasing it
            // calls EH_btn_ReleaseItemDetail.
            EditButtonLinkScript("first_event_reward" + i + strTag, this, UIButtonMessage.Trigger.OnPress);
            EditButtonLinkFunction("first_event_reward" + i + strTag, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            SetUIData("first_event_reward" + i + strTag, item.iItemIndex, UIButtonMessage.Trigger.OnPress);

            EditButtonLinkScript("first_event_reward" + i + strTag, this, UIButtonMessage.Trigger.OnRelease);
            EditButtonLinkFunction("first_event_reward" + i + strTag, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        }

        CSoundControl SoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        SoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this);

        // Saved only after the rewards and the claimed index are both in the user data.
        CSingleton<CFileControl>.Instance.SaveFile();

        // Start is called directly, and only while the special event UI singleton exists.
        if (CSingletonMono<CChildSpecialEventUI>.Instance != null)
        {
            CSingletonMono<CChildSpecialEventUI>.Instance.Start();
        }
    }

    /// <summary>
    /// Opens a detail popup for a live item while its button is held, and the OnPress data must be
    /// an stLiveItem. Nothing opens if the popup is already present or the item index is 0.
    /// EH_btn_release_liveitem closes it.
    /// </summary>
    public void EH_btn_press_liveitem(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
        {
            return;
        }
        stLiveItem liveitem = (stLiveItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (GetUI("popup_liveitem_ex(Clone)") == null && liveitem.iItemIndex != 0)
        {
            GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_liveitem_ex"));
            AddDynamicUI(pUI.transform, "Anchor");
            AddPopupUI(pUI.name);

            // Items from the potion section (etc items) read their name, text and icon from the etc item table.
            // Every other section uses a built-in buff icon and localized text chosen by live
            // type.
            if (liveitem.eSection == stLiveItem.e_Section.potion)
            {
                CItemControl ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

                stEtcInfo etcInfo = ItemControl.GetEtcInfo(liveitem.iItemIndex);

                EditUILabelText("txt_item_name_ex", etcInfo.iCodeName);
                EditUILabelText("txt_item_ex", etcInfo.iCodeExplain);
                EditUISprite("sprite_liveitem", etcInfo.strIcon);
            }
            else
            {
                CLanguageControl LanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                string strPath = string.Empty;
                string strText = string.Empty;
                // The live type selects the buff icon and the localized template. An unlisted type
                // leaves both empty, so the name label and the sprite name are set to empty
                // strings.
                switch (liveitem.eLiveType)
                {
                    case stLiveItem.e_LiveType.defenceup:
                        strPath = "buff_armor";
                        strText = LanguageControl.GetText(10010735);
                        break;
                    case stLiveItem.e_LiveType.attackup:
                        strPath = "buff_attack";
                        strText = LanguageControl.GetText(10010734);
                        break;
                    case stLiveItem.e_LiveType.cooldown:
                        strPath = "buff_cooltime";
                        strText = LanguageControl.GetText(10010736);
                        break;
                    case stLiveItem.e_LiveType.critical:
                        strPath = "buff_critical";
                        strText = LanguageControl.GetText(10010737);
                        break;
                    case stLiveItem.e_LiveType.expup:
                        strPath = "buff_exp";
                        strText = LanguageControl.GetText(10010739);
                        break;
                    case stLiveItem.e_LiveType.goldup:
                        strPath = "buff_gold";
                        strText = LanguageControl.GetText(10010740);
                        break;
                    case stLiveItem.e_LiveType.hpmaxup:
                        strPath = "buff_HP";
                        strText = LanguageControl.GetText(10010738);
                        break;
                    default:
                        break;
                }
                // fItemValue is truncated to one decimal place and turned into a percentage, and
                // values above 100 show only the part above 100. For example, 1.25 gives
                // floor(12.5) = 12, then 120, shown as 20. A value of 0.5 gives 50, and 1.0 gives
                // exactly 100, which stays 100.
                int iItemValue = Mathf.FloorToInt(liveitem.fItemValue * 10) * 10;
                if (iItemValue > 100)
                {
                    iItemValue -= 100;
                }
                // The template's [d] placeholder receives the number; a template without it is
                // used unchanged.
                strText = strText.Replace("[d]", iItemValue.ToString());

                EditUILabelText("txt_item_name_ex", strText);
                EditUISprite("sprite_liveitem", strPath);

                // A positive language code takes priority for the description, so strComment is
                // shown only when no code is set.
                if (liveitem.iCodeName > 0)
                {
                    EditUILabelText("txt_item_ex", liveitem.iCodeName);
                }
                else
                {
                    EditUILabelText("txt_item_ex", liveitem.strComment);
                }
            }
        }
    }

    /// <summary>
    /// Closes the popup opened by EH_btn_press_liveitem, found by its clone name.
    /// </summary>
    public void EH_btn_release_liveitem()
    {
        RemovePopupUI("popup_liveitem_ex(Clone)");
    }




    public float fPressedTime
    {
        get { return m_fPressedTime; }
        set { m_fPressedTime = value; }
    }

    /// <summary>
    /// Returns the stored dictionary itself, keyed by widget name and then by trigger, so callers
    /// that change it change the button message registry.
    /// </summary>
    public Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>> dicUIButtonMessage { get { return m_dicUIButtonMessage; } }

    public string strThisScene { get { return m_strThisScene; } set { m_strThisScene = value; } }











    // Label


    public CMessageProcess EditUILabelTextMessageProcess(string strUIName, string strValue, float fMaxWidth = 0f, byte btMaxLine = 1, bool bReset = false)
    {
        // A zero width means no limit was given, so the full screen width is used as the line
        // width.
        if (fMaxWidth == 0) fMaxWidth = Screen.width;
        // With bReset, every process made by earlier calls is cleared and dropped before the new
        // one starts, so only the new text stays tracked.
        if (bReset)
        {
            for (int i = 0; i < m_lstMessageProcess.Count; i++)
            {
                m_lstMessageProcess[i].ClearMessage(true);
            }
            m_lstMessageProcess.Clear();
        }

        CMessageProcess pNew = new CMessageProcess();
        pNew.SetFontInterval(fMaxWidth, 20f, btMaxLine);
        // The label is fetched with GetUI rather than SetUI, so there is no early return and the
        // named label must exist.
        pNew.pUILabel = (UILabel)GetUI(strUIName);
        pNew.pUILabel.text = string.Empty;
        // A top-left pivot with free resizing lets the label grow right and down from a fixed
        // corner as text is added.
        pNew.pUILabel.pivot = UILabel.Pivot.TopLeft;
        pNew.pUILabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        pNew.textParent = pNew.pUILabel.transform.parent;
        pNew.strText = strValue;
        pNew.iTextCount = 0;
        pNew.ResetMessageText(false);
        pNew.pMessageText = pNew.GetEmptyMessageText();
        pNew.btProgresLine = 1;
        pNew.btSystemProgresLine = 0;
        pNew.pPeriodUpdate.iUpdatePeriod = 0;

        pNew.fMaxWidth = fMaxWidth;

        while (pNew.UpdateMessage()) ;

        // Kept in m_lstMessageProcess so a later call with bReset can clear it.
        m_lstMessageProcess.Add(pNew);

        return pNew;
    }
    /// <summary>
    /// Sets raw text with no localization, and does nothing when SetUI cannot find the widget.
    /// </summary>
    public void EditUILabelText(string strUIName, string strValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UILabel)m_pComponent).text = strValue;
    }

    /// <summary>
    /// Coroutine form that waits fDelay seconds of scaled time, then applies the same change.
    /// </summary>
    public IEnumerator EditUILabelText(float fDelay, string strUIName, string strValue)
    {
        yield return new WaitForSeconds(fDelay);

        EditUILabelText(strUIName, strValue);
    }

    /// <summary>
    /// Localized variant. The language code is stored on the label even when the lookup yields
    /// nothing, but the font and text change only for non-empty text, so a missing string leaves
    /// the previous text visible.
    /// </summary>
    public void EditUILabelText(string strUIName, int iCodeString)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        UILabel pUILabel = ((UILabel)m_pComponent);
        pUILabel.languageCode = iCodeString;

        CLanguageControl LanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strLang = LanguageControl.GetText(iCodeString);
        if (!string.IsNullOrEmpty(strLang))
        {
            LanguageControl.SetLanFont(pUILabel.bitmapFont);
            pUILabel.text = strLang;
        }
    }

    /// <summary>
    /// SetUI only confirms the widget exists here. The value comes from the UIInput reached through
    /// GetUI, so the named object must carry a UIInput.
    /// </summary>
    public string GetUIPasswordText(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return string.Empty;
        }

        return GetUI(strUIName).GetComponent<UIInput>().value;
    }

    public string GetUILabelText(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return string.Empty;
        }

        return ((UILabel)m_pComponent).text;
    }

    public void SetUILabelFont(string strUIName, UIFont font)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UILabel)m_pComponent).font = font;
    }

    public void SetUILabelGradientTop(string strUIName, Color color)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UILabel)m_pComponent).gradientTop = color;
    }

    public void SetUILabelGradientBotton(string strUIName, Color color)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UILabel)m_pComponent).gradientBottom = color;
    }

    public UIFont GetUILabelFont(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        return ((UILabel)m_pComponent).font;
    }

    /// <summary>
    /// Same result as GetUILabelText; both return an empty string when the widget is missing.
    /// </summary>
    public string GetLabelText(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return string.Empty;
        }

        return ((UILabel)m_pComponent).text;
    }

    /// <summary>
    /// NGUI reports the width in whole pixels; it is widened to float here.
    /// </summary>
    public float GetUILabelWidth(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0;
        }

        return ((UILabel)m_pComponent).width;
    }

    /// <summary>
    /// Falls back to 1 rather than 0 when the widget is missing, and otherwise reads the y of the
    /// label's relativeSize.
    /// </summary>
    public float GetUILabelY(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 1f;
        }

        return ((UILabel)m_pComponent).relativeSize.y;
    }

    public float GetUILabelHeight(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0;
        }

        return ((UILabel)m_pComponent).height;
    }







    // Sprite


    public Color GetUISpriteColor(string strUIName)
    {
        // Works on any UIWidget, not only sprites; a missing widget reports white.
        if (!SetUI(strUIName))
        {
            return Color.white;
        }

        return ((UIWidget)m_pComponent).color;
    }

    public void SetUISpriteColor(string strUIName, Color color)
    {
        if (!SetUI(strUIName))
        {
            return;
        }
        ((UIWidget)m_pComponent).color = color;
    }
    /// <summary>
    /// When pGameObject is given, the name lookup is skipped and the first UISprite on that object
    /// or its children is used. That sprite is also stored in m_pComponent, replacing whatever the
    /// last SetUI found.
    /// </summary>
    public void SetUISpriteAlpha(string strUIName, float fAlpha, GameObject pGameObject = null)
    {
        if (pGameObject != null)
        {
            m_pComponent = pGameObject.GetComponentInChildren(typeof(UISprite));
        }
        else if(!SetUI(strUIName))
        {
            return;
        }
        ((UIWidget)m_pComponent).alpha = fAlpha;
    }

    public IEnumerator SetUISpriteAlpha(float fDelay, string strUIName, float fAlpha, GameObject pGameObject = null)
    {
        yield return new WaitForSeconds(fDelay);

        SetUISpriteAlpha(strUIName, fAlpha, pGameObject);
    }

    public void SetUICheckbox(string strUIName, bool bValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIToggle)m_pComponent).value = bValue;
    }

    public bool GetUICheckbox(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return false;
        }

        return ((UIToggle)m_pComponent).value;
    }

    public void SetUICheckboxTweenTime(string strUIName, float fValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }
    }

    /// <summary>
    /// Only NGUI widgets report a size; anything else found under the name yields Vector2.zero, as
    /// a missing widget does.
    /// </summary>
    public Vector2 GetUIWidgetSize(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return Vector2.zero;
        }

        if (IsNGUIWidget(m_pComponent))
        {
            return ((UIWidget)m_pComponent).localSize;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Size components are truncated to whole pixels, so (120.7, 40.2) becomes 120 by 40. Objects
    /// that are not widgets are ignored.
    /// </summary>
    public void SetUIWidgetSize(string strUIName, Vector2 v2Size)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        if (IsNGUIWidget(m_pComponent))
        {
            ((UIWidget)m_pComponent).SetDimensions((int)v2Size.x, (int)v2Size.y);
        }
    }

    public void SetUIWidgetDepth(string strUIName, int iDepth)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        if (IsNGUIWidget(m_pComponent))
        {
            ((UIWidget)m_pComponent).depth = iDepth;
        }
    }

    /// <summary>
    /// Looks the sprite name up only in the atlas currently assigned to the named sprite.
    /// </summary>
    public UISpriteData GetUISpriteDataAtlas(string strUIName, string strName)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        return ((UISprite)m_pComponent).atlas.GetSprite(strName);
    }

    public void EditUISpriteAtlas(string strUIName, UIAtlas pAtlas)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).atlas = pAtlas;
    }

    /// <summary>
    /// Changes only the sprite name, so the name must exist in the sprite's current atlas;
    /// EditUISpriteAtlas switches atlases first when needed.
    /// </summary>
    public void EditUISprite(string strUIName, string strName)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).spriteName = strName;
    }

    public void EditUISpriteType(string strUIName, UIBasicSprite.Type type)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).type = type;
    }

    public void EditUISpriteFillDirection(string strUIName, UIBasicSprite.FillDirection direction)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).fillDirection = direction;
    }

    public void EditUISpriteInvert(string strUIName, bool bValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).invert = bValue;
    }

    public float GetUISpriteFillAmount(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UISprite)m_pComponent).fillAmount;
    }

    /// <summary>
    /// Sets the fraction of the sprite drawn, which applies when the sprite type is Filled.
    /// </summary>
    public void EditUISpriteFillAmount(string strUIName, float fPercent)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UISprite)m_pComponent).fillAmount = fPercent;
    }

    public IEnumerator EditUISpriteFillAmount(float fDelay, string strUIName, float fPercent)
    {
        yield return new WaitForSeconds(fDelay);

        EditUISpriteFillAmount(strUIName, fPercent);
    }

    /// <summary>
    /// Returns the pixel width of the sprite's main texture, which for an atlas sprite is the whole
    /// atlas texture rather than the widget's on-screen width. GetUISpriteHeight below does the
    /// same for height.
    /// </summary>
    public float GetUISpriteWidth(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UISprite)m_pComponent).mainTexture.width;
    }

    public float GetUISpriteHeight(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UISprite)m_pComponent).mainTexture.height;
    }

    /// <summary>
    /// Coroutine that moves every particle system under strTarget, including inactive ones, to the
    /// named widget's draw call render queue plus iValue. The draw call may not exist yet, so while
    /// it is null the routine starts itself again with iCount + 1, and each attempt waits fDelay
    /// again. Attempts with iCount 0 to 10 can apply, and the one started with 11 stops at once.
    /// With fDelay 0.1, the last try comes after about 1.1 seconds.
    /// </summary>
    public IEnumerator SetParticleRenderQ(float fDelay, string strUIName, string strTarget, int iValue = 0, int iCount = 0)
    {
        yield return new WaitForSeconds(fDelay);

        if (!SetUI(strUIName))
        {
            yield break;
        }

        if (!IsNGUIWidget(m_pComponent))
        {
            yield break;
        }

        if (10 < iCount)
        {
            yield break;
        }

        if (((UIWidget)m_pComponent).drawCall == null)
        {
            StartCoroutine(SetParticleRenderQ(fDelay, strUIName, strTarget, iValue, iCount + 1));
            yield break;
        }

        // Example: a draw call queue of 3000 with iValue 2 puts every particle material at 3002.
        // Assigning through material gives each renderer its own material instance.
        int irenderQueue = ((UIWidget)m_pComponent).drawCall.renderQueue;

        ParticleSystem[] arrParticle = GetUI(strTarget).GetComponentsInChildren<ParticleSystem>(true);
        ParticleSystem pObject = null;
        for (int i = 0; i < arrParticle.Length; ++i)
        {
            pObject = arrParticle[i];
            pObject.GetComponent<Renderer>().material.renderQueue = irenderQueue + iValue;
        }
    }

    /// <summary>
    /// Same retry logic, but takes the target GameObject directly instead of a name, and iValue has
    /// no default.
    /// </summary>
    public IEnumerator SetParticleRenderQ(float fDelay, string strUIName, GameObject strTarget, int iValue, int iCount = 0)
    {
        yield return new WaitForSeconds(fDelay);

        if (!SetUI(strUIName))
        {
            yield break;
        }

        if (!IsNGUIWidget(m_pComponent))
        {
            yield break;
        }

        if (10 < iCount)
        {
            yield break;
        }

        if (((UIWidget)m_pComponent).drawCall == null)
        {
            StartCoroutine(SetParticleRenderQ(fDelay, strUIName, strTarget, iValue, iCount + 1));
            yield break;
        }

        int irenderQueue = ((UIWidget)m_pComponent).drawCall.renderQueue;

        ParticleSystem[] arrParticle = strTarget.GetComponentsInChildren<ParticleSystem>(true);
        ParticleSystem pObject = null;
        for (int i = 0; i < arrParticle.Length; ++i)
        {
            pObject = arrParticle[i];
            pObject.GetComponent<Renderer>().material.renderQueue = irenderQueue + iValue;
        }
    }

    /// <summary>
    /// Starts or stops the particle systems on the named object. Enabling shows the renderer,
    /// clears existing particles and plays from the start. Disabling stops the system first and
    /// then hides the renderer.
    /// </summary>
    public void ActiveParticle(string strUIName, bool bEnable = true, bool bChild = false)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ParticleSystem pParticle = null;
        ParticleSystem[] arr = m_pComponent.GetComponents<ParticleSystem>();
        if (arr != null && arr.Length > 0)
        {
            for (int i = 0; i < arr.Length; ++i)
            {
                pParticle = arr[i];
                if (bEnable)
                {
                    pParticle.GetComponent<Renderer>().enabled = bEnable;
                    pParticle.Clear();
                    pParticle.Play();
                }
                else
                {
                    pParticle.Stop();
                    pParticle.GetComponent<Renderer>().enabled = bEnable;
                }
            }
        }
        // With bChild, systems below the object are handled too. GetComponentsInChildren also
        // returns those on the object itself, so when enabling, its own systems are cleared and
        // restarted a second time.
        if (bChild && m_pComponent.transform.childCount > 0)
        {
            arr = m_pComponent.GetComponentsInChildren<ParticleSystem>(true);
            if (arr != null && arr.Length > 0)
            {
                for (int i = 0; i < arr.Length; ++i)
                {
                    pParticle = arr[i];
                    if (bEnable)
                    {
                        pParticle.GetComponent<Renderer>().enabled = bEnable;
                        pParticle.Clear();
                        pParticle.Play();
                    }
                    else
                    {
                        pParticle.Stop();
                        pParticle.GetComponent<Renderer>().enabled = bEnable;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Panel alpha applies to every widget drawn by that panel.
    /// </summary>
    public void EditUIPanelAlpha(string strUIName, float fValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIPanel)m_pComponent).alpha = fValue;
    }

    public void EditUIPanelDepth(string strUIName, int iValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIPanel)m_pComponent).depth = iValue;
    }

    /// <summary>
    /// Returns 0 both for an empty grid and for a missing one.
    /// </summary>
    public int GetUIGridChildCount(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0;
        }

        return ((UIGrid)m_pComponent).GetChildCount();
    }

    /// <summary>
    /// Stores the sort flag and repositions immediately, so the new order is applied within this
    /// call.
    /// </summary>
    public void SetUIGridSorted(string strUIName, bool bValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIGrid)m_pComponent).mSortReserve = bValue;
        ((UIGrid)m_pComponent).Reposition();
    }

    /// <summary>
    /// Only raises the repositionNow flag, so the grid applies the layout in its own later update
    /// rather than during this call.
    /// </summary>
    public void SetUIGridRepositionNow(string strUIName, bool bValue = true)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIGrid)m_pComponent).repositionNow = bValue;
    }

    public float GetUIGridCellWidth(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UIGrid)m_pComponent).cellWidth;
    }

    public float GetUIGridCellHeight(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UIGrid)m_pComponent).cellHeight;
    }

    public void UIReuseGridInitData(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).InitData(null);
    }

    public void UIReuseGridSetSorted(string strUIName, bool bValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }
    }

    public void UIReuseGridSetRepositionNow(string strUIName, bool bValue)
    {
        if (!SetUI(strUIName))
        {
            return;
        }
    }

    public IReuseCellData UIReuseGridGetCellData(string strUIName, int iIndex)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        return ((UIReuseGrid)m_pComponent).GetCellData(iIndex);
    }

    /// <summary>
    /// Finds the cell data holding the given data object and sets its selection flag; data that
    /// matches no cell is ignored.
    /// </summary>
    public void UIReuseGridSelectReuseCellData(string strUIName, object data, bool bSelect)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        CReuseCellData pCellData = ((UIReuseGrid)m_pComponent).GetCellData(data);

        if (pCellData == null)
        {
            return;
        }

        pCellData.bSelect = bSelect;
    }

    /// <summary>
    /// Same lookup as the selection setter, but sets the enable flag instead.
    /// </summary>
    public void UIReuseGridEnableReuseCellData(string strUIName, object data, bool bEnable)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        CReuseCellData pCellData = ((UIReuseGrid)m_pComponent).GetCellData(data);

        if (pCellData == null)
        {
            return;
        }

        pCellData.bEnable = bEnable;
    }

    /// <summary>
    /// Two lookups: the cell data for the data object supplies its Index, which selects the scroll
    /// view cell whose GameObject is returned. Returns null when the grid is missing or no cell
    /// holds the data.
    /// </summary>
    public GameObject UIReuseGridGetGameObjectReuseCellData(string strUIName, object data)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        CReuseCellData pCellData = ((UIReuseGrid)m_pComponent).GetCellData(data);

        if (pCellData == null)
        {
            return null;
        }

        return UIReuseGridGetScrollViewCell(strUIName, pCellData.Index).gameObject;
    }

    public UIReuseScrollViewCell UIReuseGridGetScrollViewCell(string strUIName, int iIndex)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        return ((UIReuseGrid)m_pComponent).GetScrollViewCell(iIndex);
    }

    public UIReuseScrollViewCell UIReuseGridGetScrollViewCell(string strUIName, string strName)
    {
        if (!SetUI(strUIName))
        {
            return null;
        }

        return ((UIReuseGrid)m_pComponent).GetScrollViewCell(strName);
    }

    public int UIReuseGridMaxCellData(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0;
        }

        return ((UIReuseGrid)m_pComponent).MaxCellData;
    }

    public float UIReuseGridGetCellWidth(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UIReuseGrid)m_pComponent).m_cellWidth;
    }

    public float UIReuseGridGetCellHeight(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return 0f;
        }

        return ((UIReuseGrid)m_pComponent).m_cellHeight;
    }

    /// <summary>
    /// Update defaults to true here, while the insert and remove calls below require it explicitly.
    /// </summary>
    public void UIReuseGridAddItem(string strUIName, IReuseCellData ListData, bool Update = true)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).AddItem(ListData, Update);
    }

    public void UIReuseGridInsertItem(string strUIName, int idx, IReuseCellData ListData, bool Update)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).InsertItem(idx, ListData, Update);
    }

    public void UIReuseGridRemoveItem(string strUIName, IReuseCellData ListData, bool Update)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).RemoveItem(ListData, Update);
    }

    /// <summary>
    /// Removes all items from the reuse grid; Update defaults to true.
    /// </summary>
    public void UIReuseGridClearItem(string strUIName, bool Update = true)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).ClearItem(Update);
    }

    public void UIReuseGridUpdateAllCellData(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return;
        }

        ((UIReuseGrid)m_pComponent).UpdateAllCellData();
    }

    /// <summary>
    /// Reports whether a SpringPanel on the named panel is enabled; a panel without one reports
    /// false.
    /// </summary>
    public bool GetSpringPanelEnable(string strUIName)
    {
        if (!SetUI(strUIName))
        {
            return false;
        }

        SpringPanel sp = (SpringPanel)((UIPanel)m_pComponent).GetComponent(typeof(SpringPanel));
        if (sp == null)
        {
            return false;
        }

        return sp.enabled;
    }

    /// <summary>
    /// A null texture is rejected before the lookup, so this method cannot clear a texture.
    /// </summary>
    public void EditUITexture(string strUIName, Texture2D texture2d)
    {
        if (texture2d == null)
        {
            return;
        }

        if (!SetUI(strUIName))
        {
            return;
        }

        ((UITexture)m_pComponent).mainTexture = texture2d;
    }
}
