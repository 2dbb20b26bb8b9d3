/*
 * Loads an encrypted XML table of forbidden name entries and PVP nicknames, then answers name
 * checks and random nickname picks from it. LoadFromFile is a Unity coroutine that fills both
 * dictionaries. It must finish (bCompleteLoad true) before CheckForibbdenNames or GetPVPName see
 * any data. Forbidden entries are stored lowercased, so the lowercased search in
 * CheckForibbdenNames matches them regardless of case.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace Table
{
	public class CTableForbiddenNames
	{	
		/// <summary>
		/// Set only at the end of LoadFromFile; once true, later LoadFromFile calls return at once
		/// without reloading.
		/// </summary>
		bool					m_bCompleteLoad = false;
		/// <summary>
		/// Key and value are both the lowercased forbidden entry, so a match hands the entry itself
		/// back through the out parameter.
		/// </summary>
		Dictionary<string, string> m_dtnrData		= new Dictionary<string, string>();

		public bool bCompleteLoad { get { return m_bCompleteLoad; } }
		public Dictionary<string, string> dtnrData { get { return m_dtnrData; } }
		public Dictionary<int, string> dicPVPName { get { return m_dicPVPName; } }

		/// <summary>
		/// Keys run 0..Count-1 without gaps in load order, which lets GetPVPName pick one by random
		/// index.
		/// </summary>
		Dictionary<int, string> m_dicPVPName = new Dictionary<int, string>();

		public int GetPVPNameCount()
		{
			return m_dicPVPName.Count;
		}

		public bool CompleteLoad()
		{

			return m_bCompleteLoad;
		}

		/// <summary>
		/// Returns 2 when any substring of at least two characters of the trimmed, lowercased name
		/// is a stored entry, else 0. For "abc" it tries "ab", "abc", then "bc". Names shorter than
		/// two characters never match.
		/// </summary>
		public int CheckForibbdenNames(string checkName, out string findForibbdenName)
		{
			findForibbdenName = string.Empty;
			string tempCheckName = checkName.Trim().ToLower();

			string checkString = string.Empty;
			for(int i = 0; i < tempCheckName.Length - 1; ++i)
			{	// 한도막씩 금지어에 포함되는지 검색
				checkString = tempCheckName[i].ToString();
				for(int j = i; j < tempCheckName.Length - 1; ++j)
				{	// (ex) 이순, 이순신, 순신
					checkString += tempCheckName[j + 1];

					if(m_dtnrData.TryGetValue(checkString, out findForibbdenName))
						return 2;
				}

				checkString = string.Empty;
			}

			return 0;
		}

		public string GetPVPName()
		{
			// Integer Random.Range excludes the upper bound, so the index is 0..Count-1 and hits a
			// key. With no nicknames it is Range(0,0), the lookup fails and an empty string is
			// returned.
			int nNickNameIndex = UnityEngine.Random.Range( 0, m_dicPVPName.Count );
			if(m_dicPVPName.ContainsKey(nNickNameIndex) == true)
			{
				return m_dicPVPName[nNickNameIndex];
			}

			return string.Empty;;
		}

		//금지 닉네임 세팅
		public IEnumerator LoadFromFile()
		{
			if(m_bCompleteLoad == true)
			{
				yield break;
			}

			m_dtnrData.Clear();
			m_dicPVPName.Clear();
			string strFile = "ForbiddenNames.xml";
			XElement Xmldoc = null;
			string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "ForbiddenNames" + ".lkt";
			// The decryption key below is built from this name without its extension.
			strFile = Path.GetFileNameWithoutExtension(strFilePath);
			// Android in resource mode 0 and the Windows Store players read the file through WWW;
			// every other platform decrypts straight from the file path.
			if( ( (Application.platform == RuntimePlatform.Android) && ((int)ResourceSwitcher.eResourceMode == 0) ) ||
				Application.platform == RuntimePlatform.WSAPlayerX86 ||
				Application.platform == RuntimePlatform.WSAPlayerX64 ||
				Application.platform == RuntimePlatform.WSAPlayerARM )
			{
				// mobile
				using (WWW wwwUrl = new WWW(strFilePath))
				{
					yield return wwwUrl;
					
					// A request error is only logged; decryption still runs on whatever bytes came
					// back.
					if( wwwUrl.error != null )
						CDefine.DebugLog("error : " + wwwUrl.error);
					Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "<resource-key>" + Path.GetFileName(strFile)));
					XmlReader reader = XmlReader.Create(stream);
					Xmldoc = XElement.Load(reader);
				}
			}
			else
			{
				// pc
				Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "<resource-key>" + Path.GetFileName(strFile)));
				XmlReader reader = XmlReader.Create(stream);
				Xmldoc = XElement.Load(reader);
			}//else End

			IEnumerable<XElement> Xmllist = Xmldoc.Elements();			
			foreach(XElement k in Xmllist )
			{		
				switch(k.Name.ToString())
				{
				case "data":
					IEnumerable<XElement> Elements = k.Elements();
					foreach(XElement node in Elements)
					{
						IEnumerable<XAttribute> attributes = node.Attributes();
						foreach(XAttribute Attribute in attributes )
						{			
							#region Atte
							// Empty attributes are skipped, so they never become entries in either
							// dictionary.
							if(string.IsNullOrEmpty(Attribute.Value))
							{
								continue;
							}

							switch(Attribute.Name.ToString())
							{
							case "teamName": 
								string strValue2 = Attribute.Value.ToString().ToLower();
								// Duplicates are dropped after lowercasing, so "Abc" and "abc"
								// keep one entry.
								if(false == m_dtnrData.ContainsKey(strValue2))
								{
									m_dtnrData.Add(strValue2, strValue2);
								}
								break;	

							default: continue;
							}//end of switch 
							#endregion
						}
					}
					break;

				case "data2":
					IEnumerable<XElement> Elements2 = k.Elements();
					int nIndex2 = 0;
					foreach(XElement node in Elements2)
					{
						IEnumerable<XAttribute> attributes = node.Attributes();
						foreach(XAttribute Attribute in attributes )
						{			
							#region Atte
							if(string.IsNullOrEmpty(Attribute.Value))
							{
								continue;
							}

							switch(Attribute.Name.ToString())
							{
							case "NickName": 
								if(false == m_dicPVPName.ContainsKey(nIndex2))
								{
									m_dicPVPName.Add(nIndex2, Attribute.Value);
									// The index advances only when a nickname is added, so skipped
									// attributes leave no gaps in the keys.
									nIndex2++;
								}
								break;	

							default: continue;
							}//end of switch 
							#endregion
						}
					}
					break;
				}
			}// foreach end of loop

			Xmldoc.RemoveAll();
			Xmldoc = null;

			// Set last, so a load that throws midway leaves the table marked unloaded and the next
			// call clears and reloads.
			m_bCompleteLoad = true;
		}//LoadFromFile
	}//class CTableForbiddenNames END
}//namespace Table	
