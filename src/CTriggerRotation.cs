/*
 * Sets an absolute rotation on either a visual, chosen by visual index, or a unit's movement state
 * and visual. The int/short and Vector3/Quaternion overloads cover all four combinations.
 */
using UnityEngine;

public class CTriggerRotation : CTrigger
{

	private	Vector3		m_v3Rotation	= Vector3.zero;

	//--------------------------------------------------------------------------------------------------------
	public	CTriggerRotation( float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation) : base( fStartTime, fDurationTime, iIndex )
	{
		m_v3Rotation	= v3Rotation;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerRotation( float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3Rotation) : base( fStartTime, fDurationTime, sVisualIndex )
	{
		// Picked only for a short-typed argument; an int literal goes to the unit-index
		// constructor.
		m_v3Rotation	= v3Rotation;
	}
	//--------------------------------------------------------------------------------------------------------

	//--------------------------------------------------------------------------------------------------------
	public	CTriggerRotation( float fStartTime, float fDurationTime, int iIndex, Quaternion qRotation) : base( fStartTime, fDurationTime, iIndex )
	{
		// A quaternion is stored as its eulerAngles, each in the 0 to 360 range, so both input
		// forms share one Update.
		m_v3Rotation	= qRotation.eulerAngles;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerRotation( float fStartTime, float fDurationTime, short sVisualIndex, Quaternion qRotation) : base( fStartTime, fDurationTime, sVisualIndex )
	{
		m_v3Rotation	= qRotation.eulerAngles;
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
		
		// A non-zero visual index rotates only that visual and returns, even if it is not found.
		if (this.sVisualIndex != 0)
		{
			CVisual visual = pVisualManager.GetVisual(sVisualIndex);
			if (visual != null)
			{
				// Resetting to identity first makes the result absolute. Rotating (0, 90, 0) from
				// identity in self space always gives the same facing, however often this runs,
				// instead of adding 90 each time.
				visual.pTransform.rotation	= Quaternion.identity;
				visual.pTransform.Rotate( m_v3Rotation );
			}
			return;
		}

		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}
		
		// The movement rotation is set even when the unit has no visual; the transform changes
		// only when pVisual exists.
		pUnit.pMove.vRotation			= m_v3Rotation;
		if ( pUnit.pVisual != null)
		{
			pUnit.pVisual.pTransform.rotation	= Quaternion.identity;
			pUnit.pVisual.pTransform.Rotate( m_v3Rotation );
		}
	}
}
