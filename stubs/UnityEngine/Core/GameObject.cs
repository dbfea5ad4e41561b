// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation down the hierarchy, tags,
// Find, messages). Written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_blank;          // stands for a prefab instance whose content isn't shipped (BlankContent)
        internal SceneData m_scene;     // the scene of a root object
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_go = this;
            m_components.Add(m_transform);
            SceneManager.AddRoot(this, null);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        // A GameObject outside every scene (the first step of Instantiate).
        internal GameObject(bool bare)
        {
            m_transform = new Transform();
            m_transform.m_go = this;
            m_components.Add(m_transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed) return false;
                var p = m_transform?.m_parent;
                return p is null ? !m_isAsset : p.m_go.activeInHierarchy;
            }
        }

        public Scene scene
        {
            get
            {
                var t = m_transform;
                while (t.m_parent is not null) t = t.m_parent;
                return new Scene(t.m_go.m_scene);
            }
        }

        public bool CompareTag(string tag) => m_tag == tag;

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            if (before != activeInHierarchy) Propagate(this, activeInHierarchy);
        }

        // Runs OnEnable/Awake or OnDisable down the part of the tree whose state changed.
        internal static void Propagate(GameObject go, bool active)
        {
            if (go.m_destroyed || go.activeInHierarchy != active || (active && SceneManager.HoldsActivation)) return;
            foreach (var c in go.m_components.ToArray())
            {
                if (go.activeInHierarchy != active) return;
                if (!c.IsAlive) continue;
                if (active) c.EngineActivate();
                else
                {
                    c.EngineDeactivate();
                    if (c is MonoBehaviour mb) CoroutineRunner.StopAll(mb);
                }
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (child.m_go.m_activeSelf) Propagate(child.m_go, active);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type");
                return null;
            }
            if (componentType == typeof(Transform)) return m_transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && FindComponent(rt) is null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_go = this;
            // Under a blank object, a component of a subclass of one that a lookup added there takes that one's
            // place with its fields: the prefab held the subclass, which the lookup of its base class stood for.
            var stood = m_blank ? m_components.Find(o => o.m_blankAdded && !o.m_destroyed && o.GetType() != componentType && o.GetType().IsAssignableFrom(componentType)) : null;
            if (stood is not null) BlankContent.TakePlace(stood, c);
            else m_components.Add(c);
            if (m_blank) BlankContent.FillReferences(c);
            if (activeInHierarchy && !SceneManager.HoldsActivation) c.EngineActivate();
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            if (c is null && m_blank && BlankContent.Addable(type) is Type t && (c = AddComponent(t)) is not null) c.m_blankAdded = true;
            return c;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components)
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            foreach (var ch in go.m_transform.m_children)
            {
                Collect(ch.m_go, type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(this, type, includeInactive, l, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(this, type, includeInactive, l, false);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<Component>();
            Collect(this, typeof(T), includeInactive, l, false);
            var r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
            return r;
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_transform; t is not null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_go.activeInHierarchy) continue;
                var c = t.m_go.FindComponent(type);
                if (c is not null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            for (var t = m_transform; t is not null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_go.activeInHierarchy) continue;
                l.AddRange(t.m_go.GetComponents(type));
            }
            return l.ToArray();
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var l = new List<T>();
            foreach (var c in GetComponentsInParent(typeof(T), includeInactive)) l.Add((T)(object)c);
            return l.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = m_transform; t is not null; t = t.m_parent) any |= t.m_go.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool any = go.Deliver(methodName, value);
            foreach (var ch in go.m_transform.m_children.ToArray()) any |= Broadcast(ch.m_go, methodName, value);
            return any;
        }

        // Calls the method on every script of this object; messages don't reach inactive objects.
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (var c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || !c.IsAlive) continue;
                var m = Messages.FindFor(c.GetType(), methodName, value, out object[] args);
                if (m == null) continue;
                any = true;
                Messages.Invoke(m, c, args, c);
            }
            return any;
        }

        // ---- lifetime ----
        internal override void DestroyNow()
        {
            if (m_destroyed || m_destroying) return;
            DestroyTree(this);
            m_transform.m_parent?.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            SceneManager.RemoveRoot(this);
        }

        static void DestroyTree(GameObject go)
        {
            go.m_destroying = true;
            foreach (var c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                c.m_destroying = true;
                c.EngineDeactivate();
                c.EngineDestroy();
            }
            foreach (var ch in go.m_transform.m_children.ToArray()) DestroyTree(ch.m_go);
            foreach (var c in go.m_components) c.m_destroyed = true;
            go.m_destroyed = true;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in EngineLoop.AllGameObjects(false))
            {
                if (go.name != first) continue;
                if (rooted && go.m_transform.m_parent is not null) continue;
                if (slash < 0) return go;
                var t = go.m_transform.Find(path.Substring(slash + 1));
                if (t is not null && t.m_go.activeInHierarchy) return t.m_go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineLoop.AllGameObjects(false)) if (go.m_tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in EngineLoop.AllGameObjects(false)) if (go.m_tag == tag) l.Add(go);
            return l.ToArray();
        }
    }
}
