/*
 * Base class for timed actions that act on a unit by index or on a visual by visual index. Each
 * trigger reaches the managers it needs through Manager, which indexes lstManager by EManagerID.
 * Subclasses supply Start, Update and OnDestroy. fStartTime, fEndTime and bStart are exposed to
 * whatever schedules the triggers, and this class never compares them to the clock. The global
 * usings make EManagerID and its members visible in every file.
 */
global using EManagerID = CManager.EManagerID;
global using static CManager.EManagerID;
using UnityEngine;
using System.Collections.Generic;

public abstract class CTrigger
{
	private	float		m_fStartTime	= 0;
	private	float		m_fEndTime		= 0;
	private	int			m_iIndex		= 0;
	private	short		m_sVisualIndex	= 0;
	private	bool		m_bStart		= false;
	private int			m_iTriggerIndex	= 0;

	private	List<CManager>		m_lstManager;

	//--------------------------------------------------------------------------------------------------------
	abstract public void		Start();
	//--------------------------------------------------------------------------------------------------------
	abstract public void		OnDestroy();
	//--------------------------------------------------------------------------------------------------------
	abstract public void		Update();	
	//--------------------------------------------------------------------------------------------------------
	public	CTrigger( float fStartTime, float fDurationTime )
	{
		// A start time of 0 means now; any other value is an absolute time. With fStartTime 0,
		// duration 2 and Time.time 5, the trigger spans 5 to 7, so an explicit start at exactly 0
		// cannot be requested.
		m_fStartTime	= fStartTime != 0 ? fStartTime : Time.time;
		m_fEndTime		= m_fStartTime + fDurationTime;
		// Triggers built without an index get -1, while the visual-index constructor leaves
		// m_iIndex at 0.
		m_iIndex		= -1;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTrigger( float fStartTime, float fDurationTime, int iIndex )
	{
		m_fStartTime	= fStartTime != 0 ? fStartTime : Time.time;
		m_fEndTime		= m_fStartTime + fDurationTime;
		m_iIndex		= iIndex;
	}
	//--------------------------------------------------------------------------------------------------------
	public	CTrigger( float fStartTime, float fDurationTime, short sVisualIndex )
	{
		m_fStartTime	= fStartTime != 0 ? fStartTime : Time.time;
		m_fEndTime		= m_fStartTime + fDurationTime;
		// The first two constructors leave m_sVisualIndex at 0, which the position and rotation
		// subclasses read as acting on the unit rather than on a visual.
		m_sVisualIndex	= sVisualIndex;
	}
	//--------------------------------------------------------------------------------------------------------
	public List<CManager>	lstManager
	{
		get { return m_lstManager; }
		set { m_lstManager = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public CManager			Manager( CManager.EManagerID eManagerID)
	{
		if ( m_lstManager == null)
		{
			return null;
		}
		// The enum's integer value is the list position, so lstManager must hold managers in
		// EManagerID order. An unset list or an ID past the end yields null.
		if ((int)eManagerID <  m_lstManager.Count)
		{
			return m_lstManager[(int)eManagerID];
		}
		return null;
	}
	//--------------------------------------------------------------------------------------------------------
	public float	fStartTime
	{
		get { return m_fStartTime; }
		set { m_fStartTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public	float	fEndTime
	{
		get { return m_fEndTime; }
		set { m_fEndTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public	int	iIndex
	{
		get { return m_iIndex; }
		set { m_iIndex = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public	short	sVisualIndex
	{
		get { return m_sVisualIndex; }
		set { m_sVisualIndex = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public	bool	bStart
	{
		get { return m_bStart; }
		set { m_bStart = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public int iTriggerIndex
	{
		get { return m_iTriggerIndex; }
		set { m_iTriggerIndex = value; }
	}
}
