/// <summary>
/// Kind of an event trigger that CUI.AddEventTrigger puts on a hand-built scroll list's view box
/// (pointer events: OnPress, OnRelease...).
/// </summary>
public enum EventTriggerType
{
    Pointer,
}
