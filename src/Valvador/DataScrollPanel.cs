using System.Collections.Generic;
using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// A grid of items inside a scroll view that can bring an item into view.
	/// </summary>
	public class DataScrollPanel : DataGridPanel
	{
		/// <summary>
		/// Scrolls so that the item shown at index starts at the top (left when the scroll view
		/// moves horizontally) of the clip region, kept within the content's bounds.
		/// </summary>
		public void EnsureItemVisible(int index)
		{
			var keys = new List<string>(items.Keys);
			if (ScrollView == null || index < 0 || index >= keys.Count)
			{
				return;
			}
			var child = GetChild(keys[index]);
			var panel = ScrollView.GetComponent<UIPanel>();
			if (child == null || panel == null)
			{
				return;
			}
			if (Grid != null)
			{
				Grid.Reposition();
			}
			ScrollView.DisableSpring();
			// The item's position in the panel's space; the panel's rest position is its origin.
			var pos = transform.localPosition + child.transform.localPosition;
			var clip = panel.baseClipRegion;
			var softness = panel.clipSoftness;
			Vector2 offset;
			if (ScrollView.movement == UIScrollView.Movement.Horizontal)
			{
				offset = new Vector2(pos.x - (clip.x - clip.z * 0.5f + softness.x), 0f);
			}
			else
			{
				offset = new Vector2(0f, pos.y - (clip.y + clip.w * 0.5f - softness.y));
			}
			panel.clipOffset = offset;
			panel.transform.localPosition = new Vector3(-offset.x, -offset.y, 0f);
			ScrollView.InvalidateBounds();
			ScrollView.RestrictWithinBounds(true);
		}

		public void ResetPosition()
		{
			if (ScrollView != null)
			{
				ScrollView.ResetPosition();
			}
		}
	}
}
