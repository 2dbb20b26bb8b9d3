/*
 * Drives the honor tab of the shop. On Start it opens or re-tags the shared shop set, wires the
 * tab, close and reset buttons, selects the honor tab and calls InitScroll to fill the item slots.
 * InitScroll keeps one item list per reset period in the user's shop save data under key 2 and
 * draws a new list when the shop tab key changes. Each slot shows the event discount and a sold
 * state read from dicShopHoner. A slot click opens a purchase popup whose OK runs
 * EH_btn_BuyExchangeOK, while the reset button leads through a ruby confirmation to
 * EH_btn_reset_shop; Update throttles new-mark refreshes and redraws the reset countdown each
 * frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shop 같이 하나의 코드 작업에서 2가지 필요할때 나누는 같은 Shop Ui끼리의 코드는 이렇게 사용, Shop 중 Honer 코드
/// </summary>
public class CChildShopHonerUI : CChildUI
{
	/// <summary>
	/// Unscaled time after which RefreshNewMark may run again without force; it starts at 0, so the
	/// first unforced call already passes the check.
	/// </summary>
	private float m_fNewMarkUpdateTime;

	// 게임 종료
	private void OnDestroy()
    {
    }

    // 메모리
    private void Awake()
    {
        
    }

    // 초기화
    private void Start()
    {
		// 시작씬
		if( m_CUI.GetUI( CDefine.DEMONG_SHOP_SET + "(Clone)" ) == null )
		{
			// When no clone of the shop set exists yet, the prefab is loaded, attached under the
			// "Anchor" object and registered as a popup tagged shopHoner, so later lookups by its
			// "(Clone)" name find it.
			GameObject tempObj = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET ) );
			m_CUI.AddDynamicUI( tempObj.transform, "Anchor" );
			m_CUI.AddPopupUI(tempObj.name, CChildUI.EChildID.shopHoner);

			if(CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store) == true)
			{

			}
		}
		else
		{
			// An open shop set is reused: only its popup child ID is switched to shopHoner, so
			// moving to this tab does not instantiate a second panel.
			m_CUI.SetPopupChildID( CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopHoner );
		}

		// 탭
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.honor;

        // Btt_close 버튼 이벤트 처리
        m_CUI.EditButtonLinkScript("Btt_close_shop_set",m_CUI, UIButtonMessage.Trigger.OnClick);      
        // The close button targets m_CUI, so RemovePopupUI runs on the UI manager rather than on
        // this component.
        m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// 탭 버튼 이벤트 처리
		// 랜덤
		m_CUI.EditButtonLinkScript("Btt_shop_tab_gacha",m_CUI, UIButtonMessage.Trigger.OnClick);      
		// Each tab button targets m_CUI's EH_btn_GoShop handlers; this class handles none of the
		// tab switches itself, including the honor tab that is already open.
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_gacha", "EH_btn_GoShopGacha", UIButtonMessage.Trigger.OnClick);

		// 골드교환
		m_CUI.EditButtonLinkScript("Btt_shop_tab_gold",m_CUI, UIButtonMessage.Trigger.OnClick);      
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_gold", "EH_btn_GoShopGold", UIButtonMessage.Trigger.OnClick);

		// 루비교환
		m_CUI.EditButtonLinkScript("Btt_shop_tab_Ruby",m_CUI, UIButtonMessage.Trigger.OnClick);      
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_Ruby", "EH_btn_GoShopCash", UIButtonMessage.Trigger.OnClick);

		// 명예교환
		m_CUI.EditButtonLinkScript("Btt_shop_tab_honor",m_CUI, UIButtonMessage.Trigger.OnClick);      
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_honor", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);

		// 투기장
		m_CUI.EditButtonLinkScript("Btt_shop_tab_winner",m_CUI, UIButtonMessage.Trigger.OnClick);      
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_winner", "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);

		// 도전의탑
		m_CUI.EditButtonLinkScript("Btt_shop_tab_challenge",m_CUI, UIButtonMessage.Trigger.OnClick);      
		m_CUI.EditButtonLinkFunction("Btt_shop_tab_challenge", "EH_btn_GoShopChallenge", UIButtonMessage.Trigger.OnClick);
			
		// 닫기
		m_CUI.EditButtonLinkScript("Btt_event_shop_set",m_CUI, UIButtonMessage.Trigger.OnClick);      
        // The event close button also routes to m_CUI, to its EH_btn_GoEventCloseShop handler.
        m_CUI.EditButtonLinkFunction("Btt_event_shop_set", "EH_btn_GoEventCloseShop", UIButtonMessage.Trigger.OnClick);

        // 탭 초기화
		m_CUI.ActiveUI("seleted_tab_gacha", false);
		// Of the six selected-tab highlights, only the honor one is left on.
		m_CUI.ActiveUI("seleted_tab_gold", false);
		m_CUI.ActiveUI("seleted_tab_Ruby", false);
		m_CUI.ActiveUI("seleted_tab_honor", true);
		m_CUI.ActiveUI("seleted_tab_winner", false);
		m_CUI.ActiveUI("seleted_tab_challenge", false);

        // The item grid is the panel InitScroll fills, so it is shown here and the gacha panel
        // hidden before InitScroll runs.
        m_CUI.ActiveUI("shop_gacha_set", false);
        m_CUI.ActiveUI("shop_item_set", true);

		// Slots 1 to 8 get the honor price icon and lose the other four. The slot number is joined
		// to each name, so slot 1 addresses "sprite_price_honer01".
		for(int i = 1; i < 9; i++)
		{
			m_CUI.ActiveUI( m_CUI.SbString("sprite_price_gold0", i), false );
			m_CUI.ActiveUI( m_CUI.SbString("sprite_price_ruby0", i), false );
			m_CUI.ActiveUI( m_CUI.SbString("sprite_price_honer0", i), true );
			m_CUI.ActiveUI( m_CUI.SbString("sprite_price_winner0", i), false );
			m_CUI.ActiveUI( m_CUI.SbString("sprite_price_challenge0", i), false );
		}

        // The reset button targets this component, unlike the tab buttons, so its click reaches
        // EH_btn_reset_check below.
        m_CUI.SetUIButtonEnabled("Btt_reset_shop_set", true);
        m_CUI.EditButtonLinkScript("Btt_reset_shop_set", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_reset_shop_set", "EH_btn_reset_check", UIButtonMessage.Trigger.OnClick);
        // The reset price key is stored as a boxed int because EH_btn_reset_check unboxes it with
        // an (int) cast; boxing any other numeric type here would make that cast throw
        // InvalidCastException.
        m_CUI.SetUIData("Btt_reset_shop_set", (object)705, UIButtonMessage.Trigger.OnClick);

		// 이벤트 탭 활성화
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		m_CUI.ActiveUI("Label_tab_gacha_event", false);
		// Each tab's event label shows when GetSpecialEventIndex for shopsale returns a positive
		// index for that tab's number. The honor tab uses 3, the same number InitScroll and the
		// purchase handlers pass to GetSpecialEventValue for the discount.
		m_CUI.ActiveUI("Label_tab_gold_event", (cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 1) > 0));
		m_CUI.ActiveUI("Label_tab_ruby_event", (cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0));
		m_CUI.ActiveUI("Label_tab_honor_event", (cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0));
		m_CUI.ActiveUI("Label_tab_winner_event", (cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0));
		m_CUI.ActiveUI("Label_tab_challenge_event", (cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0));

        // 스크롤 초기화
        InitScroll();

        // Forcing the first refresh draws the new marks at once instead of waiting on the 0.1 s
        // throttle.
        RefreshNewMark(true);
	}

	/// <summary>
	/// Shows or hides the shop's new marks from the user's free gacha state and a tutorial check.
	/// Update calls it every frame without force, so the throttle below keeps the work to about ten
	/// runs per second.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		// A forced call bypasses the throttle but still pushes the next allowed time 0.1 s ahead.
		// For example, a call at 5.00 s blocks unforced calls until after 5.10 s.
		if( m_fNewMarkUpdateTime < Time.unscaledTime || bForce )
		{
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
		
			CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo cShopSaveInfo = cUserInfo.pShopSaveInfo;
			// The last cleared normal map decides whether any mark is evaluated at all.
			int iMapIndex = cMapControl.GetLastClearMapInfo (stMapInfo.e_Type.normal);
			// At map index 1010 all three marks are hidden, and the method returns before the
			// tutorial and free gacha checks run.
			if (iMapIndex == 1010)
			{
				if (m_CUI.GetParentActiveUI("new_mark_shop_gacha") == true)
					m_CUI.ActiveUI("new_mark_shop_gacha", false);
				if (m_CUI.GetParentActiveUI("new_mark_shop_gold") == true)
					m_CUI.ActiveUI("new_mark_shop_gold", false);
				if (m_CUI.GetParentActiveUI("new_mark_shop_cash") == true)
					m_CUI.ActiveUI("new_mark_shop_cash", false);
				return;
			}

			// 튜토리얼 Lv1. 대장장이 장비 > 신규 장비 있을경우 활성화
			CTutorialControl cTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_TUTORIAL_CONTROL);
			// The tutorial order check affects only the gacha mark. That mark also lights for a
			// free gold gacha whose time has come or for any free ruby gacha.
			bool bCheckNewArrival = cTutorialControl.CheckTutorialOrder(20006);

			// 무료 무기상자(골드)
			if( m_CUI.GetParentActiveUI("new_mark_shop_gacha") == true )
				m_CUI.ActiveUI("new_mark_shop_gacha", (cShopSaveInfo.btFreeGachaGold > 0 
				                                       && (System.DateTime.Compare(cShopSaveInfo.dtFreeGachaGold, dtServerTime) <= 0))
				              || cShopSaveInfo.btFreeGachaRuby > 0
							  || bCheckNewArrival);
			// The gold mark needs a free gold count above zero and a stored time no later than
			// server time; Compare returning 0 for equal times counts as ready. Each mark is
			// changed only while GetParentActiveUI reports true for it.
			if( m_CUI.GetParentActiveUI("new_mark_shop_gold") == true )
				m_CUI.ActiveUI("new_mark_shop_gold", (cShopSaveInfo.btFreeGachaGold > 0
				                                       && (System.DateTime.Compare(cShopSaveInfo.dtFreeGachaGold, dtServerTime) <= 0)));
			// The cash mark depends only on the free ruby count, with no time check.
			if( m_CUI.GetParentActiveUI("new_mark_shop_cash") == true )
				m_CUI.ActiveUI("new_mark_shop_cash", (cShopSaveInfo.btFreeGachaRuby > 0));
		}
	}

    /// <summary>
    /// Always returns false and changes nothing.
    /// </summary>
    public override bool Escape()
    {
		return false;
    }
    private void Update()
	{
		// Runs unforced, so the 0.1 s throttle limits the mark refresh even though Update runs
		// every frame.
		RefreshNewMark(false);

		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		// The shop tab key is a long whose decimal digits are read in yyyyMMddHH form, a date plus
		// an hour.
		long iShopTabKey = cShopControl.GetShopTabKey();

		// Any key that does not print to exactly ten characters, such as 0, skips the countdown
		// for this frame and leaves the label as it was.
		if( iShopTabKey.ToString().Length != 10 )
			return;

		// A ten-digit key that is not a valid date and hour, for example one with month 13, makes
		// ParseExact throw.
		DateTime resetTime = DateTime.ParseExact( iShopTabKey.ToString(), "yyyyMMddHH", null );
		// The reset moment is the key's hour plus three. A key ending in hour 21 resets at hour 00
		// of the next day, because AddHours carries across the date.
		resetTime = resetTime.AddHours( 3 );
		// Remaining time is measured against server time, the same clock RefreshNewMark compares
		// the free gold gacha time with.
		TimeSpan resetTimeSpan = resetTime - CSingletonMono<CWebManager>.newInstance.GetServerTime();
		string strResetTimeSpan = m_CUI.TimeSpanToString( resetTimeSpan );

		m_CUI.EditUILabelText( "txt_reset", m_CUI.SbString( "RESET (", strResetTimeSpan, ")") );
    }


    //신규
    public void InitScroll()
    {
		// Fills the currency labels and the honor item slots, creating or reusing the stored item
		// list for the current reset period. Start, EH_btn_BuyExchangeOK and EH_btn_reset_shop
		// each call it to redraw. The three counts come from items 400007, 400006 and 400008;
		// 400007 is also what EH_btn_BuyExchangeOK charges.
		int iHoner = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount( 400007 );
		int iWinner = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount( 400006 );
		int iChallenge = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount( 400008 );

		// 골드교환
		m_CUI.EditUILabelText( "txt_gold_shop", m_CUI.InsertComma( CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()  ) );

		// 루비교환
		m_CUI.EditUILabelText( "txt_ruby_shop", m_CUI.InsertComma( CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()  ) );

		// 명예교환
		m_CUI.EditUILabelText( "txt_honer_shop", m_CUI.InsertComma( iHoner.ToString() ) );

		// 투기장
		m_CUI.EditUILabelText( "txt_winner_shop", m_CUI.InsertComma( iWinner.ToString() ) );

		// 도전의탑
		m_CUI.EditUILabelText( "txt_challenge_shop", m_CUI.InsertComma( iChallenge.ToString() ) );



		// 뽑기상자
		m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		// Pressing a currency image calls m_CUI's EH_btn_PressItemDetail with the id stored for
		// OnPress. Release calls EH_btn_ReleaseItemDetail, which is given no data here.
		m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData("gold_image_shop", 899998, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

		m_CUI.EditButtonLinkScript("ruby_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData("ruby_image_shop", 899999, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("ruby_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        //명예
		m_CUI.EditButtonLinkScript("honer_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		// The honor image passes 400007, the same index whose count fills txt_honer_shop.
		m_CUI.SetUIData("honer_image_shop", 400007, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("honer_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

		m_CUI.EditButtonLinkScript("winner_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData("winner_image_shop", 400006, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("winner_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

		m_CUI.EditButtonLinkScript("challenge_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData("challenge_image_shop", 400008, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("challenge_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		// The current tab key identifies the reset period; both the stored list and the per-slot
		// purchase records are compared against it.
		long iShopTabKey = cShopControl.GetShopTabKey();
		List<stShopTab> lstShopTab = new List<stShopTab>();

		// Key 2 is this tab's entry in the shared dicShopResetTime, dicShopTab and
		// dicShopResetcount dictionaries. EH_btn_reset_shop uses the same key and must stay in
		// step with it.
		byte iShopKey = 2;
		bool bSave = false;

		// 상점탭 존재 여부 체크
		if( pShopSaveInfo.dicShopResetTime.ContainsKey( iShopKey ) == false )
		{
			// On first use the period is seeded with the current key and an empty list. The empty
			// list then fails the Count check below, so a fresh list is drawn in the same call.
			pShopSaveInfo.dicShopResetTime.Add( iShopKey, iShopTabKey );
			bSave = true;
		}
		if( pShopSaveInfo.dicShopTab.ContainsKey( iShopKey ) == false )
		{
			pShopSaveInfo.dicShopTab.Add( iShopKey, lstShopTab );
			bSave = true;
		}

		// 리셋시간이 다르거나 아이템 대상 목록이 없으면 새로 설정
		if( pShopSaveInfo.dicShopResetTime[ iShopKey ] != iShopTabKey || pShopSaveInfo.dicShopTab[ iShopKey ].Count == 0 )
		{
			// A new list comes from GetShopTabItems for the honer price type whenever the stored
			// period differs from the current key or the list is empty. Storing both the list and
			// its key makes later opens within the same period show the same items.
			lstShopTab = cShopControl.GetShopTabItems(e_PriceType.honer);
			pShopSaveInfo.dicShopResetTime[ iShopKey ] = iShopTabKey;
			pShopSaveInfo.dicShopTab[ iShopKey ] = lstShopTab;
			bSave = true;
		}
		// 아니면 기존 리스트 불러오기
		else
		{
			// Same period and a non-empty list: the saved items are shown again unchanged.
			lstShopTab = pShopSaveInfo.dicShopTab[ iShopKey ];
		}

		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The honor discount percent is floored, so an event value of 12.7 gives 12.
		int iPercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 3));

		// Every UI name for an entry is built from its btSlot, not from i. The list order
		// therefore does not matter, but two entries with the same slot would write to the same
		// widgets.
		for( int i = 0; i < lstShopTab.Count; i++ )
		{
			// Only the icon sprite matching the item type stays visible; the grade sprite is shown
			// for runes alone.
			CItem.e_Type eType = cItemControl.GetItemType( lstShopTab[ i ].iItemIndex );

			// Rune
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_rune0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.rune));
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_grade0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.rune));

			// Material
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_material0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.material));

			// Etc
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_etc0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.etc));

			// Part
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_part0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.part));

			// relic
			m_CUI.ActiveUI( m_CUI.SbString("sprite_item_relic0", lstShopTab[ i ].btSlot), (eType == CItem.e_Type.relic));

			// 이벤트 라벨
			m_CUI.ActiveUI(m_CUI.SbString("txt_event_shop0", lstShopTab[i].btSlot), (iPercent > 0));
			int sPrice = lstShopTab[ i ].iPrice;
			if (iPercent > 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString("txt_event_shop0", lstShopTab[i].btSlot), m_CUI.SbString("EVENT SALE\n", iPercent, "%"));
				// Only the discount is floored, so the final price is effectively rounded up. For
				// example, 999 at 15% gives 149.85, floored to 149, for a price of 850. The popup
				// and EH_btn_BuyExchangeOK use the same formula, so shown and charged prices match
				// while the event value is unchanged.
				sPrice -= Mathf.FloorToInt(sPrice * iPercent / 100f);
			}


			// price
            m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_price0", lstShopTab[ i ].btSlot ), m_CUI.InsertComma(sPrice.ToString()));

			// count
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_count0", lstShopTab[ i ].btSlot ), m_CUI.SbString("x", m_CUI.InsertComma( lstShopTab[ i ].iItemCount.ToString() ) ) );

            // button message
            m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_item0", lstShopTab[ i ].btSlot ), this, UIButtonMessage.Trigger.OnClick);
            // The slot button targets this component, so a click runs EH_btn_buy_item with the
            // button's GameObject as data.
            m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_item0", lstShopTab[ i ].btSlot ), "EH_btn_buy_item", UIButtonMessage.Trigger.OnClick);

            // 버튼 비활성화
            if( pShopSaveInfo.dicShopHoner.ContainsKey( lstShopTab[ i ].btSlot ) == true )
            {
                // A slot counts as bought when its recorded key is at or above the current key:
                // the button is disabled and the sold label shown. Once the tab key advances, the
                // stored key is lower and the slot becomes buyable again without the record being
                // cleared.
                m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), (pShopSaveInfo.dicShopHoner[lstShopTab[i].btSlot] < iShopTabKey));
                m_CUI.ActiveUI( m_CUI.SbString( "txt_item_sell_ok0", lstShopTab[ i ].btSlot), (pShopSaveInfo.dicShopHoner[ lstShopTab[ i ].btSlot ] >= iShopTabKey));
            }
            else
            {
                // A slot with no purchase record is always buyable and shows no sold label.
                m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), true);
                m_CUI.ActiveUI( m_CUI.SbString( "txt_item_sell_ok0", lstShopTab[ i ].btSlot), false);
            }

            // The whole shop entry is attached to the button, so EH_btn_buy_item can read the
            // item, count, price and slot back from it.
            m_CUI.SetUIData( m_CUI.SbString( "Btt_item0", lstShopTab[ i ].btSlot ), lstShopTab[ i ], UIButtonMessage.Trigger.OnClick );

			// Name, icon and rarity colour come from the item type's own info table. Types outside
			// these five get no name or colour update here, and all their type icons were hidden
			// above.
			switch (eType)
			{
			case CItem.e_Type.rune:
				{
					stRuneInfo sData = cItemControl.GetRuneInfo( lstShopTab[ i ].iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_rune0", lstShopTab[i].btSlot), sData.strIcon );
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), sData.iCodeName );
                    // Rune grade sprites are named "rarity_" plus the numeric grade.
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade0", lstShopTab[i].btSlot), m_CUI.SbString("rarity_", (byte)sData.eGrade));
					m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor((byte)sData.eGrade));
				}
				break;
			case CItem.e_Type.material:
				{
					stMaterialInfo sData = cItemControl.GetMaterialInfo( lstShopTab[ i ].iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_material0", lstShopTab[i].btSlot), sData.strIcon );
					m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), sData.iCodeName );
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(sData.btGrade));
				}
				break;
			case CItem.e_Type.etc:
				{
					stEtcInfo sData = cItemControl.GetEtcInfo( lstShopTab[ i ].iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_etc0", lstShopTab[i].btSlot), sData.strIcon );
					m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), sData.iCodeName );
					m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(sData.btGrade));
				}
				break;
			case CItem.e_Type.part:
				{
					stPartInfo sData = cItemControl.GetPartInfo( lstShopTab[ i ].iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_part0", lstShopTab[i].btSlot), sData.strIcon );
					m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), sData.iCodeName );
					m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(sData.btGrade));
				}
				break;
			case CItem.e_Type.relic:
				{
					stRelicInfo sData = cItemControl.GetRelicInfo( lstShopTab[ i ].iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_relic0", lstShopTab[i].btSlot), sData.strIcon );
					m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), sData.iCodeName );
					m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(sData.btGrade));
				}
				break;
			}
		}

        // 변경사항 저장
		if( bSave == true )
		{
			// The save file is written only when the period was seeded or redrawn; redrawing an
			// unchanged list does not save.
			CSingleton<CFileControl>.Instance.SaveFile(false);
		}
    }
    
    // 구입
	void EH_btn_buy_item( object data )
    {
		// The clicked button's GameObject name is the key for its stored data; a button with no
		// data ends the click here.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null )
			return;
		
		// The stored object is cast back to the stShopTab written in InitScroll; an entry with
		// item index 0 stops below without opening a popup.
		stShopTab sShopTab = (stShopTab)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// 아이템을 선택하지 않은 경우
		if( sShopTab.iItemIndex == 0)
			return;

		EH_btn_BuyExChange( sShopTab );
	}

	/// <summary>
	/// Opens the purchase popup for one shop entry, showing its discounted price, currency icon,
	/// count and item details. It binds the popup's OK button to EH_btn_BuyExchangeOK with the same
	/// entry.
	/// </summary>
	void EH_btn_BuyExChange( stShopTab sShopTab )
    {
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		GameObject popupTool = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_buy_item_Panel" ) );

		// 열기
		string strSub = "_item";
		// The "_item" suffix is added to the popup's names, so every lookup below, and the
		// RemovePopupUI call in EH_btn_BuyExchangeOK, must use the same suffix.
		m_CUI.AddDynamicUI( popupTool.transform, "Anchor", strSub );
		m_CUI.AddPopupUI(popupTool.name, CChildUI.EChildID.none);

		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iPercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 3));

		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_shop_buy_item", strSub ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_shop_buy_item", strSub ), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick );
		// The entry is handed to the OK button as data, so the confirm handler works on exactly
		// the entry that opened this popup.
		m_CUI.SetUIData( m_CUI.SbString( "Btt_shop_buy_item", strSub ), sShopTab, UIButtonMessage.Trigger.OnClick );

		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strSub ),m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strSub ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		m_CUI.ActiveUI( m_CUI.SbString( "txt_event_sale", strSub ), (iPercent > 0) );
		int sPrice = sShopTab.iPrice;
		if (iPercent > 0)
		{
			m_CUI.EditUILabelText(m_CUI.SbString("txt_event_sale", strSub), m_CUI.SbString("EVENT SALE ", iPercent, "%"));
			// This is the same floor-the-discount formula InitScroll uses, so the popup price
			// equals the slot label while the event value is unchanged.
			sPrice -= Mathf.FloorToInt(sPrice * iPercent / 100f);
		}
		m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strSub), m_CUI.InsertComma(sPrice.ToString()));



        CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type eType = cItemControl.GetItemType(sShopTab.iItemIndex);
		int iItemIndex = sShopTab.iItemIndex;



		// Slot frames are toggled by type. For a group item none match here, and the group case
		// below turns on whichever frame fits its icon.
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_rune_slot", strSub ), (eType == CItem.e_Type.rune) );
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_material_slot", strSub ), (eType == CItem.e_Type.material) );
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_etc_slot", strSub), (eType == CItem.e_Type.etc) );
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_part_slot", strSub), (eType == CItem.e_Type.part) );
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_relic_slot", strSub ), (eType == CItem.e_Type.relic) );
		m_CUI.ActiveUI( m_CUI.SbString( "sprite_char_slot", strSub ), (eType == CItem.e_Type.character) );

		m_CUI.ActiveUI( m_CUI.SbString( "sprite_item_grade", strSub ), (eType == CItem.e_Type.rune) );
		// The base status label is visible for runes and relics; an etc item in group 12 turns it
		// on later.
		m_CUI.ActiveUI( m_CUI.SbString( "txt_item_base_Status", strSub ), (eType == CItem.e_Type.rune || eType == CItem.e_Type.relic) );
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strSub), m_CUI.SbString("x", sShopTab.iItemCount));

		// The currency icon follows the entry's own price type, so the popup shows the matching
		// icon even for an entry not priced in honor.
		switch( sShopTab.ePriceType )
		{
		case e_PriceType.gold:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSub), "image_cash");
			break;
		case e_PriceType.cash:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSub), "cash02");
			break;
		case e_PriceType.honer:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSub), "stone_coin_1");
			break;
		case e_PriceType.winner:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSub), "stone_coin_0");
			break;
		case e_PriceType.challenge:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSub), "stone_coin_3");
			break;
		}

		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_buy_item_element", strSub), m_CUI, UIButtonMessage.Trigger.OnPress );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_buy_item_element", strSub), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
		// Press and release on the item element pass the bare item index to m_CUI's detail
		// handlers, unlike the slot button, which passes the whole entry.
		m_CUI.SetUIData( m_CUI.SbString( "Btt_buy_item_element", strSub), iItemIndex, UIButtonMessage.Trigger.OnPress );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_buy_item_element", strSub), m_CUI, UIButtonMessage.Trigger.OnRelease );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_buy_item_element", strSub), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_buy_item_element", strSub), iItemIndex, UIButtonMessage.Trigger.OnRelease );

		switch( eType )
		{
		case CItem.e_Type.rune:
			stRuneInfo sDataRune = cItemControl.GetRuneInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_rune_slot", strSub ), sDataRune.strIcon );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_item_grade", strSub ), m_CUI.SbString( "rarity_", (byte)sDataRune.eGrade ));
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataRune.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataRune.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataRune.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor((byte)sDataRune.eGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strSub), m_CUI.strRuneOption(null, sDataRune));
			break;

		case CItem.e_Type.material:
			stMaterialInfo sDataMaterial = cItemControl.GetMaterialInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_material_slot", strSub ), sDataMaterial.strIcon );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataMaterial.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataMaterial.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataMaterial.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataMaterial.btGrade));
			break;

		case CItem.e_Type.etc:
			stEtcInfo sDataEtc = cItemControl.GetEtcInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_etc_slot", strSub ), sDataEtc.strIcon );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataEtc.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataEtc.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataEtc.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataEtc.btGrade));
			// Only etc items in group 12 show a status line, built from language text 10000003 and
			// the floored fEtcValue; for example, 2.9 shows as +2.
			if( sDataEtc.btGroup == 12 )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "txt_item_base_Status", strSub ), true );
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_base_Status", strSub ), m_CUI.SbString(cLanguageControl.GetText(10000003), " +", Mathf.FloorToInt(sDataEtc.fEtcValue)) );
			}
			break;

		case CItem.e_Type.part:
			stPartInfo sDataPart = cItemControl.GetPartInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_part_slot", strSub ), sDataPart.strIcon );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataPart.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataPart.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataPart.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataPart.btGrade));
			break;

		case CItem.e_Type.relic:
			stRelicInfo sDataRelic = cItemControl.GetRelicInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_relic_slot", strSub ), sDataRelic.strIcon );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataRelic.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataRelic.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataRelic.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataRelic.btGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strSub), m_CUI.strRelricOption(sDataRelic));
			break;

		case CItem.e_Type.character:
			stItemChaInfo sDataChar = cItemControl.GetItemChaInfo( iItemIndex );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_char_slot", strSub ), sDataChar.strIcon );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataChar.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataChar.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataChar.iCodeOption );
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataChar.btGrade));
			break;

		// A group item has no single type, so its icon is tried against the rune, material, etc,
		// part, relic and character slot atlases in that order. The first atlas holding a sprite
		// by that name is shown and the rest stay hidden.
		case CItem.e_Type.group:
			stGroupInfo sDataGrop = cItemControl.GetGroupInfo( iItemIndex );

			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSub), cAdvanceControl.GetMasteryColor(sDataGrop.btGrade));

			// rune
			if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_rune_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_rune_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_rune_slot", strSub), sDataGrop.strIcon );
			}
			// material
			else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_material_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_material_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_material_slot", strSub), sDataGrop.strIcon );
			}
			// etc
			else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_etc_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_etc_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_etc_slot", strSub), sDataGrop.strIcon );
			}
			// part
			else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_part_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_part_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_part_slot", strSub), sDataGrop.strIcon );
			}
			// relic
			else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_relic_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_relic_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_relic_slot", strSub), sDataGrop.strIcon );
			}
			// character
			else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("sprite_char_slot", strSub), sDataGrop.strIcon) != null )
			{
				m_CUI.ActiveUI( m_CUI.SbString( "sprite_char_slot", strSub ), true );
				m_CUI.EditUISprite( m_CUI.SbString( "sprite_char_slot", strSub), sDataGrop.strIcon );
			}


			// Name and texts are set for a group item whether or not any atlas matched its icon.
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_name", strSub ), sDataGrop.iCodeName );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_ex", strSub ), sDataGrop.iCodeExplain );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_item_type", strSub ), sDataGrop.iCodeOption );
			break;
		}
	}

	/// <summary>
	/// Completes a purchase from the popup. It re-prices the entry, checks the honor balance,
	/// records the slot as bought, grants the item, charges the price, plays the gacha effect,
	/// updates quests, saves and redraws.
	/// </summary>
	void EH_btn_BuyExchangeOK( object data )
    {
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null )
			return;

        // 팝업 버튼에 전해지는 정보를 이용해서 처리
		stShopTab sShopTab = (stShopTab)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// The balance is the count of item 400007, the same index UseItem deducts from below.
		int sHoner = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount( 400007 );

		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iPercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 3));
		// The price is recomputed from the current event value rather than read from the popup,
		// with the same floor rule, so it matches the shown price while the event is unchanged.
		int sPrice = sShopTab.iPrice;
		if (iPercent > 0)
		{
			sPrice -= Mathf.FloorToInt(sPrice * iPercent / 100f);
		}

		// With too little balance the popup stays open, a center message with language text
		// 20000896 is added, and nothing is recorded or charged.
		if( sPrice > sHoner )
        {
            CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL );
            CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

            cSystemMessageControl.Add( E_SYS_MESSAGE.centerItem, 2, cLanguageControl.GetText(20000896) );
            return;
        }


		// 닫기
		string strSub = "_item";
		// The popup is closed by its suffixed clone name, and only after the balance check passes.
		m_CUI.RemovePopupUI( m_CUI.SbString("popup_buy_item_Panel(Clone)", strSub) );

        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		// Recording the slot with the current tab key makes InitScroll disable its button for the
		// rest of this period.
		long iShopTabKey = cShopControl.GetShopTabKey();

		// 구매 시간 기록
		if( pShopSaveInfo.dicShopHoner.ContainsKey( sShopTab.btSlot ) == true )
			pShopSaveInfo.dicShopHoner[ sShopTab.btSlot ] = iShopTabKey;
		else
			pShopSaveInfo.dicShopHoner.Add( sShopTab.btSlot, iShopTabKey );

        // The item is granted first, and then the discounted price is deducted from item 400007.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem( sShopTab.iItemIndex, sShopTab.iItemCount );
        CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem( 400007, sPrice );



		// The index and count lists on m_CUI are appended together, so both stay the same length
		// for GachaEffectInvoke.
		m_CUI.m_lstGachaIndex.Add( sShopTab.iItemIndex );
		m_CUI.m_lstGachaCount.Add( sShopTab.iItemCount );

		m_CUI.GachaEffectInvoke();



		int iItemQuest = 3;
		// The buyItem quest action is reported with count 1, the bought item index and the value 3
		// held in iItemQuest.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess( CQuestControl.e_Action.buyItem, 1, 0, sShopTab.iItemIndex, iItemQuest, 0, 0, 0 );

        // The purchase record, grant and charge are saved before the UI is redrawn.
        CSingleton<CFileControl>.Instance.SaveFile(false);

        // UI 새로고침
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // InitScroll redraws the balances and disables the bought slot, whose record now equals
        // the current key.
        InitScroll();

		// The inventory display is reset only when an inventory UI instance exists.
		if( CSingletonMono<CChildInventoryUI>.Instance != null )
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();

		// Tracked as a Shop BuyItem event carrying the item index as text.
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopTab.iItemIndex.ToString());
    }

    /// <summary>
    /// Validates the reset price entry and opens a ruby confirmation popup; the actual reset
    /// happens in EH_btn_reset_shop.
    /// </summary>
    void EH_btn_reset_check( object data )
    {
        if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
            return;

        // 팝업 버튼에 전해지는 정보를 이용해서 처리
        int iShopKey = (int)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The unboxed int, 705 from Start, selects the reset price entry; an entry with iIndex 0
        // stops here with no popup.
        stShopItem stShop = cShopControl.GetShopItemInfo( iShopKey );
        if( stShop.iIndex == 0 )
            return;

        // Without enough cash, the need-cash popup opens instead of the confirmation.
        if( stShop.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash )
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

		/// 구매 '확인'
		GameObject popupTool = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_buy_item_Q_Panel" ) );

        // 열기
		string strSub = "_item";
        m_CUI.AddDynamicUI( popupTool.transform, "Anchor", strSub );
        // The confirm popup is registered under its suffixed clone name, matching the "_item"
        // suffix given to AddDynamicUI.
        m_CUI.AddPopupUI( m_CUI.SbString("popup_buy_item_Q_Panel(Clone)", strSub), CChildUI.EChildID.none);


        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_ok", strSub), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_ok", strSub), "EH_btn_reset_shop", UIButtonMessage.Trigger.OnClick);
		// The reset price entry travels as the OK button's data to EH_btn_reset_shop; cancel goes
		// to m_CUI's RemovePopupUI.
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_Q_ok", strSub), stShop, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_cancel", strSub), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_cancel", strSub), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditUILabelText( m_CUI.SbString( "popup_txt_goods", strSub ), stShop.iNameCode );
        m_CUI.EditUILabelText( m_CUI.SbString("popup_txt_help", strSub ), m_CUI.SbString(cLanguageControl.GetText(20000533), " ", cLanguageControl.GetText(20000716)));

        // 루비 지불
        m_CUI.ActiveUI( m_CUI.SbString( "cash_group", strSub ), true );
        // The reset price and the user's current cash are shown side by side.
        m_CUI.EditUILabelText( m_CUI.SbString( "cash_price", strSub ), m_CUI.InsertComma( stShop.iPriceCash.ToString() ) );
        m_CUI.EditUILabelText( m_CUI.SbString( "txt_cash_image001", strSub ), m_CUI.InsertComma( CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString() ) );
    }

    // 새로고침
    void EH_btn_reset_shop( object data )
    {
        // A confirm button without stored data does nothing, not even close the popup.
        if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;
		
		stShopItem sShopItem = (stShopItem)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// 닫기
        m_CUI.RemovePopupUI();

        // The popup has already been closed by the unnamed RemovePopupUI call above, so a failed
        // check below leaves no confirmation open.
        CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        if( sShopItem.iIndex == 0 )
            return;

        // Cash is checked again at confirm time rather than relying on the check in
        // EH_btn_reset_check.
        if( sShopItem.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash )
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        cShopSaveInfo cShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // The reset cost is taken straight from iCash and reported to the useRuby quest action
        // with the same amount.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= sShopItem.iPriceCash;
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sShopItem.iPriceCash);

        long iShopTabKey = cShopControl.GetShopTabKey();
        // This is the same key 2 as InitScroll; the reset count starts at 1 on first use and
        // increments after that.
        byte iShopKey = 2;

        // 리셋 횟수 저장
        if( cShopSaveInfo.dicShopResetcount.ContainsKey( iShopKey ) == false )
            cShopSaveInfo.dicShopResetcount.Add( iShopKey, 1 );
        else
            cShopSaveInfo.dicShopResetcount[ iShopKey ]++;

        // The stored period is set to the current key, so the next InitScroll keeps the freshly
        // drawn list instead of drawing again.
        if( cShopSaveInfo.dicShopResetTime.ContainsKey( iShopKey ) == false )
            cShopSaveInfo.dicShopResetTime.Add( iShopKey, iShopTabKey );
        else
            cShopSaveInfo.dicShopResetTime[ iShopKey ] = iShopTabKey;

        // A new list is drawn right away, replacing the period's list even though the tab key has
        // not changed.
        cShopSaveInfo.dicShopTab[ iShopKey ] = cShopControl.GetShopTabItems( e_PriceType.honer );
        // Clearing every purchase record re-enables all slots in the redraw below.
        cShopSaveInfo.dicShopHoner.Clear();

        // 상품 구입 완료
        CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
        cSoundControl.Play( "fx_Get_item" );

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        // The charge, reset count and new list are saved before the redraw, in the same order a
        // purchase uses.
        CSingleton<CFileControl>.Instance.SaveFile(false);

        // InitScroll shows the new list and the reduced cash.
        InitScroll();
		// Tracked as a Shop BuyItem event carrying the reset entry's item index.
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iItemIndex.ToString());
	}
}
