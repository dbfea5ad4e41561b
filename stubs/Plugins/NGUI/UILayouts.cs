// Stand-in for the NGUI plug-in: UIScrollView, UIDragScrollView, UIDragObject, UICenterOnChild, SpringPanel, UIGrid and UITable. Grids and tables lay their children out for real; scroll views move their content and clip offset together but read no drag input. Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its content (its own transform) and its panel's clip offset in opposite directions, so
/// the clip rectangle stays put on screen. ResetPosition goes back to where it started.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool disableDragIfFits;
	public float momentumAmount = 35f;
	public float scrollWheelFactor = 0.25f;

	private bool mInit;
	private Vector3 mStartPos;
	private Vector2 mStartClip;

	/// <summary>Drag speed; nothing drags here, so it stays zero.</summary>
	public Vector3 currentMomentum { get; set; }

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	protected void Awake() { Init(); }

	private void Init()
	{
		if (mInit) return;
		mInit = true;
		mStartPos = transform.localPosition;
		UIPanel p = panel;
		mStartClip = p != null ? p.clipOffset : Vector2.zero;
	}

	public void MoveRelative(Vector3 relative)
	{
		Init();
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = p.clipOffset - new Vector2(relative.x, relative.y);
	}

	public void ResetPosition()
	{
		Init();
		currentMomentum = Vector3.zero;
		MoveRelative(mStartPos - transform.localPosition);
		UIPanel p = panel;
		if (p != null) p.clipOffset = mStartClip;
	}

	/// <summary>Content bounds are not measured, so there is nothing to invalidate.</summary>
	public void InvalidateBounds() { }

	/// <summary>Content bounds are not measured, so the content never needs pulling back.</summary>
	public bool RestrictWithinBounds(bool instant) { return false; }

	public void DisableSpring()
	{
		var sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>
	/// A wheel turn: a positive delta moves the content back along its axis, so the clip offset
	/// grows; one unit of delta is 100 pixels at the default scrollWheelFactor.
	/// </summary>
	public void Scroll(float delta)
	{
		if (delta == 0f) return;
		float d = delta * scrollWheelFactor * 400f;
		if (movement == Movement.Vertical) MoveRelative(new Vector3(0f, -d, 0f));
		else MoveRelative(new Vector3(-d, 0f, 0f));
	}
}

/// <summary>Marks an object whose drags would move the given scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Marks an object that the player may drag; no drag input is read here.</summary>
public class UIDragObject : MonoBehaviour
{
}

/// <summary>Keeps the child that a scroll view is centred on; it changes only by dragging, which is not read here.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }
}

/// <summary>Pulls its object's local position to target over the frames, moving the panel's clip offset with it, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	protected void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f) {
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		var p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset = p.clipOffset - new Vector2(after.x - before.x, after.y - before.y);
	}
}

/// <summary>
/// Lays its children out in cells of cellWidth x cellHeight, maxPerLine to a line (0: one
/// line). Alphabetic sorting orders the child transforms by name first.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;
	public bool repositionNow;

	protected void Start() { Reposition(); }

	protected void Update()
	{
		if (repositionNow) Reposition();
	}

	public List<Transform> GetChildList()
	{
		return UITable.ChildList(transform, hideInactive, sorting == Sorting.Alphabetic);
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i) {
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int x = arrangement == Arrangement.Horizontal ? along : across;
			int y = arrangement == Arrangement.Horizontal ? across : along;
			Transform t = list[i];
			t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
		}
	}
}

/// <summary>
/// Lays its children out by the size of their widgets: rows downward, `columns` to a row (0: one
/// row), each cell padded. Alphabetic sorting orders the child transforms by name first.
/// </summary>
public class UITable : MonoBehaviour
{
	public enum Sorting { None, Alphabetic }

	public int columns;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;

	protected void Start() { Reposition(); }

	protected void Update()
	{
		if (repositionNow) Reposition();
	}

	public List<Transform> GetChildList()
	{
		return ChildList(transform, hideInactive, sorting == Sorting.Alphabetic);
	}

	/// <summary>
	/// The children to lay out, in sibling order; alphabetic sorting (stable, so equal names keep
	/// their order) reorders the child transforms by name first.
	/// </summary>
	internal static List<Transform> ChildList(Transform parent, bool hideInactive, bool alphabetic)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i) {
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (alphabetic) {
			var byName = new List<Transform>(list);
			list.Sort((a, b) => {
				int c = string.CompareOrdinal(a.name, b.name);
				return c != 0 ? c : byName.IndexOf(a).CompareTo(byName.IndexOf(b));
			});
			for (int i = 0; i < list.Count; ++i) list[i].SetSiblingIndex(i);
		}
		return list;
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		var bounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[(list.Count + cols - 1) / cols];
		for (int i = 0; i < list.Count; ++i) {
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rowHeight.Length; ++r) {
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; ++c) {
				int i = r * cols + c;
				Transform t = list[i];
				// The cell's top-left corner, less the widget's own offset from its pivot.
				t.localPosition = new Vector3(x + padding.x - bounds[i].min.x, y - padding.y - bounds[i].max.y, t.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}
}
