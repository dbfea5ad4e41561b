using System.Globalization;
using UnityEngine;

public class TweenValue_Ability : UITweener
{
    public UILabel uiText;
    public float from;
    public float to;
    public Color32 plusColor;
    public Color32 minusColor;
    public delegate void OnCompleteHandler();
    public event OnCompleteHandler OnCompleteEvent;

    bool isCached = false;

    public bool ChangeColor { get; set; }

    public float value
    {
        get
        {
            if (!isCached) Cache();
            // The label is written as "(+1,234)", so the parentheses are trimmed and the sign and
            // group separators are allowed when reading it back.
            if (uiText != null) return int.Parse(uiText.text.Trim('(', ')'), NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands);
            return 0;
        }

        set
        {
            if (!isCached) Cache();

            if (uiText != null)
            {
                // Zero counts as positive and shows "(+0)"; the value is truncated to int and
                // grouped with thousands separators.
                uiText.text = value >= 0 ? string.Format("(+{0:#,##0})", (int)(value)) : string.Format("({0:#,##0})", (int)(value));
                if (ChangeColor)
                    uiText.color = value > 0 ? new Color32(255, 64, 64, 255) : new Color32(50, 130, 255, 255);
            }
        }
    }

    bool isFinish = false;
    string strFormat = string.Empty;
    private void Cache()
    {
        isCached = true;
        uiText = GetComponent<UILabel>();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // With from 0 and to -500, factor 0.5 gives -250, shown as "(-250)".
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Convenience function to start the tweening process.
    /// </summary>
    static public TweenValue_Ability Begin(GameObject go, float duration, float value)
    {
        TweenValue_Ability comp = UITweener.Begin<TweenValue_Ability>(go, duration);
        comp.from = 0f;
        comp.to = value;

        // A zero or negative duration writes the final label at once and disables the tween.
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
    static public TweenValue_Ability Begin(GameObject go, float duration, float from, float to)
    {
        TweenValue_Ability comp = UITweener.Begin<TweenValue_Ability>(go, duration);
        comp.from = from;
        comp.to = to;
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
