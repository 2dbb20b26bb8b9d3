using UnityEngine;

/// <summary>
/// Fades the visual's mesh colour alpha from 0 to 1 over the trigger's span.
/// </summary>
public class CTriggerSetSkinnedMeshTextureAlphaFadeIn : CTrigger
{
	string	m_strName;

	public CTriggerSetSkinnedMeshTextureAlphaFadeIn(float fStartTime, float fDurationTime, short sVisualIndex, string strName) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_strName = strName;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		float fRate = 1f;
		// A zero-length span jumps straight to full alpha. Example: with a 2 s span, 0.5 s in
		// gives 0.25.
		if (fStartTime < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.SetSkinnedMeshTextureAlpha(sVisualIndex, m_strName, fRate);
	}
}
