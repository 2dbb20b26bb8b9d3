/*
 * Restores a saved game from an XML document into the client's shared singletons. LoadFile gets
 * the document in one of three ways: from a document the caller passes in, from an encrypted byte
 * array, or from the first local save file that can be read and decrypted. It then reads header
 * attributes from the first grandchild of the root. For local files it checks the saved device and
 * package name, and shows a quit popup on mismatch. A save-format version mismatch stops before
 * any player state is touched. Otherwise it resets the user, applies each top-level section by
 * element name in document order, may queue compensation mails for older builds, and saves again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public partial class CFileControl
{
	/// <summary>
	/// There are three entry modes. With bLoadFromCloud false, local files are tried. With it true,
	/// _Xmldoc is used as is when given; otherwise data is decrypted, and null or empty data hands
	/// off to LoadFromCloud instead. Once a source has been tried, m_bExistSaveData becomes true
	/// whether or not anything loaded. Exceptions from the Parse calls on attribute values are not
	/// caught anywhere in this method and propagate to the caller.
	/// </summary>
	public void LoadFile(bool bLoadFromCloud = false, byte[] data = null, XmlDocument _Xmldoc = null)
	{
		// Once any load attempt has set m_bExistSaveData, further local calls return at once. Only
		// cloud loads can apply a document again after that.
		if ( m_bExistSaveData == true )
		{
			if ( bLoadFromCloud == false )
				return;
		}

		// Local saves are looked up in the directory held by m_strAndroidFilePath. The trailing
		// slash lets bare file names be appended directly when each candidate is opened.
		string strPath = m_strAndroidFilePath + '/';
		// doc is the working document for local loads. The cloud branches replace it with the
		// caller's document or with a freshly created one.
		XmlDocument doc = new XmlDocument();
		// With XmlResolver set to null, Load does not resolve external entities or DTD references.
		// The document created for decrypted cloud bytes clears it too, but a caller-supplied
		// _Xmldoc keeps whatever resolver it already has.
		doc.XmlResolver = null;

		if ( bLoadFromCloud == true )
		{
			// A ready document from the caller skips decryption entirely and goes straight to
			// header reading below.
			if (_Xmldoc != null) {
				doc = _Xmldoc;
			} else {
				// With no bytes there is nothing to decrypt, so the cloud fetch is started
				// instead. This call then returns without setting m_bExistSaveData and without
				// touching any game state.
				if (null == data || 0 == data.Length) {
					LoadFromCloud();
					return;
				}

				// The decryption key is ENCRYPT_KEY followed by the bare save file name. That name
				// is built from SAVE_FILE_NAME, the current m_lFileNumber and the .lkt suffix;
				// with m_lFileNumber 3 it ends in "3.lkt". The key therefore depends on whatever
				// m_lFileNumber holds when this call is made.
				string strFileExtention = CDefine.SAVE_FILE_NAME + m_lFileNumber + ".lkt";
				doc = new XmlDocument();
				doc.XmlResolver = null;
				// Decrypted bytes are wrapped in a memory stream for XmlDocument.Load. On this
				// path nothing catches an exception from decryption or from Load, so such an
				// exception ends the call.
				MemoryStream memStream = new MemoryStream(CEncryptor.DecryptByteToByte(data, CDefine.ENCRYPT_KEY + Path.GetFileName(strFileExtention)));
				doc.Load(memStream);
			}
		}
		else
		{
			bool bLoad = false;
			// GetFileList supplies the candidate save files for the base name and extension. They
			// are tried in the order it returns them, and the search stops at the first one that
			// both reads and parses.
			List<cFilePath> pFileList = GetFileList(strPath, m_strFile, m_strExtention);

			for ( int i = 0 ; i < pFileList.Count ; i++ )
			{
				try
				{
					// m_lFileNumber is set before each attempt. After the loop it holds the number
					// of the file that loaded, or of the last candidate tried if none did.
					m_lFileNumber = pFileList[i].iNumber;

					// Files whose extension contains ".xml" are read as plain XML. Any other
					// extension is treated as encrypted and goes through the decryptor first.
					if ( true == m_strExtention.Contains(".xml") )
					{
						doc.Load(strPath + pFileList[i].pFileInfo.Name);
					}
					else
					{
						// The decryptor opens the file by its full path, but the key uses only the
						// file name via Path.GetFileName. The same file therefore decrypts with
						// the same key wherever its directory is.
						Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strPath + pFileList[i].pFileInfo.Name, CDefine.ENCRYPT_KEY + Path.GetFileName(pFileList[i].pFileInfo.Name)));
						doc.Load(stream);
					}

					// Reached only when both the read and the XML parse finished without throwing.
					bLoad = true;
				}
				catch (System.SystemException)
				{
					// A SystemException from reading, decrypting or parsing skips this candidate
					// and the next one is tried. Exceptions of other kinds propagate. doc is
					// reused, and each later Load replaces whatever an earlier attempt left in it.
					continue;
				}

				// The loop ends at the first successful load, so later candidates are never
				// opened.
				break;
			}

			// With no readable file the flag is still set, so later local calls return at once.
			// This call leaves all game state as it was.
			if ( false == bLoad )
			{
				m_bExistSaveData = true;
				return;
			}
		}

		// The flag is set before any validation, so even a document rejected below, or one with
		// another save-format version, blocks later local loads.
		m_bExistSaveData = true;

		string strKey = string.Empty;
		
		// The layout is fixed. The root's first child holds, as its own first child, a node whose
		// attributes form the header. A root with no children, or a first section with no
		// children, throws here. pFileNodeList is reused later as the list of sections to
		// dispatch.
		XmlElement pRoot = doc.DocumentElement;
		XmlNodeList pFileNodeList = pRoot.ChildNodes;

		XmlNodeList pNodeList = pFileNodeList[0].ChildNodes;
		XmlAttributeCollection pAttributeCollection = pNodeList[0].Attributes;

		// The device and package checks run only for local files. Cloud documents go straight to
		// the header fields.
		if ( false == bLoadFromCloud )
		{
			// bRequest starts out accepted. The checks below can clear it, and a matching account
			// ID can restore it after a device mismatch.
			bool bRequest = true;

			string strDeviceId = string.Empty;
			string strPackageName = string.Empty;

			strKey = "DeviceID";
			// An attribute present with an empty value is treated exactly like a missing one,
			// leaving the id empty so the matching check below is skipped.
			if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
				strDeviceId = pAttributeCollection[strKey].Value;

			strKey = "packageName";
			if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
				strPackageName = pAttributeCollection[strKey].Value;

			// A stored DeviceID that decrypts under ENCRYPT_USER_KEY to a value different from the
			// running device's ID rejects the file. The exception is a saved strAccountID that is
			// non-empty and equals the current account ID. A save with no DeviceID skips this
			// check. A file carried over from another device thus loads only when both sides share
			// the same account.
			if (false == string.IsNullOrEmpty(strDeviceId) && CEncryptor.DecryptStringToString(strDeviceId, CDefine.ENCRYPT_USER_KEY) != CSingleton<CGlobalUI>.Instance.m_strDeviceID)
			{
				bRequest = false;
				string strAccountID = string.Empty;
				strKey = "strAccountID";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					strAccountID = pAttributeCollection[strKey].Value;

				if(!string.IsNullOrEmpty(strAccountID) && CSingleton<CFileControl>.Instance.strAccountID == strAccountID)
				{
					bRequest = true;
				}
			}
						
			// The package name must be present and must decrypt under ENCRYPT_PACKAGE_NAME to
			// APP_PACKAGE_NAME. This runs after the device check and clears bRequest on failure,
			// so it can reject a file that the account match had accepted.
			if ( true == string.IsNullOrEmpty(strPackageName) || CEncryptor.DecryptStringToString(strPackageName, CDefine.ENCRYPT_PACKAGE_NAME) != CDefine.APP_PACKAGE_NAME )
			{
				bRequest = false;
			}
			
			// A rejected file shows the localized decrypt-error popup with the APP_QUIT action. It
			// returns before any header value or player data is applied.
			if ( false == bRequest )
			{
				CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText((int)CDefine.eText.TEXT_DECRYPT_ERROR), null, CDefine.APP_QUIT, pLanguageControl.pUI);

				return;
			}
		}

		// From here both local and cloud documents are handled. Each header attribute is applied
		// only when present and non-empty; otherwise the existing value stays. Numeric and date
		// values use the Parse methods, which follow the current culture, and text they cannot
		// read throws out of this method.
		strKey = "strCloudEmail";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			CSingleton<CFileControl>.Instance.strCloudEmail = pAttributeCollection[strKey].Value;

		// The save-format version goes into m_iOldVersion. A file without it leaves the previous
		// m_iOldVersion, which then decides the version check further down.
		strKey = "version";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			m_iOldVersion = int.Parse(pAttributeCollection[strKey].Value);

		// Play time, selected zone and selected map are written straight to the shared CGlobalUI
		// instance. They stay applied even when the version check below stops the load.
		strKey = "dPlayTime";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			CSingleton<CGlobalUI>.Instance.dPlayTime = double.Parse(pAttributeCollection[strKey].Value);

		strKey = "SelectZone";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			CSingleton<CGlobalUI>.Instance.usSelectZone = ushort.Parse(pAttributeCollection[strKey].Value);

		strKey = "SelectMap";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			CSingleton<CGlobalUI>.Instance.iSelectMap = int.Parse(pAttributeCollection[strKey].Value);

		string strTimeBck = string.Empty;

		// This value is parsed as a yyMMdd date below, so it must be stored in that six-digit
		// form.
		strKey = "LoginTime";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
		{
			strTimeBck = pAttributeCollection[strKey].Value;
		}

		// The flag is true when no login time was saved, or when the number of whole weeks since
		// that login is below DAY_DISPLAY_LOGINWEEK. The week count is the number of days between
		// today and the stored date, divided by 7 with integer division. For example, 14 days
		// give 2 and 13 days give 1.
		CSingleton<CGlobalUI>.Instance.bLoginWeekComment = (string.Empty == strTimeBck) ? true : (DateTime.Now.Date - DateTime.ParseExact(strTimeBck, "yyMMdd", null)).Days / 7 < (int)CDefine.eConstant.DAY_DISPLAY_LOGINWEEK ? true : false;

		// m_iSaveID and m_iVersionCode drive the update-compensation branch at the end. When
		// absent from the file they keep their earlier values.
		strKey = "iSaveID";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			m_iSaveID = int.Parse(pAttributeCollection[strKey].Value);

		strKey = "VersionCode";
		if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
			m_iVersionCode = int.Parse(pAttributeCollection[strKey].Value);

		// A save whose format version differs from m_iNowVersion stops here. The header values
		// above are already applied, but the user is not reset and no section is read. For
		// example, m_iOldVersion 4 against m_iNowVersion 5 leaves the in-memory player exactly as
		// it was.
		if( m_iOldVersion != m_iNowVersion )
		{
			m_bExistSaveData = true;
			return;
		}

		// AdminReset is called on the current user before any section is read. Most sections below
		// add to collections (AddCharacter, AddItem, AddMail and others) rather than replacing
		// them, so this ordering matters.
		CSingleton<CClient>.Instance.pUser.AdminReset();
		// pUserInfo is captured from the user current at this point. The userinfo section later
		// replaces CClient.pUser, but every section, including userinfo's own fields, keeps
		// writing into this captured object.
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Sections are handled in document order and dispatched by element name. Names not listed
		// in the switch are ignored. CheckCharacter is evaluated while passives, skills and skins
		// are read, so it sees only what earlier sections have already set up.
		for ( int i = 0 ; i < pFileNodeList.Count ; i++ )
		{
			switch ( pFileNodeList[i].Name )
			{
			case "userinfo":
				{
					// userinfo keeps its values in the section element's own attributes rather
					// than in child elements.
					pAttributeCollection = pFileNodeList[i].Attributes;

					// A missing or empty lUserSeq leaves 0, which is then passed to EditUserSeq
					// and GetUser.
					long lUserSeq = 0;
					
					strKey = "lUserSeq";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						lUserSeq = long.Parse(pAttributeCollection[strKey].Value);

					CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
					// EditUserSeq moves the current user from its existing sequence number to the
					// saved one. GetUser then fetches the user registered under the saved
					// sequence.
					pUserControl.EditUserSeq(CSingleton<CClient>.Instance.pUser.lUserSeq, lUserSeq);

					CUser pUser = pUserControl.GetUser(lUserSeq);
					// The fetched user becomes both CClient.pUser and, through SetMyUser, the
					// client's own user. Its sequence number is then passed as text to the
					// plugin's setUserId.
					CSingleton<CClient>.Instance.pUser = pUser;
					CUser pMyUser = pUser;
					CSingleton<CClient>.Instance.SetMyUser(pMyUser);
					IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

					// Every field in this section follows the header rule. It is copied only when
					// present and non-empty; otherwise it keeps the value it had after AdminReset.
					strKey = "iLife";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iLife = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iCash";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iCash = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iGold = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "strName";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.strName = pAttributeCollection[strKey].Value;

					strKey = "lGlobalDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lGlobalDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lLifeDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lLifeDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lMapNormalRubyDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lMapNormalRubyDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lMapHardRubyDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lMapHardRubyDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lSkillPointDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lSkillPointDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lADTimeDateKey_1";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lADTimeDateKey_1 = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "iDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iDateKey = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iCharacterIndex";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

					// Hunter experience goes through SetHunterRankExp instead of a plain field
					// assignment.
					strKey = "iHunterExp";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.SetHunterRankExp(int.Parse(pAttributeCollection[strKey].Value));

					// Boolean flags are stored as byte numbers. "1" gives true and any other byte
					// value, such as "0" or "2", gives false. Text that is not a number from 0 to
					// 255 throws.
					strKey = "bFlagRename";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bFlagRename = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bFlagSelect";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bFlagSelect = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bDailyLogin";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bDailyLogin = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "btLoginGroup";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.btLoginGroup = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btLoginReward";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.btLoginReward = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btInvenMax";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.btInvenMax = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "iKillBoxCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iKillBoxCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iKillMonsterCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iKillMonsterCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iSkillPoint";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iSkillPoint = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iRankPoint";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iRankPoint = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iAutoCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iAutoCount = int.Parse(pAttributeCollection[strKey].Value);

					// Negative saved counts are clamped to 0 before the threshold test. For
					// example, -3 becomes 0, and since 0 is below 10 the cooldown fields are then
					// read.
					if(0 > pUserInfo.iAutoCount)
						pUserInfo.iAutoCount = 0;

					// The auto cooldown and its date are restored only while the count is below
					// 10. At 10 or more, both keep their earlier values whatever the file holds.
					if(10 > pUserInfo.iAutoCount)
					{
						strKey = "iAutoCoolTime";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pUserInfo.iAutoCoolTime = int.Parse(pAttributeCollection[strKey].Value);

						// DateTime.Parse reads the stored text using the current culture's date
						// format. The same applies to every other DateTime field read in this
						// method.
						strKey = "dtAutoDate";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pUserInfo.m_dtAutoDate = DateTime.Parse(pAttributeCollection[strKey].Value);
					}


					strKey = "iFriendCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iFriendCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "bFlagOpening";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bFlagOpening = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bFlagReview";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bFlagReview = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "iCoreIndexKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iCoreIndexKey = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iMaxGoldDungeonRound";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iMaxGoldDungeonRound = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iMaxExpDungeonRound";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iMaxExpDungeonRound = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iMaxIllusionDungeonRound";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iMaxIllusionDungeonRound = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTodayAdsLifeCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iTodayAdsLifeCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iStageLoseCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iStageLoseCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "lStageLosePopupDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.lStageLosePopupDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTotalPointChallenge";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iTotalPointChallenge = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTotalPointIllusion";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iTotalPointIllusion = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTotalPointBoss";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.iTotalPointBoss = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "bAchieveSaveFile";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bAchieveSaveFile = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bAchieveSaveFile2";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bAchieveSaveFile2 = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bFirstShowPrivacyPanel";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bFirstShowPrivacyPanel = byte.Parse(pAttributeCollection[strKey].Value) == 1;

					strKey = "bShowPrivacyPanel";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pUserInfo.bShowPrivacyPanel = byte.Parse(pAttributeCollection[strKey].Value) == 1;
				}
				break;
			// Each child element becomes a new CCharacter passed to AddCharacter. Attributes that
			// are missing keep the new object's defaults.
			case "characters":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						CCharacter pCharacter = new CCharacter();

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iExperience";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.iExperience = int.Parse(pAttributeCollection[strKey].Value);

						// In the file this attribute is named bSelect, but it sets bSelected.
						strKey = "bSelect";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.bSelected = byte.Parse(pAttributeCollection[strKey].Value) == 1;

						strKey = "iSkin";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.iSkin = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btGrade";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.btGrade = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "btGradePart";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.btGradePart = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "btMastery";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.btMastery = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "btMasterRank";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.btMasterRank = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "iPotential";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.iPotential = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iPotentialExp";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pCharacter.iPotentialExp = int.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddCharacter(pCharacter);
					}
				}
				break;
			// A passive is added only when the entry names a character index that CheckCharacter
			// accepts and also carries a skill index. Entries failing either test are skipped
			// without notice.
			case "passives":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						{
							int _iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);
							if(pUserInfo.CheckCharacter(_iCharacterIndex))
							{
								strKey = "iSkillIndex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								{
									int _iSkillIndex = int.Parse(pAttributeCollection[strKey].Value);
									pUserInfo.AddSkillPassive(_iCharacterIndex, _iSkillIndex);
								}
							}
						}
					}
				}
				break;
			// Active skills use the same gate as passives. Each accepted entry is built into a
			// fresh cSkillInfo from its attributes and stored with SetSkillActive for that
			// character.
			case "skills":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						{
							int _iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);
							if(pUserInfo.CheckCharacter(_iCharacterIndex))
							{
								CCharacter.cSkillInfo pSkillInfo = new CCharacter.cSkillInfo();

								strKey = "iIndex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.iIndex = int.Parse(pAttributeCollection[strKey].Value);

								strKey = "btSkillLevel";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.btSkillLevel = byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "btSlot";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.btSlot = byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "bEquipSkill";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.bEquipSkill = byte.Parse(pAttributeCollection[strKey].Value) == 1;

								strKey = "iSkillPower";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.iSkillPower = int.Parse(pAttributeCollection[strKey].Value);

								strKey = "btGrade";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.btGrade = byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "btFirstCoolTime";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.btFirstCoolTime = byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "btLuck";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pSkillInfo.btLuck = byte.Parse(pAttributeCollection[strKey].Value);

								pUserInfo.SetSkillActive(_iCharacterIndex, pSkillInfo);
							}
						}
					}
				}
				break;
			// Skins use the same character gate and are added only when a skin index is present.
			case "skins":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						{
							int _iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);
							if(pUserInfo.CheckCharacter(_iCharacterIndex))
							{
								strKey = "iSkinIndex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								{
									int _iSkinIndex = int.Parse(pAttributeCollection[strKey].Value);
									pUserInfo.AddSkin(_iCharacterIndex, _iSkinIndex);
								}
							}
						}
					}
				}
				break;
			// All five tutorial sections feed the same SaveMyTutorial call, so which of them holds
			// an entry makes no difference on load. Zero, negative or missing iTutorial values are
			// skipped.
			case "tutorial_none":
			case "tutorial_stage":
			case "tutorial_hunter_rank":
			case "tutorial_char_level":
			case "tutorial_char_count":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iTutorial = 0;
						strKey = "iTutorial";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iTutorial = int.Parse(pAttributeCollection[strKey].Value);

						if(0 < iTutorial)
							pUserInfo.SaveMyTutorial(iTutorial);
					}
				}
				break;
			// Area rewards whose value is missing, zero or negative are skipped.
			case "area_reward":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iReward = 0;
						strKey = "iAreaReward";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iReward = int.Parse(pAttributeCollection[strKey].Value);

						if(0 < iReward)
							pUserInfo.SaveAreaReward(iReward);
					}
				}
				break;
				// Ten reward sections share one reader. The section name chooses the key passed to
				// SaveDungeonReward, and non-positive values are skipped.
				case "challenge_reward":
				case "illusion_reward":
				case "boss_reward":
				case "pvp_reward":
				case "tournament_reward":
				case "time1_reward":
				case "time2_reward":
				case "time3_reward":
				case "time4_reward":
				case "time5_reward":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iReward = 0;
						strKey = "iReward";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iReward = int.Parse(pAttributeCollection[strKey].Value);

						if(0 < iReward)
						{
							// The key is the name of the stMapInfo.e_Type member, and the time
							// sections append their digit. For example, time3_reward gives "time"
							// + "3", which is "time3", while pvp_reward gives "pvp".
							switch(pFileNodeList[i].Name)
							{
							case "challenge_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.challenge.ToString(), iReward); break;
							case "illusion_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.illusion.ToString(), iReward); break;
							case "boss_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.boss.ToString(), iReward); break;
							case "pvp_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.pvp.ToString(), iReward); break;
							case "tournament_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.tournament.ToString(), iReward); break;
							case "time1_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + "1", iReward); break;
							case "time2_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + "2", iReward); break;
							case "time3_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + "3", iReward); break;
							case "time4_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + "4", iReward); break;
							case "time5_reward": pUserInfo.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + "5", iReward); break;
							}
						}
					}
				}
				break;
			// Cleared maps go to the control registered under CI_START_INIT, cast to CMapControl.
			// Each child element becomes one stClearMapInfo passed to SetClearMap.
			case "clearmaps":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						stClearMapInfo pClearMapInfo = new stClearMapInfo();

						strKey = "iMapIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iMapIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iClearCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iClearCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iDayTryCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iDayTryCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iDayResetCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iDayResetCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iDayRewardPartCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iDayRewardPartCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iScore";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iScore = int.Parse(pAttributeCollection[strKey].Value);

						// The result is stored as a byte and cast to e_MapResult. A byte with no
						// matching member is kept as that plain number.
						strKey = "btMapResult";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.eMapResult = (CUserInfo.e_MapResult)byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "iMaxRound";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.iMaxRound = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "lClearTime";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.lClearTime = long.Parse(pAttributeCollection[strKey].Value);

						strKey = "bMapClear";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.bMapClear = byte.Parse(pAttributeCollection[strKey].Value) == 1;

						strKey = "dateTime";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pClearMapInfo.dateTime = DateTime.Parse(pAttributeCollection[strKey].Value);

						pMapControl.SetClearMap(pClearMapInfo);
					}
				}
				break;
			// Each equip entry first records the upgrade level and experience for a character's
			// item. It then reads that upgrade object back so the entry's rune children can be
			// applied to it.
			case "equips":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iCharacterIndex = 0;
						int iItemIndex = 0;
						byte btUpgrade = 0;
						int iExperience = 0;
						int iPartIndex = 0;
						int iRuneIndex = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iItemIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iItemIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btUpgrade";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btUpgrade = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "iExperience";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iExperience = int.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.SetItemUpgrade(iCharacterIndex, iItemIndex, btUpgrade, iExperience);

						// GetItemUpgrade may return null. In that case the entry's rune children
						// are still read but not applied.
						CCharacter.cItemUpgrade cItemUpgrade = pUserInfo.GetItemUpgrade(iCharacterIndex, iItemIndex);

						XmlNodeList pDetailNodeList = pDataNodeList[j].ChildNodes;
						// Each child element holds one rune: slot picks the part and runeindex the
						// rune placed there, and SetRuneInfo applies the pair.
						for ( int k = 0 ; k < pDetailNodeList.Count ; k++ )
						{
							pAttributeCollection = pDetailNodeList[k].Attributes;

							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iPartIndex = int.Parse(pAttributeCollection[strKey].Value);

							strKey = "runeindex";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iRuneIndex = int.Parse(pAttributeCollection[strKey].Value);

							if(cItemUpgrade != null)
							{
								cItemUpgrade.SetRuneInfo(iPartIndex, iRuneIndex);
							}
						}
					}
				}
				break;
			// Items go to AddItem with every value defaulting to 0 or false when its attribute is
			// missing. btItemType is cast to CItem.e_Type.
			case "items":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iItemIndex = 0;
						byte btItemType = 0;
						int iItemCount = 0;
						int iInfoIndex = 0;
						int iRuneExp = 0;
						byte btRuneLevel = 0;
						bool bEquipRune = false;

						strKey = "iItemIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iItemIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btItemType";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btItemType = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "iItemCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iItemCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iInfoIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iInfoIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iRuneExp";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iRuneExp = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btRuneLevel";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btRuneLevel = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "bEquipRune";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							bEquipRune = byte.Parse(pAttributeCollection[strKey].Value) == 1;

						pUserInfo.AddItem(iItemIndex, (CItem.e_Type)btItemType, iItemCount, iInfoIndex, iRuneExp, btRuneLevel, bEquipRune);
					}
				}
				break;
			// Quest progress is replayed through QuestProcessUpdate, one call per child, with
			// false as the second argument.
			case "quests":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						stQuestProcess pQuestProcess = new stQuestProcess();

						strKey = "iIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.iIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iDateKey";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.iDateKey = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iProcess";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.iProcess = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "iClearCount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.iClearCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "bClear";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.bClear = byte.Parse(pAttributeCollection[strKey].Value) == 1;

						strKey = "bReward";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pQuestProcess.bReward = byte.Parse(pAttributeCollection[strKey].Value) == 1;

						pUserInfo.QuestProcessUpdate(pQuestProcess, false);
					}
				}
				break;
			// Every child adds one entry, and a child without iIndex adds 0.
			case "buyitems":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iItemIndex = 0;
						strKey = "iIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iItemIndex = int.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.lstBuyItem.Add(iItemIndex);
					}
				}
				break;
			// In each team section, every child places iCharacterIndex into slot btSlot of the
			// team type that the section stands for, with 0 for missing values. The team sections
			// that follow repeat this pattern with their own e_TeamType.
			case "pveteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.pve, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "pvpteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.pvp, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "challengeteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.challenge, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "goldteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.gold, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "expteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.exp, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "illusionteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.illusion, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "bossteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.boss, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "mirrorteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.mirror, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "timeteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.time, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "weekteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						// weekteams entries are stored under e_TeamType.day_of_week.
						pUserInfo.AddTeamCharacter(e_TeamType.day_of_week, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			case "tournamentteams":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iCharacterIndex = 0;
						byte btSlot = 0;

						strKey = "iCharacterIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacterIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btSlot";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btSlot = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddTeamCharacter(e_TeamType.tournament, new cTeamCharacter(btSlot, iCharacterIndex));
					}
				}
				break;
			// Last-selected maps default to type normal and index 0. eType is stored as a byte and
			// cast to stMapInfo.e_Type, while the date is kept as text for SetLastSelectMap.
			case "listLastselectmaps":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						stMapInfo.e_Type	eType	    = stMapInfo.e_Type.normal;
						int					iMapIndex	= 0;
						string				strDate		= string.Empty;

						strKey = "eType";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							eType = (stMapInfo.e_Type)byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "iMapIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iMapIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "dtDate";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							strDate = pAttributeCollection[strKey].Value;

						pUserInfo.SetLastSelectMap(eType, iMapIndex, strDate);
					}
				}
				break;
			// Purchase records are restored as order-ID strings. An element without the attribute
			// adds an empty string.
			case "listPurchase":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						string strOrderId = string.Empty;
						strKey = "orderId";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							strOrderId = pAttributeCollection[strKey].Value;

						pUserInfo.AddPurchaseInfo(strOrderId);
					}
				}
				break;
			// iOS records read the iOSPurchaseInfo attribute and go to AddiOSPurchaseInfo;
			// otherwise they match listPurchase, including the empty-string default.
			case "listiOSPurchase":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						string strOrderId = string.Empty;
						strKey = "iOSPurchaseInfo";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							strOrderId = pAttributeCollection[strKey].Value;

						pUserInfo.AddiOSPurchaseInfo(strOrderId);
					}
				}
				break;
			// Non-consumable purchase records follow the same pattern, reading
			// strNoneConsumePurchase and defaulting to an empty string.
			case "listNoneConsumePurchase":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						string strInfo = string.Empty;
						strKey = "strNoneConsumePurchase";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							strInfo = pAttributeCollection[strKey].Value;

						pUserInfo.AddNoneConsumePurchaseInfo(strInfo);
					}
				}
				break;
			// Each relic entry pairs a character index with a relic index through SetRelic, with
			// both set to 0 when missing.
			case "listRelic":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						int iCharacter = 0;
						int iRelic = 0;

						strKey = "character";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iCharacter = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "relic";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iRelic = int.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.SetRelic(iCharacter, iRelic);
					}
				}
				break;
			// Dungeon sections hold their round data in the section's own attributes and the saved
			// fighters in child elements. dungeon_challenge uses the default target,
			// pDungeonChallengeInfo; the other names select the boss info or a time-dungeon slot.
			case "dungeon_challenge":
			case "dungeon_boss":
			case "dungeon_time0":
			case "dungeon_time1":
			case "dungeon_time2":
			case "dungeon_time3":
			case "dungeon_time4":
				{
					pAttributeCollection = pFileNodeList[i].Attributes;

					cDungeonSaveInfo pDungeonInfo = pUserInfo.pDungeonChallengeInfo;
					// dungeon_time0 to dungeon_time4 index lstDungeonTimeInfo at 0 to 4, so it
					// must already hold at least five entries. An index past its end throws.
					if(pFileNodeList[i].Name == "dungeon_boss")
						pDungeonInfo = pUserInfo.pDungeonBossInfo;
					else if(pFileNodeList[i].Name == "dungeon_time0")
						pDungeonInfo = pUserInfo.lstDungeonTimeInfo[0];
					else if(pFileNodeList[i].Name == "dungeon_time1")
						pDungeonInfo = pUserInfo.lstDungeonTimeInfo[1];
					else if(pFileNodeList[i].Name == "dungeon_time2")
						pDungeonInfo = pUserInfo.lstDungeonTimeInfo[2];
					else if(pFileNodeList[i].Name == "dungeon_time3")
						pDungeonInfo = pUserInfo.lstDungeonTimeInfo[3];
					else if(pFileNodeList[i].Name == "dungeon_time4")
						pDungeonInfo = pUserInfo.lstDungeonTimeInfo[4];

					strKey = "lYesterDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pDungeonInfo.lYesterDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lTodayDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pDungeonInfo.lTodayDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "lTodayHourKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pDungeonInfo.lTodayHourKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "iYesterRound";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pDungeonInfo.iYesterRound = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTodayRound";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pDungeonInfo.iTodayRound = int.Parse(pAttributeCollection[strKey].Value);

					// Children are appended to lstChar and lstMon without clearing them here
					// first. Child names other than char and mon are ignored.
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						switch(pDataNodeList[j].Name)
						{
						case "char":
							{
								global::cDungeonSaveInfo.cChar pCInfo = new cDungeonSaveInfo.cChar();

								strKey = "iIndex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pCInfo.iIndex = int.Parse(pAttributeCollection[strKey].Value);

								// float values are parsed with the current culture, so the decimal
								// separator in the file must match that culture.
								strKey = "fHP";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pCInfo.fHP = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "bDied";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pCInfo.bDied = byte.Parse(pAttributeCollection[strKey].Value) == 1;

								pDungeonInfo.lstChar.Add(pCInfo);
							}
							break;
						case "mon":
							{
								global::cDungeonSaveInfo.cMon pMInfo = new cDungeonSaveInfo.cMon();

								strKey = "iIndex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.iIndex = int.Parse(pAttributeCollection[strKey].Value);

								strKey = "fAttack";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.fAttack = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "fDeffence";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.fDeffence = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "fHP";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.fHP = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "fMaxHP";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.fMaxHP = float.Parse(pAttributeCollection[strKey].Value);

								// The three position attributes fill v3Pos one component at a
								// time. A missing one leaves that component at its default.
								strKey = "posX";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.v3Pos.x = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "posY";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.v3Pos.y = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "posZ";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.v3Pos.z = float.Parse(pAttributeCollection[strKey].Value);

								strKey = "bDied";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									pMInfo.bDied = byte.Parse(pAttributeCollection[strKey].Value) == 1;

								pDungeonInfo.lstMon.Add(pMInfo);
							}
							break;
						}
					}
				}
				break;
			// pvpInfo, like userinfo, keeps everything in the section's own attributes, and each
			// one is copied field by field onto sPvpInfo.
			case "pvpInfo":
				pAttributeCollection = pFileNodeList[i].Attributes;

				strKey = "lResetDateKey";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.lResetDateKey = long.Parse(pAttributeCollection[strKey].Value);

				strKey = "lRemineTimeDateKey";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.lRemineTimeDateKey = long.Parse(pAttributeCollection[strKey].Value);

				strKey = "lCoolTimeDateKey";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.lCoolTimeDateKey = long.Parse(pAttributeCollection[strKey].Value);

				strKey = "lEnemySeq";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.lEnemySeq = long.Parse(pAttributeCollection[strKey].Value);

				strKey = "iPoint";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iPoint = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iRank";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iRank = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iPvpKey";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iPvpKey = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iChargeCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iChargeCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iRefreshCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iRefreshCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iRemineCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iRemineCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iPlayCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iPlayCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iWinCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iWinCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iLoseCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iLoseCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iSteakCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iSteakCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTotalPlayCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTotalPlayCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTotalWinCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTotalWinCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTotalLoseCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTotalLoseCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTotalSteakCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTotalSteakCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iSelectSlot";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iSelectSlot = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iCalcTeamPower";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iCalcTeamPower = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentIndex";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentIndex = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentSaveWinCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentSaveWinCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentWinCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentWinCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentLoseCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentLoseCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentRefreshCount";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentRefreshCount = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentReward";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentReward = int.Parse(pAttributeCollection[strKey].Value);

				strKey = "iTournamentLeagueDown";
				if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
					pUserInfo.sPvpInfo.iTournamentLeagueDown = int.Parse(pAttributeCollection[strKey].Value);
				break;
			// shopInfo first reads counters and free-gacha state from its own attributes. It then
			// walks child elements that fill the shop dictionaries and lists.
			case "shopInfo":
				{
					pAttributeCollection = pFileNodeList[i].Attributes;

					cShopSaveInfo pShopInfo = pUserInfo.pShopSaveInfo;

					strKey = "iTodayRubyToGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iTodayRubyToGold = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iTodayRubyToLife";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iTodayRubyToLife = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "btRubyToGoldCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btRubyToGoldCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btRubyToLifeCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btRubyToLifeCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btExchangeRubyToLifeCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btExchangeRubyToLifeCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btExchangeRubyToGoldCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btExchangeRubyToGoldCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btExchangeAutoClearCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btExchangeAutoClearCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btExchangeHardResetCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btExchangeHardResetCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "iFreeGachaGoldKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iFreeGachaGoldKey = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iFreeGachaRubyKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iFreeGachaRubyKey = int.Parse(pAttributeCollection[strKey].Value);

					// Free gacha and free core timestamps are stored as DateTime text and parsed
					// with the current culture.
					strKey = "dtFreeGachaGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.dtFreeGachaGold = DateTime.Parse(pAttributeCollection[strKey].Value);

					strKey = "btFreeGachaGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btFreeGachaGold = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "dtFreeGachaRuby";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.dtFreeGachaRuby = DateTime.Parse(pAttributeCollection[strKey].Value);

					strKey = "btFreeGachaRuby";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btFreeGachaRuby = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btGachaGoldCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btGachaGoldCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btGachaRubyCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btGachaRubyCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "lGachaCharacterDateKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.lGachaCharacterDateKey = long.Parse(pAttributeCollection[strKey].Value);

					strKey = "iGachaCharacterCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iGachaCharacterCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iGachaCharacterRewardCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iGachaCharacterRewardCount = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iFreeCoreGoldKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iFreeCoreGoldKey = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "iFreeCoreRubyKey";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.iFreeCoreRubyKey = int.Parse(pAttributeCollection[strKey].Value);

					strKey = "dtFreeCoreGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.dtFreeCoreGold = DateTime.Parse(pAttributeCollection[strKey].Value);

					strKey = "btFreeCoreGold";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btFreeCoreGold = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "dtFreeCoreRuby";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.dtFreeCoreRuby = DateTime.Parse(pAttributeCollection[strKey].Value);

					strKey = "btFreeCoreRuby";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btFreeCoreRuby = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btCoreGoldCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btCoreGoldCount = byte.Parse(pAttributeCollection[strKey].Value);

					strKey = "btCoreRubyCount";
					if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
						pShopInfo.btCoreRubyCount = byte.Parse(pAttributeCollection[strKey].Value);

					byte btSlot = 0;
					int iReward = 0;
					int iDate = 0;
					int iCount = 0;
					long lKey = 0;
					CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						switch(pDataNodeList[j].Name)
						{
						// The five shop slot lists each map a slot byte to a date key.
						// Dictionary.Add throws on a repeated key, so each slot may appear only
						// once per list in the file.
						case "shopgold":
							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopGold.Add(btSlot, lKey);
							break;
						case "shopruby":
							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopRuby.Add(btSlot, lKey);
							break;
						case "shophoner":
							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopHoner.Add(btSlot, lKey);
							break;
						case "shopwinner":
							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopWinner.Add(btSlot, lKey);
							break;
						case "shopchallenge":
							strKey = "slot";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopChallenge.Add(btSlot, lKey);
							break;
						// Reset counts and reset times are keyed by the key attribute read as a
						// byte. They follow the same one-entry-per-key rule.
						case "shopresetcount":
							strKey = "key";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "count";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iCount = int.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopResetcount.Add(btSlot, iCount);
							break;
						case "shopresettime":
							strKey = "key";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								btSlot = byte.Parse(pAttributeCollection[strKey].Value);

							strKey = "time";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								lKey = long.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicShopResetTime.Add(btSlot, lKey);
							break;
						// Daily events, special events, special rewards and special packages each
						// map an index to a single value with Dictionary.Add. An index must
						// therefore not repeat within its own kind.
						case "dailyevent":
							strKey = "index";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iReward = int.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iDate = int.Parse(pAttributeCollection[strKey].Value);

							pShopInfo.dicDailyEvent.Add(iReward, iDate);
							break;
						case "specialevent":
							strKey = "index";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iReward = int.Parse(pAttributeCollection[strKey].Value);
							
							strKey = "count";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iCount = int.Parse(pAttributeCollection[strKey].Value);
							
							pShopInfo.dicSpecialEvent.Add(iReward, iCount);
							break;
						case "specialreward":
							strKey = "index";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iReward = int.Parse(pAttributeCollection[strKey].Value);

							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iDate = int.Parse(pAttributeCollection[strKey].Value);
							
							pShopInfo.dicSpecialReward.Add(iReward, iDate);
							break;
						// Special dates differ from the other shop lists because they collect
						// several indexes per date. Two elements with datekey 7 and indexes 1 and
						// 2 leave dicSpecialDate[7] holding [1, 2].
						case "specialdate":
							strKey = "datekey";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iDate = int.Parse(pAttributeCollection[strKey].Value);

							strKey = "index";
							if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
								iReward = int.Parse(pAttributeCollection[strKey].Value);
							
							if(!pShopInfo.dicSpecialDate.ContainsKey(iDate))
								pShopInfo.dicSpecialDate.Add(iDate, new List<int>());
							
							pShopInfo.dicSpecialDate[iDate].Add(iReward);
							break;
						// Shop tabs are grouped by price type. The section attribute is cast to
						// e_PriceType and back to a byte to key dicShopTab, and each tab is
						// appended to its group's list in file order.
						case "shoptab":
							{
								global::stShopTab stShopTab = new stShopTab();

								strKey = "section";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stShopTab.ePriceType = (e_PriceType)byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "itemindex";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stShopTab.iItemIndex = int.Parse(pAttributeCollection[strKey].Value);

								strKey = "itemcount";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stShopTab.iItemCount = int.Parse(pAttributeCollection[strKey].Value);

								strKey = "slot";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stShopTab.btSlot = byte.Parse(pAttributeCollection[strKey].Value);

								strKey = "price";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stShopTab.iPrice = int.Parse(pAttributeCollection[strKey].Value);
								
								if(!pShopInfo.dicShopTab.ContainsKey((byte)stShopTab.ePriceType))
									pShopInfo.dicShopTab.Add((byte)stShopTab.ePriceType, new List<stShopTab>());

								pShopInfo.dicShopTab[(byte)stShopTab.ePriceType].Add(stShopTab);
							}
							break;
						// Random entries are keyed by their own index, which must be unique among
						// the shoprandom elements.
						case "shoprandom":
							{
								stRandom stRandom = new stRandom();
								
								strKey = "index";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stRandom.iIndex = int.Parse(pAttributeCollection[strKey].Value);
								
								strKey = "key";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stRandom.iKey = int.Parse(pAttributeCollection[strKey].Value);
								
								strKey = "count";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									stRandom.iCount = int.Parse(pAttributeCollection[strKey].Value);
								
								pShopInfo.dicRandom.Add(stRandom.iIndex, stRandom);
							}
							break;
						case "specialpackage":
							{
								strKey = "index";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									iReward = int.Parse(pAttributeCollection[strKey].Value);
								
								strKey = "key";
								if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
									iCount = int.Parse(pAttributeCollection[strKey].Value);
								
								pShopInfo.dicSpecialPackage.Add(iReward, iCount);
							}
							break;
						}
					}
				}
				break;
			// Mails are rebuilt field by field. check and receive use bool.Parse, which accepts
			// "True" or "False" in any letter case, unlike the byte-coded flags elsewhere.
			case "listMail":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;

					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;

						stMailInfo pMailInfo = new stMailInfo();

						strKey = "lMailSeq";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.lMailSeq = long.Parse(pAttributeCollection[strKey].Value);

						strKey = "title";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.strTitle = pAttributeCollection[strKey].Value;

						strKey = "code";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.iTitle = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "enddate";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.dtEndDate = System.DateTime.Parse(pAttributeCollection[strKey].Value);

						strKey = "itemindex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.iItemIndex = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "itemcount";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.iItemCount = int.Parse(pAttributeCollection[strKey].Value);

						strKey = "btItemType";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.btItemType = byte.Parse(pAttributeCollection[strKey].Value);

						strKey = "check";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.bCheck = bool.Parse(pAttributeCollection[strKey].Value);

						strKey = "receive";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							pMailInfo.bReceive = bool.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.AddMail(pMailInfo);
					}
				}
				break;
			// Each cash purchase log keeps its shop index and buy time, and logs are appended in
			// file order.
			case "buycashlogs":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;
					
					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						BuyCashLog log = new BuyCashLog();
						
						strKey = "shopindex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							log.iShopIndex = int.Parse(pAttributeCollection[strKey].Value);
						
						strKey = "buydate";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							log.dtBuyDate = System.DateTime.Parse(pAttributeCollection[strKey].Value);
						
						pUserInfo.lstBuyCashLog.Add(log);
					}
				}
				break;
			// Shop index 0, including the 0 left by a missing attribute, is not recorded as a
			// first-buy event.
			case "firstbuyevents":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;
					
					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iShopIndex = 0;
						strKey = "shopindex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iShopIndex = int.Parse(pAttributeCollection[strKey].Value);

						if(iShopIndex != 0)
							pUserInfo.lstFirstBuyEvent.Add(iShopIndex);
					}
				}
				break;
			// Rank points pair an index with a level byte through SetRankPoint, with both set to 0
			// when missing.
			case "rankpoint":
				{
					XmlNodeList pDataNodeList = pFileNodeList[i].ChildNodes;
					pAttributeCollection = null;
					
					for ( int j = 0 ; j < pDataNodeList.Count ; j++ )
					{
						pAttributeCollection = pDataNodeList[j].Attributes;
						
						int iIndex = 0;
						byte btLevel = 0;
						
						strKey = "iIndex";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							iIndex = int.Parse(pAttributeCollection[strKey].Value);
						
						strKey = "btLevel";
						if(null != pAttributeCollection[strKey] && string.Empty != pAttributeCollection[strKey].Value)
							btLevel = byte.Parse(pAttributeCollection[strKey].Value);

						pUserInfo.SetRankPoint(iIndex, btLevel);
					}
				}
				break;
			}
		}

		// The document is emptied and released once every section has been read.
		doc.RemoveAll();
		doc = null;

		// The compensation branch runs only when m_iSaveID is above 1 and the saved VersionCode is
		// lower than the running build's. For example, m_iSaveID 2 with VersionCode 17 under a
		// build reporting 20 qualifies, while m_iSaveID 1 never does.
		if ( 1 < m_iSaveID && m_iVersionCode < ResourceSwitcher.GetCurrentVersionCode() )
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			// The mails expire three days after the time returned by the web manager's
			// GetServerTime, not the device clock.
			DateTime theTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();			
			DateTime endDate = theTime.AddDays(3);

			// Two fixed compensation mails are queued here, with the amounts given in the calls.
			pUserInfo.SendMail(0, string.Empty, (int)CDefine.eTitle.Update_Compensation, 100000, endDate, (int)CDefine.eText.Mail_Update_Contents, 0);
			pUserInfo.SendMail(0, string.Empty, (int)CDefine.eTitle.Update_Compensation_2, 100, endDate, (int)CDefine.eText.Mail_Update_Contents, 0);

			// Saves from VersionCode 18 or earlier also receive rune experience. It is computed
			// per character from the grades held above that character's minimum rank.
			if( m_iVersionCode <= 18 && m_iVersionCode < ResourceSwitcher.GetCurrentVersionCode() )
			{
				// _RuneList maps a rune item index to the total experience to be mailed for it.
				Dictionary<int, int> _RuneList = new Dictionary<int, int>();

				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

				// Characters are read from the client's current user, which the userinfo section
				// may have replaced. The mails still go through the captured pUserInfo.
				for(int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count ; ++i)
				{
					CCharacter	pCharacter	= CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[i];
					if(null == pCharacter)
						continue;

					stCharacterInfo			stInfo		= pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);

					// Only characters whose grade is above their minimum rank contribute.
					if( stInfo.btMinimunRank < pCharacter.btGrade )
					{
						int _Exp = 0;
						// The loop runs from the current grade down to one above the minimum rank.
						// Grade 6 adds 160, 5 adds 70, 4 adds 30 and 3 adds 10; other grades add
						// nothing. The partial-grade bonus (btGradePart times 16, 7 or 3) counts
						// only at the current grade. Example: minimum 3, grade 5, part 2 gives
						// 2*16+70 = 102, plus 30 at grade 4, for 132.
						for(byte j = pCharacter.btGrade ; j > stInfo.btMinimunRank; --j)
						{
							switch(j)
							{
							case 6:	_Exp += 160;	break;
							case 5:
								{
									if( pCharacter.btGrade == j && pCharacter.btGradePart > 0)
										_Exp += pCharacter.btGradePart * 16;
									
									_Exp += 70;
								}
								break;
							case 4:
								{
									if( pCharacter.btGrade == j && pCharacter.btGradePart > 0)
										_Exp += pCharacter.btGradePart * 7;
									
									_Exp += 30;
								}
								break;
							case 3:
								{
									if( pCharacter.btGrade == j && pCharacter.btGradePart > 0)
										_Exp += pCharacter.btGradePart * 3;
									
									_Exp += 10;
								}
								break;
							}
						}
						
						// Each character's experience is credited twice: once to the rune index of
						// its own part and once to DEFAULT_RUNE_ITEM_INDEX. The default rune's
						// total is therefore the sum over all contributing characters. For
						// example, characters worth 132 and 270 on different parts leave 402 on
						// the default rune.
						if( _Exp > 0 )
						{
							if(false == _RuneList.ContainsKey(stInfo.iCharacterPart))
								_RuneList.Add(stInfo.iCharacterPart, _Exp);
							else _RuneList[stInfo.iCharacterPart] += _Exp;

							if(false == _RuneList.ContainsKey(CDefine.DEFAULT_RUNE_ITEM_INDEX))
								_RuneList.Add(CDefine.DEFAULT_RUNE_ITEM_INDEX, _Exp);
							else _RuneList[CDefine.DEFAULT_RUNE_ITEM_INDEX] += _Exp;
						}
					}
				}

				// One mail is sent per rune index. That rune index is passed in the title argument
				// and its summed experience as the amount.
				foreach(int _iRuneIndex in _RuneList.Keys)
				{
					pUserInfo.SendMail(0, string.Empty, _iRuneIndex, _RuneList[_iRuneIndex], endDate, (int)CDefine.eText.Mail_Update_Contents_3, 0);
				}
			}

			// The state is saved once, after the compensation mails are queued. This call runs
			// only inside the compensation branch.
			SaveFile(false, false);			
		}
	}
}
