using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// Items keep their data order in the hierarchy and are laid out by the UIGrid on this object.
	/// </summary>
	public class DataGridPanel : DataPanel
	{
		public UIGrid Grid;
		public UIScrollView ScrollView;

		private void Awake()
		{
			if (Grid == null)
			{
				Grid = GetComponent<UIGrid>();
			}
			if (ScrollView == null)
			{
				ScrollView = UIUtils.FindInParents<UIScrollView>(gameObject);
			}
		}

		protected override GameObject InstantiateChild()
		{
			var v = base.InstantiateChild();
			// Only children with a Collider receive drags, so only they forward them to the scroll
			// view.
			if (v.GetComponent<Collider>() != null && ScrollView != null)
			{
				var d = v.GetComponent<UIDragScrollView>();
				if (d == null)
				{
					d = v.AddComponent<UIDragScrollView>();
				}
				d.scrollView = ScrollView;
			}
			return v;
		}

		protected override void UpdateItem(int index, string key, GameObject child)
		{
			if (child.transform.GetSiblingIndex() != index)
			{
				child.transform.SetSiblingIndex(index);
			}
			base.UpdateItem(index, key, child);
		}

		protected override void OnEndDataChange()
		{
			if (Grid != null)
			{
				Grid.repositionNow = true;
			}
			if (ScrollView != null)
			{
				gameObject.BroadcastMessage("OnUpdate_EffectState", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
