/*
 * Extends the NGUI button so that each state change also restyles an optional sprite, texture and
 * label from three inspector-set groups of values: the _P fields for Pressed, the _D fields for
 * Disabled and the _N fields for every other state. SetState keeps the state held before the
 * change and lets the base class apply the new one. Only when the state really differs does it
 * call the three Update methods, which each read mState and return quietly when their target
 * widget is unassigned. OnInit runs the same three updates once, so the widgets match the starting
 * state.
 */
using UnityEngine;

/// <summary>
/// Button that also changes its sprite, texture and label styling according to its state.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/CustomButton")]
public class UICustomButton : UIButton
{
    /// <summary>
    /// Optional targets; any left null is simply not restyled.
    /// </summary>
    public UILabel label;
    public UISprite sprite;
    public UITexture texture;

    public Color sprite_N_Color = Color.white;
    /// <summary>
    /// Sprite name for the normal state; an empty string keeps whatever sprite name the widget
    /// already has, while the colour is still applied.
    /// </summary>
    public string sprite_N = string.Empty;
    /// <summary>
    /// Label colour in the normal state; g_N_T and g_N_B become the gradient's top and bottom
    /// colours, and are written only when bGradient_N is true.
    /// </summary>
    public Color d_N = Color.white;
    public bool bGradient_N = false;
    public Color g_N_T = Color.white;
    public Color g_N_B = Color.white;
    public UILabel.Effect effect_N = UILabel.Effect.None;
    public Color effectColor_N = Color.black;
    public Vector2 distance_N = Vector2.zero;
    public int distanceX_N = 1;
    public int distanceY_N = 1;

    public Color tex_N_Color = Color.white;
    
    public Color sprite_P_Color = Color.white;
    public string sprite_P = string.Empty;
    public Color d_P = Color.white;
    public bool bGradient_P = false;
    public Color g_P_T = Color.white;
    public Color g_P_B = Color.white;
    public UILabel.Effect effect_P = UILabel.Effect.None;
    public Color effectColor_P = Color.black;
    public Vector2 distance_P = Vector2.zero;
    public int distanceX_P = 1;
    public int distanceY_P = 1;

    public Color tex_P_Color = Color.white;
    
    public Color sprite_D_Color = Color.white;
    public string sprite_D = string.Empty;
    public Color d_D = Color.white;
    public bool bGradient_D = false;
    public Color g_D_T = Color.white;
    public Color g_D_B = Color.white;
    public UILabel.Effect effect_D = UILabel.Effect.None;
    public Color effectColor_D = Color.black;
    public Vector2 distance_D = Vector2.zero;
    public int distanceX_D = 1;
    public int distanceY_D = 1;

    public Color tex_D_Color = Color.white;

    /// <summary>
    /// State held just before the latest SetState call, compared with the requested state to decide
    /// whether restyling is needed.
    /// </summary>
    private UIButtonColor.State prevState = UIButtonColor.State.Normal;

    /// <summary>
    /// Passed through to the base three-argument SetState on every state change.
    /// </summary>
    public bool IgnoreDragging { get; set; }

    protected override void OnInit ()
    {
        // The widgets are styled only after base initialisation has run, so the styling reflects
        // the state the base class starts with.
        base.OnInit();

        UpdateSpriteState();
        UpdateTextureState();
        UpdateLabelState();
    }
    void Update()
    {
    }
    /// <summary>
    /// State is determined by the current highlight and pressed values of the objects.
    /// </summary>

    public override void SetState (State state, bool immediate)
    {
        // Captured before the base call, so the comparison below is against the state held before
        // this change.
        prevState = mState;
        SetState(state, immediate, IgnoreDragging);

        // Repeated calls with the same state, e.g. Pressed while already Pressed, skip all three
        // updates.
        if (prevState != state)
        {
            UpdateSpriteState();
            UpdateTextureState();
            UpdateLabelState();
        }
    }

    public void UpdateSpriteState()
    {
        if (sprite == null) return;
        
        // Pressed and Disabled each have their own settings; Normal and any other state fall to
        // the default branch and use the _N values.
        switch (mState)
        {
            case State.Pressed:
                // An empty name keeps the current sprite, so a state can change only the tint.
                if (sprite_P != string.Empty)
                    sprite.spriteName = sprite_P;
                sprite.color = sprite_P_Color;
                break;
            case State.Disabled:
                if (sprite_D != string.Empty)
                    sprite.spriteName = sprite_D;
                sprite.color = sprite_D_Color;
                break;
            default:
                if (sprite_N != string.Empty)
                    sprite.spriteName = sprite_N;
                sprite.color = sprite_N_Color;
                break;
        }
    }

    public void UpdateLabelState()
    {
        if (label == null) return;

        switch (mState)
        {
            case State.Pressed:
                label.color = d_P;
                label.applyGradient = bGradient_P;
                // Gradient colours are written only when the gradient is on; with it off, the
                // label keeps its old gradientTop and gradientBottom, and applyGradient false
                // leaves them unused.
                if (bGradient_P)
                {
                    label.gradientTop = g_P_T;
                    label.gradientBottom = g_P_B;
                }

                label.effectStyle = effect_P;
                label.effectColor = effectColor_P;
                label.effectDistance = distance_P;
                break;
            case State.Disabled:
                label.color = d_D;
                label.applyGradient = bGradient_D;
                if (bGradient_D)
                {
                    label.gradientTop = g_D_T;
                    label.gradientBottom = g_D_B;
                }

                label.effectStyle = effect_D;
                label.effectColor = effectColor_D;
                label.effectDistance = distance_D;
                break;
            default:
                label.color = d_N;
                label.applyGradient = bGradient_N;
                if (bGradient_N)
                {
                    label.gradientTop = g_N_T;
                    label.gradientBottom = g_N_B;
                }

                label.effectStyle = effect_N;
                label.effectColor = effectColor_N;
                label.effectDistance = distance_N;
                break;
        }
    }

    public void UpdateTextureState()
    {
        if (texture == null) return;

        // Only the tint follows the state here; the texture image itself is never swapped.
        switch (mState)
        {
            case State.Pressed:
                {
                    texture.color = tex_P_Color;
                    break;
                }
            case State.Disabled:
                {
                    texture.color = tex_D_Color;
                    break;
                }
            default:
                {
                    texture.color = tex_N_Color;
                    break;
                }
        }
    }
}
