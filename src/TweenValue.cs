using UnityEngine;

/// <summary>
/// 숫자를 보간하여 표시해준다.
/// </summary>
[AddComponentMenu("NGUI/Tween/Value")]
public class TweenValue : UITweener
{
    public UILabel uiText;
    public float from;
    public float to;
    public delegate void OnCompleteHandler();
    public event OnCompleteHandler OnCompleteEvent;

    bool isCached = false;

    public float value
    {
        get
        {
            if (!isCached) Cache();
            // Parsing assumes the label holds a plain integer; text written with a format that
            // adds separators or other characters will throw here.
            if (uiText != null) return int.Parse(uiText.text);
            return 0;
        }

        set
        {
            if (!isCached) Cache();

            if (uiText != null)
                uiText.text = string.Format(strFormat, (int)(value));
        }
    }

    bool isFinish = false;
    string strFormat = string.Empty;
    private void Cache() {
        isCached = true;
        uiText = GetComponent<UILabel>();
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        // With from 0 and to 1000, factor 0.25 gives 250.
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Convenience function to start the tweening process.
    /// </summary>
    static public TweenValue Begin(GameObject go, float duration, string strFormat, float value)
    {
        TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
        comp.from = 0f;
        comp.to = value;
        // The format is stored before Sample runs, so an immediate finish already uses the
        // caller's format.
        comp.strFormat = strFormat;

        // A zero or negative duration shows the final number at once and stops the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }

        return comp;
    }

    /// <summary>
    /// Convenience function to start the tweening process.
    /// </summary>
    static public TweenValue Begin(GameObject go, float duration, string strFormat, float from, float to)
    {
        TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.strFormat = strFormat;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }

        return comp;
    }

    /// <summary>
    /// Sets the start value to the currently shown value.
    /// </summary>
    public override void SetStartToCurrentValue() { from = value; }

    /// <summary>
    /// Sets the end value to the currently shown value.
    /// </summary>
    public override void SetEndToCurrentValue() { to = value; }
}
