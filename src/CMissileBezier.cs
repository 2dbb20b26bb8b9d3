/*
 * Flies a missile along a quartic Bezier curve from m_v3StartPos to m_v3EndPos. The constructor
 * draws nine random jitters once, three per axis, so the bend of the path stays fixed for the
 * missile's life. Update evaluates the curve at fVelocity each frame.
 */
using UnityEngine;

public class CMissileBezier : CMissile
{
    //------------------------------------------[상속클래스 %를 이용한 곡선미사일]------------------------------------------
    private float       m_fOffSet;
    private float[]     m_fRand     = new float[9];

    public              CMissileBezier      ( float fOffSet )
    {
        m_fOffSet = fOffSet;

        for ( int i = 0; i < 9; ++i )
        {
            // Each jitter is drawn from CRandomTable slots 29 to 37 with bounds -m_fOffSet/2 and
            // m_fOffSet/2.
            m_fRand[i] = CSingleton<CRandomTable>.Instance.GetRandom( 29 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f );
        }
    }

    public override void    Update              ( )
    {
        float       fVelocity   = GetVelocity( );
        float       t           = fVelocity;
        float       tm          = 1.0f - t;

        // Bernstein weights 1, 4, 6, 4, 1 apply over five control points: the start; the points
        // 25%, 50% and 75% along the straight start-to-end line, each shifted by its jitter; and
        // the end. With zero jitter the curve is the straight line: t = 0.5 gives weights 1/16,
        // 4/16, 6/16, 4/16, 1/16 and lands exactly on the midpoint.
        m_pMove.vPosition.x = m_v3StartPos.x * tm * tm * tm * tm +
                            ( m_v3StartPos.x + ( m_v3EndPos.x - m_v3StartPos.x ) * 0.25f + m_fRand[0] ) * 4.0f * t * tm * tm * tm +
                            ( m_v3StartPos.x + ( m_v3EndPos.x - m_v3StartPos.x ) * 0.5f + m_fRand[1] ) * 6.0f * t * t * tm * tm +
                            ( m_v3StartPos.x + ( m_v3EndPos.x - m_v3StartPos.x ) * 0.75f + m_fRand[2] ) * 4.0f * t * t * t * tm +
                              m_v3EndPos.x * t * t * t * t;
        m_pMove.vPosition.y = m_v3StartPos.y * tm * tm * tm * tm +
                            ( m_v3StartPos.y + ( m_v3EndPos.y - m_v3StartPos.y ) * 0.25f + m_fRand[3] ) * 4.0f * t * tm * tm * tm +
                            ( m_v3StartPos.y + ( m_v3EndPos.y - m_v3StartPos.y ) * 0.5f + m_fRand[4] ) * 6.0f * t * t * tm * tm +
                            ( m_v3StartPos.y + ( m_v3EndPos.y - m_v3StartPos.y ) * 0.75f + m_fRand[5] ) * 4.0f * t * t * t * tm +
                              m_v3EndPos.y * t * t * t * t;
        m_pMove.vPosition.z = m_v3StartPos.z * tm * tm * tm * tm +
                            ( m_v3StartPos.z + ( m_v3EndPos.z - m_v3StartPos.z ) * 0.25f + m_fRand[6] ) * 4.0f * t * tm * tm * tm +
                            ( m_v3StartPos.z + ( m_v3EndPos.z - m_v3StartPos.z ) * 0.5f + m_fRand[7] ) * 6.0f * t * t * tm * tm +
                            ( m_v3StartPos.z + ( m_v3EndPos.z - m_v3StartPos.z ) * 0.75f + m_fRand[8] ) * 4.0f * t * t * t * tm +
                              m_v3EndPos.z * t * t * t * t;
    }
}
