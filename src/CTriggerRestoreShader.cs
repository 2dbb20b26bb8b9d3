using UnityEngine;

/// <summary>
/// Gives the visual back its own shader when the trigger starts.
/// </summary>
public class CTriggerRestoreShader : CTrigger
{
	public CTriggerRestoreShader(float fStartTime, float fDurationTime, short sVisualIndex) : base(fStartTime, fDurationTime, sVisualIndex)
	{
	}

	public override void Start()
	{
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.RestoreShader(sVisualIndex);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
