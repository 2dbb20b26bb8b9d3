/*
 * Toggles a monster between walking and running each time fTime seconds of frame time have built
 * up, writing the new state to its monster info and calling Walk(true) to apply it.
 */
using UnityEngine;

public class CMonsterSkillWalkRunChange : CMonsterSkill
{
    private float m_fDoChangeTime;

    // 뛰었다가 걸었다가를 지정된 시간만큼 한다
    private CMonsterInfo.e_WalkState m_eWalkState = CMonsterInfo.e_WalkState.walk;

    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 시작 </summary>
    public override void Start()
    {
    }
    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 업데이트 </summary>
    public override void Update()
    {
        m_fDoChangeTime += Time.deltaTime;

        // Strict comparison: with fTime 2, the switch comes on the first frame the total passes 2
        // s, and the reset drops any leftover time.
        if (m_sMonsterSkill.fTime < m_fDoChangeTime)
        {
            m_fDoChangeTime = 0.0f;

            switch (m_eWalkState)
            {
                case CMonsterInfo.e_WalkState.walk:
                    m_pUnit.pMonsterInfo.eWalkState = m_eWalkState = CMonsterInfo.e_WalkState.run;
                    break;

                case CMonsterInfo.e_WalkState.run:
                    m_pUnit.pMonsterInfo.eWalkState = m_eWalkState = CMonsterInfo.e_WalkState.walk;
                    break;

            }
            m_pUnit.Walk(true);
        }

    }
}
