// Replaces the NGUI joystick add-on (UIJoystick): a touch stick giving a -1..1 position and a tap count while held;
// its widgets fade to fadeOutAlpha fadeOutDelay seconds after release. Headless, the host holds it through the
// Horizontal / Vertical input axes.
using UnityEngine;

public class UIJoystick : MonoBehaviour
{
	public bool centerOnPress = false;
	public float fadeOutAlpha = 1f;
	public float fadeOutDelay = 0f;

	public Vector2 position;
	public int tapCount;

	bool m_bPressed;
	float m_fReleaseTime;
	float m_fAlpha = 1f;

	void OnPress(bool isPressed)
	{
		m_bPressed = isPressed;
		if (isPressed) ++tapCount;
		else { tapCount = 0; position = Vector2.zero; m_fReleaseTime = Time.time; }
	}

	void Update()
	{
		// The axes hold the stick at (x, y) within the unit circle; (0, 0) lets go.
		Vector2 v2Axis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		if (v2Axis.sqrMagnitude > 1f) v2Axis = v2Axis.normalized;
		bool bAxis = v2Axis.sqrMagnitude > 0f;
		if (bAxis) { position = v2Axis; if (tapCount == 0) tapCount = 1; m_fReleaseTime = Time.time; }
		else if (!m_bPressed && tapCount > 0) { tapCount = 0; position = Vector2.zero; m_fReleaseTime = Time.time; }

		bool bHeld = bAxis || m_bPressed;
		float fAlpha = (bHeld || Time.time < m_fReleaseTime + fadeOutDelay) ? 1f : fadeOutAlpha;
		if (fAlpha == m_fAlpha) return;
		m_fAlpha = fAlpha;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = fAlpha;
	}
}
