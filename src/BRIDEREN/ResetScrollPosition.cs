/*
 * Resets a scroll view to its start position, at once when it is active or deferred to the next
 * enable when it is not.
 */
using UnityEngine;

namespace BRIDEREN
{
	public class ResetScrollPosition : MonoBehaviour
	{
		private void Awake()
		{
			if (this.ScrollView == null)
			{
				this.ScrollView = base.GetComponent<UIScrollView>();
			}
		}

		private void OnEnable()
		{
			if (this.ResetOnEnable)
			{
				this.ResetPosition();
				if (this.Once)
				{
					this.ResetOnEnable = false;
				}
			}
		}

		private void ResetPosition()
		{
			if (this.ScrollView != null)
			{
				this.ScrollView.DisableSpring();
				this.ScrollView.ResetPosition();
			}
		}

		public void Reset()
		{
			if (this.ScrollView != null)
			{
				if (this.ScrollView.gameObject.activeInHierarchy)
				{
					this.ResetPosition();
				}
				else if (!this.ResetOnEnable)
				{
					// Once makes the deferred reset run a single time; a ResetOnEnable that is
					// already on stays permanent.
					this.Once = true;
					this.ResetOnEnable = true;
				}
			}
		}

		public UIScrollView ScrollView;

		private bool Once;

		public bool ResetOnEnable = true;
	}
}
