/*
 * Stacks NGUI popups by adding one offset to every panel depth and every panel and renderer
 * sorting order under the popup, so a newly shown popup draws above its active siblings under the
 * same parent. TopMost popups only compete with other TopMost ones and start from a higher base.
 * ResetDepth undoes the offset, and SaveTopDepth records the resulting highest values, which
 * siblings read as their floor the next time they show. Buttons whose names parse as PopupResults
 * are wired to OnResult.
 */
using UnityEngine;

namespace Valvador
{
	[RequireComponent(typeof(UIPanel))]
	public class NGUIPopup : UIPopup
	{
		public const int DefaultPopupDepth = 100;
		public const int TopMostPopupDepth = 10000;
		public const int DefaultSortingOrder = 100;
		public const int TopMostSortingOrder = 10000;

		private bool showed;
		/// <summary>
		/// Offsets currently added to all child depths and sorting orders; ResetDepth subtracts
		/// exactly these.
		/// </summary>
		public int addedDepth;
		public int addedSortingOrder;
		/// <summary>
		/// Highest depth under this popup after its offset; sibling popups read this when they
		/// show.
		/// </summary>
		public int topDepth = DefaultPopupDepth;
		public int topSortingOrder = DefaultSortingOrder;

		public int Depth { get {
				return GetComponent<UIPanel>().depth;
			} protected set {
				GetComponent<UIPanel>().depth = value;
			}
		}

		private void SaveTopDepth()
		{
			foreach (var panel in GetComponentsInChildren<UIPanel>(true)) {
				topDepth = Mathf.Max(topDepth, panel.depth);
				topSortingOrder = Mathf.Max(topSortingOrder, panel.sortingOrder);
			}
			foreach (var renderer in GetComponentsInChildren<Renderer>(true)) {
				topSortingOrder = Mathf.Max(topSortingOrder, renderer.sortingOrder);
			}
			// Values reaching twice the TopMost base (20000) are logged as an error with the
			// current offsets.
			if (topDepth >= TopMostPopupDepth*2 || topSortingOrder >= TopMostSortingOrder*2) {
				Debug.LogError(string.Format("{0} : TopDepth {1} / TopSortingOrder {2} / addedDepth {3} / addedSortingOrder {4}", name, topDepth, topSortingOrder, addedDepth, addedSortingOrder));
			}
		}

		internal override void ShowLayer()
		{
			// With no offset recorded, the root panel is zeroed so the new offset becomes its
			// absolute depth.
			if (addedDepth == 0 && addedSortingOrder == 0) {
				var panel = GetComponent<UIPanel>();
				if (panel != null) {
					panel.depth = 0;
					panel.sortingOrder = 0;
				}
			}
			var topDepth = TopMost ? TopMostPopupDepth : DefaultPopupDepth;
			var topSortingOrder = TopMost ? TopMostSortingOrder : DefaultSortingOrder;
			NGUIPopup topPanel = null;
			foreach (var p in transform.parent.GetComponentsInChildren<NGUIPopup>(false)) {
				if (TopMost) {
					if (!p.TopMost) {
						continue;
					}
				} else {
					if (p.TopMost) {
						continue;
					}
				}
				// topPanel ends as the last popup that raised the running maximum. For example,
				// with base 100, a sibling at 150 and this popup at 100, topPanel is the sibling
				// and the offset becomes 151. If this popup already holds the maximum, its depths
				// are left unchanged.
				if (p.topDepth > topDepth) {
					topPanel = p;
				}
				topDepth = Mathf.Max(topDepth, p.topDepth);
				topSortingOrder = Mathf.Max(topSortingOrder, p.topSortingOrder);
			}
			showed = true;
			if (topPanel != this) {
				// The old offset is undone first so offsets never pile up across repeated shows.
				ResetDepth();
				addedDepth = topDepth + 1;
				addedSortingOrder = topSortingOrder + 1;
				foreach (var panel in GetComponentsInChildren<UIPanel>(true)) {
					panel.depth += addedDepth;
					panel.sortingOrder += addedSortingOrder;
				}
				foreach (var renderer in GetComponentsInChildren<Renderer>(true)) {
					renderer.sortingOrder += addedSortingOrder;
				}
				SaveTopDepth();
			}
			base.ShowLayer();
			BindResultButtons();
		}

		public void ResetDepth()
		{
			foreach (var panel in GetComponentsInChildren<UIPanel>(true)) {
				panel.depth -= addedDepth;
				panel.sortingOrder -= addedSortingOrder;
			}
			foreach (var renderer in GetComponentsInChildren<Renderer>(true)) {
				renderer.sortingOrder -= addedSortingOrder;
			}
			addedDepth = 0;
			addedSortingOrder = 0;
			topDepth = DefaultPopupDepth;
			topSortingOrder = DefaultSortingOrder;
		}

		protected override void OnAwakeLayer()
		{
			BindResultButtons();
		}

		private readonly System.Collections.Generic.HashSet<UIButton> boundButtons = new System.Collections.Generic.HashSet<UIButton>();

		/// <summary>
		/// Runs at Awake and at each show, binding each button once: a blank popup's buttons come
		/// from the code's lookups and the player's taps after Awake.
		/// </summary>
		private void BindResultButtons()
		{
			foreach (var bt in transform.GetComponentsInChildren<UIButton>(true)) {
				// A button is marked bound before parsing, so one whose name fails to parse is
				// never retried.
				if (!boundButtons.Add(bt)) {
					continue;
				}
				var name = bt.name;
				try {
					// Enum.Parse accepts numeric strings, so names starting with a digit are
					// skipped instead of being mapped to a value. Names matching no member throw,
					// and the exception is ignored.
					if (name.Length > 0 && char.IsDigit(name[0])) {
						continue;
					}
					var result = (PopupResults)System.Enum.Parse(typeof(PopupResults), name, true);
					if (!result.IsNone()) {
						bt.onClick.Add(new EventDelegate(() => OnResult(result)));
					}
				} catch {
					// NOP
				}
			}
		}
	}
}
