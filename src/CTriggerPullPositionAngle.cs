/*
 * Pulls units like CTriggerPullPosition, with an added cone filter. Among attackable units that
 * pass the roll, immunity, jump and speed checks and lie inside the distance band, only those
 * whose offset from the target point is within m_fAngle degrees of the owner's facing are moved.
 * Each is moved by a 0.1-second CTriggerMove. All the work happens once in Start.
 */
using UnityEngine;

public class CTriggerPullPositionAngle : CTrigger {

    private float m_fDistance;
    private float m_fPullPower;
    private float m_fLimit;
    private float m_fAngle;

    private Vector3 m_v3TargetPos = Vector3.zero;

    public CTriggerPullPositionAngle (float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f, float fAngle = 45f) : base (fStartTime, fDurationTime, iIndex)
	{
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
        m_fAngle = fAngle;
    }

    public override void		Start ()
	{
        CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
        CUnit pUser = pUnitManger.GetUnit (iIndex);
        CUnit pUnit = null;
        for(int i=0;i<pUnitManger.lstUnit.Count;i++)
        {
            pUnit = pUnitManger.lstUnit[i];

            if(!pUnitManger.AttackAble(pUser, pUnit, true, true, false))
            {
                continue;
            }

            if(pUnit.eUnitType == CUnit.e_UnitType.user)
            {
                if (pUnit.GetAnimState () == CAnimatorController.e_State.Roll)
				{
                    continue;
                }
            }
			else
			{
				if(pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.knuckbackImmune) != null)
				{
					continue;
				}
				else if(pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.jump) != null)
				{
					continue;
				}
				else if(pUnit.pMonsterInfo.fSpeedMS == 0f)
				{
					continue;
				}
			}

            float fDistance = CDefine.GetDistance2D (m_v3TargetPos, pUnit.pMove.vPosition);
			// Strict bounds: a unit exactly at m_fDistance or at m_fLimit is not pulled.
			if( fDistance < m_fDistance && fDistance > m_fLimit )
			{
                
				// angle
				if(m_fAngle > 0f)
				{
					Vector3		vHit = pUnit.pMove.vPosition - m_v3TargetPos;
					// Vector3.Angle is unsigned, 0 to 180, so the default 45 accepts a cone 90
					// degrees wide in total. The offset is measured from the target point, not
					// from the owner, while the facing comes from the owner's transform, so pUser
					// is dereferenced here.
					float		fFindAngle = Vector3.Angle (vHit, pUser.pVisual.pTransform.forward);

					if(fFindAngle > m_fAngle)
					{
						continue;
					}
				}

				Vector3 vDir = pUnit.pMove.vPosition - m_v3TargetPos;
                Vector3 vNormal = vDir/vDir.magnitude;

                Vector3 vPoint = pUnit.pMove.vPosition + ( vNormal * -fDistance * Time.deltaTime );

                // 각도
                CDefine.fTemp = 360 - CDefine.CalDegree (pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z, vPoint.x, vPoint.z);

                // 현재 위치에서 각도에 따라 방향을 알아내고 원하는 이동거리인 뒤로 밀리는 위치를 만든다.
                CDefine.v3Temp = Vector3.zero;
                // Moves the unit fDistance * m_fPullPower along the derived angle: distance 4 with
                // power 0.25 gives a 1-unit move, with the destination's y left at 0.
                CDefine.v3Temp.x = -fDistance * m_fPullPower * Mathf.Cos (CDefine.fTemp * Mathf.Deg2Rad) + pUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = fDistance * m_fPullPower * Mathf.Sin (CDefine.fTemp * Mathf.Deg2Rad) + pUnit.pMove.vPosition.z;

                // 트리거 등록
                CTriggerManager pTriggerManager = (CTriggerManager)Manager (EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger (new CTriggerMove (Time.time, 0.1f, pUnit.iIndex, pUnit.pMove.vPosition, CDefine.v3Temp, true, 0f, false));

                // Monsters are marked as pulled; CTriggerPullEnd is what resets this flag.
                if (pUnit.eUnitType != CUnit.e_UnitType.user)
                {
                    pUnit.pMonsterInfo.bPullPosition = true;
                }
            }
        }
    }

    public override void	OnDestroy ()
	{

    }

    public override void	Update ()
	{

    }
}
