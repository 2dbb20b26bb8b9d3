// Replaces the reuse scroll view kit (an NGUI add-on): ScrollViewInfo, the settings of a hand-built scroll list
// (view box, start/end markers, cell object, direction, cells per line, slot count).
using UnityEngine;

public class ScrollViewInfo
{
	public enum SizeType { NONE }
	public enum DirectionType { HORIZONTAL, VERTICAL }

	public GameObject goViewStart;
	public GameObject goViewEnd;
	public GameObject goViewBox;
	public GameObject goCellObject;
	public SizeType sizeType = SizeType.NONE;
	public DirectionType directionType = DirectionType.VERTICAL;
	public int iCellCountPerLine = 1;
	public int iTotalSlotCount = 0;

	bool m_bCellBounds;
	Bounds m_cellBounds;

	/// The size of one cell: as set, or else measured from the cell object's widgets.
	public Bounds cellBounds
	{
		get
		{
			if (m_bCellBounds || goCellObject == null) return m_cellBounds;
			return NGUIMath.CalculateRelativeWidgetBounds(goCellObject.transform, goCellObject.transform);
		}
		set { m_cellBounds = value; m_bCellBounds = true; }
	}
}
