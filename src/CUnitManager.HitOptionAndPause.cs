/*
 * Applies the side effects of a skill hit to a target unit: stun, freeze, electric shock, slows,
 * damage over time, restraint, knockback and passive changes. Most effects are timed triggers
 * queued on the trigger manager rather than direct changes to the unit. SkillHitAfterOption first
 * drops immune targets. It then adjusts duration and strength for slow percentages, melee user
 * targets and the user's state-time reduction, and only then picks a per-option case. TryAttack
 * casts a ray and stores the hit type and point in fields that GetHitType and GetHitPoint read
 * back, so those getters describe only the latest cast. ThePause freezes or releases units in
 * range, and StopAllUserUnit zeroes user movement.
 */
using UnityEngine;

public partial class CUnitManager : CManager
{
    /// <summary>
    /// pOtherUnit is the target and iAttackUnitIndex is resolved through GetUnit. fTime is the
    /// effect length in seconds, and every trigger here starts at Time.time. fTypeValue means
    /// something different per option: a percentage for slows, a per-trigger damage value or
    /// multiplier for dots, a distance for knockback, and a skill index for passives.
    /// </summary>
    public void SkillHitAfterOption(CUnit pOtherUnit, int iAttackUnitIndex, stMonsterSkill.e_Option eOption, float fTime, Vector3 v3Point, float fTypeValue = 0f, int iSkillindex = 0, float SLOW_PERCENT = 0f)
    {        
        // While m_bPreLoadDamageProcess is set, nothing is applied, including the extra slow that
        // SLOW_PERCENT would add.
        if (m_bPreLoadDamageProcess)
            return;
        // Monsters holding either option-immunity skill ignore every option. Users are not checked
        // here, so they always pass this point.
        if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
        {
            if (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.optionImmune) != null ||
                pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune) != null)
                return;
        }
        // A nonzero SLOW_PERCENT adds slowing on top of the skill's own option. For any non-slow
        // option, the else branch first applies a separate 2-second slow_blue through a recursive
        // call. That call passes SLOW_PERCENT 0 so it cannot recurse again, and it goes through
        // the same melee and state-time adjustments, so a melee user ends up with a 1-second slow.
        // The original option then continues below with its own values.
        if(SLOW_PERCENT != 0f)
        {
            // When the option is itself a slow, the percentage is folded into it. The duration is
            // raised to at least 2 seconds, and fTypeValue is scaled by SLOW_PERCENT, or set to it
            // as a percentage when fTypeValue is zero. Example: fTypeValue 0 with SLOW_PERCENT 0.3
            // gives 30; fTypeValue 40 with SLOW_PERCENT 0.5 gives 20.
            if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text ||
            eOption == stMonsterSkill.e_Option.slow_none ||
            eOption == stMonsterSkill.e_Option.slow_blue ||
            eOption == stMonsterSkill.e_Option.slow_red)
            {
                if (fTime < 2f)
                    fTime = 2f;

                if (fTypeValue != 0)
                    fTypeValue *= SLOW_PERCENT;
                else
                    fTypeValue = SLOW_PERCENT * 100;
            }
            else
                SkillHitAfterOption(pOtherUnit, iAttackUnitIndex, stMonsterSkill.e_Option.slow_blue, 2f, v3Point, SLOW_PERCENT * 100, iSkillindex, 0);
        }
        // Duration adjustments apply only to user targets. Melee characters first get shorter
        // effects, then the state-time reduction applies. Example: a 4-second stun on a melee user
        // becomes 2.8 seconds, and with fStateTimeReduce 0.25 it becomes 2.1 seconds.
        if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
        {
            if (pOtherUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee)
            {
                // Only dotDamage is halved for melee users, both its value and its length: 10 over
                // 6 seconds becomes 5 over 3 seconds. The red and percent dot variants are not
                // reduced here.
                if (eOption == stMonsterSkill.e_Option.dotDamage)
                {
                    fTypeValue *= 0.5f;
                    fTime *= 0.5f;
                }
                else if (eOption == stMonsterSkill.e_Option.stune ||
                        eOption == stMonsterSkill.e_Option.restraint)
                {
                    fTime *= 0.7f;
                }
                else if (eOption == stMonsterSkill.e_Option.slow_blue ||
                        eOption == stMonsterSkill.e_Option.slow_red ||
                        eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text ||
                        eOption == stMonsterSkill.e_Option.slow_none)
                {
                    fTime *= 0.5f;
                }
            }
            // When GetUnit finds no attacker, the state-time reduction is skipped and the
            // melee-adjusted time stands.
            CUnit attackUnit = GetUnit(iAttackUnitIndex);
            if(attackUnit != null)
            {
                if (attackUnit.eUnitType == CUnit.e_UnitType.user)
                {
                    // fStateTimeReduce acts as a fraction of the current time: 0 leaves it
                    // unchanged, and 1 drives it to zero.
                    fTime -= (fTime * pOtherUnit.pPlayerInfo.fStateTimeReduce);
                }
            }
        }
        // These are fetched before the switch because several cases share them. The casts assume
        // the registered control and managers are of these types.
        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Each case either returns early (immunity text or an excluded target) or queues its
        // effects. An option with no case here has no further effect.
        switch (eOption)
        {            
            case stMonsterSkill.e_Option.stune:
                {
                    // A monster with stunOptionImmune gets "Immune" text 1 unit above the hit
                    // point. The method returns before any animation, pinning or missile removal.
                    if((pOtherUnit.eUnitType != CUnit.e_UnitType.user) && (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune) != null))
                    {
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;
                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Immune", Color.magenta, false);
                        return;
                    }

                    if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
                    {
                        pOtherUnit.SetAnimState((int)CAnimatorController.eMotionAniType_Dec.SL_Stun, false);
                    }
                    else
                    {
                        // The groggy idle is used only when the monster's animation number
                        // supports the mon_groggy state; otherwise the unit falls back to a plain
                        // idle.
                        if (pVisualControl.CheckAnimState(pOtherUnit.sCardInfo.iAniNo, CAnimatorController.e_State.mon_groggy))
                            pOtherUnit.SetAnimState((int)CAnimatorController.eMotionAniType_Dec.MO_GroggyIdle, true);
                        else
                            pOtherUnit.Idle(true);
                    }

                    // For fTime, motion is stopped and a move whose start and end are both the
                    // current position holds the unit in place. The star effect trigger itself has
                    // zero length but is handed fTime as its own duration argument.
                    pTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, false));
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0, false));
                    pTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, pOtherUnit.iIndex, "Prefabs/FX/FX_Star", fTime, string.Empty, 1f));
                    CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                    // Missiles from this unit that are still waiting out their start delay are
                    // removed, so attacks wound up before the stun never fire.
                    pMissileManager.RemoveMissileBeforeStartDelay(pOtherUnit);
                }
                break;
            // Unlike stun, freeze delays the unit's pending missiles and warning-time triggers by
            // fTime instead of removing them. It also sets animator speed to 0 so the pose holds
            // mid-motion, and locks rotation. No stun immunity check applies here.
            case stMonsterSkill.e_Option.freeze:
            case stMonsterSkill.e_Option.freeze_none:
                {
                    CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                    pMissileManager.DelayMissile(pOtherUnit.iIndex, fTime);
                    pTriggerManager.DelayTriggerBeforeStartDelay(pOtherUnit.iIndex, typeof(CTriggerWarningTime), fTime);
                    pTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, true));
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0, false));
                    pTriggerManager.CreateTrigger(new CTriggerAnimatorSpeed(Time.time, fTime, pOtherUnit.iIndex, 0f));
                    pTriggerManager.CreateTrigger(new CTriggerLockRotation(Time.time, fTime, pOtherUnit.iIndex));
                    // Only freeze tints the unit; freeze_none gives the same lockdown with no
                    // colour change.
                    if (eOption == stMonsterSkill.e_Option.freeze)
                        pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", new Color(0, 100f / 255f, 1, 1), "_RimColor", Color.blue));
                }
                break;
            // Electric shock repeats the stun's immunity check, animation choice, pinning and
            // missile removal, and adds a sound and a lightning effect.
            case stMonsterSkill.e_Option.electricShock:
                {
                    if ((pOtherUnit.eUnitType != CUnit.e_UnitType.user) && (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune) != null))
                    {
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;
                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Immune", Color.magenta, false);
                        return;
                    }

                    if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
                    {
                        pOtherUnit.SetAnimState((int)CAnimatorController.eMotionAniType_Dec.SL_Stun, false);
                    }
                    else
                    {
                        if (pVisualControl.CheckAnimState(pOtherUnit.sCardInfo.iAniNo, CAnimatorController.e_State.mon_groggy))
                            pOtherUnit.SetAnimState((int)CAnimatorController.eMotionAniType_Dec.MO_GroggyIdle, true);
                        else
                            pOtherUnit.Idle(true);
                    }
                    CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.Play("Fx_lightning_boom", false);

                    CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                    CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/Missile/FX_lightming_boom", false, new Vector3(), new Quaternion(), false);

                    if (pVisual != null)
                    {
                        // The effect goes on the head bone socket when the unit's socket
                        // dictionary holds it. Otherwise, including when the dictionary is null,
                        // it attaches by the unit's own game object name.
                        if (pOtherUnit.pVisual.dicBipSocket != null)
                        {
                            if (pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                                pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, "Bip01 Head");
                            else
                                pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
                        }
                        else
                        {
                            pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
                        }

                        // This zero-length trigger is scheduled to start at Time.time + fTime with
                        // false, marking the lightning visual unused once the shock ends.
                        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, pVisual.sVisualIndex, false));
                    }

                    pTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, false));
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0, false));
                    pTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, pOtherUnit.iIndex, "Prefabs/FX/FX_Star", fTime, string.Empty, 1f));
                    CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                    pMissileManager.RemoveMissileBeforeStartDelay(pOtherUnit);
                }
                break;
            case stMonsterSkill.e_Option.slow_blue:
            case stMonsterSkill.e_Option.slow_red:
            case stMonsterSkill.e_Option.slow_move_yellow_no_text:
            case stMonsterSkill.e_Option.slow_none:
                {
                    // The shader tint matches the colour in the option name; slow_none gets no
                    // tint.
                    if (eOption == stMonsterSkill.e_Option.slow_blue)
                        pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", new Color(0, 200f / 255f, 1f, 1), "_RimColor", Color.blue));
                    else if (eOption == stMonsterSkill.e_Option.slow_red)
                        pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", new Color(1f, 100f / 255f, 0f, 1), "_RimColor", Color.red));
                    else if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text)
                        pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", new Color(1, 1, 0f, 1), "_RimColor", Color.yellow));

                    // For users, blue, red and none slow through CTriggerUserSlow, while the
                    // yellow variant goes through CTriggerUserAddSpeed. Any existing trigger of
                    // that type is removed first, so the newest slow replaces the old one instead
                    // of stacking. A weaker or shorter second slow therefore overrides a stronger
                    // first one.
                    if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
                    {
                        if (eOption == stMonsterSkill.e_Option.slow_blue || eOption == stMonsterSkill.e_Option.slow_red || eOption == stMonsterSkill.e_Option.slow_none)
                        {
                            if (pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerUserSlow)))
                            {
                                pTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerUserSlow));
                            }
                            pTriggerManager.CreateTrigger(new CTriggerUserSlow(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100, fTypeValue)));
                        }
                        else if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text)
                        {
                            if (pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerUserAddSpeed)))
                            {
                                pTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerUserAddSpeed));
                            }
                            pTriggerManager.CreateTrigger(new CTriggerUserAddSpeed(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100, fTypeValue)));
                        }
                    }
                    else
                    {
                        // Monsters use CTriggerMonsterAddSpeed for all four slow options, with the
                        // same replace-not-stack rule.
                        if(pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerMonsterAddSpeed)))
                        {
                            pTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMonsterAddSpeed));
                        }
                        pTriggerManager.CreateTrigger(new CTriggerMonsterAddSpeed(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100, fTypeValue)));
                    }                    

                    // Floating text: slow_blue shows cyan, slow_red shows yellow and slow_none
                    // shows white. The yellow variant shows none.
                    if (eOption == stMonsterSkill.e_Option.slow_blue)
                    {
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;

                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Slow", Color.cyan, false);
                    }
                    else if (eOption == stMonsterSkill.e_Option.slow_red)
                    {
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;

                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Slow", Color.yellow, false);
                    }
                    else if (eOption == stMonsterSkill.e_Option.slow_none)
                    {
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;

                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Slow", Color.white, false);
                    }
                }
                break;
            case stMonsterSkill.e_Option.dotDamage:
            case stMonsterSkill.e_Option.dotDamageRed:
                {
                    // Targets whose card index is 1 or 8 receive no dot of any kind.
                    if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
                        return;

                    // The check is by trigger type, so any running CTriggerDotDamage, whichever
                    // variant created it, only has its timer reset. The new value, colour and
                    // attacker are dropped, and the first dot's damage keeps ticking.
                    if (pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
                    {
                        pTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
                    }
                    else
                    {
                        if (eOption == stMonsterSkill.e_Option.dotDamage)
                            pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, fTypeValue, v3Point, Color.green, 1f, true, stMissileInfo.e_damageType.POISON, 0));
                        else if (eOption == stMonsterSkill.e_Option.dotDamageRed)
                            pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, fTypeValue, v3Point, Color.red, 1f, true, stMissileInfo.e_damageType.POISON, 0));
                    }

                    // The colour flash is queued whether the dot was new or only refreshed, so a
                    // refresh restarts the flash too.
                    if (eOption == stMonsterSkill.e_Option.dotDamage)
                        pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Transparent/Cutout/VertexLit", "_Color", Color.green, string.Empty, new Color(), string.Empty, 5));
                    else if (eOption == stMonsterSkill.e_Option.dotDamageRed)
                        pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Transparent/Cutout/VertexLit", "_Color", Color.red, string.Empty, new Color(), string.Empty, 5));
                }
                break;
            case stMonsterSkill.e_Option.dotDamagePercent:
            case stMonsterSkill.e_Option.dotDamagePercentRed:
                {
                    if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
                        return;

                    if (pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
                    {
                        pTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
                    }
                    else
                    {
                        // The missile index comes from the attacker's skill level for iSkillindex
                        // only when the attacker is a user. A monster attacker or a missing one
                        // uses 0.
                        int iMissileIndex = 0;
                        CUnit pAttackUnit = GetUnit(iAttackUnitIndex);
                        stSkillLevel sSkillLevel;
                        if (pAttackUnit != null)
                            if (pAttackUnit.eUnitType == CUnit.e_UnitType.user)
                            {
                                sSkillLevel = pAttackUnit.pCharacter.GetSkillLevel(iSkillindex);
                                iMissileIndex = sSkillLevel.iMissileIndex;
                            }
                        // Base damage is computed with a multiplier of 1 and then scaled by
                        // fTypeValue. Example: a CalcDamage result of 200 with fTypeValue 0.1
                        // gives a trigger value of 20.
                        float fDamage = CalcDamage(GetUnit(iAttackUnitIndex), pOtherUnit, 0f, CUnitManager.e_CriticalType.none, 1f, iMissileIndex, iSkillindex);
                        fDamage *= fTypeValue;
                        // The green variant carries the POISON damage type, while the red variant
                        // carries DOT.
                        if (eOption == stMonsterSkill.e_Option.dotDamagePercent)
                            pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, fDamage, v3Point, Color.green, 1f, true, stMissileInfo.e_damageType.POISON, 0));
                        else if (eOption == stMonsterSkill.e_Option.dotDamagePercentRed)
                            pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, fDamage, v3Point, Color.red, 1f, true, stMissileInfo.e_damageType.DOT, 0));
                    }

                    if (eOption == stMonsterSkill.e_Option.dotDamagePercent)
                        pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Transparent/Cutout/VertexLit", "_Color", Color.green, string.Empty, new Color(), string.Empty, 5));
                    else if (eOption == stMonsterSkill.e_Option.dotDamagePercentRed)
                        pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "Transparent/Cutout/VertexLit", "_Color", Color.red, string.Empty, new Color(), string.Empty, 5));
                }
                break;
            // Here fTypeValue is passed as CalcDamage's multiplier argument instead of scaling the
            // result afterwards. The sound and lightning effect play only when a new dot is
            // created, not on a refresh.
            case stMonsterSkill.e_Option.dotDamagePercentElectricShock:
                {
                    if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
                        return;

                    if (pTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
                    {
                        pTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
                    }
                    else
                    {
                        int iMissileIndex = 0;
                        CUnit pAttackUnit = GetUnit(iAttackUnitIndex);
                        stSkillLevel sSkillLevel;
                        if (pAttackUnit != null)
                            if (pAttackUnit.eUnitType == CUnit.e_UnitType.user)
                            {
                                sSkillLevel = pAttackUnit.pCharacter.GetSkillLevel(iSkillindex);
                                iMissileIndex = sSkillLevel.iMissileIndex;
                            }
                        float fDamage = CalcDamage(GetUnit(iAttackUnitIndex), pOtherUnit, 0f, CUnitManager.e_CriticalType.none, fTypeValue, iMissileIndex, iSkillindex);

                        pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, fDamage, v3Point, Color.white, 1f, true, stMissileInfo.e_damageType.DOT, 0));

                        CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                        pSoundManager.Play("Fx_lightning_boom", false);

                        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                        CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/Missile/FX_lightming_boom", false, new Vector3(), new Quaternion(), false);

                        if (pVisual != null)
                        {
                            if (pOtherUnit.pVisual.dicBipSocket != null)
                            {
                                if (pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                                    pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, "Bip01 Head");
                                else
                                    pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
                            }
                            else
                            {
                                pVisualManager.Attach(pOtherUnit.sVisualIndex, pVisual.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
                            }

                            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, pVisual.sVisualIndex, false));
                        }
                    }
                }
                break;
            case stMonsterSkill.e_Option.chaos:
                {
                    // Stun immunity also blocks chaos. CTriggerHitOptionChaos receives fTime both
                    // as its length and as its own last argument.
                    if ((pOtherUnit.eUnitType != CUnit.e_UnitType.user) && (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune) != null))
                    {
                        
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;
                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "Immune", Color.magenta, false);
                        return;
                    }
                    pTriggerManager.CreateTrigger(new CTriggerHitOptionChaos(Time.time, fTime, pOtherUnit.iIndex, fTime));
                }
                break;
            case stMonsterSkill.e_Option.restraint:
            case stMonsterSkill.e_Option.restraint_violet:
            case stMonsterSkill.e_Option.castNet:
                {
                    // Unlike stun and shock, the immunity text here is "skill_immune".
                    if ((pOtherUnit.eUnitType != CUnit.e_UnitType.user) && (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune) != null))
                    {
                        
                        Vector3 vPos = v3Point;
                        vPos.y += 1f;
                        pUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", vPos, "skill_immune", Color.magenta, false);
                        return;
                    }

                    // Only monsters are forced to idle; a user keeps its current animation but is
                    // still pinned by the move below.
                    if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
                    {
                        pOtherUnit.Idle(true);
                    }

                    // The pinning move passes true as its last argument, where stun, freeze and
                    // shock pass false.
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0, true));

                    // Only the tentacle variants add a skill damage trigger with a 0.5 factor;
                    // castNet holds the target without this damage.
                    if (eOption == stMonsterSkill.e_Option.restraint || eOption == stMonsterSkill.e_Option.restraint_violet)
                        pTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, iSkillindex, 0.5f));

                    CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                    pMissileManager.RemoveMissileBeforeStartDelay(pOtherUnit);

                    if (eOption == stMonsterSkill.e_Option.restraint)
                        pUIManager.AddTentacle("Prefabs/FX/FX_Tentacle", pOtherUnit, fTime);
                    else if (eOption == stMonsterSkill.e_Option.restraint_violet)
                        pUIManager.AddTentacle("Prefabs/FX/FX_Tentacle_01", pOtherUnit, fTime);
                    else if (eOption == stMonsterSkill.e_Option.castNet)
                    {
                        // The net visual index is stored on the target. A null visual leaves the
                        // previous sNetVisualIndex untouched.
                        CVisual pVisual = pUIManager.AddDamageFX("Prefabs/Missile/net_02", pOtherUnit.pMove.vPosition, pOtherUnit.GetHeight(), fTime);
                        if (pVisual != null)
                            pOtherUnit.sNetVisualIndex = pVisual.sVisualIndex;
                    }
                }
                break;
            case stMonsterSkill.e_Option.knockBack:
                {
                    if(pOtherUnit.eUnitType != CUnit.e_UnitType.user)
                    {
                        //이동속도 0일 때는 무시한다.
                        if (pOtherUnit.pMonsterInfo.fSpeedMS == 0)
                            return;

                        if (pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null
                            || pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.teleport) != null)
                            return;
                    }

                    // If a stop-move trigger already exists under the unit index or the visual
                    // index, the knockback is dropped rather than overriding it.
                    if (pTriggerManager.IsExistTriggerStopMove(pOtherUnit.iIndex))
                        return;

                    if (pTriggerManager.IsExistTriggerStopMove(pOtherUnit.sVisualIndex))
                        return;

                    Vector3 v3MissilePos = v3Point;
                    // The angle comes from the hit point and the unit position on the XZ plane.
                    // Because the offset is fTypeValue times cos and sin of the same angle, its
                    // length is always fTypeValue and y is kept. Example: fTypeValue 2 gives a
                    // destination 2 units from the unit.
                    float fFinalAngle = 360.0f - CDefine.CalDegree(v3MissilePos.x, v3MissilePos.z, pOtherUnit.pMove.vPosition.x, pOtherUnit.pMove.vPosition.z);
                    float fRadian = fFinalAngle * Mathf.Deg2Rad;
                    
                    Vector3 v = pOtherUnit.pMove.vPosition;
                    v.x = pOtherUnit.pMove.vPosition.x - fTypeValue * Mathf.Cos(fRadian);
                    v.z = pOtherUnit.pMove.vPosition.z + fTypeValue * Mathf.Sin(fRadian);

                    // This CTriggerMove takes a single destination and runs over fTime, so the
                    // push is spread across the duration rather than instant.
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, v, true, 0, false));

                }
                break;
            case stMonsterSkill.e_Option.removePassive:
                {
                    // Passive removal applies only to monsters.
                    if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
                        return;

                    // A duration of 0 is turned into a near-maximum length. The stored expiry
                    // fTime + Time.time then lands at the top of the float range instead of at the
                    // current time.
                    if (fTime == 0)
                        fTime = float.MaxValue - (Time.time + 1f);

                    // The time and index lists are appended together and must stay parallel: entry
                    // i of one belongs to entry i of the other. fTypeValue is truncated to an int
                    // skill index, so 12.9 becomes 12.
                    pOtherUnit.pMonsterInfo.lstRemovedPassiveTime.Add(fTime + Time.time);
                    pOtherUnit.pMonsterInfo.lstRemovedPassiveIndex.Add((int)fTypeValue);

                    pOtherUnit.pMonsterInfo.RemoveMonsterSkill((int)fTypeValue);
                }
                break;
            case stMonsterSkill.e_Option.addPassive:
                {
                    if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
                        return;

                    if (fTime == 0)
                        fTime = float.MaxValue - (Time.time + 1f);

                    // This mirrors removePassive: the expiry and index are recorded in the added
                    // lists before the AI manager creates the skill on the monster.
                    pOtherUnit.pMonsterInfo.lstAddedPassiveTime.Add(fTime + Time.time);
                    pOtherUnit.pMonsterInfo.lstAddedPassiveIndex.Add((int)fTypeValue);

                    CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
                    pAIManager.CreateMonsterSkill(pOtherUnit, (int)fTypeValue, false);
                }
                break;
        }
    }

    /// <summary>
    /// Returns the collision process that was hit, or null. Every path also sets m_eHitType, and
    /// most set m_v3HitPoint, for GetHitType and GetHitPoint.
    /// </summary>
    public CCollisionProcess TryAttack(CUnit pUnit, Ray ray, CUnit pOtherUnit = null)
    {
        // The point is cleared first so that a miss leaves it at zero instead of at the previous
        // cast's point.
        m_v3HitPoint = Vector3.zero;
        // The cast is bracketed by these two calls for pUnit, so whatever they toggle affects only
        // this single raycast.
        CollisionEnableAllience(false, pUnit);
        
        RaycastHit hit;

        // With no distance or mask given, the ray is unlimited and uses the default layers. The
        // bool result is not used; hit.collider stays null on a miss.
        Physics.Raycast(ray, out hit);
        CollisionResetAllience(pUnit);

        if (hit.collider != null)
        {
            Component cp = hit.collider.GetComponent(typeof(CCollisionProcess));
            if (cp != null)
            {
                CCollisionProcess cp2 = (CCollisionProcess)cp;
                if (cp2 != null)
                {
                    // A missile hit is accepted regardless of pOtherUnit or attackability.
                    if ( cp2.GetMissile() != null )
                    {
                        m_eHitType = CCollisionProcess.cHitInfo.e_Type.missile;
                        m_v3HitPoint = hit.point;
                        return cp2;
                    }

                    // A unit is accepted only if pUnit can attack it. When pOtherUnit is given,
                    // the hit unit's index must also match it.
                    if (AttackAble(pUnit, cp2.GetUnit(), true, true))
                    {
                        if ( pOtherUnit != null )
                        {
                            if (cp2.GetUnit().iIndex == pOtherUnit.iIndex)
                            {
                                m_eHitType = CCollisionProcess.cHitInfo.e_Type.unit;
                                m_v3HitPoint = hit.point;
                                return cp2;
                            }                            
                        }
                        else
                        {
                            m_eHitType = CCollisionProcess.cHitInfo.e_Type.unit;
                            m_v3HitPoint = hit.point;
                            return cp2;
                        }
                    }
                        
                }                
            }

            // Any other collider yields etc with its point and a null return: one without a
            // collision process, an unattackable unit, or the wrong unit.
            m_eHitType = CCollisionProcess.cHitInfo.e_Type.etc;
            m_v3HitPoint = hit.point;
        }
        else
        {
            // Nothing was hit; the point stays zero from the reset above.
            m_eHitType = CCollisionProcess.cHitInfo.e_Type.none;
        }

        return null;
    }

    public CCollisionProcess.cHitInfo.e_Type GetHitType()
    {
        return m_eHitType;
    }

    public Vector3 GetHitPoint()
    {
        return m_v3HitPoint;
    }

    /// <summary>
    /// This counts every entry in m_lstUnit, whatever its unit type and including null entries.
    /// </summary>
    public int GetUserCount()
    {
        return m_lstUnit.Count;
    }

    /// <summary>
    /// Parents the visual under the model player object, so it follows that transform.
    /// </summary>
    public void AddParentModelPlayer(CVisual pVisual)
    {
        pVisual.pTransform.parent = m_goModelPlayer.transform;
    }

    public CUnit GetLastHitUnit()
    {
        return m_pLastHitUnit;
    }

    public void SetLastHitUnit(CUnit pUnit)
    {
        m_pLastHitUnit = pUnit;
    }

    public void ThePause(bool bValue, CUnit pAttack, Vector3 v3Pos, float fDistance, float fTime, bool bAll = false)
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnit = m_lstUnit[i];

            if (pUnit == null)
                continue;

            // Releasing resumes every paused unit regardless of pAttack, position or distance. It
            // clears the pause flag and motion stop and resets the motion speed, but does not
            // remove triggers queued when the pause began.
            if (bValue == false)
            {
                if (pUnit.bThePause == true)
                {
                    pUnit.bThePause = bValue;
                    pUnit.pUnitInfo.bMotionStop = false;
                    if (pUnit.eUnitType == CUnit.e_UnitType.user)
                        pUnit.SetUserCurrentMotionSpeed( CAnimatorController.e_State.None );
                    else
                        pUnit.SetMonsterCurrentMotionSpeed( CAnimatorController.e_State.None );
                }
            }
            else
            {
                // Pausing needs a unit attackable by pAttack, unless bAll is set. Its 2D distance
                // from v3Pos must be strictly below fDistance, so with fDistance 5 a unit exactly
                // 5 away is not paused.
                if ((AttackAble(pAttack, pUnit) == true) || (bAll == true))
                {
                    if (CDefine.GetDistance2D(v3Pos, pUnit.pMove.vPosition) < fDistance)
                    {
                        pUnit.bThePause = bValue;
                        pUnit.pUnitInfo.bMotionStop = true;
                        // The nav stop position and rotation are taken from the visual's
                        // transform, so the unit holds where it is drawn at this moment.
                        pUnit.SetNavStopPosition(pUnit.pVisual.pTransform.position);
                        pUnit.SetNavStopRotation(pUnit.pVisual.pTransform.rotation);
                        // These five triggers all last fTime and match the freeze lockdown: pause
                        // flag, motion stop, in-place move, zero animator speed and locked
                        // rotation.
                        pTriggerManager.CreateTrigger(new CTriggerThePauseUnit(Time.time, fTime, pUnit.iIndex));
                        pTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pUnit.iIndex, true));
                        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pUnit.iIndex, pUnit.pMove.vPosition, pUnit.pMove.vPosition, true, 0, false));
                        pTriggerManager.CreateTrigger(new CTriggerAnimatorSpeed(Time.time, fTime, pUnit.iIndex, 0f));
                        pTriggerManager.CreateTrigger(new CTriggerLockRotation(Time.time, fTime, pUnit.iIndex));
                    }
                }
            }
        }
    }

    public void StopAllUserUnit()
    {
      // Only user units are stopped: speed, direction and UI position are zeroed. Monsters keep
      // moving.
      for (int i = 0; i < m_lstUnit.Count; i++)
        {
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
            {
                m_lstUnit[i].pMove.fSpeed = 0;
                m_lstUnit[i].pMove.v2Direction = Vector3.zero;
                m_lstUnit[i].pMove.v2UIPosition = new Vector2(0, 0);
            }
        }
    }
}
