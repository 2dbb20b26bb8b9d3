using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 몬스터 AI 와 스킬 실행. CUnitManager.UpdatePosition 이 몬스터마다 매 프레임 불러 준다.
///  - 이동 : 리젠 정보(stMapRegen)의 이동 AI (경로, 순찰, 배회, 재탐색, 내려오기) 와 경로 지점의 액션
///  - 공격 : AI 체크 주기마다 대상을 찾아 사정거리면 공격, 아니면 쫓아간다 (카드의 공격 AI 에 따라)
///  - 스킬 : 스킬셋의 패시브, 시간, 체력, 주기 스킬을 만들고 갱신한다. 유저 스킬(CPlayerSkill)도 만들고 갱신한다.
/// </summary>
public class CAIManager : CManager
{
    /// <summary>
    /// Keyed by unit iIndex. Holds the Time.time at which the current skill page's passives were
    /// last rebuilt, and time skills count from it. OnDestroy is the only place entries are
    /// dropped, and it drops them all.
    /// </summary>
    private Dictionary<int, float>                  m_dicSkillStartTime     = new Dictionary<int, float>();    // 유닛별 스킬 페이지 시작 시간
    /// <summary>
    /// Built once, on the first GetMonsterSkillType call, and shared by every instance.
    /// </summary>
    private static Dictionary<string, Type>         s_dicMonsterSkillType;

    public CAIManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
        m_dicSkillStartTime.Clear();
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
    }

    static bool IsAlive(CUnit pUnit)
    {
        // A null unit or a null unit info counts as dead, so callers need no separate null check.
        return pUnit != null && pUnit.pUnitInfo != null && pUnit.pUnitInfo.bDied == false;
    }

    //------------------------------------------------------------------------------------------
    // 몬스터 스킬 생성
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 스킬 종류 이름과 같은 이름의 CMonsterSkill 클래스. 이름이 다른 종류는 따로 잇는다.
    /// </summary>
    static Type GetMonsterSkillType(stMonsterSkill.e_Type eType)
    {
        // The key is the class name with the "CMonsterSkill" prefix cut off by length and
        // lowercased, so a class named CMonsterSkillRush is keyed "rush". The prefix is not
        // checked, so every concrete subclass must carry it.
        if (s_dicMonsterSkillType == null)
        {
            s_dicMonsterSkillType = new Dictionary<string, Type>();
            foreach (Type type in typeof(CMonsterSkill).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(CMonsterSkill)) && type.IsAbstract == false)
                    s_dicMonsterSkillType[type.Name.Substring("CMonsterSkill".Length).ToLower()] = type;
            }
        }

        // Both sides are lowercased, so the case of the enum name does not matter. The switch only
        // covers kinds whose class name differs, and it lets several rush kinds share one class.
        string strName = eType.ToString().ToLower();
        switch (eType)
        {
            case stMonsterSkill.e_Type.nextChange:                 strName = "nextpage"; break;
            case stMonsterSkill.e_Type.rushEndDisappear:
            case stMonsterSkill.e_Type.rushAttackEndDisappear:
            case stMonsterSkill.e_Type.rushAction:                 strName = "rush"; break;
            case stMonsterSkill.e_Type.attackEscapeAndDisappear:   strName = "escapeanddisappear"; break;
            case stMonsterSkill.e_Type.moveRandom:                 strName = "move"; break;
        }

        Type typeSkill;
        // An unknown kind leaves typeSkill null, and the caller then logs and creates nothing.
        s_dicMonsterSkillType.TryGetValue(strName, out typeSkill);
        return typeSkill;
    }

    /// <summary>
    /// 몬스터 스킬을 만들어 바로 시작한다.
    /// bActiveSkill false 면 패시브(지니고 있는 스킬), bDieIgnore 면 죽은 몬스터에게도, bOverlap 이면 같은 스킬이 있어도 만든다.
    /// bReserve 면 다른 액티브 스킬이 진행중일 때 예약만 하고 그 스킬이 끝나면 만든다.
    /// </summary>
    public CMonsterSkill CreateMonsterSkill(CUnit pUnit, int iSkillIndex, bool bActiveSkill, bool bDieIgnore = false, bool bOverlap = false, bool bReserve = true)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null || iSkillIndex == 0)
            return null;

        if (bDieIgnore == false && IsAlive(pUnit) == false)
            return null;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(iSkillIndex);
        // The table returns iIndex 0 when the index is not found.
        if (sMonsterSkill.iIndex == 0)
            return null;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;

        // Only a copy that is still running blocks a new one. A copy flagged bDestroy but not yet
        // removed by UpdateSkill does not block.
        if (bOverlap == false)
        {
            CMonsterSkill pHave = pMonsterInfo.GetHaveMonsterSkill(iSkillIndex);
            if (pHave != null && pHave.bDestroy == false)
                return null;
        }

        // The duplicate check runs first, so a duplicate is dropped rather than queued. The same
        // index can still be queued more than once.
        if (bActiveSkill && bReserve && GetActiveSkill(pUnit) != null)
        {
            pMonsterInfo.lstReserveMonsterSkill.Add(iSkillIndex);
            return null;
        }

        Type typeSkill = GetMonsterSkillType(sMonsterSkill.eType);
        if (typeSkill == null)
        {
            CDefine.DebugLog("CAIManager : no monster skill " + sMonsterSkill.eType);
            return null;
        }

        // Each skill class needs a public parameterless constructor.
        CMonsterSkill pMonsterSkill = (CMonsterSkill)Activator.CreateInstance(typeSkill);
        pMonsterSkill.SetData(pUnit, sMonsterSkill, bActiveSkill, lstManager);

        CMonsterSkillDelay pDelay = pMonsterSkill as CMonsterSkillDelay;
        if (pDelay != null)
            pDelay.SetDelay(sMonsterSkill.fTime);

        // The skill is listed before Start runs, so during its own Start it already counts for
        // GetActiveSkill and GetHaveMonsterSkill.
        pMonsterInfo.lstMonsterSkill.Add(pMonsterSkill);

        if (bActiveSkill && stMonsterSkill.IsDontMoveSkill(sMonsterSkill.eType, sMonsterSkill.bKeep))
        {
            // Set right away so IsHold stops movement this frame. UpdateSkill later recomputes the
            // flag from the list.
            pMonsterInfo.bExistDontMoveSkill = true;
        }

        // UpdateSkill only updates skills that have bStart set.
        pMonsterSkill.bStart = true;
        pMonsterSkill.Start();

        return pMonsterSkill;
    }

    /// <summary>
    /// 진행중인(끝나지 않은) 액티브 스킬.
    /// </summary>
    CMonsterSkill GetActiveSkill(CUnit pUnit)
    {
        List<CMonsterSkill> lstSkill = pUnit.pMonsterInfo.lstMonsterSkill;
        for (int i = 0; i < lstSkill.Count; ++i)
        {
            // Returns the first match in list order and skips null entries.
            if (lstSkill[i] != null && lstSkill[i].bActiveSkill && lstSkill[i].bDestroy == false)
                return lstSkill[i];
        }
        return null;
    }

    /// <summary>
    /// 지금 스킬 페이지의 패시브 스킬을 새로 만든다. 페이지의 시간, 주기 스킬 시간도 처음부터 다시 센다.
    /// bInit 이면 (생성 때) 체력 스킬 기록도 만든다.
    /// </summary>
    public void CreateMonsterPassiveSkill(CUnit pUnit, bool bInit = false)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // The old passives are cleared first, so a page change does not stack passives from two
        // pages.
        pMonsterInfo.ClearPassiveMonsterSkill();

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkillSet sSkillSet = pCardControl.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pMonsterInfo.iDoSkillPage);

        if (sSkillSet.lstPassive != null)
        {
            for (int i = 0; i < sSkillSet.lstPassive.Count; ++i)
                CreateMonsterSkill(pUnit, sSkillSet.lstPassive[i], false, true, true, false);
        }

        // One false flag per time skill, so each fires once per page.
        pMonsterInfo.lstDoTimeSkill.Clear();
        if (sSkillSet.lstTimeSkill != null)
        {
            for (int i = 0; i < sSkillSet.lstTimeSkill.Count; ++i)
                pMonsterInfo.lstDoTimeSkill.Add(false);
        }

        // Every cycle timer starts again from 0 on each page.
        pMonsterInfo.lstDoActiveSkillCycle.Clear();
        if (sSkillSet.lstActive != null)
        {
            for (int i = 0; i < sSkillSet.lstActive.Count; ++i)
                pMonsterInfo.lstDoActiveSkillCycle.Add(0f);
        }

        if (bInit)
        {
            // HP flags and the reserve queue reset only on creation, so an HP skill fires once per
            // life and not once per page.
            pMonsterInfo.lstDoHPSkill.Clear();
            if (sSkillSet.lstHPSkill != null)
            {
                for (int i = 0; i < sSkillSet.lstHPSkill.Count; ++i)
                    pMonsterInfo.lstDoHPSkill.Add(false);
            }
            pMonsterInfo.lstReserveMonsterSkill.Clear();
        }

        m_dicSkillStartTime[pUnit.iIndex] = Time.time;
    }

    //------------------------------------------------------------------------------------------
    // 몬스터 스킬 갱신
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 스킬 Update, 끝난 스킬 정리(끝난 액티브 스킬의 연결 스킬, 예약 스킬 실행), 시간 스킬과 체력 스킬.
    /// </summary>
    public void UpdateSkill(CUnit pUnit)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // The loop works on a copy because Update can add or remove skills in the live list.
        List<CMonsterSkill> lstSkill = new List<CMonsterSkill>(pMonsterInfo.lstMonsterSkill);

        for (int i = 0; i < lstSkill.Count; ++i)
        {
            CMonsterSkill pMonsterSkill = lstSkill[i];
            if (pMonsterSkill != null && pMonsterSkill.bDestroy == false && pMonsterSkill.bStart)
                pMonsterSkill.Update();
        }

        // 끝난 스킬 정리
        List<int> lstChild = new List<int>();
        // The index advances only when nothing is removed, because RemoveAt shifts the next skill
        // into slot i. Null entries stay in the list.
        for (int i = 0; i < pMonsterInfo.lstMonsterSkill.Count; )
        {
            CMonsterSkill pMonsterSkill = pMonsterInfo.lstMonsterSkill[i];
            if (pMonsterSkill == null || pMonsterSkill.bDestroy == false)
            {
                ++i;
                continue;
            }

            // Child indexes are only collected here and are created after cleanup, so the finished
            // parent no longer counts as active or as held.
            if (pMonsterSkill.bActiveSkill && pMonsterSkill.sMonsterSkill.iChild != 0)
                lstChild.Add(pMonsterSkill.sMonsterSkill.iChild);

            pMonsterInfo.lstMonsterSkill.RemoveAt(i);
        }

        pMonsterInfo.bExistDontMoveSkill = pMonsterInfo.ExistsDontMoveSkill();
        pMonsterInfo.bExistDontMoveSkill2 = pMonsterInfo.ExistsDontMoveSkill2();

        // On a dead unit, cleanup still runs, but no child, reserved, time or HP skill starts.
        if (IsAlive(pUnit) == false)
            return;

        // Children allow overlap and skip reservation, so they start even while another active
        // skill is running.
        for (int i = 0; i < lstChild.Count; ++i)
            CreateMonsterSkill(pUnit, lstChild[i], true, false, true, false);

        // 예약된 스킬 : 액티브 스킬이 없을 때 하나씩
        if (pMonsterInfo.lstReserveMonsterSkill.Count > 0 && GetActiveSkill(pUnit) == null)
        {
            // At most one reserved skill starts per call, first in first out. It is created
            // without reservation, but a copy that is still running makes it drop.
            int iSkillIndex = pMonsterInfo.lstReserveMonsterSkill[0];
            pMonsterInfo.lstReserveMonsterSkill.RemoveAt(0);
            CreateMonsterSkill(pUnit, iSkillIndex, true, false, false, false);
        }

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkillSet sSkillSet = pCardControl.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pMonsterInfo.iDoSkillPage);

        // 시간 스킬 : 페이지 시작에서 fTime 초 뒤 한번
        float fStartTime;
        // With no start time recorded, CreateMonsterPassiveSkill has not run for this unit, so
        // time skills wait.
        if (sSkillSet.lstTimeSkill != null && m_dicSkillStartTime.TryGetValue(pUnit.iIndex, out fStartTime))
        {
            // The bound uses both lists because the page data and the flags are built separately.
            for (int i = 0; i < sSkillSet.lstTimeSkill.Count && i < pMonsterInfo.lstDoTimeSkill.Count; ++i)
            {
                // Example: the page starts at 10 s and fTime is 5, so the skill fires on the first
                // frame with Time.time of 15 or more.
                if (pMonsterInfo.lstDoTimeSkill[i] || fStartTime + sSkillSet.lstTimeSkill[i].fTime > Time.time)
                    continue;

                // The flag is set even when CreateMonsterSkill reserves or rejects the skill, so
                // it is never retried.
                pMonsterInfo.lstDoTimeSkill[i] = true;
                CreateMonsterSkill(pUnit, sSkillSet.lstTimeSkill[i].iSkill, true);
            }
        }

        // 체력 스킬 : 체력 비율이 fHP(% 또는 0~1) 이하로 떨어지면 한번
        if (sSkillSet.lstHPSkill != null && pUnit.pUnitInfo.fMaxHP > 0f)
        {
            float fRate = pUnit.pUnitInfo.fHP / pUnit.pUnitInfo.fMaxHP;
            for (int i = 0; i < sSkillSet.lstHPSkill.Count && i < pMonsterInfo.lstDoHPSkill.Count; ++i)
            {
                float fHP = sSkillSet.lstHPSkill[i].fHP;
                // Values above 1 are read as percent. Example: 30 becomes 0.3, and with fHP 50 of
                // fMaxHP 200 the rate is 0.25, so the skill fires.
                if (fHP > 1f)
                    fHP *= 0.01f;

                if (pMonsterInfo.lstDoHPSkill[i] || fRate > fHP)
                    continue;

                pMonsterInfo.lstDoHPSkill[i] = true;
                CreateMonsterSkill(pUnit, sSkillSet.lstHPSkill[i].iSkill, true);
            }
        }
    }

    /// <summary>
    /// 주기 스킬 : 스킬셋의 액티브 묶음마다 fCycle 초가 차면 묶음 중 하나를 골라 쓴다 (진행중인 스킬이 있으면 예약).
    /// </summary>
    public void UpdateSkillCoolTime(CUnit pUnit)
    {
        if (IsAlive(pUnit) == false || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // A motion stop freezes every cycle timer.
        if (pMonsterInfo.lstDoActiveSkillCycle.Count == 0 || pUnit.pUnitInfo.bMotionStop)
            return;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkillSet sSkillSet = pCardControl.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pMonsterInfo.iDoSkillPage);
        if (sSkillSet.lstActive == null)
            return;

        for (int i = 0; i < sSkillSet.lstActive.Count && i < pMonsterInfo.lstDoActiveSkillCycle.Count; ++i)
        {
            // The timer grows even when fCycle is 0 or less, but such a group never fires.
            pMonsterInfo.lstDoActiveSkillCycle[i] += Time.deltaTime;

            stMonsterSkillSet.stActive sActive = sSkillSet.lstActive[i];
            if (sActive.fCycle <= 0f || pMonsterInfo.lstDoActiveSkillCycle[i] < sActive.fCycle)
                continue;

            // Any overshoot is dropped: with fCycle 4, a timer at 4.02 goes back to 0. The reset
            // comes before the empty-group check, so an empty group still restarts its cycle.
            pMonsterInfo.lstDoActiveSkillCycle[i] = 0f;

            if (sActive.lstSkill == null || sActive.lstSkill.Count == 0)
                continue;

            // The integer Random.Range excludes the upper bound, so every entry has the same
            // chance.
            int iSkill = sActive.lstSkill[UnityEngine.Random.Range(0, sActive.lstSkill.Count)];
            CreateMonsterSkill(pUnit, iSkill, true);
        }
    }

    /// <summary>
    /// 맞아서 빠진 패시브는 시간이 되면 다시 만들고, 맞아서 붙은 패시브는 시간이 되면 뗀다.
    /// </summary>
    public void UpdateAddRemovePassiveTime(CUnit pUnit)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;

        // The time and index lists are parallel. Both are removed at the same i, and the loop
        // stops at the shorter one.
        for (int i = 0; i < pMonsterInfo.lstRemovedPassiveTime.Count && i < pMonsterInfo.lstRemovedPassiveIndex.Count; )
        {
            if (pMonsterInfo.lstRemovedPassiveTime[i] > Time.time)
            {
                ++i;
                continue;
            }

            int iSkillIndex = pMonsterInfo.lstRemovedPassiveIndex[i];
            pMonsterInfo.lstRemovedPassiveTime.RemoveAt(i);
            pMonsterInfo.lstRemovedPassiveIndex.RemoveAt(i);
            // A restored passive is made even on a dead unit, may overlap, and is never reserved.
            CreateMonsterSkill(pUnit, iSkillIndex, false, true, true, false);
        }

        for (int i = 0; i < pMonsterInfo.lstAddedPassiveTime.Count && i < pMonsterInfo.lstAddedPassiveIndex.Count; )
        {
            if (pMonsterInfo.lstAddedPassiveTime[i] > Time.time)
            {
                ++i;
                continue;
            }

            int iSkillIndex = pMonsterInfo.lstAddedPassiveIndex[i];
            pMonsterInfo.lstAddedPassiveTime.RemoveAt(i);
            pMonsterInfo.lstAddedPassiveIndex.RemoveAt(i);
            pMonsterInfo.RemoveMonsterSkill(iSkillIndex);
        }
    }

    //------------------------------------------------------------------------------------------
    // 유저 스킬
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 장착 슬롯의 스킬을 만들어 시작한다. 게이지나 충전이 차 있어야 한다 (bIgnoreGage 이면 보지 않는다).
    /// 스킬 클래스는 스킬 종류 이름(CPlayerSkill_ + 첫 글자 대문자)으로 찾는다.
    /// </summary>
    public bool CreatePlayerSkill(CUnit pUnit, byte btSlot, bool bIgnoreGage = false)
    {
        if (pUnit == null || pUnit.pPlayerInfo == null)
            return false;

        CPlayerInfo pPlayerInfo = pUnit.pPlayerInfo;
        CPlayerInfo.cEquipSkill pEquipSkill = pPlayerInfo.GetEquipSkillInfo(btSlot);
        if (pEquipSkill == null)
            return false;

        if (bIgnoreGage == false && pPlayerInfo.IsPossibleActiveSkill(btSlot) == false)
            return false;

        // Only one live skill per slot. A destroyed one that has not yet been removed does not
        // block.
        CPlayerSkill pHave = pPlayerInfo.GetHavePlayerSkill(btSlot);
        if (pHave != null && pHave.bDestroyed == false)
            return false;

        string strType = pEquipSkill.sSkillInfo.eType.ToString();
        Type typeSkill = GetPlayerSkillType(strType);
        // The prefix search can find a class outside CPlayerSkill, so the base type is checked
        // again here.
        if (typeSkill == null || typeSkill.IsSubclassOf(typeof(CPlayerSkill)) == false)
        {
            CDefine.DebugLog("CAIManager : no player skill " + strType);
            return false;
        }

        CPlayerSkill pPlayerSkill = (CPlayerSkill)Activator.CreateInstance(typeSkill);
        // lstManager is set before SetData so that SetData can already use it.
        pPlayerSkill.lstManager = lstManager;
        pPlayerSkill.SetData(pUnit, pEquipSkill.sSkillInfo, pEquipSkill.sSkillLevel, pEquipSkill);

        pPlayerInfo.AddSkill(pPlayerSkill);
        pPlayerInfo.RemoveSkillLeaveMaxSkillSlot();
        pPlayerInfo.btUseSkillSlot = btSlot;

        CDefine.DebugLog("CAIManager : player skill " + strType);
        // StartEffect runs before Start.
        pPlayerSkill.StartEffect();
        pPlayerSkill.Start();

        return true;
    }

    // 다른 영웅의 스킬 클래스를 쓰는 스킬 (CCollisionProcess 등이 그 클래스로 캐스팅한다)
    static readonly Dictionary<string, string> m_dicSharedSkillClass = new Dictionary<string, string>
    {
        { "alcarid2", "Shura5" }, { "engi1", "Huma5_FireKnife" }, { "gang7_MagicShield", "Irene7_MagicShield" },
        { "ginger7", "Huma4_Illusion" }, { "huma7_Attribute", "Huma4_Illusion" }, { "megrez1", "Freyja3_JudgementOfGod" },
        { "slimemong7_Attribute", "Slime7_Attribute" }, { "common3_fury_explosion", "FuryExplosion" },
    };

    /// <summary>
    /// 스킬 종류의 클래스: CPlayerSkill_ + 종류 이름(첫 글자 대문자), 없으면 그 이름으로 시작하는 클래스 (dami1 -> CPlayerSkill_Dami1_Heal).
    /// </summary>
    static Type GetPlayerSkillType(string strType)
    {
        string strName;
        // strType must not be empty, since strType[0] throws on an empty string. Only the first
        // letter is raised: "dami1" becomes "Dami1".
        if (!m_dicSharedSkillClass.TryGetValue(strType, out strName)) strName = char.ToUpper(strType[0]) + strType.Substring(1);
        // The assembly is scanned on every call, with nothing cached.
        Type[] arrType = typeof(CPlayerSkill).Assembly.GetTypes();
        foreach (Type type in arrType)
            if (type.Name == "CPlayerSkill_" + strName) return type;
        // An exact name wins. Otherwise the first prefix match in GetTypes order is used, so keep
        // one class per prefix.
        foreach (Type type in arrType)
            if (type.Name.StartsWith("CPlayerSkill_" + strName + "_")) return type;
        return null;
    }

    /// <summary>
    /// 유저 스킬 갱신. 끝난(파괴된) 스킬은 목록에서 뺀다.
    /// </summary>
    public void UpdatePlayerSkill(CUnit pUnit)
    {
        if (pUnit == null || pUnit.pPlayerInfo == null)
            return;

        // The loop works on a copy because RemoveSkill changes the live list.
        List<CPlayerSkill> lstSkill = new List<CPlayerSkill>(pUnit.pPlayerInfo.lstPlayerSkill);
        for (int i = 0; i < lstSkill.Count; ++i)
        {
            CPlayerSkill pPlayerSkill = lstSkill[i];
            if (pPlayerSkill == null)
                continue;

            if (pPlayerSkill.bDestroyed == false)
                pPlayerSkill.Update();

            // Checked again after Update, so a skill that ends inside its own Update is removed in
            // the same frame.
            if (pPlayerSkill.bDestroyed)
                pUnit.pPlayerInfo.RemoveSkill(pPlayerSkill);
        }
    }

    //------------------------------------------------------------------------------------------
    // 대상
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 쫓아갈 대상. 지금 대상이 살아 있고 공격할 수 있으면 1초 동안 유지하고, 아니면 공격 대상 종류에 맞는 가장 가까운 적을 찾는다.
    /// 경로를 끝냈거나 내려오는 몬스터는 탐색 범위 없이 찾는다.
    /// </summary>
    public CUnit CalcFollowTargetIndex(CUnit pUnit, bool bSearchRange = true)
    {
        if (IsAlive(pUnit) == false || pUnit.pMonsterInfo == null)
            return null;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // The current target is kept while fDoFollowTime is under 1 and it can still be attacked.
        // Otherwise the timer resets and a new search runs.
        if (pMonsterInfo.iFollowTargetIndex != 0 && pMonsterInfo.fDoFollowTime < 1f)
        {
            CUnit pTarget = pUnitManager.GetUnit(pMonsterInfo.iFollowTargetIndex, true);
            if (pTarget != null && pUnitManager.AttackAble(pUnit, pTarget))
                return pTarget;
        }

        pMonsterInfo.fDoFollowTime = 0f;

        // A unit that is going to the user searches without a range limit.
        if (pMonsterInfo.IsGoTargetUser())
            bSearchRange = false;

        CUnit pFind = null;
        switch (pMonsterInfo.eAttackTarget)
        {
            case CMonsterInfo.e_AttackTarget.player:
                pFind = pUnitManager.SearchToNearestEnemy(pUnit, CUnit.e_UnitType.user, bSearchRange);
                break;
            case CMonsterInfo.e_AttackTarget.Object:
                pFind = pUnitManager.SearchToNearestEnemy(pUnit, CUnit.e_UnitType.Object, bSearchRange);
                break;
            default:
                pFind = pUnitManager.SearchToNearestEnemy(pUnit, bSearchRange);
                break;
        }

        // 0 means no target, and UpdatePath then resumes the move AI.
        pMonsterInfo.iFollowTargetIndex = pFind != null ? pFind.iIndex : 0;
        return pFind;
    }

    //------------------------------------------------------------------------------------------
    // 이동
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 목적지(0 이면 에이전트 목적지)에 멈춤 거리 안으로 왔는지.
    /// </summary>
    public bool ArrivalDestination(CUnit pUnit, Vector3 v3Destination = default(Vector3))
    {
        // A unit with no mover counts as arrived, so callers issue no moves.
        if (pUnit == null || pUnit.pMove == null)
            return true;

        // Zero is the "not given" value, so a real destination at the world origin is treated as
        // absent.
        if (v3Destination == Vector3.zero)
            v3Destination = pUnit.pMonsterInfo != null && pUnit.pMonsterInfo.v3Destination != Vector3.zero ? pUnit.pMonsterInfo.v3Destination : pUnit.GetDestination();

        // The check is 2D and ignores height. A stopping distance of 0 still uses 0.3.
        return CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Destination) <= Mathf.Max(pUnit.GetStoppingDistance(), 0.3f);
    }

    void MoveTo(CUnit pUnit, Vector3 v3Destination)
    {
        // The previous destination is kept for the patrol check in UpdatePathMove.
        pUnit.pMonsterInfo.v3PrevDestination = pUnit.pMonsterInfo.v3Destination;
        pUnit.pMonsterInfo.v3Destination = v3Destination;

        // The agent must be enabled first, because SetDestination does nothing on a disabled
        // agent.
        pUnit.NavMeshAgentEnable(true);
        pUnit.SetDestination(v3Destination);
        pUnit.Walk();
    }

    /// <summary>
    /// 리젠 지점 이름으로 새 경로를 정해 그 첫 지점으로 보낸다.
    /// </summary>
    public void PathActionMoveRegenPoint(CUnit pUnit, string strRegenIndex)
    {
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        PathActionMoveRegenPoint(pUnit, pMapManager.GetlstMapRegen(strRegenIndex, pUnit));
    }

    public void PathActionMoveRegenPoint(CUnit pUnit, List<stMapRegen> lstMapRegen)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null || lstMapRegen == null || lstMapRegen.Count == 0)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // The list is copied so later route changes do not touch the map manager's list.
        pMonsterInfo.SetMoveAI(new List<stMapRegen>(lstMapRegen));
        pMonsterInfo.iPrevDoPathNo = pMonsterInfo.iDoPathNo;
        pMonsterInfo.iDoPathNo = 0;
        pMonsterInfo.bPathMoveCompleate = false;
        pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.idle;
        pMonsterInfo.fDoPathActionTime = 0f;
        // Patrol returns to this point and roaming centres on it.
        pMonsterInfo.v3CreatePosition = lstMapRegen[0].v3Position;

        // A dead unit gets the route but is not moved.
        if (IsAlive(pUnit))
            MoveTo(pUnit, lstMapRegen[0].v3Position);
    }

    /// <summary>
    /// 이동을 멈춰야 하는 상황 : 죽음, 모션 정지, 피격, 공격중, 이동하지 않는 스킬, 경로 액션중.
    /// </summary>
    bool IsHold(CUnit pUnit)
    {
        if (IsAlive(pUnit) == false || pUnit.pMonsterInfo == null)
            return true;

        if (pUnit.pUnitInfo.bMotionStop || pUnit.pUnitInfo.bHitted || pUnit.pUnitInfo.bAttacked || pUnit.bThePause)
            return true;

        if (pUnit.pMonsterInfo.bExistDontMoveSkill || pUnit.pMonsterInfo.eDoPathActionSkill == CMonsterInfo.e_DoPathActionSkill.doing)
            return true;

        return CAnimatorController.AttackMeleeMotion(pUnit.GetAnimState()) || CAnimatorController.SkillMotion(pUnit.GetAnimState());
    }

    /// <summary>
    /// 쫓는 대상이 없을 때 이동 AI 에 따라 움직인다.
    /// </summary>
    public void UpdatePath(CUnit pUnit)
    {
        if (IsHold(pUnit))
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // While a target is followed, AICheckTime drives movement instead.
        if (pMonsterInfo.iFollowTargetIndex != 0)
            return;

        switch (pMonsterInfo.eMoveAI)
        {
            case stMapRegen.e_MoveAI.path:
            case stMapRegen.e_MoveAI.patrol:
            case stMapRegen.e_MoveAI.escape:
                UpdatePathMove(pUnit);
                break;

            case stMapRegen.e_MoveAI.roaming:
                UpdateRoaming(pUnit);
                break;

            case stMapRegen.e_MoveAI.moveDown:
            case stMapRegen.e_MoveAI.reTarget:
                {
                    // 대상이 없으면 유저 쪽으로 내려온다.
                    CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                    CUnit pUserUnit = pUnitManager.GetUserUnit();
                    if (pUserUnit != null && pUserUnit.pMove != null && ArrivalDestination(pUnit, pUserUnit.pMove.vPosition) == false)
                        MoveTo(pUnit, pUserUnit.pMove.vPosition);
                }
                break;
        }
    }

    void UpdatePathMove(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.bPathMoveCompleate || pMonsterInfo.lstMapRegen == null || pMonsterInfo.lstMapRegen.Count == 0)
            return;

        // Only the first entry of the route list is used as the next point.
        stMapRegen sRegen = pMonsterInfo.lstMapRegen[0];

        if (ArrivalDestination(pUnit, sRegen.v3Position) == false)
        {
            // The move is issued again only when the destination changed, not on every frame.
            if (pMonsterInfo.v3Destination != sRegen.v3Position)
                MoveTo(pUnit, sRegen.v3Position);
            return;
        }

        // 도착 : 지점 액션을 먼저 하고, 끝나면 다음 지점
        if (sRegen.ePathAction != stMapRegen.e_PathAction.none && pMonsterInfo.eDoPathActionSkill == CMonsterInfo.e_DoPathActionSkill.idle)
        {
            StartPathAction(pUnit, sRegen);
            return;
        }

        pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.idle;

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        List<stMapRegen> lstNext = string.IsNullOrEmpty(sRegen.strChild) ? null : pMapManager.GetlstMapRegen(sRegen.strChild, pUnit);

        if (lstNext == null || lstNext.Count == 0)
        {
            // A nonzero previous destination means the unit has moved at least once. It goes back
            // to v3CreatePosition with the last point's other fields and no action.
            if (pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.patrol && pMonsterInfo.v3PrevDestination != Vector3.zero)
            {
                // 순찰 : 처음 자리로 돌아가 다시 돈다.
                stMapRegen sBack = sRegen;
                sBack.v3Position = pMonsterInfo.v3CreatePosition;
                sBack.ePathAction = stMapRegen.e_PathAction.none;
                pMonsterInfo.lstMapRegen = new List<stMapRegen>() { sBack };
                MoveTo(pUnit, sBack.v3Position);
                return;
            }

            // Once the route is complete, AICheckTime lets path and escape units chase.
            pMonsterInfo.bPathMoveCompleate = true;
            pUnit.Idle();
            return;
        }

        pMonsterInfo.iPrevDoPathNo = pMonsterInfo.iDoPathNo;
        ++pMonsterInfo.iDoPathNo;
        pMonsterInfo.lstMapRegen = new List<stMapRegen>(lstNext);
        MoveTo(pUnit, lstNext[0].v3Position);
    }

    void UpdateRoaming(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;

        if (pMonsterInfo.v3Destination != Vector3.zero && ArrivalDestination(pUnit) == false)
            return;

        // 0 means no wait is scheduled. On arrival the unit idles for a random 1 to 3 s before
        // picking a new point.
        if (pMonsterInfo.fDoRoamingIdleTime == 0f)
        {
            pUnit.Idle();
            pMonsterInfo.fDoRoamingIdleTime = Time.time + UnityEngine.Random.Range(1f, 3f);
            return;
        }

        if (pMonsterInfo.fDoRoamingIdleTime > Time.time)
            return;

        pMonsterInfo.fDoRoamingIdleTime = 0f;

        // The radius comes from the first route entry, with 3 as the default.
        float fRange = pMonsterInfo.lstMapRegen != null && pMonsterInfo.lstMapRegen.Count > 0 ? pMonsterInfo.lstMapRegen[0].fRoamingRange : 3f;
        Vector2 v2Rand = UnityEngine.Random.insideUnitCircle * fRange;
        Vector3 v3Point = pMonsterInfo.v3CreatePosition + new Vector3(v2Rand.x, 0f, v2Rand.y);

        NavMeshHit sHit;
        // The point snaps to the nearest navmesh within 100. If none is found, the raw point is
        // used.
        if (NavMesh.SamplePosition(v3Point, out sHit, 100f, NavMesh.AllAreas))
            v3Point = sHit.position;

        MoveTo(pUnit, v3Point);
    }

    /// <summary>
    /// 경로 지점 액션 시작.
    /// </summary>
    void StartPathAction(CUnit pUnit, stMapRegen sRegen)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // stop, attack and skill stay doing until UpdatePathAction ends them. remove leaves the
        // unit removed and the action still doing.
        pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.doing;
        pMonsterInfo.fDoPathActionTime = 0f;

        switch (sRegen.ePathAction)
        {
            case stMapRegen.e_PathAction.stop:
                pUnit.Idle();
                break;

            case stMapRegen.e_PathAction.attack:
                pUnit.Idle();
                AttackTarget(pUnit, CalcFollowTargetIndex(pUnit, false));
                break;

            case stMapRegen.e_PathAction.remove:
                {
                    CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                    pUnitManager.RemoveUnit(pUnit.iIndex, false, 0f);
                }
                break;

            case stMapRegen.e_PathAction.skill:
                pUnit.Idle();
                CreateMonsterSkill(pUnit, sRegen.iSkillIndex, true, false, false, false);
                break;

            case stMapRegen.e_PathAction.moveAIChange:
                pMonsterInfo.eMoveAI = sRegen.eMoveAIChange;
                pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.end;
                break;

            case stMapRegen.e_PathAction.moveRegenPoint:
                // end is set first, then PathActionMoveRegenPoint resets the action to idle for
                // the new route. The retarget index takes priority over the child.
                pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.end;
                PathActionMoveRegenPoint(pUnit, string.IsNullOrEmpty(sRegen.strRetargetIndex) ? sRegen.strChild : sRegen.strRetargetIndex);
                break;

            default:
                pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.end;
                break;
        }
    }

    /// <summary>
    /// 진행중인 경로 액션은 지점의 액션 시간이 지나면 끝난다 (스킬 액션은 스킬이 끝나야).
    /// </summary>
    public void UpdatePathAction(CUnit pUnit)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.eDoPathActionSkill != CMonsterInfo.e_DoPathActionSkill.doing)
            return;

        pMonsterInfo.fDoPathActionTime += Time.deltaTime;

        float fActionTime = 0f;
        if (pMonsterInfo.lstMapRegen != null && pMonsterInfo.lstMapRegen.Count > 0)
            fActionTime = pMonsterInfo.lstMapRegen[0].fPathActionTime;

        // The action waits for both fPathActionTime and the end of any active skill. With a time
        // of 0 it ends on the first frame with no active skill.
        if (pMonsterInfo.fDoPathActionTime < fActionTime || GetActiveSkill(pUnit) != null)
            return;

        pMonsterInfo.fDoPathActionTime = 0f;
        pMonsterInfo.eDoPathActionSkill = CMonsterInfo.e_DoPathActionSkill.end;
    }

    //------------------------------------------------------------------------------------------
    // 공격 판단
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// AI 체크 주기(카드의 AI 체크 시간)마다 대상을 찾아, 사정거리면 공격하고 아니면 공격 AI 에 따라 쫓아간다.
    /// </summary>
    public void AICheckTime(CUnit pUnit)
    {
        if (pUnit == null || pUnit.pMonsterInfo == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // The check runs once per fAICheckTime. The timer resets before the hold check, so a held
        // unit waits a full interval again.
        if (pMonsterInfo.fDoAICheckTime < pUnit.sCardInfo.fAICheckTime)
            return;

        pMonsterInfo.fDoAICheckTime = 0f;

        if (pUnit.eUnitType == CUnit.e_UnitType.Object || IsHold(pUnit))
            return;

        // 경로를 다 가기 전에는 경로 몬스터는 대상을 쫓지 않는다.
        if ((pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.path || pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.escape) && pMonsterInfo.bPathMoveCompleate == false)
        {
            pMonsterInfo.iFollowTargetIndex = 0;
            return;
        }

        CUnit pTarget = CalcFollowTargetIndex(pUnit);
        if (pTarget == null)
            return;

        float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pTarget.pMove.vPosition);
        // The range includes the target's radius: an attack range of 2 against a radius of 0.5
        // hits within 2.5.
        if (fDistance <= pUnit.sCardInfo.fAttackRange + pTarget.GetRadius())
        {
            AttackTarget(pUnit, pTarget);
            return;
        }

        // 제자리 공격 몬스터는 내려오는 중이 아니면 쫓지 않는다.
        if (pUnit.sCardInfo.eAttackAI == stCardInfo.e_AttackAI.normal && pMonsterInfo.IsGoTargetUser() == false && pMonsterInfo.eMoveAI != stMapRegen.e_MoveAI.reTarget)
        {
            pMonsterInfo.iFollowTargetIndex = 0;
            return;
        }

        // The chase point is refreshed only once per AI check.
        MoveTo(pUnit, pTarget.pMove.vPosition);
    }

    /// <summary>
    /// 공격 간격(카드의 공격 속도 초)이 지났으면 대상을 보고 서서 공격한다.
    /// </summary>
    void AttackTarget(CUnit pUnit, CUnit pTarget)
    {
        if (pTarget == null)
            return;

        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        // An attack speed of 0 or less means one attack per second.
        float fInterval = pUnit.sCardInfo.fAttackSpeed > 0f ? pUnit.sCardInfo.fAttackSpeed : 1f;
        if (pMonsterInfo.fDoAttackTime < fInterval)
        {
            // The unit stands in place while the interval runs.
            pUnit.Idle();
            return;
        }

        pMonsterInfo.fDoAttackTime = 0f;
        pMonsterInfo.iFollowTargetIndex = pTarget.iIndex;
        pMonsterInfo.v3AttackDirection = pTarget.pMove.vPosition - pUnit.pMove.vPosition;

        // The agent stops where it is, and the zero destination marks that there is no move
        // target.
        if (pUnit.NavMeshAgentEnable())
            pUnit.SetDestination(pUnit.pMove.vPosition);
        pMonsterInfo.v3Destination = Vector3.zero;

        pUnit.SetTargetRotation(pUnit.pMove.vPosition, pTarget.pMove.vPosition);
        pUnit.SetAnimState((int)CAnimatorController.e_State.Attack);
    }
}
