/*
 * Drives a multi-arrow skill over successive Update calls. It first keeps requesting the Skill5
 * animation until the animator reports it. On the next frame it turns the character toward the
 * input direction, collects attackable units in range and queues btMissileCount missiles with
 * staggered launch times. The skill ends when the animation leaves Skill5 after the volley, or at
 * once when the unit is flagged as rolling; Shoot, DamageAfterProcess and HitAfterProcess add no
 * behaviour of their own.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Crow5_EvasionShoot : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;
	/// <summary>
	/// Height of the ArrowSocket, captured on the frames that request the animation; every missile
	/// origin in the volley uses this Y, so the launch height does not follow the bow as the motion
	/// plays.
	/// </summary>
	float m_fFixedY;
	float m_fWaitTime;

    public CPlayerSkill_Crow5_EvasionShoot()
    {
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if(m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if(m_bMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if(eState == CAnimatorController.e_State.Skill5)
            {
                m_bMotion = true;
            }
            else
            {
				//위치값을 유지하게 만들어줌.
				m_fFixedY=m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position.y;

                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill5);
            }

        }
        else
        {
            if(m_bAttack == false)
            {
                m_bAttack = true;

				//UI 방향으로 캐릭터 회전시킴
				m_pUnit.RollRotation();
				CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
				// A zero stick vector means there is no direction input, so the current facing is
				// kept.
				if(m_pUnit.pMove.v2UIPosition != Vector2.zero)
				{
					
					CDefine.fTemp3 = 360.0f - CDefine.CalDegree(0, 0,-m_pUnit.pMove.v2UIPosition.y,m_pUnit.pMove.v2UIPosition.x);
					pVisualManager.ResetRotation(m_pUnit.sVisualIndex);
					pVisualManager.SetRotation(m_pUnit.sVisualIndex, new Vector3(0, CDefine.fTemp3, 0));
				}

				//주변 적 -> 화살 미사일 유도
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = null;
                List<CUnit> lstHit = new List<CUnit>();

                // Only units that AttackAble accepts are candidates, and their distance is
                // measured in 2D against fSearchDistance.
                for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
                {
                    pUnit = pUnitManager.lstUnit[i];

                    if(pUnitManager.AttackAble(m_pUnit, pUnit) == false)
                        continue;

                    float fDistanceTemp = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                    if(fDistanceTemp < m_sSkillLevel.fSearchDistance)
                        lstHit.Add(pUnit);
                }

				CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
				stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

				if(sMissileInfo.iIndex != 0)
                {
                    int iTemp = 0;
                    Vector3 vPosition = Vector3.zero;

                    for(int i = 0; i < m_sSkillLevel.btMissileCount; ++i)
                    {
                        if(lstHit.Count > 0)
                        {
                            // Missile i targets lstHit[i] while such an entry exists; past the end
                            // of the list, targets are picked at random. For example, 4 missiles
                            // and 2 units give unit 0, unit 1, then two random picks.
                            if(lstHit.Count <= i)
                                iTemp = Random.Range(0, lstHit.Count);
                            else
                                iTemp = i;

                            pUnit = lstHit[iTemp];
                            vPosition = pUnit.pMove.vPosition;
                        }
                        else
                        {
                            // With no unit in range, each missile aims at the point
                            // fMissileDistance straight ahead of the visual.
                            vPosition = m_pUnit.pVisual.pTransform.position + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance);
                        }

                        Vector3 vPoint = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;
                        vPoint.y=m_fFixedY;
						Vector3 vTemp=vPosition-vPoint;
                        Vector3 vDir =vTemp.normalized;
                        Ray ray = new Ray(vPoint, vDir);

                        // The end point is fMissileDistance along the direction toward the chosen
                        // position, not the unit's position itself. With fMissileDelay 0.2 and
                        // m_fWaitTime starting at 0, three missiles launch at Time.time, +0.2 and
                        // +0.4.
                        pMissileManager.CreateMissile(m_pUnit, null, ray.origin + (ray.direction * m_sSkillLevel.fMissileDistance),
                                                      sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + m_fWaitTime
                                                    , "ArrowSocket");
						//발사 딜레이 만큼 뒤로 밀림.
						m_fWaitTime+=m_sSkillLevel.fMissileDelay;
                    }
                }


            }

            // Ends the skill once the animation moves off Skill5 after the volley has been queued.
            if (m_pUnit.GetAnimState() != CAnimatorController.e_State.Skill5 && m_bAttack)
                OnDestroy();
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if(m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if(m_pOtherUnit == null)
            return;
    }
}
