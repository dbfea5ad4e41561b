/*
 * Raises Application.targetFrameRate to TargetFrameRate while a drag-scroll object is pressed, and
 * after release waits for the scroll to settle before asking UIManager to update the rate again.
 */
using System.Collections;
using UnityEngine;

namespace Valvador
{
	public class ScrollViewTargetFrameRate : MonoBehaviour
	{
		public int TargetFrameRate = 60;

		private void OnEnable()
		{
			UICamera.onPress += this.ProcessPress;
		}

		private void OnDisable()
		{
			UICamera.onPress -= this.ProcessPress;
		}

		private void ProcessPress(GameObject go, bool pressed)
		{
			UIDragScrollView component = go.GetComponent<UIDragScrollView>();
			if (component != null)
			{
				// Stopping any pending Restore first keeps a new press from being undone by an
				// earlier release.
				base.StopCoroutine("Restore");
				if (pressed)
				{
					if (Application.targetFrameRate >= this.TargetFrameRate)
					{
						return;
					}
					Application.targetFrameRate = this.TargetFrameRate;
				}
				else
				{
					UIScrollView scrollView = component.scrollView;
					if (scrollView != null)
					{
						base.StartCoroutine("Restore", scrollView);
					}
				}
			}
		}

		private IEnumerator Restore(UIScrollView scrollView)
		{
			// Waits until momentum reaches zero and any SpringPanel has finished or been
			// destroyed.
			while (scrollView.currentMomentum != Vector3.zero)
			{
				yield return new WaitForEndOfFrame();
			}
			SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
			if (springPanel != null)
			{
				do
				{
					yield return new WaitForEndOfFrame();
				}
				while (springPanel != null && springPanel.enabled);
			}
			UIManager.Instance.UpdateTargetFrameRate();
			yield break;
		}
	}
}
