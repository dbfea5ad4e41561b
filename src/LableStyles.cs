/*
 * Extension methods that restyle a UILabel or UIButton in place and return the same object, so
 * calls can be chained. Each one sets a gradient pair, a flat tint, an effect style or the text
 * from a flag or a number. Nothing is stored between calls, so the result depends only on the
 * arguments and on label settings the method does not touch.
 */
using Valvador;
using BRIDEREN;
using System;
using UnityEngine;

public static class LableStyles
{
    /// <summary>
    /// Sets only the two gradient ends and leaves applyGradient as it is, so the colors matter only
    /// on labels that already use a gradient. True gives a darker blue pair; false gives white
    /// fading to light blue.
    /// </summary>
    public static UILabel Grayed(this UILabel label, bool grayed)
    {
        if (grayed)
        {
            label.gradientTop = new Color32(10, 100, 150, 255);
            label.gradientBottom = new Color32(130, 150, 200, 255);
        }
        else
        {
            label.gradientTop = new Color32(255, 255, 255, 255);
            label.gradientBottom = new Color32(130, 200, 230, 255);
        }
        return label;
    }

    /// <summary>
    /// Same shape as Grayed with a different pair for tabs: true gives two blues, false gives white
    /// fading to a pale blue.
    /// </summary>
    public static UILabel TabGrayed(this UILabel label, bool grayed)
    {
        if (grayed)
        {
            label.gradientTop = new Color32(10, 150, 190, 255);
            label.gradientBottom = new Color32(10, 90, 190, 255);
        }
        else
        {
            label.gradientTop = new Color32(255, 255, 255, 255);
            label.gradientBottom = new Color32(170, 230, 250, 255);
        }
        return label;
    }

    /// <summary>
    /// Uses the flat tint, not the gradient: white when enabled, mid gray (140,140,140) when not.
    /// ButtonGrayed3 and the ButtonA_Blue_Enabled methods use the same gray.
    /// </summary>
    public static UILabel ButtonGrayed(this UILabel label, bool isEnable)
    {
        if (isEnable) label.color = new Color32(255, 255, 255, 255);
        else label.color = new Color32(140, 140, 140, 255);
        return label;
    }
    public static UILabel ButtonGrayed2(this UILabel label, bool grayed, bool active = true)
    {
        return label;
    }
    public static UILabel ButtonGrayed3(this UILabel label, bool isEnable)
    {
        if (isEnable) label.color = new Color32(192, 232, 255, 255);
        else label.color = new Color32(140, 140, 140, 255);
        return label;
    }
    /// <summary>
    /// Both branches clear the effect style, so a label that had an outline or shadow ends up plain
    /// whatever the flag. Only the tint differs: light blue when enabled, dark gray 123 when not.
    /// </summary>
    public static UILabel ButtonGrayed4(this UILabel label, bool isEnable)
    {
        if (isEnable)
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(192, 240, 255, 255);
        }
        else
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(123, 123, 123, 255);
        }
        return label;
    }
    /// <summary>
    /// Same as ButtonGrayed4 except that the disabled gray is lighter (180 instead of 123).
    /// </summary>
    public static UILabel ButtonGrayed5(this UILabel label, bool isEnable)
    {
        if (isEnable)
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(192, 240, 255, 255);
        }
        else
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(180, 180, 180, 255);
        }
        return label;
    }

    /// <summary>
    /// False gives the red (255,64,64) that LackofGold, TPColor and HealthColor also use for a bad
    /// state. True gives white, and both branches clear the effect style.
    /// </summary>
    public static UILabel LackOfGoods(this UILabel label, bool isEnable)
    {
        if (isEnable)
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color32(255, 64, 64, 255);
        }
        return label;
    }

    /// <summary>
    /// The three PlayerName overloads differ only in the source type. Each writes DisplayName and
    /// resets the tint to white so a tint left by an earlier style does not carry over.
    /// </summary>
    public static UILabel PlayerName(this UILabel label, Player player)
    {
        label.text = player.DisplayName;
        label.color = Color.white;
        return label;
    }

    public static UILabel PlayerName(this UILabel label, IngamePlayer player)
    {
        label.text = player.DisplayName;
        label.color = Color.white;
        return label;
    }

    public static UILabel PlayerName(this UILabel label, PlayerOrigin playerOrigin)
    {
        label.text = playerOrigin.DisplayName;
        label.color = Color.white;
        return label;
    }

    /// <summary>
    /// Unlike the gradient methods above, this one turns the gradient on itself, and it also resets
    /// the tint to white.
    /// </summary>
    public static UILabel Season(this UILabel label, PlayerOrigin playerOrigin)
    {
        label.text = SeasonUtils.GetText(playerOrigin.season);
        label.applyGradient = true;
        label.color = Color.white;
        return label;
    }

    /// <summary>
    /// Active gives a light gradient; inactive gives a gray one running from 114 to 76.
    /// </summary>
    public static UILabel SkillActive(this UILabel label, bool active)
    {
        if (active)
        {
            label.gradientTop = new Color32(220, 240, 250, 255);
            label.gradientBottom = new Color32(120, 140, 170, 255);
        }
        else
        {
            label.gradientTop = new Color32(114, 114, 114, 255);
            label.gradientBottom = new Color32(76, 76, 76, 255);
        }
        return label;
    }

    /// <summary>
    /// Picks a blue tint when batter is true and a pink one otherwise; the name of the method does
    /// not change what it does.
    /// </summary>
    public static UILabel SkillInactive(this UILabel label, bool batter)
    {
        if (batter)
        {
            label.color = new Color32(80, 150, 180, 255);
        }
        else
        {
            label.color = new Color32(200, 120, 160, 255);
        }
        return label;
    }

    /// <summary>
    /// Looks up the child named "Label" on every call, then sets isEnabled and the label tint in
    /// one step so the two stay in step.
    /// </summary>
    public static UIButton ButtonA_Blue_Enabled(this UIButton button, bool enabled)
    {
        var label = UIUtils.Find<UILabel>(button.gameObject, "Label");
        button.isEnabled = enabled;
        label.color = enabled ? new Color32(255, 255, 255, 255) : new Color32(140, 140, 140, 255);
        return button;
    }

    public static UIButton ButtonA_Blue_Enabled2(this UIButton button, bool enabled)
    {
        var label = UIUtils.Find<UILabel>(button.gameObject, "Label");
        button.isEnabled = enabled;
        label.color = enabled ? new Color32(192, 232, 255, 255) : new Color32(140, 140, 140, 255);
        return button;
    }
    /// <summary>
    /// The disabled state uses black at alpha 128, so the text turns half transparent instead of
    /// gray.
    /// </summary>
    public static UIButton ButtonA_Blue_Enabled3(this UIButton button, bool enabled)
    {
        var label = UIUtils.Find<UILabel>(button.gameObject, "Label");
        button.isEnabled = enabled;
        label.color = enabled ? new Color32(192, 240, 255, 255) : new Color32(0, 0, 0, 128);
        return button;
    }

    /// <summary>
    /// Bands are checked from low to high: below 70 white, 70–79 amber, 80–89 orange, 90–99 red,
    /// 100 and above cyan. For example, 85 fails the &lt;70 and &lt;80 tests and passes &lt;90, so
    /// it is orange. Negative values land in the white band.
    /// </summary>
    public static UILabel AbilityColor(this UILabel label, Int32 ability)
    {
        if (ability < 70) label.color = new Color32(255, 255, 255, 255);
        else if (ability < 80) label.color = new Color32(255, 192, 48, 255);
        else if (ability < 90) label.color = new Color32(255, 128, 0, 255);
        else if (ability < 100) label.color = new Color32(255, 64, 64, 255);
        else label.color = new Color32(0, 248, 255, 255);
        return label;
    }

    /// <summary>
    /// Writes the number as text and takes the tint from AbilityColor, so the text and the color
    /// always follow the same value.
    /// </summary>
    public static UILabel AbilityValueColor(this UILabel label, Int32 ability)
    {
        label.text = ability.ToString();
        return label.AbilityColor(ability);
    }

    /// <summary>
    /// Shows the cost, not the gold, with group separators: 12345 becomes "12,345" under a culture
    /// that groups with commas. It turns red only when gold is below cost, so an equal amount
    /// counts as affordable.
    /// </summary>
    public static UILabel LackofGold(this UILabel label, Int32 gold, Int32 cost)
    {
        label.text = cost.ToString("#,##0");
        if (gold >= cost) label.color = new Color32(255, 255, 255, 255);
        else label.color = new Color32(255, 64, 64, 255);
        return label;
    }

    public static UILabel TPColor(this UILabel label, Boolean plus)
    {
        label.color = plus ? new Color32(128, 255, 64, 255) : new Color32(255, 64, 64, 255);
        return label;
    }

    public static UILabel GameStatusColor(this UILabel label, Boolean enabled)
    {
        label.color = enabled ? new Color32(0, 248, 255, 255) : new Color32(140, 140, 140, 255);
        return label;
    }

    public static UILabel ValidPosition(this UILabel label, Boolean fit)
    {
        label.color = fit ? new Color32(255, 255, 255, 255) : new Color32(255, 0, 0, 255);
        return label;
    }

    /// <summary>
    /// Checked from the lowest band up. At or below 0.2 the label is red. Below a limit of 0.3 for
    /// starters or 0.5 for others it is green, and otherwise it is white. For example, 0.4 is white
    /// for a starter and green for a non-starter, and exactly 0.2 is red.
    /// </summary>
    public static UILabel HealthColor(this UILabel label, Single health, Boolean starter)
    {
        if (health <= 0.2f) label.color = new Color32(255, 64, 64, 255);
        else if (health < (starter ? 0.3f : 0.5f)) label.color = new Color32(96, 255, 0, 255);
        else label.color = new Color32(255, 255, 255, 255);
        return label;
    }
}
