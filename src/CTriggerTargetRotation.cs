/*
 * Turns a unit toward a rotation or a point in one of four modes, fixed by the constructor used
 * and kept in m_btSwitch. Update finds the unit and passes the work either to pMove.TargetRotation
 * or to the unit's SetTargetRotation, with start and target positions chosen by the mode.
 */
using UnityEngine;

public class CTriggerTargetRotation : CTrigger
{

	/// <summary>
	/// Only the fields for the chosen mode are set by its constructor; the others keep their
	/// defaults and Update ignores them.
	/// </summary>
	private	float		m_fSTime;
	private	float		m_fETime;
	private	Vector3		m_v3Rotation		= Vector3.zero;
	private int			m_iTargetIndex;

	private Vector3		m_v3StartPos		= Vector3.zero;
	private Vector3		m_v3TargetPos		= Vector3.zero;

	// 0 : TargetRotation( fSTime, fETime, v3Rotation )
	// 1 : SetTargetRotation( own position, target unit position )
	// 2 : SetTargetRotation( v3StartPos, v3TargetPos )
	// 3 : SetTargetRotation( own position, own position + v3TargetPos )
	private byte	m_btSwitch;


	//--------------------------------------------------------------------------------------------------------
	public	CTriggerTargetRotation( float fStartTime, float fDurationTime, int iIndex, float fSTime, float fETime, Vector3 v3Rotation) : base( fStartTime, fDurationTime, iIndex )
	{
		m_fSTime	= fSTime;
		m_fETime	= fETime;
		m_v3Rotation	= v3Rotation;
		
		m_btSwitch = 0;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerTargetRotation( float fStartTime, float fDurationTime, int iIndex, int iTargetIndex) : base( fStartTime, fDurationTime, iIndex )
	{
		m_iTargetIndex = iTargetIndex;
		
		m_btSwitch = 1;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerTargetRotation( float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPos, Vector3 v3TargetPos) : base( fStartTime, fDurationTime, iIndex )
	{
		m_v3StartPos = v3StartPos;
		m_v3TargetPos = v3TargetPos;

		m_btSwitch = 2;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerTargetRotation( float fStartTime, float fDurationTime, int iIndex, Vector3 v3TargetPos) : base( fStartTime, fDurationTime, iIndex )
	{
		// This constructor and the one above differ only by the extra Vector3, which picks mode 2,
		// explicit start and target, or mode 3, an offset from the unit's own position.
		m_v3TargetPos = v3TargetPos;
		
		m_btSwitch = 3;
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

		// m_btSwitch is set only by the constructors, so it is always 0 to 3 here.
		switch(m_btSwitch)
		{
			case 0:
				// Mode 0 acts only when the unit has arrived, has an end time of exactly 0, or is
				// focused. In any other case this Update does nothing.
				if ( pUnit.pMove.bArrival || pUnit.pMove.fEndTime == 0.0f || pUnit.bIsFocused)
				{
					pUnit.pMove.TargetRotation(m_fSTime, m_fETime, m_v3Rotation);
				}
				break;

			case 1:
				// The target's position is read when Update runs, so a moving target is tracked
				// only as often as this trigger runs; if no unit has the target index, nothing
				// turns.
				CUnit pTargetUnit = pUnitManager.GetUnit(m_iTargetIndex);
				if (pTargetUnit != null)
				{
					pUnit.SetTargetRotation(pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);
				}
				break;

			case 2:
				pUnit.SetTargetRotation(m_v3StartPos, m_v3TargetPos);
				break;

			case 3:
				// m_v3TargetPos is an offset here: a unit at (1, 0, 1) with offset (0, 0, 2) turns
				// toward (1, 0, 3).
				pUnit.SetTargetRotation(pUnit.pMove.vPosition, pUnit.pMove.vPosition + m_v3TargetPos);
				break;
		}

	}
}
