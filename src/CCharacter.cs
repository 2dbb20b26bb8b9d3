/*
 * Holds one character's saved state: experience and level, grade, skill points and skill entries,
 * equipment upgrades with rune slots, relics and passives. It turns that state into combat stats
 * on the single CPlayerInfo held in pPlayer. ResetStatsPoint is the main path. It calls
 * InitCharacter to reload the base status for the current level, copies it into pPlayer and zeroes
 * the option totals. It then adds upgrades, runes, mastery, rank, relics, team buffs, potential,
 * rank points and live items, and ends with CalcPower. Hunt rewards build up on pPlayer through
 * AddHunterInfo, AddHunterGold and AddGetItem, are committed by ResultLevelUp and cleared by
 * ResetExperience. Many numbers sit in private fields shifted by a CDefine constant, so read and
 * write them only through their properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCharacter
{
    public bool bSelected;
    public int iCharacterIndex;
    public bool bOnAlarmMissionMark;

    public int iMapIndex;
    public int iSkin;

    public bool bLevelUp;
    /// <summary>
    /// Set to true each time ResetStatsPoint finishes. Nothing in this class sets it back to false,
    /// so a reader that wants a one-time signal has to clear it itself.
    /// </summary>
    public bool m_bResetState;

    public bool bRewardHonor;

    public stCharacterInfo sCharacterInfo;

    /// <summary>
    /// Set by SetUserInfo and read only by the team buff queries in ResetStatsPoint. The rank
    /// point, live item and rune lookups read the client singleton's user instead.
    /// </summary>
    private CUserInfo m_pUserInfo;

    /// <summary>
    /// Time of the last friend use. Only its calendar date is compared, in InitFriendUseTime.
    /// </summary>
    private DateTime m_dtUseTime;

    /// <summary>
    /// Each backing field starts at its offset constant, and its property subtracts that constant,
    /// so an untouched property reads 0. For example, m_iExperience starts at ANTI_CHEAT_I, so
    /// iExperience returns 0 until it is assigned.
    /// </summary>
    private int m_iExperience = CDefine.ANTI_CHEAT_I;
    private short m_sPlusLevel = CDefine.ANTI_CHEAT_S;
    private short m_sLevel = CDefine.ANTI_CHEAT_S;
    private byte m_btGrade = CDefine.ANTI_CHEAT_BT;
    private byte m_btGradePart = CDefine.ANTI_CHEAT_BT;
    private byte m_btSkillPoint = CDefine.ANTI_CHEAT_BT; // 스킬 사용 가능 포인트
    private byte m_btUseSkillPoint = CDefine.ANTI_CHEAT_BT; // 스킬에 사용한 포인트
    public string strName = "이름없음";
    public short sMaxInvenSize = 30; // 인벤토리 크기
    /// <summary>
    /// Flattened per-option levels indexed as i*6+j by GetOptionNo and GetOptionLevel, where i is
    /// the skill's position in lstSkillActive and j is the option's position. The 36 entries hold
    /// six skills of six options each.
    /// </summary>
    public byte[] arrSkillOptionLevel = new byte[36]; // 스킬 레벨 

	// 스테이터스
	private float m_fBaseHP = CDefine.ANTI_CHEAT_F; // 기본 체력
    private float m_fBaseAttack = CDefine.ANTI_CHEAT_F; // 공격력
    private float m_fBaseDeffence = CDefine.ANTI_CHEAT_F; // 방어력
    private float m_fAttackSpeed = CDefine.ANTI_CHEAT_F; // 공격속도
    private float m_fCritical = CDefine.ANTI_CHEAT_F; // 크리티컬
    private float m_fMoveSpeed = CDefine.ANTI_CHEAT_F;
    private float m_fAvoidPercent = CDefine.ANTI_CHEAT_F; // 회피율
    private float m_fAvoidDistance = CDefine.ANTI_CHEAT_F; // 회피거리
    private float m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F; // 회피 쿨타임
    private float m_fSearchRange = CDefine.ANTI_CHEAT_F; // 검색 범위
    private float m_fAutoRange = CDefine.ANTI_CHEAT_F; // 자동전투 범위 

	// 특성
	private float m_fChargeCooltime = CDefine.ANTI_CHEAT_F;
    private byte m_btChargeMax = CDefine.ANTI_CHEAT_BT;
    private byte m_btMastery = CDefine.ANTI_CHEAT_BT;
    private byte m_btMasterRank = CDefine.ANTI_CHEAT_BT;

    // 포텐셜
    private int m_iPotential = CDefine.ANTI_CHEAT_I;
    private int m_iPotentialExp = CDefine.ANTI_CHEAT_I;

    public List<int> lstSkin = new List<int>();
    public List<int> lstConsume = new List<int>(); // 소모품
    /// <summary>
    /// Passive ids that ResetStatsPoint resolves through CSkillControl.GetSkillPassive.
    /// AddSkillPassive keeps ids from repeating.
    /// </summary>
    public List<int> lstPassive = new List<int>(); // 패시브
    // 유물
    public List<int> lstRelic = new List<int>();

    public byte btSkillSlot = 3;

    /// <summary>
    /// Written only by CalcPower and read through iCalcPower.
    /// </summary>
    private int m_iCalcPower = CDefine.ANTI_CHEAT_I; // 계산된 전투력
    // 장비강화 및 룬
    public List<cItemUpgrade> lstItemUpgrade = new List<cItemUpgrade>();
    /// <summary>
    /// One upgraded equipment entry, found by iIndex: its upgrade count, upgrade experience and a
    /// map from rune slot to rune item index. sEquipInfo is filled once, when SetItemUpgrade
    /// creates the entry.
    /// </summary>
    public class cItemUpgrade
    {
        public int iIndex;
        public stEquipInfo sEquipInfo;

        private short m_sUpgrade = CDefine.ANTI_CHEAT_S;
        public Dictionary<int, int> dicEquipRune = new Dictionary<int, int>(); // slot, itemIndex
        private int m_iExperience = CDefine.ANTI_CHEAT_I;

        /// <summary>
        /// Fallback returned by GetRuneSlotItem for an empty or unknown slot, so that method never
        /// returns null. The same instance is returned each time for this entry.
        /// </summary>
        private CItem m_sTempItem = new CItem();

        /// <summary>
        /// Both accessors cast through byte, so the stored upgrade count stays in the 0..255 range.
        /// A value outside that range wraps before it is stored.
        /// </summary>
        public short sUpgrade
        {
            get
            {
                return (byte)(m_sUpgrade - CDefine.ANTI_CHEAT_S);
            }
            set
            {
                m_sUpgrade = (byte)(CDefine.ANTI_CHEAT_S + value);
            }
        }

        public int iExperience
        {
            get
            {
                return m_iExperience - CDefine.ANTI_CHEAT_I;
            }
            set
            {
                m_iExperience = CDefine.ANTI_CHEAT_I + value;
            }
        }

        /// <summary>
        /// Level is the upgrade count plus one, so an unupgraded entry is level 1. This matches the
        /// default of 1 that GetEquipLevel gives for equipment with no entry.
        /// </summary>
        public short sLevel
        {
            get { return (short)(sUpgrade + 1); }
        }

        /// <summary>
        /// One rune slot per five upgrades. The integer division truncates before FloorToInt runs:
        /// sUpgrade 12 gives 2 and sUpgrade 4 gives 0.
        /// </summary>
        public int iRuneSlotCount
        {
            get
            {
                return Mathf.FloorToInt(sUpgrade / 5);
            }
        }

        /// <summary>
        /// A slot holds one rune, so setting an occupied slot replaces its item index instead of
        /// adding a second entry.
        /// </summary>
        public void SetRuneInfo(int iSlot, int iItemIndex)
        {
            if(dicEquipRune.ContainsKey(iSlot))
                dicEquipRune[iSlot] = iItemIndex;
            else
                dicEquipRune.Add(iSlot, iItemIndex);
        }

        /// <summary>
        /// Removes only the first slot found holding iItemIndex. The removal waits until after the
        /// loop because changing the dictionary while enumerating its Keys would throw. The -1
        /// marker means a slot keyed -1 cannot be removed this way.
        /// </summary>
        public void RemoveRuneInfo(int iItemIndex)
        {
            int iRemoveSlot = -1;
            foreach(int iSlot in dicEquipRune.Keys)
            {
                if(dicEquipRune[iSlot] == iItemIndex)
                {
                    iRemoveSlot = iSlot;
                    break;
                }
            }

            if(iRemoveSlot != -1)
                dicEquipRune.Remove(iRemoveSlot);
        }

        /// <summary>
        /// Resolves the slot's item index against the client singleton user's items. It falls back
        /// to m_sTempItem when the slot is missing or the item is not found.
        /// </summary>
        public CItem GetRuneSlotItem(int iSlot)
        {
            if(dicEquipRune.ContainsKey(iSlot))
            {
                CItem pEquipItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(dicEquipRune[iSlot]);
                if (pEquipItem != null)
                    return pEquipItem;
            }

            return m_sTempItem;
        }

        public stRuneInfo GetRuneSlot(int iSlot)
        {
            return GetRuneSlotItem(iSlot).sRuneInfo;
        }

        /// <summary>
        /// Comes from the sEquipInfo looked up when the entry was created. ResetStatsPoint switches
        /// on it, and the part-based lookups search by it.
        /// </summary>
        public CItem.e_ItemPart eItemPart
        {
            get
            {
                return sEquipInfo.eItemPart;
            }
        }
    }

    /// <summary>
    /// Card index to the number of units of that card counted in the current hunt. AddHunterInfo
    /// fills it, ResetExperience clears it, and GetHuntMonster hands out the live dictionary.
    /// </summary>
    private Dictionary<int, int> dicHunterInfo = new Dictionary<int, int>();

    /// <summary>
    /// Skill index to skill entry. Entries are added only by SetSkillActive or by replacing the
    /// whole map through dicSkillInfo. The level, power and grade setters do nothing for a skill
    /// that has no entry.
    /// </summary>
    private Dictionary<int, cSkillInfo> m_dicSkillInfo = new Dictionary<int, cSkillInfo>();
    public class cSkillInfo
    {
        public int iIndex;
        public byte btSkillLevel;
        public byte btSlot;
        public bool bEquipSkill;
        public int iSkillPower;
        public byte btGrade; // 슬롯 승급
        public byte btFirstCoolTime; // 첫번째 쿨타임
        public byte btLuck; // 궁극기 운

        public cSkillInfo()
        {
        }

        /// <summary>
        /// Copies all eight fields, so the copy can be changed without touching the source entry.
        /// </summary>
        public cSkillInfo(cSkillInfo _pSkillInfo)
        {
            iIndex = _pSkillInfo.iIndex;
            btSkillLevel = _pSkillInfo.btSkillLevel;
            btSlot = _pSkillInfo.btSlot;
            bEquipSkill = _pSkillInfo.bEquipSkill;
            iSkillPower = _pSkillInfo.iSkillPower;
            btGrade = _pSkillInfo.btGrade;
            btFirstCoolTime = _pSkillInfo.btFirstCoolTime;
            btLuck = _pSkillInfo.btLuck;
        }

        /// <summary>
        /// Compares only the index, slot and equip flag. Level, power, grade, first cooldown and
        /// luck are ignored, which matches the two fields that SetSlot copies.
        /// </summary>
        public bool Same(cSkillInfo _pSkillInfo)
        {
            if(iIndex != _pSkillInfo.iIndex)
                return false;

            if(btSlot != _pSkillInfo.btSlot)
                return false;

            if(bEquipSkill != _pSkillInfo.bEquipSkill)
                return false;

            return true;
        }

        public void SetSlot(cSkillInfo _pSkillInfo)
        {
            btSlot = _pSkillInfo.btSlot;
            bEquipSkill = _pSkillInfo.bEquipSkill;
        }
    }

    /// <summary>
    /// The one player stat object. GetMainPlayer and GetPlayer both return it, and it holds both
    /// the computed combat stats and the hunt reward totals.
    /// </summary>
    public CPlayerInfo pPlayer = new CPlayerInfo();
    public CInput.e_JoypadType eJoypadType = CInput.e_JoypadType.F;
    /// <summary>
    /// Recomputed by InitFriendUseTime from the last use date.
    /// </summary>
    public bool bCanUseFriend = true;

    public CCharacter()
    {
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// An option index at or beyond 36 is ignored and spends no point. The spend is not compared
    /// with btSkillPoint here; GetRestSkillPoint reports what is left.
    /// </summary>
    public void AddSkillOption(byte btOption)
    {
        if (btOption < arrSkillOptionLevel.Length)
        {
            btUseSkillPoint += 1;
            arrSkillOptionLevel[btOption]++;
        }
    }

    /// <summary>
    /// Refunds every spent point by zeroing the spent counter and every option level. btSkillPoint
    /// itself is unchanged.
    /// </summary>
    public void ResetSkill()
    {
        btUseSkillPoint = 0;

        for (byte i=0; i<arrSkillOptionLevel.Length; ++i)
            arrSkillOptionLevel[i] = 0;
    }

    /// <summary>
    /// Only the levels go to 0. The entries, slots, equip flags, power and grade stay.
    /// </summary>
    public void SetDefaultSkillLevel()
    {
        foreach(int key in m_dicSkillInfo.Keys)
            m_dicSkillInfo[key].btSkillLevel = 0;
    }

    /// <summary>
    /// Picks the level row for this character's level of the skill.
    /// </summary>
    public stSkillLevel GetSkillLevel(int iSkill)
    {
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        // Skill index 0 means no skill, and gets the empty level row.
        if (iSkill == 0)
            return pSkillControl.GetEmptySkillLevel();

        stSkillInfo pSkill = pSkillControl.GetSkillInfo(iSkill);

        byte btLevel = 0;
        // A skill the character has no entry for is read as level 0, so it gets lstLevel[0].
        if(m_dicSkillInfo.ContainsKey(iSkill))
            btLevel = m_dicSkillInfo[iSkill].btSkillLevel;

        // A level past the table's end gives the empty row. For example, level 3 with three rows
        // (0..2) gives the empty row.
        if (btLevel < pSkill.lstLevel.Count)
            return pSkill.lstLevel[btLevel];

        return pSkillControl.GetEmptySkillLevel();
    }

    public void SetSkillLevel(int iSkillIndex, byte btLevel)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex) == true)
            m_dicSkillInfo[iSkillIndex].btSkillLevel = btLevel;
    }

    /// <summary>
    /// Unknown skills report power 0, and GetSkillGrade likewise reports 0.
    /// </summary>
    public int GetSkillPower(int iSkillIndex)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex))
            return m_dicSkillInfo[iSkillIndex].iSkillPower;

        return 0;
    }

    public void SetSkillPower(int iSkillIndex, int iPower)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex) == true)
            m_dicSkillInfo[iSkillIndex].iSkillPower = iPower;
    }

    public byte GetSkillGrade(int iSkillIndex)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex))
            return m_dicSkillInfo[iSkillIndex].btGrade;

        return 0;
    }

    public void SetSkillGrade(int iSkillIndex, byte btGrade)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex) == true)
            m_dicSkillInfo[iSkillIndex].btGrade = btGrade;
    }

    /// <summary>
    /// Awakening points from level brackets: one per ten levels starting at 40, up to 6 at level 90
    /// or more. One point is taken off for each skill entry at level exactly 2. For example, level
    /// 75 gives 4, and two skills at level 2 leave 2. The result can go below zero.
    /// </summary>
    public int RestAwakenPoint()
    {
        int iAwakenPoint = 0;

        if (90 <= sLevel)
            iAwakenPoint = 6;
        else if (80 <= sLevel)
            iAwakenPoint = 5;
        else if (70 <= sLevel)
            iAwakenPoint = 4;
        else if (60 <= sLevel)
            iAwakenPoint = 3;
        else if (50 <= sLevel)
            iAwakenPoint = 2;
        else if (40 <= sLevel)
            iAwakenPoint = 1;
        else
            iAwakenPoint = 0;

        // Counts every skill entry, equipped or not.
        foreach(int key in m_dicSkillInfo.Keys)
            if (m_dicSkillInfo[key].btSkillLevel == 2)
                iAwakenPoint--;

        return iAwakenPoint;
    }

    /// <summary>
    /// Uses the same bracket table as RestAwakenPoint without the deduction, so the two tables must
    /// be changed together.
    /// </summary>
    public int AwakenPoint()
    {
        int iAwakenPoint = 0;

        if (90 <= sLevel)
            iAwakenPoint = 6;
        else if (80 <= sLevel)
            iAwakenPoint = 5;
        else if (70 <= sLevel)
            iAwakenPoint = 4;
        else if (60 <= sLevel)
            iAwakenPoint = 3;
        else if (50 <= sLevel)
            iAwakenPoint = 2;
        else if (40 <= sLevel)
            iAwakenPoint = 1;
        else
            iAwakenPoint = 0;

        return iAwakenPoint;
    }

    /// <summary>
    /// A skill counts as owned only when its slot number is at most btGrade. For example, at grade
    /// 2 skills in slots 0, 1 and 2 count, and a slot-3 skill does not.
    /// </summary>
    public bool HaveSkill(int iSkillIndex)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex) && m_dicSkillInfo[iSkillIndex].btSlot <= btGrade)
            return true;

        return false;
    }

    public cSkillInfo GetSkill(int iSkillIndex)
    {
        if(m_dicSkillInfo.ContainsKey(iSkillIndex))
            return m_dicSkillInfo[iSkillIndex];

        return null;
    }

    /// <summary>
    /// Sums btSkillLevel minus one over equipped skills. An equipped skill at level 1 adds nothing
    /// and one at level 0 subtracts one, so the total can be negative.
    /// </summary>
    public int GetAwakenEquipSkillCount()
    {
        int iCount = 0;

        foreach(int key in m_dicSkillInfo.Keys)
        {
            if (m_dicSkillInfo.ContainsKey(key) == true && m_dicSkillInfo[key].bEquipSkill == true)
            {
                iCount += m_dicSkillInfo[key].btSkillLevel;
                iCount--;
            }
        }

        return iCount;
    }

    /// <summary>
    /// The first entry for an index wins, and later calls with the same index are ignored. The
    /// given object is stored by reference, so later changes to it show up here.
    /// </summary>
    public void SetSkillActive(cSkillInfo pSkill)
    {
        if(m_dicSkillInfo.ContainsKey(pSkill.iIndex) == false)
            m_dicSkillInfo.Add(pSkill.iIndex, pSkill);
    }
    

    /// <summary>
    /// Rebuilds pPlayer's stats from nothing. Flat bonuses are gathered into the fOp* totals and
    /// percentage bonuses into the *Inc totals, then both are applied, and CalcPower runs last. It
    /// returns true on every path.
    /// </summary>
    public bool ResetStatsPoint()
    {
        // Must run first so sLevel and the base stats match the current experience before they are
        // copied.
        InitCharacter();

        CPlayerInfo pPlayerInfo = GetMainPlayer();
        // Base stats are assigned, not added, so repeated calls do not stack.
        pPlayerInfo.fAimSpeed = 1.0f;
        pPlayerInfo.fHP = fBaseHP;
        pPlayerInfo.fAttack = fBaseAttack;
        pPlayerInfo.fDeffence = fBaseDeffence;
        pPlayerInfo.fAttackSpeed = fAttackSpeed;
        pPlayerInfo.fCritical = fCritical;
        pPlayerInfo.fMoveSpeed = fMoveSpeed;
        pPlayerInfo.fAvoidDistance = fAvoidDistance;
        pPlayerInfo.fAvoidCoolTime = fAvoidCoolTime;
        pPlayerInfo.fSearchRange = fSearchRange;
        pPlayerInfo.fAutoRange = fAutoRange;
        pPlayerInfo.fChargeCooltime = fChargeCooltime;
        pPlayerInfo.btChargeMax = btChargeMax;

        pPlayerInfo.fAvoidPercent = fAvoidPercent;

        // Every option total is zeroed here so the bonus steps below can simply add.
        pPlayerInfo.fCriticalDamage = 0;
        pPlayerInfo.btChargeCount = 0;
        // These two characters start with a full charge count, and all others start at zero.
        if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            pPlayerInfo.btChargeCount = pPlayerInfo.btChargeMax;

        pPlayerInfo.fRecoverHP = 0;
        pPlayerInfo.fSkillAttack = 0;
        pPlayerInfo.fSkillAttackInc = 0;
        pPlayerInfo.fSkillCoolTimeReduce = 0;
        pPlayerInfo.fDamageReduce = 0;
        pPlayerInfo.fMeleeDamageReduce = 0;
        pPlayerInfo.fRangeDamageReduce = 0;
        pPlayerInfo.fStateTimeReduce = 0;
        pPlayerInfo.fHPBlood = 0;
        pPlayerInfo.fShieldHp = 0;
        pPlayerInfo.fShieldHpKayla = 0;
        // Evade damage reduction starts at 0.5, and rank points add to it further down.
        pPlayerInfo.fAvoidDamageReduce = 0.5f;
        pPlayerInfo.fAddMoveSpeed = 0;
        pPlayerInfo.fOpHP = 0;
        pPlayerInfo.fOpAttack = 0;
        pPlayerInfo.fOpDeffence = 0;
        pPlayerInfo.fOpHPInc = 0;
        pPlayerInfo.fOpAttackInc = 0;
        pPlayerInfo.fOpDeffenceInc = 0;
        pPlayerInfo.fOpCriticalInc = 0;
        pPlayerInfo.fOpAvoidPercentInc = 0;
        pPlayerInfo.fDamageReflect = 0;
        pPlayerInfo.fAttPerAttPercent = 0;
        pPlayerInfo.fAttPerAttUp = 0;
        pPlayerInfo.fAttPerDefPercent = 0;
        pPlayerInfo.fAttPerDefUp = 0;
        pPlayerInfo.AttPerShieldPercent = 0;
        pPlayerInfo.AttPerShieldHp = 0;
        pPlayerInfo.AttPerShieldTime = 0;
        pPlayerInfo.AttPerFeverPercent = 0;
        pPlayerInfo.AttPerFeverTime = 0;
        pPlayerInfo.HitPerAttPercent = 0;
        pPlayerInfo.HitPerAttUp = 0;
        pPlayerInfo.HitPerDefPercent = 0;
        pPlayerInfo.HitPerDefUp = 0;
        pPlayerInfo.HitPerShieldPercent = 0;
        pPlayerInfo.HitPerShieldHp = 0;
        pPlayerInfo.HitPerShieldTime = 0;
        pPlayerInfo.HitPerFeverPercent = 0;
        pPlayerInfo.HitPerFeverTime = 0;
        pPlayerInfo.fShieldHp = 0;
        pPlayerInfo.fShieldHpKayla = 0;
        pPlayerInfo.fAvoidDamageReduce = 0.5f;
        pPlayerInfo.RageMaxiumReduce = 0f;
        pPlayerInfo.AttPerDotPercent = 0;
        pPlayerInfo.AttPerDotDamage = 0;
        pPlayerInfo.AttPerDotTime = 0;

        // The proc cooldown fields such as fAttPerAttCool are not in this reset list.
        // AddOptionStats therefore compares against whatever cooldown a previous call left on
        // pPlayer.
        pPlayerInfo.bHitted = false;
        pPlayerInfo.bMotionStop = false;
        pPlayerInfo.iAttackedUnitIndex = 0;
        pPlayerInfo.iAttackedSkillIndex = 0;
        // float.MaxValue is left in place, and any other remaining invulnerability time is
        // cleared.
        if (pPlayerInfo.fUnBeatableTime != float.MaxValue)
            pPlayerInfo.fUnBeatableTime = 0;
        if (pPlayerInfo.fUnBeatableFinalShot != float.MaxValue)
            pPlayerInfo.fUnBeatableFinalShot = 0;
        pPlayerInfo.btUseSkillSlot = 0;

		pPlayerInfo.iLucyPercent = 0;

		CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        // Upgrade bonuses by equipment part, with value1 and value2 read from that part's
        // equipment info. Parts other than these four add nothing.
        if (lstItemUpgrade.Count > 0)
        {
            foreach (cItemUpgrade pUpgrade in lstItemUpgrade)
            {
                switch (pUpgrade.eItemPart)
                {
                    case CItem.e_ItemPart.weapon:
                        // Weapon adds 1 plus upgrades times value1 to flat attack. For example, 4
                        // upgrades with value1 2.5 gives 11.
                        pPlayerInfo.fOpAttack +=(1 + (pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue1));
                        break;
                    case CItem.e_ItemPart.armor:
                        // Armor adds upgrades times value1 to flat HP, without the extra 1 that
                        // the other parts get.
                        pPlayerInfo.fOpHP += pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue1;
                        break;
                    case CItem.e_ItemPart.glove:
                        // Gloves and shoes both add 1 plus upgrades times value1 to flat defence,
                        // and upgrades times value2 to flat HP.
                        pPlayerInfo.fOpDeffence +=(1 + (pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue1)); 
                        pPlayerInfo.fOpHP +=pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue2;
                        break;
                    case CItem.e_ItemPart.shoes:
                        pPlayerInfo.fOpDeffence +=(1 + (pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue1));
                        pPlayerInfo.fOpHP +=pUpgrade.sUpgrade * pUpgrade.sEquipInfo.fValue2;
                        break;
                }
            }
        }

        // Runes: each equipped rune's first option is applied through CoreOptionStats.
        foreach (cItemUpgrade pUpgrade in lstItemUpgrade)
        {
            foreach(int key in pUpgrade.dicEquipRune.Keys)
            {
                // A slot mapped to item index 0 counts as empty and is skipped.
                if (pUpgrade.dicEquipRune[key] == 0)
                    continue;

                CItem pItem = pUpgrade.GetRuneSlotItem(key);
                // Items whose iInfoIndex is 0 are skipped, and a rune with no options adds
                // nothing.
                if (pItem != null && pItem.iInfoIndex != 0)
                {
                    if(pItem.sRuneInfo.lstRuneOption.Count > 0)
                        CoreOptionStats(pPlayerInfo, pItem.sRuneInfo.lstRuneOption[0].eType, pItem);
                }
            }
        }

        // Mastery adds flat attack, defence and HP for this character's mastery level, mastery
        // rank and UI type.
        CAdvanceControl pAdvance = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        stMasteryState stMastery = pAdvance.GetMasteryState(btMastery, btMasterRank, sCharacterInfo.eUIType);
        pPlayerInfo.fOpAttack += stMastery.iCalcAttack;
        pPlayerInfo.fOpDeffence += stMastery.iCalcDeffence;
        pPlayerInfo.fOpHP += stMastery.iCalcHp;

        // Rank bonuses apply only from grade 2 up. The percentage fields are in ten-thousandths,
        // so iAttackPer 1500 adds 0.15.
        if(btGrade > 1)
        {
            stRank stRank = pAdvance.GetRankInfo(btGrade);
            pPlayerInfo.fOpHPInc += stRank.iHpPer / 10000.0f;
            pPlayerInfo.fOpAttackInc += stRank.iAttackPer / 10000.0f;
            pPlayerInfo.fOpDeffenceInc += stRank.iDeffencePer / 10000.0f;

            pPlayerInfo.fOpHP += stRank.iHpPlus;
            pPlayerInfo.fOpAttack += stRank.iAttackPlus;
            pPlayerInfo.fOpDeffence += stRank.iDeffencePlus;
        }
        // Partial progress toward the next grade uses that grade's per-part values times the part
        // count. For example, 3 parts with iAttackPerPart 200 adds 0.06 to the attack increase.
        if(btGradePart > 0)
        {
            stRank stRank = pAdvance.GetRankInfo((byte)(btGrade + 1));
            pPlayerInfo.fOpHPInc += stRank.iHpPerPart * btGradePart / 10000.0f;
            pPlayerInfo.fOpAttackInc += stRank.iAttackPerPart * btGradePart / 10000.0f;
            pPlayerInfo.fOpDeffenceInc += stRank.iDeffencePerPart * btGradePart / 10000.0f;
            pPlayerInfo.fOpHP += stRank.iHpPlusPart * btGradePart;
            pPlayerInfo.fOpAttack += stRank.iAttackPlusPart * btGradePart;
            pPlayerInfo.fOpDeffence += stRank.iDeffencePlusPart * btGradePart;
        }

        // Each relic goes through AddOptionStats with its option values and cooldown. Ids that
        // resolve to iIndex 0 are skipped.
        for(int i=0; i<lstRelic.Count; ++i)
        {
            stRelicInfo relicInfo = pItemControl.GetRelicInfo(lstRelic[i]);
            if(relicInfo.iIndex > 0)
                AddOptionStats(pPlayerInfo, relicInfo.eOption, relicInfo.fOptionValue1, relicInfo.fOptionValue2, relicInfo.fOptionValue3, relicInfo.fCoolTime);
        }

        // Passives are gathered into a fresh list and assigned to pPlayer at the end. Ids that
        // resolve to iIndex 0 are dropped.
        List<stSkillPassive> pTempSkillPassive = new List<stSkillPassive>();
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        for(int i=0; i<lstPassive.Count;++i)
        {
            stSkillPassive pPassive = pSkillControl.GetSkillPassive(lstPassive[i]);
            if(pPassive.iIndex > 0)
                pTempSkillPassive.Add(pPassive);
        }

        // Each team buff type is checked and its value rounded to a whole number with
        // ToHalfAdjust.
        bool bExist = false;

        bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.skillattackup, m_pUserInfo);
        if (bExist == true)
        {
            // Skill attack, defence and HP buffs are percentages turned into fractions: a rounded
            // 12 adds 0.12. These first three, and luck, are skipped when the rounded value is 0
            // or less.
            int iAttackValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.skillattackup, sCharacterInfo.iIndex, m_pUserInfo), 0);
            if (iAttackValue > 0)
                pPlayerInfo.fSkillAttackInc += iAttackValue / 100f;
        }

        bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.defenceup, m_pUserInfo);
        if (bExist == true)
        {
            int iDefenceValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.defenceup, sCharacterInfo.iIndex, m_pUserInfo), 0);
            if (iDefenceValue > 0)
                pPlayerInfo.fOpDeffenceInc += iDefenceValue / 100f;
        }

        bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.hpup, m_pUserInfo);
        if (bExist == true)
        {
            int iHpValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.hpup, sCharacterInfo.iIndex, m_pUserInfo), 0);
            if (iHpValue > 0)
                pPlayerInfo.fOpHPInc += iHpValue / 100f;
        }

		bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.luckup, m_pUserInfo);
		if (bExist == true)
		{
			int iLuckValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.luckup, sCharacterInfo.iIndex, m_pUserInfo), 0);
			if (iLuckValue > 0)
				pPlayerInfo.iLucyPercent += iLuckValue;
		}

		// Critical and evade buffs are added as raw points, with no check for zero or negative
		// values.
		bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.criticalup, m_pUserInfo);
		if (bExist == true)
		{
			int iCriticalValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.criticalup, sCharacterInfo.iIndex, m_pUserInfo), 0);
			pPlayerInfo.fCritical += iCriticalValue;
		}

		bExist = pAdvance.CheckTypeBuff(stTeamBuff.e_TypeBuff.avoidup, m_pUserInfo);
		if (bExist == true)
		{
			int iAvoidValue = (int)CDefine.ToHalfAdjust(pAdvance.GetBuffValueTeam(stTeamBuff.e_TypeBuff.avoidup, sCharacterInfo.iIndex, m_pUserInfo), 0);
			pPlayerInfo.fAvoidPercent += iAvoidValue;
		}

		// CalcPotentialPower fills these five totals through ref arguments from iPotential, and
		// they are added as flat bonuses.
		float fPotentialHp = 0.0f, fPotentialAttack = 0.0f, fPotentialDeffence = 0.0f;
        float fPotentialCritical = 0.0f, fPotentialAvoid = 0.0f;

        pAdvance.CalcPotentialPower(iPotential, ref fPotentialHp, ref fPotentialAttack,
                    ref fPotentialDeffence, ref fPotentialCritical, ref fPotentialAvoid);

        pPlayerInfo.fOpHP += fPotentialHp;
        pPlayerInfo.fOpAttack += fPotentialAttack;
        pPlayerInfo.fOpDeffence += fPotentialDeffence;
        pPlayerInfo.fCritical += fPotentialCritical;
        pPlayerInfo.fAvoidPercent += fPotentialAvoid;

        // Rank point stats come from the client singleton's user and depend on this character's
        // gender and UI type.
        float fRankHp = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.hp, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fRankAttack = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.attack, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fRankDeffence = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.deffence, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fRankCritical = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.critical, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fRankAvoid = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.avoid_damage_reduce, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fRankCriticalDamage = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.critical_damage, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);

        pPlayerInfo.fOpHP += fRankHp;
        pPlayerInfo.fOpAttack += fRankAttack;
        pPlayerInfo.fOpDeffence += fRankDeffence;
        pPlayerInfo.fCritical += fRankCritical;
        // The rank evade value is scaled by 0.01 before it joins the 0.5 starting value set above.
        pPlayerInfo.fAvoidDamageReduce += fRankAvoid * 0.01f;
        pPlayerInfo.fCriticalDamage += fRankCriticalDamage;

        // Rank factors are in ten-thousandths, like the rank percentages above.
        float fRankHpFactor = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.hp_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;
        float fRankAttackFactor = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.attack_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;
        float fRankDeffenceFator = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.deffence_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;

        pPlayerInfo.fOpHPInc += fRankHpFactor;
        pPlayerInfo.fOpAttackInc += fRankAttackFactor;
        pPlayerInfo.fOpDeffenceInc += fRankDeffenceFator;

        // Flat totals are added before the increases are applied, so percentage bonuses also grow
        // the flat ones.
        pPlayerInfo.fHP += pPlayerInfo.fOpHP;
        pPlayerInfo.fAttack += pPlayerInfo.fOpAttack;
        pPlayerInfo.fDeffence += pPlayerInfo.fOpDeffence;

        // For example, base attack 100 with flat 20 gives 120, and an increase of 0.1 then makes
        // it 132.
        pPlayerInfo.fHP += pPlayerInfo.fHP * pPlayerInfo.fOpHPInc;
        pPlayerInfo.fAttack += pPlayerInfo.fAttack * pPlayerInfo.fOpAttackInc;
        pPlayerInfo.fDeffence += pPlayerInfo.fDeffence * pPlayerInfo.fOpDeffenceInc;
        // Max HP is taken from the scaled HP. Only the live item step below changes it again.
        pPlayerInfo.fMaxHP = pPlayerInfo.fHP;

        // The passive list replaces pPlayer's previous list rather than merging into it.
        pPlayerInfo.fSkillAttack += pPlayerInfo.fSkillAttack * pPlayerInfo.fSkillAttackInc;
        pPlayerInfo.lstPassiveSkill = pTempSkillPassive;
        pPlayerInfo.fCritical += pPlayerInfo.fCritical * pPlayerInfo.fOpCriticalInc;

        // Live items with time left apply after every other bonus. Cooldown and critical items add
        // to their stat. Defence, attack and max HP items multiply, so a value of 1.2 turns 132
        // attack into 158.4.
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (pUserInfo.lstLiveItem.Count > 0)
        {
            for (byte i = 0; i < pUserInfo.lstLiveItem.Count; ++i)
            {
                if (pUserInfo.lstLiveItem[i].iSecond > 0)
                {
                    switch (pUserInfo.lstLiveItem[i].eLiveType)
                    {
                        case stLiveItem.e_LiveType.cooldown:
                            pPlayerInfo.fSkillCoolTimeReduce += pUserInfo.lstLiveItem[i].fItemValue;
                            break;
                        case stLiveItem.e_LiveType.critical:
                            pPlayerInfo.fCritical += pUserInfo.lstLiveItem[i].fItemValue;
                            break;
                        case stLiveItem.e_LiveType.defenceup:
                            // These multiply stats that are already scaled. Two active items of
                            // the same kind compound: 1.2 twice gives 1.44.
                            pPlayerInfo.fDeffence *= pUserInfo.lstLiveItem[i].fItemValue;
                            break;
                        case stLiveItem.e_LiveType.attackup:
                            pPlayerInfo.fAttack *= pUserInfo.lstLiveItem[i].fItemValue;
                            break;
                        case stLiveItem.e_LiveType.hpmaxup:
                            // Raising max HP also refills current HP to the new maximum.
                            pPlayerInfo.fMaxHP *= pUserInfo.lstLiveItem[i].fItemValue;
                            pPlayerInfo.fHP = pPlayerInfo.fMaxHP;
                            break;
                    }
                }
            }
        }

        m_bResetState = true;

        // Must come after every stat step, because it reads the final attack, defence and max HP
        // from pPlayer.
        CalcPower();
        return true;
    }

    /// <summary>
    /// Applies one rune's option. The value is rune level times the rune's upgrade step plus the
    /// first option's base value. Only these five option types have an effect, and every other type
    /// is ignored.
    /// </summary>
    private void CoreOptionStats(CPlayerInfo pPlayerInfo, CItem.e_OptionType eOptionType, CItem pItem)
    {
        switch(eOptionType)
        {
            case CItem.e_OptionType.attackUp:
            {
                // For example, rune level 3 with an upgrade step of 2 and base 10 adds 16.
                pPlayerInfo.fOpAttack += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;
            }
            case CItem.e_OptionType.criticalPercentIncrease:
            {
                pPlayerInfo.fCritical += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;
            }
            case CItem.e_OptionType.defenceUp:
            {
                pPlayerInfo.fOpDeffence += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;
            }
            case CItem.e_OptionType.hpUp:
            {
                pPlayerInfo.fOpHP += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;
            }
            case CItem.e_OptionType.avoidPercent:
            {
                pPlayerInfo.fAvoidPercent += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;
            }
        }
    }

    /// <summary>
    /// Applies one relic option to pPlayer's totals. Flat types add as given. The attack, defence
    /// and HP increase types are divided by 10000, but the all-attack and skill-attack increases
    /// are added without scaling. Damage reflect is multiplied by 100.
    /// </summary>
    private void AddOptionStats(CPlayerInfo pPlayerInfo, CItem.e_OptionType eOptionType, float fTypeOption, float fTypeOption2 = 0.0f, float fTypeOption3 = 0.0f, float fCoolTime = 0.0f)
    {
        switch (eOptionType)
        {
            case CItem.e_OptionType.attackUp:
            {
                pPlayerInfo.fOpAttack += fTypeOption;
                break;
            }
            case CItem.e_OptionType.attackIncrease:
            {
                // 1500 here adds 0.15 to the attack increase.
                pPlayerInfo.fOpAttackInc += fTypeOption / 10000;
                break;
            }
            case CItem.e_OptionType.attackSpeedIncrease:
            {
                pPlayerInfo.fAttackSpeed += fTypeOption;
                break;
            }
            case CItem.e_OptionType.criticalPercentIncrease:
            {
                pPlayerInfo.fCritical += fTypeOption;
                break;
            }
            case CItem.e_OptionType.criticalAttackIncrease:
            {
                pPlayerInfo.fCriticalDamage += fTypeOption;
                break;
            }
            case CItem.e_OptionType.skillAttackUp:
            {
                pPlayerInfo.fSkillAttack += fTypeOption;
                break;
            }
            case CItem.e_OptionType.skillAttackIncrease:
            {
                pPlayerInfo.fSkillAttackInc += fTypeOption;
                break;
            }
            case CItem.e_OptionType.skillCoolTimeReduce:
            {
                pPlayerInfo.fSkillCoolTimeReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.allAttackUp:
            {
                pPlayerInfo.fOpAttack += fTypeOption;
                pPlayerInfo.fSkillAttack+= fTypeOption;
                break;
            }
            case CItem.e_OptionType.allAttackIncrease:
            {
                pPlayerInfo.fOpAttackInc += fTypeOption;
                pPlayerInfo.fSkillAttackInc += fTypeOption;
                break;
            }
            case CItem.e_OptionType.defenceUp:
            {
                pPlayerInfo.fOpDeffence += fTypeOption;
                break;
            }
            case CItem.e_OptionType.defenceIncrease:
            {
                pPlayerInfo.fOpDeffenceInc += fTypeOption / 10000;
                break;
            }
            case CItem.e_OptionType.meleeDamageReduce:
            {
                pPlayerInfo.fMeleeDamageReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.rangeDamageReduce:
            {
                pPlayerInfo.fRangeDamageReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.hpUp:
            {
                pPlayerInfo.fOpHP += fTypeOption;
                break;
            }
            case CItem.e_OptionType.hpIncrease:
            {
                pPlayerInfo.fOpHPInc += fTypeOption / 10000;
                break;
            }
            case CItem.e_OptionType.hpBlood:
            {
                pPlayerInfo.fHPBlood += fTypeOption;
                break;
            }
            case CItem.e_OptionType.recoveryHP:
            {
                pPlayerInfo.fRecoverHP += fTypeOption;
                break;
            }
            case CItem.e_OptionType.moveSpeedIncrease:
            {
                pPlayerInfo.fMoveSpeed += fTypeOption;
                break;
            }
            case CItem.e_OptionType.stateTimeReduce:
            {
                pPlayerInfo.fStateTimeReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.avoidDistanceIncrease:
            {
                pPlayerInfo.fAvoidDistance += fTypeOption;
                break;
            }
            case CItem.e_OptionType.avoidCoolTimeReduce:
            {
                pPlayerInfo.fAvoidCoolTime += fTypeOption;
                break;
            }
            case CItem.e_OptionType.damageReflect:
            {
                pPlayerInfo.fDamageReflect += fTypeOption * 100;
                break;
            }
            // Proc options add their chance, but the proc value is overwritten, so the last relic
            // of that type sets it. The cooldown keeps the smallest positive value.
            case CItem.e_OptionType.attackPerAttackUp:
            {
                pPlayerInfo.fAttPerAttPercent += fTypeOption;
                pPlayerInfo.fAttPerAttUp = fTypeOption2;
                // A stored cooldown of 0 or less takes the new value. Otherwise the smaller one is
                // kept: 8 then 5 gives 5, and 5 then 8 stays 5.
                if (pPlayerInfo.fAttPerAttCool <= 0 || pPlayerInfo.fAttPerAttCool > fCoolTime)
                    pPlayerInfo.fAttPerAttCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.attackPerDeffenceUp:
            {
                pPlayerInfo.fAttPerDefPercent += fTypeOption;
                pPlayerInfo.fAttPerDefUp = fTypeOption2;
                if (pPlayerInfo.fAttPerDefCool <= 0 || pPlayerInfo.fAttPerDefCool > fCoolTime)
                    pPlayerInfo.fAttPerDefCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.attackPerShield:
            {
                pPlayerInfo.AttPerShieldPercent += fTypeOption;
                pPlayerInfo.AttPerShieldHp = fTypeOption2;
                // Shield procs get a fixed duration of 10 here, rather than a value from the
                // relic.
                pPlayerInfo.AttPerShieldTime = 10.0f;
                if (pPlayerInfo.fAttPerShieldCool <= 0 || pPlayerInfo.fAttPerShieldCool > fCoolTime)
                    pPlayerInfo.fAttPerShieldCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.attackPerFever:
            {
                pPlayerInfo.AttPerFeverPercent += fTypeOption;
                pPlayerInfo.AttPerFeverTime = fTypeOption2;
                if (pPlayerInfo.fAttPerFeverCool <= 0 || pPlayerInfo.fAttPerFeverCool > fCoolTime)
                    pPlayerInfo.fAttPerFeverCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.hitPerAttackUp:
            {
                pPlayerInfo.HitPerAttPercent += fTypeOption;
                pPlayerInfo.HitPerAttUp = fTypeOption2;
                if (pPlayerInfo.fHitPerAttCool <= 0 || pPlayerInfo.fHitPerAttCool > fCoolTime)
                    pPlayerInfo.fHitPerAttCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.hitPerDeffenceUp:
            {
                pPlayerInfo.HitPerDefPercent += fTypeOption;
                pPlayerInfo.HitPerDefUp = fTypeOption2;
                if (pPlayerInfo.fHitPerDefCool <= 0 || pPlayerInfo.fHitPerDefCool > fCoolTime)
                    pPlayerInfo.fHitPerDefCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.hitPerShield:
            {
                pPlayerInfo.HitPerShieldPercent += fTypeOption;
                pPlayerInfo.HitPerShieldHp = fTypeOption2;
                pPlayerInfo.HitPerShieldTime = 10.0f;
                if (pPlayerInfo.fHitPerShieldCool <= 0 || pPlayerInfo.fHitPerShieldCool > fCoolTime)
                    pPlayerInfo.fHitPerShieldCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.hitPerFever:
            {
                pPlayerInfo.HitPerFeverPercent += fTypeOption;
                pPlayerInfo.HitPerFeverTime = fTypeOption2;
                if (pPlayerInfo.fHitPerFeverCool <= 0 || pPlayerInfo.fHitPerFeverCool > fCoolTime)
                    pPlayerInfo.fHitPerFeverCool = fCoolTime;
                break;
            }
            case CItem.e_OptionType.avoidPercent:
            {
                pPlayerInfo.fAvoidPercent += fTypeOption;
                break;
            }
            case CItem.e_OptionType.avoidPerDamageReduce:
            {
                pPlayerInfo.fAvoidDamageReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.rageMaxiumReduce:
            {
                pPlayerInfo.RageMaxiumReduce += fTypeOption;
                break;
            }
            case CItem.e_OptionType.attackPerDotDamage:
            {
                pPlayerInfo.AttPerDotPercent += fTypeOption;
                pPlayerInfo.AttPerDotDamage= fTypeOption2;
                // The damage-over-time proc also gets a fixed duration, 5.1.
                pPlayerInfo.AttPerDotTime = 5.1f;
                if (pPlayerInfo.fAttPerDotCool <= 0 || pPlayerInfo.fAttPerDotCool > fCoolTime)
                    pPlayerInfo.fAttPerDotCool = fCoolTime;
                break;
            }
        }
    }

    public enum E_EDIT_TYPE
    {
        EDIT_TYPE_ADD = 0,
        EDIT_TYPE_EDIT = 1,
        EDIT_TYPE_REMOVE = 2,
    }

    public void Init()
    {
    }

    public CPlayerInfo GetMainPlayer()
    {
        return pPlayer;
    }

    /// <summary>
    /// Returns the one pPlayer whatever iSlot is.
    /// </summary>
    public CPlayerInfo GetPlayer(int iSlot)
    {
        return pPlayer;
    }

    public void SetMaxInvenSize(short sInvenSize)
    {
        sMaxInvenSize = sInvenSize;
    }

    public void AddMaxInvenSize(short sInvenSize)
    {
        sMaxInvenSize += sInvenSize;
    }

    /// <summary>
    /// Converts any experience amount to a level through CUnitControl without changing this
    /// character.
    /// </summary>
    public short GetLevel(int iExp)
    {
        CUnitControl pUnitControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL) as CUnitControl;
        return pUnitControl.ExpToLevel(iExp);
    }

    /// <summary>
    /// Works from the current experience, not the cached sLevel, which only InitCharacter
    /// refreshes.
    /// </summary>
    public short GetLevel()
    {
        CUnitControl pUnitControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL) as CUnitControl;
        return pUnitControl.ExpToLevel(iExperience);
    }

    /// <summary>
    /// Refreshes the cached level, character info and name, then loads the base status row for that
    /// level.
    /// </summary>
    public void InitCharacter()
    {
        sLevel = GetLevel();

        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
        strName = sCharacterInfo.strName;

        // With no status table it returns before the fallback values below are applied.
        if (sCharacterInfo.dicStatus == null)
            return;

        // If the table has no row for this level, the base stats keep whatever values they had
        // before.
        if (sCharacterInfo.dicStatus.ContainsKey(sLevel))
        {
            stStatus sStatus = sCharacterInfo.dicStatus[sLevel];
            fBaseHP = sStatus.fBaseHP;
            fBaseAttack = sStatus.fBaseAttack;
            fBaseDeffence = sStatus.fBaseDeffence;
            fAttackSpeed = sStatus.fAttackSpeed;
            fCritical = sStatus.fCritical;
            fMoveSpeed = sStatus.fMoveSpeed;
            fAvoidDistance = sStatus.fAvoidDistance;
            fAvoidCoolTime = sStatus.fAvoidCoolTime;
            fSearchRange = sStatus.fSearchRange;
            fAutoRange = sStatus.fAutoRange;
            fAvoidPercent = sStatus.fAvoidPercent;
            fChargeCooltime = sCharacterInfo.fChargeCoolTime;
            btChargeMax = sCharacterInfo.btChargeMax;
        }

        // A zero speed, evade distance or evade cooldown is replaced by 1, whether it came from
        // the table or was never set.
        if (fAttackSpeed == 0)
            fAttackSpeed = 1;
        if (fMoveSpeed == 0)
            fMoveSpeed = 1;
        if (fAvoidDistance == 0)
            fAvoidDistance = 1;
        if (fAvoidCoolTime == 0)
            fAvoidCoolTime = 1;
    }

    /// <summary>
    /// Finds a skill option's flat index in arrSkillOptionLevel.
    /// </summary>
    public byte GetOptionNo(int iSkill, int iOption)
    {
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        for (byte i = 0; i < sCharacterInfo.lstSkillActive.Count; ++i)
        {
            if (sCharacterInfo.lstSkillActive[i] == iSkill)
            {
                stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkill);
                for (byte j = 0; j < sSkillInfo.lstOption.Count; ++j)
                {
                    if (sSkillInfo.lstOption[j] == iOption)
                    {
                        // For example, the second active skill (i=1) and its third option (j=2)
                        // gives 8.
                        return (byte)((i * 6) + j);
                    }
                }
            }
        }
        // "Not found" returns 0, the same value as the first option of the first skill.
        return 0;
    }

    /// <summary>
    /// Uses the same i*6+j index as GetOptionNo, and returns level 0 when the skill or option is
    /// not found.
    /// </summary>
    public byte GetOptionLevel(int iSkill, int iOption)
    {
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        for (byte i = 0; i < sCharacterInfo.lstSkillActive.Count; ++i)
        {
            if (sCharacterInfo.lstSkillActive[i] == iSkill)
            {
                stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkill);
                for (byte j = 0; j < sSkillInfo.lstOption.Count; ++j)
                {
                    if (sSkillInfo.lstOption[j] == iOption)
                    {
                        return arrSkillOptionLevel[(byte)((i * 6) + j)];
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the cooldown cut from the first of the skill's options that has one of the six
    /// cooldown types. Later options are never checked once one matches.
    /// </summary>
    public float SkillCoolTimeReduce(int iSkill)
    {
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkill);
        for (byte i = 0; i < sSkillInfo.lstOption.Count; ++i)
        {
            byte btOptionLevel = GetOptionLevel(iSkill, sSkillInfo.lstOption[i]);
            stSkillOption stOption = pSkillControl.GetSkillOption(sSkillInfo.lstOption[i]);
            switch (stOption.eType)
            {
                case stSkillOption.e_Type.flareLoad_coolTime:
                case stSkillOption.e_Type.silverArrow_coolTime:
                case stSkillOption.e_Type.holyCross_coolTime:
                case stSkillOption.e_Type.godsRevenge_coolTime:
                case stSkillOption.e_Type.godsFury_coolTime:
                case stSkillOption.e_Type.godsJudge_coolTime:
                {
                    // An unlearned cooldown option returns 0 at once, even if a later option also
                    // cuts cooldown.
                    if (btOptionLevel == 0)
                        return 0.0f;
                    // Base plus the per-level step for each level above the first, as a fraction.
                    // For example, base 10, step 2 and level 3 give 0.14.
                    return (stOption.fBaseValue1 + (stOption.fLevelValue1 * (btOptionLevel-1))) * 0.01f;
                }
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// Records one defeated unit in the hunt totals and returns whether it dropped gold.
    /// </summary>
    public bool AddHunterInfo(CUnit pUnit, bool bGoldUp = false, bool bExpUp = false)
    {
        if (pUnit == null)
            return false;

        stCardInfo sCardInfo = pUnit.sCardInfo;
        if (pUnit.sCardInfo == null)
            return false;


        CPlayerInfo pPlayerInfo = GetMainPlayer();
        // Units are counted once by their own index. A repeat, a null unit or a null card returns
        // false and adds nothing.
        if (pPlayerInfo.dicExpUnit.ContainsKey(pUnit.iIndex))
            return false;
        pPlayerInfo.dicExpUnit.Add(pUnit.iIndex, sCardInfo.iIndex);

        // The experience boost doubles the card's experience.
        if (bExpUp)
            pPlayerInfo.iRewardExp += (sCardInfo.iExperience * 2);
        else
            pPlayerInfo.iRewardExp += sCardInfo.iExperience;

        // Kills are also counted per card index for GetHuntMonster.
        if (dicHunterInfo.ContainsKey(sCardInfo.iIndex))
        {
            Dictionary<int, int> dic;
            dic = dicHunterInfo; dic[sCardInfo.iIndex] = dic[sCardInfo.iIndex] + 1;
        }
        else
        {
            dicHunterInfo.Add(sCardInfo.iIndex, 1);
        }

        bool bFindGold = false;

        // Next(0, 100) gives 0..99, so a btGoldPer of 30 drops gold on 31 of 100 rolls, and 100 or
        // more always drops. A btGoldPer of 0 never drops.
        int iRand = CDefine.randSeed.Next(0, 100);
        int iGold = 0;
        if (sCardInfo.btGoldPer >= iRand && sCardInfo.btGoldPer > 0)
        {
            // The upper bound is exclusive, so the amount is from sGoldMin up to one less than
            // sGoldMax, then doubled by the gold boost.
            iGold = CDefine.randSeed.Next(sCardInfo.sGoldMin, sCardInfo.sGoldMax);
            if (bGoldUp)
                iGold *= 2;

            // The old total is saved before adding, so GetPrevHunterGold keeps returning it.
            pPlayerInfo.iPrevHunterGold = pPlayerInfo.iRewardGold;
            pPlayerInfo.iRewardGold += iGold;
            bFindGold = true;
        }

        return bFindGold;
    }

    /// <summary>
    /// Commits the hunt experience and reports whether the level rose.
    /// </summary>
    public bool ResultLevelUp()
    {
        bLevelUp = false;

        short sBeforeLv = GetLevel();
        // iRewardExp is not cleared here, so a second call before ResetExperience adds it again.
        iExperience += pPlayer.iRewardExp;

        // 최대 경험치까지만 얻자.
        CUnitControl pUnitControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL) as CUnitControl;
        // Experience is capped at the amount needed for level 100.
        int iNeedExp = pUnitControl.LevelToExp(100);
        if (iNeedExp <= iExperience)
        {
            // The reward is cut by the overflow so it shows what was really gained. For example,
            // cap 10000, current 9800 and reward 500 give 10300, so the reward becomes 200 and
            // experience 10000.
            pPlayer.iRewardExp -= (iExperience - iNeedExp);
            if(pPlayer.iRewardExp < 0)
                pPlayer.iRewardExp = 0;

            iExperience = iNeedExp;
        }

        short sAfterLv = GetLevel();
        // A level increase rebuilds the stats, which also refreshes sLevel through InitCharacter.
        if (sBeforeLv < sAfterLv)
        {
            ResetStatsPoint();
            // sPlusLevel keeps how many levels this result gained, read back through GetPlusLevel.
            sPlusLevel = (short)(sAfterLv - sBeforeLv);
            bLevelUp = true;
        }

        return bLevelUp;
    }

    /// <summary>
    /// Clears every hunt total on pPlayer and in this class. sPlusLevel goes back to zero as well.
    /// </summary>
    public void ResetExperience()
    {
        pPlayer.iRewardExp = 0;
        pPlayer.iPrevHunterGold = 0;
        pPlayer.iRewardGold = 0;
        pPlayer.dicGetItemInfo.Clear();
        sPlusLevel = 0;
        dicHunterInfo.Clear();
    }

    /// <summary>
    /// Overwrites the pending hunt experience rather than adding to it.
    /// </summary>
    public void SetHunterExp(int iValue)
    {
        pPlayer.iRewardExp = iValue;
    }

    public int GetHunterExp()
    {
        return pPlayer.iRewardExp;
    }

    /// <summary>
    /// The boost doubles the amount before it is added. The previous total is saved the same way
    /// AddHunterGold's sibling AddHunterInfo does it.
    /// </summary>
    public void AddHunterGold(int iGold, bool bGoldUp = false)
    {
        CPlayerInfo pPlayerInfo = GetMainPlayer();
        if (bGoldUp)
            iGold *= 2;
        pPlayerInfo.iPrevHunterGold = pPlayerInfo.iRewardGold;
        pPlayerInfo.iRewardGold += iGold;
    }

    public int GetPrevHunterGold()
    {
        CPlayerInfo pPlayerInfo = GetMainPlayer();
        return pPlayerInfo.iPrevHunterGold;
    }

    public int GetHunterGold()
    {
        CPlayerInfo pPlayerInfo = GetMainPlayer();
        return pPlayerInfo.iRewardGold;
    }

    /// <summary>
    /// Adds a count per item index, creating the entry at 0 first, so a negative count lowers it.
    /// </summary>
    public void AddGetItem(int iItemIndex, int iCount)
    {
        CPlayerInfo pPlayerInfo = GetMainPlayer();
        if (pPlayerInfo.dicGetItemInfo.ContainsKey(iItemIndex) == false)
            pPlayerInfo.dicGetItemInfo.Add(iItemIndex, 0);

        pPlayerInfo.dicGetItemInfo[iItemIndex] = (pPlayerInfo.dicGetItemInfo[iItemIndex] + iCount);
    }

    /// <summary>
    /// Returns pPlayer's live dictionary, so changes made by the caller change the hunt totals.
    /// </summary>
    public Dictionary<int, int> GetDropItem()
    {
        CPlayerInfo pPlayerInfo = GetMainPlayer();
        return pPlayerInfo.dicGetItemInfo;
    }

    public short GetPlusLevel()
    {
        return sPlusLevel;
    }

    public Dictionary<int, int> GetHuntMonster()
    {
        return dicHunterInfo;
    }

    /// <summary>
    /// Finds or creates the entry for iIndex, then sets an absolute upgrade count and experience.
    /// Omitting iExperience resets experience to 0. Stats are not recomputed here.
    /// </summary>
    public void SetItemUpgrade(int iIndex, short sItemLevel, int iExperience = 0)
    {
        cItemUpgrade pUpgrade = null;
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].iIndex == iIndex)
            {
                pUpgrade = lstItemUpgrade[i];
                break;
            }
        }

        if(pUpgrade == null)
        {
            pUpgrade = new cItemUpgrade();
            pUpgrade.iIndex = iIndex;
            CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            pUpgrade.sEquipInfo = pItemControl.GetEquipInfo(pUpgrade.iIndex);
            lstItemUpgrade.Add(pUpgrade);
        }

        pUpgrade.sUpgrade = sItemLevel;
        pUpgrade.iExperience = iExperience;
    }

    /// <summary>
    /// Finds or creates the entry and raises its upgrade count by one. Stats are rebuilt only when
    /// bResetStat is true.
    /// </summary>
    public void SetItemUpgrade(int iIndex, bool bResetStat)
    {
        cItemUpgrade pUpgrade = null;
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].iIndex == iIndex)
            {
                pUpgrade = lstItemUpgrade[i];
                break;
            }
        }

        if (pUpgrade == null)
        {
            pUpgrade = new cItemUpgrade();
            pUpgrade.iIndex = iIndex;
            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            pUpgrade.sEquipInfo = pItemControl.GetEquipInfo(pUpgrade.iIndex);
            lstItemUpgrade.Add(pUpgrade);
        }

        pUpgrade.sUpgrade += 1;
        if(bResetStat)
            ResetStatsPoint();

        return;
    }

    /// <summary>
    /// Missing equipment reads as level 1, the same as an entry with 0 upgrades.
    /// </summary>
    public short GetEquipLevel(int iIndex)
    {
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].iIndex == iIndex)
                return lstItemUpgrade[i].sLevel;
        }

        return 1;
    }

    /// <summary>
    /// Counts the slot entries of the first entry for this part. A slot set to item 0 through
    /// SetRuneInfo still counts, while RemoveRuneInfo drops the entry.
    /// </summary>
    public byte GetEquipCoreCount(CItem.e_ItemPart ePart)
    {
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].eItemPart == ePart)
                return (byte)lstItemUpgrade[i].dicEquipRune.Count;
        }

        return 0;
    }

    /// <summary>
    /// Returns the first entry found for the part, or 1 when none exists.
    /// </summary>
    public short GetEquipLevel(CItem.e_ItemPart ePart)
    {
        for(int i=0; i<lstItemUpgrade.Count; ++i)
        {
            if(lstItemUpgrade[i].eItemPart == ePart)
                return lstItemUpgrade[i].sLevel;
        }

        return 1;
    }

    public cItemUpgrade GetItemUpgrade(CItem.e_ItemPart ePart)
    {
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].eItemPart == ePart)
                return lstItemUpgrade[i];
        }

        return null;
    }

    public cItemUpgrade GetItemUpgrade(int iIndex)
    {
        for (int i = 0; i < lstItemUpgrade.Count; ++i)
        {
            if (lstItemUpgrade[i].iIndex == iIndex)
                return lstItemUpgrade[i];
        }

        return null;
    }

    /// <summary>
    /// Sums sLevel, so each entry contributes at least its upgrade count plus one.
    /// </summary>
    public int GetTotalEquipLevel()
    {
        int iLevel = 0;

        for (int i = 0; i < lstItemUpgrade.Count; ++i)
            iLevel += lstItemUpgrade[i].sLevel;

        return iLevel;
    }


    /// <summary>
    /// Adds the passive id only if it is not already listed. It returns true only when the list
    /// changed, and it does not rebuild stats itself.
    /// </summary>
    public bool AddSkillPassive(int iIndex)
    {
        bool bExist = false;
        bool bCalc = false;

        for (int i = 0; i < lstPassive.Count; ++i)
        {
            if (lstPassive[i] == iIndex)
            {
                bExist = true;
                break;
            }
        }

        if (bExist == false)
        {
            lstPassive.Add(iIndex);
            bCalc = true;
        }

        return bCalc;
    }

    /// <summary>
    /// Combat power from pPlayer's final stats plus relic grades, so ResetStatsPoint should run
    /// first.
    /// </summary>
    public void CalcPower()
    {
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        iCalcPower = 0;

        // Attack plus 0.8 times defence plus 0.05 times max HP, rounded up. For example, 132
        // attack, 50 defence and 1000 HP give 222.
        iCalcPower += (int)CDefine.ToRoundUp((GetMainPlayer().fAttack + (GetMainPlayer().fDeffence * 0.8f) + (GetMainPlayer().fMaxHP * 0.05f)), 0);

        for(int i=0; i<lstRelic.Count; ++i)
        {
            stRelicInfo relicInfo = pItemControl.GetRelicInfo(lstRelic[i]);
            if(relicInfo.iIndex > 0)
            {
                // Each relic adds ten times its grade, so a grade 3 relic adds 30.
                iCalcPower += (relicInfo.btGrade * 10);
            }
        }
    }

    /// <summary>
    /// Stored plus ANTI_CHEAT_I and read back minus it; each shifted property below follows the
    /// same pattern with its own constant.
    /// </summary>
    public int iExperience
    {
        get { return m_iExperience - CDefine.ANTI_CHEAT_I; }
        set { m_iExperience = CDefine.ANTI_CHEAT_I + value; }
    }

    public short sPlusLevel
    {
        get { return (short)(m_sPlusLevel - CDefine.ANTI_CHEAT_S); }
        set { m_sPlusLevel = (short)(CDefine.ANTI_CHEAT_S + value); }
    }

    /// <summary>
    /// Cached level, set by InitCharacter. It can lag behind GetLevel() until InitCharacter runs
    /// again.
    /// </summary>
    public short sLevel
    {
        get { return (short)(m_sLevel - CDefine.ANTI_CHEAT_S); }
        set { m_sLevel = (short)(CDefine.ANTI_CHEAT_S + value); }
    }

    /// <summary>
    /// Besides the rank bonus in ResetStatsPoint, HaveSkill compares skill slots against this
    /// grade.
    /// </summary>
    public byte btGrade
    {
        get { return (byte)(m_btGrade - CDefine.ANTI_CHEAT_BT); }
        set { m_btGrade = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public byte btGradePart
    {
        get { return (byte)(m_btGradePart - CDefine.ANTI_CHEAT_BT); }
        set { m_btGradePart = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    // 다음 등급까지 채운 조각의 비율; 한 등급은 조각 iGradeMax개 (승급 화면과 같은 규칙)
    public float fGrade { get { return (float)btGradePart / iGradeMax; } }
    /// <summary>
    /// With 10 parts per grade, btGradePart 4 makes fGrade 0.4.
    /// </summary>
    public int iGradeMax { get { return 10; } }

    public byte btSkillPoint
    {
        get { return (byte)(m_btSkillPoint - CDefine.ANTI_CHEAT_BT); }
        set { m_btSkillPoint = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public byte btUseSkillPoint
    {
        get { return (byte)(m_btUseSkillPoint - CDefine.ANTI_CHEAT_BT); }
        set { m_btUseSkillPoint = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    /// <summary>
    /// Byte arithmetic: if the spent points exceed the total, the result wraps, so 3 minus 5 gives
    /// 254.
    /// </summary>
    public byte GetRestSkillPoint()
    {
        return (byte)(btSkillPoint - btUseSkillPoint);
    }

    public float fBaseHP
    {
        get { return m_fBaseHP - CDefine.ANTI_CHEAT_F; }
        set { m_fBaseHP = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fBaseAttack
    {
        get { return m_fBaseAttack - CDefine.ANTI_CHEAT_F; }
        set { m_fBaseAttack = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fBaseDeffence
    {
        get { return m_fBaseDeffence - CDefine.ANTI_CHEAT_F; }
        set { m_fBaseDeffence = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fAttackSpeed
    {
        get { return m_fAttackSpeed - CDefine.ANTI_CHEAT_F; }
        set { m_fAttackSpeed = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fCritical
    {
        get { return m_fCritical - CDefine.ANTI_CHEAT_F; }
        set { m_fCritical = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fMoveSpeed
    {
        get { return m_fMoveSpeed - CDefine.ANTI_CHEAT_F; }
        set { m_fMoveSpeed = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fAvoidPercent
    {
        get { return m_fAvoidPercent - CDefine.ANTI_CHEAT_F; }
        set { m_fAvoidPercent = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fAvoidDistance
    {
        get { return m_fAvoidDistance - CDefine.ANTI_CHEAT_F; }
        set { m_fAvoidDistance = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fAvoidCoolTime
    {
        get { return m_fAvoidCoolTime - CDefine.ANTI_CHEAT_F; }
        set { m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fSearchRange
    {
        get { return m_fSearchRange - CDefine.ANTI_CHEAT_F; }
        set { m_fSearchRange = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fAutoRange
    {
        get { return m_fAutoRange - CDefine.ANTI_CHEAT_F; }
        set { m_fAutoRange = CDefine.ANTI_CHEAT_F + value; }
    }

    public float fChargeCooltime
    {
        get { return m_fChargeCooltime - CDefine.ANTI_CHEAT_F; }
        set { m_fChargeCooltime = CDefine.ANTI_CHEAT_F + value; }
    }

    public byte btChargeMax
    {
        get { return (byte)(m_btChargeMax - CDefine.ANTI_CHEAT_BT); }
        set { m_btChargeMax = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public byte btMastery
    {
        get { return (byte)(m_btMastery - CDefine.ANTI_CHEAT_BT); }
        set { m_btMastery = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public byte btMasterRank
    {
        get { return (byte)(m_btMasterRank - CDefine.ANTI_CHEAT_BT); }
        set { m_btMasterRank = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public int iPotential
    {
        get { return m_iPotential - CDefine.ANTI_CHEAT_I; }
        set { m_iPotential = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iPotentialExp
    {
        get { return m_iPotentialExp - CDefine.ANTI_CHEAT_I; }
        set { m_iPotentialExp = CDefine.ANTI_CHEAT_I + value; }
    }

    public void SetUserInfo(CUserInfo _pUserInfo)
    {
        m_pUserInfo = _pUserInfo;
    }

    /// <summary>
    /// Read after CalcPower has run, and 0 before any calculation.
    /// </summary>
    public int iCalcPower
    {
        get { return m_iCalcPower - CDefine.ANTI_CHEAT_I; }
        set { m_iCalcPower = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// The setter swaps the whole map, and later skill lookups use the new one.
    /// </summary>
    public Dictionary<int, cSkillInfo> dicSkillInfo
    {
        get { return m_dicSkillInfo; }
        set { m_dicSkillInfo = value; }
    }

    /// <summary>
    /// Friends can be used again once the current calendar day differs from the day of the last
    /// use. Times of day are ignored, so a use at 23:59 allows another at 00:01 the next day.
    /// </summary>
    public void InitFriendUseTime(DateTime dtUseTime, DateTime dtNowDate)
    {
        m_dtUseTime = dtUseTime;
        bCanUseFriend = dtUseTime.Date != dtNowDate.Date;
    }

    /// <summary>
    /// Reuses the stored last-use time. If it was never set, it holds the DateTime default, so any
    /// later date gives true.
    /// </summary>
    public void InitFriendUseTime(DateTime dtNowDate)
    {
        bCanUseFriend = m_dtUseTime.Date != dtNowDate.Date;
    }
}
