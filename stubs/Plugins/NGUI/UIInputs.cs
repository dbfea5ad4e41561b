// Stand-in for the NGUI plug-in: UIInput, UIPopupList, UIProgressBar and UISlider. They keep their value and run their onChange (and onSubmit) lists with their static current set; an input shows its value in the labels under it. No keyboard or list window is shown. Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A text field. Setting value runs onChange when it changes; Submit runs onSubmit. The characterLimit cuts the value.</summary>
public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;

	public int characterLimit;
	public OnValidate onValidate;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onCanceled = new List<EventDelegate>();

	[SerializeField] private string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set {
			string v = value ?? string.Empty;
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			UpdateLabels();
			Run(onChange);
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	public void Submit() { Run(onSubmit); }

	/// <summary>NGUI shows the value in the input's label, a UILabel under it; under a blank prefab, each one there.</summary>
	private void UpdateLabels()
	{
		foreach (Transform child in transform)
			foreach (var label in child.GetComponents<UILabel>()) label.text = mValue;
	}

	/// <summary>No on-screen keyboard is shown, so there is no focus to drop.</summary>
	public void RemoveFocus() { }

	private void Run(List<EventDelegate> list)
	{
		UIInput prev = current;
		current = this;
		try {
			EventDelegate.Execute(list);
		} finally {
			current = prev;
		}
	}
}

/// <summary>A drop-down list of strings: keeps items and the chosen value.</summary>
public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mSelectedItem;

	public string value { get { return mSelectedItem; } set { Set(value, true); } }

	public void AddItem(string text) { items.Add(text); }

	public void Set(string value, bool notify = true)
	{
		if (mSelectedItem == value) return;
		mSelectedItem = value;
		if (!notify) return;
		UIPopupList prev = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = prev;
		}
	}
}

/// <summary>A bar from 0 to 1, snapped to numberOfSteps when that is above 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value { get { return mValue; } set { Set(value, true); } }

	public void Set(float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);
		if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
		if (mValue == val) return;
		mValue = val;
		if (!notify) return;
		UIProgressBar prev = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = prev;
		}
	}
}

/// <summary>A progress bar the player can drag.</summary>
public class UISlider : UIProgressBar
{
}
