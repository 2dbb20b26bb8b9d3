/*
 * Tracks cloud-save and login state for the save-file controller and handles the cloud save, load
 * and migrate replies. StartPreShowCloudData, SetCloudSelectSlot and CloudMigrate each set
 * m_eCloudLoadType; StartPreShowCloudData and CloudMigrate then call LoadFromCloud.
 * CheckCloudLoadCount retries checkData loads through NetworkStateCheckOK. After the retries run
 * out, or during an auto save, it posts a cloudsave request whose reply switches to the save menu.
 * ResponseDataCloudSave parses the save reply and edits the shared m_lstCloudData that
 * GetCloudData returns. The auto-save countdown is a deadline in unscaled seconds, set by
 * ResetProcessAutoCloudTime and read by LimitAutoCloudTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class CFileControl
{
	public enum e_PreShowDataUI
	{
		save,
		load
	}

	public enum e_LoginType
	{
		none = 0,
		google,
		guest
	}

	public class cFilePath
	{
		public int iNumber;

		public FileInfo pFileInfo;

		public cFilePath(int _iNumber, FileInfo _pFileInfo)
		{
			iNumber = _iNumber;
			pFileInfo = _pFileInfo;
		}
	}

	/// <summary>
	/// One row of the cloud slot listing. dateTime defaults to the moment of construction, so an
	/// entry whose save time fails to parse still has a time to show.
	/// </summary>
	public class cCloudData
	{
		public int iSlot;

		public DateTime dateTime = DateTime.Now;

		public string strUserID = string.Empty;
	}

	/// <summary>
	/// Every property from here to iAutoCloudTime is a plain get/set over its backing field, with
	/// no checks or side effects. Changing account fields persists nothing by itself;
	/// onLogoutGoogle calls SaveAccount after resetting them.
	/// </summary>
	public int iOldVersion
	{
		get
		{
			return this.m_iOldVersion;
		}
		set
		{
			this.m_iOldVersion = value;
		}
	}

	public int iNowVersion
	{
		get
		{
			return this.m_iNowVersion;
		}
		set
		{
			this.m_iNowVersion = value;
		}
	}

	public bool bExistSaveData
	{
		get
		{
			return this.m_bExistSaveData;
		}
		set
		{
			this.m_bExistSaveData = value;
		}
	}

	public CFileControl.e_LoginType eLoginType
	{
		get
		{
			return this.m_eLoginType;
		}
		set
		{
			this.m_eLoginType = value;
		}
	}

	public bool bLoadCompleteCloud
	{
		get
		{
			return this.m_bLoadCompleteCloud;
		}
		set
		{
			this.m_bLoadCompleteCloud = value;
		}
	}

	public bool bRecvCloudSlot
	{
		get
		{
			return this.m_bRecvCloudSlot;
		}
		set
		{
			this.m_bRecvCloudSlot = value;
		}
	}

	public int iCloudSlot
	{
		get
		{
			return this.m_iCloudSlot;
		}
		set
		{
			this.m_iCloudSlot = value;
		}
	}

	public string strCloudEmail
	{
		get
		{
			return this.m_strCloudEmail;
		}
		set
		{
			this.m_strCloudEmail = value;
		}
	}

	public string strAccountID
	{
		get
		{
			return this.m_strAccountID;
		}
		set
		{
			this.m_strAccountID = value;
		}
	}

	public string strUserID
	{
		get
		{
			return this.m_strUserID;
		}
		set
		{
			this.m_strUserID = value;
		}
	}

	public string strUserPW
	{
		get
		{
			return this.m_strUserPW;
		}
		set
		{
			this.m_strUserPW = value;
		}
	}

	/// <summary>
	/// Interval in minutes: LimitAutoCloudTime and ResetProcessAutoCloudTime multiply it by 60 to
	/// get seconds.
	/// </summary>
	public int iAutoCloudTime
	{
		get
		{
			return this.m_iAutoCloudTime;
		}
		set
		{
			this.m_iAutoCloudTime = value;
		}
	}

	/// <summary>
	/// Clears the saving flag and closes the empty popup before parsing. The reply is walked two
	/// levels deep: a node with iResultCode supplies the result and btAuto, and other nodes whose
	/// strSection is DATA_INFO supply strSaveTime. If several nodes match, the last one wins.
	/// </summary>
	private void ResponseDataCloudSave(string data)
	{
		this.m_bSaveToCloud = false;
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		cLanguageControl.pUI.EH_btn_popup_empty();
		int iResultCode = 0;
		byte btAuto = 0;
		string strSaveTime = string.Empty;
		SimpleJSON.JSONNode jSONNode = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < jSONNode.Count; i++)
		{
			for (int j = 0; j < jSONNode[i].Count; j++)
			{
				if (jSONNode[i][j]["iResultCode"] != null)
				{
					// int.Parse and byte.Parse throw on a missing or non-numeric value, so btAuto
					// must sit in the same node as iResultCode.
					iResultCode = int.Parse((string)jSONNode[i][j]["iResultCode"]);
					btAuto = byte.Parse((string)jSONNode[i][j]["btAuto"]);
				}
				else
				{
					string text = (string)jSONNode[i][j]["strSection"];
					if (text != null)
					{
						switch (text)
						{
						case "DATA_INFO":
							strSaveTime = (string)jSONNode[i][j]["strSaveTime"];
							break;
						}
					}
				}
			}
		}
		// Only result code 1 updates the slot list; any other code shows an error popup, but only
		// for a non-auto save.
		if (iResultCode == 1)
		{
			List<CFileControl.cCloudData> list = null;
			list = CSingleton<CFileControl>.Instance.GetCloudData();
			// Only the first entry gets the new time; other entries stay as they were.
			if (0 < list.Count)
			{
				try
				{
					// strSaveTime must be twelve digits: two each for year, month, day, hour,
					// minute and second. An empty or malformed value throws and falls back to the
					// current time.
					list[0].dateTime = DateTime.ParseExact(strSaveTime, "yyMMddHHmmss", null);
				}
				catch
				{
					list[0].dateTime = DateTime.Now;
				}
			}
			else
			{
				// With no listing yet, a single slot-1 entry is created so the list is never empty
				// past this point.
				CFileControl.cCloudData cCloudData = new CFileControl.cCloudData();
				cCloudData.iSlot = 1;
				try
				{
					cCloudData.dateTime = DateTime.ParseExact(strSaveTime, "yyMMddHHmmss", null);
				}
				catch
				{
					cCloudData.dateTime = DateTime.Now;
				}
				cCloudData.strUserID = "calmetro";
				list.Add(cCloudData);
			}
			// btAuto 0 is the manual path and shows the completion popup. For an auto save, a
			// 3-second centre message shows the save time, and the cloud menu is closed.
			if (btAuto == 0)
			{
				this.CompleteCloudSave();
			}
			else if (0 < list.Count)
			{
				CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 3f, list[0].dateTime.ToString() + " " + cLanguageControl.GetText(32100053));
				CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(false);
			}
		}
		else if (btAuto == 0)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.pUI.SbString(new object[]
			{
				cLanguageControl.GetText(10006028),
				"[103]"
			}), null, "RemovePopupUI", cLanguageControl.pUI);
		}
	}

	/// <summary>
	/// A delay above 5 seconds, e.g. 10f, reports the selected slot as saved. A delay of 5f or
	/// less, e.g. 3f, only closes the popups.
	/// </summary>
	private IEnumerator AmazonSaveToCloudPopupDelay(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		if (5f < fDelay)
		{
			this.OnStateSaved(true, this.m_iCloudSelectSlot);
		}
		else
		{
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cLanguageControl.pUI.EH_btn_popup_empty();
			cLanguageControl.pUI.PopupDelayNetworkStateCheckOKStop();
		}
	}

	/// <summary>
	/// Signs out of the Google API only when a social user is authenticated. The local reset always
	/// runs: login type none, slot back to 1, empty email and account, cleared listing. SaveAccount
	/// then persists the reset.
	/// </summary>
	public void onLogoutGoogle()
	{
		if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated())
		{
			AndroidManager.Instance.SetGoogleApiClientLogout();
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		cLanguageControl.pUI.RemovePopupUI("popup_set_ok_no(Clone)", true);
		this.m_eLoginType = CFileControl.e_LoginType.none;
		this.m_bLoadCompleteCloud = false;
		this.m_lstCloudData.Clear();
		this.m_bRecvCloudSlot = false;
		this.m_iCloudSlot = 1;
		this.m_strCloudEmail = string.Empty;
		this.m_strAccountID = string.Empty;
		this.SaveAccount();
		// The null check lets logout run when no options UI instance exists.
		if (CSingletonMono<CChildOptionUI>.Instance != null)
		{
			CSingletonMono<CChildOptionUI>.Instance.SetTextGoogleLogin();
		}
	}

	/// <summary>
	/// Auto saves return early so they raise no popup or menu.
	/// </summary>
	public void CompleteCloudSave()
	{
		if (this.m_bAutoSaveToCloud)
		{
			return;
		}
		CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.GetText(10000283), null, "RemovePopupUI", cLanguageControl.pUI);
	}

	/// <summary>
	/// Writes the loaded data to the local save with SaveFile before showing the popup, whose OK
	/// handler is EH_btn_GoTitle.
	/// </summary>
	public void CompleteCloudLoad()
	{
		this.SaveFile(false, true);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.GetText(10000284), null, "EH_btn_GoTitle", cLanguageControl.pUI);
	}

	/// <summary>
	/// Empties the listing and resets the selected slot to 0 before loading, so the listing is
	/// rebuilt only from the new reply.
	/// </summary>
	public void StartPreShowCloudData(CFileControl.e_PreShowDataUI ePreShowDataUI)
	{
		this.m_ePreShowDataUI = ePreShowDataUI;
		this.m_lstCloudData.Clear();
		this.m_iCloudSelectSlot = 0;
		this.m_eCloudLoadType = CFileControl.e_CloudLoadType.preShowData;
		this.LoadFromCloud();
	}

	/// <summary>
	/// Only arms a loadData load for the chosen slot; it does not start the load.
	/// </summary>
	public void SetCloudSelectSlot(int iSlot)
	{
		this.m_iCloudSelectSlot = iSlot;
		this.m_eCloudLoadType = CFileControl.e_CloudLoadType.loadData;
	}

	/// <summary>
	/// Returns the live list, so callers' edits change this controller's state.
	/// </summary>
	public List<CFileControl.cCloudData> GetCloudData()
	{
		return this.m_lstCloudData;
	}

	/// <summary>
	/// Both modes currently open the cloud menu the same way.
	/// </summary>
	public void CompletePreShowCloudData()
	{
		switch (this.m_ePreShowDataUI)
		{
		case CFileControl.e_PreShowDataUI.save:
			CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);
			break;
		case CFileControl.e_PreShowDataUI.load:
			CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);
			break;
		}
	}

	/// <summary>
	/// Clears both save flags before the checkMigrateData load, so checks such as
	/// CompleteCloudSave's auto-save return see no save in progress.
	/// </summary>
	public void CloudMigrate()
	{
		this.m_bSaveToCloud = false;
		this.m_bAutoSaveToCloud = false;
		this.m_eCloudLoadType = CFileControl.e_CloudLoadType.checkMigrateData;
		this.LoadFromCloud();
	}

	/// <summary>
	/// Up to three checkData retries; the counter is not reset here, so after 0→3 further calls go
	/// straight to the save request. Auto saves always take the save branch.
	/// </summary>
	private void CheckCloudLoadCount()
	{
		if (!this.m_bAutoSaveToCloud && this.m_iCloudLoadCount < 3)
		{
			this.m_iCloudLoadCount++;
			this.m_eCloudLoadType = CFileControl.e_CloudLoadType.checkData;
			this.m_eFileMenu = CFileControl.e_FileMenu.load;
			this.NetworkStateCheckOK();
		}
		else
		{
			// The slot is incremented before it is sent, e.g. slot 1 is posted as slot 2.
			CSingleton<CFileControl>.Instance.iCloudSlot++;
			WWWForm wWWForm = new WWWForm();
			wWWForm.AddField("cmd", "cloudsave");
			wWWForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail);
			wWWForm.AddField("type", CDefine.iCloudType);
			wWWForm.AddField("slot", CSingleton<CFileControl>.Instance.iCloudSlot);
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, new Action<string>(this.ResponseCloudSave), false, 90003));
		}
	}

	/// <summary>
	/// The reply body is ignored; switching to the save menu and rerunning the network check
	/// continues the save.
	/// </summary>
	private void ResponseCloudSave(string data)
	{
		this.m_eFileMenu = CFileControl.e_FileMenu.save;
		this.NetworkStateCheckOK();
	}

	/// <summary>
	/// Returns seconds left. If the timer was never started (0) or cloud auto-save is off, it
	/// returns the full interval, e.g. 5 minutes → 300. Otherwise it returns deadline minus now,
	/// truncated, which goes negative once the deadline passes.
	/// </summary>
	public int LimitAutoCloudTime()
	{
		COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		if (this.m_fProcessAutoCloudTime == 0f || !cOptionControl.bCloudAutoSave)
		{
			return this.m_iAutoCloudTime * 60;
		}
		return (int)(this.m_fProcessAutoCloudTime - Time.unscaledTime);
	}

	/// <summary>
	/// Uses unscaled time so timeScale changes do not stretch the countdown. Example: unscaledTime
	/// 100 with 5 minutes gives a deadline of 400.
	/// </summary>
	public void ResetProcessAutoCloudTime()
	{
		this.m_fProcessAutoCloudTime = Time.unscaledTime + (float)this.m_iAutoCloudTime * 60f;
	}
}
