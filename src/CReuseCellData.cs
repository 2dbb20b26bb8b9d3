/*
 * Plain data for one row of a reusable scroll view. It holds a row index, an untyped payload that
 * each cell casts to its own type, and selection and enable flags.
 */
using UnityEngine;

public class CReuseCellData : IReuseCellData
{
    public int m_Index = 0;
    /// <summary>
    /// Cells cast this payload to a concrete type, so storing the wrong type makes that cast throw.
    /// </summary>
    public object data = null;
    public bool bSelect = false;
    public bool bEnable = false;

    //////////////////////////////////////////////////////////////////////////
    // Function
    //////////////////////////////////////////////////////////////////////////
    public CReuseCellData( int _iIndex = 0 , object _data = null ) { m_Index = _iIndex; data = _data; }

    //////////////////////////////////////////////////////////////////////////
    // Property
    //////////////////////////////////////////////////////////////////////////
    public int Index { get { return m_Index; } set { m_Index = value; } }
}
