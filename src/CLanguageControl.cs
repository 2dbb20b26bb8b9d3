/*
 * Loads an encrypted XML language table once and serves localized strings for the selected
 * language. It builds a map from language code strings to E_LANG values and, for each language, a
 * map from integer text codes to strings. LoadFromFile reads and decrypts the file, parses it and
 * hands the root element to LoadLanguageTable. SetDefaultLang sets the current language and code
 * and records whether the font group changed, which callers can read with CheckFontSwitch before
 * applying SetLanFont to a UIFont. The lookup methods only read what LoadLanguageTable stored, so
 * until loading has run they return their fallback values.
 */
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;

#region ENUM
#endregion


#region Declaration

/// <summary>
/// <see cref="CLanguageControl"/> 클래스 정의
/// </summary>
#endregion
public class CLanguageControl : CControl
{
    #region Member Variable
    /// <summary>
    /// True when the latest SetDefaultLang call moved to a different font group; false before any
    /// call.
    /// </summary>
    bool m_bSwitch = false;
    /// <summary>
    /// Filled only from the "code" block of the table; when a code string appears twice, the first
    /// entry is kept.
    /// </summary>
    Dictionary<string, COptionControl.E_LANG> m_dicLangCode = new Dictionary<string, COptionControl.E_LANG>();
    /// <summary>
    /// Outer key is the language, inner key is the text code; each language keeps the first block
    /// read for it.
    /// </summary>
    Dictionary<COptionControl.E_LANG, Dictionary<int, string>> m_dicText = new Dictionary<COptionControl.E_LANG, Dictionary<int, string>>();
    /// <summary>
    /// Current language used by GetText and SetLanFont; it starts as Korean while m_strLanguageCode
    /// starts as "en", and SetDefaultLang is what changes both together.
    /// </summary>
    COptionControl.E_LANG m_eLang = COptionControl.E_LANG.LANG_KOR;
    string m_strLanguageCode = "en";
    #endregion
  
    #region Constructor/Destructor
    public CLanguageControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }
    #endregion

    #region Public Function

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        //로드 이미 완료
        if (true == GetLoadFromFileComplete())
            yield break;

        //파일있으면 로드
        TryLoadFromFile();

        // The table sits under the streaming assets path, so on some platforms it has to be
        // fetched as a URL rather than opened as a file.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "language_table.lkt";

        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;
        // Path.GetFileName on the extensionless name returns it unchanged, so the value passed to
        // CEncryptor is a fixed prefix followed by "language_table".
        strFile = "linktown" + Path.GetFileName(strFile);


        // Android in asset-bundle mode and all three Windows Store player targets read the file
        // through WWW; every other case decrypts straight from the file path.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.EResourceMode.ASSETBUNDLE == ResourceSwitcher.eResourceMode) ||
            (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // The coroutine is suspended here until the download finishes, which is why
                // LoadFromFile is an IEnumerator.
                yield return wwwUrl;

                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                MemoryStream strStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, strFile));

                XmlReader xmlReader = XmlReader.Create(strStream);
                Xmldoc = XElement.Load(xmlReader);
            }
        }
        else
        {
            // This branch completes without yielding, so on these platforms the whole load runs
            // within the first step of the coroutine.
            MemoryStream strStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, strFile));
            XmlReader xmlReader = XmlReader.Create(strStream);
            Xmldoc = XElement.Load(xmlReader);
        }

        if (null != Xmldoc)
        {
            // LoadFromFileComplete is reached only after parsing returns, so a parse exception
            // leaves the load unmarked.
            LoadLanguageTable(Xmldoc);
        }

        //로드 완료 했으면 true
        LoadFromFileComplete();
    }



    /// <summary>
    /// Copies the parsed XML into m_dicLangCode and m_dicText: the "code" child gives
    /// code-to-language pairs, and every other child is treated as a language block of code/text
    /// entries.
    /// </summary>
    void LoadLanguageTable(XElement Xmldoc)
    {
        IEnumerable<XElement> elements = Xmldoc.Elements();
        
        foreach(XElement element in elements)
        {
            switch(element.Name.ToString())
            {
                case "code":
                    IEnumerable<XElement> codeElements = element.Elements();
                    foreach(XElement codeElement in codeElements)
                    {
                        string strCode = string.Empty;
                        // A code entry without a "language" attribute maps to English.
                        COptionControl.E_LANG eLang = COptionControl.E_LANG.LANG_ENG;
                        IEnumerable<XAttribute> codeattributes = codeElement.Attributes();
                        foreach(XAttribute attribute in codeattributes)
                        {
                            switch (attribute.Name.ToString())
                            {
                                case "code":
                                    {
                                        strCode = attribute.Value.ToString();
                                        break;
                                    }
                                case "language":
                                    {
                                        // The attribute holds the enum's numeric value; byte.Parse
                                        // throws on non-numeric text or on values above 255.
                                        eLang = (COptionControl.E_LANG)byte.Parse(attribute.Value);
                                        break;
                                    }
                            }
                        }

                        // Duplicate code strings are ignored, and an entry without a "code"
                        // attribute is stored under the empty string.
                        if(false == m_dicLangCode.ContainsKey(strCode))
                        {
                            m_dicLangCode.Add(strCode, eLang);
                        }
                    }
                    break;
                default:
                    {
                        int iTextCode = 0;
                        string strText = string.Empty;
                        COptionControl.E_LANG eLang = COptionControl.E_LANG.LANG_ENG;
                        Dictionary<int, string> dicText = new Dictionary<int, string>();
                        // The element name selects the language, e.g. "kor" gives LANG_KOR; an
                        // unrecognized name keeps the LANG_ENG default set above.
                        switch (element.Name.ToString())
                        {
                            case "eng":
                                {
                                    eLang = COptionControl.E_LANG.LANG_ENG;
                                    break;
                                }
                            case "kor":
                                {
                                    eLang = COptionControl.E_LANG.LANG_KOR;
                                    break;
                                }
                            case "jap":
                                {
                                    eLang = COptionControl.E_LANG.LANG_JAP;
                                    break;
                                }
                            case "chi":
                                {
                                    eLang = COptionControl.E_LANG.LANG_CHI;
                                    break;
                                }
                            case "tha":
                                {
                                    eLang = COptionControl.E_LANG.LANG_THA;
                                    break;
                                }
                            case "fra":
                                {
                                    eLang = COptionControl.E_LANG.LANG_FRA;
                                    break;
                                }
                            case "rus":
                                {
                                    eLang = COptionControl.E_LANG.LANG_RUS;
                                    break;
                                }
                            case "ger":
                                {
                                    eLang = COptionControl.E_LANG.LANG_GER;
                                    break;
                                }
                            case "indo":
                                {
                                    eLang = COptionControl.E_LANG.LANG_IND;
                                    break;
                                }
                            case "tai":
                                {
                                    eLang = COptionControl.E_LANG.LANG_TAI;
                                    break;
                                }
                            case "esp":
                                {
                                    eLang = COptionControl.E_LANG.LANG_ESP;
                                    break;
                                }
                            case "por":
                                {
                                    eLang = COptionControl.E_LANG.LANG_POR;
                                    break;
                                }
                        }
                        IEnumerable<XElement> textElements = element.Elements();
                        foreach (XElement textElement in textElements)
                        {
                            IEnumerable<XAttribute> attributes = textElement.Attributes();
                            foreach (XAttribute attribute in attributes)
                            {
                                switch (attribute.Name.ToString())
                                {
                                    case "code":
                                        // int.Parse throws if the code attribute isn't a valid
                                        // integer, which aborts the whole load.
                                        iTextCode = int.Parse(attribute.Value);
                                        break;
                                    case "text":
                                        strText = attribute.Value.ToString();
                                        break;
                                }
                            }

                            // Within one language, the first text for a given code wins.
                            if (false == dicText.ContainsKey(iTextCode))
                            {
                                dicText.Add(iTextCode, strText);
                            }
                        }

                        // Because unrecognized names default to English, an unknown block placed
                        // before "eng" would take the English slot and the real "eng" block would
                        // then be skipped here.
                        if(false == m_dicText.ContainsKey(eLang))
                        {
                            m_dicText.Add(eLang, dicText);
                        }
                        break;
                    }
            }
        }

        // The strings have already been copied into the dictionaries, so the parsed tree is
        // emptied to release its nodes.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Tests a single UTF-16 char against CJK ideograph ranges, e.g. 0x4E00 gives true and 'A'
    /// (0x41) gives false; characters outside the Basic Multilingual Plane arrive as surrogate
    /// halves and never match.
    /// </summary>
    bool IsHanJa(char c)
    {
        if (0x3400 <= c && c <= 0x4DB5 || // CJK Unified Ideographs Extension A
            0x4E00 <= c && c <= 0x9FFF || // CJK Unified Ideographs
            0xF900 <= c && c <= 0xFAFF || // CJK Compatibility Ideographs
            0x3400 <= c && c <= 0x3DBF ||
            0x4E00 <= c && c <= 0x9FAF)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void Update()
    {
    }

    /// <summary>
    /// The switch flag is set when the language moves to one that SetLanFont gives a different
    /// font. For example, Korean to Japanese sets the flag true, while Chinese to Taiwanese
    /// leaves it false.
    /// </summary>
    public void SetDefaultLang(COptionControl.E_LANG eLang, string strCode)
    {
        // The group of the new language is compared with the old m_eLang, so this has to run
        // before m_eLang is overwritten. English to French gives group 4 to 4 and stays false;
        // Thai to English gives 0 to 4 and sets true.
        if (GetFontGroup(eLang) != GetFontGroup(m_eLang))
            m_bSwitch = true;
        else
            m_bSwitch = false;

        m_eLang = eLang;
        m_strLanguageCode = strCode;
    }

    /// <summary>
    /// Mirrors the branches of SetLanFont, where each group uses one font resource; if those
    /// branches change, this mapping must change with them or CheckFontSwitch will disagree with
    /// the font actually applied.
    /// </summary>
    int GetFontGroup(COptionControl.E_LANG eLang)
    {
        if (eLang == COptionControl.E_LANG.LANG_THA)
            return 0;
        if (eLang == COptionControl.E_LANG.LANG_JAP)
            return 1;
        if (eLang == COptionControl.E_LANG.LANG_CHI || eLang == COptionControl.E_LANG.LANG_TAI)
            return 2;
        if (eLang == COptionControl.E_LANG.LANG_KOR)
            return 3;
        return 4;
    }

    public string GetLanguageCode(COptionControl.E_LANG _eLang)
    {
        // When several codes map to the same language, the one returned depends on dictionary
        // enumeration order; "en" is returned when none match, including before loading.
        foreach (string strKey in m_dicLangCode.Keys)
        {
            if(m_dicLangCode[strKey] == _eLang)
            {
                return strKey;
            }
        }
        return "en";
    }

    public COptionControl.E_LANG GetDefaultLang()
    {
        return m_eLang;
    }

    /// <summary>
    /// GetKorean and GetEnglish ignore the current language and return an empty string when the
    /// language or code is missing.
    /// </summary>
    public string GetKorean(int iCode)
    {
        if (m_dicText.ContainsKey(COptionControl.E_LANG.LANG_KOR) && m_dicText[COptionControl.E_LANG.LANG_KOR].ContainsKey(iCode))
            return m_dicText[COptionControl.E_LANG.LANG_KOR][iCode];
        return string.Empty;
    }
    public string GetEnglish(int iCode)
    {
        if (m_dicText.ContainsKey(COptionControl.E_LANG.LANG_ENG) && m_dicText[COptionControl.E_LANG.LANG_ENG].ContainsKey(iCode))
            return m_dicText[COptionControl.E_LANG.LANG_ENG][iCode];
        return string.Empty;
    }

    /// <summary>
    /// Looks up the code in the current language only; there is no fallback to another language, so
    /// a missing entry yields an empty string.
    /// </summary>
    public string GetText(int iCode)
    {
        if (m_dicText.ContainsKey(m_eLang) && m_dicText[m_eLang].ContainsKey(iCode))
        {
            return m_dicText[m_eLang][iCode];
        }
        return string.Empty;
    }


    /// <summary>
    /// Unknown or not-yet-loaded codes fall back to English.
    /// </summary>
    public COptionControl.E_LANG GetLanguageCode(string strCode)
    {
        if (m_dicLangCode.ContainsKey(strCode))
            return m_dicLangCode[strCode];
        return COptionControl.E_LANG.LANG_ENG;
    }

    public bool CheckFontSwitch()
    {
        return m_bSwitch;
    }

    /// <summary>
    /// Sets the font's replacement to the resource for the current language's group, loading it on
    /// every call; a null font makes this do nothing.
    /// </summary>
    public void SetLanFont(UIFont uiFont)
    {
        if (GetDefaultLang() == COptionControl.E_LANG.LANG_THA)
        {
            if (uiFont != null)
                uiFont.replacement = ResourceSwitcher.Load("font/GarudaBoldDynamic", typeof(UIFont)) as UIFont;
        }
        else if (GetDefaultLang() == COptionControl.E_LANG.LANG_JAP)
        {
            if (uiFont != null)
                uiFont.replacement = ResourceSwitcher.Load("font/SpoqaHanSansJP", typeof(UIFont)) as UIFont;
        }
        else if (GetDefaultLang() == COptionControl.E_LANG.LANG_CHI || GetDefaultLang() == COptionControl.E_LANG.LANG_TAI)
        {
            if (uiFont != null)
                uiFont.replacement = ResourceSwitcher.Load("font/NanumGothicBoldDynamic", typeof(UIFont)) as UIFont;
        }
        else if(GetDefaultLang() == COptionControl.E_LANG.LANG_KOR)
        {
            if (uiFont != null)
                uiFont.replacement = ResourceSwitcher.Load("font/GODOB", typeof(UIFont)) as UIFont;
        }
        else
        {
            if (uiFont != null)
                uiFont.replacement = ResourceSwitcher.Load("font/NotoSansBold", typeof(UIFont)) as UIFont;
        }
    }

    /// <summary>
    /// Returns the code string last passed to SetDefaultLang, or "en" before any call.
    /// </summary>
    public string GetLanguageString()
    {
        return m_strLanguageCode;
    }
    #endregion

}
