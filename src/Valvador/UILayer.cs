using System.Collections.Generic;
using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// Base of every view, popup, header, footer and sub-panel. ShowLayer runs OnFirstShow once,
	/// then OnShow, and then lets the UIManager activate the layer, so OnShow runs while the layer
	/// may still be inactive (StartCoroutineWhenActive covers that case).
	/// </summary>
	public abstract class UILayer : MonoBehaviour
	{
		private bool firstShown;
		private int loadingCount;
		private readonly List<KeyValuePair<string, object>> pendingCoroutines = new List<KeyValuePair<string, object>>();

		public abstract UILayerTypes LayerType { get; }

		/// <summary>
		/// A counted busy flag: every true must be matched by a false. Each change is reported to
		/// the UIManager, which shows its loading indicator while any count is held.
		/// </summary>
		public bool Loading
		{
			get
			{
				return loadingCount > 0;
			}
			set
			{
				var manager = UIManager.Instance;
				if (value)
				{
					loadingCount++;
					if (manager != null)
					{
						manager.OnBeginLoading(this);
					}
				}
				else if (loadingCount > 0)
				{
					loadingCount--;
					if (manager != null)
					{
						manager.OnEndLoading(this);
					}
				}
			}
		}

		private void Awake()
		{
			OnAwakeLayer();
		}

		private void OnEnable()
		{
			if (pendingCoroutines.Count > 0)
			{
				var pending = pendingCoroutines.ToArray();
				pendingCoroutines.Clear();
				foreach (var p in pending)
				{
					StartCoroutine(p.Key, p.Value);
				}
			}
			OnEnableLayer();
		}

		private void OnDisable()
		{
			OnDisableLayer();
		}

		internal virtual void ShowLayer()
		{
			if (!firstShown)
			{
				firstShown = true;
				OnFirstShow();
			}
			OnShow();
			var manager = UIManager.Instance;
			if (manager != null)
			{
				manager.ShowLayerInternal(this);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}

		public void HideLayer()
		{
			var manager = UIManager.Instance;
			if (manager != null)
			{
				manager.HideLayerInternal(this);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The back key, sent by the UIManager to the layer on top.
		/// </summary>
		internal virtual void OnEscapePressed()
		{
		}

		protected virtual void OnAwakeLayer()
		{
		}

		protected virtual void OnEnableLayer()
		{
		}

		protected virtual void OnDisableLayer()
		{
		}

		protected virtual void OnFirstShow()
		{
		}

		protected virtual void OnShow()
		{
		}

		/// <summary>
		/// Starts the coroutine by name now, or at the next OnEnable when the layer is inactive.
		/// </summary>
		public void StartCoroutineWhenActive(string methodName, object value = null)
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(methodName, value);
			}
			else
			{
				pendingCoroutines.Add(new KeyValuePair<string, object>(methodName, value));
			}
		}

		public GameObject Find(string path)
		{
			return UIUtils.Find(gameObject, path);
		}

		public GameObject Find(string format, params object[] args)
		{
			return UIUtils.Find(gameObject, format, args);
		}

		public T Find<T>(string path) where T : Component
		{
			return UIUtils.Find<T>(gameObject, path);
		}

		public T Find<T>(string format, params object[] args) where T : Component
		{
			return UIUtils.Find<T>(gameObject, format, args);
		}
	}
}
