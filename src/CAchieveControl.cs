/*
 * Loads an encrypted XML table of achievement and ranking rows, indexes each row by its number and
 * groups it by type, and later reports reached achievements through CClient. LoadFromFile runs as
 * a coroutine, reads and decrypts the table, and passes the parsed root to LoadAchieveTable, which
 * fills the four dictionaries. Init must have run first, because parsing appends to the per-type
 * lists that Init creates. After loading, Update drives RefreshAchieve, which checks at most one
 * achievement per second against the current user's counters. GetAchieveID and GetRankingID look
 * up IDs in the per-type lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Xml;

/// <summary>
/// One achievement row from the table. Index, character and count are stored shifted by a constant
/// offset, so the raw field values differ from what the properties return; the setters add the
/// offset and the getters remove it.
/// </summary>
public class stAchieve
{
    /// <summary>
    /// Starting each field at the offset makes a new instance read back 0. A row whose attribute
    /// was missing or empty also reads back 0, and GetAchieveID skips rows whose index reads 0.
    /// </summary>
    private int m_iIndex = CDefine.ANTI_CHEAT_I;
    private byte m_btCharacter = CDefine.ANTI_CHEAT_BT;
    private int m_iCount = CDefine.ANTI_CHEAT_I;

    public enum e_Type
    {
        none = 0,
        hunterRank,
        monster,
        hunter,
        box,
        /// <summary>
        /// Init creates lists for none through box only, so a row whose type parses to max or above
        /// has no list, and LoadAchieveTable throws on it.
        /// </summary>
        max
    }

    public string strID;
    public string strID_pay;
    public e_Type eType;

    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        // Stores offset plus value, and the getter subtracts the offset again. In the default
        // unchecked context int addition wraps on overflow and the subtraction undoes it, so any
        // int round-trips; setting 5 stores offset+5 and reads back 5.
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    public byte btCharacter
    {
        get { return (byte)(m_btCharacter - CDefine.ANTI_CHEAT_BT); }
        // Both directions cast to byte, so the sum wraps modulo 256 and subtracting the same
        // offset restores the value. All 256 values round-trip, including 255, which the lookups
        // treat as matching any character.
        set { m_btCharacter = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public int iCount
    {
        get { return m_iCount - CDefine.ANTI_CHEAT_I; }
        set { m_iCount = CDefine.ANTI_CHEAT_I + value; }
    }

}

/// <summary>
/// Ranking row with the same shifted storage and the same parsing as stAchieve, but with its own
/// type enum; only GetRankingID reads these rows.
/// </summary>
public class stRanking
{
    private int m_iIndex = CDefine.ANTI_CHEAT_I;
    private byte m_btCharacter = CDefine.ANTI_CHEAT_BT;
    private int m_iCount = CDefine.ANTI_CHEAT_I;

    public enum e_Type
    {
        none = 0,
        hunterRank,
        teamPower,
        challenge,
        illusion,
        boss,
        max
    }

    public string strID;
    public string strID_pay;
    public e_Type eType;

    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    public byte btCharacter
    {
        get { return (byte)(m_btCharacter - CDefine.ANTI_CHEAT_BT); }
        set { m_btCharacter = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public int iCount
    {
        get { return m_iCount - CDefine.ANTI_CHEAT_I; }
        set { m_iCount = CDefine.ANTI_CHEAT_I + value; }
    }

}

public class CAchieveControl : CControl
{
    /// <summary>
    /// Rows by table number; only the first row parsed with a given number is kept here.
    /// </summary>
    private Dictionary<int, stAchieve> m_dicAchieve = new Dictionary<int, stAchieve>();
    /// <summary>
    /// Every parsed row, including duplicates and rows without a number, grouped by type in table
    /// order; the lookups scan these lists.
    /// </summary>
    private Dictionary<stAchieve.e_Type, List<stAchieve>> m_dicSortTypeAchieve = new Dictionary<stAchieve.e_Type, List<stAchieve>>();

    private Dictionary<int, stRanking> m_dicRanking = new Dictionary<int, stRanking>();
    private Dictionary<stRanking.e_Type, List<stRanking>> m_dicSortTypeRanking = new Dictionary<stRanking.e_Type, List<stRanking>>();

    public CAchieveControl(CControl.EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
       // After this m_dicAchieve is null, so RefreshAchieve and GetAchieve must not run on this
       // instance afterwards.
       ClearAchieveInfo();

       m_dicAchieve = null;
    }

    /// <summary>
    /// Copies the keys first, because removing from a Dictionary while enumerating its Keys throws;
    /// the final Clear empties it regardless.
    /// </summary>
    private void ClearAchieveInfo()
    {
        List<int> lstKey = new List<int>();

        foreach (int key in m_dicAchieve.Keys)
        {
            lstKey.Add(key);
        }

        for (int i = 0; i < lstKey.Count; ++i)
        {
            m_dicAchieve.Remove(lstKey[i]);
        }

        m_dicAchieve.Clear();
        lstKey.Clear();
        lstKey = null;
    }

    /// <summary>
    /// Must run before LoadFromFile. It creates an empty list for every type value below max, and
    /// LoadAchieveTable appends to these lists by indexing, which throws for a missing key. A
    /// second call would throw on the duplicate Add.
    /// </summary>
    public override void Init()
    {
        for (byte i = 0; i < (byte)stAchieve.e_Type.max; ++i)
        {
            m_dicSortTypeAchieve.Add((stAchieve.e_Type)i, new List<stAchieve>());
        }

        for (byte i = 0; i < (byte)stRanking.e_Type.max; ++i)
        {
            m_dicSortTypeRanking.Add((stRanking.e_Type)i, new List<stRanking>());
        }
    }

    public override IEnumerator LoadFromFile()
    {
        // A later start after the table has loaded ends at once, so rows are not parsed twice into
        // the per-type lists.
        if(GetLoadFromFileComplete())
        {
            yield break;
        }

        // Runs before the first yield, so whatever it marks on the base class is set in the same
        // frame the coroutine is started.
        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "D2_achieve_table.lkt";
        // The base name without extension feeds the decryption key; GetFileName on a name that has
        // no directory part returns it unchanged.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;
        // Android in RESOURCES mode and the three Windows Store players read the streaming-assets
        // path through WWW and wait for it with yield. Every other platform decrypts straight from
        // the file system.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX86
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX64
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerARM)
        {
            using (UnityEngine.WWW wwwUrl = new UnityEngine.WWW(strFilePath))
            {
                // Yielding the WWW object suspends the coroutine until the download has finished.
                yield return wwwUrl;

                // An error is only logged; the code then goes on to decrypt the returned bytes.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                // The bytes are decrypted in memory and parsed into a single XElement root, the
                // same way as in the file branch.
                Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "ENCRYPT_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader xmlReader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(xmlReader);
            }
        }
        else
        {
            Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "ENCRYPT_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader xmlReader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(xmlReader);
        }

        if (Xmldoc != null)
        {
            LoadAchieveTable(Xmldoc);
        }
        
        // Reached whether or not any rows were parsed; an exception while decrypting or parsing
        // ends the coroutine before this call.
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's direct children and reads only the two section elements named 목록순서 and 랭킹.
    /// Each child of a section becomes one row, and its attributes fill the row's fields. Any other
    /// element or attribute name is ignored.
    /// </summary>
    private void LoadAchieveTable(XElement Xmldoc)
    {
        IEnumerable<XElement> elements = Xmldoc.Elements();

        foreach (XElement element in elements)
        {
            switch (element.Name.ToString())
            {
                case "목록순서":
                    {
                        IEnumerable<XElement> subElements = element.Elements();
                        foreach (XElement subElement in subElements)
                        {
                            stAchieve stInfo = new stAchieve();

                            IEnumerable<XAttribute> attributes = subElement.Attributes();
                            foreach (XAttribute attribute in attributes)
                            {
                                // An empty attribute leaves the field at its default; for example,
                                // an empty no makes the row read index 0.
                                if (string.IsNullOrEmpty(attribute.Value))
                                {
                                    continue;
                                }

                                switch (attribute.Name.ToString())
                                {
                                    case "no":
                                        // int.Parse and byte.Parse throw on non-numeric or
                                        // out-of-range text (a character of 256 fails), and that
                                        // ends the whole load.
                                        stInfo.iIndex = int.Parse(attribute.Value);
                                        break;
                                    case "ID":
                                        stInfo.strID = attribute.Value;
                                        break;
                                    case "ID_pay":
                                        stInfo.strID_pay = attribute.Value;
                                        break;
                                    case "character":
                                        stInfo.btCharacter = byte.Parse(attribute.Value);
                                        break;
                                    case "type":
                                        // The byte is cast to the enum without a range check. The
                                        // value must be below max so that the list lookup further
                                        // down finds a key.
                                        stInfo.eType = (stAchieve.e_Type)byte.Parse(attribute.Value);
                                        break;
                                    case "count":
                                        stInfo.iCount = int.Parse(attribute.Value);
                                        break;
                                }
                            }

                            // A duplicate number is logged and kept out of the index, so
                            // GetAchieve returns the first row parsed with that number.
                            if (!m_dicAchieve.ContainsKey(stInfo.iIndex))
                            {
                                m_dicAchieve.Add(stInfo.iIndex, stInfo);
                            }
                            else
                            {
                                CDefine.DebugLog("Error sAchieve 중복키:" + stInfo.iIndex);
                            }

                            // Added whatever the duplicate check found, so duplicates and index-0
                            // rows still appear in the type list; the lookups skip only the
                            // index-0 ones.
                            m_dicSortTypeAchieve[stInfo.eType].Add(stInfo);
                        }
                    }
                    break;
                // Parsed exactly like the achievement section, but into the ranking dictionaries
                // and with stRanking's types.
                case "랭킹":
                    {
                        IEnumerable<XElement> subElements = element.Elements();
                        foreach (XElement subElement in subElements)
                        {
                            stRanking stInfo = new stRanking();

                            IEnumerable<XAttribute> attributes = subElement.Attributes();
                            foreach (XAttribute attribute in attributes)
                            {
                                if (string.IsNullOrEmpty(attribute.Value))
                                {
                                    continue;
                                }

                                switch (attribute.Name.ToString())
                                {
                                    case "no":
                                        stInfo.iIndex = int.Parse(attribute.Value);
                                        break;
                                    case "ID":
                                        stInfo.strID = attribute.Value;
                                        break;
                                    case "ID_pay":
                                        stInfo.strID_pay = attribute.Value;
                                        break;
                                    case "character":
                                        stInfo.btCharacter = byte.Parse(attribute.Value);
                                        break;
                                    case "type":
                                        stInfo.eType = (stRanking.e_Type)byte.Parse(attribute.Value);
                                        break;
                                    case "count":
                                        stInfo.iCount = int.Parse(attribute.Value);
                                        break;
                                }
                            }

                            if (!m_dicRanking.ContainsKey(stInfo.iIndex))
                            {
                                m_dicRanking.Add(stInfo.iIndex, stInfo);
                            }
                            else
                            {
                                CDefine.DebugLog("Error sAchieve 중복키:" + stInfo.iIndex);
                            }

                            m_dicSortTypeRanking[stInfo.eType].Add(stInfo);
                        }
                    }
                    break;
            }
        }

        // Removes the parsed nodes once the rows have been copied out of them.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// RefreshAchieve throttles itself, so calling it on every update is enough.
    /// </summary>
    public override void Update()
    {
        RefreshAchieve();
    }

    /// <summary>
    /// An unknown number yields a new empty row instead of null, so callers get index 0, null IDs
    /// and type none.
    /// </summary>
    public stAchieve GetAchieve(int iIndex)
    {
        if( m_dicAchieve.ContainsKey(iIndex))
        {
            return m_dicAchieve[iIndex];
        }

        return new stAchieve();
    }

    /// <summary>
    /// Returns the ID of the first row in table order that has the given type, a character of 255
    /// or equal to btCharacter, and a count exactly equal to iCount. For example, rows (character
    /// 255, count 10) and (character 2, count 10) both match character 2 with count 10, and the
    /// earlier row wins. Returns an empty string when nothing matches.
    /// </summary>
    public string GetAchieveID( stAchieve.e_Type eType, byte btCharacter, int iCount )
    {
        if(m_dicSortTypeAchieve.ContainsKey(eType))
        {
            stAchieve stAchieve;
            for (int i = 0; i < m_dicSortTypeAchieve[eType].Count; ++i)
            {
                stAchieve = m_dicSortTypeAchieve[eType][i];
                // Index 0 marks a row that had no usable number.
                if (stAchieve.iIndex == 0)
                {
                    continue;
                }

                if(stAchieve.btCharacter == 255 || stAchieve.btCharacter == btCharacter)
                {
                    if(stAchieve.iCount == iCount)
                    {
                        return stAchieve.strID;
                    }
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Same matching rules as GetAchieveID, applied to the ranking lists.
    /// </summary>
    public string GetRankingID(stRanking.e_Type eType, byte btCharacter, int iCount)
    {
        if (m_dicSortTypeRanking.ContainsKey(eType))
        {
            stRanking stRanking;
            for (int i = 0; i < m_dicSortTypeRanking[eType].Count; ++i)
            {
                stRanking = m_dicSortTypeRanking[eType][i];
                if (stRanking.iIndex == 0)
                {
                    continue;
                }

                if (stRanking.btCharacter == 255 || stRanking.btCharacter == btCharacter)
                {
                    if (stRanking.iCount == iCount)
                    {
                        return stRanking.strID;
                    }
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Time before which RefreshAchieve does nothing, and the number of achievements it has already
    /// checked. Together they make it check at most one achievement per second, in dictionary
    /// enumeration order.
    /// </summary>
    private float m_fRefreshTime;
    private int m_iRefreshCount;
    /// <summary>
    /// Each check reports 100 percent progress for the achievement's ID once the user's counter for
    /// its type has reached the row's count. For example, a monster row with count 50 is reported
    /// once iKillMonsterCount is 50 or more.
    /// </summary>
    public void RefreshAchieve()
    {
        // Only Google login reports achievements; under other login types the counter never
        // advances.
        if (CSingleton<CFileControl>.Instance.eLoginType != CFileControl.e_LoginType.google)
        {
            return;
        }

        // All entries are done. m_iRefreshCount is never decreased in this class, so each
        // achievement is checked at most once by this method.
        if (m_dicAchieve.Count <= m_iRefreshCount)
        {
            return;
        }

        if (UnityEngine.Time.time < m_fRefreshTime)
        {
            return;
        }

        m_fRefreshTime = UnityEngine.Time.time + 1.0f;
        int iCount = 0;
        // Skips, by position, the entries already checked. With three achievements and
        // m_iRefreshCount at 1, the first key is skipped and the second is checked.
        foreach (int iKey in m_dicAchieve.Keys)
        {
            iCount++;
            if (iCount <= m_iRefreshCount)
            {
                continue;
            }

            // Counted before the checks, so a row that does not qualify yet is still passed over
            // on later calls.
            m_iRefreshCount++;

            if (!m_dicAchieve.ContainsKey(iKey))
            {
                continue;
            }

            stAchieve stInfo = m_dicAchieve[iKey];

            // Types none and max report nothing but still use up their turn.
            switch(stInfo.eType)
            {
                case stAchieve.e_Type.hunterRank:
                    {
                        int iCurrentCount = CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
                        if (stInfo.iCount <= iCurrentCount)
                        {
                            if (!string.IsNullOrEmpty(stInfo.strID))
                            {
                                CSingleton<CClient>.Instance.SocialReportProgress(stInfo.strID, 100.0f);
                            }
                        }
                    }
                    break;
                case stAchieve.e_Type.monster:
                    {
                        int iCurrentCount = CSingleton<CClient>.Instance.pUser.pUserInfo.iKillMonsterCount;
                        if (stInfo.iCount <= iCurrentCount)
                        {
                            if (!string.IsNullOrEmpty(stInfo.strID))
                            {
                                CSingleton<CClient>.Instance.SocialReportProgress(stInfo.strID, 100.0f);
                            }
                        }
                    }
                    break;
                case stAchieve.e_Type.hunter:
                    {
                        // For hunter rows the count is compared with the number of entries in the
                        // user's character list.
                        int iCurrentCount = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count;
                        if (stInfo.iCount <= iCurrentCount)
                        {
                            if (!string.IsNullOrEmpty(stInfo.strID))
                            {
                                CSingleton<CClient>.Instance.SocialReportProgress(stInfo.strID, 100.0f);
                            }
                        }
                    }
                    break;
                case stAchieve.e_Type.box:
                    {
                        int iCurrentCount = CSingleton<CClient>.Instance.pUser.pUserInfo.iKillBoxCount;
                        if (stInfo.iCount <= iCurrentCount)
                        {
                            if (!string.IsNullOrEmpty(stInfo.strID))
                            {
                                CSingleton<CClient>.Instance.SocialReportProgress(stInfo.strID, 100.0f);
                            }
                        }
                    }
                    break;
            }

            // Leaves after one entry, so each call handles at most one achievement.
            break;
        }
    }
}
