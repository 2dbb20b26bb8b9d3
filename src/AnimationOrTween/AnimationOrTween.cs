namespace AnimationOrTween
{
	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are negatives of each other, so negating a direction flips it.
		/// Toggle is 0 and is the default.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum DisableCondition
	{
		/// <summary>
		/// The values mirror Direction: -1 disables after Reverse and 1 after Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do when the 'forward' direction is set while the animation is disabled:
	/// DoNothing = do nothing (default).
	/// EnableThenPlay = enable, then play the animation.
	/// IgnoreDisabledState = enable the animation, play, and then revert back to disabled on finish.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	/// <summary>
	/// What triggers the animation
	/// OnClick : Tiggered on click
	/// OnHover : Tiggered on Hover state
	/// OnPress : Tiggered on Press state
	/// OnHoverTrue : Tiggered on true Hover state
	/// OnHoverFalse : Tiggered on false Hover state
	/// OnPressTrue : Tiggered on true Press state
	/// OnPressFalse : Tiggered on false Press state
	/// OnActivate : Tiggered on activation or deactivation
	/// OnActivateTrue : Tiggered on activation
	/// OnActivateFalse : Tiggered on deactivation
	/// OnDoubleClick : Tiggered on double click
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Unity stores enum fields as integers, so new triggers go at the end. Inserting one
		/// earlier remaps saved values.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
