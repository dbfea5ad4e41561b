/*
 * Extends DataPanel so that an NGUI UITable lays out the children. It keeps each child's sibling
 * order equal to its data index, lets children with colliders drag the scroll view, and after a
 * data change asks the table to reposition and broadcasts an effect-state message.
 */
using UnityEngine;

namespace Valvador {
    public class DataTablePanel : DataPanel {
        public UITable Table;
        public UIScrollView ScrollView;

        private void Awake() {
            if (Table == null) {
                Table = GetComponent<UITable>();
            }
        }

        /// <summary>
        /// A child with a collider gets a UIDragScrollView pointed at ScrollView, so dragging an
        /// item drags the list; an existing one is reused instead of adding a second.
        /// </summary>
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
            // Setting the sibling index only when it differs makes hierarchy order follow data
            // order without needless reordering.
            if (child.transform.GetSiblingIndex() != index) {
                child.transform.SetSiblingIndex(index);
            }
            base.UpdateItem(index, key, child);
        }

        protected override void OnEndDataChange() {
            if (Table != null) Table.repositionNow = true;
            if (ScrollView != null) {
                gameObject.BroadcastMessage("OnUpdate_EffectState", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
