using UnityEngine;

/// <summary>
/// Moves a fielder in a straight line over its duration, with optional acceleration at the start
/// and deceleration at the end. While accelerating it turns from the start rotation to the run
/// direction, and while decelerating it turns to the final rotation.
/// </summary>
public class CTriggerFielderMove : CTrigger
{
	float		m_fMaxSpeed;
	float 		m_fRunAccTime;				// 이동 가속/감속에 소비되는 시간.
	float 		m_fRunDecTime;
	bool		m_bNeedRunAcc;
	bool		m_bNeedRunDec;
	
	Vector3		m_vStartLocation = Vector3.zero;
	Vector3		m_vFinalLocation = Vector3.zero;
	Vector3		m_vStartRotation = Vector3.zero;
	Vector3		m_vFinalRotation = Vector3.zero;

	public CTriggerFielderMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, Vector3 v3StartRotation, Vector3 v3FinalRotation, bool bNeedRunAcc, bool bNeedRunDec) : base(fStartTime, fDurationTime, iIndex)
	{
		m_vStartLocation = v3StartPosition;
		m_vFinalLocation = v3EndPosition;
		m_vStartRotation = v3StartRotation;
		m_vFinalRotation = v3FinalRotation;
		m_bNeedRunAcc = bNeedRunAcc;
		m_bNeedRunDec = bNeedRunDec;

        float fMaxRunSpeed = 3.0f;      // 최대 속력.

        float runAccTime = 0.5f;        // 이 시간이 지나가면 원하는 최대 속력에 도달한다.
        float fDistance = CDefine.GetDistance2D(m_vStartLocation, m_vFinalLocation);
        
        
        // Durations over 3 s get a fixed 0.5 s ramp; shorter ones scale it, e.g. 1.5 s gives (0.5
        // / 3) * 1.5 = 0.25 s.
        if (fEndTime - fStartTime > fMaxRunSpeed)
            m_fRunAccTime = m_fRunDecTime = runAccTime;
        else
			m_fRunAccTime = m_fRunDecTime = (runAccTime / fMaxRunSpeed) * (fEndTime - fStartTime);		// 걸린 시간이 fMaxRunSpeed 보다 작다면  runAccTime = fMaxRunSpeed 일 때의   runAccTime 위치 = (runAccTime/fMaxRunSpeed) * 현재_시간

		// Acc와 Dec에서 가속/감속되는 거리만큼 앞튀쪽이 추가되므로, 최대 속력을 감산해야 한다.
		// 또한 Acc 나 Dec 동안 가속/감속한 거리만 뺀다.
		m_fMaxSpeed	= fDistance / ((fEndTime - fStartTime) - m_fRunAccTime);
		// Without ramps the speed is plain distance over duration, e.g. 9 over 3 s gives 3.
		if (!bNeedRunAcc && !bNeedRunDec)
		{
			m_fMaxSpeed	= fDistance / (fEndTime - fStartTime);
		}
        // With a single ramp, only one triangle of area speed * ramp / 2 is lost, so d = v * (T -
        // ramp / 2). For example, d 10, T 3 and ramp 0.5 give 20 / 5.5, about 3.64. When both
        // ramps are off the value set just above is kept.
        if(bNeedRunDec != bNeedRunAcc)
        {
            m_fMaxSpeed = (2.0f * fDistance) / ((2.0f * (fEndTime - fStartTime)) - m_fRunAccTime);
		}
		
	}

	/// <summary>
	/// 매 프레임 갱신에서 시작시에 1번 호출
	/// </summary>
	public override void Start()
	{
	}

	/// <summary>
	/// 트리거 파괴시 한번 호출
	/// </summary>
	public override void OnDestroy()
	{
	}

	/// <summary>
	/// 매 프레임 갱신되며 OnUpdate는 다른 함수들보다 먼저 실행되어진다.
	/// </summary>
	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (null != pUnit)
		{
			float fRunSpeed = 0.0f;
			Vector3 v3DirMoveVec = m_vFinalLocation - m_vStartLocation;
			v3DirMoveVec.Normalize();
			Vector3 v3DirDegreeRot = CDefine.GetRotation2D(m_vStartLocation, m_vFinalLocation);

			if (Time.time < fStartTime + m_fRunAccTime)				// 가속 구간
			{
				if (!m_bNeedRunAcc)
				{
					fRunSpeed = m_fMaxSpeed;
					pUnit.pMove.vPosition = m_vStartLocation + ((Time.time - fStartTime) * v3DirMoveVec * fRunSpeed);
				}
				else
				{
					fRunSpeed = ((Time.time - fStartTime) / m_fRunAccTime) * m_fMaxSpeed;
					// Under a linear ramp the distance covered is elapsed time times current
					// speed, halved.
					pUnit.pMove.vPosition = m_vStartLocation + (((Time.time - fStartTime) * v3DirMoveVec * fRunSpeed) / 2.0f);
				}

                // 방향조준 시간과 가속 시간이 같도록.
                float curRotPercent = CDefine.CalPercent(m_fRunAccTime, Time.time - fStartTime);

                float gap = v3DirDegreeRot.y - m_vStartRotation.y;

                // Brings the gap into 0..360. Above 180 the turn goes the other way round by 360 -
                // gap, so the unit takes the shorter turn.
                while (gap < 0.0f)
                    gap += 360.0f;
                if (gap > 360.0f)
                    gap %= 360.0f;

                if (180.0f < gap)
                {
                    gap = 360.0f - gap;
                    pUnit.pMove.vRotation.y = m_vStartRotation.y - (gap * curRotPercent);
                }
                else
                {
                    pUnit.pMove.vRotation.y = m_vStartRotation.y + (gap * curRotPercent);
                }
            }
			else if (Time.time < fEndTime - m_fRunDecTime)			// 등속 구간
			{
				fRunSpeed = m_fMaxSpeed;
				if (!m_bNeedRunAcc)
				{
					pUnit.pMove.vPosition = m_vStartLocation + v3DirMoveVec * (m_fMaxSpeed * (Time.time - fStartTime));
				}
				else
				{
					// 가속도 구간이 끝났으니 가속된만큼을 뺀 거리 위치
					pUnit.pMove.vPosition = m_vStartLocation + v3DirMoveVec * ((m_fMaxSpeed * m_fRunAccTime) / 2.0f + (m_fMaxSpeed * (Time.time - fStartTime - m_fRunAccTime)));
				}

                // 등속구간에서는 방향조준이 다 끝난상태이므로 조준을 완료된 각도로 계속 가지고있도록.
                pUnit.pMove.vRotation = v3DirDegreeRot;
			}
			else if (Time.time < fEndTime)							// 감속 구간
			{
				if (!m_bNeedRunDec)
				{
					fRunSpeed = m_fMaxSpeed;
					pUnit.pMove.vPosition = m_vFinalLocation - v3DirMoveVec * fRunSpeed * (fEndTime - Time.time);
				}
				else
				{
					fRunSpeed = (m_fMaxSpeed / m_fRunDecTime) * (fEndTime - Time.time);
					// Mirrors the acceleration: the remaining distance is remaining time times
					// current speed, halved.
					pUnit.pMove.vPosition = m_vFinalLocation - v3DirMoveVec * fRunSpeed * (fEndTime - Time.time) / 2.0f;
				}

                float curRotPercent = CDefine.CalPercent(m_fRunDecTime, Time.time - (fEndTime - m_fRunDecTime));

                float gap = m_vFinalRotation.y - v3DirDegreeRot.y;

                while (gap < 0.0f)
                    gap += 360.0f;
                if (gap > 360.0f)
                    gap %= 360.0f;

                if ( 180.0f < gap )
                {
                    gap = 360.0f - gap;
					pUnit.pMove.vRotation.y = v3DirDegreeRot.y - (gap * curRotPercent);
                }
                else
                {
					pUnit.pMove.vRotation.y = v3DirDegreeRot.y + (gap * curRotPercent);
                }

			}
			else if (Time.time > fEndTime)							// 종료
			{
				pUnit.pMove.vPosition = m_vFinalLocation;
				pUnit.pMove.vRotation.y = m_vFinalRotation.y;
			}

			// Speed goes to the animator only for units with player info and an animator
			// controller; after the end time it sends 0.
			if (pUnit.pPlayerInfo != null && pUnit.pAnimatorController != null)
			{
				pUnit.pAnimatorController.SetMoveSpeed(fRunSpeed);
			}
		}
	}

}
