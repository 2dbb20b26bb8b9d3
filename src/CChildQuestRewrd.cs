/*
 * Shows a popup for the quest reward that is waiting to be claimed, and pays it out when the
 * player presses the get button. Start builds the popup under the "reservReward" anchor from the
 * quest control's reserved reward. It stores the player's quest progress on the button so that
 * RequestQuestItem can read it back on click. After a claim, RequestQuestItem drops the reserved
 * reward, removes the popup and destroys this child UI. OnDestroy then refreshes the overall
 * mission mark.
 */
using UnityEngine;

public class CChildQuestRewrd : CChildUI
{
	public CChildQuestRewrd() { }
	
	void OnDestroy()
	{
		// The mark stays visible while the count returned for all quest types is nonzero. It is
		// hidden when that count is zero.
		m_CUI.ActiveUI("new_mark_mission", !(CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.all) == 0), false);	
	}
	
	void Awake()
	{
	}
	
	public void Start()
	{
		string szAnchor = "reservReward";
		
		// The panel is only instantiated when no clone is already registered under this anchor.
		// Running Start again reuses the existing panel and just rebinds its contents.
		if( !m_CUI.GetUI(m_CUI.SbString("popup_quest_reward_Panel(Clone)", szAnchor)) )
		{
			GameObject obj = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_quest_reward_Panel")) as GameObject;
			m_CUI.AddDynamicUI(obj.transform, "Anchor", szAnchor);
		}
		
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		
		// A null result means nothing is left to show. The popup and this child UI are torn down
		// at once, and no sound or binding runs.
		cReservReward reward = pQuestControl.GetReservReward();
		if( reward == null )
		{
			// 모든 아이템 받았음...
			m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
			m_CUI.DestroyChildUI(CChildUI.EChildID.questReward);
			return;
		}
		
		// 사운드 ..
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_ui_finditem");
		
		stQuest stInfo = pQuestControl.GetQuestInfo(reward.iIndex);
		stQuestProcess stProcess = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(stInfo.iIndex);
		
		m_CUI.EditUISprite(m_CUI.SbString("Quest_image", szAnchor), stInfo.strIcon);
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The placeholders are only filled when the explanation text has both of them. [value1]
		// gets the name of the character looked up by iConditionClear1, and [value2] gets
		// iConditionCount after InsertComma. Otherwise the text id itself is passed to the label.
		if( pLang.GetText(stInfo.iCodeExplain1).Contains("[value1]") &&	pLang.GetText(stInfo.iCodeExplain1).Contains("[value2]") )
		{
			CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo stCharInfo = pCharControl.GetCharacterInfo(stInfo.iConditionClear1);
			m_CUI.EditUILabelText(m_CUI.SbString("Quest_name", szAnchor), pLang.GetText(stInfo.iCodeExplain1).Replace("[value1]", pLang.GetText(stCharInfo.iCodeName)).Replace("[value2]", m_CUI.InsertComma(stInfo.iConditionCount.ToString())));
		}
		else
			m_CUI.EditUILabelText(m_CUI.SbString("Quest_name", szAnchor), stInfo.iCodeExplain1);
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_quest_reward_get", szAnchor), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_quest_reward_get", szAnchor), "RequestQuestItem", UIButtonMessage.Trigger.OnClick);
		// The progress record is captured here, at Start time, and keyed to the button.
		// RequestQuestItem checks its clear and reward flags from this captured record.
		m_CUI.SetUIData(m_CUI.SbString("Btt_quest_reward_get", szAnchor), stProcess, UIButtonMessage.Trigger.OnClick);
		
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// The popup has three fixed slots, named with one-based numbers (ItemGroup01 to
		// ItemGroup03). Rewards past the third are not shown. Slots beyond the reward count are
		// hidden. For example, two rewards fill slots 1 and 2 and hide slot 3.
		for( int i=0; i<3; ++i )
		{
			if( i < stInfo.lstReward.Count )
			{
				m_CUI.ActiveUI(m_CUI.SbString("ItemGroup0", i+1, szAnchor), true, false);
				
				CItem.e_Type eType = pItemControl.GetItemType(stInfo.lstReward[i].iRewardIndex);
				// Exactly one of the six image variants is turned on, the one whose suffix equals
				// the item type's byte value. The switch below writes rune icons to _image_0,
				// material to _image_1, and so on up to character on _image_5. The visible image
				// therefore only carries the icon if the enum values line up with those suffixes.
				for( byte j=0; j<6; ++j )
					m_CUI.ActiveUI(m_CUI.SbString("reward0", i+1, "_image_", j, szAnchor), j == (byte)eType, false);
				
				// The grade badge is only shown for runes. Only the rune case sets its sprite,
				// named "rarity_" plus the grade byte.
				m_CUI.ActiveUI(m_CUI.SbString("reward0", i+1, "_grade", szAnchor), eType == CItem.e_Type.rune, false);
				
				// Press and release are both routed to handlers on m_CUI, and each trigger carries
				// the reward's item index as its data.
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				m_CUI.SetUIData(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), stInfo.lstReward[i].iRewardIndex, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				m_CUI.SetUIData(m_CUI.SbString("Btt_reward0", i+1, "_element", szAnchor), stInfo.lstReward[i].iRewardIndex, UIButtonMessage.Trigger.OnRelease);
				
				// An item type that no case covers leaves this slot's icon and rarity colour
				// unchanged, but the count label is still written.
				switch(eType)
				{
				case CItem.e_Type.rune:
					stRuneInfo stRune = pItemControl.GetRuneInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_0", szAnchor), stRune.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stRune.eGrade), false);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_grade", szAnchor), m_CUI.SbString("rarity_", (byte)stRune.eGrade));
					break;
				case CItem.e_Type.material:
					stMaterialInfo stMaterialInfo = pItemControl.GetMaterialInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_1", szAnchor), stMaterialInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stMaterialInfo.btGrade), false);
					break;
				case CItem.e_Type.etc:
					stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_2", szAnchor), stEtcInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stEtcInfo.btGrade), false);
					break;
				case CItem.e_Type.part:
					stPartInfo stPartInfo = pItemControl.GetPartInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_3", szAnchor), stPartInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stPartInfo.btGrade), false);
					break;
				case CItem.e_Type.relic:
					stRelicInfo stRelicInfo = pItemControl.GetRelicInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_4", szAnchor), stRelicInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stRelicInfo.btGrade), false);
					break;
				case CItem.e_Type.character:
					stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(stInfo.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0", i+1, "_image_5", szAnchor), stItemChaInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0", i+1, "_rarity", szAnchor), pAdvanceControl.GetMasteryColor((byte)stItemChaInfo.btGrade), false);
					break;
				}
				m_CUI.EditUILabelText(m_CUI.SbString("reward0", i+1, "_num", szAnchor), m_CUI.InsertComma(stInfo.lstReward[i].iRewardCount.ToString()));
				
				m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_num", szAnchor), 20000503);
			}
			else
				m_CUI.ActiveUI(m_CUI.SbString("ItemGroup0", i+1, szAnchor), false, false);
		}
	}
	
	void Update()
	{
	}
	
	void RequestQuestItem(object data)
	{
		// data is the clicked button's GameObject. Its name is the key under which Start stored
		// the progress record.
		if( m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null )
			return;
		
		stQuestProcess stProcess = (stQuestProcess)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		// A zero index, an uncleared quest or an already rewarded quest ends the call with nothing
		// changed. The popup stays open.
		if( stProcess.iIndex == 0 )
			return;
		if( !stProcess.bClear )
			return;
		if( stProcess.bReward )
			return;
		
		// 보상 수령...
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessReward(stProcess.iIndex);
		
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		stQuest stInfo = pQuestControl.GetQuestInfo(stProcess.iIndex);
		for( int i=0; i<stInfo.lstReward.Count; ++i )
		{
			// One message is posted per reward. [value] takes the reward count and [condition]
			// takes the item's name. For a type the switch does not cover, [condition] stays in
			// the text.
			string strMsg = pLang.GetText(20001322).Replace("[value]", stInfo.lstReward[i].iRewardCount.ToString());
			
			int iIndex = stInfo.lstReward[i].iRewardIndex;
			
			CItem.e_Type eType = pItemControl.GetItemType(iIndex);
			switch(eType)
			{
			case CItem.e_Type.rune:
				stRuneInfo stRune = pItemControl.GetRuneInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stRune.iCodeName));
				break;
			case CItem.e_Type.material:
				stMaterialInfo stMaterialInfo = pItemControl.GetMaterialInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stMaterialInfo.iCodeName));
				break;
			case CItem.e_Type.etc:
				stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stEtcInfo.iCodeName));
				break;
			case CItem.e_Type.part:
				stPartInfo stPartInfo = pItemControl.GetPartInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stPartInfo.iCodeName));
				break;
			case CItem.e_Type.relic:
				stRelicInfo stRelicInfo = pItemControl.GetRelicInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stRelicInfo.iCodeName));
				break;
			case CItem.e_Type.character:
				stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(iIndex);
				strMsg = strMsg.Replace("[condition]", pLang.GetText(stItemChaInfo.iCodeName));
				break;
			}
			
			CSystemMessageControl pSysControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			pSysControl.Add(E_SYS_MESSAGE.dropitem, 2f, strMsg);
		}
		
		CQuestControl.e_QuestType eQType = stInfo.eQuestType;
		// Only the main and daily marks are refreshed here, each from its own type's count. Other
		// quest types leave these marks as they are.
		switch(eQType)
		{
		case CQuestControl.e_QuestType.main:
			m_CUI.ActiveUI("new_mark_mission_story", !(CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.main) == 0), false);	
			break;
			
		case CQuestControl.e_QuestType.daily:
			m_CUI.ActiveUI("new_mark_mission_Daily", !(CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.daily) == 0), false);	
			break;
		}
		
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");
		
		// After the reward is recorded, the main UI is set and the save file is written. Then
		// every open screen that shows missions, inventory or characters is refreshed, so they
		// reflect the new items.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		
		if( CSingletonMono<CChildMissionMarkUI>.Instance != null )
			CSingletonMono<CChildMissionMarkUI>.Instance.Start();
		
		if( CSingletonMono<CChildInventoryUI>.Instance != null )
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
		
		if( CSingletonMono<CCharacterUI>.Instance != null )
			CSingletonMono<CCharacterUI>.Instance.ResetDisplay();
		
		// 예약 리워드 제거...
		pQuestControl.RemoveReservReward();
		m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
		m_CUI.DestroyChildUI(CChildUI.EChildID.questReward);
	}
}
