// Stand-in for the NGUI plug-in: UITweener and the tweens the project uses (TweenAlpha, TweenScale, TweenPosition, TweenRotation, TweenFill), and TypewriterEffect. They run for real on the engine's frames. Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates a value from `from` to `to` over `duration` seconds, after `delay`, on each frame's
/// Update. A Once tween disables itself at the end and then runs onFinished (with
/// UITweener.current set) and the eventReceiver's callWhenFinished method; Loop starts over;
/// PingPong turns back at each end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	private bool mStarted;
	private float mDelayLeft;
	private float mFactor;
	private float mDirection = 1f;

	private float amountPerDelta { get { return mDirection * (duration > 0f ? 1f / duration : 1000f); } }

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (!mStarted) {
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f) {
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}
		mFactor += amountPerDelta * delta;

		if (style == Style.Loop) {
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			} else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		} else {
			Sample(mFactor, false);
		}
	}

	private void Finish()
	{
		UITweener prev = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) {
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		} finally {
			current = prev;
		}
	}

	/// <summary>Shows the value at this point of the tween (0 to 1) through the animation curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null && animationCurve.length > 0) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction; the delay will be waited again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween of type T on the object (added when missing), set to play forward from its start.</summary>
	public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.delay = delay;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween begun with no duration lands on its end value at once and stops.</summary>
	protected void EndIfInstant()
	{
		if (duration <= 0f) {
			Sample(1f, true);
			enabled = false;
		}
	}
}

/// <summary>Tweens the alpha of the object's widget or panel (or else the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private UIRect Target
	{
		get {
			var rect = GetComponent<UIRect>();
			return rect != null ? rect : GetComponentInChildren<UIRect>();
		}
	}

	public float value
	{
		get { var r = Target; return r != null ? r.alpha : 1f; }
		set { var r = Target; if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.value;
		comp.to = alpha;
		comp.EndIfInstant();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.EndIfInstant();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		comp.EndIfInstant();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the object's local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
	}

	public override void SetStartToCurrentValue() { from = value.eulerAngles; }
	public override void SetEndToCurrentValue() { to = value.eulerAngles; }
}

/// <summary>Tweens the fill amount of the object's sprite or texture.</summary>
public class TweenFill : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { var s = GetComponent<UIBasicSprite>(); return s != null ? s.fillAmount : 1f; }
		set { var s = GetComponent<UIBasicSprite>(); if (s != null) s.fillAmount = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenFill Begin(GameObject go, float duration, float fill)
	{
		TweenFill comp = Begin<TweenFill>(go, duration);
		comp.from = comp.value;
		comp.to = fill;
		comp.EndIfInstant();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>
/// Types the text of the UILabel on its object: the label shows a growing prefix of the full
/// text, charsPerSecond letters a second, then onFinished runs. Finish shows it all at once. Text
/// that someone else writes into the label starts the typing again.
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private string mFullText = string.Empty;
	private string mLastWritten;
	private float mShown;
	private bool mActive;
	private bool mReset = true;

	public bool isActive { get { return mActive; } }

	/// <summary>Starts again from the label's current text.</summary>
	public void ResetToBeginning()
	{
		mReset = true;
		mActive = true;
	}

	/// <summary>Shows the whole text now and runs onFinished.</summary>
	public void Finish()
	{
		if (!mActive) return;
		mActive = false;
		var label = GetComponent<UILabel>();
		if (label != null && !mReset && label.text == mLastWritten) label.text = mFullText;
		TypewriterEffect prev = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
		} finally {
			current = prev;
		}
	}

	protected void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	protected void Update()
	{
		if (!mActive) return;
		var label = GetComponent<UILabel>();
		if (label == null) {
			Finish();
			return;
		}
		if (mReset || label.text != mLastWritten) {
			mReset = false;
			mFullText = label.text;
			mShown = 0f;
		}
		mShown += Mathf.Max(1, charsPerSecond) * Time.deltaTime;
		int count = Mathf.Min(mFullText.Length, Mathf.FloorToInt(mShown));
		mLastWritten = mFullText.Substring(0, count);
		label.text = mLastWritten;
		if (count >= mFullText.Length) Finish();
	}
}
