/*
 * Every fTime seconds of built-up frame time, draws a walk state from the shared random table and
 * applies it to the monster with Walk(true).
 */
using UnityEngine;

public class CMonsterSkillWalkRunChangeRandom : CMonsterSkill
{
    private float m_fDoChangeTime;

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

        if (m_sMonsterSkill.fTime < m_fDoChangeTime)
        {
            m_fDoChangeTime = 0.0f;
            // The draw uses the WalkRunChageRandom kind with bounds 0 and 2 and is cast straight
            // to e_WalkState; the same state can come up twice, leaving the gait unchanged.
            int iRandom = CSingleton<CRandomTable>.Instance.GetRandom((int)e_RandomKind.WalkRunChageRandom, 0, 2);

            m_pUnit.pMonsterInfo.eWalkState = (CMonsterInfo.e_WalkState)iRandom;

            m_pUnit.Walk(true);
        }

    }
}
