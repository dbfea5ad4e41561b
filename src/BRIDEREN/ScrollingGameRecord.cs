/*
 * Scrolls a record line horizontally when its logo, name and record are together wider than the
 * panel, pausing at each end. Init measures the overflow, Update advances the view, and
 * PauseScroll waits, snaps back to the start, waits again and resumes.
 */
using Valvador;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
	public class ScrollingGameRecord : UILayer
	{
		[SerializeField]
		private UIScrollView scrollView;
		private bool bScrolling;
		private float scrollSize;

		[SerializeField]
		private float delay = 1.0f;

		[SerializeField]
		private float scrollSpeed = 0.3f;

		public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

		public void Init()
		{
			StopCoroutine("PauseScroll");

			bScrolling = false;

			scrollView.Scroll(0f);
			scrollView.ResetPosition();

			var logo = UIUtils.Find<UISprite>(scrollView.gameObject, "Logo");
			var nameLabel = UIUtils.Find<UILabel>(scrollView.gameObject, "Name");
			var recordLabel = UIUtils.Find<UILabel>(scrollView.gameObject, "Record");

			// A negative size means overflow: a 300-wide panel with parts of 100, 150 and 120
			// gives -70, so scrolling runs until clipOffset.x reaches 70.
			scrollSize = scrollView.panel.width - (logo.width + nameLabel.width + recordLabel.width);

			bScrolling = scrollSize < 0;
		}

		private void Update()
		{
			if(bScrolling)
			{
				if (scrollView.panel.clipOffset.x < Mathf.Abs(scrollSize))
				{
					scrollView.Scroll(Time.deltaTime * scrollSpeed);
				}
				else
				{
					StartCoroutine("PauseScroll");
				}
			}
		}

		IEnumerator PauseScroll()
		{
			bScrolling = false;

			yield return new WaitForSeconds(delay);

			scrollView.Scroll(0f);
			scrollView.ResetPosition();

			yield return new WaitForSeconds(delay);

			bScrolling = true;

			yield break;
		}
	}
}
