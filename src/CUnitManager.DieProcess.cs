/*
 * Handles what happens when a unit dies or is struck. DieProcess first rewards a user who kills a
 * non-user with points, combo, quests, a hunt tally and vampiric healing; a self-destruct or
 * explosion HP skill can end it early. It then takes one of two paths: a player-character death
 * (die skill, all-dead check, result state or switching to another team member) or any other
 * unit's death (animation, sound, removal triggers, kill count, drops, die skill). Last, it marks
 * the unit dead and updates kill counters and achievements. The skill helpers read the monster
 * skill set through the card control and fire skills through the AI manager.
 * m_bPreLoadDamageProcess turns off quest, vampiric, drop and counter side effects.
 */
using UnityEngine;

//------------------------------------------------------------------------------------------------------------------------------------------------
public partial class CUnitManager : CManager
{
    /// <summary>
    /// pAttack may be null; then attacker rewards, kill count, drops, missile cleanup and the die
    /// skill are all skipped. fDamage is not read in this method. bFirstAttack only controls
    /// whether pOther is stored as the last hit unit.
    /// </summary>
    public void DieProcess( CUnit pAttack, CUnit pOther, bool bFirstAttack = false, float fDamage = 0.0f )
    {
        // A null victim does nothing. Every later step dereferences pOther without checking it
        // again.
        if( pOther == null ) return;
        
        // Rewards apply only when a user unit kills a non-user unit.
        if( pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user && pOther.eUnitType != CUnit.e_UnitType.user ) {
            // The point value grows by 10% per current combo step, truncated to int. With iPoint
            // 100 and combo 3: 100 + (int)(100 * 0.3) = 130.
            pAttack.pPlayerInfo.AddKillPoint( pOther.sCardInfo.iIndex, pOther.sCardInfo.iPoint + (int)( pOther.sCardInfo.iPoint * (0.1f * pAttack.pPlayerInfo.btMonsterKillComboCount) ) );
            pAttack.pPlayerInfo.AddKillMonster( pOther.sCardInfo.iMonster );
            // The combo is raised after the points are added, so this kill uses the combo before
            // it. The kill time is stored, which lets the combo be timed elsewhere.
            pAttack.pPlayerInfo.btMonsterKillComboCount += 1;
            pAttack.pPlayerInfo.fMonsterKillTime = Time.time;
            if( !m_bPreLoadDamageProcess ) {
                // Quest progress is skipped during preload damage processing so a simulated death
                // does not count.
                CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess( CQuestControl.e_Action.huntMonster, 1,CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex, 0, 0, 0, 0, 0, 0, false );
                // Any grade above zero also counts as a boss hunt, and the grade is passed as a
                // byte argument.
                if ((int)pOther.sCardInfo.eGrade > 0) {
                    CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess( CQuestControl.e_Action.huntBoss, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, (byte)pOther.sCardInfo.eGrade, 0, 0, 0, 0, 0, 0, false );
                }
            }

            // The point and combo labels change only when the killer is the local player's own
            // unit.
            if( pAttack.iIndex == GetUserUnit().iIndex ) {
                CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
                pUIManager.pGamePlayUI.EditUILabelText( "uilabel_point", pAttack.pPlayerInfo.GetKillPoint(0).ToString() );
                pUIManager.pGamePlayUI.AddImpactUI( "uilabel_point", 0.0f, 0.5f, 1.0f, 2, true, false );
                pUIManager.pGamePlayUI.EditUILabelText( "uilabel_kill_combo", pAttack.pPlayerInfo.btMonsterKillComboCount.ToString() );
                pUIManager.pGamePlayUI.AddImpactUI( "uilabel_kill_combo", 0.0f, 0.5f, 1.0f, 2, true, false );
            }

            //몬스터 죽을 때, 특정 시전스킬 만들기
            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
            // The skill set is chosen by the card's skill-set id and the monster's current skill
            // page.
            stMonsterSkillSet skillSet = pCardControl.GetMonsterSkillSet( pOther.sCardInfo.iSkillSet, pOther.pMonsterInfo.iDoSkillPage );
            if( skillSet.lstHPSkill != null ) {
                // lstHPSkill is indexed by position in lstDoHPSkill, so the two lists are read as
                // parallel entries.
                for( int i = 0; i < pOther.pMonsterInfo.lstDoHPSkill.Count; ++i ) {
                    if( pOther.pMonsterInfo.lstDoHPSkill[i] == false ) {
                        stMonsterSkillSet.stHPSkill hpSkill = skillSet.lstHPSkill[i];
                        int iSkillIndex = hpSkill.iSkill;
                        stMonsterSkill skill = pCardControl.GetMonsterSkill( iSkillIndex );
                        // Only self-destruct or explosion skills take over the death. Marking the
                        // entry done keeps the skill from firing a second time.
                        if( skill.eType == stMonsterSkill.e_Type.selfDestruct || skill.eType == stMonsterSkill.e_Type.explosion ) {
                            pOther.pMonsterInfo.lstDoHPSkill[i] = true;
                            CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
                            pAIManager.CreateMonsterSkill( pOther, iSkillIndex, true );
                            // The unit is set dead here and the method returns. The hunt tally,
                            // vampiric heal, removal triggers, kill count, drops and die skill
                            // below are all skipped for this death.
                            pOther.pUnitInfo.bDied = true;
                            pOther.pUnitInfo.fHP = 0.0f;
                            pOther.NavMeshAgentEnable( false );
                            pOther.MonsterMarkSkillEnable( false );
                            return;
                        }
                    }
                }
            }

            if( pOther.eUnitType != CUnit.e_UnitType.user ) {
                // The global per-card hunt tally starts at 1 for a card's first kill and then
                // increases by one.
                if( CSingleton<CGlobalUI>.Instance.dicHuntMonster.ContainsKey( pOther.sCardInfo.iIndex ) ) {
                    CSingleton<CGlobalUI>.Instance.dicHuntMonster[pOther.sCardInfo.iIndex] += 1;
                } else {
                    CSingleton<CGlobalUI>.Instance.dicHuntMonster.Add( pOther.sCardInfo.iIndex, 1 );
                }
            }

            // Vampiric healing needs a user killer, a monster victim (not an object) and a
            // positive fHPBlood, outside preload.
            if( m_bPreLoadDamageProcess == false && pAttack.eUnitType == CUnit.e_UnitType.user && pOther.eUnitType == CUnit.e_UnitType.monster && pAttack.pPlayerInfo.fHPBlood > 0.0f ) {
                int iHP = (int)pAttack.pPlayerInfo.fHPBlood;

                // The value is truncated first, so an fHPBlood of 0.6 passes the check above but
                // gives iHP 0 and no trigger.
                if( 0 < iHP ) {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                    // The heal runs as a trigger that starts now, targets the attacker by index
                    // and starts from the victim's world position.
                    pTriggerManager.CreateTrigger( new CTriggerVampiric( Time.time, 2.0f, pAttack.iIndex, iHP, pOther.pVisual.pTransform.position,0.5f ) );
                }
            }
        }

        // Set when a die-invoked skill fires. It forces the team to count as not all dead, even
        // when every member is down.
        bool bCancle = false;

        CMapManager pMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
        CSoundManager pSoundManager = (CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );

        // The player-character path needs a user unit whose card index is 0. Any other unit,
        // including a user unit with a non-zero card index, goes to the else path.
        if( pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCardInfo.iIndex == 0 ) {

            //마비제거
            CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
            // Triggers are removed under both the unit index and the visual index, so effects
            // keyed either way stop before the death handling.
            pTriggerManager.RemoveTrigger( pOther.iIndex );
            pTriggerManager.RemoveTrigger( pOther.sVisualIndex );

            pOther.pPlayerInfo.ClearPlayerSKill( true, true );

            // The die skill fires once per bUseDieSkill flag. Filling its gauge to the maximum
            // first lets CreatePlayerSkill cast it at once.
            CPlayerInfo.cEquipSkill eSkill = pOther.pPlayerInfo.GetInvokeTypeEquipSkill( stSkillInfo.e_InvokeType.die );
            if( eSkill != null && !pOther.pPlayerInfo.bUseDieSkill ) {
                pOther.pPlayerInfo.bUseDieSkill = true;
                bCancle = true;
                eSkill.fSkillGage = eSkill.fMaxSkillGage;

                CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
                pAIManager.CreatePlayerSkill( pOther, eSkill.btSlot );

                // For the slimemong7 attribute skill, the dying body's "_Color" alpha is set to 0,
                // which hides the mesh.
                if( eSkill.sSkillInfo.eType == stSkillInfo.e_Type.slimemong7_Attribute ) {
                    CVisualManager pVisualManager = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT ); pVisualManager.SetSkinnedMeshTextureAlpha( pOther.sVisualIndex, "_Color", 0.0f );
                }
            }

            if( pOther.pAnimatorController != null ) {
                pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.common_die );
            }
            pSoundManager.PlayMotionSound( pOther.sCharacterInfo.iIndex, "사망" );

            //모두 죽으면 결과처리
            CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_USER_CONTROL );
            // By default the all-dead check scans team 0 of the dying unit's own user, and the
            // team members are looked up under that user's sequence.
            CUser pUser = pUserControl.GetUser( pOther.lUserSeq );
            cTeamInfo sTeamInfo = pUser.pUserInfo.GetTeam( 0 );
            long lSeq = pOther.lUserSeq;

            bool bAllDie = true;
            // A division unit checks its parent unit's team and sequence. If the parent cannot be
            // found, the unit's own team is used.
            if( pOther.pUser.eFriendType == CUser.e_FriendType.division ) {
                CUnit pMotherUnit = GetUnit( pOther.iParentIndex );
                if( pMotherUnit != null ) {
                    sTeamInfo = pMotherUnit.pUser.pUserInfo.GetTeam( 0 );
                    lSeq = pMotherUnit.lUserSeq;

                    CPlayerSkill pHaveSkill = pMotherUnit.pPlayerInfo.GetHavePlayerSkill( stSkillInfo.e_Type.slimemong7_Attribute );
                    if( pHaveSkill != null ) {
                        CPlayerSkill_Slime7_Attribute pSkill = (CPlayerSkill_Slime7_Attribute)pHaveSkill;
                        // When the slime group is not all dead, this piece fades out. The fade
                        // starts 2 s from now (3 - 1) and lasts 1.0 s.
                        if( pSkill.IsAllDie( pOther ) == false ) {
                            float fTime = 3.0f;
                            pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut( Time.time + ( fTime - 1.0f ), 1.0f, pOther.sVisualIndex, "_Color" ) );
                        }
                    }
                }
            } else if( pOther.pUser.eFriendType == CUser.e_FriendType.illusion ) {
                // An illusion death never ends the game. The unit is removed at +3 s, and its fade
                // starts at +2 s.
                bAllDie = false;
                float fTime = 3.0f;
                pTriggerManager.CreateTrigger( new CTriggerRemoveUnit( Time.time + fTime, 0.0f, pOther.iIndex ) );
                pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut( Time.time + ( fTime - 1.0f ), 1.0f, pOther.sVisualIndex, "_Color" ) );
            }

            // Any other living member without dubhe7_Resurrection keeps the team alive and stops
            // the scan. Members that hold that skill count as dead here.
            foreach( byte btIndex in sTeamInfo.dicTeamCharacter.Keys ) {
                CUnit pUnit = GetUnitAtSeq( lSeq, sTeamInfo.dicTeamCharacter[btIndex].iCharacterIndex );
                if( pUnit != null ) {
                    if( pUnit.iIndex != pOther.iIndex && pUnit.pUnitInfo.bDied == false && pUnit.pPlayerInfo.GetHavePlayerSkill( stSkillInfo.e_Type.dubhe7_Resurrection ) == null ) {
                        bAllDie = false;
                        break;
                    } else {
                        CPlayerSkill pHaveSkill = pUnit.pPlayerInfo.GetHavePlayerSkill( stSkillInfo.e_Type.slimemong7_Attribute );
                        if( pHaveSkill != null ) {
                            CPlayerSkill_Slime7_Attribute pSkill = (CPlayerSkill_Slime7_Attribute)pHaveSkill;
                            // This can only clear bAllDie. A value already set to false, such as
                            // by an illusion, stays false.
                            bAllDie = pSkill.IsAllDie( pOther ) && bAllDie;
                            if( bAllDie == false ) {
                                break;
                            }
                        }
                    }
                }
            }

            // A die skill that fired overrides the scan result, so the result screen is not
            // started on this death.
            if( bCancle ) {
                bAllDie = false;
            }

            if( bAllDie ) {
                // The local user's team being wiped means a loss. Any other team being wiped means
                // a win for the local user.
                if( lSeq == CSingleton<CClient>.Instance.pUser.lUserSeq ) {
                    CSingleton<CClient>.Instance.pGameMode.bLose = true;
                    CSingleton<CClient>.Instance.pGameMode.bDie = true;
                } else {
                    CSingleton<CClient>.Instance.pGameMode.bWin = true;
                }

                float fTime = 1.0f;

                // Outside PVP, any existing soldier camera is replaced by one that targets the
                // dying unit, with a duration of fTime * 2 = 2 s.
                if( pMapManager.sMapInfo.IsPVP() == false ) {
                    pTriggerManager.RemoveTrigger( typeof( CTriggerTargetSoldierCamera ) );
                    pTriggerManager.CreateTrigger( new CTriggerTargetSoldierCamera( Time.time, fTime * 2, pOther.iIndex, 4.0f, fTime ) );
                }

                //환상 던전 기록이 있으면 승리 취급한다.
                if(	CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound != 0 &&
                    pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion )	{
					// These flags overwrite whatever win or loss was set above.
					CSingleton<CClient>.Instance.pGameMode.bLose = false;
					CSingleton<CClient>.Instance.pGameMode.bDie = false;
					CSingleton<CClient>.Instance.pGameMode.bWin = true;
                }

                // The result state starts after a delay of fTime (1 s).
                CSingleton<CState>.Instance.ChangeEventStateDelay( CState.E_EVENT_STATES.ESTATE_RESULT, fTime );
            } else {
                //결과창이 뜰 때는 처리 불가
                if( pOther.pUser.eFriendType != CUser.e_FriendType.division && pMapManager.sMapInfo.IsPVP() == false ) {
                    // Division pieces and PVP matches do not get this camera focus.
                    float fTime = 1.0f;

                    pTriggerManager.RemoveTrigger( typeof( CTriggerTargetSoldierCamera ) );
                    pTriggerManager.CreateTrigger( new CTriggerTargetSoldierCamera( Time.time, fTime * 2, pOther.iIndex, 4.0f, fTime ) );
                }

                // When the local player's controlled unit dies, control moves to another unit. PVP
                // tries SelectTeam 1 to 4 in order and stops at the first success; other modes try
                // ClickTeam 0 to 4.
                if( pOther.iIndex == GetUserUnit().iIndex ) {
                    CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
                    if( pMapManager.sMapInfo.IsPVP() ) {
                        if( pUIManager.pGamePlayUI.SelectTeam( 1 ) == false ) {
                            if( pUIManager.pGamePlayUI.SelectTeam( 2 ) == false ) {
                                if( pUIManager.pGamePlayUI.SelectTeam( 3 ) == false ) {                                    
                                    pUIManager.pGamePlayUI.SelectTeam( 4 );
                                }
                            }
                        }
                    } else {
                        for( byte btIndex = 0; btIndex < 5; ++btIndex ) {
                            if( pUIManager.pGamePlayUI.ClickTeam( btIndex ) ) {
                                break;
                            }
                        }
                    }
                }
            }
        } else {
            // This is the non-player-character path: monsters, objects and user units that do not
            // have card index 0.
            if( pOther.pAnimatorController != null ) {
                // A reviving unit goes back to wait and has its die motion flagged, instead of
                // playing the death animation straight away.
                if( pOther.pUnitInfo.bRevivalIng ) {
                    pOther.SetAnimState( (int)CAnimatorController.e_State.wait, true );
                    pOther.pAnimatorController.SetDoDieMotion( true );
                } else {
                    pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.common_die );
                }

                // A jump-skill monster that dies is dropped to the nearest NavMesh point within
                // 100 units, searching all areas (-1). The result goes into shared static CDefine
                // fields.
                if( pOther.eUnitType != CUnit.e_UnitType.user && pOther.pMonsterInfo.GetHaveMonsterSkill( stMonsterSkill.e_Type.jump ) != null && UnityEngine.AI.NavMesh.SamplePosition( pOther.pMove.vPosition, out CDefine.pNavMeshHit, 100.0f, -1 ) == true ) {
                    CDefine.v3Temp = CDefine.pNavMeshHit.position;
                    Vector3 v3Temp = pOther.pVisual.pTransform.position;
                    // The drop happens only when the body is above the sampled point. Its second
                    // argument is 5% of the height gap, so a gap of 4 gives 0.2. It starts after
                    // 0.5 s.
                    if( v3Temp.y - CDefine.v3Temp.y > 0.0f ) {
                        CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                        pTriggerManager.CreateTrigger( new CTriggerMoveY( Time.time + 0.5f, ( pOther.pVisual.pTransform.position.y - CDefine.v3Temp.y ) * 0.05f, pOther.iIndex, CDefine.v3Temp ) );
                    }
                }
            }
            // User units key the death sound by character index, and all others by the card's
            // animation number.
            if( pOther.eUnitType == CUnit.e_UnitType.user ) {
                pSoundManager.PlayMotionSound( pOther.sCharacterInfo.iIndex, "사망" );
            } else {
                pSoundManager.PlayMotionSound( pOther.sCardInfo.iAniNo, "사망" );
            }
            
            //클릭 UI 삭제
            if( pOther.eUnitType != CUnit.e_UnitType.user ) {
                // Clickable cards have their touch UI removed so no UI stays on a dead unit.
                if( pOther.sCardInfo.bClick ) {
                    CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
                    pUIManager.pGamePlayUI.RemoveTouchUI( pOther.iIndex );
                }
            }

            // A card with a die effect plays that effect at its position and is removed at once.
            if( string.IsNullOrEmpty( pOther.sCardInfo.strDieEffect ) == false ) {
                CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
                pUIManager.AddDamageFX( pOther.sCardInfo.strDieEffect, pOther.pMove.vPosition );
                
                CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                pTriggerManager.CreateTrigger( new CTriggerRemoveUnit( Time.time, 0.0f, pOther.iIndex ) );
            } else {
                //오브젝트라면, 바로 제거
                float fTime = 3.0f;
                CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                // Without a die effect, objects are removed at once. Other units are removed after
                // 3 s, and their fade starts at 2 s and lasts 1 s.
                if (pOther.eUnitType == CUnit.e_UnitType.Object) {
                    pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time, 0.0f, pOther.iIndex));
                }
                else {
                    pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + fTime, 0.0f, pOther.iIndex));
                    pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time + (fTime - 1.0f), 1.0f, pOther.sVisualIndex, "_Color"));
                }
                // This renderer call is made in the no-die-effect case for objects and other units
                // alike.
                CVisualManager pVisualManager = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT ); pVisualManager.RendererEnable( pOther.sVisualIndex, false, true );
            }

            // Collision is turned off so the dead unit stops taking hits or blocking during its
            // delayed removal.
            pOther.EnableAllCollision( false );

            if( pAttack != null ) {
                // The map kill count needs an attacker. It counts monsters and body-hit objects,
                // but not stones, trees or pion boxes.
                if( pOther.sCardInfo.eType == stCardInfo.e_Type.monster || ( pOther.sCardInfo.eType == stCardInfo.e_Type.Object && pOther.sCardInfo.bBodyHit ) ) {
                    if( pOther.sCardInfo.iIndex != (int)CUnit.e_ObjectIndex.stone && pOther.sCardInfo.iIndex != (int)CUnit.e_ObjectIndex.tree && pOther.sCardInfo.iIndex != (int)CUnit.e_ObjectIndex.pion_box ) {
                        pMapManager.AddKillCount( pOther.sCardInfo.iIndex, 1 );
                    }
                }
            }

            if( m_bPreLoadDamageProcess == false && pAttack != null ) {
                // Drops need an attacker and no preload. Monsters need a non-zero btGoldPer; pion
                // boxes and boss boxes always qualify.
                if( ( pOther.sCardInfo.eType == stCardInfo.e_Type.monster && 0 < pOther.sCardInfo.btGoldPer ) || ( pOther.sCardInfo.eType == stCardInfo.e_Type.Object && pOther.sCardInfo.iIndex == (int)CUnit.e_ObjectIndex.pion_box ) || ( pOther.sCardInfo.eType == stCardInfo.e_Type.Object && pOther.sCardInfo.iIndex == (int)CUnit.e_ObjectIndex.boss_box ) ) {
                    CItemManager pItemManager = (CItemManager)Manager( CManager.EManagerID.MI_ITEM_MANAGER );
                    pItemManager.SetDropItem( pOther, pAttack, stDropItem.e_DropCondition.die );
                }
            }

            if( pAttack != null ) {
                CMissileManager pMissileManager = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
                // Missiles tied to the dead unit that have not finished their start delay, or that
                // follow it as a target, are removed.
                pMissileManager.RemoveMissileBeforeStartDelayAndFollowTarget( pOther );

            }

            if( pAttack != null ) {
                // The monster's die skill fires only when there was an attacker. DieAfterUseSkill
                // also ignores user units.
                DieAfterUseSkill( pOther );
            }
        }


        //마지막으로 타격한 유닛 기록
        if( pMapManager.sMapInfo.IsPVP() || pOther.sCardInfo.iIndex != 0 ) {
            // Outside PVP, card index 0 units are never recorded. The unit must have taken the
            // first attack and must not be a stone or a tree.
            if( bFirstAttack && pOther.sCardInfo.iIndex != (int)CUnit.e_ObjectIndex.stone && pOther.sCardInfo.iIndex != (int)CUnit.e_ObjectIndex.tree ) {
                m_pLastHitUnit = pOther;
            }
        }

        //죽도록 상태 변경
        pOther.pUnitInfo.bDied = true;
        // Every path that reaches this point leaves the unit dead at 0 HP, with its NavMesh agent
        // and mark skill off.
        pOther.pUnitInfo.fHP = 0.0f;
        pOther.NavMeshAgentEnable( false );
        pOther.MonsterMarkSkillEnable( false );

        if( m_bPreLoadDamageProcess == false && pOther.eUnitType != CUnit.e_UnitType.user ) {
            // Non-user deaths raise either the box kill counter or the monster kill counter, never
            // both.
            if( pOther.sCardInfo.iIndex == (int)CUnit.e_ObjectIndex.pion_box || pOther.sCardInfo.iIndex == (int)CUnit.e_ObjectIndex.boss_box ) {
                //킬박스
                CSingleton<CClient>.Instance.pUser.pUserInfo.iKillBoxCount += 1;

                // 구글 플레이 업적
                if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google) {
                    CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ACHIEVE_CONTROL );
                    // The achievement id is looked up by type, the character index as a byte, and
                    // the new count. An empty id means no achievement at this count.
                    string achieveKey = pAchieveControl.GetAchieveID( stAchieve.e_Type.box, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.iKillBoxCount );
                    if (!string.IsNullOrEmpty(achieveKey)) {
                        CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
                        CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = true;
						// A found achievement is reported as fully complete (100) and both alarm
						// flags are raised.
						CSingleton<CClient>.Instance.SocialReportProgress(achieveKey, 100.0f);
                    }
                }
            } else {
                //죽인몬스터수
                CSingleton<CClient>.Instance.pUser.pUserInfo.iKillMonsterCount += 1;
                
                // 구글 플레이 업적
                if( CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google) {
                    CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ACHIEVE_CONTROL );
                    string achieveKey = pAchieveControl.GetAchieveID( stAchieve.e_Type.monster, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.iKillMonsterCount );
                    if (!string.IsNullOrEmpty(achieveKey)) {
                        CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
                        CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = true;
						CSingleton<CClient>.Instance.SocialReportProgress(achieveKey, 100.0f);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fires the skill set's on-create skill. An iCreateUseSkill of 0 means the set has none.
    /// </summary>
    void CreateAfterUseSkill( CUnit pUnit )
    {
        if( pUnit == null ) {
            return;
        }

        CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
        stMonsterSkillSet skillSet = pCardControl.GetMonsterSkillSet( pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage );
        if( skillSet.iCreateUseSkill != 0 ) {
            pAIManager.CreateMonsterSkill( pUnit, skillSet.iCreateUseSkill, true );
        }
    }

	
    /// <summary>
    /// Runs a monster's on-hit skills. A skill-set index of 0 means no set was found, and nothing
    /// runs. iHitUseSkill fires on every hit; then each of the three hitted-skill slots is checked.
    /// </summary>
    public void HitAfterUseSkill( CUnit pUnit )
    {
        if( pUnit == null ) {
            return;
        }
        
        CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
        stMonsterSkillSet skillSet = pCardControl.GetMonsterSkillSet( pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage );
        if( skillSet.iIndex == 0 ) {
            return;
        }

        if( skillSet.iHitUseSkill != 0 ) {
            pAIManager.CreateMonsterSkill( pUnit, skillSet.iHitUseSkill, true );
        }

        if( skillSet.sHittedSkill != null ) {
            bool bSkillUsed = false;
            int iAttackUseSkill = 0;
            //몬스터가 맞은 회수 체크
            for( int i = 0; i < 3; ++i ) {
                if( skillSet.sHittedSkill[i].iAttackUseSkill != 0 ) {
                    // A slot fires when its non-zero threshold is reached. For example,
                    // iAttackCount 5 with a hit count of 5 fires the skill and resets the count to
                    // 0.
                    if( skillSet.sHittedSkill[i].iAttackCount != 0 && skillSet.sHittedSkill[i].iAttackCount <= pUnit.pMonsterInfo.arriHittedCount[i] ) {
                        pUnit.pMonsterInfo.arriHittedCount[i] = 0;
                        bSkillUsed = true;
                        iAttackUseSkill = skillSet.sHittedSkill[i].iAttackUseSkill;
                        pAIManager.CreateMonsterSkill( pUnit, skillSet.sHittedSkill[i].iAttackUseSkill, true );
                    }
                    //확률적 공격 자세
                    else if( pUnit.pMonsterInfo.arrbHitted[i] ) {
                        // Without a threshold trigger, a hitted flag gives a random chance. A
                        // value is drawn from random-table stream 14 + i, and the skill fires when
                        // it is below fAttackPercent.
                        float fPercent = CSingleton<CRandomTable>.Instance.GetRandom( 14 + i, 0, 101 );
                        if( fPercent < skillSet.sHittedSkill[i].fAttackPercent ) {
                            pAIManager.CreateMonsterSkill( pUnit, skillSet.sHittedSkill[i].iAttackUseSkill, true );
                        }
                    }
                }
            }

            //공격 사용한 것 회수 정리
            if( bSkillUsed ) {
                // After a threshold fire, every slot with the same skill id restarts its count, so
                // one skill is not set off again by a sibling slot. Only the last fired skill id
                // is kept for this check.
                for( int i = 0; i < 3; ++i ) {
                    if( skillSet.sHittedSkill[i].iAttackUseSkill == iAttackUseSkill ) {
                        pUnit.pMonsterInfo.arriHittedCount[i] = 0;
                    }
                }

            }
        }
    }


    /// <summary>
    /// Fires a monster's on-die skill from its current skill page. User units are skipped, and an
    /// iDieUseSkill of 0 means none.
    /// </summary>
    public void DieAfterUseSkill( CUnit pUnit )
    {
        if( pUnit == null ) {
            return;
        }

        if( pUnit.eUnitType == CUnit.e_UnitType.user ) {
            return;
        }

        CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
        stMonsterSkillSet skillSet = pCardControl.GetMonsterSkillSet( pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage );
        if( skillSet.iDieUseSkill != 0 ) {
            pAIManager.CreateMonsterSkill( pUnit, skillSet.iDieUseSkill, true, true, false );
        }
    }

    /// <summary>
    /// Decides whether a struck unit plays a hit reaction. A unit without an animator controller
    /// gets no sound, no state change and no gauge reset.
    /// </summary>
    void HitMotionProcess( CUnit pAttack, CUnit pOther, CCollisionProcess.e_CollisionPart COLLISION_PART, float DAMAGE_PERCENT, int iSkillIndex, float fAimPercent, e_CriticalType eCriticalType )
    {
        if( pOther.pAnimatorController != null ) {
            bool bHit = true;

            //슈퍼아머류 확인
            if( pOther.eUnitType != CUnit.e_UnitType.user ) {
                // Each armor check can only clear bHit. Plain superArmor always blocks, and the
                // weak-point variant blocks unless the hit landed on WEAK_POINT.
                if( pOther.pMonsterInfo.GetHaveMonsterSkill( stMonsterSkill.e_Type.superArmor ) != null ) {
                    bHit = false;
                }
                if( pOther.pMonsterInfo.GetHaveMonsterSkill( stMonsterSkill.e_Type.superArmorWeekPoint ) != null && COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAK_POINT ) {
                    bHit = false;
                }
                // pAttack is dereferenced here, so it must be non-null for non-user victims. The
                // range armor only blocks crow and freyja attackers.
                if (pAttack.eUnitType == CUnit.e_UnitType.user) {
                    if (pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow || pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja) {
                        if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmorRange) != null) {
                            bHit = false;
                        }
                    }
                }
                if( pOther.pMonsterInfo.GetHaveMonsterSkill( stMonsterSkill.e_Type.metamorphosis ) != null ) {
                    bHit = false;
                }

                // Monsters play the hit sound only when no armor blocked the reaction.
                if (bHit) {
                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.PlayMotionSound(pOther.sCardInfo.iAniNo, "피격");
                }
            } else {
                // A player character always plays the hit sound but starts with bHit false.
                // Nothing below sets it back to true, so player units skip the animation, missile
                // and bHitted steps.
                bHit = false;
                CSoundManager pSoundManager = (CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );
                pSoundManager.PlayMotionSound( pOther.sCharacterInfo.iIndex, "피격" );


                //스킬 액션중일때 타격 액션 취소
                    if( CAnimatorController.SkillMotion( pOther.pAnimatorController.GetAnimState() ) ) {
                        bHit = false;
                    }

                if( pOther.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee && 0 < pOther.pPlayerInfo.lstPlayerSkill.Count ) {
                    bHit = false;
                }

                if( pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob ) {
                    CPlayerSkill pHaveSkill = pOther.pPlayerInfo.GetHavePlayerSkill( stSkillInfo.e_Type.jcob7_Attribute );
                    if( pHaveSkill != null ) {
                        bHit = false;
                    }
                }

            }

            if( bHit ) {
                CAnimatorController.e_State eState = pOther.pAnimatorController.GetAnimState();
                // Starting, ending and jumping falls ignore hits. Mid-fall and fall-hit both go to
                // fall_hit, bounce_108 becomes bounce_105, and any other state plays common_hit.
                switch( eState ) {
                    case CAnimatorController.e_State.mon_fall_start: bHit = false; break;
                    case CAnimatorController.e_State.mon_fall_mid: pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.mon_fall_hit ); break;
                    case CAnimatorController.e_State.mon_fall_end: bHit = false; break;
                    case CAnimatorController.e_State.mon_fall_hit: pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.mon_fall_hit ); break;
                    case CAnimatorController.e_State.mon_jump_start: bHit = false; break;
                    case CAnimatorController.e_State.mon_jump_mid: bHit = false; break;
                    case CAnimatorController.e_State.mon_jump_end: bHit = false; break;
                    case CAnimatorController.e_State.mon_bounce_108: pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.mon_bounce_105 ); break;
                    default: pOther.pAnimatorController.SetAnimState( CAnimatorController.e_State.common_hit ); break;
                }
            }

            if( bHit ) {
                CMissileManager pMissileManager = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
                // Mage user units keep their pending missiles. Any other unit loses missiles that
                // have not passed their start delay.
                if( pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage ) {
                } else {
                    pMissileManager.RemoveMissileBeforeStartDelay( pOther );
                }

                pOther.pUnitInfo.bHitted = true;
            }


            //공격 맞을 시 타격할 때 해당 스킬 게이지 초기화.
            if( pOther.eUnitType == CUnit.e_UnitType.user && pOther.pPlayerInfo.btUseSkillSlot != 255 ) {
                // A slot value of 255 means no skill is being cast. Otherwise the skill in that
                // slot takes its shoot-fail path, so the hit resets its gauge.
                CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(pOther.pPlayerInfo.btUseSkillSlot);
                if (pPlayerSkill != null) {
                    pPlayerSkill.ShootFailProcess();
                }
            }

        }
    }

    /// <summary>
    /// pUnit is the struck unit. The attacker and the skill come from iAttackedUnitIndex and
    /// iAttackedSkillIndex stored on it. A missing unit or attacker does nothing.
    /// </summary>
    public void HitAfterAttackedSkillAction( CUnit pUnit, Vector3 v3Point, float SLOW_PERCENT = 0.0f )
    {
        if( pUnit == null ) {
            return;
        }
        
        CUnit pTarget = GetUnit( pUnit.pUnitInfo.iAttackedUnitIndex );
        if( pTarget == null ) {
            return;
        }

        CUnit.e_UnitType eTarget = pTarget.eUnitType;

        if( eTarget == CUnit.e_UnitType.user ) {
            CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SKILL_CONTROL );
            // A skill index of 0 means a basic attack, which goes to the slow branch below.
            stSkillInfo sInfo = pSkillControl.GetSkillInfo( pUnit.pUnitInfo.iAttackedSkillIndex );
            if( sInfo.iIndex != 0 ) {
                CPlayerSkill pHaveSkill = pTarget.pPlayerInfo.GetHavePlayerSkill( sInfo.iIndex );
                if( pHaveSkill != null ) {
                    // The attacker's skill instance is given the struck unit before its after-hit
                    // processing runs.
                    pHaveSkill.SetOtherUnit( pUnit );
                    pHaveSkill.HitAfterProcess( v3Point, SLOW_PERCENT );
                }

                stSkillLevel sLevel = pTarget.pCharacter.GetSkillLevel( sInfo.iIndex );
                // Options that always invoke run through a trigger that starts now, carrying the
                // attacker, the victim, the hit point and the skill data.
                if( sLevel.eOptionInvoke == stSkillLevel.e_OptionInvoke.always ) {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                    pTriggerManager.CreateTrigger( new CTriggerSkillAfterProcess( Time.time, 0.0f, pTarget.iIndex, pUnit.iIndex, v3Point, sInfo, sLevel ) );
                }
            } else {
			    // A basic attack applies slow_blue for 2 s only when SLOW_PERCENT is non-zero,
			    // with the fraction scaled to a percentage (0.3 becomes 30).
			    if (SLOW_PERCENT != 0.0f) {
                    //기본 공격인 경우의 슬로우 발동
                    SkillHitAfterOption( pUnit, pTarget.iIndex, stMonsterSkill.e_Option.slow_blue, 2.0f, v3Point, SLOW_PERCENT * 100.0f, 0, 0.0f );
                }
            }
        } else {
            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
            // A monster attacker uses its monster skill table. An index of 0 means no skill, and
            // nothing happens.
            stMonsterSkill sInfo = pCardControl.GetMonsterSkill( pUnit.pUnitInfo.iAttackedSkillIndex );
            if( sInfo.iIndex == 0 ) {
                return;
            }

            if( sInfo.eOption != stMonsterSkill.e_Option.none ) {
                float fOptionTime = sInfo.fOptionTime;
                if( pUnit.eUnitType == CUnit.e_UnitType.user ) {
                    // User victims get a shorter option time. For example, fOptionTime 4 with
                    // fStateTimeReduce 0.25 gives 4 - 1 = 3.
                    fOptionTime = sInfo.fOptionTime - sInfo.fOptionTime * pUnit.pPlayerInfo.fStateTimeReduce;
                }
                SkillHitAfterOption( pUnit, pTarget.iIndex, sInfo.eOption, fOptionTime, v3Point, sInfo.fOptionValue, sInfo.iIndex, SLOW_PERCENT );
            }
        }

    }

}
