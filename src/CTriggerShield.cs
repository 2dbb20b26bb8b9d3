/*
 * On Start, gives the unit at iIndex a shield sized as a fraction of its maximum HP. It attaches a
 * tinted FX_UnbeatAbleOn effect and schedules that effect to be turned off after the duration. An
 * item label is shown only when an item index is passed.
 */
using UnityEngine;

public class CTriggerShield : CTrigger
{
	short m_sUnitVisualIndex;
	short m_sVisualIndex;
	float m_fDurationTime;
	float m_fShieldHpPer;
	int m_iItemIndex;
	Color m_color = Color.white;

	public CTriggerShield(float fStartTime, float fDurationTime, int iIndex, float fShieldHpPer, int iItemIndex = 0)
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

		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_UnbeatAbleOn", false, pUnit.pMove.vPosition, default(Quaternion));
		// The index is read only when the visual exists.
		short sIndex = 0;
		if(pVisual != null)
		{
			sIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, sIndex, pUnit.pVisual.pGameObject.name);	
		}
		// The effect's _TintColor is set to white at 0.6 alpha on the additive culled particle
		// shader, and its _Color is then read into m_color.
		pVisualManager.ChangeShaderColor(sIndex, "Mobile/Particles/Additive Culled", "_TintColor", new Color(1, 1, 1, 0.6f));
		m_color = pVisualManager.GetShaderColor(sIndex, "_Color");

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, sIndex, false));

		// The shield value is floored, so fMaxHP 1234 with m_fShieldHpPer 0.25 gives 308.5, stored
		// as 308.
		pUnit.pPlayerInfo.fShieldHp = Mathf.FloorToInt(pUnit.pPlayerInfo.fMaxHP * m_fShieldHpPer);

		// With the default item index of 0, no label is added.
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
