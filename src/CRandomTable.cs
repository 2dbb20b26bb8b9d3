/*
 * Serves pseudo-random numbers from a fixed table of integers loaded from an encrypted XML file.
 * Init is a coroutine that reads and decrypts the file, using WWW on the listed platforms and the
 * file system otherwise. It parses every attribute of every child element as an int, then marks
 * loading complete. The GetRandom overloads draw a new offset with CreateSeed, add the caller's
 * index, and wrap around the table length. The table has to be loaded before the getters run,
 * because they take a modulo by its count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;

public class CRandomTable
{
    int m_iRandomSeed = 0;

    float m_fUpdateTime = 0.0f;

    bool m_bCompleteLoad = false;

    List<int> m_lstRandom = new List<int>();

    public CRandomTable()
    {
    }

    public IEnumerator Init()
    {
        // Calls after a completed load return at once, so the table is never appended twice.
        if (m_bCompleteLoad)
            yield break;

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "randomTable.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;

        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) ||
            Application.platform == RuntimePlatform.WSAPlayerX86 ||
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;

                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                // The decryption key joins a constant with the file name, without its extension.
                Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes
                                                                                       , "<encryption-key>" + Path.GetFileName(strFile)));
                XmlReader Xmlreader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(Xmlreader);
            }
        }
        else
        {
            //STREAMING_ASSETS_PATH 에 따로 저장해둔 프로젝트용 파일
            Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath
                                                                  , "<encryption-key>" + Path.GetFileName(strFile)));
            XmlReader Xmlreader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(Xmlreader);
        }

        if (Xmldoc != null)
        {
            LoadRandomTable(Xmldoc);
        }

        m_bCompleteLoad = true;
    }

    public void Update()
    {
        // The first poll more than 10 seconds of game time after the last reseed draws a new
        // offset.
        if (m_fUpdateTime + 10.0f < Time.time)
        {
            m_fUpdateTime = Time.time;
            CreateSeed();
        }
    }

    private void LoadRandomTable(XElement Xmldoc)
    {
        IEnumerable<XElement> AllAttribute = Xmldoc.Elements();

        foreach (XElement attribute in AllAttribute)
        {
            IEnumerable<XAttribute> AllAttributeName = attribute.Attributes();

            var aa = from value in AllAttributeName
                     select new
                     {
                         Value = value.Value,
                     };

            foreach (var values in aa)
            {
                // Values are appended in document order, element by element. A value that is not
                // an integer makes int.Parse throw and stops the load.
                m_lstRandom.Add(int.Parse(values.Value));
            }
        }

        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public int GetRandom(int iSelect, int iMin, int iMax)
    {
        if (iMin == iMax)
        {
            return iMin;
        }
		
        // Reseeds on every call, so a value set through SetRandomSeed is replaced here, and the
        // same iSelect generally gives different results across calls.
        CreateSeed();

        int iRandom = 0;
        // Both branches give the same index when the sum is in range; the modulo wraps larger
        // sums. For example, with 10 entries, seed 7 and iSelect 5, the index is 12 % 10 = 2.
        if (m_iRandomSeed + iSelect < m_lstRandom.Count)
        {
            iRandom = m_lstRandom[m_iRandomSeed + iSelect];
        }
        else
        {
            iRandom = m_lstRandom[(m_iRandomSeed + iSelect) % m_lstRandom.Count];
        }

        // For non-negative table values, the result lies in [iMin, iMax). For example, a value of
        // 57 with range 10..20 gives 57 % 10 = 7, so the method returns 17.
        iRandom = iRandom % (iMax - iMin);

        return iRandom + iMin;
    }

    /// <summary>
    /// 지정된 번호의 랜덤을 얻어온다.
    /// </summary>
    /// <param name="iSelect"></param>
    /// <returns></returns>
    public int GetRandomNumber(int iSelect)
    {
        // Ignores the seed: the same iSelect always returns the same table entry, wrapped by the
        // table length.
        return m_lstRandom[iSelect % m_lstRandom.Count];
    }

    public float GetRandom(int iSelect, float fMin, float fMax)
    {
        if (fMin == fMax)
        {
            return fMin;
        }

        CreateSeed();

        float fRandom = 0.0f;
        if (m_iRandomSeed + iSelect < m_lstRandom.Count)
        {
            fRandom = m_lstRandom[m_iRandomSeed + iSelect];
        }
        else
        {
            fRandom = m_lstRandom[(m_iRandomSeed + iSelect) % m_lstRandom.Count];
        }

        // Table values are scaled by 0.01 first. For example, 257 becomes 2.57; with range 1..2,
        // the float remainder 2.57 % 1 = 0.57 gives 1.57.
        fRandom *= 0.01f;

        fRandom = fRandom % (fMax - fMin);

        // Formatting with N2 and parsing back rounds the result to two decimal places.
        return float.Parse((fRandom + fMin).ToString("N2"));
    }

    public int CreateSeed()
    {
        // Stores and returns a new offset drawn from CDefine.randSeed, bounded by 0 and the table
        // length.
        return m_iRandomSeed = CDefine.randSeed.Next(0, m_lstRandom.Count);
    }

    public int GetRandomSeed()
    {
        return m_iRandomSeed;
    }

    /// <summary>
    /// The value set here lasts only until the next GetRandom, CreateSeed or due Update call, each
    /// of which replaces it.
    /// </summary>
    public void SetRandomSeed(int iValue)
    {
        m_iRandomSeed = iValue;
    }

    public bool CompleteLoad()
    {
        return m_bCompleteLoad;
    }
}
