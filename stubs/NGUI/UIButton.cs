// Replaces NGUI (the NGUI widget kit): UIButton, a button with state colours/sprites, onClick delegates and the
// game's pressed flag and press time.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// Whether the button is held down now, and when it was last pressed (Time.time).
	public bool bPressed;
	public float fPressedTime;

	bool mEnabledFlag = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// Off when the component is off or its collider (if it has one) is off, as NGUI's input then misses it.
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabledFlag;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			mEnabledFlag = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		UISprite sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
		if (sp != null && string.IsNullOrEmpty(normalSprite)) normalSprite = sp.spriteName;
	}

	protected override void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		bPressed = isPressed;
		if (isPressed) fPressedTime = Time.time;
		base.OnPress(isPressed);
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}

	public override void SetState(State state, bool immediate)
	{
		base.SetState(state, immediate);
		UISprite sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
		if (sp == null) return;
		string name = normalSprite;
		if (state == State.Hover && !string.IsNullOrEmpty(hoverSprite)) name = hoverSprite;
		else if (state == State.Pressed && !string.IsNullOrEmpty(pressedSprite)) name = pressedSprite;
		else if (state == State.Disabled && !string.IsNullOrEmpty(disabledSprite)) name = disabledSprite;
		if (!string.IsNullOrEmpty(name)) sp.spriteName = name;
	}
}
