/*
 * Keeps a missile on a tracked unit in the horizontal plane and leaves its height alone. Each
 * frame it reads the unit's position and y rotation. With a zero start offset in x and z it snaps
 * onto the unit; otherwise it eases toward a point that the missile manager places relative to the
 * unit.
 */
using UnityEngine;

public class CMissileFollow : CMissile //Inherited Class 따라가기
{
    //------------------------------------------[State]------------------------------------------
    private int         m_iUnitIndex;
    private float       m_fRotationY;

    private Vector3     m_v3CurrentPosition = Vector3.zero;

    public              CMissileFollow      ( int iUnitIndex )
    {
        m_iUnitIndex = iUnitIndex;
    }

    public override void    Update          ( )
    {
        //-------------------------------------state---------------------------------------
        CUnitManager        pUnitManager    = ( CUnitManager )Manager( CManager.EManagerID.MI_UNIT_MANAGER );
        CUnit               pUnit           = pUnitManager.GetUnit( m_iUnitIndex, false );

        // If the unit is not found, the last known position and rotation stay in use.
        if ( pUnit != null )
        {
            m_v3EndPos		= pUnit.pMove.vPosition;
            m_fRotationY	= pUnit.pMove.vRotation.y;
        }

        if ( ( sMissileInfo.v3StartPosition.x == 0.0f ) &&
             ( sMissileInfo.v3StartPosition.z == 0.0f ) )
        {
            m_pMove.vPosition.x = m_v3EndPos.x;
            m_pMove.vPosition.z = m_v3EndPos.z;
        }
        else
        {
            // A zero vector marks the first frame, so easing starts from the unit's position
            // instead of from the origin.
            if ( m_v3CurrentPosition == Vector3.zero )
            {
                m_v3CurrentPosition = m_v3EndPos;
            }

            CMissileManager pMissileManager = ( CMissileManager )Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
			Vector3		    calcLocation	= pMissileManager.CalcRelativeLocation( m_v3EndPos, m_fRotationY, sMissileInfo.v3StartPosition );

            // The Slerp factor is deltaTime * 5, about 0.083 per frame at 60 fps, so the missile
            // closes a fixed share of the gap each frame and lags a moving unit.
            m_v3CurrentPosition = Vector3.Slerp( m_v3CurrentPosition, calcLocation, Time.deltaTime * 5.0f );

			m_pMove.vPosition.x = m_v3CurrentPosition.x;
            m_pMove.vPosition.z = m_v3CurrentPosition.z;
        }
    }
}
