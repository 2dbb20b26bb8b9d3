/*
 * Places either a visual, chosen by visual index, or a unit and its visual at a fixed position
 * when Update runs.
 */
using UnityEngine;

public class CTriggerPosition : CTrigger
{
	
	private Vector3		m_v3Position	= Vector3.zero;

	//--------------------------------------------------------------------------------------------------------
	public	CTriggerPosition( float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position) : base( fStartTime, fDurationTime, iIndex )
	{
		m_v3Position	= v3Position;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerPosition( float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3Position) : base( fStartTime, fDurationTime, sVisualIndex )
	{
		// Chosen only when the argument is typed short. A plain int such as 3 resolves to the int
		// constructor above and is treated as a unit index.
		m_v3Position	= v3Position;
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

		// A non-zero visual index moves that visual alone and returns, so visual 0 cannot be
		// targeted this way.
		if (this.sVisualIndex != 0)
		{
			pVisualManager.SetPosition( sVisualIndex, m_v3Position );	
			return;
		}


		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}
		
		// The unit path writes both the movement position and the unit's visual, keeping the two
		// in step.
		pUnit.pMove.vPosition			= m_v3Position;
		pVisualManager.SetPosition( pUnit.sVisualIndex, m_v3Position );	
	}
}
