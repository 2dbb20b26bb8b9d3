using UnityEngine;

/// <summary>
/// Fades the visual's mesh colour alpha from 1 to 0 over the trigger's span.
/// </summary>
public class CTriggerSetSkinnedMeshTextureAlphaFadeOut : CTrigger
{
	string	m_strName;

	public CTriggerSetSkinnedMeshTextureAlphaFadeOut(float fStartTime, float fDurationTime, short sVisualIndex, string strName) : base(fStartTime, fDurationTime, sVisualIndex)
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
		// A zero-length span drops the alpha straight to 0.
		if (fStartTime < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		// Half-way through the span the alpha is 0.5.
		pVisualManager.SetSkinnedMeshTextureAlpha(sVisualIndex, m_strName, 1f - fRate);
	}
}
