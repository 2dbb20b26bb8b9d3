/*
 * Makes a living monster run to a regen point named by the skill data and then removes it from
 * play. Start ends the skill at once when the map manager returns a regen entry with an empty
 * index. Update waits for the unit to leave the Hit animation, then plays the "도망" motion sound
 * once. It sets the added walk and run speeds once and, every frame, sends the unit running toward
 * the regen position with its nav agent enabled. On arrival it queues a
 * CTriggerRemoveUnitAddRemoveCount for the unit and destroys the skill.
 */
using UnityEngine;

public class CMonsterSkillEscapeAndDisappear : CMonsterSkill
{
    /// <summary>
    /// Set on the first frame outside Hit; from then on the run toward the regen point is repeated
    /// every frame.
    /// </summary>
    private bool m_bEscape;

    public CMonsterSkillEscapeAndDisappear()
    {
    }

    public override void Start()
    {
        CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;

        if (string.IsNullOrEmpty(cMapManager.GetMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit).strIndex) == true)
        {
            base.OnDestroy();
            return;
        }
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        if (this.m_bEscape == false)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            // Being in Hit delays the escape, and the sound plays only on the frame the flag
            // flips.
            if (animState != CAnimatorController.e_State.Hit)
            {
                this.m_bEscape = true;
                CSoundManager cSoundManager = this.Manager(CManager.EManagerID.MI_SOUND_MANAGER) as CSoundManager;
                cSoundManager.PlayMotionSound(this.m_pUnit.sCardInfo.iAniNo, "도망", false, 0f);
            }
        }
        if (this.m_bEscape == true)
        {
            CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
            stMapRegen mapRegen = cMapManager.GetMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit);
            Vector3 v3Position = mapRegen.v3Position;
            // A zero fAddedSpeed acts as the not-yet-boosted check, so this runs once; for
            // example, fSpeedMS 2 gives fAddedSpeed 4.
            if (this.m_pUnit.pMonsterInfo.fAddedSpeed == 0f)
            {
                this.m_pUnit.pMonsterInfo.fAddedSpeed = this.m_pUnit.pMonsterInfo.fSpeedMS * 2f;
                this.m_pUnit.pMonsterInfo.fAddedRunSpeed = this.m_pUnit.pMonsterInfo.fRunSpeedMS * 2f;
                this.m_pUnit.SetMonsterCurrentMotionSpeed(CAnimatorController.e_State.Run);
            }
            this.m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;

            this.m_pUnit.SetDestination(v3Position);
            this.m_pUnit.Walk(true);
            CAIManager cAIManager = this.Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
            this.m_pUnit.NavMeshAgentEnable(true);
            if (cAIManager.ArrivalDestination(this.m_pUnit, Vector3.zero) == true)
            {
                CTriggerManager cTriggerManager = this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                // A unit already flagged bDestroy gets no removal trigger, but the skill still
                // ends.
                if (this.m_pUnit.bDestroy == false)
                {
                    cTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0f, this.m_pUnit.iIndex));
                }
                base.OnDestroy();
            }
        }
    }
}
