/*
 * Heals the most injured living member of the caster's team when the skill starts, then waits out
 * fAttackDelay before ending. Start does all the work: it picks the target, schedules a
 * CTriggerRecoverHp, shows floating heal text, two attached effects and a sound, and adds a buff
 * icon on the caster until m_fEndTime. Update only checks that time.
 */
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Freyja7_Heal : CPlayerSkill
{
    private float m_fEndTime;

    public CPlayerSkill_Freyja7_Heal()
    : base()
    { }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);


        // The lowest HP-to-max-HP ratio wins, and ties keep the unit found first. If no living
        // unit is found, the target defaults to the caster.
        float fHightRate = float.MaxValue;
        int iTargetUnitIndex = m_pUnit.iIndex;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        cTeamInfo pTeamInfo = m_pUnit.pUser.pUserInfo.GetTeam(0);

        // Only team 0 of the caster's user is searched, and missing or dead units are skipped.
        foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
        {
            int iUnitIndex = pTeamInfo.GetUnitIndex(key);

            CUnit pUnit = pUnitManager.GetUnit(iUnitIndex);

            if (pUnit == null)
                continue;

            if (pUnit.pUnitInfo.bDied == true)
                continue;

            float fRate = pUnit.pUnitInfo.fHP / pUnit.pUnitInfo.fMaxHP;

            if (fRate < fHightRate)
            {
                fHightRate = fRate;
                iTargetUnitIndex = pUnit.iIndex;
            }
        }

        CUnit pTargetUnit = pUnitManager.GetUnit(iTargetUnitIndex);

        if (pTargetUnit != null)
        {
            // The heal is fAttackAddDamage percent of the target's max HP, truncated: 1250 max HP
            // at 12 gives 150.
            int iHeal = (int)((float)pTargetUnit.pUnitInfo.fMaxHP * m_sSkillLevel.fAttackAddDamage * 0.01f);
            // fAttackDelay is passed to the recovery trigger, and the same value sets when the
            // skill ends.
            pTriggerManager.CreateTrigger(new CTriggerRecoverHp(Time.time, m_sSkillLevel.fAttackDelay, pTargetUnit.iIndex, iHeal));

            string strText = "+" + iHeal + " HP";
            pUIManager.AddText2DUI("Prefabs/UI/txt_object", pTargetUnit, CUIManager.cGameText.e_Type.text, strText, false, 0.0f, 0.0f);

            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            CVisual pVisual1 = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pTargetUnit.pMove.vPosition, new Quaternion());
            if (pVisual1 != null)
            {
                // Both effects are attached to the target's visual and marked unused after 2 s by
                // CTriggerSetUseVisual.
                pVisualManager.Attach(pTargetUnit.pVisual.sVisualIndex, pVisual1.sVisualIndex, pTargetUnit.pVisual.pGameObject.name);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual1.sVisualIndex, false));
            }

            CVisual pVisual2 = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect2, false, pTargetUnit.pMove.vPosition, new Quaternion());
            if (pVisual2 != null)
            {
                pVisualManager.Attach(pTargetUnit.pVisual.sVisualIndex, pVisual2.sVisualIndex, pTargetUnit.pVisual.pGameObject.name);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual2.sVisualIndex, false));
            }

            CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
            pSoundManager.Play(m_sSkillLevel.strSound1);
        }

        
        // The buff icon goes on the caster, not on the healed unit, and lasts until m_fEndTime.
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
        pUIManager.AddBuffUnit(m_pUnit, 2, m_fEndTime);
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        // Ends the skill once fAttackDelay has passed since Start.
        if (m_fEndTime < Time.time)
        {
            OnDestroy();
        }
    }

    

    public override bool Shoot(Ray ray)
    {
        return false;
    }


    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
