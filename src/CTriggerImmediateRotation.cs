/*
 * Writes a fixed rotation into the indexed unit's movement state when Update runs, carrying an
 * animation name for callers to read.
 */
using UnityEngine;

public class CTriggerImmediateRotation : CTrigger
{

	private	Vector3		m_v3Rotation	= Vector3.zero;
	private	string		m_strAnimation;

	//--------------------------------------------------------------------------------------------------------
	public	CTriggerImmediateRotation( float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAnimation ) : base( fStartTime + 100.0f, fDurationTime, iIndex )
	{
		// The base constructor received fStartTime + 100, so the stored start is 100 seconds after
		// the value passed: 3 becomes 103, and 0 becomes 100 rather than the current time.
		m_v3Rotation	= v3Rotation;
		m_strAnimation	= strAnimation;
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
		
		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}
		
		// Only the movement rotation is set; the visual's transform is not touched here.
		pUnit.pMove.vRotation			= m_v3Rotation;
	}
	//--------------------------------------------------------------------------------------------------------
	public string strAnimation
	{
		get { return m_strAnimation; }
		set { m_strAnimation = value; }
	}
}
