/*
 * Each Update steers the unit at iIndex toward a fixed target through the input manager's
 * FollowTarget. Once that returns a zero move, it sets the inherited fEndTime to 0. If the
 * end-game flag is set, arrival also turns the unit, removes its CTriggerAnimatorSpeed trigger
 * and, for the last follower, moves the game to the result state.
 */
using UnityEngine;

public class CTriggerFollowTarget : CTrigger
{
	Vector3 m_v3Target;
	float m_fWalkDistance;
	bool m_bEndGame;

	public CTriggerFollowTarget(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Target, float fWalkDistance, bool bEndGame = false)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_v3Target = v3Target;
		m_fWalkDistance = fWalkDistance;
		m_bEndGame = bEndGame;
	}

	public override void Start()
	{
		
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}

		CAnimatorController.e_State eState = pUnit.GetAnimState();

		// While the unit is in either dash state, animation state 53 is forced before moving.
		if(eState == CAnimatorController.e_State.DashStart || eState == CAnimatorController.e_State.DashMid)
		{
			pUnit.SetAnimState(53, true);		
		}

		CInputManager pInputManager = (CInputManager)Manager(EManagerID.MI_INPUT_MANAGER);
		Vector2 v2MovePosition = pInputManager.FollowTarget(pUnit, m_v3Target, m_fWalkDistance, false, false);
		if(v2MovePosition == Vector2.zero)
		{
			fEndTime = 0f;

			if(m_bEndGame == true)
			{
				// Faces the unit toward a point 10 units down the negative Z axis from its own
				// position.
				pUnit.SetTargetRotation(pUnit.pMove.vPosition, pUnit.pMove.vPosition + new Vector3(0f, 0f, -10f));
				CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

				pTriggerManager.RemoveTrigger(pUnit.iIndex, typeof(CTriggerAnimatorSpeed));

				int iCount = pTriggerManager.GetTypeCount(typeof(CTriggerFollowTarget));
				// The result state is entered only when GetTypeCount reports at most one
				// CTriggerFollowTarget, so with several followers the change waits for the others.
				if(iCount <= 1)
				{
					CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_RESULT);
					CSingleton<CState>.Instance.AddEventStateChangeTime(0, true);
				}
			}
		}
	}
}
