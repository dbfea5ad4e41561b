/*
 * Fluent extension helpers for NGUI: each setter assigns one or more properties and returns the
 * same object for chaining. It also pairs toggles with enum values for radio-style selection, and
 * starts textures loading through TextureLoader or ResourceLoader. Its tween helpers play every
 * UITweener on a GameObject and return the longest delay plus duration, so callers can wait for
 * the animation to end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvador
{
	public static class NGUIUtils
	{
		#region Select only one from several
		public static void SetupRadioButtons<T>(GameObject go, System.Action<T> onChange)
		{
			// Toggles pair with enum values by index, in the order Enum.GetValues returns them
			// (sorted by value). T must be an enum, and more toggles than values makes values[i]
			// throw.
			var values = (T[])System.Enum.GetValues(typeof(T));
			var toggles = go.GetComponentsInChildren<UIToggle>(true);
			for (var i = 0; i < toggles.Length; ++i) {
				var toggle = toggles[i];
				var value = values[i];
				// toggle and value are declared inside the loop, so each handler captures its own
				// pair. Only a toggle turning on clears the others and reports its value; toggles
				// turning off do nothing.
				EventDelegate.Add(toggle.onChange, () => {
					if (toggle.value) {
						foreach (var t in toggles) {
							if (t != toggle) {
								t.value = false;
							}
						}
						onChange(value);
					}
				});
			}
		}

		public static void SelectRadioButton<T>(GameObject go, T value)
		{
			var i = 0;
			var values = (T[])System.Enum.GetValues(typeof(T));
			foreach (var t in go.GetComponentsInChildren<UIToggle>(true)) {
				// Uses the same index pairing as SetupRadioButtons, so only the toggle paired with
				// value is switched on.
				t.value = EqualityComparer<T>.Default.Equals(value, values[i++]);
			}
		}
		#endregion

		#region UIPanel
		public static UIPanel ClipOffset(this UIPanel panel, Vector2 clipOffset)
		{
			panel.clipOffset = clipOffset;
			return panel;
		}
		#endregion

		#region UILabel
		public static UILabel LocalizedText(this UILabel label, string key)
		{
			label.text = Localization.Get(key);
			return label;
		}
		public static UILabel LocalizedText(this UILabel label, string key, params object[] args)
		{
			// The localized string is used as the format pattern, so its placeholders must match
			// args.
			return label.Text(string.Format(Localization.Get(key), args));
		}
		public static UILabel Text(this UILabel label, string text)
		{
			label.text = text;
			return label;
		}
		public static UILabel Text(this UILabel label, string fmt, params object[] args)
		{
			return label.Text(string.Format(fmt, args));
		}
		public static UILabel Text(this UILabel label, Color32 color, string text)
		{
			// Uses NGUI color markup, and alpha is dropped: Color32(255, 128, 0) with "Hi" becomes
			// "[FF8000]Hi[-]".
			return label.Text(string.Format("[{0:X2}{1:X2}{2:X2}]{3}[-]", color.r, color.g, color.b, text));
		}
		public static UILabel Text(this UILabel label, Color32 color, string fmt, params object[] args)
		{
			return label.Text(color, string.Format(fmt, args));
		}
		public static UILabel BitmapFont(this UILabel label, UIFont font)
		{
			label.bitmapFont = font;
			return label;
		}
		public static UILabel FontSize(this UILabel label, int fontSize)
		{
			label.fontSize = fontSize;
			return label;
		}
		public static UILabel EffectColor(this UILabel label, Color effectColor)
		{
			label.effectColor = effectColor;
			return label;
		}
		public static UILabel Gradient(this UILabel label, Color top, Color bottom)
		{
			label.gradientTop = top;
			label.gradientBottom = bottom;
			return label;
		}
		#endregion

		#region UISprite
		public static UISprite SpriteName(this UISprite sprite, string fmt, params object[] args)
		{
			return sprite.SpriteName(string.Format(fmt, args));
		}
		public static UISprite SpriteName(this UISprite sprite, string spriteName)
		{
			sprite.spriteName = spriteName;
			return sprite;
		}
		#endregion

		#region UITexture
		public static UITexture MainTexture(this UITexture texture, Texture tex)
		{
			texture.mainTexture = tex;
			return texture;
		}
		public static UITexture Load(this UITexture texture, string path, bool makePixelPerfect = true)
		{
			// Reuses a TextureLoader already on the object, so repeated calls do not add
			// components.
			var loader = texture.GetComponent<TextureLoader>();
			if (loader == null) {
				loader = texture.gameObject.AddComponent<TextureLoader>();
			}
			loader.MakePixelPerfect = makePixelPerfect;
			loader.TextureName = path;
			return texture;
		}
		#endregion

		#region UIButton
		public static UIButton IsEnabled(this UIButton button, bool enabled)
		{
			button.isEnabled = enabled;
			return button;
		}
		public static UIButton SpriteName(this UIButton button, string normalSprite = null, string hoverSprite = null, string pressedSprite = null, string disabledSprite = null)
		{
			// A null argument leaves that state's sprite as it was.
			if (normalSprite != null) {
				button.normalSprite = normalSprite;
			}
			if (hoverSprite != null) {
				button.hoverSprite = hoverSprite;
			}
			if (pressedSprite != null) {
				button.pressedSprite = pressedSprite;
			}
			if (disabledSprite != null) {
				button.disabledSprite = disabledSprite;
			}
			return button;
		}
		#endregion

		#region UIButtonMessage
		public static UIButtonMessage Target(this UIButtonMessage button, GameObject target, string functionName = null)
		{
			button.target = target;
			// A null functionName keeps the current one and changes only the target.
			if (functionName != null) {
				button.functionName = functionName;
			}
			return button;
		}
		public static UIButtonMessage FunctionName(this UIButtonMessage button, string functionName)
		{
			button.functionName = functionName;
			return button;
		}
		#endregion

		#region UIToggle
		public static UIToggle Value(this UIToggle toggle, bool value)
		{
			toggle.value = value;
			return toggle;
		}
		#endregion

		#region UIWidget
		public static T Color<T>(this T widget, Color color) where T : UIWidget
		{
			widget.color = color;
			return widget;
		}
		public static T Width<T>(this T widget, int width) where T : UIWidget
		{
			widget.width = width;
			return widget;
		}
		public static T Height<T>(this T widget, int height) where T : UIWidget
		{
			widget.height = height;
			return widget;
		}
		public static T Size<T>(this T widget, int? width = null, int? height = null) where T : UIWidget
		{
			// Only the dimensions that are given are applied; a null leaves that side unchanged.
			if (width != null) {
				widget.width = (int)width;
			}
			if (height != null) {
				widget.height = (int)height;
			}
			return widget;
		}
		public static T Depth<T>(this T widget, int depth) where T : UIWidget
		{
			widget.depth = depth;
			return widget;
		}
		public static T SetActive<T>(this T widget, bool value) where T : UIWidget
		{
			// Switches the whole GameObject, whereas Enabled switches only the widget component.
			widget.gameObject.SetActive(value);
			return widget;
		}
		public static T Enabled<T>(this T widget, bool enabled) where T : UIWidget
		{
			widget.enabled = enabled;
			return widget;
		}
		#endregion

		#region Resource for UIWidget
		public static UITexture LoadAsyncFrom(this UITexture tex, string assetBundleName, string path, bool makePixelPerfect = false)
		{
			// Cleared first so the old image is not shown while loading; the method returns before
			// the callback assigns the texture.
			tex.mainTexture = null;
			ResourceLoader.Instance.LoadAsyncFrom<Texture>(assetBundleName, path, (t)=> {
				tex.mainTexture = t;
				if (makePixelPerfect) {
					tex.MakePixelPerfect();
				}
			});
			return tex;
		}
		#endregion

		#region UITweener
		public static float GetTweenDuration(this GameObject go)
		{
			var duration = 0f;
			// Reads only tweeners on this object, not its children. For example, (delay 0.2,
			// duration 0.5) and (0, 0.6) give 0.7, and no tweeners gives 0.
			foreach (var tweener in go.GetComponents<UITweener>()) {
				duration = Mathf.Max(tweener.delay + tweener.duration, duration);
			}
			return duration;
		}
		public static float PlayAllTweeners(this GameObject go, bool forward = true, bool resetToBeginning = false)
		{
			var duration = 0f;
			foreach (var tweener in go.GetComponents<UITweener>()) {
				duration = Mathf.Max(tweener.delay + tweener.duration, duration);
				// The reset comes before Play so a replay starts from the first frame.
				if (resetToBeginning) {
					tweener.ResetToBeginning();
				}
				tweener.Play(forward);
			}
			return duration;
		}
		public static float PlayAllTweeners(bool forward, params GameObject[] gameObjects)
		{
			var duration = 0f;
			foreach (var go in gameObjects) {
				// This overload never resets tweeners; it returns the longest time across all the
				// objects.
				duration = Mathf.Max(PlayAllTweeners(go, forward), duration);
			}
			return duration;
		}
		public static IEnumerator PlayAllTweenersAndHide(GameObject go, bool forward = true)
		{
			// Activated first so its tweeners can run; the object is hidden again after the
			// longest tween. The caller must start this coroutine.
			go.SetActive(true);
			var duration = PlayAllTweeners(go, forward, true);
			yield return new WaitForSeconds(duration);
			go.SetActive(false);
		}
		public static IEnumerator PlayAllTweenersAndDoAction(this GameObject go, bool forward, System.Action action)
		{
			// The object is not activated here; action runs once the longest tween has had time to
			// finish.
			var duration = PlayAllTweeners(go, forward, true);
			yield return new WaitForSeconds(duration);
			action();
		}
		#endregion
	}
}
