/*
 * Builds and drives the options popup: it makes sure the option panel exists, wires every button
 * to a handler by name, and sets the checkbox groups from the stored settings. Each setting is a
 * group of checkboxes that acts as a radio group through the EH_btn_radio coroutine. A click runs
 * that coroutine and then EH_btn_option_value, which copies the choice into COptionControl,
 * applies it and saves the account. Start must run before clicks arrive, because it links the
 * buttons that call the EH_ handlers here. The same class also handles link-outs, coupon, logout,
 * purchase restore and the purchase result popup.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Child UI for the option screen, working through the parent UI object m_CUI inherited from
/// CChildUI.
/// </summary>
public class CChildOptionUI : CChildUI
{
	#region Method
	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Order matters: the panel is created before any lookup by object name, and the handlers are
	/// linked before the stored values are shown.
	/// </summary>
	void Start()
	{
		// Unity appends "(Clone)" to instantiated objects, so this name matches the panel added
		// below and stops a second copy on a later Start.
		if (m_CUI.GetUI("demong_option_set(Clone)") == null)
		{
			GameObject instance = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_option_set"));
			// Attaches the new panel under the "Anchor" object and registers it as a popup under
			// EChildID.option, so "RemovePopupUI" can close it.
			m_CUI.AddDynamicUI(instance.transform, "Anchor", "");
			m_CUI.AddPopupUI(instance.name, EChildID.option);
		}

		// The close button targets m_CUI, not this child, so the linked function name is looked up
		// on the parent UI.
		m_CUI.EditButtonLinkScript("Btt_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		////////////////////////////////////////////////////////////////////////////////////////
		//option_set
		////////////////////////////////////////////////////////////////////////////////////////
		m_CUI.EditButtonLinkScript("BGM_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		// Each button needs both calls: one sets the receiving object and one sets the method
		// name. The two boxes of a group share one handler, which tells them apart by the clicked
		// object's name.
		m_CUI.EditButtonLinkFunction("BGM_Checkbox01", "EH_btn_option_bgm", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("BGM_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("BGM_Checkbox02", "EH_btn_option_bgm", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("event_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("event_Checkbox01", "EH_btn_option_event", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("event_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("event_Checkbox02", "EH_btn_option_event", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("FXS_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("FXS_Checkbox01", "EH_btn_option_fsx", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("FXS_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("FXS_Checkbox02", "EH_btn_option_fsx", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("graphic_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("graphic_Checkbox01", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("graphic_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("graphic_Checkbox02", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("graphic_Checkbox03", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("graphic_Checkbox03", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("control_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("control_Checkbox01", "EH_btn_option_control", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("control_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("control_Checkbox02", "EH_btn_option_control", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Vibration_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Vibration_Checkbox01", "EH_btn_option_vibration", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Vibration_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Vibration_Checkbox02", "EH_btn_option_vibration", UIButtonMessage.Trigger.OnClick);

		// The language button is routed to m_CUI, so its handler lives on the parent UI.
		m_CUI.EditButtonLinkScript("Btt_langage", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_langage", "EH_btn_GoSelectLanguage", UIButtonMessage.Trigger.OnClick);

		ResetLanguageLabel();

		m_CUI.EditButtonLinkScript("Btt_coupon", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_coupon", "EH_btn_Coupon", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_google_logout", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_google_logout", "EH_btn_Logout_GooglePlay", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_guest_logout", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_guest_logout", "EH_btn_Logout_Guest", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_restore", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_restore", "EH_btn_RestorePurChases", UIButtonMessage.Trigger.OnClick);

		// Reads the stored settings once; every group below is checked from these values with the
		// short 0.02 s delay.
		COptionControl cControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// An eGraphic value outside the three cases starts no coroutine, so no graphic box is set
		// here.
		switch (cControl.eGraphic)
		{
			case COptionControl.E_GRAPHIC.GRAPHIC_HIGH:   StartCoroutine(EH_btn_radio("graphic_Checkbox01", "graphic_Checkbox0", 3, 0.02f)); break;
			case COptionControl.E_GRAPHIC.GRAPHIC_NORMAL: StartCoroutine(EH_btn_radio("graphic_Checkbox02", "graphic_Checkbox0", 3, 0.02f)); break;
			case COptionControl.E_GRAPHIC.GRAPHIC_LOW:    StartCoroutine(EH_btn_radio("graphic_Checkbox03", "graphic_Checkbox0", 3, 0.02f)); break;
		}

		//bgm
		if (cControl.eSound == COptionControl.E_SOUND.SOUND_ON)
			StartCoroutine(EH_btn_radio("BGM_Checkbox01", "BGM_Checkbox0", 2, 0.02f));
		else
			StartCoroutine(EH_btn_radio("BGM_Checkbox02", "BGM_Checkbox0", 2, 0.02f));

		//sound
		if (cControl.eFx == COptionControl.E_FX.FX_ON)
			StartCoroutine(EH_btn_radio("FXS_Checkbox01", "FXS_Checkbox0", 2, 0.02f));
		else
			StartCoroutine(EH_btn_radio("FXS_Checkbox02", "FXS_Checkbox0", 2, 0.02f));

		//event
		if (cControl.eAlaram == COptionControl.E_ALARM.ALARM_ON)
			StartCoroutine(EH_btn_radio("event_Checkbox01", "event_Checkbox0", 2, 0.02f));
		else
			StartCoroutine(EH_btn_radio("event_Checkbox02", "event_Checkbox0", 2, 0.02f));

		// CONTROL_FIX maps to box 01; any other value checks box 02.
		if (cControl.eControl == COptionControl.E_CONTROL.CONTROL_FIX)
			StartCoroutine(EH_btn_radio("control_Checkbox01", "control_Checkbox0", 2, 0.02f));
		else
			StartCoroutine(EH_btn_radio("control_Checkbox02", "control_Checkbox0", 2, 0.02f));

		if (cControl.eVibrate == COptionControl.E_VIBRATE.VIBRATE_ON)
			StartCoroutine(EH_btn_radio("Vibration_Checkbox01", "Vibration_Checkbox0", 2, 0.02f));
		else
			StartCoroutine(EH_btn_radio("Vibration_Checkbox02", "Vibration_Checkbox0", 2, 0.02f));

		m_CUI.EditUILabelText("txt_version", ResourceSwitcher.GetCurrentVersionName());

		// The Google logout button is always shown, and all three platform icons are hidden.
		m_CUI.ActiveUI("Btt_google_logout", true, false);
		SetTextGoogleLogin();
		m_CUI.ActiveUI("icon_google", false, false);
		m_CUI.ActiveUI("icon_gamecenter", false, false);
		m_CUI.ActiveUI("icon_gamecircle", false, false);
		// Only x is changed to 0; y and z keep the label's current local position.
		Vector3 vUIPosition = m_CUI.GetLocalPosition("Label_login_google", false);
		vUIPosition.x = 0.0f;
		m_CUI.SetLocalPosition("Label_login_google", vUIPosition, null);

		m_CUI.EditButtonLinkScript("Btt_facebook_menu", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_facebook_menu", "EH_btn_facebook", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_cafe_menu", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_cafe_menu", "EH_btn_cafe", UIButtonMessage.Trigger.OnClick);

		// The cafe button is shown only when the stored country code is exactly "KR".
		m_CUI.ActiveUI("Btt_cafe_menu", CSingleton<CGlobalUI>.Instance.m_strCountry == "KR", false);

		// The privacy button is shown only when isEuropeanUnion() is true, and its click goes to
		// the CMainUI singleton.
		m_CUI.ActiveUI("Btt_privacy_menu", cControl.isEuropeanUnion(), false);
		m_CUI.EditButtonLinkScript("Btt_privacy_menu", CSingletonMono<CMainUI>.Instance, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_privacy_menu", "EH_btn_Privacy_Panel", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Public so it can be called again after the language changes; the flag sprite follows the
	/// stored eLang.
	/// </summary>
	public void ResetLanguageLabel()
	{
		COptionControl cControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// A language not listed leaves the current sprite unchanged.
		switch (cControl.eLang)
		{
			case COptionControl.E_LANG.LANG_ENG: m_CUI.EditUISprite("image_flag", "English"); break;
			case COptionControl.E_LANG.LANG_KOR: m_CUI.EditUISprite("image_flag", "korea"); break;
			case COptionControl.E_LANG.LANG_JAP: m_CUI.EditUISprite("image_flag", "japan"); break;
			case COptionControl.E_LANG.LANG_CHI: m_CUI.EditUISprite("image_flag", "china"); break;
			case COptionControl.E_LANG.LANG_THA: m_CUI.EditUISprite("image_flag", "thailand"); break;
			case COptionControl.E_LANG.LANG_FRA: m_CUI.EditUISprite("image_flag", "flag_fra"); break;
			case COptionControl.E_LANG.LANG_RUS: m_CUI.EditUISprite("image_flag", "comment_box"); break;
			case COptionControl.E_LANG.LANG_GER: m_CUI.EditUISprite("image_flag", "flag_ger"); break;
			case COptionControl.E_LANG.LANG_IND: m_CUI.EditUISprite("image_flag", "inni"); break;
			case COptionControl.E_LANG.LANG_TAI: m_CUI.EditUISprite("image_flag", "taiwan"); break;
			case COptionControl.E_LANG.LANG_ESP: m_CUI.EditUISprite("image_flag", "spain"); break;
			case COptionControl.E_LANG.LANG_POR: m_CUI.EditUISprite("image_flag", "portugal"); break;
		}
	}

	/// <summary>
	/// Opens one of two fixed pages depending on whether the country code is "KR".
	/// </summary>
	void EH_btn_facebook()
	{
		if (CSingleton<CGlobalUI>.Instance.m_strCountry == "KR")
			Application.OpenURL("https://www.facebook.com/calmetrogames");
		else
			Application.OpenURL("https://www.facebook.com/CalmeTro");
	}

	void EH_btn_cafe()
	{
		Application.OpenURL("http://cafe.naver.com/demonghunters");
	}

	/// <summary>
	/// Public so the label can be refreshed after a login change; the text id picked depends on
	/// whether the social local user is authenticated.
	/// </summary>
	public void SetTextGoogleLogin()
	{
		CLanguageControl cControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated())
			m_CUI.EditUILabelText("Label_login_google", cControl.GetText(10000103));
		else
			m_CUI.EditUILabelText("Label_login_google", cControl.GetText(10000286));
	}

	/// <summary>
	/// Overrides the base escape hook and always returns false for this popup.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
	}
	#endregion

	#region Corouitine
	/// <summary>
	/// Makes a group of checkboxes act as radio buttons. objecName is the clicked box,
	/// objectNameHeader plus an index 1..optionLength gives each box in the group, and fDelay is
	/// waited first.
	/// </summary>
	IEnumerator EH_btn_radio(string objecName, string objectNameHeader, short optionLength, float fDelay)
	{
		// The state is read only after this wait, so it is read after the click has been handled.
		yield return new WaitForSeconds(fDelay);

		// The clicked box's state decides whether the others are cleared.
		bool bUIChecked = m_CUI.GetUICheckbox(objecName);
		short ssCheckCount = 0;
		string objectName = "";

		// Example: header "graphic_Checkbox0", length 3, click on box 02 while 01 is checked. Box
		// 02 reads checked, so 01 and 03 are cleared, the count ends at 1 and nothing is forced.
		for (int i = 1; i <= optionLength; ++i)
		{
			objectName = m_CUI.SbString(objectNameHeader, i);

			// If the clicked box reads unchecked, the others are left as they are and only
			// counted.
			if (bUIChecked == true)
			{
				if (objecName != objectName)
					m_CUI.SetUICheckbox(objectName, false);
			}

			if (m_CUI.GetUICheckbox(objectName))
				++ssCheckCount;

			// Every box in the group gets a 0.2 s tween time, whatever its state.
			m_CUI.SetUICheckboxTweenTime(objectName, 0.2f);
		}

		// If no box is left checked, for example when a checked box was clicked off, the clicked
		// box is checked again, so the group is never empty.
		if (ssCheckCount == 0)
			m_CUI.SetUICheckbox(objecName, true);
	}
	#endregion

	#region EventHandler
	/// <summary>
	/// Maps a checkbox name to a setting value and applies it. A null or unknown name changes
	/// nothing but still saves the account.
	/// </summary>
	void EH_btn_option_value(string objectName)
	{
		COptionControl cControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		
		if(objectName != null)
		{
			switch (objectName)
			{
			case "graphic_Checkbox01":
				cControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_HIGH;
				cControl.SetGraphic();
				break;
			case "graphic_Checkbox02":
				cControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_NORMAL;
				cControl.SetGraphic();
				break;
			case "graphic_Checkbox03":
				cControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_LOW;
				cControl.SetGraphic();
				break;
			// Turning BGM on also turns effects on, and BGM off turns effects off, so the effect
			// group can differ from what its checkboxes show until Start runs again.
			case "BGM_Checkbox01":
				cControl.eSound = COptionControl.E_SOUND.SOUND_ON;
				cControl.SetSound();

				cControl.eFx = COptionControl.E_FX.FX_ON;
				// The flag is sent to the Android side as the string "true" or "false", read back
				// from eFx after the assignment.
				AndroidManager.Instance.requestSetFX(cControl.eFx != COptionControl.E_FX.FX_ON ? "false" : "true");
				cControl.SetFX();
				break;
			case "BGM_Checkbox02":
				cControl.eSound = COptionControl.E_SOUND.SOUND_OFF;
				cControl.SetSound();

				cControl.eFx = COptionControl.E_FX.FX_OFF;
				AndroidManager.Instance.requestSetFX(cControl.eFx != COptionControl.E_FX.FX_ON ? "false" : "true");
				cControl.SetFX();
				break;
			case "FXS_Checkbox01":
				cControl.eFx = COptionControl.E_FX.FX_ON;
				AndroidManager.Instance.requestSetFX(cControl.eFx != COptionControl.E_FX.FX_ON ? "false" : "true");
				cControl.SetFX();
				break;
			case "FXS_Checkbox02":
				cControl.eFx = COptionControl.E_FX.FX_OFF;
				AndroidManager.Instance.requestSetFX(cControl.eFx != COptionControl.E_FX.FX_ON ? "false" : "true");
				cControl.SetFX();
				break;
			case "event_Checkbox01":
				cControl.eAlaram = COptionControl.E_ALARM.ALARM_ON;
				cControl.SetAlarm();
				break;
			case "event_Checkbox02":
				cControl.eAlaram = COptionControl.E_ALARM.ALARM_OFF;
				cControl.SetAlarm();
				break;
			// Control and vibration only store the value; no apply call is made for them here,
			// only the save below.
			case "control_Checkbox01":
				cControl.eControl = COptionControl.E_CONTROL.CONTROL_FIX;
				break;
			case "control_Checkbox02":
				cControl.eControl = COptionControl.E_CONTROL.CONTROL_FREE;
				break;
			case "Vibration_Checkbox01":
				cControl.eVibrate = COptionControl.E_VIBRATE.VIBRATE_ON;
				break;
			case "Vibration_Checkbox02":
				cControl.eVibrate = COptionControl.E_VIBRATE.VIBRATE_OFF;
				break;
		  }
		}

		// Runs after every click, so each change is written at once.
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	/// <summary>
	/// Each group handler first starts the radio update for its group, then applies the value. Both
	/// use the clicked GameObject's name, so the cast to GameObject assumes data is that object.
	/// </summary>
	void EH_btn_option_graphic(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "graphic_Checkbox0", 3, 0.02f));
		EH_btn_option_value(((GameObject)data).name);
	}

	void EH_btn_option_bgm(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "BGM_Checkbox0", 2, 0.02f));
		EH_btn_option_value(((GameObject)data).name); // set
	}
    
	void EH_btn_option_fsx(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "FXS_Checkbox0", 2, 0.02f));
		EH_btn_option_value(((GameObject)data).name);
	}

	/// <summary>
	/// Event, control and vibration groups wait 0.2 s before updating the radio state, while
	/// graphic, BGM and effects wait 0.02 s.
	/// </summary>
	void EH_btn_option_event(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "event_Checkbox0", 2, 0.2f));
		EH_btn_option_value(((GameObject)data).name);
	}
	void EH_btn_option_battle(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "invite_Checkbox0", 2, 0.2f));
		EH_btn_option_value(((GameObject)data).name);
	}

	void EH_btn_option_control(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "control_Checkbox0", 2, 0.2f));
		EH_btn_option_value(((GameObject)data).name);
	}

	void EH_btn_option_vibration(object data)
	{
		StartCoroutine(EH_btn_radio(((GameObject)data).name, "Vibration_Checkbox0", 2, 0.2f));
		EH_btn_option_value(((GameObject)data).name);
	}

	/// <summary>
	/// Opens the coupon dialog from the plugin.
	/// </summary>
	void EH_btn_Coupon()
	{
		//쿠폰등록창
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.showCouponDialog(true);
	}

	void EH_btn_CouponInput()
	{
	}

	/// <summary>
	/// The login manager call comes first, and the confirm popup is shown only if that call returns
	/// true.
	/// </summary>
	void EH_btn_Logout_GooglePlay()
	{
		if (CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.option) == false)
			return;

		CLanguageControl cControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// OK calls onLogoutGoogle on this object, and No calls RemovePopupUI on m_CUI.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(cControl.GetText(10006023), null, "onLogoutGoogle", "RemovePopupUI", this, m_CUI, m_CUI, null);
	}

	/// <summary>
	/// Asks for confirmation with the same text as the Google logout; OK goes to onLogoutGuest.
	/// </summary>
	void EH_btn_Logout_Guest()
	{
		CLanguageControl cControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(cControl.GetText(10006023), null, "onLogoutGuest", "RemovePopupUI", this, m_CUI, m_CUI, null);
	}

	/// <summary>
	/// Leaves the whole Google logout to CFileControl.
	/// </summary>
	void onLogoutGoogle()
	{
		CSingleton<CFileControl>.Instance.onLogoutGoogle();
	}

	/// <summary>
	/// Closes the confirm popup first, then clears the login state.
	/// </summary>
	void onLogoutGuest()
	{
		m_CUI.RemovePopupUI("popup_set_ok_no(Clone)", true);

		// The login type is reset and saved before bExistSaveData is cleared and the user is
		// reset, so the save holds login type none.
		CSingleton<CFileControl>.Instance.eLoginType = CFileControl.e_LoginType.none;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CSingleton<CFileControl>.Instance.bExistSaveData = false;

		CSingleton<CClient>.Instance.pUser.AdminReset();

		CLanguageControl cControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The final OK popup routes to "ReStartGame" on m_CUI.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cControl.GetText(10006024), "kakaoLogout", "ReStartGame", m_CUI);
	}

	private void EH_btn_RestorePurChases()
	{
		// A new GUID is passed for each restore request.
		BillingManager.Instance.CheckPurchase(System.Guid.NewGuid());
	}

	/// <summary>
	/// Called after a purchase: makes m_CUI the main UI, refreshes the gold and cash counters with
	/// thousands separators, and closes the buy popup.
	/// </summary>
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));

		m_CUI.RemovePopupUI("popup_buy_item_Panel(Clone)", true);
		
		CLanguageControl cControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The message is the text for 10006043, two newlines, then the bought item's name looked
		// up by its iCodeName text id.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(m_CUI.SbString(new object[]{cControl.GetText(10006043), "\n\n", cControl.GetText(sShopPrice.iCodeName)}), 0, "RemovePopupUI", m_CUI);
	}
	#endregion
}
