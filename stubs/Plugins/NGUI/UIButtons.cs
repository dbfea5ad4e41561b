// Stand-in for the NGUI plug-in: UIButtonColor, UIButton, UIButtonMessage, UIToggle, UIEventListener and UIEventTrigger. They answer the OnClick/OnPress... messages that UICamera sends. Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps a button's state (normal, hover, pressed, disabled) and its state colours.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public Color defaultColor = Color.white;
	public float duration = 0.2f;

	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] protected bool mInitDone;

	public State state { get { return mState; } set { SetState(value, false); } }

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	public virtual void SetState(State state, bool instant)
	{
		SetState(state, instant, false);
	}

	/// <summary>Sets the state; there is no drag tracking, so the last flag changes nothing.</summary>
	public void SetState(State state, bool instant, bool ignoreDragging)
	{
		if (!mInitDone) OnInit();
		mState = state;
	}
}

/// <summary>A clickable button: OnClick runs the onClick list with UIButton.current set.</summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[SerializeField] private bool mIsEnabled = true;

	/// <summary>As in NGUI, a button with a collider is enabled while its collider is (UICamera's touch reaches only
	/// an enabled collider): setting it switches the collider, a BoxCollider on a button of a prefab.</summary>
	public bool isEnabled
	{
		get {
			Collider[] colliders = GetComponents<Collider>();
			return enabled && (colliders.Length > 0 ? colliders[0].enabled : mIsEnabled);
		}
		set {
			mIsEnabled = value;
			Collider[] colliders = GetComponents<Collider>();
			Collider col = colliders.Length > 0 ? colliders[0] : GetComponent<BoxCollider>();   // blank content: the prefab's
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		} finally {
			current = prev;
		}
	}
}

/// <summary>Sends a message to a target object when the button is clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	protected void OnClick()
	{
		if (trigger == Trigger.OnClick) Send();
	}

	protected void OnPress(bool isPressed)
	{
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	protected void OnDoubleClick()
	{
		if (trigger == Trigger.OnDoubleClick) Send();
	}

	private void Send()
	{
		if (string.IsNullOrEmpty(functionName) || !enabled) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A checkbox or radio button. Toggles of the same non-zero group exclude each other: setting
/// one on sets the others off. onChange runs with UIToggle.current set.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private bool mIsActive;

	public bool value { get { return mIsActive; } set { Set(value, true); } }

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	protected void OnClick()
	{
		if (!enabled) return;
		if (mIsActive && group != 0 && !optionCanBeNone) return;
		value = !mIsActive;
	}

	public void Set(bool state, bool notify = true)
	{
		if (mIsActive == state) return;
		if (state && group != 0) {
			foreach (var other in list.ToArray()) {
				if (other != this && other != null && other.group == group && other.mIsActive) other.Set(false, notify);
			}
		}
		mIsActive = state;
		if (!notify) return;
		UIToggle prev = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = prev;
		}
	}
}

/// <summary>Forwards the UICamera messages of its object to plain delegates.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	protected void OnClick() { if (onClick != null) onClick(gameObject); }
	protected void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	/// <summary>The listener of the object, added when there is none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>Runs callback lists on the UICamera messages of its object, with UIEventTrigger.current set.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	protected void OnClick() { Run(onClick); }
	protected void OnDragStart() { Run(onDragStart); }
	protected void OnDragEnd() { Run(onDragEnd); }

	private void Run(List<EventDelegate> list)
	{
		UIEventTrigger prev = current;
		current = this;
		try {
			EventDelegate.Execute(list);
		} finally {
			current = prev;
		}
	}
}
