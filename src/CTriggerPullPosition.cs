/*
 * Pulls, once in Start, units the owner can attack that lie within a distance band around a target
 * point. Users in a roll are skipped, as are monsters with the knockback immunity or jump skill or
 * a speed of zero. For each remaining unit Start computes a destination and hands the motion to a
 * 0.1-second CTriggerMove. Moved monsters are flagged with bPullPosition, which CTriggerPullEnd
 * clears later.
 */
using UnityEngine;

public class CTriggerPullPosition : CTrigger {

    private float m_fDistance;
    private float m_fPullPower;
    private float m_fLimit;

    private Vector3 m_v3TargetPos = Vector3.zero;

    public CTriggerPullPosition (float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f) : base (fStartTime, fDurationTime, iIndex)
	{
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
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
                if (pUnit.GetAnimState () == CAnimatorController.e_State.Roll) {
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
			// Both bounds are strict: with the default limit of 1, a unit at distance 1 or closer
			// is not moved, nor is one exactly at m_fDistance.
			if( fDistance < m_fDistance && fDistance > m_fLimit )
			{
                
				Vector3 vDir = pUnit.pMove.vPosition - m_v3TargetPos;
				Vector3 vNormal = vDir/vDir.magnitude;
                
                // A point slightly toward the target from the unit, used only to get a direction
                // angle from CalDegree.
                Vector3 vPoint = pUnit.pMove.vPosition + ( vNormal * -fDistance * Time.deltaTime );

                // 각도
                CDefine.fTemp = 360 - CDefine.CalDegree (pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z, vPoint.x, vPoint.z);

                // 현재 위치에서 각도에 따라 방향을 알아내고 원하는 이동거리인 뒤로 밀리는 위치를 만든다.
                CDefine.v3Temp = Vector3.zero;
                // The move length is fDistance * m_fPullPower, since the cos and sin terms form a
                // unit vector: at distance 6 with power 0.5 the unit moves 3. The destination's y
                // stays 0 because v3Temp was just zeroed.
                CDefine.v3Temp.x = -fDistance * m_fPullPower * Mathf.Cos (CDefine.fTemp * Mathf.Deg2Rad) + pUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = fDistance * m_fPullPower * Mathf.Sin (CDefine.fTemp * Mathf.Deg2Rad) + pUnit.pMove.vPosition.z;

                // 트리거 등록
                CTriggerManager pTriggerManager = (CTriggerManager)Manager (EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger (new CTriggerMove (Time.time, 0.1f, pUnit.iIndex, pUnit.pMove.vPosition, CDefine.v3Temp, true, 0f, false));

                if(pUnit.eUnitType != CUnit.e_UnitType.user)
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
