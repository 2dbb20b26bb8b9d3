// Replaces the NGUI joystick add-on (UIJoystick): a touch stick giving a -1..1 position and a tap count while held;
// its widgets fade to fadeOutAlpha fadeOutDelay seconds after release. Headless, the host holds it with HostStick.
using UnityEngine;

public class UIJoystick : MonoBehaviour
{
	/// The stick every joystick shows while the host holds it (set by HostStick).
	static Vector2 s_v2Host;
	static bool s_bHost;

	public float radius = 100f;
	public bool centerOnPress = false;
	public float fadeOutAlpha = 1f;
	public float fadeOutDelay = 0f;

	public Vector2 position;
	public int tapCount;

	bool m_bPressed;
	float m_fReleaseTime;
	float m_fAlpha = 1f;

	/// Holds every joystick at (x, y), clamped to the unit circle; (0, 0) lets go.
	public static void HostStick(float x, float y)
	{
		Vector2 v = new Vector2(x, y);
		if (v.sqrMagnitude > 1f) v = v.normalized;
		s_bHost = v.sqrMagnitude > 0f;
		s_v2Host = v;
	}

	void OnPress(bool isPressed)
	{
		m_bPressed = isPressed;
		if (isPressed) ++tapCount;
		else { tapCount = 0; position = Vector2.zero; m_fReleaseTime = Time.time; }
	}

	void Update()
	{
		if (s_bHost) { position = s_v2Host; if (tapCount == 0) tapCount = 1; m_fReleaseTime = Time.time; }
		else if (!m_bPressed && tapCount > 0) { tapCount = 0; position = Vector2.zero; m_fReleaseTime = Time.time; }

		bool bHeld = s_bHost || m_bPressed;
		float fAlpha = (bHeld || Time.time < m_fReleaseTime + fadeOutDelay) ? 1f : fadeOutAlpha;
		if (fAlpha == m_fAlpha) return;
		m_fAlpha = fAlpha;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = fAlpha;
	}
}
