/*
 * Shows the ranking-competition leaderboard popup. The static Open requests the ranking list and
 * opens the popup instance with the response. The instance Open fills the header with the player's
 * current rank and reward tier, then splits the server list into two scroll lists: the first 50
 * entries and the rest. Both scroll panels share the same create and render callbacks, and a row's
 * detail button opens that team's lineup popup.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class Ranking_RankingPopup : NGUIPopup
	{
		private enum Tabs
		{
			TOP1,
			TOP100,
		}
		
		private TabButtonController tabControl;
		private Tabs currentTab;
	
		private List<CompetitionRanking> top1List = new List<CompetitionRanking>();
		private List<CompetitionRanking> top100List = new List<CompetitionRanking>();

		public Ranking_RankingPopup()
		{
		}
		
		/// <summary>
		/// Fetches the ranking list first and only creates and opens the popup from the response
		/// callback, so the instance Open always receives a loaded result.
		/// </summary>
		public static void Open(Competition competition)
		{
			UIManager.Instance.WaitForResponse<CompetitionRankingResult>(HttpApi.GetRankingList(),
				(res) => {
					UIManager.Instance.Popup<Ranking_RankingPopup>().Open(res, competition);
				});
		}

		/// <summary>
		/// The header is drawn before ShowPopup, while the list and tab selection come after it;
		/// tabControl and the scroll panel callbacks are assigned in OnFirstShow.
		/// </summary>
		public PopupState Open(CompetitionRankingResult rankingResult, Competition competition)
		{
			currentTab = Tabs.TOP1;
			
			RenderTopUI(competition, rankingResult.reward);
			
			ShowPopup();
			InitRankList(rankingResult.competitionRankings);
			tabControl.SelectIndex = (int)currentTab;
			
			return state;
		}

		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("Info/BottomUI/TabBtns");
			
			Find<DataScrollPanel>("Info/BottomUI/Top1List/ScrollView/Data").OnCreateItem = OnCreateRanking;
			Find<DataScrollPanel>("Info/BottomUI/Top100List/ScrollView/Data").OnCreateItem = OnCreateRanking;

			Find<DataScrollPanel>("Info/BottomUI/Top1List/ScrollView/Data").RenderItem = OnRenderRanking;
			Find<DataScrollPanel>("Info/BottomUI/Top100List/ScrollView/Data").RenderItem = OnRenderRanking;
		}
		
		void RenderTopUI(Competition competition, CompetitionReward reward)
		{
			Find<UILabel>("Info/TopUI/Rank").text = competition.currentRanking.ToString();
			 RenderReward(competition, reward);
		}

		void RenderReward(Competition competition, CompetitionReward reward)
		{
			if (reward.rankType == CompetitionRewardRankType.RANK)
			{
				NGUIUtils.Text(Find<UILabel>("Info/TopUI/Frame/Per"), Localization.Get("League_gameInfo_common_text01"),  competition.currentRanking);
			}
			else
			{
				// Percent tiers: rankMin 10 with rankMax 5 gives "10%~", while rankMin 0 with
				// rankMax 5 gives "~5%".
				string per = reward.rankMin > reward.rankMax ?  String.Format("{0}%~", reward.rankMin) : String.Format("~{0}%", reward.rankMax);
				 Find<UILabel>("Info/TopUI/Frame/Per").text = per;
			}
			if (reward.rewards != null)
			{
				// There are three fixed reward slots. With two rewards, slots 0 and 1 are filled
				// and slot 2 is hidden, and any reward past the third is not shown.
				for (int i = 0; i < 3; i++)
				{
					Find("Info/TopUI/Grid/Reward_{0}", i).SetActive(i < reward.rewards.Count);
					if (i < reward.rewards.Count)
					{
						var itemData = CommonData.gameData.GetItemData(reward.rewards[i].id);
						TextureStyles.ItemIcon(Find<UITexture>("Info/TopUI/Grid/Reward_{0}/Item", i), itemData);
						Find<UILabel>("Info/TopUI/Grid/Reward_{0}/RewardLabel", i).text = string.Format("{0} {1:N0}", itemData.Name, reward.rewards[i].amount);
					}
				}
				Find<UIGrid>("Info/TopUI/Grid/").repositionNow = true;
			}
		}
		

		void InitRankList(List<CompetitionRanking> rankingList)
		{
			top1List.Clear();
			top100List.Clear();
			// Caps the first list at 50. With 120 entries, indexes 0-49 become ranks 1-50 in
			// top1List and indexes 50-119 become ranks 51-120 in top100List.
			int listMaxIndex = rankingList.Count > 50 ? 50 : rankingList.Count;

			for(int i = 0; i < listMaxIndex; i++)
			{
				// A null slot among the first 50 is skipped, but its rank number is still used up
				// because clientRank comes from the list index.
				if (rankingList[i] != null)
				{
					rankingList[i].clientRank = i + 1;
					top1List.Add(rankingList[i]);
				}
			}
			for(int i = listMaxIndex; i < rankingList.Count; i++)
			{
				rankingList[i].clientRank = i + 1;
				top100List.Add(rankingList[i]);
			}

			Find<DataHolder>("Info/BottomUI/Top1List/ScrollView/Data").Data = top1List;
			Find<DataHolder>("Info/BottomUI/Top100List/ScrollView/Data").Data = top100List;
			// The Empty marker for the second list shows whenever 50 or fewer entries arrived.
			Find("Info/BottomUI/Top100List/Empty").SetActive(top100List.Count == 0);
		}

		void OnCreateRanking(GameObject go)
		{
			// The click reads the row's DataHolder at click time rather than capturing data at
			// creation, so it opens whatever ranking the row currently holds.
			EventDelegate.Add(go.Find<UIButton>("DetailBtn").onClick, () => {
				OnClickRankingTeamInfoBtn(go.GetComponent<DataHolder>().Data as CompetitionRanking);
			});
		}

		void OnRenderRanking(GameObject go, object value)
		{
			var data = (CompetitionRanking)value;
			SpriteStyles.LargeTeamLogo(go.Find<UISprite>("TeamLogo"), data.teamOrigin, new Vector3(0.5f, 0.5f, 1.0f));
			// The "#,###" format adds thousands separators (12345 becomes "12,345") and renders
			// zero as an empty string.
			NGUIUtils.Text(go.Find<UILabel>("TP"), "{0:#,###}", data.teamPower);
			go.Find<UILabel>("Level").text = data.teamLevel.ToString();
			go.Find<UILabel>("TeamName").text = data.teamName;
			go.Find<UILabel>("TeamName/Sub").text = data.teamName;
			go.Find<UILabel>("Rank").text = data.clientRank.ToString();

			TextureStyles.EmblemTexture(go.Find<UITexture>("EmblemTexture"), data.emblemId);
		}

		void OnClickRankingTeamInfoBtn(CompetitionRanking ranking)
		{
			UIManager.Instance.Popup<LineupInfoPopup>().Open(ranking.userId, false, LineupType.COMPETITION_RANKING, 0);
		}
	}
}
