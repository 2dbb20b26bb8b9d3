/*
 * On Start, plays a dodge effect for the unit at iIndex. It attaches the FX_multi_shoot visual to
 * the unit, queues a magenta "AVOID" 3D text trigger that starts now, and queues a
 * CTriggerSetUseVisual that turns the effect off once the stored duration has passed. Update and
 * OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerAvoid : CTrigger
{
	float m_fDurationTime;
	Vector3 m_v3Point = new Vector3();
	
	public CTriggerAvoid(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Point)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime = fDurationTime;
		m_v3Point = v3Point;
	}
	
	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}
		
		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_multi_shoot", false, pUnit.pMove.vPosition, default(Quaternion));
		// The index is read only when the visual exists.
		short sIndex = 0;
		if(pVisual != null)
		{
			sIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
		}

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		// The text is raised one unit above the stored point, so (2, 0, 5) becomes (2, 1, 5);
		// working on a copy leaves m_v3Point unchanged.
		Vector3 v3Point = m_v3Point;
		v3Point.y += 1f;
		pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time, 0f, "Prefabs/UI/UISprite_txt_set", v3Point, "AVOID", Color.magenta));
		
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, sIndex, false));		
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{
	}
}
