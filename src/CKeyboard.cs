/*
 * Turns raw Unity key-down events into a typed text buffer without using a text field. Update
 * reads Event.current and maps each handled KeyCode plus the Shift state to one character on a
 * US-style layout. It appends that character through the writeResult setter, which enforces the
 * length cap held in m_iResultMaxLength. Backspace edits m_strResult directly, and Return clears
 * GUI keyboard focus when a control holds it. The cap starts at zero, so it must be set through
 * iResultMaxLength before any character can be appended. A list of punctuation and symbol
 * characters is built once at construction and exposed through lstSpecialString.
 */
using System.Collections.Generic;
using UnityEngine;

public class CKeyboard
{
    /// <summary>
    /// Upper bound checked by the writeResult setter. It defaults to 0, and the setter compares the
    /// current length against it, so no typed character is appended until a positive value is
    /// assigned through iResultMaxLength.
    /// </summary>
    private int m_iResultMaxLength;

    /// <summary>
    /// Symbol set built once by MakeSpecialString from the constructor. It is handed out by
    /// reference through lstSpecialString, so a caller that changes the returned list changes this
    /// instance's list too.
    /// </summary>
    private List<char> m_lstSpecialString = new List<char>();

    /// <summary>
    /// The text being typed. It starts as an empty string rather than null, which lets Update and
    /// the writeResult setter read Length directly, so callers assigning through strResult have to
    /// keep it non-null.
    /// </summary>
    private string m_strResult = string.Empty;

    /// <summary>
    /// Returns the same list instance, not a copy. Setting it replaces the list that
    /// MakeSpecialString filled.
    /// </summary>
    public List<char> lstSpecialString
    {
        get { return m_lstSpecialString; }
        set { m_lstSpecialString = value; }
    }

    /// <summary>
    /// Unchecked access to the buffer. Assignment here skips the length cap, so this is the path
    /// for clearing or preloading the text, for example strResult = string.Empty.
    /// </summary>
    public string strResult
    {
        get
        {
            return m_strResult;
        }
        set
        {
            m_strResult = value;
        }
    }

    /// <summary>
    /// Capped write path used by every appended character in Update. A compound assignment such as
    /// writeResult += "a" reads this getter, concatenates, and then calls the setter with the
    /// longer string.
    /// </summary>
    public string writeResult
    {
        get
        {
            return m_strResult;
        }
        set
        {
            // The cap is tested on the length before the assignment, not on the new value. With a
            // cap of 3 and text "ab", 2 < 3 holds, so "abc" is stored. On the next key, 3 < 3
            // fails and the character is dropped. Because Update appends one character at a time,
            // typing can bring the text up to the cap but not past it.
            if (m_strResult.Length < m_iResultMaxLength)
            {
                // Logs the old length once for each accepted write.
                CDefine.DebugLog(m_strResult.Length);
                m_strResult = value;
            }
        }
    }

    /// <summary>
    /// Lowering the cap below the current length does not trim existing text. It only blocks
    /// further appends.
    /// </summary>
    public int iResultMaxLength
    {
        get { return m_iResultMaxLength; }
        set { m_iResultMaxLength = value; }
    }

    /// <summary>
    /// Builds the symbol list up front, so lstSpecialString is populated as soon as the object
    /// exists.
    /// </summary>
    public CKeyboard()
    {
        MakeSpecialString();
    }

    void Start()
    {
    }

    /// <summary>
    /// Reads Event.current, which Unity sets only while it is processing a GUI event, so this has
    /// to be called from GUI event handling such as a MonoBehaviour's OnGUI. Only KeyDown events do
    /// anything; every other event type falls through the outer switch.
    /// </summary>
    public void Update()
    {
        switch (Event.current.type)
        {
            case EventType.KeyDown:
                {
                    // Typing is captured only when no IMGUI control owns keyboard focus
                    // (keyboardControl is 0), so keys going to a focused text field are not also
                    // added here. isKey limits this branch to keyboard events.
                    if (GUIUtility.keyboardControl == 0 && Event.current.isKey)
                    {
                        switch (Event.current.keyCode)
                        {
                            case KeyCode.Backspace:
                                {
                                    // Guards against an empty string, where Remove(-1, 1) would
                                    // throw. Deletion bypasses writeResult, so it works even when
                                    // the text is at or over the cap.
                                    if (m_strResult.Length > 0)
                                    {
                                        m_strResult = m_strResult.Remove(m_strResult.Length - 1, 1);
                                    }
                                }
                                break;

                            // These KeyCodes append nothing. The shifted symbols they name are
                            // produced instead by the base key plus Shift further down; for
                            // example, Shift+1 gives '!'. Space is in this group, so no space
                            // character is ever added by typing.
                            case KeyCode.Space:
                            case KeyCode.Exclaim:
                            case KeyCode.DoubleQuote:
                            case KeyCode.Hash:
                            case KeyCode.Dollar:
                            case KeyCode.Ampersand:
                                break;

                            // Each handled printable key follows the same pattern. Shift picks the
                            // upper character of a US-layout key, otherwise the lower one, and the
                            // result goes through writeResult so the cap applies. Here Shift plus
                            // the quote key yields a double quote.
                            case KeyCode.Quote:
                                if (Event.current.shift)
                                {
                                    writeResult += "\"";
                                }
                                else
                                {
                                    writeResult += "'";
                                }
                                break;

                            // Ignored like the group above. '(' ')' '*' '+' come from Shift+9,
                            // Shift+0, Shift+8 and Shift+= instead.
                            case KeyCode.LeftParen:
                            case KeyCode.RightParen:
                            case KeyCode.Asterisk:
                            case KeyCode.Plus:
                                break;

                            // Shift+Comma gives '<', which is the only route to that character,
                            // since KeyCode.Less appends nothing.
                            case KeyCode.Comma:
                                if (Event.current.shift)
                                {
                                    writeResult += "<";
                                }
                                else
                                {
                                    writeResult += ",";
                                }
                                break;

                            case KeyCode.Minus:
                                if (Event.current.shift)
                                {
                                    writeResult += "_";
                                }
                                else
                                {
                                    writeResult += "-";
                                }
                                break;

                            case KeyCode.Period:
                                if (Event.current.shift)
                                {
                                    writeResult += ">";
                                }
                                else
                                {
                                    writeResult += ".";
                                }
                                break;

                            case KeyCode.Slash:
                                if (Event.current.shift)
                                {
                                    writeResult += "?";
                                }
                                else
                                {
                                    writeResult += "/";
                                }
                                break;

                            // The number row maps Shift+digit to the symbol printed above it on a
                            // US keyboard, running from Shift+0 giving ')' through Shift+9 giving
                            // '('. The mapping is fixed in code and does not consult the system
                            // keyboard layout.
                            case KeyCode.Alpha0:
                                if (Event.current.shift)
                                {
                                    writeResult += ")";
                                }
                                else
                                {
                                    writeResult += "0";
                                }
                                break;

                            case KeyCode.Alpha1:
                                if (Event.current.shift)
                                {
                                    writeResult += "!";
                                }
                                else
                                {
                                    writeResult += "1";
                                }
                                break;

                            // Shift+2 gives '@' and Shift+3 gives '#', following the US layout.
                            case KeyCode.Alpha2:
                                if (Event.current.shift)
                                {
                                    writeResult += "@";
                                }
                                else
                                {
                                    writeResult += "2";
                                }
                                break;

                            case KeyCode.Alpha3:
                                if (Event.current.shift)
                                {
                                    writeResult += "#";
                                }
                                else
                                {
                                    writeResult += "3";
                                }
                                break;

                            case KeyCode.Alpha4:
                                if (Event.current.shift)
                                {
                                    writeResult += "$";
                                }
                                else
                                {
                                    writeResult += "4";
                                }
                                break;

                            case KeyCode.Alpha5:
                                if (Event.current.shift)
                                {
                                    writeResult += "%";
                                }
                                else
                                {
                                    writeResult += "5";
                                }
                                break;

                            case KeyCode.Alpha6:
                                if (Event.current.shift)
                                {
                                    writeResult += "^";
                                }
                                else
                                {
                                    writeResult += "6";
                                }
                                break;

                            case KeyCode.Alpha7:
                                if (Event.current.shift)
                                {
                                    writeResult += "&";
                                }
                                else
                                {
                                    writeResult += "7";
                                }
                                break;

                            // Shift+8 is the main-key route to '*', because KeyCode.Asterisk is
                            // ignored above; KeypadMultiply is the other route.
                            case KeyCode.Alpha8:
                                if (Event.current.shift)
                                {
                                    writeResult += "*";
                                }
                                else
                                {
                                    writeResult += "8";
                                }
                                break;

                            case KeyCode.Alpha9:
                                if (Event.current.shift)
                                {
                                    writeResult += "(";
                                }
                                else
                                {
                                    writeResult += "9";
                                }
                                break;

                            // ':' comes from Shift+Semicolon below; the Colon KeyCode itself adds
                            // nothing.
                            case KeyCode.Colon:
                                break;

                            case KeyCode.Semicolon:
                                if (Event.current.shift)
                                {
                                    writeResult += ":";
                                }
                                else
                                {
                                    writeResult += ";";
                                }
                                break;

                            // '<' comes from Shift+Comma above.
                            case KeyCode.Less:
                                break;

                            // Shift+= gives '+', the main-key route for a character whose own
                            // KeyCode (Plus) is ignored; KeypadPlus also appends it.
                            case KeyCode.Equals:
                                if (Event.current.shift)
                                {
                                    writeResult += "+";
                                }
                                else
                                {
                                    writeResult += "=";
                                }
                                break;

                            // Ignored: '>' '?' '@' come from Shift+Period, Shift+Slash and
                            // Shift+2.
                            case KeyCode.Greater:
                            case KeyCode.Question:
                            case KeyCode.At:
                                break;

                            case KeyCode.LeftBracket:
                                if (Event.current.shift)
                                {
                                    writeResult += "{";
                                }
                                else
                                {
                                    writeResult += "[";
                                }
                                break;

                            case KeyCode.Backslash:
                                if (Event.current.shift)
                                {
                                    writeResult += "|";
                                }
                                else
                                {
                                    // The C# literal "\\" is a single backslash character.
                                    writeResult += "\\";
                                }
                                break;

                            case KeyCode.RightBracket:
                                if (Event.current.shift)
                                {
                                    writeResult += "}";
                                }
                                else
                                {
                                    writeResult += "]";
                                }
                                break;

                            // Ignored: '^' comes from Shift+6 and '_' from Shift+Minus.
                            case KeyCode.Caret:
                            case KeyCode.Underscore:
                                break;

                            // BackQuote gives '`', or '~' with Shift.
                            case KeyCode.BackQuote:
                                if (Event.current.shift)
                                {
                                    writeResult += "~";
                                }
                                else
                                {
                                    writeResult += "`";
                                }
                                break;

                            // Letters use Shift alone to choose case. Caps Lock is not read, so
                            // with Caps Lock on and no Shift, the letter is still lowercase.
                            case KeyCode.A:
                                if (Event.current.shift)
                                {
                                    writeResult += "A";
                                }
                                else
                                {
                                    writeResult += "a";
                                }
                                break;

                            case KeyCode.B:
                                if (Event.current.shift)
                                {
                                    writeResult += "B";
                                }
                                else
                                {
                                    writeResult += "b";
                                }
                                break;

                            case KeyCode.C:
                                if (Event.current.shift)
                                {
                                    writeResult += "C";
                                }
                                else
                                {
                                    writeResult += "c";
                                }
                                break;

                            case KeyCode.D:
                                if (Event.current.shift)
                                {
                                    writeResult += "D";
                                }
                                else
                                {
                                    writeResult += "d";
                                }
                                break;

                            case KeyCode.E:
                                if (Event.current.shift)
                                {
                                    writeResult += "E";
                                }
                                else
                                {
                                    writeResult += "e";
                                }
                                break;

                            case KeyCode.F:
                                if (Event.current.shift)
                                {
                                    writeResult += "F";
                                }
                                else
                                {
                                    writeResult += "f";
                                }
                                break;

                            case KeyCode.G:
                                if (Event.current.shift)
                                {
                                    writeResult += "G";
                                }
                                else
                                {
                                    writeResult += "g";
                                }
                                break;

                            case KeyCode.H:
                                if (Event.current.shift)
                                {
                                    writeResult += "H";
                                }
                                else
                                {
                                    writeResult += "h";
                                }
                                break;

                            case KeyCode.I:
                                if (Event.current.shift)
                                {
                                    writeResult += "I";
                                }
                                else
                                {
                                    writeResult += "i";
                                }
                                break;

                            case KeyCode.J:
                                if (Event.current.shift)
                                {
                                    writeResult += "J";
                                }
                                else
                                {
                                    writeResult += "j";
                                }
                                break;

                            case KeyCode.K:
                                if (Event.current.shift)
                                {
                                    writeResult += "K";
                                }
                                else
                                {
                                    writeResult += "k";
                                }
                                break;

                            case KeyCode.L:
                                if (Event.current.shift)
                                {
                                    writeResult += "L";
                                }
                                else
                                {
                                    writeResult += "l";
                                }
                                break;

                            case KeyCode.M:
                                if (Event.current.shift)
                                {
                                    writeResult += "M";
                                }
                                else
                                {
                                    writeResult += "m";
                                }
                                break;

                            case KeyCode.N:
                                if (Event.current.shift)
                                {
                                    writeResult += "N";
                                }
                                else
                                {
                                    writeResult += "n";
                                }
                                break;

                            case KeyCode.O:
                                if (Event.current.shift)
                                {
                                    writeResult += "O";
                                }
                                else
                                {
                                    writeResult += "o";
                                }
                                break;

                            case KeyCode.P:
                                if (Event.current.shift)
                                {
                                    writeResult += "P";
                                }
                                else
                                {
                                    writeResult += "p";
                                }
                                break;

                            case KeyCode.Q:
                                if (Event.current.shift)
                                {
                                    writeResult += "Q";
                                }
                                else
                                {
                                    writeResult += "q";
                                }
                                break;

                            case KeyCode.R:
                                if (Event.current.shift)
                                {
                                    writeResult += "R";
                                }
                                else
                                {
                                    writeResult += "r";
                                }
                                break;

                            case KeyCode.S:
                                if (Event.current.shift)
                                {
                                    writeResult += "S";
                                }
                                else
                                {
                                    writeResult += "s";
                                }
                                break;

                            case KeyCode.T:
                                if (Event.current.shift)
                                {
                                    writeResult += "T";
                                }
                                else
                                {
                                    writeResult += "t";
                                }
                                break;

                            case KeyCode.U:
                                if (Event.current.shift)
                                {
                                    writeResult += "U";
                                }
                                else
                                {
                                    writeResult += "u";
                                }
                                break;

                            case KeyCode.V:
                                if (Event.current.shift)
                                {
                                    writeResult += "V";
                                }
                                else
                                {
                                    writeResult += "v";
                                }
                                break;

                            case KeyCode.W:
                                if (Event.current.shift)
                                {
                                    writeResult += "W";
                                }
                                else
                                {
                                    writeResult += "w";
                                }
                                break;

                            case KeyCode.X:
                                if (Event.current.shift)
                                {
                                    writeResult += "X";
                                }
                                else
                                {
                                    writeResult += "x";
                                }
                                break;

                            case KeyCode.Y:
                                if (Event.current.shift)
                                {
                                    writeResult += "Y";
                                }
                                else
                                {
                                    writeResult += "y";
                                }
                                break;

                            case KeyCode.Z:
                                if (Event.current.shift)
                                {
                                    writeResult += "Z";
                                }
                                else
                                {
                                    writeResult += "z";
                                }
                                break;

                            // Keypad keys ignore Shift and always append their digit or operator,
                            // so Shift+Keypad1 still gives '1'. They still pass through
                            // writeResult and its cap.
                            case KeyCode.Keypad0:
                                writeResult += "0";
                                break;

                            case KeyCode.Keypad1:
                                writeResult += "1";
                                break;

                            case KeyCode.Keypad2:
                                writeResult += "2";
                                break;

                            case KeyCode.Keypad3:
                                writeResult += "3";
                                break;

                            case KeyCode.Keypad4:
                                writeResult += "4";
                                break;

                            case KeyCode.Keypad5:
                                writeResult += "5";
                                break;

                            case KeyCode.Keypad6:
                                writeResult += "6";
                                break;

                            case KeyCode.Keypad7:
                                writeResult += "7";
                                break;

                            case KeyCode.Keypad8:
                                writeResult += "8";
                                break;

                            case KeyCode.Keypad9:
                                writeResult += "9";
                                break;

                            case KeyCode.KeypadPeriod:
                                writeResult += ".";
                                break;

                            case KeyCode.KeypadDivide:
                                writeResult += "/";
                                break;

                            case KeyCode.KeypadMultiply:
                                writeResult += "*";
                                break;

                            case KeyCode.KeypadMinus:
                                writeResult += "-";
                                break;

                            case KeyCode.KeypadPlus:
                                writeResult += "+";
                                break;

                            // KeypadEnter adds nothing. Return is not handled in this switch
                            // either, so while no control has focus, neither key ends input here.
                            case KeyCode.KeypadEnter:
                                break;

                            case KeyCode.KeypadEquals:
                                writeResult += "=";
                                break;
                        }
                        // Runs after every key-down that reached the switch, including keys that
                        // appended nothing, and logs the whole current text.
                        CDefine.DebugLog(m_strResult);
                    }
                    else if (Event.current.keyCode == KeyCode.Return)
                    {
                        // Reached only when the first condition failed, meaning a control owns
                        // keyboard focus or the event is not a key event. Return then consumes the
                        // event so later GUI code sees it as used. Zeroing keyboardControl drops
                        // that focus, which lets later key-downs reach the typing branch above.
                        Event.current.Use();
                        GUIUtility.keyboardControl = 0;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Adds 42 characters to the current list through the lstSpecialString getter: ASCII
    /// punctuation followed by a set of non-ASCII symbols. Add does not check for existing entries,
    /// so calling this again would append duplicates.
    /// </summary>
    void MakeSpecialString()
    {
        lstSpecialString.Add('!');
        lstSpecialString.Add('#');
        lstSpecialString.Add('$');
        lstSpecialString.Add('^');
        lstSpecialString.Add('&');
        lstSpecialString.Add('*');
        lstSpecialString.Add('(');
        lstSpecialString.Add(')');
        lstSpecialString.Add('-');
        lstSpecialString.Add('_');
        lstSpecialString.Add('+');
        lstSpecialString.Add('=');
        // Char escapes: '\\' is the backslash, '\"' the double quote and '\'' the single quote.
        lstSpecialString.Add('\\');
        lstSpecialString.Add('\"');
        lstSpecialString.Add('\'');
        lstSpecialString.Add(':');
        lstSpecialString.Add(';');
        lstSpecialString.Add('/');
        lstSpecialString.Add('.');
        lstSpecialString.Add(',');
        lstSpecialString.Add('<');
        lstSpecialString.Add('>');
        lstSpecialString.Add('[');
        lstSpecialString.Add(']');
        lstSpecialString.Add('{');
        lstSpecialString.Add('}');
        lstSpecialString.Add('`');
        lstSpecialString.Add('~');
        lstSpecialString.Add('@');
        lstSpecialString.Add('%');
        // Full-width at sign, a different char from the ASCII '@' added just above, so both forms
        // are in the list.
        lstSpecialString.Add('＠');
        lstSpecialString.Add('※');
        lstSpecialString.Add('☆');
        lstSpecialString.Add('★');
        lstSpecialString.Add('→');
        lstSpecialString.Add('←');
        lstSpecialString.Add('♡');
        lstSpecialString.Add('♥');
        lstSpecialString.Add('♨');
        lstSpecialString.Add('☎');
        lstSpecialString.Add('♪');
        lstSpecialString.Add('?');
    }
}
