/*
 * Stuns the monster by playing animation state_5 and creating a star-effect trigger on the unit.
 * After fOptionTime seconds it restores state_0 and ends.
 */
using UnityEngine;

public class CMonsterSkillGroggy : CMonsterSkill
{
    public CMonsterSkillGroggy()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////


    private float m_fStartTime = 0;


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        m_pUnit.SetAnimState((int)CAnimatorController.e_State.state_5, true);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // The trigger gets the current time, the unit's index, the effect prefab path and the
        // skill's fOptionTime.
        pTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0, m_pUnit.iIndex, "Prefabs/FX/FX_Star", m_sMonsterSkill.fOptionTime));

        m_fStartTime = Time.time;
    }    

    //	매 프레임마다 업데이트
    public override void Update()
    {
        // While the monster is dead, the timeout check is skipped, so the skill does not end here.
        if( m_pUnit.pUnitInfo.bDied )
            return;

        if( m_fStartTime + m_sMonsterSkill.fOptionTime < Time.time )
        {
            m_pUnit.SetAnimState((int)CAnimatorController.e_State.state_0, true);
            OnDestroy();
        }
    }
}
