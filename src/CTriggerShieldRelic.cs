/*
 * Follows the same shield flow as CTriggerShield but uses the FX_UnbeatAbleOn2 effect scaled by
 * 1.5, with no shader colour change. Start sets fShieldHp from the unit's maximum HP, attaches the
 * effect, schedules it off after the duration and, if asked, shows an item label.
 */
using UnityEngine;

public class CTriggerShieldRelic : CTrigger
{
	short m_sUnitVisualIndex;
	short m_sVisualIndex;
	float m_fDurationTime;
	float m_fShieldHpPer;
	int m_iItemIndex;
	Color m_color = Color.white;

	public CTriggerShieldRelic(float fStartTime, float fDurationTime, int iIndex, float fShieldHpPer, int iItemIndex = 0)
	: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime = fDurationTime;
		m_fShieldHpPer = fShieldHpPer;
		m_iItemIndex = iItemIndex;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}	

		m_sUnitVisualIndex = pUnit.sVisualIndex;

		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_UnbeatAbleOn2", false, pUnit.pMove.vPosition, default(Quaternion));
		// The index is read only when the visual exists.
		short sIndex = 0;
		if(pVisual != null)
		{
			sIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, sIndex, pUnit.pVisual.pGameObject.name);	
			// The scale is applied only when the effect was created, right after it is attached.
			pVisualManager.SetScale(sIndex, 1.5f);
		}

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, sIndex, false));

		// The product is floored, so fMaxHP 999 with m_fShieldHpPer 0.3 gives 299.7, stored as
		// 299.
		pUnit.pPlayerInfo.fShieldHp = Mathf.FloorToInt(pUnit.pPlayerInfo.fMaxHP * m_fShieldHpPer);

		// A positive item index adds the txt_item_object label with text 20001589; the default of
		// 0 adds none.
		if (m_iItemIndex > 0)
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iItemIndex, pLanguageControl.GetText(20001589));
		}
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{

	}
}
