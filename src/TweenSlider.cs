/*
 * Interpolates a UISlider's value linearly from "from" to "to" as the tween advances; the Begin
 * helpers set both ends and start the tween on a GameObject.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Slider")]
public class TweenSlider : UITweener
{
	public float from;
	public float to;

    public float SliderValue { get { return gameObject.GetComponent<UISlider>().value; } }

    /// <summary>
    /// With from 0, to 0.8 and factor 0.25, the slider gets 0 * 0.75 + 0.8 * 0.25 = 0.2.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { gameObject.GetComponent<UISlider>().value = from * (1f - factor) + to * factor; }

	static public TweenSlider Begin (GameObject go, float duration, float sliderVal)
	{
		TweenSlider comp = UITweener.Begin<TweenSlider>(go, duration);
		comp.from = 0f;
		comp.to = sliderVal;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}

		return comp;
	}

	static public TweenSlider Begin (GameObject go, float duration, float from, float to)
	{
		TweenSlider comp = UITweener.Begin<TweenSlider>(go, duration);
		comp.from = from;
		comp.to = to;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}

		return comp;
	}
}
