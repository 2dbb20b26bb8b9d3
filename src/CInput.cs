/*
 * Tracks touch-screen fingers each frame and ties each one to a fixed slot. A slot is either an
 * on-screen game button or the free screen area, so gameplay code can ask for drags, taps and hold
 * state by button kind. Update first copies the UI buttons' pressed states into the button slots,
 * but only in the gameplay scene. It then walks Unity's touches: a new finger binds to the first
 * button whose press started this frame, or else to the screen slot, and later phases find that
 * slot again by finger id. After the touches are handled, each button's state is saved as the
 * previous state, which the next frame's press-start test compares against. The Get/Set pairs read
 * or write one slot field, found by finger id or by kind, and return a default when no slot
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class CInput
{
	/// <summary>
	/// Slot kinds. The constructor creates one slot for each value from move (0) to screen (9),
	/// using the value as the kind; max (10) only marks the count and gets no slot.
	/// </summary>
	public enum e_Touch
	{
		move,
		attack,
		roll,
		skill,
		skill2,
		skill3,
		autoFire0,
		buttonChat,
		buttonOption,
		screen,
		max
	}

	/// <summary>
	/// Control mode read by DeltaPosition and IsCanScreen. In deerHunter, deerHunter_Press and
	/// warmingUp only the screen slot drags; every other value also counts drags that began on the
	/// attack button.
	/// </summary>
	public enum e_JoypadType
	{
		none,
		normal,
		targetCenter,
		targetFreeze,
		screenDragPossible,
		fast,
		deerHunter,
		deerHunter_Press,
		movingShot,
		warmingUp,
		F
	}

	public enum e_MoveControl
	{
		normal,
		drag
	}

	public enum e_AutoFire
	{
		none,
		autoFire
	}

	/// <summary>
	/// State of one slot across the life of one finger. Slots are reused, and a slot is free again
	/// once iFingerID returns to -1.
	/// </summary>
	public class cTouch
	{
		public CInput.e_Touch eTouch;

		/// <summary>
		/// Unity finger id bound to this slot, or -1 when no finger holds it; every lookup by
		/// finger id depends on this.
		/// </summary>
		public int iFingerID = -1;

		/// <summary>
		/// Set when a finger binds to the slot at touch start and cleared on release.
		/// </summary>
		public bool bMovingStart;

		/// <summary>
		/// True once the finger has gone more than 10 pixels from its start position; a release
		/// while this is still false counts as a click.
		/// </summary>
		public bool bMoving;

		public Vector2 v2StartPosition;

		public Vector2 v2MovePosition;

		public Vector2 v2PrevMovePosition;

		/// <summary>
		/// Movement since the previous Moved phase. It is zeroed on bind, on a Stationary phase and
		/// on release, so a finger held still reports no delta.
		/// </summary>
		public Vector2 v2DeltaPosition;

		/// <summary>
		/// Time.time when the finger bound; reset to 0 on release.
		/// </summary>
		public float fStartTime;

		/// <summary>
		/// Time.time of the slot's last release; kept until the next release.
		/// </summary>
		public float fEndTime;

		/// <summary>
		/// Last update pass's button state. A false here with a true bInput marks a press that
		/// started this frame.
		/// </summary>
		public bool bPrevInput;

		public bool bInput;

		/// <summary>
		/// True only in the update pass in which a tap ends; cleared at the start of each pass.
		/// </summary>
		public bool bClick;
	}

	/// <summary>
	/// Consumed by tutorialTouch: reading that property while this is true returns true and resets
	/// it.
	/// </summary>
	public bool bNextTalk;

	/// <summary>
	/// Reset at the start of each update pass and set when any finger begins in it; read by Touch
	/// and eventTouch.
	/// </summary>
	private bool m_bTouch;

	/// <summary>
	/// Fixed set of slots, one per e_Touch kind below max, filled by the constructor and never
	/// resized in this class.
	/// </summary>
	private List<CInput.cTouch> m_lstTouch = new List<CInput.cTouch>();

	/// <summary>
	/// Scratch reference that every accessor overwrites with the slot it just looked up, so it
	/// points at the slot of the latest accessor call.
	/// </summary>
	private CInput.cTouch m_pTouch;

	/// <summary>
	/// Only held and returned by eJoypadTypePrev; no logic in this class depends on it.
	/// </summary>
	private CInput.e_JoypadType m_eJoypadTypePrev;

	private CInput.e_JoypadType m_eJoypadType = CInput.e_JoypadType.normal;

	private CInput.e_MoveControl m_eMoveControl = CInput.e_MoveControl.drag;

	private CInput.e_AutoFire m_eAutoFire;

	/// <summary>
	/// Builds ten slots with kinds 0 to 9 in enum order, so list index and kind match; all start
	/// unbound.
	/// </summary>
	public CInput()
	{
		List<CInput.cTouch> lstTouch = this.m_lstTouch;
		lock (lstTouch)
		{
			for (int i = 0; i < 10; i++)
			{
				CInput.cTouch cTouch = new CInput.cTouch();
				cTouch.eTouch = (CInput.e_Touch)i;
				cTouch.iFingerID = -1;
				this.m_lstTouch.Add(cTouch);
			}
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// CInput is not a MonoBehaviour, so this runs only when its owner calls it. Touch phases and
	/// the click and press-start flags are per frame, so it is meant to run once each frame.
	/// </summary>
	public void Update()
	{
		this.UpdateTouchInput();
	}

	private void UpdateTouchInput()
	{
		// Clear the per-pass touch flag before new touches can set it.
		this.m_bTouch = false;
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		// Button states are refreshed only in the gameplay scene with a live UI; elsewhere the
		// slots keep whatever bInput they last had.
		if (cSoundControl != null && cSoundControl.pUI != null && cSoundControl.pUI.strThisScene == CDefine.strSceneGamePlay)
		{
			this.SetTouchInput(CInput.e_Touch.move, cSoundControl.pUI.GetUIButtonPressed("Joystick_move"));
			this.SetTouchInput(CInput.e_Touch.attack, cSoundControl.pUI.GetUIButtonPressed("Joystick_attack0"));
			this.SetTouchInput(CInput.e_Touch.roll, cSoundControl.pUI.GetUIButtonPressed("btt_attack1_set"));
			this.SetTouchInput(CInput.e_Touch.skill, cSoundControl.pUI.GetUIButtonPressed("btt_skill_set0"));
			this.SetTouchInput(CInput.e_Touch.skill2, cSoundControl.pUI.GetUIButtonPressed("btt_skill_set1"));
			this.SetTouchInput(CInput.e_Touch.skill3, cSoundControl.pUI.GetUIButtonPressed("btt_skill_set2"));
			this.SetTouchInput(CInput.e_Touch.autoFire0, cSoundControl.pUI.GetUIButtonPressed("btt_auto"));
			this.SetTouchInput(CInput.e_Touch.buttonChat, cSoundControl.pUI.GetUIButtonPressed("Btt_chat"));
			this.SetTouchInput(CInput.e_Touch.buttonOption, cSoundControl.pUI.GetUIButtonPressed("Btt_option"));
		}
		List<CInput.cTouch> lstTouch = this.m_lstTouch;
		lock (lstTouch)
		{
			// Clicks last one pass, so they are cleared before Ended phases can set new ones.
			for (int i = 0; i < this.m_lstTouch.Count; i++)
			{
				this.m_lstTouch[i].bClick = false;
			}
		}
		for (int j = 0; j < Input.touchCount; j++)
		{
			Touch touch = Input.GetTouch(j);
			switch (touch.phase)
			{
			case TouchPhase.Began:
			{
				this.m_bTouch = true;
				bool flag = true;
				// Checks the nine button slots (move to buttonOption, skipping screen) in enum
				// order and binds the finger to the first whose press started this frame. For
				// example, if move was already held and attack just went down, the new finger
				// binds to attack.
				for (int k = 0; k < 9; k++)
				{
					if (!this.GetTouchPrevInput((CInput.e_Touch)k) && this.GetTouchInput((CInput.e_Touch)k))
					{
						this.SetTouchMovingStart((CInput.e_Touch)k, true);
						this.SetTouchFingerID((CInput.e_Touch)k, touch.fingerId);
						this.SetTouchPrevMovePosition((CInput.e_Touch)k, touch.position);
						this.SetTouchMovePosition((CInput.e_Touch)k, touch.position);
						this.SetTouchStartPosition((CInput.e_Touch)k, touch.position);
						this.SetTouchDeltaPosition((CInput.e_Touch)k, Vector2.zero);
						this.SetTouchStartTime((CInput.e_Touch)k, Time.time);
						flag = false;
						break;
					}
				}
				// No button press started this frame, so the finger becomes a screen drag.
				if (flag)
				{
					this.SetTouchMovingStart(CInput.e_Touch.screen, true);
					this.SetTouchFingerID(CInput.e_Touch.screen, touch.fingerId);
					this.SetTouchPrevMovePosition(CInput.e_Touch.screen, touch.position);
					this.SetTouchMovePosition(CInput.e_Touch.screen, touch.position);
					this.SetTouchStartPosition(CInput.e_Touch.screen, touch.position);
					this.SetTouchDeltaPosition(CInput.e_Touch.screen, Vector2.zero);
					this.SetTouchStartTime(CInput.e_Touch.screen, Time.time);
				}
				break;
			}
			case TouchPhase.Moved:
				// Order matters: the old current position becomes the previous one before the new
				// one is stored, and the delta is taken from the two stored values. Moving from
				// (100,100) to (104,97) gives a delta of (4,-3). A finger id with no bound slot
				// changes nothing, because every setter skips a null slot.
				this.SetTouchPrevMovePosition(touch.fingerId, this.GetTouchMovePosition(touch.fingerId));
				this.SetTouchMovePosition(touch.fingerId, touch.position);
				this.SetTouchDeltaPosition(touch.fingerId, this.GetTouchMovePosition(touch.fingerId) - this.GetTouchPrevMovePosition(touch.fingerId));
				// Only strictly more than 10 pixels from the start counts as a drag. A finger at
				// (106,108) that started at (100,100) is exactly 10 away and still counts as a
				// tap. Once set, the flag stays on until release, even if the finger comes back.
				if (10f < Vector2.Distance(this.GetTouchStartPosition(touch.fingerId), this.GetTouchMovePosition(touch.fingerId)))
				{
					this.SetTouchMoving(touch.fingerId, true);
				}
				break;
			case TouchPhase.Stationary:
				this.SetTouchDeltaPosition(touch.fingerId, Vector2.zero);
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				// The click is decided before the flags are cleared, and the finger id is cleared
				// last, because each setter here finds the slot by this finger id.
				if (!this.GetTouchMoving(touch.fingerId))
				{
					this.SetTouchClick(touch.fingerId, true);
				}
				this.SetTouchMovingStart(touch.fingerId, false);
				this.SetTouchMoving(touch.fingerId, false);
				this.SetTouchStartTime(touch.fingerId, 0f);
				this.SetTouchEndTime(touch.fingerId, Time.time);
				this.SetTouchDeltaPosition(touch.fingerId, Vector2.zero);
				this.SetTouchFingerID(touch.fingerId, -1);
				break;
			}
		}
		// Saved after the touch loop, so the Began test above compared this frame's press against
		// last frame's.
		if (cSoundControl != null && cSoundControl.pUI != null && cSoundControl.pUI.strThisScene == CDefine.strSceneGamePlay)
		{
			this.SetTouchPrevInput(CInput.e_Touch.move, this.GetTouchInput(CInput.e_Touch.move));
			this.SetTouchPrevInput(CInput.e_Touch.attack, this.GetTouchInput(CInput.e_Touch.attack));
			this.SetTouchPrevInput(CInput.e_Touch.roll, this.GetTouchInput(CInput.e_Touch.roll));
			this.SetTouchPrevInput(CInput.e_Touch.skill, this.GetTouchInput(CInput.e_Touch.skill));
			this.SetTouchPrevInput(CInput.e_Touch.skill2, this.GetTouchInput(CInput.e_Touch.skill2));
			this.SetTouchPrevInput(CInput.e_Touch.skill3, this.GetTouchInput(CInput.e_Touch.skill3));
			this.SetTouchPrevInput(CInput.e_Touch.autoFire0, this.GetTouchInput(CInput.e_Touch.autoFire0));
			this.SetTouchPrevInput(CInput.e_Touch.buttonChat, this.GetTouchInput(CInput.e_Touch.buttonChat));
			this.SetTouchPrevInput(CInput.e_Touch.buttonOption, this.GetTouchInput(CInput.e_Touch.buttonOption));
		}
	}

	/// <summary>
	/// Reads the mode from the CInput singleton. In the three listed modes only the screen slot's
	/// delta counts; otherwise the screen and attack deltas are added, so (3,0) and (0,2) give
	/// (3,2).
	/// </summary>
	public Vector2 DeltaPosition()
	{
		switch (CSingleton<CInput>.Instance.eJoypadType)
		{
		case CInput.e_JoypadType.deerHunter:
		case CInput.e_JoypadType.deerHunter_Press:
		case CInput.e_JoypadType.warmingUp:
			return this.GetTouchDeltaPosition(CInput.e_Touch.screen);
		}
		return this.GetTouchDeltaPosition(CInput.e_Touch.screen) + this.GetTouchDeltaPosition(CInput.e_Touch.attack);
	}

	/// <summary>
	/// Position where the current or last screen-slot finger went down.
	/// </summary>
	public Vector2 GetStartPosition()
	{
		return this.GetTouchStartPosition(CInput.e_Touch.screen);
	}

	public float GetLastTouchTime()
	{
		return this.GetTouchEndTime(CInput.e_Touch.screen);
	}

	/// <summary>
	/// True while a screen drag has passed the 10-pixel threshold; outside the three listed modes
	/// an attack-button drag also counts. Uses this instance's own mode.
	/// </summary>
	public bool IsCanScreen()
	{
		switch (this.m_eJoypadType)
		{
		case CInput.e_JoypadType.deerHunter:
		case CInput.e_JoypadType.deerHunter_Press:
		case CInput.e_JoypadType.warmingUp:
			return this.GetTouchMoving(CInput.e_Touch.screen);
		}
		return this.GetTouchMoving(CInput.e_Touch.screen) || this.GetTouchMoving(CInput.e_Touch.attack);
	}

	/// <summary>
	/// True in the frame A, S or joystick button 0 goes down, or when a finger began in the last
	/// update pass; assigning it overwrites that touch flag.
	/// </summary>
	public bool eventTouch
	{
		get
		{
			return Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || this.m_bTouch || Input.GetKeyDown("joystick button 0");
		}
		set
		{
			this.m_bTouch = value;
		}
	}

	/// <summary>
	/// With bNextTalk set, reading this returns true and clears bNextTalk, so one request is
	/// reported once; a finger touch does not count here. Its setter writes the touch flag used by
	/// Touch, not bNextTalk.
	/// </summary>
	public bool tutorialTouch
	{
		get
		{
			if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || this.bNextTalk || Input.GetKeyDown("joystick button 0"))
			{
				this.bNextTalk = false;
				return true;
			}
			return false;
		}
		set
		{
			this.m_bTouch = value;
		}
	}

	/// <summary>
	/// Same test as eventTouch, sharing the same flag.
	/// </summary>
	public bool Touch
	{
		get
		{
			return Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || this.m_bTouch || Input.GetKeyDown("joystick button 0");
		}
		set
		{
			this.m_bTouch = value;
		}
	}

	/// <summary>
	/// Linear search that returns the first slot bound to this finger id, or null. Passing -1
	/// matches the first unbound slot.
	/// </summary>
	public CInput.cTouch GetTouch(int iFingerID)
	{
		List<CInput.cTouch> lstTouch = this.m_lstTouch;
		lock (lstTouch)
		{
			for (int i = 0; i < this.m_lstTouch.Count; i++)
			{
				if (this.m_lstTouch[i].iFingerID == iFingerID)
				{
					return this.m_lstTouch[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the slot of a kind. With the constructor's list it is found for move through screen,
	/// and null is returned for max or any other value.
	/// </summary>
	public CInput.cTouch GetTouch(CInput.e_Touch eTouch)
	{
		List<CInput.cTouch> lstTouch = this.m_lstTouch;
		lock (lstTouch)
		{
			for (int i = 0; i < this.m_lstTouch.Count; i++)
			{
				if (this.m_lstTouch[i].eTouch == eTouch)
				{
					return this.m_lstTouch[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Every field accessor below follows this pattern: setters and getters by finger id and by
	/// kind look up the slot, then change or read one field under a lock on that slot. When no slot
	/// matches, a setter does nothing and a getter returns a default.
	/// </summary>
	public void SetTouchFingerID(int iFinger, int iFingerID)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.iFingerID = iFingerID;
			}
		}
	}

	public void SetTouchFingerID(CInput.e_Touch eTouch, int iFingerID)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.iFingerID = iFingerID;
			}
		}
	}

	/// <summary>
	/// Returns -1 both for a slot with no finger and when no slot is found.
	/// </summary>
	public int GetTouchFingerID(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.iFingerID;
			}
		}
		return -1;
	}

	public int GetTouchFingerID(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.iFingerID;
			}
		}
		return -1;
	}

	public void SetTouchMovingStart(int iFinger, bool bMovingStart)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bMovingStart = bMovingStart;
			}
		}
	}

	public void SetTouchMovingStart(CInput.e_Touch eTouch, bool bMovingStart)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bMovingStart = bMovingStart;
			}
		}
	}

	/// <summary>
	/// True between the bind at touch start and the release.
	/// </summary>
	public bool GetTouchMovingStart(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bMovingStart;
			}
		}
		return false;
	}

	public bool GetTouchMovingStart(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bMovingStart;
			}
		}
		return false;
	}

	public void SetTouchMoving(int iFinger, bool bMoving)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bMoving = bMoving;
			}
		}
	}

	public void SetTouchMoving(CInput.e_Touch eTouch, bool bMoving)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bMoving = bMoving;
			}
		}
	}

	public bool GetTouchMoving(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bMoving;
			}
		}
		return false;
	}

	public bool GetTouchMoving(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bMoving;
			}
		}
		return false;
	}

	public void SetTouchStartPosition(int iFinger, Vector2 v2StartPosition)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2StartPosition = v2StartPosition;
			}
		}
	}

	public void SetTouchStartPosition(CInput.e_Touch eTouch, Vector2 v2StartPosition)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2StartPosition = v2StartPosition;
			}
		}
	}

	/// <summary>
	/// Start position stays set after release until the slot's next bind.
	/// </summary>
	public Vector2 GetTouchStartPosition(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2StartPosition;
			}
		}
		return Vector2.zero;
	}

	public Vector2 GetTouchStartPosition(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2StartPosition;
			}
		}
		return Vector2.zero;
	}

	public void SetTouchMovePosition(int iFinger, Vector2 v2MovePosition)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2MovePosition = v2MovePosition;
			}
		}
	}

	public void SetTouchMovePosition(CInput.e_Touch eTouch, Vector2 v2MovePosition)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2MovePosition = v2MovePosition;
			}
		}
	}

	public Vector2 GetTouchMovePosition(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2MovePosition;
			}
		}
		return Vector2.zero;
	}

	public Vector2 GetTouchMovePosition(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2MovePosition;
			}
		}
		return Vector2.zero;
	}

	public void SetTouchPrevMovePosition(int iFinger, Vector2 v2PrevMovePosition)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2PrevMovePosition = v2PrevMovePosition;
			}
		}
	}

	public void SetTouchPrevMovePosition(CInput.e_Touch eTouch, Vector2 v2PrevMovePosition)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2PrevMovePosition = v2PrevMovePosition;
			}
		}
	}

	public Vector2 GetTouchPrevMovePosition(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2PrevMovePosition;
			}
		}
		return Vector2.zero;
	}

	public Vector2 GetTouchPrevMovePosition(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2PrevMovePosition;
			}
		}
		return Vector2.zero;
	}

	public void SetTouchDeltaPosition(int iFinger, Vector2 v2DeltaPosition)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2DeltaPosition = v2DeltaPosition;
			}
		}
	}

	public void SetTouchDeltaPosition(CInput.e_Touch eTouch, Vector2 v2DeltaPosition)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.v2DeltaPosition = v2DeltaPosition;
			}
		}
	}

	/// <summary>
	/// Delta of the slot's last Moved phase, or zero after a Stationary phase or release.
	/// </summary>
	public Vector2 GetTouchDeltaPosition(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2DeltaPosition;
			}
		}
		return Vector2.zero;
	}

	public Vector2 GetTouchDeltaPosition(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.v2DeltaPosition;
			}
		}
		return Vector2.zero;
	}

	public void SetTouchStartTime(int iFinger, float fStartTime)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.fStartTime = fStartTime;
			}
		}
	}

	public void SetTouchStartTime(CInput.e_Touch eTouch, float fStartTime)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.fStartTime = fStartTime;
			}
		}
	}

	/// <summary>
	/// Time.time of the bind while the slot is held, 0 after its release.
	/// </summary>
	public float GetTouchStartTime(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.fStartTime;
			}
		}
		return 0f;
	}

	public float GetTouchStartTime(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.fStartTime;
			}
		}
		return 0f;
	}

	public void SetTouchEndTime(int iFinger, float fEndTime)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.fEndTime = fEndTime;
			}
		}
	}

	public void SetTouchEndTime(CInput.e_Touch eTouch, float fEndTime)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.fEndTime = fEndTime;
			}
		}
	}

	public float GetTouchEndTime(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.fEndTime;
			}
		}
		return 0f;
	}

	public float GetTouchEndTime(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.fEndTime;
			}
		}
		return 0f;
	}

	public void SetTouchPrevInput(int iFinger, bool bPrevInput)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bPrevInput = bPrevInput;
			}
		}
	}

	public void SetTouchPrevInput(CInput.e_Touch eTouch, bool bPrevInput)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bPrevInput = bPrevInput;
			}
		}
	}

	/// <summary>
	/// Button state saved at the end of the last gameplay-scene update pass.
	/// </summary>
	public bool GetTouchPrevInput(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bPrevInput;
			}
		}
		return false;
	}

	public bool GetTouchPrevInput(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bPrevInput;
			}
		}
		return false;
	}

	public void SetTouchInput(int iFingerh, bool bInput)
	{
		this.m_pTouch = this.GetTouch(iFingerh);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bInput = bInput;
			}
		}
	}

	public void SetTouchInput(CInput.e_Touch eTouch, bool bInput)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bInput = bInput;
			}
		}
	}

	/// <summary>
	/// UI pressed state for button slots; UpdateTouchInput never sets the screen slot's bInput.
	/// </summary>
	public bool GetTouchInput(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bInput;
			}
		}
		return false;
	}

	public bool GetTouchInput(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bInput;
			}
		}
		return false;
	}

	public void SetTouchClick(int iFinger, bool bClick)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bClick = bClick;
			}
		}
	}

	public void SetTouchClick(CInput.e_Touch eTouch, bool bClick)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				this.m_pTouch.bClick = bClick;
			}
		}
	}

	/// <summary>
	/// True only in the pass in which the slot's finger ended without going past 10 pixels. The
	/// finger id is already -1 by then, so a click has to be read by kind.
	/// </summary>
	public bool GetTouchClick(int iFinger)
	{
		this.m_pTouch = this.GetTouch(iFinger);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bClick;
			}
		}
		return false;
	}

	public bool GetTouchClick(CInput.e_Touch eTouch)
	{
		this.m_pTouch = this.GetTouch(eTouch);
		if (this.m_pTouch != null)
		{
			lock (this.m_pTouch)
			{
				return this.m_pTouch.bClick;
			}
		}
		return false;
	}

	/// <summary>
	/// Chooses which slots feed drag input in DeltaPosition and IsCanScreen; defaults to normal.
	/// </summary>
	public CInput.e_JoypadType eJoypadType
	{
		get
		{
			return this.m_eJoypadType;
		}
		set
		{
			this.m_eJoypadType = value;
		}
	}

	public CInput.e_JoypadType eJoypadTypePrev
	{
		get
		{
			return this.m_eJoypadTypePrev;
		}
		set
		{
			this.m_eJoypadTypePrev = value;
		}
	}

	/// <summary>
	/// Defaults to drag; only stored and returned here.
	/// </summary>
	public CInput.e_MoveControl eMoveControl
	{
		get
		{
			return this.m_eMoveControl;
		}
		set
		{
			this.m_eMoveControl = value;
		}
	}

	/// <summary>
	/// Defaults to none; only stored and returned here.
	/// </summary>
	public CInput.e_AutoFire eAutoFire
	{
		get
		{
			return this.m_eAutoFire;
		}
		set
		{
			this.m_eAutoFire = value;
		}
	}
}
