// Replaces NGUI (the NGUI widget kit): UICamera, the event system's state (current touch, hovered and selected
// objects) and Notify. Touches are fed by the host, which sets this state before sending the events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime = 0f;
		public float clickTime = 0f;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static RaycastHit lastHit;
	public static GameObject selectedObject;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake()
	{
		if (current == null) current = this;
		if (currentCamera == null) currentCamera = cachedCamera;
	}

	void OnDestroy()
	{
		if (current == this) current = null;
		if (currentCamera != null && currentCamera == cachedCamera) currentCamera = null;
	}

	/// Sends an event to the object (when it is active), as NGUI does for touches.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
