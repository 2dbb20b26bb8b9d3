/*
 * Sends the monster to the regen point named by the skill and sets its motion speed from its walk
 * state. It ends once the AI manager reports arrival.
 */
using UnityEngine;

public class CMonsterSkillMove : CMonsterSkill
{
    public CMonsterSkillMove()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        m_pUnit.pMonsterInfo.fDoPathActionTime = 0;

        CAIManager pAI = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        pAI.PathActionMoveRegenPoint(m_pUnit, m_sMonsterSkill.strRegenPoint);
        m_pUnit.Walk(true);
        // A walk state of walk picks state_1; any other walk state picks state_2.
        m_pUnit.SetMonsterCurrentMotionSpeed((CAnimatorController.e_State)((m_pUnit.pMonsterInfo.eWalkState == CMonsterInfo.e_WalkState.walk) ? (int)CAnimatorController.e_State.state_1 : (int)CAnimatorController.e_State.state_2));
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        if( m_pUnit.pUnitInfo.bDied )
            return;

        m_pUnit.Walk(true);
        CAIManager pAI = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        // Walk and the navmesh agent are re-enabled every frame until arrival. A dead monster
        // skips all of this and never reaches OnDestroy.
        m_pUnit.NavMeshAgentEnable(true);
        if( pAI.ArrivalDestination(m_pUnit) == true )
        {
            OnDestroy();
        }
    }
}
