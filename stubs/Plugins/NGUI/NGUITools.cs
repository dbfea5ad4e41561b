// Stand-in for the NGUI plug-in: NGUITools, NGUIMath, Localization and RealTime, the static helpers. Written from the project's callers.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	/// <summary>A new empty child object named "GameObject" on the parent's layer, at the parent's origin.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject("GameObject");
		Attach(parent, go, parent != null ? parent.layer : go.layer);
		return go;
	}

	/// <summary>A clone of the prefab under the parent, keeping the prefab's name, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return AddChild(parent, prefab, parent != null ? parent.layer : prefab.layer);
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab, int layer)
	{
		var go = Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go, layer);
		return go;
	}

	private static void Attach(GameObject parent, GameObject go, int layer)
	{
		if (parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		go.layer = layer;
	}

	/// <summary>The first camera that draws the layer, or null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0) return main;
		foreach (var cam in Object.FindObjectsOfType<Camera>()) {
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>The box around the corners of the active widgets under t (t included), in t's space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool any = false;
		var b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (var w in t.GetComponentsInChildren<UIWidget>()) {
			if (!w.enabled) continue;
			foreach (var corner in w.worldCorners) {
				Vector3 p = t.InverseTransformPoint(corner);
				if (!any) {
					b = new Bounds(p, Vector3.zero);
					any = true;
				} else {
					b.Encapsulate(p);
				}
			}
		}
		return b;
	}
}

/// <summary>
/// The text table. It loads on first use through loadFunction("Localization") or else the
/// TextAsset Resources/Localization: CSV with a header "KEY,Language1,Language2...", then one key
/// a line, quoted fields allowed, "\n" read as a line break. Get answers the key itself when the
/// table has no text for it.
/// </summary>
public static class Localization
{
	public delegate byte[] LoadFunction(string path);

	public static LoadFunction loadFunction;
	public static bool localizationHasBeenSet;

	private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	private static string[] mLanguages = new string[0];
	private static string mLanguage;
	private static int mLanguageIndex = -1;

	public static Dictionary<string, string[]> dictionary
	{
		get {
			if (!localizationHasBeenSet) LoadDictionary();
			return mDictionary;
		}
	}

	public static string[] knownLanguages
	{
		get {
			if (!localizationHasBeenSet) LoadDictionary();
			return mLanguages;
		}
	}

	/// <summary>The column that Get reads. Setting it tells every UI root "OnLocalize".</summary>
	public static string language
	{
		get {
			if (!localizationHasBeenSet) LoadDictionary();
			if (mLanguage == null && mLanguages.Length > 0) SelectLanguage(mLanguages[0]);
			return mLanguage;
		}
		set {
			if (!localizationHasBeenSet) LoadDictionary();
			if (mLanguage == value) return;
			SelectLanguage(value);
			UIRoot.Broadcast("OnLocalize");
		}
	}

	private static void SelectLanguage(string name)
	{
		mLanguage = name;
		mLanguageIndex = System.Array.IndexOf(mLanguages, name);
	}

	private static void LoadDictionary()
	{
		localizationHasBeenSet = true;
		byte[] bytes = loadFunction != null ? loadFunction("Localization") : null;
		if (bytes == null) {
			var asset = Resources.Load<TextAsset>("Localization");
			if (asset != null) bytes = asset.bytes;
		}
		if (bytes != null) LoadCSV(bytes);
	}

	/// <summary>Replaces the table with the CSV text; false when it has no header.</summary>
	public static bool LoadCSV(byte[] bytes)
	{
		List<List<string>> rows = ReadCSV(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
		if (rows.Count == 0 || rows[0].Count < 2) return false;
		localizationHasBeenSet = true;
		List<string> header = rows[0];
		mLanguages = header.GetRange(1, header.Count - 1).ToArray();
		mDictionary = new Dictionary<string, string[]>();
		for (int r = 1; r < rows.Count; ++r) {
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			var values = new string[mLanguages.Length];
			for (int i = 0; i < values.Length; ++i) {
				values[i] = i + 1 < row.Count ? row[i + 1].Replace("\\n", "\n") : string.Empty;
			}
			mDictionary[row[0]] = values;
		}
		SelectLanguage(mLanguage != null ? mLanguage : mLanguages[0]);
		return true;
	}

	private static List<List<string>> ReadCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; ++i) {
			char c = text[i];
			if (quoted) {
				if (c == '"') {
					if (i + 1 < text.Length && text[i + 1] == '"') {
						field.Append('"');
						++i;
					} else {
						quoted = false;
					}
				} else {
					field.Append(c);
				}
			} else if (c == '"') {
				quoted = true;
				any = true;
			} else if (c == ',') {
				row.Add(field.ToString());
				field.Length = 0;
				any = true;
			} else if (c == '\n' || c == '\r') {
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (any || field.Length > 0) {
					row.Add(field.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				any = false;
			} else {
				field.Append(c);
			}
		}
		if (any || field.Length > 0) {
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}

	public static bool Exists(string key)
	{
		return key != null && dictionary.ContainsKey(key);
	}

	public static string Get(string key)
	{
		if (key == null) return null;
		string[] values;
		if (language == null) return key;
		if (mLanguageIndex >= 0 && mDictionary.TryGetValue(key, out values) && mLanguageIndex < values.Length && !string.IsNullOrEmpty(values[mLanguageIndex])) {
			return values[mLanguageIndex];
		}
		return key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}
}

public static class RealTime
{
	/// <summary>Seconds since start, not scaled by Time.timeScale.</summary>
	public static float time { get { return Time.realtimeSinceStartup; } }
}
