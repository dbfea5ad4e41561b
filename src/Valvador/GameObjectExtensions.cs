/*
 * Wraps UIUtils lookups and instantiation as extension methods on GameObject, Component and
 * Transform; each passes its arguments straight through, so results and null handling are those of
 * UIUtils.
 */
using UnityEngine;
using Valvador;

/// <summary>
/// UIUtils as extension methods (go.Find(path), t.Find&lt;UILabel&gt;(path), prefab.Instantiate(parent)).
/// They are in the global namespace because files that do not import Valvador call them too.
/// </summary>
public static class GameObjectExtensions
{
	public static GameObject Find(this GameObject go, string path)
	{
		return UIUtils.Find(go, path);
	}

	/// <summary>
	/// A call with only a path string binds to the overload above, because C# prefers the form
	/// without an expanded params array.
	/// </summary>
	public static GameObject Find(this GameObject go, string format, params object[] args)
	{
		return UIUtils.Find(go, format, args);
	}

	public static T Find<T>(this GameObject go, string path = null) where T : Component
	{
		return UIUtils.Find<T>(go, path);
	}

	public static T Find<T>(this GameObject go, string format, params object[] args) where T : Component
	{
		return UIUtils.Find<T>(go, format, args);
	}

	public static T Find<T>(this Component component, string path) where T : Component
	{
		return UIUtils.Find<T>(component, path);
	}

	public static T Find<T>(this Component component, string format, params object[] args) where T : Component
	{
		return UIUtils.Find<T>(component, format, args);
	}

	public static GameObject Instantiate(this GameObject prefab, Transform parent, string name = null)
	{
		return UIUtils.Instantiate(prefab, parent, name);
	}

	/// <summary>
	/// Acts on the Transform's whole GameObject, so its children are hidden or shown with it.
	/// </summary>
	public static void SetActive(this Transform t, bool value)
	{
		t.gameObject.SetActive(value);
	}
}
