/// <summary>
/// An int kept as CDefine.ANTI_CHEAT_I plus the value, so the plain number is never in the field.
/// </summary>
public class ANTI_INT
{
    private int m_iValue = CDefine.ANTI_CHEAT_I;

    public ANTI_INT(int iValue)
    {
        value = iValue;
    }

    public int value
    {
        get { return m_iValue - CDefine.ANTI_CHEAT_I; }
        set { m_iValue = CDefine.ANTI_CHEAT_I + value; }
    }
}
