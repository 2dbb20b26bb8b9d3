using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Table;

//-----------------------------------------------------------------------------
public class CPatchUI : CUI
{
    float m_fStartTime;
    bool m_bonDefaultLanguage;
	int m_iVersionCode;

	bool m_bVersion;
    bool m_bXml;
    bool m_bTotalXml;
    bool m_bPatch;
	bool m_bVersionInfo;
	string m_strDefaultLanguageCode = "en";

	float m_fPatchFailCheckTime;
	float m_fPrevChekProgress;
	string m_strPrevChekFileName = string.Empty;

	//--------------------------------------------------------------------------
	public CPatchUI()
	{
	}

	//--------------------------------------------------------------------------
	void OnDestroy()
	{
		baseOnDestroy();
	}

	//--------------------------------------------------------------------------
	void Awake()
	{
		CSoundControl control = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		control.pUI = this;

		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		langControl.pUI = this;

        CSingletonMono<ImmersiveModeEnabler>.newInstance.Init();
		m_strThisScene = CDefine.strScenePatch;
		CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_PATCH;
		
		ResourceSwitcher.Init();
		ResourceSwitcher.LoadDefaultSettingXML();

		InitUI();

		// Hidden here so that Start can fade them in after 0.1 s.
		ActiveUI("title_base_set", false, false);
		ActiveUI("title_cha", false, false);
		ActiveUI("txt_corp", false, false);
        ActiveUI("logo_set", false, false);		

		ActiveUI("txt_state", false, false);
		ActiveUI("txt_Version", false, false);

		// These handlers set the receive flags that the deviceCheck sub-steps in Update poll.
		AndroidManager.Instance.onDefaultLanguageEvent = new System.Action<string>(onDefaultLanguage);
		AndroidManager.Instance.onCheckNetworkStatePatchEvent = new System.Action<string>(onCheckNetworkStatePatch);
		AndroidManager.Instance.onCheckVersionEvent = new System.Action<string>(onCheckVersion);
		AndroidManager.Instance.onCheckSignEvent = new System.Action<string>(onCheckSign);
		AndroidManager.Instance.onCheckLVLEvent = new System.Action<string>(onCheckLVL);
		AndroidManager.Instance.onCheckLicenseNaverEvent = new System.Action<string>(onCheckLicenseNaver);
    }

	//--------------------------------------------------------------------------
	void Start()
	{
		// Keeps the screen awake during long downloads.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.targetFrameRate = 60;
		}

        ActiveUI("title_base_set", true, true, 0.1f);
        ActiveUI("title_cha", true, true, 0.1f);
        ActiveUI("txt_corp", true, true, 0.1f);

        ActiveUI("txt_state", false, false);
		ActiveUI("txt_Version", false, false);

		// Paired with the early return in Update, this gives the 0.1 s fade-in time.
		m_fStartTime = Time.time + 0.1f;

		EditUISpriteFillAmount("progress_bar", 0.0f);
		EditUISpriteFillAmount("progress_bar_total", 0.0f);

        CSingleton<CClient>.Instance.CreateMyUser();
        CSingleton<CFileControl>.Instance.LoadAccount();
        COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		optionControl.pUI = this;
		optionControl.SetSound();
		optionControl.SetFX();
	}

	//--------------------------------------------------------------------------
	void Update()
	{
		CSoundControl soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		soundControl.Update();

		UpdateUI();

		// For the first 0.1 s after Start only sound and UI update; Escape handling and the patch
		// flow wait.
		if (Time.time <= m_fStartTime)
		{
            return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape is ignored during the first two logo states. When it is handled, the rest of
			// the frame, including the patch flow, is skipped.
			if (CSingleton<CState>.Instance.m_ePatchState > CState.E_PATCH_STATE.companyLogo)
			{
				if (!ExistProcessEscape())
				{
					if (!GetActiveUI("popup_quit_Panel"))
					{
						OpenQuitPopup();
					}
					else
					{
						CloseQuitPopup();
					}
				}
				return;
			}
		}

		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		// Runs once: it needs the language table and the default-language answer, and filling the
		// head text stops it from running again.
		if (langControl.GetLoadFromFileComplete())
		{
			if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.defaultLanguage))
			{
				if (string.IsNullOrEmpty(ResourceSwitcher.LANGUAGE_TABLE_HEAD_TEXT))
				{
					// Set only by the device callback. When the saved option already had a default
					// language, no callback comes and the saved choice is kept.
					if (m_bonDefaultLanguage)
					{
						COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
						optionControl.pUI = this;
						optionControl.eLang = langControl.GetLanguageCode(m_strDefaultLanguageCode);
						optionControl.strLanguageCode = m_strDefaultLanguageCode;
						optionControl.SetLang();
						optionControl.bDefaultLanguage = true;

						CSingleton<CFileControl>.Instance.SaveAccount();
					}
					ResourceSwitcher.LANGUAGE_TABLE_HEAD_TEXT = langControl.GetText(10000001);
					EditUILabelText("txt_state", langControl.GetText(10000001));
				}
			}
		}

		// Patch flow is two-stage: a state change is only queued in m_eNextPatchState and applied
		// once Time.time reaches m_fPatchStateDelayTime. A delay of 0 applies it on the next
		// frame, and applying it resets the delay to 0.
		if (CSingleton<CState>.Instance.m_ePatchState != CSingleton<CState>.Instance.m_eNextPatchState)
		{
			if (CSingleton<CState>.Instance.m_fPatchStateDelayTime <= Time.time)
			{
				CSingleton<CState>.Instance.m_ePatchState = CSingleton<CState>.Instance.m_eNextPatchState;
				CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;
			}
		}

		// The state body runs only when no change is pending, so during a delay such as the 2.1 s
		// logo fade nothing in the switch runs.
		if (CSingleton<CState>.Instance.m_ePatchState == CSingleton<CState>.Instance.m_eNextPatchState)
        {
        	switch (CSingleton<CState>.Instance.m_ePatchState)
			{
			case CState.E_PATCH_STATE.kakaoLogo:

				ActiveUI("kakao_logo", true, false);
				// Shown now and hidden after 2 s, matching the 2 s delay before companyLogo.
				ActiveUI("kakao_logo", false, false, 2.0f);

				CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.companyLogo;
				CSingleton<CState>.Instance.m_fPatchStateDelayTime = Time.time + 2.0f;

				break;
			case CState.E_PATCH_STATE.companyLogo:
				{
					// Total logo time is 0.3 + 1.5 + 0.3 = 2.1 s; the title elements and the next
					// state both wait that long.
					float enterFadeDealy = 0.3f;
					float stayDelay = 1.5f;
					float exitFadeDelay = 0.3f;

					string strTexture = "company_logo";

					ActiveUI(strTexture, true, false);

					SetColor(strTexture, new Color(1f, 1f, 1f, 0f), false);
					AddFadeUI(strTexture, 0.0f, enterFadeDealy, true);
					AddFadeUI(strTexture, enterFadeDealy + stayDelay, exitFadeDelay, false, true);

					ActiveUI("title_base_set", true, true, enterFadeDealy + stayDelay + exitFadeDelay);
					ActiveUI("title_cha", true, true, enterFadeDealy + stayDelay + exitFadeDelay);
					ActiveUI("txt_corp", true, true, enterFadeDealy + stayDelay + exitFadeDelay);
					
					CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.termsCheck;
					CSingleton<CState>.Instance.m_fPatchStateDelayTime = Time.time + enterFadeDealy + stayDelay + exitFadeDelay;
					break;
				}
			case CState.E_PATCH_STATE.termsCheck:

				CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.deviceCheck;
				// No work in this state; it passes straight to deviceCheck on the next frame.
				CSingleton<CState>.Instance.m_fPatchStateDelayTime = Time.time;

				break;
			case CState.E_PATCH_STATE.deviceCheck:

				ActiveUI("title_base_set", true, false);
				ActiveUI("title_cha", true, false);
				ActiveUI("txt_corp", true, false);

				// Each device sub-step follows try/receive: the first frame sets the try flag and
				// sends the request, later frames poll the receive flag that a callback sets.
				// Retry buttons clear the try flag so the request is sent again. Order:
				// checkVersion, checkNetworkState, defaultLanguage, then versionCheck/xmlCheck,
				// then back here for initPaymentSystem, checkSign, checkLVL.
				CState.e_deviceCheck eDeviceCheck = CSingleton<CState>.Instance.GetDeviceCheck();

				switch (eDeviceCheck)
				{
				case CState.e_deviceCheck.checkVersion:
					{
						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.checkVersion))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkVersion, true, this);

							AndroidManager.Instance.requestCheckVersion();
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.checkVersion))
							{
								ActiveUI("txt_Version", true, false);
								EditUILabelText("txt_Version", SbString("Ver. ", ResourceSwitcher.GetCurrentVersionName()));

								CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.checkNetworkState);
							}
						}
					}
					break;
				case CState.e_deviceCheck.checkNetworkState:
					{
						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.checkNetworkState))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkNetworkState, true, this);

							AndroidManager.Instance.requestCheckNetworkState("Patch");
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.checkNetworkState))
							{
								CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.defaultLanguage);
								CSingletonMono<IgaworksManager>.newInstance.Init();
								CSingletonMono<TapjoyManager>.newInstance.Init();
                                CheckLogin();
                                RequestVersion();
                                RequestThirdInfo();
                                CSingletonMono<CWebManager>.newInstance.TimeServer();
                            }
						}
					}
					break;
				case CState.e_deviceCheck.defaultLanguage:
					{
						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.defaultLanguage))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.defaultLanguage, true, this);

							COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
							if (!optionControl.bDefaultLanguage)
							{
                                AndroidManager.Instance.requestDefaultLanguage();
                            }
                            else
                            {
								CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.defaultLanguage, true, this);
                            }
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.defaultLanguage))
							{
								// The sub-step is preset to initPaymentSystem so that when
								// xmlCheck returns to deviceCheck the first three checks are not
								// repeated.
								CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.initPaymentSystem);

								CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.versionCheck;
								CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;
                            }
						}
					}
					break;
				case CState.e_deviceCheck.initPaymentSystem:
					{
                        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);

						// Billing initialises only after the language and shop tables that
						// xmlCheck starts loading have finished; until then this sub-step waits
						// every frame.
						if (!langControl.GetLoadFromFileComplete())
						{
							break;
						}

						CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
						if (!shopControl.GetLoadFromFileComplete())
						{
							break;
						}

						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.initPaymentSystem))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, this);

                            BillingManager.Instance.Initialize();
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem))
							{
								CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.checkSign);
							}
						}
					}
					break;
				case CState.e_deviceCheck.checkSign:
					{
						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.checkSign))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkSign, true, this);

							AndroidManager.Instance.requestCheckSign();
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.checkSign))
							{
								CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.checkLVL);
							}
						}
					}
					break;
				case CState.e_deviceCheck.checkLVL:
					{
						if (!CSingleton<CState>.Instance.GetTryDeviceCheck(CState.e_deviceCheck.checkLVL))
						{
							CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkLVL, true, this);

							// No device request is sent for this step; it is marked received at
							// once, so it passes on the next frame.
							CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkLVL, true, this);
						}
						else
						{
							if (CSingleton<CState>.Instance.GetReceiveDeviceCheck(CState.e_deviceCheck.checkLVL))
							{
								// Clearing all device checks here means a later entry into
								// deviceCheck starts from its first sub-step again.
								CSingleton<CState>.Instance.ClearDeviceCheck(this);

								CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.totalXmlCheck;
								CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;
							}
						}
					}
					break;
				}
				
				break;
			case CState.E_PATCH_STATE.versionCheck:

				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
				if (ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE)
				{
					if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete())
					{
						if (!m_bVersion)
						{
							m_bVersion = true;
							m_fPatchFailCheckTime = Time.time;
							StartCoroutine(ResourceSwitcher.DownLoadVersionPathXML());
						}

						if (!ResourceSwitcher.bVersionComplete)
						{
							if (ResourceSwitcher.bVersionFailed)
							{
								ResourceSwitcher.bVersionFailed = false;

								// StopAllCoroutines stops every coroutine started on this
								// component, not only the download. Clearing m_bVersion makes the
								// next frame start the download again.
								StopAllCoroutines();
								m_bVersion = false;
								ResourceSwitcher.bVersionComplete = false;

								m_fPatchFailCheckTime = Time.time;
								m_fPrevChekProgress = 0f;
								m_strPrevChekFileName = string.Empty;
							}

							// Stall watchdog, sampled every 10 s. A stall needs two samples in a
							// row with the same file name and the same progress below 1. The first
							// sample after a restart only records values, because the stored name
							// is empty. Example: download starts at t=0, the sample at t≈10
							// records "a.xml" at 0.4, and if t≈20 still shows "a.xml" at 0.4 the
							// download is restarted.
							if (m_fPatchFailCheckTime + 10f < Time.time)
							{
								m_fPatchFailCheckTime = Time.time;
								if (m_strPrevChekFileName != string.Empty && ResourceSwitcher.fChekProgress < 1f &&
									(m_fPrevChekProgress == ResourceSwitcher.fChekProgress) &&
									(m_strPrevChekFileName == ResourceSwitcher.strChekFileName))
								{
									StopAllCoroutines();
									m_bVersion = false;
									ResourceSwitcher.bVersionComplete = false;

									m_fPrevChekProgress = 0f;
									m_strPrevChekFileName = string.Empty;
								}
								else
								{
									m_fPrevChekProgress = ResourceSwitcher.fChekProgress;
									m_strPrevChekFileName = ResourceSwitcher.strChekFileName;
								}
							}
						}
					}
				}
				else
				{
					// Outside asset-bundle mode nothing is downloaded and the step counts as
					// complete at once.
					m_bVersion = true;
					ResourceSwitcher.bVersionComplete = true;
				}

				if (ResourceSwitcher.bVersionComplete)
				{
					ActiveUI("txt_state", false, false);
					EditUILabelText("txt_Version", SbString("Ver. ", ResourceSwitcher.GetCurrentVersionName()));

					CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.xmlCheck;
					CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;

					m_fPatchFailCheckTime = Time.time;
					m_fPrevChekProgress = 0f;
					m_strPrevChekFileName = string.Empty;

					EditUILabelText("txt_loading", ResourceSwitcher.strProgress);
					EH_btn_popup_empty();
				}

				break;
			case CState.E_PATCH_STATE.xmlCheck:

				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
				if (ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE)
				{
					if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete())
					{
						if (!m_bXml)
						{
							m_bXml = true;
							m_fPatchFailCheckTime = Time.time;
							StartCoroutine(ResourceSwitcher.DownloadPatch(ResourceSwitcher.stUpdateInfo.e_Type.xml));
						}

						if (!ResourceSwitcher.bXmlComplete)
						{
							if (ResourceSwitcher.bXmlFailed)
							{
								ResourceSwitcher.bXmlFailed = false;

								StopAllCoroutines();
								m_bXml = false;
								ResourceSwitcher.bXmlComplete = false;

								m_fPatchFailCheckTime = Time.time;
								m_fPrevChekProgress = 0f;
								m_strPrevChekFileName = string.Empty;
							}

							if (m_fPatchFailCheckTime + 10f < Time.time)
							{
								m_fPatchFailCheckTime = Time.time;
								if (m_strPrevChekFileName != string.Empty && ResourceSwitcher.fChekProgress < 1f &&
									m_fPrevChekProgress == ResourceSwitcher.fChekProgress &&
									m_strPrevChekFileName == ResourceSwitcher.strChekFileName)
								{
									StopAllCoroutines();
									m_bXml = false;
									ResourceSwitcher.bXmlComplete = false;

									m_fPrevChekProgress = 0f;
									m_strPrevChekFileName = string.Empty;
								}
								else
								{
									m_fPrevChekProgress = ResourceSwitcher.fChekProgress;
									m_strPrevChekFileName = ResourceSwitcher.strChekFileName;
								}
							}
						}
					}
				}
				else
				{
					m_bXml = true;
					ResourceSwitcher.bXmlComplete = true;
				}

				if (ResourceSwitcher.bXmlComplete)
				{
					// The progress bar is hidden only when every byte counted in the total has
					// arrived.
					if ((ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) && (ResourceSwitcher.m_lDownLoadTotalSize == ResourceSwitcher.m_lDownLoadSize))
					{
						ActiveUI("progress_bar_set", false, false);
					}

					// Returns to deviceCheck at initPaymentSystem; the table loads started below
					// must finish before that sub-step moves on.
					CSingleton<CState>.Instance.SetDeviceCheck(CState.e_deviceCheck.initPaymentSystem);

					CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.deviceCheck;
					CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;

                    m_fPatchFailCheckTime = Time.time;
					m_fPrevChekProgress = 0f;
					m_strPrevChekFileName = string.Empty;

					langControl.pUI = this;
					StartCoroutine(langControl.LoadFromFile());

					CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
					shopControl.pUI = this;
					StartCoroutine(shopControl.LoadFromFile());
					EH_btn_popup_empty();
				}

				break;
			case CState.E_PATCH_STATE.totalXmlCheck:

				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
				if (ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE)
				{
					if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete())
					{
						if (!m_bTotalXml)
						{
							m_bTotalXml = true;
							m_fPatchFailCheckTime = Time.time;
							StartCoroutine(ResourceSwitcher.DownloadPatch(ResourceSwitcher.stUpdateInfo.e_Type.totalXml));
						}

						if (!ResourceSwitcher.bTotalXmlComplete)
						{
							if (ResourceSwitcher.bTotalXmlFailed)
							{
								ResourceSwitcher.bTotalXmlFailed = false;

								StopAllCoroutines();
								m_bTotalXml = false;
								ResourceSwitcher.bTotalXmlComplete = false;

								m_fPatchFailCheckTime = Time.time;
								m_fPrevChekProgress = 0f;
								m_strPrevChekFileName = string.Empty;
							}
							if (m_fPatchFailCheckTime + 10f < Time.time)
							{
								m_fPatchFailCheckTime = Time.time;
								if (m_strPrevChekFileName != string.Empty && ResourceSwitcher.fChekProgress < 1f &&
									m_fPrevChekProgress == ResourceSwitcher.fChekProgress &&
									m_strPrevChekFileName == ResourceSwitcher.strChekFileName)
								{
									StopAllCoroutines();
									m_bTotalXml = false;
									ResourceSwitcher.bTotalXmlComplete = false;

									m_fPrevChekProgress = 0f;
									m_strPrevChekFileName = string.Empty;
								}
								else
								{
									m_fPrevChekProgress = ResourceSwitcher.fChekProgress;
									m_strPrevChekFileName = ResourceSwitcher.strChekFileName;
								}
							}
						}

						// Progress is drawn only in asset-bundle mode, after the default settings
						// have loaded.
						ProgressBar();
					}
				}
				else
				{
					m_bTotalXml = true;
					ResourceSwitcher.bTotalXmlComplete = true;
				}

				if (ResourceSwitcher.bTotalXmlComplete)
				{
					if ((ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) && (ResourceSwitcher.m_lDownLoadTotalSize == ResourceSwitcher.m_lDownLoadSize))
					{
						ActiveUI("progress_bar_set", false, false);
					}

					CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.fileCheck;
					CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;

                    m_fPatchFailCheckTime = Time.time;
					m_fPrevChekProgress = 0f;
					m_strPrevChekFileName = string.Empty;

					// These table loads run as coroutines on this component; the fileCheck
					// watchdog's StopAllCoroutines also reaches them.
					CTutorialControl tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
					tutorialControl.pUI = this;
					StartCoroutine(tutorialControl.LoadFromFile());

					CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
					itemControl.pUI = this;
					StartCoroutine(itemControl.LoadFromFile());

					CUnitControl unitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
					unitControl.pUI = this;
					StartCoroutine(unitControl.LoadFromFile());

					CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
					characterControl.pUI = this;
					StartCoroutine(characterControl.LoadFromFile());

					StartCoroutine(CSingleton<CTableForbiddenNames>.Instance.LoadFromFile());

                    COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                    optionControl.pUI = this;
					optionControl.SetLang();
					EH_btn_popup_empty();
				}

				break;
			case CState.E_PATCH_STATE.fileCheck:

				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
				if (ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE)
				{
					if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete())
					{
						if (!m_bPatch)
						{
							m_bPatch = true;
							m_fPatchFailCheckTime = Time.time;
							StartCoroutine(ResourceSwitcher.DownloadPatch(ResourceSwitcher.stUpdateInfo.e_Type.patch));
						}

						if (!ResourceSwitcher.bDownloadComplete)
						{
							if (ResourceSwitcher.bPatchFailed)
							{
								ResourceSwitcher.bPatchFailed = false;

								StopAllCoroutines();
								m_bPatch = false;
								ResourceSwitcher.bDownloadComplete = false;

								m_fPatchFailCheckTime = Time.time;
								m_fPrevChekProgress = 0f;
								m_strPrevChekFileName = string.Empty;
							}

							if (m_fPatchFailCheckTime + 10f < Time.time)
							{
								m_fPatchFailCheckTime = Time.time;
								if (m_strPrevChekFileName != string.Empty && ResourceSwitcher.fChekProgress < 1f &&
									m_fPrevChekProgress == ResourceSwitcher.fChekProgress &&
									m_strPrevChekFileName == ResourceSwitcher.strChekFileName)
								{
									StopAllCoroutines();
									m_bPatch = false;
									ResourceSwitcher.bDownloadComplete = false;

									m_fPrevChekProgress = 0f;
									m_strPrevChekFileName = string.Empty;
								}
								else
								{
									m_fPrevChekProgress = ResourceSwitcher.fChekProgress;
									m_strPrevChekFileName = ResourceSwitcher.strChekFileName;
								}
							}
						}

						ProgressBar();
					}
				}
				else
				{
					m_bPatch = true;
					ResourceSwitcher.bDownloadComplete = true;
				}

				if (ResourceSwitcher.bDownloadComplete)
				{
					if ((ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) && (ResourceSwitcher.m_lDownLoadTotalSize == ResourceSwitcher.m_lDownLoadSize))
					{
						ActiveUI("progress_bar_set", false, false);
					}

					CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.kakao;
					CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;

                    m_fPatchFailCheckTime = Time.time;
					m_fPrevChekProgress = 0f;
					m_strPrevChekFileName = string.Empty;

					EH_btn_popup_empty();
				}

				break;
			case CState.E_PATCH_STATE.kakao:
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                {
                    // On the very first run the flag is saved before logging in, so the automatic
                    // login here happens only once unless the saved login type asks for it.
                    if (!CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle)
                    {
                        CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle = true;
                        CSingleton<CFileControl>.Instance.SaveAccount();
                        CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.patch);
                    }
                    else
                    {
                        switch (CSingleton<CFileControl>.Instance.eLoginType)
                        {
                            case CFileControl.e_LoginType.google:
                            {
                                CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.patch);
                            }
                            break;
                            default:
                            break;
                        }
                    }
                }
                // No delay is set here; the delay is already 0 from the previous transition, so
                // complete is entered on the next frame.
                CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.complete;
				break;
			case CState.E_PATCH_STATE.complete:
				{
					// Stays in complete until ResponseVersion has filled m_iVersionCode. A server
					// version code above the installed one shows the update popup instead of
					// leaving the scene.
					if (m_bVersionInfo)
					{
                        if (m_iVersionCode > ResourceSwitcher.GetCurrentVersionCode())
                        {
                            EH_btn_popup_empty();
                            ActiveUI("progress_bar_set", false, false);
                            PopupVersionAgreementOK();
                        }
                        else
						{
							// max has no case, so after this the switch does nothing more in this
							// scene.
							CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.max;
							onFriendsComplete();
						}
					}
				}
				break;
			}
        }
	}

	//--------------------------------------------------------------------------
	public void ProgressBar()
	{
		// The bar is shown only after the language head text is set, and only while the download
		// is not empty and not finished.
		if (!string.IsNullOrEmpty(ResourceSwitcher.LANGUAGE_TABLE_HEAD_TEXT))
		{
			if (ResourceSwitcher.m_lDownLoadTotalSize != 0
				&& ResourceSwitcher.m_lDownLoadTotalSize != ResourceSwitcher.m_lDownLoadSize)
			{
				ActiveUI("progress_bar_set", true, false);
				EditUISpriteFillAmount("progress_bar", ResourceSwitcher.fChekProgress);
				EditUISpriteFillAmount("progress_bar_total", ResourceSwitcher.fChekTotalProgress);
				EditUILabelText("txt_loading", ResourceSwitcher.strProgress);
			}
		}
	}

	//--------------------------------------------------------------------------
	void InitLogin()
	{
		ActiveUI("txt_state", false, false);
	}

	//--------------------------------------------------------------------------
	void EH_btn_Login_Guest()
	{
		EH_btn_popup_empty();
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(10006030, null, "Login_Guest_OK", "Login_Guest_Close", this, this, this);
	}

	//--------------------------------------------------------------------------
	void Login_Guest_OK()
	{
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
		RemovePopupUI("popup_set_ok_no(Clone)");
		CSingleton<CFileControl>.Instance.strUserID = string.Empty;
		CSingleton<CFileControl>.Instance.eLoginType = CFileControl.e_LoginType.guest;
		CSingleton<CFileControl>.Instance.SaveAccount();

		RequestLogin();
	}

	//--------------------------------------------------------------------------
	void Login_Guest_Close()
	{
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
		RemovePopupUI("popup_set_ok_no(Clone)");

		StartCoroutine(DelayCheckLogin(0.1f));
	}

	//--------------------------------------------------------------------------
	public IEnumerator DelayCheckLogin(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		CheckLogin();
	}

	//--------------------------------------------------------------------------
	void EH_btn_AccountOK()
	{
		bool m_bAgreementTerms = true;
		COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// Both boxes must be ticked for the terms to count as accepted; otherwise the terms popup
		// is shown again.
		if (GetUICheckbox("terms_Checkbox") && GetUICheckbox("users_Checkbox") == m_bAgreementTerms)
		{
			optionControl.bAccountTerm = GetUICheckbox("terms_Checkbox") && GetUICheckbox("users_Checkbox") == m_bAgreementTerms;
		}
		else
		{
			optionControl.bAccountTerm = false;
		}

		if (optionControl.bAccountTerm)
		{
			ActiveUI("term_Panel", false, false);
			// The delay time is left as it is, so the change applies as soon as that time has
			// passed.
			CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.versionCheck;
		}
		else
		{
			OpenTermPopup();
		}
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	//--------------------------------------------------------------------------
	void EH_btn_AccountCancel()
	{
		OpenQuitPopup();
	}

	//--------------------------------------------------------------------------
	void onFriendsComplete()
	{
		ActiveUI("txt_state", true, false);

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
		StartCoroutine(LoadScene(CDefine.strSceneTitle, 0f, null));
	}

	//--------------------------------------------------------------------------
	void OpenQuitPopup()
	{
		// Paired with startSession in CloseQuitPopup; the session is ended while the quit popup is
		// open.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
		EH_btn_popup_empty();
		ActiveUI("popup_quit_Panel", true, false);
		EditButtonLinkScript("Btt_quit_ok", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_quit_ok", "EH_btn_Quit_OK", UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript("Btt_quit_cancel", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_quit_cancel", "CloseQuitPopup", UIButtonMessage.Trigger.OnClick);
	}

	//--------------------------------------------------------------------------
	void CloseQuitPopupCheckingServer()
	{
		ActiveUI("popup_quit_Panel", false, false);
	}

	//--------------------------------------------------------------------------
	void CloseQuitPopup()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
		ActiveUI("popup_quit_Panel", false, false);
		// In these states the login check runs again 0.1 s after the popup closes.
		if (CSingleton<CState>.Instance.m_ePatchState == CState.E_PATCH_STATE.kakao || CSingleton<CState>.Instance.m_ePatchState == CState.E_PATCH_STATE.complete)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
			StartCoroutine(DelayCheckLogin(0.1f));
		}
	}

	//--------------------------------------------------------------------------
	void OpenTermPopup()
	{
		ActiveUI("popup_term_Panel", true, false);
		EditButtonLinkScript("Btt_term_ok", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_term_ok", "CloseTermPopup", UIButtonMessage.Trigger.OnClick);
	}

	//--------------------------------------------------------------------------
	void CloseTermPopup()
	{
		ActiveUI("popup_term_Panel", false, false);
	}

	//--------------------------------------------------------------------------
	void onDefaultLanguage(string strValue)
	{
		// Only records the answer; Update applies the language once the language table has loaded.
		m_bonDefaultLanguage = true;
		m_strDefaultLanguageCode = strValue;

		CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.defaultLanguage, true, this);
	}

	//--------------------------------------------------------------------------
	void onCheckNetworkStatePatch(string strResult)
	{
		// An empty result or "TYPE_NONE" means no connection; the popup's retry clears the try
		// flag so Update asks again.
		if (string.IsNullOrEmpty(strResult) || strResult.Contains("TYPE_NONE"))
		{
			EH_btn_popup_empty();
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("network error -1", null, "EH_btn_TrycheckNetworkStatePatch", this);
		}
		else
		{
			CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkNetworkState, true, this);
		}
	}

	//--------------------------------------------------------------------------
	void EH_btn_TrycheckNetworkStatePatch()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkNetworkState, false, this);
	}

	//--------------------------------------------------------------------------
	void onCheckVersion(string strVersion)
	{
		if (string.IsNullOrEmpty(strVersion))
		{
			EH_btn_popup_empty();
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(10006028, null, "EH_btn_TrycheckVersion", this);
		}
		else
		{
			//PackageName
			//VersionName
			//VersionCode
			//Country
			//Logger
			//guid

			string[] _value = strVersion.Split('|');
			if (_value != null)
			{
				if (_value.Length > 0)
				{
					ResourceSwitcher.SetPackageName(_value[0]);
				}

				if (_value.Length > 1)
				{
					ResourceSwitcher.SetCurrentVersionName(_value[1]);
				}

				if (_value.Length > 2)
				{
					ResourceSwitcher.SetCurrentVersionCode(int.Parse(_value[2]));
				}
			
				if (_value.Length > 3)
				{
					CSingleton<CGlobalUI>.Instance.m_strCountry = _value[3];
				}

				if (_value.Length > 4)
				{
					CSingleton<CGlobalUI>.Instance.lLogger = long.Parse(_value[4]);
				}

				if (_value.Length > 5)
				{
					CSingleton<CGlobalUI>.Instance.m_strDeviceID = _value[5];
				}
				
				CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkVersion, true, this);
			}
			else
			{
				EH_btn_popup_empty();
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(10006028, null, "EH_btn_TrycheckVersion", this);
			}
		}
	}

	//--------------------------------------------------------------------------
	void EH_btn_TrycheckVersion()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkVersion, false, this);
	}

	//--------------------------------------------------------------------------
	void onCheckSign(string strSign)
	{
		// A non-empty value whose encrypted form differs from the stored string opens the
		// disconnection popup. The receive flag stays unset, so the flow never passes checkSign.
		if (!string.IsNullOrEmpty(strSign) && CEncryptor.EncryptStringToString(strSign, "sign") != "WcxWEu9f/PFuMzb5ivJ+qzPVAhIXV7FgR8ZmL7FA/LBQFgH68UEhiJOl9i5wawQ3Iad+cEdCdrDTMLl1EDcVjg==")
		{
			StartCoroutine(PopupDissconnectionApp(0f));
		}
		else
		{
			CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkSign, true, this);
		}
	}

	//--------------------------------------------------------------------------
	void onCheckLVL(string strResult)
	{
		// On failure the receive flag is not set, so deviceCheck stays on checkLVL. Only a result
		// containing "291" offers a retry button; other failures open the LVL popup.
		if (string.IsNullOrEmpty(strResult) || strResult.Contains("dontAllow") || strResult.Contains("applicationError"))
		{
			EH_btn_popup_empty();
            if (!string.IsNullOrEmpty(strResult) && strResult.Contains("291"))
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(10006028, null, "EH_btn_TryCheckLVL", this);
            }
            else
            {
                StartCoroutine(PopupCheckLVLApp(0f));
            }
            // When the network is reachable the result is posted together with the device ID in
            // encrypted form.
            if (AndroidManager.Instance.requestDirectCheckNetworkState())
            {
                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                langControl.pUI.EH_btn_popup_empty();
                WWWForm form = new WWWForm();
                form.AddField("user", CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID"));
                form.AddField("result", strResult);
                form.AddField("platform", Application.platform.ToString());
                form.AddField("identifier", CDefine.APP_PACKAGE_NAME);
                WWW www = new WWW("http://web.example/log/lvl.php", form);
            }
		}
		else
		{
			CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkLVL, true, this);
		}
	}

	//--------------------------------------------------------------------------
	void EH_btn_TryCheckLVL()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkLVL, false, this);
	}

	//--------------------------------------------------------------------------
	void onCheckLicenseNaver(string strResult)
	{
		// Same handling as onCheckLVL, but retry is offered only for "RETRY", and the report
		// identifier gets the "_naver" suffix.
		if (string.IsNullOrEmpty(strResult) || strResult.Contains("default") || strResult.Contains("RETRY"))
		{
			EH_btn_popup_empty();
			if(!string.IsNullOrEmpty(strResult) && strResult.Contains("RETRY"))
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("설치 파일 인증에 실패 했습니다.\n다시 시도해 주세요.", null, "EH_btn_TryCheckLVL_NAVER", this);
			}
			else
			{
				StartCoroutine(PopupCheckLVLApp(0f));
			}
            if (AndroidManager.Instance.requestDirectCheckNetworkState())
            {
                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                langControl.pUI.EH_btn_popup_empty();
                WWWForm form = new WWWForm();
                form.AddField("user", CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID"));
                form.AddField("result", strResult);
                form.AddField("platform", Application.platform.ToString());
                form.AddField("identifier", CDefine.APP_PACKAGE_NAME + "_naver");
                WWW www = new WWW("http://web.example/log/lvl.php", form);
            }
		}
		else
		{
			CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.checkLVL, true, this);
		}
	}

	//--------------------------------------------------------------------------
	void EH_btn_TryCheckLVL_NAVER()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CState.e_deviceCheck.checkLVL, false, this);
	}

	//--------------------------------------------------------------------------
	void CheckLogin()
	{
        RequestLogin();
	}

	//--------------------------------------------------------------------------
	void EH_btn_Term_Ok()
	{
		// Each press toggles the saved flag, and the tick mark follows it.
		CSingleton<CFileControl>.Instance.m_bTerm = !CSingleton<CFileControl>.Instance.m_bTerm;
		ActiveUI("term_ok", CSingleton<CFileControl>.Instance.m_bTerm, false);
	}

	//--------------------------------------------------------------------------
	void RequestLogin()
	{
		EH_btn_popup_set_ok_OK();

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

		// An empty user ID is rebuilt from the device ID and saved; guest login clears the ID to
		// force this.
		if (string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strUserID))
		{
			CSingleton<CFileControl>.Instance.strUserID = CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID");
			CSingleton<CFileControl>.Instance.SaveAccount();
		}

		ActiveUI("txt_state", true, false);
	}

	//--------------------------------------------------------------------------
	void EH_btn_OverLapAccount(object data)
	{
        EH_btn_popup_set_ok_OK();

        EH_btn_Login_Guest();
    }

    //--------------------------------------------------------------------------
    void RequestVersion()
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "version");
        // The store type is sent as a single byte.
        form.AddField("storetype", (byte)(int)CDefine.STORETYPE);
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseVersion, false, 10900));
    }

    //--------------------------------------------------------------------------
    void ResponseVersion(string data)
    {
        JSONNode rootNode = JSON.Parse(data);
        // If several entries carry iVersionCode, the last one wins. A missing or non-numeric value
        // makes Parse throw, and m_bVersionInfo then stays false, holding the complete state.
        for (int i = 0; i < rootNode.Count; ++i)
        {
            for (int j = 0; j < rootNode[i].Count; ++j)
            {
				m_iVersionCode = int.Parse((string)rootNode[i][j]["iVersionCode"]);
            }
        }

        m_bVersionInfo = true;
    }

    //--------------------------------------------------------------------------
    void RequestThirdInfo()
    {
    }

    //--------------------------------------------------------------------------
    void ResponseThirdInfo(string data)
    {
        JSONNode rootNode = JSON.Parse(data);
        // If several entries are present, the last one sets the billing flag and both URLs;
        // bAndroid equal to 1 turns billing on.
        for (int i = 0; i < rootNode.Count; ++i)
        {
            for (int j = 0; j < rootNode[i].Count; ++j)
            {
                CSingleton<CGlobalUI>.Instance.bBillingThird = byte.Parse((string)rootNode[i][j]["bAndroid"]) == 1;
                CSingleton<CGlobalUI>.Instance.TDP_URL = (string)rootNode[i][j]["strUrlFull"];
				CSingleton<CGlobalUI>.Instance.FINISH_URL = (string)rootNode[i][j]["strUrl"];
			}
        }
    }
}
