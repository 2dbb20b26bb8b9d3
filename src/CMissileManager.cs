using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// 미사일 관리. 미사일 테이블(missile_table)을 읽고, 미사일을 만들어 시작 시간에 발사하고,
/// 매 프레임 이동시키고, 끝나면 폭발(이펙트, 사운드, 범위 피해, 하위 미사일, 소환)시키고 지운다.
/// </summary>
public class CMissileManager : CManager
{
    private Dictionary<int, stMissileInfo>  m_dicMissileInfo    = new Dictionary<int, stMissileInfo>();
    /// <summary>
    /// Keyed by m_iMissileIndexCount, which is pre-incremented, so live indices start at 1 and 0
    /// means none.
    /// </summary>
    private Dictionary<int, CMissile>       m_dicMissile        = new Dictionary<int, CMissile>();
    /// <summary>
    /// Reused snapshot of the missiles, so Update can remove entries while it iterates.
    /// </summary>
    private List<CMissile>                  m_lstUpdate         = new List<CMissile>();
    private int                             m_iMissileIndexCount = 0;

    private GameObject                      m_goModelMissile;

    public CMissileManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }

    public GameObject goModelMissile
    {
        get { return m_goModelMissile; }
    }

    public override void OnDestroy()
    {
        m_dicMissile.Clear();

        m_dicMissileInfo.Clear();
    }

    public override void Init()
    {
        m_goModelMissile = GameObject.Find("ModelMissile");
    }

    /// <summary>
    /// 미사일 테이블. 행마다 속성 이름이 stMissileInfo 의 필드 이름이다 (Vector3 는 "x,y,z", 목록은 "a,b,c").
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        // Yields once before reading, so loading begins on the next frame.
        yield return null;

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "missile_table.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        if (File.Exists(strFilePath))
        {
            Stream ms = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            XElement Xmldoc = XElement.Load(XmlReader.Create(ms));
            LoadMissileTable(Xmldoc);
        }
        else
        {
            CDefine.DebugLog("CMissileManager : no " + strFilePath);
        }

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // Reported even when the file is missing, so the overall load count still completes.
        pGameMain.AddManagerLoadComplete();
    }

    void LoadMissileTable(XElement Xmldoc)
    {
        foreach (XElement Ele in Xmldoc.Elements())
        {
            // Boxed as object so reflection's SetValue writes into one shared copy; setting fields
            // on an unboxed struct would change a temporary copy.
            object sBox = new stMissileInfo();

            foreach (XAttribute Att in Ele.Attributes())
            {
                FieldInfo pField = typeof(stMissileInfo).GetField(Att.Name.ToString());
                // Attributes that match no field, and empty values, leave the field at its
                // default.
                if (pField == null || string.IsNullOrEmpty(Att.Value))
                    continue;

                pField.SetValue(sBox, ParseValue(pField.FieldType, Att.Value));
            }

            stMissileInfo sMissileInfo = (stMissileInfo)sBox;
            // Rows without an index are dropped; a repeated index replaces the earlier row.
            if (sMissileInfo.iIndex == 0)
                continue;

            m_dicMissileInfo[sMissileInfo.iIndex] = sMissileInfo;
        }

        Xmldoc.RemoveAll();
    }

    static object ParseValue(Type type, string strValue)
    {
        // Invariant culture keeps "1.5" a decimal number whatever the device locale.
        System.Globalization.CultureInfo pCulture = System.Globalization.CultureInfo.InvariantCulture;

        if (type == typeof(string)) return strValue;
        // Only "1" or "true" in any case give true; every other text is false.
        if (type == typeof(bool)) return strValue == "1" || string.Equals(strValue, "true", StringComparison.OrdinalIgnoreCase);
        // Enum names match case-insensitively; an unknown name throws and stops the load.
        if (type.IsEnum) return Enum.Parse(type, strValue, true);
        if (type == typeof(Vector3))
        {
            string[] arrValue = strValue.Split(',');
            Vector3 v3 = Vector3.zero;
            // Missing parts stay zero and extra parts are ignored: "1,2" gives (1,2,0).
            for (int i = 0; i < arrValue.Length && i < 3; ++i)
                v3[i] = float.Parse(arrValue[i], pCulture);
            return v3;
        }
        if (type == typeof(List<int>) || type == typeof(List<float>))
        {
            Type typeItem = type.GetGenericArguments()[0];
            System.Collections.IList lstValue = (System.Collections.IList)Activator.CreateInstance(type);
            foreach (string str in strValue.Split(','))
            {
                // Blank items are skipped: "1,,2" gives [1,2].
                if (str.Trim().Length > 0)
                    lstValue.Add(Convert.ChangeType(str.Trim(), typeItem, pCulture));
            }
            return lstValue;
        }

        return Convert.ChangeType(strValue, type, pCulture);
    }

    /// <summary>
    /// 테이블에 없으면 iIndex 가 0 인 빈 정보.
    /// </summary>
    public stMissileInfo GetMissileInfo(int iMissileIndex)
    {
        // A missing index returns the default struct, whose iIndex of 0 is what callers test.
        stMissileInfo sMissileInfo;
        m_dicMissileInfo.TryGetValue(iMissileIndex, out sMissileInfo);
        return sMissileInfo;
    }

    public CMissile GetMissile(int iIndex)
    {
        CMissile pMissile;
        m_dicMissile.TryGetValue(iIndex, out pMissile);
        return pMissile;
    }

    /// <summary>
    /// 중심에서 Y 회전만큼 돌린 오프셋 위치.
    /// </summary>
    public Vector3 CalcRelativeLocation(Vector3 v3Center, float fRotationY, Vector3 v3Offset)
    {
        // Example: offset (0,0,1) at rotation 90 adds (1,0,0), so the offset follows the unit's
        // facing.
        return v3Center + Quaternion.Euler(0f, fRotationY, 0f) * v3Offset;
    }

    //------------------------------------------------------------------------------------------
    // 미리 읽기
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 몬스터들이 쓰는 미사일 모델 수(발사 수만큼)와 사운드를 센다. 기본 공격 미사일과 첫 페이지 스킬 미사일.
    /// </summary>
    public void CalcCountPreMissile(ref Dictionary<string, int> dicModelCount, ref Dictionary<string, int> dicSoundCount, List<int> lstMonster)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        for (int i = 0; i < lstMonster.Count; ++i)
        {
            stCardInfo sCardInfo = pCardControl.GetCardInfo(lstMonster[i]);
            if (sCardInfo == null || sCardInfo.iIndex == 0)
                continue;

            List<int> lstMissile = new List<int>();
            if (sCardInfo.iMissileIndex != 0)
                lstMissile.Add(sCardInfo.iMissileIndex);

            // Only skill set page 0 is counted.
            stMonsterSkillSet sSkillSet = pCardControl.GetMonsterSkillSet(sCardInfo.iSkillSet, 0);
            List<int> lstSkill = new List<int>();
            if (sSkillSet.lstPassive != null) lstSkill.AddRange(sSkillSet.lstPassive);
            if (sSkillSet.lstTimeSkill != null) foreach (stMonsterSkillSet.stTimeSkill sTime in sSkillSet.lstTimeSkill) lstSkill.Add(sTime.iSkill);
            if (sSkillSet.lstHPSkill != null) foreach (stMonsterSkillSet.stHPSkill sHP in sSkillSet.lstHPSkill) lstSkill.Add(sHP.iSkill);
            if (sSkillSet.lstActive != null) foreach (stMonsterSkillSet.stActive sActive in sSkillSet.lstActive) if (sActive.lstSkill != null) lstSkill.AddRange(sActive.lstSkill);

            for (int j = 0; j < lstSkill.Count; ++j)
            {
                stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(lstSkill[j]);
                if (sMonsterSkill.lstMissileIndex != null)
                    lstMissile.AddRange(sMonsterSkill.lstMissileIndex);
            }

            for (int j = 0; j < lstMissile.Count; ++j)
            {
                stMissileInfo sMissileInfo = GetMissileInfo(lstMissile[j]);
                if (sMissileInfo.iIndex == 0)
                    continue;

                // At least one model even when btCount is 0.
                AddCount(dicModelCount, sMissileInfo.strModelFile, Mathf.Max(1, (int)sMissileInfo.btCount));
                AddCount(dicModelCount, sMissileInfo.strExplosionFile, 1);
                AddCount(dicSoundCount, sMissileInfo.strLaunchSound, 1);
                AddCount(dicSoundCount, sMissileInfo.strExplosionSound, 1);
            }
        }
    }

    static void AddCount(Dictionary<string, int> dicCount, string strKey, int iCount)
    {
        if (string.IsNullOrEmpty(strKey))
            return;

        int iHave;
        dicCount.TryGetValue(strKey, out iHave);
        // Keeps the largest count any monster needs, not the sum: monsters needing 3 and 2 of a
        // model give 3.
        dicCount[strKey] = Mathf.Max(iHave, iCount);
    }

    public void LoadPreMissile(Dictionary<string, int> dicModelCount)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        foreach (KeyValuePair<string, int> kv in dicModelCount)
        {
            // One preloaded copy per counted use, parented under the missile root.
            for (int i = 0; i < kv.Value; ++i)
                pVisualManager.PreLoadVisual(kv.Key, m_goModelMissile);
        }
    }

    //------------------------------------------------------------------------------------------
    // 생성
    //------------------------------------------------------------------------------------------
    CMissile NewMissile(stMissileInfo sMissileInfo, CUnit pUnit, int iTargetUnitIndex)
    {
        bool bGround = sMissileInfo.eKeepType == stMissileInfo.e_KeepType.ground;

        switch (sMissileInfo.eType)
        {
            // A zero offset becomes 1.
            case stMissileInfo.e_Type.trajectory:       return new CMissileTrajectory(sMissileInfo.fDegree, sMissileInfo.fOffSet != 0f ? sMissileInfo.fOffSet : 1f, iTargetUnitIndex);
            // Ground keep type picks the XZ variants for straight, bezier and bezier-trajectory
            // missiles.
            case stMissileInfo.e_Type.bezier:           return bGround ? (CMissile)new CMissileBezierXZ(sMissileInfo.v3Interval) : new CMissileBezier(sMissileInfo.fOffSet);
            case stMissileInfo.e_Type.bezierTrajectory: return bGround ? (CMissile)new CMissileBezierTrajectoryXZ(sMissileInfo.fOffSet) : new CMissileBezierTrajectory(sMissileInfo.fDegree);
            case stMissileInfo.e_Type.cluster:          return new CMissileCluster(sMissileInfo.fOffSet);
            case stMissileInfo.e_Type.spriral:          return new CMissileSpriral(sMissileInfo.fOffSet);
            case stMissileInfo.e_Type.arrowShower:      return new CMissileArrowShower(sMissileInfo.fOffSet);
            case stMissileInfo.e_Type.boomerang:        return new CMissileBoomerang(sMissileInfo.fOffSet);
            case stMissileInfo.e_Type.guided:           return new CMissileGuid(sMissileInfo.fDegree, iTargetUnitIndex);
            case stMissileInfo.e_Type.follow:           return new CMissileFollow(pUnit != null ? pUnit.iIndex : 0);
            case stMissileInfo.e_Type.turnguided:       return new CMissileTurnGuidUnit(sMissileInfo.fDegree, sMissileInfo.fOffSet, iTargetUnitIndex, sMissileInfo.fDistance);
            case stMissileInfo.e_Type.laser:            return new CMissileLaser(sMissileInfo.fDegree, sMissileInfo.fOffSet);
        }

        // Any other type flies straight.
        return bGround ? (CMissile)new CMissileStraightXZ() : new CMissileStraight();
    }

    /// <summary>
    /// 미사일을 만든다. fStartTime 에 발사되며 그 전에는 보이지 않는다. 만든 미사일의 인덱스, 못 만들면 0.
    /// v3AbsolutePosition 이 있으면 그 위치에서, 없으면 strStartPosition 본(없으면 유닛) 위치에 v3RelativePosition 을
    /// 유닛 방향으로 돌려 더한 위치에서 출발한다. 부모 미사일이 있으면 그 미사일 위치에서 출발한다.
    /// 유도 미사일은 iTargetUnitIndex 유닛(0 이면 목표 지점에 가장 가까운 적)을 따라간다.
    /// </summary>
    public int CreateMissile(CUnit pUnit, CMissile pParentMissile, Vector3 v3Target, int iMissileIndex, string strLaunchSound, int iSkillIndex, float fStartTime,
                             string strStartPosition = "", Vector3 v3RelativePosition = default(Vector3), Vector3 v3AbsolutePosition = default(Vector3),
                             CUnit.e_UnitType eTargetUnitType = CUnit.e_UnitType.monster, Vector3 v3Interval = default(Vector3), bool bPVPSynk = false, int iTargetUnitIndex = 0)
    {
        stMissileInfo sMissileInfo = GetMissileInfo(iMissileIndex);
        if (sMissileInfo.iIndex == 0)
            return 0;

        // A zero vector means no absolute position, so the parent's position fills it; an absolute
        // start exactly at the origin cannot be requested.
        if (pParentMissile != null && v3AbsolutePosition == Vector3.zero)
            v3AbsolutePosition = pParentMissile.pMove.vPosition;

        Vector3 v3End = v3Target + v3Interval;
        if (sMissileInfo.fRandPos != 0f)
        {
            // Random spread lies only in the XZ plane, within radius fRandPos.
            Vector2 v2Rand = UnityEngine.Random.insideUnitCircle * sMissileInfo.fRandPos;
            v3End.x += v2Rand.x;
            v3End.z += v2Rand.y;
        }

        // The target search uses the end point after the random spread.
        CMissile pMissile = NewMissile(sMissileInfo, pUnit, iTargetUnitIndex != 0 ? iTargetUnitIndex : SearchTargetUnit(pUnit, v3End));
        pMissile.iIndex             = ++m_iMissileIndexCount;
        pMissile.iMissileIndex      = iMissileIndex;
        pMissile.sMissileInfo       = sMissileInfo;
        pMissile.pUnit              = pUnit;
        pMissile.iSkillIndex        = iSkillIndex;
        pMissile.strLaunchSound     = strLaunchSound;
        pMissile.strStartPosition   = strStartPosition;
        pMissile.v3RelativePosition = v3RelativePosition;
        pMissile.v3AbsolutePosition = v3AbsolutePosition;
        pMissile.fStartTime         = fStartTime;
        pMissile.v3EndPos           = v3End;
        pMissile.fHitTime           = sMissileInfo.fHitTime;
        pMissile.fWarningTime       = sMissileInfo.fWarningTime;
        pMissile.bWaring            = sMissileInfo.fWarningTime > 0f && eTargetUnitType != CUnit.e_UnitType.user;
        pMissile.bSelfPosition      = sMissileInfo.eDirection == stMissileInfo.e_Direction.selfPosition;
        pMissile.bParentMissile     = pParentMissile != null;
        pMissile.bSummonWaveMonster = sMissileInfo.eSpecialType == stMissileInfo.e_SpecialType.summonWave;
        pMissile.lstManager         = lstManager;
        pMissile.pMove              = new CMove();

        pMissile.lstLaunchExplosion = new List<bool>();
        if (sMissileInfo.lstExplosionMissile != null)
        {
            for (int i = 0; i < sMissileInfo.lstExplosionMissile.Count; ++i)
                pMissile.lstLaunchExplosion.Add(false);
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        // Spawned at the end point and hidden; Launch moves and shows it.
        pMissile.pVisual = pVisualManager.AddNotUseVisual(sMissileInfo.strModelFile, false, v3End, Quaternion.identity);
        if (pMissile.pVisual == null)
            return 0;

        pMissile.sVisualIndex = pMissile.pVisual.sVisualIndex;
        if (m_goModelMissile != null)
            pMissile.pVisual.pTransform.parent = m_goModelMissile.transform;
        if (sMissileInfo.fModelSize != 0f)
            pMissile.pVisual.pTransform.localScale = pMissile.pVisual.v3Scale * sMissileInfo.fModelSize;

        // 발사 전에는 보이지도, 부딪히지도 않는다.
        pVisualManager.RendererEnable(pMissile.sVisualIndex, false);
        if (pMissile.pVisual.lstCollisionProcess != null)
        {
            for (int i = 0; i < pMissile.pVisual.lstCollisionProcess.Count; ++i)
            {
                pMissile.pVisual.lstCollisionProcess[i].SetMissile(pMissile);
                if (pUnit != null)
                    pMissile.pVisual.lstCollisionProcess[i].SetUnit(pUnit);
                pMissile.AddCollisionProcess(pMissile.pVisual.lstCollisionProcess[i]);
            }
        }
        // Collision is attached now but stays off until launch.
        pMissile.EnableAllCollision(false);

        if (pMissile.bWaring)
        {
            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            // The warning lasts at least until launch: start 2 s away with a 1 s warning shows it
            // for 2 s.
            pUIManager.AddDamageFX("Prefabs/FX/Fx_warning", v3End, sMissileInfo.fWarningScale, Mathf.Max(sMissileInfo.fWarningTime, fStartTime - Time.time), false, true);
            pMissile.pDangerMark = pUIManager.CreateAttachDangerMark(null, pMissile);
        }

        m_dicMissile.Add(pMissile.iIndex, pMissile);

        return pMissile.iIndex;
    }

    /// <summary>
    /// 유도 미사일이 따라갈 유닛 : 목표 지점에 가장 가까운, 쏜 유닛이 공격할 수 있는 유닛.
    /// </summary>
    int SearchTargetUnit(CUnit pUnit, Vector3 v3Target)
    {
        if (pUnit == null)
            return 0;

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        int iTarget = 0;
        float fNear = float.MaxValue;

        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            CUnit pOther = pUnitManager.lstUnit[i];
            // Only units the shooter can attack; with equal distance the earlier unit in the list
            // wins.
            if (pOther == null || pOther == pUnit || pUnitManager.AttackAble(pUnit, pOther) == false)
                continue;

            float fDistance = CDefine.GetDistance2D(v3Target, pOther.pMove.vPosition);
            if (fDistance < fNear)
            {
                fNear = fDistance;
                iTarget = pOther.iIndex;
            }
        }

        return iTarget;
    }

    /// <summary>
    /// 발사 : 출발 위치와 비행 시간을 정하고 보이게 한다.
    /// </summary>
    void Launch(CMissile pMissile)
    {
        stMissileInfo sMissileInfo = pMissile.sMissileInfo;
        CUnit pUnit = pMissile.pUnit;
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        Vector3 v3Start = pMissile.v3EndPos;
        float fRotationY = 0f;
        if (pUnit != null && pUnit.pMove != null)
        {
            fRotationY = pUnit.pMove.vRotation.y;
            // Start precedence: end point without a shooter, else the shooter's position or named
            // bone plus the rotated offset; an absolute position overrides both.
            v3Start = pUnit.pMove.vPosition;
            if (string.IsNullOrEmpty(pMissile.strStartPosition) == false)
                v3Start = pVisualManager.GetPositionBip(pUnit.sVisualIndex, pMissile.strStartPosition);
            v3Start = CalcRelativeLocation(v3Start, fRotationY, pMissile.v3RelativePosition);
        }
        if (pMissile.v3AbsolutePosition != Vector3.zero)
            v3Start = pMissile.v3AbsolutePosition;

        if (sMissileInfo.eDirection == stMissileInfo.e_Direction.front && sMissileInfo.fDistance != 0f)
        {
            // Front missiles end fDistance ahead along the shooter's facing but keep the original
            // end height.
            Vector3 v3End = CalcRelativeLocation(v3Start, fRotationY, new Vector3(0f, 0f, sMissileInfo.fDistance));
            v3End.y = pMissile.v3EndPos.y;
            pMissile.v3EndPos = v3End;
        }

        float fDistance = Vector3.Distance(v3Start, pMissile.v3EndPos);
        float fDuration = 1f;
        // Example: 12 units at speed 6 take 2 s. Without speed or hit time the flight takes 1 s.
        if (sMissileInfo.eType == stMissileInfo.e_Type.follow || sMissileInfo.eType == stMissileInfo.e_Type.laser || pMissile.bSelfPosition)
            fDuration = sMissileInfo.fHitTime;
        else if (sMissileInfo.fSpeedS > 0f)
            fDuration = fDistance / sMissileInfo.fSpeedS;
        else if (sMissileInfo.fHitTime > 0f)
            fDuration = sMissileInfo.fHitTime;
        // Floor keeps fScaledTime's division away from zero.
        fDuration = Mathf.Max(fDuration, 0.01f);

        // Restarted at the real launch frame, so a late frame does not shorten the flight.
        pMissile.fStartTime = Time.time;
        pMissile.fDurationTime = fDuration;
        pMissile.fMoveEndTime = Time.time + fDuration;
        // The missile lingers fEndDelayTime after it stops moving before it explodes.
        pMissile.fEndTime = pMissile.fMoveEndTime + sMissileInfo.fEndDelayTime;
        pMissile.CalcTime(v3Start);

        pVisualManager.RendererEnable(pMissile.sVisualIndex, true);
        pVisualManager.TrailRendererEnable(pMissile.sVisualIndex, true);
        pMissile.EnableAllCollision(true);

        if (sMissileInfo.fShadowScale != 0f)
        {
            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            pMissile.pObjectShadowVisual = pUIManager.CreateAttachShadow(null, pMissile, "Prefabs/FX/FX_blackshadow", sMissileInfo.fShadowScale);
        }

        if (pMissile.bLaunchSound == false && string.IsNullOrEmpty(pMissile.strLaunchSound) == false)
        {
            CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
            pSoundManager.AddPlay(pMissile.strLaunchSound);
        }
        // Set even without a sound, so a launch sound never plays twice.
        pMissile.bLaunchSound = true;
        pMissile.bLaunchEnable = true;
    }

    //------------------------------------------------------------------------------------------
    // 갱신
    //------------------------------------------------------------------------------------------
    public override void Update()
    {
        m_lstUpdate.Clear();
        m_lstUpdate.AddRange(m_dicMissile.Values);

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        for (int i = 0; i < m_lstUpdate.Count; ++i)
        {
            CMissile pMissile = m_lstUpdate[i];
            // A missile earlier in this pass may already have removed this one.
            if (m_dicMissile.ContainsKey(pMissile.iIndex) == false)
                continue;

            // 멈춤 동안은 시간도 같이 밀린다.
            if (pMissile.bThePause)
            {
                // Shifting all timers by the frame time keeps the flight from progressing while
                // paused.
                DelayTime(pMissile, Time.deltaTime);
                continue;
            }

            if (Time.time < pMissile.fStartTime)
                continue;

            if (pMissile.bLaunchEnable == false)
                Launch(pMissile);

            pMissile.fUpdateTime = Time.time;
            pMissile.fScaledTime = Mathf.Clamp01((Time.time - pMissile.fStartTime) / pMissile.fDurationTime);

            // After fMoveEndTime the missile holds its position until fEndTime.
            if (Time.time <= pMissile.fMoveEndTime)
            {
                pMissile.pMove.vPrePosition = pMissile.pMove.vPosition;
                pMissile.Update();
                pMissile.UpdateGround();
                if (pMissile.sMissileInfo.bBound)
                    pMissile.UpdateBound();
                pMissile.UpdateRotation();
            }
            pMissile.UpdateColor();

            pMissile.pVisual.pTransform.position = pMissile.pMove.vPosition;
            pMissile.pVisual.pTransform.rotation = Quaternion.Euler(pMissile.pMove.vRotation);

            pUIManager.UpdatePositionToShadow(pMissile.pObjectShadowVisual, pMissile.pVisual);
            pUIManager.UpdatePositionToDangerMark(pMissile.pDangerMark, pMissile.pMove, pMissile.pVisual, null, pMissile);

            UpdateExplosionMissile(pMissile);

            if (pMissile.fEndTime <= Time.time)
            {
                // Explosion reads the position and shooter, so it must run before removal.
                Explosion(pMissile);
                RemoveMissile(pMissile.iIndex);
            }
        }
    }

    /// <summary>
    /// 테이블의 하위 미사일들을 정해진 시간에 이 미사일 위치에서 발사한다.
    /// </summary>
    void UpdateExplosionMissile(CMissile pMissile)
    {
        stMissileInfo sMissileInfo = pMissile.sMissileInfo;
        if (sMissileInfo.lstExplosionMissile == null || sMissileInfo.lstExplosionTime == null)
            return;

        // Pairs missiles with times up to the shorter list; lstLaunchExplosion is sized to
        // lstExplosionMissile in CreateMissile.
        for (int i = 0; i < sMissileInfo.lstExplosionMissile.Count && i < sMissileInfo.lstExplosionTime.Count; ++i)
        {
            // Times count from launch and shift with pauses; each entry fires once.
            if (pMissile.lstLaunchExplosion[i] || Time.time < pMissile.fStartTime + sMissileInfo.lstExplosionTime[i])
                continue;

            pMissile.lstLaunchExplosion[i] = true;

            stMissileInfo sChild = GetMissileInfo(sMissileInfo.lstExplosionMissile[i]);
            // The child starts at this missile's current position, aims at its end point and
            // launches at once.
            CreateMissile(pMissile.pUnit, pMissile, pMissile.v3EndPos, sChild.iIndex, sChild.strLaunchSound, pMissile.iSkillIndex, Time.time);
        }
    }

    /// <summary>
    /// 도착 : 폭발 이펙트와 사운드, 범위 피해, 지면 도착 소환.
    /// </summary>
    void Explosion(CMissile pMissile)
    {
        stMissileInfo sMissileInfo = pMissile.sMissileInfo;
        Vector3 v3Position = pMissile.pMove.vPosition;

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, v3Position, sMissileInfo.fExplosionScale, 0f, false, false);

        if (string.IsNullOrEmpty(sMissileInfo.strExplosionSound) == false)
        {
            CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
            pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
        }

        // Both invoke kinds are offered; only the one matching the table acts, and only once.
        SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGround);
        SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit);

        // Effects, sound and summons still occur when there is no damage range or no shooter.
        if (sMissileInfo.fHitRange <= 0f || pMissile.pUnit == null)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // Copied because damage processing may change the unit list.
        List<CUnit> lstUnit = new List<CUnit>(pUnitManager.lstUnit);
        for (int i = 0; i < lstUnit.Count; ++i)
        {
            CUnit pOther = lstUnit[i];
            if (pOther == null || pOther.pMove == null)
                continue;
            // Range is horizontal only; height is ignored.
            if (CDefine.GetDistance2D(v3Position, pOther.pMove.vPosition) > sMissileInfo.fHitRange)
                continue;
            if (pUnitManager.AttackAble(pMissile.pUnit, pOther, false, true) == false)
                continue;

            float fDamage = pUnitManager.CalcDamage(pMissile.pUnit, pOther, 0f, CUnitManager.e_CriticalType.none, sMissileInfo.fAttackFactor, pMissile.iMissileIndex, pMissile.iSkillIndex, 1f);
            pUnitManager.DamageProcess(pMissile.pUnit, pOther, pOther.GetHitPos(), fDamage, false, CCollisionProcess.e_CollisionPart.BODY, sMissileInfo.fAttackFactor, 0f,
                                       pMissile.iMissileIndex, pMissile.iSkillIndex, 1f, CInput.e_AutoFire.none, sMissileInfo.eDamageType, false);
        }
    }

    void DelayTime(CMissile pMissile, float fTime)
    {
        pMissile.fStartTime += fTime;
        pMissile.fMoveEndTime += fTime;
        pMissile.fEndTime += fTime;
    }

    //------------------------------------------------------------------------------------------
    // 제거, 제어
    //------------------------------------------------------------------------------------------
    public void RemoveMissile(int iIndex)
    {
        CMissile pMissile = GetMissile(iIndex);
        if (pMissile == null)
            return;

        // Removed from the dictionary first, so a repeated call returns at the null check.
        m_dicMissile.Remove(iIndex);

        pMissile.EnableAllCollision(false);
        if (pMissile.pVisual != null && pMissile.pVisual.lstCollisionProcess != null)
        {
            for (int i = 0; i < pMissile.pVisual.lstCollisionProcess.Count; ++i)
                pMissile.pVisual.lstCollisionProcess[i].SetMissile(null);
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        if (pMissile.pObjectShadowVisual != null)
            pVisualManager.SetUseVisual(pMissile.pObjectShadowVisual.sVisualIndex, false);
        if (pMissile.pDangerMark != null)
            pVisualManager.SetUseVisual(pMissile.pDangerMark.sVisualIndex, false);
        // Visuals go back to the visual manager as unused rather than being destroyed.
        pVisualManager.SetUseVisual(pMissile.sVisualIndex, false);

        pMissile.pObjectShadowVisual = null;
        pMissile.pDangerMark = null;
    }

    /// <summary>
    /// 유닛이 예약만 하고 아직 쏘지 않은 미사일을 지운다.
    /// </summary>
    public void RemoveMissileBeforeStartDelay(CUnit pUnit)
    {
        RemoveUnitMissile(pUnit, false);
    }

    /// <summary>
    /// 아직 쏘지 않은 미사일과 유닛을 따라다니는 미사일을 지운다.
    /// </summary>
    public void RemoveMissileBeforeStartDelayAndFollowTarget(CUnit pUnit)
    {
        RemoveUnitMissile(pUnit, true);
    }

    void RemoveUnitMissile(CUnit pUnit, bool bFollow)
    {
        if (pUnit == null)
            return;

        // Indices are collected first because removing from m_dicMissile during its enumeration
        // throws.
        List<int> lstRemove = new List<int>();
        foreach (CMissile pMissile in m_dicMissile.Values)
        {
            if (pMissile.pUnit != pUnit)
                continue;

            // Unlaunched missiles always go; follow missiles only when bFollow is set.
            if (pMissile.bLaunchEnable == false || (bFollow && pMissile.sMissileInfo.eType == stMissileInfo.e_Type.follow))
                lstRemove.Add(pMissile.iIndex);
        }

        for (int i = 0; i < lstRemove.Count; ++i)
            RemoveMissile(lstRemove[i]);
    }

    /// <summary>
    /// 유닛의 아직 쏘지 않은 미사일 발사를 fTime 만큼 늦춘다.
    /// </summary>
    public void DelayMissile(int iUnitIndex, float fTime)
    {
        foreach (CMissile pMissile in m_dicMissile.Values)
        {
            // Only timer fields change, so enumerating the dictionary here is fine.
            if (pMissile.pUnit != null && pMissile.pUnit.iIndex == iUnitIndex && pMissile.bLaunchEnable == false)
                DelayTime(pMissile, fTime);
        }
    }

    /// <summary>
    /// iIndex 유닛의 적이 쏜, 부술 수 있는 미사일 중 범위 안의 것을 부순다. 하나라도 부수면 true.
    /// bCheckStart 면 발사된 것만, bCheckHeight 면 높이 차도 범위 안이어야 한다.
    /// </summary>
    public bool DestroyMissileAtRange(int iIndex, Vector3 v3Position, float fRange, bool bCheckStart, bool bCheckHeight)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // An unknown unit gives null, and then missiles from any shooter qualify.
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        List<int> lstRemove = new List<int>();
        foreach (CMissile pMissile in m_dicMissile.Values)
        {
            if (pMissile.sMissileInfo.eDestroy != stMissileInfo.e_Destroy.possible)
                continue;
            if (pMissile.pUnit == null || (pUnit != null && pUnitManager.AttackAble(pUnit, pMissile.pUnit, false, false) == false))
                continue;
            if (bCheckStart && pMissile.bLaunchEnable == false)
                continue;
            if (CDefine.GetDistance2D(v3Position, pMissile.pMove.vPosition) > fRange)
                continue;
            // Together with the 2D test this makes a cylinder of radius and half-height fRange.
            if (bCheckHeight && Mathf.Abs(v3Position.y - pMissile.pMove.vPosition.y) > fRange)
                continue;

            lstRemove.Add(pMissile.iIndex);
        }

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        for (int i = 0; i < lstRemove.Count; ++i)
        {
            CMissile pMissile = GetMissile(lstRemove[i]);
            // Only the explosion effect plays; no damage, sound or summon, since Explosion is not
            // called.
            pUIManager.AddDamageFX(pMissile.sMissileInfo.strExplosionFile, pMissile.pMove.vPosition, pMissile.sMissileInfo.fExplosionScale, 0f, false, false);
            RemoveMissile(lstRemove[i]);
        }

        return lstRemove.Count > 0;
    }

    /// <summary>
    /// 범위 안(bAll 이 아니면 pAttack 의 적이 쏜) 미사일을 fTime 동안 멈춘다.
    /// </summary>
    public void ThePause(bool bValue, CUnit pAttack, Vector3 v3Pos, float fDistance, float fTime, bool bAll = false)
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        foreach (CMissile pMissile in m_dicMissile.Values)
        {
            // Unpausing clears every missile, ignoring range and shooter.
            if (bValue == false)
            {
                pMissile.bThePause = false;
                continue;
            }

            if (bAll == false && (pMissile.pUnit == null || pUnitManager.AttackAble(pAttack, pMissile.pUnit, false, false) == false))
                continue;
            // Missiles exactly at fDistance are excluded.
            if (CDefine.GetDistance2D(v3Pos, pMissile.pMove.vPosition) >= fDistance)
                continue;

            // Each pause runs as a trigger lasting fTime.
            pTriggerManager.CreateTrigger(new CTriggerThePauseMissile(Time.time, fTime, pMissile.iIndex));
        }
    }

    /// <summary>
    /// 소환 미사일 : 발동 시점이 맞으면 테이블 값(웨이브 번호들)의 웨이브를 미사일 위치에 한번 소환한다.
    /// </summary>
    public void SummonWaveMonster(CMissile pMissile, stMissileInfo.e_SpecialInvoke eSpecialInvoke)
    {
        if (pMissile == null || pMissile.bSummonWaveMonster == false)
            return;

        stMissileInfo sMissileInfo = pMissile.sMissileInfo;
        if (sMissileInfo.eSpecialType != stMissileInfo.e_SpecialType.summonWave || sMissileInfo.eSpecialInvoke != eSpecialInvoke)
            return;

        // Cleared before summoning, so a missile summons at most once.
        pMissile.bSummonWaveMonster = false;

        List<int> lstWaveIndex = new List<int>();
        if (sMissileInfo.lstSpecialValue != null)
        {
            for (int i = 0; i < sMissileInfo.lstSpecialValue.Count; ++i)
                lstWaveIndex.Add((int)sMissileInfo.lstSpecialValue[i]);
        }

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        pMapManager.ImmediatelySummonWaveInvoke(lstWaveIndex, pMissile.pUnit, pMissile.pMove.vPosition);
    }
}
