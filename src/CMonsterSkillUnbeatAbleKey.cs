/*
 * Attaches a head effect to the unit on start. Each Update makes the effect follow the unit's
 * skinned mesh alpha. At full alpha the effect's shader is restored; below it, the effect is drawn
 * with an unlit shader in its original tint at that alpha.
 */
using UnityEngine;

public class CMonsterSkillUnbeatAbleKey : CMonsterSkill {
	public short sVisualIndexEffect;
	Color m_color = Color.white;
	
	public override void Start () {
		CUIManager pUI = (CUIManager) Manager (CManager.EManagerID.MI_UI_MANAGER);
		
		string strBipName = string.Empty;
		// The effect is anchored to the head bone socket when there is one; otherwise an empty
		// bone name is passed.
		if( m_pUnit.pVisual.dicBipSocket.ContainsKey ("Bip01 Head")) strBipName = "Bip01 Head";
		
		float fAdd = 1.0f;
		
		// The effect is offset by a third of the unit's height, with a minimum of 1; for example,
		// height 6 gives 2 and height 2 gives 1.
		if( m_pUnit.GetHeight() / 3.0f > fAdd )
			fAdd = m_pUnit.GetHeight() / 3.0f;
		
		sVisualIndexEffect = pUI.AddHeadFx (m_pUnit,"Prefabs/FX/FX_UnbeatAbleKey",strBipName,fAdd,true, true);
		CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
		// The effect's original tint is kept so that Update only changes its alpha.
		m_color = pVisual.GetShaderColor(sVisualIndexEffect,"_TintColor");
	}
	
	public override void Update()
	{
		CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
		float fAlpha = pVisual.GetSkinnedMeshTextureAlpha (m_pUnit.sVisualIndex);
		
		m_color.a = fAlpha;
					
		if( fAlpha == 1.0f )
		{
			pVisual.RestoreShader(sVisualIndexEffect);
		}
		else
		{
			pVisual.ChangeShaderColor (sVisualIndexEffect,"Mobile/Unlit Culled","_Color",m_color);
		}
	}
}
