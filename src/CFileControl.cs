/*
 * Manages where save files live on an Android device and moves save data to and from a cloud slot
 * service. The constructor pulls digits out of persistentDataPath, tests a directory by writing a
 * marker XML file there, and copies .lkt saves between the internal /data/user tree and the
 * external /storage/emulated tree when the target has none. Cloud work takes two steps:
 * LoadFromCloud or SaveToCloud sets m_eFileMenu and asks AndroidManager for a network check, then
 * NetworkStateCheckOK issues the slot load or save. Results come back through OnStateLoaded,
 * OnStateConflict and OnStateSaved, which branch on m_eCloudLoadType (set before the load is
 * requested) and may chain further loads or saves. Cloud blobs are parsed as plain XML first and
 * decrypted on failure, using a key built from "linktown" and a fixed file name.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public partial class CFileControl {

    /// <summary>
    /// Root directory for save files; starts at persistentDataPath and may be replaced by the
    /// constructor's fallback or by CheckFilePath.
    /// </summary>
    private string m_strAndroidFilePath = Application.persistentDataPath;
    /// <summary>
    /// Digits taken from persistentDataPath by the constructor; they fill the user segment of every
    /// /data/user/&lt;n&gt; and /storage/emulated/&lt;n&gt; path built here.
    /// </summary>
    private string m_strAndroidUserNumber = string.Empty;

    /// <summary>
    /// Set only by iOSSaveToCloud, and only when it gets a non-empty string.
    /// </summary>
    private string m_strCloud = string.Empty;
    /// <summary>
    /// Substring filter for save file names; CheckPermissionStorage requires both this and
    /// m_strExtention in a name.
    /// </summary>
    private string m_strFile = "link";
    private string m_strExtention = ".lkt";

    /// <summary>
    /// Bytes queued for upload; SaveToCloud sizes it to the incoming data, and SaveToCloud(null)
    /// leaves it as is, so a retry re-sends the same bytes.
    /// </summary>
    private byte[] m_data;

    private e_LoginType m_eLoginType = e_LoginType.guest;

    /// <summary>
    /// When true, each successful cloud save is followed at once by a checkData reload of the slot
    /// to verify it.
    /// </summary>
    private bool m_bSaveToCloud = true;
    private bool m_bAutoSaveToCloud = true;

    /// <summary>
    /// Number of slots read during preShowData; with the value 1 a single successful read finishes
    /// the pass.
    /// </summary>
    public int MAX_CLOUD_SLOT = 1;

    private int m_iCloudSlot = 1;

    private string m_strCloudEmail = string.Empty;

    private string m_strAccountID = string.Empty;

    /// <summary>
    /// One entry per cloud slot read. checkData and transferMigrateData use slot as a list index,
    /// so an entry is updated in place only if entries were appended in slot order; otherwise a new
    /// one is appended.
    /// </summary>
    private List<cCloudData> m_lstCloudData = new List<cCloudData>();

    private e_PreShowDataUI m_ePreShowDataUI = e_PreShowDataUI.load;

    public bool m_bNewAccount = true;

    /// <summary>
    /// Chooses which branch OnStateLoaded runs for the next load result; it must be set before
    /// LoadFromCloud, since the callback reads it.
    /// </summary>
    public enum e_CloudLoadType {
        preShowData,
        loadData,
        checkData,
        checkMigrateData,
        transferMigrateData,
    }

    private string m_strUserID = string.Empty;
    private string m_strUserPW = string.Empty;
    private int m_iAutoCloudTime = 30;

    private e_FileMenu m_eFileMenu;
    /// <summary>
    /// Remembers whether the pending network check should lead to a load or a save, for both
    /// NetworkStateCheckOK and NetworkStateCheckTry.
    /// </summary>
    public enum e_FileMenu
    {
        load,
        save,
    }

    private long m_lFileNumber;

    /// <summary>
    /// Set true when a loadData result is empty, and cleared by CheckPermissionStorage before it
    /// reloads locally.
    /// </summary>
    private bool m_bExistSaveData;

    /// <summary>
    /// Compared with the iSaveID attribute of a reloaded cloud save in checkData; a mismatch counts
    /// as a failed verification.
    /// </summary>
    private int m_iSaveID;

    private int m_iOldVersion;
    private int m_iNowVersion;

    /// <summary>
    /// Set to 1 by OnStateSaved before each verification load.
    /// </summary>
    private int m_iCloudLoadCount;
    private e_CloudLoadType m_eCloudLoadType;
    /// <summary>
    /// Counts slots read so far in preShowData; reading continues while it is below MAX_CLOUD_SLOT.
    /// </summary>
    private int m_iCloudSelectSlot;

    /// <summary>
    /// Set true when the preShowData pass ends or when a transfer-migration save completes.
    /// </summary>
    private bool m_bLoadCompleteCloud;

    private bool m_bRecvCloudSlot;

    public bool m_bTerm;

    private int m_iVersionCode;

    private float m_fProcessAutoCloudTime;
    private DateTime m_dtEmptyTime;

    /// <summary>
    /// Finds the Android user number, then checks that m_strAndroidFilePath is writable and copies
    /// saves into the current tree from the other one when the current tree has no saves.
    /// </summary>
    public CFileControl()
    {
        string strPath = Application.persistentDataPath;

        // Collects digits until the first '/' that follows at least one digit. For example
        // "/storage/emulated/0/Android/data/pkg/files" gives "0", and "/data/user/10/pkg/files"
        // gives "10", because the '/' after the digits stops the loop.
        for (int i = 0; i < strPath.Length; ++i)
        {
            if (!string.IsNullOrEmpty(m_strAndroidUserNumber) &&
                strPath[i] == '/')
            {
                break;
            }

            if (strPath[i] == '1' || strPath[i] == '2' || strPath[i] == '3' ||
                strPath[i] == '4' || strPath[i] == '5' || strPath[i] == '6' ||
                strPath[i] == '7' || strPath[i] == '8' || strPath[i] == '9' ||
                strPath[i] == '0')
            {
                m_strAndroidUserNumber += strPath[i];
            }
        }

        // Writing the marker file is the writability test: if Save throws, the catch switches to
        // the internal path.
        try
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmldecl);
            doc.AppendChild(doc.CreateElement("linktown"));

            doc.Save(m_strAndroidFilePath + "/linktown.exc");
            // The copy always goes into the tree that persistentDataPath is in, from the other
            // tree, so saves from an earlier storage location are carried over.
            if (m_strAndroidFilePath.Contains("/data/user/"))
            {
                CopySaveFile("/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files",
                    "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files", m_strExtention);
            }
            else
            {
                CopySaveFile("/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files",
                    "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files", m_strExtention);
            }
        }
        catch (Exception ex)
        {
            // Fallback: use the internal /data/user path and copy any saves found under
            // persistentDataPath into it.
            m_strAndroidFilePath = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";
            CopySaveFile(Application.persistentDataPath + "/", m_strAndroidFilePath, m_strExtention);
        }
    }

    public string GetAndroidFilePath()
    {
        return m_strAndroidFilePath;
    }

    /// <summary>
    /// Tries three locations in order, each replacing the path when the one before it fails to take
    /// the marker file: external storage, then persistentDataPath, then the internal /data/user
    /// path. The last one is set without a write test.
    /// </summary>
    public void CheckFilePath()
    {
        m_strAndroidFilePath = "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files";

        try
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmldecl);
            doc.AppendChild(doc.CreateElement("linktown"));

            doc.Save(m_strAndroidFilePath + "/linktown.exc");
        }
        catch (Exception ex)
        {
            m_strAndroidFilePath = Application.persistentDataPath;

            try
            {
                XmlDocument doc = new XmlDocument();
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                doc.AppendChild(xmldecl);
                doc.AppendChild(doc.CreateElement("linktown"));

                doc.Save(m_strAndroidFilePath + "/linktown.exc");
            }
            catch (Exception exx)
            {
                m_strAndroidFilePath = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";
            }
        }
    }

    /// <summary>
    /// Copies files whose names contain strExtention from strPath to strTargetPath, but only when
    /// the target holds none. This means existing saves in the target are never overwritten, and
    /// File.Copy without overwrite cannot hit a name clash.
    /// </summary>
    private void CopySaveFile(string strPath, string strTargetPath, string strExtention)
    {
        int iCount = 0;

        try
        {
            DirectoryInfo di = new DirectoryInfo(strTargetPath);
            if (di.Exists)
            {
                foreach (FileInfo fi in di.GetFiles())
                {
                    if (fi == null)
                        continue;

                    // Contains, not EndsWith, so a name such as "x.lkt.bak" also counts as a save.
                    if (fi.Name.Contains(strExtention))
                    {
                        ++iCount;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // If the target cannot be read, nothing is copied, so saves are not duplicated into a
            // directory whose contents are unknown.
            return;
        }

        if (iCount == 0)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(strPath);
                if (di.Exists)
                {
                    foreach (FileInfo fi in di.GetFiles())
                    {
                        if (fi == null)
                            continue;

                        if (fi.Name.Contains(strExtention))
                        {
                            if (!Directory.Exists(strTargetPath))
                            {
                                // The target is created lazily, only once a matching file exists
                                // to copy.
                                Directory.CreateDirectory(strTargetPath);
                            }

                            // A failure here is swallowed by the empty catch, so files copied
                            // before the failing one remain in place.
                            File.Copy(strPath + "/" + fi.Name, strTargetPath + "/" + fi.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }

    /// <summary>
    /// Recursively copies a directory tree. Files that already exist at the destination are
    /// overwritten, missing destination directories are created, and a missing source does nothing.
    /// </summary>
    public void CopyFolder(string sourceFolder, string destFolder)
    {
        if (!Directory.Exists(sourceFolder))
            return;
        if (!Directory.Exists(destFolder))
        {
            Directory.CreateDirectory(destFolder);
        }
        string[] files = Directory.GetFiles(sourceFolder);
        string[] folders = Directory.GetDirectories(sourceFolder);
        foreach (string file in files)
        {
            string name = Path.GetFileName(file);
            string dest = Path.Combine(destFolder, name);
            File.Copy(file, dest, true);
        }
        foreach (string folder in folders)
        {
            string name = Path.GetFileName(folder);
            string dest = Path.Combine(destFolder, name);
            CopyFolder(folder, dest);
        }
    }

    /// <summary>
    /// Mirrors the internal Assets folder to external storage, then compares the largest "link…lkt"
    /// file in each tree. If the external one is larger, the save is reloaded from disk. Example:
    /// external largest 5120 bytes, internal largest 4096, so m_bExistSaveData is cleared and
    /// LoadFile runs; equal sizes leave state untouched.
    /// </summary>
    public void CheckPermissionStorage()
    {
        CopyFolder("/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files/Assets",
                    "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files/Assets");

        string strPath = "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files";

        // Despite its name, this holds the largest matching file length in bytes, not a time.
        long lLastSaveTime = 0;

        try
        {
            DirectoryInfo di = new DirectoryInfo(strPath);
            if (di.Exists)
            {
                foreach (FileInfo fi in di.GetFiles())
                {
                    if (fi == null)
                        continue;

                    if (fi.Name.Contains(m_strFile) && fi.Name.Contains(m_strExtention) &&
                        lLastSaveTime < fi.Length)
                    {
                        lLastSaveTime = fi.Length;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A directory that cannot be read ends the check without a reload.
            return;
        }

        string strPath2 = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";

        long lLastSaveTime2 = 0;

        try
        {
            DirectoryInfo di = new DirectoryInfo(strPath2);
            if (di.Exists)
            {
                foreach (FileInfo fi in di.GetFiles())
                {
                    if (fi == null)
                        continue;

                    if (fi.Name.Contains(m_strFile) && fi.Name.Contains(m_strExtention) &&
                        lLastSaveTime2 < fi.Length)
                    {
                        lLastSaveTime2 = fi.Length;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Same early exit for the internal tree, so a reload happens only when both
            // directories could be read.
            return;
        }        

        // Strict comparison: only a larger external file triggers the reload.
        if (lLastSaveTime2 < lLastSaveTime)
        {
            m_bExistSaveData = false;
            LoadFile(false, null, null);
        }
    }

    /// <summary>
    /// Only starts a load. It shows the waiting popup and requests a network check tagged "File";
    /// the real slot load is issued by NetworkStateCheckOK, and the outcome lands in OnStateLoaded
    /// under the current m_eCloudLoadType.
    /// </summary>
    private void LoadFromCloud()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLanguageControl.pUI);

        m_eFileMenu = e_FileMenu.load;
        AndroidManager.Instance.requestCheckNetworkState("File");
    }
    /// <summary>
    /// Starts a save the same way. Non-null data replaces m_data; null keeps the previous bytes,
    /// which is how NetworkStateCheckTry retries a save.
    /// </summary>
    private void SaveToCloud(byte[] data)
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLanguageControl.pUI);

        if (data != null)
        {
            // Array.Resize allocates a new array when m_data is null, so the first call needs no
            // separate allocation.
            Array.Resize(ref m_data, data.Length);
            Buffer.BlockCopy(data, 0, m_data, 0, data.Length);
        }

        m_eFileMenu = e_FileMenu.save;
        AndroidManager.Instance.requestCheckNetworkState("File");
    }

    /// <summary>
    /// Queues a save in the same way but stores a string instead of bytes; an empty string keeps
    /// the previous m_strCloud.
    /// </summary>
    private void iOSSaveToCloud(string strCloud)
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(
            pLanguageControl.GetText(10006045), pLanguageControl.pUI);

        if (!string.IsNullOrEmpty(strCloud))
        {
            m_strCloud = strCloud;
        }

        m_eFileMenu = e_FileMenu.save;
        AndroidManager.Instance.requestCheckNetworkState("File");
    }

    /// <summary>
    /// Retries the last request after a failed network check. The save branch passes null so the
    /// buffered m_data is sent again.
    /// </summary>
    public void NetworkStateCheckTry()
    {
        switch (m_eFileMenu)
        {
            case e_FileMenu.load:
                LoadFromCloud();
                break;
            case e_FileMenu.save:
                SaveToCloud(null);
                break;
        }
    }

    /// <summary>
    /// Runs once the network is confirmed and issues the actual cloud call for the pending menu.
    /// The slot comes from the singleton instance's iCloudSlot.
    /// </summary>
    public void NetworkStateCheckOK()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(
            pLanguageControl.GetText(10006045), pLanguageControl.pUI);

        pLanguageControl.pUI.PopupDelayNetworkStateCheckOK();

        switch (m_eFileMenu)
        {
            case e_FileMenu.load:
                AndroidManager.Instance.SetGoogleApiClientLoad(CSingleton<CFileControl>.Instance.iCloudSlot);
                break;
            case e_FileMenu.save:
                // A save needs both an authenticated social user and queued bytes; otherwise the
                // waiting popups are closed and error [102] is shown instead.
                if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() && m_data != null)
                {
                    // Bytes become a string with Encoding.Default; transferMigrateData builds its
                    // upload with Encoding.Default.GetBytes, so that round trip uses the same
                    // encoding.
                    AndroidManager.Instance.SetGoogleApiClientSave(CSingleton<CFileControl>.Instance.iCloudSlot, System.Text.Encoding.Default.GetString(m_data));
                }
                else
                {
                    pLanguageControl.pUI.EH_btn_popup_empty();
                    pLanguageControl.pUI.PopupDelayNetworkStateCheckOKStop();

                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                        pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[102]"),
                        null, "RemovePopupUI", pLanguageControl.pUI);
                }
                break;
        }
    }

    /// <summary>
    /// Handles a finished slot load. It first closes the waiting popups, then interprets the data
    /// according to m_eCloudLoadType.
    /// </summary>
    public void OnStateLoaded(bool success, int slot, byte[] data)
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        pLanguageControl.pUI.EH_btn_popup_empty();
        pLanguageControl.pUI.PopupDelayNetworkStateCheckOKStop();

        switch (m_eCloudLoadType)
        {
            case e_CloudLoadType.preShowData:
                {
                    if (success)
                    {
                        // An empty slot ends the preview pass as complete, with nothing added to
                        // m_lstCloudData.
                        if (data == null ||
                            data.Length == 0)
                        {
                            m_bLoadCompleteCloud = true;

                            CompletePreShowCloudData();
                            return;
                        }
                        XmlDocument doc = new XmlDocument();
                        try
                        {
                            doc.Load(new MemoryStream(data));
                        }
                        catch (Exception ex)
                        {
                            CDefine.DebugLog(ex.Message);

                            try
                            {
                                // The key is "linktown" plus "save1.lkt"; Path.GetFileName leaves
                                // that name unchanged, so every decrypt in this class uses the
                                // same key.
                                string strLoadPath = "save" + 1 + ".lkt";
                                Stream mem = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(strLoadPath)));

                                doc.RemoveAll();
                                doc.Load(mem);
                            }
                            catch (Exception exx)
                            {
                                CDefine.DebugLog(exx.Message);
                                CompletePreShowCloudData();
                                // Data that is neither XML nor decryptable still ends the preview,
                                // so the UI is not left waiting.
                                break;
                            }
                        }

                        try
                        {
                            string strDecode = string.Empty;

                            XmlElement docEle = doc.DocumentElement;

                            XmlElement hero = (XmlElement)docEle["hero"];
                            XmlElement save = (XmlElement)hero["save"];

                            XmlAttributeCollection xaSave = save.Attributes;

                            cCloudData data2 = new cCloudData();

                            data2.iSlot = slot;

                            // Missing or empty dtSaveTime falls back to the current time in the
                            // same twelve-digit yyMMddHHmmss form, so ParseExact always gets a
                            // value; a malformed stored value throws and reaches the catch below.
                            string strDateTime = DateTime.Now.ToString("yyMMddHHmmss");
                            strDecode = "dtSaveTime";
                            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                            {
                                strDateTime = xaSave[strDecode].Value;
                            }
                            data2.dateTime = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);

                            strDecode = "DeviceID";
                            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                            {
                                data2.strUserID = xaSave[strDecode].Value;
                            }

                            m_lstCloudData.Add(data2);

                            // Each successful read advances to the next slot, and another
                            // LoadFromCloud runs until MAX_CLOUD_SLOT slots have been read.
                            m_iCloudSelectSlot++;

                            if (m_iCloudSelectSlot < MAX_CLOUD_SLOT)
                            {
                                m_eCloudLoadType = e_CloudLoadType.preShowData;
                                LoadFromCloud();
                            }
                            else
                            {
                                m_bLoadCompleteCloud = true;

                                CompletePreShowCloudData();
                            }
                        }
                        catch (Exception ex)
                        {
                            CDefine.DebugLog(ex.Message);

                            CompletePreShowCloudData();
                            break;
                        }
                    }
                    else
                    {
                        // Network failure during preview shows error [103] without calling
                        // CompletePreShowCloudData.
                        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                            pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[103]"),
                            null, "RemovePopupUI", pLanguageControl.pUI);

                        Debug.LogWarning("Failed to load from cloud. Network problems?");
                    }
                }
                break;
            case e_CloudLoadType.loadData:
                if (success)
                {
                    // An empty slot on a real load only records the flag and returns; neither
                    // LoadFile nor CompleteCloudLoad runs.
                    if (data == null ||
                        data.Length == 0)
                    {
                        m_bExistSaveData = true;
                        return;
                    }
                    XmlDocument doc = new XmlDocument();

                    try
                    {
                        doc.Load(new MemoryStream(data));
                    }
                    catch (Exception ex)
                    {
                        CDefine.DebugLog(ex.Message);

                        try
                        {
                            string strLoadPath = "save" + 1 + ".lkt";
                            Stream mem = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(strLoadPath)));

                            doc.RemoveAll();
                            doc.Load(mem);
                        }
                        catch (Exception exx)
                        {
                            CDefine.DebugLog(exx.Message);

                            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                                pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[201]"),
                                null, "RemovePopupUI", pLanguageControl.pUI);
                            // Leaving the switch here skips LoadFile, so unreadable cloud data
                            // never replaces the local game state.
                            break;
                        }
                    }

                    // The parsed document is handed to LoadFile, and only then is the load
                    // reported complete.
                    LoadFile(true, null, doc);
                    CompleteCloudLoad();
                }
                else
                {
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                        pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[104]"),
                        null, "RemovePopupUI", pLanguageControl.pUI);

                    Debug.LogWarning("Failed to load from cloud. Network problems?");
                }
                break;
            // Verification after a save: the slot is reloaded, and the upload counts as good only
            // when its iSaveID matches m_iSaveID. Empty data, a parse failure or a mismatch goes
            // to CheckCloudLoadCount.
            case e_CloudLoadType.checkData:
                if (success)
                {
                    if (data != null &&
                        data.Length != 0)
                    {
                        XmlDocument doc = new XmlDocument();

                        try
                        {
                            doc.Load(new MemoryStream(data));
                        }
                        catch (Exception ex)
                        {
                            CDefine.DebugLog(ex.Message);

                            try
                            {
                                string strLoadPath = "save" + 1 + ".lkt";
                                Stream mem = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(strLoadPath)));

                                doc.RemoveAll();
                                doc.Load(mem);
                            }
                            catch (Exception exx)
                            {
                                CDefine.DebugLog(exx.Message);

                                CheckCloudLoadCount();
                            }
                        }

                        try
                        {
                            string strDecode = string.Empty;

                            XmlElement docEle = doc.DocumentElement;

                            XmlElement hero = (XmlElement)docEle["hero"];
                            XmlElement save = (XmlElement)hero["save"];

                            XmlAttributeCollection xaSave = save.Attributes;

                            int iSaveID = 0;
                            strDecode = "iSaveID";
                            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                            {
                                // int.Parse throws on a non-numeric value, which the catch below
                                // treats as a failed verification.
                                iSaveID = int.Parse(xaSave[strDecode].Value);
                            }

                            if (m_iSaveID != iSaveID)
                            {
                                CheckCloudLoadCount();
                                return;
                            }

                            string strDateTime = DateTime.Now.ToString("yyMMddHHmmss");
                            strDecode = "dtSaveTime";
                            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                            {
                                strDateTime = xaSave[strDecode].Value;
                            }

                            // Updates the cached entry for this slot if it exists, otherwise
                            // appends one with the save time and DeviceID.
                            if (slot < m_lstCloudData.Count)
                            {
                                m_lstCloudData[slot].dateTime = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);
                            }
                            else
                            {
                                cCloudData data2 = new cCloudData();

                                data2.iSlot = slot;
                                data2.dateTime = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);

                                strDecode = "DeviceID";
                                if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                                {
                                    data2.strUserID = xaSave[strDecode].Value;
                                }

                                m_lstCloudData.Add(data2);
                            }

                            // Reached only after iSaveID matched and the cache was updated.
                            CompleteCloudSave();
                        }
                        catch (Exception ex)
                        {
                            CDefine.DebugLog(ex.Message);

                            CheckCloudLoadCount();
                            break;
                        }
                    }
                    else
                    {
                        CheckCloudLoadCount();
                    }
                }
                else
                {
                    // Resetting the menu to save lets NetworkStateCheckTry resend the upload
                    // rather than repeat the verification load.
                    m_eFileMenu = e_FileMenu.save;
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                        pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[107]"),
                        null, "RemovePopupUI", pLanguageControl.pUI);

                    Debug.LogWarning("Failed to load from cloud. Network problems?");
                }

                break;
            // Reads bCloudMigrate from mainData/mainValue of the cloud copy. If the cloud is
            // already marked, the local user is marked and saved. If not, the slot is loaded again
            // as transferMigrateData to perform the migration. A failed load repeats this same
            // check.
            case e_CloudLoadType.checkMigrateData:
                {
                    bool bCloudMigrate = false;

                    if (success)
                    {
                        if (data != null &&
                            data.Length != 0)
                        {
                            XmlDocument doc = new XmlDocument();

                            try
                            {
                                doc.Load(new MemoryStream(data));
                            }
                            catch (Exception ex)
                            {
                                CDefine.DebugLog(ex.Message);

                                string strLoadPath = "save" + 1 + ".lkt";
                                Stream mem = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(strLoadPath)));

                                doc.RemoveAll();
                                doc.Load(mem);
                            }

                            string strDecode = string.Empty;

                            XmlElement docEle = doc.DocumentElement;

                            XmlElement mainData = (XmlElement)docEle["mainData"];
                            XmlElement mainValue = (XmlElement)mainData["mainValue"];

                            XmlAttributeCollection xaMainValue = mainValue.Attributes;

                            strDecode = "bCloudMigrate";
                            if (xaMainValue[strDecode] != null && xaMainValue[strDecode].Value != string.Empty)
                            {
                                // Only the value 1 counts as migrated; any other number parses to
                                // false.
                                bCloudMigrate = byte.Parse(xaMainValue[strDecode].Value) == 1 ? true : false;
                            }
                        }

                        if (bCloudMigrate)
                        {
                            CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;

                            SaveFile(false, true);

                            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                                pLanguageControl.GetText(10008590),
                                null, "RemovePopupUI", pLanguageControl.pUI);
                        }
                        else
                        {
                            m_eCloudLoadType = e_CloudLoadType.transferMigrateData;
                            LoadFromCloud();
                        }
                    }
                    else
                    {
                        // The check is retried on failure with no retry limit.
                        m_eCloudLoadType = e_CloudLoadType.checkMigrateData;
                        LoadFromCloud();
                    }
                }
                break;
            // Marks the cloud copy as migrated, saves locally, re-uploads the modified document,
            // then refreshes the cached slot entry from its hero/save data. An empty slot just
            // marks the user and saves locally with the other SaveFile flags.
            case e_CloudLoadType.transferMigrateData:
                if (success)
                {
                    if (data != null &&
                        data.Length != 0)
                    {
                        XmlDocument doc = new XmlDocument();

                        try
                        {
                            doc.Load(new MemoryStream(data));
                        }
                        catch (Exception ex)
                        {
                            CDefine.DebugLog(ex.Message);

                            string strLoadPath = "save" + 1 + ".lkt";
                            Stream mem = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(strLoadPath)));

                            doc.RemoveAll();
                            doc.Load(mem);
                        }

                        XmlElement docEle = doc.DocumentElement;

                        XmlElement mainData = (XmlElement)docEle["mainData"];
                        XmlElement mainValue = (XmlElement)mainData["mainValue"];

                        XmlAttributeCollection xaMainValue = mainValue.Attributes;

                        CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;

                        // The user flag was set true just above, so this always writes "1".
                        mainValue.SetAttribute("bCloudMigrate", CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate == false ? "0" : "1");

                        SaveFile(false, true);
                        // The upload goes through the network check and ends in OnStateSaved,
                        // while the cache update below runs right away.
                        SaveToCloud(System.Text.Encoding.Default.GetBytes(doc.OuterXml));

                        #region Update CloudData
                        string strDecode = string.Empty;

                        XmlElement hero = (XmlElement)docEle["hero"];
                        XmlElement save = (XmlElement)hero["save"];

                        XmlAttributeCollection xaSave = save.Attributes;

                        string strDateTime = DateTime.Now.ToString("yyMMddHHmmss");
                        strDecode = "dtSaveTime";
                        if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                        {
                            strDateTime = xaSave[strDecode].Value;
                        }

                        if (slot < m_lstCloudData.Count)
                        {
                            m_lstCloudData[slot].dateTime = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);
                        }
                        else
                        {
                            cCloudData data2 = new cCloudData();

                            data2.iSlot = slot;
                            data2.dateTime = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);

                            strDecode = "DeviceID";
                            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
                            {
                                data2.strUserID = xaSave[strDecode].Value;
                            }

                            m_lstCloudData.Add(data2);
                        }
                        #endregion
                    }
                    else
                    {
                        CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;

                        SaveFile(true, false);
                    }
                }
                else
                {
                    // A failed load retries the transfer with no retry limit.
                    m_eCloudLoadType = e_CloudLoadType.transferMigrateData;
                    LoadFromCloud();
                }

                break;
        }
    }

    /// <summary>
    /// Resolves a save conflict by dtSaveTime. The newer copy is loaded and returned, and a tie
    /// goes to the server. The local copy is decrypted without a plain-XML fallback; the server
    /// copy is parsed as plain XML first, then decrypted.
    /// </summary>
    public byte[] OnStateConflict(int slot, byte[] local, byte[] server)
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        pLanguageControl.pUI.EH_btn_popup_empty();
        pLanguageControl.pUI.PopupDelayNetworkStateCheckOKStop();

        // A side that is null keeps DateTime's default, whose twelve-digit form is the smallest
        // possible, so the side that is present wins. If both are null the server branch returns
        // null.
        DateTime dtLocal = new DateTime();
        DateTime dtServer = new DateTime();

        if (local != null)
        {
            string strLoadPath = "save" + 1 + ".lkt";
            XmlDocument docLocal = new XmlDocument();

            Stream memory = new MemoryStream(CEncryptor.DecryptByteToByte(local, "linktown" + Path.GetFileName(strLoadPath)));
            docLocal.Load(memory);

            string strDecode = string.Empty;

            XmlElement docEle = docLocal.DocumentElement;

            XmlElement hero = (XmlElement)docEle["hero"];
            XmlElement save = (XmlElement)hero["save"];

            XmlAttributeCollection xaSave = save.Attributes;

            string strDateTime = DateTime.Now.ToString("yyMMddHHmmss");
            strDecode = "dtSaveTime";
            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
            {
                strDateTime = xaSave[strDecode].Value;
            }
            dtLocal = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);
        }

        if (server != null)
        {
            string strLoadPath = "save" + 1 + ".lkt";
            XmlDocument docServer = new XmlDocument();

            try
            {
                docServer.Load(new MemoryStream(server));
            }
            catch (Exception ex)
            {
                CDefine.DebugLog(ex.Message);

                Stream memory = new MemoryStream(CEncryptor.DecryptByteToByte(server, "linktown" + Path.GetFileName(strLoadPath)));
                docServer.RemoveAll();
                docServer.Load(memory);
            }

            string strDecode = string.Empty;

            XmlElement docEle = docServer.DocumentElement;

            XmlElement hero = (XmlElement)docEle["hero"];
            XmlElement save = (XmlElement)hero["save"];

            XmlAttributeCollection xaSave = save.Attributes;

            string strDateTime = DateTime.Now.ToString("yyMMddHHmmss");
            strDecode = "dtSaveTime";
            if (xaSave[strDecode] != null && xaSave[strDecode].Value != string.Empty)
            {
                strDateTime = xaSave[strDecode].Value;
            }
            dtServer = DateTime.ParseExact(strDateTime, "yyMMddHHmmss", null);
        }

        // Both times become numbers from their yyMMddHHmmss strings, so one value earlier in the
        // string format means an earlier save. Equal values pick the server copy.
        if (long.Parse(dtLocal.ToString("yyMMddHHmmss")) <= long.Parse(dtServer.ToString("yyMMddHHmmss")))
        {
            if (server != null)
                LoadFile(true, server, null);
            return server;
        }
        else
        {
            if (local != null)
                LoadFile(true, local, null);
            return local;
        }
    }

    /// <summary>
    /// Handles a finished upload. On failure it shows error [108]. On success it may start a
    /// verification load, and it completes a transfer migration.
    /// </summary>
    public void OnStateSaved(bool success, int slot)
    {
        CLanguageControl pLanguageControl = (CLanguageControl)
            CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        pLanguageControl.pUI.EH_btn_popup_empty();
        pLanguageControl.pUI.PopupDelayNetworkStateCheckOKStop();

        if (!success)
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(
                pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[108]"),
                null, "RemovePopupUI", pLanguageControl.pUI);

            Debug.LogWarning("Failed to save state to the cloud.");
        }
        else
        {
            if (m_bSaveToCloud)
            {
                // NetworkStateCheckOK is called directly, skipping the network re-check, so the
                // slot reload starts at once and its result reaches the checkData branch of
                // OnStateLoaded.
                m_iCloudLoadCount = 1;
                m_eCloudLoadType = e_CloudLoadType.checkData;

                m_eFileMenu = e_FileMenu.load;
                NetworkStateCheckOK();
            }

            // When m_bSaveToCloud is true, the block above has already replaced m_eCloudLoadType
            // with checkData, so this branch runs only when that flag is false.
            if (m_eCloudLoadType == e_CloudLoadType.transferMigrateData)
            {
                m_bLoadCompleteCloud = true;
                CompleteCloudSave();
            }
        }
    }
}
