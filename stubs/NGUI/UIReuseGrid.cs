// Replaces the reuse scroll view kit (an NGUI add-on): UIReuseGrid, keeps a list of cell data and one cell object per
// item, made from the cell prefab under the grid; a cell is kept (hidden) when its data goes, and reused.
// The data items (the game's IReuseCellData) and the cells (the game's UIReuseScrollViewCell subclasses) are types
// of the game assembly, which this one cannot see: they are handled as object, read by reflection, and handed back
// as dynamic so the game's typed assignments convert at run time.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIReuseGrid : MonoBehaviour
{
	public float m_cellWidth = 100f;
	public float m_cellHeight = 100f;
	/// Cells to a line.
	public int m_Column = 1;
	/// The cell prefab, or a Resources path to load it from.
	public GameObject m_goCellPrefab;
	public string m_strCellPrefab;

	List<object> listData = new List<object>();

	public int MaxCellData { get { return listData.Count; } }

	GameObject cellPrefab
	{
		get
		{
			if (m_goCellPrefab == null && !string.IsNullOrEmpty(m_strCellPrefab)) m_goCellPrefab = Resources.Load(m_strCellPrefab) as GameObject;
			return m_goCellPrefab;
		}
	}

	/// The cell objects in order (the children other than a prefab kept under the grid).
	List<Transform> Cells()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (m_goCellPrefab == null || t.gameObject != m_goCellPrefab) list.Add(t);
		}
		return list;
	}

	/// Starts over with the items of a list (none for null).
	public void InitData(IList list)
	{
		listData.Clear();
		if (list != null) foreach (object o in list) listData.Add(o);
		Refresh(true);
	}

	public void AddItem(object data, bool update) { listData.Add(data); Refresh(update); }

	public void InsertItem(int idx, object data, bool update) { listData.Insert(Mathf.Clamp(idx, 0, listData.Count), data); Refresh(update); }

	public void RemoveItem(object data, bool update) { listData.Remove(data); Refresh(update); }

	public void ClearItem(bool update) { listData.Clear(); Refresh(update); }

	/// Makes cells up to the item count, shows one per item at its place, hides the rest; then updates them if asked.
	void Refresh(bool update)
	{
		List<Transform> cells = Cells();
		GameObject prefab = cellPrefab;
		while (cells.Count < listData.Count && prefab != null)
		{
			GameObject go = Object.Instantiate(prefab) as GameObject;
			Transform t = go.transform;
			t.parent = transform;
			t.localScale = Vector3.one;
			t.localRotation = Quaternion.identity;
			go.SetActive(true);
			cells.Add(t);
		}
		int column = Mathf.Max(1, m_Column);
		for (int i = 0; i < cells.Count; ++i)
		{
			cells[i].localPosition = new Vector3((i % column) * m_cellWidth, 0f - (i / column) * m_cellHeight, 0f);
			cells[i].gameObject.SetActive(i < listData.Count);
		}
		if (update) UpdateAllCellData();
	}

	/// Calls each shown cell's UpdateData with its item.
	public void UpdateAllCellData()
	{
		List<Transform> cells = Cells();
		for (int i = 0; i < cells.Count && i < listData.Count; ++i)
		{
			Component cell = CellOf(cells[i]);
			if (cell == null) continue;
			object data = listData[i];
			foreach (MethodInfo mi in cell.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (mi.Name != "UpdateData") continue;
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && (data == null || ps[0].ParameterType.IsInstanceOfType(data))) { mi.Invoke(cell, new object[] { data }); break; }
			}
		}
	}

	/// The cell script on a cell object: the component deriving from UIReuseScrollViewCell.
	static Component CellOf(Transform t)
	{
		foreach (Component c in t.GetComponents<Component>())
			for (System.Type ty = c != null ? c.GetType() : null; ty != null; ty = ty.BaseType)
				if (ty.Name == "UIReuseScrollViewCell") return c;
		return null;
	}

	/// The item at this position (null if none).
	public dynamic GetCellData(int iIndex) { return iIndex >= 0 && iIndex < listData.Count ? listData[iIndex] : null; }

	/// The item carrying this payload in its data field (or the item itself).
	public dynamic GetCellData(object data)
	{
		foreach (object item in listData)
		{
			if (item == null) continue;
			if (ReferenceEquals(item, data)) return item;
			FieldInfo fi = item.GetType().GetField("data");
			if (fi != null && Equals(fi.GetValue(item), data)) return item;
		}
		return null;
	}

	/// The cell script showing the item at this position.
	public dynamic GetScrollViewCell(int iIndex)
	{
		List<Transform> cells = Cells();
		return iIndex >= 0 && iIndex < cells.Count ? CellOf(cells[iIndex]) : null;
	}

	public dynamic GetScrollViewCell(string strName)
	{
		foreach (Transform t in Cells()) if (t.name == strName) return CellOf(t);
		return null;
	}

	/// The position of the named cell (-1 if none).
	public int GetScrollCellIndex(string strName)
	{
		List<Transform> cells = Cells();
		for (int i = 0; i < cells.Count; ++i) if (cells[i].name == strName) return i;
		return -1;
	}
}
