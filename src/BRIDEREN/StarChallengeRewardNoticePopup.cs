/*
 * Shows the star-challenge rewards for one level in three sections: boss-win rewards, per-round
 * star rewards with paging, and stage-perfect rewards. Open(int) stores the level and fetches the
 * player's reward progress over HTTP. On a successful response it calls the other Open overload,
 * which reads the level's reward tables from game data and shows the popup. Each show resets to
 * the first round page and the boss tab, then fills all three sections. The page buttons redraw
 * only the round section.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class StarChallengeRewardNoticePopup : NGUIPopup
	{
		private enum Tab
		{
			Boss,
			Round,
			Stage,
		}

		/// <summary>
		/// Number of round pages; the round number shown is curRoundPage + 1, so the default of 2
		/// allows pages 0 and 1.
		/// </summary>
		[SerializeField]
		private int maxPage = 2;

		private StarChallengeRewardInfo rewardInfo;

		private int level;
		private int curRoundPage = 0;

		private TabButtonController tabControl;
		private Tab currentTab;

		public List<SC_RewardProperty> bossRewardPropertys;
		public SC_RewardProperty bossRewardRepeatProperty;

		public List<SC_RoundRewardProperty> roundRewardPropertys;
		public List<SC_RoundRewardProperty> roundRewardRepeatPropertys;

		public List<SC_RewardProperty> stagePerfectRewardPropertys;

		public void Open(int level)
		{
			this.level = level;
			// Runs on UIManager's component, so the request does not depend on this popup's
			// GameObject being active.
			UIManager.Instance.StartCoroutine(GetStarChallengeRewardInfo());
		}

		/// <summary>
		/// Reads the tables for the stored level field, so level must already be set, as Open(int)
		/// does before reaching here.
		/// </summary>
		public PopupState Open(StarChallengeRewardInfo rewardInfo)
		{
			this.rewardInfo = rewardInfo;
			// Copied so the repeat property appended below goes into this list, not the one game
			// data returned.
			bossRewardPropertys = new List<SC_RewardProperty>(CommonData.gameData.Get_SCBossRewardPropertys(level));
			bossRewardRepeatProperty = CommonData.gameData.Get_SCBossRewardRepeatPropertys(level);
			roundRewardPropertys = CommonData.gameData.Get_SCRoundRewardPropertys(level);
			roundRewardRepeatPropertys = CommonData.gameData.Get_SCRoundRewardRepeatPropertys(level);
			stagePerfectRewardPropertys = CommonData.gameData.Get_SCStagePerfectRewardPropertys(level);

			if (bossRewardRepeatProperty != null)
			{
				bossRewardPropertys.Add(bossRewardRepeatProperty);
			}

			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			tabControl = this.Find<TabButtonController>("Info/TabBtn");

			Find<DataGridPanel>("Info/Boss/List/Scroll/Data").RenderItem = OnRender_BossReward;

			EventDelegate.Add(Find<UIButton>("Info/Round/Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Info/Round/Page/NextBtn").onClick, OnClick_NextBtn);
		}

		protected override void OnShow()
		{
			curRoundPage = 0;
			// Every show starts on the first round page with the boss tab selected, whatever was
			// open before.
			currentTab = Tab.Boss;

			tabControl.SelectIndex = (int)currentTab;

			SetInfo();
		}

		private void SetInfo()
		{
			SetInfo_Boss();
			SetInfo_Round();
			SetInfo_Stage();
		}
		private void SetInfo_Boss()
		{
			GameObject go = Find("Info/Boss");

			UIUtils.Find<UILabel>(go, "Level").text = string.Format(Localization.Get("StarChallenge_Reward_Boss_text01"), level);

			UIUtils.Find<UILabel>(go, "CurrentWinCount/Label").text = string.Format(Localization.Get("StarChallenge_Reward_Boss_text04"), rewardInfo.bossWinCount);

			SC_RewardProperty property = GetBossNextReward();

			// The next-reward block is hidden only when GetBossNextReward finds no row and there
			// is no repeat property either.
			UIUtils.Find(go, "NextReward").SetActive((property != null));

			if(property != null)
			{
				string rewardStr = string.Empty;
				// Builds one line per item with a positive id: ids [10, 0, 12] give two lines of
				// name and N0 amount. itemAmounts is read at the same index, so it must be at
				// least as long as itemIds.
				for(int i = 0; i < property.itemIds.Count; ++i)
				{
					if(property.itemIds[i] > 0)
					{
						if(i > 0)
						{
							rewardStr += "\n";
						}

						ItemData data = CommonData.gameData.GetItemData(property.itemIds[i]);
						rewardStr += string.Format("{0} {1:N0}", data.Name, property.itemAmounts[i]);
					}
				}

				UIUtils.Find<UILabel>(go, "NextReward").text = Localization.Get("StarChallenge_Reward_Boss_text05");
				UIUtils.Find<UILabel>(go, "NextReward/Label").text = rewardStr;
			}

			UIUtils.Find<DataHolder>(go, "List/Scroll/Data").Data = bossRewardPropertys;
		}

		private void SetInfo_Round()
		{
			GameObject go = Find("Info/Round");

			UIUtils.Find<UILabel>(go, "Level").text = string.Format(Localization.Get("StarChallenge_Reward_Boss_text01"), level);

			// Both tables are filtered by round number, and the player's progress is looked up the
			// same way.
			List<SC_RoundRewardProperty> firstProperties = roundRewardPropertys.FindAll(p => p.round == (curRoundPage + 1));
			List<SC_RoundRewardProperty> repeatProperties = roundRewardRepeatPropertys.FindAll(p => p.round == (curRoundPage + 1));

			// A round with no progress entry gets a fresh StarChallengeRewardRound, so the labels
			// and comparisons below have an object to read.
			StarChallengeRewardRound roundReward = rewardInfo.roundRewardInfo.Find(p => p.round == (curRoundPage + 1));
			if(roundReward == null)
			{
				roundReward = new StarChallengeRewardRound();
			}

			UIUtils.Find<UILabel>(go, "TopInfo/Round").text = string.Format(Localization.Get("StarChallenge_Reward_Round_text03"), (curRoundPage + 1));
			UIUtils.Find<UILabel>(go, "TopInfo/StarCount").text = string.Format("{0}/45", roundReward.currentStarCount);

			bool bGet = false;

			// Three fixed slots each, so every round needs at least three first and three repeat
			// entries. A slot is earned when the star count reaches its value: 20 stars earns
			// slots valued 10 and 20 but not 30.
			for(int i=0; i<3; ++i)
			{
				bGet = roundReward.firstRoundStarCount >= firstProperties[i].value;
				SetRoundReward(firstProperties[i], UIUtils.Find(go, "FirstReward/Grid/Reward_{0}", i), bGet);

				bGet = roundReward.repeatRoundStarCount >= repeatProperties[i].value;
				SetRoundReward(repeatProperties[i], UIUtils.Find(go, "RepeateReward/Grid/Reward_{0}", i), bGet);
			}

			SetPage();
		}

		private void SetRoundReward(SC_RoundRewardProperty property, GameObject go, bool bGet)
		{
			if(property.itemIds.Count > 0 && property.itemIds[0] > 0)
			{
				ItemData iconData = CommonData.gameData.GetItemData(property.itemIds[0]);
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Info/Item"), iconData);

				UIUtils.Find<UILabel>(go, "Info/RewardItem").text = string.Format("{0} {1:N0}", iconData.Name, property.itemAmounts[0]);
			}

			UIUtils.Find<UILabel>(go, "Info/Count").text = property.value.ToString();

			UIUtils.Find(go, "Info/Get").SetActive(bGet);

			// Unearned slots are faded to 30% alpha and have their Get marker hidden.
			UIUtils.Find<UIWidget>(go, "Info").alpha = bGet ? 1.0f : 0.3f;
		}

		/// <summary>
		/// With maxPage 2, page 0 disables Prev and reads 1 / 2, and page 1 disables Next and reads
		/// 2 / 2.
		/// </summary>
		private void SetPage()
		{
			GameObject go = Find("Info/Round");

			UIUtils.Find<UILabel>(go, "Level").text = string.Format(Localization.Get("StarChallenge_Reward_Boss_text01"), level);

			NGUIUtils.IsEnabled(UIUtils.Find<UIButton>(go, "Page/PrevBtn"), (curRoundPage > 0));
			NGUIUtils.IsEnabled(UIUtils.Find<UIButton>(go, "Page/NextBtn"), ((curRoundPage + 1) < maxPage));

			UIUtils.Find<UILabel>(go, "Page/PageNum").text = string.Format("{0} / {1}", curRoundPage + 1, maxPage);
		}

		private void SetInfo_Stage()
		{
			GameObject go = Find("Info/Stage");

			UIUtils.Find<UILabel>(go, "Level").text = string.Format(Localization.Get("StarChallenge_Reward_Boss_text01"), level);

			// Six fixed slots, so the stage table needs at least six entries for this level.
			for(int i=0; i<6; ++i)
			{
				SetStageReward(stagePerfectRewardPropertys[i], UIUtils.Find(go, "Grid/Reward_{0}", i));
			}
		}

		private void SetStageReward(SC_RewardProperty property, GameObject go)
		{
			if(property.itemIds.Count > 0 && property.itemIds[0] > 0)
			{
				ItemData iconData = CommonData.gameData.GetItemData(property.itemIds[0]);
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Info/Item"), iconData);

				UIUtils.Find<UILabel>(go, "Info/RewardItem").text = string.Format("{0} {1:N0}", iconData.Name, property.itemAmounts[0]);
			}
			UIUtils.Find<UILabel>(go, "Info/Stage").text = string.Format(Localization.Get("StarChallenge_Reward_Stage_text06"), property.value);

			// List Find returns the default when nothing matches, so a stage counts as earned only
			// if rewardInfo holds a positive entry equal to its value.
			bool bGet = rewardInfo.stagePerfectReward.Find(p => p == property.value) > 0;
			UIUtils.Find(go, "Info/Get").SetActive(bGet);

			UIUtils.Find<UIWidget>(go, "Info").alpha = bGet ? 1.0f : 0.3f;
		}

		/// <summary>
		/// Looks for the row whose value is one more than the win count, so 4 wins looks for value
		/// 5. With no such row it falls back to the repeat property, which may be null.
		/// </summary>
		private SC_RewardProperty GetBossNextReward()
		{
			SC_RewardProperty find = null;
			int nextWinCount = rewardInfo.bossWinCount + 1;

			find = bossRewardPropertys.Find(p => p.value == nextWinCount);

			if(find == null)
			{
				find = bossRewardRepeatProperty;
			}

			return find;
		}

		/// <summary>
		/// The finally block clears Loading both after success and after the early exit. A failed
		/// result leaves the popup unopened.
		/// </summary>
		private IEnumerator GetStarChallengeRewardInfo()
		{
			try
			{
				Loading = true;

				using (var req = HttpApi.GetStarChallengeRewardInfo(level))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					Open(req.GetResponse<StarChallengeRewardInfo>());
				}
			}
			finally
			{
				Loading = false;
			}
		}

		#region Callback
		/// <summary>
		/// Rows with a positive value show that win count, a Get marker once bossWinCount reaches
		/// it, and 30% alpha before then; value 3 with 2 wins is faded. Other rows show fixed text
		/// at full alpha with no marker.
		/// </summary>
		private void OnRender_BossReward(GameObject go, object value)
		{
			SC_RewardProperty property = (SC_RewardProperty)value;

			if(property.itemIds.Count > 0 && property.itemIds[0] > 0)
			{
				ItemData iconData = CommonData.gameData.GetItemData(property.itemIds[0]);
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Info/Item"), iconData);

				UIUtils.Find<UILabel>(go, "Info/RewardItem").text = string.Format("{0} {1:N0}", iconData.Name, property.itemAmounts[0]);
			}

			UIUtils.Find<UILabel>(go, "Info/Count").text = (property.value > 0) ? property.value.ToString() : Localization.Get("StarChallenge_Reward_Boss_text09");

			UIUtils.Find(go, "Info/Get").SetActive((property.value > 0) ? (rewardInfo.bossWinCount >= property.value) : false);

			UIUtils.Find<UIWidget>(go, "Info").alpha = (property.value > 0) ? (rewardInfo.bossWinCount >= property.value) ? 1.0f : 0.3f : 1.0f;
		}

		/// <summary>
		/// Both page handlers recheck the same bounds SetPage applies to the buttons, then redraw
		/// only the round section.
		/// </summary>
		private void OnClick_PrevBtn()
		{
			if(curRoundPage > 0)
			{
				--curRoundPage;
				SetInfo_Round();
			}
		}

		private void OnClick_NextBtn()
		{
			if((curRoundPage + 1) < maxPage)
			{
				++curRoundPage;
				SetInfo_Round();
			}
		}
		#endregion
	}
}
