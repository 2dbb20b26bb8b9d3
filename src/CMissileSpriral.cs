/*
 * Advances the missile with the base GetCurPos step, then adds an oscillating offset of amplitude
 * m_fOffSet: sine on x and cosine on y and z. The phase is m_fScaledTime times 1000, scaled by a
 * fixed factor.
 */
using UnityEngine;

public class CMissileSpriral : CMissile
{
    //------------------------------------------[UI%를 이용한 나선형 미사일]------------------------------------------
    private float       m_fOffSet;

    public              CMissileSpriral      ( float fOffSet )
    {
        m_fOffSet = fOffSet;
    }

    public override void    Update              ( )
    {
        m_pMove.vPosition = GetCurPos( m_pMove.vPosition, Time.deltaTime );

        float   fTime   = m_fScaledTime * 1000.0f;

        m_pMove.vPosition.x += m_fOffSet * Mathf.Sin( 0.017444445f * fTime );
        m_pMove.vPosition.y += m_fOffSet * Mathf.Cos( 0.017444445f * fTime );
        m_pMove.vPosition.z += m_fOffSet * Mathf.Cos( 0.017444445f * fTime );
    }
}
