/*
 * Drives an NGUI player figure: the uniform sprite plus an aura, skill icons, bat, pitching hand,
 * gloves, an error marker, name and text labels. Short animations are coroutines started by name,
 * so each can be stopped by the same string: DoSwing steps through bat sprites, DoPitch through
 * hand sprites, and ShowPart plays a part's tweens then hides it after hideDelay. Overlays take
 * their depth from the body sprite so they draw with it. Reset returns everything to a hidden,
 * idle state.
 */
using System.Collections;
using Valvador;
using UnityEngine;

public class Player2D : MonoBehaviour
{
	[SerializeField]
	protected UISprite sprite;
	[SerializeField]
	protected UILabel playerName;
	[SerializeField]
	protected UILabel text;
	[SerializeField]
	protected UIWidget textBackground;
	[SerializeField]
	protected int textBackgroundMargin = 2;
	[SerializeField]
	protected UISprite aura;
	[SerializeField]
	protected Color myColor = new Color32(64, 170, 255, 255);
	[SerializeField]
	protected Color enemyColor = new Color32(255, 64, 64, 255);
	[SerializeField]
	protected Transform skillRoot;
	[SerializeField]
	protected UISprite[] skills;
	[SerializeField]
	protected UISprite hand;
	[SerializeField]
	protected UISprite bat;
	[SerializeField]
	protected UISprite glove;
	[SerializeField]
	protected UISprite lowGlove;
	[SerializeField]
	protected GameObject error;
	[SerializeField]
	protected GameObject effect;
	[SerializeField]
	protected string[] pitchSprites;
	[SerializeField]
	protected int pitchIndex;
	[SerializeField]
	protected string[] hitSwingSprites;
	[SerializeField]
	protected string[] missSwingSprites;
	[SerializeField]
	protected string[] buntSprites;
	[SerializeField]
	protected float hideDelay = 0.8f;
	[SerializeField]
	protected float interval = 0.05f;
	/// <summary>
	/// Number of skill icons currently shown; also how many icons the Depth setter updates.
	/// </summary>
	int skillCount;
	/// <summary>
	/// Tracks the aura being shown so Depth only moves a visible aura.
	/// </summary>
	bool auraEnabled;
	bool isBunt;
	/// <summary>
	/// Held in a field because a coroutine started by name takes one argument, which DoSwing uses
	/// for its sprite list.
	/// </summary>
	float swingDelay;

	public bool IsSwinging { get; private set; }

	public bool IsPitching { get; private set; }

	public UIWidget Widget
	{
		get
		{
			return sprite;
		}
	}

	public string UniformSpriteName
	{
		get
		{
			return sprite.spriteName;
		}
		set
		{
			sprite.spriteName = value;
		}
	}

	public int Depth
	{
		get
		{
			return sprite.depth;
		}
		set
		{
			sprite.depth = value;
			if (auraEnabled)
			{
				aura.depth = value;
			}
			for (int i = 0; i < skillCount; ++i)
			{
				skills[i].depth = value;
			}
		}
	}

	public int SkillCount
	{
		get
		{
			return skillCount;
		}
		set
		{
			// Icons beyond value are hidden and the row rotated by -6 degrees per unused slot;
			// with 5 icons and value 3 the angle is -12.
			if (skillCount != value)
			{
				for (int i = 0; i < skills.Length; ++i)
				{
					skills[i].gameObject.SetActive(i < value);
				}
				skillCount = value;
				skillRoot.localEulerAngles = new Vector3(0f, 0f, (skills.Length - skillCount) * -6);
			}

			// Runs even when the count is unchanged, so setting the same value replays the active
			// icons' tweens.
			for (int i = 0; i < skillCount; ++i)
			{
				var tweener = skills[i].GetComponent<UITweener>();
				skills[i].depth = sprite.depth;
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}
	}

	public bool IsEffectVisible
	{
		get
		{
			return effect.gameObject.activeSelf;
		}
		set
		{
			effect.gameObject.SetActive(value);
		}
	}

	public bool IsBatVisible
	{
		get
		{
			return bat.gameObject.activeSelf;
		}
		set
		{
			bat.spriteName = IsBunt ? buntSprites[0] : hitSwingSprites[0];
			bat.gameObject.SetActive(value);
			if (!value)
			{
				IsSwinging = false;
			}
		}
	}

	public bool IsBunt
	{
		get
		{
			return isBunt;
		}
		set
		{
			isBunt = value;
			bat.spriteName = value ? buntSprites[0] : hitSwingSprites[0];
		}
	}

	public bool IsMyPlayer { get; set; }

	public string PlayerName { get; set; }

	public bool IsPlayerNameVisible
	{
		get
		{
			return playerName.gameObject.activeSelf;
		}
		set
		{
			if (value)
			{
				playerName.text = PlayerName;
			}
			playerName.gameObject.SetActive(value);
		}
	}

	public string Text
	{
		get
		{
			return text.text;
		}
		set
		{
			// Null or empty hides the label; otherwise the background grows by the margin on each
			// side, e.g. text width 40 with margin 2 gives 44.
			var visible = !string.IsNullOrEmpty(value);
			text.text = value;
			text.gameObject.SetActive(visible);
			if (visible)
			{
				textBackground.width = text.width + textBackgroundMargin * 2;
				textBackground.height = text.height + textBackgroundMargin * 2;
			}
		}
	}

	public void SetText(string str, bool opposite = false)
	{
		text.color = IsMyPlayer ? myColor : enemyColor;
		InternalSetText(str, opposite);
	}

	public void SetAbility(int ability, bool opposite)
	{
		text.color = IsMyPlayer ? myColor : enemyColor;
		InternalSetText(ability.ToString(), opposite);
	}

	public void ShowEffect(float duration)
	{
		IsEffectVisible = true;
		StopCoroutine("HideEffect");
		StartCoroutine("HideEffect", duration);
	}

	IEnumerator HideEffect(float duration)
	{
		yield return new WaitForSeconds(duration);
		IsEffectVisible = false;
	}

	void InternalSetText(string str, bool opposite)
	{
		var localPosition = text.transform.localPosition;
		// opposite puts the label at the mirrored negative x and pivots it right so it grows
		// leftward; the background sits one margin outward on the same side.
		localPosition.x = Mathf.Abs(localPosition.x) * (opposite ? -1 : 1);
		text.pivot = opposite ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
		text.transform.localPosition = localPosition;
		var backgroundLocalPosition = textBackground.transform.localPosition;
		backgroundLocalPosition.x = textBackgroundMargin * (opposite ? 1 : -1);
		textBackground.pivot = opposite ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
		textBackground.transform.localPosition = backgroundLocalPosition;
		Text = str;
	}

	void ShowPart(UIWidget widget)
	{
		// One above the body so the part draws on top of it.
		widget.depth = sprite.depth + 1;
		ShowPart(widget.gameObject);
	}

	void ShowPart(GameObject go)
	{
		go.SetActive(true);
		foreach (var tweener in go.GetComponents<UITweener>())
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
		// HideGlove stops every Hide coroutine by this name, cancelling pending hides for all
		// parts at once.
		StartCoroutine("Hide", go);
	}

	IEnumerator Hide(GameObject go)
	{
		yield return new WaitForSeconds(hideDelay);
		go.SetActive(false);
	}

	static void SetFlip(UISprite sprite, bool flip)
	{
		var position = sprite.transform.localPosition;
		sprite.flip = flip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
		// Flipped sprites move to the mirrored x, keeping the same distance from the figure.
		position.x = Mathf.Abs(position.x) * (flip ? -1 : 1);
		sprite.transform.localPosition = position;
	}

	public void Reset()
	{
		HideGlove();
		HideAura();
		IsEffectVisible = false;
		IsPlayerNameVisible = false;
		Text = string.Empty;
		IsSwinging = false;
		SkillCount = 0;
		StopCoroutine("DoSwing");
	}

	public void ShowAura(Color auraColor, bool blink = false)
	{
		var tween = aura.GetComponent<TweenAlpha>();
		var color = auraColor;
		// When blinking, the current alpha is kept and the TweenAlpha takes over; otherwise the
		// given alpha is used and the tween is off.
		color.a = blink ? aura.alpha : auraColor.a;
		auraEnabled = true;
		aura.color = color;
		aura.gameObject.SetActive(true);
		aura.depth = sprite.depth;
		tween.enabled = blink;
	}

	public void HideAura()
	{
		auraEnabled = false;
		aura.gameObject.SetActive(false);
	}

	public void SetHitHand(BRIDEREN.HitHand hitHand)
	{
		SetFlip(bat, hitHand == BRIDEREN.HitHand.LEFT);
	}

	public void SetPitchHand(BRIDEREN.PitchHand pitchHand)
	{
		SetFlip(hand, pitchHand == BRIDEREN.PitchHand.LEFT);
		SetFlip(glove, pitchHand == BRIDEREN.PitchHand.LEFT);
	}

	public void ShowError()
	{
		ShowPart(error);
		SoundManager.Instance.PlayRandomSound(new[] { "INGAME_BAD_YELL_01", "INGAME_BAD_YELL_02", "INGAME_BAD_YELL_03" });
	}

	public void OnDecision(BRIDEREN.PaResultCode resultCode, System.Collections.Generic.List<BRIDEREN.Fielding> fieldings)
	{
		// Errors win over other outcomes: either the result code is an error or the first fielding
		// action is E. Air outs show the raised glove, grounders and H1 the low glove.
		if (BRIDEREN.PaResultCodeUtils.IsE(resultCode) || (fieldings != null && fieldings[0].action == BRIDEREN.FieldingAction.E))
		{
			ShowError();
			IsPlayerNameVisible = true;
		}
		else if (BRIDEREN.PaResultCodeUtils.IsAO(resultCode))
		{
			ShowPart(glove.gameObject);
			SoundManager.Instance.PlaySoundByKey("CATCH_OFFSPEED");
			IsPlayerNameVisible = true;
		}
		else if (BRIDEREN.PaResultCodeUtils.IsGrounder(resultCode) || resultCode == BRIDEREN.PaResultCode.H1)
		{
			IsPlayerNameVisible = true;
			ShowPart(lowGlove);
		}
	}

	public void HideGlove()
	{
		error.SetActive(false);
		glove.gameObject.SetActive(false);
		lowGlove.gameObject.SetActive(false);
		StopCoroutine("Hide");
	}

	public void Swing(bool miss, float swingDelay = 0f)
	{
		this.swingDelay = swingDelay;
		IsSwinging = false;
		StopCoroutine("DoSwing");
		// Bunt takes priority over miss when choosing the sprite list; only non-bunt swings play
		// the swing sound.
		StartCoroutine("DoSwing", IsBunt ? buntSprites : (miss ? missSwingSprites : hitSwingSprites));
		if (!IsBunt)
		{
			SoundManager.Instance.PlaySoundByKey("NOHIT_MISS");
		}
	}

	IEnumerator DoSwing(string[] spriteNames)
	{
		IsSwinging = true;
		if (swingDelay > 0f)
		{
			yield return new WaitForSeconds(swingDelay);
		}
		foreach (var spriteName in spriteNames)
		{
			bat.spriteName = spriteName;
			yield return new WaitForSeconds(interval);
		}
		// Hiding the bat also clears IsSwinging, which Runner2D waits on before moving.
		IsBatVisible = false;
	}

	public void Pitch()
	{
		IsPitching = false;
		StopCoroutine("DoPitch");
		StartCoroutine("DoPitch");
	}

	IEnumerator DoPitch()
	{
		hand.gameObject.SetActive(true);
		IsPitching = true;
		for (var i = 0; i < pitchSprites.Length; ++i)
		{
			// IsPitching stays true only for frames before pitchIndex; at that frame the sound
			// plays. With pitchIndex 3, frames 0 to 2 report pitching and frame 3 plays the sound.
			IsPitching = i < pitchIndex;
			if (i == pitchIndex)
			{
				SoundManager.Instance.PlaySoundByKey("NOHIT_MISS");
			}
			hand.spriteName = pitchSprites[i];
			yield return new WaitForSeconds(interval);
		}
		hand.gameObject.SetActive(false);
		IsPitching = false;
	}
}
