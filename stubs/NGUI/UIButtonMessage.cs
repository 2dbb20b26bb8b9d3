// Replaces NGUI (the NGUI widget kit): UIButtonMessage, sends a message (functionName, with this GameObject as
// argument) to a target when its trigger event arrives.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;
	/// For views, which cannot point at an object: with no target, the target is the object holding the
	/// (first found) live script of this type name, e.g. the scene's root script.
	public string targetScript;

	// Events reach a button only while NGUI's input can hit it.
	bool canReceive
	{
		get
		{
			if (!enabled) return false;
			UIButton btn = GetComponent<UIButton>();
			return btn == null || btn.isEnabled;
		}
	}

	void OnHover(bool isOver)
	{
		if (canReceive && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (canReceive && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (canReceive && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (canReceive && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target;
		if (go == null && !string.IsNullOrEmpty(targetScript))
		{
			System.Type t = EngineHost.FindType(targetScript);
			Component c = t != null ? Object.FindObjectOfType(t) as Component : null;
			if (c != null) go = c.gameObject;
		}
		if (go == null) go = target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
