// Stand-in for the NGUI plug-in: EventDelegate, the callback lists of buttons, toggles, inputs and tweens. Written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One entry of a callback list: either a parameterless callback, or a method of a
/// MonoBehaviour named by string, whose arguments are held in <see cref="parameters"/>. A copy
/// made by Instantiate keeps the target and method name, not a callback.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>One argument of a method named by string.</summary>
	[Serializable]
	public class Parameter
	{
		public object value;
		public Type expectedType = typeof(void);

		public Parameter() { }
		public Parameter(object value) { this.value = value; }
	}

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[SerializeField] private Parameter[] mParameters;
	[NonSerialized] private MethodInfo mMethod;
	[NonSerialized] private Callback mCallback;

	/// <summary>Removed from its list after its first run.</summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	/// <summary>The method is looked up at once, so <see cref="parameters"/> has one slot per argument.</summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mMethod = FindMethod(target, methodName);
		int count = mMethod != null ? mMethod.GetParameters().Length : 0;
		mParameters = new Parameter[count];
		for (int i = 0; i < count; ++i) mParameters[i] = new Parameter();
	}

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }
	public Parameter[] parameters { get { return mParameters; } }

	public bool isValid
	{
		get { return mCallback != null || ((object)mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	private static MethodInfo FindMethod(MonoBehaviour target, string name)
	{
		if ((object)target == null || string.IsNullOrEmpty(name)) return null;
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name == name) return m;
			}
		}
		return null;
	}

	/// <summary>A copy that owns its own parameter array, so a caller may reuse the original.</summary>
	private EventDelegate Copy()
	{
		var ed = new EventDelegate { mTarget = mTarget, mMethodName = mMethodName, mMethod = mMethod, mCallback = mCallback, oneShot = oneShot };
		if (mParameters != null) ed.mParameters = (Parameter[])mParameters.Clone();
		return ed;
	}

	/// <summary>Runs the callback or the named method; false when there is nothing to run.</summary>
	public bool Execute()
	{
		if (mCallback != null) {
			mCallback();
			return true;
		}
		if (mTarget == null) return false;
		if (mMethod == null) mMethod = FindMethod(mTarget, mMethodName);
		if (mMethod == null) return false;
		object[] args = null;
		if (mParameters != null && mParameters.Length > 0) {
			args = new object[mParameters.Length];
			for (int i = 0; i < args.Length; ++i) args[i] = mParameters[i] != null ? mParameters[i].value : null;
		}
		mMethod.Invoke(mTarget, args);
		return true;
	}

	public override bool Equals(object obj)
	{
		var other = obj as EventDelegate;
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		if (mCallback != null || other.mCallback != null) return Equals(mCallback, other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? string.Empty).GetHashCode();
	}

	public override string ToString()
	{
		if (mCallback != null) return mCallback.Method.Name;
		return (object)mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : "[delegate]";
	}

	/// <summary>Runs every entry in order; entries may change the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;) {
			var ed = list[i];
			if (ed == null) {
				list.RemoveAt(i);
				continue;
			}
			ed.Execute();
			if (i >= list.Count) break;
			if (!ReferenceEquals(list[i], ed)) continue;
			if (ed.oneShot) {
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (var ed in list) {
			if (ed != null && ed.isValid) return true;
		}
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var ed = new EventDelegate(callback);
		list.Clear();
		list.Add(ed);
		return ed;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		if (del != null) list.Add(del.Copy());
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>A callback already in the list is not added twice.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var existing in list) {
			if (existing != null && existing.mCallback != null && existing.mCallback.Equals(callback)) return existing;
		}
		var ed = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		Add(list, ev, ev != null && ev.oneShot);
	}

	/// <summary>
	/// Adds a copy with its own parameter array: callers reuse one EventDelegate for several
	/// buttons and put a new Parameter into it before each Add.
	/// </summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		if (ev.mCallback != null) {
			Add(list, ev.mCallback, oneShot);
			return;
		}
		var copy = ev.Copy();
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i) {
			if (list[i] != null && list[i].mCallback != null && list[i].mCallback.Equals(callback)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return false;
		for (int i = 0; i < list.Count; ++i) {
			if (ev.Equals(list[i])) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
