/*
 * Launches a missile that first flies level from its start and then turns to chase a tracked unit.
 * Within m_fAttackDist of the start it follows the GetCurPos path with y pinned. After that it
 * steers toward the unit, slowly for m_fOffset seconds and then with growing speed and turn rate.
 * It ends itself by setting fEndTime to zero.
 */
using UnityEngine;

public class CMissileTurnGuidUnit : CMissile
{
    //------------------------------------------[ state ]------------------------------------------
    private bool            m_bDestory  = false;
    private bool            m_bTurned	= false;
    private float           m_fDegree;
    private float           m_fOffset;
    private int         m_iUnitIndex;
    private float           m_fAccel    = 0.0f;
    private float           m_fWaitTime = 1.0f;
    private float           m_fAttackDist = 5.0f;
    /// <summary>
    /// Starts at the float maximum, so the first distance check never counts as moving away.
    /// </summary>
    private float           m_fPrevDistance = float.MaxValue;

    private Vector3     m_v3Direction;

    public              CMissileTurnGuidUnit( float fDegree, float fOffset, int iUnitIndex, float fDistance )
    {
        m_fDegree = fDegree;
        m_fOffset = fOffset;
        m_iUnitIndex = iUnitIndex;

        // A zero or negative distance keeps the default of 5.
        if( fDistance > 0.0f ) m_fAttackDist = fDistance;
    }

    public override void      Update          ( )
    {
        // Once ended, fEndTime is forced back to zero on every later update.
        if ( m_bDestory == true )
        {
            fEndTime = 0.0f;
            return;
        }

        if ( m_bTurned == false && Vector3.Distance( v3StartPos, m_pMove.vPosition ) < m_fAttackDist )
        {
            Vector3 v3CurPos	= GetCurPos( m_pMove.vPosition, Time.deltaTime );
            v3CurPos.y			= v3StartPos.y;
            m_pMove.vPosition	= v3CurPos;
            // m_fWaitTime tracks the last level-flight frame, and fEndTime keeps being pushed 3
            // seconds ahead. The slow-turn window below is therefore timed from when level flight
            // stopped. A missile that starts outside the radius uses the initial 1.0.
            m_fWaitTime         = Time.time;
            fEndTime            = Time.time + 3.0f;
        }
        else
        {
            m_bTurned = true;

            CUnitManager        pUnitManager    = ( CUnitManager )Manager( CManager.EManagerID.MI_UNIT_MANAGER );
            CUnit               pUnit           = pUnitManager.GetUnit( m_iUnitIndex, false );

            if ( pUnit != null )
            {
                m_v3EndPos = pUnit.pMove.vPosition;
            }

            Vector3     dir = GetDirection( m_pMove.vPosition );

            if ( m_v3Direction == Vector3.zero )
            {
                m_v3Direction = dir;
            }

            // Slow phase: the turn rate is just deltaTime and the speed omits m_fPower, so the
            // missile drifts at cos(m_fDegree) units per second.
            if ( Time.time - m_fWaitTime < m_fOffset )
            {
                m_v3Direction = Vector3.Slerp( m_v3Direction, dir, Time.deltaTime );

                m_pMove.vPosition.x += m_v3Direction.x * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * Time.deltaTime;
                m_pMove.vPosition.z += m_v3Direction.z * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * Time.deltaTime;
            }
            else
            {
                // m_fAccel grows per frame, not per second. After 200 frames it reaches 1.0, and
                // because Slerp clamps its factor to 1, the heading then snaps to the direction
                // every frame.
                m_fAccel += 0.005f;

                m_v3Direction = Vector3.Slerp( m_v3Direction, dir, Time.deltaTime + m_fAccel );

                m_pMove.vPosition.x += m_v3Direction.x * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * ( m_fPower + m_fAccel ) * Time.deltaTime;
                m_pMove.vPosition.z += m_v3Direction.z * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * ( m_fPower + m_fAccel ) * Time.deltaTime;

				// A zero v3Target.z selects the move-away test: the missile ends as soon as its 2D
				// distance to the unit grows between frames.
				if ( m_sMissileInfo.v3Target.z == 0.0f )
                {
                    float       fDist   = CDefine.GetDistance2D( m_pMove.vPosition, m_v3EndPos );

                    if ( m_fPrevDistance < fDist )
                    {
                        //거리가 오히려 멀어진 경우
                        m_bDestory	= true;
                        fEndTime	= 0.0f;
                    }

                    m_fPrevDistance = fDist;
                }
            }

            // Otherwise v3Target.z acts as a hit radius; when it is zero this test can never pass.
            if ( CDefine.GetDistance2D( m_pMove.vPosition, m_v3EndPos ) < m_sMissileInfo.v3Target.z )
            {
                m_bDestory = true;
                fEndTime = 0.0f;
            }
        }
    }

    public bool         GetTurned         ( )
    {
        return m_bTurned;
    }

    public float        GetAccel            ( )
    {
        return m_fAccel;
    }
}
