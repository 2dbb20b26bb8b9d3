/*
 * Loads an encrypted XML table of loading-screen texts, text codes and background names once, and
 * returns a random entry from each list on request. LoadFromFile uses the same platform split and
 * decryption call as the language table, then LoadItem appends the values to three separate lists.
 * Each getter draws its own random index, so the results of separate calls are independent of one
 * another.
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
/// <see cref="CLoadingControl"/> 클래스 정의
/// </summary>
#endregion
public class CLoadingControl : CControl
{
    #region Member Variable
    /// <summary>
    /// Filled in document order from "loading_text" attributes; it is never cleared, so each load
    /// appends to it.
    /// </summary>
    List<string> m_lstLoadingText = new List<string>();
    /// <summary>
    /// Filled from "code_loading" attributes independently of m_lstLoadingText, so the two lists
    /// line up by index only if every entry has both attributes.
    /// </summary>
    List<int> m_lstLoadingCode = new List<int>();
    List<string> m_lstLoadingBG = new List<string>();
    #endregion

    #region Constructor/Destructor
    public CLoadingControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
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

        // The value passed to CEncryptor is a fixed prefix followed by "loading_text", built the
        // same way as in the language control.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "loading_text.lkt";

        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;
        strFile = "linktown" + Path.GetFileName(strFile);


        // Android in asset-bundle mode and the Windows Store players fetch the file through WWW
        // and yield; every other case decrypts directly from the path.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.EResourceMode.ASSETBUNDLE == ResourceSwitcher.eResourceMode) ||
            (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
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
            MemoryStream strStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, strFile));
            XmlReader xmlReader = XmlReader.Create(strStream);
            Xmldoc = XElement.Load(xmlReader);
        }

        if (null != Xmldoc)
        {
            // LoadFromFileComplete runs only after LoadItem returns, so a parse exception leaves
            // the load unmarked.
            LoadItem(Xmldoc);
        }

        //로드 완료 했으면 true
        LoadFromFileComplete();
    }



    /// <summary>
    /// Only the "loading" and "bg" children of the root are read; other elements and other
    /// attribute names are skipped.
    /// </summary>
    void LoadItem(XElement Xmldoc)
    {
        foreach(XElement element in Xmldoc.Elements())
        {
            switch(element.Name.ToString())
            {
                case "loading":
                    {
                        foreach (XElement innerElement in element.Elements())
                        {
                            foreach (XAttribute at in innerElement.Attributes())
                            {
                                switch (at.Name.ToString())
                                {
                                    case "loading_text":
                                        m_lstLoadingText.Add(at.Value.ToString());
                                        break;
                                    case "code_loading":
                                        // int.Parse throws on a non-integer value, which stops the
                                        // load partway through.
                                        m_lstLoadingCode.Add(int.Parse(at.Value));
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case "bg":
                    {
                        foreach (XElement innerElement in element.Elements())
                        {
                            foreach (XAttribute at in innerElement.Attributes())
                            {
                                switch (at.Name.ToString())
                                {
                                    case "bg":
                                        m_lstLoadingBG.Add(at.Value.ToString());
                                        break;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        // The values have already been copied into the lists, so the parsed tree is emptied.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {
    }

    public string GetLoadingText()
    {
        int iIdx = 0;
        if(m_lstLoadingText.Count > 0)
            iIdx = Random.Range(0, m_lstLoadingText.Count);
        return m_lstLoadingText[iIdx];
    }

    public int GetLoadingCode()
    {
        int iIdx = 0;
        if (m_lstLoadingCode.Count > 0)
            iIdx = Random.Range(0, m_lstLoadingCode.Count);
        return m_lstLoadingCode[iIdx];
    }

    public string GetLoadingBG()
    {
        int iIdx = 0;
        if (m_lstLoadingBG.Count > 0)
            iIdx = Random.Range(0, m_lstLoadingBG.Count);
        return m_lstLoadingBG[iIdx];
    }
    #endregion

}
