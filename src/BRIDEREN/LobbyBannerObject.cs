/*
 * Runs the lobby banner carousel. UpdateBanner keeps the banners that have an image URL, or shows
 * a single default banner when none are given, then builds one indicator button per banner and
 * hands the list to the scroll panel. A coroutine advances nextIndex every three seconds, and
 * FocusNextBanner springs the panel to that page and lights the matching indicator. Dragging
 * pauses the loop; on release, the drag direction moves the index one page, and scrollDelay holds
 * auto-scroll for about four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class LobbyBannerObject : MonoBehaviour
	{
		private List<EventBanner> eventBanners;
		/// <summary>
		/// Indicator buttons are kept across updates; surplus ones are only deactivated.
		/// </summary>
		private List<GameObject> gridButtonList = new List<GameObject>();

		private UIGrid buttonGrid;
		private GameObject gridButtonPrefab;

		/// <summary>
		/// Page shown last; -1 before the first auto step, so the loop lands on page 0.
		/// </summary>
		private int nextIndex;
		/// <summary>
		/// Width of one page, used as the step between banner positions.
		/// </summary>
		private float contentsWidth;
		private SpringPanel springPanel;

		private bool initialized;
		/// <summary>
		/// Seconds left before auto-scroll resumes after a drag.
		/// </summary>
		private float scrollDelay;

		private bool dragging;
		private float dragStart;
		private float dragDelta;
		
		/// <summary>
		/// The initialized guard makes sure children are looked up and listeners attached only
		/// once.
		/// </summary>
		private void InitializeObject()
		{
			if(initialized) return;

			buttonGrid = transform.Find("RadioBtnGrid").GetComponent<UIGrid>();
			gridButtonPrefab = transform.Find("Prefab/Check").gameObject;
			
			transform.Find("BannerList/Scroll/Data").GetComponent<DataScrollPanel>().OnCreateItem = go =>
			{
				EventDelegate.Add(go.GetComponent<UIEventTrigger>().onClick, () => OnClick_Banner(go));
				EventDelegate.Add(go.GetComponent<UIEventTrigger>().onDragStart, () => OnDragStart());
				EventDelegate.Add(go.GetComponent<UIEventTrigger>().onDragEnd, () => OnDragEnd());
			};
			transform.Find("BannerList/Scroll/Data").GetComponent<DataScrollPanel>().RenderItem = OnRender_Banner;

			springPanel = transform.Find("BannerList/Scroll").GetComponent<SpringPanel>();
			contentsWidth = transform.Find("BannerList/Scroll").GetComponent<UIPanel>().width;

			initialized = true;
		}
		
		private void OnClick_Banner(GameObject go)
		{
			EventBanner eventBanner = (EventBanner)go.GetComponent<DataHolder>().Data;

			// A positive articleId opens that article through the SDK; otherwise the banner's link
			// target is followed.
			if(eventBanner.articleId > 0)
			{
				SdkManager.Instance.ShowPlugSdk(eventBanner.articleId);
			}
			else
			{
				NPBUIManager.Instance.MoveLinkTarget(eventBanner.linkTarget);
			}
		}
		
		private void OnRender_Banner(GameObject go, object value)
		{
			EventBanner eventBanner = (EventBanner)value;

			go.GetComponent<UITexture>().Load(eventBanner.imageUrl, false);
		}
		
		/// <summary>
		/// Chooses the asset host by build phase and shows one default image.
		/// </summary>
		private void SetDefaultBanner()
		{
			string urlPrefix;
			
			if(BuildPhaseSetting.Instance.phase == "PROD")
			{
				urlPrefix = "https://assets-prod.example/assets/banners/LobbyBanner/";
			}
			else
			{
				urlPrefix = "https://assets-dev.example/banners/LobbyBanner/";
			}
			
			eventBanners = new List<EventBanner>();
			eventBanners.Add(new EventBanner()
			{
				imageUrl = urlPrefix + "LobbyBanner_default.jpg"
			});
			
			InitializeButtonGrid();
			InitializeBanner();
		}

		public void UpdateBanner(List<EventBanner> banners)
		{
			InitializeObject();
			
			// A missing or empty list shows the default banner instead of hiding the object.
			if(banners == null || banners.Count == 0)
			{
				gameObject.SetActive(true);
				SetDefaultBanner();
				return;
			}
			
			gameObject.SetActive(true);
			
			eventBanners = new List<EventBanner>();
			for(int i = 0; i < banners.Count; i++)
			{
				if(string.IsNullOrEmpty(banners[i].imageUrl)) continue;
				
				eventBanners.Add(banners[i]);
			}
			
			// If every banner lacks an image URL, the object is hidden.
			if(eventBanners.Count > 0)
			{
				InitializeButtonGrid();
				InitializeBanner();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Grows the button pool to the banner count but never shrinks it; e.g. 5 buttons and 3
		/// banners leaves buttons 3 and 4 hidden.
		/// </summary>
		private void InitializeButtonGrid()
		{
			for(int i = 0; i < eventBanners.Count; i++)
			{
				if(i >= gridButtonList.Count)
					gridButtonList.Add(NGUITools.AddChild(buttonGrid.gameObject, gridButtonPrefab));
			}
			for(int j = 0; j < gridButtonList.Count; j++)
				gridButtonList[j].SetActive(j < eventBanners.Count);
			
			buttonGrid.Reposition();
		}
		
		private void InitializeBanner()
		{
			transform.Find("BannerList/Scroll/Data").GetComponent<DataHolder>().Data = eventBanners;

			if(eventBanners.Count > 0)
			{
				nextIndex = -1;

				// Stopping first keeps a single loop running when banners are updated again.
				StopCoroutine("PlayAutoScroll");
				StartCoroutine("PlayAutoScroll");
			}	
		}
		
		private IEnumerator PlayAutoScroll()
		{
			while(true)
			{
				while(dragging)
				{
					yield return new WaitForSeconds(0.5f);
				}

				// Counts down with frame time, so the post-drag pause starts only once dragging
				// ends.
				while(scrollDelay > 0f)
				{
					scrollDelay -= Time.deltaTime;
					yield return null;
				}

				// Wraps after the last banner; with 3 banners the index runs 0, 1, 2, 0.
				if(nextIndex + 1 < eventBanners.Count)
				{
					nextIndex++;
				}
				else
				{
					nextIndex = 0;
				}

				FocusNextBanner();
				yield return new WaitForSeconds(3f);
			}
		}
		
		private void FocusNextBanner()
		{
			// With fewer than two banners, nothing moves or lights up.
			if(eventBanners == null || eventBanners.Count < 2) return;
			
			for(int i = 0; i < gridButtonList.Count; i++)
			{
				gridButtonList[i].transform.Find("Sprite").gameObject.SetActive(i == nextIndex);
			}

			// Page n sits at x = -contentsWidth * n; e.g. a width of 720 and index 2 targets
			// -1440.
			springPanel.target = new Vector3(-contentsWidth * nextIndex, 0f, 0f);
			springPanel.enabled = true;
		}
		
		private void CalculateFocusIndex()
		{
			// A positive delta (dragged right) goes back one page and a negative one goes forward,
			// clamped to the first and last page; a zero delta keeps the index.
			if(dragDelta > 0f)
			{
				nextIndex--;

				if(nextIndex <= 0)
				{
					nextIndex = 0;
				}
			}
			else if(dragDelta < 0f)
			{
				nextIndex++;

				if(nextIndex >= eventBanners.Count)
				{
					nextIndex = eventBanners.Count - 1;
				}
			}

			Debug.LogError(dragDelta.ToString() + " -> " + nextIndex.ToString());
		}

		private void OnDragStart()
		{
			dragging = true;
			// Sets the pause that auto-scroll waits out after release.
			scrollDelay = 4f;

			dragStart = transform.Find("BannerList/Scroll").GetComponent<UIPanel>().transform.localPosition.x;
		}

		private void OnDragEnd()
		{
			// Delta is how far the panel moved along x during the drag.
			dragDelta = transform.Find("BannerList/Scroll").GetComponent<UIPanel>().transform.localPosition.x - dragStart;

			CalculateFocusIndex();
			FocusNextBanner();

			dragging = false;
		}
	}
}
