/*
 * Abstract base for the game's control modules: each one is built with an ID and an update period
 * passed to CPeriodUpdate, and subclasses supply OnDestroy, Init, Update and a LoadFromFile
 * coroutine. Controls reach each other through a shared dictionary keyed by EControlID, and two
 * one-shot flags report load progress to the client singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class CControl : CPeriodUpdate
{
	// Saved dungeon records: challenge, boss, then the five time dungeons (time0 ~ time4).
	public enum eDungeonIndex
	{
		CHALLENGE = 0,
		BOSS,
		TIME,
		MAX = TIME + 5,
	}

	public enum EControlID
	{
		CI_START_INIT = 0,
		CI_MAP_CONTROL = CI_START_INIT,
		CI_UNIT_CONTROL,
		CI_SHOP_CONTROL,
		CI_VISUAL_CONTROL,
		CI_SOUND_CONTROL,
		CI_LANG_CONTROL,
		CI_EVENT_CONTROL,
		CI_OPTION_CONTROL,
		CI_SKILL_CONTROL,
		CI_CARD_CONTROL,
		CI_USER_CONTROL,
		CI_SYSTEM_MESSAGE_CONTROL,
		CI_LOADING_CONTROL,
		CI_NOTICE_CONTROL,
		CI_CHARACTER_CONTROL,
		CI_ACHIEVE_CONTROL,
		CI_ITEM_CONTROL,
		CI_TUTORIAL_CONTROL,
		CI_QUEST_CONTROL,
		CI_GACHA_CONTROL,
		CI_ADVANCE_CONTROL,
        CI_DAILY_CONTROL,
		/// <summary>
		/// CI_MAX equals 22, the count of IDs above it, since CI_MAP_CONTROL reuses value 0.
		/// </summary>
		CI_MAX,
	}

	private CUI m_pUI = null;
	private EControlID m_eControlID = EControlID.CI_START_INIT;
	private Dictionary<EControlID, CControl> m_dicControl = null;
	protected bool m_bTryLoadFromFile = false;
	protected bool m_bLoadFromFile = false;
	
	public CControl(EControlID eControlID, float fUpdatePeriod):base(fUpdatePeriod)
	{
		m_eControlID = eControlID;
	}

	public abstract void OnDestroy();
	public abstract void Init();
	public abstract void Update();
	public abstract IEnumerator LoadFromFile();

	public CUI pUI
	{
		get { return m_pUI; }
		set { m_pUI = value; }
	}

	public Dictionary<EControlID, CControl> dicControl
	{
		get { return m_dicControl; }
		set { m_dicControl = value; }
	}

	public EControlID ControlID
	{
		get { return m_eControlID; }
		set { m_eControlID = value; }
	}

	public CControl Control(EControlID eControlID)
	{
		// dicControl must be assigned before this is called; an ID absent from it returns null.
		if (m_dicControl.ContainsKey(eControlID))
		{
			return m_dicControl[eControlID];
		}
		return null;
	}

	public bool GetTryLoadFromFile()
	{
		return m_bTryLoadFromFile;
	}

	public bool GetLoadFromFileComplete()
	{
		return m_bLoadFromFile;
	}

	/// <summary>
	/// Each flag flips once, so each client counter is incremented at most once per control however
	/// often these run.
	/// </summary>
	protected void TryLoadFromFile()
	{
		if (m_bTryLoadFromFile == true)
		{
			return;
		}
		m_bTryLoadFromFile = true;
		CSingleton<CClient>.Instance.AddTryControlLoad();
	}

	protected void LoadFromFileComplete()
	{
		if (m_bLoadFromFile == true)
		{
			return;
		}
		m_bLoadFromFile = true;
		CSingleton<CClient>.Instance.AddControlLoadComplete();	
	}


}
