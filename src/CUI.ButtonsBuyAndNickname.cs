/*
 * Thin helpers on the shared CUI that look up a named NGUI widget and then read or change it, plus
 * the flows for purchases, nickname changes, screenshots and the quit popup. Each widget accessor
 * first calls a SetUIxxx lookup (SetUI, SetUIButton, SetUIScrollView and so on), which fills a
 * matching member field such as m_pComponent or m_pUIButton; when the lookup fails, the accessor
 * returns a neutral default (zero, false, Vector3.zero) or does nothing. Purchases run
 * onPaymentCompleted, then BuySuccessProcess, then BuyAfterProcess, so rewards are granted before
 * event counters, the save file and open child UIs are updated. Nickname input is checked in
 * EH_btn_Nickname, held in CDefine.strTemp3 across a confirmation popup, and applied in
 * NicknameChangeResult.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class CUI : MonoBehaviour
{
	#region EditUI
	/// <summary>
	/// Swaps the texture of a named UITexture for one loaded by path through ResourceSwitcher; the
	/// cast assumes the found component really is a UITexture.
	/// </summary>
	public void EditUITexture(string strUIName, string texture2d)
	{
		if(false == SetUI(strUIName))
		{
			return;
		}

		((UITexture)m_pComponent).mainTexture = (Texture2D)ResourceSwitcher.Load(texture2d, typeof(Texture2D));
	}
	#endregion

	#region GetUIJoystickPosition
	public Vector2 GetUIJoystickPosition(string strUIName)
	{
		if(false == SetUIJoystick(strUIName))
		{
			return Vector2.zero;
		}

		return m_pUIJoystick.position;
	}

	/// <summary>
	/// Returns the joystick's tapCount as held by the component; 0 when no joystick of that name is
	/// found.
	/// </summary>
	public int GetUIJoystickTabCount(string strUIName)
	{
		if(false == SetUIJoystick(strUIName))
		{
			return 0;
		}

		return m_pUIJoystick.tapCount;
	}
	#endregion

	#region SetUIButtonTweenTarget
	public void SetUIButtonTweenTarget(string strUIName, GameObject go)
	{
		if(false == SetUIButton(strUIName))
		{
			return;
		}

		m_pUIButton.tweenTarget = go;
	}
	#endregion

	#region SetUIButtonPressed
	/// <summary>
	/// Reads the button's own bPressed flag; a missing button reads as not pressed.
	/// </summary>
	public bool GetUIButtonPressed(string strUIName)
	{
		if(false == SetUIButton(strUIName))
		{
			return false;
		}

		return m_pUIButton.bPressed;
	}

	/// <summary>
	/// Returns fPressedTime from the button, or 0 when the name is not found, so callers cannot
	/// tell a missing button from one never held.
	/// </summary>
	public float GetUIButtonPressedTime(string strUIName)
	{
		if(false == SetUIButton(strUIName))
		{
			return 0.0f;
		}

		return m_pUIButton.fPressedTime;
	}
	#endregion

	#region SetUIButtonEnabled
	public bool GetUIButtonEnabled(string strUIName)
	{
		if(false == SetUIButton(strUIName))
		{
			return false;
		}

		return m_pUIButton.isEnabled;
	}

	/// <summary>
	/// Turns a button on or off and gives visual feedback: disabling tints it gray through
	/// SetColor, and enabling restores its original color through RevertOriginalColor. With bChild
	/// set, every nested UIButton gets the same state.
	/// </summary>
	public void SetUIButtonEnabled(string strUIName, bool bValue = true, bool bChild = false)
	{
		if(false == SetUIButton(strUIName))
		{
			return;
		}

		m_pUIButton.isEnabled = bValue;

		// The child pass is skipped when the button has no child transforms, so bChild has no
		// effect on a leaf button.
		if(true == bChild &&
		   0 < m_pUIButton.transform.childCount)
		{
			// The true argument includes inactive children. The returned array also holds the
			// button's own components, so the button itself is set again here.
			Component[] components = m_pUIButton.GetComponentsInChildren<Component>(true);
			for(int i = 0; i < components.Length; ++i)
			{
				// An exact type match, so components of classes derived from UIButton are left
				// untouched.
				if(components[i].GetType() == typeof(UIButton))
				{
					((UIButton)(components[i])).isEnabled = bValue;
				}
			}
		}

		// Color is changed after isEnabled so the tint is the last write; both color calls look
		// the widget up again by strUIName.
		if(true == bValue)
		{
			RevertOriginalColor(strUIName);
		}
		else
		{
			SetColor(strUIName, Color.gray);
		}
	}

	/// <summary>
	/// Leaves the button disabled after refreshing its color, so callers that want it usable must
	/// enable it afterwards.
	/// </summary>
	public void SetUIButtonUpdateColor(string strUIName)
	{
		if(false == SetUIButton(strUIName))
		{
			return;
		}

		//isEnabled을 켜고 바로 UpdateColor해주기인데
		//버튼 도중에 맨 처음에 UpdateColor를 해주면 텍스쳐 인덱스가 꼬여서 이상해지네;
		//그래서 그럴때의 해결방법 : isEnabled = false로 하고 UpdateColor한번 해주기
		m_pUIButton.isEnabled = false;
		m_pUIButton.UpdateColor(true);
	}
	#endregion

	#region SetUIScrollViewLastPos
	/// <summary>
	/// Coroutine version that must be run with StartCoroutine; waiting fDelay seconds lets the
	/// scroll view finish its own start-up positioning before the position is forced.
	/// </summary>
	public IEnumerator SetUIScrollViewLastPos(string strUIName, Vector3 v3Value, float fDelay)
	{
		//아니 스크롤 뷰가 Start에서 lastpos를 재설정 하네. 그러니 move해도 바뀌지가 않는데
		yield return new WaitForSeconds(fDelay);

		// A zero vector is treated as "no saved position", so nothing moves; a saved position that
		// really is the origin can never be restored this way.
		if(v3Value == Vector3.zero)
		{
			yield break;
		}

		if(false == SetUIScrollView(strUIName))
		{
			yield break;
		}

		m_pUIScrollView.MoveAbsoluteUser(v3Value);
	}

	/// <summary>
	/// Immediate version of the restore above, with the same zero-means-nothing rule.
	/// </summary>
	public void SetUIScrollViewLastPos(string strUIName, Vector3 v3Value)
	{
		if(v3Value == Vector3.zero)
		{
			return;
		}

		if(false == SetUIScrollView(strUIName))
		{
			return;
		}

		m_pUIScrollView.MoveAbsoluteUser(v3Value);
	}
	/// <summary>
	/// lastPos from the scroll view is what callers store and later hand back to
	/// SetUIScrollViewLastPos.
	/// </summary>
	public Vector3 GetUIScrollViewLastPos(string strUIName)
	{
		if(false == SetUIScrollView(strUIName))
		{
			return Vector3.zero;
		}

		return m_pUIScrollView.lastPos;
	}
	#endregion

	#region UIScrollViewRestrictWithinBoundsForce
	/// <summary>
	/// Forces the scroll view back inside its bounds right away; the overload below does the same
	/// after a delay.
	/// </summary>
	public void UIScrollViewRestrictWithinBoundsForce(string strUIName)
	{
		if(false == SetUIScrollView(strUIName))
		{
			return;
		}

		m_pUIScrollView.RestrictWithinBoundsForce();
	}
	/// <summary>
	/// The name lookup runs after the wait, so a panel destroyed during the delay simply ends the
	/// coroutine.
	/// </summary>
	public IEnumerator UIScrollViewRestrictWithinBoundsForce(string strUIName, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		if(false == SetUIScrollView(strUIName))
		{
			yield break;
		}

		m_pUIScrollView.RestrictWithinBoundsForce();
	}
	#endregion

	#region UIReuseScrollView
	/// <summary>
	/// Same save-and-restore pattern as the plain scroll view, applied to the reuse scroll view
	/// stored in m_pUIReuseScrollView.
	/// </summary>
	public void SetUIReuseScrollViewLastPos(string strUIName, Vector3 v3Value)
	{
		if(v3Value == Vector3.zero)
		{
			return;
		}

		if(false == SetUIReuseScrollView(strUIName))
		{
			return;
		}

		m_pUIReuseScrollView.MoveAbsoluteUser(v3Value);
	}
	public Vector3 GetUIReuseScrollViewLastPos(string strUIName)
	{
		if(false == SetUIReuseScrollView(strUIName))
		{
			return Vector3.zero;
		}

		return m_pUIReuseScrollView.lastPos;
	}
	/// <summary>
	/// Delayed bounds correction for the reuse scroll view; it must be started as a coroutine.
	/// </summary>
	public IEnumerator UIReuseScrollViewRestrictWithinBoundsForce(string strUIName, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		if(false == SetUIReuseScrollView(strUIName))
		{
			yield break;
		}

		m_pUIReuseScrollView.RestrictWithinBoundsForce();
	}
	#endregion

	#region EditUISlider
	/// <summary>
	/// Sets a UISlider value through the generic SetUI lookup; the cast assumes the named component
	/// is a UISlider.
	/// </summary>
	public void EditUISliderValue(string strUIName, float fValue)
	{
		if(false == SetUI(strUIName))
		{
			return;
		}

		((UISlider)m_pComponent).value = fValue;
	}

	/// <summary>
	/// Returns 0 for a missing slider, the same as a slider at its minimum.
	/// </summary>
	public float GetUISliderValue(string strUIName)
	{
		if(false == SetUI(strUIName))
		{
			return 0.0f;
		}

		return ((UISlider)m_pComponent).value;
	}

	#endregion

	//-------------------------------------------------------------

	#region Item
	//아이템 부위 스탯 이름 반환
	public string StringItemPartStat(CItem.e_ItemPart ePart)
	{
		// Weapon gets one stat label and armor, glove and shoes share the other; any other part
		// falls back to the weapon label.
		switch (ePart)
		{
			// 무기
			case CItem.e_ItemPart.weapon:
				return "공격력";

			// 방어구
			case CItem.e_ItemPart.armor:
			case CItem.e_ItemPart.glove:
			case CItem.e_ItemPart.shoes:
				return "방어력";
		}

		return "공격력";
	}

	/// <summary>
	/// Picks the atlas path for an item icon: weapons use the weapon set and the three armor parts
	/// the armor set, with unknown parts falling back to weapons.
	/// </summary>
	public string StringItemPartAtlas(CItem.e_ItemPart ePart)
	{
		switch (ePart)
		{
			// 무기
			case CItem.e_ItemPart.weapon:
				return "Atlas/weapon_set";

			// 방어구
			case CItem.e_ItemPart.armor:
			case CItem.e_ItemPart.glove:
			case CItem.e_ItemPart.shoes:
				return "Atlas/armor_set";
		}

		return "Atlas/weapon_set";
	}
	
	/// <summary>
	/// Display name for each of the four parts; an unlisted part returns the weapon name.
	/// </summary>
	public string StringItemPartName(CItem.e_ItemPart ePart)
	{
		switch (ePart)
		{
			// 무기
			case CItem.e_ItemPart.weapon:
				return "무기";

			case CItem.e_ItemPart.armor:
				return "갑옷";

			case CItem.e_ItemPart.glove:
				return "장갑";

			case CItem.e_ItemPart.shoes:
				return "신발";
		}

		return "무기";
	}
	#endregion

	#region Language

	/// <summary>
	/// Re-applies translated text to every UILabel under m_goUIRoot, for example after the language
	/// option changes.
	/// </summary>
	public void EditLanguageText()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// The true argument includes inactive labels, so hidden popups are translated too and show
		// correct text when opened later.
		UILabel[] labels = m_goUIRoot.GetComponentsInChildren<UILabel>(true);

		for(int i = 0; i < labels.Length; ++i)
		{
			//옵션의 언어로 셋
			string strLanguageString = pLanguageControl.GetText(labels[i].languageCode);
			// An empty lookup result, meaning no entry for that languageCode, leaves the label's
			// existing text as it is.
			if(false == string.IsNullOrEmpty(strLanguageString))
			{
				if(labels[i].text != strLanguageString)
				{

					// The font is set before the text so the new string is drawn with the font for
					// the current language; both are skipped when the text already matches.
					pLanguageControl.SetLanFont(labels[i].bitmapFont);
					labels[i].text = strLanguageString;
				}
			}
		}
	}

	/// <summary>
	/// Single-label version used on one component; anything whose exact type is not UILabel is
	/// ignored.
	/// </summary>
	public void EditLanguageText(Component component)
	{
		if(component.GetType() != typeof(UILabel))
		{
			return;
		}

		UILabel label = (UILabel)component;

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		//옵션의 언어로 셋
		string strLanguageString = pLanguageControl.GetText(label.languageCode);
		if(false == string.IsNullOrEmpty(strLanguageString))
		{
			if(label.text != strLanguageString)
			{
				pLanguageControl.SetLanFont(label.bitmapFont);
				label.text = strLanguageString;
			}
		}
	}
	#endregion

	#region StringBuilder
	/// <summary>
	/// Concatenates args through the shared sb builder and returns a new string, so the builder is
	/// reused by every call. A null or empty args returns string.Empty.
	/// </summary>
	public string SbString(params object[] args)
	{
		// Clearing comes first so text from a previous call never leaks in, even when the method
		// returns early below.
		sb.Remove(0, sb.Length);
		if(null == args)
		{
			return string.Empty;
		}

		if(0 == args.Length)
		{
			return string.Empty;
		}

		// Append(object) adds each argument's ToString text; SbString("Btt_quit_ok", "2") gives
		// "Btt_quit_ok2".
		for(int i = 0; i < args.Length; ++i)
		{
			sb.Append(args[i]);
		}

		return sb.ToString();
	}
	
	#endregion

	#region BuySuccessProcess

	/// <summary>
	/// Grants what a shop entry provides after payment succeeds, then runs BuyAfterProcess. A
	/// success sound always plays; the purchase tracking calls happen only when bUseMoney is true.
	/// </summary>
	public void BuySuccessProcess(stShopPrice sShopPrice, string strOrderNo, bool bUseMoney = false)
	{
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");

		//광고관련
		//http://adbrixdocs.igaworks.com/pages/analytics/usage-unity-android/
		//http://support.tapjoy.com/video-advertisers/app-integration-guides/unity-for-android/purchase-tracking
		if(true == bUseMoney)
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.buy(sShopPrice.strSkuCode);
			{
				//거래 가격
				string strPriceMoneyKor = string.Empty;
				// Keeps only digits and dots from the display price so it can be parsed: "₩1,200"
				// becomes "1200", which parses to 1200f.
				if(false == string.IsNullOrEmpty(sShopPrice.strPriceMoneyKor))
				{
					for(int i = 0; i < sShopPrice.strPriceMoneyKor.Length; ++i)
					{
						if(sShopPrice.strPriceMoneyKor[i] == '1' ||
							sShopPrice.strPriceMoneyKor[i] == '2' ||
							sShopPrice.strPriceMoneyKor[i] == '3' ||
							sShopPrice.strPriceMoneyKor[i] == '4' ||
							sShopPrice.strPriceMoneyKor[i] == '5' ||
							sShopPrice.strPriceMoneyKor[i] == '6' ||
							sShopPrice.strPriceMoneyKor[i] == '7' ||
							sShopPrice.strPriceMoneyKor[i] == '8' ||
							sShopPrice.strPriceMoneyKor[i] == '9' ||
							sShopPrice.strPriceMoneyKor[i] == '0' ||
							sShopPrice.strPriceMoneyKor[i] == '.')
						{
							strPriceMoneyKor += sShopPrice.strPriceMoneyKor[i];
						}
					}
				}
				// When the price string is missing or contains no digits, 0 is reported as the
				// amount.
				float fPriceMoneyKor = 0.0f;
				if(false == string.IsNullOrEmpty(strPriceMoneyKor))
				{
					fPriceMoneyKor = float.Parse(strPriceMoneyKor);
				}

				CSingletonMono<TapjoyManager>.newInstance.TrackPurchase(sShopPrice.strSkuCode, sShopPrice.strPriceCodeKor, fPriceMoneyKor, null);
			}
		}

		// Every successful purchase is logged with its shop index and local time before any reward
		// is given.
		BuyCashLog pBuyCashLog = new BuyCashLog();
		pBuyCashLog.iShopIndex = sShopPrice.iIndex;
		pBuyCashLog.dtBuyDate = DateTime.Now;
		CSingleton<CClient>.Instance.pUser.pUserInfo.lstBuyCashLog.Add(pBuyCashLog);

		// Rewards depend on the shop index. Indices not listed here only get the log entry and the
		// after-purchase processing.
		switch(sShopPrice.iIndex)
		{
			// Currency packs: iTotal is added straight to iCash.
			case 601:
			case 602:
			case 603:
			case 604:
			case 605:
			case 606:
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += sShopPrice.iTotal;
			}break;

			// First-buy packs: rewards come from dicFirstBuyEvent keyed by this shop index, and
			// nothing is granted when the key is absent.
			case 611:
			case 612:
			case 613:
			{
				CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
				CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

				CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

				if(true == pDailyControl.dicFirstBuyEvent.ContainsKey(sShopPrice.iIndex))
				{
					stFirstBuyEvent info = pDailyControl.dicFirstBuyEvent[sShopPrice.iIndex];
					CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += info.iRubyCount;
					//보상 처리

					for(int i = 0; i < info.lstReward.Count; ++i)
					{
						// m_lstGachaIndex and m_lstGachaCount are kept as parallel lists: each
						// reward adds one entry to both.
						CItem.e_Type eType = pItemControl.GetItemType(info.lstReward[i].iItemIndex);

						if(CItem.e_Type.character == eType)
						{
							stItemChaInfo pItemChain = pItemControl.GetItemChaInfo(info.lstReward[i].iItemIndex);
							// Ownership is checked through the character index that the item
							// points at, not the item index itself.
							bool bHaveChar = (null != CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pItemChain.iCharacterIndex));
							//이미 가지고 있으면 조각으로 대체
							if(true == bHaveChar)
							{
								stCharacterInfo pCharInfo = pCharacterControl.GetCharacterInfo(pItemChain.iCharacterIndex);
								stRank pRank = pAdvanceControl.GetRankInfo(pCharInfo.btMinimunRank);
								// An owned character is recorded as its part item with the rank's
								// minimum count, so the list shows pieces rather than a duplicate
								// character.
								m_lstGachaIndex.Add(pItemChain.iCharacterPart);
								m_lstGachaCount.Add(pRank.iMinimumCount);
							}
							else
							{
								m_lstGachaIndex.Add(info.lstReward[i].iItemIndex);
								m_lstGachaCount.Add(1);
							}
						}
						// AddItem runs for every reward, whether it is a character or not and
						// whether the character is owned or not.
						CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(info.lstReward[i].iItemIndex, info.lstReward[i].iItemCount);
					}
				}
			}break;

			//리밋, 후원은 한개만 산다 일단 
			case 700:
			// 700 uses the limited event and 701 the donate event; the reward handling is the same
			// as for first-buy packs.
			case 701:
			{
				CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
				CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

				CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

				stFirstBuyEvent info = pDailyControl.GetLimitedEvent();
				if(sShopPrice.iIndex == 701)
				{
					info = pDailyControl.GetDonateEvent(701);
				}

				// An iIndex of 0 means no event is active, so no currency or items are granted.
				if(0 != info.iIndex)
				{
					CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += info.iRubyCount;
					//보상 처리
					for(int i = 0; i < info.lstReward.Count; ++i)
					{
						CItem.e_Type eType = pItemControl.GetItemType(info.lstReward[i].iItemIndex);

						if(CItem.e_Type.character == eType)
						{
							stItemChaInfo pItemChain = pItemControl.GetItemChaInfo(info.lstReward[i].iItemIndex);
							bool bHaveChar = (null != CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pItemChain.iCharacterIndex));
							//이미 가지고 있으면 조각으로 대체
							if(true == bHaveChar)
							{
								stCharacterInfo pCharInfo = pCharacterControl.GetCharacterInfo(pItemChain.iCharacterIndex);
								stRank pRank = pAdvanceControl.GetRankInfo(pCharInfo.btMinimunRank);
								m_lstGachaIndex.Add(pItemChain.iCharacterPart);
								m_lstGachaCount.Add(pRank.iMinimumCount);
							}
							else
							{
								m_lstGachaIndex.Add(info.lstReward[i].iItemIndex);
								m_lstGachaCount.Add(1);
							}
						}
						CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(info.lstReward[i].iItemIndex, info.lstReward[i].iItemCount);
					}
				}
			}break;

			// Fixed grant of item 440007 with count 1000.
			case 702:
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(440007, 1000);
			}break;
		}

		//이벤트 상황 체크
		BuyAfterProcess(sShopPrice);
	}

	//캐쉬충전등이 성공한 후에 적용되는 이벤트들 처리
	private void BuyAfterProcess(stShopPrice sShopPrice)
	{
		//결제류 후 스페셜 이벤트 셋팅
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// Each event group is judged by its first entry only; empty groups are skipped.
		Dictionary<int, List<stSpecialEventGroup>> dicSpecialEvent1 = pDailyControl.GetListEventGroup();
		foreach(int key in dicSpecialEvent1.Keys)
		{
			if(0 != dicSpecialEvent1[key].Count)
			{
				if(dicSpecialEvent1[key][0].eEvent == e_EventSpecial.buycashitem)
				{
					if(dicSpecialEvent1[key][0].iCondition1 == sShopPrice.iIndex)
					{
						cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

						// A group's counter starts at 0 the first time, so the increment leaves it
						// at 1 after the first matching purchase.
						if(false == pShopSaveInfo.dicSpecialEvent.ContainsKey(dicSpecialEvent1[key][0].iGroupIndex))
						{
							pShopSaveInfo.dicSpecialEvent.Add(dicSpecialEvent1[key][0].iGroupIndex, 0);
						}
						// SaveSpecialEvent runs after the increment so it sees the new count.
						pShopSaveInfo.dicSpecialEvent[dicSpecialEvent1[key][0].iGroupIndex]++;

						//세이브, 이벤트가 끝났으면 세이브 딕셔너리를 지워준다
						pDailyControl.SaveSpecialEvent(dicSpecialEvent1[key][0].iGroupIndex);
					}
				}
			}
		}

		// Save runs after every currency and event change above, so the written file includes this
		// purchase.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		// The main UI is pointed at this CUI before the child UIs below are told about the
		// purchase.
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);

		//필요한 UI에 한해 BuyAfterProcess 적용
		if(null != CSingletonMono<CChildOptionUI>.Instance)
		{
			// Each child UI is notified only if its singleton instance exists.
			CSingletonMono<CChildOptionUI>.Instance.BuyAfterProcess(sShopPrice);
		}
		if(null != CSingletonMono<CChildBuyCashUI>.Instance)
		{
			CSingletonMono<CChildBuyCashUI>.Instance.BuyAfterProcess(sShopPrice);
		}
		if(null != CSingletonMono<CChildSpecialEventUI>.Instance)
		{
			CSingletonMono<CChildSpecialEventUI>.Instance.BuyAfterProcess(sShopPrice);
		}
    }

	/// <summary>
	/// Entry point for a finished payment. paymentSeq is used to drop repeats: a sequence already
	/// recorded only shows popup 10006029 and grants nothing.
	/// </summary>
	public void onPaymentCompleted(string paymentSeq, string productCode, bool bUseMoney = true)
	{
		bool bIsNew = true;
		if(CSingleton<CClient>.Instance.pUser.pUserInfo.ExistPurchaseInfo(paymentSeq))
		{
			bIsNew = false;
		}
		
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		if(true == bIsNew)
		{
			CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopPrice sShopPrice = pShopControl.GetShopInfo(productCode);

			// A product code with no shop entry gives iIndex 0; the same popup is shown and
			// paymentSeq is not recorded, so a later call with that sequence is still treated as
			// new.
			if(0 == sShopPrice.iIndex)
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10006029), 0, "RemovePopupUI", this);
				return;
			}

			// The sequence is recorded before any reward is granted, so a repeated callback for it
			// finds it already present.
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddPurchaseInfo(paymentSeq);

			//비소모형 상품 처리
			if(true == sShopPrice.bOneItem)
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddNoneConsumePurchaseInfo(sShopPrice.strSkuCode);
			}

			// productCode is passed as the order number argument.
			BuySuccessProcess(sShopPrice, productCode, bUseMoney);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10006029), 0, "RemovePopupUI", this);
		}
	}

	#endregion
	
	#region Nickname
	/// <summary>
	/// Opens the nickname popup once. strFunc is stored as the OK button's data, and the value
	/// "NicknameChangeResult" also switches the title and help texts to the change-name wording.
	/// </summary>
	public void Nickname_Change(string strFunc)
	{
		// Called first, before the early return when the panel already exists.
		EH_btn_popup_empty();

		if(true == GetActiveUI("popup_nickname_Panel(Clone)"))
		{
			return;
		}

		GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_nickname_Panel"));
		AddDynamicUI(go.transform, "Anchor", string.Empty);

		EditUILabelText("UILabelNick", string.Empty);

		EditButtonLinkScript("Btt_nickname_ok", this);
		EditButtonLinkFunction("Btt_nickname_ok", "EH_btn_Nickname");
		SetUIData("Btt_nickname_ok", strFunc);

		ActiveUI("Btt_close_nick", true, false);
		EditButtonLinkScript("Btt_close_nick", this);
		EditButtonLinkFunction("Btt_close_nick", "EH_btn_CloseNickName");

		if("NicknameChangeResult" == strFunc)
		{
			EditUILabelText("popup_txt_nick_Title", 10008539);
			EditUILabelText("popup_txt_help", 10008542);
		}
	}
	/// <summary>
	/// Close handler bound to Btt_close_nick; removes the whole popup.
	/// </summary>
	private void EH_btn_CloseNickName()
	{
		RemoveDynamicUI("popup_nickname_Panel(Clone)", true);
	}

	/// <summary>
	/// Validates the typed nickname and, if it passes, asks for confirmation; each failed check
	/// shows its own error and stops.
	/// </summary>
	private void EH_btn_Nickname()
	{
		//닉네임 체크
		//한글, 영문, 숫자 허용, 특수문자는 금지임/-*&-+
		//공백 제거인데 스페이스바만 눌러도 댕유아이에서는 공백으로 온다
		string strNickname = GetUILabelText("UILabelNick").Trim();

		//""/-*&-+로 적은 문자들을 잡아내는 식, [] 안에 있는 건 명령어로 사용할 수 있는 특수문자
		string checkNickname = Regex.Replace(strNickname, @"[\!-\+|""|'|\\]", string.Empty, RegexOptions.Singleline);
		//\!-\+ 는 !"#$%&'()*+를 잡아낸다

		{
			//특문에 ran을 추가해가지고 임의의 영단어를 만들 수 있다는 점을 착안해서 닉네임 수정
			//앞뒤 정형화된 단어만 있으면 중간에는 특문이 들어가도 사용이 가능하다는 것이 드러남
			//닉네임을 그런식으로 생성하는 것을 막기 위해 중간에 특수문자가 있으면 체크후 바꿀 수 없게 해서 위 문제를 초반에 제한한다
			if(false == string.IsNullOrEmpty(checkNickname))
			{
				// checkNickname is strNickname with every character from ! through + removed,
				// along with |, double quote and backslash. "ab#c" gives "abc", which differs, so
				// error 10000155 shows. A name made only of such characters, like "#$", gives an
				// empty string, skips this block and reaches the empty-name error below.
				if(false == strNickname.Equals(checkNickname))
				{
					PopupError(10000155);
					return;
				}
			}
		}

		if(string.IsNullOrEmpty(checkNickname))
		{
			PopupError(10000154);
			return;
		}
		// Length limits apply to the filtered string, which equals the typed name at this point: 2
		// to 8 characters, so "a" fails with 10000156 and a 9-character name with 10000157.
		if(2 > checkNickname.Length)
		{
			PopupError(10000156);
			return;
		}
		if(8 < checkNickname.Length)
		{
			PopupError(10000157);
			return;
		}

		//금지 단어 확인은 한글자라도 들어가면 못하게 조건을 단다
		string strReason = string.Empty;
		// A nonzero result from the forbidden-name table rejects the name; the check is run on the
		// trimmed typed string.
		if(0 != CSingleton<Table.CTableForbiddenNames>.Instance.CheckForibbdenNames(strNickname, out strReason))
		{
			PopupError(10000158);
			return;
		}

		// The accepted name is parked in CDefine.strTemp3 because the popup callbacks take no
		// arguments; NicknameChangeResult reads it back.
		CDefine.strTemp3 = checkNickname;
		CLanguageControl pLanguageControl = (CLanguageControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
		// Choosing yes calls RequestNickname and choosing no calls RemovePopupUI, both on this
		// object.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo("(" + checkNickname + ") " + pLanguageControl.GetText(10006027), null, "RequestNickname", "RemovePopupUI", this, this, this, null);
	}

	/// <summary>
	/// On the title screen the title UI handles the change itself; anywhere else the result is
	/// applied locally at once.
	/// </summary>
	private void RequestNickname()
	{
		if(null != CSingletonMono<CTitleUI>.Instance)
		{
			CSingletonMono<CTitleUI>.Instance.change_nickname_ok();
		}
		else
		{
			NicknameChangeResult();
		}
	}
	
	/// <summary>
	/// Applies the name held in CDefine.strTemp3: it closes both popups, sets strName, refreshes
	/// the main UI and the team name label, saves, and then shows the result popup.
	/// </summary>
	private void NicknameChangeResult()
	{
		EH_btn_popup_set_ok_no_OK();

		RemoveDynamicUI("popup_nickname_Panel(Clone)", true);

		CSingleton<CClient>.Instance.pUser.pUserInfo.strName = CDefine.strTemp3;
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		EditUILabelText("Label_team_name", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
		CSingleton<CFileControl>.Instance.SaveFile();
		// strTemp3 is cleared only after the save, so the saved data already holds the new name.
		CDefine.strTemp3 = string.Empty;

		CLanguageControl pLanguageControl = (CLanguageControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
		// The message shows the new name in quotes, then a blank line, then text 10008543.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString("\"", CSingleton<CClient>.Instance.pUser.pUserInfo.strName, "\"\n\n", pLanguageControl.GetText(10008543)), null, "RemovePopupUI", this);
	}
	#endregion

	/// <summary>
	/// Shows a single-button popup with the localized message for iMessage; OK calls RemovePopupUI.
	/// </summary>
	private void PopupError(int iMessage)
	{
		CLanguageControl pLanguageControl = (CLanguageControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
		string strMessage = pLanguageControl.GetText(iMessage);

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strMessage, this, "RemovePopupUI", this);
	}

	#region ScreenShot

	/// <summary>
	/// Takes a screenshot only when none of the four listed popups is open, so menus and the
	/// screenshot popup itself never end up in the capture.
	/// </summary>
	public void EH_btn_ScreenShot()
	{
		//메뉴들은 캡쳐를 할 수 없게 
		if(null == GetUI("popup_giveup_Panel(Clone)OpenGiveUp") &&
			null == GetUI("popup_stop_Panel(Clone)stop") &&
			null == GetUI("popup_ScreenShot(Clone)") &&
			null == GetUI("popup_set_reload02(Clone)"))
		{
			CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
			pVisualControl.Screenshot(0f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_camera");

			//스크린샷 로그
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);

			//캐릭터를 소유하지 않았다면 커스텀 이벤트를 날리지 않는다
			CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);
			// The screenshot tracking event is sent only if the user owns the character selected
			// by iCharacterIndex.
			if(null != pCharacter)
			{
				//카테고리, 액션명, 레이블(일단 "" 함), 가치
				CSingleton<CClient>.Instance.TrackEvent("ETC", "ScreenShot", string.Empty, string.Empty, 1);
			}
		}
	}

	/// <summary>
	/// Restores time scale from the game-speed option, undoing the pause that PopupScreenShot may
	/// set, and then removes the popup.
	/// </summary>
	public void EH_btn_Close_ScreenShotPanel()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		Time.timeScale = pOptionControl.GetGameSpeed();

		RemovePopupUI("popup_ScreenShot");
	}
	
	/// <summary>
	/// Shows the screenshot popup with share buttons. The button bindings and the preview texture
	/// are refreshed on every call, even when the popup already exists.
	/// </summary>
	public void PopupScreenShot()
	{
		EH_btn_popup_empty();

		// Only in the gameplay scene: the comment set is hidden and, unless joypad input mode is
		// on, time is frozen by setting timeScale to 0.
		if(CDefine.strSceneGamePlay == m_strThisScene)
		{
			ActiveUI("comment_set(Clone)", false, false);

			//패드 창 셋팅이므로 패드면 시간을 멈추지 않음
			if(false == CSingletonMono<JoypadManager>.newInstance.GetUseInputJoypadMode())
			{
				Time.timeScale = 0.0f;
			}
		}

		// The popup is created and registered with AddPopupUI only once; later calls reuse it.
		if(null == GetUI("popup_ScreenShot(Clone)"))
		{
			GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_ScreenShot"));
			AddDynamicUI(go.transform, "Anchor", string.Empty);

			AddPopupUI(go.name);
		}

		EditButtonLinkScript("Btt_close_ScreenShot", this);
		EditButtonLinkFunction("Btt_close_ScreenShot", "EH_btn_Close_ScreenShotPanel");

		EditButtonLinkScript("Btt_popup_ScreenShot_facebook", this);
		EditButtonLinkFunction("Btt_popup_ScreenShot_facebook", "EH_btn_request_facebook");

		EditButtonLinkScript("Btt_popup_ScreenShot_twitter", this);
		EditButtonLinkFunction("Btt_popup_ScreenShot_twitter", "EH_btn_request_twitter");

		EditButtonLinkScript("Btt_popup_ScreenShot_etc", this);
		EditButtonLinkFunction("Btt_popup_ScreenShot_etc", "EH_btn_request_etc");

		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		// The preview loads the stored screenshot path through ResourceSwitcher as a Texture2D.
		EditUITexture("Texture2D_ScreenShot", pVisualControl.GetScreenshot());
	}
	/// <summary>
	/// Sends the screenshot path and a store link built from APP_PACKAGE_NAME to the Android layer,
	/// aimed at the app whose package name is the last argument.
	/// </summary>
	private void EH_btn_request_facebook()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		AndroidManager.Instance.requestScreenShot(
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME,
			pVisualControl.GetScreenshotPath(),
			"com.facebook.katana");
	}
	private void EH_btn_request_twitter()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		AndroidManager.Instance.requestScreenShot(
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME,
			pVisualControl.GetScreenshotPath(),
			"com.twitter.android");
	}
	/// <summary>
	/// Unlike the two handlers above it does not target a specific app; it uses requestShare with
	/// text 10006046 as the last argument.
	/// </summary>
	private void EH_btn_request_etc()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		AndroidManager.Instance.requestShare(
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006052),
			pLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME,
			pVisualControl.GetScreenshotPath(),
			pLanguageControl.GetText(10006046));
	}

	#endregion

	#region surrender
	
	/// <summary>
	/// Shows the quit popup and ends the ad analytics session; RemoveQuitPanel starts it again.
	/// </summary>
	protected void OpenQuit()
	{
		//광고 끊음
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();

		GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_quit_Panel"));

		// The current popup count is used as a name suffix so these widget names stay distinct:
		// with two popups open the suffix is "2" and the OK button is found as "Btt_quit_ok2".
		string strId = PopupUICount().ToString();
		AddDynamicUI(go.transform, "Anchor", strId);

		// Registered under the suffixed clone name so RemovePopupUI("popup_quit_Panel") can find
		// it later.
		AddPopupUI(SbString("popup_quit_Panel(Clone)", strId));

		EditButtonLinkScript(SbString("Btt_quit_ok", strId), this);
		EditButtonLinkFunction(SbString("Btt_quit_ok", strId), "EH_btn_Quit_OK");
		EditButtonLinkScript(SbString("Btt_quit_cancel", strId), this);
		EditButtonLinkFunction(SbString("Btt_quit_cancel", strId), "RemoveQuitPanel");
		EditButtonLinkScript(SbString("Btt_stop_close", strId), this);
		EditButtonLinkFunction(SbString("Btt_stop_close", strId), "RemoveQuitPanel");

		EditButtonLinkScript(SbString("Btt_add_banner01", strId), this);
		EditButtonLinkFunction(SbString("Btt_add_banner01", strId), "EH_btn_demong1");
		EditButtonLinkScript(SbString("Btt_add_banner02", strId), this);
		EditButtonLinkFunction(SbString("Btt_add_banner02", strId), "EH_btn_demong2");
		EditButtonLinkScript(SbString("Btt_add_banner03", strId), this);
		EditButtonLinkFunction(SbString("Btt_add_banner03", strId), "EH_btn_demong3");
		EditButtonLinkScript(SbString("Btt_add_banner04", strId), this);
		EditButtonLinkFunction(SbString("Btt_add_banner04", strId), "EH_btn_dungeonbreakers");

		//테이프론
		CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Exit);
	}

	/// <summary>
	/// Bound to both cancel and close; it restarts the ad session before removing the popup.
	/// </summary>
	protected void RemoveQuitPanel()
	{
		//광고 시작
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();

		RemovePopupUI("popup_quit_Panel");
	}
	#endregion

	#region ETC
	private void EH_btn_demong1()
	{
		Application.OpenURL("market://details?id=com.calmetro.demonghunter");
	}

	private void EH_btn_demong2()
	{
		Application.OpenURL("market://details?id=com.calmetro.demonghunter2");
	}

	private void EH_btn_demong3()
	{
		Application.OpenURL("market://details?id=com.calmetro.demonghunter3.pay");
	}
	#endregion

}
