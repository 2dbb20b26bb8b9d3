/*
 * Builds and owns a scene's UI bookkeeping: it turns the components under the UI roots into
 * name-keyed lookup tables, creates and destroys child panels by enum id, and tears everything
 * down when the scene ends. InitUI must run first: it scans every child component of m_goUIRoot
 * and passes each to the registration helpers. It then connects the singleton managers and the
 * Android callbacks to this instance. Init3DUI fills the same m_dicUI and m_dicAnimation from the
 * 3D root, so names are shared across both roots. baseOnDestroy clears and then nulls each table,
 * so no lookup that reads a table may run after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using ChatServer;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;


public partial class CUI :MonoBehaviour 
{
	/// <summary>
	/// Holds at most one live child panel per id; AddChildUI adds entries and DestroyChildUI
	/// removes them.
	/// </summary>
	protected Dictionary<CChildUI.EChildID, CChildUI> m_dicChildUI = new Dictionary<CChildUI.EChildID, CChildUI>();
	/// <summary>
	/// Each panel is a fresh GameObject named after its component class, carrying that component. A
	/// second call for an id that already exists returns early, so the same panel is never created
	/// twice.
	/// </summary>
	public void AddChildUI(CChildUI.EChildID eChildID)
	{
		if( m_dicChildUI.ContainsKey(eChildID) == true ) return;
		
		// Pass only ids that have a case here; an id with no case adds nothing, and the indexer
		// after the switch expects the entry to exist.
		switch(eChildID) 
		{
		case CChildUI.EChildID.selectMission:		m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildSelectMissionUI).Name).AddComponent<CChildSelectMissionUI>());		break;
		case CChildUI.EChildID.option:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildOptionUI).Name).AddComponent<CChildOptionUI>());				break;
		case CChildUI.EChildID.shopGacha:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopGachaUI).Name).AddComponent<CChildShopGachaUI>());		break;

		case CChildUI.EChildID.shopGold:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopGoldUI).Name).AddComponent<CChildShopGoldUI>());			break;
		case CChildUI.EChildID.shopCash:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopCashUI).Name).AddComponent<CChildShopCashUI>());			break;
		case CChildUI.EChildID.shopHoner:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopHonerUI).Name).AddComponent<CChildShopHonerUI>());		break;
		case CChildUI.EChildID.shopWinner:		m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopWinnerUI).Name).AddComponent<CChildShopWinnerUI>());	break;
		case CChildUI.EChildID.shopChallenge:       m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildShopChallengeUI).Name).AddComponent<CChildShopChallengeUI>()); break;
			
		case CChildUI.EChildID.buyPoint:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildBuyPointUI).Name).AddComponent<CChildBuyPointUI>());		break;
		case CChildUI.EChildID.buyGold:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildBuyGoldUI).Name).AddComponent<CChildBuyGoldUI>());			break;
		case CChildUI.EChildID.buyCash:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildBuyCashUI).Name).AddComponent<CChildBuyCashUI>());			break;
		case CChildUI.EChildID.missionMark:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildMissionMarkUI).Name).AddComponent<CChildMissionMarkUI>());		break;
		case CChildUI.EChildID.eventSpecial:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildSpecialEventUI).Name).AddComponent<CChildSpecialEventUI>());	break;

		case CChildUI.EChildID.pvpmatch:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildPvpMatchUI).Name).AddComponent<CChildPvpMatchUI>());		break;

		case CChildUI.EChildID.formation:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildFormationUI).Name).AddComponent<CChildFormationUI>());		break;
		case CChildUI.EChildID.inventory:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildInventoryUI).Name).AddComponent<CChildInventoryUI>());		break;
		case CChildUI.EChildID.result:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildResultUI).Name).AddComponent<CChildResultUI>());				break;
		case CChildUI.EChildID.autoResult:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildAutoResultUI).Name).AddComponent<CChildAutoResultUI>());		break;

		case CChildUI.EChildID.dungeon:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildDungeonUI).Name).AddComponent<CChildDungeonUI>());			break;
		case CChildUI.EChildID.playReady:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildPlayReadyUI).Name).AddComponent<CChildPlayReadyUI>());			break;
		case CChildUI.EChildID.challengeList:	m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildChallengeListUI).Name).AddComponent<CChildChallengeListUI>());	break;
		case CChildUI.EChildID.challengeReady:    m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildChallengeReadyUI).Name).AddComponent<CChildChallengeReadyUI>());	break;
		case CChildUI.EChildID.pvpReady:		m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildPvpReadyUI).Name).AddComponent<CChildPvpReadyUI>());		break;

		case CChildUI.EChildID.timeDungeon:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildTimeDungeonUI).Name).AddComponent<CChildTimeDungeonUI>());	break;
		case CChildUI.EChildID.dayOfWeek:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildDayOfWeekUI).Name).AddComponent<CChildDayOfWeekUI>());		break;
		case CChildUI.EChildID.boss:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildBossUI).Name).AddComponent<CChildBossUI>());				break;
		case CChildUI.EChildID.mirror:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildMirrorUI).Name).AddComponent<CChildMirrorUI>());			break;

		case CChildUI.EChildID.mail:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildMailUI).Name).AddComponent<CChildMailUI>());				break;
		case CChildUI.EChildID.quickClear:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildQuickClearUI).Name).AddComponent<CChildQuickClearUI>());	break;
		case CChildUI.EChildID.itemStage:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildItemStageUI).Name).AddComponent<CChildItemStageUI>());	break;
			
		case CChildUI.EChildID.questReward:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildQuestRewrd).Name).AddComponent<CChildQuestRewrd>());		break;
		case CChildUI.EChildID.teamBuff:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildTeamBuffUI).Name).AddComponent<CChildTeamBuffUI>());		break;
		case CChildUI.EChildID.food:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildFoodUI).Name).AddComponent<CChildFoodUI>());				break;
		case CChildUI.EChildID.summon:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildSummonUI).Name).AddComponent<CChildSummonUI>());			break;
		case CChildUI.EChildID.coreUpgrade:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildCoreUpgradeUI).Name).AddComponent<CChildCoreUpgradeUI>());	break;
		case CChildUI.EChildID.coreMix:				m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildCoreMixUI).Name).AddComponent<CChildCoreMixUI>());		break;
		case CChildUI.EChildID.coreGacha:			m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildCoreGachaUI).Name).AddComponent<CChildCoreGachaUI>());	break;

        case CChildUI.EChildID.tournament: m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildTournamentUI).Name).AddComponent<CChildTournamentUI>());		break;
        case CChildUI.EChildID.k_coin: m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildKCoinUI).Name).AddComponent<CChildKCoinUI>());		break;
        case CChildUI.EChildID.rankPoint: m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildRankPointUI).Name).AddComponent<CChildRankPointUI>());		break;

		case CChildUI.EChildID.selectLanguage: m_dicChildUI.Add(eChildID, new GameObject(typeof(CChildSelectLanguageUI).Name).AddComponent<CChildSelectLanguageUI>());		break;
		}
		
		// SetUI gives the new child a reference to this parent, and it runs only after the entry
		// has been stored.
		m_dicChildUI[eChildID].SetUI(this);
	}
	/// <summary>
	/// Remove runs even when the id was never added, which leaves the table unchanged. Destroy
	/// removes the GameObject at the end of the frame, but the entry is dropped at once, so
	/// GetChildUI returns null immediately after this call.
	/// </summary>
	public void DestroyChildUI(CChildUI.EChildID eChildID)
	{
		if(eChildID == CChildUI.EChildID.none) return;
		
		if( m_dicChildUI.ContainsKey(eChildID) == true ) 
		{
			// Only the pvpmatch panel turns off the visual manager's use-visual state before its
			// object is destroyed.
			if(eChildID == CChildUI.EChildID.pvpmatch)
			{
				CVisualManager instance = CSingleton<CVisualManager>.Instance;
				instance.OffSetUseVisual();	
			}
			Destroy(m_dicChildUI[eChildID].gameObject);
		}
		m_dicChildUI.Remove(eChildID);
	}

	/// <summary>
	/// Returns null both when the panel has not been created and when the table itself is null.
	/// </summary>
	public CChildUI GetChildUI(CChildUI.EChildID eChildID)
	{
		if(m_dicChildUI == null)  return null;
		
		if( m_dicChildUI.ContainsKey(eChildID) == true ) return m_dicChildUI[eChildID];
		
		return null;
	}
	private Dictionary<string, float> m_dicAllActiveUI = new Dictionary<string, float>();
	
	private string m_strInputScene = string.Empty;
		
	protected AsyncOperation async;
	
	/// <summary>
	/// Set in InitUI to the unscaled time plus 10 seconds. The other OnCheckTime fields sit beside
	/// it as process and system time and tick counters.
	/// </summary>
	private float m_fOnCheckTimeStartTime;
	private int m_iOnCheckTimeProcessTime;
	private int m_iOnCheckTimeSystemTime;
	private long m_lOnCheckTimeStartProcessTick;
	private long m_lOnCheckTimeStartSystemTick;
	
	public GameObject m_goUIRoot;
	public GameObject m_go3DUIRoot;
	
	private CChatClient m_pChatClient;
	
	public byte m_btGachaType;
	public byte m_btGachaCount;
	private bool m_bStartMovieAd;
	public e_Review m_eReview;
	protected bool m_bRequestPermissionStorage;
	protected bool m_bCheckPermissionStorage;
	private CUserInfo.e_AdsType m_eAdsType;
	
	/// <summary>
	/// Maps a GameObject name to the first component registered under it that passes IsUIType. The
	/// single field below it and the matching field for each later table are nulled together with
	/// their table in baseOnDestroy.
	/// </summary>
	protected Dictionary<string, Component> m_dicUI = new Dictionary<string, Component>();
	protected Component m_pComponent;
	
	private Dictionary<string, AudioSource> m_dicAudioSource = new Dictionary<string, AudioSource>();
	protected AudioSource m_pAudioSource;
	
	private Dictionary<string, UIButton> m_dicUIButton = new Dictionary<string, UIButton>();
	protected UIButton m_pUIButton;
	
	private Dictionary<string, UIJoystick> m_dicUIJoystick = new Dictionary<string, UIJoystick>();
	protected UIJoystick m_pUIJoystick;
	
	private Dictionary<string, UIScrollView> m_dicUIScrollView = new Dictionary<string, UIScrollView>();
	protected UIScrollView m_pUIScrollView;
	
	private Dictionary<string, UIReuseScrollView> m_dicUIReuseScrollView = new Dictionary<string, UIReuseScrollView>();
	protected UIReuseScrollView m_pUIReuseScrollView;
	
	/// <summary>
	/// Keyed first by GameObject name and then by trigger, so one object can hold one
	/// UIButtonMessage per trigger.
	/// </summary>
	private Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>> m_dicUIButtonMessage = new Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>>();
	protected UIButtonMessage m_pUIButtonMessage;
	
	private Dictionary<string, Animation> m_dicAnimation = new Dictionary<string, Animation>();
	protected Animation m_pAnimation;
	
	#region CAnimationUI
	// 애니메이션 관련 업데이트-시작
	private float m_fPressedTime = 0f;
	
	/// <summary>
	/// CAnimationUI instances that are playing.
	/// </summary>
	private List<CAnimationUI> m_lstPlayingAnimation = new List<CAnimationUI>();
	#endregion
	
	#region CFade
	/// <summary>
	/// Each effect table below is paired with a list of string keys, and baseOnDestroy nulls both
	/// members of each pair together.
	/// </summary>
	private Dictionary<string, CFadeUI> m_dicFadeUI = new Dictionary<string, CFadeUI>();
	private List<string> m_lstDeleteFadeUI = new List<string>(); 
	#endregion
	
	#region CImpact
	private Dictionary<string, CImpactUI> m_dicImpactUI = new Dictionary<string, CImpactUI>();
	private List<string> m_lstDeleteImpactUI = new List<string>(); 
	#endregion
	
	#region CMoving
	private Dictionary<string, CMovingUI> m_dicMovingUI = new Dictionary<string, CMovingUI>();
	private List<string> m_lstDeleteMovingUI = new List<string>(); 
	#endregion
	
	#region CRotating
	private Dictionary<string, CRotatingUI> m_dicRotatingUI = new Dictionary<string, CRotatingUI>();
	private List<string> m_lstDeleteRotatingUI = new List<string>(); 
	#endregion
	#region CUISpriteFillAmount
	private Dictionary<string, CUISpriteFillAmount> m_dicUISpriteFillAmount = new Dictionary<string, CUISpriteFillAmount>();
	private List<string> m_lstDeleteUISpriteFillAmount = new List<string>();
	#endregion
	#region CEditUILabelTextNumber
	private Dictionary<string, CEditUILabelTextNumber> m_dicEditUILabelTextNumber = new Dictionary<string, CEditUILabelTextNumber>();
	private List<string> m_lstDeleteEditUILabelTextNumber = new List<string>();
	#endregion
	#region CActiveUI
	private Dictionary<string, CActiveUI> m_dicActiveUI = new Dictionary<string, CActiveUI>();
	private List<string> m_lstDeleteActiveUI = new List<string>();
	#endregion
	private int m_iFadeCount = int.MaxValue;
	private int m_iImpactCount = int.MaxValue;
	private int m_iMovingCount = int.MaxValue;
	private int m_iRotatingCount = int.MaxValue;
	
	private Dictionary<string, Texture2D> m_dicTexture2D = new Dictionary<string, Texture2D>();
	private Dictionary<string, COriginalUIInfo> m_dicOriginalUIInfo = new Dictionary<string, COriginalUIInfo>();
	private List<cPopupUI> m_lstPopupUI = new List<cPopupUI>();
	
	/// <summary>
	/// Every Clear call runs before its table is set to null, since the table must still be
	/// readable while it is cleared. UnloadUnusedAssets and GC.Collect come last, so assets that
	/// were held only by these tables can be released.
	/// </summary>
	protected void baseOnDestroy()
	{
		ClearUI();
		m_dicUI = null;
		m_pComponent = null;
		
		ClearAudioSource();
		m_dicAudioSource = null;
		m_pAudioSource = null;
		
		ClearUIButton();
		m_dicUIButton = null;
		m_pUIButton = null;
		
		ClearUIJoystick();
		m_dicUIJoystick = null;
		m_pUIJoystick = null;
		
		ClearUIScrollView();
		m_dicUIScrollView = null;
		m_pUIScrollView = null;
		
		ClearUIReuseScrollView();
		m_dicUIReuseScrollView = null;
		m_pUIReuseScrollView = null;
		
		ClearUIButtonMessage();
		m_dicUIButtonMessage = null;
		m_pUIButtonMessage = null;
		
		ClearAnimation();
		m_dicAnimation = null;
		m_pAnimation = null;
		
		ClearUISpriteFillAmount();
		m_dicUISpriteFillAmount = null;
		m_lstDeleteUISpriteFillAmount = null;
		
		ClearEditUILabelTextNumber();
		m_dicEditUILabelTextNumber = null;
		m_lstDeleteEditUILabelTextNumber = null;
		
		ClearActiveUI();
		m_dicActiveUI = null;
		m_lstDeleteActiveUI = null;
		
		ClearUIEffect();
		m_dicRotatingUI = null;
		m_lstDeleteRotatingUI = null;
		m_dicMovingUI = null;
		m_lstDeleteMovingUI = null;
		m_dicImpactUI = null;
		m_lstDeleteImpactUI = null;
		m_dicFadeUI = null;
		m_lstDeleteFadeUI = null;
		
		ClearTexture2D();
		m_dicTexture2D = null;
		
		ClearOriginalUIInfo();
		m_dicOriginalUIInfo = null;

		// The resource factory cache is cleared before unloading, so it no longer holds references
		// to the assets.
		ResourceSwitcher.ClearResourceFactory();

		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		
		//Network Destroy..
		if(m_strThisScene != CSingleton<CGlobalUI>.Instance.strPrevScene) 
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("exitApplication");
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("exitApplication");
			CSingleton<CClient>.Instance.OnDestroy();
		}
	}
	/// <summary>
	/// A null m_goUIRoot returns early after the camera, chat-client and time-scale setup. In that
	/// case nothing is registered, and neither the managers nor the Android callbacks are
	/// connected.
	/// </summary>
	protected void InitUI()
	{
		GameObject go = null;
		go = GameObject.Find("UI Camera");
		if(go != null)
		{
			Camera camera = (Camera)go.GetComponent(typeof(Camera));
			// Both cameras get a near clip plane of -10, so UI placed slightly behind the camera's
			// z is still drawn.
			camera.nearClipPlane = -10f;
		}
		
		go = GameObject.Find("Camera");
		if(go != null)
		{
			Camera camera = (Camera)go.GetComponent(typeof(Camera));
			camera.nearClipPlane = -10f;
		}
		
		CSingleton<CGlobalUI>.Instance.m_strThisScene = m_strThisScene;
		
		m_pChatClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
		
		// Shared by every InitUIPosZ call during this one scan and then discarded; Init3DUI does
		// not use it.
		Dictionary<string, float> dicTemp = new Dictionary<string, float>();
		// The time scale is reset so that a scene entered while paused or slowed starts at normal
		// speed.
		Time.timeScale = 1.0f;

		if(m_goUIRoot == null) return;
		m_goUIRoot.transform.localPosition = Vector3.zero;
		
		UIPanel parentPanel = (UIPanel)m_goUIRoot.GetComponent(typeof(UIPanel));
		if(parentPanel != null) 
		{
			// Only the root's own UIPanel is removed; panels on child objects are kept.
			Destroy(parentPanel);
		}
		
		// Passing true includes inactive children and the root's own components. Each helper
		// accepts only its exact type, compared with GetType, so subclasses are never registered
		// by those helpers.
		Component[] acPanel = m_goUIRoot.GetComponentsInChildren<Component>(true);
		foreach(Component pComponent in acPanel)
		{
			// Every component goes through every helper, and each helper ignores the types it does
			// not handle.
			EditLanguageText(pComponent);
			AddAudioSource(pComponent);
			AddUIButton(pComponent);
			AddUIJoystick(pComponent);
			AddUIScrollView(pComponent);
			AddUIButtonMessage(pComponent);
			
			if( IsUIType(pComponent) == true ) 
			{
				// For duplicate names, the first component registered wins, except that a plain
				// Transform is replaced by a later same-named component that passes IsUIType. When
				// that happens, its original info is captured again and InitUIPosZ runs again, so
				// m_dicOriginalUIInfo always describes the stored component. Example: if "Btn"'s
				// Transform is registered first and another "Btn" component passes IsUIType later,
				// the second one replaces it.
				if(m_dicUI.ContainsKey(pComponent.name) == false)  
				{
					m_dicUI.Add(pComponent.name, pComponent);
					AddOriginalUIInfo(pComponent);							
					
					InitUIPosZ(ref dicTemp, pComponent);
				}
				else
				{
					if(m_dicUI[pComponent.name].GetType() == typeof(Transform))
					{
						m_dicUI.Remove(pComponent.name);
						m_dicUI.Add(pComponent.name, pComponent);
						
						m_dicOriginalUIInfo.Remove(pComponent.name);
						AddOriginalUIInfo(pComponent);
						
						InitUIPosZ(ref dicTemp, pComponent);
					}
				}
			}
			
			// Animations are keyed by name, and the first one found under a name is kept.
			if( IsAnimation(pComponent) == true ) 
			{
				if(m_dicAnimation.ContainsKey(pComponent.name) == false) m_dicAnimation.Add(pComponent.name, (Animation)pComponent);
			}

		}

		// The joypad and tutorial coroutines start only after the tables are built, each with a
		// 0.1 second argument and the UI root's name.
		CSingletonMono<JoypadManager>.newInstance.SetUI(this);
		StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init, m_goUIRoot.name));

		CTutorialControl _pControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		StartCoroutine(_pControl.CheckTutorialEvent(0.1f, m_goUIRoot.name));
		
		LoadChatWindow();
		SetAnchorScale();
		// The handlers are assigned with = rather than +=, so each new CUI replaces the handlers
		// of the previous one.
		AndroidManager.Instance.onCheckAppEvent = onCheckApp;
		AndroidManager.Instance.onCheckTimeEvent = onCheckTime;
		AndroidManager.Instance.onCheckNetworkStateFileEvent = onCheckNetworkStateFile;
		AndroidManager.Instance.onCheckNetworkStateLoadSceneEvent = onCheckNetworkStateLoadScene;
		AndroidManager.Instance.onCheckPermissionAllEvent = onCheckPermissionAll;
		AndroidManager.Instance.onCheckPermissionMovieEvent = onCheckPermissionMovie;
		AndroidManager.Instance.onCheckPermissionAccountEvent = onCheckPermissionAccount;
		AndroidManager.Instance.onCheckPermissionStorageEvent = onCheckPermissionStorage;
		
		requestCheckApp();
		// The time check is scheduled 10 unscaled seconds after the app check is requested.
		m_fOnCheckTimeStartTime = Time.unscaledTime + 10f;
		
		CSingletonMono<TapjoyManager>.newInstance.SetUI(this);
		CSingletonMono<IgaworksManager>.newInstance.SetUI(this);
		CSingletonMono<FacebookManager>.newInstance.SetUI(this);
		CSingletonMono<WebTextureManager>.newInstance.SetUI(this);
		CSingletonMono<PvpRankManager>.newInstance.SetUI(this);
		CSingletonMono<LoginManager>.newInstance.SetUI(this);
		// The background shader component is added only in the main and statue scenes.
		if(m_strThisScene == CDefine.strSceneMain || m_strThisScene == CDefine.strSceneStatue)
		{
			gameObject.AddComponent(typeof(CSetBackGroundShader));
		}
		AdColony.OnVideoFinished = OnVideoFinished;
	}
	/// <summary>
	/// Follows the same duplicate-name rule as InitUI, but registers only UI-type and Animation
	/// components. It skips audio, buttons, joysticks, scroll views, language text and z placement.
	/// Because m_dicUI is shared, a name already taken by the 2D root is kept unless the stored
	/// entry is a plain Transform.
	/// </summary>
	protected void Init3DUI()
	{
		if(m_go3DUIRoot == null) return;
		Component[] acPanel = m_go3DUIRoot.GetComponentsInChildren<Component>(true);
		for(int i = 0; i < acPanel.Length; ++i)
		{
			if( IsUIType(acPanel[i]) == true ) 
			{
				if(m_dicUI.ContainsKey(acPanel[i].name) == false) 
				{
					m_dicUI.Add(acPanel[i].name, acPanel[i]);
					AddOriginalUIInfo(acPanel[i]);
				}
				else
				{
					if(m_dicUI[acPanel[i].name].GetType() == typeof(Transform))
					{
						m_dicUI.Remove(acPanel[i].name);
						m_dicUI.Add(acPanel[i].name, acPanel[i]);
						
						m_dicOriginalUIInfo.Remove(acPanel[i].name);
						AddOriginalUIInfo(acPanel[i]);
					}
				}
			}

			if( IsAnimation(acPanel[i]) == true ) 
			{
				if(m_dicAnimation.ContainsKey(acPanel[i].name) == false) m_dicAnimation.Add(acPanel[i].name, (Animation)acPanel[i]);
			}
		}
	}

	/// <summary>
	/// The mute state is applied every time a matching component is found, including when its name
	/// was already registered. It is looked up by name and set from the FX sound option, so FX off
	/// means muted.
	/// </summary>
	private void AddAudioSource(Component pComponent)
	{
		if(pComponent.GetType() == typeof(AudioSource)) 
		{
			if(m_dicAudioSource.ContainsKey(pComponent.name) == false) m_dicAudioSource.Add(pComponent.name, (AudioSource)pComponent);
			COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
			SetAudioSourceMute(pComponent.name, ! pOptionControl.GetFXSoundOn());
		}
	}
	
	protected string m_strThisScene = string.Empty;
	private List<CMessageProcess> m_lstMessageProcess = new List<CMessageProcess>();
	private StringBuilder sb = new StringBuilder();
	public string m_strPotentialMessage = string.Empty;
	public List<int> m_lstGachaIndex = new List<int>();
	public List<int> m_lstGachaCount = new List<int>();
	protected DateTime m_dtStartMovieAd = DateTime.Now;
	private string m_strPressItemDetailButtonName = string.Empty;
	
	/// <summary>
	/// Reports a press when either the shared press time or any registered button's press time is
	/// less than 0.2 seconds in the past. Example: a press at Time.time 5.0 gives true at 5.15
	/// (5.15 &lt; 5.2) and false at 5.25. Because Time.time is scaled, the time scale stretches or
	/// shrinks this window. m_fPressedTime starts at 0, so the first 0.2 seconds of game time also
	/// count as pressed.
	/// </summary>
	public bool AllButtonPressed()
	{
		if(Time.time < m_fPressedTime + 0.2f) return true;
		foreach(string strName in m_dicUIButton.Keys)
		{
			if( Time.time < m_dicUIButton[strName].fPressedTime + 0.2f) return true;
		}
		return false;
	}

	/// <summary>
	/// Registers only components whose exact type is UIButton; the first one under a name is kept.
	/// </summary>
	private void AddUIButton(Component pComponent)
	{
		if(pComponent.GetType() == typeof(UIButton)) 
		{
			if(m_dicUIButton.ContainsKey(pComponent.name) == false) m_dicUIButton.Add(pComponent.name, (UIButton)pComponent);
		}
	}
	/// <summary>
	/// Registers only exact UIJoystick components by name; the first one under a name is kept.
	/// </summary>
	private void AddUIJoystick(Component pComponent)
	{
		if(pComponent.GetType() == typeof(UIJoystick)) 
		{
			if(m_dicUIJoystick.ContainsKey(pComponent.name) == false) m_dicUIJoystick.Add(pComponent.name, (UIJoystick)pComponent);
		}
	}
	/// <summary>
	/// Registers only exact UIScrollView components by name; the first one under a name is kept.
	/// </summary>
	private void AddUIScrollView(Component pComponent)
	{
		if(pComponent.GetType() == typeof(UIScrollView)) 
		{
			if(m_dicUIScrollView.ContainsKey(pComponent.name) == false) m_dicUIScrollView.Add(pComponent.name, (UIScrollView)pComponent);
		}
	}
	
}
