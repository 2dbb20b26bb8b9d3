/*
 * Over its duration, scales a visual up and fades its tint alpha in fixed steps taken about every
 * 0.1 s. On destroy, it resets the scale, turns the visual off and restores its shader. Update
 * depends on the step sizes and start values that Start computes, so Start must run first.
 */
using UnityEngine;
	
public class CTriggerScaleFade : CTrigger
{
  public CTriggerScaleFade( float fStartTime, float fDurationTime, short sVisualIndex )
    : base( fStartTime, fDurationTime )
  {
    m_sVisualIndex = sVisualIndex;
    m_fDurationTime = fDurationTime;
  }

  public override void Start()
  {
    CVisualManager visualManager = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
    CVisual        visual        = visualManager.GetVisual( m_sVisualIndex );

    if( visual == null )
      return;

    m_fBaseScale   = visual.pTransform.localScale.x;
    // Steps occur about duration/0.1 times, so the total growth is about half the base scale: base
    // 1 and duration 2 give 0.025 per step over about 20 steps, ending near 1.5.
    m_fUpdateScale = ( m_fBaseScale / m_fDurationTime ) * 0.05f;

    m_fSetAlpha = 0.5f;
    // The alpha starts at 0.5 and loses this much per step, so it reaches about 0 by the end of
    // the duration.
    m_fTimeAlpha = ( 0.5f / m_fDurationTime ) * 0.1f;

    m_fSetScale    = m_fBaseScale;
    m_fWaitTime    = Time.time;
    m_color        = visualManager.GetShaderColor( m_sVisualIndex, "_TintColor", "", "" );
  }

  public override void OnDestroy()
  {
    CVisualManager visualManager = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );

    if( visualManager != null )
    {
      visualManager.SetScale( m_sVisualIndex, m_fBaseScale );
      visualManager.SetUseVisual( m_sVisualIndex, false );
      visualManager.RestoreShader( m_sVisualIndex );
    }
  }

  public override void Update()
  {
    // Stepping on elapsed Time.time rather than once per frame keeps the rate of change
    // independent of frame rate.
    if( Time.time - m_fWaitTime > 0.1f )
    {
      m_fWaitTime    = Time.time;
      m_fSetScale   += m_fUpdateScale;
      m_fSetAlpha   -= m_fTimeAlpha;

      CVisualManager visualManager = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
      visualManager.SetScale( m_sVisualIndex, m_fSetScale );

      m_color.a = m_fSetAlpha;
      visualManager.ChangeShaderColor( m_sVisualIndex, "Mobile/Particles/Additive Culled", "_TintColor", m_color, "", new Color(), "", 0.0f );
    }
  }

  private short m_sVisualIndex;
  private float m_fDurationTime;
  private float m_fUpdateScale;
  private float m_fSetScale;
  private float m_fWaitTime;
  private float m_fTimeAlpha;
  private float m_fSetAlpha;
  private Color m_color = Color.white;
  private float m_fBaseScale = 1.0f;
}
