/*
 * Grows a beam from a bone socket of the firing unit. Each frame it reads the socket's position,
 * picks an aim direction, smooths it, and derives the end point and end time from it. The tip then
 * advances from the start at half the elapsed rate, and the z scale stretches to match.
 * SetHitLaser(true) freezes the beam as it is.
 */
using UnityEngine;

//어텍 숏 빔
public class CMissileLaser : CMissile
{
    private bool            m_bHitLaser;
    private float           m_fNowUpdateTime;

    private float           m_fDegree;
    private float           m_fOffset;

    private Vector3     m_v3SlerpForward;

    public              CMissileLaser       ( float fDegree, float fOffset )
    {
        m_fDegree = fDegree;
        m_fOffset = fOffset;
    }

    public override void    Update          ( )
    {
        if( m_bHitLaser == true )
        {
            return;
        }

        // Without a named socket on the unit's visual, start and end keep their previous values
        // and updating stops once m_fMoveEndTime has passed.
        if( string.IsNullOrEmpty( m_sMissileInfo.strStartBipPosition ) == false && m_pUnit.pVisual.dicBipSocket.ContainsKey(m_sMissileInfo.strStartBipPosition) == true )
        {
            m_v3StartPos = m_pUnit.pVisual.dicBipSocket[m_sMissileInfo.strStartBipPosition].position;

            float fOffset = m_fOffset;
            Vector3 v3Foward = m_pUnit.pVisual.dicBipSocket[m_sMissileInfo.strStartBipPosition].forward;

            // Aim priority: the socket's forward, overridden by a nonzero v3Target, overridden
            // again by the nearest enemy when the direction mode is target.
            if( m_sMissileInfo.v3Target != Vector3.zero )
            {
                v3Foward = ( m_sMissileInfo.v3Target - m_v3StartPos ).normalized;
            }

            if( m_sMissileInfo.eDirection == stMissileInfo.e_Direction.target )
            {
                CUnitManager        pUnitManager    = ( CUnitManager )Manager( CManager.EManagerID.MI_UNIT_MANAGER );
                CUnit               pTarget         = pUnitManager.SearchToNearestEnemy( m_pUnit, false, true );

                if( pTarget != null && pTarget.pUnitInfo != null )
                {
                    Vector3 v3ToTarget = pTarget.pMove.vPosition - m_pUnit.pVisual.dicBipSocket[m_sMissileInfo.strStartBipPosition].position;
                    v3Foward = v3ToTarget.normalized;
                }
            }

            // A zero vector marks the first frame, so smoothing starts from the chosen aim rather
            // than from zero.
            if( m_v3SlerpForward == Vector3.zero )
            {
                m_v3SlerpForward = v3Foward;
            }

            m_v3SlerpForward = Vector3.Slerp( m_v3SlerpForward, v3Foward, Time.deltaTime * m_fDegree );

            m_v3EndPos = m_v3StartPos + ( m_v3SlerpForward * fOffset );
            // With a unit-length aim the beam length is m_fOffset and the time is length over
            // power, so offset 10 and power 20 give m_fStartTime + 0.5.
            m_fMoveEndTime = m_fStartTime + Vector3.Distance( m_v3StartPos, m_v3EndPos ) / m_fPower;
        }
        else if ( m_fMoveEndTime <= Time.time )
        {
            return;
        }

        if ( Time.time < m_fMoveEndTime )
        {
            // Adds half of each frame's time only until the end time, so the tip moves at half of
            // m_fPower and stops growing after that.
            m_fNowUpdateTime += Time.deltaTime * 0.5f;
        }

        Vector3     dir = GetDirection( m_v3StartPos );

        Vector3     vNewPosition    = m_pMove.vPosition;

        vNewPosition.x = m_v3StartPos.x + dir.x * m_fPower * m_fNowUpdateTime;
        vNewPosition.z = m_v3StartPos.z + dir.z * m_fPower * m_fNowUpdateTime;

        // The previous position is set to the start on every frame.
        m_pMove.vPrePosition = m_v3StartPos;
        m_pMove.vPosition = vNewPosition;

        // Scale is reset from the base scale each frame before the length is added; a model size
        // of zero keeps the base scale.
        if ( m_sMissileInfo.fModelSize != 0.0f )
        {
            m_pVisual.pTransform.localScale = m_pVisual.v3Scale * m_sMissileInfo.fModelSize;
        }
        else
        {
            m_pVisual.pTransform.localScale = m_pVisual.v3Scale;
        }

        // Stretches z by twice the start-to-tip distance, so a tip 3 units out adds 6.
        float	fRange	= Vector3.Distance( m_v3StartPos, m_pMove.vPosition ) * 2.0f;
        m_pVisual.pTransform.localScale += new Vector3( 0.0f, 0.0f, fRange );
    }

    public bool         GetHitLaser     ( )
    {
        return m_bHitLaser;
    }

    public void         SetHitLaser     ( bool bValue )
    {
        m_bHitLaser = bValue;
    }

    public float GetNowUpdateTime()
    {
        return m_fNowUpdateTime;
    }
}
