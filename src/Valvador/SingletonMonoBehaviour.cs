using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// One component of type T per process. Instance returns the live one, takes one already placed
	/// in the scene, or creates a GameObject named after T that carries it; after DestroySingleton
	/// (or a scene change that destroys it) the next Instance creates a fresh one.
	/// </summary>
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}

		public static bool HasInstance
		{
			get { return instance != null; }
		}

		public static void DestroySingleton()
		{
			if (instance != null)
			{
				var go = instance.gameObject;
				instance.ReleaseInstance();
				Destroy(go);
			}
		}

		private void Awake()
		{
			if (instance != null && instance != this)
			{
				// A second copy (e.g. one placed in a scene loaded later) gives way to the live one.
				Destroy(this);
				return;
			}
			instance = (T)this;
			OnAwakeSingleton();
			OnInitialize();
		}

		private void OnDestroy()
		{
			if (ReferenceEquals(instance, this))
			{
				ReleaseInstance();
			}
		}

		private void ReleaseInstance()
		{
			instance = null;
			OnDestroySingleton();
		}

		protected virtual void OnAwakeSingleton()
		{
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnDestroySingleton()
		{
		}
	}
}
