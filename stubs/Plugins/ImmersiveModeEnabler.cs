// Stand-in for the ImmersiveModeEnabler Android script (full-screen sticky immersive mode): Init is logged and
// remembered; a desktop window has no system bars to hide.
using UnityEngine;

public class ImmersiveModeEnabler : MonoBehaviour
{
	bool m_bInit;

	void Awake() { DontDestroyOnLoad(this); }

	public void Init()
	{
		if (m_bInit) return;
		m_bInit = true;
		PluginPump.Log("ImmersiveMode", "Init");
	}
}
