/*
 * Loads an encrypted stage table from streaming assets into map and monster-image records, builds
 * lookup indexes over them, and tracks per-map clear records plus one randomly chosen scene per
 * round of play. LoadFromFile decrypts and parses the file, LoadMapTable fills m_dicMapInfo and
 * the category, hunt, dungeon and mirror indexes, and CalcTypeMaxMapCount then runs over the
 * filled dictionary. Stage order comes from iCalcOrderZoneMapSubNo, which the first, previous,
 * next and last stage searches scan linearly. Clear records live in m_dicClearMapInfo and are
 * merged by AddClearMapInfo. The scene methods expect InitGamePlayScene, then AddGamePlayScene and
 * ListUpGamePlayScene, before rounds are loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Xml.Linq;
using System.IO;

public class CMapControl : CControl
{
    //!< 생성자
    public CMapControl(CControl.EControlID eControlID, float fUpdateTime):base(eControlID, fUpdateTime)
    {
    }

    //!< 소멸자
    override public void OnDestroy()
    {
        // Only m_dicMapInfo is emptied here; the other index dictionaries keep their entries.
        // After the field is nulled, any lookup through this control throws, so nothing may call
        // it after OnDestroy.
        ClearMapInfo();
        m_dicMapInfo = null;
    }

    //!< 맵 정보 초기화
    private void ClearMapInfo()
    {
        // Keys are copied to a separate list first because a Dictionary cannot be changed while
        // its Keys collection is being enumerated.
        List<int> lstKey = new List<int>();
        foreach(int key in m_dicMapInfo.Keys)
        {
            lstKey.Add(key);
        }

        for (int count = 0; count < lstKey.Count; count++)
        {
            m_dicMapInfo.Remove(lstKey[count]);
        }
        // The dictionary is already empty after the removal loop, so Clear only repeats that
        // result.
        m_dicMapInfo.Clear();

        lstKey.Clear();
        lstKey = null;
    }

    override public void Init()
    {
    }

    override public IEnumerator LoadFromFile()
    {
        // Guards against parsing twice. A second parse would add every stage again to the category
        // and hunt lists, because duplicate indexes are rejected only in m_dicMapInfo.
        if (GetLoadFromFileComplete())
        {
            yield break;
        }

        // TryLoadFromFile is called before any reading, and LoadFromFileComplete only after
        // parsing finishes, so the completion check above stays false for the whole time the
        // coroutine is running.
        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "Map/stage_table.lkt";

        // The name loses its extension here, and Path.GetFileName below leaves it unchanged. The
        // decryption key is therefore the fixed prefix followed by stage_table.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;
        // On these platform and resource-mode combinations the file is fetched through WWW and the
        // coroutine yields until the download ends. Every other case reads and decrypts straight
        // from the file path without yielding.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;
                // A download error is only logged. Decryption and XML parsing still run on
                // whatever bytes the request returned.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }
                Stream s = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "DATA_KEY_PREFIX" + Path.GetFileName(strFile)));

                XmlReader r = XmlReader.Create(s);

                Xmldoc = XElement.Load(r);
            }
        }
        else
        {
            System.IO.Stream s = new System.IO.MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "DATA_KEY_PREFIX" + System.IO.Path.GetFileName(strFile)));

            System.Xml.XmlReader r = System.Xml.XmlReader.Create(s);

            Xmldoc = XElement.Load(r);

        }

        // LoadMapTable is skipped only when no element was produced. LoadFromFileComplete below
        // still runs in that case, so a failed load is not retried.
        if (Xmldoc != null)
        {
            LoadMapTable(Xmldoc);
        }

        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the top-level children of the root. Stage and dungeon elements become stMapInfo
    /// records and monster_image elements become stMonsterImage records. Any other element name is
    /// ignored.
    /// </summary>
    private void LoadMapTable(XElement Xmldoc)
    {
        string strAttribute = string.Empty;
        // Each direct child element of the root is a section. Its own children are the individual
        // records, and their attributes are the fields.
        IEnumerable<XElement> items_1depth = Xmldoc.Elements();
        foreach (var item_1depth in items_1depth)
        {
            switch (item_1depth.Name.ToString())
            {
                case "stage":
                case "dungeon":
                    {
                        IEnumerable<XElement> items_2depth = item_1depth.Elements();
                        foreach (var item_2depth in items_2depth)
                        {
                            // The four lists are created for every record, so later code can add
                            // to them without null checks even when no numbered attributes exist.
                            stMapInfo sMapInfo = new stMapInfo();
                            sMapInfo.lstBGM = new List<string>();
                            sMapInfo.lstDropItem = new List<int>();
                            sMapInfo.lstMonsterBoss = new List<string>();
                            sMapInfo.lstMonsterNormal = new List<string>();
                            IEnumerable<XAttribute> items_3depth = item_2depth.Attributes();
                            foreach (var item_3depth in items_3depth)
                            {
                                // An empty attribute is skipped, so the field keeps its default
                                // value. A non-empty value that is not a valid number throws from
                                // Parse and stops the whole load. A value too large for byte or
                                // ushort throws as well.
                                if (string.IsNullOrEmpty(item_3depth.Value))
                                {
                                    continue;
                                }

                                switch (item_3depth.Name.ToString())
                                {
                                    case "index": sMapInfo.iIndex = int.Parse(item_3depth.Value); break;
                                    case "이름": sMapInfo.strName = item_3depth.Value; break;
                                    case "지역번호": sMapInfo.usZoneNo = ushort.Parse(item_3depth.Value); break;
                                    case "맵번호": sMapInfo.usMapNo = ushort.Parse(item_3depth.Value); break;
                                    case "서브맵": sMapInfo.usSubNo = ushort.Parse(item_3depth.Value); break;
                                    case "조건맵번호": sMapInfo.iCondition = int.Parse(item_3depth.Value); break;
                                    case "오픈맵번호": sMapInfo.iOpenMap = int.Parse(item_3depth.Value); break;
                                    case "맵파일": sMapInfo.strMapFile = item_3depth.Value; break;
                                    // The enum fields are read as a byte and cast. A number with
                                    // no matching enum member is stored as it stands, without an
                                    // error.
                                    case "카테고리": sMapInfo.eCategory = (stMapInfo.e_Category)(byte.Parse(item_3depth.Value)); break;
                                    case "타입": sMapInfo.eType = (stMapInfo.e_Type)(byte.Parse(item_3depth.Value)); break;
                                    case "조건": sMapInfo.eGoCondition = (stMapInfo.e_GoCondition)(byte.Parse(item_3depth.Value)); break;
                                    case "난이도": sMapInfo.eDifficult = (CGlobalUI.E_DIFFICULT)(byte.Parse(item_3depth.Value)); break;
                                    case "gold_min": sMapInfo.iRewardGoldMin = int.Parse(item_3depth.Value); break;
                                    case "gold_max": sMapInfo.iRewardGoldMax = int.Parse(item_3depth.Value); break;
                                    case "name_code": sMapInfo.iCodeName = int.Parse(item_3depth.Value); break;
                                    case "continent_code": sMapInfo.iCodeContinent = int.Parse(item_3depth.Value); break;
                                    case "area_code": sMapInfo.iCodeArea = int.Parse(item_3depth.Value); break;
                                    case "explain_code": sMapInfo.iCodeExplain = int.Parse(item_3depth.Value); break;
                                    // The boolean flags are true only when the value parses to
                                    // exactly 1; any other byte, such as 2, gives false.
                                    case "보스": sMapInfo.bBossStage = (byte.Parse(item_3depth.Value) == 1); break;
                                    case "hunter_rank": sMapInfo.bHunterRank = (byte.Parse(item_3depth.Value) == 1); break;
                                    case "명예포인트_스": sMapInfo.iHonorStage = int.Parse(item_3depth.Value); break;
                                    case "명예포인트_장": sMapInfo.iHonorArea = int.Parse(item_3depth.Value); break;
                                    case "event_monster": sMapInfo.bEventMonster = (byte.Parse(item_3depth.Value) == 1); break;
                                    case "relic": sMapInfo.bRelic = (byte.Parse(item_3depth.Value) == 1); break;
                                    case "statue": sMapInfo.usStatue = ushort.Parse(item_3depth.Value); break;
                                    case "cash": sMapInfo.usCash = ushort.Parse(item_3depth.Value); break;
                                    case "round": sMapInfo.usRound = ushort.Parse(item_3depth.Value); break;
                                    case "continue_ruby": sMapInfo.btContinue = byte.Parse(item_3depth.Value); break;
                                    case "획득골드": sMapInfo.iStageGold = int.Parse(item_3depth.Value); break;
                                    case "획득경험치": sMapInfo.iStageExp = int.Parse(item_3depth.Value); break;
                                    case "헌터경험치": sMapInfo.iHunterExp = int.Parse(item_3depth.Value); break;
                                    case "승리행동력": sMapInfo.btWinEnergy = byte.Parse(item_3depth.Value); break;
                                    case "실패행동력": sMapInfo.btLoseEnergy = byte.Parse(item_3depth.Value); break;
                                    case "도전횟수": sMapInfo.btTryCount = byte.Parse(item_3depth.Value); break;
                                    case "제한랭크": sMapInfo.sLimitRank = short.Parse(item_3depth.Value); break;
                                    case "제한캐릭수": sMapInfo.btLimitPlayer = byte.Parse(item_3depth.Value); break;
                                    case "firclearItem": sMapInfo.iFirstClearItem = int.Parse(item_3depth.Value); break;
                                    case "firstclearCount": sMapInfo.iFirstClearItemCount = int.Parse(item_3depth.Value); break;
                                }
                            }

                            // 노멀, 하드 계산 순서용 값 넣어주기
                            if (sMapInfo.eType == stMapInfo.e_Type.normal || sMapInfo.eType == stMapInfo.e_Type.hard)
                            {
                                // The packed order key weights zone by 10000, map by 100 and
                                // sub-map by 1. For example, zone 2, map 3, sub 4 gives 20304.
                                // Ordering holds only while map and sub numbers stay below 100.
                                // Types other than normal and hard never get this key set here.
                                sMapInfo.iCalcOrderZoneMapSubNo = (int)(sMapInfo.usZoneNo * 10000 + sMapInfo.usMapNo * 100 + sMapInfo.usSubNo);
                            }

                            // Numbered attributes are read from 1 upward and stop at the first
                            // missing number. For example, bgm1, bgm2 and bgm4 yield two entries,
                            // and bgm4 is never read. Unlike the attribute loop above, these loops
                            // keep empty values.
                            byte btCount = 1;
                            strAttribute = "bgm" + btCount;
                            while (item_2depth.Attribute(strAttribute) != null)
                            {
                                sMapInfo.lstBGM.Add(item_2depth.Attribute(strAttribute).Value);
                                strAttribute = "bgm" + ++btCount;
                            }

                            btCount = 1;
                            strAttribute = "boss" + btCount;
                            while (item_2depth.Attribute(strAttribute) != null)
                            {
                                sMapInfo.lstMonsterBoss.Add(item_2depth.Attribute(strAttribute).Value);
                                strAttribute = "boss" + ++btCount;
                            }

                            btCount = 1;
                            strAttribute = "monster" + btCount;
                            while (item_2depth.Attribute(strAttribute) != null)
                            {
                                sMapInfo.lstMonsterNormal.Add(item_2depth.Attribute(strAttribute).Value);
                                strAttribute = "monster" + ++btCount;
                            }

                            // When an index appears twice, only the first record stays in
                            // m_dicMapInfo. The duplicate is still added to the category, hunt,
                            // dungeon and mirror indexes below.
                            if (!m_dicMapInfo.ContainsKey(sMapInfo.iIndex))
                            {
                                m_dicMapInfo.Add(sMapInfo.iIndex, sMapInfo);
                            }
                            else
                            {
                                CDefine.DebugLog("맵 중복키:" + sMapInfo.iIndex);
                            }
                            // The category index is built in two levels, category and then type.
                            // Each list keeps the records in file order, not in order-key order.
                            if (!m_dicSortCategoryMapInfo.ContainsKey(sMapInfo.eCategory))
                            {
                                m_dicSortCategoryMapInfo.Add(sMapInfo.eCategory, new Dictionary<stMapInfo.e_Type, List<stMapInfo>>());
                            }
                            if (!m_dicSortCategoryMapInfo[sMapInfo.eCategory].ContainsKey(sMapInfo.eType))
                            {
                                m_dicSortCategoryMapInfo[sMapInfo.eCategory].Add(sMapInfo.eType, new List<stMapInfo>());
                            }
                            m_dicSortCategoryMapInfo[sMapInfo.eCategory][sMapInfo.eType].Add(sMapInfo);

                            // Only hunt-category records whose map number is exactly 10 go into
                            // the hunt index, grouped by type.
                            if (sMapInfo.usMapNo == 10 && sMapInfo.eCategory == stMapInfo.e_Category.hunt)
                            {
                                if (!m_dicSortFirstHuntMapInfo.ContainsKey(sMapInfo.eType))
                                {
                                    m_dicSortFirstHuntMapInfo.Add(sMapInfo.eType, new List<stMapInfo>());
                                }
                                m_dicSortFirstHuntMapInfo[sMapInfo.eType].Add(sMapInfo);
                            }

                            // Only the first dungeon-category record of each type met in file
                            // order is kept. Later records of that type are ignored.
                            if (sMapInfo.eCategory == stMapInfo.e_Category.dungeon)
                            {
                                if (!m_dicSortFirstDungeonMapInfo.ContainsKey(sMapInfo.eType))
                                {
                                    m_dicSortFirstDungeonMapInfo.Add(sMapInfo.eType, sMapInfo);
                                }
                            }

                            // Mirror records contribute their zone number once each.
                            // GetDayTypeTryCount later picks from this list by slot.
                            if (sMapInfo.eType == stMapInfo.e_Type.mirror && !m_lstMirrorCharacter.Exists(value => sMapInfo.usZoneNo == value))
                            {
                                m_lstMirrorCharacter.Add(sMapInfo.usZoneNo);
                            }
                        }
                    }
                    break;

                case "monster_image":
                    {
                        IEnumerable<XElement> items_2depth = item_1depth.Elements();
                        foreach (var item_2depth in items_2depth)
                        {
                            stMonsterImage sMonsterImage = new stMonsterImage();
                            sMonsterImage.lstMonsterBoss = new List<string>();
                            sMonsterImage.lstMonsterNormal = new List<string>();
                            IEnumerable<XAttribute> items_3depth = item_2depth.Attributes();
                            foreach (var item_3depth in items_3depth)
                            {
                                if (string.IsNullOrEmpty(item_3depth.Value))
                                {
                                    continue;
                                }

                                switch (item_3depth.Name.ToString())
                                {
                                    case "index": sMonsterImage.iIndex = int.Parse(item_3depth.Value); break;
                                }
                            }

                            byte btCount = 1;
                            strAttribute = "boss" + btCount;
                            while (item_2depth.Attribute(strAttribute) != null)
                            {
                                sMonsterImage.lstMonsterBoss.Add(item_2depth.Attribute(strAttribute).Value);
                                strAttribute = "boss" + ++btCount;
                            }

                            btCount = 1;
                            strAttribute = "monster" + btCount;
                            while (item_2depth.Attribute(strAttribute) != null)
                            {
                                sMonsterImage.lstMonsterNormal.Add(item_2depth.Attribute(strAttribute).Value);
                                strAttribute = "monster" + ++btCount;
                            }

                            if (!m_dicMonsterImage.ContainsKey(sMonsterImage.iIndex))
                            {
                                m_dicMonsterImage.Add(sMonsterImage.iIndex, sMonsterImage);
                            }
                            else
                            {
                                CDefine.DebugLog("맵 중복키:" + sMonsterImage.iIndex);
                            }
                        }
                    }
                    break;
                default: break;
            }
        }

        // Runs after every section is parsed, because it counts over the finished m_dicMapInfo.
        CalcTypeMaxMapCount();

        // Drops the parsed XML tree once every record has been copied out of it.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    override public void Update()
    {
    }

    //!< iIndex와 매칭되는 맵정보 가져오기
    public stMapInfo GetMapInfo(int iIndex)
    {
        if (m_dicMapInfo.ContainsKey(iIndex))
        {
            return m_dicMapInfo[iIndex];
        }

        return m_sTempMapInfo;
    }

    /// <summary>
    /// Behaves the same way as GetMapInfo, falling back to the shared m_sTempMonsterImage.
    /// </summary>
    public stMonsterImage GetMonsterImage(int iIndex)
    {
        if (m_dicMonsterImage.ContainsKey(iIndex))
        {
            return m_dicMonsterImage[iIndex];
        }

        return m_sTempMonsterImage;
    }

    //!< 지역번호에 해당하는 첫 스테이지
    public stMapInfo GetZoneStartStage(ushort usZone)
    {
        // Starts at int.MaxValue and keeps the smallest order key among normal maps in the zone.
        // For example, keys 10102 and 10101 leave 10101. If the zone has no normal maps,
        // int.MaxValue is passed on, nothing matches it, and the fallback record is returned.
        int iOrderZoneMapSubNo = int.MaxValue;
        foreach (int iKeyIndex in m_dicMapInfo.Keys)
        {
            if (m_dicMapInfo[iKeyIndex].eType == stMapInfo.e_Type.normal &&
                m_dicMapInfo[iKeyIndex].usZoneNo == usZone &&
                iOrderZoneMapSubNo > m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo)
            {
                iOrderZoneMapSubNo = m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo;
            }
        }

        return GetCalcOrderZoneMap(stMapInfo.e_Type.normal, iOrderZoneMapSubNo);
    }

    #region 맵 게임정보 처리 부분

    //!< 지역번호에 해당하는 스테이지 정보 얻오기
    public stMapInfo GetCalcOrderZoneMap(stMapInfo.e_Type eType, int iCalcOrderZoneMapSubNo)
    {
        // A key of 0 goes straight to the fallback. The previous-stage search ends with 0 when no
        // earlier stage exists.
        if (iCalcOrderZoneMapSubNo == 0)
        {
            return m_sTempMapInfo;
        }

        // A linear scan that returns the first record of the given type with an equal order key.
        // Dictionary enumeration decides which record wins if two records share a key.
        foreach (int iKeyIndex in m_dicMapInfo.Keys)
        {
            if (eType == m_dicMapInfo[iKeyIndex].eType &&
                m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo == iCalcOrderZoneMapSubNo)
            {
                return m_dicMapInfo[iKeyIndex];
            }
        }

        return m_sTempMapInfo;
    }

    //!< 마지막으로 클리어한 스테이지 검색
    public int GetLastClearMapInfo(stMapInfo.e_Type eType)
    {
        stMapInfo sMapInfo = null;
        int iMapIndex = 1010;
        if (eType == stMapInfo.e_Type.hard) { iMapIndex = 501010; } // 하드모드

        int iClearCount = 0;

        int iCalcOrderZoneMapSubNo = 0;

        foreach (int iKeyIndex in m_dicClearMapInfo.Keys)
        {
            sMapInfo = GetMapInfo(m_dicClearMapInfo[iKeyIndex].iMapIndex);
            if (sMapInfo.eType == eType &&
                m_dicClearMapInfo[iKeyIndex].eMapResult != CUserInfo.e_MapResult.F &&
                iCalcOrderZoneMapSubNo < sMapInfo.iCalcOrderZoneMapSubNo)
            {
                iMapIndex = sMapInfo.iIndex;
                iCalcOrderZoneMapSubNo = sMapInfo.iCalcOrderZoneMapSubNo;

                // The counter only goes up when a new maximum is found during the scan. The code
                // only uses it to tell whether any qualifying record exists.
                ++iClearCount;
            }
        }

        if (eType == stMapInfo.e_Type.hard)
        {
            // 하드 모드를 오픈하지 않았을 경우
            stClearMapInfo sClearMapInfo = GetClearMap(1080);
            // The hard type returns 0 unless the record for map 1080 exists and is marked clear.
            // This check runs after the scan, so it overrides any hard-mode result found there.
            if (sClearMapInfo == null || sClearMapInfo.bMapClear == false)
            {
                return 0;
            }
        }

        if (iClearCount == 0)
        {
            return iMapIndex;
        }

        // 현재 스테이지의 다음 스테이지
        int iIndex = GetNextStageIndex(iMapIndex);
        sMapInfo = GetMapInfo(iMapIndex);
        stMapInfo sMapInfo2 = GetMapInfo(iIndex);

        // 다음 스테이지존이 현재 스테이지존과 다르다면
        if (iIndex != 0 && sMapInfo.usZoneNo != sMapInfo2.usZoneNo)
        {
            return iIndex;
        }

        return 0;
    }
    #endregion

    //==================================================================================================
    // 클리어 상태
    //==================================================================================================
    #region 클리어 상태 처리

    //!< ClearMap Reset
    public void ResetClearMapInfo()
    {
        m_dicClearMapInfo.Clear();
    }

    //!< 던젼 모드 타입중 입장 가능 횟수 초기화
    public void ResetDungeonTypeClearMapInfo(stMapInfo.e_Type eType)
    {
        // Keys are collected before removal because entries cannot be removed while the dictionary
        // is being enumerated. Each key is both a clear-record key and a map index, which is why
        // GetMapInfo can look up its type.
        List<int> lstKey = new List<int>();
        foreach (int key in m_dicClearMapInfo.Keys)
        {
            stMapInfo sMapInfo = GetMapInfo(key);
            if (sMapInfo.eType == eType)
            {
                lstKey.Add(key);
            }
        }

        for (int count = 0; count < lstKey.Count; count++)
        {
            m_dicClearMapInfo.Remove(lstKey[count]);
        }

        lstKey.Clear();
        lstKey = null;
    }

    //!< 스테이지 클리어 테이블에 추가
    public void AddClearMapInfo(stClearMapInfo sClearMapInfo)
    {
        if (m_dicClearMapInfo.ContainsKey(sClearMapInfo.iMapIndex))
        {
            // Results are compared by their enum values, so the member with the higher value wins.
            if (sClearMapInfo.eMapResult > m_dicClearMapInfo[sClearMapInfo.iMapIndex].eMapResult)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].eMapResult = sClearMapInfo.eMapResult;
            }

            if (sClearMapInfo.iClearCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iClearCount)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iClearCount = sClearMapInfo.iClearCount;
            }

            if (sClearMapInfo.iScore > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iScore)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iScore = sClearMapInfo.iScore;
            }

            if (sClearMapInfo.iMaxRound > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iMaxRound)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iMaxRound = sClearMapInfo.iMaxRound;
            }

            if (sClearMapInfo.iDayTryCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayTryCount)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayTryCount = sClearMapInfo.iDayTryCount;
            }

            if (sClearMapInfo.iDayResetCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayResetCount)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayResetCount = sClearMapInfo.iDayResetCount;
            }

            if (sClearMapInfo.iDayRewardPartCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayRewardPartCount)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayRewardPartCount = sClearMapInfo.iDayRewardPartCount;
            }

            if (sClearMapInfo.bMapClear != false)
            {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].bMapClear = sClearMapInfo.bMapClear;
            }

            // 최신 날짜로~
            m_dicClearMapInfo[sClearMapInfo.iMapIndex].lClearTime = sClearMapInfo.lClearTime;
            m_dicClearMapInfo[sClearMapInfo.iMapIndex].dateTime = sClearMapInfo.dateTime;
        }
        else
        {
            m_dicClearMapInfo.Add(sClearMapInfo.iMapIndex, sClearMapInfo);
        }
    }

    //!< 존의 마지막 스테이지인지
    public bool IsZoneLastStage(int iMap)
    {
        // Anything that is not a normal stage is never treated as a zone's last stage.
        stMapInfo sCurrentStageInfo = GetMapInfo(iMap);
        if (sCurrentStageInfo.eType != stMapInfo.e_Type.normal)
        {
            return false;
        }

        // Treats iMap + 1 as the next stage. When that index is not in the table, the fallback
        // record's zone is used in the comparison instead.
        stMapInfo sNextStageInfo = GetMapInfo(iMap + 1);
        if (sCurrentStageInfo.usZoneNo == sNextStageInfo.usZoneNo)
        {
            return false;
        }

        return true;
    }

    //!< 스테이지 클리어 상태 추가
    public void SetClearMap(stClearMapInfo sClearMapInfo)
    {
        AddClearMapInfo(sClearMapInfo);
    }

    //!< 가장 많이 진행한 적정 라운드
    public int GetInfinityRound()
    {
        // The record at the fixed index 99099 holds the value reported here. Without that record
        // the method returns 0.
        if (m_dicClearMapInfo.ContainsKey(99099))
        {
            return m_dicClearMapInfo[99099].iMaxRound;
        }

        return 0;
    }

    //!< ClearMap List 가져오기
    public List<stClearMapInfo> GetListClearMap()
    {
        // The list is new, but its items are the stored record objects themselves, so changes to
        // them show up in m_dicClearMapInfo.
        List<stClearMapInfo> lstClearMapInfo = new List<stClearMapInfo>();
        foreach (int key in m_dicClearMapInfo.Keys)
        {
            lstClearMapInfo.Add(m_dicClearMapInfo[key]);
        }

        return lstClearMapInfo;
    }

    //==================================================================================================
    // 스테이지 클리어 관련
    //==================================================================================================
    #region 스테이지 클리어 및 미클리어 여부

    // 클리어 여부
    public bool CheckStageClear(int iMapIndex)
    {
        // A record that exists but has bMapClear false counts as not cleared. SaveOpenStage
        // creates records like that.
        if (m_dicClearMapInfo.ContainsKey(iMapIndex) && m_dicClearMapInfo[iMapIndex].bMapClear)
        {
            return true;
        }

        return false;
    }

    public System.DateTime GetStageDateTime(int iMapIndex)
    {
        if (m_dicClearMapInfo.ContainsKey(iMapIndex))
        {
            return m_dicClearMapInfo[iMapIndex].dateTime;
        }
        // DateTime.MinValue stands for "no record" and can be compared against real times.
        return System.DateTime.MinValue;
    }

    // 타입 클리어 여부
    public bool CheckClearType(stMapInfo.e_Type eType)
    {
        // Returns false at the first map of the type that is not cleared. A type with no maps
        // returns true.
        foreach (int iIndexKey in dicMapInfo.Keys)
        {
            if (dicMapInfo[iIndexKey].eType == eType)
            {
                if (CheckStageClear(iIndexKey) == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    // 구역에 해당하는 보스 스테이지 여부
    public bool CheckBossMapStage(int iMapIndex)
    {
        // Compares against the highest sub-map number among all maps with the same zone and map
        // numbers, whatever their type. For example, if sub-maps 1, 2 and 3 exist, only sub-map 3
        // gives true. An unknown index gives false.
        if (m_dicMapInfo.ContainsKey(iMapIndex))
        {
            ushort usZoneNo = m_dicMapInfo[iMapIndex].usZoneNo;
            ushort usMapNo = m_dicMapInfo[iMapIndex].usMapNo;
            ushort usSubNo = m_dicMapInfo[iMapIndex].usSubNo;

            // 해당 구역에 최대 서브맵 번호 찾기
            ushort usMaxSubMap = 0;

            foreach (int iKeyIndex in m_dicMapInfo.Keys)
            {
                if (m_dicMapInfo[iKeyIndex].usZoneNo == usZoneNo &&
                    m_dicMapInfo[iKeyIndex].usMapNo == usMapNo &&
                    m_dicMapInfo[iKeyIndex].usSubNo > usMaxSubMap)
                {
                    usMaxSubMap = m_dicMapInfo[iKeyIndex].usSubNo;
                }
            }

            // 서브맵 번호가 같다면
            return (usSubNo == usMaxSubMap);
        }

        return false;
    }

    // 다음 서브맵 클리어 여부
    public bool CheckMapSubClear(int iMapIndex)
    {
        // Returns true as soon as any higher sub-map in the same zone and map is cleared. The
        // current sub-map's own clear state is not checked.
        if (m_dicMapInfo.ContainsKey(iMapIndex))
        {
            ushort usZoneNo = m_dicMapInfo[iMapIndex].usZoneNo;
            ushort usMapNo = m_dicMapInfo[iMapIndex].usMapNo;
            ushort usSubNo = m_dicMapInfo[iMapIndex].usSubNo;

            foreach (int iKeyIndex in m_dicMapInfo.Keys)
            {
                if (m_dicMapInfo[iKeyIndex].usZoneNo == usZoneNo &&
                    m_dicMapInfo[iKeyIndex].usMapNo == usMapNo &&
                    m_dicMapInfo[iKeyIndex].usSubNo > usSubNo && CheckStageClear(iKeyIndex))
                {
                    return true;
                }
            }
        }

        return false;
    }

    //!< 이전 스테이지 인덱스
    public int GetPrevStageIndex(int iMapIndex)
    {
        // Finds the largest order key of the same type that is still below the current one. For
        // example, with keys 10101, 10102 and 10201 and a current key of 10201, the result is
        // 10102. With no smaller key the search stays at 0 and ends on the fallback.
        int iCalcOrderZoneMapSubNo = 0;
        stMapInfo sCurrentStageInfo = GetMapInfo(iMapIndex);

        foreach (int iKeyIndex in m_dicMapInfo.Keys)
        {
            if (sCurrentStageInfo.eType == m_dicMapInfo[iKeyIndex].eType &&
                sCurrentStageInfo.iCalcOrderZoneMapSubNo > m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo &&
                m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo > iCalcOrderZoneMapSubNo)
            {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo;
            }
        }

        stMapInfo sStageInfo = GetCalcOrderZoneMap(sCurrentStageInfo.eType, iCalcOrderZoneMapSubNo);
        return sStageInfo.iIndex;
    }

    //!< 다음 스테이지 인덱스
    public int GetNextStageIndex(int iMapIndex)
    {
        // This mirrors the previous-stage search and finds the smallest larger key. For example,
        // with a current key of 10102 among 10101, 10102 and 10201, the result is 10201. If no key
        // is larger, int.MaxValue matches nothing and the fallback's index is returned.
        int iCalcOrderZoneMapSubNo = int.MaxValue;
        stMapInfo sCurrentStageInfo = GetMapInfo(iMapIndex);

        foreach (int iKeyIndex in m_dicMapInfo.Keys)
        {
            if (sCurrentStageInfo.eType == m_dicMapInfo[iKeyIndex].eType &&
                sCurrentStageInfo.iCalcOrderZoneMapSubNo < m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo &&
                m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo < iCalcOrderZoneMapSubNo)
            {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo;
            }
        }

        stMapInfo sStageInfo = GetCalcOrderZoneMap(sCurrentStageInfo.eType, iCalcOrderZoneMapSubNo);
        return sStageInfo.iIndex;
    }

    //!< 마지막 (제일 높은) 스테이지 인덱스
    public int GetLastStageIndex(int iMapIndex)
    {
        // Picks the highest order key of the same type. The given index only supplies the type.
        int iCalcOrderZoneMapSubNo = int.MinValue;
        stMapInfo sCurrentStageInfo = GetMapInfo(iMapIndex);

        foreach (int iKeyIndex in m_dicMapInfo.Keys)
        {
            if (sCurrentStageInfo.eType == m_dicMapInfo[iKeyIndex].eType &&
                iCalcOrderZoneMapSubNo < m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo)
            {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKeyIndex].iCalcOrderZoneMapSubNo;
            }
        }

        stMapInfo sStageInfo = GetCalcOrderZoneMap(sCurrentStageInfo.eType, iCalcOrderZoneMapSubNo);
        return sStageInfo.iIndex;
    }

    //!< 획득한 지역번호, 맵번호, 서브맵 (ref)
    public void GetLastZoneRound(ref ushort usZoneNo, ref ushort usMapNo, ref ushort usSubNo, ref int iMaxRound)
    {
        int iMaxCalcOrderZoneMapSubNo = 1;
        bool bFind = false;

        foreach (int iMapIndex in m_dicClearMapInfo.Keys)
        {
            // 타입이 노멀만~
            stMapInfo sMapInfo = GetMapInfo(iMapIndex);
            if (sMapInfo.eType != stMapInfo.e_Type.normal) continue;

            // This threshold uses the same 10000/100/1 weights as iCalcOrderZoneMapSubNo, so it is
            // compared on the same scale as the stored keys, e.g. zone 3, map 12, sub 5 gives 31205.
            int iCalcOrderZoneMapSubNo = usZoneNo * 10000 + usMapNo * 100 + usSubNo;
            if (sMapInfo.iCalcOrderZoneMapSubNo > iCalcOrderZoneMapSubNo)
            {
                stMapInfo sClearMapInfo = GetMapInfo(iMapIndex);
                usZoneNo = sClearMapInfo.usZoneNo;
                usMapNo = sClearMapInfo.usMapNo;
                usSubNo = sClearMapInfo.usSubNo;
                iMaxRound = m_dicClearMapInfo[iMapIndex].iMaxRound;

                // Despite its name, this variable holds the chosen map index, and the block after
                // the loop reads the record back through it.
                iMaxCalcOrderZoneMapSubNo = iMapIndex;
                bFind = true;
            }
        }

        if (bFind)
        {
            stMapInfo sClearMapInfo = GetMapInfo(iMaxCalcOrderZoneMapSubNo);
            usZoneNo = sClearMapInfo.usZoneNo;
            usMapNo = sClearMapInfo.usMapNo;
            usSubNo = sClearMapInfo.usSubNo;
        }
    }

    //!< 오픈 가능 스테이지 여부
    public bool CheckOpenStage(int iIndex)
    {
        // A 0 from the previous-stage search means the stage has no predecessor of its type, so it
        // is open.
        int iPrevIndex = GetPrevStageIndex(iIndex);
        if (iPrevIndex == 0) return true;
        return CheckStageClear(iPrevIndex);
    }

    //!< 존 클리어 여부
    public bool CheckClearZone(ushort usZoneNo)
    {
        // Every map in the zone counts here, whatever its type. A single map that is not cleared
        // makes the result false.
        int iStageMapIndex = 0;
        foreach (int iIndex in m_dicMapInfo.Keys)
        {
            if (m_dicMapInfo[iIndex].usZoneNo == usZoneNo)
            {
                iStageMapIndex = m_dicMapInfo[iIndex].iIndex;
                if (!CheckStageClear(iStageMapIndex)) return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Records a stage as opened but not cleared. If a record already exists, the merge in
    /// AddClearMapInfo keeps the larger stored values and the clear flag, and only the two time
    /// fields are replaced. The time here is local DateTime.Now, not server time.
    /// </summary>
    public void SaveOpenStage(int iMapIndex)
    {
        stClearMapInfo sClearMapInfo = new stClearMapInfo();
        sClearMapInfo.iMapIndex = iMapIndex;
        sClearMapInfo.iClearCount = 0;
        sClearMapInfo.iMaxRound = 1;
        sClearMapInfo.bMapClear = false;
        sClearMapInfo.dateTime = DateTime.Now;
        sClearMapInfo.lClearTime = 0;
        sClearMapInfo.eMapResult = CUserInfo.e_MapResult.F;
        SetClearMap(sClearMapInfo);
    }

    //!< 하드맵 오픈 가능
    public bool CheckOpenHardMap()
    {
        // Uses the same map 1080 clear check as the hard-mode gate in GetLastClearMapInfo.
        stClearMapInfo sClearMapInfo = GetClearMap(1080);
        return (sClearMapInfo != null) ? (sClearMapInfo.bMapClear) : false;
    }

    #endregion

    //!< 스테이지 클리어 횟수 가져오기
    public int GetCountClearMap(int iMapIndex)
    {
        // Returns 0 when the map has no record yet. The daily counters below follow the same rule.
        int iCount = 0;
        if (dicClearMapInfo.ContainsKey(iMapIndex))
        {
            iCount = dicClearMapInfo[iMapIndex].iClearCount;
        }
        return iCount;
    }

    //!< GetClearMap 가져오기
    public stClearMapInfo GetClearMap(int iMapIndex)
    {
        // Returns null rather than a fallback, so callers must check for null, as the hard-mode
        // checks do.
        if (dicClearMapInfo.ContainsKey(iMapIndex))
        {
            return dicClearMapInfo[iMapIndex];
        }

        return null;
    }

    #region 입장 제한
    //!< 일일 도전 가능 횟수
    public int GetDayTryCount(int iMapIndex)
    {
        int iCount = 0;
        if (dicClearMapInfo.ContainsKey(iMapIndex))
        {
            iCount = dicClearMapInfo[iMapIndex].iDayTryCount;
        }

        return iCount;
    }

    //!< 일일 도전 초기화 횟수
    public int GetDayResetCount(int iMapIndex)
    {
        int iCount = 0;
        if (dicClearMapInfo.ContainsKey(iMapIndex))
        {
            iCount = dicClearMapInfo[iMapIndex].iDayResetCount;
        }

        return iCount;
    }

    //!< 일일 타입 입장 횟수
    public int GetDayTypeTryCount(stMapInfo.e_Type eType)
    {
        // Takes the date from the server clock. The weekday and mirror filters below therefore
        // follow the server's day, not the device's.
        DateTime dateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

        int iCount = 0;
        foreach (int iMapIndex in dicClearMapInfo.Keys)
        {
            stMapInfo sMapInfo = GetMapInfo(dicClearMapInfo[iMapIndex].iMapIndex);

            if (sMapInfo.eType == eType)
            {
                // 요일 던전(31) 체크
                if (eType == stMapInfo.e_Type.day_of_week && sMapInfo.usZoneNo != (ushort)dateTime.DayOfWeek)
                {
                    continue;
                }

                // 미러 던전(41) 체크
                else if (eType == stMapInfo.e_Type.mirror)
                {
                    CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
                    // The timestamp digits form yyyyMMddHHmmss. Multiplying by 0.000001 and
                    // casting to int drops the last six digits, so the seed stays the same for a
                    // whole day. Each attempt adds 100 times the attempt number.
                    long lDate = long.Parse(dateTime.ToString("yyyyMMddHHmmss"));

                    List<int> lstCharacterNo = new List<int>();
                    int iRandomSeedCount = 0;
                    // Draws character numbers until three distinct ones are found. This needs at
                    // least three distinct entries in m_lstMirrorCharacter, and a non-empty list
                    // for the modulo below.
                    while (lstCharacterNo.Count < 3)
                    {
                        int iRandomSeed = CSingleton<CRandomTable>.Instance.GetRandomNumber((int)(lDate * 0.000001 + (iRandomSeedCount * 100)));
                        int iCharacterNo = iRandomSeed % GetMirrorCharacterCount();
                        iCharacterNo = GetMirrorCharacterIndex(iCharacterNo);

                        if (!lstCharacterNo.Exists(value => iCharacterNo == value))
                        {
                            lstCharacterNo.Add(iCharacterNo);
                        }
                        ++iRandomSeedCount;
                    }

                    // A mirror record counts only when its zone number is one of today's three
                    // drawn character numbers.
                    if (!lstCharacterNo.Exists(value => sMapInfo.usZoneNo == value))
                    {
                        continue;
                    }
                }

                iCount += dicClearMapInfo[iMapIndex].iDayTryCount;
            }
        }

        return iCount;
    }

    //!< 일반 맵의 일일 도전 횟수 초기화
    public void ResetDayTryCount()
    {
        // Values are assigned to the stored record objects and no keys are added or removed, so
        // changing them during the key enumeration is allowed.
        foreach (int iMapIndex in m_dicClearMapInfo.Keys)
        {
            m_dicClearMapInfo[iMapIndex].iDayTryCount = 0;
            m_dicClearMapInfo[iMapIndex].iDayRewardPartCount = 0;
        }
    }

    public void ResetDayTryCount(int iIndex)
    {
        // An index with no record is ignored and no record is created. AddDayResetCount below
        // follows the same rule.
        if (m_dicClearMapInfo.ContainsKey(iIndex))
        {
            m_dicClearMapInfo[iIndex].iDayTryCount = 0;
            m_dicClearMapInfo[iIndex].iDayRewardPartCount = 0;
        }
    }

    public void ResetDayResetCount()
    {
        foreach (int iMapIndex in m_dicClearMapInfo.Keys)
        {
            m_dicClearMapInfo[iMapIndex].iDayResetCount = 0;
        }
    }

    public void AddDayResetCount(int iIndex)
    {
        if (m_dicClearMapInfo.ContainsKey(iIndex))
        {
            m_dicClearMapInfo[iIndex].iDayResetCount = m_dicClearMapInfo[iIndex].iDayResetCount + 1;
        }
    }
    #endregion

    #region 게임 플레이씬 유지

    public void InitGamePlayScene()
    {
        // The prefix is moved to the origin and kept alive across scene loads until
        // DestroyGamePlayScene. The scene list and current entry are reset, so AddGamePlayScene
        // calls must come after this.
        m_goGamePlayScene = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/GamePlayScene"));
        m_goGamePlayScene.transform.position = Vector3.zero;
        GameObject.DontDestroyOnLoad(m_goGamePlayScene);

        m_pGamePlayScene = null;
        m_lstGamePlayScene.Clear();
    }

    public void AddGamePlayScene(CMapCondition pMapCondition)
    {
        for(int i = 0; i < m_lstGamePlayScene.Count; i++)
        {
            // Skips a condition whose round and sort pair is already listed, so repeated
            // conditions do not add duplicate entries.
            if(m_lstGamePlayScene[i].iRound == pMapCondition.iRound && m_lstGamePlayScene[i].iSort == pMapCondition.iSort)
            {
                return;
            }
        }

        CGamePlayScene pGamePlayScene = new CGamePlayScene();
        pGamePlayScene.iRound = pMapCondition.iRound;
        pGamePlayScene.iSort = pMapCondition.iSort;
        pGamePlayScene.strName = pMapCondition.strScene;
        m_lstGamePlayScene.Add(pGamePlayScene);
    }

    /// <summary>
    /// For each round from 1 to the highest listed round, it picks a sort number at random and
    /// removes that round's entries with any other sort. Listed entries may keep no other sort.
    /// </summary>
    public void ListUpGamePlayScene()
    {
        int iRoundMax = 1;
        int iSortMax = 0;

        for (int i = 0; i < m_lstGamePlayScene.Count; i++)
        {
            if(iRoundMax<m_lstGamePlayScene[i].iRound)
            {
                iRoundMax = m_lstGamePlayScene[i].iRound;
            }
        }

        for (int j = 1; j <= iRoundMax; j++)
        {
            for (int i = 0; i < m_lstGamePlayScene.Count; i++)
            {
                if(j == m_lstGamePlayScene[i].iRound)
                {
                    if(iSortMax < m_lstGamePlayScene[i].iSort)
                    {
                        iSortMax = m_lstGamePlayScene[i].iSort;
                    }
                }
            }

            // Next(0, iSortMax) returns a value from 0 to iSortMax - 1, so the index runs from 1
            // to iSortMax. For example, sorts 1, 2 and 3 give 1, 2 or 3. A round with no entries
            // gives 1, and nothing is removed for it.
            int iIndex = CDefine.randSeed.Next(0, iSortMax) + 1;
            for (int s = 0; s < m_lstGamePlayScene.Count;s++)
            {
                if(m_lstGamePlayScene[s].iRound == j)
                {
                    if(m_lstGamePlayScene[s].iSort != iIndex)
                    {
                        m_lstGamePlayScene.RemoveAt(s);
                        // Stepping back after RemoveAt makes the next pass read the element that
                        // shifted down into the freed slot.
                        s = s - 1;
                    }
                }
            }

            // Reset so that the next round's highest sort is not raised by this round's value.
            iSortMax = 0;
        }
    }

    public int GetSortAtRound(int iRound)
    {
        for (int j = 0; j < m_lstGamePlayScene.Count; j++)
        {
            if (m_lstGamePlayScene[j].iRound == iRound)
            {
                return m_lstGamePlayScene[j].iSort;
            }
        }
        // Returns 1 when no entry exists for the round.
        return 1;
    }

    public string GetSceneNameAtRound(int iRound)
    {
        for (int j = 0; j < m_lstGamePlayScene.Count; j++)
        {
            if (m_lstGamePlayScene[j].iRound == iRound)
            {
                return m_lstGamePlayScene[j].strName;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Caches the entry for the requested round, then reports true only when its pAsyncOperation is
    /// set, at progress 1 and done. The first successful check after a pending state adds
    /// CSetBackGroundShader to the persistent object. The flag is cleared while a load is pending,
    /// so each completed load adds the component once.
    /// </summary>
    public bool IsGamePlaySceneLoadComplete(int _iRound = 1)
    {
        if ((m_pGamePlayScene != null && m_pGamePlayScene.iRound != _iRound) || m_pGamePlayScene == null)
        {
            for (int j = 0; j < m_lstGamePlayScene.Count; j++)
            {
                if (m_lstGamePlayScene[j].iRound == _iRound)
                {
                    m_pGamePlayScene = m_lstGamePlayScene[j];
                    break;
                }
            }
        }

        if (m_pGamePlayScene == null)
        {
            return false;
        }

        if (m_pGamePlayScene.pAsyncOperation == null)
        {
            return false;
        }

        if(m_pGamePlayScene.pAsyncOperation != null)
        {
            if (m_pGamePlayScene.pAsyncOperation.progress != 1 || m_pGamePlayScene.pAsyncOperation.isDone == false)
            {
                m_bLoadGamePlayScene = false;
                return false;
            }
        }

        if (m_bLoadGamePlayScene == false)
        {
            m_bLoadGamePlayScene = true;
            m_goGamePlayScene.AddComponent(typeof(CSetBackGroundShader));
        }
        return true;
    }

    public void DestroyGamePlayScene()
    {
        if (m_goGamePlayScene == null)
        {
            return;
        }

        // The current entry and the list are cleared as well, so InitGamePlayScene must run again
        // before scenes can be added.
        GameObject.Destroy(m_goGamePlayScene);
        m_goGamePlayScene = null;
        m_pGamePlayScene = null;

        m_lstGamePlayScene.Clear();
    }

    /// <summary>
    /// After the delay, handles only the first entry listed for the round. Entries with an empty
    /// name are skipped without loading.
    /// </summary>
    public IEnumerator NextRoundGamePlayScene(float fDelay, int iRound, bool bFirst)
    {
        yield return new WaitForSeconds(fDelay);

        for(int i=0;i<m_lstGamePlayScene.Count;i++)
        {
            if(m_lstGamePlayScene[i].iRound == iRound)
            {
                if (string.IsNullOrEmpty(m_lstGamePlayScene[i].strName) == false)
                {
                    m_lstGamePlayScene[i].bFirst = bFirst;
                    pUI.StartCoroutine(pUI.LoadScene(m_lstGamePlayScene[i].strName, 0f, m_lstGamePlayScene[i]));

                    // In the play state and for rounds after the first, it also creates a black
                    // fade-in trigger tagged with the round number.
                    if(CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY && iRound != 1)
                    {
                        CTriggerManager pTriggerManager = (CTriggerManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                        pTriggerManager.CreateTrigger(new CTriggerBackColorMode(Time.time, 10.0f, Color.black, CGamePlay.e_BackColorMode.fadeIn, 2.0f, m_lstGamePlayScene[i].iRound));
                    }
                }
                break;
            }
        }
    }

    public GameObject GetGamePlayScene()
    {
        return m_goGamePlayScene;
    }
    #endregion

    //!< 존의 클리어수 확인
    public int GetZoneClearCount(ushort usZone, stMapInfo.e_Type eType)
    {
        // Counts maps in the zone with the given type that have a record with bMapClear set.
        List<int> lstKey = new List<int>();
        foreach (int key in m_dicMapInfo.Keys)
        {
            if (m_dicMapInfo[key].usZoneNo == usZone && m_dicMapInfo[key].eType == eType)
            {
                lstKey.Add(key);
            }
        }

        int iClearCount = 0;
        for (int count = 0; count < lstKey.Count; count++)
        {
            if (dicClearMapInfo.ContainsKey(lstKey[count]) && dicClearMapInfo[lstKey[count]].bMapClear)
            {
                ++iClearCount;
            }
        }

        return iClearCount;
    }

    /// <summary>
    /// Counts a map whenever any record exists for it, cleared or not, so stages opened by
    /// SaveOpenStage count too. A zone with no maps of the type returns true, because 0 equals 0.
    /// </summary>
    public bool CheckZoneClear(ushort usZone, stMapInfo.e_Type eType)
    {
        List<int> lstKey = new List<int>();
        foreach (int key in m_dicMapInfo.Keys)
        {
            if (m_dicMapInfo[key].usZoneNo == usZone && m_dicMapInfo[key].eType == eType)
            {
                lstKey.Add(key);
            }
        }

        int iClearCount = 0;
        for (int count = 0; count < lstKey.Count; count++)
        {
            if (m_dicClearMapInfo.ContainsKey(lstKey[count]))
            {
                ++iClearCount;
            }
        }

        return lstKey.Count == iClearCount;
    }

    //!< 존의 별갯수 확인
    public int GetZoneStarCount(ushort usZone, stMapInfo.e_Type eType)
    {
        List<int> lstKey = new List<int>();
        foreach (int key in m_dicMapInfo.Keys)
        {
            if (m_dicMapInfo[key].usZoneNo == usZone && m_dicMapInfo[key].eType == eType)
            {
                lstKey.Add(key);
            }
        }

        int iStarCount = 0;
        for (int count = 0; count < lstKey.Count; count++)
        {
            if (m_dicClearMapInfo.ContainsKey(lstKey[count]))
            {
                // S adds 3, A adds 2, B adds 1 and other results add nothing. For example, records
                // S, B and F give 4.
                switch (m_dicClearMapInfo[lstKey[count]].eMapResult)
                {
                    case CUserInfo.e_MapResult.S: iStarCount = iStarCount + 3; break;
                    case CUserInfo.e_MapResult.A: iStarCount = iStarCount + 2; break;
                    case CUserInfo.e_MapResult.B: iStarCount = iStarCount + 1; break;
                }
            }
        }

        return iStarCount;
    }
    #endregion

    #region 맵 인덱스
    /// <summary>
    /// For each type, counts the maps that share the zone of the first map of that type met while
    /// enumerating. For example, if that map is in zone 1 and the type has eight maps in zone 1,
    /// the count is 8. On a later call the types are already present, dicFirstZone stays empty, and
    /// no counts change.
    /// </summary>
    private void CalcTypeMaxMapCount()
    {
        Dictionary<stMapInfo.e_Type, ushort> dicFirstZone = new Dictionary<stMapInfo.e_Type, ushort>();

        stMapInfo sMapInfo;
        foreach (int iIndex in m_dicMapInfo.Keys)
        {
            sMapInfo = m_dicMapInfo[iIndex];
            if (!m_dicTypeMaxMapCount.ContainsKey(sMapInfo.eType))
            {
                dicFirstZone.Add(sMapInfo.eType, sMapInfo.usZoneNo);
                m_dicTypeMaxMapCount.Add(sMapInfo.eType, 0);
            }

            if (dicFirstZone.ContainsKey(sMapInfo.eType) && dicFirstZone[sMapInfo.eType] == sMapInfo.usZoneNo)
            {
                m_dicTypeMaxMapCount[sMapInfo.eType]++;
            }
        }
    }

    public int GetTypeMaxMapCount(stMapInfo.e_Type eType)
    {
        if (m_dicTypeMaxMapCount.ContainsKey(eType))
        {
            return m_dicTypeMaxMapCount[eType];
        }

        return 0;
    }

    //!< 순서 정렬 함수
    static public int SortByOrder(stMapInfo a, stMapInfo b)
    {
        // Subtracting the keys gives negative, zero or positive in ascending order. For example,
        // 10102 - 10201 is negative, so 10102 sorts first. The packed keys are small enough that
        // the subtraction does not overflow.
        return a.iCalcOrderZoneMapSubNo - b.iCalcOrderZoneMapSubNo;
    }

    //!< 동일 지역, 모드별 순서 중 몇번째에 위치하는지
    //!< 0부터 시작!!!
    public int GetMapTypeNumber(int iIndex)
    {
        // Gets a zero-based position by collecting the maps with the same type and zone and
        // sorting them by order key. An index that is not found also returns 0, the same as the
        // first position.
        stMapInfo sMapInfo = GetMapInfo(iIndex);
        stMapInfo.e_Type eType = sMapInfo.eType;
        ushort usZoneNo = sMapInfo.usZoneNo;

        List<stMapInfo> lstInfo = new List<stMapInfo>();

        foreach (int iMapIndex in m_dicMapInfo.Keys)
        {
            sMapInfo = m_dicMapInfo[iMapIndex];
            if (sMapInfo.eType == eType && sMapInfo.usZoneNo == usZoneNo)
            {
                lstInfo.Add(sMapInfo);
            }
        }

        lstInfo.Sort(SortByOrder);

        for (int iCount = 0; iCount < lstInfo.Count; iCount++)
        {
            if (lstInfo[iCount].iIndex == iIndex)
            {
                return iCount;
            }
        }
        
        return 0;
    }

    //!< [Category][Type][]
    public Dictionary<stMapInfo.e_Type, List<stMapInfo>> GetSortCategoryMapInfo(stMapInfo.e_Category eCategory)
    {
        if (m_dicSortCategoryMapInfo.ContainsKey(eCategory))
        {
            // Returns the stored index object itself, so changes made by callers affect the index.
            return m_dicSortCategoryMapInfo[eCategory];
        }

        return null;
    }

    public List<stMapInfo> GetSortCategoryTypeMapInfo(stMapInfo.e_Category eCategory, stMapInfo.e_Type eType)
    {
        if(m_dicSortCategoryMapInfo.ContainsKey(eCategory) &&
            m_dicSortCategoryMapInfo[eCategory].ContainsKey(eType))
        {
            return m_dicSortCategoryMapInfo[eCategory][eType];
        }

        return null;
    }

    //!< Foreach로 순환 돌려서, eType 맵들을 리턴
    public List<stMapInfo> GetSortTypeMapInfo(stMapInfo.e_Type eType)
    {
        // Returns the list from the first category, in enumeration order, that holds the type.
        // Lists for the same type in other categories are not returned.
        foreach (stMapInfo.e_Category category in m_dicSortCategoryMapInfo.Keys)
        {
            if (m_dicSortCategoryMapInfo[category].ContainsKey(eType))
            {
                return m_dicSortCategoryMapInfo[category][eType];
            }
        }
        return null;
    }

    public List<stMapInfo> GetSortFirstHuntMapInfo(stMapInfo.e_Type eType)
    {
        if (m_dicSortFirstHuntMapInfo.ContainsKey(eType))
        {
            return m_dicSortFirstHuntMapInfo[eType];
        }

        return null;
    }

    public Dictionary<stMapInfo.e_Type, stMapInfo> GetSortFirstDungeonMapInfo()
    {
        return m_dicSortFirstDungeonMapInfo;
    }

    //!< 미러 던젼 캐릭 수
    public int GetMirrorCharacterCount()
    {
        return m_lstMirrorCharacter.Count;
    }

    public int GetMirrorCharacterIndex(int iSlot)
    {
        // A slot past the end of the list returns 0, which GetDayTypeTryCount then uses as a
        // character number.
        if (iSlot < m_lstMirrorCharacter.Count)
        {
            return m_lstMirrorCharacter[iSlot];
        }
        return 0;
    }

    public List<stMapInfo> GetListFirstItem(int iIndex)
    {
        List<stMapInfo> lstStageInfo = new List<stMapInfo>();
        // Collects every map whose first-clear reward item equals the given id. The result is
        // empty when none match.
        foreach (int iMapIndex in dicMapInfo.Keys)
        {
            if (dicMapInfo[iMapIndex].iFirstClearItem == iIndex)
            {
                lstStageInfo.Add(dicMapInfo[iMapIndex]);
            }
        }
        return lstStageInfo;
    }
    #endregion

    #region Get, Set 함수 모음
    public Dictionary<int, stMapInfo> dicMapInfo
    {
        get { return m_dicMapInfo; }
        // Replacing the dictionary does not rebuild the category, hunt, dungeon, mirror or
        // type-count indexes built at load time.
        set { m_dicMapInfo = value; }
    }

    public Dictionary<int, stClearMapInfo> dicClearMapInfo
    {
        get { return m_dicClearMapInfo; }
    }

    public bool bLoadGamePlayScene
    {
        get { return m_bLoadGamePlayScene; }
        set { m_bLoadGamePlayScene = value; }
    }
    #endregion

    #region 변수
    /// <summary>
    /// This shared fallback object is returned for every failed map lookup, including the
    /// stage-order searches.
    /// </summary>
    private stMapInfo m_sTempMapInfo = new stMapInfo();
    private stMonsterImage m_sTempMonsterImage = new stMonsterImage();
    private Dictionary<int, stMapInfo> m_dicMapInfo = new Dictionary<int, stMapInfo>();                                         //!< 맵 정보
    private Dictionary<int, stClearMapInfo> m_dicClearMapInfo = new Dictionary<int, stClearMapInfo>();                          //!< 맵 클리어 정보

    public int iStageCount;

    private List<CGamePlayScene> m_lstGamePlayScene = new List<CGamePlayScene>();
    /// <summary>
    /// The entry cached by IsGamePlaySceneLoadComplete for the round it last checked.
    /// </summary>
    private CGamePlayScene m_pGamePlayScene;
    /// <summary>
    /// The persistent object created by InitGamePlayScene. DestroyGamePlayScene returns at once
    /// while it is null.
    /// </summary>
    private GameObject m_goGamePlayScene;
    /// <summary>
    /// Set once a completed scene load has added the background shader component, and cleared while
    /// a load is still pending.
    /// </summary>
    private bool m_bLoadGamePlayScene;

    //! Type별 최대 갯수
    private Dictionary<stMapInfo.e_Type, int> m_dicTypeMaxMapCount = new Dictionary<stMapInfo.e_Type, int>();

    //! [Category][Type][]
    private Dictionary<stMapInfo.e_Category, Dictionary<stMapInfo.e_Type, List<stMapInfo>>> m_dicSortCategoryMapInfo = new Dictionary<stMapInfo.e_Category, Dictionary<stMapInfo.e_Type, List<stMapInfo>>>();

    //! [Type][]
    private Dictionary<stMapInfo.e_Type, List<stMapInfo>> m_dicSortFirstHuntMapInfo = new Dictionary<stMapInfo.e_Type, List<stMapInfo>>();

    //! [Type][]
    private Dictionary<stMapInfo.e_Type, stMapInfo> m_dicSortFirstDungeonMapInfo = new Dictionary<stMapInfo.e_Type, stMapInfo>();

    //! [iIndex][]
    private Dictionary<int, stMonsterImage> m_dicMonsterImage = new Dictionary<int, stMonsterImage>();

    //! 미러 던젼 캐릭 리스트
    private List<int> m_lstMirrorCharacter = new List<int>();
    #endregion
}
