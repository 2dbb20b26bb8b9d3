/*
 * Moves the indexed unit onto the horizontal position of a named bip on its own visual when Update
 * runs.
 */
using UnityEngine;

public class CTriggerPositionAtBip : CTrigger
{
	private	string		m_strBip		= string.Empty;

	//--------------------------------------------------------------------------------------------------------
	public	CTriggerPositionAtBip( float fStartTime, float fDurationTime, int iIndex, string strBip) : base( fStartTime, fDurationTime, iIndex )
	{
		m_strBip		= strBip;
	}
	
	//--------------------------------------------------------------------------------------------------------
	override public void Start()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------
	override public void OnDestroy()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------
	override public void Update()
	{
		CUnitManager	pUnitManager	= (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CVisualManager	pVisualManager	= (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
		
		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}

		Vector3	v3OtherPosition	= pVisualManager.GetPositionBip(pUnit.sVisualIndex, m_strBip);

		// Only x and z are copied, so the unit keeps its height: a bip at (2, 5, 3) on a unit at
		// (0, 1, 0) gives (2, 1, 3). The visual is not repositioned here.
		pUnit.pMove.vPosition.x			= v3OtherPosition.x;
		pUnit.pMove.vPosition.z			= v3OtherPosition.z;
	}
}
