/*
 * Resolves one hit from an attacking unit on a target unit. It first screens out targets in timed
 * invulnerability, then sets immunity flags from monster skills and rolls criticals and combo
 * counts for player attackers. It plays hit effects and sounds, computes the damage amount and
 * lets shields, passives and character skills adjust it. Finally it writes the new HP and handles
 * death, HP-bar updates and skill-gauge charging. Delayed effects such as follow-up damage,
 * vibration and floating texts are queued as triggers on the trigger manager rather than applied
 * inline, and the reflection paths call DamageProcess again with attacker and target swapped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public partial class CUnitManager : CManager {
    /// <summary>
    /// Returns e_DamageResult.ok only when the hit reaches the end with HP written; blocked,
    /// absorbed, guarded and unbeatable cases return e_DamageResult.no. fDirectDamage is used
    /// unchanged for typed (non-NONE) damage and is passed into CalcDamage for NONE hits.
    /// iSkillIndex 0 is treated as a normal attack throughout, and iMissileIndex selects the
    /// missile info read later. bFirstAttack separates the primary hit from follow-ups, and
    /// bSkipAttackAble bypasses the AttackAble check.
    /// </summary>
    public e_DamageResult DamageProcess(CUnit pAttack, CUnit pOther, Vector3 v3Point, float fDirectDamage = 0, bool bFirstAttack = true, CCollisionProcess.e_CollisionPart COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY, float DAMAGE_PERCENT = 0, float SLOW_PERCENT = 0, int iMissileIndex = 0, int iSkillIndex = 0, float fAimPercent = 1, CInput.e_AutoFire eAutoFire = CInput.e_AutoFire.none, stMissileInfo.e_damageType eDamageType = stMissileInfo.e_damageType.NONE, bool bSkipAttackAble = false) {
        // A null attacker or target returns no before any state is touched.
        if(pAttack == null) {
            return e_DamageResult.no;
        }
        if(pOther == null) {
            return e_DamageResult.no;
        }
        // These checks compare Time.time against stored end times. For example, fUnBeatableTime is
        // set to Time.time + 0.1 further down, so any hit within the next 0.1 seconds returns
        // here.
        if(Time.time < pOther.pUnitInfo.fUnBeatableTime) {
            return e_DamageResult.no;
        }
        if(Time.time < pOther.pUnitInfo.fUnBeatableFinalShot) {
            return e_DamageResult.no;
        }
        if(Time.time < pOther.pUnitInfo.fUnBeatableHanjoRoll) {
            return e_DamageResult.no;
        }
        // A rolling target ignores hits unless its bThePause flag is set.
        if(pOther.bThePause == false && pOther.pUnitInfo.bRoll == true) {
            return e_DamageResult.no;
        }
        // When m_bPreLoadDamageProcess is off, both units record who hit whom and when. This runs
        // before the immunity flags below, so hits that later turn out unbeatable are still
        // recorded.
        if(m_bPreLoadDamageProcess == false) {
            pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
            pOther.pUnitInfo.iAttackedSkillIndex = iSkillIndex;
            pOther.pUnitInfo.fAttackedUnitTime = Time.time;
            pAttack.pUnitInfo.iAttackUnitIndex = pOther.iIndex;
            pAttack.pUnitInfo.fAttackUnitTime = Time.time;
        }
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // These flags don't return early. An unbeatable hit still runs the effects, counters and
        // floating texts, and is normally stopped later, before HP is written.
        bool bDefence = false;
        bool bUnbeatable = false;
        bool bImpregnable = false;
        bool bUnbeatable2 = false;
        bool bImmune = false;
        bool bWeakPointImmune = false;
        // Dead targets, and targets that AttackAble rejects (unless bSkipAttackAble is set), are
        // marked unbeatable instead of being rejected outright.
        if(pOther.pUnitInfo.bDied) {
            bUnbeatable = true;
        }
        if(bSkipAttackAble == false && AttackAble(pAttack, pOther) == false) {
            bUnbeatable = true;
        }
        if(pOther.eUnitType != CUnit.e_UnitType.user) {
            // A defending monster has the hit rewritten to its BODY collision values. Because this
            // runs first, the weak-point check below then sees BODY, so a monster with both
            // defence and onlyWeakpointDamageOn also becomes immune to normal hits.
            if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.defence) != null) {
                CCollisionProcess pCollisionProcess = pOther.GetCCollisionProcess(CCollisionProcess.e_CollisionPart.BODY);
                DAMAGE_PERCENT = pCollisionProcess.DAMAGE_PERCENT;
                COLLISION_PART = pCollisionProcess.COLLISION_PART;
                bDefence = true;
            }
            // unbeatableOn also sets bUnbeatable2, which only drives its own "No Damage" label
            // later.
            if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null) {
                bUnbeatable2 = true;
                bUnbeatable = true;
            }
            // Only normal hits that land outside the weak point become immune on an
            // onlyWeakpointDamageOn monster; skill hits still go through.
            if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.onlyWeakpointDamageOn) != null && COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAK_POINT && iSkillIndex == 0) {
                bWeakPointImmune = true;
                bUnbeatable = true;
            }
            // Impregnable doesn't block the hit; later it forces the damage to exactly 1.
            if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.impregnable) != null) {
                bImpregnable = true;
            }
            // Skill hits (nonzero iSkillIndex) on a monster with skillImuneOptionImmune become
            // immune.
            if(iSkillIndex != 0 && pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune) != null) {
                bImmune = true;
                bUnbeatable = true;
            }
        }
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
        // Missile info is fetched even for index 0. Its explosion file, attack factor, index and
        // direct-attack flag are read further down.
        stMissileInfo sModify_MissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
        // The random table is seeded before the critical, passive and reflection draws below.
        CSingleton<CRandomTable>.Instance.CreateSeed();
        e_CriticalType eCriticalType = e_CriticalType.none;
        if(pAttack.eUnitType == CUnit.e_UnitType.user) {
            // fComboFireTime holds the deadline for the next combo hit. If the deadline has
            // passed, the count restarts; then the deadline moves 2 seconds ahead. Hits at 10.0
            // and 11.5 give a count of 2, while a next hit at 14.0 finds the 13.5 deadline passed
            // and restarts at 1.
            if(pAttack.pPlayerInfo.fComboFireTime < Time.time) {
                pAttack.pPlayerInfo.iComboCount = 0;
            }
            pAttack.pPlayerInfo.fComboFireTime = Time.time + 2f;
            pAttack.pPlayerInfo.iComboCount++;
            if(pAttack.pPlayerInfo.fComboFireTime < Time.time) {
                pUIManager.pGamePlayUI.EditUILabelText("txt_Combo", pAttack.pPlayerInfo.iComboCount.ToString());
                pUIManager.pGamePlayUI.AddImpactUI("txt_Combo", 0f, 0.5f, 1f, (byte)2);
                pUIManager.pGamePlayUI.EditUISpriteFillAmount("uisprite_combo_bar", CDefine.CalPercent(10f, (float)pAttack.pPlayerInfo.iComboCount));
            }
            // A normal attack with no direct damage on a normalAttackImmune monster is immune.
            if(pOther.eUnitType != CUnit.e_UnitType.user && fDirectDamage == 0 && iSkillIndex == 0 && pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackImmune) != null) {
                bImmune = true;
                bUnbeatable = true;
            }
            // Knockback options are chosen by character and current animation state, only for the
            // primary hit (shura checks bFirstAttack inside). The extra last argument on some
            // calls is passed through to SkillHitAfterOption.
            if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob && bFirstAttack == true) {
                if(pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack5) {
                    SkillHitAfterOption(pOther, pAttack.iIndex, stMonsterSkill.e_Option.knockBack, 0.25f, pAttack.pMove.vPosition);
                }
            } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao && bFirstAttack == true) {
                if(pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack2) {
                    SkillHitAfterOption(pOther, pAttack.iIndex, stMonsterSkill.e_Option.knockBack, 0.15f, pAttack.pMove.vPosition);
                } else if(pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack3 && pAttack.pPlayerInfo.bXiaoRollAttack3 == false) {
                    SkillHitAfterOption(pOther, pAttack.iIndex, stMonsterSkill.e_Option.knockBack, 0.15f, pAttack.pMove.vPosition, 2f);
                }
            } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura) {
                if(bFirstAttack == true && pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack3) {
                    SkillHitAfterOption(pOther, pAttack.iIndex, stMonsterSkill.e_Option.knockBack, 0.15f, pAttack.pMove.vPosition, 1.125f);
                }
            }

            int iCriticalRandom = 0;
            // For player attackers the passed aim percent is replaced by 1, so CalcDamage and
            // HitMotionProcess receive 1.
            fAimPercent = 1f;
            // fCritical is scaled by 10 and floored, then compared with a draw from the random
            // table bounded by 0 and 1000. For example, fCritical 12.34 gives 123, and the hit is
            // critical when the draw is below 123. A critical also adds 100 kill points at slot 0
            // and refreshes that label.
            iCriticalRandom = Mathf.FloorToInt(pAttack.pPlayerInfo.fCritical * 10f);
            if(CSingleton<CRandomTable>.Instance.GetRandom(49, 0, 1000) < iCriticalRandom) {
                eCriticalType = e_CriticalType.critical;
                pAttack.pPlayerInfo.AddKillPoint(0, 100);
                pUIManager.pGamePlayUI.EditUILabelText("uilabel_point", pAttack.pPlayerInfo.GetKillPoint(0).ToString());
                pUIManager.pGamePlayUI.AddImpactUI("uilabel_point", 0f, 0.5f, 1f, (byte)2);
            }

            // For skill hits with the skillbloodhp team buff, the buff value is passed through
            // CDefine.ToHalfAdjust. If it is positive, each living member of team 0 gets a
            // CTriggerVampiric of that value, created with the target's position. Team 0 is read
            // from the local client's user, not from the attacker.
            if(iSkillIndex > 0) {
                CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
                bool bBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.skillbloodhp, pAttack.pUser.pUserInfo);
                if(bBuff == true) {
                    int iVampiricValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.skillbloodhp, pAttack.iCharacterIndex, pAttack.pUser.pUserInfo));
                    if(iVampiricValue > 0) {
                        cTeamInfo sTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
                        CUnit pSkillCountinuedUnit = null;
                        foreach(byte key in sTeamInfo.dicTeamCharacter.Keys) {
                            pSkillCountinuedUnit = GetUnit(sTeamInfo.GetUnitIndex(key));
                            // Members whose unit is missing, has no unit info or is dead are
                            // skipped.
                            if(pSkillCountinuedUnit == null) {
                                continue;
                            }
                            if(pSkillCountinuedUnit.pUnitInfo == null) {
                                continue;
                            }
                            if(pSkillCountinuedUnit.pUnitInfo.bDied) {
                                continue;
                            }
                            pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, 2f, pSkillCountinuedUnit.iIndex, iVampiricValue, pOther.pVisual.pTransform.position));
                        }
                    }
                }
            }
        }


        bool add = false;
        // add marks a non-player attacker whose card attack is zero. Such hits skip the magic
        // shield, have their damage zeroed and show no hit FX or damage text.
        if(pAttack.eUnitType != CUnit.e_UnitType.user && pAttack.sCardInfo.fAttack == 0f) {
            add = true;
        }

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        // A player target holding the irene7 or gang7 magic shield absorbs the whole NONE-type
        // hit: the skill's AddCount is called and no damage is applied. irene7 is checked first.
        // The gang7 skill object is cast to the same class, so it must be an instance of it or the
        // cast throws.
        if(eDamageType == stMissileInfo.e_damageType.NONE && add == false && pOther.eUnitType == CUnit.e_UnitType.user) {
            CPlayerSkill pHaveSkill_Irene7_MagicShield = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.irene7_MagicShield);
            if(pHaveSkill_Irene7_MagicShield != null) {
                CPlayerSkill_Irene7_MagicShield pIrene = (CPlayerSkill_Irene7_MagicShield)pHaveSkill_Irene7_MagicShield;
                pIrene.AddCount();
                return e_DamageResult.no;
            } else {
                pHaveSkill_Irene7_MagicShield = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.gang7_MagicShield);
                if(pHaveSkill_Irene7_MagicShield != null) {
                    CPlayerSkill_Irene7_MagicShield pIrene = (CPlayerSkill_Irene7_MagicShield)pHaveSkill_Irene7_MagicShield;
                    pIrene.AddCount();
                    return e_DamageResult.no;
                }
            }
        }
        {
            bool bHittedMonster = false;
            // Effects, sounds, counters and status labels run only for NONE-type hits; typed
            // damage goes straight to the damage amount.
            if(eDamageType == stMissileInfo.e_damageType.NONE) {
                // Each status label below is delayed by 0.5 seconds times this counter. With
                // defence and immune both set, they show at now and at now plus 0.5.
                byte iHittedDamageCount = 0;
                string strExplosionFile = "Prefabs/FX/Hit_normal_001";
                // A critical on a target that isn't unbeatable switches to the critical hit FX. It
                // shakes the camera only when the attacker is the local user unit.
                if(bUnbeatable == false && eCriticalType == e_CriticalType.critical) {
                    if(pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.iIndex == GetUserUnit().iIndex) {
                        CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                        pCameraManager.SetShakeOption(0.3f, 20);
                        pCameraManager.StartLeftRightShake(0.3f);
                    }
                    Vector3 v3 = v3Point;
                    v3.y += 1;
                    strExplosionFile = "Prefabs/FX/Hit_critical_001";
                }
                // Monster hits on the local user unit shake the camera by grade: 0.2 for normal,
                // 0.3 for boss and boss_hp, and no shake for other grades. Zero-attack (add)
                // monsters don't shake it.
                if(pAttack.eUnitType != CUnit.e_UnitType.user && (pOther.iIndex == GetUserUnit().iIndex) && add == false) {
                    switch(pAttack.sCardInfo.eGrade) {
                        case stCardInfo.e_Grade.normal: {
                                CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                                pCameraManager.SetShakeOption(0.2f, 15);
                                pCameraManager.StartLeftRightShake(0.2f);
                            }
                            break;
                        case stCardInfo.e_Grade.boss:
                        case stCardInfo.e_Grade.boss_hp: {
                                CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                                pCameraManager.SetShakeOption(0.3f, 20);
                                pCameraManager.StartLeftRightShake(0.3f);
                            }
                            break;
                    }
                }
                CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                // Player attacks play either the critical sound or the character's motion sound. A
                // critical by the local client's user also queues a vibration trigger. For monster
                // attackers, only the rushEndDisappear skill has a sound here.
                if(pAttack.eUnitType == CUnit.e_UnitType.user) {
                    if(eCriticalType == e_CriticalType.critical) {
                        pSoundManager.Play("Fx_critical", false);
                        if(m_bPreLoadDamageProcess == false && pAttack.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq) {
                            pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0, 50L));
                        }
                    } else {
                        pSoundManager.PlayMotionSound(pAttack.sCharacterInfo.iIndex, "타격", false);
                    }
                } else {
                    CCardControl pCardControl = (CCardControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL));
                    stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(iSkillIndex);
                    switch(sMonsterSkill.eType) {
                        case stMonsterSkill.e_Type.rushEndDisappear:
                            pSoundManager.Play("Fx_crash", false);
                            break;
                    }
                }
                // The generic or critical hit FX is shown only when the missile defines no
                // explosion file of its own.
                if(string.IsNullOrEmpty(sModify_MissileInfo.strExplosionFile) && add == false) {
                    pUIManager.AddDamageFX(strExplosionFile, v3Point);
                }
                // Shura's normal attacks place a field effect, snapped to the nav mesh height
                // found within 100 units of the hit point. v3Point itself is changed, so later
                // uses of it in this call, such as follow-up damage positions, see the new height.
                if(pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura && iSkillIndex == 0) {
                    if(NavMesh.SamplePosition(v3Point, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas)) {
                        v3Point.y = CDefine.pNavMeshHit.position.y;
                    }
                    pUIManager.AddDamageFX("Prefabs/FX/FX_shura_field", v3Point);
                }
                // Hits on players count toward both the unit's hit counter and the local user's
                // hitted count.
                if(pOther.eUnitType == CUnit.e_UnitType.user) {
                    pOther.pPlayerInfo.iHittedCount++;
                    CSingleton<CClient>.Instance.pUser.pUserInfo.AddHittedCount();
                }
                if(pOther.eUnitType != CUnit.e_UnitType.user) {
                    if(pAttack.eUnitType == CUnit.e_UnitType.user) {
                        if(iSkillIndex == 0) {
                            pAttack.pPlayerInfo.iHitCount++;
                        }
                        if(eCriticalType == e_CriticalType.critical) {
                            pAttack.pPlayerInfo.iHitCriticalCount++;
                        }
                    }
                    if(pOther.eUnitType != CUnit.e_UnitType.user) {
                        // Both start at int.MaxValue so the first applied count skill sets them.
                        // normalAttackCount applies to normal hits, skillAttackCount to skill hits
                        // and allAttackCount to any hit; each decrements its counter, and the one
                        // with the lowest remaining count is shown. If none applied, the value
                        // stays int.MaxValue and no count bar is added. bHittedMonster ends with
                        // the NoneHPBar result of the last one that applied.
                        int iMimimumCount = int.MaxValue;
                        int iMaximumCount = int.MaxValue;
                        CMonsterSkill pHaveMonsterSkill = pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackCount);
                        if(pHaveMonsterSkill != null && iSkillIndex == 0) {
                            CMonsterSkillNormalAttackCount pMonsterSkillNormalAttackCount = (CMonsterSkillNormalAttackCount)pHaveMonsterSkill;
                            pMonsterSkillNormalAttackCount.MinusCount();
                            bHittedMonster = pMonsterSkillNormalAttackCount.NoneHPBar();
                            if(pMonsterSkillNormalAttackCount.GetCount() < iMimimumCount) {
                                iMimimumCount = pMonsterSkillNormalAttackCount.GetCount();
                                iMaximumCount = pMonsterSkillNormalAttackCount.GetMaxCount();
                            }
                        }
                        pHaveMonsterSkill = pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillAttackCount);
                        if(pHaveMonsterSkill != null && iSkillIndex != 0) {
                            CMonsterSkillSkillAttackCount pMonsterSkillSkillAttackCount = (CMonsterSkillSkillAttackCount)pHaveMonsterSkill;
                            pMonsterSkillSkillAttackCount.MinusCount();
                            bHittedMonster = pMonsterSkillSkillAttackCount.NoneHPBar();
                            if(pMonsterSkillSkillAttackCount.GetCount() < iMimimumCount) {
                                iMimimumCount = pMonsterSkillSkillAttackCount.GetCount();
                                iMaximumCount = pMonsterSkillSkillAttackCount.GetMaxCount();
                            }
                        }
                        pHaveMonsterSkill = pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.allAttackCount);
                        if(pHaveMonsterSkill != null) {
                            CMonsterSkillAllAttackCount pMonsterSkillAllAttackCount = (CMonsterSkillAllAttackCount)pHaveMonsterSkill;
                            pMonsterSkillAllAttackCount.MinusCount();
                            bHittedMonster = pMonsterSkillAllAttackCount.NoneHPBar();
                            if(pMonsterSkillAllAttackCount.GetCount() < iMimimumCount) {
                                iMimimumCount = pMonsterSkillAllAttackCount.GetCount();
                                iMaximumCount = pMonsterSkillAllAttackCount.GetMaxCount();
                            }
                        }
                        if(iMimimumCount != int.MaxValue) {
                            pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP_Count", pOther, CUIManager.cGameText.e_Type.hpbar, (string.Empty), m_bPreLoadDamageProcess, iMimimumCount, iMaximumCount);
                        }
                        // The three hitted flags are cleared on every hit, then set again only for
                        // the categories this hit matches in the monster's current skill-set page.
                        pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.skill] = false;
                        pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.normal] = false;
                        pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.critical] = false;
                        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
                        stMonsterSkillSet sMonsterSkillSet = pCardControl.GetMonsterSkillSet(pOther.sCardInfo.iSkillSet, pOther.pMonsterInfo.iDoSkillPage);
                        // A skill-set index of 0 means none was found, so all flags stay false.
                        if(sMonsterSkillSet.iIndex != 0) {
                            // A category counts when its setting has a positive attack count or a
                            // positive attack percent, but only the count case increments
                            // arriHittedCount. The normal category is set for every NONE-type hit
                            // on the monster, skill hits included.
                            if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.normal].iAttackCount || 0f < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.normal].fAttackPercent) {
                                if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.normal].iAttackCount) {
                                    pOther.pMonsterInfo.arriHittedCount[(int)stHittedSkill.e_HittedSkill.normal]++;
                                }
                                pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.normal] = true;
                            }
                            if(iSkillIndex != 0) {
                                if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.skill].iAttackCount || 0f < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.skill].fAttackPercent) {
                                    if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.skill].iAttackCount) {
                                        pOther.pMonsterInfo.arriHittedCount[(int)stHittedSkill.e_HittedSkill.skill]++;
                                    }
                                    pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.skill] = true;
                                }
                            }
                            if(eCriticalType == e_CriticalType.critical) {
                                if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.critical].iAttackCount || 0f < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.critical].fAttackPercent) {
                                    if(0 < sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_HittedSkill.critical].iAttackCount) {
                                        pOther.pMonsterInfo.arriHittedCount[(int)stHittedSkill.e_HittedSkill.critical]++;
                                    }
                                    pOther.pMonsterInfo.arrbHitted[(int)stHittedSkill.e_HittedSkill.critical] = true;
                                }
                            }
                        }
                    }
                }
                // Status labels are queued as 3D texts one unit above the hit point. Weak-point
                // immunity and the other immunities both read "Immune", so a hit with both flags
                // shows it twice.
                if(bDefence) {
                    Vector3 v3 = v3Point;
                    v3.y += 1;
                    pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + iHittedDamageCount * 0.5f, 0f, "Prefabs/UI/UISprite_txt_set", v3, ("Defence"), Color.green, false));
                    iHittedDamageCount++;
                }
                if(bUnbeatable2) {
                    Vector3 v3 = v3Point;
                    v3.y += 1;
                    pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + iHittedDamageCount * 0.5f, 0f, "Prefabs/UI/UISprite_txt_set", v3, ("No Damage"), Color.green, false));
                    iHittedDamageCount++;
                }
                if(bWeakPointImmune) {
                    Vector3 v3 = v3Point;
                    v3.y += 1;
                    pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + iHittedDamageCount * 0.5f, 0f, "Prefabs/UI/UISprite_txt_set", v3, ("Immune"), Color.magenta, false));
                    iHittedDamageCount++;
                }
                if(bImmune) {
                    Vector3 v3 = v3Point;
                    v3.y += 1;
                    pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + iHittedDamageCount * 0.5f, 0f, "Prefabs/UI/UISprite_txt_set", v3, ("Immune"), Color.magenta, false));
                    iHittedDamageCount++;
                }
            }
            // There are three cases. A primary typed hit whose missile attack factor is 0 does no
            // damage, and other typed hits use fDirectDamage unchanged. NONE hits come from
            // CalcDamage and are then spread by up to 10 percent either way, so 200 becomes a
            // value between 180 and 220. Impregnable targets skip the calculation and keep 1.
            float fDamage_DirectPercent = 1f;
            if(bFirstAttack && eDamageType != stMissileInfo.e_damageType.NONE && sModify_MissileInfo.fAttackFactor == 0f) {
                fDamage_DirectPercent = 0f;
            } else if(eDamageType != stMissileInfo.e_damageType.NONE) {
                fDamage_DirectPercent = fDirectDamage;
            } else if(eDamageType == stMissileInfo.e_damageType.NONE) {
                if(bImpregnable == false) {
                    fDamage_DirectPercent = CalcDamage(pAttack, pOther, fDirectDamage, eCriticalType, DAMAGE_PERCENT, iMissileIndex, iSkillIndex, fAimPercent);
                    float fMaxDamage = fDamage_DirectPercent + (fDamage_DirectPercent / 10);
                    float fMinDamage = fDamage_DirectPercent - (fDamage_DirectPercent / 10);
                    fDamage_DirectPercent = Random.Range(fMinDamage, fMaxDamage);
                }
                // For item drops, Random.Range with int arguments excludes the upper bound, so the
                // roll is 1 to 5. The roll is added to the local user's hunter rank and multiplied
                // by 4, so a roll of 3 with rank 2 passes 20 to SetDropItem.
                if(bUnbeatable == false && m_bPreLoadDamageProcess == false && pOther.eUnitType != CUnit.e_UnitType.user) {
                    int iItemRandom = Random.Range(1, 6);
                    int iHunterRank = iItemRandom + CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
                    CItemManager pItemManager = (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);
                    pItemManager.SetDropItem(pOther, pAttack, stDropItem.e_DropCondition.damage, iHunterRank * 4);
                }
            }
            // Player shields absorb damage in order: fShieldHp first, then fShieldHpKayla. If a
            // shield exceeds the damage, it only shrinks and the hit returns no; shield 50 against
            // 30 leaves 20. Otherwise the shield is emptied, the remainder carries on (80 against
            // 50 leaves 30), and the matching shield visual is hidden.
            if(pOther.eUnitType == CUnit.e_UnitType.user) {
                if(pOther.pPlayerInfo.fShieldHp > 0) {
                    if(pOther.pPlayerInfo.fShieldHp > fDamage_DirectPercent) {
                        pOther.pPlayerInfo.fShieldHp -= fDamage_DirectPercent;
                        return e_DamageResult.no;
                    }
                    fDamage_DirectPercent -= pOther.pPlayerInfo.fShieldHp;
                    pOther.pPlayerInfo.fShieldHp = 0;
                    CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                    short siObjectIndex = pVisualManager.GetChildIndex(pOther.sVisualIndex, "Prefabs/FX/FX_UnbeatAbleOn2");
                    // A child index of 0 means the visual wasn't found. Otherwise any pending
                    // CTriggerSetUseVisual for it is removed first, so only the new hide stays
                    // queued.
                    if(siObjectIndex != 0) {
                        pTriggerManager.RemoveTrigger(siObjectIndex, typeof(CTriggerSetUseVisual));
                        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time, 0f, siObjectIndex, false));
                    }
                }

                if(pOther.pPlayerInfo.fShieldHpKayla > 0) {
                    if(pOther.pPlayerInfo.fShieldHpKayla > fDamage_DirectPercent) {
                        pOther.pPlayerInfo.fShieldHpKayla -= fDamage_DirectPercent;
                        return e_DamageResult.no;
                    }
                    fDamage_DirectPercent -= pOther.pPlayerInfo.fShieldHpKayla;
                    pOther.pPlayerInfo.fShieldHpKayla = 0;
                    CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                    short siObjectIndex = pVisualManager.GetChildIndex(pOther.sVisualIndex, "Prefabs/FX/FX_UnbeatAbleOn3");
                    if(siObjectIndex != 0) {
                        pTriggerManager.RemoveTrigger(siObjectIndex, typeof(CTriggerSetUseVisual));
                        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time, 0f, siObjectIndex, false));
                    }
                }
            }
            {
                // add_skill marks jin's jin3_GerHap, jin6_Baldo and mizar7_Baldo hits. It zeroes
                // this hit's damage and skips the damage text, HitAfterUseSkill and the monster HP
                // updates.
                bool add_skill = false;
                if(pAttack.eUnitType == CUnit.e_UnitType.user) {
                    // Follow-up damage is queued from the value computed so far. jcob7_Attribute
                    // adds fAttackAddDamage percent after the skill's missile delay. Kayla's
                    // normal hit queues 85 percent after 0.2 seconds and then raises this hit by
                    // 10 percent, so 100 becomes a queued 85 and an immediate 110. Cherry's normal
                    // hit queues 50 percent and ginger's Attack2 queues 65 percent, both after 0.2
                    // seconds.
                    if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob && bFirstAttack == true) {
                        CPlayerSkill pCPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob7_Attribute);
                        if(pCPlayerSkill != null) {
                            pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + pCPlayerSkill.sSkillLevel.fMissileDelay, 0f, pAttack.iIndex, pOther.iIndex, fDamage_DirectPercent * (pCPlayerSkill.sSkillLevel.fAttackAddDamage * 0.01f), v3Point));
                        }
                    } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla && bFirstAttack == true && iSkillIndex == 0) {
                        pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0f, pAttack.iIndex, pOther.iIndex, fDamage_DirectPercent * 0.85f, v3Point));
                        fDamage_DirectPercent *= 1.1f;
                    } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin && bFirstAttack == true) {
                        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                        stSkillInfo stSkillInfo = pSkillControl.GetSkillInfo(iSkillIndex);
                        if(stSkillInfo.eType == stSkillInfo.e_Type.jin3_GerHap || stSkillInfo.eType == stSkillInfo.e_Type.jin6_Baldo || stSkillInfo.eType == stSkillInfo.e_Type.mizar7_Baldo) {
                            add_skill = true;
                        }
                    } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.cherry && bFirstAttack == true && iSkillIndex == 0) {
                        pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0f, pAttack.iIndex, pOther.iIndex, fDamage_DirectPercent * 0.5f, v3Point));
                    } else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger) {
                        if(bFirstAttack == true && iSkillIndex == 0 && pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack2) {
                            pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0f, pAttack.iIndex, pOther.iIndex, fDamage_DirectPercent * 0.65f, v3Point));
                        }
                    }

                    // Melee passives roll only for plain normal hits (no skill, no missile) on the
                    // unit at the front of lstHitUnitIndex; other listed targets don't roll. A
                    // triggered passive with a nonzero cooldown value charges the skill gauge by
                    // it.
                    if(eDamageType == stMissileInfo.e_damageType.NONE && iSkillIndex == 0 && iMissileIndex == 0 && pAttack.pPlayerInfo.lstHitUnitIndex.Count > 0 && pOther.iIndex == pAttack.pPlayerInfo.lstHitUnitIndex[0]) {
                        stSkillPassive sSkillPassive = pAttack.pPlayerInfo.SkillRunPassive(e_InvokeType.meleeAttack, CSingleton<CRandomTable>.Instance.GetRandom(48, 0, 101));
                        if(sSkillPassive.iIndex != 0) {
                            pTriggerManager.CreateTrigger(new CTriggerPassiveLauncher(Time.time, 0f, sSkillPassive.iIndex, pAttack.iIndex, pOther.iIndex));
                            if(sSkillPassive.fSkillCooltime != 0) {
                                pAttack.pPlayerInfo.ChargeSkillGage(sSkillPassive.fSkillCooltime, true);
                            }
                        }
                    }

                    // A reflectOn monster returns damage to the player. CalcDamage is run with
                    // roles swapped and scaled by the skill's strValue parsed as a float, where
                    // empty or 0 means 1, so "0.5" halves it. The result goes as direct damage to
                    // a recursive DamageProcess with bFirstAttack false.
                    if(bFirstAttack && eDamageType == stMissileInfo.e_damageType.NONE && pOther.eUnitType != CUnit.e_UnitType.user) {
                        CMonsterSkill pCMonsterSkill = pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.reflectOn);
                        if(pCMonsterSkill != null) {
                            Vector3 v3 = pAttack.pMove.vPosition;
                            v3.y += 0.5f;
                            pUIManager.AddDamageFX("Prefabs/FX/FX_Reflect", v3, 2f, 1f);
                            float fDamageOther = CalcDamage(pOther, pAttack, 0f, e_CriticalType.none, 0f, 0, 0, 1f);
                            float fPercent = 1f;
                            stMonsterSkill stMonsterSkill = pCMonsterSkill.sMonsterSkill;
                            if(string.IsNullOrEmpty(stMonsterSkill.strValue) == false) {
                                stMonsterSkill stMonsterSkill2 = pCMonsterSkill.sMonsterSkill;
                                fPercent = float.Parse(stMonsterSkill2.strValue);
                            }
                            if(fPercent == 0) {
                                fPercent = 1;
                            }
                            DamageProcess(pOther, pAttack, pAttack.pMove.vPosition, fDamageOther * fPercent, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, 0, 0, 1f, CInput.e_AutoFire.none, stMissileInfo.e_damageType.NONE, false);
                        }
                    }
                }
                // jin's listed skill hits and zero-attack monsters deal no HP damage, but the rest
                // of the flow still runs.
                if(add_skill || add) {
                    fDamage_DirectPercent = 0f;
                }
                if(pOther.eUnitType == CUnit.e_UnitType.user) {
                    // Ranged reduction on players applies only to missiles that aren't direct
                    // attacks. For example, 100 damage with fRangeDamageReduce 0.3 becomes 70, and
                    // the result never goes below 1.
                    if(pOther.pPlayerInfo.fRangeDamageReduce > 0f && sModify_MissileInfo.iIndex > 0 && sModify_MissileInfo.bDirectAttack == false) {
                        fDamage_DirectPercent -= fDamage_DirectPercent * pOther.pPlayerInfo.fRangeDamageReduce;
                        if(fDamage_DirectPercent < 1) {
                            fDamage_DirectPercent = 1;
                        }
                    }
                    if(eDamageType == stMissileInfo.e_damageType.NONE && fDamage_DirectPercent != 0) {
                        // The target's assailant passive may guard part of the damage:
                        // fGuardPercent 0.4 turns 100 into 60, and a guard that leaves 0 or less
                        // returns no.
                        stSkillPassive sSkillPassive = pOther.pPlayerInfo.SkillRunPassive(e_InvokeType.assailant, CSingleton<CRandomTable>.Instance.GetRandom(48, 0, 101));
                        if(sSkillPassive.iIndex != 0) {
                            pTriggerManager.CreateTrigger(new CTriggerPassiveLauncher(Time.time, 0f, sSkillPassive.iIndex, pOther.iIndex, pAttack.iIndex));
                            if(sSkillPassive.fGuardPercent > 0) {
                                fDamage_DirectPercent -= fDamage_DirectPercent * sSkillPassive.fGuardPercent;
                                if(fDamage_DirectPercent <= 0) {
                                    return e_DamageResult.no;
                                }
                            }
                        }
                        // Damage reflection triggers when a draw bounded by 0 and 100 is at most
                        // fDamageReflect. The attacker is then hit through a recursive call with
                        // ten times the current damage as direct damage and bFirstAttack true.
                        if(pOther.pPlayerInfo.fDamageReflect > 0f && CSingleton<CRandomTable>.Instance.GetRandom(48, 0, 100) <= pOther.pPlayerInfo.fDamageReflect) {
                            Vector3 v3 = pAttack.pMove.vPosition;
                            v3.y += 0.5f;
                            pUIManager.AddDamageFX("Prefabs/FX/FX_Reflect", v3, 2f, 1f);
                            DamageProcess(pOther, pAttack, pAttack.pMove.vPosition, fDamage_DirectPercent * 10, true);
                        }
                        // jcob's counter uppercut fires on the primary hit and makes this hit
                        // unbeatable. The unbeatable block below then returns before HP is
                        // written, unless the attacker is a zero-attack monster, whose damage is
                        // already 0.
                        if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob) {
                            if(bFirstAttack) {
                                CPlayerSkill pCPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob6_CounterUpperCut);
                                if(pCPlayerSkill != null) {
                                    CPlayerSkill_Jcob6_CounterUpperCut pCounterUpperCut = (CPlayerSkill_Jcob6_CounterUpperCut)pCPlayerSkill;
                                    pCounterUpperCut.Attack();
                                    bUnbeatable = true;
                                }
                            }
                        }
                    }
                }

                bool bHittedAddDamage = false;
                // Fury explosion adds fAttackAddDamage percent to every NONE-type player hit, so
                // 100 with 30 becomes 130. bHittedAddDamage is forwarded to the damage text.
                if(pAttack.eUnitType == CUnit.e_UnitType.user && eDamageType == stMissileInfo.e_damageType.NONE && add == false) {
                    CPlayerSkill pCPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.common3_fury_explosion);
                    if(pCPlayerSkill != null) {
                        bHittedAddDamage = true;
                        CPlayerSkill_FuryExplosion pFuryExplosion = (CPlayerSkill_FuryExplosion)pCPlayerSkill;
                        pUIManager.AddDamageFX(pFuryExplosion.sSkillLevel.strEffect1, v3Point);
                        CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                        pSoundManager.Play(pFuryExplosion.sSkillLevel.strSound1, false);
                        fDamage_DirectPercent += fDamage_DirectPercent * ((float)pFuryExplosion.sSkillLevel.fAttackAddDamage * 0.01f);
                    }
                }
                // PvP maps cut damage to a fifth with a floor of 1, so 3 becomes 1 rather than
                // 0.6.
                if(pMapManager.sMapInfo.IsPVP()) {
                    fDamage_DirectPercent *= 0.2f;
                    if(fDamage_DirectPercent < 1) {
                        fDamage_DirectPercent = 1;
                    }
                }
                // Impregnable targets take exactly 1 per hit, applied after every other modifier.
                if(bImpregnable) {
                    fDamage_DirectPercent = 1;
                }
                {
                    // fBefor_HP is kept for the HP-bar updates. The new HP is only computed here
                    // and is written further down.
                    float fBefor_HP = pOther.pUnitInfo.fHP;
                    float fResult_HP = pOther.pUnitInfo.fHP - fDamage_DirectPercent;
                    if(m_bPreLoadDamageProcess == false && pOther.pUnitInfo.fHP >= 0) {     // 몬스터 처치는 시체에 피격해도 MK가 +되서는 안된다. 
                        if(pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user) {
                            // Overkill is trimmed from the damage totals: HP 30 hit for 50 gives
                            // fResult_HP -20, so 30 is counted.
                            float fAttackDamage = fDamage_DirectPercent;
                            if(fResult_HP < 0) {          // 시체인지 판단
                                fAttackDamage += fResult_HP;
                            }
                            pAttack.pPlayerInfo.dTotalAttackDamage += fAttackDamage;
                            AttackPerActiveSkill(pAttack, pOther);
                        }
                        if(pOther != null && pOther.eUnitType == CUnit.e_UnitType.user) {
                            float fReceiveDamage = fDamage_DirectPercent;
                            if(fResult_HP < 0) {          // 시체인지 판단
                                fReceiveDamage += fResult_HP;
                            }
                            pOther.pPlayerInfo.dTotalReceiveDamage += fReceiveDamage;
                            HitPerActiveSkill(pOther);
                        }
                    }
                    // Hit reactions run only when the target survives and isn't unbeatable. The
                    // hit motion is further limited to NONE hits from attackers that aren't
                    // zero-attack monsters.
                    if(bUnbeatable == false && 0 < fResult_HP) {
                        if(eDamageType == stMissileInfo.e_damageType.NONE && add == false) {
                            HitMotionProcess(pAttack, pOther, COLLISION_PART, DAMAGE_PERCENT, iSkillIndex, fAimPercent, eCriticalType);
                        }
                        HitAfterAttackedSkillAction(pOther, v3Point, SLOW_PERCENT);
                    }
                    // Monsters get HitAfterUseSkill on every hit except jin's listed skill hits,
                    // unbeatable ones included.
                    if(pOther.eUnitType != CUnit.e_UnitType.user && add_skill == false) {
                        HitAfterUseSkill(pOther);
                    }
                    // The target's avoidance priority is set to 97. A
                    // CTriggerNavMeshAgentAvoidancePriority lasting the attacker's motion time
                    // (fEndMotionTime minus fDoMotionTime) replaces any earlier one for this unit.
                    pOther.NavMeshAgentAvoidancePriority(97);
                    pTriggerManager.RemoveTrigger(pOther.iIndex, typeof(CTriggerNavMeshAgentAvoidancePriority));
                    pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentAvoidancePriority(Time.time, (pAttack.fEndMotionTime - pAttack.fDoMotionTime), pOther.iIndex, 97));
                    // Unbeatable hits refresh the HP display with the unchanged HP and return no
                    // before HP is written. Gold, exp and illusion maps also update the gold HP;
                    // bosses update the boss bar, other card units the floating bar, and units
                    // without a card their HP label.
                    if(bUnbeatable && add_skill == false && bHittedMonster == false && add == false) {
                        if(pOther.sCardInfo.iIndex != 0) {
                            if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold ||
                                pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp ||
                                pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion) {
                                pUIManager.UpdateGoldHP(pOther, pAttack, 0);
                            }
                            if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp) {
                                pUIManager.UpdateBossHP(pOther, fBefor_HP);
                            } else {
                                pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther, CUIManager.cGameText.e_Type.hpbar, (string.Empty), m_bPreLoadDamageProcess, pOther.pUnitInfo.fHP, pOther.pUnitInfo.fMaxHP);
                            }
                        } else {
                            pUIManager.UpdateHPBarLabel(pOther, fBefor_HP);
                        }
                        return e_DamageResult.no;
                    }
                    // Damage text is shown only for player attackers, floored so 123.7 shows 123.
                    // Body-hit monsters and typed damage get no text, and any existing damage text
                    // on the target is faded out first.
                    if(pAttack.eUnitType == CUnit.e_UnitType.user && add_skill == false && add == false) {
                        int iTextDamage = Mathf.FloorToInt(fDamage_DirectPercent);
                        Vector3 v3 = v3Point;
                        v3.y += 1;
                        string strPrefabPath = "Prefabs/UI/play_damage_normal";
                        if(eCriticalType == e_CriticalType.critical) {
                            strPrefabPath = "Prefabs/UI/play_damage_critical_super";
                        }
                        bool add_normal = true;
                        if(pOther.eUnitType != CUnit.e_UnitType.user && pOther.sCardInfo.bBodyHit == true) {
                            add_normal = false;
                        }
                        if(eDamageType != stMissileInfo.e_damageType.NONE) {
                            add_normal = false;
                        }
                        if(add_normal) {
                            pUIManager.FadeOutDamageUI(string.Empty, pOther, CUIManager.cGameText.e_Type.damage, 0.1f);
                            pUIManager.AddDamage2DUI(strPrefabPath, pOther, v3, iTextDamage, CUIManager.cGameText.e_Type.damage, bHittedAddDamage, m_bPreLoadDamageProcess);
                        }
                    }
                    // HP may go negative here, and death is checked on the stored value.
                    pOther.pUnitInfo.fHP = fResult_HP;
                    // Blood FX and a 0.2 second white shader change run for primary hits, NONE
                    // hits and zero-attack monster hits.
                    if(bFirstAttack || eDamageType == stMissileInfo.e_damageType.NONE || add) {
                        pUIManager.UpdateFXBlood(pOther);
                        pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, 0.2f, pOther.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.white, "_RimColor", Color.white));
                    }
                    // A monster with the revival skill that hasn't revived yet is not killed here.
                    // Grade boss gets a CTriggerMonsterDieEvent after 3 seconds, only while
                    // bDieEvent is false. Every other grade, boss_hp included, gets a knockback
                    // trigger 0.1 seconds later and DieProcess at once.
                    if(pOther.pUnitInfo.fHP <= 0) {
                        bool bRevival = false;
                        if(pOther.eUnitType != CUnit.e_UnitType.user && pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.revival) != null && pOther.pUnitInfo.bRevival == false && pAttack != null) {
                            bRevival = true;
                        }
                        if(bRevival == false) {
                            if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss) {
                                if(pOther.pUnitInfo.bDieEvent == false) {
                                    pTriggerManager.CreateTrigger(new CTriggerMonsterDieEvent(Time.time, 3f, pOther.iIndex, pAttack.iIndex, bFirstAttack, fDamage_DirectPercent));
                                }
                            } else {
                                pTriggerManager.CreateTrigger(new CTriggerDieKnockback(Time.time + 0.1f, 0f, pAttack.iIndex, pOther.iIndex));
                                DieProcess(pAttack, pOther, bFirstAttack, fDamage_DirectPercent);
                            }
                        }
                    } else if(pAttack.eUnitType != CUnit.e_UnitType.user && pOther.eUnitType == CUnit.e_UnitType.user) {
                        // A vampiricOn monster hitting a surviving player creates a
                        // CTriggerVampiric for itself of strValue times damage, floored. For
                        // example, "0.1" with 250 damage gives 25, and a result of 0 or less
                        // creates none.
                        CMonsterSkill pCMonsterSkill = pAttack.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.vampiricOn);
                        if(pCMonsterSkill != null) {
                            int iVampiricValue = Mathf.FloorToInt((float.Parse(pCMonsterSkill.sMonsterSkill.strValue) * fDamage_DirectPercent));
                            if(iVampiricValue > 0) {
                                pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, 2f, pAttack.iIndex, iVampiricValue, pOther.pVisual.pTransform.position));
                            }
                        }

                    }
                    // This is the same HP display update as the unbeatable path, now showing the
                    // new HP, skipped for jin skill hits, count-bar monsters and zero-attack
                    // monsters.
                    if(pOther.sCardInfo.iIndex != 0 && add_skill == false && bHittedMonster == false && add == false) {
                        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion) {
                            pUIManager.UpdateGoldHP(pOther, pAttack, 0);
                        }
                        if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp) {
                            pUIManager.UpdateBossHP(pOther, fBefor_HP);
                        } else {
                            pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther, CUIManager.cGameText.e_Type.hpbar, (string.Empty), m_bPreLoadDamageProcess, pOther.pUnitInfo.fHP, pOther.pUnitInfo.fMaxHP);
                        }
                    }
                    // A hit player charges hit-percent skills and adds 40 to the fury and
                    // attribute gauges. Players without a card refresh their HP label unless they
                    // hold slimemong7_Attribute. Outside PvP, a NONE hit from a real attacker
                    // grants the 0.1 seconds of invulnerability checked at the top of this method
                    // and vibrates for the local user.
                    if(pOther.eUnitType == CUnit.e_UnitType.user) {
                        if(m_bPreLoadDamageProcess == false) {
                            pOther.pPlayerInfo.CalcPercentChargeSkill(stSkillInfo.e_InvokeType.hitpercent);
                            pOther.pPlayerInfo.ChargeFurySkill(40f);
                            pOther.pPlayerInfo.ChargeAttributeSkill(40f);
                        }
                        if(pOther.sCardInfo.iIndex == 0) {
                            if(pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute) == null) {
                                pUIManager.UpdateHPBarLabel(pOther, fBefor_HP);
                            }
                            if(pMapManager.sMapInfo.IsPVP() == false &&
                                pOther.pUnitInfo.fUnBeatableTime < Time.time && eDamageType == stMissileInfo.e_damageType.NONE && add == false) {
                                pOther.pUnitInfo.fUnBeatableTime = Time.time + 0.1f;
                                if(m_bPreLoadDamageProcess == false && pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq) {
                                    pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0, 50L));
                                }
                            }
                        }
                    }
                    // The attacker charges attack-percent skills, plus 10 to the fury and
                    // attribute gauges on plain normal hits. On the primary hit, the player skill
                    // found by iSkillIndex gets the target set before DamageAfterProcess runs.
                    if(pAttack.eUnitType == CUnit.e_UnitType.user) {
                        if(m_bPreLoadDamageProcess == false) {
                            pAttack.pPlayerInfo.CalcPercentChargeSkill(stSkillInfo.e_InvokeType.attackpercent);
                            if(iSkillIndex == 0 && eDamageType == stMissileInfo.e_damageType.NONE) {
                                pAttack.pPlayerInfo.ChargeFurySkill(10f);
                                pAttack.pPlayerInfo.ChargeAttributeSkill(10f);
                            }
                        }
                        if(bFirstAttack) {
                            CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(iSkillIndex);
                            if(pPlayerSkill != null) {
                                pPlayerSkill.SetOtherUnit(pOther);
                                pPlayerSkill.DamageAfterProcess();
                            }
                        }
                    }

                    return e_DamageResult.ok;
                }
            }
        }
    }
}
