/*
 * Holds the monster idle with bAttacked set for m_fDelay seconds, then clears the flag and ends.
 * SetDelay supplies the duration; if it is never called, the delay stays 0.
 */
using UnityEngine;

public class CMonsterSkillDelay : CMonsterSkill
{
    public CMonsterSkillDelay()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////


    private float m_fDelay;
    private float m_fStartTime;


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        // A unit already marked for destruction ends here, so bAttacked is never set.
        if( m_pUnit.bDestroy )
        {
            OnDestroy();
            return;
        }

        m_pUnit.Idle(true);
        m_pUnit.pUnitInfo.bAttacked = true;
        m_fStartTime = Time.time;
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        // Strict comparison: with a delay of 2 and a start at 10.0, the skill ends on the first
        // frame after 12.0.
        if( m_fStartTime + m_fDelay < Time.time )
        {
            m_pUnit.pUnitInfo.bAttacked = false;
            OnDestroy();
        }
    }

    public void SetDelay(float fValue)
    {
        m_fDelay = fValue;
    }
}
