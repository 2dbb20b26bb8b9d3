/*
 * Launches the skill's missile at the nearest enemy's position if one exists. It then kills the
 * monster through the unit manager's die process. Update ends the skill one frame later.
 */
using UnityEngine;

public class CMonsterSkillExplosion : CMonsterSkill
{
    public CMonsterSkillExplosion()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(m_pUnit);
        if( pTargetUnit != null && pTargetUnit.pUnitInfo != null )
        {
            LaunchMissile(pTargetUnit.pMove.vPosition);
        }


        //	몬스터를 폭파시킨다.
        if( !m_pUnit.pUnitInfo.bDied )
        {
            // This is guarded so a monster that has already died is not passed through DieProcess
            // again.
            pUnitManager.DieProcess(null, m_pUnit, false, 0);
        }
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
