using UnityEngine;

/// <summary>
/// Fades the unit out over the first half of the span and back in over the second half (the
/// teleport roll), and leaves it fully shown at the end.
/// </summary>
public class CTriggerUserFadeInOut : CTrigger
{
	public CTriggerUserFadeInOut(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
	{
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
		SetAlpha(1f);
	}

	public override void Update()
	{
		float fRate = 1f;
		if (fStartTime < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));

		SetAlpha(Mathf.Abs(1f - fRate * 2f));
	}

	void SetAlpha(float fAlpha)
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", fAlpha);
	}
}
