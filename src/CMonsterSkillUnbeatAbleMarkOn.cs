using UnityEngine;

/// <summary>
/// Puts an unbeatable mark effect over the monster's head while the skill is held. The mark is
/// shown and hidden with the monster (CUnit.MonsterMarkSkillEnable) and removed when the skill ends
/// (unbeatableMarkOff).
/// </summary>
public class CMonsterSkillUnbeatAbleMarkOn : CMonsterSkill {
	public short sVisualIndexEffect;

	public override void Start () {
		CUIManager pUI = (CUIManager) Manager (CManager.EManagerID.MI_UI_MANAGER);

		string strBipName = string.Empty;
		if( m_pUnit.pVisual.dicBipSocket.ContainsKey ("Bip01 Head")) strBipName = "Bip01 Head";

		string strEffect = string.IsNullOrEmpty (m_sMonsterSkill.strEffect) ? "Prefabs/FX/FX_UnbeatAbleOn" : m_sMonsterSkill.strEffect;
		sVisualIndexEffect = pUI.AddHeadFx (m_pUnit, strEffect, strBipName, Mathf.Max (1.0f, m_pUnit.GetHeight() / 3.0f), true, false);
	}

	public override void Update()
	{
	}

	public override void OnDestroy()
	{
		if (sVisualIndexEffect != 0)
		{
			CVisualManager pVisual = (CVisualManager)Manager (CManager.EManagerID.MI_START_INIT);
			pVisual.SetUseVisual (sVisualIndexEffect, false);
			sVisualIndexEffect = 0;
		}

		base.OnDestroy ();
	}
}
