/*
 * Stores objects in PlayerPrefs as JSON strings; an absent or empty key, or any parse failure,
 * returns the default, and write failures are logged rather than thrown.
 */
using UnityEngine;
using Valvador;
using Valvador.LitJson;
using System;

public static class PrefsUtils {
	public static T GetObject<T> (string key, T defaultValue = default(T)) {
		try {
			string json = PlayerPrefs.GetString(key);
			if (string.IsNullOrEmpty(json))
				return defaultValue;
			return JsonMapper.ToObject<T>(json);
		}
		catch (Exception e) {
			Debug.LogException(e);
			return defaultValue;
		}
	}
	
	public static void SetObject (string key, object value) {
		try {
			PlayerPrefs.SetString(key, JsonMapper.ToJson(value));
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
	}
}
