using UnityEngine;

/// <summary>
/// Like CTriggerChangeShaderColor, but the tint is written again every frame so other colour
/// changes cannot override it while the trigger lasts.
/// </summary>
public class CTriggerUpdateChangeShaderColor : CTrigger
{
	string	m_strShader;
	string	m_strColor;
	Color	m_color;
	string	m_strColor2;
	Color	m_color2;
	string	m_strFloat;
	float	m_fValue;

	public CTriggerUpdateChangeShaderColor(float fStartTime, float fDurationTime, short sVisualIndex, string strShader, string strColor, Color color, string strColor2 = "", Color color2 = default(Color), string strFloat = "", float fValue = 0f) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_strShader = strShader;
		m_strColor = strColor;
		m_color = color;
		m_strColor2 = strColor2;
		m_color2 = color2;
		m_strFloat = strFloat;
		m_fValue = fValue;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
		// The shader is restored once at the end, after the last per-frame write.
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.RestoreShader(sVisualIndex);
	}

	public override void Update()
	{
		// Start does nothing, so the tint first appears on the first Update. The defaults pass
		// through unchanged: empty names and a zero colour.
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.ChangeShaderColor(sVisualIndex, m_strShader, m_strColor, m_color, m_strColor2, m_color2, m_strFloat, m_fValue);
	}
}
