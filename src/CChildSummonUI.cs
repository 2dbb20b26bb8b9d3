/*
 * Builds a summon confirmation popup for the character whose index is in
 * CGlobalUI.iSummonCharacterIndex, and on confirm spends items and gold to grant that character.
 * Start creates the popup prefab once and reads the character's minimum-rank entry to get the part
 * and material requirements. It colours each slot by whether the owned count meets its requirement
 * and wires the slots' press and release to item-detail handlers on m_CUI. OK is enabled only when
 * both counts suffice. EH_btn_sumon_character re-reads the same data, checks again, deducts,
 * saves, notifies tutorial control and refreshes open screens before closing the popup.
 */
using System.Collections.Generic;

using UnityEngine;

public class CChildSummonUI : CChildUI
{
	void OnDestroy()
	{
	}

	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		// The "_sumon" suffix is given to AddDynamicUI and to every SbString lookup below, so
		// element names here resolve only against the popup added with this same suffix.
		string strIndex = "_sumon";
		// The existence check uses the clone name without the suffix; when the popup already
		// exists it is re-filled in place rather than instantiated again.
		if( m_CUI.GetUI("popup_sumon_panel(Clone)") == null )
		{
			GameObject newGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_sumon_panel"));
			m_CUI.AddDynamicUI( newGameObject.transform, "Anchor", strIndex );
			// Registers the popup under EChildID.summon, using the same clone name that
			// EH_btn_sumon_character later passes to RemovePopupUI.
			m_CUI.AddPopupUI( newGameObject.name, EChildID.summon );
		}

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );

		stCharacterInfo pInfo = pCharacterControl.GetCharacterInfo( CSingleton<CGlobalUI>.Instance.iSummonCharacterIndex );
		// The rank entry for the character's minimum rank supplies every requirement used here:
		// iPartCount of the character's part item, iMaterialCount of rank.iMaterial, and iGold.
		stRank rank = pAdvanceControl.GetRankInfo( pInfo.btMinimunRank );
		CItem PartItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem( pInfo.iCharacterPart );

		int PartusetItemCount = PartItem.iItemCount;
		stMaterialInfo pMaterial = pItemControl.GetMaterialInfo( rank.iMaterial );
		// Stays 0 when the user holds none of the material, so the slot shows "0/N" in red and OK
		// stays disabled.
		int usetItemCount = 0;
		CItem materialItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem( pMaterial.iIndex );
		if( materialItem != null )
		{   
			usetItemCount = materialItem.iItemCount;
		}

		bool bPartItemCount = false;
		// Example: iPartCount 10 with 12 owned gives white and true; with 8 owned it gives red and
		// false.
		if( rank.iPartCount <= PartusetItemCount )
		{
			m_CUI.SetColor(m_CUI.SbString("txt_slot1", strIndex) , Color.white );
			bPartItemCount = true;
		}
		else
		{
			m_CUI.SetColor(m_CUI.SbString("txt_slot1", strIndex) , Color.red );
		}

		bool bMaterialItemCount = false;
		if( rank.iMaterialCount <= usetItemCount )
		{
			m_CUI.SetColor(m_CUI.SbString("txt_slot2", strIndex) , Color.white );
			bMaterialItemCount = true;
		}
		else
		{
			m_CUI.SetColor(m_CUI.SbString("txt_slot2", strIndex) , Color.red );
		}
		// 아이템 아이콘 Set
		m_CUI.EditUISprite(m_CUI.SbString("slot_sprite1", strIndex), PartItem.sPartInfo.strIcon);
		m_CUI.EditUISprite(m_CUI.SbString("slot_sprite2", strIndex), pMaterial.strIcon);

		// 아이템 개수 Set
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot1", strIndex), m_CUI.SbString(PartusetItemCount, "/", rank.iPartCount));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot2", strIndex), m_CUI.SbString(usetItemCount, "/", rank.iMaterialCount));

		m_CUI.EditUILabelText(m_CUI.SbString("txt_use_gold_num", strIndex), m_CUI.InsertComma( rank.iGold.ToString() ) );

		// 등급 Set
		m_CUI.SetColor(m_CUI.SbString("slot_rarity1", strIndex) , pAdvanceControl.GetMasteryColor( PartItem.sPartInfo.btGrade ) );
		m_CUI.SetColor(m_CUI.SbString("slot_rarity2", strIndex) , pAdvanceControl.GetMasteryColor( pMaterial.btGrade ) ); 

		// 잡히면 아이템 상세 정보 띄움
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_element1", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_element1", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_element1", strIndex), PartItem.sPartInfo.iIndex, UIButtonMessage.Trigger.OnPress);

		// 잡힌거 놓으면 아이템 상세 정보 닫음 
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_element1", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_element1", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_element1", strIndex), PartItem.sPartInfo.iIndex, UIButtonMessage.Trigger.OnRelease);

		// 잡히면 아이템 상세 정보 띄움
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_element2", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_element2", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_element2", strIndex), pMaterial.iIndex, UIButtonMessage.Trigger.OnPress);

		// 잡힌거 놓으면 아이템 상세 정보 닫음 
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_element2", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_element2", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_element2", strIndex), pMaterial.iIndex, UIButtonMessage.Trigger.OnRelease);

		// 소환 OK
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_sumon_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_sumon_ok", strIndex), "EH_btn_sumon_character", UIButtonMessage.Trigger.OnClick);

		// Only part and material counts gate the button; gold is checked on click, where a
		// shortage opens OpenNeedGoldPopup instead.
		m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_sumon_ok", strIndex), ( bPartItemCount && bMaterialItemCount ) );
		// 소환 취소
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_sumon_cancel", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_sumon_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);


	}

	public override bool Escape()
	{
		return false;
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Looks everything up again from current user state, so the checks use the values that hold at
	/// click time.
	/// </summary>
	void EH_btn_sumon_character(object data)
	{
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );

		stCharacterInfo pInfo = pCharacterControl.GetCharacterInfo( CSingleton<CGlobalUI>.Instance.iSummonCharacterIndex );
		stRank rank = pAdvanceControl.GetRankInfo( pInfo.btMinimunRank );
		CItem PartItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem( pInfo.iCharacterPart );
		stMaterialInfo pMaterial = pItemControl.GetMaterialInfo( rank.iMaterial );

		int usetItemCount = 0;
		CItem materialItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem( pMaterial.iIndex );
		if( materialItem != null )
		{   
			usetItemCount = materialItem.iItemCount;
		}

		// Guards run in order: too little material, character already owned, then too little gold;
		// the first two only log and return, and only the gold case shows a popup.
		if( rank.iMaterialCount > usetItemCount )
		{
			Debug.Log( "A" );
			return;
		}

		if( CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter( pInfo.iIndex ) == true )
		{
			Debug.Log( "B" );
			return;
		}

		if( CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < rank.iGold )
		{
			m_CUI.OpenNeedGoldPopup();
			return;
		}

		// Material, part items and gold are all deducted and quest progress is reported before
		// NewCharacter and SaveFile, so the save holds the spent resources and the new character
		// together.
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem( pMaterial.iIndex, (int)rank.iMaterialCount );
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem( PartItem.sPartInfo.iIndex, (int)rank.iPartCount );
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= rank.iGold;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess( CQuestControl.e_Action.useGold, rank.iGold, 0, 0, 0, 0, 0, 0, 0, 0 );
		CSingleton<CClient>.Instance.pUser.pUserInfo.NewCharacter( pInfo.iIndex, false );
		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
		CSingleton<CFileControl>.Instance.SaveFile();

		// 신규 캐릭터 Check Open 처리

		List<stNewCharacter> lstAddCharacter = new List<stNewCharacter>();
		// GetNewCharacter takes a list, so the single new character is wrapped in a one-element
		// list.
		lstAddCharacter.Add( new stNewCharacter( pInfo.iIndex, false ) );

		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
		pTutorialControl.GetNewCharacter( lstAddCharacter );

		// Each screen is refreshed only when its singleton instance exists.
		if( CSingletonMono<CChildInventoryUI>.Instance != null )
		{
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
		}

		if( CSingletonMono<CCharacterUI>.Instance != null )
		{
			CSingletonMono<CCharacterUI>.Instance.ResetDisplay();
		}
		m_CUI.RemovePopupUI( "popup_sumon_panel(Clone)", true );
	}
}
