using UnityEngine;

/// <summary>
/// Frames per second, counted over each second of unscaled time. Update is called once a frame.
/// </summary>
public class CFPS
{
    private int m_iFrameCount;
    private float m_fStartTime;
    private float m_fFPS;

    public void Update()
    {
        ++m_iFrameCount;

        float fElapsed = Time.realtimeSinceStartup - m_fStartTime;
        if (fElapsed >= 1.0f)
        {
            m_fFPS = m_iFrameCount / fElapsed;
            m_iFrameCount = 0;
            m_fStartTime = Time.realtimeSinceStartup;
        }
    }
}
