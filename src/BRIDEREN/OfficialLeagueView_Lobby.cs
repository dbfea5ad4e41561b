/*
 * Renders the lobby page of an official league screen from a single summary object, and routes its
 * buttons to other league pages and popups. Show stores the summary, then starts a coroutine on
 * the UI manager. That coroutine waits out any tutorial scenario popup, builds the top-player data
 * and fills the top-player, schedule, management and training panels. The top-player carousel
 * shows eight stat keys two at a time over four pages. The carousel's page index is shared by the
 * render, spot and navigation methods. The schedule renderer decides whether the management and
 * training panels show their "Disable" overlays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class OfficialLeagueView_Lobby : UILayer
	{
		/// <summary>
		/// Parent view; used to switch league pages and to mirror buff state into its top bar.
		/// </summary>
		[SerializeField]
		private OfficialLeagueView officialLeagueView;

		[SerializeField]
		private GameObject topPlayerRoot;

		[SerializeField]
		private GameObject scheduleSummaryRoot;

		[SerializeField]
		private GameObject managementSummaryRoot;

		[SerializeField]
		private GameObject trainingSummaryRoot;

		/// <summary>
		/// Set by Show and read by every render and click method, so Show must run before any of
		/// them.
		/// </summary>
		private OfficialLeagueSummary summary;

		/// <summary>
		/// Players resolved from CommonData in the same order as summary.myTopPlayers. Page p reads
		/// indices p*2 and p*2+1.
		/// </summary>
		private List<Player> topPlayers;

		/// <summary>
		/// Eight stat keys used only for empty placeholders, paired per page: page 0 is BA/HR, 1 is
		/// RBI/H, 2 is ERA/W, 3 is SV/HLDP.
		/// </summary>
		private List<PlayerStatType> topPlayerKeys;

		/// <summary>
		/// Kept in 0..3 by the Prev/Next handlers, which wrap at both ends.
		/// </summary>
		private int topPlayerPageIndex;

		private static PopupState.Handler cid;

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		/// <summary>
		/// Unity runs a coroutine synchronously up to its first yield, so when no tutorial popup is
		/// open, the panels are filled before ShowLayer makes the layer visible.
		/// </summary>
		public void Show(OfficialLeagueSummary summary)
		{
			this.summary = summary;
			// Started on UIManager rather than this component, so the flow keeps running even if
			// this object's GameObject is deactivated.
			UIManager.Instance.StartCoroutine(CheckMainLobbyFlow());
			ShowLayer();
		}

		/// <summary>
		/// The schedule panel is clicked through its root's own UIButton. The management and
		/// training panels are clicked through their "Texture" children, and the bottom buttons are
		/// found by path under this layer.
		/// </summary>
		protected override void OnFirstShow()
		{
			EventDelegate.Add(UIUtils.Find<UIButton>(topPlayerRoot, "PrevBtn").onClick, OnClickTopPlayerPrevBtn);
			EventDelegate.Add(UIUtils.Find<UIButton>(topPlayerRoot, "NextBtn").onClick, OnClickTopPlayerNextBtn);
			EventDelegate.Add(scheduleSummaryRoot.GetComponent<UIButton>().onClick, OnClickScheduleBtn);
			EventDelegate.Add(UIUtils.Find<UIButton>(managementSummaryRoot, "Texture").onClick, OnClickManagementBtn);
			EventDelegate.Add(UIUtils.Find<UIButton>(trainingSummaryRoot, "Texture").onClick, OnClickTrainingBtn);
			EventDelegate.Add(UIUtils.Find<UIButton>(managementSummaryRoot, "ManagementHelpBtn").onClick, OnClickManagementHelpBtn);
			EventDelegate.Add(UIUtils.Find<UIButton>(trainingSummaryRoot, "TrainingHelpBtn").onClick, OnClickTrainingHelpBtn);
			EventDelegate.Add(this.Find<UIButton>("Buttons/RewardInfoBtn").onClick, OnClick_RewardInfoBtn);
			EventDelegate.Add(this.Find<UIButton>("Buttons/PvpOrderBtn").onClick, OnClick_PvpOrderBtn);
			EventDelegate.Add(this.Find<UIButton>("Buttons/LeagueReportBtn").onClick, OnClick_LeagueReportBtn);
		}

		private IEnumerator CheckMainLobbyFlow()
		{
			// The tutorial coroutine opens its popup right away when none is active. If that sets
			// Tutorial_ScenarioPopup.IsActive, the loop below then waits for the tutorial to close
			// before rendering.
			if (summary.tutorialResult)
			{
				UIManager.Instance.StartCoroutine(Tutorial_NotReceivedGame());
			}
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			InitData();
			RenderTopPlayers();
			RenderScheduleSummary();
			RenderManagementSummary();
			RenderTrainingSummary();
			// The report button works only when no simulation is running, the league is past its
			// organize phase and no game rewards are waiting. For example,
			// notReceivedGameRewardRound = 2 disables it.
			this.Find<UIButton>("Buttons/LeagueReportBtn").isEnabled = (!summary.simulationProcessing && !summary.organize && summary.notReceivedGameRewardRound < 1);
		}

		/// <summary>
		/// Waits for any open scenario popup, then queues two dialogue lines. Each line plays the
		/// talk animation once and then loops idle, and AddEnd finishes the sequence.
		/// </summary>
		private IEnumerator Tutorial_NotReceivedGame()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_C;
			data.ment = "tutorial_play_scenario_League_text01";
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "HappyTalk",
				loop = false
			});
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "HappyIdle",
				loop = true
			});
			tutorial.AddMent(data);
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_C;
			data.ment = "tutorial_play_scenario_League_text02";
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "HappyTalk",
				loop = false
			});
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "HappyIdle",
				loop = true
			});
			tutorial.AddMent(data);
			tutorial.AddEnd();
		}

		/// <summary>
		/// Resets to page 0 on every Show, so the carousel always starts at the first stat pair.
		/// </summary>
		private void InitData()
		{
			topPlayerPageIndex = 0;
			CreateTopPlayerKeys();
			CreateTopPlayers();
		}

		/// <summary>
		/// Reuses the existing list so repeated Shows do not allocate a new one.
		/// </summary>
		private void CreateTopPlayerKeys()
		{
			if (topPlayerKeys == null)
			{
				topPlayerKeys = new List<PlayerStatType>();
			}
			else
			{
				topPlayerKeys.Clear();
			}
			topPlayerKeys.Add(PlayerStatType.BA);
			topPlayerKeys.Add(PlayerStatType.HR);
			topPlayerKeys.Add(PlayerStatType.RBI);
			topPlayerKeys.Add(PlayerStatType.H);
			topPlayerKeys.Add(PlayerStatType.ERA);
			topPlayerKeys.Add(PlayerStatType.W);
			topPlayerKeys.Add(PlayerStatType.SV);
			topPlayerKeys.Add(PlayerStatType.HLDP);
		}

		private void CreateTopPlayers()
		{
			// With no top players the list is left untouched. SetStartPitcher checks the same null
			// case and does not read topPlayers then.
			if (summary.myTopPlayers == null)
			{
				return;
			}
			if (topPlayers == null)
			{
				topPlayers = new List<Player>();
			}
			else
			{
				topPlayers.Clear();
			}
			for (int i = 0; i < summary.myTopPlayers.Count; i++)
			{
				// The lambda runs inside Find during this iteration, so it sees the current i.
				topPlayers.Add(CommonData.players.Find((Player p) => p.id == summary.myTopPlayers[i].playerId));
			}
		}

		private void RenderTopPlayers()
		{
			SetStartPitcher();
		}

		/// <summary>
		/// With records present, this reads topPlayers and summary.myTopPlayers at page*2 and
		/// page*2+1; for example, page 2 reads indices 4 and 5. Reaching page 3 therefore expects
		/// eight entries.
		/// </summary>
		private void SetStartPitcher()
		{
			if (summary.myTopPlayers == null || summary.myTopPlayers.Count == 0)
			{
				// The placeholder silhouette depends on whether this slot's stat key counts as a
				// batter stat.
				UIUtils.Find<UITexture>(topPlayerRoot, "Left/Player").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", PlayerStatTypeUtils.IsBatter(topPlayerKeys[topPlayerPageIndex * 2]) ? "empty_silhouette_hitter" : "empty_silhouette_pitcher");
				UIUtils.Find<UITexture>(topPlayerRoot, "Right/Player").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", PlayerStatTypeUtils.IsBatter(topPlayerKeys[topPlayerPageIndex * 2 + 1]) ? "empty_silhouette_hitter" : "empty_silhouette_pitcher");
				RenderEmptyPlayer(UIUtils.Find(topPlayerRoot, "Left"), topPlayerKeys[topPlayerPageIndex * 2]);
				RenderEmptyPlayer(UIUtils.Find(topPlayerRoot, "Right"), topPlayerKeys[topPlayerPageIndex * 2 + 1]);
			}
			else
			{
				Player p = topPlayers[topPlayerPageIndex * 2];
				Player p2 = topPlayers[topPlayerPageIndex * 2 + 1];
				StartCoroutine(RenderPlayerData(UIUtils.Find(topPlayerRoot, "Left"), p, summary.myTopPlayers[topPlayerPageIndex * 2]));
				StartCoroutine(RenderPlayerData(UIUtils.Find(topPlayerRoot, "Right"), p2, summary.myTopPlayers[topPlayerPageIndex * 2 + 1]));
			}
			// Runs on both branches so the page dots always match topPlayerPageIndex.
			SetTopPlayerBottomSpot();
		}

		/// <summary>
		/// NoneText says games still need confirming when unreceived reward rounds exist, and says
		/// there is no record yet otherwise.
		/// </summary>
		private void RenderEmptyPlayer(GameObject go, PlayerStatType statType)
		{
			UIUtils.Find<UILabel>(go, "Name").text = "-";
			UIUtils.Find<UILabel>(go, "PlayerStatType").text = I18nUtils.ToLocalizedString(statType);
			UIUtils.Find<UILabel>(go, "Value").text = "-";
			UIUtils.Find(go, "Rarity").SetActive(false);
			UIUtils.Find<UILabel>(go, "NoneText").text = ((summary.notReceivedGameRewardRound > 0) ? Localization.Get("League_Lobby_ConfirmGame") : Localization.Get("League_Lobby_CurEmptyRecord"));
			UIUtils.Find(go, "NoneText").SetActive(true);
		}

		/// <summary>
		/// Hides the card texture and shows a spinner while the card is assigned. After a fixed 0.5
		/// s it waits for any TextureLoader download on the card, then reveals it. It is started on
		/// this component, so it stops if this GameObject is deactivated.
		/// </summary>
		private IEnumerator RenderPlayerData(GameObject go, Player player, OfficialLeagueSummaryTopPlayer topPlayer)
		{
			UIUtils.Find(go, "Loading").SetActive(true);
			UIUtils.Find<UITexture>(go, "Player").enabled = false;
			TextureStyles.MiddlePlayerCard(UIUtils.Find<UITexture>(go, "Player"), player);
			SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(go, "Rarity"), player.PlayerOrigin);
			UIUtils.Find<UILabel>(go, "Name").text = player.DisplayName;
			UIUtils.Find<UILabel>(go, "PlayerStatType").text = I18nUtils.ToLocalizedString(topPlayer.statType);
			UIUtils.Find<UILabel>(go, "Value").text = GetStatTypeValue(topPlayer.statType, topPlayer.value);
			UIUtils.Find(go, "Rarity").SetActive(true);
			UIUtils.Find(go, "NoneText").SetActive(false);
			yield return new WaitForSeconds(0.5f);
			TextureLoader loader = UIUtils.Find<TextureLoader>(go, "Player");
			if (loader != null)
			{
				while (loader.IsDownloading)
				{
					yield return null;
				}
			}
			UIUtils.Find(go, "Loading").SetActive(false);
			UIUtils.Find<UITexture>(go, "Player").enabled = true;
		}

		/// <summary>
		/// Rate stats get three decimals, ERA and WHIP two, and all others print as-is. For
		/// example, BA 0.2865 rounds away from zero to 0.287, giving "0.287"; ERA 3.1 gives "3.10";
		/// HR 25 gives "25".
		/// </summary>
		private string GetStatTypeValue(PlayerStatType playerStatType, double value)
		{
			switch (playerStatType)
			{
			case PlayerStatType.OBP:
			case PlayerStatType.SLG:
			case PlayerStatType.RISP:
			case PlayerStatType.WR:
			case PlayerStatType.BA:
				return $"{Math.Round(value, 3, MidpointRounding.AwayFromZero):0.000}";
			case PlayerStatType.ERA:
			case PlayerStatType.WHIP:
				return $"{Math.Round(value, 2, MidpointRounding.AwayFromZero):0.00}";
			default:
				return value.ToString();
			}
		}

		private string GetTopPlayerRecord()
		{
			return string.Format(Localization.Get("officialLeague_topPlayer_text04"), MidpointRounding.AwayFromZero);
		}

		private void SetTopPlayerBottomSpot()
		{
			// Four dots, one per page; the index fills the path's placeholder, e.g.
			// "TopPlayer/Spot/Grid/2/Selected".
			for (int i = 0; i < 4; i++)
			{
				Find("TopPlayer/Spot/Grid/{0}/Selected", i).SetActive(topPlayerPageIndex == i);
			}
		}

		private void OnClickTopPlayerNextBtn()
		{
			// Wraps forward: page 3 goes to 0.
			if (topPlayerPageIndex == 3)
			{
				topPlayerPageIndex = 0;
			}
			else
			{
				topPlayerPageIndex++;
			}
			RenderTopPlayers();
		}

		private void OnClickTopPlayerPrevBtn()
		{
			// Wraps backward: page 0 goes to 3.
			if (topPlayerPageIndex == 0)
			{
				topPlayerPageIndex = 3;
			}
			else
			{
				topPlayerPageIndex--;
			}
			RenderTopPlayers();
		}

		private void RenderScheduleSummary()
		{
			// Organize phase shows only the countdown block; otherwise the summary block is shown.
			UIUtils.Find(scheduleSummaryRoot, "FirstLeagueType").SetActive(summary.organize);
			UIUtils.Find(scheduleSummaryRoot, "SummaryType").SetActive(!summary.organize);
			if (summary.organize)
			{
				// Treats organizeDtm as milliseconds since the Unix epoch and adds a fixed nine
				// hours instead of using the device time zone. For example, 3,600,000 ms gives
				// 10:00 on day 01.
				DateTime dateTime = new DateTime(1970, 1, 1).AddMilliseconds((double)summary.organizeDtm).AddHours(9.0);
				UIUtils.Find<UILabel>(scheduleSummaryRoot, "FirstLeagueType/Day").text = dateTime.Day.ToString("D2");
				UIUtils.Find<UILabel>(scheduleSummaryRoot, "FirstLeagueType/Hour").text = dateTime.Hour.ToString("D2");
				UIUtils.Find<UILabel>(scheduleSummaryRoot, "FirstLeagueType/Minute").text = dateTime.Minute.ToString("D2");
				UIUtils.Find(scheduleSummaryRoot, "DemotionBg").SetActive(false);
				// During organize, management and training are overlaid as disabled.
				UIUtils.Find(managementSummaryRoot, "Disable").SetActive(true);
				UIUtils.Find(trainingSummaryRoot, "Disable").SetActive(true);
			}
			else
			{
				UIUtils.Find(scheduleSummaryRoot, "DemotionBg").SetActive(true);
				// Promotion wins over demotion if both flags are set; with neither, both arrows
				// are hidden.
				if (summary.promotionRank)
				{
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueUpTexture").SetActive(true);
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueDownTexture").SetActive(false);
				}
				else if (summary.demotionRank)
				{
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueUpTexture").SetActive(false);
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueDownTexture").SetActive(true);
				}
				else
				{
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueUpTexture").SetActive(false);
					UIUtils.Find(scheduleSummaryRoot, "DemotionBg/LeagueDownTexture").SetActive(false);
				}
				// All three status texts are hidden first so exactly one, or none, is enabled
				// below.
				UIUtils.Find(scheduleSummaryRoot, "SummaryType/ProcessingText").SetActive(false);
				UIUtils.Find(scheduleSummaryRoot, "SummaryType/NotReceivedText").SetActive(false);
				UIUtils.Find(scheduleSummaryRoot, "SummaryType/NextRoundText").SetActive(false);
				if (summary.notReceivedGameRewardRound > 0 || summary.simulationProcessing)
				{
					// A running simulation shows only the processing text. Otherwise the league
					// record and the count of unreceived rounds are shown.
					if (summary.simulationProcessing)
					{
						UIUtils.Find(scheduleSummaryRoot, "SummaryType/ProcessingText").SetActive(true);
					}
					else
					{
						SetScheduleSummaryLeagueData();
						UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/NotReceivedText/Count").text = summary.notReceivedGameRewardRound.ToString();
						UIUtils.Find(scheduleSummaryRoot, "SummaryType/NotReceivedText").SetActive(true);
					}
					UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea").SetActive(false);
					UIUtils.Find(managementSummaryRoot, "Disable").SetActive(true);
					UIUtils.Find(trainingSummaryRoot, "Disable").SetActive(true);
				}
				else
				{
					SetScheduleSummaryLeagueData();
					// An ORGANIZE next series counts down to organizeDtm; any other series uses
					// nextGameDtm. Both get the same nine-hour shift.
					DateTime dateTime = new DateTime(1970, 1, 1).AddMilliseconds((double)((summary.nextGameSeries == OfficialLeagueSeries.ORGANIZE) ? summary.organizeDtm : summary.nextGameDtm)).AddHours(9.0);
					if (summary.nextGameSeries == OfficialLeagueSeries.REGULAR)
					{
						UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/REGame/Round").text = summary.nextGameRound.ToString();
						UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/REGame/StartDtm").text = $"{dateTime.Hour:D2}:{dateTime.Minute:D2}";
					}
					else
					{
						if (summary.nextGameSeries == OfficialLeagueSeries.ORGANIZE)
						{
							UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/Title").text = Localization.Get("League_Lobby_progress_text13");
							// Fills the localized template with day, two-digit hour and two-digit
							// minute.
							UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/NextLeagueDtm").Text(Localization.Get("League_Lobby_progress_text14"), dateTime.Day, dateTime.Hour.ToString("D2"), dateTime.Minute.ToString("D2"));
							UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/NextLeagueDtm").SetActive(true);
							UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/StartDtm").SetActive(false);
						}
						else
						{
							UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/Title").text = I18nUtils.ToLocalizedString(summary.nextGameSeries);
							UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/StartDtm").text = $"{dateTime.Hour:D2}:{dateTime.Minute:D2}";
							UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/StartDtm").SetActive(true);
							UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame/NextLeagueDtm").SetActive(false);
						}
						UIUtils.Find(managementSummaryRoot, "Disable").SetActive(false);
						UIUtils.Find(trainingSummaryRoot, "Disable").SetActive(false);
					}
					UIUtils.Find(scheduleSummaryRoot, "SummaryType/NextRoundText").SetActive(true);
					// Regular-season games use the REGame block; every other series uses PSGame.
					UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/REGame").SetActive(summary.nextGameSeries == OfficialLeagueSeries.REGULAR);
					UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea/PSGame").SetActive(summary.nextGameSeries != OfficialLeagueSeries.REGULAR);
					UIUtils.Find(scheduleSummaryRoot, "SummaryType/TimeArea").SetActive(true);
					// In this branch the overlays end up following needOperationChange, whatever
					// was set above.
					UIUtils.Find(managementSummaryRoot, "Disable").SetActive(summary.needOperationChange);
					UIUtils.Find(trainingSummaryRoot, "Disable").SetActive(summary.needOperationChange);
				}
				// League data stays visible except while a simulation is processing.
				UIUtils.Find(scheduleSummaryRoot, "SummaryType/LeagueData").SetActive(!summary.simulationProcessing);
			}
			// Runs in every state, including organize, so buff icons and the parent's top bar stay
			// in step.
			SetBuffIcon();
		}

		private void SetScheduleSummaryLeagueData()
		{
			// A rank of 0 is displayed as "1".
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/Rank").text = ((summary.rank == 0) ? "1" : summary.rank.ToString());
			// Group 0 picks text02, any other group text01. The same text goes to both the label
			// and its same-named child.
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/LeagueText").text = ((int)summary.officialLeagueGroup == 0) ? Localization.Get("League_progress_common_text02") : Localization.Get("League_progress_common_text01");
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/LeagueText/LeagueText").text = ((int)summary.officialLeagueGroup == 0) ? Localization.Get("League_progress_common_text02") : Localization.Get("League_progress_common_text01");
			// The emblem is picked by the integer league type, e.g. "league_level_3".
			UIUtils.Find<UITexture>(scheduleSummaryRoot, "SummaryType/LeagueData/Emblem").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", $"league_level_{(int)summary.leagueType}");
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/Win").text = summary.win.ToString();
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/Lose").text = summary.loss.ToString();
			UIUtils.Find<UILabel>(scheduleSummaryRoot, "SummaryType/LeagueData/Draw").text = summary.draw.ToString();
		}

		private void RenderManagementSummary()
		{
			// The operation level shows "-" while an operation change is required. League points
			// use N0 grouping, e.g. 12345 gives "12,345" in en-US.
			UIUtils.Find<UILabel>(managementSummaryRoot, "OperationLevel").Text(Localization.Get("League_Lobby_manage_text01"), summary.needOperationChange ? "-" : summary.leagueOperationLevel.ToString());
			UIUtils.Find<UILabel>(managementSummaryRoot, "LP").text = summary.leaguePoint.ToString("N0");
		}

		private void RenderTrainingSummary()
		{
			UIUtils.Find<UILabel>(trainingSummaryRoot, "BatterAbleCount").text = summary.batterTrainingAblePoint.ToString();
			UIUtils.Find<UILabel>(trainingSummaryRoot, "PitcherAbleCount").text = summary.pitcherTrainingAblePoint.ToString();
		}

		/// <summary>
		/// For each of the two buffs, a positive remaining-round count fills the lobby label and
		/// enables the parent's top-bar buff; otherwise that buff is disabled. The grid entries are
		/// shown only when their count is above zero.
		/// </summary>
		private void SetBuffIcon()
		{
			if (summary.remainAddFacilityRound > 0)
			{
				UIUtils.Find<UILabel>(scheduleSummaryRoot, "Buff/Grid/TeamFacility/Count").Text(Localization.Get("League_manage_text20"), summary.remainAddFacilityRound);
				officialLeagueView.SetTopBuff(LeagueOperationType.ADD_FACILITY, isEnable: true, summary.remainAddFacilityRound);
			}
			else
			{
				officialLeagueView.SetTopBuff(LeagueOperationType.ADD_FACILITY, isEnable: false, summary.remainAddFacilityRound);
			}
			if (summary.remainImproveLockerRound > 0)
			{
				UIUtils.Find<UILabel>(scheduleSummaryRoot, "Buff/Grid/ImproveLocker/Count").Text(Localization.Get("League_manage_text20"), summary.remainImproveLockerRound);
				officialLeagueView.SetTopBuff(LeagueOperationType.IMPROVE_ROCKER, isEnable: true, summary.remainImproveLockerRound);
			}
			else
			{
				officialLeagueView.SetTopBuff(LeagueOperationType.IMPROVE_ROCKER, isEnable: false, summary.remainImproveLockerRound);
			}
			UIUtils.Find(scheduleSummaryRoot, "Buff/Grid/TeamFacility").SetActive(summary.remainAddFacilityRound > 0);
			UIUtils.Find(scheduleSummaryRoot, "Buff/Grid/ImproveLocker").SetActive(summary.remainImproveLockerRound > 0);
		}

		private void OnClickScheduleBtn()
		{
			// Organize phase only shows a message. During a simulation the message returns to home
			// when closed; otherwise the schedule page opens.
			if (summary.organize)
			{
				UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("League_Lobby_common_text01"));
			}
			else if (summary.simulationProcessing)
			{
				PopupState popupState = UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("League_Lobby_progress_text18"));
				popupState.OnClose = delegate
				{
					NPBUIManager.Instance.GoToHome();
				};
			}
			else
			{
				officialLeagueView.UpdateNextPage(OfficialLeaguePage.SCHEDULE);
			}
		}

		private void OnClickManagementBtn()
		{
			officialLeagueView.UpdateNextPage(OfficialLeaguePage.TACTICS);
		}

		private void OnClickTrainingBtn()
		{
			officialLeagueView.UpdateNextPage(OfficialLeaguePage.TRAINING);
		}

		private void OnClickManagementHelpBtn()
		{
			NPBUIManager.Instance.TutorialGuide_OF_Tactics();
		}

		private void OnClickTrainingHelpBtn()
		{
			NPBUIManager.Instance.TutorialGuide_OF_TeamTraining();
		}

		private void OnClick_RewardInfoBtn()
		{
			UIManager.Instance.Popup<OF_RewardNoticePopup>().Open();
		}

		private void OnClick_PvpOrderBtn()
		{
			// Passes this handler itself to RemoveEventLineup. If that returns true nothing more
			// happens; otherwise the official-league lineup opens on the fielder tab.
			Action onCloseLineupPrev = OnClick_PvpOrderBtn;
			if (NPBUIManager.Instance.RemoveEventLineup(onCloseLineupPrev))
			{
				return;
			}
			LineupView.ShowLineup(LineupType.OFFICIAL_LEAGUE, LineupPrevState.OfficialLeague, LineupView_Lineup.Tab.Fielder);
		}

		private string EscapeURL(string url)
		{
			return WWW.EscapeURL(url).Replace("+", "%20");
		}

		private void OnClick_LeagueReportBtn()
		{
			OF_LeagueReportPopup.Open();
		}

		/// <summary>
		/// Deactivates the GameObject directly. Coroutines started on this component stop, while
		/// the lobby flow running on UIManager does not.
		/// </summary>
		public void Hide()
		{
			base.gameObject.SetActive(false);
		}
	}
}
