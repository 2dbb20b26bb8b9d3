/*
 * Two one-shot triggers that pass a floating label to the UI manager when they start. One places a
 * text or sprite label at a world position with a colour and a replay flag. The other shows a
 * damage number at a position. Both give index 0 to the base trigger and use only values captured
 * at construction. Update and OnDestroy are empty, so removing either trigger does not take back
 * what it showed.
 */
using UnityEngine;

public class CTriggerAdd3DText : CTrigger
{
    private string  m_strUI;
    private Vector3 m_v3Position;
    private string  m_strUISprite;
    private Color   m_color;
    private bool    m_bReplay;

    /** @brief 생성자
     */
    public CTriggerAdd3DText(float fStartTime, float fDurationTime, string strUI, Vector3 v3Position, string strUISprite, Color color, bool bReplay = false)
        : base(fStartTime, fDurationTime, 0)
    {
        m_strUI = strUI;
        m_v3Position = v3Position;
        m_strUISprite = strUISprite;
        m_color = color;
        m_bReplay = bReplay;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        // The UI manager is looked up on each Start rather than stored, and the cast expects the
        // manager under this ID to be a CUIManager.
        CUIManager cUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        cUIManager.Add3DText(m_strUI, m_v3Position, m_strUISprite, m_color, m_bReplay);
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
};

public class CTriggerAdd3DDamage : CTrigger
{
    private Vector3 m_v3Position;
    private int     m_iDamage;

    /** @brief 생성자
     */
    public CTriggerAdd3DDamage(float fStartTime, float fDurationTime, Vector3 v3Position, int iDamage)
        : base(fStartTime, fDurationTime, 0)
    {
        m_v3Position = v3Position;
        m_iDamage = iDamage;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CUIManager cUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // The integer damage goes through unchanged; any formatting of the number happens inside
        // AddDamageText.
        cUIManager.AddDamageText(m_v3Position, m_iDamage);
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
};
