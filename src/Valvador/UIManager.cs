using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Valvador
{
	/// <summary>
	/// One per scene, on the root of the scene's UI. Views, popups, headers and footers are the
	/// layers placed under it (under the roots that GetLayerRoot names); they are looked up by type
	/// and never created here. It keeps the current view and the views before it, the stack of open
	/// popups, and a loading count that drives OnBeginLoading and OnEndLoading.
	/// </summary>
	public class UIManager : MonoBehaviour
	{
		// The view asked for by LoadLevel, shown by the manager of the scene that loads next.
		private static bool hasPendingView;
		private static string pendingViewName;
		private static object pendingViewParam;

		public int TargetFrameRate = 60;

		private readonly List<UIPopup> popups = new List<UIPopup>();
		private readonly List<UIView> viewHistory = new List<UIView>();
		private readonly Dictionary<Type, UILayer> layers = new Dictionary<Type, UILayer>();
		private UIView backTarget;
		private int loadingCount;

		private bool firstViewPending;
		private string firstViewName;
		private object firstViewParam;

		public static UIManager Instance { get; private set; }

		public UIView CurrentView { get; private set; }

		/// <summary>
		/// Open popups from the bottom up; top-most popups come last.
		/// </summary>
		public List<UIPopup> CurrentPopups
		{
			get { return popups; }
		}

		private UILayer TopLayer
		{
			get { return popups.Count > 0 ? popups[popups.Count - 1] : (UILayer)CurrentView; }
		}

		private void Awake()
		{
			Instance = this;
			firstViewPending = hasPendingView;
			firstViewName = pendingViewName;
			firstViewParam = pendingViewParam;
			hasPendingView = false;
			pendingViewName = null;
			pendingViewParam = null;
			UpdateTargetFrameRate();
			DataHttp.OnEndDataSync += OnEndDataSync;
			OnAwakeUI();
			StartCoroutine(ShowFirstView());
		}

		private void OnDestroy()
		{
			DataHttp.OnEndDataSync -= OnEndDataSync;
			OnDestroyUI();
			if (ReferenceEquals(Instance, this))
			{
				Instance = null;
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				EscapePressed();
			}
		}

		/// <summary>
		/// Tells the manager and its active layers which members a reply synced: "OnSyncUser",
		/// "OnSyncTeam", "OnSyncPlayers" ..., once per member, after the whole sync is applied.
		/// </summary>
		private void OnEndDataSync(List<DataSync> syncs)
		{
			var sent = new HashSet<string>();
			foreach (var sync in syncs)
			{
				var member = sync.path == null ? string.Empty : sync.path.TrimStart('/').Split('/')[0];
				if (member.Length > 0 && sent.Add(member))
				{
					BroadcastMessage("OnSync" + char.ToUpperInvariant(member[0]) + member.Substring(1), SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		protected virtual void OnAwakeUI()
		{
		}

		protected virtual void OnDestroyUI()
		{
		}

		public void UpdateTargetFrameRate()
		{
			Application.targetFrameRate = TargetFrameRate;
		}

		#region Layers
		public Transform GetLayerRoot(UILayerTypes layerType)
		{
			return transform.Find(layerType.ToString());
		}

		public T View<T>() where T : UIView
		{
			return FindLayer<T>();
		}

		public bool IsViewLoaded<T>() where T : UIView
		{
			return FindLayer<T>() != null;
		}

		public T Popup<T>() where T : UIPopup
		{
			return Popup<T>(false);
		}

		public T Popup<T>(bool topMost) where T : UIPopup
		{
			var popup = FindLayer<T>();
			if (popup != null && topMost)
			{
				popup.TopMost = true;
			}
			return popup;
		}

		public bool IsPopupLoaded<T>() where T : UIPopup
		{
			return FindLayer<T>() != null;
		}

		public T Header<T>() where T : UILayer
		{
			return FindLayer<T>();
		}

		public T Footer<T>() where T : UILayer
		{
			return FindLayer<T>();
		}

		private T FindLayer<T>() where T : UILayer
		{
			UILayer layer;
			if (layers.TryGetValue(typeof(T), out layer) && layer != null)
			{
				return (T)layer;
			}
			var found = GetComponentsInChildren<T>(true);
			if (found.Length == 0)
			{
				return null;
			}
			layers[typeof(T)] = found[0];
			return found[0];
		}

		public bool IsExistAcivePopup()
		{
			return popups.Exists(p => p != null && p.gameObject.activeSelf);
		}

		/// <summary>
		/// Hides every open popup; their openings end as closed without firing any handler.
		/// </summary>
		public void AllHidePopup()
		{
			for (int i = popups.Count - 1; i >= 0; i--)
			{
				if (i < popups.Count)
				{
					popups[i].HidePopup();
				}
			}
		}

		public void SendMessageToLayers(string methodName, object value, SendMessageOptions options)
		{
			var sent = new HashSet<GameObject>();
			foreach (var layer in GetComponentsInChildren<UILayer>(false))
			{
				if (sent.Add(layer.gameObject))
				{
					layer.gameObject.SendMessage(methodName, value, options);
				}
			}
		}

		internal void ShowLayerInternal(UILayer layer)
		{
			OnShowLayer(layer);
		}

		internal void HideLayerInternal(UILayer layer)
		{
			OnHideLayer(layer);
		}

		/// <summary>
		/// Activates the layer. A view replaces the current view, which is hidden and remembered for
		/// GoBack, and shows the scene's headers and footers; a popup goes on top of the popup stack (top-most popups above the others).
		/// </summary>
		protected virtual void OnShowLayer(UILayer layer)
		{
			var view = layer as UIView;
			var popup = layer as UIPopup;
			if (layer.LayerType == UILayerTypes.View && view != null)
			{
				var old = CurrentView;
				if (old != view)
				{
					var index = viewHistory.IndexOf(view);
					if (index >= 0)
					{
						viewHistory.RemoveRange(index, viewHistory.Count - index);
					}
					else if (old != null && view != backTarget)
					{
						viewHistory.Add(old);
					}
					backTarget = null;
					CurrentView = view;
					if (old != null)
					{
						OnHideLayer(old);
					}
				}
				layer.gameObject.SetActive(true);
				ShowBars();
			}
			else if (layer.LayerType == UILayerTypes.Popup && popup != null)
			{
				popups.Remove(popup);
				var oldTop = TopLayer;
				var index = popup.TopMost ? -1 : popups.FindIndex(p => p.TopMost);
				if (index < 0)
				{
					popups.Add(popup);
				}
				else
				{
					popups.Insert(index, popup);
				}
				layer.gameObject.SetActive(true);
				OnShowPopup(popup, oldTop);
			}
			else
			{
				layer.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The scene's headers and footers are shown again with each view, which they read
		/// (CommonButtons disables the button of the current view).
		/// </summary>
		private void ShowBars()
		{
			foreach (var type in new[] { UILayerTypes.Header, UILayerTypes.Footer })
			{
				var root = GetLayerRoot(type);
				if (root == null)
				{
					continue;
				}
				foreach (Transform child in root)
				{
					var bar = child.GetComponent<UILayer>();
					if (bar != null)
					{
						bar.ShowLayer();
					}
				}
			}
		}

		protected virtual void OnHideLayer(UILayer layer)
		{
			layer.gameObject.SetActive(false);
			var popup = layer as UIPopup;
			if (popup != null && popups.Remove(popup))
			{
				OnHidePopup(popup, TopLayer);
			}
			else if (layer == CurrentView)
			{
				CurrentView = null;
			}
		}

		protected virtual void OnShowPopup(UILayer popup, UILayer oldTop)
		{
		}

		protected virtual void OnHidePopup(UILayer popup, UILayer newTop)
		{
		}

		private void EscapePressed()
		{
			if (loadingCount > 0)
			{
				return;
			}
			UILayer top = popups.FindLast(p => p.IsOpen);
			if (top == null)
			{
				top = CurrentView;
			}
			if (top != null)
			{
				top.OnEscapePressed();
			}
		}

		/// <summary>
		/// Shows again the view that was current before this one, handing param to its Show.
		/// </summary>
		public virtual void GoBack(object param = null)
		{
			if (viewHistory.Count == 0)
			{
				return;
			}
			var previous = viewHistory[viewHistory.Count - 1];
			viewHistory.RemoveAt(viewHistory.Count - 1);
			backTarget = previous;
			ShowView(previous, param);
		}
		#endregion Layers

		#region Loading
		public void OnBeginLoading(UILayer layer)
		{
			if (loadingCount++ == 0)
			{
				OnBeginLoading();
			}
		}

		public void OnEndLoading(UILayer layer)
		{
			if (loadingCount > 0 && --loadingCount == 0)
			{
				OnEndLoading();
			}
		}

		protected virtual void OnBeginLoading()
		{
		}

		protected virtual void OnEndLoading()
		{
		}

		/// <summary>
		/// Holds the loading count until the request ends; on success calls back with its response.
		/// </summary>
		public Coroutine WaitForResponse<T>(HttpRequest req, Action<T> onResponse)
		{
			return StartCoroutine(DoWaitForResponse(req, onResponse));
		}

		private IEnumerator DoWaitForResponse<T>(HttpRequest req, Action<T> onResponse)
		{
			OnBeginLoading((UILayer)null);
			try
			{
				while (!req.State.IsFinal())
				{
					yield return null;
				}
			}
			finally
			{
				OnEndLoading((UILayer)null);
			}
			if (req.ResultState.IsOK() && onResponse != null)
			{
				onResponse(req.GetResponse<T>());
			}
		}
		#endregion Loading

		#region Scene
		public void LoadLevel(string sceneName)
		{
			LoadLevel(sceneName, null, null);
		}

		public void LoadLevel(string sceneName, object param)
		{
			LoadLevel(sceneName, null, param);
		}

		/// <summary>
		/// Loads the scene, then shows the view named viewName (the scene's first view when null)
		/// and hands param to its Show method.
		/// </summary>
		public void LoadLevel(string sceneName, string viewName, object param = null)
		{
			SetPendingView(viewName, param);
			SceneManager.LoadScene(sceneName);
		}

		public AsyncOperation LoadLevelAsync(string sceneName, string viewName, object param)
		{
			SetPendingView(viewName, param);
			return SceneManager.LoadSceneAsync(sceneName);
		}

		private static void SetPendingView(string viewName, object param)
		{
			hasPendingView = true;
			pendingViewName = viewName;
			pendingViewParam = param;
		}

		/// <summary>
		/// Runs one frame after Awake, once the scene's layers are all in place. Without a request
		/// from LoadLevel, a scene whose view is already shown is left as it is.
		/// </summary>
		private IEnumerator ShowFirstView()
		{
			yield return null;
			if (!firstViewPending && CurrentView != null)
			{
				yield break;
			}
			firstViewPending = false;
			var views = GetComponentsInChildren<UIView>(true);
			UIView view = null;
			if (!string.IsNullOrEmpty(firstViewName))
			{
				view = Array.Find(views, v => v.GetType().Name == firstViewName) ?? Array.Find(views, v => v.name == firstViewName);
				if (view == null)
				{
					Debug.LogError("UIManager: no view named " + firstViewName);
					yield break;
				}
			}
			else
			{
				view = Array.Find(views, v => v.gameObject.activeSelf) ?? (views.Length > 0 ? views[0] : null);
			}
			if (view == null)
			{
				yield break;
			}
			foreach (var other in views)
			{
				if (other != view && other != CurrentView && other.gameObject.activeSelf)
				{
					other.gameObject.SetActive(false);
				}
			}
			var param = firstViewParam;
			firstViewParam = null;
			ShowView(view, param);
		}

		/// <summary>
		/// Calls the view's method named Show as SendMessage would: one taking the parameter when
		/// there is one that fits, else one taking none.
		/// </summary>
		private static void ShowView(UIView view, object param)
		{
			MethodInfo none = null;
			MethodInfo one = null;
			foreach (var method in view.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != "Show" || method.IsGenericMethodDefinition)
				{
					continue;
				}
				var parameters = method.GetParameters();
				if (parameters.Length == 0)
				{
					if (none == null || method.DeclaringType.IsSubclassOf(none.DeclaringType))
					{
						none = method;
					}
				}
				else if (parameters.Length == 1)
				{
					var type = parameters[0].ParameterType;
					if (param == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(param))
					{
						if (one == null || method.DeclaringType.IsSubclassOf(one.DeclaringType))
						{
							one = method;
						}
					}
				}
			}
			if (one != null && (param != null || none == null))
			{
				one.Invoke(view, new object[] { param });
			}
			else if (none != null)
			{
				none.Invoke(view, null);
			}
			else
			{
				view.ShowLayer();
			}
		}
		#endregion Scene
	}
}
