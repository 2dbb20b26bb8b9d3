/*
 * Each Update drives the soldier camera's LateUpdate through the camera manager for as long as the
 * trigger lives; Start and OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerCameraLateUpdate : CTrigger
{
	public CTriggerCameraLateUpdate(float fStartTime, float fDurationTime)
		: base(fStartTime, fDurationTime)
	{
		
	}

	public override void Start()
	{
		
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{
		CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
		pCameraManager.pSoldierCamera.LateUpdate();
	}
}
