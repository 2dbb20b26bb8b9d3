using UnityEngine;

public class CLockPosition : MonoBehaviour
{
	private bool m_bStop = false;
	private Vector3 m_v3Position;
	// Use this for initialization
	private void Start ()
	{

	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (m_bStop)
			return;

		// Vector3.zero doubles as "not yet recorded", so an object placed at the local origin is
		// re-captured each frame rather than pinned.
		if (m_v3Position == Vector3.zero) {
			m_v3Position = transform.localPosition;
		}
		transform.localPosition = m_v3Position;
	}

	public void Stop() { m_bStop = true; }
	public void Resume() { m_bStop = false; }
	/// <summary>
	/// Clearing to zero makes the next unstopped Update capture the current local position afresh.
	/// </summary>
	public void Reset() { m_v3Position = Vector3.zero; }
}
