/*
 * A wrapping list for an NGUI scroll view that keeps GameObjects alive only for items near the
 * clip area. UpdateItems lays out a bound for every item, wrapping rows at the view width and
 * recording where each row starts. UpdateOffset then shows the rows that intersect the clip
 * rectangle and pools the rest. Clip moves, data changes and EnsureItemVisible all trigger
 * UpdateOffset. Layout is done in a frame where y grows along the scroll direction; horizontal
 * mode swaps x and y on the way in (spacing, view size, margin, item sizes) and on the way out
 * (GetItemPosition).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valvador {
    public class DataWrapScrollPanel : DataPanel {
        public UIScrollView ScrollView;
        public Vector2 ItemSpace = Vector2.one;
        public delegate Vector2 CalcItemSizeDelegate(object value);
        public CalcItemSizeDelegate CalcItemSize;

        private UIPanel panel;
        private bool vertical = true;
        [NonSerialized] private bool initialized;
        /// <summary>
        /// Taken from the panel's clip softness; it offsets the whole layout from the clip edges.
        /// </summary>
        private Vector2 margin;
        private Vector2 viewSize;    //visible width and height
        private Vector2 itemSize;
        private Vector2 itemSpace;
        /// <summary>
        /// One bound per item in layout space, indexed like items.Keys.
        /// </summary>
        private List<Bounds> itemBounds = new List<Bounds>();
        /// <summary>
        /// Index of the first item of each row, in ascending order.
        /// </summary>
        private List<int> rowIndex = new List<int>();
        /// <summary>
        /// MaxValue and MinValue here mean no item is currently shown.
        /// </summary>
        private int firstVisibleItem = int.MaxValue;
        private int lastVisibleItem = int.MinValue;
        private int maxVisibleRow;
        private int minVisibleRow;
        /// <summary>
        /// Index of the tallest item in the last row; on ties it is the first such item.
        /// </summary>
        private int lastMaxHeightItem;

        private static Action<Action> brs;
        /// <summary>
        /// Actions waiting for the GameObject to become active; OnEnable runs them in order and
        /// then clears the list.
        /// </summary>
        private List<Action> onEnableActions = new List<Action>();

        private void Awake() {
            Initialize();
        }

        /// <summary>
        /// Runs once and is called lazily by every entry point, so the layout fields are set even
        /// if Awake has not run yet.
        /// </summary>
        private void Initialize() {
            if (initialized) return;
            if (ScrollView == null) {
                ScrollView = GetComponent<UIScrollView>();
            }
            panel = ScrollView.GetComponent<UIPanel>();
            Vector4 range = panel.baseClipRegion;
            margin = panel.clipSoftness;
            vertical = ScrollView.movement != UIScrollView.Movement.Horizontal;
            if (vertical) {
                itemSpace = ItemSpace;
                viewSize = new Vector2(range.z, range.w);
            } else {
                itemSpace = new Vector2(ItemSpace.y, ItemSpace.x);
                viewSize = new Vector2(range.w, range.z);
                margin = new Vector2(margin.y, margin.x);
            }
            // Every scroll of the clip region re-runs UpdateOffset.
            panel.onClipMove = OnClipMove;
            ItemPoolSize = 100;
            initialized = true;
        }

        private void OnEnable() {
            onEnableActions.ForEach(a => a());
            onEnableActions.Clear();
        }

        private void OnClipMove(UIPanel panel) {
            UpdateOffset();
        }

        /// <summary>
        /// Takes the bound's min corner, which is the top-left in layout space. It negates y
        /// because NGUI's y grows upward, and swaps back to panel axes in horizontal mode.
        /// </summary>
        private Vector3 GetItemPosition(int index) {
            var bound = itemBounds[index];
            var pos = new Vector2(bound.center.x - bound.extents.x, bound.center.y - bound.extents.y);
            return vertical ? new Vector3(pos.x, -pos.y, 0) : new Vector3(pos.y, -pos.x, 0);
        }

        //force 强制刷新
        private void ShowItem(int index, string key, bool force) {
            // A new child is always updated. An existing child is updated again only when force is
            // set, because it is already positioned for its index.
            GameObject child = GetChild(key);
            if (child == null) {
                child = CreateChild(key);
            } else if (!force) {
                return;
            }
            UpdateItem(index, key, child);
        }

        //保证脚本运行时一定gameobject active
        private void ExecWhenActive(Action action) {
            if (gameObject.activeInHierarchy) {
                action();
            } else {
                onEnableActions.Add(action);
            }
        }

        private void RestrictWithinBounds() {
            ScrollView.InvalidateBounds();
            ScrollView.RestrictWithinBounds(true);
        }

        public void EnsureItemVisible(int index) {
            Initialize();

            if (GetItemPrefab() == null) return;

            if (panel == null) return;
            var keys = new List<string>(items.Keys);

            // The spring is stopped and onClipMove is detached so that setting clipOffset and
            // position does not trigger UpdateOffset midway; it is called once after reattaching.
            ScrollView.DisableSpring();
            panel.onClipMove = null;

            if (keys.Count > 0) {
                var bounds = itemBounds[index];
                // Scroll distance is the top of the item minus the margin. For example, a top of
                // 250 with margin 10 gives 240, so the clip offset becomes (0,-240) and the panel
                // position (0,240).
                var offset = bounds.center.y - bounds.extents.y - margin.y;
                panel.clipOffset = vertical ? new Vector2(0, -offset) : new Vector2(offset, 0);
                panel.transform.localPosition = vertical ? new Vector2(0, offset) : new Vector2(-offset, 0);
            } else {
                panel.clipOffset = Vector2.zero;
                panel.transform.localPosition = Vector3.zero;
            }

            panel.onClipMove = OnClipMove;

            UpdateOffset();

            ExecWhenActive(RestrictWithinBounds);
        }

        private void UpdateOffset(bool dataChanged = false) {
            Initialize();

            if (GetItemPrefab() == null) return;

            if (panel == null) return;
            Vector2 offset = panel.clipOffset;
            // Converts the clip offset into layout space, where the view rectangle starts at pos.
            Vector2 pos = vertical ? new Vector2(offset.x, -offset.y) : new Vector2(-offset.y, offset.x);
            int showItemBegin, showItemEnd;
            var keys = new List<string>(items.Keys);
            int count = keys.Count;
            if (count > 0) {
                var range = new Bounds(new Vector2(pos.x + viewSize.x / 2, pos.y + viewSize.y / 2), viewSize);
                int numRow = rowIndex.Count;
                showItemBegin = int.MaxValue;
                showItemEnd = int.MinValue;
                // Rows are stacked along y, so visible rows are contiguous. The loop stops at the
                // first non-intersecting row after a visible one.
                for (int i = 0; i < numRow; ++i) {
                    int begin = rowIndex[i];
                    int rowCount;
                    if (i < rowIndex.Count - 1) {
                        rowCount = rowIndex[i + 1] - begin;
                    } else {
                        // The last row runs to the end of the item list.
                        rowCount = count - begin;
                    }
                    bool intersects = false;
                    for (int j = 0; j < rowCount; ++j) {
                        if (itemBounds[begin + j].Intersects(range)) {
                            intersects = true;
                            break;
                        }
                    }
                    if (intersects) {
                        if (showItemBegin == int.MaxValue) {
                            showItemBegin = begin;
                        }
                        showItemEnd = begin + rowCount - 1;
                    } else if (showItemBegin != int.MaxValue){
                        break;
                    }
                }
                // When data is unchanged and the visible range lies inside the one already shown,
                // nothing needs creating.
                if (!dataChanged && showItemBegin >= firstVisibleItem && showItemEnd <= lastVisibleItem) return;
                List<string> sd = new List<string>();
                // Item 0 and the tallest item of the last row stay present even when off screen.
                // NGUI builds scroll bounds from child widgets, so this keeps the bounds spanning
                // the full layout.
                if (showItemBegin > 0) {    // 当设置data时数据量大于可见区域时，防止显示原来的位置
                    sd.Add(keys[0]);
                }
                if (showItemEnd < lastMaxHeightItem) { // 当设置data时数据量大于可见区域时，防止显示原来的位置
                    sd.Add(keys[lastMaxHeightItem]);
                }
                for (int i = showItemBegin; i <= showItemEnd; ++i) {
                    sd.Add(keys[i]);
                }
                EnqueueNotIn(sd);
                // 显示原来不显示的
                if (showItemBegin > 0) {    // 当设置data时数据量大于可见区域时，防止显示原来的位置
                    ShowItem(0, keys[0], dataChanged);
                }
                if (showItemEnd < lastMaxHeightItem) { // 当设置data时数据量大于可见区域时，防止显示原来的位置
                    ShowItem(lastMaxHeightItem, keys[lastMaxHeightItem], dataChanged);
                }
                for (int i = showItemBegin; i <= showItemEnd; ++i) {
                    ShowItem(i, keys[i], dataChanged);
                }
            } else {
                // Nothing is shown, so there is nothing to pool.
                if (firstVisibleItem == int.MaxValue) return;
                showItemBegin = int.MaxValue;
                showItemEnd = int.MinValue;
                EnqueueAll();
            }

            // Compared before the fields are overwritten; true when the list shrank below what was
            // shown, including after it becomes empty.
            bool scrollBottom = showItemEnd < lastVisibleItem;
            firstVisibleItem = showItemBegin;
            lastVisibleItem = showItemEnd;
            FlushPool();
            if (scrollBottom) {//列表由长变短将item一次性全部移走，scrollview的bound无法立刻切换过来，导致clipcontainer移动了明显的一段距离
                // Only done when scrolled past the start, and it snaps without animation.
                if (pos.y > 0) {
                    ScrollView.InvalidateBounds();
                    ScrollView.RestrictWithinBounds(false);
                }
            }
        }

        public void ResetPosition() {
            // Scrolls so that the first item sits at the top.
            EnsureItemVisible(0);
        }

        protected override GameObject InstantiateChild() {
            var v = base.InstantiateChild();
            if (v.GetComponent<Collider>() != null) {
                var d = v.GetComponent<UIDragScrollView>();
                if (d == null) {
                    d = v.AddComponent<UIDragScrollView>();
                }
                d.scrollView = ScrollView;
            }

            return v;
        }

        protected override void UpdateItem(int index, string key, GameObject child) {
            // Positions the child before the base update runs.
            child.transform.localPosition = GetItemPosition(index);
            base.UpdateItem(index, key, child);
        }

        protected override void UpdateItems() {
            Initialize();

            var keys = new List<string>(items.Keys);
            int count = keys.Count;
            // Layout starts at the margin, and each row starts again at margin.x.
            float x = margin.x, y = margin.y;
            int n = 0;
            float maxHeight = 0;
            int maxHeightIndex = 0;
            itemBounds.Clear();
            rowIndex.Clear();
            for (int i = 0; i < count; ++i) {
                Vector2 size;
                if (CalcItemSize != null) {
                    size = CalcItemSize(items[keys[i]]);
                } else {
                    // Items default to 100x100 when no size callback is set.
                    size = new Vector2(100, 100);
                }
                if (!vertical) {
                    size = new Vector2(size.y, size.x);
                }
                // The check on n > 0 gives an item wider than the view a row of its own. For
                // example, with a view width of 300, margin 0, spacing 10 and 100-wide items,
                // items sit at x 0 and 110; a third would end at 320, so rows hold two items and
                // rowIndex becomes 0, 2, 4 and so on.
                if (x + size.x > viewSize.x + margin.x && n > 0) {      //要换行啦
                    x = margin.x;
                    // The next row starts below the tallest item of this row plus the spacing.
                    y += maxHeight + itemSpace.y;
                    n = 0;
                    maxHeight = 0;
                    maxHeightIndex = i;
                }
                if (size.y > maxHeight) {
                    maxHeightIndex = i;
                    maxHeight = size.y;
                }
                itemBounds.Add(new Bounds(new Vector2(x + size.x / 2, y + size.y / 2), size));
                x += size.x + itemSpace.x;
                if (n == 0) {
                    rowIndex.Add(i);
                }
                ++n;
            }
            lastMaxHeightItem = maxHeightIndex;
            // The data changed, so visible items are refreshed even where they already exist.
            UpdateOffset(true);
            OnEndDataChange();
        }

        protected override void OnEndDataChange() {
            // Unlike the table variant, there is no reposition here, because UpdateItem places
            // each child itself.
            if (ScrollView != null) {
                gameObject.BroadcastMessage("OnUpdate_EffectState", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
