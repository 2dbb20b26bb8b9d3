/*
 * Base for the game's managers: each holds its ID and update period, plus a shared list through
 * which it can reach sibling managers by ID. Subclasses supply initialisation, loading, per-update
 * work and teardown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class CManager : CPeriodUpdate
{
    public enum EManagerID
    {
        MI_GAME_MAIN = 0,
        MI_START_INIT,
        /// <summary>
        /// MI_VISUAL_MANAGER shares value 1 with MI_START_INIT, so both names address the same
        /// slot.
        /// </summary>
        MI_VISUAL_MANAGER = MI_START_INIT,
        MI_MAP_MANAGER,
        MI_INPUT_MANAGER,
        MI_TRIGGER_MANAGER,
        MI_AI_MANAGER,
        MI_UNIT_MANAGER,
        MI_MISSILE_MANAGER,
        MI_UI_MANAGER,
        MI_CAMERA_MANAGER,
        MI_SOUND_MANAGER,
        MI_SIMULATION_MANAGER,
        MI_ITEM_MANAGER,
        MI_EVENT_STATE_MANAGER,
        MI_MAX,
    }

    private EManagerID m_eManagerID = EManagerID.MI_GAME_MAIN;

    private List<CManager> m_lstManager;
    public List<CManager> lstManager
    {
        get { return m_lstManager; }
        set { m_lstManager = value; }
    }

    public EManagerID ManagerID
    {
        get { return m_eManagerID; }
        set { m_eManagerID = value; }
    }

    public abstract void OnDestroy();
    public abstract void Init();
    public abstract void Update();
    public abstract IEnumerator LoadFromFile();

    public CManager(EManagerID eManagerID, float fUpdatePeriod) : base(fUpdatePeriod)
    {
        m_eManagerID = eManagerID;
    }

    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (lstManager == null)
            return null;

        // The list is indexed by the enum value, so it must be ordered by ID. Returns null if the
        // list is unset or shorter than the ID.
        if ((int)eManagerID < lstManager.Count)
        {
            return lstManager[(int)eManagerID];
        }

        return null;
    }
}
