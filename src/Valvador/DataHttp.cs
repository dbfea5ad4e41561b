using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador.LitJson;
using HashTable = System.Collections.Hashtable;

namespace Valvador
{
	/// <summary>
	/// Static REST client that builds URLs from the configured host and root, sends requests
	/// through HttpRequestFactory, and mirrors results into local data through registered
	/// DataSyncProcessors. Each response may carry a list of sync entries (PUT, DELETE, EXPIRE)
	/// that are applied to the processors and announced through OnDataSync per entry and
	/// OnEndDataSync per batch. DataPanel renders keyed data as pooled child GameObjects, and
	/// DataRenderer is the MonoBehaviour base through which data changes arrive.
	/// </summary>
	public static class DataHttp
	{
		public delegate void HttpErrorHandler(HttpRequest request);
		public delegate void DataSyncHandler(DataSync sync);
		public delegate void EndDataSyncHandler(List<DataSync> syncs);

		public static event HttpErrorHandler OnHttpError;
		public static event DataSyncHandler OnDataSync;
		public static event EndDataSyncHandler OnEndDataSync;

		public static string PostActionFieldName = "action";
		/// <summary>
		/// Selects how Post encodes its body: Json puts the action in the query string, any other
		/// value sends it as the first form field.
		/// </summary>
		public static PostContentTypes PostContentType = PostContentTypes.Json;

		/// <summary>
		/// Searched in registration order under a lock; for every lookup, put or delete, the first
		/// processor that accepts the path wins.
		/// </summary>
		private static List<DataSyncProcessor> processors = new List<DataSyncProcessor>();

		public static string ApiHttpsHostAndPort;
		public static string ApiHttpHostAndPort;
		public static string ApiRoot;

		public static void AddSyncPath(Type dataType, string memberName)
		{
			lock (processors)
			{
				processors.Add(new DataSyncProcessor(dataType, memberName));
			}
		}

		public static void AddSyncPath(object obj, string memberName)
		{
			lock (processors)
			{
				processors.Add(new DataSyncProcessor(obj, memberName));
			}
		}

		public static Type GetDataType(string path)
		{
			Type type = null;
			lock (processors)
			{
				foreach (DataSyncProcessor processor in processors)
				{
					type = processor.GetDataType(path);
					if (type != null) break;
				}
			}
			return type;
		}

		/// <summary>
		/// Returns true when some processor accepted the value; the Get handler uses this to decide
		/// whether to announce a sync.
		/// </summary>
		private static bool SetDataValue(string path, object value)
		{
			lock (processors)
			{
				foreach (DataSyncProcessor processor in processors)
				{
					if (processor.Put(path, value))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static bool DeleteDataValue(string path)
		{
			lock (processors)
			{
				foreach (DataSyncProcessor processor in processors)
				{
					if (processor.Delete(path))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps a single locally applied PUT as a one-entry batch, so listeners see the same event
		/// pair a server response would produce.
		/// </summary>
		private static void FireDataSync(string path, object value)
		{
			List<DataSync> syncs = new List<DataSync>();
			var sync = new DataSync
			{
				method = DataSyncMethods.PUT,
				path = path,
				value = value,
			};
			syncs.Add(sync);
			if (OnDataSync != null)
			{
				OnDataSync(sync);
			}
			if (OnEndDataSync != null)
			{
				OnEndDataSync(syncs);
			}
		}


		public static void FireHttpError(HttpRequest req)
		{
			if (OnHttpError != null)
			{
				OnHttpError(req);
			}
		}

		/// <summary>
		/// Acts only once the request reaches a final state. Successful non-GET responses are
		/// parsed as T and their sync list applied, and failures raise OnHttpError. Exceptions
		/// thrown by parsing or listeners are logged and not rethrown.
		/// </summary>
		private static void CommonRestRequestHandler<T>(HttpRequest req) where T : DataSyncResponse
		{
			try
			{
				if (req.State.IsFinal())
				{
					if (req.ResultState.IsOK())
					{
						if (req.Method != "GET")
						{
							T response = req.ResponseJson<T>();
							HandleDataSyncResponse(req.Url, req.Tag as string, response);
						}
					}
					else
					{
						FireHttpError(req);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static void HandleDataSyncResponse(string url, string baseDataPath, DataSyncResponse response)
		{
			if (response != null && response.sync != null)
			{
				foreach (var sync in response.sync)
				{
					switch (sync.method)
					{
					// The value is removed from the first processor that owns the path.
					case DataSyncMethods.DELETE:
						DeleteDataValue(sync.path);
						break;
					case DataSyncMethods.PUT:
						SetDataValue(sync.path, sync.value);
						break;
					case DataSyncMethods.EXPIRE:
						// do nothing
						break;
					}
					// Raised for every entry, including EXPIRE entries and entries no processor
					// accepted.
					if (OnDataSync != null)
					{
						OnDataSync(sync);
					}
				}
				if (OnEndDataSync != null)
				{
					OnEndDataSync(response.sync);
				}
			}
		}

		/// <summary>
		/// Uses https when an HTTPS host is configured, otherwise http. ApiRoot loses its trailing
		/// slashes and path is appended directly, so path must supply its own leading '/'. For
		/// example, ApiRoot "/v1/" and path "/users" give "/v1/users" after the host.
		/// </summary>
		private static Uri ToUri(string path)
		{
			bool cond2 = string.IsNullOrEmpty(ApiHttpsHostAndPort);
			string url = (cond2 ? "http" : "https") + "://" +
				(cond2 ? ApiHttpHostAndPort : ApiHttpsHostAndPort) +
				(ApiRoot ?? string.Empty).TrimEnd('/') + path;
			return new Uri(url);
		}

		public static HttpRequest Get(string path, Type expectedResponseJsonType = null, bool useJsonUtility = false)
		{
			var request = HttpRequestFactory.Open("GET", ToUri(path));
			request.UseJsonUtility = useJsonUtility;
			request.ExpectedResponseJsonType = expectedResponseJsonType;
			request.OnStateChange += CommonRestRequestHandler<DataSyncResponse>;
			// A GET's own response body is parsed as expectedResponseJsonType and stored at the
			// request path; the sync events fire only if a processor accepted that path.
			request.OnStateChange += (req) =>
			{
				if (req.ResultState.IsOK())
				{
					object response = req.ResponseJson(expectedResponseJsonType);
					if (SetDataValue(path, response))
					{
						FireDataSync(path, response);
					}
				}
			};
			request.Send();
			return request;
		}

		public static HttpRequest Put<T>(string path, object value) where T : DataSyncResponse
		{
			var request = HttpRequestFactory.Open("PUT", ToUri(path));
			request.OnStateChange += CommonRestRequestHandler<T>;
			// After a successful PUT, the value that was sent is stored locally; the response body
			// is not used for this.
			request.OnStateChange += (req) =>
			{
				if (req.ResultState.IsOK())
				{
					SetDataValue(path, value);
				}
			};
			request.SendObject(value);
			return request;
		}
		
		public static HttpRequest Put(string path, object value)
		{
			return Put<DataSyncResponse>(path, value);
		}

		public static HttpRequest Delete(string path)
		{
			var request = HttpRequestFactory.Open("DELETE", ToUri(path));
			request.OnStateChange += CommonRestRequestHandler<DataSyncResponse>;
			request.OnStateChange += (req) =>
			{
				if (req.ResultState.IsOK())
				{
					DeleteDataValue(path);
				}
			};
			request.Send();
			return request;
		}

		public static HttpRequest Post<T>(string path, string method, params object[] parameters) where T : DataSyncResponse
		{
			object content = null;
			string methodInUrl = string.Empty;
			if (parameters != null)
			{
				// When parameters is null, no body is sent and no action is added to the URL or
				// the form.
				var kvs = new KeyValueList(parameters);
				if (PostContentType == PostContentTypes.Json)
				{
					// The action is URL-escaped into the query string; with the default field name
					// and method "buy", the path gets "?action=buy" appended.
					methodInUrl = "?" + PostActionFieldName + "=" + WWW.EscapeURL(method);
					// A single parameter is sent as the whole JSON body; several are first turned
					// into a hashtable through KeyValueList.
					if (parameters.Length == 1)
					{
						content = parameters[0];
					}
					else
					{
						content = kvs.ToHashtable();
					}
				}
				else
				{
					kvs.Insert(0, PostActionFieldName, method);
					content = kvs.ToForm();
				}
			}

			var request = HttpRequestFactory.Open("POST", ToUri(path + methodInUrl));
			request.ExpectedResponseJsonType = typeof(T);
			request.OnStateChange += CommonRestRequestHandler<T>;
			request.SendObject(content);
			return request;
		}

		public static HttpRequest Post(string path, string method, params object[] parameters)
		{
			return Post<DataSyncResponse>(path, method, parameters);
		}
	}


	/// <summary>
	/// Keeps one child GameObject per data key: OnDataChange flattens the data into items,
	/// UpdateItems reuses or creates a child for each key and pools the rest, and FlushPool trims
	/// the pool to ItemPoolSize. Listeners registered at panel level are attached to every active
	/// child and stripped again when a child is pooled.
	/// </summary>
	public abstract class DataPanel : DataRenderer
	{
		public delegate bool FilterDelegate(object value);

		public delegate void RenderItemDelegate(GameObject go, object value);

		public delegate void CreateItemDelegate(GameObject go);

		public FilterDelegate Filter { get; set; }

		public RenderItemDelegate RenderItem { get; set; }

		public CreateItemDelegate OnCreateItem { get; set; }

		public GameObject ItemPrefab;

		public string ItemPrefabPath;
		public int ItemPoolSize;

        protected Dictionary<string, object> items = new Dictionary<string, object>();
        private bool binded;

		private List<DataEvents> OnChildEvent = new List<DataEvents>();

        private List<GameObject> itemPool = new List<GameObject>();
        private Dictionary<string, GameObject> children = new Dictionary<string, GameObject>();

		/// <summary>
		/// Applies the listener to existing children at once, adding a DataEventSource where
		/// missing; children created later get it through CreateChild.
		/// </summary>
		public void AddChildEventListener(DataEvents listener)
		{
			OnChildEvent.Add(listener);
			foreach (GameObject child in children.Values)
			{
				DataEventSource des = child.GetComponent<DataEventSource>();
				if (des == null) des = child.AddComponent<DataEventSource>();
				des.OnEvent.Add(listener);
			}
		}

		public void RemoveChildEventListener(DataEvents listener)
		{
			OnChildEvent.Remove(listener);
			foreach (GameObject child in children.Values)
			{
				DataEventSource des = child.GetComponent<DataEventSource>();
				if (des != null)
				{
					des.OnEvent.Remove(listener);
				}
			}
		}

		public void RemoveAllChildEventListener()
		{
			OnChildEvent.Clear();
			foreach (GameObject child in children.Values)
			{
				DataEventSource des = child.GetComponent<DataEventSource>();
				if (des != null)
				{
					des.OnEvent.Clear();
				}
			}
		}

		/// <summary>
		/// Loads the prefab from ItemPrefabPath on first use and caches it in ItemPrefab.
		/// </summary>
		protected GameObject GetItemPrefab()
		{
			if (ItemPrefab == null && !string.IsNullOrEmpty(ItemPrefabPath))
			{
				ItemPrefab = ResourceLoader.Load<GameObject>(ItemPrefabPath);
			}
			return ItemPrefab;
		}

        public GameObject GetChild(int index)
        {
            return GetChild(index.ToString());
        }

		protected GameObject GetChild(string key)
		{
			GameObject child;
			if (children.TryGetValue(key, out child))
			{
				return child;
			}
			return null;
		}

        /// <summary>
        /// Parents the new instance under the panel with an identity local transform and the
        /// panel's layer. OnCreateItem runs only for fresh instances, not for children taken from
        /// the pool.
        /// </summary>
        protected virtual GameObject InstantiateChild()
        {
            var child = MonoBehaviour.Instantiate(GetItemPrefab());
            Transform t = child.transform;
            t.parent = this.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            child.layer = gameObject.layer;
			if (OnCreateItem != null)
			{
				OnCreateItem(child);
			}
            return child;
        }

		protected GameObject CreateChild(string key)
		{
			var itemp = GetItemPrefab();
			// Names are "<prefabName>-<key>", so DequeuePool can hand a key back the same object
			// it used before; for example, key "3" with prefab "Row" gives "Row-3".
			string childName = string.Format("{0}-{1}", itemp == null ? "Item" : itemp.name, key);
			GameObject child = DequeuePool(childName) ?? InstantiateChild();

			if (child.name != childName)
			{
				child.name = childName;
			}
			if (OnChildEvent.Count > 0)
			{
				DataEventSource des = child.GetComponent<DataEventSource>();
				if (des == null) des = child.AddComponent<DataEventSource>();
				des.OnEvent.AddRange(OnChildEvent);
			}
			children[key] = child;
			child.SetActive(true);

			return child;
		}

		/// <summary>
		/// Every key must be present in children, because the indexer throws for a missing key.
		/// </summary>
		protected void EnqueueIn(IEnumerable<string> keys)
		{
			foreach (string key in keys)
			{
				EnqueuePool(children[key]);
				children.Remove(key);
			}
		}

		protected void EnqueueNotIn(IEnumerable<string> keys)
		{
			// Keys to remove are collected first, because children cannot be modified while it is
			// being enumerated.
			List<string> needRemoveKeys = new List<string>();
			foreach (string childKey in children.Keys)
			{
				bool matched = false;
				foreach (string key in keys)
				{
					if (key == childKey)
					{
						matched = true;
						break;
					}
				}
				if (!matched)
				{
					needRemoveKeys.Add(childKey);
				}
			}
			EnqueueIn(needRemoveKeys);
		}


		protected void EnqueueAll()
		{
			foreach (GameObject child in children.Values)
			{
				EnqueuePool(child);
			}
			children.Clear();
		}

		/// <summary>
		/// Removes the panel-level listeners so that CreateChild, which appends them again, does
		/// not register them twice on a reused object.
		/// </summary>
		protected void EnqueuePool(GameObject child)
		{
			DataEventSource des = child.GetComponent<DataEventSource>();
			if (des != null)
			{
				des.OnEvent.RemoveAll(OnChildEvent.Contains);
			}
			itemPool.Add(child);
		}

		/// <summary>
		/// Prefers the pooled object with the exact name, otherwise takes the last one. For a pool
		/// [Row-0, Row-3], "Row-3" returns index 1, "Row-7" falls back to index 1 as well, and an
		/// empty pool returns null.
		/// </summary>
		protected GameObject DequeuePool(string childName = null)
		{
			int index = -1;
			if (!string.IsNullOrEmpty(childName))
			{
				index = itemPool.FindIndex((GameObject c) => c.name == childName);
			}
			if (index < 0)
			{
				index = itemPool.Count - 1;
			}
			if (index < 0)
			{
				return null;
			}
			var child = itemPool[index];
			itemPool.RemoveAt(index);
			return child;
		}

		protected void FlushPool()
		{
			// Extra pooled objects beyond ItemPoolSize are destroyed; ItemPoolSize 0 destroys them
			// all. The ones that remain are hidden.
			while (itemPool.Count > ItemPoolSize)
			{
				MonoBehaviour.Destroy(DequeuePool());
			}
			itemPool.ForEach(go => go.SetActive(false));
		}

		protected void UpdateItemData(object value)
		{
			items.Clear();
			if (value != null)
			{
				if (value is IList)
				{
                    ListDataAccessor accessor = null;
					if (accessor != null && accessor.IsKeyedList)
					{
                        foreach (var item in (value as IList))
						{
							if (Filter != null && !Filter(item)) continue;
                            items.Add(accessor.GetKeyedListItemKey(item).ToString(), item);
						}
					}
					else
					{
                        // List items are keyed by their original index, so filtering leaves gaps:
                        // [a, b, c] with b filtered out yields keys "0" and "2".
                        int count = (value as IList).Count;
						for (int i = 0; i < count; i++)
						{
                            object item = (value as IList)[i];
							if (Filter != null && !Filter(item)) continue;
							items.Add(i.ToString(), item);
						}
					}
				}
				else if (value is IDictionary)
				{
                    foreach (DictionaryEntry kv in (value as IDictionary))
					{
						if (Filter != null && !Filter(kv.Value)) continue;
						// Dictionary.Add throws if two source keys have the same ToString text.
						items.Add(kv.Key.ToString(), kv.Value);
					}
				}
				else
				{
					// Any value that is neither a list nor a dictionary becomes a single item
					// under the key ".".
					items.Add(".", value);
				}
			}
		}

		internal override void OnDataChange(object value)
		{
			binded = false;
			UpdateItemData(value);
			UpdateItems();
		}

		protected virtual void UpdateItem(int index, string key, GameObject child)
		{
            // Rendering happens only while binded is false; OnDataChange clears it before each
            // update.
            if (!binded)
            {
                var data = items[key];
                var holder = child.GetComponent<DataHolder>();
                if (holder != null)
                {
                    holder.Data = data;
                    holder.Index = index;
                    holder.Key = key;
                }
                if (RenderItem != null)
                {
                    RenderItem(child, data);
                }
            }
		}

        protected virtual void OnEndDataChange()
        {
            
        }

        protected virtual void UpdateItems()
        {
			var keys = items.Keys;
			int index = 0;
			// Children whose keys vanished are pooled first, so CreateChild can reuse them in the
			// loop below. Index counts keys in the dictionary's enumeration order.
			EnqueueNotIn(keys);
			foreach (string key in keys)
			{
				UpdateItem(index++, key, GetChild(key) ?? CreateChild(key));
			}
            FlushPool();
            OnEndDataChange();
        }

        /// <summary>
        /// Pools every transform child not already pooled, including children the panel never
        /// created, then forgets all keyed children.
        /// </summary>
        public void EnqueueAllChildren()
        {
            int childCount = transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                var go = transform.GetChild(i).gameObject;
                if (!itemPool.Contains(go))
                {
                    EnqueuePool(go);
                }
            }
            children.Clear();
            FlushPool();
        }

        /// <summary>
        /// Linear search using Equals on each holder's Data; a null value matches the first holder
        /// whose Data is null.
        /// </summary>
        public DataHolder FindDataHolder(object value)
        {
            foreach (var child in children.Values)
            {
                var dh = child.GetComponent<DataHolder>();
                if (dh != null)
                {
                    if (value == null)
                    {
                        if (dh.Data == null)
                        {
                            return dh;
                        }
                    }
                    else if (value.Equals(dh.Data))
                    {
                        return dh;
                    }
                }
            }
            return null;
        }

        public virtual void Redraw()
        {
            UpdateItems();
        }

        /// <summary>
        /// Applies render to current children with their stored data, without rebuilding them.
        /// </summary>
        public void Redraw(RenderItemDelegate render)
        {
            if (binded) return;
            foreach (var child in children)
            {
                render(child.Value, items[child.Key]);
            }
        }
	}


    /// <summary>
    /// Base for components that receive data through OnDataChange and OnClear; it also offers
    /// transform lookups that return null when the path is not found.
    /// </summary>
    public abstract class DataRenderer : MonoBehaviour
    {
        private void OnDestroy()
        {
            OnDestoryDataRenderer();
        }

        protected virtual void OnDestoryDataRenderer()
        {

        }


        internal virtual void OnDataChange(object value)
        {
        }

        internal virtual void OnClear()
        {
        }

        public GameObject Find(string path)
        {
            var t = transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        public GameObject Find(string format, params object[] args)
        {
            return Find(string.Format(format, args));
        }

		public T Find<T>(string path) where T : UnityEngine.Component
		{
			var t = transform.Find(path);
			return t == null ? null : t.GetComponent<T>();
		}

		public T Find<T>(string format, params object[] args) where T : UnityEngine.Component
		{
			return Find<T>(string.Format(format, args));
		}
    }
}
