/*
 * Steers a missile in x and z toward a tracked unit. Each frame it turns a stored heading toward
 * GetDirection and steps along that heading at m_fPower.
 */
using UnityEngine;

public class CMissileGuid : CMissile
{
    //------------------------------------------[각도]------------------------------------------
    private float       m_fDegree;
    private int         m_iUnitIndex;

    private Vector3     m_v3Direction;

    public              CMissileGuid        ( float fDegree, int iUnitIndex )
    {
        m_fDegree = fDegree;
        m_iUnitIndex = iUnitIndex;
    }

    public override void    Update          ( )
    {
        CUnitManager        pUnitManager    = ( CUnitManager )Manager( CManager.EManagerID.MI_UNIT_MANAGER );
        CUnit               pUnit           = pUnitManager.GetUnit( m_iUnitIndex, false );

        if ( pUnit != null )
        {
            m_v3EndPos = pUnit.pMove.vPosition;
        }

        Vector3     dir = GetDirection( m_pMove.vPosition );

        // A zero heading marks the first frame and is seeded with the current direction.
        if ( m_v3Direction == Vector3.zero )
        {
            m_v3Direction = dir;
        }

        m_v3Direction = Vector3.Slerp( m_v3Direction, dir, Time.deltaTime * m_fDegree );

        // m_fDegree sets the turn rate above and also scales speed through its cosine: 60 gives
        // about 0.5 of m_fPower.
        m_pMove.vPosition.x += m_v3Direction.x * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * m_fPower * Time.deltaTime;
        m_pMove.vPosition.z += m_v3Direction.z * Mathf.Cos( m_fDegree * 3.14f / 180.0f ) * m_fPower * Time.deltaTime;
    }
}
