/*
 * Saves account and option settings to an encrypted XML file in the app's storage folder and
 * restores them, and also lists and prunes numbered files. SaveAccount gathers values from this
 * class, the option control and the global UI singleton into one XML document and encrypts it to
 * account.lkt. LoadAccount decrypts that file, writes each present attribute back into the same
 * three places, then calls the option control's Set methods. When the file is missing or cannot be
 * decrypted or parsed, LoadAccount calls SaveAccount instead, so the current in-memory values
 * become the stored ones. GetFileList collects matching files ordered by the number in their name,
 * and DeleteFile uses that list to remove files far enough behind m_lFileNumber.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public partial class CFileControl
{
	//------------------------------------------------------------ user account info(UUID)

	//------------------------------------------------------------ - .xml
	//user account info  - Save
	public void SaveAccount()
	{
		// Builds a document shaped as root/login/save, with every setting as an attribute of the
		// single save element, followed by root/event/special with one element per special alarm.
		XmlDocument xmlDoc = new XmlDocument();
		XmlDeclaration xmlDec = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
		xmlDoc.AppendChild(xmlDec);
		XmlElement xmlRoot = xmlDoc.CreateElement("root");

		XmlElement eleTemp;
		XmlElement eleElement;

		// The option control is fetched from the client singleton and cast directly, so this id
		// must resolve to a COptionControl or the cast throws before anything is written.
		COptionControl OPC = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		//------------------------------------------------------	CLogin
		eleTemp = xmlDoc.CreateElement("login");
		eleElement = xmlDoc.CreateElement("save");
		eleElement.SetAttribute("LoginID", m_strUserID);
		// Enums are stored as their byte value in decimal, for example a login type with value 2
		// becomes "2", and LoadAccount casts byte.Parse of that text back to the enum.
		eleElement.SetAttribute("LoginType", ((byte)m_eLoginType).ToString());
		// Booleans from this class and the option control are written with bool.ToString, giving
		// "True" or "False", which LoadAccount reads back with bool.Parse; changing the format
		// here requires changing the matching parse.
		eleElement.SetAttribute("NewAccount", m_bNewAccount.ToString());
		eleElement.SetAttribute("AccountTerm", OPC.bAccountTerm.ToString());
		eleElement.SetAttribute("DefaultLanguage", OPC.bDefaultLanguage.ToString());
		eleElement.SetAttribute("bRefreshHunterRank", OPC.bRefreshHunterRank.ToString());
		eleElement.SetAttribute("bShowAttentionPanel", OPC.bShowAttentionPanel.ToString());
		eleElement.SetAttribute("bCloudAutoSave", OPC.bCloudAutoSave.ToString());
		eleElement.SetAttribute("bCheckAutoSkill", OPC.bCheckAutoSkill.ToString());
		eleElement.SetAttribute("bGameSpeed", OPC.bGameSpeed.ToString());		

		//------------------------------------------------------	CClient
		// OPTION
		eleElement.SetAttribute("language", ((byte)OPC.eLang).ToString());
		// Unlike the enum fields above, the language code is stored as text and restored as-is.
		eleElement.SetAttribute("language_code", OPC.strLanguageCode.ToString());
		eleElement.SetAttribute("graphic", ((byte)OPC.eGraphic).ToString());
		eleElement.SetAttribute("bgm", ((byte)OPC.eSound).ToString());
		eleElement.SetAttribute("fsx", ((byte)OPC.eFx).ToString());
		eleElement.SetAttribute("event", ((byte)OPC.eAlaram).ToString());
		eleElement.SetAttribute("control", ((byte)OPC.eControl).ToString());
		eleElement.SetAttribute("eVibrate", ((byte)OPC.eVibrate).ToString());
		eleElement.SetAttribute("eSelectVideoAds", ((byte)OPC.eSelectVideoAds).ToString());

		// Global UI flags use a different convention from the option booleans: they are written as
		// "1" or "0" and read back as byte.Parse(value) == 1.
		eleElement.SetAttribute("bOnAlarmGoogle", (CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle == true) ? "1" : "0");                                         // 구글플레이게임서비스 알람
		eleElement.SetAttribute("bOnAlarmAchieve", (CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve == true) ? "1" : "0");                                         // 업적 달성 알람
		eleElement.SetAttribute("bOnAlarmLeaderBoard", (CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard == true) ? "1" : "0");                                 // 리더보드 알람
		eleElement.SetAttribute("bOnAlarmComunity", (CSingleton<CGlobalUI>.Instance.bOnAlarmComunity == true) ? "1" : "0");                                       // 커뮤니티 알람
		eleElement.SetAttribute("bOnAlarmNewCharacter", (CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter == true) ? "1" : "0");                         // 신규 용병 정보 알람
		eleElement.SetAttribute("bOnAlarmNewHunterRank", (CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank == true) ? "1" : "0");                       // 칭호 획득	

		eleElement.SetAttribute("bOnAlarmDungeonDayOfWeek", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek == true) ? "1" : "0");                        // DAY OF WEEK 알람
		eleElement.SetAttribute("bOnAlarmDungeonChallenge", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge == true) ? "1" : "0");                        // 챌린지 던전 알람
		eleElement.SetAttribute("bOnAlarmDungeonBoss", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss == true) ? "1" : "0");                        // 보스 던전 알람
		eleElement.SetAttribute("bOnAlarmDungeonMirror", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror == true) ? "1" : "0");                     // 차원 던전 알람
		eleElement.SetAttribute("bOnAlarmDungeonPVP", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP == true) ? "1" : "0");                     // 투기장 알람
		eleElement.SetAttribute("bOnAlarmDungeonIllusion", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion == true) ? "1" : "0");			// 환영의 동굴 알람
		eleElement.SetAttribute("bOnAlarmDungeonGold", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold == true) ? "1" : "0");                     // 골드 던전 알람
		eleElement.SetAttribute("bOnAlarmDungeonEXP", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP == true) ? "1" : "0");                     // 영웅성 던전 알람
		eleElement.SetAttribute("bOnAlarmDungeonTournament", (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament == true) ? "1" : "0");               // 세계수의 무도회 알람
		eleElement.SetAttribute("bOnAlarmNewTeamBuff", (CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff == true) ? "1" : "0");                                       // 팀 버프 알람

		eleElement.SetAttribute("bFirstLoginGoogle", (CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle == true) ? "1" : "0");                             // PC에서 CLIENT버전 용 이벤트 알람
		// The special alarm key is an int written in decimal and restored with int.Parse.
		eleElement.SetAttribute("iSpecialAlarmKey", CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey.ToString());                                           // 이벤트 ALARM Key

		// The save element is attached to login only after all its attributes are set, and login
		// is attached to the root right after.
		eleTemp.AppendChild(eleElement);
		//------------------------------------------------------
		xmlRoot.AppendChild(eleTemp);
		//------------------------------------------------------	Special Event
		eleTemp = xmlDoc.CreateElement("event");
		// One special element is written per dictionary entry, so an empty dictionary produces an
		// event element with no children.
		foreach(int key in CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Keys)
		{
			eleElement = xmlDoc.CreateElement("special");
			eleElement.SetAttribute("index", key.ToString());
			eleElement.SetAttribute("alarm", CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[key] == true ? "1" : "0");
			eleTemp.AppendChild(eleElement);
		}
		xmlRoot.AppendChild(eleTemp);

		// The root is added after the declaration and after all its children are built, making it
		// the document element that LoadAccount walks.
		xmlDoc.AppendChild(xmlRoot);
		//------------------------------------------------------
		string path = m_strAndroidFilePath + "/account.lkt";
		// The encryption key is a fixed prefix plus the file name only, here "account.lkt", so it
		// does not depend on the folder, and LoadAccount must build the same key to decrypt.
		CEncryptor.EncryptByteToFile(System.Text.Encoding.Default.GetBytes(xmlDoc.OuterXml), path, "calmetro" + Path.GetFileName(path));
		// Clears the in-memory document once its text has been handed to the encryptor.
		xmlDoc.RemoveAll();
		xmlDoc = null;
		//------------------------------------------------------
	}

	public void LoadAccount()
	{
		XmlDocument xmlDoc = new XmlDocument();
		string strFileName = "account.lkt";
		string path = m_strAndroidFilePath + "/" + strFileName;
		string strTemp = string.Empty;

		// On a first run there is no file, so the current in-memory values are saved as the
		// initial file; the Set calls at the end of this method are skipped on this path.
		if(!File.Exists(path))
		{
			SaveAccount();
			return;
		}
		try
		{
			// Path.GetFileName of the bare name returns "account.lkt" unchanged, so the key
			// matches the one SaveAccount derived from the full path.
			Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(path, "calmetro" + Path.GetFileName(strFileName)));
			xmlDoc.Load(stream);
		}
		catch(System.SystemException)
		{
			// XmlException derives from SystemException, so both a failed decrypt and malformed
			// XML land here and overwrite the file with the current in-memory values.
			SaveAccount();
			return;
		}
		//--------------------------

		XmlElement Element = xmlDoc.DocumentElement;
		// Top-level children are dispatched by element name, and unknown names fall to the default
		// case and are ignored.
		XmlNodeList nodelist = Element.ChildNodes;
		XmlAttributeCollection Attr;
		COptionControl OPC = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		//--------------------------
		for(int i = 0; i < nodelist.Count; i++)
		{
			switch(nodelist[i].Name)
			{
				//----------------------------------- CLogin
				case "login":
					XmlNodeList subNodelist = nodelist[i].ChildNodes;
					// Every child of login is read, not just one named save; SaveAccount writes
					// exactly one such child, but if more than one were present, later children
					// would override earlier ones.
					for(int j = 0; j < subNodelist.Count; j++)
					{
						Attr = subNodelist[j].Attributes;

						strTemp = "LoginID";
						// Each attribute is applied only when it is present and non-empty, so a
						// file written before an attribute existed leaves that setting at its
						// current value.
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							m_strUserID = Attr[strTemp].Value.ToString();
						}
						strTemp = "LoginType";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							// The stored byte is cast back to the enum without a range check, so
							// whatever number is in the file becomes the enum value.
							m_eLoginType = (CFileControl.e_LoginType)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "NewAccount";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							// bool.Parse accepts "True" or "False" in any letter case, matching
							// what SaveAccount writes with bool.ToString.
							m_bNewAccount = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "AccountTerm";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bAccountTerm = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "DefaultLanguage";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bDefaultLanguage = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "bRefreshHunterRank";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bRefreshHunterRank = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "bShowAttentionPanel";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bShowAttentionPanel = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "bCloudAutoSave";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bCloudAutoSave = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "bCheckAutoSkill";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bCheckAutoSkill = bool.Parse(Attr[strTemp].Value);
						}
						strTemp = "bGameSpeed";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.bGameSpeed = bool.Parse(Attr[strTemp].Value);
						}
						//----------------------------------- CLIENT OPTION
						strTemp = "language";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							// Language is restored both as an enum here and as a text code just
							// below, mirroring the two attributes SaveAccount writes.
							OPC.eLang = (COptionControl.E_LANG)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "language_code";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.strLanguageCode = Attr[strTemp].Value.ToString();
						}
						strTemp = "graphic";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eGraphic = (COptionControl.E_GRAPHIC)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "bgm";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eSound = (COptionControl.E_SOUND)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "fsx";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eFx = (COptionControl.E_FX)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "event";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eAlaram = (COptionControl.E_ALARM)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "control";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eControl = (COptionControl.E_CONTROL)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "eVibrate";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eVibrate = (COptionControl.E_VIBRATE)byte.Parse(Attr[strTemp].Value);
						}
						strTemp = "eSelectVideoAds";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							OPC.eSelectVideoAds = (COptionControl.e_SelectVideoAds)byte.Parse(Attr[strTemp].Value);
						}

						strTemp = "bOnAlarmGoogle";                                     // 구글플레이게임서비스 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							// Only the text "1" turns the flag on; "0", or any other byte value
							// such as "2", turns it off.
							CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmAchieve";                                    // 업적 달성 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmLeaderBoard";                                // 리더보드 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmComunity";                                   // 커뮤니티 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmComunity = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmNewCharacter";                               // 신규 용병 정보 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmNewHunterRank";                              // 칭호 획득
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank = byte.Parse(Attr[strTemp].Value) == 1;
						}

						strTemp = "bOnAlarmDungeonDayOfWeek";                           // DAY OF WEEK 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonChallenge";                           // 챌린지 던젼 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonBoss";                               // 보스 던전 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonMirror";                           // 차원 던전 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonPVP";                               // 투기장 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonIllusion";							// 환영의 동굴 알람
						if (Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonGold";                               // 골드 던전 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonEXP";                               // 영웅성 던전 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmDungeonTournament";                               // 세계수의 무도회 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "bOnAlarmNewTeamBuff";                               // 팀 버프 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff = byte.Parse(Attr[strTemp].Value) == 1;
						}

						strTemp = "bFirstLoginGoogle";                                    // PC에서 CLIENT버전 용 이벤트 알람
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle = byte.Parse(Attr[strTemp].Value) == 1;
						}
						strTemp = "iSpecialAlarmKey";										// 이벤트 ALARM Key
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							// Restored as int to match the decimal ToString used when saving.
							CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey = int.Parse(Attr[strTemp].Value);
						}
					}
					break;
				//----------------------------------- SPECIAL EVENT
				case "event":
					XmlNodeList eventNodelist = nodelist[i].ChildNodes;
					int _iEvent = 0;
					bool _bAlarm = false;
					for(int k = 0; k < eventNodelist.Count; k++)
					{
						// Each special element contributes one index/alarm pair to the dictionary
						// below.
						Attr = eventNodelist[k].Attributes;
						strTemp = "index";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							_iEvent = int.Parse(Attr[strTemp].Value);
						}
						strTemp = "alarm";
						if(Attr[strTemp] != null && Attr[strTemp].Value != string.Empty)
						{
							_bAlarm = byte.Parse(Attr[strTemp].Value) == 1;
						}

						// Indexes already in the dictionary keep their in-memory value; the file
						// only adds indexes that are not yet known.
						if(!CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(_iEvent))
						{
							CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Add(_iEvent, _bAlarm);
						}
					}
					break;
				default:
					break;
			}
		}
		//--------------------------

		OPC.SetGraphic();
		// SetGraphic just above and these Set calls run only after every node has been read, so
		// they see the values taken from the file rather than the earlier in-memory ones.
		OPC.SetSound();
		OPC.SetFX();
		OPC.SetLang();
		OPC.SetAlarm();

		//--------------------------
		xmlDoc.RemoveAll();
		// Releases the parsed document after all of its values have been copied out.
		xmlDoc = null;
		//--------------------------
	}
	//------------------------------------------------------------

	private List<cFilePath> GetFileList(string strPath, string strFile, string strExtention)
	{
		// Returns the matching files in the folder, each paired with the number embedded in its
		// name, in descending order of that number.
		List<cFilePath> lstFilePath = new List<cFilePath>();
		DirectoryInfo di = new DirectoryInfo(strPath);

		foreach(FileInfo fi in di.GetFiles())
		{
			if(fi == null)
			{
				continue;
			}
			// A file is kept when its name contains both the base name and the extension text and
			// does not contain "bk"; these are substring tests, not prefix or suffix matches.
			if(fi.Name.Contains(strFile) == true && fi.Name.Contains("bk") != true && fi.Name.Contains(strExtention) == true)
			{
				// All non-digit characters are stripped and the remaining digits are read as one
				// number; for example "save12.dat" gives 12, while "save1_2.dat" also gives 12
				// because the separate digit runs are joined.
				string strNumber = Regex.Replace(fi.Name, @"\D", string.Empty);
				int iNumber = int.Parse(strNumber);
				lstFilePath.Add(new cFilePath(iNumber, fi));
			}
		}
		// SortByOrder puts the highest number first, so numbers 3, 7 and 5 come back as 7, 5 and
		// 3.
		lstFilePath.Sort(SortByOrder);
		return lstFilePath;
	}

	/// <summary>
	/// Deletes the numbered files that fall at least ten numbers behind m_lFileNumber; callers can
	/// pass a list they already built, or null to have it built here from the same path, name and
	/// extension.
	/// </summary>
	void DeleteFile(List<cFilePath> lstFilePath, string strPath, string strFile, string strExtention)
	{
		if(lstFilePath == null)
		{
			// Only a null list triggers a fresh scan; an empty list is used as given, and nothing
			// is deleted.
			lstFilePath = GetFileList(strPath, strFile, strExtention);
		}
		//
		for(int i = 0; i < lstFilePath.Count; i++)
		{
			try
			{
				// With m_lFileNumber equal to 25, files numbered 15 and below are deleted and
				// files numbered 16 through 25 are kept.
				if(lstFilePath[i].iNumber + 10 <= m_lFileNumber)
				{
					// The full path is made by plain concatenation, so strPath must already end
					// with a directory separator for the right file to be targeted.
					File.Delete(strPath + lstFilePath[i].pFileInfo.Name);
				}
			}
			catch(System.SystemException)
			{

			}
		}
	}

	/// <summary>
	/// Comparison for List.Sort that orders by iNumber in descending order: a positive result when
	/// b is larger places a after b.
	/// </summary>
	public static int SortByOrder(cFilePath a, cFilePath b)
	{
		return b.iNumber - a.iNumber;
	}
}
