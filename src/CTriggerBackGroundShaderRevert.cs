/*
 * On Start, calls the map manager's BackGroundShaderRevert, the pair of the call made by
 * CTriggerBackGroundShaderBlack; Update and OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerBackGroundShaderRevert : CTrigger
{
	public CTriggerBackGroundShaderRevert(float fStartTime, float fDurationTime)
		: base(fStartTime, fDurationTime)
	{
	}

	public override void Start()
	{
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		pMapManager.BackGroundShaderRevert();
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{
		
	}
}
