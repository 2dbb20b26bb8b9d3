/*
 * Summons the configured waves at the monster's position as soon as the skill starts. If an
 * animation is set, it plays that animation and ends the skill once the animator leaves it;
 * otherwise the skill ends inside Start.
 */
using UnityEngine;

public class CMonsterSkillWaveInvoke : CMonsterSkill
{
    private CAnimatorController.e_State m_eStartState;
    private bool                        m_bAnimStart;

    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 시작 </summary>
    public override void Start()
    {
        CMapManager cMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
        // The summon runs before the animation check, so the waves appear even when the skill ends
        // at once.
        cMapManager.ImmediatelySummonWaveInvoke( m_sMonsterSkill.lstWaveIndex, m_pUnit, m_pUnit.pMove.vPosition );

        if ( string.IsNullOrEmpty( m_sMonsterSkill.strAnimation ) )
        {
            OnDestroy();
            return;
        }
        CVisualControl cVisual = (CVisualControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_VISUAL_CONTROL );
        m_eStartState = cVisual.GetAnimAtString( m_sMonsterSkill.strAnimation );
    }

    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 업데이트 </summary>
    public override void Update()
    {
        // Phase one repeats SetSkillAnimation each frame until the animator reports the resolved
        // state; phase two ends the skill on the first frame it reports anything else.
        if ( m_bAnimStart == false )
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if ( eState == m_eStartState  )
            {
                m_bAnimStart = true;
            }
            else
            {
                SetSkillAnimation();
            }
        }
        else
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if ( eState != m_eStartState )
            {
                OnDestroy();
            }
        }
    }
}
