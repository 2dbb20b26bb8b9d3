using UnityEngine;

/// <summary>
/// Keeps the UI of the current scene for textures loaded from the web; lives across scenes.
/// </summary>
public class WebTextureManager : MonoBehaviour
{
    private CUI m_CUI;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void SetUI(CUI pUI)
    {
        m_CUI = pUI;
    }
}
