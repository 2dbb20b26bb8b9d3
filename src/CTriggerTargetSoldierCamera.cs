/*
 * Points the soldier camera at the unit at iIndex and sets both its normal and aim distances to
 * the stored value. Once fTime seconds have passed from the start time, or when the trigger is
 * destroyed, the camera target is cleared to 0 and both distances are set to 11.
 */
using UnityEngine;

public class CTriggerTargetSoldierCamera : CTrigger
{
	float m_fOriginDistance;
	float m_fDistance;
	float m_fEndTime;
	bool m_bAll;
	bool m_bEnd;

	public CTriggerTargetSoldierCamera(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fTime)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDistance = fDistance;
		// The end time is absolute: a start time of 10 with fTime 3 ends at 13.
		m_fEndTime = fStartTime + fTime;

	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}

		CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);		
		pCameraManager.pSoldierCamera.SetTargetUnit(iIndex);
		m_fOriginDistance = pCameraManager.pSoldierCamera.normalDistance;
		pCameraManager.pSoldierCamera.normalDistance = pCameraManager.pSoldierCamera.normalAimDistance = m_fDistance;
	}

	public override void OnDestroy()
	{
		m_bEnd = true;
		CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
		pCameraManager.pSoldierCamera.SetTargetUnit(0);
		pCameraManager.pSoldierCamera.normalDistance = pCameraManager.pSoldierCamera.normalAimDistance = 11;
	}

	public override void Update()
	{
		// m_bEnd stops the reset from running again on every Update after it has run once.
		if (m_bEnd == true)
		{
			return;
		}

		if(m_fEndTime < Time.time)
		{
			m_bEnd = true;

			CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
			pCameraManager.pSoldierCamera.SetTargetUnit(0);
			pCameraManager.pSoldierCamera.normalDistance = pCameraManager.pSoldierCamera.normalAimDistance = 11;
		}
	}
}
