/*
 * Team-wide damage buff. Start adds fAttackAddDamage to the fDamageInc of every living team unit,
 * shows head and buff UI effects for fAttackDelay seconds, and records which units were buffed.
 * Update destroys the skill once that time has passed, and OnDestroy subtracts the bonus again
 * from the recorded units.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Crow7_Attribute : CPlayerSkill
{
    float m_fEndTime;
    /// <summary>
    /// Units that received the bonus in Start; OnDestroy checks it so units that were missing or
    /// dead at cast time are not debuffed.
    /// </summary>
    List<CUnit> m_listBuffedUnit = new List<CUnit>();

    public CPlayerSkill_Crow7_Attribute()
    {
    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        cTeamInfo sTeam = m_pUnit.pUser.pUserInfo.GetTeam();
        foreach (byte btPos in sTeam.dicTeamCharacter.Keys)
        {
            CUnit pUnitTemp = pUnitManager.GetUnit(sTeam.GetUnitIndex(btPos));
            // Missing or dead units get neither the effect nor the bonus.
            if (pUnitTemp == null || pUnitTemp.pUnitInfo.bDied == true)
                continue;

            pUIManager.AddHeadFx(pUnitTemp, m_sSkillLevel.strEffect1, string.Empty, 1.0f, true, false, m_sSkillLevel.fAttackDelay);

            pUnitTemp.pPlayerInfo.fDamageInc += m_sSkillLevel.fAttackAddDamage;
            m_listBuffedUnit.Add(pUnitTemp);
            pUIManager.AddBuffUnit(pUnitTemp, 1, Time.time + m_sSkillLevel.fAttackDelay);
        }
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
    }

    public override void OnDestroy()
    {
        //파티원에게 적용된 능력치 제거
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        cTeamInfo sTeam = m_pUnit.pUser.pUserInfo.GetTeam();
        foreach (byte btPos in sTeam.dicTeamCharacter.Keys)
        {
            CUnit pUnitTemp = pUnitManager.GetUnit(sTeam.GetUnitIndex(btPos));
            // Only units buffed in Start are restored; a unit that died during the
            // buff still has the bonus subtracted.
            if (pUnitTemp == null || !m_listBuffedUnit.Contains(pUnitTemp))
                continue;

            pUnitTemp.pPlayerInfo.fDamageInc -= m_sSkillLevel.fAttackAddDamage;
        }

        CommonOnDestroy();
    }

    public override void Update()
    {
        // Fires strictly after m_fEndTime, which matches the buff icon expiry set in Start.
        if(m_fEndTime < Time.time)
            OnDestroy();
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if(m_pOtherUnit == null)
            return;


    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
    }
}
