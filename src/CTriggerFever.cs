using UnityEngine;

/// <summary>
/// Fever time for a user unit: its weapon charges stay full for the trigger's span (the fever
/// check in the shot refill does the same), with a red buff effect on it.
/// </summary>
public class CTriggerFever : CTrigger
{
	int		m_iRelicIndex;

	public CTriggerFever(float fStartTime, float fDurationTime, int iIndex, int iRelicIndex) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iRelicIndex = iRelicIndex;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_buff_sample", false, pUnit.pMove.vPosition, default(Quaternion));
		if (pVisual != null)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
			pVisualManager.SetParticleColor(pVisual.sVisualIndex, Color.red);

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(fEndTime, 0f, pVisual.sVisualIndex, false));
		}

		if (m_iRelicIndex > 0)
		{
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iRelicIndex);
		}
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.eUnitType != CUnit.e_UnitType.user)
			return;

		pUnit.pPlayerInfo.btChargeCount = pUnit.pPlayerInfo.btChargeMax;
	}
}
