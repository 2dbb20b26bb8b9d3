/*
 * Holds one map's clear record, storing each integer field with a constant offset added and
 * removing it on read, so the raw stored values differ from what the properties return.
 */
using UnityEngine;
using System;

public class stClearMapInfo
{
	public bool bMapClear;
	public CUserInfo.e_MapResult eMapResult;

	/// <summary>
	/// Each field starts at the offset itself, so a property that was never set reads 0.
	/// </summary>
	private int m_iMapIndex = CDefine.ANTI_CHEAT_I;
	private int m_iClearCount = CDefine.ANTI_CHEAT_I;
	private int m_iDayTryCount = CDefine.ANTI_CHEAT_I;
	private int m_iDayResetCount = CDefine.ANTI_CHEAT_I;
	private int m_iDayRewardPartCount = CDefine.ANTI_CHEAT_I;

	private int m_iScore = CDefine.ANTI_CHEAT_I;			// 클리어했을 때 획득한 점수
	private int m_iMaxRound = CDefine.ANTI_CHEAT_I;		// 최대 시도한 라운드수
	private long m_lClearTime = CDefine.ANTI_CHEAT_L;		// 클리어했을 때의 시간
	/// <summary>
	/// Stored plainly, without any offset.
	/// </summary>
	public DateTime dateTime;

	public int iMapIndex
	{
		// With offset K, setting 7 stores K + 7 and the getter returns 7; in C#'s default
		// unchecked arithmetic the sum may wrap, yet subtracting K still recovers the value.
		set{ m_iMapIndex = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iMapIndex - CDefine.ANTI_CHEAT_I; }
	}

	public int iClearCount
	{
		set{ m_iClearCount = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iClearCount - CDefine.ANTI_CHEAT_I; }
	}

	public int iDayTryCount
	{
		set{ m_iDayTryCount = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iDayTryCount - CDefine.ANTI_CHEAT_I; }
	}

	public int iDayResetCount
	{
		set{ m_iDayResetCount = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iDayResetCount - CDefine.ANTI_CHEAT_I; }
	}

	public int iDayRewardPartCount
	{
		set{ m_iDayRewardPartCount = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iDayRewardPartCount - CDefine.ANTI_CHEAT_I; }
	}

	public int iScore
	{
		set{ m_iScore = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iScore - CDefine.ANTI_CHEAT_I; }
	}

	public int iMaxRound
	{
		set{ m_iMaxRound = CDefine.ANTI_CHEAT_I + value; }
		get{ return m_iMaxRound - CDefine.ANTI_CHEAT_I; }
	}

	public long lClearTime
	{
		// Same scheme as the int properties, using the long offset.
		set{ m_lClearTime = CDefine.ANTI_CHEAT_L + value; }
		get{ return m_lClearTime - CDefine.ANTI_CHEAT_L; }
	}
}
