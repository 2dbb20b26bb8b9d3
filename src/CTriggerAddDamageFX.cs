/*
 * Trigger that, when it starts, asks the UI manager to spawn a named damage effect at a stored
 * position with a scale, its own lifetime, a replay flag and a camera-rotation flag; it keeps no
 * state afterwards.
 */
using UnityEngine;

public class CTriggerAddDamageFX : CTrigger
{
    private string      m_strFX;
    private Vector3     m_v3Position;
    private float       m_fScale;
    /// <summary>
    /// Separate from the duration given to the base trigger: this value goes only to AddDamageFX as
    /// the effect's own length, and it defaults to 0, as the scale does.
    /// </summary>
    private float       m_fDurationTime;
    private bool        m_bReplay;
    private bool        m_bNoCameraRotation;

    /** @brief 생성자
     */
    public CTriggerAddDamageFX(float fStartTime, float fDurationTime, int iIndex, string strFX, Vector3 v3Position, float fScale = 0.0f, float _fDurationTime = 0.0f, bool bReplay = false, bool bNoCameraRotation = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_strFX = strFX;
        m_v3Position = v3Position;
        m_fScale = fScale;
        m_fDurationTime = _fDurationTime;
        m_bReplay = bReplay;
        m_bNoCameraRotation = bNoCameraRotation;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CUIManager cUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        cUIManager.AddDamageFX(m_strFX, m_v3Position, m_fScale, m_fDurationTime, m_bReplay, m_bNoCameraRotation);
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
    }

    /** @brief 갱신
     */
    public override void Update()
    {
    }
}
