// Stand-in for the NGUI plug-in: UIPanel, UIRoot and UICamera (the event statics). Values are held; nothing is drawn and no device input is read. Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A group of widgets with a depth, a sorting order and an optional clip rectangle.</summary>
public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	[SerializeField] private int mDepth;
	[SerializeField] private int mSortingOrder;
	[SerializeField] private Vector4 mClipRange = Vector4.zero;
	[SerializeField] private Vector2 mClipOffset = Vector2.zero;
	[SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);

	/// <summary>Called when the clip offset changes.</summary>
	public OnClippingMoved onClipMove;

	/// <summary>Nothing is drawn, so this list stays empty.</summary>
	public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

	/// <summary>Centre x, y and size z, w of the clip rectangle before the offset.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set {
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	/// <summary>The clip rectangle with the offset applied; the screen when the panel does not clip.</summary>
	public Vector4 finalClipRegion
	{
		get {
			if (!hasClipping) {
				Vector2 s = NGUITools.screenSize;
				return new Vector4(mClipOffset.x, mClipOffset.y, s.x, s.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width { get { return finalClipRegion.z; } }

	public Vector2 GetViewSize()
	{
		Vector4 r = finalClipRegion;
		return new Vector2(r.z, r.w);
	}
}

/// <summary>The top of a UI hierarchy; Broadcast sends a message to every root's tree.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1280;
	public int manualHeight = 720;

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	public static void Broadcast(string funcName)
	{
		foreach (var root in list.ToArray()) {
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (var root in list.ToArray()) {
			if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// Sits on a UI camera. Its statics describe the touch being handled; no device input is read,
/// so events reach objects only through their OnClick/OnPress... messages.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate MouseOrTouch GetTouchCallback(int id, bool createIfMissing);

	/// <summary>One finger or the mouse.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject dragged;
		public bool dragStarted;
	}

	public static List<UICamera> list = new List<UICamera>();

	public static ControlScheme currentScheme = ControlScheme.Touch;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastEventPosition;

	public static BoolDelegate onPress;

	private static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	public static GetTouchCallback GetTouch = DefaultGetTouch;

	private static MouseOrTouch DefaultGetTouch(int id, bool createIfMissing)
	{
		MouseOrTouch t;
		if (!touches.TryGetValue(id, out t) && createIfMissing) {
			t = new MouseOrTouch();
			touches[id] = t;
		}
		return t;
	}

	/// <summary>The camera of the first enabled UICamera.</summary>
	public static Camera mainCamera
	{
		get {
			foreach (var c in list) {
				if (c != null) return c.GetComponent<Camera>();
			}
			return null;
		}
	}

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
}
