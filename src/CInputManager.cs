/*
 * Each frame, turns player input and automatic control into movement and actions for the player's
 * units. Update calls UpdateEventState, which branches on the shared CState event state. While
 * playing, it first merges the on-screen joystick, gamepad buttons and analog axes into one move
 * vector and ramps the user unit's speed and direction toward it. It then runs AutoInput, which
 * calls AutoCharacter once per listed unit, and AutoInputFriend for the play-type friend. Both
 * choose a target from recent records, then fire a skill, attack, sidestep, chase or roam.
 * FollowTarget is the one place that turns a world point into a direction and speed on a unit's
 * pMove, and it keeps per-unit state there between calls.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
/**
    @class	CInputManager
    @brief	입력 매니져.
    @param	    
*/
////////////////////////////////////////////////////////////////////////////////
public class CInputManager : CManager
{
    //==============================================================================
    //	Constructor/Destructor
    //=============================================================================

    public CInputManager( EManagerID eManagerID, float fUpdateTime ) : base( eManagerID, fUpdateTime )
    {

    }

    public override void OnDestroy()
    {

    }

    //------------------------------------------------------------------------------
    /**
        @brief	Init.
        @param	
    */
    //------------------------------------------------------------------------------    
    public override void Init()
    {
    }


    /// <summary>
    /// Coroutine that yields once, so the completion report comes on a later frame than the one
    /// that started it. It then tells the manager registered as MI_GAME_MAIN that this manager has
    /// finished loading.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        yield return null;
        // The cast assumes the MI_GAME_MAIN manager is a CGameMain; any other type throws
        // InvalidCastException here, and the completion report is never sent.
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    //------------------------------------------------------------------------------
    /**
        @brief	매프레임 체크
        @param	
    */
    //------------------------------------------------------------------------------
    public override void Update()
    {
        // All per-frame work goes through UpdateEventState; this override adds nothing else.
        UpdateEventState();
    }

    //------------------------------------------------------------------------------
    /**
        @brief	상태별 행동 체크.
        @param	
    */
    //------------------------------------------------------------------------------
    private void UpdateEventState()
    {
        // Both managers are looked up again on every frame. The unit manager supplies the user
        // unit whose pMove receives the merged input, and the UI manager supplies the play UI
        // whose handlers the gamepad buttons call.
        CUnitManager pMonsterMng = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIMng = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        // Only PLAYING does real work. RESULT stops all user units every frame, END_GAME returns,
        // and INIT and INTRO fall through and do nothing.
        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_INIT)
        {
        }
        else if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_INTRO)
        {
        }
        else if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING)
        {
            // Until the UI manager's fight start time is reached, the method returns early. In
            // that time neither manual input nor auto control runs, and the unit keeps whatever
            // speed and direction it had.
            if(Time.time< pUIMng.fFightUIStartTime)
                return;
            
            // The move flag starts true when the move joystick reports at least one tap. It is
            // also forced true by any non-zero stick position, so a stick that is held still at
            // its centre still counts as moving.
            m_bMoveClick = (pUIMng.pGamePlayUI.GetUIJoystickTabCount("Joystick_move") >= 1);
            m_v2InputMove = pUIMng.pGamePlayUI.GetUIJoystickPosition("Joystick_move");
            if(m_v2InputMove!= Vector2.zero)
            {
                m_bMoveClick = true;
            }

            // Gamepad buttons call the same handlers as the on-screen buttons. Button 0 press and
            // release drive attack 0, button 5 drives attack 1, and buttons 2, 3 and 1 press the
            // skills on btt_skill_set0, set1 and set2. GetKeyDown and GetKeyUp are true only on
            // the frame of the change, so a held button fires once.
            if (Input.GetKeyDown("joystick button 0"))
            {
                pUIMng.pGamePlayUI.EH_btn_OnPress_Attack0();
            }
            if (Input.GetKeyUp("joystick button 0"))
            {
                pUIMng.pGamePlayUI.EH_btn_OnRelease_Attack0();
            }
            if (Input.GetKeyDown("joystick button 5"))
            {
                pUIMng.pGamePlayUI.EH_btn_OnPressAttack1();
            }
            if (Input.GetKeyDown("joystick button 2"))
            {
                // The skill handler is given the GameObject of the named skill button, which is
                // looked up by name on each press.
                pUIMng.pGamePlayUI.EH_btn_OnPressSkill(pUIMng.pGamePlayUI.GetUI("btt_skill_set0").gameObject);
            }
            if (Input.GetKeyDown("joystick button 3"))
            {
                pUIMng.pGamePlayUI.EH_btn_OnPressSkill(pUIMng.pGamePlayUI.GetUI("btt_skill_set1").gameObject);
            }
            if (Input.GetKeyDown("joystick button 1"))
            {
                pUIMng.pGamePlayUI.EH_btn_OnPressSkill(pUIMng.pGamePlayUI.GetUI("btt_skill_set2").gameObject);
            }
            
            // The move vector comes from the first source that gives input. The on-screen joystick
            // is checked first, then the gamepad X and Y axes, then the 5th and 6th axes. A later
            // source is read only while every earlier one gave nothing.
            if (!m_bMoveClick)
            {
                // Each axis is floored to one decimal. For example, 0.37 becomes 0.3 and -0.37
                // becomes -0.4. A positive reading below 0.1 becomes 0, but any negative reading
                // floors to at most -0.1, so small negative drift still sets the move flag.
                m_v2InputMove.x = (Mathf.Floor(Input.GetAxis("X axis") * 10) / 10);
                m_v2InputMove.y = (Mathf.Floor(Input.GetAxis("Y axis") * 10) / 10);
                if (m_v2InputMove != Vector2.zero)
                {
                    m_bMoveClick = true;
                }
            }

            if (!m_bMoveClick)
            {
                // The 5th and 6th axes are floored to one decimal in the same way and then
                // negated. An axis reading of 0.5 therefore becomes a move of -0.5, which is the
                // opposite sign to the X and Y axes.
                m_v2InputMove.x = (Mathf.Floor(Input.GetAxis("5th axis") * 10) / 10) * (-1);
                m_v2InputMove.y = (Mathf.Floor(Input.GetAxis("6th axis") * 10) / 10) * (-1);
                if (m_v2InputMove != Vector2.zero)
                {
                    m_bMoveClick = true;
                }
            }
            // The unit's UI position is overwritten only when some input source was active. With
            // no input, the value written on an earlier frame stays in place.
            if (m_bMoveClick)
            {
                pMonsterMng.GetUserUnit().pMove.v2UIPosition = m_v2InputMove;
            }

            // Stores 360 minus CDefine.CalDegree of the input vector (with y negated) in a shared
            // CDefine field. Nothing else in this method reads that field.
            CDefine.fTemp3 = 360f - CDefine.CalDegree(0f, 0f, (-1f) * m_v2InputMove.y, m_v2InputMove.x);
            // The control mode decides how the input becomes speed and direction. Both modes move
            // values by 0.2 per frame instead of jumping. With input held, speed goes from 0 to 1
            // in five frames; without input, it falls back to 0 in five frames.
            switch (CSingleton<CInput>.Instance.eMoveControl)
            {
                // Normal mode looks only at horizontal input. A frame with |x| of 0.1 or less
                // counts as no input and decelerates, even when the move flag is set by vertical
                // input alone.
                case CInput.e_MoveControl.normal:
                    if (m_bMoveClick && m_v2InputMove.x < -0.1f)
                    {
                        pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                        if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                        }
                        // During an attack (AttackReady, AttackIdle or AttackShoot), direction x
                        // eases by 0.2 per frame and is clamped at -1. Otherwise it snaps straight
                        // to -1, so turning is instant except in the middle of an attack.
                        if (pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackReady ||
                            pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackIdle ||
                            pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackShoot)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x - 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.x < -1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.x = -1f;
                            }
                        }
                        else 
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = -1f;
                        }
                    }
                    else if (m_bMoveClick && 0.1f < m_v2InputMove.x)
                    {
                        pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                        if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                        }
                        // This mirrors the left branch: during an attack, direction x eases up by
                        // 0.2 and is clamped at 1; otherwise it snaps to 1.
                        if (pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackReady ||
                            pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackIdle ||
                            pMonsterMng.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackShoot)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.x > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.x = 1f;
                            }
                        }
                        else
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = 1f;
                        }
                    }
                    else
                    {
                        // Without horizontal input, speed falls by 0.2 per frame to a floor of 0,
                        // and direction x steps 0.2 toward zero from either side.
                        pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed - 0.2f;
                        if (pMonsterMng.GetUserUnit().pMove.fSpeed < 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = 0f;
                        }

                        if (pMonsterMng.GetUserUnit().pMove.v2Direction.x > 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x - 0.2f;
                        }
                        else if (pMonsterMng.GetUserUnit().pMove.v2Direction.x < 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x + 0.2f;
                        }
                        // The ±0.25 band snaps small leftovers to exactly 0. For example, 0.3
                        // steps to 0.1 and is then zeroed, so values that are not multiples of 0.2
                        // still come to rest at 0.
                        if (-0.25f < pMonsterMng.GetUserUnit().pMove.v2Direction.x && pMonsterMng.GetUserUnit().pMove.v2Direction.x < 0.25f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = 0f;
                        }
                    }
                    break;
                // Drag mode handles both axes, but only one per frame, tested in the order left,
                // right, down, up. A diagonal input with |x| above 0.1 changes only direction x.
                // Direction always eases by 0.2, whatever the animation state.
                case CInput.e_MoveControl.drag:
                    if (m_bMoveClick)
                    {
                        // If the move flag is set but both components are within ±0.1, none of the
                        // four branches runs, and speed and direction keep last frame's values.
                        if (m_v2InputMove.x < -0.1f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                            }
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x - 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.x < -1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.x = -1f;
                            }
                        }
                        else if (0.1f < m_v2InputMove.x)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                            }
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.x > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.x = 1f;
                            }
                        }
                        else if (m_v2InputMove.y < -0.1f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                            }
                            pMonsterMng.GetUserUnit().pMove.v2Direction.y = pMonsterMng.GetUserUnit().pMove.v2Direction.y - 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.y < -1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.y = -1f;
                            }
                        }
                        else if (0.1f < m_v2InputMove.y)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.fSpeed > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.fSpeed = 1f;
                            }
                            pMonsterMng.GetUserUnit().pMove.v2Direction.y = pMonsterMng.GetUserUnit().pMove.v2Direction.y + 0.2f;
                            if (pMonsterMng.GetUserUnit().pMove.v2Direction.y > 1f)
                            {
                                pMonsterMng.GetUserUnit().pMove.v2Direction.y = 1f;
                            }
                        }
                    }
                    else
                    {
                        // With no input at all, speed and both direction components decay by 0.2
                        // per frame. Each component is snapped to 0 inside ±0.25, the same rule as
                        // in normal mode.
                        pMonsterMng.GetUserUnit().pMove.fSpeed = pMonsterMng.GetUserUnit().pMove.fSpeed - 0.2f;
                        if (pMonsterMng.GetUserUnit().pMove.fSpeed < 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.fSpeed = 0f;
                        }

                        if (pMonsterMng.GetUserUnit().pMove.v2Direction.x > 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x - 0.2f;
                        }
                        else if (pMonsterMng.GetUserUnit().pMove.v2Direction.x < 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = pMonsterMng.GetUserUnit().pMove.v2Direction.x + 0.2f;
                        }
                        if (-0.25f < pMonsterMng.GetUserUnit().pMove.v2Direction.x && pMonsterMng.GetUserUnit().pMove.v2Direction.x < 0.25f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.x = 0f;
                        }

                        if (pMonsterMng.GetUserUnit().pMove.v2Direction.y > 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.y = pMonsterMng.GetUserUnit().pMove.v2Direction.y - 0.2f;
                        }
                        else if (pMonsterMng.GetUserUnit().pMove.v2Direction.y < 0f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.y = pMonsterMng.GetUserUnit().pMove.v2Direction.y + 0.2f;
                        }
                        if (-0.25f < pMonsterMng.GetUserUnit().pMove.v2Direction.y && pMonsterMng.GetUserUnit().pMove.v2Direction.y < 0.25f)
                        {
                            pMonsterMng.GetUserUnit().pMove.v2Direction.y = 0f;
                        }
                    }
                    break;
                default:
                    break;
            }



            // This runs after the ramping above and so overrides it. In drag mode, speed,
            // direction and UI position are zeroed for the frame while the next animation is
            // AttackReady, while a held freyja2_VengeanceOfGod skill still has missiles, or while
            // combo 1 is reserved.
            if (CSingleton<CInput>.Instance.eMoveControl == CInput.e_MoveControl.drag)
            {
                bool bVengeanceReady = false;
                CPlayerSkill pPlayerSkill = pMonsterMng.GetUserUnit().pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.freyja2_VengeanceOfGod);
                if (pPlayerSkill != null)
                {
                    CPlayerSkill_Freyja2_VengeanceOfGod pVengeanceSkill = (CPlayerSkill_Freyja2_VengeanceOfGod)pPlayerSkill;
                    // Any missile count above zero marks the skill as ready. With zero missiles
                    // left, the skill alone no longer blocks movement.
                    if (pVengeanceSkill != null && 0 < pVengeanceSkill.GetMissileCount())
                    {
                        bVengeanceReady = true;
                    }
                }

                bool bCrowReload = false;
                if (pMonsterMng.GetUserUnit().GetNextAnimState() == CAnimatorController.e_State.AttackReady)
                {
                    bCrowReload = true;
                }
                if (bCrowReload || bVengeanceReady || pMonsterMng.GetUserUnit().pPlayerInfo.bReserveCombo1)
                {
                    pMonsterMng.GetUserUnit().pMove.fSpeed = 0f;                  
                    pMonsterMng.GetUserUnit().pMove.v2Direction = Vector2.zero;                    
                    pMonsterMng.GetUserUnit().pMove.v2UIPosition = Vector2.zero;                   
                }
            }

            // When RESULT is queued as the next state, user units are stopped and both auto
            // routines are skipped. No automatic attack or move starts during that change.
            if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            {
                pMonsterMng.StopAllUserUnit();
            }
            else
            {
                AutoInput();
                AutoInputFriend();
            }
        }
        else if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_RESULT)
        {
            pMonsterMng.StopAllUserUnit();
        }
        else if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_END_GAME)
        {
            if (m_bEndGameRecord)
            {
                
            }
            if (pUIMng.pGamePlayUI.GetActiveUI("Game_end_board_set"))
            {
                
            }
            return;
        }
    }

    /// <summary>
    /// Skipped entirely once the game mode has ended or been won, or while a boss appearance is the
    /// current or the queued state. Otherwise every unit in the unit manager's list goes through
    /// AutoCharacter, which filters units itself.
    /// </summary>
    private void AutoInput()
    {
        if (CSingleton<CClient>.Instance.pGameMode.bEnd || CSingleton<CClient>.Instance.pGameMode.bWin)
        {
            return;
        }

        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
        {
            return;
        }        
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
        {
            return;
        }        

        CUnitManager pUnitMng = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUserUnit = pUnitMng.GetUserUnit();
        CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        CUnit pUnit = null;
        for (int i = 0; i < pUnitMng.lstUnit.Count; i++)
        {
            pUnit = pUnitMng.lstUnit[i];
            
            AutoCharacter( pUnit);
        }
    }

    /// <summary>
    /// Chooses one action for one automatic unit per frame. The order is: pick a remembered target,
    /// drop it if it cannot be attacked or is protected, fall back to a nearest-enemy search, then
    /// use a skill, attack, sidestep or chase. With no target, the unit heads to the map's next
    /// place or roams.
    /// </summary>
    private void AutoCharacter(CUnit pUnit)
    {
        // The option control is read only for its auto-skill check, which applies to button and
        // fury skills below.
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        if (pUnit == null)
        {
            return;
        }
        // Only units of type user are controlled here. Units whose owner's friend type is list or
        // illusion are also excluded.
        if (pUnit.eUnitType != CUnit.e_UnitType.user)
        {
            return;
        }
        if (pUnit.pUnitInfo == null)
        {
            return;
        }
        if (pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        if (pUnit.pUser.eFriendType == CUser.e_FriendType.list || pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
        {
            return;
        }
        // A unit is left alone for half a second after it spawns. For example, a unit spawned at
        // t=10.0 is first controlled at t=10.5.
        if (Time.time < (pUnit.fSpawnTime + 0.5f))
        {
            return;
        }

        CUnitManager pUnitMng = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIMng = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CUnit pUserUnit = pUnitMng.GetUserUnit();
        CUnit pAttackedUnit = null;
        CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        // Outside PvP, a unit with card index 0 first uses the user unit's records, in order: the
        // target it chose, the unit it last attacked, and the unit that last attacked it. Each
        // record is used only if it is less than 5 seconds old, and each later one only if the
        // earlier gave no living unit.
        if (pMap.sMapInfo.IsPVP() == false && pUnit.sCardInfo.iIndex == 0 && pUserUnit != null)
        {
            if (Time.time < pUserUnit.pUnitInfo.fTargetUnitTime + 5f)
            {
                pAttackedUnit = pUnitMng.GetUnit(pUserUnit.pUnitInfo.iTargetUnitIndex, false);
            }
            if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
            {           
                if (Time.time < pUserUnit.pUnitInfo.fAttackUnitTime + 5f)
                {
                    pAttackedUnit = pUnitMng.GetUnit(pUserUnit.pUnitInfo.iAttackUnitIndex, false);
                }
                if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
                {
                    if (Time.time < pUserUnit.pUnitInfo.fAttackedUnitTime + 5f)
                    {
                        pAttackedUnit = pUnitMng.GetUnit(pUserUnit.pUnitInfo.iAttackedUnitIndex, false);
                    }
                }
            }
        }

        // If that gave nothing alive, the same three-step lookup runs on this unit's own records
        // with the same 5-second window. For example, an attack recorded at t=20 stays usable
        // until t=25.
        if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
        {          

            if (Time.time < pUnit.pUnitInfo.fTargetUnitTime + 5f)
            {
                pAttackedUnit = pUnitMng.GetUnit(pUnit.pUnitInfo.iTargetUnitIndex, false);
            }
            if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
            {              
                if (Time.time < pUnit.pUnitInfo.fAttackUnitTime + 5f)
                {
                    pAttackedUnit = pUnitMng.GetUnit(pUnit.pUnitInfo.iAttackUnitIndex, false);
                }
                if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
                {                
                    if (Time.time < pUnit.pUnitInfo.fAttackedUnitTime + 5f)
                    {
                        pAttackedUnit = pUnitMng.GetUnit(pUnit.pUnitInfo.iAttackedUnitIndex, false);
                    }
                }
            }
        }

        //--------------------------------------------------
        // 공격 가능 타임 체크.
        //--------------------------------------------------
        if (pUnitMng.AttackAble(pUnit, pAttackedUnit, true, true) == false)
        {
            // Both flags are passed as true to AttackAble. A rejected target is cleared here, and
            // the nearest-enemy search below then gets a chance to replace it.
            pAttackedUnit = null;
        }        

        //--------------------------------------------------
        // 폭발물.
        //--------------------------------------------------
        if(pAttackedUnit != null && pAttackedUnit.eUnitType == CUnit.e_UnitType.monster)
        {
            // A monster target is dropped while its self-destruct countdown is on, or while it
            // holds the unbeatableOn, autoTargetFalse or nonetargetOn monster skill. Each test
            // clears the target, so stopping at the first match is enough.
            if (pAttackedUnit.pMonsterInfo.bSelfDestructCount == true)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.autoTargetFalse) != null)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null)
            {
                pAttackedUnit = null;
            }
        }


        {
            {
                if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
                {
                    // Falls back to SearchToNearestEnemyAutoMonster. If that also returns null,
                    // the unit takes the no-target branch further down and heads for the map's
                    // next place or roams.
                    pAttackedUnit = pUnitMng.SearchToNearestEnemyAutoMonster(pUnit);
                }
            }
        }

        // Only used in PvP. This client's team power is taken from the tournament buffer team on
        // tournament maps and from the PvP buffer team otherwise. It is compared with the rank
        // entry found by the game mode's l3v3UserSeq. The flag is true only when that entry exists
        // and our power is strictly lower.
        bool bHighPowerFLag = false;
        if (pMap.sMapInfo.IsPVP() == true)
        {
            int power = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.pvpBuffer);
            if(pMap.sMapInfo.IsTournamentPvP() == true)
            {
                power = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.tournamentBuffer);
            }

            cPvpRank pvpRank = CSingletonMono<PvpRankManager>.Instance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
            if (pvpRank != null)
            {
                bHighPowerFLag = power < pvpRank.iPower ? true : false;
            }
        }

        // The 0.1 value is the stop radius used when chasing a target. fFindDistance is the unit's
        // auto range: inside it, the unit attacks or sidesteps instead of chasing.
        float fWalkDistance = 0.1f;
        float fFindDistance = pUnit.pPlayerInfo.fAutoRange;
        if (pAttackedUnit != null)
        {
            // The chosen target is recorded with the current time, which keeps it valid for the
            // 5-second lookups on the following frames.
            pUnit.pUnitInfo.iTargetUnitIndex = pAttackedUnit.iIndex;
            pUnit.pUnitInfo.fTargetUnitTime = Time.time;

            float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pAttackedUnit.pMove.vPosition);

            // Large targets are treated as closer. When the nav agent radius is above 0.5, half of
            // it is subtracted; a radius of 2 at distance 5 gives an effective distance of 4.
            if (pAttackedUnit.GetNavMeshAgentRadius() > 0.5f)
            {
                fDistance = fDistance - (pAttackedUnit.GetNavMeshAgentRadius() * 0.5f);
            }

            // Skills are considered only when GetHaveNoneBuffPlayerSkill returns null. When it
            // returns a skill, the loop is skipped and the unit goes straight to attacking or
            // moving.
            CPlayerSkill pPlayerSkill = pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill();
            if (pPlayerSkill == null)
            {
                for (byte i = 0; i < pUnit.pPlayerInfo.lstEquipSkill.Count; i++)
                {
                    CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.lstEquipSkill[i];
                    if (pEquipSkill != null)
                    {
                        // An equipped skill is a candidate only when its slot can be activated and
                        // the unit does not already hold an active skill in that slot.
                        if (pUnit.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot) == true
                            && pUnit.pPlayerInfo.GetHavePlayerSkill(pEquipSkill.btSlot) == null)
                        {
                            //--------------------------------------------------
                            // 게이지 없으면 패스.
                            //--------------------------------------------------
                            bool bSkillUse = false;

                            // True for any unit with a card index other than 0, and for any unit
                            // owned by a different user than this client. The shorter gauge rule
                            // in the condition below applies to these units.
                            bool bAutoShortRhythm = pUnit.sCardInfo.iIndex != 0 || pUnit.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq? true: false;
                            if (pUnit.sCharacterInfo.iButtonSkill == pEquipSkill.sSkillInfo.iIndex || pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                            {
                                // A button or fury skill fires when its gauge is over the maximum
                                // and the auto skill box is on, when it is reserved (pressed by hand),
                                // when an early-firing unit has a gauge of at least 3, or when an
                                // early-firing unit is on the weaker side in PvP. All other ready
                                // skills fire right away.
                                if ((pOptionControl.bCheckAutoSkill && pEquipSkill.fMaxRhythm < pEquipSkill.fRhythm) || pEquipSkill.bReserve == true || 
                                    (bAutoShortRhythm == true && 3f <= pEquipSkill.fRhythm) || (bAutoShortRhythm == true && bHighPowerFLag == true))
                                {
                                    bSkillUse = true;
                                }
                            }
                            else
                            {
                                bSkillUse = true;
                            }
                            // Heal skills are held back until some member of team 0 of this
                            // client's user is below full HP; one damaged member is enough. Team
                            // members whose unit cannot be found are skipped.
                            if(pEquipSkill.sSkillInfo.eType == stSkillInfo.e_Type.freyja7_Heal || pEquipSkill.sSkillInfo.eType == stSkillInfo.e_Type.dami7_Heal)
                            {                                
                                bool bHpIs = false;
                                cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
                                foreach (byte btTeamPos in pTeamInfo.dicTeamCharacter.Keys)
                                {
                                    CUnit pFriendUnit = pUnitMng.GetUnit(pTeamInfo.GetUnitIndex(btTeamPos), false);
                                    if (pFriendUnit == null)
                                    {
                                        continue;
                                    }

                                    if (pFriendUnit.pUnitInfo.fHP < pFriendUnit.pUnitInfo.fMaxHP)
                                    {
                                        bHpIs = true;
                                        break;
                                    }
                                }

                                if(bHpIs == false)
                                {
                                    bSkillUse = false;
                                }
                            }


                            // The first usable skill decides the whole frame, and the method
                            // returns either way. If the target is beyond that skill's search
                            // distance, the unit walks toward it and the skill waits. Otherwise
                            // the unit stops and presses the skill through the UI for its own
                            // index.
                            if (bSkillUse == true)
                            {
                                float skillSearchDis = pEquipSkill.sSkillLevel.fSearchDistance;

                                if (fDistance > skillSearchDis)
                                {
                                    FollowTarget(pUnit, pAttackedUnit.pMove.vPosition, fWalkDistance, false, false);
                                }
                                else
                                {
                                    {
                                        // Clearing the follow time and passing Vector3.zero stops
                                        // the unit at once, because FollowTarget treats a zero
                                        // target as a stop and does not finish the 0.5-second
                                        // follow window.
                                        pUnit.pMove.fFollowTime = 0f;
                                        FollowTarget(pUnit, Vector3.zero, fWalkDistance, false, false);
                                    }
                                    pUIMng.pGamePlayUI.OnPressSkill(null, pEquipSkill.btSlot, pUnit.iIndex);
                                }
                                return;
                            }
                        }                        
                    }
                }

                // DashStart(true) is called every time this line runs, before the distance test.
                // If it returns true, the distance is not checked. If it returns false, the unit
                // attacks or sidesteps only when the target is inside auto range; otherwise it
                // chases.
                if (pUnit.DashStart( true ) == true || fDistance < fFindDistance)
                {
                    {
                        pUnit.pMove.fFollowTime = 0f;
                    }
                    bool bMovedEtc = false;
                    // For these characters, when the charge count is 0, the unit sidesteps instead
                    // of attacking. Once per second it picks a point 6 units away at ±90° from the
                    // direction to the target and walks there.
                    if(pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari || 
                        pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sera || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
                    {
                        if (pUnit.pPlayerInfo.btChargeCount == 0)
                        {                            
                            if (pUnit.pMove.fRandomMoveTime < Time.time)
                            {                                
                                pUnit.pMove.fRandomMoveTime = Time.time + 1f;
                                float randomAngle = (UnityEngine.Random.Range(0, 2) == 0) ? -90f : 90f;
                                // The point is set at angle (360 − CalDegree(self, target) ± 90)°,
                                // with x offset −6·cos and z offset 6·sin of that angle in
                                // radians. The y value kept is whatever the random point already
                                // held.
                                float fMoveTargetAngle = 360f - CDefine.CalDegree(pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z, pAttackedUnit.pMove.vPosition.x, pAttackedUnit.pMove.vPosition.z) + randomAngle;
                                float fAngle = fMoveTargetAngle * Mathf.Deg2Rad;
                                pUnit.pMove.v3RandomTargetPosition.x = (-1 * 6 * Mathf.Cos(fAngle)) + pUnit.pMove.vPosition.x;
                                pUnit.pMove.v3RandomTargetPosition.z = (1 * 6 * Mathf.Sin(fAngle)) + pUnit.pMove.vPosition.z;
                                // SamplePosition writes into a shared CDefine field. When no nav
                                // mesh point is found within 100 units, the unsnapped point is
                                // kept.
                                if( UnityEngine.AI.NavMesh.SamplePosition(pUnit.pMove.v3RandomTargetPosition, out CDefine.pNavMeshHit, 100f, UnityEngine.AI.NavMesh.AllAreas) == true)
                                { 
                                    pUnit.pMove.v3RandomTargetPosition = CDefine.pNavMeshHit.position;
                                }
                            }
                            bMovedEtc = true;
                            // FollowTarget returns zero when it stopped the unit: on arrival, on a
                            // turn hold, or on a zero target. The unit then falls through to the
                            // checks below in the same frame.
                            bMovedEtc = FollowTarget(pUnit, pUnit.pMove.v3RandomTargetPosition, fWalkDistance, true, false) != Vector2.zero;
                           
                        }
                    }
                    if(bMovedEtc == false)
                    {
                        // A wider set of characters also steps away whenever they are closer than
                        // 1.5 units to the target. This applies even when the sidestep above did
                        // not run.
                        if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.merak ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.gang ||
                           pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.dami || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sera || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.candy)
                        {
                            if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pAttackedUnit.pMove.vPosition) < 1.5f)
                            {
                                if (pUnit.pMove.fRandomMoveTime < Time.time)
                                {
                                    if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari || 
                                        pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sera || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
                                    {
                                        // The six characters from the first list wait 1 second
                                        // between new points; the others wait a random 1 to 2
                                        // seconds.
                                        pUnit.pMove.fRandomMoveTime = Time.time + 1f;
                                    }
                                    else
                                    {
                                        pUnit.pMove.fRandomMoveTime = Time.time + UnityEngine.Random.Range(1f, 2f);
                                    }
                                    // Integer Range excludes its maximum. The first call gives −90
                                    // or +90. The second call returns 2 or 3, and 2 replaces the
                                    // angle with 180. The chances are therefore 50% 180°, 25% −90°
                                    // and 25% +90°.
                                    float randomAngle = (UnityEngine.Random.Range(0, 2) == 0) ? -90f : 90f;
                                    randomAngle = (UnityEngine.Random.Range(2, 4) != 2) ? randomAngle : 180f;
                                    float fMoveTargetAngle = 360f - CDefine.CalDegree(pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z, pAttackedUnit.pMove.vPosition.x, pAttackedUnit.pMove.vPosition.z) + randomAngle;
                                    float fAngle = fMoveTargetAngle * Mathf.Deg2Rad;
                                    pUnit.pMove.v3RandomTargetPosition.x = (-1 * 6 * Mathf.Cos(fAngle)) + pUnit.pMove.vPosition.x;
                                    pUnit.pMove.v3RandomTargetPosition.z = (1 * 6 * Mathf.Sin(fAngle)) + pUnit.pMove.vPosition.z;
                                    if( UnityEngine.AI.NavMesh.SamplePosition(pUnit.pMove.v3RandomTargetPosition, out CDefine.pNavMeshHit, 100f, UnityEngine.AI.NavMesh.AllAreas) == true)
                                    {
                                        pUnit.pMove.v3RandomTargetPosition = CDefine.pNavMeshHit.position;
                                    }
                                }
                                bMovedEtc = true;
                                bMovedEtc = FollowTarget(pUnit, pUnit.pMove.v3RandomTargetPosition, fWalkDistance, true, false) != Vector2.zero;
                            }
                        }
                    }
                    // If no sidestep produced movement, the unit stops and presses the basic
                    // attack for its own index.
                    if(bMovedEtc == false)
                    {
                        {
                            pUnit.pMove.fFollowTime = 0f;
                            FollowTarget(pUnit, Vector3.zero, fWalkDistance, false, false);
                        }
                        pUIMng.pGamePlayUI.OnPressAttack0(pUnit.iIndex);
                    }
                }
                else
                {
                    // Out of range and not dashing, the unit chases the target with the 0.1 stop
                    // radius. If FollowTarget returns zero, it heads for the user unit's position
                    // in the same frame instead.
                    Vector3 v3TargetPos = Vector3.zero;
                    if (pAttackedUnit != null)
                    {
                        v3TargetPos = pAttackedUnit.pMove.vPosition;
                    }
                    Vector2 v2Dir = FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
                    if (v2Dir == Vector2.zero)
                    {                        
                        pAttackedUnit = pUnitMng.GetUserUnit();
                        v3TargetPos = Vector3.zero;
                        if (pAttackedUnit != null)
                        {
                            v3TargetPos = pAttackedUnit.pMove.vPosition;
                        }
                        FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
                    }
                }
            }      
        }
        else
        {            
            Vector3 v3TargetPos = Vector3.zero;
            // With no target, the stop radius is 0. The destination is the map's next place, and
            // roaming or the formation logic picks a point only when that query returns zero.
            fWalkDistance = 0f;
            if (pAttackedUnit == null)
            {
                if (v3TargetPos == Vector3.zero)
                {
                    v3TargetPos = pMap.GetNextPlace();
                }

                if (v3TargetPos == Vector3.zero)
                {
                    // Roaming applies only to units with card index 0, and only when a user unit
                    // exists. The user unit roams by itself; other such units take formation slots
                    // around it.
                    if (pUnit.sCardInfo.iIndex == 0 && pUserUnit != null)
                    {
                        if (pUserUnit.iIndex == pUnit.iIndex)
                        {

                            // On the first roaming frame, roaming is scheduled 1 second ahead and
                            // formation 0 or 1 is picked at random. FollowTarget clears
                            // fRoamingMoveTime on any call that is not roaming, so this delay
                            // starts over after any other kind of move.
                            if (pUnit.pMove.fRoamingMoveTime == 0f)
                            {
                                pUnit.pMove.fRoamingMoveTime = Time.time + 1f;
                                pUnit.pMove.eFormation = (CMove.e_formation)(UnityEngine.Random.Range(0,2));
                            }

                            if (pUnit.pMove.fRoamingMoveTime != 0f && pUnit.pMove.fRoamingMoveTime < Time.time)
                            {
                                // After that delay, a new roaming point is picked every second. In
                                // 70% of picks (Range(0,10) from 0 to 6), the point is
                                // v3IntroPosition. Otherwise it is a point 6 units away at ±90°
                                // from the direction toward a random integer point with x and z
                                // each from −5 to 4.
                                if (pUnit.pMove.fRandomMoveTime < Time.time)
                                {
                                    pUnit.pMove.fRandomMoveTime = Time.time + 1f;
                                    if(UnityEngine.Random.Range(0,10) < 7)
                                    {
                                        pUnit.pMove.v3RandomTargetPosition = pUnit.pMove.v3IntroPosition;
                                    }
                                    else
                                    {
                                        float randomAngle = (UnityEngine.Random.Range(0, 2) == 0) ? -90f : 90f;
                                        float fMoveTargetAngle = 360f - CDefine.CalDegree(pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z, UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5)) + randomAngle;
                                        float fAngle = fMoveTargetAngle * Mathf.Deg2Rad;
                                        pUnit.pMove.v3RandomTargetPosition.x = (-1 * 6 * Mathf.Cos(fAngle)) + pUnit.pMove.vPosition.x;
                                        pUnit.pMove.v3RandomTargetPosition.z = (1 * 6 * Mathf.Sin(fAngle)) + pUnit.pMove.vPosition.z;
                                        if( UnityEngine.AI.NavMesh.SamplePosition(pUnit.pMove.v3RandomTargetPosition, out CDefine.pNavMeshHit, 100f, UnityEngine.AI.NavMesh.AllAreas) == true)
                                        {
                                            pUnit.pMove.v3RandomTargetPosition = CDefine.pNavMeshHit.position;
                                        }
                                    }
                    
                                }
                                // Until the first roaming second has passed, v3TargetPos stays
                                // zero, which FollowTarget treats as a stop.
                                v3TargetPos = pUnit.pMove.v3RandomTargetPosition;
                            }
                        }
                        else if (pUserUnit.pMove.fRoamingMoveTime != 0f && pUserUnit.pMove.fRoamingMoveTime - 0.5f < Time.time)
                        {
                            // btChacIdx counts, in the order the dictionary enumerates its keys,
                            // the team members whose character differs from the user unit's, up to
                            // and including this unit. For a team [user, A, B], unit B gets 2. A
                            // count outside 1 to 4 leaves the offset at zero.
                            cTeamInfo pUnitTeamInfo = pUnit.pUser.pUserInfo.GetTeam(0);
                            Vector3 v3ConvertPos = Vector3.zero;
                            byte btChacIdx = 0;
                            foreach (byte btTeamPos in pUnitTeamInfo.dicTeamCharacter.Keys)
                            {
                                if (pUnitTeamInfo.dicTeamCharacter[btTeamPos].iCharacterIndex != pUserUnit.sCharacterInfo.iIndex)
                                {
                                    btChacIdx++;
                                }

                                if (pUnitTeamInfo.dicTeamCharacter[btTeamPos].iCharacterIndex == pUnit.sCharacterInfo.iIndex)
                                {
                                    switch (pUserUnit.pMove.eFormation)
                                    {
                                        // formation1 puts slots 1 to 4 on the diagonal corners
                                        // (−1,−1), (−1,1), (1,−1) and (1,1) around the user unit.
                                        // formation2 lines them up on the x axis at −1, 1, −2 and
                                        // 2, with z at 0.
                                        case CMove.e_formation.formation1:
                                            {                              
                                                switch (btChacIdx)
                                                {
                                                    
                                                    case 1:
                                                        {
                                                            v3ConvertPos.x = -1f;
                                                            v3ConvertPos.z = -1f;
                                                            break;
                                                        }
                                                    case 2:
                                                        {
                                                            v3ConvertPos.x = -1f;
                                                            v3ConvertPos.z = 1f;
                                                            break;
                                                        }
                                                    case 3:
                                                        {
                                                            v3ConvertPos.x = 1f;
                                                            v3ConvertPos.z = -1f;
                                                            break;
                                                        }
                                                    case 4:
                                                        {
                                                            v3ConvertPos.x = 1f;
                                                            v3ConvertPos.z = 1f;
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        case CMove.e_formation.formation2:
                                            {                    
                                                switch (btChacIdx)
                                                {
                                                    
                                                    case 1:
                                                        {
                                                            v3ConvertPos.x = -1f;
                                                            v3ConvertPos.z = 0f;
                                                            break;
                                                        }
                                                    case 2:
                                                        {
                                                            v3ConvertPos.x = 1f;
                                                            v3ConvertPos.z = 0f;
                                                            break;
                                                        }
                                                    case 3:
                                                        {
                                                            v3ConvertPos.x = -2f;
                                                            v3ConvertPos.z = 0f;
                                                            break;
                                                        }
                                                    case 4:
                                                        {
                                                            v3ConvertPos.x = 2f;
                                                            v3ConvertPos.z = 0f;
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                    }
                                }
                            }

                            

                            // The destination is the user unit's position plus the slot offset.
                            // The stop radius of 1 lets the unit settle near its slot instead of
                            // overshooting it.
                            v3TargetPos = pUserUnit.pMove.vPosition + v3ConvertPos;
                            fWalkDistance = 1f;
                        }
                    }
                }


                // Both flags are passed as true, so FollowTarget keeps the random point, its timer
                // and the roaming timer instead of clearing them.
                FollowTarget(pUnit, v3TargetPos, fWalkDistance, true, true); //랜덤좌표는 계속 이동.
            }
            else
            {
                v3TargetPos = Vector3.zero;
                if (pAttackedUnit != null)
                {
                    v3TargetPos = pAttackedUnit.pMove.vPosition;
                }
                if (v3TargetPos == Vector3.zero)
                {
                    v3TargetPos = pMap.GetNextPlace();
                }
                FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
            }
        }
    }

    /// <summary>
    /// Controls the single play-type friend unit, and does nothing in PvP. Its target comes only
    /// from the user unit's attack records within 5 seconds, then from its own attacker within 10
    /// seconds. It stays within 10 units of the user unit, and with no target it follows the user.
    /// </summary>
    private void AutoInputFriend()
    {
        CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (pMap.sMapInfo.IsPVP() == true)
        {
            return;
        }
        
        CUnitManager pUnitMng = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMng.GetFriend(CUser.e_FriendType.play);
        if (pUnit == null)
        {
            return;
        }
        if (pUnit.pUnitInfo == null)
        {
            return;
        }
        if (pUnit.pUnitInfo.bDied == true)
        {
            return;
        }

        CUIManager pUIMng = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CUnit pUserUnit = pUnitMng.GetUserUnit();
        if (pUserUnit == null)
        {
            return;
        }
        CUnit pAttackedUnit = null;
        // Unlike AutoCharacter, the user unit's chosen-target record is not used. Only the unit it
        // last attacked and the unit that last attacked it count, each within 5 seconds.
        if (Time.time < pUserUnit.pUnitInfo.fAttackUnitTime + 5f)
        {
            pAttackedUnit = pUnitMng.GetUnit(pUserUnit.pUnitInfo.iAttackUnitIndex, false);
        }
        if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
        {
            if (Time.time < pUserUnit.pUnitInfo.fAttackedUnitTime + 5f)
            {
                pAttackedUnit = pUnitMng.GetUnit(pUserUnit.pUnitInfo.iAttackedUnitIndex, false);
            }
        }


        //--------------------------------------------------
        // 공격 가능 타임 체크.
        //--------------------------------------------------
        if (pUnitMng.AttackAble(pUnit, pAttackedUnit, true, true, false) == false)
        {
            // AttackAble is called here with a fifth argument of false. A rejected target is
            // cleared.
            pAttackedUnit = null;
        }
        
        //--------------------------------------------------
        // 폭발물.
        //--------------------------------------------------
        if (pAttackedUnit != null && pAttackedUnit.eUnitType != CUnit.e_UnitType.user)
        {
            // These protection checks apply to any target that is not a user unit, not only to
            // monsters. Each one reads pMonsterInfo.
            if (pAttackedUnit.pMonsterInfo.bSelfDestructCount == true)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.autoTargetFalse) != null)
            {
                pAttackedUnit = null;
            }
            else if (pAttackedUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null)
            {
                pAttackedUnit = null;
            }
        }


        if (pAttackedUnit != null && pAttackedUnit.pUnitInfo.bDied == true)
        {
            // The nearest-enemy search runs only when the kept target is dead. A null target is
            // not replaced by a search here.
            pAttackedUnit = pUnitMng.SearchToNearestEnemy(pUnit, false, true);
        }

        if (pAttackedUnit == null || pAttackedUnit.pUnitInfo.bDied == true)
        {
            // As a last resort, the unit that attacked this friend within the last 10 seconds is
            // taken, but only if it is alive.
            if (Time.time < pUnit.pUnitInfo.fAttackedUnitTime + 10f)
            {
                pAttackedUnit = pUnitMng.GetUnit(pUnit.pUnitInfo.iAttackedUnitIndex, false);
                if (pAttackedUnit != null && pAttackedUnit.pUnitInfo.bDied == true)
                {
                    pAttackedUnit = null;
                }
            }
        }
        // fFindDistance is the attack range: 2 by default, 3 for xiao, 0.8 × search range for
        // huma, pica, mari and shura (a range of 10 gives 8), and 8 for crow, freyja, irene and
        // irene_korea.
        float fWalkDistance = 1f;
        float fFindDistance = 2f;
        if(pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
        {
            fFindDistance = 3f;
        }
        else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura )
        {
            fFindDistance = pUnit.pPlayerInfo.fSearchRange * 0.8f;
        }
        else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                        pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
        {
            fFindDistance = 8f;
        }

        // fWalkDistance is the stop radius when chasing: 1 by default, 3 for huma, pica and mari,
        // and 7 for crow, freyja, irene, shura, sera and irene_korea.
        if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
        {            
            fWalkDistance = 3f;
            
        }
        else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                        pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sera || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
        {
            fWalkDistance = 7f;
        }

        // Leash: more than 10 units from the user unit, the target is dropped and the stop radius
        // becomes 2. The no-target branch then walks the friend back toward the user unit.
        if(CDefine.GetDistance2D(pUnit.pMove.vPosition, pUserUnit.pMove.vPosition) > 10f)
        {
            pAttackedUnit = null;
            fWalkDistance = 2f;
        }

        if (pAttackedUnit != null)
        {            
            float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pAttackedUnit.pMove.vPosition);
            bool bCoolTime = false;
            CPlayerSkill pPlayerSkill = pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill();
            if (pPlayerSkill == null)
            {
                // Unlike AutoCharacter, there are no gauge or heal checks. The first skill that
                // can activate, whose slot is free and whose search distance is greater than the
                // current distance, is pressed. The attack and move step is then skipped for this
                // frame.
                for (byte i = 0; i < pUnit.pPlayerInfo.lstEquipSkill.Count; i++)
                {
                    CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.lstEquipSkill[i];
                    if (pEquipSkill != null)
                    {
                        float skillSearchDis = pEquipSkill.sSkillLevel.fSearchDistance;

                        if (fDistance < skillSearchDis)
                        {
                            if (pUnit.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot) == true
                                && pUnit.pPlayerInfo.GetHavePlayerSkill(pEquipSkill.btSlot) == null)
                            {
                                bCoolTime = true;
                                pUIMng.pGamePlayUI.OnPressSkill(null, pEquipSkill.btSlot, pUnit.iIndex);
                                break;
                            }
                        }
                    }
                }
            }           

            if (bCoolTime == false)
            {
                // In range or dashing, the friend presses the basic attack without stopping its
                // movement first.
                if (pUnit.DashStart( true ) == true || fDistance < fFindDistance)
                {
                    pUnit.pMove.fFollowTime = 0f;
                    pUIMng.pGamePlayUI.OnPressAttack0(pUnit.iIndex);
                }
                else
                {
                    Vector3 v3TargetPos = Vector3.zero;
                    if (pAttackedUnit != null)
                    {
                        v3TargetPos = pAttackedUnit.pMove.vPosition;
                    }
                    // Otherwise it chases with its own stop radius. If FollowTarget returns zero,
                    // it heads for the user unit with a radius of 2 instead.
                    Vector2 v2Dir = FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
                    if(v2Dir == Vector2.zero)
                    {
                        fWalkDistance = 2f;                        
                        pAttackedUnit = pUnitMng.GetUserUnit();
                        v3TargetPos = Vector3.zero;
                        if (pAttackedUnit != null)
                        {
                            v3TargetPos = pAttackedUnit.pMove.vPosition;
                        }
                        FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
                    }
                }
            }
            else
            {
                pUnit.pMove.fFollowTime = 0f;
            }
        }
        else
        {
            // With no target, the friend follows the user unit and stops within 2 units of it.
            fWalkDistance = 2f;            
            pAttackedUnit = pUnitMng.GetUserUnit();
            Vector3 v3TargetPos = Vector3.zero;
            if (pAttackedUnit != null)
            {
                v3TargetPos = pAttackedUnit.pMove.vPosition;
            }
            FollowTarget(pUnit, v3TargetPos, fWalkDistance, false, false);
        }
    }

    //------------------------------------------------------------------------------
    /**
        @brief	따라가기.
        @param	
    */
    //------------------------------------------------------------------------------

    public Vector2 FollowTarget(CUnit pUnit, Vector3 v3Target, float fWalkDistance, bool bRandomMove, bool bRoamingMove, bool bSimulation = false)
    {
        // Sets a unit's pMove direction and speed toward a world point and returns the new
        // direction, with x taken from world x and y from world z. It returns zero when the unit
        // stopped. Between calls it keeps the saved target, the saved heading with its timestamp,
        // the follow window, the random point and its timer, and the roaming timer.
        if (pUnit == null)
        {
            return Vector2.zero;
        }

        // Vector3.zero means stop, so a target exactly at the world origin also halts the unit. A
        // unit under motion stop is halted the same way. Both paths push zero speed and direction
        // to SetMoveSpeed, SetMoveX and SetMoveZ.
        if (v3Target == Vector3.zero || pUnit.pUnitInfo.bMotionStop == true)
        {
            pUnit.pMove.v2Direction = Vector2.zero;
            pUnit.pMove.fSpeed = 0f;
            pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
            pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
            pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
            return Vector2.zero;
        }

        if (pUnit.pMove.fFollowTime <= Time.time)
        {
            // An expired follow window is cleared here, so the distance check below can open a new
            // one.
            pUnit.pMove.fFollowTime = 0f;
        }

        if (bRandomMove == false)
        {
            // Calls that are not random moves clear the random point and its timer. An expired
            // timer is cleared as well, so AutoCharacter's next `fRandomMoveTime < Time.time` test
            // passes and it picks a new point at once.
            pUnit.pMove.fRandomMoveTime = 0f;
            pUnit.pMove.v3RandomTargetPosition = Vector3.zero;
        }

        if (pUnit.pMove.fRandomMoveTime <= Time.time)
        {
            pUnit.pMove.fRandomMoveTime = 0f;
            pUnit.pMove.v3RandomTargetPosition = Vector3.zero;
        }

        //중간에 목적지가 바뀌면 
        if (pUnit.pMove.v3SavePosition != v3Target)
        {
            // When the target changes, the saved heading is reset. The next step then takes the
            // new heading without the turn hold below.
            pUnit.pMove.v3SavePosition = v3Target;
            pUnit.pMove.v2SaveDirection = Vector2.zero;
        }

        if (bRoamingMove == false)
        {
            // Any call that is not a roaming move clears the roaming timer, which makes
            // AutoCharacter restart its 1-second roaming delay.
            pUnit.pMove.fRoamingMoveTime = 0f;
        }

        Vector3 v3Direction = Vector3.zero;
        // The direction lies on the ground plane: z is copied into y before normalizing.
        // Normalizing happens on the Vector3 (dx, dz, dz) before the conversion drops z, so the
        // length is below 1 whenever dz is not 0. For example, dx=0 and dz=1 gives (0, 0.707).
        v3Direction = pUnit.pMove.v3SavePosition - pUnit.pMove.vPosition;
        v3Direction.y = v3Direction.z;
        Vector2 v2CurventDirection = v3Direction.normalized;

        if (pUnit.pMove.v2SaveDirection == Vector2.zero)
        {
            // After a reset, the current heading becomes the saved heading, so the turn check
            // below passes on that frame.
            pUnit.pMove.v2SaveDirection = v2CurventDirection;
        }
        //방향변환시 뚝뚝뚝끊기는현상 방지
        if (Vector2.SqrMagnitude(pUnit.pMove.v2SaveDirection - v2CurventDirection) > 0.1f)
        {
            bool bExit = false;
            {
                // In simulation mode, a sharp turn stops the unit only within 1 unit of the
                // target. There it creates a CTriggerMove at the current time with the remaining
                // distance. Farther away, the turn goes ahead at once.
                if (bSimulation == true)
                {
                    if (CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target) < 1f)
                    {

                        CTriggerManager pTgMng = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                        pTgMng.CreateTrigger(new CTriggerMove(Time.time, CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target), pUnit.iIndex, v3Target, true, 0f));

                        bExit = true;
                    }
                        
                }
                else
                {
                    // In normal mode, a sharp turn makes the unit stand still. The first such
                    // frame stamps fSaveDirection. Once more than 1 second has passed, the new
                    // heading is saved, the stamp is cleared and movement resumes.
                    bExit = true;
                    if (pUnit.pMove.fSaveDirection == 0f)
                    {
                        pUnit.pMove.fSaveDirection = Time.time;
                    }

                    if (pUnit.pMove.fSaveDirection + 1f < Time.time)
                    {
                        pUnit.pMove.v2SaveDirection = v2CurventDirection;

                        pUnit.pMove.fSaveDirection = 0f;
                        bExit = false;
                    }
                }
            }
            if (bExit == true)
            {
                    pUnit.pMove.v2Direction = Vector2.zero;
                    pUnit.pMove.fSpeed = 0f;
                    pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
                    pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
                    pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
                    return Vector3.zero;
            }
        }

        // This is reached only when no hold applies. The turn stamp is cleared so the next sharp
        // turn starts a fresh one-second wait.
        pUnit.pMove.fSaveDirection = 0f;

        v2CurventDirection = Vector2.zero;
        // The unit moves at full speed while it is farther than fWalkDistance, or while the
        // 0.5-second follow window is open. For example, at t=3.0 with distance 2 and radius 1,
        // the window ends at 3.5, and speed stays 1 until then even inside the radius.
        if (CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target) > fWalkDistance || Time.time < pUnit.pMove.fFollowTime)
        {
            if (pUnit.pMove.fFollowTime == 0f)
            {
                pUnit.pMove.fFollowTime = Time.time + 0.5f;
            }
            v3Direction = v3Target - pUnit.pMove.vPosition;
            v3Direction.y = v3Direction.z;
            v2CurventDirection = v3Direction.normalized;
            pUnit.pMove.fSpeed = 1f;
        }
        else
        {
            // Inside the radius and with the window closed, the unit stops, and the zero values
            // are pushed to the unit's move setters at once.
            pUnit.pMove.fSpeed = 0f;
            pUnit.pMove.fFollowTime = 0f;

            //Direction
            pUnit.pMove.v2Direction = Vector2.zero;
            pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
            pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
            pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
        }
        // The result, which is zero on arrival, is written to both direction and UI position.
        // Every call that reaches this point also clears all four combo reservations.
        pUnit.pMove.v2Direction = v2CurventDirection;
        pUnit.pMove.v2UIPosition = pUnit.pMove.v2Direction;
        pUnit.pPlayerInfo.bReserveCombo1 = false;
        pUnit.pPlayerInfo.bReserveCombo2 = false;
        pUnit.pPlayerInfo.bReserveCombo3 = false;
        pUnit.pPlayerInfo.bReserveCombo4 = false;

        

        return pUnit.pMove.v2Direction;
    }

    public void ConvertTouchto2D(ref Vector3 v3Result, ref Vector3 v3PrevResult)
    {
    }

    //==============================================================================
    //	Set&Get
    //==============================================================================    
    public bool bPossibleSkip
    {
        get { return m_bPossibleSkip;}
        set { this.m_bPossibleSkip = value;}
    }

    public float GetUserInputTime()
    {
        return m_fUserInputTime;
    }

    //==============================================================================
    //	Field	
    //============================================================================== 
    private bool m_bEndGameRecord = false;

    private bool m_bPossibleSkip = false; //Cinema Skip.    
    /// <summary>
    /// Recomputed on every playing frame. It is true when any input source gave movement, and it
    /// drives both control modes and the UI position write.
    /// </summary>
    private bool m_bMoveClick = false;
    private bool m_bUpMoveClick = false;
    private bool m_bDownMoveClick = false;
    private bool m_bLeftMoveClick = false;
    private bool m_bRightMoveClick = false;
    /// <summary>
    /// Holds the vector from the first active input source. It keeps its value between frames but
    /// is overwritten each playing frame before it is used.
    /// </summary>
    private Vector2 m_v2InputMove = Vector2.zero;
    private float m_fUserInputTime = 0f;
}
