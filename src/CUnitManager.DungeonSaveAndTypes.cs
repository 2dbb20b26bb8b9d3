/*
 * Saves the current battle state into the user's dungeon record, but only for challenge, boss and
 * time maps. It writes monster stats and, for challenge and boss maps, character HP and death
 * flags. The same class also declares the enums and the struct used for item drops, regen
 * reservations, damage results and critical hits.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 전투에 등장하는 Unit을 관리하는 Manager입니다. 
/// </summary>
public partial class CUnitManager : CManager
{
    /// <summary>
    /// Gives direct access to m_lstUnit. Assigning a new list here replaces the list that
    /// DungeonSaveInfo scans.
    /// </summary>
    public List<CUnit> lstUnit {
        get { return m_lstUnit; }
        set { m_lstUnit = value; }
    }

    public GameObject goModelPlayer {
        get { return m_goModelPlayer; }
    }

    /// <summary>
    /// Looks up the selected map through the map control, then picks the matching save record and
    /// team type from the user info. It refills the monster list from m_lstUnit and, on a win,
    /// stores the current round. Finally it merges each team character's state into lstChar.
    /// </summary>
    public void DungeonSaveInfo()
    {
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        int iDungeonIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
        stMapInfo sMapInfo = pMapControl.GetMapInfo(iDungeonIndex);

        if (sMapInfo.eType != stMapInfo.e_Type.challenge &&
            sMapInfo.eType != stMapInfo.e_Type.boss &&
            sMapInfo.eType != stMapInfo.e_Type.time)
            return; // 챌린지 던전, 보스 던전, 시간 던전만 저장 사용할 것이다.

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cDungeonSaveInfo pDungeonInfo = pUserInfo.pDungeonChallengeInfo;
        // These defaults cover the challenge case. The boss and time branches below replace both
        // the record and the team type.
        e_TeamType teamType = e_TeamType.challenge;
        if (sMapInfo.eType == stMapInfo.e_Type.boss)
        {
            // 보스 던전 
            pDungeonInfo = pUserInfo.pDungeonBossInfo;
            teamType = e_TeamType.boss;
        }
        else if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            // 시간 던전 
            pDungeonInfo = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1];
            teamType = e_TeamType.time;
        }


        // Because the list is cleared first, every call rebuilds the monster list rather than
        // adding to the previous save.
        pDungeonInfo.lstMon.Clear(); // 몬스터 모두 초기화

        // This branch runs when there is no win, or when a loss is set. With bWin true and bLose
        // false, control goes to the else branch instead.
        if (!CSingleton<CClient>.Instance.pGameMode.bWin || CSingleton<CClient>.Instance.pGameMode.bLose)
        {
            // 승리가 없거나 패배이면 살아 있는 것만 기록한다.
            for (int i = 0; i < m_lstUnit.Count; i++)
            {
                CUnit pUnit = m_lstUnit[i];
                if (pUnit == null) continue;
                if (pUnit.pUnitInfo.bDied) continue; // 죽은 몬스터 제외(죽은 몬스터는 기록되지 않는다)
                // Units whose card index is 0 and units flagged as spawned are never saved.
                if (pUnit.sCardInfo.iIndex == 0) continue; // 기본몬스터 제외
                if (pUnit.bSpawnMonster) continue; // 출현몬스터 제외
                cDungeonSaveInfo.cMon sMon = new cDungeonSaveInfo.cMon();
                sMon.iIndex = pUnit.sCardInfo.iIndex;
                sMon.fAttack = pUnit.pUnitInfo.fAttack;
                sMon.fDeffence = pUnit.pUnitInfo.fDeffence;
                sMon.fHP = pUnit.pUnitInfo.fHP;
                sMon.fMaxHP = pUnit.pUnitInfo.fMaxHP;
                // The start position is saved, not the unit's current position.
                sMon.v3Pos = pUnit.pMove.v3StartPosition;
                pDungeonInfo.lstMon.Add(sMon);
            }
        }
        else
        {
            // After a win, only time maps save monsters, and only the dead ones, along with their
            // bDied flag. On a win, the challenge and boss records are left with an empty monster
            // list.
            if (sMapInfo.eType == stMapInfo.e_Type.time)
            {
                // 시간 던전 정보 
                for (int i = 0; i < m_lstUnit.Count; i++)
                {
                    CUnit pUnit = m_lstUnit[i];
                    if (pUnit == null) continue;
                    if (!pUnit.pUnitInfo.bDied) continue; // 죽은 몬스터만 기록
                    if (pUnit.sCardInfo.iIndex == 0) continue; // 기본몬스터 제외
                    if (pUnit.bSpawnMonster) continue; // 출현몬스터 제외
                    cDungeonSaveInfo.cMon sMon = new cDungeonSaveInfo.cMon();
                    sMon.iIndex = pUnit.sCardInfo.iIndex;
                    sMon.fAttack = pUnit.pUnitInfo.fAttack;
                    sMon.fDeffence = pUnit.pUnitInfo.fDeffence;
                    sMon.fHP = pUnit.pUnitInfo.fHP;
                    sMon.fMaxHP = pUnit.pUnitInfo.fMaxHP;
                    sMon.v3Pos = pUnit.pMove.v3StartPosition;
                    sMon.bDied = pUnit.pUnitInfo.bDied;
                    pDungeonInfo.lstMon.Add(sMon);
                }


                
            }

            //승리하거나 턴을 모두소진해도 몬스터를 기록해야 한다.
            CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            // The round number is saved only on this win path.
            pDungeonInfo.iTodayRound = mapManager.GetRound();
        }
        // 캐릭터도 마찬가지로 기록
        if (sMapInfo.eType == stMapInfo.e_Type.challenge ||
            sMapInfo.eType == stMapInfo.e_Type.boss)
        {
            // Time maps skip this step, so their lstChar is never touched here.
            cTeamInfo pTeam = pUserInfo.GetTeam(teamType);
            foreach (byte btKey in pTeam.dicTeamCharacter.Keys)
            {
                // Team slots with no live unit for their index return null and are skipped.
                CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btKey), false);
                if (pUnit == null) continue;
                bool bFind = false;
                cDungeonSaveInfo.cChar sChar = null;
                // lstChar is not cleared. An existing entry with the same character index gets its
                // HP and death flag updated, and any other character is appended.
                for (int i = 0; i < pDungeonInfo.lstChar.Count; i++)
                {
                    sChar = pDungeonInfo.lstChar[i];
                    if (sChar.iIndex == pUnit.sCharacterInfo.iIndex)
                    {
                        bFind = true;
                        sChar.fHP = pUnit.pUnitInfo.fHP;
                        sChar.bDied = pUnit.pUnitInfo.bDied;
                        break;
                    }
                }
                if (!bFind)
                {
                    sChar = new cDungeonSaveInfo.cChar();
                    sChar.iIndex = pUnit.sCharacterInfo.iIndex;
                    sChar.fHP = pUnit.pUnitInfo.fHP;
                    sChar.bDied = pUnit.pUnitInfo.bDied;
                    pDungeonInfo.lstChar.Add(sChar);
                }
            }
        }
    }
    // 몬스터 소탕시 아이템을 드랍하기 위해 아이템 종류를 저장해 놓는 곳
    public enum e_DropItem
    {
        none,
        itemWeapon,
        itemArmor,
        itemGlove,
        itemShoes,
        itemNecklace,
        itemGold,           // 골드
        itemFever,
        itemRecoverHp,
        itemBomb            // 폭탄
    }
    
    /// <summary>
    /// 리젠 리스트에서 파일을 읽을때 한라인씩 읽어 Regen을 저장시키는 구조체
    /// </summary>
    public struct stReserveCreateMonster
    {
        /// <summary>
        /// Each field holds one value from a single line of the regen list. bSpawnMonster
        /// presumably ends up on a unit's bSpawnMonster, which keeps that unit out of the dungeon
        /// save.
        /// </summary>
        public int iActionIndex;
        public byte                         btSection;
        public int                         iMonsterIndex;
        public string                     strRegenIndex;
        public float fDegree;
        public string strGroup;
        public bool bSpawnMonster;
    }
    
    
    
    // enum 데미지 결과(정상데미지,회피,방어 오토모드의 경우 나올수 있음)
    public enum e_DamageResult
    {
        no,            // 필요한 경우가 별로 없음
        autoRoll,        // 오토롤로 요청시간이내 결과가 안 왔을 경우 발생 : 체력없음,MP부족해 MP소비가 없다.
        ok            // 정상
    }
    // enum 크리티컬 결과(없음,일반크리티컬,강공격)
    public enum e_CriticalType
    {
        none,            // 크리 없음
        critical,        // 일반 크리
        super_critical    // 강공격
    }
}
