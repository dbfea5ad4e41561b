/*
 * Enables dragging only while the label is taller than the panel's view, shifts the label up by
 * the overflow when dragging first turns on, follows later height changes, and restores the saved
 * position once the label fits again.
 */
using UnityEngine;

public class VerticalMoveHelper : MonoBehaviour {
	[SerializeField] private UIDragObject dragObject;
	[SerializeField] private UILabel contentRect;
	[SerializeField] private UIPanel panelRegion;
	private Vector3 savedPosition = Vector3.zero;
	private Vector3 beforeLabelSize = Vector3.zero;
	private bool isFirstInc = true;

	private void Awake() {
		savedPosition = contentRect.transform.localPosition;
	}

	private void LateUpdate() {
		if (null == dragObject || null == contentRect || null == panelRegion) {
			return;
		}

		Vector2 panelSize = panelRegion.GetViewSize();
		Vector2 labelSize = contentRect.localSize;
		dragObject.enabled = panelSize.y < labelSize.y;

		if (dragObject.enabled) {
			if (isFirstInc) {
				// With a 300-high label in a 200-high view, the label moves up 100 from its saved
				// position.
				contentRect.transform.localPosition = savedPosition + (Vector3.up * (labelSize.y - panelSize.y));
				isFirstInc = false;
				beforeLabelSize = labelSize;
			} else if (!beforeLabelSize.Equals(labelSize)) {
				var plusDiff = contentRect.transform.localPosition;
				// The label moves by exactly as much as its height changed, so its current drag
				// offset is kept.
				plusDiff.y += labelSize.y - beforeLabelSize.y;
				contentRect.transform.localPosition = plusDiff;
				beforeLabelSize = labelSize;
			}
		} else {
			if (!savedPosition.y.Equals(contentRect.transform.localPosition.y)) {
				contentRect.transform.localPosition = savedPosition;
				isFirstInc = true;
			}
		}
	}
}
