/*
 * Reveals a message one character per UpdateMessage call, splitting it into segments that each own
 * a pooled UILabel copied from a template label. A segment ends when its line grows wider than
 * MAX_LINE_WIDTH, at a newline, or at a '#' code that changes colour or scale; '@' codes splice in
 * the user or character name. Segment lengths, summed in list order, give where the next segment
 * starts in the text, and widths on one line give its x offset. At the line limit the reveal waits
 * for a touch, then hides earlier lines; a background sprite can shrink to the lines in use.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class CMessageProcess
{
    /// <summary>
    /// One run of characters shown by a single label on a single line with one colour and scale;
    /// iLength is its character count, fWidth its rendered width, btLine its line number and bUse
    /// marks it as taken from the pool.
    /// </summary>
    public class CMessageText
    {
        public UILabel pUILabel;
        public int iLength;
        public float fWidth;
        public bool bUse;
        public byte btLine;

        public CMessageText()
        {

        }

        /// <summary>
        /// Returns the segment to the pool: the label stays alive but is reactivated, made white,
        /// unscaled and emptied, so a reused segment starts from these values rather than from the
        /// template label.
        /// </summary>
        public void Reset()
        {
            if (pUILabel != null)
            {
                pUILabel.gameObject.SetActive(true);
                pUILabel.color = Color.white;
                pUILabel.transform.localScale = Vector3.one;
                pUILabel.text = string.Empty;
                pUILabel.lineWidth = 0;
            }
            iLength = 0;
            fWidth = 0;
            bUse = false;
            btLine = 0;
        }
    };

    public CUnit pUnit;
    public string strPrefabName = string.Empty;
    public Vector3 v3UIPosition = Vector3.zero;
    public float fEndTime;

    /// <summary>
    /// Working copy of the message; markup characters are removed and hyphens or names inserted
    /// into it as the reveal advances, so it drifts from the text that was assigned.
    /// </summary>
    string m_strText = string.Empty;
    /// <summary>
    /// Extra lines added to the line counter at the next line break, then cleared to 0.
    /// </summary>
    byte m_btSystemProgresLine = 0;
    byte m_btProgresLine = 0;
    /// <summary>
    /// Index in m_strText of the next character to reveal; everything before it is already on
    /// screen.
    /// </summary>
    int m_iTextCount = 0;

    /// <summary>
    /// Layout limits, set together by SetFontInterval.
    /// </summary>
    public float MAX_LINE_WIDTH = 300.0f;
    public float VERTICAL_INTERVAL = 15.0f;
    public byte MAX_LINE_COUNT = 4;
    public bool BACK_SPRITE_AUTO_SCALE_HEIGHT = false;
    UISprite m_uiSprite = null;
    Vector3 m_v3BackSpritePosition = Vector3.zero;
    Vector2 m_v2BackSpriteSize = Vector2.zero;

    CMessageText m_pMessageText = null;
    List<CMessageText> m_lstMessageText = new List<CMessageText>();
    UILabel m_uiLabel;
    Transform m_textParent;
    float m_fMaxWidth;
    CPeriodUpdate m_pPeriodUpdate = new CPeriodUpdate(0);

    /// <summary>
    /// After this the instance cannot be used again, since the segment list and period updater are
    /// gone; labels are not destroyed here, ClearMessage(true) does that.
    /// </summary>
    public void OnDestroy()
    {
        for (int i = 0; i < m_lstMessageText.Count; ++i)
        {
            m_lstMessageText[i] = null;
        }
        m_lstMessageText.Clear();
        m_lstMessageText = null;

        m_pPeriodUpdate = null;
    }

    /// <summary>
    /// Restarts from an empty message; m_pMessageText still points at its old segment, so after a
    /// destroying clear its label is null and UpdateMessage returns false until a new segment is
    /// assigned.
    /// </summary>
    public void ClearMessage(bool bDestroy = false)
    {
        m_strText = string.Empty;
        m_btProgresLine = 0;
        m_btSystemProgresLine = 0;
        m_iTextCount = 0;
        ResetMessageText(bDestroy);
    }

    /// <summary>
    /// Returns true when one more character was shown, and false when nothing was shown this call:
    /// no text, finished, no label, or waiting for a touch at a full page.
    /// </summary>
    public bool UpdateMessage()
    {
        if (m_strText == null)
            return false;

        if (m_strText.Length <= m_iTextCount)
        {
            return false;
        }
        if (m_pMessageText.pUILabel == null)
            return false;

        if( m_iTextCount < 0 )
        {
            return false;
        }

        // New Line
        bool bBeforeNewLine = false;
        // Breaks the line once the segments already on the current line are wider than
        // MAX_LINE_WIDTH, so a line can run over by one character, or when the next character is a
        // newline.
        if (MAX_LINE_WIDTH < GetProgresLineWidth() || m_strText[m_iTextCount] == '\n')
        {
            if (MAX_LINE_COUNT <= m_btProgresLine && m_btProgresLine % 2 == 0)
            {
                if (CSingleton<CInput>.Instance.eventTouch == true)
                {
                    m_btProgresLine++;
                    m_btProgresLine += m_btSystemProgresLine;
                    m_btSystemProgresLine = 0;

                    NextPage();
                    m_pMessageText = GetEmptyMessageText(m_pMessageText);
                }
                return false;
            }

            // Moves to the next line, also adding any pending system lines.
            m_btProgresLine++;
            m_btProgresLine += m_btSystemProgresLine;
            m_btSystemProgresLine = 0;

            // 하이픈 처리
            // 일본어에서는 처리하지 않음.
            COptionControl option = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            if (option.eLang == COptionControl.E_LANG.LANG_KOR)
            {
                // Korean only: when the break falls between two non-space characters, a '-' is
                // inserted at the break index, so it becomes the next character revealed.
                if (m_iTextCount > 0 && m_strText[m_iTextCount - 1] != ' ' && m_strText[m_iTextCount] != ' ' && m_strText[m_iTextCount] != '\n')
                {
                    m_strText = m_strText.Insert(m_iTextCount, "-");
                }
            }
            // A newline only triggers the break; it is removed so it is never shown.
            if (m_strText[m_iTextCount] == '\n')
            {
                m_strText = m_strText.Remove(m_iTextCount, 1);
            }

            // 앞의 빈칸 제거
            if (m_iTextCount < m_strText.Length && m_strText[m_iTextCount] == ' ')
            {
                m_strText = m_strText.Remove(m_iTextCount, 1);
            }

            // 새로 Text 컴포넌트 생성
            m_pMessageText = GetEmptyMessageText(m_pMessageText);

            // Tells the '#' handling below that a fresh segment already exists, so it does not
            // open another.
            bBeforeNewLine = true;
            // 배경 이미지 AutoScale일때
            BackSpriteAutoScale();
        }
        if (m_strText.Length == 0)
            return false;

        // 시작 빈칸 제거
        if (!bBeforeNewLine && m_iTextCount == 0)
        {
            // At the very start of the message all leading spaces are dropped; after a break only
            // a single space is dropped above.
            while (m_strText.Length > m_iTextCount && m_strText[m_iTextCount] == ' ')
            {
                m_strText = m_strText.Remove(m_iTextCount, 1);
            }
        }
        if( m_strText.Length <= m_iTextCount )
        {
            return false;
        }

        // #c
        if (m_strText[m_iTextCount] == '#')
        {
            // Both the '#' and the code letter after it are removed, so neither is shown and the
            // segment continues from the next real character.
            m_strText = m_strText.Remove(m_iTextCount, 1);

            // 새로 Text 컴포넌트 생성
            if (!bBeforeNewLine)
            {
                // A colour or scale change needs its own label so earlier characters keep their
                // look; with no source passed, a reused segment starts white and a new one with
                // the template's colour.
                m_pMessageText = GetEmptyMessageText();
            }

            // Unknown code letters change nothing but are still removed. 'o' restores the template
            // label's colour, 'd' doubles the scale and 'l' sets it back to 1.
            switch (m_strText[m_iTextCount])
            {
                case 'k':
                    m_pMessageText.pUILabel.color = Color.black;
                    break;
                case 'b':
                    m_pMessageText.pUILabel.color = Color.blue;
                    break;
                case 'c':
                    m_pMessageText.pUILabel.color = Color.cyan;
                    break;
                case 'g':
                    m_pMessageText.pUILabel.color = Color.gray;
                    break;
                case 'e':
                    m_pMessageText.pUILabel.color = Color.green;
                    break;
                case 'm':
                    m_pMessageText.pUILabel.color = Color.magenta;
                    break;
                case 'r':
                    m_pMessageText.pUILabel.color = Color.red;
                    break;
                case 'w':
                    m_pMessageText.pUILabel.color = Color.white;
                    break;
                case 'y':
                    m_pMessageText.pUILabel.color = Color.yellow;
                    break;
                case 'u':
                    m_pMessageText.pUILabel.color = new Color(255f / 255f, 70f / 255f, 70f / 255f);
                    break;
                case 'o':
                    m_pMessageText.pUILabel.color = m_uiLabel.color;
                    break;
                case 'd':
                    m_pMessageText.pUILabel.transform.localScale = Vector3.one + Vector3.one;
                    break;
                case 'l':
                    m_pMessageText.pUILabel.transform.localScale = Vector3.one;
                    break;
            }
            m_strText = m_strText.Remove(m_iTextCount, 1);
        }

        if (m_iTextCount >= m_strText.Length)
        {
            // A code at the very end leaves the index past the text; it is pulled back to the last
            // character, or to -1 on empty text, which the next check turns into false.
            m_iTextCount = m_strText.Length - 1;
        }

        if( m_iTextCount < 0 )
        {
            return false;
        }

        // @<>
        if (m_strText[m_iTextCount] == '@')
        {
            m_strText = m_strText.Remove(m_iTextCount, 1);
            // The code letter stays in place while the inserted text goes after it, and removing
            // the letter leaves the insert starting at m_iTextCount. For "Hi @n!" and name Kim:
            // "Hi n!", then "Hi nKim!", then "Hi Kim!".
            switch (m_strText[m_iTextCount])
            {
                case 'n':
                    m_strText = m_strText.Insert(m_iTextCount + 1, CSingleton<CClient>.Instance.pUser.pUserInfo.strName.Trim());
                    break;
                case 'c':
                    CCharacterControl charactercontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
                    stCharacterInfo sCharacterInfo = charactercontrol.GetCharacterInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);
                    CLanguageControl LanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    m_strText = m_strText.Insert(m_iTextCount + 1, LanguageControl.GetText(sCharacterInfo.iCodeName));
                    break;
            }
            m_strText = m_strText.Remove(m_iTextCount, 1);
        }

        // GetProgresLineWidth and GetNextLineWidth later match segments by this line number.
        m_pMessageText.btLine = m_btProgresLine;

        // Position
        CDefine.v3Temp = m_uiLabel.transform.localPosition;
        CDefine.v3Temp.x += GetNextLineWidth(m_pMessageText);
        CDefine.v3Temp.y -= (VERTICAL_INTERVAL * (m_pMessageText.btLine - 1));
        m_pMessageText.pUILabel.transform.localPosition = CDefine.v3Temp;
        // Length
        int iLength = GetProgresLengthCount(m_pMessageText);

        // iLength is where this segment starts in m_strText; after counting the new character the
        // label shows the segment's whole run so far. With earlier lengths 5 and 3 and
        // m_iTextCount becoming 10, the label gets 2 characters from index 8.
        m_iTextCount++;
        m_pMessageText.pUILabel.text = m_strText.Substring(iLength, m_iTextCount - iLength);

        m_pMessageText.iLength = m_iTextCount - iLength;
        // Width
        m_pMessageText.fWidth = m_pMessageText.pUILabel.width;
        return true;
    }

    public int GetMessageTextCount()
    {
        return m_lstMessageText.Count;
    }

    /// <summary>
    /// Without bDestroy the labels stay pooled and are only reset; with it their GameObjects are
    /// destroyed and the list emptied, so later segments are built anew from the template.
    /// </summary>
    public void ResetMessageText(bool bDestroy = false)
    {
        for (int i = 0; i < m_lstMessageText.Count; ++i)
        {
            if( bDestroy && m_lstMessageText[i].pUILabel != null )
            {
                GameObject.Destroy(m_lstMessageText[i].pUILabel.gameObject);
                m_lstMessageText[i].pUILabel = null;
            }
            m_lstMessageText[i].Reset();
        }

        if (bDestroy)
        {
            m_lstMessageText.Clear();
        }
    }

    /// <summary>
    /// Takes the first unused segment, else builds a new label under textParent copied from the
    /// template label; either way the source segment's colour is carried over, so a line break
    /// keeps the current colour.
    /// </summary>
    public CMessageText GetEmptyMessageText(CMessageText pSourceMessageText = null)
    {
        int i = 0;
        for (; i < m_lstMessageText.Count; ++i)
        {
            if (m_lstMessageText[i].bUse == false)
            {
                m_lstMessageText[i].bUse = true;
                if (pSourceMessageText != null && pSourceMessageText.pUILabel != null)
                {
                    m_lstMessageText[i].pUILabel.color = pSourceMessageText.pUILabel.color;
                }
                return m_lstMessageText[i];
            }
        }

        CMessageText pMessageText = new CMessageText();

        // Position은 자동으로 해주니 알아서
        GameObject pGameObject = new GameObject("event_txt" + i.ToString());
        // New labels go on layer 8 and take the template's rotation, unit scale and textParent's
        // position.
        pGameObject.layer = 8;
        pGameObject.transform.parent = m_textParent.transform;
        pGameObject.transform.localRotation = m_uiLabel.transform.localRotation;
        pGameObject.transform.localScale = Vector3.one;
        pGameObject.transform.position = m_textParent.transform.position;

        pMessageText.pUILabel = (UILabel)pGameObject.AddComponent(typeof(UILabel));
        pMessageText.pUILabel.Copy(m_uiLabel);

        pMessageText.bUse = true;
        m_lstMessageText.Add(pMessageText);

        if( pSourceMessageText != null && pSourceMessageText.pUILabel != null )
        {
            pMessageText.pUILabel.color = pSourceMessageText.pUILabel.color;
        }

        return pMessageText;
    }

    /// <summary>
    /// Sums the lengths of segments before the given one in list order, which equals its start
    /// index in m_strText while list order matches text order.
    /// </summary>
    int GetProgresLengthCount(CMessageText pMessageText)
    {
        int iLength = 0;

        for (int i = 0; i < m_lstMessageText.Count; ++i )
        {
            if (m_lstMessageText[i] == pMessageText)
            {
                return iLength;
            }
            iLength += m_lstMessageText[i].iLength;
        }

        return iLength;
    }

    /// <summary>
    /// Adds the widths of earlier segments on the same line, giving the x offset where this segment
    /// starts.
    /// </summary>
    float GetNextLineWidth(CMessageText pMessageText)
    {
        float fWidth = 0.0f;

        for (int i = 0; i < m_lstMessageText.Count; ++i)
        {
            if (m_lstMessageText[i] == pMessageText)
            {
                return fWidth;
            }
            if (m_lstMessageText[i].btLine == pMessageText.btLine)
            {
                fWidth += m_lstMessageText[i].fWidth;
            }
        }

        return fWidth;
    }

    /// <summary>
    /// Total width of every segment on the current line; Reset zeroes width and line, so pooled
    /// unused segments add nothing.
    /// </summary>
    float GetProgresLineWidth()
    {
        float fWidth = 0;

        for (int i = 0; i < m_lstMessageText.Count; ++i)
        {
            if (m_lstMessageText[i].btLine == m_btProgresLine)
            {
                fWidth += m_lstMessageText[i].fWidth;
            }
        }

        return fWidth;
    }

    void NextPage()
    {
        if (MAX_LINE_COUNT < m_btProgresLine && m_btProgresLine % 2 == 1)
        {
            for (int i = 0; i < m_lstMessageText.Count; ++i)
            {
                if (m_lstMessageText[i].bUse && m_lstMessageText[i].btLine <= m_btProgresLine - 1)
                {
                    m_lstMessageText[i].pUILabel.gameObject.SetActive(false);
                }
                else
                {
                    break;
                }
            }
        }
    }

    public string strText
    {
        get { return m_strText; }
        set { m_strText = value; }
    }

    public int iTextCount
    {
        get { return m_iTextCount; }
        set { m_iTextCount = value; }
    }

    public byte btProgresLine
    {
        get { return m_btProgresLine; }
        set { m_btProgresLine = value; }
    }

    public byte btSystemProgresLine
    {
        get { return m_btSystemProgresLine; }
        set { m_btSystemProgresLine = value; }
    }

    public CMessageText pMessageText
    {
        get { return m_pMessageText; }
        set { m_pMessageText = value; }
    }

    public List<CMessageText> lstMessageText
    {
        get { return m_lstMessageText; }
        set { m_lstMessageText = value; }
    }

    public UILabel pUILabel
    {
        get { return m_uiLabel; }
        set { m_uiLabel = value; }
    }

    public Transform textParent
    {
        get { return m_textParent; }
        set { m_textParent = value; }
    }

    public float fMaxWidth
    {
        get { return m_fMaxWidth; }
        set { m_fMaxWidth = value; }
    }

    public UISprite uiSprite
    {
        get { return m_uiSprite; }
    }

    public CPeriodUpdate pPeriodUpdate
    {
        get { return m_pPeriodUpdate; }
        set { m_pPeriodUpdate = value; }
    }

    /// <summary>
    /// On first use finds the first UISprite under textParent and keeps its position and size as
    /// the full-size baseline; later calls reuse that baseline, so it is the sprite as it was on
    /// that first call.
    /// </summary>
    public void SetBackSpriteAutoScaleHeight(bool bValue)
    {
        BACK_SPRITE_AUTO_SCALE_HEIGHT = bValue;

        if( m_uiSprite == null )
        {
            m_uiSprite = textParent.GetComponentInChildren(typeof(UISprite)) as UISprite;
            m_v3BackSpritePosition = m_uiSprite.transform.localPosition;
        }
        if (m_v2BackSpriteSize == Vector2.zero)
        {
            m_v2BackSpriteSize = m_uiSprite.localSize;
        }

        BackSpriteAutoScale();
    }

    public void BackSpriteAutoScale()
    {
        if (BACK_SPRITE_AUTO_SCALE_HEIGHT == false)
            return;

        m_uiSprite.transform.localPosition = m_v3BackSpritePosition;
        m_uiSprite.SetDimensions((int)m_v2BackSpriteSize.x, (int)m_v2BackSpriteSize.y);

        Vector3 v3Pos = m_v3BackSpritePosition;
        Vector2 v2Size = m_v2BackSpriteSize;
        // Lines past MAX_LINE_COUNT keep the background at full size.
        byte btIndex = MAX_LINE_COUNT;
        btIndex = (m_btProgresLine < MAX_LINE_COUNT) ? (byte)(MAX_LINE_COUNT - m_btProgresLine) : (byte)0;
        v3Pos.y += (VERTICAL_INTERVAL / 2.0f) * btIndex;
        v2Size.y -= VERTICAL_INTERVAL * btIndex;
        m_uiSprite.transform.localPosition = v3Pos;
        m_uiSprite.SetDimensions((int)v2Size.x, (int)v2Size.y);
    }

    /// <summary>
    /// Sets wrap width, line spacing and page line limit in one call.
    /// </summary>
    public void SetFontInterval(float fWidth, float fHeight, byte btLineCount)
    {
        MAX_LINE_WIDTH = fWidth;
        VERTICAL_INTERVAL = fHeight;
        MAX_LINE_COUNT = btLineCount;
    }
}
