using UnityEngine;

/// <summary>
/// Puts the unbeatable mark over the monster's head until the mark-off skill ends it; the mark's
/// alpha follows the monster's own mesh alpha, as the unbeatable key does.
/// </summary>
public class CMonsterSkillUnbeatAbleMarkOn : CMonsterSkill {
	public short sVisualIndexEffect;
	Color m_color = Color.white;
	
	public override void Start () {
		CUIManager pUI = (CUIManager) Manager (CManager.EManagerID.MI_UI_MANAGER);
		
		string strBipName = string.Empty;
		if( m_pUnit.pVisual.dicBipSocket.ContainsKey ("Bip01 Head")) strBipName = "Bip01 Head";
		
		float fAdd = 1.0f;
		if( m_pUnit.GetHeight() / 3.0f > fAdd )
			fAdd = m_pUnit.GetHeight() / 3.0f;
		
		sVisualIndexEffect = pUI.AddHeadFx (m_pUnit,"Prefabs/FX/FX_UnbeatAbleMark",strBipName,fAdd,true, true);
		CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
		m_color = pVisual.GetShaderColor(sVisualIndexEffect,"_TintColor");
	}
	
	public override void Update()
	{
		if (sVisualIndexEffect == 0)
			return;

		CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
		float fAlpha = pVisual.GetSkinnedMeshTextureAlpha (m_pUnit.sVisualIndex);
		
		m_color.a = fAlpha;
		if( fAlpha == 1.0f )
			pVisual.RestoreShader(sVisualIndexEffect);
		else
			pVisual.ChangeShaderColor (sVisualIndexEffect,"Mobile/Unlit Culled","_Color",m_color);
	}

	public override void OnDestroy()
	{
		// The mark goes with the skill.
		if (sVisualIndexEffect != 0)
		{
			CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
			pVisual.SetUseVisual(sVisualIndexEffect, false);
			sVisualIndexEffect = 0;
		}

		base.OnDestroy();
	}
}
