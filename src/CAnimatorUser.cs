/*
 * Runs the per-frame animation logic of a player-controlled unit. Each frame it reads the tag of
 * the current state on Animator layer 0 and maps it to an e_State. When that state differs from
 * the one last handled, it runs one-time entry work: weapon renderer swaps, trail toggling,
 * sounds, collision-window triggers and dash moves. A second comparison against the inherited
 * m_iPrevCurrentState runs exit work when a state is left, then a per-frame section feeds movement
 * parameters to the animator, detects a unit stuck while running and ends PVP dashes early.
 * UpdateAttackShoot builds the aiming ray and spawns missiles, letting a held skill take the shot
 * first, while FixedUpdate regenerates HP and the skill gauge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Animator is required because Start checks its layer count and Update reads the layer-0 state
/// info every frame; both bail out early only when the inherited pAnimator is null.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CAnimatorUser : CAnimatorController {

    /// <summary>
    /// Seconds accumulated while the unit moves in Idle or Run; once it passes 0.3 it is reset and
    /// PlayRaise spawns one dust effect, so at 60 fps (about 0.0167 s a frame) an effect appears
    /// roughly every 19 frames. Entering Run zeroes it and plays one effect at once.
    /// </summary>
    private float m_fRaiseTime = 0f;
    /// <summary>
    /// Last non-None state whose entry work ran; it is written at the end of the entry block and
    /// nowhere else in this class.
    /// </summary>
    private e_State m_ePrevState;
    /// <summary>
    /// Time.time captured on entering AttackReady; UpdateAttackShoot measures the time since then
    /// against a one-second window to produce the aim percent, so a shot fired 0.5 s after
    /// AttackReady starts from half of that window.
    /// </summary>
    private float m_fAttackReadyStartTime = 0f;
    /// <summary>
    /// Aim progress as set by SetAimPercent, which caps it at 1 but applies no lower bound, so a
    /// negative input is stored unchanged.
    /// </summary>
    private float m_fAimPercent = 0f;

    /// <summary>
    /// Units keyed by an int index whose shader and weak point ResetOutLineMonster restores before
    /// clearing the map; null entries are skipped there but still removed by the Clear.
    /// </summary>
    private Dictionary<int, CUnit> m_dicOutLineMonster = new Dictionary<int, CUnit>();

    /// <summary>
    /// Both trail references are assigned in the inspector and may be left null; TrailEnable checks
    /// each for null before touching Emit.
    /// </summary>
    [SerializeField]
	private MeleeWeaponTrail _trail1;	// refer to a trail component to deactivate when hide
	[SerializeField]
	private MeleeWeaponTrail _trail2;	// refer to a second trail component to deactivate when hide

    /// <summary>
    /// These getters hand out the serialized references as they are, including null when nothing
    /// was assigned.
    /// </summary>
    public MeleeWeaponTrail GetMeleeWeaponTrail1() { return _trail1; }
    public MeleeWeaponTrail GetMeleeWeaponTrail2() { return _trail2; }

    /// <summary>
    /// Time stamp of the last regeneration tick, or of the last FixedUpdate in which HP was full;
    /// RecoverHP adds HP only when more than 10 seconds have passed since it.
    /// </summary>
    private float m_fRecoverHPTime = 0f;

    /// <summary>
    /// Alternates after every shot of pica or mari; while true, shots come from the socket
    /// "ArrowSocket2" instead of "ArrowSocket".
    /// </summary>
    private bool m_btPicaFireSwitch = false;
    /// <summary>
    /// Exposes the fire switch as a float, 1 when set and 0 otherwise.
    /// </summary>
    public float GetPicaFireSwitch() 
    {
        if(m_btPicaFireSwitch == true)
        {
            return 1f;
        }
        return 0f;
    }

    /// <summary>
    /// Earliest Time.time at which a roll-triggered UpdateAttackShoot may fire again; each accepted
    /// roll shot pushes it 0.2 s ahead.
    /// </summary>
    private float m_fPicaRollUpdateAttackShoot = 0f;

    private bool m_bPVPCharge = false;

    /// <summary>
    /// Accumulates Time.deltaTime during invulnerability; each time it passes 0.04 s it resets and
    /// the body alpha flips between 0.55 and 1.
    /// </summary>
    private float fUnBeatableTimeColorTime = 0f;
    /// <summary>
    /// Chooses which alpha the next flash step writes: false writes 0.55, true writes 1, and it
    /// flips after each step.
    /// </summary>
    private bool m_bUnBeatableTimeColorA = false;
    /// <summary>
    /// Latch so full alpha is written only once after invulnerability ends, instead of every frame;
    /// it is cleared while invulnerability is active.
    /// </summary>
    private bool m_bUnBeatableTimeColor = false;
    /// <summary>
    /// Same one-shot latch as above, for the alpha effect of the huma roll window.
    /// </summary>
    private bool m_bUnBeatableHanjoRoll = false;

    /// <summary>
    /// Stores the new joypad type on the unit's user info before calling ResetStatsPoint on that
    /// same info object.
    /// </summary>
    public void SetJoypadType(CInput.e_JoypadType eJoypadType)
    {
        m_pUnit.pUser.pUserInfo.eJoypadType = eJoypadType;
        m_pUnit.pUser.pUserInfo.ResetStatsPoint();
    }

    // UPDATE //////////////////////////////////////////////
    void Start()
    {
        // Turns both trails off before anything else. m_pUnit may still be null here; TrailEnable
        // tolerates that, and with no unit the kayla branch is skipped, so _trail2 is switched off
        // along with _trail1.
        TrailEnable(e_State.None, false);

        // base start
        baseStart();
        
        // Full weight is given to layer 1 only when the controller actually has a second layer;
        // single-layer controllers are left untouched.
        if(pAnimator.layerCount >= 2)
		    SetLayerWeight(1, 1.0f);

        // Units that are not bound yet stop here, so the character check below never dereferences
        // a null unit.
        if(m_pUnit == null)
            return;

        // freyja and megrez start with their "arrow" renderer hidden, but only during play with a
        // UI present. Entering AttackReady or a skill state shows it again, and each shot or
        // leaving an attack motion hides it.
        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
           m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
        {
            CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            if(pVisualControl.pUI != null && CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
            }
        }
    }

    private IEnumerator EnableLineRenderer(float fDelay, bool bValue)
    {
        yield return new WaitForSeconds(fDelay);
    }

    /// <summary>
    /// Caps the value at 1: for example 1.4 is stored as 1, while 0.3 or -0.2 are stored as given.
    /// </summary>
    public void SetAimPercent(float fValue)
    {
        if(1f < fValue)
            fValue = 1f;
        m_fAimPercent = fValue;
    }

    public float GetAimPercent()
    {
        return m_fAimPercent;
    }

    /// <summary>
    /// Order of steps: every guard runs before baseUpdate, and baseUpdate runs before the layer-0
    /// state is read, so the base class has updated its data before this frame's state is compared
    /// with the stored enter and exit states.
    /// </summary>
    void Update()
    {
        if(pAnimator == null)
            return;

        if(m_pUnit == null)
            return;
            
        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        // Without a UI nothing in this method runs, including the attack calls at its end.
        if(pVisualControl.pUI == null)
            return;

        // base update
        baseUpdate();

        // Only layer 0 is read, and the state is identified by its tag hash rather than by its
        // name, so every Animator state meant to trigger logic here needs a tag that
        // GetStateToHash recognises.
        AnimatorStateInfo animState = pAnimator.GetCurrentAnimatorStateInfo(0);
        e_State eCurrentState = GetStateToHash(animState.tagHash);
        // Outside play (results, intro and similar), only the motion index and the entered state
        // are tracked. The return skips the user logic and the AttackShoot or AttackMagic calls at
        // the end.
        if(CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
        {
            // m_iOnEnterState holds the last state whose entry work has run; comparing it with the
            // current state makes the entry block run exactly once per change, not every frame the
            // state persists.
            if(m_iOnEnterState != (int)eCurrentState)
            {
                // ON ENTER
                SetMotionIndex(eCurrentState);
                m_iOnEnterState = (int)eCurrentState;

                // Entering any of these end states clears the requested state to None, so the
                // request is consumed once the end motion has begun.
                if(eCurrentState == CAnimatorController.e_State.Win ||
                    eCurrentState == CAnimatorController.e_State.Lose ||
                    eCurrentState == CAnimatorController.e_State.Die)
                {
                    SetAnimState(CAnimatorController.e_State.None, false);
                }
            }

            return;
        }

        // Only user-type units get the state machine below; any other unit type skips straight to
        // the attack-type calls after the switch.
        switch(m_pUnit.eUnitType)
        {
            case CUnit.e_UnitType.user:
                {
                    // ON ENTER
                    if(m_iOnEnterState != (int)eCurrentState)
                    {
                        // Decides whether this entry starts the post-attack delay. Ranged and mage
                        // units start it on entering AttackShoot. Melee units start it only on the
                        // Attack state that matches btComboCount: with btComboCount 3, entering
                        // Attack3 starts it, while Attack and Attack2 do not.
                        bool bAttackStart = false;
                        if(m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range ||
                           m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
                        {
                            if(eCurrentState == CAnimatorController.e_State.AttackShoot)
                            {
                                bAttackStart = true;
                            }
                        }
                        else
                        {
                            if(m_pUnit.sCharacterInfo.btComboCount == 1 && eCurrentState == CAnimatorController.e_State.Attack ||
                               m_pUnit.sCharacterInfo.btComboCount == 2 && eCurrentState == CAnimatorController.e_State.Attack2 ||
                               m_pUnit.sCharacterInfo.btComboCount == 3 && eCurrentState == CAnimatorController.e_State.Attack3 ||
                               m_pUnit.sCharacterInfo.btComboCount == 4 && eCurrentState == CAnimatorController.e_State.Attack4 ||
                               m_pUnit.sCharacterInfo.btComboCount == 5 && eCurrentState == CAnimatorController.e_State.Attack5)
                            {
                                bAttackStart = true;
                            }
                        }
                        if(bAttackStart)
                        {
                            // Stored as an absolute deadline: at Time.time 12.0 with
                            // fAttackAfterDelay 0.4 it becomes 12.4.
                            m_pUnit.pPlayerInfo.fAttackAfterDelayTime = Time.time + m_pUnit.sCharacterInfo.fAttackAfterDelay;
                        }

                        SetMotionIndex(eCurrentState);
                        m_iOnEnterState = (int)eCurrentState;

                        if(eCurrentState != CAnimatorController.e_State.None)
                        {
                            // Trails are switched off on every real state entry, and only the
                            // cases below that call TrailEnable with true switch them back on. A
                            // trail therefore never carries over from a previous motion.
                            TrailEnable(eCurrentState, false);

                            // fEndMotionTime takes the state's length from AnimatorStateInfo; the
                            // melee and dash cases below fall back to it when no collision timing
                            // is configured.
                            m_pUnit.fDoMotionTime = 0f;
                            m_pUnit.fEndMotionTime = animState.length;

                            // The entered state is passed in explicitly, so the speed is chosen
                            // for it rather than for whatever GetAnimState currently reports.
                            SetUserCurrentMotionSpeed(eCurrentState);

                            // On every entry, huma, kayla and jin return to a default weapon set:
                            // huma hides both weapons, kayla shows "sword" over "sword02", jin
                            // shows "weapon02" over "weapon01". Skill, attack and dash cases below
                            // switch on the variant they need.
                            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                            {
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", false);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", false);
                            }
                            else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla)
                            {
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword02", false);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", true);
                            }
                            else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                            {
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", false);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", true);
                            }
                        }

                        // The run-position history restarts on every state entry. Walk and Run
                        // seed it with the current time and position and take avoidance priority
                        // 99; every other state takes 98, and a detected jam later drops to 97.
                        m_pUnit.pMove.dicSaveRunPosition.Clear();
                        if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
                        {
                            NavMeshAgentAvoidancePriority(99);

                            m_pUnit.pMove.fSaveRunPosTime = Time.time;
                            m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);
                        }
                        else
                        {
                            NavMeshAgentAvoidancePriority(98);
                        }

                        // Entry work per state; states without a case only receive the common
                        // setup above.
                        switch(eCurrentState)
                        {
                            // SKILL
                            case e_State.Skill1:
                            case e_State.Skill2:
                            case e_State.Skill3:
                            case e_State.Skill4:
                            case e_State.Skill5:
                            case e_State.Skill6:
                            case e_State.Skill7:

                            // CS_Second
                            case e_State.S_Second1:
                            case e_State.S_Second2:
                            case e_State.S_Second3:
                            case e_State.S_Second4:
                            case e_State.S_Second5:
                            case e_State.S_Second6:
                            case e_State.S_Second7:
                            // CS_Third
                            case e_State.S_Third1:
                            case e_State.S_Third2:
                            case e_State.S_Third3:
                            case e_State.S_Third4:
                            case e_State.S_Third5:
                            case e_State.S_Third6:
                            case e_State.S_Third7:
                            // CS_Fourth
                            case e_State.S_Fourth1:
                            case e_State.S_Fourth2:
                            case e_State.S_Fourth3:
                            case e_State.S_Fourth4:
                            case e_State.S_Fourth5:
                            case e_State.S_Fourth6:
                            case e_State.S_Fourth7:
                            // CS_Fifth
                            case e_State.S_Fifth1:
                            case e_State.S_Fifth2:
                            case e_State.S_Fifth3:
                            case e_State.S_Fifth4:
                            case e_State.S_Fifth5:
                            case e_State.S_Fifth6:
                            case e_State.S_Fifth7:
                                {
                                    // All skill states share this entry: the request is cleared
                                    // and trails are switched on. Setting fUnBeatableHanjoRoll to
                                    // 0 for huma ends any roll alpha window at once. Weapon
                                    // renderers are swapped only while no boss-appearance event
                                    // runs.
                                    SetAnimState(e_State.None, false);

                                    TrailEnable(eCurrentState, true);

                                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                    {
                                        m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = 0f;
                                    }

                                    if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
                                    {
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                                           m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", true);
                                        }

                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            // The weapon is chosen by a digit in the state's enum
                                            // name: Skill1, S_Third3 or S_Fifth1 show "sword",
                                            // Skill2 or S_Second2 show "weapon". Names containing
                                            // none of 1, 2 or 3, such as Skill4, leave both hidden
                                            // from the entry reset.
                                            if(eCurrentState.ToString().Contains("1") || eCurrentState.ToString().Contains("3"))
                                            {
                                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", true);
                                            }
                                            else if(eCurrentState.ToString().Contains("2"))
                                            {
                                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
                                            }
                                        }
                                        else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla)
                                        {
                                            // Only the fifth skill slot of each set (Skill5,
                                            // S_Second5 and so on) swaps kayla to "sword02"; this
                                            // is the same "5" test TrailEnable uses to let the
                                            // second trail emit.
                                            if(eCurrentState.ToString().Contains("5"))
                                            {
                                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword02", true);
                                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", false);
                                            }
                                        }
                                        else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                        }
                                    }
                                }
                                break;

                            case e_State.Idle:
                                {
                                    // Reaching Idle clears the hit and roll flags, so a unit that
                                    // returns to Idle straight from a hit or roll is not left
                                    // marked.
                                    m_pUnit.pUnitInfo.bHitted = false;
                                    m_pUnit.pUnitInfo.bRoll = false;
                                }
                                break;

                            case e_State.Run:
                                {
                                    m_pUnit.pUnitInfo.bHitted = false;
                                    m_pUnit.pUnitInfo.bRoll = false;

                                    // The auto-fire reset applies only when this unit is the local
                                    // user's unit, so other user-type units do not touch the
                                    // shared game-play UI.
                                    CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                                    if(m_pUnit.iIndex == pUnitMenager.GetUserUnit().iIndex)
                                    {
                                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                        pUIManager.pGamePlayUI.ResetAutoFire();
                                    }

                                    // Entering Run restarts the dust timer and spawns one dust
                                    // effect right away; later ones come from the timer in the
                                    // per-frame section.
                                    m_fRaiseTime = 0f;
                                    PlayRaise();
                                }
                                break;

                            case e_State.AttackReady:
                                {
                                    CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                                    // With drag movement, the unit is stopped on entering
                                    // AttackReady so it does not slide while aiming. The speed and
                                    // direction are zeroed whether or not this is the local user's
                                    // unit.
                                    if(CSingleton<CInput>.Instance.eMoveControl == CInput.e_MoveControl.drag)
                                    {
                                        if(m_pUnit.iIndex == pUnitMenager.GetUserUnit().iIndex)
                                        {
                                            m_pUnit.pMove.fSpeed = 0f;
                                            m_pUnit.pMove.v2Direction = Vector2.zero;
                                        }
                                        m_pUnit.pMove.fSpeed = 0f;
                                        m_pUnit.pMove.v2Direction = Vector3.zero;
                                    }

                                    // Aim time starts here; UpdateAttackShoot compares later shots
                                    // against this moment.
                                    m_fAttackReadyStartTime = Time.time;

                                    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                    pUIManager.pGamePlayUI.UpdateAutoFire(m_pUnit.iIndex);

                                    // Vector3.zero serves as "no auto target" here and throughout
                                    // the class. Clearing v2UIPosition drops the stored stick
                                    // direction so the Idle/Run update does not rotate the visual
                                    // back to it afterwards.
                                    if(!m_pUnit.pUnitInfo.bMotionStop && pUIManager.pGamePlayUI.GetAutoTarget() != Vector3.zero)
                                    {
                                        m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pUIManager.pGamePlayUI.GetAutoTarget());
                                        m_pUnit.pMove.v2UIPosition = Vector2.zero;
                                    }

                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    // This motion sound is stopped again by UpdateAttackShoot just
                                    // before the firing sound plays.
                                    pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "조준", false);

                                    m_pUnit.pUnitInfo.bHitted = false;
                                    m_pUnit.pUnitInfo.bRoll = false;

                                    TrailEnable(eCurrentState, true);

                                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                    {
                                        m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = 0f;
                                    }

                                    if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
                                    {
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                                           m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", true);
                                        }

                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
                                        }
                                    }
                                }
                                break;

                            case e_State.AttackIdle:
                                {
                                    // Trails are switched back on for AttackIdle, and huma shows
                                    // "weapon" again after the entry reset hid it.
                                    TrailEnable(eCurrentState, true);
                                    
                                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                    {
                                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
                                    }
                                }
                                break;

                            case e_State.AttackShoot:
                                {
                                    // The auto-fire target is refreshed before firing so the shot
                                    // aims at the current target; UpdateAttackShoot runs once per
                                    // entry into AttackShoot, which gives one shot per entry.
                                    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                    pUIManager.pGamePlayUI.UpdateAutoFire(m_pUnit.iIndex);
                                    UpdateAttackShoot(eCurrentState);
                                }
                                break;

                            case e_State.AttackReload:
                                {
                                    SetAnimState(e_State.None, false);
                                }
                                break;

                            case e_State.Roll:
                                {
                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "회피", false);

                                    // All collision is switched off for the roll; the exit handler
                                    // for Roll switches body collision back on through
                                    // EnableOnOneHitCollision.
                                    m_pUnit.EnableAllCollision(false);

                                    // Idle is requested so the animator returns to it once the
                                    // roll motion ends.
                                    SetAnimState(e_State.Idle, false);

                                    PlayRaise();

                                    // A skill waiting in the selected slot is told its shot
                                    // failed, so a roll cancels a prepared skill; any slot value
                                    // other than 255 is looked up, and a missing skill is ignored.
                                    if(m_pUnit.pPlayerInfo.btUseSkillSlot != 255)
                                    {
                                        CPlayerSkill pPlayerSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(m_pUnit.pPlayerInfo.btUseSkillSlot);
                                        if(pPlayerSkill != null)
                                        {
                                            pPlayerSkill.ShootFailProcess();
                                        }
                                    }

                                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                    {
                                        // huma becomes fully transparent for 0.25 s and then
                                        // half-transparent until 1.25 s after the roll: starting
                                        // at Time.time 10.0, UnBeatableTimeColor writes alpha 0
                                        // until 10.25, then 0.55 until 11.25, then restores 1
                                        // once.
                                        m_pUnit.pUnitInfo.fUnBeatableHanjoRollInvisible = Time.time + 0.25f;
                                        m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = Time.time + 1.25f;
                                    }
                                    else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                                    {
                                        // jin gets a fresh roll skill each time: it is added to
                                        // the unit's skills, given a 0.5 end time, filled from
                                        // skill info 107 with empty level and equipment, shares
                                        // the sound manager's lstManager, then starts its effect
                                        // and runs.
                                        CPlayerSkill_Jin7_Roll pPlayerSkill = new CPlayerSkill_Jin7_Roll();
                                        m_pUnit.pPlayerInfo.AddSkill(pPlayerSkill);
                                        pPlayerSkill.SetEndTime(0.5f);

                                        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                                        pPlayerSkill.SetData(m_pUnit, pSkillControl.GetSkillInfo(107), pSkillControl.GetEmptySkillLevel(), pSkillControl.GetEmptyEquipSkill());
                                        pPlayerSkill.lstManager = pSoundManager.lstManager;
                                        pPlayerSkill.StartEffect();
                                        pPlayerSkill.Start();

                                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                    }

                                    // The roll rotation is applied last, after collision, skill
                                    // cancellation and character extras are settled.
                                    m_pUnit.RollRotation();
                                }
                                break;

                            case e_State.Attack:
                            case e_State.Attack2:
                            case e_State.Attack3:
                            case e_State.Attack4:
                            case e_State.Attack5:
                                {
                                    // The sound number comes from the state: Attack uses 1 through
                                    // its own formula, Attack2 gives 2 and each later attack state
                                    // adds its enum distance from Attack2, so the sound keys
                                    // follow the order of the Attack2 to Attack5 enum values.
                                    TrailEnable(eCurrentState, true);

                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    if(eCurrentState == e_State.Attack)
                                        pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격" + ((int)eCurrentState-(int)e_State.Attack+1), false);
                                    else
                                        pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격" + ((int)eCurrentState-(int)e_State.Attack2+2), false);

                                    SetAnimState(e_State.None, false);

                                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                                    CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                                    // The swing turns toward the nearest enemy only when it lies
                                    // within fSearchRange; otherwise the unit keeps its current
                                    // facing.
                                    CUnit pNearestEnemy = pUnitMenager.SearchToNearestEnemy(m_pUnit);
                                    if(pNearestEnemy != null && Vector3.Distance(m_pUnit.pMove.vPosition, pNearestEnemy.pMove.vPosition) < m_pUnit.pPlayerInfo.fSearchRange)
                                    {
                                        m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pNearestEnemy.pMove.vPosition);
                                        m_pUnit.pMove.v2UIPosition = Vector2.zero;
                                    }

                                    // Index into the per-combo decision times: Attack maps to 0
                                    // and Attack2 to 1, with each later state adding its enum
                                    // offset from Attack2.
                                    int iStateIndex = 0;
                                    if(eCurrentState != e_State.Attack)
                                        iStateIndex = (int)eCurrentState-(int)e_State.Attack2+1;

                                    // 충돌 켜는 시간 셋팅
                                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                                    // The weapon window opens at the configured start time, or at
                                    // 20% of the motion length when none is set, scaled by
                                    // animator speed: a 1.0 s motion with no setting at speed 2
                                    // opens after 0.2 / 2 = 0.1 s. A speed of 0 leaves the time
                                    // unscaled, which avoids dividing by zero.
                                    float fCollisionTime = m_pUnit.sCharacterInfo.GetAttackStartDecisionTime(iStateIndex);
                                    if(fCollisionTime == 0f)
                                    {
                                        fCollisionTime = m_pUnit.fEndMotionTime * 0.2f;
                                    }
                                    if(GetSpeed() != 0f)
                                    {
                                        fCollisionTime /= GetSpeed();
                                    }
                                    // Pending collision triggers of the previous swing are removed
                                    // first, so a leftover enable or disable from an interrupted
                                    // combo step cannot fire inside this swing's window.
                                    pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
                                    pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fCollisionTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, (int)eCurrentState));

                                    // 충돌 끄는 시간 셋팅
                                    float fDisableCollisionTime = m_pUnit.sCharacterInfo.GetAttackEndDecisionTime(iStateIndex);
                                    // The window closes at the configured end time, or at the end
                                    // of the motion when none is set, scaled by speed the same
                                    // way; with a 0.8 s motion at speed 1.25 it closes after 0.64
                                    // s.
                                    if(fDisableCollisionTime == 0f)
                                    {
                                        fDisableCollisionTime = m_pUnit.fEndMotionTime;
                                    }
                                    if(GetSpeed() != 0f)
                                    {
                                        fDisableCollisionTime /= GetSpeed();
                                    }
                                    // The hit list is emptied per swing, so units hit by the
                                    // previous combo step can be hit again by this one.
                                    m_pUnit.pPlayerInfo.lstHitUnitIndex.Clear();
                                    pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fDisableCollisionTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0));

                                    // xiao lunges when the weapon window opens: Attack2 moves 1
                                    // unit and Attack3 1.75 units forward over 0.1 s. If
                                    // bXiaoRollAttack3 is set, Attack3 also refunds 35% of the
                                    // avoid cooldown to the gauge, 1.4 for a cooldown of 4; the
                                    // flag is cleared when Attack3 is left.
                                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
                                    {
                                        if(eCurrentState == e_State.Attack2)
                                        {
                                            pTriggerManager.CreateTrigger(new CTriggerMove(Time.time + fCollisionTime, 0.1f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * 1f, true, 0f, false));
                                        }
                                        else if(eCurrentState == e_State.Attack3)
                                        {
                                            if(m_pUnit.pPlayerInfo.bXiaoRollAttack3)
                                            {
                                                m_pUnit.pPlayerInfo.fAvoidGage += m_pUnit.pPlayerInfo.fAvoidCoolTime * 0.35f;
                                            }
                                            pTriggerManager.CreateTrigger(new CTriggerMove(Time.time + fCollisionTime, 0.1f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * 1.75f, true, 0f, false));
                                        }
                                    }
                                    else if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                                    {
                                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                    }
                                    
                                    // Melee characters with a missile also fire one. The auto
                                    // target is set to the nearest enemy in range, or to zero for
                                    // none, because UpdateAttackShoot reads the auto target to
                                    // aim.
                                    if(m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee && m_pUnit.sCharacterInfo.iMissileIndex != 0)
                                    {
                                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                        if(pNearestEnemy != null && Vector3.Distance(m_pUnit.pMove.vPosition, pNearestEnemy.pMove.vPosition) < m_pUnit.pPlayerInfo.fSearchRange)
                                        {
                                            pUIManager.pGamePlayUI.SetAutoTarget(pNearestEnemy.pMove.vPosition);
                                        }
                                        else
                                        {
                                            pUIManager.pGamePlayUI.SetAutoTarget(Vector3.zero);
                                        }
                                        UpdateAttackShoot(eCurrentState);
                                    }
                                }
                                break;

                            case e_State.DashStart:
                                {
                                    // The whole dash needs a valid target index; without a target
                                    // only the request is cleared and the unit stays in place.
                                    SetAnimState(e_State.None, false);

                                    CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                                    CUnit pTarget = pUnitMenager.GetUnit(m_pUnit.pPlayerInfo.iDashTargetIndex);
                                    if(pTarget != null)
                                    {
                                        m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pTarget.pMove.vPosition);
                                        m_pUnit.pMove.v2UIPosition = Vector2.zero;

                                        // The dash stops 1 unit short of the target, slimemong 0.5
                                        // short. Move duration is distance / 20, or / 10 for kayla
                                        // and ginger, and DashMid is triggered once it elapses: a
                                        // target 11 units away gives 10 units and 0.5 s, or 1.0 s
                                        // for kayla.
                                        float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition) - 1f;
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                                        {
                                            fDistance += 0.5f;
                                        }
                                        float fSpeed = fDistance / 20f;
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla ||
                                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
                                        {
                                            fSpeed = fDistance / 10f;
                                        }
                                        // The end point lies fDistance along the bearing from
                                        // CalDegree; 0.017453292 is pi / 180, converting the
                                        // degrees to radians. CDefine.fTemp and v3Temp are shared
                                        // static scratch values, but Vector3 is a struct, so the
                                        // trigger keeps its own copy of the destination.
                                        CDefine.fTemp = 360f-CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, pTarget.pMove.vPosition.x, pTarget.pMove.vPosition.z);
                                        CDefine.v3Temp = Vector3.zero;
                                        CDefine.v3Temp.x = (-1f*fDistance * Mathf.Cos(CDefine.fTemp*0.017453292f)) + m_pUnit.pMove.vPosition.x;
                                        CDefine.v3Temp.z = (fDistance * Mathf.Sin(CDefine.fTemp*0.017453292f)) + m_pUnit.pMove.vPosition.z;

                                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fSpeed, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true, 0f, false));
                                        pTriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + fSpeed, 0f, m_pUnit.iIndex, e_State.DashMid));

                                        PlayRaise();
                                        
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                                        {
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                        }
                                    }
                                }
                                break;

                            case e_State.DashEnd:
                                {
                                    // DashEnd opens the weapon window at once, passing 10 where
                                    // melee attacks pass their state, and closes it after the
                                    // motion length scaled by animator speed. It plays the same
                                    // sound key the Attack state builds for number 1.
                                    SetAnimState(e_State.None, false);

                                    TrailEnable(eCurrentState, true);

                                    // dash end
                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1", false);

                                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                                    float fCollisionTime = 0f;

                                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                                    pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
                                    pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fCollisionTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 10));

                                    float fDisableCollisionTime = m_pUnit.fEndMotionTime;
                                    if(GetSpeed() != 0f)
                                    {
                                        fDisableCollisionTime /= GetSpeed();
                                    }
                                    pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fDisableCollisionTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0));
                                }
                                break;

                            case e_State.Hit:
                            case e_State.HitByAttack:
                                {
                                    // Hit reactions and end states only consume the request; their
                                    // flags are cleared on exit from Hit or on entering Idle, Run
                                    // or AttackReady.
                                    SetAnimState(e_State.None, false);
                                }
                                break;

                            case e_State.Die:
                            case e_State.Win:
                            case e_State.Lose:
                            case e_State.mon_crying:
                                {
                                    SetAnimState(e_State.None, false);
                                }
                                break;
                        }

                        if(eCurrentState != e_State.None)
                            m_ePrevState = eCurrentState;
                    }

                    // Exit detection uses its own stored state, m_iPrevCurrentState, separate from
                    // the entry tracker, so exit work runs once whenever this frame's state
                    // differs from the last one recorded here.
                    if(m_iPrevCurrentState != (int)eCurrentState)
                    {
                        # region ON EXIT
                        // Leaving the melee motions for a non-melee state cancels pending
                        // collision triggers and switches the weapon off, so an interrupted swing
                        // (for example by a hit) cannot leave its hitbox active. Moving from one
                        // melee motion to another keeps them.
                        if(AttackMeleeMotion((e_State)m_iPrevCurrentState) && !AttackMeleeMotion(eCurrentState))
                        {
                            m_pUnit.SetAnimSubState(0f);

                            // 충돌 끄는 시간 셋팅
                            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
                            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                        }

                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                           m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
                        {
                            // The arrow stays visible across attack motions and is hidden only
                            // when the unit moves to a state outside them.
                            if(AttackTotalMotion((e_State)m_iPrevCurrentState) && !AttackTotalMotion(eCurrentState))
                            {
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
                            }
                        }

                        // pica and mari reset the animator sub state after leaving AttackShoot.
                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
                        {
                            if((m_iPrevCurrentState == (int)e_State.AttackShoot) && eCurrentState != e_State.AttackShoot)
                            {
                                m_pUnit.SetAnimSubState(0f);
                            }
                        }

                        if(m_iPrevCurrentState == (int)e_State.Attack3 && eCurrentState != e_State.Attack3)
                        {
                            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
                            {
                                m_pUnit.pPlayerInfo.bXiaoRollAttack3 = false;
                            }
                        }

                        if((m_iPrevCurrentState == (int)e_State.Hit) && eCurrentState != e_State.Hit)
                        {
                            m_pUnit.pUnitInfo.bHitted = false;
                            m_pUnit.pUnitInfo.bRoll = false;
                        }

                        // Leaving the roll requests Idle, re-picks speed for the new state and
                        // clears hit and roll flags. It switches body collision back on and grants
                        // at least 30 ms of final-shot invulnerability, leaving a longer window
                        // that is already running unchanged.
                        if(m_iPrevCurrentState == (int)e_State.Roll && eCurrentState != e_State.Roll)
                        {
                            m_pUnit.SetAnimState((int)e_State.Idle, false);
                            SetUserCurrentMotionSpeed(eCurrentState);

                            m_pUnit.pUnitInfo.bHitted = false;
                            m_pUnit.pUnitInfo.bRoll = false;

                            m_pUnit.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);

                            if(m_pUnit.pUnitInfo.fUnBeatableFinalShot < Time.time)
                            {
                                m_pUnit.pUnitInfo.fUnBeatableFinalShot = Time.time + 0.03f;
                            }
                        }
#endregion

                        m_iPrevCurrentState = (int)eCurrentState;
                    }

                    #region ON UPDATE
                    // Jam check: every 0.1 s the position is stored by time. If any sample older
                    // than 0.5 s lies within 1 unit (2D) of the current spot, the unit is stuck: a
                    // sample at (0,0) from 0.6 s ago with the unit now at (0.4,0.3) gives distance
                    // 0.5 and counts. Priority then drops to 97 for 0.3 s and the history is
                    // cleared.
                    if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
                    {
                        // The 0.1 s gate also keeps the time keys distinct, so Dictionary.Add
                        // never meets the key already added on entry in the same frame.
                        if(m_pUnit.pMove.fSaveRunPosTime + 0.1f < Time.time)
                        {
                            m_pUnit.pMove.fSaveRunPosTime = Time.time;
                            m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);
                                
                            bool bStopAreaJam = false;
                            foreach(float fTime in m_pUnit.pMove.dicSaveRunPosition.Keys)
                            {
                                if(fTime + 0.5f < Time.time && CDefine.GetDistance2D(m_pUnit.pMove.dicSaveRunPosition[fTime], m_pUnit.pMove.vPosition) < 1f)
                                {
                                    bStopAreaJam = true;
                                    break;
                                }
                            }

                            if(bStopAreaJam)
                            {
                                NavMeshAgentAvoidancePriority(97);
                                m_pUnit.pMove.dicSaveRunPosition.Clear();
                                StartCoroutine(ResetAvoidancePriority(0.3f));
                            }
                        }
                    }

                    // Per-frame work for the current state; the attack and roll cases are
                    // deliberately empty.
                    switch(eCurrentState)
                    {
                        case e_State.AttackReady:
                        case e_State.AttackIdle:
                        case e_State.AttackShoot:
                            {
                            }
                            break;

                        case e_State.Idle:
                        case e_State.Run:
                            {
                                // If the unit holds a no-target buff skill but none of
                                // crow1_Flare, crow4_Napalm or fekda1, it is held still, and the
                                // animator receives zero speed and direction.
                                CPlayerSkill pFlareSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.crow1_Flare);
                                CPlayerSkill pClusterSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.crow4_Napalm);
                                CPlayerSkill pBlade = m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fekda1);

                                CPlayerSkill pNoneTargetbuff = m_pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill();

                                if(pFlareSkill == null && pClusterSkill == null && pBlade == null && pNoneTargetbuff != null)
                                {
                                    m_pUnit.pMove.fSpeed = 0f;
                                    m_pUnit.pMove.v2Direction = Vector2.zero;
                                    m_pUnit.pMove.v2UIPosition = Vector2.zero;

                                    SetMoveSpeed(m_pUnit.pMove.fSpeed);
                                    SetMoveX(m_pUnit.pMove.v2Direction.x);
                                    SetMoveZ(m_pUnit.pMove.v2Direction.y);
                                }
                                else
                                {
                                    if(!m_pUnit.pUnitInfo.bMotionStop)
                                    {
                                        // A non-zero stick direction turns the visual to face it;
                                        // the angle is 360 minus CalDegree of (-y, x), and the
                                        // rotation is reset before the new one is set.
                                        if(m_pUnit.pMove.v2UIPosition != Vector2.zero)
                                        {
                                            CDefine.fTemp3 = 360f-CDefine.CalDegree(0f, 0f, -m_pUnit.pMove.v2UIPosition.y, m_pUnit.pMove.v2UIPosition.x);
                                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            pVisualManager.ResetRotation(m_pUnit.sVisualIndex);
                                            pVisualManager.SetRotation(m_pUnit.sVisualIndex, new Vector3(0f, CDefine.fTemp3, 0f));
                                        }
                                        // The animator's move parameters take the unit's current
                                        // speed and direction each frame unless motion is stopped,
                                        // in which case they are all zeroed.
                                        SetMoveSpeed(m_pUnit.pMove.fSpeed);
                                        SetMoveX(m_pUnit.pMove.v2Direction.x);
                                        SetMoveZ(m_pUnit.pMove.v2Direction.y);

                                        if(m_pUnit.pMove.fSpeed != 0f)
                                        {
                                            CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                            // While moving, the looping motion sound keeps playing
                                            // and dust is spawned every 0.3 s; when speed drops to
                                            // zero, that loop and one more motion sound are
                                            // stopped.
                                            pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "달리기", true);

                                            m_fRaiseTime += Time.deltaTime;
                                            if(0.3f < m_fRaiseTime)
                                            {
                                                m_fRaiseTime = 0f;
                                                PlayRaise();
                                            }
                                        }
                                        else
                                        {
                                            CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                            pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "달리기");
                                            pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "걷기");
                                        }
                                    }
                                    else
                                    {
                                        SetMoveSpeed(0f);
                                        SetMoveX(0f);
                                        SetMoveZ(0f);
                                    }
                                }
                            }
                            break;

                        case e_State.Roll:
                            {
                            }
                            break;

                        // In PVP the dash ends early once the target is within 1 unit (0.5 for
                        // slimemong, the same margins DashStart leaves short) and the unit is
                        // alive. The pending move and state-change triggers are dropped and
                        // DashMid is set right away.
                        case e_State.DashStart:
                        case e_State.DashMid:
                            {
                                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                                if(pMapManager.sMapInfo.IsPVP())
                                {
                                    CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                                    CUnit pTarget = pUnitMenager.GetUnit(m_pUnit.pPlayerInfo.iDashTargetIndex);
                                    if(pTarget != null)
                                    {
                                        float fDistance = 1f;
                                        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                                        {
                                            fDistance = 0.5f;
                                        }
                                        if(Vector3.Distance(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition) <= fDistance && m_pUnit.pUnitInfo.fHP > 0f)
                                        {
                                            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
                                            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerAnimStateChange));
                                            m_pUnit.SetAnimState((int)e_State.DashMid);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    #endregion

                    // Called only for user-type units while playing, after the state machine, so
                    // alpha changes see this frame's invulnerability times.
                    UnBeatableTimeColor();
                }
                break;
        }

        // Runs for every unit that got past the play-state check, whatever its type: ranged units
        // call AttackShoot and mage units call AttackMagic each frame, and melee units call
        // neither.
        if(m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range)
        {
            m_pUnit.AttackShoot();
        }
        else if(m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
        {
            m_pUnit.AttackMagic();
        }
    }

    /// <summary>
    /// After the delay the priority is chosen from the current state at that moment, so a unit that
    /// has stopped meanwhile returns to 98 rather than 99.
    /// </summary>
    private IEnumerator ResetAvoidancePriority(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        e_State eCurrentState = GetAnimState();
        if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
        {
            NavMeshAgentAvoidancePriority(99);
        }
        else
        {
            NavMeshAgentAvoidancePriority(98);
        }
    }

    /// <summary>
    /// Fires one attack. Roll shots are throttled to one every 0.2 s. Mage units send one missile
    /// per stored charge; other units build a ray from the joypad mode and spawn a spread of
    /// missiles. In both paths a held skill may take the shot first, and afterwards shot count,
    /// trails, arrow renderer and pica/mari charges are updated.
    /// </summary>
    public void UpdateAttackShoot(e_State eCurrentState, bool _bRoll = false)
    {
        if(_bRoll == true)
        {
            if(Time.time < m_fPicaRollUpdateAttackShoot)
                return;
            m_fPicaRollUpdateAttackShoot = Time.time + 0.2f;
        }

        string strEffectSocket = "ArrowSocket";
        // pica and mari alternate between two sockets through the fire switch, which flips at the
        // end of every completed shot.
        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
        {
            if(m_btPicaFireSwitch == true)
            {
                strEffectSocket = "ArrowSocket2";
            }
        }

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        // The UI muzzle effect is skipped for melee characters with a missile and for gang.
        if(m_pUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.melee || m_pUnit.sCharacterInfo.iMissileIndex == 0)
        {
            if(m_pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.gang)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.ShootEffect(m_pUnit.pVisual.dicBipSocket[strEffectSocket].position);
            }
        }
        
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        // The sound started on entering AttackReady is stopped before the firing sound plays.
        pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "조준");
        pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "발사", false);
                        
        Ray ray = new Ray();
        if(m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
        {
            // Mage shots need at least one charge; with none, only the common steps after the
            // branch run.
            float fMageChargeDelay = 0f;
            if(m_pUnit.pPlayerInfo.btChargeCount > 0)
            {
                CUnit pTarget = null;
                List<Vector3> lstPosition = new List<Vector3>();
                // Candidate targets are every unit that AttackAble accepts within fSearchRange,
                // measured in 2D, in the unit manager's list order.
                for(int i=0; i<pUnitMenager.lstUnit.Count; i++)
                {
                    pTarget = pUnitMenager.lstUnit[i];
                    if(pUnitMenager.AttackAble(m_pUnit, pTarget, true, true, false))
                    {
                        float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);
                        if(fDistance <= m_pUnit.pPlayerInfo.fSearchRange)
                        {
                            lstPosition.Add(pTarget.pMove.vPosition);
                        }
                    }
                }

                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_pUnit.sCharacterInfo.iMissileIndex);
                Vector3 v3StartPosition = m_pUnit.pVisual.dicBipSocket[strEffectSocket].position;
                byte btMax = m_pUnit.pPlayerInfo.btChargeCount;
                bool bStopMotion = false;
                for(byte j=0; j<btMax; j++)
                {
                    Vector3 v3Position = Vector3.zero;
                    byte btTargetIndex = 0;
                    // Charge j aims at the j-th candidate; once candidates run out, a random one
                    // is picked, and with no candidates at all it fires 50 units ahead of the
                    // visual. With 2 candidates and 3 charges, charges 0 and 1 take their own
                    // targets and charge 2 a random one.
                    if(lstPosition.Count > 0)
                    {
                        if(lstPosition.Count <= j)
                        {
                            btTargetIndex = (byte)UnityEngine.Random.Range(0, lstPosition.Count);
                        }
                        else
                        {
                            btTargetIndex = j;
                        }
                        v3Position = lstPosition[btTargetIndex];
                    }
                    else
                    {
                        v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * 50f;
                    }
                    
                    // Only the first charge turns the unit, toward its own target, and only when
                    // motion is not stopped.
                    if(bStopMotion == false)
                    {
                        bStopMotion = true;

                        if(!m_pUnit.pUnitInfo.bMotionStop)
                        {
                            m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, v3Position);
                            m_pUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                    }
                    
                    if(sMissileInfo.iIndex != 0)
                    {
                        Vector3 v3Temp2 = v3Position - v3StartPosition;
                        Vector3 v3Direction = v3Temp2.normalized;
                        ray = new Ray(v3StartPosition, v3Direction);

                        float fAimTime = 1f;
                        float fPercent = CDefine.CalPercent(fAimTime, Time.time - m_fAttackReadyStartTime);
                        SetAimPercent(fPercent);
                        // If a held skill fires with this ray, the loop ends, so the remaining
                        // charges are kept for later.
                        if(SkillShoot(ray))
                        {
                            break;
                        }

                        float fChargeRotationStart = 0f;
                        float fDirection = 0f;

                        // Charges cycle through three launch offsets: j % 3 = 0 fires from the
                        // socket itself, 1 starts 0.5 units off at +90 degrees, and 2 at +270
                        // degrees. The fifth charge (j = 4) therefore takes the 90-degree offset.
                        int iWeaponSelect = Mathf.FloorToInt(j % 3);
                        if(iWeaponSelect == 0)
                        {
                            fChargeRotationStart = 0f;
                        }
                        else if(iWeaponSelect == 1)
                        {
                            fChargeRotationStart = 90f;
                            fDirection = 0.5f;
                        }
                        else if(iWeaponSelect == 2)
                        {
                            fChargeRotationStart = 270f;
                            fDirection = 0.5f;
                        }

                        Vector3 v3Origin = ray.origin;
                        Vector3 v3RayPosition = ray.origin + ray.direction * 100f;

                        // For the first offset the distance is 0, so the origin stays put even
                        // when this block runs.
                        if(fChargeRotationStart != 0f || ray.origin != Vector3.zero)
                        {
                            CDefine.fTemp = 360f-CDefine.CalDegree(v3Origin.x, v3Origin.z, v3RayPosition.x, v3RayPosition.z) + fChargeRotationStart;
                            v3Origin.x = (-1f*fDirection * Mathf.Cos(CDefine.fTemp*0.017453292f)) + v3Origin.x;
                            v3Origin.z = (fDirection * Mathf.Sin(CDefine.fTemp*0.017453292f)) + v3Origin.z;
                        }
                        // The missile aims at a point 10 units along the ray and starts from the
                        // offset origin. Each charge is delayed 0.1 s more than the one before,
                        // giving 0, 0.1 and 0.2 s for three charges, and one charge is used per
                        // missile.
                        pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * 10f, 
                            sMissileInfo.iIndex, sMissileInfo.strLaunchSound, 0, Time.time + fMageChargeDelay, 
                            strEffectSocket, Vector3.zero, v3Origin, CUnit.e_UnitType.user);
                        
                        m_pUnit.pPlayerInfo.btChargeCount--;
                        fMageChargeDelay += 0.1f;
                    }
                }
            }
        }
        else
        {
            // pica and mari cannot fire without charges; the return skips the shot count, trail
            // and fire-switch update at the end.
            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                if(m_pUnit.pPlayerInfo.btChargeCount == 0)
                {
                    return;
                }
            }

            if(CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
            {
                // normal
                Vector3 v3Temp4 = m_pUnit.pVisual.dicBipSocket[strEffectSocket].position;

                // Normal joypad: the ray runs from the socket toward the auto target; with no
                // target it aims 50 units ahead along this component's forward.
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                Vector3 v3Target = pUIManager.pGamePlayUI.GetAutoTarget();

                if(v3Target == Vector3.zero)
                {
                    v3Target = m_pUnit.pVisual.pTransform.position + transform.forward * 50f;
                }
                Vector3 v3Temp3 = v3Target - v3Temp4;
                Vector3 v3Direction = v3Temp3.normalized;
                ray = new Ray(v3Temp4, v3Direction);
            }
            else if(CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot || 
                    CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp)
            {
                //moving or warming up
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                
                // Moving-shot and warm-up modes aim at the crosshair: "Hit_wind_001_set" is moved
                // onto "aim_set", and a ray is cast from the main camera through that UI point.
                // When the unit manager reports a non-zero hit point, the ray is rebuilt from the
                // socket toward it.
                Vector3 v3Reset = pUIManager.pGamePlayUI.GetLocalPosition("aim_set");
                pUIManager.pGamePlayUI.SetLocalPosition("Hit_wind_001_set", v3Reset);

                Vector3 v3ScreenPoint = CDefine.ConvertPosUItoScreen(v3Reset);
                ray = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).ScreenPointToRay(v3ScreenPoint);

                Vector3 v3HitPosition = pUnitMenager.GetHitPoint();
                if(v3HitPosition != Vector3.zero)
                {
                    Vector3 v3StartPosition = m_pUnit.pVisual.dicBipSocket[strEffectSocket].position;
                    Vector3 v3Temp2 = v3HitPosition - v3StartPosition;
                    Vector3 v3Temp4 = v3Temp2.normalized;
                    ray = new Ray(v3StartPosition, v3Temp4);
                }
            }
            else
            {
                //simple
                Vector3 v3ScreenPoint = new Vector3();
                // Any other joypad type aims through the centre of the screen: on a 1920x1080
                // screen the ray goes through pixel (960, 540).
                v3ScreenPoint.x = Screen.width * 0.5f;
                v3ScreenPoint.y = Screen.height * 0.5f;
                v3ScreenPoint.z = 0f;
                ray = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).ScreenPointToRay(v3ScreenPoint);
            }

            // The aim percent comes from the time since AttackReady measured against 1 second and
            // is capped at 1 by SetAimPercent.
            float fAttackReadyDelay = 1f;
            float fPercent2 = CDefine.CalPercent(fAttackReadyDelay, Time.time - m_fAttackReadyStartTime);
            SetAimPercent(fPercent2);

            // A held skill that fires with this ray replaces the normal missile; the return also
            // skips the shot count, trails and fire-switch update.
            if(SkillShoot(ray))
            {
                return;
            }

            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

            // shura's Attack3 uses the next missile index after its usual one, and huma with skin
            // 1060 starts from iMissileIndex2 instead.
            int iMissilePlusNumber = 0;
            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura && eCurrentState == e_State.Attack3)
            {
                iMissilePlusNumber = 1;
            }

            int iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex + iMissilePlusNumber;
            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && m_pUnit.pCharacter.iSkin == 1060)
            {
                iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex2 + iMissilePlusNumber;
            }
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);

            // A missile index the manager returns as 0 means nothing is fired, but the common
            // steps after this branch still run.
            if(sMissileInfo.iIndex != 0)
            {
                // A passive may trigger on a ranged attack, using a value from CRandomTable; when
                // it does, its launcher trigger starts now, and a passive with its own missile
                // index replaces the missile fired below.
                stSkillPassive sSkillPassive = m_pUnit.pPlayerInfo.SkillRunPassive(e_InvokeType.rangeAttack, CSingleton<CRandomTable>.Instance.GetRandom(48, 0, 101));
                if(sSkillPassive.iIndex != 0)
                {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerPassiveLauncher(Time.time, 0f, sSkillPassive.iIndex, m_pUnit.iIndex));
                    
                    if(sSkillPassive.iMissileIndex != 0)
                    {
                        sMissileInfo = pMissileManager.GetMissileInfo(sSkillPassive.iMissileIndex);
                    }
                }

                // Distance along the ray of the target point handed to each missile; huma, pica,
                // mari and melee characters with a missile use their search range instead.
                float fOriginYPosition = 10f;    // game play umg에서 crosshair y값 조정하려면 이 값도 같이 변경해줘야함!
                if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari ||
                    (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee && m_pUnit.sCharacterInfo.iMissileIndex != 0))
                {
                    fOriginYPosition = m_pUnit.pPlayerInfo.fSearchRange;
                }

                // Missiles spread out symmetrically: i = 0, 1, 2, 3, 4 give interval factors 0, 1,
                // -1, 2, -2 times v3Interval, and each missile starts fDiffDelayTime later than
                // the previous one after fFirstDelayTime.
                for(byte i=0, btMax = sMissileInfo.btCount; i<btMax; i++)
                {
                    int iIntervalIndex = i;
                    if(i%2 == 0)
                    {
                        iIntervalIndex = iIntervalIndex / 2 * -1;
                    }
                    else
                    {
                        iIntervalIndex = iIntervalIndex / 2 + 1;
                    }
                    Vector3 v3Interval = sMissileInfo.v3Interval;
                    v3Interval *= (float)iIntervalIndex;

                    // huma retargets every missile: the candidate list is rebuilt per missile and
                    // missile i aims at candidate i, a random candidate past the end of the list,
                    // or 50 units ahead when there is none.
                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                    {
                        CUnit pTarget = null;
                        List<Vector3> lstPosition = new List<Vector3>();
                        for(int j=0; j<pUnitMenager.lstUnit.Count; j++)
                        {
                            pTarget = pUnitMenager.lstUnit[j];
                            if(pUnitMenager.AttackAble(m_pUnit, pTarget, true, true, false))
                            {
                                float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);
                                if(fDistance <= m_pUnit.pPlayerInfo.fSearchRange)
                                {
                                    lstPosition.Add(pTarget.pMove.vPosition);
                                }
                            }
                        }

                        Vector3 v3StartPosition = m_pUnit.pVisual.dicBipSocket[strEffectSocket].position;
                        Vector3 v3Position = Vector3.zero;
                        byte btTargetIndex = 0;
                        if(lstPosition.Count > 0)
                        {
                            if(lstPosition.Count <= i)
                            {
                                btTargetIndex = (byte)UnityEngine.Random.Range(0, lstPosition.Count);
                            }
                            else
                            {
                                btTargetIndex = i;
                            }
                            v3Position = lstPosition[btTargetIndex];
                        }
                        else
                        {
                            v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * 50f;
                        }
                        Vector3 v3Temp2 = v3Position - v3StartPosition;
                        Vector3 v3Direction = v3Temp2.normalized;
                        ray = new Ray(v3StartPosition, v3Direction);
                    }

                    // Roll shots pass an empty socket name to the missile instead of the effect
                    // socket.
                    if(_bRoll == true)
                    {
                        strEffectSocket = string.Empty;
                    }

                    Vector3 v3Temp4 = ray.origin + ray.direction * fOriginYPosition;
                    // fekda's missiles aim at the auto target, or fOriginYPosition ahead along
                    // this component's forward when there is none, instead of a point along the
                    // ray.
                    if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda)
                    {
                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        v3Temp4 = pUIManager.pGamePlayUI.GetAutoTarget();
                        if(v3Temp4 == Vector3.zero)
                        {
                            v3Temp4 = m_pUnit.pVisual.pTransform.position + transform.forward * fOriginYPosition;
                        }
                    }
                    pMissileManager.CreateMissile(m_pUnit, null, v3Temp4, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, 0, Time.time + sMissileInfo.fFirstDelayTime + (i * sMissileInfo.fDiffDelayTime), strEffectSocket, sMissileInfo.v3StartPosition, Vector3.zero, CUnit.e_UnitType.user, v3Interval);
                }
            }
        }

        // Shots count only during normal play, and not when the next event state is the result.
        if(CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING && CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT)
        {
            m_pUnit.pPlayerInfo.iShootCount++;
        }

        // After firing, trails are switched on as for AttackShoot, whatever state triggered the
        // shot.
        TrailEnable(e_State.AttackShoot, true);

        // The arrow of freyja and megrez is hidden and huma's weapon shown after a shot, except
        // while a boss-appearance event runs.
        if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
        {
            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
               m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
            }

            if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
            }
        }

        if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
        {
            // Each pica/mari shot flips the socket and uses one charge. While a fever trigger
            // exists, charges are refilled to the maximum right away; otherwise reaching zero
            // plays a one-shot sound with 0.5 as its extra argument.
            m_btPicaFireSwitch = !m_btPicaFireSwitch;
            m_pUnit.pPlayerInfo.btChargeCount--;

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            if(pTriggerManager.IsExistTrigger(m_pUnit.iIndex, typeof(CTriggerFever)))
            {
                m_pUnit.pPlayerInfo.btChargeCount = m_pUnit.pPlayerInfo.btChargeMax;
            }

            if(m_pUnit.pPlayerInfo.btChargeCount == 0)
            {
                pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "장전", false, 0.5f);
            }
        }
    }

    /// <summary>
    /// Sets trail emission for a state. jaina's Skill4 leaves both trails as they are. _trail1
    /// always follows bEnable. For kayla, _trail2 follows bEnable only in skill states whose name
    /// contains "5" and is forced off otherwise; for everyone else it follows bEnable too.
    /// </summary>
    private void TrailEnable(e_State eCurrentState, bool bEnable)
    {
        if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jaina && eCurrentState == e_State.Skill4)
        {
            return;
        }

        if(_trail1 != null)
        {
            _trail1.Emit = bEnable;
        }

        bool bExistSecondTrail = false;
        bool bSecondTrail = false;
        if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla)
        {
            bExistSecondTrail = true;
            if(SkillMotion(eCurrentState) && eCurrentState.ToString().Contains("5"))
            {
                bSecondTrail = true;
            }
        }

        if(bExistSecondTrail)
        {
            if(bSecondTrail)
            {
                if(_trail2 != null)
                {
                    _trail2.Emit = bEnable;
                }
            }
            else
            {
                if(_trail2 != null)
                {
                    _trail2.Emit = false;
                }
            }
        }
        else
        {
            if(_trail2 != null)
            {
                _trail2.Emit = bEnable;
            }
        }
    }

    /// <summary>
    /// Regeneration runs on the physics step, and only for a bound unit with an animator during
    /// play.
    /// </summary>
    void FixedUpdate()
    {
        if(pAnimator == null)
            return;

        if(m_pUnit == null)
            return;

        if(CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
            return;

        RecoverHP();
        RecoverSkillGage();
    }

    /// <summary>
    /// Adds fRecoverHP once every 10 seconds, capped at max HP; nothing happens while the unit is
    /// dead or the rate is 0.
    /// </summary>
    private void RecoverHP()
    {
        if(m_pUnit.pPlayerInfo.bDied == true)
            return;

        if(m_pUnit.pPlayerInfo.fRecoverHP == 0f)
            return;

        // Full HP keeps pushing the timer forward, so the first tick comes 10 seconds after HP
        // last stood at full, not immediately after damage.
        if(m_pUnit.pPlayerInfo.fMaxHP == m_pUnit.pPlayerInfo.fHP)
        {
            m_fRecoverHPTime = Time.time;
            return;
        }

        if(m_fRecoverHPTime + 10f < Time.time)
        {
            m_fRecoverHPTime = Time.time;
            
            // Overflow is clamped: max 100, HP 95 and rate 10 give 105, stored as 100.
            m_pUnit.pPlayerInfo.fHP += m_pUnit.pPlayerInfo.fRecoverHP;
            if(m_pUnit.pPlayerInfo.fMaxHP < m_pUnit.pPlayerInfo.fHP)
            {
                m_pUnit.pPlayerInfo.fHP = m_pUnit.pPlayerInfo.fMaxHP;
            }

            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            pUIManager.UpdateHPBarLabel(m_pUnit, 0f);

            CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            // For the local user's unit, the blood effect is refreshed when a tick lifts HP over
            // 30%: with max 100 and rate 10, going from 25 to 35 qualifies and going from 35 to 45
            // does not.
            if(m_pUnit.iIndex == pUnitMenager.GetUserUnit().iIndex && (m_pUnit.pPlayerInfo.fHP - m_pUnit.pPlayerInfo.fRecoverHP) / m_pUnit.pUnitInfo.fMaxHP * 100f <= 30f && m_pUnit.pPlayerInfo.fHP / m_pUnit.pUnitInfo.fMaxHP * 100f > 30f)
            {
                pUIManager.UpdateFXBlood(m_pUnit);
            }
        }
    }

    /// <summary>
    /// Charges the skill gauge only during normal play, not when the next event is a boss
    /// appearance, not before the fight UI start time and not while the unit is dead. Inside
    /// FixedUpdate, Unity's Time.deltaTime returns the fixed time step.
    /// </summary>
    private void RecoverSkillGage()
    {
        if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
        {
            return;
        }

        if(CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
        {
            return;
        }

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        if(Time.time < pUIManager.fFightUIStartTime)
        {
            return;
        }

        if(m_pUnit.pPlayerInfo.bDied == true)
            return;

        m_pUnit.pPlayerInfo.ChargeSkillGage(Time.deltaTime);
    }

    /// <summary>
    /// For the local user's unit, auto fire is reset when the unit manager's last hit type is not a
    /// unit.
    /// </summary>
    private void NormalAttack(CUnit pUnit, CCollisionProcess pCollision, Ray ray)
    {
        CUnitManager pUnitMenager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if(pUnit.iIndex == pUnitMenager.GetUserUnit().iIndex && pUnitMenager.GetHitType() != CCollisionProcess.cHitInfo.e_Type.unit)
        {
            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            pUIManager.pGamePlayUI.ResetAutoFire();
        }
    }

    /// <summary>
    /// Drives two alpha effects on the unit's skinned meshes. During fUnBeatableTime the alpha
    /// flips between 0.55 and 1 every 0.04 s, and during the huma roll window it is set to 0 or
    /// 0.55. Each effect writes full alpha once when its window ends.
    /// </summary>
    public void UnBeatableTimeColor()
    {
        if(CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
        {
            return;
        }

        if(CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
        {
            return;
        }

        if(m_pUnit.pUnitInfo.bDied)
        {
            return;
        }

        // un beatable time color
        if(Time.time < m_pUnit.pUnitInfo.fUnBeatableTime)
        {
            // About every 0.04 s of accumulated frame time one flash step runs; at 60 fps that is
            // every third frame.
            fUnBeatableTimeColorTime += Time.deltaTime;
            if(0.04f < fUnBeatableTimeColorTime)
            {
                fUnBeatableTimeColorTime = 0f;

                if(!m_bUnBeatableTimeColorA)
                {
                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0.55f);
                }
                else
                {
                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
                }
                m_bUnBeatableTimeColorA = !m_bUnBeatableTimeColorA;
            }
            m_bUnBeatableTimeColor = false;
        }
        else
        {
            if(!m_bUnBeatableTimeColor)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
                m_bUnBeatableTimeColor = true;
            }
        }

        // hanjo roll alpha
        if(Time.time < m_pUnit.pUnitInfo.fUnBeatableHanjoRoll)
        {
            // This block runs after the flash block, so during a huma roll its alpha wins over the
            // flash for the frame.
            if(Time.time < m_pUnit.pUnitInfo.fUnBeatableHanjoRollInvisible)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0f);
            }
            else
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0.55f);
            }
            m_bUnBeatableHanjoRoll = false;
        }
        else
        {
            if(!m_bUnBeatableHanjoRoll)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
                m_bUnBeatableHanjoRoll = true;
            }
        }
    }

    /// <summary>
    /// Returns true only when the skill in the selected slot accepts the ray; it then runs its
    /// after-shot step and removes the skill, and callers skip their normal missile.
    /// </summary>
    private bool SkillShoot(Ray ray)
    {
        CPlayerSkill pSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(m_pUnit.pPlayerInfo.btUseSkillSlot);
        if(pSkill != null)
        {
            if(pSkill.Shoot(ray))
            {
                pSkill.ShootAfterProcess();

                // remove skill
                m_pUnit.pPlayerInfo.RemoveSkillLeaveMaxSkillSlot();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Restores each outlined unit's shader and switches its weak point off, empties the map and
    /// gives "aim_round" back its original colour.
    /// </summary>
    private void ResetOutLineMonster()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        foreach(int iIndex in m_dicOutLineMonster.Keys)
        {
            CUnit pUnit = m_dicOutLineMonster[iIndex];
            if(pUnit != null)
            {
                pVisualManager.RestoreShader(pUnit.sVisualIndex);
                pUnit.EnableWeekPoint(false);
            }
        }
        m_dicOutLineMonster.Clear();

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.RevertOriginalColor("aim_round", false);
    }

    /// <summary>
    /// Spawns the dust effect at the unit's position and turns it to this component's rotation,
    /// resetting the effect's rotation first.
    /// </summary>
    public void PlayRaise()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisual pVisual = pUIManager.AddDamageFX("Prefabs/FX/FX_Raise", m_pUnit.pVisual.pTransform.position, 0f, 0f, false);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.ResetRotation(pVisual.sVisualIndex);
        pVisualManager.SetRotation(pVisual.sVisualIndex, transform.rotation);
    }

    /// <summary>
    /// With the default None the speed is chosen for the state GetAnimState reports; otherwise the
    /// given state wins.
    /// </summary>
    public void SetUserCurrentMotionSpeed(e_State eNextState = CAnimatorController.e_State.None)
    {
        e_State eCurrentState = GetAnimState();
        if(eNextState != CAnimatorController.e_State.None)
        {
            eCurrentState = eNextState;
        }

        switch(eCurrentState)
        {
            case e_State.Skill1:
            case e_State.Skill2:
            case e_State.Skill3:
            case e_State.Skill4:
            case e_State.Skill5:
            case e_State.Skill6:
            case e_State.Skill7:

            // CS_Second
            case e_State.S_Second1:
            case e_State.S_Second2:
            case e_State.S_Second3:
            case e_State.S_Second4:
            case e_State.S_Second5:
            case e_State.S_Second6:
            case e_State.S_Second7:
            // CS_Third
            case e_State.S_Third1:
            case e_State.S_Third2:
            case e_State.S_Third3:
            case e_State.S_Third4:
            case e_State.S_Third5:
            case e_State.S_Third6:
            case e_State.S_Third7:
            // CS_Fourth
            case e_State.S_Fourth1:
            case e_State.S_Fourth2:
            case e_State.S_Fourth3:
            case e_State.S_Fourth4:
            case e_State.S_Fourth5:
            case e_State.S_Fourth6:
            case e_State.S_Fourth7:
            // CS_Fifth
            case e_State.S_Fifth1:
            case e_State.S_Fifth2:
            case e_State.S_Fifth3:
            case e_State.S_Fifth4:
            case e_State.S_Fifth5:
            case e_State.S_Fifth6:
            case e_State.S_Fifth7:
                {
                    // Skill states take the skill level's fAnimSpeed, with 0 treated as 1. A
                    // missing or destroyed skill, and the combinations listed below, run at speed
                    // 1.
                    CPlayerSkill pSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill();
                    if(pSkill != null && !pSkill.bDestroyed)
                    {
                        bool bSkill6 = eCurrentState == CAnimatorController.e_State.Skill6 || eCurrentState == CAnimatorController.e_State.S_Fourth6;
                        // 콤보fix 진 스킬은 애니메이션 없음
                        if(pSkill.sSkillInfo.eType == stSkillInfo.e_Type.jin3_GerHap && (eCurrentState == CAnimatorController.e_State.Skill3 || eCurrentState == CAnimatorController.e_State.S_Fourth3) ||
                           pSkill.sSkillInfo.eType == stSkillInfo.e_Type.jin6_Baldo && bSkill6 ||
                           pSkill.sSkillInfo.eType == stSkillInfo.e_Type.mizar7_Baldo && bSkill6 ||
                           pSkill.sSkillInfo.eType == stSkillInfo.e_Type.jcob6_CounterUpperCut && bSkill6)
                        {
                            SetSpeed(1f); 
                        }
                        else
                        {
                            stSkillLevel pMasterSkill = m_pUnit.pCharacter.GetSkillLevel(pSkill.sSkillInfo.iIndex);
                            float fMotionSpeed = pMasterSkill.fAnimSpeed;
                            if(fMotionSpeed == 0f)
                            {
                                fMotionSpeed = 1f;
                            }
                            SetSpeed(fMotionSpeed); 
                        }
                    }
                    else
                    {
                        SetSpeed(1f);
                    }
                }
                break;

            case e_State.AttackReady:
            case e_State.AttackIdle:
            case e_State.AttackShoot:
            case e_State.Attack:
            case e_State.Attack2:
            case e_State.Attack3:
            case e_State.Attack4:
            case e_State.Attack5:
            case e_State.DashEnd:
                {
                    // All attack states and DashEnd play at fAttackSpeed, with 0 treated as 1.
                    float fAttackSpeed = m_pUnit.pPlayerInfo.fAttackSpeed;
                    if(fAttackSpeed == 0f)
                    {
                        fAttackSpeed = 1f;
                    }
                    SetSpeed(fAttackSpeed);
                }
                break;

            case e_State.Roll:
                {
                    // A roll plays at fAvoidDistance, multiplied by fAddMoveSpeed when that is
                    // non-zero: 1.2 and 1.5 give 1.8, while 1.2 and 0 give 1.2. Either result of 0
                    // is replaced by 1.
                    float fAvoidSpeed = m_pUnit.pPlayerInfo.fAvoidDistance;
                    if(fAvoidSpeed == 0f)
                    {
                        fAvoidSpeed = 1f;
                    }
                    SetSpeed(fAvoidSpeed);

                    if(m_pUnit.pPlayerInfo.fAddMoveSpeed != 0f)
                    {
                        fAvoidSpeed = m_pUnit.pPlayerInfo.fAddMoveSpeed * m_pUnit.pPlayerInfo.fAvoidDistance;
                        if(fAvoidSpeed == 0f)
                        {
                            fAvoidSpeed = 1f;
                        }
                        SetSpeed(fAvoidSpeed);
                    }
                }
                break;

            case e_State.Run:
                {
                    // Run plays at fMoveSpeed unless fAddMoveSpeed is non-zero, which replaces it
                    // rather than multiplying: 1.1 and 1.3 give 1.3.
                    float fMoveSpeed = m_pUnit.pPlayerInfo.fMoveSpeed;
                    if(fMoveSpeed == 0f)
                    {
                        fMoveSpeed = 1f;
                    }
                    SetSpeed(fMoveSpeed);

                    if(m_pUnit.pPlayerInfo.fAddMoveSpeed != 0f)
                    {
                        fMoveSpeed = m_pUnit.pPlayerInfo.fAddMoveSpeed;
                        if(fMoveSpeed == 0f)
                        {
                            fMoveSpeed = 1f;
                        }
                        SetSpeed(fMoveSpeed);
                    }
                }
                break;

            // Dash states and every state not listed above play at speed 1.
            case e_State.DashStart:
            case e_State.DashMid:
            default:
                {
                    SetSpeed(1f);
                }
                break;
        }
    }

    /// <summary>
    /// Stores the position in the inherited nav-stop field.
    /// </summary>
    public void SetNavStopPosition(Vector3 v3Position)
    {
        m_v3NavStopPosition = v3Position;
    }

    /// <summary>
    /// Stores the rotation in the inherited nav-stop field.
    /// </summary>
    public void SetNavStopRotation(Quaternion qRotation)
    {
        m_qNavStopRotation = qRotation;
    }
}
