using System.Collections.Generic;
using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// Child lookups by path relative to a GameObject or component: null when nothing is there, and
	/// the object itself for an empty path. GameObjectExtensions offers them as go.Find(path).
	/// </summary>
	public static class UIUtils
	{
		public static GameObject Find(GameObject go, string path)
		{
			var t = FindTransform(go.transform, path);
			return t == null ? null : t.gameObject;
		}

		public static GameObject Find(GameObject go, string format, params object[] args)
		{
			return Find(go, string.Format(format, args));
		}

		public static T Find<T>(GameObject go, string path = null) where T : Component
		{
			var t = FindTransform(go.transform, path);
			return t == null ? null : t.GetComponent<T>();
		}

		public static T Find<T>(GameObject go, string format, params object[] args) where T : Component
		{
			return Find<T>(go, string.Format(format, args));
		}

		public static GameObject Find(Component component, string path)
		{
			return Find(component.gameObject, path);
		}

		public static GameObject Find(Component component, string format, params object[] args)
		{
			return Find(component.gameObject, string.Format(format, args));
		}

		public static T Find<T>(Component component, string path) where T : Component
		{
			return Find<T>(component.gameObject, path);
		}

		public static T Find<T>(Component component, string format, params object[] args) where T : Component
		{
			return Find<T>(component.gameObject, string.Format(format, args));
		}

		private static Transform FindTransform(Transform root, string path)
		{
			return string.IsNullOrEmpty(path) ? root : root.Find(path);
		}

		/// <summary>
		/// Every T below root (inactive ones too) on an object with the given name.
		/// </summary>
		public static List<T> FindAll<T>(Transform root, string name) where T : Component
		{
			var found = new List<T>();
			foreach (var c in root.GetComponentsInChildren<T>(true))
			{
				if (c.name == name)
				{
					found.Add(c);
				}
			}
			return found;
		}

		/// <summary>
		/// The first T on the object or on one of its parents.
		/// </summary>
		public static T FindInParents<T>(GameObject go) where T : Component
		{
			// A search: it gives no blank object a T, as GetComponent would.
			return go.GetComponentInParent<T>(true);
		}

		/// <summary>
		/// The path of names from the scene root, e.g. "UI/View/LobbyView".
		/// </summary>
		public static string GetFullPath(Transform t)
		{
			var path = t.name;
			for (var p = t.parent; p != null; p = p.parent)
			{
				path = p.name + "/" + path;
			}
			return path;
		}

		/// <summary>
		/// Instantiates prefab under parent with a local identity transform and the parent's layer.
		/// </summary>
		public static GameObject Instantiate(GameObject prefab, Transform parent, string name = null)
		{
			var go = Object.Instantiate(prefab);
			var t = go.transform;
			t.parent = parent;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.gameObject.layer;
			if (name != null)
			{
				go.name = name;
			}
			return go;
		}
	}
}
