/*
 * Each Update pulses the unit's shader colour through shades of red and applies it to the Toony
 * Gooch RimLight shader. A frame is skipped while the unit is dead, while a shader-colour trigger
 * exists for its visual, or while the visual uses the Outlined/Toon2 shader.
 */
using UnityEngine;

public class CMonsterSkillColorRed : CMonsterSkill {
	float fAddValue;
	
	Color color;
	
	float fColor = 255;
	
	public override void Start()
	{
	}
	
	public override void Update()
	{
		// 여기서 유닛이 파괴되면 Crash 발생
		if( m_pUnit.pUnitInfo.bDied ) return;
		
		CTriggerManager pTrigger = (CTriggerManager)Manager (CManager.EManagerID.MI_TRIGGER_MANAGER);
		if (pTrigger.IsExistTrigger(m_pUnit.pVisual.sVisualIndex,typeof(CTriggerChangeShaderColor)))
			return;
		
		CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
		if (pVisual.GetShaderName (m_pUnit.sVisualIndex) == "Outlined/Toon2")
			return;

		// fAddValue starts at 0, so the first step from 255 sets it to -2; fColor then falls to
		// 125, turns back and climbs to 255.
		if( fColor < 127 ) fAddValue = 2;
		else if( fColor > 254 ) fAddValue = -2;
			
		fColor += fAddValue;
		
		color = new Color (fColor/255,0,0);
		pVisual.ChangeShaderColor (m_pUnit.sVisualIndex,"Toony Gooch/Toony Gooch RimLight","_Color",color,"_RimColor",color);
	}
}
