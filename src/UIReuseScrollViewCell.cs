using UnityEngine;

/// <summary>
/// Base for reusable list cells. It holds an index string and a data object, and it lifts nested
/// NGUI panels above the panel that owns the cell.
/// </summary>
public abstract class UIReuseScrollViewCell : MonoBehaviour
{
	private string				m_strIndex;
	private object				m_data = null;
	public CReuseCellData		m_CellData;

	public abstract void UpdateData(IReuseCellData CellData);

	private void Start()
	{
			// Passing true includes inactive children, so panels that are hidden now still get a
			// depth.
			UIPanel[] childPanels = GetComponentsInChildren<UIPanel>(true);

			if (childPanels == null || childPanels.Length == 0)
				return;

			Transform parentTransform = transform.parent;
			UIPanel parentPanel = null;

			// Walk upward to the nearest ancestor that has a UIPanel. If none is found, the depths
			// stay as they are.
			while (parentTransform != null)
			{
				parentPanel = (UIPanel)parentTransform.GetComponent(typeof(UIPanel));

				if (parentPanel != null)
					break;

				parentTransform = parentTransform.transform.parent;
			}

			if (parentPanel != null)
			{
				// Every nested panel gets the same depth, one above the parent. For example, a
				// parent at 5 puts all of them at 6.
				for (int i = 0; i < childPanels.Length; i++)
					childPanels[i].depth = parentPanel.depth + 1;
			}
	}

	public void  SetIndex(string strIndex)
	{
		m_strIndex = strIndex;
	}

	public string GetIndex()
	{
		return m_strIndex;
	}

	public void SetData(object _data)
	{
		m_data = _data;
	}

	public object GetData()
	{
		return m_data;
	}

	public virtual void UpdateData()
	{
	}
}
