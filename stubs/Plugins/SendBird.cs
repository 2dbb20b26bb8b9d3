// Stand-in for the SendBird chat SDK's manager (SendBirdManager): the SDK counts as initialised once the manager
// wakes; the chat window's shown/hidden state is kept.
using UnityEngine;

public class SendBirdManager : MonoBehaviour
{
	bool m_bInitSDK;
	bool m_bActiveUI;
	string m_strChannel = string.Empty;

	void Awake()
	{
		DontDestroyOnLoad(this);
		PluginPump.Log("SendBird", "Init");
		m_bInitSDK = true;
	}

	public bool GetInitSDK() { return m_bInitSDK; }
	public bool GetActiveUI() { return m_bActiveUI; }

	public void ActiveUI(bool bActive, string strChannel = "")
	{
		PluginPump.Log("SendBird", "ActiveUI " + bActive + " " + strChannel);
		m_bActiveUI = bActive;
		m_strChannel = strChannel;
	}
}
