/*
 * Spins a visual or a unit's visual about x on top of a base rotation, over the trigger's
 * lifetime. The angle is recomputed from elapsed time in each Update, so it depends on the clock,
 * not on how many frames ran.
 */
using UnityEngine;

public class CTriggerUpdateRotation : CTrigger
{
	
	private	Vector3		m_v3Rotation	= Vector3.zero;
	
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerUpdateRotation( float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation) : base( fStartTime, fDurationTime, iIndex )
	{
		m_v3Rotation	= v3Rotation;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerUpdateRotation( float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3Rotation) : base( fStartTime, fDurationTime, sVisualIndex )
	{
		m_v3Rotation	= v3Rotation;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerUpdateRotation( float fStartTime, float fDurationTime, int iIndex, Quaternion qRotation) : base( fStartTime, fDurationTime, iIndex )
	{
		m_v3Rotation	= qRotation.eulerAngles;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerUpdateRotation( float fStartTime, float fDurationTime, short sVisualIndex, Quaternion qRotation) : base( fStartTime, fDurationTime, sVisualIndex )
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
		// fPercent is CDefine.CalPercent of the total duration and the time since start. It is
		// scaled by 360 and added to x, so a value of 0.25 turns a base of (10, 0, 0) into (100,
		// 0, 0).
		float	fPercent	= CDefine.CalPercent( fEndTime - fStartTime, Time.time - fStartTime );
		
		// A non-zero visual index spins only that visual and returns; otherwise the unit path
		// runs.
		if (this.sVisualIndex != 0)
		{
			CVisualManager	pVisualManager	= (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
			CVisual visual = pVisualManager.GetVisual(sVisualIndex);
			if (visual != null)
			{
				// The copy keeps m_v3Rotation unchanged, so the spin is never accumulated into the
				// stored base.
				Vector3		v3Temp	= m_v3Rotation;
				v3Temp.x	+= fPercent * 360.0f;
				visual.pTransform.rotation	= Quaternion.identity;
				visual.pTransform.Rotate( v3Temp );
			}
			return;
		}

		CUnitManager	pUnitManager	= (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		
		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}
		
		// pMove.vRotation receives the base rotation without the spin; only the visual's transform
		// shows the added x angle, set from identity so it is absolute.
		pUnit.pMove.vRotation			= m_v3Rotation;
		if ( pUnit.pVisual != null)
		{
			Vector3		v3Temp	= m_v3Rotation;
			v3Temp.x	+= fPercent * 360.0f;
			
			pUnit.pVisual.pTransform.rotation	= Quaternion.identity;
			pUnit.pVisual.pTransform.Rotate( v3Temp );
		}
	}
}
