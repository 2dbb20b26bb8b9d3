/*
 * Builds the ruby (cash) tab of the shop popup. Start reuses or instantiates the shop prefab and
 * selects the ruby tab. It then wires the tab, close and ad buttons, shows balances and the ad
 * bonus, starts InitScroll and forces a first RefreshNewMark. InitScroll fills up to six fixed
 * purchase buttons from the shop control's cash table and routes their clicks to EH_btn_Buy, which
 * hands the item to one of two billing paths. BuyAfterProcess refreshes balances, closes the item
 * popup and shows the reward message. Update keeps the ad new marks current, throttled to every
 * tenth of a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildBuyCashUI : CChildUI 
{
	/// <summary>
	/// Unscaled time before which RefreshNewMark skips its work; using Time.unscaledTime keeps the
	/// throttle running even while Time.timeScale is 0.
	/// </summary>
	float	m_fNewMarkUpdateTime;

	public CChildBuyCashUI()
    {
    }

    void OnDestroy()
    {
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

		// The null check skips clean-up when no shop control is available; otherwise one element
		// clone per cash slot key is removed.
		if (pShopControl != null)
		{
			foreach (int iSlot in pShopControl.dicShopCash.Keys)
			{
				m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_ruby_element(Clone)", iSlot), true);
			}
		}
    }
	
    void Awake()
    {
    }

    void Start ()
    {
        // As in the boss popup, a second Start on an open popup only reassigns its child id.
        if (m_CUI.GetUI("demong_ui_buy_point_set(Clone)") == null)
        {
            GameObject BuyCash = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set")) as GameObject;
            m_CUI.AddDynamicUI(BuyCash.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(BuyCash.name, EChildID.buyCash);

			if( !CSingletonMono<TapjoyManager>.newInstance.ShowContent ( TapjoyManager.e_TapjoyMenu.Store ) )
			{
				
			}
        }
        else
		{
            m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", EChildID.buyCash);
		}
		
		// Stores the selected tab in the shared CGlobalUI singleton, and the three group toggles
		// below show only the ruby group.
		CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.cash;
		m_CUI.ActiveUI( "buy_ruby_group", true );
		m_CUI.ActiveUI( "buy_action_point_group", false );
		m_CUI.ActiveUI( "buy_gold_group", false );
        m_CUI.EditButtonLinkScript( "Btt_buy_point_close",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( "Btt_buy_point_gold",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick );    

        m_CUI.EditButtonLinkScript( "Btt_buy_point_ruby",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( "Btt_buy_point_action",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick );

		m_CUI.ActiveUI( "sprite_select_buy_point_ruby", true );
        m_CUI.ActiveUI( "sprite_select_buy_point_gold", false );
        m_CUI.ActiveUI( "sprite_select_buy_point_action",  false );
		m_CUI.EditUILabelText( "txt_tag", "루비 구매" );
		
        m_CUI.ActiveUI( "pet_set", false );
        m_CUI.ActiveUI( "Ad_back", true );
		
		m_CUI.ActiveUI( "seleted_tab_gacha", false );
		m_CUI.ActiveUI( "seleted_tab_gold", false );
		m_CUI.ActiveUI( "seleted_tab_ring", false );
		m_CUI.ActiveUI( "seleted_tab_Ruby", true );
		m_CUI.ActiveUI( "seleted_tab_potion", false );
		
		m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		
		m_CUI.ActiveUI( "shop_special_element", false );
		m_CUI.ActiveUI( "shop_rune_element", false );
		m_CUI.ActiveUI( "select_shop_Panel", true );
		
		m_CUI.EditButtonLinkScript( "Btt_show_ADpop_menu01",  m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_show_ADpop_menu01", "requestAdpopcorn", UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkScript( "Btt_buy_point_event",  m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_buy_point_event", "EH_btn_GoEventCloseBuy", UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkScript( "Btt_show_ADpop_menu02",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_show_ADpop_menu02", "requestTapjoy", UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkScript( "Btt_show_ADpop_menu03",  m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_show_ADpop_menu03", "playAdsVideo", UIButtonMessage.Trigger.OnClick );
        // Attaches e_AdsType.cash to the ad button's click, so the linked playAdsVideo handler
        // receives it as data.
        m_CUI.SetUIData("Btt_show_ADpop_menu03", CUserInfo.e_AdsType.cash, UIButtonMessage.Trigger.OnClick);
		
		// The ad button is clickable only when LimitAdTime() returns zero or less; any positive
		// value keeps it disabled.
		m_CUI.SetUIButtonEnabled("Btt_show_ADpop_menu03", (CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime() <= 0));
		
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
		bool bSpecialEvent = pDailyControl.CheckSpecialEvent( e_EventSpecial.adrubyplus );
		if( bSpecialEvent )
		{
			// The base reward is 10. During the adrubyplus event, the event value is passed
			// through CDefine.ToHalfAdjust, truncated to int and added, so a value that comes out
			// as 5 shows "+15" in green.
			int iPlusValue = (int)CDefine.ToHalfAdjust(pDailyControl.GetSpecialEventValue( e_EventSpecial.adrubyplus, 0 ), 0.0f);
			m_CUI.ActiveUI("event_ad_ruby", true);
			m_CUI.EditUILabelText("txt_show_ADpop_plus03", m_CUI.SbString("+", 10+iPlusValue));
			m_CUI.SetColor( "txt_show_ADpop_plus03", Color.green );
		}
		else
		{
			m_CUI.ActiveUI("event_ad_ruby", false);
			m_CUI.EditUILabelText("txt_show_ADpop_plus03", "+10");
			m_CUI.SetColor( "txt_show_ADpop_plus03", Color.white );
		}
		
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate( m_CUI, true );
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		StartCoroutine( InitScroll(0.0f) );
		
		// Forced so the marks are set right away instead of waiting for the throttle in Update.
		RefreshNewMark(true);
	}
	
	public void RefreshNewMark(bool bForce = false)
	{
		// Skips the body until 0.1 s of unscaled time has passed since the last run, unless bForce
		// is set.
		if( m_fNewMarkUpdateTime < Time.unscaledTime || bForce )
		{
			m_fNewMarkUpdateTime = Time.unscaledTime+0.1f;
			
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			System.DateTime dtServerTime	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
			int iLastMapInfo				= pMapControl.GetLastClearMapInfo( stMapInfo.e_Type.normal );
			
			// When the last cleared normal map is 1010, all three ad marks are hidden and the
			// per-ad checks are skipped.
			if (iLastMapInfo == 1010)
			{
				// Each mark is touched only when its parent is active, so marks in hidden parts of
				// the popup are left as they are.
				if (m_CUI.GetParentActiveUI("new_mark_AD_03"))
					m_CUI.ActiveUI("new_mark_AD_03", false);
				if (m_CUI.GetParentActiveUI("new_mark_AD_04"))
					m_CUI.ActiveUI("new_mark_AD_04", false);
				if (m_CUI.GetParentActiveUI("new_mark_AD_05"))
					m_CUI.ActiveUI("new_mark_AD_05", false);
				
				return;
			}
			
			if (m_CUI.GetParentActiveUI("new_mark_AD_03"))
				m_CUI.ActiveUI("new_mark_AD_03", (pUserInfo.LimitAdTime() <= 0));
			// This mark also needs iTodayAdsLifeCount below 5. For example, it is shown at 4 and
			// hidden at 5.
			if (m_CUI.GetParentActiveUI("new_mark_AD_04"))
				m_CUI.ActiveUI("new_mark_AD_04", (pUserInfo.LimitAdTime() <= 0 && CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount < 5));
			if (m_CUI.GetParentActiveUI("new_mark_AD_05"))
				m_CUI.ActiveUI("new_mark_AD_05",(pUserInfo.LimitAdTime() <= 0));
		}
	}
	
	public override bool Escape()
	{
		return false;
	}
	
	void Update()
	{
		// Called every frame; the 0.1 s throttle inside limits the real work to about ten runs a
		// second.
		RefreshNewMark();
	}
	
	/// <summary>
	/// Comparison for List.Sort that orders prices by descending iCount. For example, a.iCount 100
	/// and b.iCount 500 give 400, a positive result, so a is placed after b.
	/// </summary>
	public static int SortByOrder(stShopPrice a, stShopPrice b)
	{
		return (b.iCount - a.iCount);
	}
	
	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds( fDelay );
		
		CShopControl	pShopControl	= (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		List<stShopPrice>	lstShopPrice	= new List<stShopPrice>();
		// Prices keep the dictionary's enumeration order, since the list is not sorted here.
		foreach( int iSlot in pShopControl.dicShopCash.Keys )
		{
			lstShopPrice.Add( pShopControl.dicShopCash[iSlot] );
		}
		
		// The popup has six fixed buttons. With fewer prices the extra buttons are hidden, and
		// prices beyond the sixth get no button.
		for( int i = 0; i < 6; i++ )
		{
			if( lstShopPrice.Count > i )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "Btt_buy_ruby0", i+1), true );
				// Links to this component rather than m_CUI, so clicks reach EH_btn_Buy below; the
				// price's iIndex is stored as the click data that handler reads back.
				m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_buy_ruby0", i+1), this, UIButtonMessage.Trigger.OnClick );
				m_CUI.EditButtonLinkFunction(  m_CUI.SbString( "Btt_buy_ruby0", i+1), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
				m_CUI.SetUIData( m_CUI.SbString( "Btt_buy_ruby0", i+1), lstShopPrice[i].iIndex, UIButtonMessage.Trigger.OnClick );
				
				m_CUI.EditUILabelText( m_CUI.SbString( "num_buy_ruby0", i+1), m_CUI.InsertComma(lstShopPrice[i].iCount.ToString()) );
				m_CUI.EditUILabelText( m_CUI.SbString( "bonus_buy_ruby0", i+1), m_CUI.SbString( "+", m_CUI.InsertComma(lstShopPrice[i].iBonus.ToString()), " ", pLangControl.GetText(10000017) ) );
			
				string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
				
				// A country string containing ko or kr, in all-lower or all-upper case, shows the
				// Kor price code and price text; any other string gets the default ones.
				if ( strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR") )
				{
					m_CUI.EditUILabelText(m_CUI.SbString("USD0", i+1), lstShopPrice[i].strPriceCodeKor);
                    m_CUI.EditUILabelText( m_CUI.SbString( "cash_buy_ruby0", i+1), lstShopPrice[i].strPriceMoneyKor );
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString("USD0", i+1), lstShopPrice[i].strPriceCode);
                    m_CUI.EditUILabelText( m_CUI.SbString( "cash_buy_ruby0", i+1), lstShopPrice[i].strPriceMoney );
				}
			}
			else
			{
				m_CUI.ActiveUI( m_CUI.SbString( "Btt_buy_ruby0", i+1), false );
			}
		}
	}
	
	void EH_btn_Buy(object data)
	{
        // data is the clicked button object, and a button with no stored click data is ignored.
        if (m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iSlot = (int)m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		stShopPrice sShopPrice = pShopControl.GetShopCash( iSlot );
		
		// A price with iIndex 0 is treated as no item, and the click is dropped.
		if( sShopPrice.iIndex == 0 )
			return;

		CDefine.DebugLog("sShopPrice.iIndex : " + sShopPrice.iIndex);
		CDefine.DebugLog("sShopPrice.strSkuCode : " + sShopPrice.strSkuCode);
		// When bBillingThird is set, the price goes to m_CUI.EH_btn_GoKCoin; otherwise
		// BillingManager starts a purchase with the item index, its SKU and a new Guid.
		if( CSingleton<CGlobalUI>.Instance.bBillingThird )
			m_CUI.EH_btn_GoKCoin( sShopPrice );
		else
			BillingManager.Instance.Purchase( sShopPrice.iIndex, sShopPrice.strSkuCode, System.Guid.NewGuid(), false );

		// The click effect is added after either billing path is called, for every item that got
		// past the checks above.
		CSingleton<CGlobalUI>.Instance.AddSelectCardEffect( m_CUI, data );
	}
	
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        // Balances are redrawn from the user info, so they show whatever gold and cash it holds at
        // this point.
        m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		
		m_CUI.RemovePopupUI("popup_buy_item_Panel(Clone)", true);
		
		// Calls Start again on the special event UI singleton when one exists, so that child runs
		// its setup once more after the purchase.
		if( CSingletonMono<CChildSpecialEventUI>.Instance != null )
			CSingletonMono<CChildSpecialEventUI>.Instance.Start();
		
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		string strReward = m_CUI.InsertComma(sShopPrice.iTotal.ToString())+" "+pLangControl.GetText(10008566);
		
		// The OK popup shows text 10006043, a blank line and the total with its unit text;
		// sShopPrice and the "CheckBuyEvent" name on m_CUI are passed along with it for the OK
		// handling.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( m_CUI.SbString( pLangControl.GetText( 10006043 ), "\n\n", strReward ), sShopPrice, "CheckBuyEvent", m_CUI );
	}
}
