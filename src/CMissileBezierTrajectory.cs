/*
 * Moves a missile with the base GetCurPos step, then replaces only its height with a quadratic
 * blend from start to end through a control height built from m_fDistance and the angle m_fDegree.
 */
using UnityEngine;

public class CMissileBezierTrajectory : CMissile
{
    //-------------------------------------------[곡선궤도 직진미사일]------------------------------------------
    private float       m_fDegree;

    public              CMissileBezierTrajectory( float fDegree )
    {
        m_fDegree = fDegree;
    }

    public override void    Update          ( )
    {
        float       fVelocity   = GetVelocity( );
        float       t           = fVelocity;
        float       tm          = 1.0f - t;

        //-------------------------------------state---------------------------------------
        m_pMove.vPosition = GetCurPos( m_pMove.vPosition, Time.deltaTime );
        
        // m_fDegree is converted to radians with 3.14 as pi, and its sine times m_fDistance raises
        // the control height above start.y.
        float fDistY = m_v3StartPos.y + ( m_fDistance * Mathf.Sin( m_fDegree * 3.14f / 180.0f ) );

        //Y
        m_pMove.vPosition.y = m_v3StartPos.y * tm * tm +
                              ( m_v3StartPos.y + fDistY ) * t * tm +
                                m_v3EndPos.y * t * t;
    }
}
