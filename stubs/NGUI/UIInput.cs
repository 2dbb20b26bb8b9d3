// Replaces NGUI (the NGUI widget kit): UIInput, a text field shown by a label, with change and submit lists.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;

	string mValue = "";
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = v;
			UIInput before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	// The selected input takes the characters typed this frame.
	void Update()
	{
		if (UICamera.selectedObject == gameObject && Input.inputString.Length > 0) value += Input.inputString;
	}

	/// Sends the entered text to the submit list, as pressing Enter does.
	public void Submit()
	{
		UIInput before = current;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = before;
	}
}
