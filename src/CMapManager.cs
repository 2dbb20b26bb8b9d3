/*
 * Loads a map's encrypted XML definition and drives its scripted flow while a game runs.
 * LoadFromFile decrypts the map file and a shared monster table. The private parsers then fill
 * shared dictionaries: conditions by index, actions by index, regen point chains by head index,
 * wave definitions and monster groups. During the intro and playing event states, each Update has
 * UpdateMapCondition test the unprocessed conditions of the current round and sort, run their
 * linked actions, and re-run actions that are still ongoing. NextRound moves m_iRound and m_iSort
 * on, resets per-round tallies and non-kept actions, and on infinity maps re-arms the infinity
 * condition and its wave set. The other members resolve regen targets to positions, keep kill and
 * gather tallies, count which monster models to preload, and swap background shaders.
 */
using System.Text.RegularExpressions;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 맵 매니저
/// </summary>
public class CMapManager : CManager
{
    /// <summary>
    /// Set by FindBackGround; the two shader swap methods return at once while it is still null.
    /// </summary>
    private Renderer[] m_BackGroundRenderers; // 백그라운드 렌더러
    /// <summary>
    /// Filled by Init from CMapControl for the selected map. Its strMapFile names the file that
    /// LoadFromFile opens, and its eType controls round selection, the skipping of spawn actions
    /// and infinity handling.
    /// </summary>
    private stMapInfo m_sMapInfo; // 맵 정보

    /// <summary>
    /// Passes the manager id and update interval straight to CManager; loading happens later, in
    /// Init and then LoadFromFile.
    /// </summary>
    public CMapManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Init()
    {
        // The map control is fetched under CI_START_INIT and cast to CMapControl. It supplies the
        // map info here and the sort for a round below.
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        m_sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        // An iIndex of 0 is treated as a failed lookup of iSelectMap, but it is only logged, and
        // Init carries on with that empty info.
        if (m_sMapInfo.iIndex == 0)
            CDefine.DebugLog("Error iSelectMap: " + CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        // Only challenge and mirror maps start at the player's chosen round; every other map type
        // keeps m_iRound at its initial value of 1.
        if (m_sMapInfo.eType == stMapInfo.e_Type.challenge || m_sMapInfo.eType == stMapInfo.e_Type.mirror)
            m_iRound = CSingleton<CClient>.Instance.pGameMode.iSelectRound;

        // Must come after the round choice, because the sort is looked up for whatever m_iRound
        // now holds.
        m_iSort = pMapControl.GetSortAtRound(m_iRound);
    }

    /// <summary>
    /// 맵 로드
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        // strFile starts as the .xml name but is replaced two lines below, so only the .lkt path
        // decides what is read.
        string strFile = m_sMapInfo.strMapFile + ".xml";
        // The encrypted map file sits under the streaming assets path with the .lkt extension.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + m_sMapInfo.strMapFile + ".lkt";

        // The key suffix is the bare file name. For strMapFile "stage1", strFilePath ends in
        // "stage1.lkt" and strFile becomes "stage1", which Path.GetFileName below leaves
        // unchanged.
        strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        // 안드로이드와 WSA의 경우 WWW로 스트리밍 에셋을 읽음
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            // On Android in RESOURCES mode and on the WSA players, the path is fetched through
            // WWW, so the coroutine yields until the download finishes. The WWW object is disposed
            // when the using block ends.
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;

                // A download error is only logged; decryption still runs on whatever bytes WWW
                // returned.
                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                // The downloaded bytes are decrypted in memory with a key made of a fixed prefix
                // plus the file name, and the XML is parsed from that stream.
                Stream ms = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(ms);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            // On other platforms the file is decrypted straight from disk with the same key rule.
            Stream ms = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(ms);
            Xmldoc = XElement.Load(reader);
        }

        // LoadMapInfo runs here in full mode, so besides conditions, actions and regens it also
        // reads wave and group entries from this same document.
        if (Xmldoc != null)
            LoadMapInfo(Xmldoc);

        // The second file is the monster table, loaded the same way after the map, whatever map is
        // selected.
        strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "monster_table.lkt";

        strFile = Path.GetFileNameWithoutExtension(strFilePath);

        // 안드로이드와 WSA의 경우 WWW로 스트리밍 에셋을 읽음
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;

                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                // This file's key uses a different fixed prefix, again followed by the file name
                // without its extension.
                Stream ms = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "SALT_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(ms);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            Stream ms = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "SALT_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(ms);
            Xmldoc = XElement.Load(reader);
        }

        // Wave and group entries from the monster table go into the same dictionaries as the map's
        // own. A wave index that the map already defined is logged and keeps the map's version.
        if (Xmldoc != null)
            LoadWaveTable(Xmldoc);

        // Completion is reported to CGameMain through AddManagerLoadComplete only after both files
        // are parsed, so the map data is in place before that call.
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    /// <summary>
    /// 맵 로드
    /// </summary>
    public IEnumerator LoadMapInfo(string strMapFile, float fDelay)
    {
        // Reading starts only after fDelay seconds.
        yield return new WaitForSeconds(fDelay);

        // Uses the same file and key rules as LoadFromFile, but the caller picks the map file
        // instead of m_sMapInfo.
        string strFile = strMapFile + ".xml";
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + strMapFile + ".lkt";

        strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        // 안드로이드와 WSA의 경우 WWW로 스트리밍 에셋을 읽음
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;

                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                Stream ms = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(ms);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            Stream ms = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "KEY_PLACEHOLDER" + Path.GetFileName(strFile)));

            XmlReader reader = XmlReader.Create(ms);
            Xmldoc = XElement.Load(reader);
        }

        if (Xmldoc != null)
        {
            // In preload mode only the condition section is parsed, and each condition is handed
            // to CMapControl for its scene list. The action, regen and wave sections are skipped.
            LoadMapInfo(Xmldoc, true);

            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            // Once the scene list is built, the map control's UI starts NextRoundGamePlayScene for
            // the selected round with no delay.
            pMapControl.pUI.StartCoroutine(pMapControl.NextRoundGamePlayScene(0.0f, CSingleton<CClient>.Instance.pGameMode.iSelectRound, true));
        }
    }

    /// <summary>
    /// Empties the four tallies that the Add and Get counter methods below use. LoadMapInfo calls
    /// it so that every parse starts from zero.
    /// </summary>
    public void ClearAllCount()
    {
        m_dicKillCount.Clear();
        m_dicRemoveCount.Clear();
        m_dicGatherCount.Clear();
        m_dicKillPoint.Clear();
    }

    /// <summary>
    /// 맵 정보 로드
    /// </summary>
    private void LoadMapInfo(XElement Xmldoc, bool bPreLoadGamePlayScene = false)
    {
        // All three tables are cleared even in preload mode, where only conditions are filled
        // again. After a preload, actions and regen chains stay empty until a full load runs.
        m_dicMapCondition.Clear();
        m_dicMapAction.Clear();
        m_dicMapRegen.Clear();

        ClearAllCount();

        string strAttrName = string.Empty;
        // Top-level children are dispatched by element name. Only condition, action and regen are
        // handled here; wave and group are read by LoadWaveTable.
        IEnumerable<XElement> elements = Xmldoc.Elements();

        foreach (XElement element in elements)
        {
            switch (element.Name.ToString())
            {
                case "condition":
                    // Each child of the condition section becomes one CMapCondition. The locals
                    // below are reset for each element, so a missing attribute never inherits the
                    // previous element's value.
                    IEnumerable<XElement> conditionElements = element.Elements();

                    foreach (XElement conditionElement in conditionElements)
                    {
                        int iIndex = 0;
                        int iRound = 0;
                        int iSort = 0;
                        string strScene = string.Empty;
                        Vector3 v3StartPosition = Vector3.zero;
                        CMapCondition.e_Condition eCondition = 0;
                        float fTime = 0.0f;
                        List<string> lstTarget = null;
                        List<string> lstRegenIndex = null;
                        string strRegenCenterIndex = string.Empty;
                        int iCount = 0;
                        string strMapPlace = string.Empty;
                        bool bMapArrow = false;
                        int iGatherItem = 0;
                        int iGatherCount = 0;
                        int iActionComplete = 0;
                        string strProgress = string.Empty;
                        int iCodeProgress = 0;

                        IEnumerable<XAttribute> attributes = conditionElement.Attributes();
                        foreach (XAttribute attribute in attributes)
                        {
                            // Attributes with empty values are skipped, which leaves the defaults
                            // above and keeps int.Parse and float.Parse away from empty strings.
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            switch (attribute.Name.ToString())
                            {
                                case "index":
                                    iIndex = int.Parse(attribute.Value);
                                    break;
                                case "round":
                                    iRound = int.Parse(attribute.Value);
                                    break;
                                case "sort":
                                    iSort = int.Parse(attribute.Value);
                                    break;
                                case "Scene":
                                    strScene = attribute.Value.ToString();
                                    break;
                                case "startX":
                                    v3StartPosition.x = float.Parse(attribute.Value);
                                    break;
                                case "startY":
                                    v3StartPosition.y = float.Parse(attribute.Value);
                                    break;
                                case "startZ":
                                    v3StartPosition.z = float.Parse(attribute.Value);
                                    break;
                                case "condition":
                                    // The condition type is parsed as a byte, so a value above 255
                                    // throws instead of producing an enum value.
                                    eCondition = (CMapCondition.e_Condition)byte.Parse(attribute.Value);
                                    break;
                                case "시간":
                                    fTime = float.Parse(attribute.Value);
                                    break;
                                case "마리수":
                                    iCount = int.Parse(attribute.Value);
                                    break;
                                case "위치_리젠포인트":
                                    strMapPlace = attribute.Value.ToString();
                                    break;
                                case "유무":
                                    // Only the byte value 1 turns the arrow flag on; any other
                                    // value leaves it off.
                                    bMapArrow = byte.Parse(attribute.Value) == 1 ? true : false;
                                    break;
                                case "아이템":
                                    iGatherItem = int.Parse(attribute.Value);
                                    break;
                                case "개수":
                                    iGatherCount = int.Parse(attribute.Value);
                                    break;
                                case "액션":
                                    iActionComplete = int.Parse(attribute.Value);
                                    break;
                                case "진행도":
                                    strProgress = attribute.Value.ToString();
                                    break;
                                case "code_progress":
                                    iCodeProgress = int.Parse(attribute.Value);
                                    break;
                                case "center":
                                    strRegenCenterIndex = attribute.Value.ToString();
                                    break;
                            }
                        }

                        // Numbered attributes are read as 대상1, 대상2 and so on, stopping at the
                        // first missing number. With 대상1, 대상2 and 대상4 present, only two targets
                        // are read. lstTarget stays null when 대상1 is absent, and it reaches the
                        // constructors below as null.
                        byte i = 1;
                        strAttrName = "대상" + i;
                        if (conditionElement.Attribute(strAttrName) != null)
                        {
                            lstTarget = new List<string>();

                            while (conditionElement.Attribute(strAttrName) != null)
                            {
                                lstTarget.Add(conditionElement.Attribute(strAttrName).Value);
                                strAttrName = "대상" + (i += 1);
                            }
                        }

                        // Regen indexes follow the same numbering rule: regen1, regen2 and so on,
                        // with lstRegenIndex left null if regen1 is absent.
                        i = 1;
                        strAttrName = "regen" + i;
                        if (conditionElement.Attribute(strAttrName) != null)
                        {
                            lstRegenIndex = new List<string>();

                            while (conditionElement.Attribute(strAttrName) != null)
                            {
                                lstRegenIndex.Add(conditionElement.Attribute(strAttrName).Value);
                                strAttrName = "regen" + (i += 1);
                            }
                        }

                        // The parsed type selects the subclass, and each constructor gets only the
                        // fields its type uses. A type that is not listed leaves pMapCondition
                        // null.
                        CMapCondition pMapCondition = null;

                        switch ((CMapCondition.e_Condition)eCondition)
                        {
                            case CMapCondition.e_Condition.none:
                                pMapCondition = new CMapConNone();
                                break;
                            case CMapCondition.e_Condition.destroy:
                                // Destroy, survival and remove conditions take integer targets, so
                                // the string targets are parsed here. A null lstTarget is passed
                                // on as null, not as an empty list.
                                List<int> lstDestroyTarget = null;

                                if (lstTarget != null)
                                {
                                    lstDestroyTarget = new List<int>();

                                    for (int iTarget = 0; iTarget < lstTarget.Count; iTarget += 1)
                                        lstDestroyTarget.Add(int.Parse(lstTarget[iTarget]));
                                }

                                CMapConDestroy pMapDestory = new CMapConDestroy(lstDestroyTarget, iCount);

                                pMapCondition = pMapDestory;
                                break;
                            case CMapCondition.e_Condition.survival:
                                List<int> lstSurvivalTarget = null;

                                if (lstTarget != null)
                                {
                                    lstSurvivalTarget = new List<int>();

                                    for (int iTarget = 0; iTarget < lstTarget.Count; iTarget += 1)
                                        lstSurvivalTarget.Add(int.Parse(lstTarget[iTarget]));
                                }

                                CMapConSurvival pMapSurvival = new CMapConSurvival(lstSurvivalTarget, iCount);

                                pMapCondition = pMapSurvival;
                                break;
                            case CMapCondition.e_Condition.time:
                                CMapConTime pMapTime = new CMapConTime(fTime);

                                pMapCondition = pMapTime;
                                break;
                            case CMapCondition.e_Condition.place:
                                // Place conditions keep their targets as strings, together with
                                // the regen point name from 위치_리젠포인트 and the arrow flag.
                                CMapConPlace pMapPlace = new CMapConPlace(lstTarget, strMapPlace, bMapArrow);

                                pMapCondition = pMapPlace;
                                break;
                            case CMapCondition.e_Condition.gatherItem:
                                CMapConGatherItem pMapGatherItem = new CMapConGatherItem(iGatherItem, iGatherCount);

                                pMapCondition = pMapGatherItem;
                                break;
                            case CMapCondition.e_Condition.actionComplete:
                                CMapConActionComplete pMapActionComplete = new CMapConActionComplete(iActionComplete);

                                pMapCondition = pMapActionComplete;
                                break;
                            case CMapCondition.e_Condition.remove:
                                List<int> lstRemoveTarget = null;

                                if (lstTarget != null)
                                {
                                    lstRemoveTarget = new List<int>();

                                    for (int iTarget = 0; iTarget < lstTarget.Count; iTarget += 1)
                                        lstRemoveTarget.Add(int.Parse(lstTarget[iTarget]));
                                }

                                CMapConRemove pMapRemove = new CMapConRemove(lstRemoveTarget, iCount);

                                pMapCondition = pMapRemove;
                                break;
                            case CMapCondition.e_Condition.point:
                                // The point condition reuses the 개수 value, which is otherwise the
                                // gather count, as its goal.
                                CMapConPoint pMapPoint = new CMapConPoint(iGatherCount);

                                pMapCondition = pMapPoint;
                                break;
                            case CMapCondition.e_Condition.infinity:
                                CMapConInfinityDestroy pMapInfinityDestory = new CMapConInfinityDestroy();

                                pMapCondition = pMapInfinityDestory;
                                break;
                        }

                        // A repeated index keeps the first condition in the dictionary. The later
                        // object is still filled in below and, in preload mode, still passed to
                        // AddGamePlayScene.
                        if (!m_dicMapCondition.ContainsKey(iIndex))
                            m_dicMapCondition.Add(iIndex, pMapCondition);

                        pMapCondition.iIndex = iIndex;
                        pMapCondition.iRound = iRound;

                        // m_iMaxRound is only ever raised, never lowered here, so it ends as the
                        // highest round named by any condition parsed so far.
                        if (m_iMaxRound < iRound)
                            m_iMaxRound = iRound;

                        pMapCondition.iSort = iSort;
                        pMapCondition.strScene = strScene;
                        pMapCondition.v3StartPosition = v3StartPosition;

                        // The parsed regen indexes are appended to the condition's own list rather
                        // than replacing it, so that list must already exist on the condition.
                        if (lstRegenIndex != null)
                            pMapCondition.lstRegenIndex.AddRange(lstRegenIndex);

                        pMapCondition.strRegenCenterIndex = strRegenCenterIndex;
                        pMapCondition.strProgress = strProgress;
                        pMapCondition.iCodeProgress = iCodeProgress;

                        // action1, action2 and so on name the actions this condition fires when it
                        // is met. The list may stay empty.
                        i = 1;
                        strAttrName = "action" + i;
                        while (conditionElement.Attribute(strAttrName) != null)
                        {
                            pMapCondition.lstPlayAction.Add(int.Parse(conditionElement.Attribute(strAttrName).Value));
                            strAttrName = "action" + (i += 1);
                        }

                        // first_condi entries name conditions that must already be processed
                        // before this one is tested; see FirstCondition. The list stays null when
                        // there are none, which FirstCondition treats as no prerequisite.
                        i = 1;
                        strAttrName = "first_condi" + i;
                        if (conditionElement.Attribute(strAttrName) != null)
                        {
                            pMapCondition.lstFirstCondition = new List<int>();

                            while (conditionElement.Attribute(strAttrName) != null)
                            {
                                pMapCondition.lstFirstCondition.Add(int.Parse(conditionElement.Attribute(strAttrName).Value));
                                strAttrName = "first_condi" + (i += 1);
                            }
                        }

                        // In preload mode each condition is registered with the map control, which
                        // builds its per-round scene list later in ListUpGamePlayScene.
                        if (bPreLoadGamePlayScene)
                        {
                            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
                            pMapControl.AddGamePlayScene(pMapCondition);
                        }
                    }

                    break;
                case "action":
                    // This continue moves the outer loop on to the next top-level element, so in
                    // preload mode the whole action section is skipped.
                    if (bPreLoadGamePlayScene)
                        continue;

                    IEnumerable<XElement> actionElements = element.Elements();

                    foreach (XElement actionElement in actionElements)
                    {
                        // Per-action locals. The list ones start empty rather than null, so every
                        // constructor below receives a list even when no numbered attributes
                        // exist.
                        int iIndex = 0;
                        short iAction = 0;
                        List<int> lstTarget = new List<int>();
                        List<int> lstSkillTarget = new List<int>();
                        List<stMonsterSkill.e_Stats> lstStats = new List<stMonsterSkill.e_Stats>();
                        float fData = 0.0f;
                        List<string> lstPos = new List<string>();
                        List<int> lstItem = new List<int>();
                        float fAcqPercent = 0.0f;
                        stMapRegen.e_RegenType eRegenType = stMapRegen.e_RegenType.reSpawn;
                        float fRegenDelayTime = 0.0f;
                        float fRegenTime = 0.0f;
                        int iInfinityCount = 0;
                        int iInfinityStart = 0;
                        int iInfinityMult = 0;
                        float fInfinityAttack = 0.0f;
                        float fInfinityHP = 0.0f;
                        List<string> lstBGM = new List<string>();
                        bool bKeepRound = false;
                        float fDelay = 0.0f;
                        List<int> lstWaveIndex = new List<int>();
                        string strGroup = string.Empty;
                        CMapAction.e_AndOr eAndOr = CMapAction.e_AndOr.and;

                        IEnumerable<XAttribute> attributes = actionElement.Attributes();

                        foreach (XAttribute attribute in attributes)
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            switch (attribute.Name.ToString())
                            {
                                case "index":
                                    iIndex = int.Parse(attribute.Value);
                                    break;
                                case "keep":
                                    bKeepRound = byte.Parse(attribute.Value) == 1 ? true : false;
                                    break;
                                case "delay":
                                    fDelay = float.Parse(attribute.Value);
                                    break;
                                case "action":
                                    iAction = short.Parse(attribute.Value);
                                    break;
                                case "수치":
                                    fData = float.Parse(attribute.Value);
                                    break;
                                case "획득확률":
                                    fAcqPercent = float.Parse(attribute.Value);
                                    break;
                                case "리젠타입":
                                    eRegenType = (stMapRegen.e_RegenType)byte.Parse(attribute.Value);
                                    break;
                                case "리젠선딜레이":
                                    fRegenDelayTime = float.Parse(attribute.Value);
                                    break;
                                case "리젠시간":
                                    fRegenTime = float.Parse(attribute.Value);
                                    break;
                                case "infinityCount":
                                    iInfinityCount = int.Parse(attribute.Value);
                                    break;
                                case "and_or":
                                    // and_or is read as a byte and decides how lstCheckCondition
                                    // is combined at run time: and needs every listed condition to
                                    // be processed, or needs just one.
                                    eAndOr = (CMapAction.e_AndOr)byte.Parse(attribute.Value);
                                    break;
                                case "infinityStart":
                                    iInfinityStart = int.Parse(attribute.Value);
                                    break;
                                case "infinityMult":
                                    iInfinityMult = int.Parse(attribute.Value);
                                    break;
                                case "infinityAttack":
                                    fInfinityAttack = float.Parse(attribute.Value);
                                    break;
                                case "infinityHP":
                                    fInfinityHP = float.Parse(attribute.Value);
                                    break;
                                case "그룹인덱스":
                                    strGroup = attribute.Value;
                                    break;
                            }
                        }

                        // Each numbered list (대상, 스킬, 스탯, 위치, 아이템, wave, bgm) is read from 1
                        // upward and stops at the first missing number. Values are parsed as int,
                        // as stMonsterSkill.e_Stats from a byte, or kept as strings.
                        byte i = 1;
                        strAttrName = "대상" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstTarget.Add(int.Parse(actionElement.Attribute(strAttrName).Value));
                            strAttrName = "대상" + (i += 1);
                        }

                        i = 1;
                        strAttrName = "스킬" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstSkillTarget.Add(int.Parse(actionElement.Attribute(strAttrName).Value));
                            strAttrName = "스킬" + (i += 1);
                        }

                        i = 1;
                        strAttrName = "스탯" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstStats.Add((stMonsterSkill.e_Stats)byte.Parse(actionElement.Attribute(strAttrName).Value));
                            strAttrName = "스탯" + (i += 1);
                        }

                        i = 1;
                        strAttrName = "위치" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstPos.Add(actionElement.Attribute(strAttrName).Value);
                            strAttrName = "위치" + (i += 1);
                        }

                        i = 1;
                        strAttrName = "아이템" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstItem.Add(int.Parse(actionElement.Attribute(strAttrName).Value));
                            strAttrName = "아이템" + (i += 1);
                        }
                        
                        i = 1;
                        strAttrName = "wave" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstWaveIndex.Add(int.Parse(actionElement.Attribute(strAttrName).Value));
                            strAttrName = "wave" + (i += 1);
                        }
                        
                        i = 1;
                        strAttrName = "bgm" + i;
                        while (actionElement.Attribute(strAttrName) != null)
                        {
                            lstBGM.Add(actionElement.Attribute(strAttrName).Value);
                            strAttrName = "bgm" + (i += 1);
                        }

                        CMapAction pMapAction = null;
                        
                        switch ((CMapAction.e_Action)iAction)
                        {
                            case CMapAction.e_Action.win:
                                CMapActWin pMapActWin = new CMapActWin();

                                pMapAction = pMapActWin;
                                break;
                            case CMapAction.e_Action.lose:
                                CMapActLose pMapActLose = new CMapActLose();

                                pMapAction = pMapActLose;
                                break;
                            case CMapAction.e_Action.createMonster:
                                // On challenge, boss and time maps, spawning actions are dropped
                                // when the user info's monster list for that dungeon is not empty.
                                // The continue jumps to the next action element, so the action is
                                // never registered and its index stays free.
                                if (m_sMapInfo.eType == stMapInfo.e_Type.challenge && CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo.lstMon.Count != 0)
                                    continue;

                                if (m_sMapInfo.eType == stMapInfo.e_Type.boss && CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonBossInfo.lstMon.Count != 0)
                                    continue;

                                // Time maps index the user's time dungeon list by map number minus
                                // one, so usMapNo must be at least 1 and within that list.
                                if (m_sMapInfo.eType == stMapInfo.e_Type.time && CSingleton<CClient>.Instance.pUser.pUserInfo.lstDungeonTimeInfo[m_sMapInfo.usMapNo - 1].lstMon.Count != 0)
                                    continue;

                                CMapActCreateMonster pMapActCreateMonster = new CMapActCreateMonster(lstTarget, lstPos, lstItem, fAcqPercent, eRegenType, fRegenDelayTime, fRegenTime);

                                pMapAction = pMapActCreateMonster;
                                break;
                            case CMapAction.e_Action.destroyMonster:
                                CMapActDestroyMonster pMapActDestoryMonster = new CMapActDestroyMonster(lstTarget);

                                pMapAction = pMapActDestoryMonster;
                                break;
                            case CMapAction.e_Action.waveInvoke:
                                if (m_sMapInfo.eType == stMapInfo.e_Type.challenge && CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo.lstMon.Count != 0)
                                    continue;

                                if (m_sMapInfo.eType == stMapInfo.e_Type.boss && CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonBossInfo.lstMon.Count != 0)
                                    continue;

                                if (m_sMapInfo.eType == stMapInfo.e_Type.time && CSingleton<CClient>.Instance.pUser.pUserInfo.lstDungeonTimeInfo[m_sMapInfo.usMapNo - 1].lstMon.Count != 0)
                                    continue;

                                // The first wave index drives the main action, so lstWaveIndex
                                // must hold at least one entry or this indexing throws.
                                CMapActWaveInvoke pMapActWave = new CMapActWaveInvoke(lstWaveIndex[0]);

                                pMapAction = pMapActWave;
                                // Every further wave gets its own CMapActWaveInvoke, stored under
                                // a fresh key counted down from int.MaxValue, and that key is
                                // added to the main action's m_lstWaveIndex. For wave1=10,
                                // wave2=11 and wave3=12, the main action takes wave 10; waves 11
                                // and 12 land under 2147483646 and 2147483645 if those keys are
                                // free.
                                foreach (int iWaveIndex in lstWaveIndex)
                                {
                                    // Any entry equal to the first wave index is skipped, so
                                    // repeating the first index creates no sub action.
                                    if (lstWaveIndex[0] == iWaveIndex)
                                        continue;

                                    CMapActWaveInvoke pSubMapActWaveInvoke = new CMapActWaveInvoke(iWaveIndex);
                                    CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                                    pMapManager.DecreeWaveRandomIndex();

                                    // AddMapAction refuses keys that are already taken, so the
                                    // counter keeps dropping until a free key is found.
                                    // GetWaveRandomIndex then still returns the key that was used.
                                    while (!pMapManager.AddMapAction(pMapManager.GetWaveRandomIndex(), pSubMapActWaveInvoke))
                                        pMapManager.DecreeWaveRandomIndex();

                                    pMapActWave.m_lstWaveIndex.Add(pMapManager.GetWaveRandomIndex());
                                }
                                break;
                            case CMapAction.e_Action.waveStop:
                                // Wave stops follow the same pattern as wave invokes: the first
                                // index goes to this action, and every other index gets a sub
                                // action under a descending key.
                                CMapActWaveStop pMapActWaveStop = new CMapActWaveStop(lstWaveIndex[0]);

                                pMapAction = pMapActWaveStop;
                                foreach (int iWaveIndex in lstWaveIndex)
                                {
                                    if (lstWaveIndex[0] == iWaveIndex)
                                        continue;

                                    CMapActWaveStop pSubMapActWaveStop = new CMapActWaveStop(iWaveIndex);
                                    CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                                    pMapManager.DecreeWaveRandomIndex();

                                    while (!pMapManager.AddMapAction(pMapManager.GetWaveRandomIndex(), pSubMapActWaveStop))
                                        pMapManager.DecreeWaveRandomIndex();

                                    pMapActWaveStop.m_lstWaveIndex.Add(pMapManager.GetWaveRandomIndex());
                                }
                                break;
                            case CMapAction.e_Action.skillMonster:
                                CMapActSkillMonster pMapActSkillMonster = new CMapActSkillMonster(lstTarget, lstSkillTarget, fRegenDelayTime, fRegenTime);

                                pMapAction = pMapActSkillMonster;
                                break;
                            case CMapAction.e_Action.pvpResult:
                                CMapActPVPResult pMapActPVPResult = new CMapActPVPResult();

                                pMapAction = pMapActPVPResult;
                                break;
                            case CMapAction.e_Action.changeStats:
                                CMapActChangeStats pMapActChangeStats = new CMapActChangeStats(lstTarget, lstStats, fData);

                                pMapAction = pMapActChangeStats;
                                break;
                            case CMapAction.e_Action.nextRound:
                                CMapActNextRound pMapActNextRound = new CMapActNextRound();

                                pMapAction = pMapActNextRound;
                                break;
                            case CMapAction.e_Action.nextPortal:
                                CMapActNextPortal pMapActNextPortal = new CMapActNextPortal(lstPos);

                                pMapAction = pMapActNextPortal;
                                break;
                            case CMapAction.e_Action.bgmOn:
                                CMapActBGMOn pMapActBGMOn = new CMapActBGMOn(lstBGM);

                                pMapAction = pMapActBGMOn;
                                break;
                            case CMapAction.e_Action.bgmOff:
                                CMapActBGMOff pMapActBGMOff = new CMapActBGMOff();

                                pMapAction = pMapActBGMOff;
                                break;
                            case CMapAction.e_Action.infinityWaveInvoke:
                                // Only the first two wave indexes are used, and a missing one
                                // becomes 0. The BGM list and the infinity values go along with
                                // them.
                                CMapActInfinityWaveInvoke pMapActInfinity = new CMapActInfinityWaveInvoke(lstWaveIndex.Count < 1 ? 0 : lstWaveIndex[0], lstWaveIndex.Count < 2 ? 0 : lstWaveIndex[1],
                                    iInfinityCount, iInfinityStart, iInfinityMult, lstBGM, fInfinityAttack, fInfinityHP);

                                pMapAction = pMapActInfinity;
                                break;
                            case CMapAction.e_Action.activeTutorial:
                                // A tutorial action needs at least one 대상 entry, because only
                                // lstTarget[0] is passed.
                                CMapActActiveTutorial pMapActActiveTutorial = new CMapActActiveTutorial(lstTarget[0]);

                                pMapAction = pMapActActiveTutorial;
                                break;
                            case CMapAction.e_Action.createGroup:
                                CMapActCreateGroup pMapActCreateGroup = new CMapActCreateGroup(strGroup);

                                pMapAction = pMapActCreateGroup;
                                break;
                            case CMapAction.e_Action.destroyGroup:
                                CMapActDestroyGroup pMapActDestroyGroup = new CMapActDestroyGroup(strGroup);

                                pMapAction = pMapActDestroyGroup;
                                break;
                            case CMapAction.e_Action.arrowOn:
                                CMapActArrowOn pMapActArrowOn = new CMapActArrowOn(lstPos);

                                pMapAction = pMapActArrowOn;
                                break;
                            case CMapAction.e_Action.arrowOff:
                                CMapActArrowOff pMapActArrowOff = new CMapActArrowOff(lstTarget);

                                pMapAction = pMapActArrowOff;
                                break;
                        }

                        // The action is registered even when pMapAction is null, which happens for
                        // an action type missing from the switch; this is why lookups elsewhere
                        // check for null values. A repeated index is refused, and the later object
                        // is dropped.
                        AddMapAction(iIndex, pMapAction);

                        if (pMapAction != null)
                        {
                            pMapAction.eAndOr = eAndOr;
                            pMapAction.bKeepRound = bKeepRound;
                            pMapAction.fDelayTime = fDelay;

                            // condition1, condition2 and so on fill lstCheckCondition, which
                            // UpdateMapCondition reads only when two or more entries are listed.
                            i = 1;
                            strAttrName = "condition" + i;
                            while (actionElement.Attribute(strAttrName) != null)
                            {
                                pMapAction.lstCheckCondition.Add(int.Parse(actionElement.Attribute(strAttrName).Value));
                                strAttrName = "condition" + (i += 1);
                            }
                        }
                    }

                    break;
                case "regen":
                    // Skipped in preload mode, like the action section.
                    if (bPreLoadGamePlayScene)
                        continue;

                    List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                    IEnumerable<XElement> regenElements = element.Elements();

                    foreach (XElement regenElement in regenElements)
                    {
                        stMapRegen sMapRegen = new stMapRegen();
                        IEnumerable<XAttribute> attributes = regenElement.Attributes();

                        foreach (XAttribute attribute in attributes)
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            switch (attribute.Name.ToString())
                            {
                                case "index":
                                    sMapRegen.strIndex = attribute.Value.ToString();
                                    break;
                                case "child":
                                    sMapRegen.strChild = attribute.Value.ToString();
                                    break;
                                case "이동AI":
                                    sMapRegen.eMoveAI = (stMapRegen.e_MoveAI)byte.Parse(attribute.Value);
                                    break;
                                case "pos_x":
                                    sMapRegen.v3Position.x = float.Parse(attribute.Value);
                                    break;
                                case "pos_z":
                                    sMapRegen.v3Position.z = float.Parse(attribute.Value);
                                    break;
                                case "pos_y":
                                    sMapRegen.v3Position.y = float.Parse(attribute.Value);
                                    break;
                                case "범위":
                                    sMapRegen.fRange = float.Parse(attribute.Value);
                                    break;
                                case "배회범위m":
                                    sMapRegen.fRoamingRange = float.Parse(attribute.Value);
                                    break;
                                case "path_action":
                                    sMapRegen.ePathAction = (stMapRegen.e_PathAction)byte.Parse(attribute.Value);
                                    break;
                                case "p_action_time":
                                    sMapRegen.fPathActionTime = float.Parse(attribute.Value);
                                    break;
                                case "re_target_time":
                                    sMapRegen.fReTargetTime = float.Parse(attribute.Value);
                                    break;
                                case "path이동AI":
                                    sMapRegen.eMoveAIChange = (stMapRegen.e_MoveAI)byte.Parse(attribute.Value);
                                    break;
                                case "re_target":
                                    sMapRegen.strRetargetIndex = attribute.Value.ToString();
                                    break;
                                case "skill_index":
                                    sMapRegen.iSkillIndex = int.Parse(attribute.Value);
                                    break;
                                case "rotation_x":
                                    sMapRegen.v3CreateRotation.x = float.Parse(attribute.Value);
                                    break;
                                case "rotation_y":
                                    sMapRegen.v3CreateRotation.y = float.Parse(attribute.Value);
                                    break;
                                case "rotation_z":
                                    sMapRegen.v3CreateRotation.z = float.Parse(attribute.Value);
                                    break;
                                case "regen_effect":
                                    sMapRegen.strRegenEffect = attribute.Value.ToString();
                                    break;
                            }
                        }

                        // Letters are stripped from the index, and anything left over marks the
                        // point as a wave point. "A" leaves nothing, so bWave stays false; "A12"
                        // leaves "12", so bWave becomes true.
                        string strRegenIndex = Regex.Replace(sMapRegen.strIndex, "[a-zA-Z]", string.Empty, RegexOptions.Singleline);

                        if (!string.IsNullOrEmpty(strRegenIndex))
                            sMapRegen.bWave = true;

                        lstMapRegen.Add(sMapRegen);
                    }

                    // First pass: an entry whose parsed index divided by 1000 is zero or less
                    // (below 1000, or negative), or whose child parses to nonzero, starts its own
                    // chain keyed by its strIndex and leaves the pending list. iRegen advances
                    // only when nothing was removed. Dictionary.Add throws if two such entries
                    // share an index.
                    for (int iRegen = 0; iRegen < lstMapRegen.Count;)
                    {
                        int strTemp = CDefine.ParseIntRemoveW(lstMapRegen[iRegen].strIndex);
                        int strChild = CDefine.ParseIntRemoveW(lstMapRegen[iRegen].strChild);

                        if ((strTemp / 1000 <= 0) || strChild != 0)
                        {
                            List<stMapRegen> lstNewRegen = new List<stMapRegen>();

                            lstNewRegen.Add(lstMapRegen[iRegen]);
                            m_dicMapRegen.Add(lstMapRegen[iRegen].strIndex, lstNewRegen);
                            lstMapRegen.RemoveAt(iRegen);
                        }
                        else
                        {
                            iRegen += 1;
                        }
                    }

                    // Second pass, in document order: each remaining entry with no child joins
                    // every chain whose head names it as child, or whose last entry's parsed index
                    // is exactly one lower with the same bWave. A head parsed as 5 whose child is
                    // "1001" gains 1001; a later entry parsed as 1002 then follows. Entries that
                    // match no chain are not kept.
                    for (int iRegen = 0; iRegen < lstMapRegen.Count; iRegen += 1)
                    {
                        int strChild = CDefine.ParseIntRemoveW(lstMapRegen[iRegen].strChild);
 
                        if (strChild == 0)
                        {
                            foreach (string strKey in m_dicMapRegen.Keys)
                            {
                                bool bNew = false;
                                List<stMapRegen> lstRegen = m_dicMapRegen[strKey];

                                if (lstRegen[0].strChild == lstMapRegen[iRegen].strIndex)
                                    bNew = true;

                                int temp1 = CDefine.ParseIntRemoveW(lstRegen[lstRegen.Count - 1].strIndex);
                                int temp2 = CDefine.ParseIntRemoveW(lstMapRegen[iRegen].strIndex);

                                if (temp1 == (temp2 - 1))
                                {
                                    if (lstRegen[lstRegen.Count - 1].bWave == lstMapRegen[iRegen].bWave)
                                        bNew = true;
                                }

                                if (bNew)
                                    lstRegen.Add(lstMapRegen[iRegen]);
                            }
                        }
                    }

                    break;
            }
        }

        // Preload mode ends by having the map control build its per-round scene list, then storing
        // the selected round's scene name in CDefine.strSceneGamePlay.
        if (bPreLoadGamePlayScene)
        {
            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            pMapControl.ListUpGamePlayScene();

            CDefine.strSceneGamePlay = pMapControl.GetSceneNameAtRound(CSingleton<CClient>.Instance.pGameMode.iSelectRound);
        }
        else
        {
            // Full mode also reads wave and group entries from this same document. The call must
            // come before RemoveAll below empties it.
            LoadWaveTable(Xmldoc);
        }

        // The parsed tree is emptied once it is no longer needed. The caller's reference still
        // points at the now empty element.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Adds the wave and group sections of a document to m_dicWaveInfo and m_dicGroupMonster
    /// without clearing them first. It runs for both the map file and the monster table, so the two
    /// sources merge.
    /// </summary>
    private void LoadWaveTable(XElement Xmldoc)
    {
        string strAttrName = string.Empty;
        IEnumerable<XElement> elements = Xmldoc.Elements();

        foreach (XElement element in elements)
        {
            switch(element.Name.ToString())
            {
                case "wave":
                    IEnumerable<XElement> waveElements = element.Elements();

                    foreach (XElement waveElement in waveElements)
                    {
                        // Both lists are created before parsing, so a wave with no regen_ or mon
                        // attributes still has empty, non-null lists.
                        stWaveInfo sWaveInfo = new stWaveInfo();
                        sWaveInfo.lstRegenPoint = new List<string>();
                        sWaveInfo.lstMonsterIndex = new List<int>();
                        IEnumerable<XAttribute> attributes = waveElement.Attributes();

                        foreach (XAttribute attribute in attributes)
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            switch (attribute.Name.ToString())
                            {
                                case "wave_index":
                                    sWaveInfo.iIndex = int.Parse(attribute.Value);
                                    break;
                                case "random_place":
                                    sWaveInfo.eRandomPlace = (stWaveInfo.e_RandomPlace)byte.Parse(attribute.Value);
                                    break;
                                case "count":
                                    // count is parsed as a byte, so one wave entry holds at most
                                    // 255 monsters.
                                    sWaveInfo.btMonsterCount = byte.Parse(attribute.Value);
                                    break;
                                case "first_delay":
                                    sWaveInfo.fFirstDelay = float.Parse(attribute.Value);
                                    break;
                                case "regen_delay":
                                    sWaveInfo.fRegenDelay = float.Parse(attribute.Value);
                                    break;
                                case "remove_mon":
                                    sWaveInfo.eRemoveMonster = (stWaveInfo.e_RemoveMonster)byte.Parse(attribute.Value);
                                    break;
                                case "wave_count":
                                    sWaveInfo.usWaveCount = ushort.Parse(attribute.Value);
                                    break;
                                case "spin":
                                    sWaveInfo.btSpin = byte.Parse(attribute.Value);
                                    break;
                                case "공격":
                                    sWaveInfo.fAttack = float.Parse(attribute.Value);
                                    break;
                                case "방어":
                                    sWaveInfo.fDeffence = float.Parse(attribute.Value);
                                    break;
                                case "체력":
                                    sWaveInfo.fHP = float.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Wave regen points use the prefix regen_ with an underscore, unlike the
                        // regen prefix in conditions, and stop at the first missing number.
                        byte i = 1;
                        strAttrName = "regen_" + i;
                        while (waveElement.Attribute(strAttrName) != null)
                        {
                            sWaveInfo.lstRegenPoint.Add(waveElement.Attribute(strAttrName).Value);
                            strAttrName = "regen_" + (i += 1);
                        }

                        i = 1;
                        strAttrName = "mon" + i;

                        while (waveElement.Attribute(strAttrName) != null)
                        {
                            sWaveInfo.lstMonsterIndex.Add(int.Parse(waveElement.Attribute(strAttrName).Value));
                            strAttrName = "mon" + (i += 1);
                        }

                        // The first definition of a wave index is kept. Later duplicates,
                        // including those from the monster table, are only logged.
                        if (!m_dicWaveInfo.ContainsKey(sWaveInfo.iIndex))
                        {
                            m_dicWaveInfo.Add(sWaveInfo.iIndex, sWaveInfo);
                        }
                        else
                        {
                            CDefine.DebugLog("m_dicWaveInfo 중복:" + sWaveInfo.iIndex);
                        }
                    }

                    break;
                case "group":
                    IEnumerable<XElement> groupElements = element.Elements();

                    foreach (XElement groupElement in groupElements)
                    {
                        stGroupMonster sGroupMonster = new stGroupMonster();
                        IEnumerable<XAttribute> attributes = groupElement.Attributes();

                        foreach (XAttribute attribute in attributes)
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            switch (attribute.Name.ToString())
                            {
                                case "index":
                                    sGroupMonster.iIndex = int.Parse(attribute.Value);
                                    break;
                                case "group_index":
                                    sGroupMonster.strGroup = attribute.Value;
                                    break;
                                case "name":
                                    sGroupMonster.strName = attribute.Value;
                                    break;
                                case "Detail":
                                    sGroupMonster.strDetail = attribute.Value;
                                    break;
                                case "monster_index":
                                    sGroupMonster.iMonsterIndex = int.Parse(attribute.Value);
                                    break;
                                case "object_num":
                                    sGroupMonster.btCount = byte.Parse(attribute.Value);
                                    break;
                                case "object_distance":
                                    sGroupMonster.fDistance = float.Parse(attribute.Value);
                                    break;
                                case "object_rotation":
                                    sGroupMonster.fRotation = float.Parse(attribute.Value);
                                    break;
                                case "fx":
                                    sGroupMonster.strFX = attribute.Value;
                                    break;
                                case "pos_x":
                                    sGroupMonster.v3Position.x = float.Parse(attribute.Value);
                                    break;
                                case "pos_y":
                                    sGroupMonster.v3Position.y = float.Parse(attribute.Value);
                                    break;
                                case "pos_z":
                                    sGroupMonster.v3Position.z = float.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // A group member without an object_num, or with 0, counts as one object.
                        if (sGroupMonster.btCount == 0)
                            sGroupMonster.btCount = 1;

                        // Members are collected under their group_index string, in document order,
                        // and one group can gather members from both files.
                        if (!m_dicGroupMonster.ContainsKey(sGroupMonster.strGroup))
                            m_dicGroupMonster.Add(sGroupMonster.strGroup, new List<stGroupMonster>());

                        m_dicGroupMonster[sGroupMonster.strGroup].Add(sGroupMonster);
                    }

                    break;
            }
        }

        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Collects what the early game can spawn so that it can be preloaded. lstMonster gathers card
    /// indexes without repeats, and dicTotalModelCount keeps, per model file, the most copies any
    /// single spawn source needs. dicTotalAfterEffectModelCount marks after-effect models, and
    /// lstWaveIndex records waves already counted. It walks the round 0 and 1 conditions and their
    /// actions, then hands over to CalcCountPreSpawnMonster for skill-driven spawns.
    /// </summary>
    public void CalcCountPreMonster(ref Dictionary<string, int> dicTotalAfterEffectModelCount, ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstMonster, ref List<int> lstWaveIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CMapAction pMapAction = null;

        // Card index 1 is always placed in the list first, before anything the map spawns.
        lstMonster.Add(1);

        CMapCondition pMapCondition = null;

        foreach (int iIndex in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iIndex];

            if (pMapCondition == null)
                continue;

            // Only conditions of round 0 or 1 are examined; later rounds are ignored.
            if (pMapCondition.iRound > 1)
                continue;

            for (int iAction = 0; iAction < pMapCondition.lstPlayAction.Count; iAction += 1)
            {
                // An action index with no registered action is logged and skipped. This includes
                // spawning actions that were dropped during parsing.
                if (!m_dicMapAction.ContainsKey(pMapCondition.lstPlayAction[iAction]))
                {
                    CDefine.DebugLog("error pMapCondition.lstPlayAction[iAction]:" + pMapCondition.lstPlayAction[iAction]);
                    continue;
                }

                pMapAction = m_dicMapAction[pMapCondition.lstPlayAction[iAction]];

                if (pMapAction == null)
                    continue;

                if (pMapAction.eAction == CMapAction.e_Action.createMonster)
                {
                    CMapActCreateMonster pMapActCreateMonster = (CMapActCreateMonster)pMapAction;

                    Dictionary<string, int> dicModelCount = new Dictionary<string, int>();

                    for (int iMon = 0; iMon < pMapActCreateMonster.lstMonsterIndex.Count; iMon += 1)
                    {
                        stCardInfo sCardInfo = pCardControl.GetCardInfo(pMapActCreateMonster.lstMonsterIndex[iMon]);

                        // Cards that are unknown (iIndex 0) or have no model file are left out of
                        // both the card list and the model counts.
                        if (sCardInfo.iIndex == 0)
                            continue;

                        if (string.IsNullOrEmpty(sCardInfo.strModelFile))
                            continue;

                        // The Exists check keeps lstMonster free of repeated card indexes.
                        if (!lstMonster.Exists(delegate (int value)
                        {
                            if (pMapActCreateMonster.lstMonsterIndex[iMon] == value)
                                return true;
                            else
                                return false;
                        }))
                        {
                            lstMonster.Add(pMapActCreateMonster.lstMonsterIndex[iMon]);
                        }

                        // Counts copies of each model within this one action, so three spawned
                        // cards that share a model give 3.
                        if (!dicModelCount.ContainsKey(sCardInfo.strModelFile))
                            dicModelCount.Add(sCardInfo.strModelFile, 1);
                        else
                            dicModelCount[sCardInfo.strModelFile] += 1;
                    }

                    // The merge keeps the maximum, not the sum. If one action needs 2 of model X
                    // and another needs 3, the total for X is 3.
                    foreach (string strKey in dicModelCount.Keys)
                    {
                        if (!dicTotalModelCount.ContainsKey(strKey))
                            dicTotalModelCount.Add(strKey, dicModelCount[strKey]);
                        else if (dicTotalModelCount[strKey] < dicModelCount[strKey])
                            dicTotalModelCount[strKey] = dicModelCount[strKey];
                    }
                }
                else if (pMapAction.eAction == CMapAction.e_Action.waveInvoke)
                {
                    CMapActWaveInvoke pMapActWaveInvoke = (CMapActWaveInvoke)pMapAction;

                    // Wave actions are counted through CalcCountPreWaveMonster, which shares
                    // lstWaveIndex, so each wave is counted only once.
                    CalcCountPreWaveMonster(ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, pMapActWaveInvoke.iWaveIndex);
                }
                else if (pMapAction.eAction == CMapAction.e_Action.createGroup)
                {
                    CMapActCreateGroup pMapActCreateGroup = (CMapActCreateGroup)pMapAction;

                    // A group name with no loaded members is skipped.
                    List<stGroupMonster> lstGroupMonster = GetGroupMonsterList(pMapActCreateGroup.strGroup);

                    if (lstGroupMonster == null)
                        continue;

                    Dictionary<string, int> dicModelCount = new Dictionary<string, int>();

                    for (int iMon = 0; iMon < lstGroupMonster.Count; iMon += 1)
                    {
                        stGroupMonster sGroupMonster = lstGroupMonster[iMon];
                        stCardInfo sCardInfo = pCardControl.GetCardInfo(sGroupMonster.iMonsterIndex);

                        if (sCardInfo.iIndex == 0)
                            continue;

                        if (string.IsNullOrEmpty(sCardInfo.strModelFile))
                            continue;

                        if (!lstMonster.Exists(delegate (int value)
                        {
                            if (sGroupMonster.iMonsterIndex == value)
                                return true;
                            else
                                return false;
                        }))
                        {
                            lstMonster.Add(sGroupMonster.iMonsterIndex);
                        }

                        if (!dicModelCount.ContainsKey(sCardInfo.strModelFile))
                            dicModelCount.Add(sCardInfo.strModelFile, 1);
                        else
                            dicModelCount[sCardInfo.strModelFile] += 1;
                    }

                    foreach (string strKey in dicModelCount.Keys)
                    {
                        if (!dicTotalModelCount.ContainsKey(strKey))
                            dicTotalModelCount.Add(strKey, dicModelCount[strKey]);
                        else if (dicTotalModelCount[strKey] < dicModelCount[strKey])
                            dicTotalModelCount[strKey] = dicModelCount[strKey];
                    }

                }
            }
        }

        // Skill-driven spawns are examined last, over every card collected above.
        CalcCountPreSpawnMonster(ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex);
    }

    /// <summary>
    /// Adds one wave's monsters to the preload tallies. lstWaveIndex marks waves already visited,
    /// so a wave reached again, for example through a skill, is counted only once.
    /// </summary>
    private void CalcCountPreWaveMonster(ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstMonster, ref List<int> lstWaveIndex, int iWaveIndex)
    {
        if (lstWaveIndex.Exists(delegate (int value)
        {
            if (iWaveIndex == value)
                return true;
            else
                return false;
        }))
        {
            return;
        }

        // The wave is marked as visited before the checks below, so a missing or empty wave is not
        // looked up a second time either.
        lstWaveIndex.Add(iWaveIndex);

        if (!m_dicWaveInfo.ContainsKey(iWaveIndex))
            return;

        stWaveInfo sWaveInfo = m_dicWaveInfo[iWaveIndex];

        if (sWaveInfo.iIndex == 0)
            return;

        if (sWaveInfo.lstMonsterIndex == null)
            return;

        if (sWaveInfo.lstMonsterIndex.Count == 0)
            return;

        // This check and the empty-list check above together make sure there is a nonzero divisor
        // and something to spawn.
        if (sWaveInfo.btMonsterCount == 0)
            return;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        // The wave count is split evenly across the listed cards by integer division. A count of
        // 10 over 3 cards gives 3 each, and a count of 2 over 3 cards gives 0.
        int iWaveMonCount = sWaveInfo.btMonsterCount / sWaveInfo.lstMonsterIndex.Count;
        Dictionary<string, int> dicModelCount = new Dictionary<string, int>();

        for (int iMon = 0; iMon < sWaveInfo.lstMonsterIndex.Count; iMon += 1)
        {
            stCardInfo sCardInfo = pCardControl.GetCardInfo(sWaveInfo.lstMonsterIndex[iMon]);

            if (sCardInfo.iIndex == 0)
                continue;

            if (string.IsNullOrEmpty(sCardInfo.strModelFile))
                continue;

            if (!lstMonster.Exists(delegate (int value)
            {
                if (sWaveInfo.lstMonsterIndex[iMon] == value)
                    return true;
                else
                    return false;
            }))
            {
                lstMonster.Add(sWaveInfo.lstMonsterIndex[iMon]);
            }

            // Only the first card with a given model sets that model's need; a second card with
            // the same model adds nothing.
            if (!dicModelCount.ContainsKey(sCardInfo.strModelFile))
                dicModelCount.Add(sCardInfo.strModelFile, iWaveMonCount);
        }

        foreach (string strKey in dicModelCount.Keys)
        {
            if (!dicTotalModelCount.ContainsKey(strKey))
                dicTotalModelCount.Add(strKey, dicModelCount[strKey]);
            else if (dicTotalModelCount[strKey] < dicModelCount[strKey])
                dicTotalModelCount[strKey] = dicModelCount[strKey];
        }
    }

    /// <summary>
    /// Records that a card's model is needed for an after-effect. The count is set to 1 however
    /// many times the card is seen.
    /// </summary>
    private void CalcCountPreAfterEffect(ref Dictionary<string, int> dicTotalAfterEffectModelCount, ref List<int> lstMonster, int iMonsterIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        stCardInfo sCardInfo = pCardControl.GetCardInfo(iMonsterIndex);

        if (sCardInfo.iIndex == 0)
            return;

        if (string.IsNullOrEmpty(sCardInfo.strModelFile))
            return;

        if (!lstMonster.Exists(delegate (int value)
        {
            if (iMonsterIndex == value)
                return true;
            else
                return false;
        }))
        {
            lstMonster.Add(iMonsterIndex);
        }

        if (!dicTotalAfterEffectModelCount.ContainsKey(sCardInfo.strModelFile))
            dicTotalAfterEffectModelCount.Add(sCardInfo.strModelFile, 1);
        else
            dicTotalAfterEffectModelCount[sCardInfo.strModelFile] = 1;
    }

    /// <summary>
    /// Counts a metamorphosis target's model. Unlike the wave and action tallies, this adds 1 per
    /// call, so two transformations into the same model need 2.
    /// </summary>
    private void CalcCountPreMetaMonster(ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstMonster, int iMonsterIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        stCardInfo sCardInfo = pCardControl.GetCardInfo(iMonsterIndex);

        if (sCardInfo.iIndex == 0)
            return;

        if (string.IsNullOrEmpty(sCardInfo.strModelFile))
            return;

        if (!lstMonster.Exists(delegate (int value)
        {
            if (iMonsterIndex == value)
                return true;
            else
                return false;
        }))
        {
            lstMonster.Add(iMonsterIndex);
        }

        if (!dicTotalModelCount.ContainsKey(sCardInfo.strModelFile))
            dicTotalModelCount.Add(sCardInfo.strModelFile, 1);
        else
            dicTotalModelCount[sCardInfo.strModelFile] += 1;
    }

    private void CalcCountPreSpawnMonster(ref Dictionary<string, int> dicTotalAfterEffectModelCount, ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstMonster, ref List<int> lstWaveIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        // The loop bound is fixed at the card count on entry, so cards added while scanning
        // skills, such as metamorphosis targets, are not scanned themselves.
        List<int> lstMonsterTemp = new List<int>();

        for (int iMon = 0; iMon < lstMonster.Count; iMon += 1)
        {
            lstMonsterTemp.Add(lstMonster[iMon]);
        }

        for (int iMon = 0; iMon < lstMonsterTemp.Count; iMon += 1)
        {
            stCardInfo sCardInfo = pCardControl.GetCardInfo(lstMonster[iMon]);

            if (sCardInfo.iIndex == 0)
                continue;

            // Skill sets are fetched by position until one comes back with iIndex 0, with at most
            // 99 checked per card.
            for (int j = 0; j < 99; j += 1)
            {
                stMonsterSkillSet sMonsterSkillSet = pCardControl.GetMonsterSkillSet(sCardInfo.iSkillSet, j);

                if (sMonsterSkillSet.iIndex == 0)
                    break;

                // Active, HP-triggered and hit-triggered skills, plus the create, hit and die
                // skills, all go through CalcCountPreMonsterSkill with the owning card's index.
                if (sMonsterSkillSet.lstActive != null)
                {
                    for (int k = 0; k < sMonsterSkillSet.lstActive.Count; k += 1)
                    {
                        stMonsterSkillSet.stActive sActive = sMonsterSkillSet.lstActive[k];

                        if (sActive.lstSkill != null)
                        {
                            for (int sSkillCount = 0; sSkillCount < sMonsterSkillSet.lstActive[k].lstSkill.Count; sSkillCount += 1)
                            {
                                CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.lstActive[k].lstSkill[sSkillCount]);
                            }
                        }
                    }
                }

                if (sMonsterSkillSet.lstHPSkill != null)
                {
                    for (int hp = 0; hp < sMonsterSkillSet.lstHPSkill.Count; hp += 1)
                    {
                        CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.lstHPSkill[hp].iSkill);
                    }
                }

                if (sMonsterSkillSet.sHittedSkill != null)
                {
                    for (int h = 0; h < sMonsterSkillSet.sHittedSkill.Length; h += 1)
                    {
                        CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.sHittedSkill[h].iAttackUseSkill);
                    }
                }

                CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.iCreateUseSkill);
                CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.iHitUseSkill);
                CalcCountPreMonsterSkill(sCardInfo.iIndex, ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, sMonsterSkillSet.iDieUseSkill);
            }
        }
    }

    /// <summary>
    /// Follows one skill and its direct child, one level only, and routes each by type. Wave
    /// summons go to the wave tally, metamorphosis goes to the transformation target's model, and
    /// after-effect goes to the owning card iIndex rather than to anything inside the skill.
    /// </summary>
    private void CalcCountPreMonsterSkill(int iIndex, ref Dictionary<string, int> dicTotalAfterEffectModelCount, ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstMonster, ref List<int> lstWaveIndex, int iSkillIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(iSkillIndex);

        // A skill that the card control returns with iIndex 0 ends the walk here, so its child is
        // not looked up.
        if (sMonsterSkill.iIndex == 0)
            return;

        if (sMonsterSkill.eType == stMonsterSkill.e_Type.waveInvoke)
        {
            if (sMonsterSkill.lstWaveIndex != null)
                foreach (int iWave in sMonsterSkill.lstWaveIndex)
                {
                    CalcCountPreWaveMonster(ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, iWave);
                }
        }
        else if (sMonsterSkill.eType == stMonsterSkill.e_Type.metamorphosis)
        {
            CalcCountPreMetaMonster(ref dicTotalModelCount, ref lstMonster, sMonsterSkill.iMetamorIndex);
        }
        else if (sMonsterSkill.eType == stMonsterSkill.e_Type.afterEffectOn)
        {
            CalcCountPreAfterEffect(ref dicTotalAfterEffectModelCount, ref lstMonster, iIndex);
        }

        // The child is looked up even when the parent matched none of the types. The child's own
        // child is not followed.
        sMonsterSkill = pCardControl.GetMonsterSkill(sMonsterSkill.iChild);

        if (sMonsterSkill.iIndex == 0)
            return;

        if (sMonsterSkill.eType == stMonsterSkill.e_Type.waveInvoke)
        {
            if (sMonsterSkill.lstWaveIndex != null)
                foreach (int iWave in sMonsterSkill.lstWaveIndex)
                {
                    CalcCountPreWaveMonster(ref dicTotalModelCount, ref lstMonster, ref lstWaveIndex, iWave);
                }
        }
        else if (sMonsterSkill.eType == stMonsterSkill.e_Type.metamorphosis)
        {
            CalcCountPreMetaMonster(ref dicTotalModelCount, ref lstMonster, sMonsterSkill.iMetamorIndex);
        }
        else if (sMonsterSkill.eType == stMonsterSkill.e_Type.afterEffectOn)
        {
            CalcCountPreAfterEffect(ref dicTotalAfterEffectModelCount, ref lstMonster, iIndex);
        }
    }

    /// <summary>
    /// Preloads the counted visuals under the scene object named ModelPlayer.
    /// </summary>
    public void LoadPreMonster(Dictionary<string, int> dicTotalAfterEffectModelCount, Dictionary<string, int> dicTotalModelCount)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        GameObject goModelPlayer = GameObject.Find("ModelPlayer");
        int iMax = 0;

        foreach (string strKey in dicTotalModelCount.Keys)
        {
            // PreLoadVisual is called once per needed copy, so a model with count 3 is preloaded
            // three times.
            for (int iCount = 0; iCount < dicTotalModelCount[strKey]; iCount += 1)
            {
                // iMax ends as the largest count of any single model.
                if (iMax < dicTotalModelCount[strKey])
                    iMax = dicTotalModelCount[strKey];

                pVisualManager.PreLoadVisual(strKey, goModelPlayer, true);
            }
        }

        // Both FX prefabs are preloaded iMax times, matching the most copies of any one model.
        for (int i = 0; i < iMax; i += 1)
        {
            pVisualManager.PreLoadVisual("Prefabs/FX/Resurrection", goModelPlayer);
            pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", goModelPlayer);
        }

        foreach (string strKey in dicTotalAfterEffectModelCount.Keys)
        {
            for (int iCount = 0; iCount < dicTotalAfterEffectModelCount[strKey]; iCount += 1)
            {
                // After-effect models pass an extra flag to PreLoadVisual. Since their counts are
                // set to 1, each one is preloaded once.
                pVisualManager.PreLoadVisual(strKey, goModelPlayer, true, true);
            }
        }
    }

    public override void Update()
    {
        // Map logic advances only while the current event state equals the next event state; on
        // other frames nothing runs.
        if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
            UpdateEventState();
    }

    /// <summary>
    /// 몬스터 생성 지점
    /// </summary>
    public Vector3 GetRegenIndexPosition(int iSlot)
    {
        // Returns the position of the iSlot-th regen index of a condition in the current round and
        // sort. A point whose position is the zero vector is passed over in favour of later
        // conditions, and zero is returned when none fits.
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition != null)
            {
                if (pMapCondition.iRound == m_iRound && pMapCondition.iSort == m_iSort)
                {
                    // iSlot must be a valid index into that condition's lstRegenIndex.
                    stMapRegen sMapRegen = GetMapRegen(pMapCondition.lstRegenIndex[iSlot]);

                    if (sMapRegen.v3Position != Vector3.zero)
                        return sMapRegen.v3Position;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// 몬스터 소환/ 유닛 중앙
    /// </summary>
    public Vector3 GetRegenCenterPosition()
    {
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition != null)
            {
                if (pMapCondition.iRound == m_iRound && pMapCondition.iSort == m_iSort)
                {
                    // Same search as above, but it resolves the condition's strRegenCenterIndex
                    // instead of a numbered slot.
                    stMapRegen sMapRegen = GetMapRegen(pMapCondition.strRegenCenterIndex);

                    if (sMapRegen.v3Position != Vector3.zero)
                        return sMapRegen.v3Position;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// 시작 지점
    /// </summary>
    public Vector3 GetStartPosition()
    {
        // Returns the start position of the first condition in the current round and sort, even
        // when that position is zero. NextRound treats zero as having no start position.
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition != null)
            {
                if (pMapCondition.iRound == m_iRound && pMapCondition.iSort == m_iSort)
                {
                    return pMapCondition.v3StartPosition;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// True when every listed prerequisite that exists has been processed. Unknown indexes and null
    /// entries are ignored, so a list naming only missing conditions passes. For prerequisites [2,
    /// 5] with 2 processed and 5 not, the result is false.
    /// </summary>
    private bool FirstCondition(CMapCondition pMapCondition)
    {
        if (pMapCondition.lstFirstCondition == null)
            return true;

        CMapCondition pFirstMapCondition;
        bool bFirstCondition = true;

        foreach (int iKey in pMapCondition.lstFirstCondition)
        {
            if (m_dicMapCondition.ContainsKey(iKey))
            {
                pFirstMapCondition = m_dicMapCondition[iKey];

                if (pFirstMapCondition == null)
                    continue;

                if (!pFirstMapCondition.bProcess)
                {
                    bFirstCondition = false;
                    break;
                }
            }
        }

        return bFirstCondition;
    }

    /// <summary>
    /// Runs one tick of the script. First it fires newly met conditions and their actions, then it
    /// re-runs actions that are still ongoing. A win, lose or pvpResult action ends the tick at
    /// once.
    /// </summary>
    private void UpdateMapCondition()
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition != null)
            {
                // Only the current sort is tested. Infinity conditions ignore the round, so they
                // stay live across round changes.
                if (pMapCondition.iSort != m_iSort)
                    continue;

                if (pMapCondition.iRound != m_iRound && pMapCondition.eCondition != CMapCondition.e_Condition.infinity)
                    continue;

                // A condition fires once: bProcess is set below when it is met, and NextRound
                // clears it again only for the infinity condition.
                if (pMapCondition.bProcess)
                    continue;

                if (!FirstCondition(pMapCondition))
                    continue;

                if (pMapCondition.Condition(pGameMain))
                {
                    pMapCondition.bProcess = true;
                    
                    // An infinity condition starts the final shoot sequence instead of running its
                    // play actions, and stops this scan. The repeat phase below still runs.
                    if(pMapCondition.eCondition == CMapCondition.e_Condition.infinity)
                    {
                        PlayFinalShoot();

                        break;
                    }

                    foreach (int iAction in pMapCondition.lstPlayAction)
                    {
                        if (!m_dicMapAction.ContainsKey(iAction))
                            continue;

                        CMapAction pMapAction = m_dicMapAction[iAction];

                        if (pMapAction == null)
                            continue;
                                                
                        bool bAction = true;

                        // The gate applies only when two or more conditions are listed. With zero
                        // or one, the action runs without this check.
                        if (2 <= pMapAction.lstCheckCondition.Count)
                        {
                            switch(pMapAction.eAndOr)
                            {
                                // and: any listed condition that exists but is not processed
                                // blocks the action. Missing indexes are ignored.
                                case CMapAction.e_AndOr.and:
                                    {
                                        CMapCondition pCheckMapCondition = null;

                                        for (int iCheck = 0; iCheck < pMapAction.lstCheckCondition.Count; iCheck += 1)
                                        {
                                            if (m_dicMapCondition.ContainsKey(pMapAction.lstCheckCondition[iCheck]))
                                            {
                                                pCheckMapCondition = m_dicMapCondition[pMapAction.lstCheckCondition[iCheck]];

                                                if (!pCheckMapCondition.bProcess)
                                                {
                                                    bAction = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // or: the action runs if at least one listed condition exists and
                                // is processed. For [3, 7] with 3 processed it runs; with neither
                                // processed, or neither present, it does not.
                                case CMapAction.e_AndOr.or:
                                    {
                                        bool bProcess = false;
                                        CMapCondition pCheckMapCondition = null;

                                        for (int iCheck = 0; iCheck < pMapAction.lstCheckCondition.Count; iCheck += 1)
                                        {
                                            if (m_dicMapCondition.ContainsKey(pMapAction.lstCheckCondition[iCheck]))
                                            {
                                                pCheckMapCondition = m_dicMapCondition[pMapAction.lstCheckCondition[iCheck]];

                                                if (pCheckMapCondition.bProcess)
                                                {
                                                    bProcess = true;
                                                    break;
                                                }
                                            }
                                        }

                                        bAction = bProcess;
                                    }
                                    break;
                            }
                        }

                        if (bAction)
                        {
                            pMapAction.Action(pGameMain);

                            // Ending actions return at once, skipping this condition's remaining
                            // actions, later conditions and the repeat phase.
                            if (pMapAction.eAction == CMapAction.e_Action.win || pMapAction.eAction == CMapAction.e_Action.lose || pMapAction.eAction == CMapAction.e_Action.pvpResult)
                                return;
                        }
                    }
                }
            }
        }

        // Keys are copied first, so actions run in this phase can change m_dicMapAction without
        // breaking the enumeration. ContainsKey then rechecks each key.
        List<int> lstActionComplete = new List<int>();

        foreach (int iAction in m_dicMapAction.Keys)
            lstActionComplete.Add(iAction);

        for (int iAction = 0; iAction < lstActionComplete.Count; iAction += 1)
        {
            if (m_dicMapAction.ContainsKey(lstActionComplete[iAction]))
            {
                CMapAction pMapAction = m_dicMapAction[lstActionComplete[iAction]];

                if (pMapAction != null)
                {
                    // An action is re-run if it is a keep action that has started and is not
                    // complete, or if it has a nonzero fActionTime and has not started yet.
                    if (((pMapAction.bKeepAction && pMapAction.bProcess && !pMapAction.bComplete) || (pMapAction.fActionTime != 0 && !pMapAction.bProcess)))
                        pMapAction.Action(pGameMain);
                }
            }
        }

        lstActionComplete.Clear();
    }

    private void UpdateEventState()
    {
        // Conditions are evaluated only in the intro and playing states; the other states do
        // nothing here.
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_INIT:
                break;
            case CState.E_EVENT_STATES.ESTATE_INTRO:
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                UpdateMapCondition();
                break;
            case CState.E_EVENT_STATES.ESTATE_RESULT:
                break;
            case CState.E_EVENT_STATES.ESTATE_CONTINUE:
                break;
            case CState.E_EVENT_STATES.ESTATE_END_GAME:
                break;
        }
    }

    /// <summary>
    /// Sets the kill target of the destroy condition in the current round and sort that leads to a
    /// win. Only the first such condition is changed.
    /// </summary>
    public void SetConDestroyCount(int iCount)
    {
        CMapCondition pMapCondition = null;
        CMapAction pMapAction = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.eCondition != CMapCondition.e_Condition.destroy)
                continue;

            if (pMapCondition.iSort != m_iSort)
                continue;

            if (pMapCondition.iRound != m_iRound)
                continue;

            bool bWin = false;

            for (int i = 0; i < pMapCondition.lstPlayAction.Count; i += 1)
            {
                pMapAction = GetMapAction(pMapCondition.lstPlayAction[i]);

                if (pMapAction == null)
                    continue;

                if (pMapAction.eAction == CMapAction.e_Action.win)
                    bWin = true;
            }

            if (bWin)
            {
                // The cast depends on the destroy type checked above.
                CMapConDestroy pMapConDestory = (CMapConDestroy)pMapCondition;

                pMapConDestory.SetCount(iCount);
                break;
            }
        }
    }

    /// <summary>
    /// Adds to the tally for one index, creating the entry on first use.
    /// </summary>
    public void AddKillCount(int iIndex, int iCount)
    {
        if (!m_dicKillCount.ContainsKey(iIndex))
            m_dicKillCount.Add(iIndex, iCount);
        else
            m_dicKillCount[iIndex] += iCount;
    }

    /// <summary>
    /// Index 0 returns the sum over all indexes; any other index returns its own tally, or 0 when
    /// it has none. With kills {3: 2, 5: 4}, GetKillCount(0) is 6 and GetKillCount(7) is 0.
    /// </summary>
    public int GetKillCount(int iIndex)
    {
        if (iIndex == 0)
        {
            int iCount = 0;

            foreach (int iKey in m_dicKillCount.Keys)
            {
                iCount += m_dicKillCount[iKey];
            }

            return iCount;
        }
        else
        {
            if (m_dicKillCount.ContainsKey(iIndex))
                return m_dicKillCount[iIndex];

            return 0;
        }
    }

    /// <summary>
    /// Adds to the remove tally for one index, creating the entry on first use.
    /// </summary>
    public void AddRemoveCount(int iIndex, int iCount)
    {
        if (!m_dicRemoveCount.ContainsKey(iIndex))
            m_dicRemoveCount.Add(iIndex, iCount);
        else
            m_dicRemoveCount[iIndex] += iCount;
    }

    /// <summary>
    /// Same rules as the kill tally: index 0 sums every entry, and an unknown index gives 0.
    /// </summary>
    public int GetRemoveCount(int iIndex)
    {
        if(iIndex == 0)
        {
            int iCount = 0;

            foreach (int iKey in m_dicRemoveCount.Keys)
            {
                iCount += m_dicRemoveCount[iKey];
            }

            return iCount;
        }
        else
        {
            if (m_dicRemoveCount.ContainsKey(iIndex))
                return m_dicRemoveCount[iIndex];

            return 0;
        }
    }

    /// <summary>
    /// Adds to the gather tally for one index, creating the entry on first use.
    /// </summary>
    public void AddGatherCount(int iIndex, int iCount)
    {
        if (!m_dicGatherCount.ContainsKey(iIndex))
            m_dicGatherCount.Add(iIndex, iCount);
        else
            m_dicGatherCount[iIndex] += iCount;
    }

    /// <summary>
    /// Index 0 sums every gather entry; any other index returns its own tally or 0.
    /// </summary>
    public int GetGatherCount(int iIndex)
    {
        if(iIndex == 0)
        {
            int iCount = 0;

            foreach (ushort usKey in m_dicGatherCount.Keys)
            {
                iCount += m_dicGatherCount[usKey];
            }

            return iCount;
        }
        else
        {
            if (m_dicGatherCount.ContainsKey(iIndex))
                return m_dicGatherCount[iIndex];

            return 0;
        }
    }

    /// <summary>
    /// Adds to the point tally for one index, creating the entry on first use.
    /// </summary>
    public void AddKillPoint(int iIndex, int iCount)
    {
        if(!m_dicKillPoint.ContainsKey(iIndex))
        {
            m_dicKillPoint.Add(iIndex, iCount);
        }
        else
        {
            m_dicKillPoint[iIndex] += iCount;
        }
    }

    /// <summary>
    /// Index 0 sums every point entry; any other index returns its own tally or 0.
    /// </summary>
    public int GetKillPoint(int iIndex)
    {
        if (iIndex == 0)
        {
            int iCount = 0;

            foreach (int iKey in m_dicKillPoint.Keys)
            {
                iCount += m_dicKillPoint[iKey];
            }

            return iCount;
        }
        else
        {
            if (m_dicKillPoint.ContainsKey(iIndex))
                return m_dicKillPoint[iIndex];

            return 0;
        }
    }

    /// <summary>
    /// Resets only the point tally; the kill, remove and gather tallies stay.
    /// </summary>
    public void ClearKillPoint()
    {
        m_dicKillPoint.Clear();
    }

    /// <summary>
    /// 몬스터 이동 지점
    /// </summary>
    private List<stMapRegen> m_lstPlayerMapRegen = new List<stMapRegen>();
    /// <summary>
    /// Scratch entry reused by CheckedGetlstMapRegen and GetMapRegen for player, monster, self and
    /// direction targets. Each such call overwrites it, and the list above carries it for
    /// CheckedGetlstMapRegen.
    /// </summary>
    private stMapRegen m_sPlayerMapRegen = new stMapRegen();

    /// <summary>
    /// Looks up a regen chain by key. If the key is missing, "player" falls back to the user unit's
    /// position and "monster_" plus a card index falls back to a random living unit of that card;
    /// otherwise it returns null. Fallback results share one list, which the next fallback call
    /// clears and refills.
    /// </summary>
    public List<stMapRegen> CheckedGetlstMapRegen(string strIndex)
    {
        if(m_dicMapRegen.ContainsKey(strIndex))
        {
            return m_dicMapRegen[strIndex];
        }
        else
        {
            // "player" becomes a single moveDown point at the user unit's position. With no user
            // unit, the method returns null.
            if(strIndex == "player")
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUserUnit = pUnitManager.GetUserUnit();

                if (pUserUnit != null)
                {
                    m_sPlayerMapRegen.strIndex = "player";
                    m_sPlayerMapRegen.eMoveAI = stMapRegen.e_MoveAI.moveDown;
                    m_sPlayerMapRegen.v3Position = pUserUnit.pMove.vPosition;

                    m_lstPlayerMapRegen.Clear();
                    m_lstPlayerMapRegen.Add(m_sPlayerMapRegen);

                    return m_lstPlayerMapRegen;
                }
            }
            else if(strIndex.Contains("monster_"))
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                List<CUnit> lstUnit = new List<CUnit>();

                // The card index is the text after the prefix, so "monster_42" gives 42. A
                // non-numeric suffix makes int.Parse throw.
                pUnitManager.GetCardUnit(int.Parse(strIndex.Substring("monster_".Length, strIndex.Length - "monster_".Length)), ref lstUnit, true);

                if (lstUnit.Count != 0)
                {
                    // The result picks one of the units found for that card.
                    int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(100, 0, lstUnit.Count);
                    CUnit pUnit = lstUnit[iRandom];

                    // A dead pick is not replaced by another unit; the method falls through and
                    // returns null.
                    if (pUnit != null && !pUnit.pUnitInfo.bDied)
                    {
                        m_sPlayerMapRegen.strIndex = strIndex;
                        m_sPlayerMapRegen.eMoveAI = stMapRegen.e_MoveAI.path;
                        m_sPlayerMapRegen.v3Position = pUnit.pMove.vPosition;

                        m_lstPlayerMapRegen.Clear();
                        m_lstPlayerMapRegen.Add(m_sPlayerMapRegen);

                        return m_lstPlayerMapRegen;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves a regen target to a chain of points. Given a unit, a direction string gives an
    /// offset from that unit. Otherwise a single letter picks a random chain containing it, "0"
    /// picks a random all-digit chain, and "player", "monster_N" and "self" build a chain at a
    /// unit's position, reusing the calling unit's own chain when it has one. Anything else is a
    /// direct key lookup, logged when missing.
    /// </summary>
    public List<stMapRegen> GetlstMapRegen(string strIndex, CUnit pUnit = null)
    {
        if (pUnit != null)
        {
            if (strIndex.Contains("동") || strIndex.Contains("서") || strIndex.Contains("남") || strIndex.Contains("북") ||
                strIndex.Contains("북동") || strIndex.Contains("북서") || strIndex.Contains("남동") || strIndex.Contains("남서"))
            {
                Vector3 v3Position = pUnit.pMove.vPosition;
                float fRange = 0.0f;

                // The number starts after the direction and one letter. In "동m5" it is "5", taken
                // from index 2; in "북동m3" it is "3", taken from index 3.
                if (strIndex.Contains("북동") || strIndex.Contains("북서") || strIndex.Contains("남동") || strIndex.Contains("남서"))
                    fRange = float.Parse(strIndex.Substring(3, strIndex.Length - 3));
                else
                    fRange = float.Parse(strIndex.Substring(2, strIndex.Length - 2));

                // The letter sets the unit of distance: m moves fRange world units, w multiplies
                // by the card's fSpeedMS, and r by its fRunSpeedMS. 동 adds to x, 서 subtracts from
                // x, 북 adds to z and 남 subtracts from z. Compound forms are tested first because
                // they also contain the single syllables. A unit at (0, 0, 0) with fSpeedMS 2 and
                // "북동w3" gives (6, 0, 6).
                if (strIndex.Contains("m"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += fRange;
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += fRange;
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= fRange;
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= fRange;
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += fRange;
                    }
                }
                else if (strIndex.Contains("w"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                }
                else if (strIndex.Contains("r"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                }

                // When the unit has its own regen chain, a copy is returned with only its first
                // point moved to the offset position. Otherwise a single path point named player
                // is returned.
                if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
                {
                    List<stMapRegen> lstMapRegen = new List<stMapRegen>();

                    for (int iMapRegen = 0; iMapRegen < pUnit.pMonsterInfo.lstMapRegen.Count; iMapRegen += 1)
                    {
                        stMapRegen sTempMapRegen = new stMapRegen();

                        sTempMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[iMapRegen]);

                        if (iMapRegen == 0)
                            sTempMapRegen.v3Position = v3Position;

                        lstMapRegen.Add(sTempMapRegen);
                    }

                    return lstMapRegen;
                }
                else
                {
                    List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                    stMapRegen sTempMapRegen = new stMapRegen();

                    sTempMapRegen.strIndex = "player";
                    sTempMapRegen.eMoveAI = stMapRegen.e_MoveAI.path;
                    sTempMapRegen.v3Position = v3Position;
                    lstMapRegen.Add(sTempMapRegen);

                    return lstMapRegen;
                }
            }
        }

        // A single ASCII letter such as "A" picks randomly among chain keys that contain it. Keys
        // with ':' are never picked, which excludes the one-off points added by
        // ImmediatelySummonWaveInvoke. With keys A1, A2 and B1, "A" has two candidates.
        if (strIndex.Length == 1 && string.IsNullOrEmpty(Regex.Replace(strIndex, "[a-zA-Z]", string.Empty, RegexOptions.Singleline)))
        {
            int iSearchCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                if (strKey.Contains(strIndex) && !strKey.Contains(":"))
                    iSearchCount += 1;
            }

            // With no matching key, no chain is returned from this branch, and the method goes on
            // to the direct key lookup at the end.
            int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(6, 0, iSearchCount);
            int iCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                if (strKey.Contains(strIndex) && !strKey.Contains(":"))
                {
                    if(iCount == iRandom)
                        return m_dicMapRegen[strKey];

                    iCount += 1;
                }
            }
        }
        else if(strIndex  == "0")
        {
            // "0" picks randomly among keys made only of digits (removing the digits leaves
            // nothing) that contain no ':'.
            int iSearchCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                string strValue = Regex.Replace(strKey, "[0-9]", string.Empty, RegexOptions.Singleline);

                if (string.IsNullOrEmpty(strValue) && !strKey.Contains(":"))
                    iSearchCount += 1;
            }

            int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(6, 0, iSearchCount);
            int iCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                string strValue = Regex.Replace(strKey, "[0-9]", string.Empty, RegexOptions.Singleline);

                if(string.IsNullOrEmpty(strValue) && !strKey.Contains(":"))
                {
                    if (iCount == iRandom)
                        return m_dicMapRegen[strKey];

                    iCount += 1;
                }
            }
        }
        else if(strIndex == "player")
        {
            // For "player", when the calling unit has its own chain, that chain is copied with its
            // first point moved to the user unit. Otherwise a single moveDown point at the user
            // unit is returned.
            if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUserUnit = pUnitManager.GetUserUnit();

                if (pUserUnit != null)
                {
                    List<stMapRegen> lstMapRegen = new List<stMapRegen>();

                    for (int iMapRegen = 0; iMapRegen < pUnit.pMonsterInfo.lstMapRegen.Count; iMapRegen += 1)
                    {
                        stMapRegen sTempMapRegen = new stMapRegen();

                        sTempMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[iMapRegen]);

                        if (iMapRegen == 0)
                            sTempMapRegen.v3Position = pUserUnit.pMove.vPosition;

                        lstMapRegen.Add(sTempMapRegen);
                    }

                    return lstMapRegen;
                }
            }
            else
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUserUnit = pUnitManager.GetUserUnit();

                if (pUserUnit != null)
                {
                    List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                    stMapRegen sTempMapRegen = new stMapRegen();

                    sTempMapRegen.strIndex = "player";
                    sTempMapRegen.eMoveAI = stMapRegen.e_MoveAI.moveDown;
                    sTempMapRegen.v3Position = pUserUnit.pMove.vPosition;
                    lstMapRegen.Add(sTempMapRegen);

                    return lstMapRegen;
                }
            }
        }
        else if(strIndex.Contains("monster_"))
        {
            if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                List<CUnit> lstUnit = new List<CUnit>();

                pUnitManager.GetCardUnit(int.Parse(strIndex.Substring("monster_".Length, strIndex.Length - "monster_".Length)), ref lstUnit, true);

                if (lstUnit.Count != 0)
                {
                    // Randomly picks one unit of the target card. The chain returned is the
                    // calling unit's own chain, with its first point moved onto the picked unit.
                    int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(101, 0, lstUnit.Count);
                    CUnit pUnit2 = lstUnit[iRandom];

                    if (pUnit2 != null && !pUnit2.pUnitInfo.bDied)
                    {
                        List<stMapRegen> lstMapRegen = new List<stMapRegen>();

                        for (int iMapRegen = 0; iMapRegen < pUnit.pMonsterInfo.lstMapRegen.Count; iMapRegen += 1)
                        {
                            stMapRegen sTempMapRegen = new stMapRegen();

                            sTempMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[iMapRegen]);

                            if (iMapRegen == 0)
                                sTempMapRegen.v3Position = pUnit2.pMove.vPosition;

                            lstMapRegen.Add(sTempMapRegen);
                        }

                        return lstMapRegen;
                    }
                }
            }
            else
            {
                // Without a calling-unit chain, a single path point named after the target is
                // placed at the picked unit.
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                List<CUnit> lstUnit = new List<CUnit>();

                pUnitManager.GetCardUnit(int.Parse(strIndex.Substring("monster_".Length, strIndex.Length - "monster_".Length)), ref lstUnit, true);

                if (lstUnit.Count != 0)
                {
                    int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(102, 0, lstUnit.Count);
                    CUnit pUnit2 = lstUnit[iRandom];

                    if (pUnit2 != null && !pUnit2.pUnitInfo.bDied)
                    {
                        List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                        stMapRegen sTempMapRegen = new stMapRegen();

                        sTempMapRegen.strIndex = strIndex;
                        sTempMapRegen.eMoveAI = stMapRegen.e_MoveAI.path;
                        sTempMapRegen.v3Position = pUnit2.pMove.vPosition;
                        lstMapRegen.Add(sTempMapRegen);

                        return lstMapRegen;
                    }
                }
            }
        }
        else if(strIndex == "self")
        {
            // "self" copies the unit's first regen entry at the unit's current position, so the
            // unit must have at least one regen entry.
            if (pUnit != null)
            {
                List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                stMapRegen sTempMapRegen = new stMapRegen();

                sTempMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                sTempMapRegen.v3Position = pUnit.pMove.vPosition;
                lstMapRegen.Add(sTempMapRegen);

                return lstMapRegen;
            }
        }

        // Direct lookup for every other key. A miss is logged unless the key names a monster_
        // target.
        if (m_dicMapRegen.ContainsKey(strIndex))
        {
            return m_dicMapRegen[strIndex];
        }
        else
        {
            if (!strIndex.Contains("monster_"))
                CDefine.DebugLogError("lstMapRegen null: " + strIndex);
        }

        return null;
    }

    /// <summary>
    /// Single-point counterpart of GetlstMapRegen, with the same target kinds. It returns one
    /// stMapRegen, often the shared m_sPlayerMapRegen, and skips empty chains when picking at
    /// random. As a last resort it searches every point of every chain by strIndex and returns a
    /// fresh default stMapRegen when nothing matches.
    /// </summary>
    public stMapRegen GetMapRegen(string strIndex, CUnit pUnit = null)
    {
        if (pUnit != null)
        {
            if (strIndex.Contains("동") || strIndex.Contains("서") || strIndex.Contains("남") || strIndex.Contains("북") ||
                strIndex.Contains("북동") || strIndex.Contains("북서") || strIndex.Contains("남동") || strIndex.Contains("남서"))
            {
                Vector3 v3Position = pUnit.pMove.vPosition;
                float fRange = 0.0f;

                if (strIndex.Contains("북동") || strIndex.Contains("북서") || strIndex.Contains("남동") || strIndex.Contains("남서"))
                    fRange = float.Parse(strIndex.Substring(3, strIndex.Length - 3));
                else
                    fRange = float.Parse(strIndex.Substring(2, strIndex.Length - 2));

                if (strIndex.Contains("m"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += fRange;
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += fRange;
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= fRange;
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= fRange;
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += fRange;
                    }
                }
                else if (strIndex.Contains("w"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += pUnit.sCardInfo.fSpeedMS * fRange;
                    }
                }
                else if (strIndex.Contains("r"))
                {
                    if (strIndex.Contains("북동"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북서"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남동"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남서"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("동"))
                    {
                        v3Position.x += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("서"))
                    {
                        v3Position.x -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("남"))
                    {
                        v3Position.z -= pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                    else if (strIndex.Contains("북"))
                    {
                        v3Position.z += pUnit.sCardInfo.fRunSpeedMS * fRange;
                    }
                }

                // With a unit chain, the scratch entry takes a copy of that chain's first point at
                // the offset position and is returned at once.
                if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
                {
                    m_sPlayerMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                    m_sPlayerMapRegen.v3Position = v3Position;

                    return m_sPlayerMapRegen;
                }
                else
                {
                    m_sPlayerMapRegen.strIndex = "player";
                    m_sPlayerMapRegen.eMoveAI = stMapRegen.e_MoveAI.path;
                    m_sPlayerMapRegen.v3Position = v3Position;
                }
            }
        }

        if (strIndex.Length == 1 && string.IsNullOrEmpty(Regex.Replace(strIndex, "[a-zA-Z]", string.Empty, RegexOptions.Singleline)))
        {
            int iSearchCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                // Empty chains are excluded from both the count and the pick, so the [0] below
                // always finds an entry.
                if (strKey.Contains(strIndex) && !strKey.Contains(":") && 0 < m_dicMapRegen[strKey].Count)
                    iSearchCount += 1;
            }

            int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(7, 0, iSearchCount);
            int iCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                if (strKey.Contains(strIndex) && !strKey.Contains(":") && 0 < m_dicMapRegen[strKey].Count)
                {
                    if (iCount == iRandom)
                        return m_dicMapRegen[strKey][0];

                    iCount += 1;
                }
            }
        }
        else if (strIndex == "0")
        {
            int iSearchCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                string strValue = Regex.Replace(strKey, "[0-9]", string.Empty, RegexOptions.Singleline);

                // The all-digit pick also skips empty chains, for the same reason as above.
                if (string.IsNullOrEmpty(strValue) && !strKey.Contains(":") && 0 < m_dicMapRegen[strKey].Count)
                    iSearchCount += 1;
            }

            int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(7, 0, iSearchCount);
            int iCount = 0;

            foreach (string strKey in m_dicMapRegen.Keys)
            {
                string strValue = Regex.Replace(strKey, "[0-9]", string.Empty, RegexOptions.Singleline);

                if (string.IsNullOrEmpty(strValue) && !strKey.Contains(":") && 0 < m_dicMapRegen[strKey].Count)
                {
                    if (iCount == iRandom)
                        return m_dicMapRegen[strKey][0];

                    iCount += 1;
                }
            }
        }
        else if (strIndex == "player")
        {
            if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUserUnit = pUnitManager.GetUserUnit();

                if (pUserUnit != null)
                {
                    // The scratch entry copies the calling unit's first regen point and is moved
                    // onto the user unit.
                    m_sPlayerMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                    m_sPlayerMapRegen.v3Position = pUserUnit.pMove.vPosition;

                    return m_sPlayerMapRegen;
                }
            }
            else
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUserUnit = pUnitManager.GetUserUnit();

                if (pUserUnit != null)
                {
                    m_sPlayerMapRegen.strIndex = "player";
                    m_sPlayerMapRegen.eMoveAI = stMapRegen.e_MoveAI.moveDown;
                    m_sPlayerMapRegen.v3Position = pUserUnit.pMove.vPosition;
                    return m_sPlayerMapRegen;
                }
            }
        }
        else if (strIndex.Contains("monster_"))
        {
            if (pUnit != null && pUnit.pMonsterInfo.lstMapRegen.Count != 0)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                List<CUnit> lstUnit = new List<CUnit>();

                pUnitManager.GetCardUnit(int.Parse(strIndex.Substring("monster_".Length, strIndex.Length - "monster_".Length)), ref lstUnit, true);

                if (lstUnit.Count != 0)
                {
                    int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(103, 0, lstUnit.Count);
                    CUnit pUnit2 = lstUnit[iRandom];

                    if (pUnit2 != null && !pUnit2.pUnitInfo.bDied)
                    {
                        // The scratch entry copies the calling unit's first regen point and is
                        // moved onto the randomly picked unit of the target card.
                        m_sPlayerMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                        m_sPlayerMapRegen.v3Position = pUnit2.pMove.vPosition;
                        return m_sPlayerMapRegen;
                    }
                }
            }
            else
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                List<CUnit> lstUnit = new List<CUnit>();

                pUnitManager.GetCardUnit(int.Parse(strIndex.Substring("monster_".Length, strIndex.Length - "monster_".Length)), ref lstUnit, true);

                if (lstUnit.Count != 0)
                {
                    int iRandom = CSingleton<CRandomTable>.Instance.GetRandom(104, 0, lstUnit.Count);
                    CUnit pUnit2 = lstUnit[iRandom];

                    if (pUnit2 != null && !pUnit2.pUnitInfo.bDied)
                    {
                        m_sPlayerMapRegen.strIndex = strIndex;
                        m_sPlayerMapRegen.eMoveAI = stMapRegen.e_MoveAI.path;
                        m_sPlayerMapRegen.v3Position = pUnit2.pMove.vPosition;
                        return m_sPlayerMapRegen;
                    }
                }
            }
        }
        else if (strIndex == "self")
        {
            if (pUnit != null)
            {
                // "self" puts the unit's first regen entry at its current position, so that unit
                // needs at least one regen entry.
                m_sPlayerMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                m_sPlayerMapRegen.v3Position = pUnit.pMove.vPosition;
                return m_sPlayerMapRegen;
            }
        }

        // The fallback compares each point's own strIndex, so it also finds points that sit inside
        // another chain rather than at its head.
        foreach (string strKey in m_dicMapRegen.Keys)
        {
            foreach (stMapRegen sMapRegen in m_dicMapRegen[strKey])
            {
                if (sMapRegen.strIndex == strIndex)
                {
                    return sMapRegen;
                }
            }
        }

        // A miss returns a new default entry. GetRegenIndexPosition and GetRegenCenterPosition
        // test its position against zero.
        return new stMapRegen();
    }

    /// <summary>
    /// Returns the strIndex of the first point of the first non-empty chain, in dictionary
    /// enumeration order, or an empty string when there is none. The inner loop never goes past its
    /// first element.
    /// </summary>
    public string GetFirstRegen()
    {
        foreach (string strKey in m_dicMapRegen.Keys)
        {
            foreach (stMapRegen sMapRegen in m_dicMapRegen[strKey])
            {
                return sMapRegen.strIndex;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Marks complete every wave invoke action for this wave index, including sub actions made for
    /// extra waves. The repeat phase of UpdateMapCondition then stops re-running them.
    /// </summary>
    public void WaveStop(int iWaveIndex)
    {
        foreach (int iKey in m_dicMapAction.Keys)
        {
            if (m_dicMapAction[iKey].eAction != CMapAction.e_Action.waveInvoke)
                continue;

            CMapActWaveInvoke pMapActWaveInvoke = (CMapActWaveInvoke)m_dicMapAction[iKey];

            if (pMapActWaveInvoke == null)
                continue;

            if (pMapActWaveInvoke.iWaveIndex != iWaveIndex)
                continue;

            pMapActWaveInvoke.bComplete = true;
        }
    }

    /// <summary>
    /// False for an unknown index; otherwise the action's bComplete flag.
    /// </summary>
    public bool GetActionComplete(int iIndex)
    {
        if (!m_dicMapAction.ContainsKey(iIndex))
            return false;

        return m_dicMapAction[iIndex].bComplete;
    }

    /// <summary>
    /// Sets bComplete on the action at this index; an unknown index is ignored.
    /// </summary>
    public void ActionComplete(int iIndex)
    {
        if (m_dicMapAction.ContainsKey(iIndex))
        {
            m_dicMapAction[iIndex].bComplete = true;
        }
    }

    /// <summary>
    /// Returns, in dictionary order, every condition with a non-empty strProgress, across all
    /// rounds and sorts.
    /// </summary>
    public List<CMapCondition> GetProgress()
    {
        List<CMapCondition> lstProgress = new List<CMapCondition>();
        CMapCondition pMapCondition;

        foreach (int iIndex in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iIndex];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.strProgress != null && pMapCondition.strProgress != string.Empty)
                lstProgress.Add(pMapCondition);
        }

        return lstProgress;
    }

    /// <summary>
    /// Delegates to the first destroy condition, in any round, that fires a win action. Returns
    /// false when there is no such condition.
    /// </summary>
    public bool IsLastMonster(int iMonsterIndex)
    {
        CMapCondition pMapCondition = null;
        CMapAction pMapAction = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.eCondition != CMapCondition.e_Condition.destroy)
                continue;

            for (int i = 0; i < pMapCondition.lstPlayAction.Count; i += 1)
            {
                pMapAction = GetMapAction(pMapCondition.lstPlayAction[i]);

                if (pMapAction == null)
                    continue;

                if (pMapAction.eAction == CMapAction.e_Action.win)
                {
                    CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);

                    return ((CMapConDestroy)pMapCondition).IsLastMonster(pGameMain, iMonsterIndex);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null both for unknown indexes and for indexes that were registered with a null
    /// action.
    /// </summary>
    public CMapAction GetMapAction(int iAction)
    {
        if (m_dicMapAction.ContainsKey(iAction))
        {
            return m_dicMapAction[iAction];
        }

        return null;
    }

    public stMapInfo sMapInfo
    {
        get { return m_sMapInfo; }
    }

    /// <summary>
    /// Returns the time limit of the first time condition, in any round, that fires a win action,
    /// or 0 when there is none.
    /// </summary>
    public float TimeAttackTotalTime()
    {
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.eCondition == CMapCondition.e_Condition.time)
            {
                CMapConTime pTime = (CMapConTime)pMapCondition;
                CMapAction pMapAction = null;

                for (int i = 0; i < pTime.lstPlayAction.Count; i += 1)
                {
                    if (m_dicMapAction.ContainsKey(pTime.lstPlayAction[i]))
                    {
                        pMapAction = m_dicMapAction[pTime.lstPlayAction[i]];

                        if (pMapAction == null)
                            continue;

                        if (pMapAction.eAction == CMapAction.e_Action.win)
                        {
                            return pTime.fTime;
                        }
                    }
                }
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Returns the first destroy condition that fires a win action, or null. It returns the
    /// condition itself, not a flag.
    /// </summary>
    public CMapConDestroy IsMapConDestroy()
    {
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.eCondition == CMapCondition.e_Condition.destroy)
            {
                CMapConDestroy pDestroy = (CMapConDestroy)pMapCondition;
                CMapAction pMapAction = null;

                for (int i = 0; i < pDestroy.lstPlayAction.Count; i += 1)
                {
                    if (m_dicMapAction.ContainsKey(pDestroy.lstPlayAction[i]))
                    {
                        pMapAction = m_dicMapAction[pDestroy.lstPlayAction[i]];

                        if (pMapAction == null)
                            continue;

                        if (pMapAction.eAction == CMapAction.e_Action.win)
                        {
                            return pDestroy;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns iCount of the same first winning destroy condition that IsMapConDestroy finds, or 0.
    /// </summary>
    public int KillCountMonsterCount()
    {
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.eCondition == CMapCondition.e_Condition.destroy)
            {
                CMapConDestroy pDestroy = (CMapConDestroy)pMapCondition;
                CMapAction pMapAction = null;

                for (int i = 0; i < pDestroy.lstPlayAction.Count; i += 1)
                {
                    if (m_dicMapAction.ContainsKey(pDestroy.lstPlayAction[i]))
                    {
                        pMapAction = m_dicMapAction[pDestroy.lstPlayAction[i]];

                        if (pMapAction == null)
                            continue;

                        if (pMapAction.eAction == CMapAction.e_Action.win)
                        {
                            return pDestroy.iCount;
                        }
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Registers an action under a free index and stores that index in the action; returns false
    /// without changes when the index is taken. The loops that count keys down depend on this false
    /// result.
    /// </summary>
    public bool AddMapAction(int iIndex, CMapAction pMapAction)
    {
        if (!m_dicMapAction.ContainsKey(iIndex))
        {
            if (pMapAction != null)
                pMapAction.m_iIndex = iIndex;
            m_dicMapAction.Add(iIndex, pMapAction);

            return true;
        }

        return false;
    }

    public int GetRound()
    {
        return m_iRound;
    }

    public int GetSort()
    {
        return m_iSort;
    }

    /// <summary>
    /// Ends the current wave sequence. Pending monster creations are cleared, and any earlier
    /// final-shoot and next-round triggers are removed before new ones are made, so repeated calls
    /// leave one of each.
    /// </summary>
    public void PlayFinalShoot(int _iRound = 0, float fDelay = 0.0f)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        pUnitManager.ClearReserveCreateMonster();

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        float fFinalShootDelay = 2.0f;

        pTriggerManager.RemoveTrigger(typeof(CTriggerFinalShoot));
        pTriggerManager.RemoveTrigger(typeof(CTriggerNextRound));
        pTriggerManager.CreateTrigger(new CTriggerFinalShoot(Time.time, fFinalShootDelay));
        // The next-round trigger fires 0.5 s after the 2 s final shoot plus fDelay, so with fDelay
        // 1 it is scheduled 3.5 s after Time.time. _iRound is passed through unchanged.
        pTriggerManager.CreateTrigger(new CTriggerNextRound(Time.time + fDelay + fFinalShootDelay + 0.5f, _iRound));
    }
    
    /// <summary>
    /// dic을 Key 기준으로 정렬
    /// </summary>
    private Dictionary<int, CMapAction> OrderByDesc(Dictionary<int, CMapAction> dic)
    {
        // Descending form of OrderBy.
        return OrderBy(dic, true);
    }
    /// <summary>
    /// Returns a new dictionary filled in sorted key order by a simple exchange sort. Keys {5, 2,
    /// 9} are inserted as 2, 5, 9, or as 9, 5, 2 with bDesc. The infinity lookups below walk the
    /// result in that insertion order to try the highest keys first.
    /// </summary>
    private Dictionary<int, CMapAction> OrderBy(Dictionary<int, CMapAction> dic, bool bDesc = false)
    {
        List<int> lstKey = new List<int>();
        Dictionary<int, CMapAction> dic_new = new Dictionary<int, CMapAction>();

        foreach (int kv in dic.Keys)
            lstKey.Add(kv);

        int iTemp = 0;

        for (int i = 0; i < lstKey.Count; i += 1)
        {
            for (int j = i + 1; j < lstKey.Count; j += 1)
            {
                // && binds tighter than ||, so this reads as ascending with a greater left key, or
                // descending with a smaller left key.
                if (!bDesc && lstKey[i] > lstKey[j] || bDesc && lstKey[i] < lstKey[j])
                {
                    iTemp = lstKey[j];
                    lstKey[j] = lstKey[i];
                    lstKey[i] = iTemp;
                }
            }
        }

        for (int i = 0; i < lstKey.Count; i += 1)
        {
            dic_new.Add(lstKey[i], dic[lstKey[i]]);
        }

        return dic_new;
    }
    /// <summary>
    /// Copies out the entries whose action type matches eAction, keeping their keys.
    /// </summary>
    private Dictionary<int, CMapAction> Select(Dictionary<int, CMapAction> dic, CMapAction.e_Action eAction)
    {
        Dictionary<int, CMapAction> dic_out = new Dictionary<int, CMapAction>();

        foreach (int kv1 in dic.Keys)
        {
            if (dic[kv1].eAction == eAction)
                dic_out.Add(kv1, dic[kv1]);
        }

        return dic_out;
    }

    public void NextRound(int _iRound = 0)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // Remaining monsters are removed before the round changes.
        pUnitManager.AllMonsterSelfDestruct();

        // A nonzero _iRound jumps straight to that round; 0 advances by one.
        if (_iRound != 0)
            m_iRound = _iRound;
        else
            m_iRound += 1;

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        // The scene for the new round is started through the map control's UI, and m_iSort is then
        // looked up for the same round.
        pMapControl.pUI.StartCoroutine(pMapControl.NextRoundGamePlayScene(0.0f, m_iRound, false));

        m_iSort = pMapControl.GetSortAtRound(m_iRound);

        // Kill, remove, gather and point tallies start from zero each round.
        m_dicKillCount.Clear();
        m_dicRemoveCount.Clear();
        m_dicGatherCount.Clear();
        m_dicKillPoint.Clear();

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            // Time conditions of the new round add their time to the game through AddGameTime.
            if (pMapCondition != null && pMapCondition.eCondition == CMapCondition.e_Condition.time && pMapCondition.iRound == m_iRound)
            {
                CMapConTime pMapConTime = (CMapConTime)pMapCondition;

                pMapConTime.AddGameTime(pGameMain);
            }
        }

        CMapAction pMapAction = null;

        foreach (int iKey in m_dicMapAction.Keys)
        {
            pMapAction = m_dicMapAction[iKey];

            if (pMapAction == null)
                continue;

            // Actions marked keep survive the round change; every other action is cleared.
            if (pMapAction.bKeepRound)
                continue;

            pMapAction.Clear();
        }

        float fTimeDelay = 0.0f;
        
        // Infinity maps re-arm their looping condition and choose the wave set for the new round.
        if (sMapInfo.eType == stMapInfo.e_Type.infinity)
        {            
            // The loop stops at the infinity condition, which leaves it in pMapCondition for the
            // reset below.
            foreach (int iKey in m_dicMapCondition.Keys)
            {
                pMapCondition = m_dicMapCondition[iKey];
                
                if (pMapCondition != null && pMapCondition.eCondition == CMapCondition.e_Condition.infinity)
                    break;
            }

            // Every tenth round (10, 20, and so on) fades out and back in, releases visuals unused
            // for 60 s and unused assets, and runs a garbage collection. The one-second fTimeDelay
            // postpones the waves and the round display to match.
            if (m_iRound % 10 == 0)
            {
                fTimeDelay = 1.0f;

                CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerBackColorMode(Time.time, 0.0f, Color.black, CGamePlay.e_BackColorMode.fadeOut, 2.0f));
                pTriggerManager.CreateTrigger(new CTriggerBackColorMode(Time.time + 1.0f, 0.0f, Color.black, CGamePlay.e_BackColorMode.fadeIn, 2.0f));

                CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

                pVisualManager.UpdateNotUseTimeRemoveVisual(60.0f);

                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }

            // Clearing bProcess lets UpdateMapCondition fire the infinity condition again.
            pMapCondition.bProcess = false;
            
            // Infinity wave actions are tried from the highest key down. Only the first one whose
            // IsNowProcess accepts the round is given the delay and run.
            foreach (int iKey2 in OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).Keys)
            {
                if (OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).ContainsKey(iKey2))
                {
                    pMapAction = OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke))[iKey2];

                    if (pMapAction != null)
                    {
                        CMapActInfinityWaveInvoke pMapActInfinity = (CMapActInfinityWaveInvoke)pMapAction;

                        if (pMapActInfinity.IsNowProcess(m_iRound))
                        {
                            pMapActInfinity.SetWaveInvokeDelay(fTimeDelay);

                            pMapAction.Action(pGameMain);
                            break;
                        }
                    }
                }
            }
        }

        // The round is stored on the user info. SetCenterRoundSet is called with 0 at fTimeDelay
        // and with the round 1.1 s later, and the target text is cleared and then set again one
        // second after. For round 20 those times are 1.0 s and 2.1 s.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow = m_iRound;
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.StartCoroutine(pUIManager.SetCenterRoundSet(fTimeDelay, 0));
        pUIManager.pGamePlayUI.StartCoroutine(pUIManager.SetCenterRoundSet(fTimeDelay + 1.1f, m_iRound));
        pUIManager.pGamePlayUI.StartCoroutine(pUIManager.ClearBattleTargetTextList(fTimeDelay));
        pUIManager.pGamePlayUI.StartCoroutine(pUIManager.SetBattleTargetTextList(fTimeDelay + 1.0f));

        Vector3 v3Place = GetStartPosition();

        // A zero start position leaves units where they are. Otherwise every user unit gets a move
        // trigger to that position after fTimeDelay.
        if (v3Place != Vector3.zero)
        {
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            CUnit pUnit = null;

            for (int i = 0; i < pUnitManager.lstUnit.Count; i += 1)
            {
                pUnit = pUnitManager.lstUnit[i];

                if (pUnit == null)
                    continue;

                if (pUnit.eUnitType != CUnit.e_UnitType.user)
                    continue;

                pTriggerManager.CreateTrigger(new CTriggerMove(fTimeDelay + Time.time, 0.1f, pUnit.iIndex, v3Place, v3Place, true));
            }
        }
    }

    /// <summary>
    /// Returns the attack value of the highest-keyed infinity wave action active in the current
    /// round, or the fixed fallback when none is active.
    /// </summary>
    public float GetInfinityAttack()
    {
        CMapAction pMapAction = null;

        foreach (int iKey in OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).Keys)
        {
            if (OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).ContainsKey(iKey))
            {
                pMapAction = OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke))[iKey];

                if (pMapAction != null)
                {
                    CMapActInfinityWaveInvoke pMapActInfinity = (CMapActInfinityWaveInvoke)pMapAction;

                    if (pMapActInfinity.IsNowProcess(m_iRound))
                        return pMapActInfinity.GetInfinityAttack();
                }
            }
        }

        return 0.02f;
    }

    /// <summary>
    /// Returns the HP value of the highest-keyed infinity wave action active in the current round,
    /// or the fixed fallback when none is active.
    /// </summary>
    public float GetInfinityHP()
    {
        CMapAction pMapAction = null;

        foreach (int iKey in OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).Keys)
        {
            if (OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke)).ContainsKey(iKey))
            {
                pMapAction = OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke))[iKey];

                if (pMapAction != null)
                {
                    CMapActInfinityWaveInvoke pMapActInfinity = (CMapActInfinityWaveInvoke)pMapAction;

                    if (pMapActInfinity.IsNowProcess(m_iRound))
                        return pMapActInfinity.GetInfinityHP();
                }
            }
        }

        return 0.03f;
    }

    /// <summary>
    /// Clears every registered action whatever its keep flag, unlike NextRound.
    /// </summary>
    public void ClearAction()
    {
        CMapAction pMapAction = null;

        foreach (int iKey in m_dicMapAction.Keys)
        {
            pMapAction = m_dicMapAction[iKey];

            if (pMapAction != null)
                pMapAction.Clear();
        }
    }

    /// <summary>
    /// Applies every stat change action that has already started to the given unit.
    /// </summary>
    public void ActiveChangeStats(CUnit pUnit)
    {
        CMapAction pMapAction = null;

        foreach (int iKey in m_dicMapAction.Keys)
        {
            pMapAction = m_dicMapAction[iKey];

            if (pMapAction == null)
                continue;

            if (pMapAction.eAction != CMapAction.e_Action.changeStats)
                continue;

            if (!pMapAction.bProcess)
                continue;

            CMapActChangeStats pMapActChangeStats = (CMapActChangeStats)pMapAction;

            pMapActChangeStats.Action(pUnit);
        }
    }

    /// <summary>
    /// BGM list set by SetActionBGM. GetActionBGM hands out this same list object, so its holders
    /// see later changes.
    /// </summary>
    private List<string> m_lstActionBGM = new List<string>();

    public List<string> GetActionBGM()
    {
        return m_lstActionBGM;
    }

    public void SetActionBGM(List<string> lstBGM)
    {
        // The sound control's current action BGM name is blanked before the list is replaced. The
        // given list's items are copied in; the list object itself is not kept.
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);

        pSoundControl.strActionBGM = string.Empty;
        m_lstActionBGM.Clear();
        m_lstActionBGM.AddRange(lstBGM);
    }

    public void ClearActionBGM()
    {
        m_lstActionBGM.Clear();
    }

    /// <summary>
    /// Registers a chain under its first point's strIndex. A null list, an empty list or a key
    /// already in use is ignored.
    /// </summary>
    public void AddMapRegenList(List<stMapRegen> lstMapRegen)
    {
        if (lstMapRegen == null)
            return;

        if (lstMapRegen.Count == 0)
            return;

        if (!m_dicMapRegen.ContainsKey(lstMapRegen[0].strIndex))
            m_dicMapRegen.Add(lstMapRegen[0].strIndex, lstMapRegen);
    }

    public int GetMaxRound()
    {
        return m_iMaxRound;
    }

    /// <summary>
    /// Reports whether the current infinity wave set is finished. iMaxCount becomes the number of
    /// sub wave keys of the highest-keyed active infinity action, and iNowCount builds up through
    /// CheckMonsterAllDead. The result is true only when every found sub wave reports all its
    /// monsters dead. With no infinity action at all, it returns false before touching the counts.
    /// </summary>
    public bool PossibleInfinityNextRound(ref int iNowCount, ref int iMaxCount)
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        Dictionary<int, CMapAction> dicMapAction = OrderByDesc(Select(m_dicMapAction, CMapAction.e_Action.infinityWaveInvoke));

        if (dicMapAction == null || dicMapAction.Count == 0)
            return false;

        iNowCount = 0;
        iMaxCount = 0;

        foreach (int iKey in dicMapAction.Keys)
        {
            if (dicMapAction.ContainsKey(iKey))
            {
                CMapActInfinityWaveInvoke pMapAction = (CMapActInfinityWaveInvoke)dicMapAction[iKey];

                if (pMapAction.IsNowProcess(m_iRound))
                {
                    bool bReady = true;

                    if (pMapAction.GetWaveInvokeIndex() == null || pMapAction.GetWaveInvokeIndex().Count == 0)
                        return false;

                    iMaxCount = pMapAction.GetWaveInvokeIndex().Count;

                    foreach (int iIndex in pMapAction.GetWaveInvokeIndex())
                    {
                        if (m_dicMapAction.ContainsKey(iIndex))
                        {
                            // Sub keys without a registered action are skipped and do not block
                            // readiness.
                            CMapActWaveInvoke pSubMapAction = (CMapActWaveInvoke)m_dicMapAction[iIndex];

                            if (!pSubMapAction.CheckMonsterAllDead(pGameMain, ref iNowCount))
                                bReady = false;
                        }
                    }

                    return bReady;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Summons waves for a non-user unit straight away. Each wave gets a new invoke action with
    /// bSpawnMonster set, which is stored under a fresh descending key and run at once.
    /// </summary>
    public void ImmediatelySummonWaveInvoke(List<int> lstWaveIndex, CUnit pUnit, Vector3 v3Position)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            return;

        if (lstWaveIndex == null)
            return;

        foreach (int iIndex in lstWaveIndex)
        {
            CMapActWaveInvoke pSubMapActWaveInvoke = new CMapActWaveInvoke(iIndex);
            pSubMapActWaveInvoke.bSpawnMonster = true;

            // When the wave's first regen point is "self", a one-off regen point at v3Position is
            // registered under a unique key. Unit 12 summoning wave 3 at Time.time 45.5 gives
            // "self12:345.5", and its ':' keeps it out of the random letter and digit picks. The
            // wave must exist in m_dicWaveInfo with at least one regen point.
            if (m_dicWaveInfo[pSubMapActWaveInvoke.iWaveIndex].lstRegenPoint[0] == "self")
            {
                pSubMapActWaveInvoke.strDivideRegenIndex = "self" + pUnit.iIndex + ":" + iIndex + Time.time;

                stMapRegen sMapRegen = new stMapRegen();
                sMapRegen.Copy(pUnit.pMonsterInfo.lstMapRegen[0]);
                sMapRegen.strIndex = pSubMapActWaveInvoke.strDivideRegenIndex;
                sMapRegen.v3Position = v3Position;
                // The regen effect copied from the unit is cleared for this one-off point.
                sMapRegen.strRegenEffect = string.Empty;

                List<stMapRegen> lstMapRegen = new List<stMapRegen>();
                lstMapRegen.Add(sMapRegen);
                AddMapRegenList(lstMapRegen);
            }

            // The key is taken from the descending counter and lowered until AddMapAction accepts
            // it, as in the parser.
            DecreeWaveRandomIndex();

            while (!AddMapAction(GetWaveRandomIndex(), pSubMapActWaveInvoke))
                DecreeWaveRandomIndex();

            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
            pSubMapActWaveInvoke.Action(pGameMain);
        }
    }

    /// <summary>
    /// Runs a group creation for a non-user unit. A new action is registered under a fresh
    /// descending key and run at once; an empty group name does nothing.
    /// </summary>
    public void ImmediatelyCreateGroup(string strGroup, CUnit pUnit, Vector3 v3Position)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            return;

        if (string.IsNullOrEmpty(strGroup))
            return;

        CMapActCreateGroup pMapActCreateGroup = new CMapActCreateGroup(strGroup);

        DecreeWaveRandomIndex();

        while (!AddMapAction(GetWaveRandomIndex(), pMapActCreateGroup))
            DecreeWaveRandomIndex();

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pMapActCreateGroup.Action(pGameMain);
    }

    /// <summary>
    /// Runs a group removal for a non-user unit the same way: fresh descending key, immediate
    /// Action call, and nothing for an empty name.
    /// </summary>
    public void ImmediatelyDestroyGroup(string strGroup, CUnit pUnit, Vector3 v3Position)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            return;

        if (string.IsNullOrEmpty(strGroup))
            return;

        CMapActDestroyGroup pMapActDestroyGroup = new CMapActDestroyGroup(strGroup);

        DecreeWaveRandomIndex();

        while (!AddMapAction(GetWaveRandomIndex(), pMapActDestroyGroup))
            DecreeWaveRandomIndex();

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pMapActDestroyGroup.Action(pGameMain);
    }

    /// <summary>
    /// 몬스터 그룹
    /// </summary>
    private Dictionary<string, List<stGroupMonster>> m_dicGroupMonster = new Dictionary<string, List<stGroupMonster>>();

    /// <summary>
    /// Returns the live member list for a group name, or null when the name was never loaded.
    /// </summary>
    public List<stGroupMonster> GetGroupMonsterList(string strGroup)
    {
        if (m_dicGroupMonster.ContainsKey(strGroup))
            return m_dicGroupMonster[strGroup];

        return null;
    }

    /// <summary>
    /// Returns the next place of the first unprocessed place condition in the current sort and
    /// round, or zero when there is none. Infinity conditions ignore the round here, as in
    /// UpdateMapCondition.
    /// </summary>
    public Vector3 GetNextPlace()
    {
        CMapCondition pMapCondition = null;

        foreach (int iKey in m_dicMapCondition.Keys)
        {
            pMapCondition = m_dicMapCondition[iKey];

            if (pMapCondition == null)
                continue;

            if (pMapCondition.iSort != m_iSort)
                continue;

            if (pMapCondition.iRound != m_iRound && pMapCondition.eCondition != CMapCondition.e_Condition.infinity)
                continue;

            if (pMapCondition.bProcess)
                continue;

            if (pMapCondition.eCondition != CMapCondition.e_Condition.place)
                continue;

            CMapConPlace pMapConPlace = (CMapConPlace)pMapCondition;

            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);

            return pMapConPlace.GetNextPlace(pGameMain);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Stores the background renderers and records each material's shader name by material name, so
    /// that BackGroundShaderRevert can restore it. The first material with a given name wins.
    /// </summary>
    public void FindBackGround(Renderer[] renderers)
    {
        m_dicBackGroundShader.Clear();

        // The freshly made array is replaced at once, so the field ends up holding the caller's
        // array itself.
        m_BackGroundRenderers = new Renderer[renderers.Length];
        m_BackGroundRenderers = renderers;

        foreach (Renderer renderers2 in m_BackGroundRenderers)
        {
            foreach (Material mtrl in renderers2.materials)
            {
                string shader = mtrl.shader.name;

                if (!m_dicBackGroundShader.ContainsKey(mtrl.name))
                    m_dicBackGroundShader.Add(mtrl.name, shader);
            }
        }
    }

    /// <summary>
    /// Gives every background material the shader loaded from strShader. Does nothing before
    /// FindBackGround has run.
    /// </summary>
    public void BackGroundShaderBlack(string strShader)
    {
        if (m_BackGroundRenderers == null)
            return;

        foreach (Renderer renderers2 in m_BackGroundRenderers)
        {
            foreach (Material mtrl in renderers2.materials)
            {
                mtrl.shader = (Shader)ResourceSwitcher.Load(strShader, typeof(Shader));
            }
        }
    }

    /// <summary>
    /// Reloads each material's recorded shader by name, which needs every material name to have
    /// been recorded by FindBackGround.
    /// </summary>
    public void BackGroundShaderRevert()
    {
        if (m_BackGroundRenderers == null)
            return;

        foreach (Renderer renderers2 in m_BackGroundRenderers)
        {
            foreach (Material mtrl in renderers2.materials)
            {
                mtrl.shader = (Shader)ResourceSwitcher.Load(m_dicBackGroundShader[mtrl.name], typeof(Shader));
            }
        }
    }

    /// <summary>
    /// Material name to original shader name, filled by FindBackGround.
    /// </summary>
    private Dictionary<string, string> m_dicBackGroundShader = new Dictionary<string, string>();
    /// <summary>
    /// Conditions by their XML index; only the first condition parsed for an index is kept.
    /// </summary>
    private Dictionary<int, CMapCondition> m_dicMapCondition = new Dictionary<int, CMapCondition>();
    /// <summary>
    /// Actions by index: XML indexes from the action section plus keys counted down from
    /// int.MaxValue for sub waves and immediate actions. Values may be null.
    /// </summary>
    private Dictionary<int, CMapAction> m_dicMapAction = new Dictionary<int, CMapAction>();
    /// <summary>
    /// Regen chains keyed by the head point's strIndex, built in LoadMapInfo and extended by
    /// AddMapRegenList.
    /// </summary>
    private Dictionary<string, List<stMapRegen>> m_dicMapRegen = new Dictionary<string, List<stMapRegen>>();
    public Dictionary<int, stWaveInfo> dicWaveInfo { get { return m_dicWaveInfo; } }
    /// <summary>
    /// Wave definitions by wave_index from both the map file and the monster table; the first
    /// definition of an index is kept.
    /// </summary>
    private Dictionary<int, stWaveInfo> m_dicWaveInfo = new Dictionary<int, stWaveInfo>();
    /// <summary>
    /// Source of keys for generated actions. It starts at int.MaxValue and is lowered before each
    /// use, so the first generated key is 2147483646.
    /// </summary>
    private int m_iWaveRandomIndex = int.MaxValue;
    /// <summary>
    /// Current round, starting at 1. Init may set it from the selected round, and NextRound
    /// advances it.
    /// </summary>
    private int m_iRound = 1;
    /// <summary>
    /// Highest round named by any parsed condition.
    /// </summary>
    private int m_iMaxRound = 1;
    /// <summary>
    /// Current sort; together with m_iRound it decides which conditions are live.
    /// </summary>
    private int m_iSort = 1;
    /// <summary>
    /// Per-index tallies read by the counter methods. LoadMapInfo and NextRound clear them.
    /// </summary>
    private Dictionary<int, int> m_dicKillCount = new Dictionary<int, int>();
    private Dictionary<int, int> m_dicRemoveCount = new Dictionary<int, int>();
    private Dictionary<int, int> m_dicGatherCount = new Dictionary<int, int>();
    private Dictionary<int, int> m_dicKillPoint = new Dictionary<int, int>();

    public int GetWaveRandomIndex()
    {
        return m_iWaveRandomIndex;
    }

    /// <summary>
    /// Lowers the key without any bound check; callers repeat it until AddMapAction accepts the
    /// key.
    /// </summary>
    public void DecreeWaveRandomIndex()
    {
        m_iWaveRandomIndex -= 1;
    }
}
