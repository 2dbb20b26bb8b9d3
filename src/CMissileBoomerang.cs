/*
 * Sends a missile out to a random turning point and then on to its end, tracing each half with a
 * Catmull-Rom segment. The constructor draws the jitters once. Update splits fVelocity at 0.5 and
 * rescales each half to t in 0..1.
 */
using UnityEngine;

public class CMissileBoomerang : CMissile
{
    //------------------------------------------[상속클래스 UI%를 이용한 부메랑 미사일]------------------------------------------
    private float       m_fOffSet;
    private float[]     m_fRand     = new float[9];

    public              CMissileBoomerang      ( float fOffSet )
    {
        m_fOffSet = fOffSet;

        for ( int i = 0; i < 9; ++i )
        {
            // Values are drawn from CRandomTable slots 38 to 46 with bounds ±m_fOffSet/2. Update
            // reads m_fRand[0..2] directly as the turning point's x, y, z coordinates, not as
            // offsets from the start.
            m_fRand[i] = CSingleton<CRandomTable>.Instance.GetRandom( 38 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f );
        }
    }

    public override void    Update              ( )
    {
        float       fVelocity   = GetVelocity( );
        float       t;

        if ( fVelocity <= 0.5f )
        {
            t = fVelocity / 0.5f;

            // The points are (start, start, turn, end). A Catmull-Rom segment runs from its second
            // point to its third, so this half goes from the start to the turning point.
            m_pMove.vPosition.x = m_v3StartPos.x * D0( t ) + m_v3StartPos.x * D1( t ) + m_fRand[0] * D2( t ) + m_v3EndPos.x * D3( t );
            m_pMove.vPosition.y = m_v3StartPos.y * D0( t ) + m_v3StartPos.y * D1( t ) + m_fRand[1] * D2( t ) + m_v3EndPos.y * D3( t );
            m_pMove.vPosition.z = m_v3StartPos.z * D0( t ) + m_v3StartPos.z * D1( t ) + m_fRand[2] * D2( t ) + m_v3EndPos.z * D3( t );
        }
        else
        {
            // The points are (turn, turn, end, end), so fVelocity 0.75 gives t = 0.5, midway from
            // the turning point to the end.
            t = ( fVelocity - 0.5f ) / 0.5f;

            m_pMove.vPosition.x = m_fRand[0] * D0( t ) + m_fRand[0] * D1( t ) + m_v3EndPos.x * D2( t ) + m_v3EndPos.x * D3( t );
            m_pMove.vPosition.y = m_fRand[1] * D0( t ) + m_fRand[1] * D1( t ) + m_v3EndPos.y * D2( t ) + m_v3EndPos.y * D3( t );
            m_pMove.vPosition.z = m_fRand[2] * D0( t ) + m_fRand[2] * D1( t ) + m_v3EndPos.z * D2( t ) + m_v3EndPos.z * D3( t );
        }
    }

    /// <summary>
    /// D0 to D3 are the Catmull-Rom basis weights: they are 0, 1, 0, 0 at t = 0 and 0, 0, 1, 0 at t
    /// = 1.
    /// </summary>
    private float       D0                  ( float t )
    {
        return ( -t + 2.0f * t * t - t * t * t ) / 2.0f;
    }

    private float       D1                  ( float t )
    {
        return ( 2.0f - 5.0f * t * t + 3.0f * t * t * t ) / 2.0f;
    }

    private float       D2                  ( float t )
    {
        return ( t + 4.0f * t * t - 3.0f * t * t * t ) / 2.0f;
    }

    private float       D3                  ( float t )
    {
        return ( -t * t + t * t * t ) / 2.0f;
    }
}
