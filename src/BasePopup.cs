/*
 * Base for popups whose controls are child objects found by path. A radio option counts as
 * selected when its "Check" child is active, either over an integer range or over the members of
 * an enum. A slider's 0–1 position maps to an integer range, with a "Value" label beside it
 * showing the number.
 */
using UnityEngine;
using System;

public class BasePopup : Valvador.NGUIPopup
{
	//
	// methods
	//
	protected int GetRadioValue(string name, int min, int max)
	{
		// The first option in min..max with an active Check wins, so if several are active the
		// lowest one is returned. If none are active, min is returned.
		for (int i = min; i <= max; ++i)
		{
			if (Find("{0}/{1}/Check", name, i).activeSelf)
				return i;
		}

		return min;
	}

	protected void SetRadioValue(string name, int min, int max, int value)
	{
		for (int i = min; i <= max; ++i)
		{
			// Every option in the range is switched, so exactly one Check stays active when value
			// is in range and none stays active when it is not.
			Find("{0}/{1}/Check", name, i).SetActive(i == value);
		}
	}

	protected void SetupRadio(string name, int min, int max)
	{
		for (int i = min; i <= max; ++i)
		{
			// This copies the loop variable so that each click handler captures its own option.
			// Without the copy, every handler would share the single for-loop variable and see max
			// + 1 after the loop ends.
			int value = i;
			EventDelegate.Set(Find<UIButton>("{0}/{1}", name, value).onClick, () => {
				SetRadioValue(name, min, max, value);
			});
		}
	}

	protected T GetRadioValue<T>(string name)
	{
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			if (Find("{0}/{1}/Check", name, value).activeSelf)
				return value;
		}

		// If no Check is active, the result is default(T), the enum's zero value.
		return default(T);
	}

	protected void SetRadioValue<T>(string name, T value)
	{
		foreach (T other in Enum.GetValues(typeof(T)))
		{
			Find("{0}/{1}/Check", name, other).SetActive(other.Equals(value));
		}
	}

	protected void SetupRadio<T>(string name)
	{
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			T temp = value;
			EventDelegate.Set(Find<UIButton>("{0}/{1}", name, value).onClick, () => {
				SetRadioValue(name, temp);
			});
		}
	}

	protected int GetSliderValue(string path, int min, int max)
	{
		var slider = Find<UISlider>("{0}/Slider", path);
		float value = slider.value;
		// For example, with min -50, max 50 and slider 0.5, this gives RoundToInt(50) - 50 = 0.
		return Mathf.RoundToInt(value * (max - min)) + min;
	}

	protected void SetSliderValue(string path, int value, int min, int max)
	{
		// This is the inverse of GetSliderValue. For example, value 120 with range 10..180 gives
		// (110/170) ≈ 0.647.
		Find<UISlider>("{0}/Slider", path).value = (float)(value - min) / (float)(max - min);
		Find<UILabel>("{0}/Value", path).text = value.ToString();
	}

	protected void RefreshSliderValue(string path, int min, int max)
	{
		Find<UILabel>("{0}/Value", path).text = GetSliderValue(path, min, max).ToString();
	}
}
