/*
 * Makes a monster blink and then removes it. Start records the start time and takes the total
 * duration from fTime. After 40% of that duration, Update toggles the renderer on and off at
 * shrinking intervals. Once the full duration has passed, it creates a trigger that removes the
 * unit, unless the unit is already flagged destroyed.
 */
using UnityEngine;

public class CMonsterSkillFlashDisappear : CMonsterSkill
{
    float fTime;
    float fActiveTime;
    float fAccel;
    bool bActiveVisual;
    float m_fTotalTime;

    public CMonsterSkillFlashDisappear()
    {

    }

    public override void Start()
    {
        fTime = Time.time;
        m_fTotalTime = m_sMonsterSkill.fTime;
    }

    public override void Update()
    {
        if ((Time.time - fTime) > m_fTotalTime)
        {
            CTriggerManager pkTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            if (m_pUnit.bDestroy == false)
            {
                pkTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0.0f, m_pUnit.iIndex));
            }

            return;
        }
        else if ((Time.time - fTime) > m_fTotalTime * 0.4f)
        {
            fActiveTime += Time.deltaTime;
            // fAccel grows by 0.003 per update. The hidden wait (0.1 - fAccel) reaches zero after
            // about 34 updates, and the shown wait (0.5 - fAccel) after about 167. From then on,
            // visibility flips on every update.
            fAccel += 0.003f;

            float fReverse = 0.1f - fAccel;
            float fDisReverse = 0.5f - fAccel;

            if (fReverse < 0.0f)
            {
                fReverse = 0.0f;
            }

            if (fDisReverse < 0.0f)
            {
                fDisReverse = 0.0f;
            }

            // Keep the current visibility until the wait for that state has elapsed.
            if ((fActiveTime < fReverse && bActiveVisual == false)
            || (fActiveTime < fDisReverse && bActiveVisual))
            {
                return;
            }

            fActiveTime = 0.0f;

            bActiveVisual = !bActiveVisual;
            CVisualManager pkVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            pkVisualManager.RendererEnable(m_pUnit.pVisual.sVisualIndex, bActiveVisual, false);
        }
    }
}
