using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Loads resources, reads the default settings (server addresses, version) and drives the patch
/// steps of CPatchUI. No patch server exists, so every download step finds nothing newer than the
/// local tables and completes.
/// </summary>
public static class ResourceSwitcher
{
    public enum EResourceMode
    {
        RESOURCES = 0,      // tables only inside the package
        ASSETBUNDLE,        // tables checked against the patch list
    }

    public class stUpdateInfo
    {
        public enum e_Type
        {
            xml,
            totalXml,
            patch,
        }
    }

    public class DefaultSetting
    {
        public string name;
        public string url;
        public int port;
    }

    public static EResourceMode eResourceMode = EResourceMode.ASSETBUNDLE;

    public static string LANGUAGE_TABLE_HEAD_TEXT = string.Empty;

    public static bool m_bLoadDefaultSetting = false;
    private static Dictionary<string, DefaultSetting> m_dicDefaultSetting = new Dictionary<string, DefaultSetting>();

    private static string m_strPackageName = string.Empty;
    private static string m_strVersionName = string.Empty;
    private static int m_iVersionCode = 0;

    private static Dictionary<string, Object> m_dicResourceFactory = new Dictionary<string, Object>();

    //patch progress
    public static bool bVersionComplete;
    public static bool bVersionFailed;
    public static bool bXmlComplete;
    public static bool bXmlFailed;
    public static bool bTotalXmlComplete;
    public static bool bTotalXmlFailed;
    public static bool bDownloadComplete;
    public static bool bPatchFailed;
    public static float fChekProgress;
    public static float fChekTotalProgress;
    public static string strChekFileName = string.Empty;
    public static string strProgress = string.Empty;
    public static long m_lDownLoadSize;
    public static long m_lDownLoadTotalSize;

    public static string STREAMING_ASSETS_PATH
    {
        get { return Application.streamingAssetsPath + "/"; }
    }

    /// <summary>
    /// Resets every progress flag, counter and the load cache so a new patch run starts from zero.
    /// The loaded default settings and version values are kept.
    /// </summary>
    public static void Init()
    {
        bVersionComplete = bVersionFailed = false;
        bXmlComplete = bXmlFailed = false;
        bTotalXmlComplete = bTotalXmlFailed = false;
        bDownloadComplete = bPatchFailed = false;
        fChekProgress = fChekTotalProgress = 0f;
        strChekFileName = string.Empty;
        strProgress = string.Empty;
        m_lDownLoadSize = m_lDownLoadTotalSize = 0;
        ClearResourceFactory();
    }

    //--------------------------------------------------------------------------
    // Resources
    //--------------------------------------------------------------------------
    public static Object Load(string strPath)
    {
        return Load(strPath, typeof(Object));
    }

    public static Object Load(string strPath, System.Type type)
    {
        // The cache key pairs the path with the short type name. For example, "UI/Icon" loaded as
        // Sprite gives "UI/Icon|Sprite", so one path loaded as two types keeps two entries.
        string strKey = strPath + "|" + type.Name;
        Object pObject = null;
        // The null test uses Unity's Object equality, so a cached object that was destroyed counts
        // as missing and is loaded again.
        if (m_dicResourceFactory.TryGetValue(strKey, out pObject) && pObject != null)
            return pObject;

        pObject = Resources.Load(strPath, type);
        // Failed loads are not cached, so a missing path goes back to Resources.Load on every
        // call.
        if (pObject != null)
            m_dicResourceFactory[strKey] = pObject;

        return pObject;
    }

    public static void ClearResourceFactory()
    {
        m_dicResourceFactory.Clear();
    }

    //--------------------------------------------------------------------------
    // Default settings : Assets/StreamingAssets/DefaultSetting.xml
    //--------------------------------------------------------------------------
    public static void LoadDefaultSettingXML()
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, a DTD or external entity named in the file is not fetched.
        doc.XmlResolver = null;
        // A missing or malformed file throws here, before the loaded flag is set, so the next
        // getter tries again.
        doc.Load(STREAMING_ASSETS_PATH + "DefaultSetting.xml");

        m_dicDefaultSetting.Clear();
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
                continue;

            switch (element.Name)
            {
                case "Setting":
                    {
                        DefaultSetting setting = new DefaultSetting();
                        setting.name = element.GetAttribute("name");
                        setting.url = element.GetAttribute("url");
                        // A missing or non-numeric port leaves 0, since TryParse writes 0 on
                        // failure.
                        int.TryParse(element.GetAttribute("port"), out setting.port);
                        // A repeated name keeps the last Setting in the file.
                        m_dicDefaultSetting[setting.name] = setting;
                    }
                    break;
                case "Version":
                    {
                        // Values already set through SetCurrentVersionName or
                        // SetCurrentVersionCode win. The file only fills those still empty or 0.
                        if (string.IsNullOrEmpty(m_strVersionName))
                            m_strVersionName = element.GetAttribute("name");
                        if (m_iVersionCode == 0)
                            int.TryParse(element.GetAttribute("code"), out m_iVersionCode);
                    }
                    break;
            }
        }

        m_bLoadDefaultSetting = true;
    }

    public static DefaultSetting GetDefaultSetting(string strName)
    {
        // Loads on first use. An unknown name gives null.
        if (!m_bLoadDefaultSetting)
            LoadDefaultSettingXML();

        DefaultSetting setting = null;
        m_dicDefaultSetting.TryGetValue(strName, out setting);
        return setting;
    }

    //--------------------------------------------------------------------------
    // Version
    //--------------------------------------------------------------------------
    public static void SetPackageName(string strPackageName)
    {
        m_strPackageName = strPackageName;
    }

    public static void SetCurrentVersionName(string strVersionName)
    {
        m_strVersionName = strVersionName;
    }

    public static void SetCurrentVersionCode(int iVersionCode)
    {
        m_iVersionCode = iVersionCode;
    }

    public static string GetCurrentVersionName()
    {
        if (!m_bLoadDefaultSetting)
            LoadDefaultSettingXML();

        return m_strVersionName;
    }

    public static int GetCurrentVersionCode()
    {
        if (!m_bLoadDefaultSetting)
            LoadDefaultSettingXML();

        return m_iVersionCode;
    }

    //--------------------------------------------------------------------------
    // Patch
    //--------------------------------------------------------------------------
    public static IEnumerator DownLoadVersionPathXML()
    {
        strChekFileName = "version";
        fChekProgress = 0f;
        // Yields one frame so the UI can show the step's name at 0 before it completes.
        yield return null;

        // The version list holds no file newer than the local tables.
        fChekProgress = 1f;
        bVersionComplete = true;
    }

    public static IEnumerator DownloadPatch(stUpdateInfo.e_Type eType)
    {
        strChekFileName = eType.ToString();
        fChekProgress = fChekTotalProgress = 0f;
        m_lDownLoadSize = m_lDownLoadTotalSize = 0;
        // One frame at 0 lets the UI show this step before it jumps to 100%.
        yield return null;

        // Nothing newer to download: the local tables stay in use.
        fChekProgress = fChekTotalProgress = 1f;
        strProgress = "100%";

        // Only the flag of this type is set, and no Failed flag is touched.
        switch (eType)
        {
            case stUpdateInfo.e_Type.xml:       bXmlComplete = true;        break;
            case stUpdateInfo.e_Type.totalXml:  bTotalXmlComplete = true;   break;
            case stUpdateInfo.e_Type.patch:     bDownloadComplete = true;   break;
        }
    }
}
