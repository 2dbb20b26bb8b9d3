/*
 * Picks targets for automatic attack and search, and applies bulk state changes to the units kept
 * in m_lstUnit. Each nearest-target search walks m_lstUnit, or the item manager's drop list, once.
 * It keeps the smallest distance seen so far and the unit that produced it, and returns null when
 * nothing qualifies. AttackAble is the shared gate: every unit search and both collision helpers
 * call it, so changing its rules changes who is targeted and whose collision is switched. The
 * remaining methods sweep the same list to stop, resume, end or self-destruct monsters through
 * animator, AI and trigger calls. lackProcess makes a fixed run of visual, UI and shader calls at
 * dummy positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CUnitManager : CManager
{
    /// <summary>
    /// Returns the closest unit that AttackAble accepts in try-attack mode. Non-user units are
    /// skipped when they are in a self-destruct count or hold the unbeatableOn, autoTargetFalse or
    /// nonetargetOn monster skill, while users skip those checks. The range comes from the
    /// searcher's pPlayerInfo.fSearchRange, whereas the other searches here read
    /// sCardInfo.fSearchRange.
    /// </summary>
    public CUnit SearchToNearestEnemyAutoMonster(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CUnit pReturn = null;
        CUnit pUnitTemp = null;
        // Starting distance for the minimum search: a candidate at 99999 or farther can never
        // replace it, so it is never returned.
        float fNear = 99999.0f;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            // With bTryAttack true, AttackAble skips its roll and dodge-skill block and runs the
            // spawn-time, self-destruct, autoTargetFalse and body-hit block instead.
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck))
            {
                // pMonsterInfo is read for every non-user type, Object and mercenary included,
                // just as AttackAble already does for these targets.
                if (pUnitTemp.eUnitType != CUnit.e_UnitType.user)
                {
                    if (pUnitTemp.pMonsterInfo.bSelfDestructCount == true) continue;

                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null) continue;
                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.autoTargetFalse) != null) continue;
                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null) continue;
                }

                // Distance is the 2D distance between the two pMove positions.
                float fDis = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                // The comparison is strict, so of two units at the same distance the one earlier
                // in m_lstUnit is kept.
                if (fDis < fNear)
                {
                    // && binds tighter than ||, so this reads (bSearchRange && fDis <
                    // fSearchRange) || !bSearchRange. For example, with a search range of 8 and a
                    // distance of 10, the unit is skipped when bSearchRange is true and taken when
                    // it is false. The same reading holds in every search method here. The
                    // searcher is a hero (AutoCharacter), so its range is its own 탐색범위.
                    if (bSearchRange && fDis < pUnit.pPlayerInfo.fSearchRange || !bSearchRange)
                    {
                        fNear = fDis;
                        pReturn = pUnitTemp;
                    }
                }
            }
        }

        // null when the list is empty or no unit passed every filter and the range check.
        return pReturn; //비어있음
    }
    /// <summary>
    /// Same nearest search, but AttackAble runs with bTryAttack false. It therefore rejects targets
    /// in the Roll state, illusion friends and users holding a listed dodge skill. The method then
    /// drops units spawned under 0.5 seconds ago and every user-type unit, so only non-user targets
    /// can be returned. The range is the searcher's sCardInfo.fSearchRange.
    /// </summary>
    public CUnit SearchToNearestEnemyAutoObject(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CUnit pReturn = null;
        CUnit pUnitTemp = null;
        float fNear = 99999.0f;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            if (AttackAble(pUnit, pUnitTemp, false, bDieCheck))
            {
                // AttackAble makes its own spawn check only when bTryAttack is true, so the check
                // is made here. Example: a unit spawned at Time.time 10.0 is ignored until 10.5.
                if (Time.time < pUnitTemp.fSpawnTime + 0.5f) continue;

                // Users are excluded here even when AttackAble accepts them.
                if (pUnitTemp.eUnitType == CUnit.e_UnitType.user)
                {
                    continue;
                }

                if (pUnitTemp.eUnitType != CUnit.e_UnitType.user)
                {
                    if (pUnitTemp.pMonsterInfo.bSelfDestructCount == true) continue;

                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null) continue;
                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.autoTargetFalse) != null) continue;
                    if (pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null) continue;
                }

                float fDis = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                if (fDis < fNear)
                {
                    // Example: with a card search range of 6, a unit at 5.9 is taken and one at
                    // exactly 6.0 is not, because the test is strict.
                    if (bSearchRange && fDis < pUnit.sCardInfo.fSearchRange || !bSearchRange)
                    {
                        fNear = fDis;
                        pReturn = pUnitTemp;
                    }
                }
            }
        }

        return pReturn; //비어있음
    }
    /// <summary>
    /// Searches the item manager's drop items instead of units. AttackAble is not involved and
    /// bDieCheck is never read. An item counts only when it is non-null, active and has fTimeDelay
    /// exactly 0, so any nonzero delay, positive or negative, excludes it.
    /// </summary>
    public CDropItem SearchToNearestEnemyAutoDropItem(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CDropItem pReturn = null;
        CDropItem pDropItemTemp = null;
        float fNear = 99999.0f;

        // The manager returned for MI_ITEM_MANAGER is cast directly, so a different type there
        // throws InvalidCastException.
        CItemManager pItemManager = (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);

        // GetDropItem() is evaluated on every loop test and element read rather than cached in a
        // local.
        for (int i = 0; i < pItemManager.GetDropItem().Count; i++)
        {
            pDropItemTemp = pItemManager.GetDropItem()[i];
            if (pDropItemTemp == null) continue;
            if (pDropItemTemp.bActive == false) continue;
            if (pDropItemTemp.fTimeDelay != 0) continue;

            // Items are measured from their transform position, not from a pMove position as units
            // are.
            float fDis = CDefine.GetDistance2D(pUnit.pMove.vPosition, pDropItemTemp.transform.position);

            if (fDis < fNear)
            {
                if (bSearchRange && fDis < pUnit.sCardInfo.fSearchRange || !bSearchRange)
                {
                    fNear = fDis;
                    pReturn = pDropItemTemp;
                }
            }
        }

        return pReturn; //비어있음
    }

    /// <summary>
    /// Chooses the enemy whose screen projection lies nearest the soldier camera's aim point, not
    /// the one nearest in the world, and applies no search range. Units whose iIndex appears in
    /// lstExcludeUnit are dropped before AttackAble runs, and the remaining ones are checked in
    /// try-attack mode.
    /// </summary>
    public CUnit AutoFireSearchScreenToNearestEnemy(CUnit pUnit, bool bDieCheck = true, List<int> lstExcludeUnit = null)
    {
        CCameraManager pCamMgr = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

        CUnit pReturn = null;
        CUnit pUnitTemp = null;
        float fNear = 99999.0f;

        bool bOneToOnePvp = false;
        // m_lstUnit.Count counts every unit in the list, so with at most two units the close-range
        // skip below is turned off.
        if (m_lstUnit.Count <= 2) // 2명 이하에서 1:1 PVP - 가까이 갔을때 타겟 지정하기 위해서
        {
            bOneToOnePvp = true;
        }

        // Read once before the loop, so every candidate is compared against the same aim point.
        Vector3 v3AimPoint = pCamMgr.pSoldierCamera.v3AimPoint;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            // true means the unit is kept. It turns false when the unit's iIndex matches an entry
            // in lstExcludeUnit.
            bool bExcludeUnit = true;

            // With a null list or a null slot the matching is skipped and the unit stays eligible.
            // A null unit is then rejected by AttackAble.
            if (lstExcludeUnit != null && pUnitTemp != null)
            {
                for (int j = 0; j < lstExcludeUnit.Count; j++)
                {
                    if (lstExcludeUnit[j] == pUnitTemp.iIndex)
                    {
                        bExcludeUnit = false;
                        break;
                    }
                }
            }

            if (bExcludeUnit == false) continue;

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck))
            {
                // With a non-normal joypad type, an enemy closer than 5 in 2D distance is skipped
                // unless bOneToOnePvp is true. Example: at distance 3 with five units in the list
                // it is ignored, and with two units it is still a candidate.
                if (CSingleton<CInput>.Instance.eJoypadType != CInput.e_JoypadType.normal)
                {
                    if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) < 5.0f)
                    {
                        if (bOneToOnePvp == false)
                        {
                            continue;
                        }
                    }
                }

                // The projection is written into the shared static CDefine.v3Temp and used at
                // once. Its z is zeroed so the projected depth does not add to the distance from
                // v3AimPoint.
                pCamMgr.Convert3Dto2D(pUnitTemp.pMove.vPosition, ref CDefine.v3Temp);
                CDefine.v3Temp.z = 0.0f;

                float fDis = Vector3.Distance(v3AimPoint, CDefine.v3Temp);

                if (fDis < fNear)
                {
                    fNear = fDis;
                    pReturn = pUnitTemp;
                }
            }
        }

        return pReturn; //비어있음
    }

    /// <summary>
    /// Prefers the unit stored in pUnitInfo.iTargetUnitIndex for 5 seconds after fTargetUnitTime,
    /// as long as it still passes AttackAble. Otherwise it falls back to a nearest search with the
    /// exclude list, joypad-dependent distance filters and the card search range.
    /// </summary>
    public CUnit AutoFireSearchToNearestEnemy(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true, List<int> lstExcludeUnit = null)
    {
        CUnit pReturn = null;
        CUnit pUnitTemp = null;
        float fNear = 99999.0f;

        // Example: an fTargetUnitTime of 20.0 keeps the stored target until Time.time 25.0. The
        // stored target bypasses lstExcludeUnit and both distance filters. At 25.0 or later, or
        // when AttackAble rejects the unit GetUnit returns, null included, the full scan runs.
        if (Time.time < (pUnit.pUnitInfo.fTargetUnitTime + 5.0f))
        {
            pUnitTemp = GetUnit(pUnit.pUnitInfo.iTargetUnitIndex, bDieCheck);

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck))
            {
                return pUnitTemp;
            }
        }

        bool bOneToOnePvp = false;
        if (m_lstUnit.Count <= 2) // 2명 이하에서 1:1 PVP - 가까이 갔을때 타겟 지정하기 위해서
        {
            bOneToOnePvp = true;
        }

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            bool bExcludeUnit = true;

            if (lstExcludeUnit != null && pUnitTemp != null)
            {
                for (int j = 0; j < lstExcludeUnit.Count; j++)
                {
                    if (lstExcludeUnit[j] == pUnitTemp.iIndex)
                    {
                        bExcludeUnit = false;
                        break;
                    }
                }
            }

            if (bExcludeUnit == false) continue;

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck))
            {
                // A normal joypad drops enemies farther than 10 outright, so with bSearchRange
                // false the limit is still 10, and with it true the smaller of 10 and the card
                // range applies. Other joypad types instead drop enemies nearer than 5 unless
                // bOneToOnePvp is true.
                if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
                {
                    if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) > 10.0f)
                    {
                        continue;
                    }
                }
                else
                {
                    if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) < 5.0f)
                    {
                        if (bOneToOnePvp == false)
                        {
                            continue;
                        }
                    }
                }

                float fDis = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                if (fDis < fNear)
                {
                    if (bSearchRange && fDis < pUnit.sCardInfo.fSearchRange || !bSearchRange)
                    {
                        fNear = fDis;
                        pReturn = pUnitTemp;
                    }
                }
            }
        }

        return pReturn; //비어있음
    }
    /// <summary>
    /// Decides whether pAttack may target pTarget. It returns false at the first failed check and
    /// true only from a type-pair rule in the closing switch. First both units must exist, have
    /// pUnitInfo and not be destroyed. Then the target must be alive when bDieCheck is set and must
    /// differ from the attacker. A non-user target must also lack teleport (unless
    /// bTeleportIgnore), nonetargetOn and bClick. After that one of the two bTryAttack blocks runs,
    /// then the attacker-type rules. Any pairing not listed in the switch returns false.
    /// </summary>
    public bool AttackAble(CUnit pAttack, CUnit pTarget, bool bTryAttack = false, bool bDieCheck = true, bool bTeleportIgnore = false)
    {
        //공격자 체크
        if (pAttack == null) return false;
        // A missing pUnitInfo on either side returns false before any of its fields is read.
        if (pAttack.pUnitInfo == null) return false;
        if (pAttack.bDestroy == true) return false;

        //타겟 체크
        if (pTarget == null) return false;
        if (pTarget.pUnitInfo == null) return false;
        if (pTarget.bDestroy == true) return false;

        // bDieCheck false skips only this alive check; every later check still applies to a dead
        // target.
        if (bDieCheck && pTarget.pUnitInfo.bDied) return false;
        // Units are compared by iIndex, so an attacker is never its own target, and this also
        // makes the collision helpers treat pAttack as non-targetable.
        if (pAttack.iIndex == pTarget.iIndex) return false;

        if (pTarget.eUnitType != CUnit.e_UnitType.user)
        {
            // pMonsterInfo and sCardInfo are read on every non-user target, so Object and
            // mercenary targets go through these monster-skill checks too.
            if (bTeleportIgnore == false && pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.teleport) != null) return false;
            if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null) return false;
            if (pTarget.sCardInfo.bClick == true) return false;
        }

        // Exactly one block runs: false runs the roll, illusion and dodge-skill checks, true runs
        // the spawn, self-destruct, autoTargetFalse, body-hit and roll-invincibility checks.
        if (bTryAttack == false)  //트라이 어택이 아닌 경우 - 실제 공격하려는경우.
        {
            // A target in its Roll animation cannot be targeted unless bThePause is set, in which
            // case its animation state is not looked at.
            if (pTarget.bThePause == false && pTarget.pAnimatorController != null && pTarget.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Roll)
            {
                return false;
            }

            // Illusion friends are always rejected in this mode.
            if (pTarget.eUnitType == CUnit.e_UnitType.user)
            {
                if (pTarget.pUser.eFriendType == CUser.e_FriendType.illusion)
                {
                    return false;
                }

                // Only an unpaused user with card index 0 is checked. A non-null
                // GetHavePlayerSkill result for any of the listed skill types makes it
                // untargetable. A new blocking skill is added as one more check of the same form.
                if (pTarget.bThePause == false && pTarget.sCardInfo.iIndex == 0)  //캐릭터 중에서 회피기가 있는경우.
                {
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.luci3_DiveCrash) != null)  //루시스킬중에 다이브 크래시가 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.luci6_GuardianRush) != null)  //루시스킬중에 가디언 러쉬가 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.crow5_EvasionShoot) != null)  //크로스킬중에 크로우 닷지가 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.freyja6_FlyFireShoot) != null)  //프레이아 스킬중에 플라이 파이어 샷 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong1_Tackle) != null)  //슬라임몽 스킬중에 몽테클 있는지.
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong3_BodyPress) != null)  //슬라임몽 스킬중에 몽보디프 있는지.
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong6_Impact) != null)  //슬라임몽 스킬중에 몽임팩 있는지.
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma3_ElectricRun) != null) //휴마 스킬중에 휴마 3인 일렉트릭 러시 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma6_SpiralRush) != null) //휴마 스킬중에 휴마 6인 스파이럴 러시 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.engi2) != null) //엔지 스킬중에 엔지 2 달리기 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.pica2_DotgeAndShoot) != null) //피카 스킬중에 피카 닷지앤슛 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.pica5_KillersStep) != null) //피카 스킬중에 피카 킬러스텝 있는지
                    {
                        return false;
                    }

                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.xiao3) != null) //샤오 스킬중에 샤오 3 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jin3_GerHap) != null) //진 스킬 중에 진 3 게르합 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jin6_Baldo) != null) //진 스킬 중에 진 6 발도 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.aliots2) != null) //앨리소트 스킬중에 앨리소트 2 멀티 점프 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.megrez2) != null) //메그레즈 스킬중에 메그레즈 2 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong_agent1) != null) //슬라임몽 요원1 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong_fun1) != null) //슬라임몽 폰1 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong_fun2) != null) //슬라임몽 폰2 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.gang2) != null) //갱2 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong_angry2) != null) //슬라임몽 군중2 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dubhe2) != null) //두베 2인 닷지 있는지
                    {
                        return false;
                    }
                    if (pTarget.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.mizar7_Baldo) != null) //미자르7 발도 있는지
                    {
                        return false;
                    }
                }
            }
        }
        else //진짜 공격.
        {
            // Targets spawned within the last 0.5 seconds are rejected. Example: a target spawned
            // at 3.0 can be chosen from Time.time 3.5.
            if (Time.time < (pTarget.fSpawnTime + 0.5f)) return false;

            if (pTarget.eUnitType != CUnit.e_UnitType.user)
            {
                if (pTarget.pMonsterInfo.bSelfDestructCount == true) return false;

                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.autoTargetFalse) != null) return false;
                // A non-user target whose card has bBodyHit set is rejected in this mode.
                if (pTarget.sCardInfo.bBodyHit == true) return false;
            }
            else
            {
                // Users are rejected while Time.time is still before their fUnBeatableHanjoRoll
                // end time.
                if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRoll) return false;
            }
        }

        // User and mercenary attackers share one case. Monster attackers can hit users or
        // mercenaries with card index 0 and Objects whose eObType is monster. Object attackers go
        // by their own eObAttackType.
        switch (pAttack.eUnitType)
        {
            case CUnit.e_UnitType.user:
            case CUnit.e_UnitType.mercenary:
                {
                    // User against user is allowed only across different btPVPTeam values, once
                    // all four invincibility times have passed. Same-team users fall through to
                    // the rules below, which never accept a user target, so they get false. A
                    // mercenary attacker likewise never gets true against a user.
                    if (pAttack.eUnitType == CUnit.e_UnitType.user && pTarget.eUnitType == CUnit.e_UnitType.user)
                    {
                        //멀티 한해서 같은 팀이 아니라면 피어테이블한게 맞고 // TYPE도 다르면 피어테이블한게 맞다.
                        //우선 유저 끼리 대전이니까 멀티로 체크함.
                        //선 후공에서 선이 후공을 공격
                        if (pAttack.pUser.pUserInfo.btPVPTeam != pTarget.pUser.pUserInfo.btPVPTeam) //다른팀일경우 - 싱글일경우 팀초기화 하지 말것.
                        {
                            // Each fUnBeatable value is an end time compared with Time.time.
                            // Example: fUnBeatableTime 12.0 protects the target until Time.time
                            // reaches 12.0.
                            if (Time.time < pTarget.pUnitInfo.fUnBeatableTime) return false;
                            if (Time.time < pTarget.pUnitInfo.fUnBeatableFinalShot) return false;
                            if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRollInvisible) return false;
                            if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRoll) return false;

                            return true;
                        }
                    }

                    //제노 일경우에 티타늄 공격하는것 배제하기 위해서 - monster x 
                    if (pTarget.eUnitType == CUnit.e_UnitType.monster && pAttack.sCardInfo.iIndex == 0)
                    {
                        // Reached only for an attacker whose card index is 0. Attackers with any
                        // other card index never get true here against monster or Object targets.
                        return true;
                    }
                    // An Object is a valid target for such an attacker only when its eObType is
                    // player.
                    if (pTarget.eUnitType == CUnit.e_UnitType.Object && pTarget.sCardInfo.eObType == stCardInfo.e_ObType.player && pAttack.sCardInfo.iIndex == 0)
                    {
                        return true;
                    }
                }
                break;

            case CUnit.e_UnitType.monster:
                {
                    // Monster attackers ignore PVP teams and invincibility times. A user or
                    // mercenary is accepted only when its card index is 0.
                    if (pTarget.eUnitType == CUnit.e_UnitType.user || pTarget.eUnitType == CUnit.e_UnitType.mercenary)
                    {
                        if (pTarget.sCardInfo.iIndex == 0) return true;
                    }
                    else if (pTarget.eUnitType == CUnit.e_UnitType.Object)
                    {
                        if (pTarget.sCardInfo.eObType == stCardInfo.e_ObType.monster) return true;
                    }
                }
                break;

            case CUnit.e_UnitType.Object:
                {
                    // The attacker's eObAttackType is matched against the target's unit type; none
                    // never accepts a target.
                    switch (pAttack.sCardInfo.eObAttackType)
                    {
                        case stCardInfo.e_ObType.none: break;
                        case stCardInfo.e_ObType.monster:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.monster) return true;
                            }
                            break;

                        case stCardInfo.e_ObType.player:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.user || pTarget.eUnitType == CUnit.e_UnitType.mercenary)
                                {
                                    if (pTarget.sCardInfo.iIndex == 0) return true;
                                }
                            }
                            break;

                        case stCardInfo.e_ObType.Object:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.Object) return true;
                            }
                            break;

                        // all accepts every non-user target, mercenaries of any card index
                        // included. A user must be past all four invincibility times and have card
                        // index 0.
                        case stCardInfo.e_ObType.all:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.user)
                                {
                                    if (Time.time < pTarget.pUnitInfo.fUnBeatableTime) return false;
                                    if (Time.time < pTarget.pUnitInfo.fUnBeatableFinalShot) return false;
                                    if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRollInvisible) return false;
                                    if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRoll) return false;

                                    if (pTarget.sCardInfo.iIndex == 0) return true;

                                    return false;
                                }

                                return true;
                            }
                    }
                }
                break;
        }

        // Reached by every pairing that no rule above accepts.
        return false;
    }

    /// <summary>
    /// Calls EnableAllCollision(bEnable) on each unit that AttackAble, in try-attack mode, says
    /// pAttack cannot target, so non-targetable units such as teammates have their collision
    /// switched as a group. pAttack itself is part of that set because of the same-index check.
    /// </summary>
    public void CollisionEnableAllience(bool bEnable, CUnit pAttack)
    {
        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            if (AttackAble(pAttack, pUnitTemp, true) == false)
            {
                // Objects whose eObType is none keep their current collision; every other rejected
                // unit is switched.
                if(pUnitTemp!=null && pUnitTemp.pUnitInfo !=null &&pUnitTemp.eUnitType == CUnit.e_UnitType.Object&&pUnitTemp.sCardInfo.eObType==stCardInfo.e_ObType.none)
                {

                }
                else
                {
                    pUnitTemp.EnableAllCollision(bEnable);
                }
            }
        }
    }
    /// <summary>
    /// For units pAttack cannot target, calls EnableOnOneHitCollision for BODY and disables WEAPON
    /// through EnableCollision with false and 0. Unlike CollisionEnableAllience, it makes no
    /// exception for Objects whose eObType is none.
    /// </summary>
    public void CollisionResetAllience(CUnit pAttack)
    {
        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];

            if (AttackAble(pAttack, pUnitTemp, true) == false)
            {
                pUnitTemp.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
                pUnitTemp.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
            }
        }
    }

    /// <summary>
    /// Ends every living non-user unit. Units with card index 1 or 200002 are taken down on a
    /// trigger schedule, and the rest are given monster skill 2202 through the AI manager. Null,
    /// info-less and already dead units are skipped.
    /// </summary>
    public void AllMonsterSelfDestruct()
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];
            if (pUnitTemp == null) continue;
            if (pUnitTemp.pUnitInfo == null) continue;
            if (pUnitTemp.pUnitInfo.bDied == true) continue;

            if (pUnitTemp.eUnitType == CUnit.e_UnitType.user) continue;

            if (pUnitTemp.sCardInfo.iIndex == 1 || pUnitTemp.sCardInfo.iIndex == 200002)
            {
                // Pending triggers of these three types for the unit are cleared before the new
                // ones are created, so a repeated call replaces the schedule.
                pTriggerManager.RemoveTrigger(pUnitTemp.iIndex, typeof(CTriggerRemoveUnit));
                pTriggerManager.RemoveTrigger(pUnitTemp.iIndex, typeof(CTriggerSetSkinnedMeshTextureAlphaFadeOut));
                pTriggerManager.RemoveTrigger(pUnitTemp.iIndex, typeof(CTriggerUnitStateDie));

                // The times count from now: the fade-out is created with Time.time, the die-state
                // trigger with Time.time + 0.5 and the removal with Time.time + 1.0. The die state
                // therefore lands between the start of the fade and the removal.
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0, pUnitTemp.iIndex));
                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, pUnitTemp.sVisualIndex, "_Color"));
                pTriggerManager.CreateTrigger(new CTriggerUnitStateDie(Time.time + 0.5f, 0, pUnitTemp.iIndex));
            }
            else
            {
                // On this path Objects, units without an animator and units whose bDieEvent is set
                // are not given the skill.
                if (pUnitTemp.eUnitType == CUnit.e_UnitType.Object) continue;
                if (pUnitTemp.pAnimatorController == null) continue;
                if (pUnitTemp.pUnitInfo.bDieEvent) continue;

                CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);

                pAIManager.CreateMonsterSkill(pUnitTemp, 2202, true, true, true); // 몬스터 자살 스킬      
            }
        }
    }

    /// <summary>
    /// Reads the user unit's position from GetUserUnit before the loop, so a user unit must exist.
    /// Living non-user, non-Object units with an animator and pMonsterInfo are then stopped,
    /// depending on their z position and their rush skills.
    /// </summary>
    public void AllMonsterMotionStop()
    {
        Vector3 v3Hanjo = GetUserUnit().pMove.vPosition;

        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];
            if (pUnitTemp == null) continue;

            if (pUnitTemp.pUnitInfo == null) continue;
            if (pUnitTemp.pUnitInfo.bDied == true) continue;

            if (pUnitTemp.eUnitType == CUnit.e_UnitType.user) continue;
            if (pUnitTemp.eUnitType == CUnit.e_UnitType.Object) continue;
            if (pUnitTemp.pAnimatorController == null) continue;

            // && binds tighter than ||, so a unit stops when it is ahead of the user in z, or when
            // it has neither rushEndDisappear nor rushAttackEndDisappear. Example: with the user
            // at z 2, a monster at z 4 stops whatever its skills, and one at z 1 stops only if it
            // has neither rush skill.
            if (pUnitTemp.pMonsterInfo != null)
            {
                // 한조보다 뒤에 있으면 스킵 x
                // 스킵 할수 없는거들은 쓰는꺼 개별로 체크 ㅡ,.ㅡ;
                // 돌진 -> 풀 제련 -> 제자리 복귀까지 걸리니 별도로 처리
                if (pUnitTemp.pMove.vPosition.z > v3Hanjo.z ||
                    pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushEndDisappear) == null &&
                    pUnitTemp.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushAttackEndDisappear) == null)
                {
                    // process
                    pUnitTemp.pUnitInfo.bMotionStop = true;
                    // Runs together with setting bMotionStop and Idle(false).
                    // AllMonsterMostionStart later clears the flag and calls Idle(false) again.
                    pUnitTemp.pMonsterInfo.ClearDontMoveSkill();
                    pUnitTemp.Idle(false);
                }
            }

        }
    }

    /// <summary>
    /// Sets the ResultWinLose animation state on every living non-user, non-Object unit with an
    /// animator. pMonsterInfo is not read, so mercenaries are included.
    /// </summary>
    public void AllMonsterMotionDie()
    {
        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];
            if (pUnitTemp == null) continue;
            if (pUnitTemp.pUnitInfo == null) continue;
            if (pUnitTemp.pUnitInfo.bDied == true) continue;

            if (pUnitTemp.eUnitType == CUnit.e_UnitType.user) continue;
            if (pUnitTemp.eUnitType == CUnit.e_UnitType.Object) continue;
            if (pUnitTemp.pAnimatorController == null) continue;

            pUnitTemp.pAnimatorController.SetAnimState(CAnimatorController.e_State.ResultWinLose, false);
        }
    }

    //몬스터들 움직임 재개.
    public void AllMonsterMostionStart()
    {
        // Selects the same units AllMonsterMotionDie does, whether or not AllMonsterMotionStop had
        // stopped them.
        CUnit pUnitTemp = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnitTemp = m_lstUnit[i];
            if (pUnitTemp == null) continue;
            if (pUnitTemp.pUnitInfo == null) continue;
            if (pUnitTemp.pUnitInfo.bDied == true) continue;

            if (pUnitTemp.eUnitType == CUnit.e_UnitType.user) continue;
            if (pUnitTemp.eUnitType == CUnit.e_UnitType.Object) continue;

            if (pUnitTemp.pAnimatorController == null) continue;

            pUnitTemp.pUnitInfo.bMotionStop = false;
            // Idle(false) runs before the backed-up skills are recreated.
            pUnitTemp.Idle(false);

            if (pUnitTemp.pMonsterInfo != null)
            {
                CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);

                // Each skill id in lstMonsterSkillBackup is started again through
                // CreateMonsterSkill. The list is then cleared, so a second call does not start
                // them twice.
                for (int j = 0; j < pUnitTemp.pMonsterInfo.lstMonsterSkillBackup.Count; j++)
                {
                    pAIManager.CreateMonsterSkill(pUnitTemp, pUnitTemp.pMonsterInfo.lstMonsterSkillBackup[j], true, true, true);
                }

                pUnitTemp.pMonsterInfo.lstMonsterSkillBackup.Clear();
            }
        }
    }

    /// <summary>
    /// Makes a fixed run of calls with dummy positions. These are repeated shadow preloads,
    /// FX_Raise and hit effects, shoot effects, a coin effect, damage texts, HP bars, Slow 3D texts
    /// and one looping blood panel, followed by two shader loads through ResourceSwitcher.
    /// </summary>
    public void lackProcess()
    {
        // CDefine.v3Temp is a shared static vector. After these two lines it holds (0, -1000, 0),
        // the position that the hit, coin, damage-text and 3D-text calls below pass, and it keeps
        // that value for later readers until something overwrites it.
        CDefine.v3Temp = Vector3.zero;
        CDefine.v3Temp.y = -1000.0f;

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        //캐릭터 스폰 그림자
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);
        pVisualManager.PreLoadVisual("Prefabs/FX/FX_blackshadow", pUIManager.goDynamicShadow, false);

        //데미지 을 보인많큼. - 100% 
        //전 라운드에서 나온 애들.
        //여유분 5~10개?
        //씬에 넣어도 좋아 - 워킹 모션?
        //////////////
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);
        pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", Vector3.zero, 0, 0, false, true);

        // ShootEffect and the FX_Raise calls use Vector3.zero, not the v3Temp position.
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);
        pUIManager.ShootEffect(Vector3.zero);

        //데미지 을 보인많큼. - 100% 

        //3D_msg
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        //일반
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        pUIManager.AddDamageFX("Prefabs/FX/Hit_normal_001", CDefine.v3Temp, 0, 0, false);
        //크리티컬 - 크리티컬 슈퍼 및 회피는 보이는인원에 따라 필요 - 안보이면 날릴 필요 x
        pUIManager.AddDamageFX("Prefabs/FX/Hit_critical_001", CDefine.v3Temp, 0, 0, false);

        //코인 획득
        pUIManager.AddDamageFX("Prefabs/FX/obj_Coin_02", CDefine.v3Temp, 0, 0, false);
        //UI
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_normal", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        //슈퍼 크리티컬
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_critical_super", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);
        //dot/////////////////
        pUIManager.AddDamage2DUI("Prefabs/UI/play_damage_dot", null, CDefine.v3Temp, 0, CUIManager.cGameText.e_Type.damage, false, true);

        //HPBAR - 99.8% 

        pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", null, CUIManager.cGameText.e_Type.hpbar, "game_over", true);
        pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", null, CUIManager.cGameText.e_Type.hpbar, "game_over", true);
        pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", null, CUIManager.cGameText.e_Type.hpbar, "game_over", true);
        pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", null, CUIManager.cGameText.e_Type.hpbar, "game_over", true);
        pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", null, CUIManager.cGameText.e_Type.hpbar, "game_over", true);

        //3D_MSG - 느림, 발목쳐산. 각개-1

        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", CDefine.v3Temp, "Slow", Color.cyan, false);
        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", CDefine.v3Temp, "Slow", Color.cyan, false);
        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", CDefine.v3Temp, "Slow", Color.cyan, false);
        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", CDefine.v3Temp, "Slow", Color.cyan, false);
        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", CDefine.v3Temp, "Slow", Color.cyan, false);

        // Adds one Fx_blood element to dynamicUIPanel with a looping tween style.
        pUIManager.Add2DInGameUI("dynamicUIPanel", "Prefabs/UI/Fx_blood", UITweener.Style.Loop, 0.0f, true);

        // The two shaders are loaded by name and type; the strings must match resources that
        // ResourceSwitcher can find.
        ResourceSwitcher.Load("Toony Gooch/Toony Gooch RimLight", typeof(Shader)); //default shader-toony 쉐이더
        ResourceSwitcher.Load("Transparent/Diffuse", typeof(Shader)); //(외곽선 쉐이더)
    }
}
