/*
 * Raises a unit's attack or defence for a while. Start saves the current stat, scales it up by the
 * stored fraction, shows a buff particle and a floating item label, and schedules the particle's
 * removal after the duration. OnDestroy writes the saved value back, so m_fOriginStatus links the
 * two calls. Buff types other than AttackUp and DeffenceUp only get the particle.
 */
using UnityEngine;

public class CTriggerBuffStatus : CTrigger
{	
	float m_fDurationTime;
	float m_fStatus;
	float m_fOriginStatus;
	int m_iItemIndex;
	CItem.e_BuffType m_eType;	

	public CTriggerBuffStatus(float fStartTime, float fDurationTime, int iIndex, CItem.e_BuffType eType, float fStatus, int iItemIndex = 0)
	: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime = fDurationTime;		
		m_eType = eType;
		m_fStatus = fStatus;		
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

		CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_buff_sample", false, pUnit.pMove.vPosition, default(Quaternion));
		// The index is read only when the visual exists.
		short sIndex = 0;
		if(pVisual != null)
		{
			sIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
		}

		string strText = string.Empty;
		Color color = Color.white;
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		switch(m_eType)
		{
		case CItem.e_BuffType.AttackUp:
			m_fOriginStatus = pUnit.pPlayerInfo.fAttack;
			// The buff is relative, so fAttack 100 with m_fStatus 0.2 becomes 100 + 100 × 0.2 =
			// 120.
			pUnit.pPlayerInfo.fAttack += pUnit.pPlayerInfo.fAttack * m_fStatus;
				strText = pLanguageControl.GetText(10000081);
			color = Color.red;
			break;
		case CItem.e_BuffType.DeffenceUp:
			m_fOriginStatus = pUnit.pPlayerInfo.fDeffence;
			pUnit.pPlayerInfo.fDeffence += pUnit.pPlayerInfo.fDeffence * m_fStatus;
				strText = pLanguageControl.GetText(10000082);
			color = Color.blue;
			break;
		}

		// The colour and label are applied only for the two stat buffs; other types keep the
		// particle's own colour and add no text.
		if(m_eType == CItem.e_BuffType.AttackUp || m_eType == CItem.e_BuffType.DeffenceUp)
		{
			pVisualManager.SetParticleColor(sIndex, color);
			CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);			
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iItemIndex, strText);
		}

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, sIndex, false));

	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
				
		if (pUnit == null)
		{
			return;
		}

		switch(m_eType)
		{
		// This restores the value saved in Start rather than subtracting the bonus, so any other
		// change to the stat while the buff lasted is overwritten.
		case CItem.e_BuffType.AttackUp:
			pUnit.pPlayerInfo.fAttack = m_fOriginStatus;
			break;
		case CItem.e_BuffType.DeffenceUp:
			pUnit.pPlayerInfo.fDeffence = m_fOriginStatus;
			break;
		}
	}

	public override void Update()
	{
	}
}
