/*
 * Loads the grade-up cost table from an encrypted XML file in streaming assets and answers price
 * lookups by grade. The LoadFromFile coroutine skips work if already complete. Otherwise it
 * decrypts the file with a key built from a fixed prefix and the file name, parses the XML, fills
 * m_dicCoreMix through LoadItemTable and marks loading complete. stCoreMix keeps each value stored
 * with a constant offset added, and its properties remove the offset on read. GetGradePrice
 * answers 0 for grades the table lacks.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class CGachaControl : CControl
{
	/// <summary>
	/// Fields start at the offset itself, so an unset property reads as 0. The byte cast keeps the
	/// low 8 bits, so adding then subtracting the offset round-trips every byte value.
	/// </summary>
	public class stCoreMix
	{
		private byte m_btGrade = CDefine.ANTI_CHEAT_BT;

		private float m_fPercent = CDefine.ANTI_CHEAT_F;

		private int m_iPrice = CDefine.ANTI_CHEAT_I;

		public byte btGrade
		{
			get
			{
				return (byte)(this.m_btGrade - CDefine.ANTI_CHEAT_BT);
			}
			set
			{
				this.m_btGrade = (byte)(CDefine.ANTI_CHEAT_BT + value);
			}
		}

		/// <summary>
		/// Float addition rounds, so a value read back can differ slightly from the one stored.
		/// </summary>
		public float fPercent
		{
			get
			{
				return this.m_fPercent - CDefine.ANTI_CHEAT_F;
			}
			set
			{
				this.m_fPercent = CDefine.ANTI_CHEAT_F + value;
			}
		}

		public int iPrice
		{
			get
			{
				return this.m_iPrice - CDefine.ANTI_CHEAT_I;
			}
			set
			{
				this.m_iPrice = CDefine.ANTI_CHEAT_I + value;
			}
		}
	}

	/// <summary>
	/// Keyed by grade; when rows repeat a grade, the first row loaded is kept.
	/// </summary>
	private Dictionary<byte, CGachaControl.stCoreMix> m_dicCoreMix = new Dictionary<byte, CGachaControl.stCoreMix>();

	public Dictionary<byte, CGachaControl.stCoreMix> dicCoreMix
	{
		get
		{
			return this.m_dicCoreMix;
		}
		set
		{
			this.m_dicCoreMix = value;
		}
	}

	public CGachaControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Init()
	{
	}

	public override IEnumerator LoadFromFile()
	{
		if (GetLoadFromFileComplete()) {
			yield break;
		}
		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "D2_gacha_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		// Android in RESOURCES mode and the UWP players read the file through WWW, since a
		// streaming-assets path there may not open with plain file APIs. Other platforms decrypt
		// straight from disk.
		if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES)
			|| (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)) {
			using (WWW wwwUrl = new WWW(strFilePath)) {
				yield return wwwUrl;

				// A download error is only logged; the returned bytes still go to decryption.
				if (wwwUrl.error != null) {
					CDefine.DebugLog("error : " + wwwUrl.error);
				}

				// strFile already lacks the extension, so the key is the prefix plus the bare file
				// name.
				Stream oStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "calmetro" + Path.GetFileName(strFile)));
				XmlReader oXmlReader = XmlReader.Create(oStream);
				Xmldoc = XElement.Load(oXmlReader);
			}
		}
		else {
			Stream oStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "calmetro" + Path.GetFileName(strFile)));
			XmlReader oXmlReader = XmlReader.Create(oStream);
			Xmldoc = XElement.Load(oXmlReader);
		}

		if (Xmldoc != null) {
			LoadItemTable(Xmldoc);
		}

		LoadFromFileComplete();
	}

	/// <summary>
	/// Reads only the grade-up group. Within it, each row becomes one stCoreMix, empty attribute
	/// values are skipped, and unrecognised attributes are ignored.
	/// </summary>
	private void LoadItemTable(XElement Xmldoc)
	{
		IEnumerable<XElement> groups = Xmldoc.Elements();
		foreach (XElement xGroup in groups)
		{
			string strGroupName = xGroup.Name.ToString();
			if (strGroupName != null)
			{
				switch (strGroupName)
				{
				case "등급업":
					{
						IEnumerable<XElement> rows = xGroup.Elements();
						foreach (XElement xRow in rows)
						{
							CGachaControl.stCoreMix stCoreMix = new CGachaControl.stCoreMix();
							IEnumerable<XAttribute> attributes = xRow.Attributes();
							foreach (XAttribute xAttr in attributes)
							{
								if (!string.IsNullOrEmpty(xAttr.Value))
								{
									string strAttrName = xAttr.Name.ToString();
									if (strAttrName != null)
									{
										switch (strAttrName)
										{
										case "룬등급":
											// byte.Parse throws above 255. fPercent is parsed with
											// the invariant culture so "0.5" works under any
											// locale, while grade and price use the current
											// culture.
											stCoreMix.btGrade = byte.Parse(xAttr.Value);
											break;
										case "등업시도율":
											stCoreMix.fPercent = float.Parse(xAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
											break;
										case "룬합성비용골드":
											stCoreMix.iPrice = int.Parse(xAttr.Value);
											break;
										}
									}
								}
							}
							// A row without a grade attribute keeps grade 0 and can claim that
							// key.
							if (!this.dicCoreMix.ContainsKey(stCoreMix.btGrade))
							{
								this.dicCoreMix.Add(stCoreMix.btGrade, stCoreMix);
							}
						}
						break;
					}
				}
			}
		}
		// Empties the parsed tree after the table is built; the null assignment only clears the
		// local reference.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	public override void Update()
	{
	}

	/// <summary>
	/// A missing grade and a listed price of 0 both return 0.
	/// </summary>
	public int GetGradePrice(byte btGrade)
	{
		if (this.m_dicCoreMix.ContainsKey(btGrade))
		{
			return this.m_dicCoreMix[btGrade].iPrice;
		}
		return 0;
	}
}
