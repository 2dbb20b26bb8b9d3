/*
 * On Start, revives the unit at iIndex. It clears the dead flag, refills HP to the stored
 * percentage of the maximum, resets the animation, and plays a resurrection effect that is removed
 * two seconds later. It then re-enables the nav-mesh agent, snaps the unit onto the nav mesh, and
 * refreshes its HP bar and blood effect.
 */
using UnityEngine;
using UnityEngine.AI;

public class CTriggerResurrectionPlayer : CTrigger
{
	float m_fHPPercent;

	public CTriggerResurrectionPlayer(float fStartTime, float fDurationTime, int iIndex, float fHPPercent = 100f)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fHPPercent = fHPPercent;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if(pUnit == null)
		{
			return;
		}

		pUnit.pPlayerInfo.bDied = false;
		// The percentage is scaled by 0.01, so fMaxHP 800 gives 800 HP with the default of 100 and
		// 200 HP with 25.
		pUnit.pPlayerInfo.fHP = pUnit.pPlayerInfo.fMaxHP * (m_fHPPercent * 0.01f);
		
		pUnit.SetAnimState(0);

		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/Resurrection", false, pUnit.pMove.vPosition, Quaternion.identity);
		if(pVisual != null)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2, 0f, pVisual.sVisualIndex, false));
		}

		pUnit.NavMeshAgentEnable(true);
		
		// Looks for the nearest nav-mesh point within 100 units of the current position; if none
		// is found, the unit stays where it is.
		if (NavMesh.SamplePosition (pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100, NavMesh.AllAreas) == true)
		{
			pVisualManager.SetLocalPosition(pUnit.sVisualIndex, CDefine.pNavMeshHit.position);			
		}
		CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
		pSoundManager.Play("Fx_Resurrection", false);

		CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		pUIManager.UpdateHPBarLabel (pUnit);
		pUIManager.UpdateFXBlood(pUnit);
	}
	
	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{

	}
}
