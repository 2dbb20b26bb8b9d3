/*
 * Pulses a living monster's colours every frame using the Toony Gooch RimLight shader. The main
 * colour is yellow with a blue channel that rises and falls, and the rim colour is yellow with an
 * alpha that moves the opposite way. Nothing is changed while a CTriggerChangeShaderColor trigger
 * exists for the visual or while its shader is "Outlined/Toon2". The skill never destroys itself.
 */
using UnityEngine;

public class CMonsterSkillQuestTarget : CMonsterSkill
{
    private float m_fColorTime;

    /// <summary>
    /// Half-period of the pulse in seconds; at 0.5 one full rise and fall takes 1 second.
    /// </summary>
    private float m_fChangeTime = 0.5f;

    public CMonsterSkillQuestTarget()
    {
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        CTriggerManager cTriggerManager = this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;

        if (cTriggerManager.IsExistTrigger(m_pUnit.pVisual.sVisualIndex, typeof(CTriggerChangeShaderColor)) == true)
        {
            return;
        }

        CVisualManager visualStartInit = this.Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
        if (visualStartInit.GetShaderName(m_pUnit.sVisualIndex) == "Outlined/Toon2")
        {
            return;
        }

        //시간에 따라 색변경
        this.m_fColorTime += Time.deltaTime;
        // The timer wraps to zero once it passes twice the half-period, for example after 1
        // second.
        if (this.m_fChangeTime * 2f < this.m_fColorTime)
        {
            this.m_fColorTime = 0f;
        }
        Color c = Color.yellow;
        if (this.m_fColorTime < this.m_fChangeTime)
        {
            // Rising half: at m_fColorTime 0.25, blue is 0.25 / 0.5 = 0.5.
            c.b = this.m_fColorTime / this.m_fChangeTime;
        }
        else
        {
            // Falling half: at 0.75, blue is (0.5 - 0.25) / 0.5 = 0.5, so blue traces 0 to 1 and
            // back to 0.
            c.b = (this.m_fChangeTime - (this.m_fColorTime - this.m_fChangeTime)) / this.m_fChangeTime;
        }

        Color c2 = Color.yellow;

        if (this.m_fColorTime < this.m_fChangeTime)
        {
            c2.a = this.m_fColorTime / this.m_fChangeTime;
            // The rim alpha is the inverse ramp: 1 at the start and end of each cycle and 0 at its
            // midpoint.
            c2.a = 1f - c2.a;
        }
        else
        {
            c2.a = (this.m_fChangeTime - (this.m_fColorTime - this.m_fChangeTime)) / this.m_fChangeTime;
            c2.a = 1f - c2.a;
        }

        visualStartInit.ChangeShaderColor(m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", c, "_RimColor", c2, string.Empty, 0f);
    }
}
