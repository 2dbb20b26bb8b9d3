using UnityEngine;

/// <summary>
/// Tints the visual with a shader and colours for the trigger's span, then restores its shader.
/// </summary>
public class CTriggerChangeShaderColor : CTrigger
{
	string	m_strShader;
	string	m_strColor;
	Color	m_color;
	string	m_strColor2;
	Color	m_color2;

	/// <summary>
	/// The base index here is a visual index, not a unit index.
	/// </summary>
	public CTriggerChangeShaderColor(float fStartTime, float fDurationTime, short sVisualIndex, string strShader, string strColor, Color color, string strColor2, Color color2) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_strShader = strShader;
		m_strColor = strColor;
		m_color = color;
		m_strColor2 = strColor2;
		m_color2 = color2;
	}

	public override void Start()
	{
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.ChangeShaderColor(sVisualIndex, m_strShader, m_strColor, m_color, m_strColor2, m_color2);
	}

	/// <summary>
	/// The shader is restored when the trigger ends, so it must end on the same visual it tinted.
	/// </summary>
	public override void OnDestroy()
	{
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.RestoreShader(sVisualIndex);
	}

	public override void Update()
	{
	}
}
