using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On-screen system messages (CSystemMessage) by kind. A new message shifts the live ones of its kind
/// (UpMessage) and is shown on the current UI; each one is updated every frame until it has gone.
/// </summary>
public class CSystemMessageControl : CControl {

	/// <summary>
	/// Seconds a message stays listed after its display time, so its removal coroutine (0.4-0.5 s) and the
	/// fallback removal at 0.5 s have run.
	/// </summary>
	const float REMOVE_WAIT_TIME = 1.0f;

	Dictionary<E_SYS_MESSAGE, List<CSystemMessage>>	m_dicMessage = new Dictionary<E_SYS_MESSAGE, List<CSystemMessage>>();
	int m_iIndex;

	public CSystemMessageControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
		for(E_SYS_MESSAGE eType = E_SYS_MESSAGE.dropitem; eType < E_SYS_MESSAGE.max; ++eType) {
			m_dicMessage.Add(eType, new List<CSystemMessage>());
		}
	}

	public override void OnDestroy() {
		Clear();
	}

	public override void Init() {
	}

	public override IEnumerator LoadFromFile() {
		if(GetLoadFromFileComplete())	yield break;

		TryLoadFromFile();

		LoadFromFileComplete();
	}

	public override void Update() {
		foreach(List<CSystemMessage> lstMessage in m_dicMessage.Values) {
			for(int i = lstMessage.Count - 1; i >= 0; --i) {
				CSystemMessage pMessage = lstMessage[i];
				// The message's UI went with its scene.
				if(pMessage.pUI == null) {
					lstMessage.RemoveAt(i);
					continue;
				}

				pMessage.Update();

				if(pMessage.bRemoved && Time.time - pMessage.fNowTime > pMessage.fDisplayTime + REMOVE_WAIT_TIME) {
					pMessage.OnDestroy();
					lstMessage.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Shows strMessage for fDisplayTime seconds. Nothing is shown while no UI is bound.
	/// </summary>
	public void Add(E_SYS_MESSAGE eSysMessage, float fDisplayTime, string strMessage) {
		if(pUI == null)	return;

		List<CSystemMessage> lstMessage = m_dicMessage[eSysMessage];
		for(int i = 0; i < lstMessage.Count; ++i) {
			if(!lstMessage[i].bRemoved && lstMessage[i].pUI != null)	lstMessage[i].UpMessage();
		}

		CSystemMessage pMessage = new CSystemMessage();
		pMessage.eSysMessage = eSysMessage;
		pMessage.fDisplayTime = fDisplayTime;
		pMessage.strMessage = strMessage;
		pMessage.pUI = pUI;
		// Indices stay unique among live messages: they only grow until Clear.
		pMessage.iIndex = m_iIndex++;
		lstMessage.Add(pMessage);

		pMessage.DisplayMessage();
	}

	/// <summary>
	/// Forgets every message; their UI is left to the scene that owns it.
	/// </summary>
	public void Clear() {
		foreach(List<CSystemMessage> lstMessage in m_dicMessage.Values) {
			for(int i = 0; i < lstMessage.Count; ++i) {
				lstMessage[i].OnDestroy();
			}
			lstMessage.Clear();
		}
		m_iIndex = 0;
	}

	/// <summary>
	/// Removes the shown messages of one kind from the screen at once.
	/// </summary>
	public void Clear(E_SYS_MESSAGE eSysMessage) {
		List<CSystemMessage> lstMessage = m_dicMessage[eSysMessage];
		for(int i = 0; i < lstMessage.Count; ++i) {
			CSystemMessage pMessage = lstMessage[i];
			if(pMessage.pUI != null) {
				string strName = GetMessageUIName(eSysMessage, pMessage.iIndex);
				if(pMessage.pUI.GetActiveUI(strName))	pMessage.pUI.RemoveDynamicUI(strName, true);
			}
			pMessage.OnDestroy();
		}
		lstMessage.Clear();
	}

	/// <summary>
	/// The name CSystemMessage.DisplayMessage gives the message's UI.
	/// </summary>
	string GetMessageUIName(E_SYS_MESSAGE eSysMessage, int iIndex) {
		switch(eSysMessage) {
			case E_SYS_MESSAGE.dropitem:		return "ui_item_message(Clone)" + iIndex;
			case E_SYS_MESSAGE.notification:	return "ui_noti_message(Clone)0";
			case E_SYS_MESSAGE.questitem:		return "ui_quest_message(Clone)0";
			case E_SYS_MESSAGE.getItem:			return "ui_item_message2(Clone)" + iIndex;
			case E_SYS_MESSAGE.centerItem:		return "ui_item_message4(Clone)" + iIndex;
		}
		return string.Empty;
	}
}
