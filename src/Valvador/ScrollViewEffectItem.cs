/*
 * Marks an object that the effect camera's IsEnabled switch hides and restores, and can move its
 * whole hierarchy to the Default layer on Start.
 */
using UnityEngine;

namespace Valvador
{
	public class ScrollViewEffectItem : MonoBehaviour
	{
		private void SetLayer(Transform t, int layer)
		{
			t.gameObject.layer = layer;
			// Recurses into every child transform.
			foreach (object obj in t)
			{
				Transform t2 = (Transform)obj;
				this.SetLayer(t2, layer);
			}
		}

		private void Start()
		{
			if (this.DefaultLayer)
			{
				this.SetLayer(base.transform, LayerMask.NameToLayer("Default"));
			}
		}

		private void OnEnable()
		{
			if (this.firstTime)
			{
				this.firstTime = false;
			}
			else if (this.ReplayOnEnable && !this.hidden)
			{
			}
		}

		public void Hide()
		{
			if (this.ignoreHidden)
			{
				return;
			}
			if (base.gameObject.activeSelf)
			{
				// The hidden flag lets Restore reactivate only objects this component deactivated;
				// ignoreHidden exempts the object from both.
				this.hidden = true;
				base.gameObject.SetActive(false);
			}
		}

		public void Restore()
		{
			if (this.ignoreHidden)
			{
				return;
			}
			if (this.hidden)
			{
				base.gameObject.SetActive(true);
				this.hidden = false;
			}
		}

		public bool ReplayOnEnable;

		public bool DefaultLayer;

		public bool ignoreHidden;

		private bool hidden;

		private bool firstTime = true;
	}
}
