/*
 * NGUI tweener that moves a UIProgressBar's value linearly from from to to; e.g. factor 0.25
 * between 0 and 1 gives 0.25.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Scripts/Interaction/UIProgressBar")]
public class TweenProgressBar : UITweener
{
	public float from;

	public float to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		base.gameObject.GetComponent<UIProgressBar>().value = from * (1f - factor) + to * factor;
	}

	public static TweenProgressBar Begin(GameObject go, float duration, float from, float to)
	{
		TweenProgressBar tweenProgressBar = UITweener.Begin<TweenProgressBar>(go, duration, 0);
		tweenProgressBar.from = from;
		tweenProgressBar.to = to;
		// A zero or negative duration returns the tween disabled.
		if (duration <= 0)
		{
			tweenProgressBar.enabled = false;
		}
		return tweenProgressBar;
	}
}
