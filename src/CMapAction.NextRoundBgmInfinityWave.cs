/*
 * Defines timed map actions that play a final shot, switch the action music on or off, or spawn
 * randomly chosen waves for an infinity round. Each Action override records the game time on its
 * first call, returns early until m_fDelayTime has elapsed from that moment, and then does its
 * work through the map manager. Clear zeroes the recorded start time, so a cleared action waits
 * out its full delay again. The infinity wave action builds its wave actions during Action, places
 * them in free map action slots found by stepping the manager's random index down, and then runs
 * each one once at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CMapActNextRound : CMapAction
{
    public CMapActNextRound()
    {
        m_eAction = e_Action.nextRound;
    }

    public override void Clear()
    {
        m_bProcess = false;
        m_fActionTime = 0f;
        m_bComplete = false;
        m_bKeepAction = false;
    }

    public override void Action(CGameMain pGameMain)
    {
        // A start time of zero means the action has not started, so the first call stamps the
        // current game time; if GameTime itself returns 0, the stamp is taken again on the next
        // call.
        if (m_fActionTime == 0)
        {
            m_fActionTime = pGameMain.GameTime();
        }

        // With m_fDelayTime 2 and a start time of 10, each call returns here until GameTime
        // reaches 12.
        if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime)
        {
            return;
        }

        if (!m_bProcess)
        {
            m_bProcess = true;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        pMapManager.PlayFinalShoot(0, 0f);

        m_bComplete = true;
    }
}

public class CMapActBGMOn : CMapAction
{
    /// <summary>
    /// The caller's list reference is kept rather than copied, so later edits to that list change
    /// which tracks this action sends.
    /// </summary>
    List<string> m_lstBGM;

    public CMapActBGMOn(List<string> lstBGM)
    {
        m_eAction = e_Action.bgmOn;

        m_lstBGM = lstBGM;
    }

    public override void Clear()
    {
        m_bProcess = false;
        m_fActionTime = 0f;
        m_bComplete = false;
        m_bKeepAction = false;
    }

    public override void Action(CGameMain pGameMain)
    {
        if (m_fActionTime == 0)
        {
            m_fActionTime = pGameMain.GameTime();
        }

        if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime)
        {
            return;
        }

        if (!m_bProcess)
        {
            m_bProcess = true;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Sets m_bComplete on the same call that the delay expires, so the music is set exactly
        // once per run until Clear.
        pMapManager.SetActionBGM(m_lstBGM);

        m_bComplete = true;
    }
}

public class CMapActBGMOff : CMapAction
{
    public CMapActBGMOff()
    {
        m_eAction = e_Action.bgmOff;
    }

    public override void Clear()
    {
        m_bProcess = false;
        m_fActionTime = 0f;
        m_bComplete = false;
        m_bKeepAction = false;
    }

    public override void Action(CGameMain pGameMain)
    {
        if (m_fActionTime == 0)
        {
            m_fActionTime = pGameMain.GameTime();
        }

        if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime)
        {
            return;
        }

        if (!m_bProcess)
        {
            m_bProcess = true;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        pMapManager.ClearActionBGM();

        m_bComplete = true;
    }
}

/// <summary>
/// Action that, once its delay has passed, replaces the action music and schedules m_iInfinityCount
/// wave invocations, each chosen at random from a fixed range of wave indices.
/// </summary>
public class CMapActInfinityWaveInvoke : CMapAction
{
    /// <summary>
    /// Stays 0 unless SetWaveInvokeDelay is called before Action runs, and is copied into every
    /// wave action created.
    /// </summary>
    float m_fWaveInvokeDelay;

    List<int> m_lstWaveIndex = new List<int>();
    int m_iInfinityCount;
    int m_iInfinityStart;
    int m_iInfinityMult;
    /// <summary>
    /// Map action slots that the most recent Action call filled, in creation order.
    /// </summary>
    List<int> m_lstWaveInvokeIndex = new List<int>();
    float m_fInfinityAttack;
    float m_fInfinityHP;

    List<string> m_lstBGM;

    public CMapActInfinityWaveInvoke(int iStartWaveIndex, int iEndWaveIndex, int iInfinityCount, int iInfinityStart, int iInfinityMult, List<string> lstBGM, float fInfinityAttack, float fInfinityHP)
    {
        m_eAction = e_Action.infinityWaveInvoke;

        m_lstWaveIndex.Clear();
        // Both ends are inclusive: start 3 and end 5 give [3, 4, 5], and an end below the start
        // leaves the list empty.
        for (int i = iStartWaveIndex; i <= iEndWaveIndex; ++i)
        {
            m_lstWaveIndex.Add(i);
        }
        m_iInfinityCount = iInfinityCount;
        m_iInfinityStart = iInfinityStart;
        m_iInfinityMult = iInfinityMult;
        m_fInfinityAttack = fInfinityAttack;
        m_fInfinityHP = fInfinityHP;

        m_lstBGM = lstBGM;
    }

    public override void Clear()
    {
        m_bProcess = false;
        m_fActionTime = 0f;
        m_bComplete = false;
        m_bKeepAction = false;
    }

    public override void Action(CGameMain pGameMain)
    {
        if (m_fActionTime == 0)
        {
            m_fActionTime = pGameMain.GameTime();
        }

        if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime)
        {
            return;
        }

        if (!m_bProcess)
        {
            m_bProcess = true;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Clearing first makes the new list replace earlier action music rather than add to it.
        pMapManager.ClearActionBGM();
        pMapManager.SetActionBGM(m_lstBGM);

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        // The sound control's current action track name is reset only when new tracks were
        // supplied; an empty list leaves it as is.
        if (m_lstBGM.Count != 0)
        {
            pSoundControl.strActionBGM = string.Empty;
        }

        m_lstWaveInvokeIndex.Clear();
        for (int i = 0; i < m_iInfinityCount; ++i)
        {
            // The random table key changes per iteration (60, 61, ...) so each spawned wave may
            // draw a different index.
            int iRandomIndex = CSingleton<CRandomTable>.Instance.GetRandom(60 + i, 0, m_lstWaveIndex.Count);
            CMapActWaveInvoke pMapAction = new CMapActWaveInvoke(m_lstWaveIndex[iRandomIndex]);
            // The index is stepped down before the first try and after each failed AddMapAction,
            // so each wave goes into the first slot below the previous one that accepts it.
            pMapManager.DecreeWaveRandomIndex();
            while (!pMapManager.AddMapAction(pMapManager.GetWaveRandomIndex(), pMapAction))
            {
                pMapManager.DecreeWaveRandomIndex();
            }

            m_lstWaveInvokeIndex.Add(pMapManager.GetWaveRandomIndex());

            pMapAction.fDelayTime = m_fWaveInvokeDelay;
            // Running Action here stamps the wave action's start time now, so its fDelayTime
            // counts from this moment.
            pMapAction.Action(pGameMain);
        }
    }

    /// <summary>
    /// Returns true on the start round and every m_iInfinityMult rounds after it: start 5 and
    /// multiplier 3 give true for 5, 8 and 11, and false for 4 and 6. m_iInfinityMult must not be
    /// zero, or the modulo throws DivideByZeroException.
    /// </summary>
    public bool IsNowProcess(int iRound)
    {
        if (iRound < m_iInfinityStart)
        {
            return false;
        }

        return ((iRound - m_iInfinityStart) % m_iInfinityMult) == 0;
    }

    public float GetInfinityAttack()
    {
        return m_fInfinityAttack;
    }

    public float GetInfinityHP()
    {
        return m_fInfinityHP;
    }

    public void SetWaveInvokeDelay(float fDelay)
    {
        m_fWaveInvokeDelay = fDelay;
    }

    /// <summary>
    /// Returns the stored list itself, which the next Action call clears and refills.
    /// </summary>
    public List<int> GetWaveInvokeIndex()
    {
        return m_lstWaveInvokeIndex;
    }
}
