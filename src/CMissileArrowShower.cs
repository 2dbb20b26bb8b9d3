/*
 * Moves an arrow-shower missile in two legs split at fVelocity 0.5: first straight up from the
 * start by m_fOffSet, then in a straight line from that raised point to m_v3EndPos.
 */
using UnityEngine;

public class CMissileArrowShower : CMissile
{
    //------------------------------------------[상속클래스 UI%를 이용한 화살비]------------------------------------------
    private float       m_fOffSet;

    public              CMissileArrowShower      ( float fOffSet )
    {
        m_fOffSet = fOffSet;
    }

    public override void    Update              ( )
    {
        float       fVelocity   = GetVelocity( );
        float       t;
        float       y;

        // First leg: the rise scales with fVelocity / 0.5, so offset 10 at fVelocity 0.25 gives
        // start.y + 5, while x and z stay at the start.
        if ( fVelocity <= 0.5f )
        {
            m_pMove.vPosition.x = m_v3StartPos.x;
            m_pMove.vPosition.y = m_v3StartPos.y + m_fOffSet * fVelocity / 0.5f;
            m_pMove.vPosition.z = m_v3StartPos.z;

            return;
        }

        // Second leg: t is rescaled to 0..1, so fVelocity 0.75 gives t = 0.5, halfway from the
        // raised point to the end.
        t = ( fVelocity - 0.5f ) / 0.5f;
        y = m_v3StartPos.y + m_fOffSet;

        m_pMove.vPosition.x = m_v3StartPos.x + ( m_v3EndPos.x - m_v3StartPos.x ) * t;
        m_pMove.vPosition.y = y + ( m_v3EndPos.y - y ) * t;
        m_pMove.vPosition.z = m_v3StartPos.z + ( m_v3EndPos.z - m_v3StartPos.z ) * t;
    }
}
