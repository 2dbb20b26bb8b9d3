/// <summary>
/// Language table codes of the PvP rank texts (CLanguageControl.GetText).
/// </summary>
public enum e_Message
{
    HTTP_WINNER_NONE = 10009011,
    TEXT_PVP_R1 = 10009012,
    TEXT_PVP_R2 = 10009013,
    TEXT_PVP_R3 = 10009014,
    TEXT_PVP_R4 = 10009015,
    TEXT_PVP_D9 = 10009016,
    TEXT_PVP_ONEMORE = 10009017,
    USER_TIME_HOUR = 10010732,
    USER_TIME_MINUTE = 10010733,
}
