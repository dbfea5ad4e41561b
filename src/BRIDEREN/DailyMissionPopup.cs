/*
 * Lists the player's missions fetched from the server and lets completed ones be claimed one at a
 * time by clicking, or all at once. Each request coroutine sets Loading while it waits and clears
 * it in a finally block. After a successful result it shows any rewards and restarts
 * GetMissionInfo. GetMissionInfo replaces missionList and calls SetInfo, which sorts the list,
 * binds it to the grid and enables "receive all" when something is claimable. Closing updates the
 * lobby's mission badge from the last fetched list.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Valvador;

namespace BRIDEREN
{
	public class DailyMissionPopup : NGUIPopup
	{
		[SerializeField]
		float delay = 0.3f;

		/// <summary>
		/// Stays null until the first successful GetMissionInfo, which is why OnClick_Close checks
		/// it before use.
		/// </summary>
		List<MissionState> missionList;

		/// <summary>
		/// 미션 팝업을 띄운다.
		/// </summary>
		public PopupState Open()
		{
			// Returns before any data arrives. The grid is filled later, when GetMissionInfo
			// finishes.
			ShowLayer();
			StartCoroutine(GetMissionInfo());

			return state;
		}

		protected override void OnFirstShow()
		{
			Find<DataGridPanel>("Info/Data").RenderItem = OnRender_Mission;
			Find<DataGridPanel>("Info/Data").AddChildEventListener(new DataEvents()
			{
				OnClick = OnClick_Mission
			});

			EventDelegate.Add(Find<UIButton>("Info/Frame/CloseBtn").onClick, new EventDelegate.Callback(OnClick_Close));
			EventDelegate.Add(Find<UIButton>("Info/ReceiveAllBtn").onClick, new EventDelegate.Callback(OnClick_ReceiveAllBtn));
		}

		private void SetInfo()
		{
			// Sorts the list in place with CompareMissionState before binding, so the grid shows
			// that order.
			missionList.Sort(new CompareMissionState());

			Find<DataHolder>("Info/Data").Data = missionList;
			Find<FadeInUIWidget>("Info/Data").FadeIn();

			// Enabled only when at least one mission is complete and not yet claimed.
			Find<UIButton>("Info/ReceiveAllBtn").isEnabled = missionList.FindAll(p => { return p.State_Complete; }).Count > 0;
		}

		private void RenderMisstionState(GameObject go, MissionState mission)
		{
			UIUtils.Find<UILabel>(go, "Name").text = mission.content;
			UIUtils.Find<UILabel>(go, "Name/Shadow").text = mission.content;
			UIUtils.Find<UILabel>(go, "Desc").text = mission.description;

			// Both operands are cast to float, so progress 3 of 5 gives 0.6 and shows "3/5".
			UIUtils.Find<UIProgressBar>(go, "Progress").value = (float)mission.progress / (float)mission.completeValue;
			UIUtils.Find<UILabel>(go, "Progress/Count").text = string.Format("{0}/{1}", mission.progress, mission.completeValue);

			ItemData itemData = CommonData.gameData.GetItemData(mission.id);
			// When no item data exists for the id, the reward icon and amount are left unchanged.
			if (itemData != null)
			{
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Reward/Icon"), itemData);
				UIUtils.Find<UILabel>(go, "Reward/Amount").text = mission.amount.ToString("N0");
			}
		}

		/// <summary>
		/// Opens the reward popup for one item and waits until it closes. It then plays the clear
		/// stamp, switches the cell to its Clear variant and refetches missions. With delay 0.3,
		/// the stamp shows for 0.3 s and the refetch starts 0.3 s after that.
		/// </summary>
		private IEnumerator ReceiveReward(Item item, GameObject clickGameObject)
		{
			List<Item> rewards = new List<Item>();
			rewards.Add(item);

			PopupState popup = UIManager.Instance.Popup<CommonItemRewardPopup>().Open(rewards, string.Empty);
			while(popup.State.IsClosed() == false)
			{
				yield return null;
			}
			
			TweenScale tweenScale = UIUtils.Find<TweenScale>(clickGameObject, "ClearStamp");
			tweenScale.gameObject.SetActive(true);
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();

			yield return new WaitForSeconds(delay);

			UIUtils.Find(clickGameObject, "Ing").SetActive(false);
			UIUtils.Find(clickGameObject, "Complete").SetActive(false);
			UIUtils.Find(clickGameObject, "Clear").SetActive(true);
			
			tweenScale.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(delay);
			StartCoroutine(GetMissionInfo());
		}

		/// <summary>
		/// The using block disposes the request, and finally clears Loading on both the success and
		/// the early-exit path.
		/// </summary>
		private IEnumerator PostReceiveMissionReward(int missionId)
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceiveMissionReward(missionId))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					// On a failed result the coroutine ends with no reward popup and no refresh.
					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					Item response = HttpApiUtils.GetResponse<Item>(req);
					// Refetches right away and does not wait for the reward popup to close.
					UIManager.Instance.Popup<CommonItemRewardPopup>().Open(response, string.Empty);
					StartCoroutine(GetMissionInfo());
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostReceiveAllMissionReward()
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceiveAllMissionReward())
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}


					// The server returns every item granted across all claimed missions as one
					// list.
					List<Item> response = HttpApiUtils.GetResponse<List<Item>>(req);
					UIManager.Instance.Popup<CommonItemRewardPopup>().Open(response, string.Empty);
					StartCoroutine(GetMissionInfo());
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator GetMissionInfo()
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.GetMissionInfo())
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					missionList = HttpApiUtils.GetResponse<List<MissionState>>(req);
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// Asks the server to advance the given mission's progress, then refetches so the grid
		/// shows the new values.
		/// </summary>
		private IEnumerator PostDevMissionProgress(int missionId)
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.PostDevMissionProgress(missionId))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					StartCoroutine(GetMissionInfo());
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// Each cell holds three variants (Ing, Complete, Clear). All three are filled, then only
		/// the one matching the mission's state is activated, and the transient ClearStamp is
		/// hidden.
		/// </summary>
		private void OnRender_Mission(GameObject go, object value)
		{
			MissionState data = (MissionState)value;

			UIUtils.Find(go, "ClearStamp").SetActive(false);

			RenderMisstionState(UIUtils.Find(go, "Ing"), data);
			RenderMisstionState(UIUtils.Find(go, "Complete"), data);
			RenderMisstionState(UIUtils.Find(go, "Clear"), data);

			UIUtils.Find(go, "Ing").SetActive(data.State_Ing);
			UIUtils.Find(go, "Complete").SetActive(data.State_Complete);
			UIUtils.Find(go, "Clear").SetActive(data.State_Clear);
			UIUtils.Find(go, "Clear/Stamp").SetActive(data.State_Clear);
		}

		private void OnClick_Mission(DataEventSource source)
		{
			DataHolder holder = (DataHolder)source;
			MissionState data = (MissionState)holder.Data;

			// Clicks on missions that are still in progress or already cleared are ignored.
			if (data.State_Complete == false)
			{
				return;
			}

			StartCoroutine(PostReceiveMissionReward(data.missionId));
		}

		private void OnClick_ReceiveAllBtn()
		{
			StartCoroutine(PostReceiveAllMissionReward());
		}

		public void OnClick_Close()
		{
			// The lobby badge stays lit when any fetched mission is still complete but unclaimed.
			if (missionList != null && NPBUIManager.Instance.IsViewLoaded<LobbyView>())
			{
				LobbyView.missionNoticeBadge = missionList.Exists(m => { return m.State_Complete == true; });
				NPBUIManager.Instance.View<LobbyView>().SetBadgeState();
			}

			Close();
		}
	}
}
