/*
 * Runs the language-selection popup. Start either builds the flag-set popup or reuses one already
 * registered, then wires twelve language buttons to EH_btn_option_lang, each with its own E_LANG
 * value as payload, and wires the close button to the parent UI's RemovePopupUI. A click reads
 * that payload and turns it into a checkbox name. EH_btn_option_value turns the name back into a
 * language, applies it through the option control if it differs, refreshes the language labels on
 * the title and option screens, and saves the account. The popup is then removed.
 */
using Base;
using UnityEngine;

/// <summary>
/// A child UI that does all its work through the inherited m_CUI: element lookup, button wiring,
/// per-button data and the popup stack.
/// </summary>
public class CChildSelectLanguageUI : CChildUI
{
    private void OnDestroy()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
        // The suffix is passed with every element name below. The popup's lookup key
        // "demong_Flag_set(Clone)_lang" is the prefab copy's name plus this suffix, and the same
        // literal key appears again in EH_btn_option_lang, so the two must change together.
        string LangUIName = "_lang";
        // A popup registered by an earlier opening is reused and only gets its child ID
        // reassigned. This keeps a second copy of the prefab from being created.
        if (m_CUI.GetUI("demong_Flag_set(Clone)" + LangUIName) == null)
        {
            // Unity names an instantiated copy after its prefab with "(Clone)" appended, which is
            // where the "(Clone)" part of the lookup key comes from.
            GameObject pc_LangUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_Flag_set"));

            m_CUI.AddDynamicUI(pc_LangUI.transform, "Anchor", LangUIName);
            m_CUI.AddPopupUI(pc_LangUI.name, CChildUI.EChildID.selectLanguage);
        }
        else
        {
            m_CUI.SetPopupChildID("demong_Flag_set(Clone)" + LangUIName, CChildUI.EChildID.selectLanguage);
        }

        // 버튼 정보 설정
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_kor", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        // Each language button gets three calls: the script to message, the handler name and the
        // payload. The handler is bound by a string, so renaming EH_btn_option_lang breaks the
        // wiring without a compile error.
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_kor", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_kor", LangUIName), COptionControl.E_LANG.LANG_KOR, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_jpn", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_jpn", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_jpn", LangUIName), COptionControl.E_LANG.LANG_JAP, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_eng", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_eng", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_eng", LangUIName), COptionControl.E_LANG.LANG_ENG, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_chi", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_chi", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_chi", LangUIName), COptionControl.E_LANG.LANG_CHI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_tha", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_tha", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_tha", LangUIName), COptionControl.E_LANG.LANG_THA, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_fra", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_fra", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_fra", LangUIName), COptionControl.E_LANG.LANG_FRA, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_rus", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_rus", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_rus", LangUIName), COptionControl.E_LANG.LANG_RUS, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_ger", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_ger", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_ger", LangUIName), COptionControl.E_LANG.LANG_GER, UIButtonMessage.Trigger.OnClick);
        // The button names and enum names don't always match: "inni" carries LANG_IND, "jpn"
        // carries LANG_JAP and "tai" carries LANG_TAI. The pairs set here are what the handler
        // sees.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_inni", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_inni", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_inni", LangUIName), COptionControl.E_LANG.LANG_IND, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_tai", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_tai", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_tai", LangUIName), COptionControl.E_LANG.LANG_TAI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_esp", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_esp", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_esp", LangUIName), COptionControl.E_LANG.LANG_ESP, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_langage_por", LangUIName), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_langage_por", LangUIName), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_langage_por", LangUIName), COptionControl.E_LANG.LANG_POR, UIButtonMessage.Trigger.OnClick);

        // The close button's target is m_CUI itself, not this child, so the click calls the
        // parent's RemovePopupUI directly.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", LangUIName), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", LangUIName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    }


    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
    }

    /// <summary>
    /// data is cast to GameObject, the clicked button, and its name is the key for the payload
    /// stored in Start. A button with no payload returns early, and then the popup stays open.
    /// </summary>
    void EH_btn_option_lang(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        // The payload is the boxed E_LANG stored by SetUIData in Start, read a second time here
        // and unboxed for the switch.
        switch ((COptionControl.E_LANG)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick)) // 언어 옵션 변경
        {
            // Maps each language to a checkbox name that EH_btn_option_value maps back to the same
            // language. The numbering doesn't follow the button order in Start: ENG is 02 and JAP
            // is 03. For example, Btt_langage_jpn carries LANG_JAP, which gives "Lang_Checkbox03"
            // and then LANG_JAP again. A value with no case here calls nothing but still reaches
            // the removal below.
            case COptionControl.E_LANG.LANG_KOR:
                EH_btn_option_value("Lang_Checkbox01");
                break;
            case COptionControl.E_LANG.LANG_ENG:
                EH_btn_option_value("Lang_Checkbox02");
                break;
            case COptionControl.E_LANG.LANG_JAP:
                EH_btn_option_value("Lang_Checkbox03");
                break;
            case COptionControl.E_LANG.LANG_CHI:
                EH_btn_option_value("Lang_Checkbox04");
                break;
            case COptionControl.E_LANG.LANG_THA:
                EH_btn_option_value("Lang_Checkbox05");
                break;
            case COptionControl.E_LANG.LANG_FRA:
                EH_btn_option_value("Lang_Checkbox06");
                break;
            case COptionControl.E_LANG.LANG_RUS:
                EH_btn_option_value("Lang_Checkbox07");
                break;
            case COptionControl.E_LANG.LANG_GER:
                EH_btn_option_value("Lang_Checkbox08");
                break;
            case COptionControl.E_LANG.LANG_IND:
                EH_btn_option_value("Lang_Checkbox09");
                break;
            case COptionControl.E_LANG.LANG_TAI:
                EH_btn_option_value("Lang_Checkbox10");
                break;
            case COptionControl.E_LANG.LANG_ESP:
                EH_btn_option_value("Lang_Checkbox11");
                break;
            case COptionControl.E_LANG.LANG_POR:
                EH_btn_option_value("Lang_Checkbox12");
                break;
        }

        // Any click that carries a payload closes the popup, even when the chosen language is
        // already active.
        m_CUI.RemovePopupUI("demong_Flag_set(Clone)_lang", true);
    }

    /// <summary>
    /// The option control is fetched from the client singleton and cast on each call, so this
    /// always acts on the current instance.
    /// </summary>
    void EH_btn_option_value(string objectName)
    {
        COptionControl optionPlayer = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Each case assigns eLang and calls SetLang only when the language actually changes.
        // Picking the current language, or passing a name with no case, changes nothing here, but
        // the label refresh and the save below still run.
        switch (objectName)
        {
            case "Lang_Checkbox01":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_KOR)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_KOR;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox02":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_ENG)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_ENG;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox03":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_JAP)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_JAP;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox04":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_CHI)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_CHI;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox05":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_THA)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_THA;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox06":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_FRA)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_FRA;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox07":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_RUS)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_RUS;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox08":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_GER)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_GER;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox09":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_IND)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_IND;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox10":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_TAI)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_TAI;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox11":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_ESP)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_ESP;
                    optionPlayer.SetLang();
                }
                break;
            case "Lang_Checkbox12":
                if (optionPlayer.eLang != COptionControl.E_LANG.LANG_POR)
                {
                    optionPlayer.eLang = COptionControl.E_LANG.LANG_POR;
                    optionPlayer.SetLang();
                }
                break;
        }

        // The title UI instance can be null, for example when no title screen exists, so its
        // labels are refreshed only if it is present.
        CTitleUI title = CSingletonMono<CTitleUI>.Instance;
        if (title != null)
            title.ResetLanguageLabel();

        // The option child is looked up by ID and may be absent. When it exists, its language
        // label is refreshed too, so both screens show the new setting.
        CChildOptionUI option = (CChildOptionUI)m_CUI.GetChildUI(CChildUI.EChildID.option);
        if (option != null)
            option.ResetLanguageLabel();

        // The account is saved on every call, whether or not the language changed, so the selected
        // language persists.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }
}
