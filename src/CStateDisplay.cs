/*
 * Works out the stats shown for one character. It gathers level data, equipment upgrades, runes in
 * equipment slots, grade, mastery, relics, a pair of damage skills and team buffs into separate
 * public fields, then folds them into final HP, attack, defence, critical and avoid. SetState
 * fills every group from a CCharacter and the client's control singletons. The LevelToState,
 * GradeToState, MasteryToState, EquipToState, CoreToState and RelicToState methods each reset and
 * refill one group from values the caller supplies, then recompute, while the other groups keep
 * what they last held. The totals change only when SetState or one of these methods runs. SetState
 * should run first, because the others rely on the iCharacterIndex and sCharacterInfo it stores.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one character's stat breakdown as plain public fields, so callers can read any group
/// directly. The totals depend on calls being made in the right order, not on properties.
/// </summary>
public class CStateDisplay  {

    /// <summary>
    /// The user info passed to the team-buff checks in TeamToState, set only through SetUserInfo.
    /// CalcState and SkillState do not use it: they read the user info from the client singleton.
    /// </summary>
    private CUserInfo   m_pUserInfo;

    /// <summary>
    /// Copied from the character in SetState. CalcState, SkillState and EquipToState look the
    /// character up again by this index through the client's user info, so it has to name a
    /// character held there.
    /// </summary>
    public int          iCharacterIndex;
    /// <summary>
    /// Static data for the character, fetched in SetState. It supplies the per-level status table,
    /// the charge cool time, the gender and the attack type that later recalculations reuse.
    /// </summary>
    public stCharacterInfo          sCharacterInfo;

    /// <summary>
    /// Final values written only by CalcState. Each is its NoInc sum times one plus the summed
    /// percentage fractions, then floored.
    /// </summary>
    public int          iHpMax;
    public int          iAttack;
    public int          iDeffence;
    public float          fCritical;
    public float          fAvoid;

    /// <summary>
    /// The same summed fractions CalcState applies, multiplied by 10000 and floored, so a 0.17
    /// bonus is stored as 1700. The totals are not computed from these fields.
    /// </summary>
    public int          iHpInc;
    public int          iAttackInc;
    public int          iDeffenceInc;

    /// <summary>
    /// Filled by SkillState and rounded to two decimals. CalcState does not read them, so they do
    /// not feed HP, attack or defence.
    /// </summary>
    public float        fDamageInc;
    public float        fDamageReduce;
    

    /// <summary>
    /// Flat sums of every source before any percentage bonus, floored to whole numbers by
    /// CalcState.
    /// </summary>
    public int          iHpMaxNoInc;
    public int          iAttackNoInc;
    public int          iDeffenceNoInc;

    /// <summary>
    /// Taken from the level row of sCharacterInfo.dicStatus. If the level has no row, they stay
    /// zero.
    /// </summary>
    public int          iBaseHp;        //기본 체력
    public int          iBaseAttack;    //기본 공격력
    public int          iBaseDeffence;  //기본 방어력
    public float        fBaseCri;       //기본 치명타
    public float        fBaseAvoid;     //기본 회피율
    public float        fBaseAttackSpeed;//기본 공격속도
    public float        fBaseChargeCoolTime;   //차지쿨타임
    public float        fBaseMoveSpeed;        //기본 이동속도

    /// <summary>
    /// Flat equipment contributions. The SetState loop sets only attack, defence and HP, while
    /// EquipToState also sets critical, attack speed, charge cool time and move speed.
    /// </summary>
    public int          iEquipAttack;
    public int          iEquipDeffence;
    public int          iEquipHp;
    public float        fEquipCri;
    public float        fEquipAttackSpeed;
    public float        fEquipChargeCoolTime;
    public float        fEquipMoveSpeed;

    /// <summary>
    /// Running sums from CoreOptionStats, one addition for each rune that passes the slot filters.
    /// </summary>
    public float        fCoreAttack;
    public float        fCoreCri;   
    public float        fCoreDeffence;
    public float        fCoreHp;
    public float        fCoreAvoidPercent;

    /// <summary>
    /// Grade percentages stored as fractions: a table value of 500 becomes 0.05.
    /// </summary>
    public float        fGradeIncHp;
    public float        fGradeIncAttack;
    public float        fGradeIncDeffenc;

    /// <summary>
    /// Flat grade additions, plus the per-part additions toward the next grade.
    /// </summary>
    public int          iGradePlusHp;       //계급 추가옵션
    public int          iGradePlusAttack;   //계급 추가옵션
    public int          iGradePlusDeffence; //계급 추가옵션

    /// <summary>
    /// Flat mastery additions copied from the mastery state for the character's mastery, master
    /// rank and attack type.
    /// </summary>
    public int          iMasteryPlusHp;     //숙련도 추가옵션
    public int          iMasteryPlusAttack; //숙련도 추가옵션
    public int          iMasteryPlusDeffence;//숙련도 추가옵션



    /// <summary>
    /// Team buff values from TeamToState. The skill attack, defence and HP buffs are stored as a
    /// fraction (the rounded value divided by 100). The critical and avoid buffs keep the rounded
    /// value as it is.
    /// </summary>
    public float        fTeamIncSkillAttack;
    public float        fTeamIncDeffence;
    public float        fTeamIncHP;
    public float        fTeamIncCritical;
    public float        fTeamIncAvoid;


    /// <summary>
    /// Relic option sums from RelicOptionState. In this class, CalcState reads only the attack,
    /// defence, HP, critical chance and avoid fields. The rest are only set and reset here.
    /// </summary>
    public float        fRelicAttackUp;             //공격력 상승
    public float        fRelicAttackInc;            //공격력 % 증가
    public float        fRelicAttackSpeedInc;       //공격 속도 % 증가
    public float        fRelicCriPerInc;            //치명타 발동 % 증가
    public float        fRelicCriAttackInc;         //치명타시 증가 공격력 상승
    public float        fRelicSkillAttackUp;        //특수 공격력 상승
    public float        fRelicSkillAttackInc;       //특수 요격력 % 증가
    public float        fRelicSkillCoolReduce;      //특수 쿨다음 % 감소
    public float        fRelicAllAttackUp;          //모든 공격력 상승
    public float        fRelicAllAttackInc;         //모든 공격력 % 증가
    public float        fRelicDeffenceUp;           //방어력 상승
    public float        fRelicDeffenceInc;          //방어력 % 증가
    public float        fRelicMeeleDamReduce;       //근접 공격 피해량 % 감소
    public float        fRelicRangeDamReduce;       //원거리 공격 피해량 % 감소
    public float        fRelicHpUp;                 //HP 상승
    public float        fRelicHpInc;                //HP 증가
    public float        fRelicHpBlood;              //HP 흡혈
    public float        fRelicHpRecovery;           //HP 회복
    public float        fRelicMoveSpeedInc;         //이동 속도 증가
    public float        fRelicStateTimeReduce;      //스테이트 지속 시간 % 감소
    public float        fRelicAvoidDistanceInc;     //회피 전진거리 % 증가
    public float        fRelicAvoidCoolReduce;      //회피 쿨탐 % 감소
    public float        fRelicDamageReflect;        //공격 받았을 시 피해 반사
    /// <summary>
    /// For each triggered effect, the chance field adds up across relics. The paired effect value
    /// keeps only what the last matching relic supplied.
    /// </summary>
    public float        fRelicAttPerAttPercent;     //공격시 확률로 발동 할 값의 %
    public float        fRelicAttPerAttUp;          //공격시 확률로 발동 할 공격력 상승값    
    public float        fRelicAttPerDefPercent;     //공격시 확률로 발동 할 값의 %
    public float        fRelicAttPerDefUp;          //공격시 확률로 발동 할 방어력 상승값 
    public float        fRelicAttPerShieldPercent;  //공격시 확률로 발동 할 값의 %
    public float        fRelicAttPerShieldHp;       //공격시 확률로 발동 할 쉴드 수치
    public float        fRelicAttPerShieldTime;     //공격시 확률로 발동 할 쉴드 수치 유지 시간
    public float        fRelicAttPerFeverPercent;   //공격시 확률로 발동 할 값의 %
    public float        fRelicAttPerFeverTime;      //공격시 확률로 발동 할 피버게이지를 얻는 시간
    public float        fRelicHitPerAttPercent;     //피격시 확률로 발동 할 값의 %
    public float        fRelicHitPerAttUp;          //피격시 확률로 발동 할 공격력 상승
    public float        fRelicHitPerDefPercent;     //피격시 확률로 발동 할 값의 %
    public float        fRelicHitPerDefUp;          //피격시 확률로 발동 할 방어력 상승
    public float        fRelicHitPerShieldPercent;  //피격시 확률로 발동 할 값의 %
    public float        fRelicHitPerShieldHp;       //피격시 확률로 발동 할 쉴드 수치
    public float        fRelicHitPerShieldTime;     //피격시 확률로 발동 할 쉴드 수치 유지 시간
    public float        fRelicHitPerFeverPercent;   //피격시 확률로 발동 할 값의 %
    public float        fRelicHitPerFeverTime;      //피격시 확률로 발동 할 피버게이지를 얻는 시간
    public float        fRelicAvoidUp;              //회피율 상승
    public float        fRelicAvoidDamReduce;       //회피 성공시 데미지 감소
    public float        fRelicRageMaxiumReduce;     //최대 분노 시간 감소
    public float        fRelicAttPerDotPercent;     //공격시 확률로 발동 도트뎀을 입힐 값의 %
    public float        fRelicAttPerDotDamage;      //공격시 확률로 도트뎀을 입힐 데미지
    public float        fRelicAttPerDotTime;        //공격시 확률로 도트뎀의 지속시간

	/// <summary>
	/// Every field starts at its default, so nothing is usable until SetUserInfo and SetState have
	/// run.
	/// </summary>
	public CStateDisplay () {
	
	}

    /// <summary>
    /// Should be called before SetState, because SetState ends by running TeamToState, which hands
    /// this user info to the buff checks.
    /// </summary>
    public void SetUserInfo(CUserInfo _pUserInfo)
    {
        m_pUserInfo = _pUserInfo;
    }

    /// <summary>
    /// Each Reset method zeroes exactly one group. The refill code adds with +=, so skipping the
    /// reset would count a source twice.
    /// </summary>
    public void ResetBaseState()
    {
        iBaseHp = 0;
        iBaseAttack = 0;
        iBaseDeffence = 0;
        fBaseCri = 0;
        fBaseAvoid = 0;
        fBaseAttackSpeed = 0;
        fBaseChargeCoolTime = 0;
        fBaseMoveSpeed = 0;
    }

    public void ResetEquipState()
    {
        iEquipAttack = 0;
        iEquipDeffence = 0;
        iEquipHp = 0;
        fEquipCri = 0;
        fEquipAttackSpeed = 0;
        fEquipChargeCoolTime = 0;
        fEquipMoveSpeed = 0;
    }

    public void ResetCoreState()
    {
        fCoreAttack = 0;
        fCoreCri = 0;
        fCoreDeffence = 0;
        fCoreHp = 0;
        fCoreAvoidPercent = 0;
    }

    public void ResetGradeState()
    {
        fGradeIncHp = 0;
        fGradeIncAttack = 0;
        fGradeIncDeffenc = 0;

        iGradePlusHp = 0;
        iGradePlusAttack = 0;
        iGradePlusDeffence = 0;
    }

    public void ResetMasteryState()
    {
        iMasteryPlusHp = 0;
        iMasteryPlusAttack = 0;
        iMasteryPlusDeffence = 0;
    }

    public void ResetRelicState()
    {
        fRelicAttackUp = 0;
        fRelicAttackInc = 0;
        fRelicAttackSpeedInc = 0;
        fRelicCriPerInc = 0;
        fRelicCriAttackInc = 0;
        fRelicSkillAttackUp = 0;
        fRelicSkillAttackInc = 0;
        fRelicSkillCoolReduce = 0;
        fRelicAllAttackUp = 0;
        fRelicAllAttackInc = 0;
        fRelicDeffenceUp = 0;
        fRelicDeffenceInc = 0;
        fRelicMeeleDamReduce = 0;
        fRelicRangeDamReduce = 0;
        fRelicHpUp = 0;
        fRelicHpInc = 0;
        fRelicHpBlood = 0;
        fRelicHpRecovery = 0;
        fRelicMoveSpeedInc = 0;
        fRelicStateTimeReduce = 0;
        fRelicAvoidDistanceInc = 0;
        fRelicAvoidCoolReduce = 0;
        fRelicDamageReflect = 0;
        fRelicAttPerAttPercent = 0;
        fRelicAttPerAttUp = 0;
        fRelicAttPerDefPercent = 0;
        fRelicAttPerDefUp = 0;
        fRelicAttPerShieldPercent = 0;
        fRelicAttPerShieldHp = 0;
        fRelicAttPerShieldTime = 0;
        fRelicAttPerFeverPercent = 0;
        fRelicAttPerFeverTime = 0;
        fRelicHitPerAttPercent = 0;
        fRelicHitPerAttUp = 0;
        fRelicHitPerDefPercent = 0;
        fRelicHitPerDefUp = 0;
        fRelicHitPerShieldPercent = 0;
        fRelicHitPerShieldHp = 0;
        fRelicHitPerShieldTime = 0;
        fRelicHitPerFeverPercent = 0;
        fRelicHitPerFeverTime = 0;
        fRelicAvoidUp = 0;
        fRelicAvoidDamReduce = 0;
        fRelicRageMaxiumReduce = 0;
        fRelicAttPerDotPercent = 0;
        fRelicAttPerDotDamage = 0;
        fRelicAttPerDotTime = 0;
    }

    public void ResetTeamState()
    {
        fTeamIncSkillAttack = 0;
        fTeamIncDeffence = 0;
        fTeamIncHP = 0;
        fTeamIncCritical = 0;
        fTeamIncAvoid = 0;
    }

    /// <summary>
    /// Zeroes every source group. It leaves the final totals, the Inc and NoInc values, the damage
    /// fields, iCharacterIndex and sCharacterInfo as they are; SetState overwrites those later
    /// through SkillState and CalcState.
    /// </summary>
    public void ResetAllState()
    {
        ResetBaseState();
        ResetEquipState();
        ResetCoreState();
        ResetGradeState();
        ResetMasteryState();
        ResetRelicState();
        ResetTeamState();
    }

    /// <summary>
    /// Rebuilds every group for the given character in a fixed order. It loads the static info,
    /// clears all groups, fills level, equipment, runes, grade, mastery and relics, runs SkillState
    /// and TeamToState, and finishes with CalcState, which reads all of them.
    /// </summary>
    public void SetState(CCharacter pCharacter)
    {
        CCharacterControl _Control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // Set before the reset because ResetAllState does not touch it, and the level, mastery and
        // skill steps below read it.
        sCharacterInfo = _Control.GetCharacterInfo(pCharacter.iCharacterIndex);

        ResetAllState();

        iCharacterIndex = pCharacter.iCharacterIndex;
        //레벨 스테이트 초기화
        short sLevel = pCharacter.GetLevel();
        // A level missing from the table leaves the base stats at zero instead of throwing.
        if (sCharacterInfo.dicStatus.ContainsKey(sLevel))
        {
            stStatus sStatusInfo = sCharacterInfo.dicStatus[sLevel];

            // Flooring drops the table fraction, so 152.9 becomes 152.
            iBaseHp = Mathf.FloorToInt(sStatusInfo.fBaseHP);
            iBaseAttack = Mathf.FloorToInt(sStatusInfo.fBaseAttack);
            iBaseDeffence = Mathf.FloorToInt(sStatusInfo.fBaseDeffence);
            fBaseCri = sStatusInfo.fCritical;
            fBaseAvoid = sStatusInfo.fAvoidPercent;
            fBaseAttackSpeed = sStatusInfo.fAttackSpeed;
            fBaseMoveSpeed = sStatusInfo.fMoveSpeed;
            fBaseChargeCoolTime = sCharacterInfo.fChargeCoolTime;
        }

        //장비 스테이트 초기화
        foreach (CCharacter.cItemUpgrade sUpgradeItem in pCharacter.lstItemUpgrade)
        {
            // Each item's upgrade level times its equipment values is added to the totals. For a
            // weapon at upgrade 5 with fValue1 2.5, attack grows by floor(1 + 12.5) = 13. Armor
            // adds only HP and has no +1 term. Parts not listed add nothing.
            switch (sUpgradeItem.eItemPart)
            {
                case CItem.e_ItemPart.weapon:
                    iEquipAttack += Mathf.FloorToInt(1 + (sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue1));
                    break;

                case CItem.e_ItemPart.armor:
                    iEquipHp += Mathf.FloorToInt(sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue1);
                    break;

                case CItem.e_ItemPart.glove:
                    iEquipDeffence += Mathf.FloorToInt(1 + (sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue1));
                    iEquipHp += Mathf.FloorToInt(sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue2);
                    break;

                case CItem.e_ItemPart.shoes:
                    iEquipDeffence += Mathf.FloorToInt(1 + (sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue1));
                    iEquipHp += Mathf.FloorToInt(sUpgradeItem.sUpgrade * sUpgradeItem.sEquipInfo.fValue2);
                    break;
            }
        }

        //코어 스테이트 초기화
        foreach (CCharacter.cItemUpgrade sUpgradeItem in pCharacter.lstItemUpgrade)
        {
            // A slot whose stored value is zero is treated as empty and skipped before any item
            // lookup.
            foreach (int iSlot in sUpgradeItem.dicEquipRune.Keys)
            {
                if (sUpgradeItem.dicEquipRune[iSlot] == 0)
                    continue;

                // A null result or a rune whose iInfoIndex is zero is skipped as well, so only
                // real runes reach CoreOptionStats.
                CItem pRune = sUpgradeItem.GetRuneSlotItem(iSlot);

                if (pRune == null)
                    continue;

                if (pRune.iInfoIndex == 0)
                    continue;

                // Only the type of the first rune option decides which stat gets the rune's value.
                // The Count check keeps CoreOptionStats from reading an empty list.
                if (pRune.sRuneInfo.lstRuneOption.Count > 0)
                    CoreOptionStats(pRune.sRuneInfo.lstRuneOption[0].eType, pRune);
            }
        }

        //계급 스테이트 초기화
        if (pCharacter.btGrade > 1)
        {
            // Grades of 1 or lower skip this block and get no rank bonus. Above that, the rank
            // table's percentages are divided by 10000, so an iHpPer of 500 gives 0.05.
            stRank sRankTemp = _AdvanceControl.GetRankInfo(pCharacter.btGrade);
            fGradeIncHp = ((int)sRankTemp.iHpPer) / 10000.0f;
            fGradeIncAttack = ((int)sRankTemp.iAttackPer) / 10000.0f;
            fGradeIncDeffenc = ((int)sRankTemp.iDeffencePer) / 10000.0f;

            iGradePlusHp = sRankTemp.iHpPlus;
            iGradePlusAttack = sRankTemp.iAttackPlus;
            iGradePlusDeffence = sRankTemp.iDeffencePlus;
        }

        // Progress parts toward the next grade add that rank's per-part values. For example,
        // iHpPerPart 100 with 3 parts adds (100*3)/10000 = 0.03. This runs even when the grade
        // block above was skipped.
        if (pCharacter.btGradePart > 0)
        {
            stRank sNextRankTemp = _AdvanceControl.GetRankInfo((byte)(pCharacter.btGrade + 1));
            fGradeIncHp += ((sNextRankTemp.iHpPerPart * pCharacter.btGradePart) / 10000.0f);
            fGradeIncAttack += ((sNextRankTemp.iAttackPerPart * pCharacter.btGradePart) / 10000.0f);
            fGradeIncDeffenc += ((sNextRankTemp.iDeffencePerPart * pCharacter.btGradePart) / 10000.0f);

            iGradePlusHp += sNextRankTemp.iHpPlusPart * pCharacter.btGradePart;
            iGradePlusAttack += sNextRankTemp.iAttackPlusPart * pCharacter.btGradePart;
            iGradePlusDeffence += sNextRankTemp.iDeffencePlusPart * pCharacter.btGradePart;
        }

        //숙련도 스테이트 초기화
        stMasteryState sMastery = _AdvanceControl.GetMasteryState(pCharacter.btMastery, pCharacter.btMasterRank, sCharacterInfo.eUIType);

        // Mastery values replace the zeroed fields directly; nothing is summed here.
        iMasteryPlusHp = sMastery.iCalcHp;
        iMasteryPlusAttack = sMastery.iCalcAttack;
        iMasteryPlusDeffence = sMastery.iCalcDeffence;

        // Used to turn each relic id from the character's list into its relic data.
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);


        for (int i = 0; i < pCharacter.lstRelic.Count; i++)
        {
            stRelicInfo sRelic = pItemControl.GetRelicInfo(pCharacter.lstRelic[i]);
            // An entry whose iIndex is not positive adds nothing.
            if (sRelic.iIndex > 0)
            {
                RelicOptionState(sRelic.eOption, sRelic.fOptionValue1, sRelic.fOptionValue2, sRelic.fOptionValue3);
            }
        }

        // TeamToState must come before CalcState, because the team HP, defence, critical and avoid
        // values it sets are summed there.
        SkillState();               //특수 스킬은 문양과 계급을 이용하여 수치를 계산
        TeamToState();              //팀 특성에서 추가되는 수치
        CalcState();
    }

    /// <summary>
    /// Recomputes every total from the stored group fields, plus potential and rank point values it
    /// fetches fresh each time. The local fCritical and fAvoid hide the fields of the same name,
    /// which is why the field writes below use this.
    /// </summary>
    void CalcState()
    {
        float fHp = 0.0f;
        float fAttack = 0.0f;
        float fDeffence = 0.0f;
        float fCritical = 0.0f;
        float fAvoid = 0.0f;

        // The character is looked up again through the client singleton by iCharacterIndex, so
        // potential always comes from the live character and not from any preview values.
        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);
        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // The five locals start at zero and are filled by reference with the potential bonuses for
        // the character's iPotential.
        _AdvanceControl.CalcPotentialPower(pCharacter.iPotential, ref fHp, ref fAttack, ref fDeffence, ref fCritical, ref fAvoid);

        // Rank point stats are queried with the character's gender and attack type. The flat ones
        // are used as they are, while the factor ones are divided by 10000 to become fractions.
        float fAddHp = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.hp, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fAddAttack = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.attack, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fAddDeffence = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.deffence, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);
        float fAddCri = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.critical, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType);

        float fAddHpPer = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.hp_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;
        float fAddAttackPer = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.attack_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;
        float fAddDeffencePer = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.deffence_factor, 0, sCharacterInfo.eGender, sCharacterInfo.eUIType) / 10000.0f;

        // Integer and float sources are added as floats and floored once, so fractional rune or
        // relic amounts only count after summing.
        iHpMaxNoInc = Mathf.FloorToInt(iBaseHp + iMasteryPlusHp + iEquipHp + fCoreHp + fRelicHpUp + iGradePlusHp + fHp + fAddHp);
        // The HP fraction includes grade, relic, team and rank point parts. For 0.05 + 0.02 + 0.10
        // + 0 the stored value is 1700.
        iHpInc = Mathf.FloorToInt((fGradeIncHp + fRelicHpInc + fTeamIncHP + fAddHpPer) * 10000);

        iAttackNoInc = Mathf.FloorToInt(iBaseAttack + iEquipAttack + fCoreAttack + iMasteryPlusAttack + fRelicAttackUp + iGradePlusAttack + fAttack + fAddAttack);
        // The attack fraction has no team term; fTeamIncSkillAttack is not used anywhere in
        // CalcState.
        iAttackInc = Mathf.FloorToInt((fGradeIncAttack + fRelicAttackInc + fAddAttackPer) * 10000);

        iDeffenceNoInc = Mathf.FloorToInt(iBaseDeffence + iMasteryPlusDeffence + iEquipDeffence + fCoreDeffence + fRelicDeffenceUp + iGradePlusDeffence + fDeffence + fAddDeffence);
        iDeffenceInc = Mathf.FloorToInt((fGradeIncDeffenc + fRelicDeffenceInc + fTeamIncDeffence + fAddDeffencePer) * 10000);

        // Critical and avoid are plain sums with no flooring and no percentage scaling.
        this.fCritical = fBaseCri + fEquipCri + fCoreCri + fRelicCriPerInc + fTeamIncCritical + fCritical + fAddCri;
        this.fAvoid = fBaseAvoid + fCoreAvoidPercent + fRelicAvoidUp + fTeamIncAvoid + fAvoid;

        // Worked example: iHpMaxNoInc 1000 with fractions summing to 0.17 gives floor(1000 * 1.17)
        // = 1170.
        iHpMax = Mathf.FloorToInt(iHpMaxNoInc * (1 + (fGradeIncHp + fRelicHpInc + fTeamIncHP + fAddHpPer)));
        iAttack = Mathf.FloorToInt(iAttackNoInc * (1 + (fGradeIncAttack + fRelicAttackInc + fAddAttackPer)));
        iDeffence = Mathf.FloorToInt(iDeffenceNoInc * (1 + (fGradeIncDeffenc + fRelicDeffenceInc + fTeamIncDeffence + fAddDeffencePer)));
    }

    /// <summary>
    /// Computes the two damage skill values. Each skill counts only when its column slot is below
    /// the character's grade. A positive rank point bonus is then added, and the result is rounded
    /// again to two decimals.
    /// </summary>
    void SkillState()
    {
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);

        // Melee characters use the first pair of skill indexes; every other attack type uses the
        // second pair.
        int iCharacterInfoDamageIncSkillIndex = 9001;
        int iCharacterInfoDamageReduceSkillIndex = 9002;

        if (sCharacterInfo.eUIType != stCardInfo.e_AttackType.melee)
        {
            iCharacterInfoDamageIncSkillIndex = 9011;
            iCharacterInfoDamageReduceSkillIndex = 9012;
        }

        int iColumnSlot = pCharacterControl.GetCharacterSkillSlot(iCharacterIndex, iCharacterInfoDamageIncSkillIndex);
        // With slot 2, grade 3 makes the skill count, while grade 2 leaves fDamageInc at zero
        // before the rank point step.
        bool bVisible = iColumnSlot < pCharacter.btGrade;

        if (bVisible)
        {
            CCharacter.cSkillInfo sSkillLevelInfo = pCharacter.GetSkill(iCharacterInfoDamageIncSkillIndex);
            stSkillInfo sSkill = pSkillControl.GetSkillInfo(iCharacterInfoDamageIncSkillIndex);

            // The skill level scales from the base value. For example, fBaseValue 1.5,
            // fIncreaseValue 0.25 and skill power 3 give 1.5 + 2*0.25 = 2.0. A skill grade of 2
            // with fGradeValue 0.3 adds 0.6, giving 2.6.
            float fbaseValue = sSkill.fBaseValue + (sSkillLevelInfo.iSkillPower - 1) * sSkill.fIncreaseValue;


            if (sSkillLevelInfo.btGrade > 0)
            {
                float fGradeValue = sSkillLevelInfo.btGrade * sSkill.fGradeValue;

                fDamageInc = (float)CDefine.ToHalfAdjust(fbaseValue + fGradeValue, 2);
            }
            else
            {
                fDamageInc = (float)CDefine.ToHalfAdjust(fbaseValue, 2);
            }
        }
        else
        {
            fDamageInc = 0;
        }

        // Unlike the rest of this method, this reads gender and attack type from the live
        // character's info, not the stored sCharacterInfo. It applies even when the skill is not
        // counted.
        float fRankPointDamageInc = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.damage_inc, 0, pCharacter.sCharacterInfo.eGender, pCharacter.sCharacterInfo.eUIType);

        if (fRankPointDamageInc > 0.0f)
        {
            fDamageInc += fRankPointDamageInc;

            fDamageInc = (float)CDefine.ToHalfAdjust(fDamageInc, 2);
        }

        iColumnSlot = pCharacterControl.GetCharacterSkillSlot(iCharacterIndex, iCharacterInfoDamageReduceSkillIndex);
        bVisible = iColumnSlot < pCharacter.btGrade;

        if (bVisible)
        {
            CCharacter.cSkillInfo sSkillLevelInfo = pCharacter.GetSkill(iCharacterInfoDamageReduceSkillIndex);
            stSkillInfo sSkill = pSkillControl.GetSkillInfo(iCharacterInfoDamageReduceSkillIndex);

            float fbaseValue = sSkill.fBaseValue + (sSkillLevelInfo.iSkillPower - 1) * sSkill.fIncreaseValue;

            if (sSkillLevelInfo.btGrade > 0)
            {
                float fGradeValue = sSkillLevelInfo.btGrade * sSkill.fGradeValue;

                fDamageReduce = (float)CDefine.ToHalfAdjust(fbaseValue + fGradeValue, 2);
            }
            else
            {
                fDamageReduce = (float)CDefine.ToHalfAdjust(fbaseValue, 2);
            }
        }
        else
        {
            fDamageReduce = 0;
        }

        // The variable is reused here to hold the damage_reduce rank point stat, which is handled
        // the same way as the damage_inc bonus.
        fRankPointDamageInc = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.damage_reduce, 0, pCharacter.sCharacterInfo.eGender, pCharacter.sCharacterInfo.eUIType);

        if (fRankPointDamageInc > 0.0f)
        {
            fDamageReduce += fRankPointDamageInc;

            fDamageReduce = (float)CDefine.ToHalfAdjust(fDamageReduce, 2);
        }
    }

    /// <summary>
    /// Adds one rune's value to the core stat its option type selects: rune level times
    /// fUpgradeState plus the first option's fValue. Level 4, fUpgradeState 1.5 and option value 10
    /// add 16. Other option types add nothing. Callers must make sure lstRuneOption is not empty.
    /// </summary>
    void CoreOptionStats(CItem.e_OptionType eOptionType, CItem pItem)
    {
        switch (eOptionType)
        {
            case CItem.e_OptionType.attackUp:
                fCoreAttack += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;

            case CItem.e_OptionType.criticalPercentIncrease:
                fCoreCri += (pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue;
                break;

            case CItem.e_OptionType.defenceUp:
                fCoreDeffence += ((pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue);
                break;

            case CItem.e_OptionType.hpUp:
                fCoreHp += ((pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue);
                break;
            case CItem.e_OptionType.avoidPercent:
                fCoreAvoidPercent += ((pItem.btRuneLevel * pItem.sRuneInfo.fUpgradeState) + pItem.sRuneInfo.lstRuneOption[0].fValue);
                break;
        }
    }

    /// <summary>
    /// Adds one relic's option values to the matching relic field. Only the first two values are
    /// read. Attack, defence and HP increases are divided by 10000, so 1500 becomes 0.15, the same
    /// fraction form CalcState uses for grade bonuses. Other options are added unscaled, and
    /// unlisted types are ignored.
    /// </summary>
    void RelicOptionState(CItem.e_OptionType eOptionType, float fTypeOption1, float fTypeOption2, float fTypeOption3)
    {
        switch (eOptionType)
        {
            case CItem.e_OptionType.attackUp:
                fRelicAttackUp += fTypeOption1;
                break;

            case CItem.e_OptionType.attackIncrease:
                fRelicAttackInc += (fTypeOption1 / 10000.0f);
                break;

            case CItem.e_OptionType.attackSpeedIncrease:
                fRelicAttackSpeedInc += fTypeOption1;
                break;

            case CItem.e_OptionType.criticalPercentIncrease:
                fRelicCriPerInc += fTypeOption1;
                break;

            case CItem.e_OptionType.criticalAttackIncrease:
                fRelicCriAttackInc += fTypeOption1;
                break;

            case CItem.e_OptionType.skillAttackUp:
                fRelicSkillAttackUp += fTypeOption1;
                break;

            case CItem.e_OptionType.skillAttackIncrease:
                fRelicSkillAttackInc += fTypeOption1;
                break;

            case CItem.e_OptionType.skillCoolTimeReduce:
                fRelicSkillCoolReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.allAttackUp:
                fRelicAllAttackUp += fTypeOption1;
                break;

            case CItem.e_OptionType.allAttackIncrease:
                fRelicAllAttackInc += fTypeOption1;
                break;

            case CItem.e_OptionType.defenceUp:
                fRelicDeffenceUp += fTypeOption1;
                break;

            case CItem.e_OptionType.defenceIncrease:
                fRelicDeffenceInc += (fTypeOption1 / 10000.0f);
                break;

            case CItem.e_OptionType.meleeDamageReduce:
                fRelicMeeleDamReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.rangeDamageReduce:
                fRelicRangeDamReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.hpUp:
                fRelicHpUp += fTypeOption1;
                break;

            case CItem.e_OptionType.hpIncrease:
                fRelicHpInc += (fTypeOption1 / 10000.0f);
                break;

            case CItem.e_OptionType.hpBlood:
                fRelicHpBlood += fTypeOption1;
                break;

            case CItem.e_OptionType.recoveryHP:
                fRelicHpRecovery += fTypeOption1;
                break;

            case CItem.e_OptionType.moveSpeedIncrease:
                fRelicMoveSpeedInc += fTypeOption1;
                break;

            case CItem.e_OptionType.stateTimeReduce:
                fRelicStateTimeReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.avoidDistanceIncrease:
                fRelicAvoidDistanceInc += fTypeOption1;
                break;

            case CItem.e_OptionType.avoidCoolTimeReduce:
                fRelicAvoidCoolReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.damageReflect:
                fRelicDamageReflect += fTypeOption1;
                break;

            // The trigger chance adds up over relics, but the effect amount is overwritten, so the
            // last relic of this type decides it.
            case CItem.e_OptionType.attackPerAttackUp:
                fRelicAttPerAttPercent += fTypeOption1;
                fRelicAttPerAttUp = fTypeOption2;
                break;

            case CItem.e_OptionType.attackPerDeffenceUp:
                fRelicAttPerDefPercent += fTypeOption1;
                fRelicAttPerDefUp = fTypeOption2;
                break;

            case CItem.e_OptionType.attackPerShield:
                fRelicAttPerShieldPercent += fTypeOption1;
                fRelicAttPerShieldHp = fTypeOption2;
                // The shield duration is fixed here and does not come from the relic data.
                fRelicAttPerShieldTime = 10.0f;
                break;

            case CItem.e_OptionType.attackPerFever:
                fRelicAttPerFeverPercent += fTypeOption1;
                fRelicAttPerFeverTime = fTypeOption2;
                break;

            case CItem.e_OptionType.hitPerAttackUp:
                fRelicHitPerAttPercent += fTypeOption1;
                fRelicHitPerAttUp = fTypeOption2;
                break;

            case CItem.e_OptionType.hitPerDeffenceUp:
                fRelicHitPerDefPercent += fTypeOption1;
                fRelicHitPerDefUp = fTypeOption2;
                break;

            case CItem.e_OptionType.hitPerShield:
                fRelicHitPerShieldPercent += fTypeOption1;
                fRelicHitPerShieldHp = fTypeOption2;
                fRelicHitPerShieldTime = 10.0f;
                break;

            case CItem.e_OptionType.hitPerFever:
                fRelicHitPerFeverPercent += fTypeOption1;
                fRelicHitPerFeverTime = fTypeOption2;
                break;

            case CItem.e_OptionType.avoidPercent:
                fRelicAvoidUp += fTypeOption1;
                break;

            case CItem.e_OptionType.avoidPerDamageReduce:
                fRelicAvoidDamReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.rageMaxiumReduce:
                fRelicRageMaxiumReduce += fTypeOption1;
                break;

            case CItem.e_OptionType.attackPerDotDamage:
                fRelicAttPerDotPercent += fTypeOption1;
                fRelicAttPerDotDamage = fTypeOption2;
                // The damage-over-time duration is also fixed rather than taken from the relic.
                fRelicAttPerDotTime = 5.0f;
                break;
        }
    }

    /// <summary>
    /// Replaces only the level-based stats with the row for sLevel and recomputes the totals,
    /// leaving every other group as it was. The level lookup is the same as in SetState.
    /// </summary>
    public void LevelToState(short sLevel)
    {
        ResetBaseState();

        if (sCharacterInfo.dicStatus.ContainsKey(sLevel))
        {
            stStatus sStatusInfo = sCharacterInfo.dicStatus[sLevel];

            iBaseHp = Mathf.FloorToInt(sStatusInfo.fBaseHP);
            iBaseAttack = Mathf.FloorToInt(sStatusInfo.fBaseAttack);
            iBaseDeffence = Mathf.FloorToInt(sStatusInfo.fBaseDeffence);
            fBaseCri = sStatusInfo.fCritical;
            fBaseAvoid = sStatusInfo.fAvoidPercent;
            fBaseAttackSpeed = sStatusInfo.fAttackSpeed;
            fBaseMoveSpeed = sStatusInfo.fMoveSpeed;
            fBaseChargeCoolTime = sCharacterInfo.fChargeCoolTime;
        }

        CalcState();
    }

    /// <summary>
    /// Reapplies only the grade group for a supplied grade and part count, following the same rules
    /// as SetState. Leaving btGradePart at 0 skips the next-rank lookup entirely.
    /// </summary>
    public void GradeToState(byte btGrade, byte btGradePart = 0)
    {
        ResetGradeState();

        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        if (btGrade > 1)
        {
            stRank sRankTemp = _AdvanceControl.GetRankInfo(btGrade);
            fGradeIncHp = ((int)sRankTemp.iHpPer) / 10000.0f;
            fGradeIncAttack = ((int)sRankTemp.iAttackPer) / 10000.0f;
            fGradeIncDeffenc = ((int)sRankTemp.iDeffencePer) / 10000.0f;

            iGradePlusHp = sRankTemp.iHpPlus;
            iGradePlusAttack = sRankTemp.iAttackPlus;
            iGradePlusDeffence = sRankTemp.iDeffencePlus;
        }
        
        if (btGradePart > 0)
        {
            stRank sNextRankTemp = _AdvanceControl.GetRankInfo((byte)(btGrade + 1));
            fGradeIncHp += ((sNextRankTemp.iHpPerPart * btGradePart) / 10000.0f);
            fGradeIncAttack += ((sNextRankTemp.iAttackPerPart * btGradePart) / 10000.0f);
            fGradeIncDeffenc += ((sNextRankTemp.iDeffencePerPart * btGradePart) / 10000.0f);

            iGradePlusHp += sNextRankTemp.iHpPlusPart * btGradePart;
            iGradePlusAttack += sNextRankTemp.iAttackPlusPart * btGradePart;
            iGradePlusDeffence += sNextRankTemp.iDeffencePlusPart * btGradePart;
        }

        CalcState();
    }

    /// <summary>
    /// Replaces only the mastery additions for the given mastery, master rank and attack type, then
    /// recomputes.
    /// </summary>
    public void MasteryToState(byte btMastery, byte btMasterRank, stCardInfo.e_AttackType eUIType)
    {
        ResetMasteryState();

        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        stMasteryState sMastery = _AdvanceControl.GetMasteryState(btMastery, btMasterRank, eUIType);

        iMasteryPlusHp = sMastery.iCalcHp;
        iMasteryPlusAttack = sMastery.iCalcAttack;
        iMasteryPlusDeffence = sMastery.iCalcDeffence;

        CalcState();
    }

    /// <summary>
    /// Recomputes equipment stats as if items of part ePart were at level sLevel, while all other
    /// items use their current sUpgrade. Weapon attack and critical, armor HP, glove attack speed
    /// and charge cool time, and shoes move speed are assigned. Defence is added up.
    /// </summary>
    public void EquipToState(CItem.e_ItemPart ePart, short sLevel)
    {
        CCharacterControl _Control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CCharacter hCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);


        ResetEquipState();
        short sUpdateLevel = 0;

        // The item list comes from the live character found by iCharacterIndex, so the preview
        // always starts from the real equipment.
        foreach (CCharacter.cItemUpgrade sUpgradeItem in hCharacter.lstItemUpgrade)
        {
            if (sUpgradeItem.eItemPart == ePart)
            {
                sUpdateLevel = sLevel;
            }
            else
            {
                sUpdateLevel = (short)sUpgradeItem.sUpgrade;
            }

            switch (sUpgradeItem.eItemPart)
            {
                case CItem.e_ItemPart.weapon:
                    iEquipAttack = Mathf.FloorToInt(1 + (sUpdateLevel * sUpgradeItem.sEquipInfo.fValue1));
                    fEquipCri = (float)(sUpdateLevel * sUpgradeItem.sEquipInfo.fValue2);
                    break;

                case CItem.e_ItemPart.armor:
                    iEquipDeffence += Mathf.FloorToInt(1 + (sUpdateLevel * sUpgradeItem.sEquipInfo.fValue1));
                    iEquipHp = Mathf.FloorToInt(sUpdateLevel * sUpgradeItem.sEquipInfo.fValue2);
                    break;

                case CItem.e_ItemPart.glove:
                    iEquipDeffence += Mathf.FloorToInt(1 + (sUpdateLevel * sUpgradeItem.sEquipInfo.fValue1));
                    fEquipAttackSpeed = (float)(sUpdateLevel * sUpgradeItem.sEquipInfo.fValue2);
                    // Scaled by the base charge cool time from the last level load. With a base of
                    // 10, level 5 and fValue2 0.02, the result is 10 * 0.1 = 1.0.
                    fEquipChargeCoolTime = (fBaseChargeCoolTime * (float)(sUpdateLevel * sUpgradeItem.sEquipInfo.fValue2));
                    break;

                case CItem.e_ItemPart.shoes:
                    iEquipDeffence += Mathf.FloorToInt(1 + (sUpdateLevel * sUpgradeItem.sEquipInfo.fValue1));
                    fEquipMoveSpeed = (float)(sUpdateLevel * sUpgradeItem.sEquipInfo.fValue2);
                    break;
            }
        }

        CalcState();
    }

    /// <summary>
    /// Rebuilds the rune totals from a list the caller passes in, so a different rune setup can be
    /// previewed. It uses the same slot filters as SetState.
    /// </summary>
    public void CoreToState(List<CCharacter.cItemUpgrade> lstItemUpgrade)
    {
        ResetCoreState();

        foreach (CCharacter.cItemUpgrade sUpgradeItem in lstItemUpgrade)
        {
            foreach (int iSlot in sUpgradeItem.dicEquipRune.Keys)
            {
                if (sUpgradeItem.dicEquipRune[iSlot] == 0)
                    continue;

                CItem pRune = sUpgradeItem.GetRuneSlotItem(iSlot);

                if (pRune == null)
                    continue;

                if (pRune.iInfoIndex == 0)
                    continue;

                if (pRune.sRuneInfo.lstRuneOption.Count > 0)
                    CoreOptionStats(pRune.sRuneInfo.lstRuneOption[0].eType, pRune);
            }
        }

        CalcState();
    }

    /// <summary>
    /// Rebuilds every relic field from a caller-supplied relic id list, skipping entries whose data
    /// has no positive iIndex, then recomputes.
    /// </summary>
    public void RelicToState(List<int> lstRelic)
    {
        ResetRelicState();

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        for (int i = 0; i < lstRelic.Count; i++)
        {
            stRelicInfo sRelic = pItemControl.GetRelicInfo(lstRelic[i]);

            if (sRelic.iIndex > 0)
            {
                RelicOptionState(sRelic.eOption, sRelic.fOptionValue1, sRelic.fOptionValue2, sRelic.fOptionValue3);
            }
        }

        CalcState();
    }

    /// <summary>
    /// Public, but it does not call CalcState itself, so a caller using it alone must recompute.
    /// Each of the five buff types counts only when CheckTypeBuff accepts it for the stored user
    /// info and the rounded value is positive. Otherwise the field stays at the zero set by the
    /// reset.
    /// </summary>
    public void TeamToState()
    {
        ResetTeamState();

        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        bool bVisible = _AdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.skillattackup, m_pUserInfo);
        if (bVisible == true)
        {
            // The team value is rounded with CDefine.ToHalfAdjust and cast to int before the
            // positive check.
            int iValue = (int)CDefine.ToHalfAdjust(_AdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.skillattackup, sCharacterInfo.iIndex, m_pUserInfo));

            if (iValue > 0)
            {
                // A value of 15 is stored as 0.15, so it can be added to the other percentage
                // fractions.
                fTeamIncSkillAttack = iValue / 100.0f;
            }
        }

        bVisible = _AdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.defenceup, m_pUserInfo);
        if (bVisible == true)
        {
            int iValue = (int)CDefine.ToHalfAdjust(_AdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.defenceup, sCharacterInfo.iIndex, m_pUserInfo));
            if (iValue > 0)
            {
                fTeamIncDeffence = iValue / 100.0f;
            }
        }

        bVisible = _AdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.hpup, m_pUserInfo);
        if (bVisible == true)
        {
            int iValue = (int)CDefine.ToHalfAdjust(_AdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.hpup, sCharacterInfo.iIndex, m_pUserInfo));
            if (iValue > 0)
            {
                fTeamIncHP = iValue / 100.0f;
            }
        }

        bVisible = _AdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.criticalup, m_pUserInfo);
        if (bVisible == true)
        {
            int iValue = (int)CDefine.ToHalfAdjust(_AdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.criticalup, sCharacterInfo.iIndex, m_pUserInfo));
            if (iValue > 0)
            {
                // The critical buff stays a whole number: 3 stays 3, added straight into the
                // critical sum in CalcState.
                fTeamIncCritical = iValue;
            }
        }

        bVisible = _AdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.avoidup, m_pUserInfo);
        if (bVisible == true)
        {
            int iValue = (int)CDefine.ToHalfAdjust(_AdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.avoidup, sCharacterInfo.iIndex, m_pUserInfo));
            if (iValue > 0)
            {
                // The avoid buff is also kept unscaled and added directly to the avoid sum in
                // CalcState.
                fTeamIncAvoid = iValue;
            }
        }
    }
}
