/*
 * Reads an encrypted XML table of tutorial steps and talk lines, then uses the user's saved
 * progress to pick the next step and run it. LoadFromFile decrypts the table, and
 * LoadTutorialTable fills three lookups: steps by index, steps by order within each type, and talk
 * lines by index. CheckTutorialEvent finds the highest completed order of each type and asks
 * CheckTutorialEventDetail whether the following step passes its scene, condition and button
 * tests; ActiveTutorialEvent then starts it. eEventProcess marks the step that is running, and
 * EndTutorialEvent and SaveTutorialEvent clear it. Talk steps page through lines with
 * SetSelectEvent, NextTalk and Update, and after the last line they save the step and check for
 * the next one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

public class CTutorialControl : CControl
{
	/// <summary>
	/// Creates an empty order dictionary for every type from none up to, but not including, max.
	/// Later loops can then index m_dicOrderTutorial[eType] without a missing-key exception, even
	/// for types that have no rows.
	/// </summary>
	public CTutorialControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) 
	{
		for(stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; ++eType)
		{
			m_dicOrderTutorial.Add(eType, (new Dictionary<int, stTutorial>()));
		}
	}

	/// <summary>
	/// Disposes only the talk message processor and nulls it. Update in the talk state and NextTalk
	/// both use this processor, so neither may run after this call.
	/// </summary>
	public override void OnDestroy()
	{
		m_pMessageProcessEvent.OnDestroy();
		m_pMessageProcessEvent = null;
	}

	public override void Init()
	{

	}

	/// <summary>
	/// Characters waiting for a reveal popup. The delayed GetNewCharacter coroutine fills it; a
	/// non-empty list means another coroutine run is already draining it.
	/// </summary>
	private List<stNewCharacter> m_lstNewCharacter = new List<stNewCharacter>();

	public override IEnumerator LoadFromFile()
	{
		// A repeated call ends at once after the first load has completed.
		if (GetLoadFromFileComplete() == true)
			yield break;

		TryLoadFromFile();

		// strFile has no extension, and Path.GetFileName leaves it unchanged. The decryption key
		// is therefore the fixed prefix followed by the bare table name.
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_tutorial_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		// Android in asset-bundle mode and the Windows Store players read the streaming-assets
		// path through WWW, as a URL. Every other platform decrypts the file directly from disk.
		if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) ||
			Application.platform == RuntimePlatform.WSAPlayerX86 ||
			Application.platform == RuntimePlatform.WSAPlayerX64 ||
			Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				yield return wwwUrl;
				// An error is only logged. Decryption still runs on whatever bytes the request
				// returned.
				if (wwwUrl.error != null) CDefine.DebugLog("error : " + wwwUrl.error);

				Stream pStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
				XmlReader reader = XmlReader.Create(pStream);
				Xmldoc = XElement.Load(reader);
			}
		}
		else
		{
			Stream pStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
			XmlReader reader = XmlReader.Create(pStream);
			Xmldoc = XElement.Load(reader);
		}

		// LoadFromFileComplete is reached whether or not a table was parsed, so a later call still
		// returns early.
		if (Xmldoc != null) 
		{
			LoadTutorialTable(Xmldoc);
		}

		LoadFromFileComplete();
	}

	/// <summary>
	/// Each top-level child is a section: "tutorial" and "talk" are read and any other section is
	/// ignored. Each child element of a section is one row, and its attributes fill the fields of
	/// one record. Empty attribute values are skipped, so those fields keep their default values.
	/// int.Parse throws on any value that is not a number, which aborts the load.
	/// </summary>
	private void LoadTutorialTable(XElement Xmldoc)
	{
		IEnumerable<XElement> TableInfo = Xmldoc.Elements();
		foreach (XElement TableAll in TableInfo) 
		{
			switch (TableAll.Name.ToString()) 
			{
				case "tutorial":
				{
					IEnumerable<XElement> Element = TableAll.Elements();
					foreach (XElement Root in Element) 
					{
						stTutorial sTempTutorialInfo = new stTutorial();

						IEnumerable<XAttribute> Attribute = Root.Attributes();
						foreach (XAttribute Return in Attribute) 
						{
							if (string.IsNullOrEmpty(Return.Value) == true) continue;

							switch (Return.Name.ToString()) 
							{
								case "index":
									sTempTutorialInfo.iIndex = int.Parse(Return.Value);
									break;
								case "order_type":
									// The value is parsed as a byte before the cast, so 0–255 are
									// accepted. A type at or above max is kept in m_dicTutorial
									// but left out of the order lookup below.
									sTempTutorialInfo.eType = (stTutorial.e_Type)byte.Parse(Return.Value);
									break;
								case "order":
									sTempTutorialInfo.iOrder = int.Parse(Return.Value);
									break;
								case "order_con":
									sTempTutorialInfo.iOrderCon = int.Parse(Return.Value);
									break;
								case "scene":
									sTempTutorialInfo.strScene = (string)Return.Value; 
									break;
								case "open_stage":
									sTempTutorialInfo.iOpenStage = int.Parse(Return.Value); 
									break;
								case "condition":
									sTempTutorialInfo.iCondition = int.Parse(Return.Value);
									break;
								case "action":
									sTempTutorialInfo.iAction = int.Parse(Return.Value);
									break;
								case "prefab":
									sTempTutorialInfo.strPrefab = (string)Return.Value;
									break;
								case "event":
									sTempTutorialInfo.eEvent = (eTutorialEvent)int.Parse(Return.Value);
									break;
								case "root":
									sTempTutorialInfo.strRoot = (string)Return.Value;
									break;
								case "processButton":
									sTempTutorialInfo.strProcessButton = (string)Return.Value;
									break;
								case "linkButton":
									sTempTutorialInfo.strLinkButton = (string)Return.Value;
									break;
								case "talkStart":
									sTempTutorialInfo.iTalkStart = int.Parse(Return.Value);
									break;
								case "talkEnd":
									sTempTutorialInfo.iTalkEnd = int.Parse(Return.Value);
									break;
								case "popup_code1":
									sTempTutorialInfo.iPopupCode1 = int.Parse(Return.Value);
									break;
								case "popup_code2":
									sTempTutorialInfo.iPopupCode2 = int.Parse(Return.Value);
									break;
								case "popup_code3":
									sTempTutorialInfo.iPopupCode3 = int.Parse(Return.Value);
									break;
							}
						}

						// Dictionary.Add throws on a duplicate index. The next line also throws
						// when two steps of the same type share an order value.
						m_dicTutorial.Add(sTempTutorialInfo.iIndex, sTempTutorialInfo);
						if(sTempTutorialInfo.eType < stTutorial.e_Type.max)
							m_dicOrderTutorial[sTempTutorialInfo.eType].Add(sTempTutorialInfo.iOrder, sTempTutorialInfo);


					}
				}
				break;

				case "talk":
				{
					IEnumerable<XElement> Element = TableAll.Elements();
					foreach (XElement Root in Element) 
					{
						stTalk sTempTalk = new stTalk();

						IEnumerable<XAttribute> Attribute = Root.Attributes();
						foreach (XAttribute Return in Attribute) 
						{
							if (string.IsNullOrEmpty(Return.Value) == true) continue;

							switch (Return.Name.ToString()) 
							{
								case "index":
									sTempTalk.iIndex = int.Parse(Return.Value);
									break;
								case "name":
									sTempTalk.strName = (string)Return.Value;
									break;
								case "text":
									sTempTalk.strText = (string)Return.Value; 
									break;
								case "namecode":
									sTempTalk.iNameCode = int.Parse(Return.Value);
									break;
								case "textCode":
									sTempTalk.iTextCode = int.Parse(Return.Value);
									break;
								case "bg_atlas":
									sTempTalk.strBGAtlas = (string)Return.Value;
									break;
								case "bg_sprite":
									sTempTalk.strBGSprite = (string)Return.Value;
									break;
							}
						}

						m_dicTalk.Add(sTempTalk.iIndex, sTempTalk);
					}
				}
				break;
			}
		}

		// Once every row is read, each per-type dictionary is replaced by a copy whose keys were
		// inserted in ascending order. The CheckTutorialEventDetail walk depends on that order to
		// find the step after a given one.
		for(stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; ++eType)
		{
			m_dicOrderTutorial[eType] = OrderBy(m_dicOrderTutorial[eType]);
		}
		
		// Clears the parsed nodes. Setting the parameter to null only affects this local
		// reference.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	/// <summary>
	/// Same as OrderBy, but puts the largest order first.
	/// </summary>
	private Dictionary<int, stTutorial> OrderByDesc(Dictionary<int, stTutorial> dic)
	{
		return OrderBy(dic, true);
	}

	/// <summary>
	/// Copies the keys to a list and sorts them with a nested-loop exchange. It then builds a new
	/// dictionary by adding entries in sorted order, leaving the input unchanged. Example,
	/// ascending with keys {30,10,20}: i=0 swaps 30 and 10, giving [10,30,20], and 10&gt;20 is
	/// false; i=1 swaps 30 and 20, giving [10,20,30].
	/// </summary>
	private Dictionary<int, stTutorial> OrderBy(Dictionary<int, stTutorial> dic, bool bDesc = false)
	{
		List<int> lstAttribute = new List<int>();
		Dictionary<int, stTutorial> dicTemp = new Dictionary<int, stTutorial>();
		
		foreach(int iKey in dic.Keys)
		{
			lstAttribute.Add(iKey);
		}
		
		int iTemp = 0;
		for(int i = 0; i < lstAttribute.Count; i++)
		{
			for(int k = i + 1; k < lstAttribute.Count; k++)
			{
				// With bDesc set, a pair is swapped when the earlier key is smaller, so larger
				// keys move to the front.
				if((bDesc == false && lstAttribute[i] > lstAttribute[k]) ||
				   (bDesc == true && lstAttribute[i] < lstAttribute[k]))
				{
					iTemp = lstAttribute[k];
					lstAttribute[k] = lstAttribute[i];
					lstAttribute[i] = iTemp;
				}
			}
		}
		
		for(int i = 0; i < lstAttribute.Count; i++)
		{
			dicTemp.Add(lstAttribute[i], dic[lstAttribute[i]]);
		}
		
		return dicTemp;
	}

	/// <summary>
	/// All steps keyed by their index. For an unknown index GetTutorial falls back to
	/// m_sTempTutorial, and callers treat iIndex 0 as "not found".
	/// </summary>
	private Dictionary<int, stTutorial> m_dicTutorial = new Dictionary<int, stTutorial>();
	/// <summary>
	/// For each type, steps keyed by their order value, kept in ascending key order after loading.
	/// </summary>
	private Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>> m_dicOrderTutorial = new Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>>();
	private Dictionary<int, stTalk> m_dicTalk = new Dictionary<int, stTalk>();
	/// <summary>
	/// Index of the talk step now showing lines; 0 means no talk is active. SetSelectEvent refuses
	/// to start while it is nonzero.
	/// </summary>
	private int m_iSelectEvent = 0;
	/// <summary>
	/// Never assigned. It is the fallback record that GetTutorial returns for an index that is not
	/// in the table.
	/// </summary>
	private stTutorial m_sTempTutorial;
	/// <summary>
	/// Index of the step most recently started by ActiveTutorialEvent. EndTutorialEvent,
	/// SaveTutorialEvent and NextTalk all act on this step.
	/// </summary>
	private int m_iTutorialIndex;

	/// <summary>
	/// Only the talk state does work here. The evade and skill cases do nothing, and any other
	/// state falls out of the switch.
	/// </summary>
	public override void Update()
	{
		switch (eEventProcess) 
		{
			case eTutorialEvent.explain_evade:
			case eTutorialEvent.explain_skill:
			{
			
			}
			break;

			case eTutorialEvent.talk:
			{
				// On a tutorial touch, NextTalk moves to the next line if the current one is fully
				// typed. If it returns false, the loop calls UpdateMessage until it reports false,
				// so the rest of a half-typed line shows at once; the loop stops when the talk has
				// ended.
				if (CSingleton<CInput>.Instance.tutorialTouch == true)
				{
					if (NextTalk() == false)
					{
						while(true)
						{
							if (m_iSelectEvent == 0) break;
							if (m_pMessageProcessEvent.UpdateMessage() == false) break;
						}
					}
				}
				else
				{
					// With no touch, one typing step runs per update period while a talk is
					// active.
					if (m_pMessageProcessEvent.pPeriodUpdate.IsNowUpdateTime() && m_iSelectEvent != 0) m_pMessageProcessEvent.UpdateMessage();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Opening the tutorial or talk popups does not trigger a new check, which keeps the tutorial's
	/// own UI from starting another step. Otherwise the current non-talk step is ended and the next
	/// step is checked and started.
	/// </summary>
	public void DirectCheckTutorialEvent(string strUI="")
	{
		if (strUI.Contains("popup_Tutorial")) return;
		if (strUI.Contains("popup_talk_set")) return;

		EndTutorialEvent();
		int iIndex = CheckTutorialEvent();
	}

	/// <summary>
	/// Same filter as DirectCheckTutorialEvent, with the joypad point UI also excluded. It waits
	/// fDelay seconds, then checks only in the main, character and gameplay scenes.
	/// </summary>
	public IEnumerator CheckTutorialEvent(float fDelay, string strUI="")
	{
		if (pUI == null) yield break;

		if (strUI.Contains("popup_Tutorial")) yield break;
		if (strUI.Contains("popup_talk_set")) yield break;
		if (strUI.Contains("demong_joypad_point")) yield break;

		yield return new WaitForSeconds(fDelay);
		if (CDefine.strSceneMain == pUI.strThisScene ||
		    CDefine.strSceneCharacter == pUI.strThisScene ||
			CDefine.strSceneGamePlay == pUI.strThisScene)
		{
			EndTutorialEvent();
			int iIndex = CheckTutorialEvent();
		}
	}

	/// <summary>
	/// For each type in enum order, iOrderKey becomes the highest order among the user's completed
	/// steps of that type, or 0 if none are done. The first type that yields a runnable step wins.
	/// With bCheck true this only reports the index; with false it also starts the step. Each saved
	/// index must exist in m_dicTutorial, or the lookup throws.
	/// </summary>
	public int CheckTutorialEvent(bool bCheck=false)
	{
		if (pUI == null) return 0;
		if (m_dicTutorial.Count == 0) return 0;
		if (CSingleton<CClient>.Instance.pUser == null) return 0;
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if (pUser == null) return 0;
		if (pUser.lstCharacter.Count == 0) return 0;

		// 현재 진기가 어느정도 수준에 도달했는지 잡아낸다.
		for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; ++eType)
		{
			int iOrderKey = 0;
			for (int i = 0; i < pUser.lstTutorial[eType].Count; ++i)
				if (iOrderKey < m_dicTutorial[pUser.lstTutorial[eType][i]].iOrder)
					iOrderKey = m_dicTutorial[pUser.lstTutorial[eType][i]].iOrder;

			// 현재 진기 다음 단계를 체크한다.
			int iResultTutorial = CheckTutorialEventDetail(bCheck, iOrderKey, m_dicOrderTutorial[eType], pUser.lstTutorial[eType]);
			if (iResultTutorial != 0)
				return iResultTutorial;			// 이전 진기 다음 단계에 해당되는 진기를 실행시킨다.
		}

		return 0;
	}

	/// <summary>
	/// Returns true only when iIndex is the step directly after the highest completed order of its
	/// own type. Unlike CheckTutorialEventDetail it skips the scene, condition and button tests. It
	/// assumes the user and user info exist.
	/// </summary>
	public bool CheckTutorialOrder(int iIndex)
	{
		stTutorial sTutorial = GetTutorial(iIndex);
		if (sTutorial.iIndex == 0) return false;

		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// 현재 진기가 어느정도 수준에 도달했는지 잡아낸다.
		int iOrderKey = 0;
		for (int i = 0; i < pUser.lstTutorial[sTutorial.eType].Count; ++i)
			if (iOrderKey < m_dicTutorial[pUser.lstTutorial[sTutorial.eType][i]].iOrder)
				iOrderKey = m_dicTutorial[pUser.lstTutorial[sTutorial.eType][i]].iOrder;

		// 현재 진기 다음 단계를 체크한다.
		int iTutorialKey = 0;
		if (m_dicOrderTutorial[sTutorial.eType].ContainsKey(iOrderKey)) 
		{
			stTutorial sTutorialInfo = m_dicOrderTutorial[sTutorial.eType][iOrderKey];
			iTutorialKey = sTutorialInfo.iIndex;
		}

		int iResultTutorial = 0;
		bool bIn = false;
		// If no row has the completed order (including order 0 when nothing is done), iTutorialKey
		// stays 0 and the first step is taken. Otherwise the step after the matching one is taken.
		// When the match is the last step, the result stays 0 and the method returns false.
		foreach(int iOrder in m_dicOrderTutorial[sTutorial.eType].Keys) 
		{
			if (iTutorialKey == 0) 
			{
				bIn = true;
				stTutorial sTemp = m_dicOrderTutorial[sTutorial.eType][iOrder];
				iResultTutorial = sTemp.iIndex;
				break;
			}

			if (bIn == true) 
			{
				stTutorial sTemp = m_dicOrderTutorial[sTutorial.eType][iOrder];
				iResultTutorial = sTemp.iIndex;
				break;
			}

			if (iTutorialKey == m_dicOrderTutorial[sTutorial.eType][iOrder].iIndex) bIn = true;
		}

		if (iResultTutorial == iIndex) return true;

		return false;
	}


	/// <summary>
	/// Picks the step after iOrderKey the same way CheckTutorialOrder does, then filters it. The
	/// scene test is a case-insensitive substring match against the current scene name. Step index
	/// 1 passes every gate. Any other step is rejected if its scene holds "stage_". It also needs
	/// its iCondition step completed in the same type and the type gate on iOrderCon to pass.
	/// Example: a char_count step with iOrderCon 3 runs once the user owns three characters.
	/// </summary>
	private int CheckTutorialEventDetail(bool bCheck, int iOrderKey, Dictionary<int, stTutorial> dicOrderTutorial, List<int> lstTutorial)
	{
		if (dicOrderTutorial.Count == 0) return 0;
		if (lstTutorial == null) return 0;
		// A type is treated as finished when the saved list holds as many entries as the type has
		// steps.
		if (dicOrderTutorial.Count == lstTutorial.Count) return 0;

		// 현재 진기 다음 단계를 체크한다.
		int iTutorialKey = 0;
		if (dicOrderTutorial.ContainsKey(iOrderKey)) 
		{
			stTutorial sTutorialInfo = dicOrderTutorial[iOrderKey];
			iTutorialKey = sTutorialInfo.iIndex;
		}

		int iResultTutorial = 0;
		bool bIn = false;
		foreach(int iOrder in dicOrderTutorial.Keys) 
		{
			if (iTutorialKey == 0) 
			{
				bIn = true;
				stTutorial sTemp = dicOrderTutorial[iOrder];
				iResultTutorial = sTemp.iIndex;
				break;
			}

			if (bIn == true) 
			{
				stTutorial sTemp = dicOrderTutorial[iOrder];
				iResultTutorial = sTemp.iIndex;
				break;
			}

			if (iTutorialKey == dicOrderTutorial[iOrder].iIndex) bIn = true;
		}

		stTutorial sTutorial = GetTutorial(iResultTutorial);
		if (sTutorial.iIndex == 0) return 0;
		
		// 이전 진기 다음 단계에 해당되는 진기를 실행시킨다.
		string strTutorial = pUI.strThisScene; strTutorial = strTutorial.ToLower();
		if (string.IsNullOrEmpty(sTutorial.strScene) == false)
		{
			string strScene = sTutorial.strScene; strScene = strScene.ToLower();
			if (strTutorial.Contains(strScene) == false) return 0;
		}
		
		bool bResult = (sTutorial.iIndex == 1 ? true : false);
		if (bResult == false) 
		{
			if (string.IsNullOrEmpty(sTutorial.strScene) == false && sTutorial.strScene.Contains("stage_") == true) return 0;

			bool bOpenResult = false;
			if (sTutorial.iCondition != 0)
			{
				for (int i = 0; i < lstTutorial.Count; ++i) 
				{
					if (lstTutorial[i] == sTutorial.iCondition) 
					{
						bOpenResult = true;
						break;
					}
				}
			}
			else bOpenResult = true;


			bool bExecution = false;
			switch(sTutorial.eType)
			{
			case stTutorial.e_Type.none:
				bExecution = true;
				break;

			case stTutorial.e_Type.stage:
				CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(EControlID.CI_START_INIT);
				bExecution = pMapControl.CheckStageClear(sTutorial.iOrderCon);
				break;

			case stTutorial.e_Type.hunter_rank:
				bExecution = (sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank);
				break;

			case stTutorial.e_Type.char_level:
				bExecution = (sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighLevel());
				break;

			case stTutorial.e_Type.char_count:
				bExecution = (sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count);
				break;
			}

			if (bOpenResult == true && bExecution == true) bResult = true;
		}
		
		if (bResult == false) return 0;

		// A step with a process button waits until that button is registered in the UI's button
		// map with an active OnClick handler and an enabled collider.
		if (string.IsNullOrEmpty(sTutorial.strProcessButton) == false)
		{
			bool bEventProcess  = false;
			Collider sCollider = null;
			foreach(string strUI in pUI.dicUIButtonMessage.Keys) 
			{
				if (pUI.dicUIButtonMessage[strUI].ContainsKey(UIButtonMessage.Trigger.OnClick) == false) continue;
				if (pUI.dicUIButtonMessage[strUI][UIButtonMessage.Trigger.OnClick].gameObject.activeInHierarchy == false) continue;

				if(strUI == sTutorial.strProcessButton) 
				{
					sCollider = (Collider)pUI.dicUIButtonMessage[strUI][UIButtonMessage.Trigger.OnClick].GetComponent(typeof(Collider));
					if (sCollider == null) continue;
					if (sCollider.enabled == false) continue;

					bEventProcess = true;
					break;
				}
			}
			
			if (bEventProcess == false) return 0;
			
			// Collects the colliders of active objects on layer 8 that are not UIButtons. These
			// are the objects tested for covering the process button.
			GameObject[] objGame = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
			Collider sColliderTemp = null;
			List<Collider> lstCollider = new List<Collider>();
			for(int j = 0; j < objGame.Length; j++)
			{
				if (objGame[j].layer != 8) continue;
				if (objGame[j].GetComponent(typeof(UIButton)) != null) continue;
				sColliderTemp = (Collider)objGame[j].GetComponent(typeof(Collider));
				if (sColliderTemp == null) continue;
				if (objGame[j].activeInHierarchy == false) continue;
				lstCollider.Add(sColliderTemp);
			}
			
			bEventProcess = false;
			float fMaxX = 0f;
			float fMaxY = 0f;
			float fMaxZ = 0f;
			float fMinX = 0f;
			float fMinY = 0f;
			float fMinZ = 0f;
			
			// Center plus or minus half the size gives the button's bounds, from min to max on
			// each axis.
			fMaxX = sCollider.bounds.center.x;
			fMinX = sCollider.bounds.center.x;
			
			fMaxY = sCollider.bounds.center.y;
			fMinY = sCollider.bounds.center.y;
			
			fMaxZ = sCollider.bounds.center.z;
			fMinZ = sCollider.bounds.center.z;
			
			fMinX -= sCollider.bounds.size.x * 0.5f;
			fMaxX += sCollider.bounds.size.x * 0.5f;
			
			fMinY -= sCollider.bounds.size.y * 0.5f;
			fMaxY += sCollider.bounds.size.y * 0.5f;
			
			fMinZ -= sCollider.bounds.size.z * 0.5f;
			fMaxZ += sCollider.bounds.size.z * 0.5f;
			
			float fMaxXCol = 0f; float fMaxYCol = 0f; float fMaxZCol = 0f;
			float fMinXCol = 0f; float fMinYCol = 0f; float fMinZCol = 0f;
			
			bool bResultTutorial = true;
			for(int i = 0; i < lstCollider.Count; i++)
			{
				if (lstCollider[i] == null) continue;
				if (lstCollider[i].enabled == false) continue;
				
				fMaxXCol = lstCollider[i].bounds.center.x;
				fMinXCol = lstCollider[i].bounds.center.x;
				
				fMaxYCol = lstCollider[i].bounds.center.y;
				fMinYCol = lstCollider[i].bounds.center.y;
				
				fMaxZCol = lstCollider[i].bounds.center.z;
				fMinZCol = lstCollider[i].bounds.center.z;
				
				fMinXCol -= lstCollider[i].bounds.size.x * 0.5f;
				fMaxXCol += lstCollider[i].bounds.size.x * 0.5f;
				
				fMinYCol -= lstCollider[i].bounds.size.y * 0.5f;
				fMaxYCol += lstCollider[i].bounds.size.y * 0.5f;
				
				fMinZCol -= lstCollider[i].bounds.size.z * 0.5f;
				fMaxZCol += lstCollider[i].bounds.size.z * 0.5f;
				
				// A collider blocks the step when it overlaps the button in X and Y and lies
				// entirely at smaller Z than the button. Example: button Z range 0..0 and collider
				// Z range -1..-0.5 gives fMinZ 0 > -0.5, so the step returns 0.
				if ((fMinX < fMaxXCol && fMaxX > fMinXCol) && (fMinY < fMaxYCol && fMaxY > fMinYCol) && (fMinZ > fMaxZCol))
				{
					bResultTutorial = false;
					break;
				}
			}
			
			if (bResultTutorial == false) return 0;
		}
		
		// Only a real check starts the step; query callers with bCheck true just read the index.
		if (bCheck == false) ActiveTutorialEvent(iResultTutorial);

		return iResultTutorial;
	}

	public void NextTutorialEvent()
	{

	}

	/// <summary>
	/// Called with the name of a clicked button. When it matches the running step's process button,
	/// the step is ended and recorded as done.
	/// </summary>
	public void CheckClickButtonEnd(string strProcessButton)
	{
		if (m_dicTutorial == null) return;

		stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
		if (sTutorial.iIndex == 0) return;

		if (sTutorial.strProcessButton == strProcessButton)
		{
			EndTutorialEvent();
			SaveTutorialEvent();
		}
	}

	/// <summary>
	/// Talk steps are torn down only when bTalk is true, which NextTalk passes on its last line. If
	/// a query-only check still selects this same step, nothing is torn down. Otherwise the state
	/// is cleared, the prefab clone is removed, and the pause set by the explain steps is undone.
	/// </summary>
	private void EndTutorialEvent(bool bTalk = false)
	{
		if (m_dicTutorial == null) return;
		stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
		if (sTutorial.iIndex == 0) return;
		if (bTalk == false && sTutorial.eEvent == eTutorialEvent.talk) return;
		int iResult = CheckTutorialEvent(true);
		if (iResult == m_iTutorialIndex) return;

		eEventProcess = eTutorialEvent.none;

		if (string.IsNullOrEmpty(sTutorial.strPrefab) == false)
		{
			string[] strSplit = sTutorial.strPrefab.Split('/');
			// Clones are named after the last path segment plus "(Clone)". Example: "Prefabs/UI/a"
			// is found as "a(Clone)".
			string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
			if (pUI.GetUI(strUI) != null)
				pUI.RemoveDynamicUI(strUI);
		}

		if (sTutorial.eEvent == eTutorialEvent.explain_move ||
		    sTutorial.eEvent == eTutorialEvent.explain_attack ||
		    sTutorial.eEvent == eTutorialEvent.explain_skill ||
		    sTutorial.eEvent == eTutorialEvent.explain_evade)
		{
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// Finds the first step in m_dicTutorial enumeration whose event matches and reports whether
	/// that index is saved. The break stops after that first match, so later steps with the same
	/// event are not checked.
	/// </summary>
	public bool CheckDoneTutorial(eTutorialEvent e_TutorialEvent)
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		foreach (int iKey in m_dicTutorial.Keys)
		{
			if (m_dicTutorial.ContainsKey(iKey))
    		{
				if (m_dicTutorial[iKey].eEvent == e_TutorialEvent)
				{
					for (int i = 0; i < pUser.lstTutorial[m_dicTutorial[iKey].eType].Count; ++i)
					{
						if (pUser.lstTutorial[m_dicTutorial[iKey].eType][i] == iKey)
							return true;
					}
					break;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Looks for the index only in the saved list of its own type. An unknown index returns false.
	/// </summary>
	public bool CheckDoneTutorial(int iIndex)
	{
		stTutorial sTutorial = GetTutorial(iIndex);
		if (sTutorial.iIndex == 0) return false;
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		for (int i = 0; i < pUser.lstTutorial[sTutorial.eType].Count; ++i)
		{
			if (pUser.lstTutorial[sTutorial.eType][i] == iIndex)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Removes a dynamic UI after fDelay seconds.
	/// </summary>
	IEnumerator RemoveTutorialPrefab(float fDelay, string strUI)
	{
		yield return new WaitForSeconds(fDelay);
		pUI.RemoveDynamicUI(strUI);
	}

	/// <summary>
	/// Shows the reward popup only if it is not already open, and labels it with the amount
	/// comma-formatted plus localized text. The gold and item grants apply even when the popup
	/// already existed. The main UI is then refreshed and the user file saved.
	/// </summary>
	private void RewardGold()
	{
		int iReward = 1000;
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
		string strTempHexa = "adpop";
		if (pUI.GetUI(pUI.SbString("popup_Adpop(Clone)", strTempHexa)) == null)
		{
			GameObject objChildUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
			pUI.AddDynamicUI(objChildUI.transform, "Anchor", strTempHexa);
			pUI.EditButtonLinkScript(pUI.SbString("Btt_popup_Adpop", strTempHexa), pUI);
			pUI.EditButtonLinkFunction(pUI.SbString("Btt_popup_Adpop", strTempHexa), "RemovePopupUI");
			pUI.EditUILabelText(pUI.SbString("Gold_num", strTempHexa), pUI.SbString(pUI.InsertComma(iReward.ToString()), " ", pLanguageControl.GetText(10006050)));
			pUI.AddPopupUI(objChildUI.name, CChildUI.EChildID.none);
		}
		
		// Up total gold
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold += iReward;
		// Up total diamond
		CSingleton<CClient>.Instance.pUser.pUserInfo.UpdateItemCount(600000, 2);
		// Sound play
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");
		// Main Ui Update
		CSingleton<CGlobalUI>.Instance.SetMainUI(pUI);
		// File save
		CSingleton<CFileControl>.Instance.SaveFile();
	}

	/// <summary>
	/// eEventProcess is cleared first so the chained ActiveTutorialEvent below is not refused as
	/// busy. The index is appended and saved once only; a repeat call still runs the chaining. A
	/// nonzero iAction removes the current prefab and starts that step at once.
	/// </summary>
	private void SaveTutorialEvent()
	{
		eEventProcess = eTutorialEvent.none;

		bool bExist = false;
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
		
		if(sTutorial.eType > stTutorial.e_Type.max) return;
		for (int i = 0; i < pUser.lstTutorial[sTutorial.eType].Count; ++i)
		{
			if (pUser.lstTutorial[sTutorial.eType][i] == m_iTutorialIndex)
			{
				bExist = true;
				break;
			}
		}
		
		if (bExist == false)
		{
			pUser.SaveMyTutorial(m_iTutorialIndex);
			CSingleton<CFileControl>.Instance.SaveFile();
			CSingleton<CClient>.Instance.TrackEvent("ETC", "Tutorial", m_iTutorialIndex.ToString(), string.Empty);
		}
		
		if (sTutorial.iAction != 0)
		{
			if (string.IsNullOrEmpty(sTutorial.strPrefab) == false)
			{
				string[] strSplit = sTutorial.strPrefab.Split('/');
				string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
				if (pUI.GetUI(strUI) != null)
					pUI.RemoveDynamicUI(strUI);
			}

			ActiveTutorialEvent(sTutorial.iAction);
		}
	}

	/// <summary>
	/// The event of the step now running, or none. While it is not none, ActiveTutorialEvent
	/// refuses new steps.
	/// </summary>
	eTutorialEvent eEventProcess = eTutorialEvent.none;
	/// <summary>
	/// Returns false when a step is running, the key is unknown, there is no UI, or the main scene
	/// reports ReadyMainContent. m_iTutorialIndex is set before the switch, so the shop and talk
	/// branches change it even when they return false. Events not named in the switch return true
	/// without setting eEventProcess.
	/// </summary>
	public bool ActiveTutorialEvent(int _iKey)
	{
		if (eEventProcess != eTutorialEvent.none) return false;

		if (m_dicTutorial.ContainsKey(_iKey) == false)
		{
			return false;
		}
		
		if (pUI == null) return false;
		if (pUI.strThisScene == CDefine.strSceneMain &&
		    CSingletonMono<TapjoyManager>.newInstance.ReadyMainContent() == true) return false;
		
		m_iTutorialIndex = _iKey;
		stTutorial sTutorial = m_dicTutorial[_iKey];
		switch (sTutorial.eEvent)
		{
		case eTutorialEvent.explain_main:
		case eTutorialEvent.explain_start:
			
			eEventProcess = m_dicTutorial[_iKey].eEvent;
			LoadTutorialPrefab(m_iTutorialIndex);
			break;
			
		case eTutorialEvent.explain_shop:

			eEventProcess = m_dicTutorial[_iKey].eEvent;
			// The shop step needs more than 50 gold. Otherwise it returns false and eEventProcess
			// is set back to none.
			if(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold > 50)
			{
				LoadTutorialPrefab(m_iTutorialIndex);
			}
			else
			{
				eEventProcess = eTutorialEvent.none;
				return false;
			}
			break;
			
		case eTutorialEvent.explain_move:
			LoadTutorialPrefab(m_iTutorialIndex);
			// Pauses the game while the explanation shows; EndTutorialEvent sets the time scale
			// back to 1.
			Time.timeScale = 0;
			eEventProcess = eTutorialEvent.explain_move;
			break;
			
		case eTutorialEvent.explain_attack:
			pUI.ActiveUI("btt_attack0_set");
			// Manager returns null outside gameplay, so this branch assumes a gameplay scene with
			// a user unit.
			CUnitManager pUserUnit = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pUnit = pUserUnit.GetUserUnit();
			if (pUnit != null && pUnit.sCharacterInfo.btChargeMax > 0 && pUnit.sCharacterInfo.fChargeCoolTime > 0f)
			{
				pUI.ActiveUI("attack0_bar");
				pUI.ActiveUI("attack0_toggle_set", false);
				pUI.EditUISpriteFillAmount("attack0_bar_fill", 0f);
			}

			LoadTutorialPrefab(m_iTutorialIndex);
			Time.timeScale = 0;
			eEventProcess = eTutorialEvent.explain_attack;
			break;
			
		case eTutorialEvent.explain_skill:
			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pUserUnitSD = pUnitManager.GetUserUnit();
			pUserUnitSD.pPlayerInfo.ChargeSkillGageMax();

			pUI.ActiveUI("btt_skill_set0");
			pUI.ActiveUI("btt_skill_set1");
			pUI.ActiveUI("btt_skill_set2");
			
			LoadTutorialPrefab(m_iTutorialIndex);
			// The skill step is saved as soon as it starts. SaveTutorialEvent clears
			// eEventProcess, so the state must be set after that call, as here, or it would stay
			// none.
			SaveTutorialEvent();
			Time.timeScale = 0;
			eEventProcess = eTutorialEvent.explain_skill;
			break;
			
		case eTutorialEvent.explain_evade:
			pUI.ActiveUI("btt_attack1_set");
			pUI.ActiveUI("attack1_toggle_set");
			LoadTutorialPrefab(m_iTutorialIndex);
			Time.timeScale = 0;
			eEventProcess = eTutorialEvent.explain_evade;
			break;
			
		case eTutorialEvent.talk:
			// In gameplay on a valid map, a talk step that is already saved is not replayed.
			if (pUI.strThisScene == CDefine.strSceneGamePlay)
			{
				CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(EControlID.CI_START_INIT);
				stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
				if (sMapInfo.usMapNo != 0)
				{
					CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
					for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; ++eType)
					{
						for (int i = 0; i < pUser.lstTutorial[eType].Count; ++i)
						{
							if (pUser.lstTutorial[eType][i] == _iKey) return false;
						}
					}
				}
			}
			
			eEventProcess = eTutorialEvent.talk;
			SetSelectEvent(sTutorial);
			break;
		}
		
		// Starting step 20006 replaces the gacha list with a fixed set and redraws the scroll, but
		// only when the gacha UI instance exists.
		if(m_iTutorialIndex == 20006)
		{
			if (CSingletonMono<CChildShopGachaUI>.Instance != null)
			{
				CSingletonMono<CChildShopGachaUI>.Instance.m_lstForceRandomGachaCharacter.Clear();
				CSingletonMono<CChildShopGachaUI>.Instance.m_lstForceRandomGachaCharacter = new List<int>{2, 21, 7, 8};
				CSingletonMono<CChildShopGachaUI>.Instance.InitScroll();
			}
		}

		return true;
	}

	/// <summary>
	/// Instantiates the step's prefab under strRoot if its clone is absent; otherwise it moves the
	/// existing clone under strRoot. A link button is wired to "tutorial_touch" and registered with
	/// the joypad. If there is a process button but no link button, the joypad selects the process
	/// button after 0.1 seconds.
	/// </summary>
	private void LoadTutorialPrefab(int iIndex)
	{
		stTutorial sTutorial = GetTutorial(iIndex);
		if (sTutorial.iIndex == 0) return;

		if (string.IsNullOrEmpty(sTutorial.strPrefab) == false)
		{
			string[] strSplit = sTutorial.strPrefab.Split('/');
			string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
			Component objComponent = pUI.GetUI(strUI);
			if(objComponent == null)
			{
				GameObject objRemote = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(sTutorial.strPrefab));
				pUI.AddDynamicUI(objRemote.transform, sTutorial.strRoot);
			}
			else 
			{
				if (string.IsNullOrEmpty(sTutorial.strRoot) == false)
				{
					pUI.Attach(sTutorial.strRoot, objComponent.name);
				}
			}
			
			if (string.IsNullOrEmpty(sTutorial.strLinkButton) == false)
			{
				pUI.EditButtonLinkScript(sTutorial.strLinkButton, pUI);
				pUI.EditButtonLinkFunction(sTutorial.strLinkButton, "tutorial_touch");
				CSingletonMono<JoypadManager>.newInstance.InputJoyPadOne(JoypadManager.e_TryType.add, sTutorial.strLinkButton);
			}
			
			if (string.IsNullOrEmpty(sTutorial.strProcessButton) == false)
			{
				if (string.IsNullOrEmpty(sTutorial.strLinkButton) == false)
				{
					CSingletonMono<JoypadManager>.newInstance.InputJoyPadOne(JoypadManager.e_TryType.add, sTutorial.strLinkButton);
				}
				else
				{
					CSingletonMono<JoypadManager>.newInstance.StartCoroutine( CSingletonMono<JoypadManager>.newInstance.InputJoyPadSelectForce(0.1f, sTutorial.strProcessButton));
				}
			}
		}
	}

	/// <summary>
	/// m_iProgresTalk starts one below iTalkStart because NextTalk increments it before use.
	/// Example: iTalkStart 5 sets it to 4, so the first line shown is 5. The current time scale is
	/// stored for restoring later. Gameplay is paused unless auto-fire is both enabled and active.
	/// </summary>
	public bool SetSelectEvent(stTutorial sTutorial)
	{
		if (m_iSelectEvent != 0) return false;
		
		m_iSelectEvent = sTutorial.iIndex;
		m_iProgresTalk = sTutorial.iTalkStart - 1;
		m_fPrevTimeScale = Time.timeScale;
		if (pUI.strThisScene == CDefine.strSceneGamePlay)
		{
			if(CSingleton<CClient>.Instance.pGameMode.bAutoFire == false ||
			   (CSingleton<CClient>.Instance.pGameMode.bAutoFire == true &&
			 	CSingleton<CInput>.Instance.eAutoFire != CInput.e_AutoFire.autoFire))
				Time.timeScale = 0f;
		}
		
		return NextTalk();
	}

	private CMessageProcess m_pMessageProcessEvent = new CMessageProcess();
	private CMessageProcess m_pMessageProcessEventTalkName = new CMessageProcess();
	/// <summary>
	/// Set from Time.timeScale when the object is built, then overwritten by each SetSelectEvent
	/// and restored when a talk ends.
	/// </summary>
	private float m_fPrevTimeScale = Time.timeScale;
	private int m_iProgresTalk = -1;
	/// <summary>
	/// Acts only when the current line is fully typed, meaning the count equals the text length or
	/// is one short. It then moves to the next talk index. Within iTalkStart..iTalkEnd and present
	/// in m_dicTalk, the line is shown and the method returns true. Otherwise the talk closes and
	/// it returns false. A missing index inside the range also closes the talk. Example: start 5
	/// and end 7 show 5, 6 and 7, and index 8 closes.
	/// </summary>
	private bool NextTalk()
	{
		if (m_iSelectEvent == 0) return false;
		
		stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
		if (sTutorial.iIndex == 0) return false;
		
		if (m_pMessageProcessEvent.iTextCount == m_pMessageProcessEvent.strText.Length ||
		    m_pMessageProcessEvent.iTextCount == (m_pMessageProcessEvent.strText.Length - 1))
		{
			++m_iProgresTalk;
			string strTempHexa = "talkBox";
			if (m_dicTalk.ContainsKey(m_iProgresTalk) &&
			    sTutorial.iTalkStart <= m_iProgresTalk && m_iProgresTalk <= sTutorial.iTalkEnd)
			{
				stTalk sTalk = m_dicTalk[m_iProgresTalk];

				// box create
				if (pUI.GetUI(Path.GetFileName(sTutorial.strPrefab) + "(Clone)" + strTempHexa) == null)
				{
					GameObject objTemplate = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(sTutorial.strPrefab));
					pUI.AddDynamicUI(objTemplate.transform, "Anchor", strTempHexa);
					CSingletonMono<JoypadManager>.newInstance.InputJoyPadOne(JoypadManager.e_TryType.add, "arrow_talk_box_temptalkBox");
				}

				// button script setting
				pUI.EditButtonLinkScript("Btt_next_talk" + strTempHexa, pUI);
				pUI.EditButtonLinkFunction("Btt_next_talk" + strTempHexa, "EH_btn_next_talk");
				
				// talk setting
				m_pMessageProcessEvent.SetFontInterval(400f, 21, 4);
				m_pMessageProcessEvent.pUILabel = (UILabel)pUI.GetUI("txt_manager_talk" + strTempHexa);
				m_pMessageProcessEvent.pUILabel.text = string.Empty;
				m_pMessageProcessEvent.textParent = m_pMessageProcessEvent.pUILabel.transform.parent;
				
				CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
				if (sTalk.iTextCode != 0) 
				{
					m_pMessageProcessEvent.strText = pLanguageControl.GetText(sTalk.iTextCode);
				}
				else
				{
					m_pMessageProcessEvent.strText = sTalk.strText;
				}
				
				m_pMessageProcessEvent.iTextCount = 0;
				m_pMessageProcessEvent.ResetMessageText(false);
				m_pMessageProcessEvent.pMessageText = m_pMessageProcessEvent.GetEmptyMessageText(null);
				m_pMessageProcessEvent.btProgresLine = 1;
				m_pMessageProcessEvent.btSystemProgresLine = 0;
				m_pMessageProcessEvent.SetBackSpriteAutoScaleHeight(false);
				
				// The name processor is null after a talk has finished, so this check covers the
				// first line of the next talk.
				if(m_pMessageProcessEventTalkName != null)
					m_pMessageProcessEventTalkName.ClearMessage(false);
				
				if (sTalk.iNameCode != 0) 
				{
					m_pMessageProcessEventTalkName = pUI.EditUILabelTextMessageProcess("txt_manager_name" + strTempHexa, 
					                                                                   pLanguageControl.GetText(sTalk.iNameCode));
				}
				else
				{
					m_pMessageProcessEventTalkName = pUI.EditUILabelTextMessageProcess("txt_manager_name" + strTempHexa, sTalk.strName);
				}
				
				// For slots 1 to 5, both character backgrounds are hidden. The slot named by the
				// talk's atlas field is shown only when its atlas holds the requested sprite.
				for(byte btIndex = 1; btIndex <= 5; ++btIndex)
				{
					pUI.ActiveUI("sprite_char1_bg" + btIndex + strTempHexa, false);
					pUI.ActiveUI("sprite_char2_bg" + btIndex + strTempHexa, false);

					string strBGSprite = sTalk.strBGSprite;
					UISpriteData pUISpriteData = pUI.GetUISpriteDataAtlas(sTalk.strBGAtlas + btIndex + strTempHexa, strBGSprite);
					if (pUISpriteData != null)
					{
						pUI.ActiveUI(sTalk.strBGAtlas + btIndex + strTempHexa);
						pUI.EditUISprite(sTalk.strBGAtlas + btIndex + strTempHexa, strBGSprite);
					}
				}
				
				return true;
			}
			else
			{
				pUI.RemoveDynamicUI(Path.GetFileName(sTutorial.strPrefab) + "(Clone)" + strTempHexa);
				
				if (sTutorial.iPopupCode1 != 0)
				{
					EH_btn_popup_set_formation(sTutorial.iIndex);
				}

				switch (sTutorial.iIndex) 
				{
				// ownership is read before AddItem, so bHave reflects the state before the grant.
				// It picks which reveal popup GetNewCharacter shows.
				case 20001:
					CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
					stCharacterInfo pCharacterInfo = pCharControl.GetCharacterInfo(3);
					
					List<stNewCharacter> lstNewCharacter = new List<stNewCharacter>();
					lstNewCharacter.Add(new stNewCharacter(3, CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(3) != null));
					
					CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(pCharacterInfo.iCharacterItem, 1);
					GetNewCharacter(lstNewCharacter);
					break;
					
				// Step 20005 closes the join popup and opens the shop gacha.
				case 20005:
					pUI.RemovePopupUI("cha_join_set(Clone)");
					pUI.EH_btn_GoShopGacha();
					break;
				}
				
				m_pMessageProcessEvent.ClearMessage();
				m_pMessageProcessEventTalkName.ClearMessage();
				m_pMessageProcessEventTalkName.OnDestroy();
				m_pMessageProcessEventTalkName = null;
				m_iSelectEvent = 0;
				m_iProgresTalk = -1;
				// Order matters here. Time scale is restored first. EndTutorialEvent with true is
				// the only path that tears down a talk step. The step is then saved, which may
				// chain an action, and finally the next step is checked.
				Time.timeScale = m_fPrevTimeScale;
				EndTutorialEvent(true);
				SaveTutorialEvent();
				CheckTutorialEvent();
			}
		}

		return false;
	}

	/// <summary>
	/// Creates the confirm popup once. "No" always closes it, while "ok" is wired per step: 20001
	/// calls the formation handler, and 30001 opens item use with data and selects the
	/// highest-level character. The body and button labels come from the step's three popup codes.
	/// </summary>
	private void EH_btn_popup_set_formation(int iIndex)
	{
		if (pUI.GetUI("popup_set_formation_ok(Clone)") == null)
		{
			GameObject objChildUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_set_formation_ok"));
			pUI.AddDynamicUI(objChildUI.transform, "Anchor");
			pUI.AddPopupUI(objChildUI.name, CChildUI.EChildID.none);
		}
		
		stTutorial sTutorial = GetTutorial(iIndex);
		pUI.EditButtonLinkScript("Btt_popup_set_formation_ok_no", pUI);
		pUI.EditButtonLinkFunction("Btt_popup_set_formation_ok_no", "RemovePopupUI");
		switch(sTutorial.iIndex)
		{
		case 20001:
			pUI.EditButtonLinkScript("Btt_popup_set_formation_ok", pUI);
			pUI.EditButtonLinkFunction("Btt_popup_set_formation_ok", "EH_btn_popup_set_formationok");
			break;
			
		case 30001:
			pUI.EditButtonLinkScript("Btt_popup_set_formation_ok", pUI);
			pUI.EditButtonLinkFunction("Btt_popup_set_formation_ok", "EH_btn_GoItemUse");
			pUI.SetUIData("Btt_popup_set_formation_ok", "use_jewel");
			CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighLevelCharacter();
			break;
		}

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
		float fwidth = pUI.GetUIWidgetSize("txt_popup_set_formation_ok_contents").x;
		pUI.EditUILabelTextMessageProcess("txt_popup_set_formation_ok_contents", pLanguageControl.GetText(sTutorial.iPopupCode1), fwidth, 2);
		pUI.EditUILabelText("txt_formation_ok", sTutorial.iPopupCode2);
		pUI.EditUILabelText("txt_formation_ok_no", sTutorial.iPopupCode3);
	}

	/// <summary>
	/// Walks types in enum order and each type's steps in ascending order. The first step with a
	/// nonzero iOpenStage that is not yet saved decides the result. Its stage is returned if the
	/// map's condition stage is cleared or has no condition; otherwise 0 is returned without
	/// checking further steps.
	/// </summary>
	public int GetNotClearRemainStage()
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		for(stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; ++eType)
		{
			foreach(int iOrder in m_dicOrderTutorial[eType].Keys)
			{
				if(m_dicOrderTutorial[eType][iOrder].iOpenStage != 0 &&
				   pUser.lstTutorial[eType].Exists(value => m_dicOrderTutorial[eType][iOrder].iIndex == value) == false)
				{
					CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(EControlID.CI_START_INIT);
					stMapInfo sMapInfo = pMapControl.GetMapInfo(m_dicOrderTutorial[eType][iOrder].iOpenStage);
					bool bConditionStageClear = true;
					if(sMapInfo.iCondition != 0)
					{
						bConditionStageClear = pMapControl.CheckStageClear(sMapInfo.iCondition);
					}

					if (bConditionStageClear == true)
						return m_dicOrderTutorial[eType][iOrder].iOpenStage;

					return 0;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Waits fDelay seconds and queues the characters. If the queue already had entries, the run
	/// that filled it will show them, so this one stops. Otherwise it waits until no reveal popup
	/// is open before showing the shared queue.
	/// </summary>
	public IEnumerator GetNewCharacter(float fDelay, List<stNewCharacter> lstNewCharacter)
	{
		yield return new WaitForSeconds(fDelay);
		bool bExist = (m_lstNewCharacter.Count != 0);
		m_lstNewCharacter.AddRange(lstNewCharacter);
		if (bExist == true) yield break;

		bool bExistUI = (pUI.GetUI("cha_get_set(Clone)") != null || pUI.GetUI("cha_join_set(Clone)") != null);
		while(bExistUI == true)
		{
			bExistUI = (pUI.GetUI("cha_get_set(Clone)") != null || pUI.GetUI("cha_join_set(Clone)") != null);
			yield return null;
		}

		GetNewCharacter(m_lstNewCharacter);
	}

	/// <summary>
	/// Takes the first entry and closes any open reveal popup. It shows the join popup for a
	/// character already owned, with the rank's minimum count, or the get popup otherwise. If
	/// entries remain, the popup's button calls GetNewCharacter with the same list as UI data, so
	/// each tap shows the next one; the last popup's button just closes it.
	/// </summary>
	public void GetNewCharacter(List<stNewCharacter> lstNewCharacter)
	{
		if (lstNewCharacter.Count == 0) return;
		int iIndex = lstNewCharacter[0].iIndex;
		bool bHave = lstNewCharacter[0].bHave;
		lstNewCharacter.RemoveAt(0);

		pUI.RemovePopupUI("cha_get_set(Clone)");
		pUI.RemovePopupUI("cha_join_set(Clone)");
		if (bHave == true)
		{
			// 승급이 가능한 캐릭터
			GameObject objChildUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/cha_join_set"));
			pUI.AddDynamicUI(objChildUI.transform, "Anchor");
			pUI.AddPopupUI(objChildUI.name, CChildUI.EChildID.none);
			
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);
			CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo pCharacterInfo = pCharControl.GetCharacterInfo(iIndex);
			stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(pCharacterInfo.iCharacterItem);
			stPartInfo pPartInfo = pItemControl.GetPartInfo(pItemChaInfo.iCharacterPart);
			CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ADVANCE_CONTROL);
			stRank stRankInfo = pAdvanceControl.GetRankInfo(pCharacterInfo.btMinimunRank);
			
			pUI.EditUISprite("cha_join_char1_bg1", pPartInfo.strIcon);
			pUI.EditUILabelText("txt_cha_join_name", pPartInfo.iCodeName);
			pUI.EditUILabelText("txt_cha_join_name_num", pUI.SbString("x ", stRankInfo.iMinimumCount));
			pUI.EditButtonLinkScript("cha_join_bg02", pUI);
			pUI.SetColor("cha_join_rarity", pAdvanceControl.GetMasteryColor(pPartInfo.btGrade));
			
			if (lstNewCharacter.Count > 0)
			{
				pUI.EditButtonLinkFunction("cha_join_bg02", "GetNewCharacter");
				pUI.SetUIData("cha_join_bg02", lstNewCharacter);
			}
			else 
			{
				pUI.EditButtonLinkFunction("cha_join_bg02", "RemovePopupUI");
			}
		}
		else
		{
			// 승급이 불가능한 캐릭터
			GameObject objChildUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/cha_get_set"));
			pUI.AddDynamicUI(objChildUI.transform, "Anchor");
			pUI.AddPopupUI(objChildUI.name, CChildUI.EChildID.none);
			
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);
			CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ADVANCE_CONTROL);
			CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo pCharacterInfo = pCharControl.GetCharacterInfo(iIndex);
			stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(pCharacterInfo.iCharacterItem);
			
			pUI.EditUISprite("cha_get_char1_bg1", pCharacterInfo.strIcon);
			pUI.EditUILabelText("txt_cha_get_name", pCharacterInfo.iCodeName);
			pUI.EditButtonLinkScript("cha_get_bg02", pUI);
			pUI.SetColor("cha_get_rarity", pAdvanceControl.GetMasteryColor(pItemChaInfo.btGrade));
			
			if (lstNewCharacter.Count > 0)
			{
				pUI.EditButtonLinkFunction("cha_get_bg02", "GetNewCharacter");
				pUI.SetUIData("cha_get_bg02", lstNewCharacter);
			}
			else 
			{
				pUI.EditButtonLinkFunction("cha_get_bg02", "RemovePopupUI");
			}
		}
	}

	public eTutorialEvent CheckProcessTutorial()
	{
		return eEventProcess;
	}

	/// <summary>
	/// Returns null when no gameplay instance exists.
	/// </summary>
	private CManager Manager(CManager.EManagerID eManagerID) 
	{
		if (CSingletonMono<CGamePlay>.Instance == null) return null;
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	/// <summary>
	/// For an unknown index, returns the fallback record whose iIndex callers check against 0.
	/// </summary>
	public stTutorial GetTutorial(int iIndex)
	{
		if (m_dicTutorial.ContainsKey(iIndex))
			return m_dicTutorial[iIndex];

		return m_sTempTutorial;
	}

	/// <summary>
	/// Returns the live dictionary, so changes made by a caller affect this control.
	/// </summary>
	public Dictionary<int, stTutorial> dicTutorial
	{
		get { return m_dicTutorial; }
	}
	
	public Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>> dicOrderTutorial
	{
		get { return m_dicOrderTutorial; }
	}
}
