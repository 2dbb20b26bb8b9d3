/// <summary>
/// Fixed language table codes (CLanguageControl.GetText), named after their code.
/// </summary>
public enum eFIXATION_STRING_CODE
{
    CODE_10003004 = 10003004,
    CODE_10008562 = 10008562,
}
