/*
 * Moves a missile toward its end with height rising linearly plus a parabolic arc, while x and z
 * ease in with the cube of fVelocity.
 */
using UnityEngine;

public class CMissileCluster : CMissile
{
    //------------------------------------------[상속클래스 UI미사일]------------------------------------------
    private float       m_fOffSet;

    public              CMissileCluster      ( float fOffSet )
    {
        m_fOffSet = fOffSet;
    }

    public override void    Update              ( )
    {
        float       fVelocity   = GetVelocity( );

        // The arc term is 0 at fVelocity 0 and 1 and peaks at m_fOffSet at 0.5.
        m_pMove.vPosition.y = m_v3StartPos.y + ( m_v3EndPos.y - m_v3StartPos.y ) * fVelocity + ( -4.0f * ( fVelocity - 0.5f ) * ( fVelocity - 0.5f ) + 1.0f ) * m_fOffSet;
        // At fVelocity 0.5, x and z have covered only 0.125 of the way.
        m_pMove.vPosition.x = m_v3StartPos.x + ( m_v3EndPos.x - m_v3StartPos.x ) * ( fVelocity * fVelocity * fVelocity );
        m_pMove.vPosition.z = m_v3StartPos.z + ( m_v3EndPos.z - m_v3StartPos.z ) * ( fVelocity * fVelocity * fVelocity );
    }
}
