/*
 * Holds two lookup tables keyed by CAnimatorController.e_State, one mapping motion names to
 * integer indices and one mapping them to float speeds; each getter returns a state's inner table,
 * or null when that state has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAnimInfo {
    public int                                                           iIndex;
    public string                                                        strName;
    public Dictionary<CAnimatorController.e_State, Dictionary<string, int>>    dicAnimIndex = new Dictionary<CAnimatorController.e_State, Dictionary<string, int>>();
    public Dictionary<CAnimatorController.e_State, Dictionary<string, float>>  dicAnimSpeed = new Dictionary<CAnimatorController.e_State, Dictionary<string, float>>();

    public void OnDestroy() {
    }

    public Dictionary<string, int> GetAnimIndex(CAnimatorController.e_State eState)
    {
        if (dicAnimIndex.ContainsKey(eState))
        {
            // The stored dictionary itself is returned, not a copy, so caller edits change this
            // object's table.
            return dicAnimIndex[eState];
        }

        return null;
    }

    public Dictionary<string, float> GetAnimSpeed(CAnimatorController.e_State eState)
    {
        if (dicAnimSpeed.ContainsKey(eState))
        {
            return dicAnimSpeed[eState];
        }

        return null;
    }


    /// <summary>
    /// Pairs one state with a list of motion names.
    /// </summary>
    public struct stAnimMotion
    {
        public CAnimatorController.e_State eState;
        public List<string> lstMotion;
    }
}
