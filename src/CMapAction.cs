/*
 * Abstract base for scripted map actions. Each subclass sets its e_Action kind, Action runs it
 * with the game instance, and Clear resets it. Shared fields hold condition indices, the delay,
 * the start time and the progress flags.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class CMapAction
{
	public enum e_AndOr
	{
		and,
		or
	}

	protected e_Action m_eAction = e_Action.win;
	public enum e_Action
	{
		none = 0,
		win = 1,				// 아무 조건 없이 승리함.
		lose = 2, 				// 아무 조건 없이 패배함.
		createMonster = 3,
		destroyMonster = 4,
		waveInvoke = 5,
		waveStop = 6,
		skillMonster = 7,
		pvpResult = 8,
		changeStats = 9,
		bgmOn = 10,
		bgmOff = 11,
		infinityWaveInvoke = 12,
		activeTutorial = 13,
		createGroup = 14,
		destroyGroup = 15,
		arrowOn = 16,
		arrowOff = 17,
		nextRound = 999,
		nextPortal = 1000,
	}

	public int m_iIndex = 0;
	public List<int>	lstCheckCondition	= new List<int>();

	protected bool m_bProcess = false;
	protected bool m_bKeepAction = false;
	public bool bKeepRound = false;
	protected bool m_bAndOr = false;
	/// <summary>
	/// Zero means the action has not started yet. The wave-stop action stamps the game time here on
	/// its first call and compares it with m_fDelayTime.
	/// </summary>
	protected float m_fActionTime = 0.0f;
	protected bool m_bComplete = false;
	public float m_fDelayTime = 0.0f;
	public e_AndOr eAndOr = e_AndOr.and;

	public e_Action eAction { get { return m_eAction; } set { m_eAction = value; } }
	public bool bProcess { get { return m_bProcess; } }
	public bool bKeepAction { get { return m_bKeepAction; } }
	public bool bAndOr { get { return m_bAndOr; } }
	public float fActionTime { get { return m_fActionTime; } }
	public bool bComplete { get { return m_bComplete; } set { m_bComplete = value; } }
	public float fDelayTime { set { m_fDelayTime = value; } }

	public abstract void Clear();
	public abstract void Action(CGameMain pGameMain);
}
