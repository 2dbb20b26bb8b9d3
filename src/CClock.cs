using System;

/// <summary>
/// Process clock: whole seconds since the clock was first used (CSingleton<CClock>).
/// </summary>
public class CClock
{
    private DateTime m_dtStart = DateTime.Now;

    public long ProcessTime()
    {
        return (long)(DateTime.Now - m_dtStart).TotalSeconds;
    }
}
