using UnityEngine;

/// <summary>
/// The slow motion after the round's last kill: the game runs at half its chosen speed for the
/// trigger's span, then returns to the chosen speed.
/// </summary>
public class CTriggerFinalShoot : CTrigger
{
	public CTriggerFinalShoot(float fStartTime, float fDurationTime) : base(fStartTime, fDurationTime)
	{
	}

	public override void Start()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		Time.timeScale = pOptionControl.GetGameSpeed() * 0.5f;
	}

	public override void OnDestroy()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		Time.timeScale = pOptionControl.GetGameSpeed();
	}

	public override void Update()
	{
	}
}
