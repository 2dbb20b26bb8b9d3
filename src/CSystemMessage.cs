/*
 * Shows, stacks and retires one on-screen system message of a given kind by instantiating a UI
 * prefab and driving it through the CUI object in pUI, which also runs this plain class's
 * coroutines. DisplayMessage creates the element, fades or slides it in and stamps fNowTime. A
 * caller-driven Update then waits out fDisplayTime, starts the exit animation and schedules
 * RemoveMessage. UpMessage shifts an existing drop or get-item message when another one stacks
 * beside it. Every later lookup finds the element by a name built from the prefab's clone name
 * plus iIndex (or a fixed 0), so these names must match across all methods.
 */
using UnityEngine;
using System.Collections;

public class CSystemMessage
{
    /// <summary>
    /// Set once when the display time runs out, so the exit fade and the removal coroutine start
    /// only once; it also gates the fallback removal in Update.
    /// </summary>
    public bool bRemoved;

    public string strMessage;
    /// <summary>
    /// fDisplayTime is how long, in seconds, the message stays up after fNowTime (set by
    /// DisplayMessage); fRemoveTime records when the exit began.
    /// </summary>
    public float fDisplayTime;
    public float fNowTime;
    public float fRemoveTime;
    /// <summary>
    /// Suffix that tells stacked item messages apart in every UI name; the notification and quest
    /// kinds ignore it and always use 0.
    /// </summary>
    public int iIndex;

    /// <summary>
    /// Start and target of the last slide made by UpMessage; a zero end position means no slide has
    /// been recorded yet.
    /// </summary>
    Vector3 v3StartPosition = Vector3.zero;
    Vector3 v3EndPosition = Vector3.zero;

    public E_SYS_MESSAGE eSysMessage;

    public CUI pUI;

    public CSystemMessage()
    {

    }

    /// <summary>
    /// Must be called repeatedly, for example each frame, after DisplayMessage. With fDisplayTime 3
    /// and fNowTime 10, the exit starts on the first call where Time.time exceeds 13.
    /// </summary>
    public void Update()
    {
        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                {
                    if (Time.time - fNowTime > fDisplayTime && !bRemoved)
                    {
                        bRemoved = true;
                        fRemoveTime = Time.time;

                        // The final false fades the element out; DisplayMessage passes true to
                        // fade it in.
                        pUI.AddFadeUI("ui_item_message(Clone)" + iIndex, 0f, 0.3f, false);

                        // StartCoroutine belongs to MonoBehaviour, so the coroutine runs on pUI.
                        // The 0.4 second delay lets the 0.3 second fade finish first.
                        pUI.StartCoroutine(RemoveMessage(0.4f));
                    }

                    // Fallback: if the element is still active 0.5 seconds after the exit began,
                    // it is removed directly instead of waiting on the coroutine.
                    if (bRemoved && Time.time - fRemoveTime > 0.5f && pUI.GetActiveUI("ui_item_message(Clone)" + iIndex))
                        pUI.RemoveDynamicUI("ui_item_message(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.notification:
                {
                    if (Time.time - fNowTime > fDisplayTime && !bRemoved)
                    {
                        bRemoved = true;

                        // Slides the notification 40 units toward the top centre before the
                        // coroutine removes it 0.5 seconds later.
                        pUI.AddMovingUI("ui_noti_message(Clone)0", 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 40, false, true);

                        pUI.StartCoroutine(RemoveMessage(0.5f));
                    }
                }
                break;
            case E_SYS_MESSAGE.questitem:
                {
                    if (Time.time - fNowTime > fDisplayTime && !bRemoved)
                    {
                        bRemoved = true;

						// Quest messages have no exit animation, so removal is scheduled with no
						// delay.
						pUI.StartCoroutine(RemoveMessage(0f));
                    }
                }
                break;
            case E_SYS_MESSAGE.getItem:
                {
                    if (Time.time - fNowTime > fDisplayTime && !bRemoved)
                    {
                        bRemoved = true;
                        fRemoveTime = Time.time;

                        pUI.AddFadeUI("ui_item_message2(Clone)" + iIndex, 0f, 0.3f, false);

                        pUI.StartCoroutine(RemoveMessage(0.4f));
                    }

                    if (bRemoved && Time.time - fRemoveTime > 0.5f && pUI.GetActiveUI("ui_item_message2(Clone)" + iIndex))
                        pUI.RemoveDynamicUI("ui_item_message2(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.centerItem:
                {
                    if (Time.time - fNowTime > fDisplayTime && !bRemoved)
                    {
                        bRemoved = true;
                        fRemoveTime = Time.time;

                        pUI.AddFadeUI("ui_item_message4(Clone)" + iIndex, 0f, 0.3f, false);

                        pUI.StartCoroutine(RemoveMessage(0.4f));
                    }

                    if (bRemoved && Time.time - fRemoveTime > 0.5f && pUI.GetActiveUI("ui_item_message4(Clone)" + iIndex))
                        pUI.RemoveDynamicUI("ui_item_message4(Clone)" + iIndex, true);
                }
                break;
        }
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// Moves this message one step along the stack, for use when another message appears. An
    /// unfinished slide is first snapped to its target so that the steps do not compound.
    /// </summary>
    public void UpMessage()
    {
        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                {
                    // The target differs from the current position only while the earlier slide or
                    // fade is still running. That animation is cancelled and the element is jumped
                    // to where it was heading.
                    if (v3EndPosition != Vector3.zero && v3EndPosition != pUI.GetLocalPosition("ui_item_message(Clone)" + iIndex, false))
                    {
                        pUI.DeleteMovingUI("ui_item_message(Clone)" + iIndex);
                        pUI.DeleteFadeUI("ui_item_message(Clone)" + iIndex);
                        pUI.SetLocalPosition("ui_item_message(Clone)" + iIndex, v3EndPosition, null);
                    }

                    Component pComponent = pUI.GetUI("ui_item_message(Clone)" + iIndex);

                    if (pComponent != null)
                    {
                        // Fade may have been cut off midway, so every UILabel under the element
                        // gets full opacity back. The GetType check matches UILabel exactly, not
                        // subclasses.
                        Component[] aCom = pComponent.GetComponentsInChildren<Component>(true);

                        for (int index = 0; index < aCom.Length; ++index)
                        {
                            if (aCom[index].GetType() == typeof(UILabel))
                            {
                                Color newColor = ((UILabel)aCom[index]).color;
                                newColor.a = 1f;
                                ((UILabel)aCom[index]).color = newColor;
                            }
                        }
                    }

                    float fY = pUI.GetUILabelY("ItemUILabel" + iIndex);

                    // The step is 17 times the label value from GetUILabelY; with fY = 1.5 the
                    // element moves 25.5 units.
                    pUI.AddMovingUI("ui_item_message(Clone)" + iIndex, 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, 17 * fY, false, true);

                    v3StartPosition = pUI.GetLocalPosition("ui_item_message(Clone)" + iIndex, false);

                    v3EndPosition = v3StartPosition;
                    // End position mirrors the slide; for fY = 1.5 and start y 100 it is 74.5. The
                    // next call compares against it.
                    v3EndPosition.y -= (17 * fY);
                }
                break;

            case E_SYS_MESSAGE.notification:
                {
                }
                break;
            case E_SYS_MESSAGE.getItem:
                {
                    if (v3EndPosition != Vector3.zero && v3EndPosition != pUI.GetLocalPosition("ui_item_message2(Clone)" + iIndex, false))
                    {
                        pUI.DeleteMovingUI("ui_item_message2(Clone)" + iIndex);
                        pUI.DeleteFadeUI("ui_item_message2(Clone)" + iIndex);
                        pUI.SetLocalPosition("ui_item_message2(Clone)" + iIndex, v3EndPosition, null);
                    }

                    Component pComponent = pUI.GetUI("ui_item_message2(Clone)" + iIndex);

                    if (pComponent != null)
                    {
                        Component[] aCom = pComponent.GetComponentsInChildren<Component>(true);

                        for (int index = 0; index < aCom.Length; ++index)
                        {
                            if (aCom[index].GetType() == typeof(UILabel))
                            {
                                Color newColor = ((UILabel)aCom[index]).color;
                                newColor.a = 1f;
                                ((UILabel)aCom[index]).color = newColor;
                            }
                        }
                    }

                    float fY = pUI.GetUILabelY("ItemUILabel" + iIndex);

                    // getItem messages step the opposite way, so the offset is negated and the end
                    // y grows by the same amount.
                    pUI.AddMovingUI("ui_item_message2(Clone)" + iIndex, 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, -17 * fY, false, true);

                    v3StartPosition = pUI.GetLocalPosition("ui_item_message2(Clone)" + iIndex, false);

                    v3EndPosition = v3StartPosition;
                    v3EndPosition.y += (17 * fY);
                }
                break;
            case E_SYS_MESSAGE.centerItem:
                {
                    // centerItem messages do not slide; a pending slide is only snapped to its
                    // target.
                    if (v3EndPosition != Vector3.zero && v3EndPosition != pUI.GetLocalPosition("ui_item_message4(Clone)" + iIndex, false))
                    {
                        pUI.DeleteMovingUI("ui_item_message4(Clone)" + iIndex);
                        pUI.DeleteFadeUI("ui_item_message4(Clone)" + iIndex);
                        pUI.SetLocalPosition("ui_item_message4(Clone)" + iIndex, v3EndPosition, null);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Disposes of the element for this message kind after fDisplayTime. Notification and quest
    /// elements use the fixed name with 0.
    /// </summary>
    IEnumerator RemoveMessage(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                {
                    pUI.RemoveDynamicUI("ui_item_message(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.notification:
                {
                    pUI.RemoveDynamicUI("ui_noti_message(Clone)0", true);
                }
                break;
            case E_SYS_MESSAGE.questitem:
                {
                    pUI.RemoveDynamicUI("ui_quest_message(Clone)0", true);
                }
                break;
            case E_SYS_MESSAGE.getItem:
                {
                    pUI.RemoveDynamicUI("ui_item_message2(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.centerItem:
                {
                    pUI.RemoveDynamicUI("ui_item_message4(Clone)" + iIndex, true);
                }
                break;
        }
    }

    /// <summary>
    /// Builds the element for this kind and starts its entrance, and resets fNowTime, which begins
    /// the countdown Update checks.
    /// </summary>
    public void DisplayMessage()
    {
        fNowTime = Time.time;

        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                {
                    GameObject pNewGO = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message")) as GameObject;
                    pUI.AddDynamicUI(pNewGO.transform, "Anchor", iIndex.ToString());

                    UISprite pUISPrite = (UISprite)pNewGO.GetComponentInChildren(typeof(UISprite));
                    if (pUISPrite != null)
                    {
                        // Label is filled with the text, without '#' codes, only so it can be
                        // measured. The background becomes 20% wider than the text and 25 tall, so
                        // 100 wide gives 120. The label is then emptied for the real fill below.
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                        float fWidth = pUI.GetUILabelWidth("ItemUILabel" + iIndex);

                        pUISPrite.SetDimensions((int)(fWidth + (fWidth * 0.2f)), 25);
                        pUI.EditUILabelText("ItemUILabel" + iIndex, string.Empty);
                    }

                    pUI.EditUILabelTextMessageProcess("ItemUILabel" + iIndex, strMessage, 0f, 1, false);
                    pUI.AddFadeUI("ui_item_message(Clone)" + iIndex, 0f, 0.3f, true);
                }
                break;
            case E_SYS_MESSAGE.notification:
                {
                    // Only one notification exists at a time; while one is active, a new one shows
                    // nothing, though its own Update still runs the exit.
                    if (!pUI.GetActiveUI("ui_noti_message(Clone)0"))
                    {
                        GameObject pNewGO = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_noti_message")) as GameObject;
                        pUI.AddDynamicUI(pNewGO.transform, "Anchor", "0");

                        pUI.EditUILabelTextMessageProcess("NotiUILabel0", strMessage, 0f, 1, false);

                        pUI.AddMovingUI("ui_noti_message(Clone)0", 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, 40, false, true);
                    }
                }
                break;
            case E_SYS_MESSAGE.questitem:
                {
                    if (!pUI.GetActiveUI("ui_quest_message(Clone)0"))
                    {
                        GameObject pNewGO = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_quest_message")) as GameObject;
                        pUI.AddDynamicUI(pNewGO.transform, "Anchor", "0");

                        // Depth is set from the popup count: with 2 popups z becomes -600.
                        pUI.SetLocalPosition(pNewGO.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)), null);

                        pUI.EditUILabelTextMessageProcess("ItemUILabel0", strMessage, 0f, 1, false);
                    }
                }
                break;
            case E_SYS_MESSAGE.getItem:
                {
                    GameObject pNewGO = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message2")) as GameObject;
                    pUI.AddDynamicUI(pNewGO.transform, "Anchor", iIndex.ToString());
                    pUI.SetLocalPosition(pNewGO.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)), null);

                    UISprite pUISPrite = (UISprite)pNewGO.GetComponentInChildren(typeof(UISprite));
                    if (pUISPrite != null)
                    {
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                        float fWidth = pUI.GetUILabelWidth("ItemUILabel" + iIndex);

                        pUISPrite.SetDimensions((int)(fWidth + (fWidth * 0.2f)), 25);
                        pUI.EditUILabelText("ItemUILabel" + iIndex, string.Empty);
                    }

                    // Unlike dropitem, the text is set at once rather than through
                    // EditUILabelTextMessageProcess.
                    pUI.EditUILabelText("ItemUILabel" + iIndex, strMessage);
                    pUI.AddFadeUI("ui_item_message2(Clone)" + iIndex, 0f, 0.3f, true);
                }
                break;
            case E_SYS_MESSAGE.centerItem:
                {
                    GameObject pNewGO = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message4")) as GameObject;
                    pUI.AddDynamicUI(pNewGO.transform, "Anchor", iIndex.ToString());
                    pUI.SetLocalPosition(pNewGO.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)), null);

                    UISprite pUISPrite = (UISprite)pNewGO.GetComponentInChildren(typeof(UISprite));
                    if (pUISPrite != null)
                    {
                        // The cleaned text stays as the final label content, and the background
                        // keeps its prefab size.
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }

                    pUI.AddFadeUI("ui_item_message4(Clone)" + iIndex, 0f, 0.3f, true);
                }
                break;
        }
    }

    /// <summary>
    /// Returns the text with each '#' it meets removed together with the character after it, so
    /// "a#1b" gives "ab". Null or empty input gives an empty string.
    /// </summary>
    string RemoveSharp(string strText)
    {
        if (string.IsNullOrEmpty(strText))
            return string.Empty;

        for (int i = 0; i < strText.Length; ++i)
        {
            if (strText[i] == '#')
            {
                // Min keeps Remove in range when '#' is the last character: "ab#" gives "ab".
                strText = strText.Remove(i, Mathf.Min(2, strText.Length - i));
            }
        }

        return strText;
    }
}
