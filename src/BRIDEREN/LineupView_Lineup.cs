/*
 * Drives the lineup editing screen: it draws each player of a LineupBuilder into fixed card slots
 * for fielders, bench and pitchers and into a scrolling batting-order list, and turns taps into
 * position swaps, player swaps or batting-order swaps on that builder. lineupDataHolder holds the
 * working builder, and prevBuilder is the baseline it is measured against. Initialize must run
 * before the layer is shown, and OnFirstShow creates the card objects that the refresh methods
 * later fill. Most edits end in Refresh, which clears any selection, re-renders every slot,
 * restarts the cycling skill tip and updates the buttons. Saving, loading and auto lineup run as
 * coroutines against HttpApi and rebuild the builder from the reply, and tutorial popups are
 * chained by the user's tutorial step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using Valvador.Common.Primitives;
using Valvador.Extensions;
using UnityEngine;

namespace BRIDEREN
{
	public class LineupView_Lineup : UILayer
	{
		/// <summary>
		/// Raised from the player info popup's OK action with the tapped player, so the owner can
		/// switch to a substitution view for that player.
		/// </summary>
		public delegate void OnChangeSubstitutionView(LineupPlayer player);

		/// <summary>
		/// Raised from the lineup menu's ChangeBattingOrder entry. It carries no data; the owner
		/// decides what to show.
		/// </summary>
		public delegate void OnChangeBattingOrderView();

		/// <summary>
		/// Which stat each card shows under the portrait. The values must stay 0 to 2 in this
		/// order, because the view toggle's page index is cast straight to this enum.
		/// </summary>
		private enum CardViewStateType
		{
			Basic = 0,
			PP = 1,
			Fielding = 2,
		}

		public enum Tab
		{
			Fielder = 0,
			Pitcher = 1,
			BattingOrder = 2,
			Supporter = 3,
		}

		/// <summary>
		/// Instantiated once into every slot child by CreatePlayerItems, always under the name
		/// "Player", which HidePlayerItems and UpdatePlayer look up.
		/// </summary>
		[SerializeField] private GameObject playerPrefab;

		public OnChangeSubstitutionView onChangeSubstitutionView;

		public OnChangeBattingOrderView onChangeBattingOrderView;

		/// <summary>
		/// Current card display mode, changed only by the view toggle and reset to Basic by
		/// Initialize.
		/// </summary>
		private CardViewStateType cardViewStateType = CardViewStateType.Basic;

		private TabButtonController tabControl;

		/// <summary>
		/// Tab to select on every Refresh. It is kept in step with the tab control by OnSelectedTap
		/// and is passed on when another lineup type is opened.
		/// </summary>
		private Tab currentTab;

		private ToggleButtonRenderer viewStateToggleBtn;

		private ToggleButtonRenderer battingOrderToggleBtn;

		private LineupDataHolder lineupDataHolder;

		/// <summary>
		/// Baseline builder for the team power display. It is replaced with a copy of the saved
		/// lineup after a successful save, and RefreshTopInfo tweens from its TeamPower.
		/// </summary>
		private LineupBuilder prevBuilder;

		/// <summary>
		/// Card picked as the first half of a swap; null when nothing is picked. Cleared by
		/// SwapPosition, SwapPlayer and Refresh.
		/// </summary>
		private LineupPlayer selectedPlayer;

		// 배팅 순서
		private LineupPlayer selectedBattingOrderPlayer;

		/// <summary>
		/// Skill currently shown in the tip label, and also the one the help button opens in
		/// LineupSkillPopup.
		/// </summary>
		private LineupSkill rollingSkill;

		/// <summary>
		/// Screen the user came from. None hides the back buttons and makes Back go home; other
		/// values pick the scene to load.
		/// </summary>
		private LineupPrevState prevState;

		/// <summary>
		/// Stats keyed by player id, loaded once in Initialize. When null the record mode button is
		/// hidden.
		/// </summary>
		private Dictionary<long, PlayerStats> playerStats;

		/// <summary>
		/// Whether each card and batting-order row shows its season record panel. Toggled by the
		/// record button and turned off before the player info popup actions run.
		/// </summary>
		private bool bRecordShow;

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		public bool SelectedChangePosition { get; set; }

		/// <summary>
		/// Must be called before the layer is used: it stores the data holder, baseline builder and
		/// return state, resets the modes, and then shows the layer. prevTeamPower is seeded from
		/// the baseline so the first RefreshTopInfo tweens only if the working lineup already
		/// differs from it.
		/// </summary>
		public void Initialize(LineupDataHolder lineupDataHolder, LineupBuilder prevBuilder, LineupPrevState prevState, Tab tab)
		{
			this.lineupDataHolder = lineupDataHolder;
			this.prevBuilder = prevBuilder;
			this.prevState = prevState;
			playerStats = LineupView.GetLineupPlayerStats();
			SelectedChangePosition = false;
			currentTab = tab;
			cardViewStateType = CardViewStateType.Basic;

			bRecordShow = false;
			prevTeamPower = prevBuilder.TeamPower;
			ShowLayer();
		}

		/// <summary>
		/// Runs once when the layer first appears. It caches the tab and toggle controls and wires
		/// every button. It then creates a card under each slot of the five player groups and hooks
		/// the batting-order grid's create, render, click and long-press callbacks.
		/// </summary>
		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("TopInfo/Buttons/TabBtn");
			tabControl.onSelected = OnSelectedTap;

			viewStateToggleBtn = Find<ToggleButtonRenderer>("TopInfo/Buttons/ViewStateToggleBtn");
			// The toggle gets one page per CardViewStateType value, three here, so its page index
			// maps directly onto the enum in OnStateChange_ViewStateToggleBtn.
			viewStateToggleBtn.Set(Enum.GetValues(typeof(CardViewStateType)).Length);
			viewStateToggleBtn.OnChange += OnStateChange_ViewStateToggleBtn;

			battingOrderToggleBtn = Find<ToggleButtonRenderer>("TopInfo/Buttons/BattingOrderToggleBtn");

			// 라인업 바꾸기
			Find<UIButton>("TopInfo/LineupChangeBtn").onClick.Add(new EventDelegate(OnClick_LineupChangeBtn));

			// 전적보기 모드
			Find<UIButton>("TopInfo/ModeRecordBtn").onClick.Add(new EventDelegate(OnClick_ModeRecordBtn));

			// 리셋
			Find<UIButton>("BottomInfo/ResetBtn").onClick.Add(new EventDelegate(OnClick_ResetBtn));
			// 팀규정

			Find<UIButton>("BottomInfo/TeamPolicyBtn").onClick.Add(new EventDelegate(OnClick_TeamPolicyBtn));
            // 메뉴
            Find<UIButton>("BottomInfo/LineupMenuBtn").onClick.Add(new EventDelegate(OnClick_LineupMenuBtn));
			// 저장
			Find<UIButton>("BottomInfo/SaveBtn").onClick.Add(new EventDelegate(OnClick_SaveBtn));

			// BackBtn
			Find<UIButton>("Fielder/BackBtn").onClick.Add(new EventDelegate(OnClick_BackBtn));
			Find<UIButton>("Pitcher/BackBtn").onClick.Add(new EventDelegate(OnClick_BackBtn));
			Find<UIButton>("Supporter/BackBtn").onClick.Add(new EventDelegate(OnClick_BackBtn));

			// Info
			Find<UIButton>("Fielder/Tip/HelpBtn").onClick.Add(new EventDelegate(OnClick_TipHelpBtn));
			Find<UIButton>("Pitcher/Tip/HelpBtn").onClick.Add(new EventDelegate(OnClick_TipHelpBtn));
			Find<UIButton>("Supporter/Tip/HelpBtn").onClick.Add(new EventDelegate(OnClick_TipHelpBtn));

			//랭킹인 경우 아이콘 활성화 | 누를경우 조건확인창
			Find<UIButton>("Fielder/RankingConditionInfoBtn").onClick.Add(new EventDelegate(OnClick_RankingConditionInfoBtn));
			Find<UIButton>("Pitcher/RankingConditionInfoBtn").onClick.Add(new EventDelegate(OnClick_RankingConditionInfoBtn));
			Find<UIButton>("Supporter/RankingConditionInfoBtn").onClick.Add(new EventDelegate(OnClick_RankingConditionInfoBtn));

			CreatePlayerItems(Find<Transform>("Fielder/Players/Starter"));
			CreatePlayerItems(Find<Transform>("Fielder/Players/Bench"));
			CreatePlayerItems(Find<Transform>("Pitcher/Players/Starter"));
			CreatePlayerItems(Find<Transform>("Pitcher/Players/Relief"));
			CreatePlayerItems(Find<Transform>("Pitcher/Players/Closer"));

			// 배팅 오더.
			Find<DataGridPanel>("BattingOrder/List/Scroll/Data").OnCreateItem = OnCreate_BattingOrder;
			Find<DataGridPanel>("BattingOrder/List/Scroll/Data").RenderItem = OnRender_BattingOrder;
			Find<DataGridPanel>("BattingOrder/List/Scroll/Data").AddChildEventListener(new DataEvents
			{
				OnClick = OnClick_BattingOrder,
				OnLongPress = OnLongPress_Player
			});

			// Marks these grids for layout on their next update, now that each slot holds a card.
			Find<UIGrid>("Fielder/Players/Bench").repositionNow = true;
			Find<UIGrid>("Pitcher/Players/Starter").repositionNow = true;
			Find<UIGrid>("Pitcher/Players/Relief").repositionNow = true;
		}

		/// <summary>
		/// Stops the skill tip loop and any waiting tutorial coroutine when the layer is disabled,
		/// so none of them touches the hidden UI.
		/// </summary>
		protected override void OnDisableLayer()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Reset and Save are enabled only while the working lineup differs from its loaded state,
		/// as reported by IsDirty. The back buttons appear only when there is a screen to return to
		/// and are labeled with its localized name.
		/// </summary>
		private void UpdateButtons()
		{
			bool isDirty = lineupDataHolder.IsDirty;

            Find<UIButton>("BottomInfo/ResetBtn").isEnabled = isDirty;
            Find<UIButton>("BottomInfo/SaveBtn").isEnabled = isDirty;

			Find("Fielder/BackBtn").SetActive(prevState != LineupPrevState.None);
            Find("Pitcher/BackBtn").SetActive(prevState != LineupPrevState.None);
            Find("Supporter/BackBtn").SetActive(prevState != LineupPrevState.None);
			if (prevState != LineupPrevState.None)
            {
				Find<UILabel>("Fielder/BackBtn/Name").text = I18nUtils.ToLocalizedString(prevState);
				Find<UILabel>("Pitcher/BackBtn/Name").text = I18nUtils.ToLocalizedString(prevState);
				Find<UILabel>("Supporter/BackBtn/Name").text = I18nUtils.ToLocalizedString(prevState);
			}

            Find("Fielder/RankingConditionInfoBtn").SetActive(lineupDataHolder.LineupType == LineupType.COMPETITION_RANKING);
			Find("Pitcher/RankingConditionInfoBtn").SetActive(lineupDataHolder.LineupType == LineupType.COMPETITION_RANKING);
			Find("Supporter/RankingConditionInfoBtn").SetActive(lineupDataHolder.LineupType == LineupType.COMPETITION_RANKING);
			// For ranking lineups the penalty marker shows on the condition button whenever the
			// builder fails the competition condition. Other lineup types hide the button and
			// leave the marker untouched.
			if (lineupDataHolder.LineupType == LineupType.COMPETITION_RANKING)
            {
				var builder = lineupDataHolder.Builder;
				var IsMatchflag = builder.IsMatch_CompetitionLineupCondition();
				Find("Fielder/RankingConditionInfoBtn/PPpanelty").SetActive(!IsMatchflag);
				Find("Pitcher/RankingConditionInfoBtn/PPpanelty").SetActive(!IsMatchflag);
				Find("Supporter/RankingConditionInfoBtn/PPpanelty").SetActive(!IsMatchflag);
			}
		}

		/// <summary>
		/// Public entry after showing. InitDraw is skipped until OnFirstShow has created the
		/// toggle. Refresh runs before CheckTutorial so the tutorial highlights land on filled
		/// slots.
		/// </summary>
		public void Show_Info()
		{
			if (viewStateToggleBtn != null)
            {
				viewStateToggleBtn.InitDraw();
			}
			Refresh();
			CheckTutorial();
		}

		/// <summary>
		/// Returns the holder's builder to its reset state and re-baselines prevTeamPower so the
		/// team power label is set without a tween.
		/// </summary>
		private void Reset()
		{
			lineupDataHolder.ResetBuilder();
            prevTeamPower = prevBuilder.TeamPower;
			Refresh();
		}

		/// <summary>
		/// Only one tutorial starts, in this order of priority: the lineup intro, the team rule
		/// step, then the one-time national battle tip. The intro is started by name so
		/// Tutorial_TeamPolicy can stop it by the same name.
		/// </summary>
		private void CheckTutorial()
        {
            if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
            {
                StartCoroutine("Tutorial_LineupStart");
            }
            else if (CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE)
			{
				Tutorial_TeamPolicy();
			}
            else if (prevState == LineupPrevState.NationalBattle)
            {
                // The PlayerPrefs key carries the user's auth id and stores that same id once the
                // tip is shown, so each account sees the tip once on this device.
                if (PlayerPrefs.GetString(string.Format("Tutorial_NB_FirstJoin_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                    StartCoroutine(Tutorial_NationalBattle());
            }
        }

		/// <summary>
		/// Full redraw after any change to the builder. Selection and change-position mode are
		/// cleared first so UpdatePlayer draws no highlight or match markers. Every card is hidden
		/// and then only slots that hold a lineup player are shown again.
		/// </summary>
		private void Refresh()
		{
            SelectedChangePosition = false;
            SetStateChangePoision(null);
			SelectPlayer(null);

			RefreshTopInfo();
			HidePlayerItems(Find<Transform>("Fielder/Players/Starter"));
			HidePlayerItems(Find<Transform>("Fielder/Players/Bench"));
			HidePlayerItems(Find<Transform>("Pitcher/Players/Starter"));
			HidePlayerItems(Find<Transform>("Pitcher/Players/Relief"));
			HidePlayerItems(Find<Transform>("Pitcher/Players/Closer"));
			// Slots with no matching lineup player stay hidden from the step above.
			lineupDataHolder.Builder.lineupPlayers.ForEach(UpdatePlayer);
			SetInfo_BattingOrder();
			UpdateButtons();
			RefreshRolling();

			tabControl.SelectIndex = (int)currentTab;
		}

		/// <summary>
		/// Used after a successful save: the server's lineup becomes the working data, and a copy
		/// of the new builder becomes the baseline so later power changes are measured from the
		/// saved state.
		/// </summary>
		private void Refresh(Lineup lineup)
		{
			lineupDataHolder.SetLineup(lineup);
			prevBuilder = new LineupBuilder(lineupDataHolder.CreateBuilder());

			Refresh();
		}

		private int prevTeamPower;

		/// <summary>
		/// When team power has changed since the last draw, it plays a sound, tweens the label and
		/// turns the effect on. Otherwise it writes the value at once. For example, a baseline of
		/// 10000 and a current 10500 tweens to "10,500" with the N0 format, and a second refresh at
		/// 10500 just writes the label.
		/// </summary>
		private void RefreshTopInfo()
		{
			Find<EffectManager>("TopInfo/TP").Set(false);
			if (prevTeamPower != lineupDataHolder.TeamPower)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("ORDER_TP");
				// The tween starts from the baseline builder's power, not from prevTeamPower, so
				// repeated edits each animate from the loaded or saved value.
				TweenValue.Begin(Find("TopInfo/TP"), 0.5f, "{0:N0}", prevBuilder.TeamPower, lineupDataHolder.TeamPower);

				Find<EffectManager>("TopInfo/TP").Set(true);
				// Remembered so the next refresh at the same power skips the sound and effect.
				prevTeamPower = lineupDataHolder.TeamPower;
			}
			else
			{
				Find<UILabel>("TopInfo/TP").text = lineupDataHolder.TeamPower.ToString("N0");
			}

            Find<UILabel>("TopInfo/LineupType").text = I18nUtils.ToLocalizedString(lineupDataHolder.LineupType);
            Find<UILabel>("TopInfo/LineupType/Shadow").text = I18nUtils.ToLocalizedString(lineupDataHolder.LineupType);

            // The record toggle only exists when stats were loaded in Initialize.
            Find("TopInfo/ModeRecordBtn").SetActive(playerStats != null);
			if (playerStats != null)
            {
				SetState_ModeRecordBtn();
			}
		}

		/// <summary>
		/// Unity's StopCoroutine with a string stops only coroutines started by that same string,
		/// so both calls use the name. This keeps a single tip loop running after each refresh.
		/// </summary>
		private void RefreshRolling()
		{
			StopCoroutine("RollingSkills");
			StartCoroutine("RollingSkills");
		}

		/// <summary>
		/// Cycles the tip label through partly met lineup skills every two real-time seconds. It
		/// keeps running until RefreshRolling restarts it or the layer is disabled.
		/// </summary>
		private IEnumerator RollingSkills()
		{
			var idx = 0;
			// Sorts the holder's shared skill list in place. Skills are ordered by the share of
			// their condition already met, highest first, with ties broken by ascending skill
			// code. For example, 3 of 5 players (0.6) comes before 2 of 5 (0.4).
			lineupDataHolder.AllLineupSkills.Sort((x, y) =>
			{
				int compare = (y.EffectedPlayerCount / (float)y.condition).CompareTo(x.EffectedPlayerCount / (float)x.condition);
				if (compare == 0)
				{
					compare = x.skillCode.CompareTo(y.skillCode);
				}

				return compare;
			});

			var rollingSkills = new List<LineupSkill>();
			// Keeps only skills whose ConditionRate is from 0.3 to 0.99. This is a new list,
			// re-sorted by that rate from highest to lowest.
			rollingSkills = lineupDataHolder.AllLineupSkills.FindAll(p => p.ConditionRate >= 0.3f && p.ConditionRate <= 0.99f);
			rollingSkills.Sort((x, y) => y.ConditionRate.CompareTo(x.ConditionRate));
			// At most the first 12 remain: 15 candidates become 12, and 5 stay 5.
			rollingSkills = rollingSkills.GetRange(0, Math.Min(12, rollingSkills.Count));

			if (rollingSkills.Count > 0)
			{
				rollingSkill = rollingSkills[idx];
			}

			if (rollingSkill != null)
			{
				Find<UILabel>("Fielder/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
				Find<UILabel>("Pitcher/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
				Find<UILabel>("Supporter/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
				// With a single candidate the label is written once above and the coroutine ends.
				// With two or more it loops forever, wrapping idx back to 0 past the end. The
				// first pass rewrites the skill already shown.
				while (rollingSkills.Count > 1)
				{
					if (idx >= rollingSkills.Count)
					{
						idx = 0;
					}

					rollingSkill = rollingSkills[idx];
					Find<UILabel>("Fielder/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
					Find<UILabel>("Pitcher/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
					Find<UILabel>("Supporter/Tip/State").text = string.Format("{0} ({1}/{2})", CommonData.gameData.GetLineupSkillName(rollingSkill.skillCode), rollingSkill.EffectedPlayerCount, rollingSkill.condition);
					idx++;
					// Real-time wait, so the tip keeps cycling even when Time.timeScale is zero.
					yield return new WaitForSecondsRealtime(2f);
				}
			}

			yield return null;
		}

		/// <summary>
		/// Hides the "Player" card under each slot child of the group. Slots without a card are
		/// skipped.
		/// </summary>
		private void HidePlayerItems(Transform t)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform player = t.GetChild(i).Find("Player");
				if (player != null)
				{
					player.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Creates one card per slot child and routes its tap and long press to this view. The
		/// card's own long-press action is set to None so only OnLongPress_Player reacts.
		/// </summary>
		private void CreatePlayerItems(Transform t)
		{
			int childCount = t.childCount;
			for (int i = 0; i < childCount; i++)
			{
				GameObject gameObject = UIUtils.Instantiate(playerPrefab, t.GetChild(i), "Player");
				gameObject.GetComponent<DataEventSource>().OnEvent.Add(new DataEvents
				{
					OnClick = OnClick_Player,
					OnLongPress = OnLongPress_Player
				});
                gameObject.GetComponent<PlayerCardSlot>().Card.LongPressAction = PlayerRenderer.LongPressActions.None;
			}
		}

		/// <summary>
		/// Changes the highlighted card and redraws every lineup player, so the old selection is
		/// cleared and match markers are recomputed against the new one.
		/// </summary>
		private void SelectPlayer(LineupPlayer lineupPlayer)
		{
			selectedPlayer = lineupPlayer;
			lineupDataHolder.Builder.lineupPlayers.ForEach(UpdatePlayer);
		}

		/// <summary>
		/// Looks up the lineup player by id and selects it, for callers outside this class.
		/// </summary>
		public void SelectPlayer(long playerId)
		{
			SelectPlayer(lineupDataHolder.Builder.GetLineupPlayer(playerId));
		}

		/// <summary>
		/// Exchanges the field positions of the selected player and the given one in the builder.
		/// The selection is cleared before Refresh so no highlight survives the redraw.
		/// </summary>
		private void SwapPosition(LineupPlayer lineupPlayer)
		{
			lineupDataHolder.Builder.SwapLineupPosition(selectedPlayer, lineupPlayer);
			selectedPlayer = null;
			
			Refresh();
		}

		/// <summary>
		/// The selection is captured before it is cleared because SwapLineupPlayer needs it after
		/// the field is null.
		/// </summary>
		private void SwapPlayer(LineupPlayer lineupPlayer)
		{
			LineupPlayer prevSelectedPlayer = selectedPlayer;
			selectedPlayer = null;
			lineupDataHolder.Builder.SwapLineupPlayer(prevSelectedPlayer, lineupPlayer);
			Refresh();
		}

		/// <summary>
		/// Draws one lineup player into its slot. Pitchers are placed by their order within
		/// Starter, Relief or Closer, bench players by bench order, and starting fielders by the
		/// position value formatted into the path. A player with no slot, or with no player data,
		/// leaves the card hidden or untouched.
		/// </summary>
		private void UpdatePlayer(LineupPlayer lineupPlayer)
		{
			if (lineupPlayer == null)
			{
				return;
			}

			Transform target = null;
			LineupPosition lineupPosition = lineupPlayer.lineupPosition;
			Player player = lineupDataHolder.Builder.GetPlayer(lineupPlayer.playerId);
			if (LineupPositionUtils.IsPitcher(lineupPosition))
			{
				switch (lineupPosition)
				{
				case LineupPosition.SP:
					target = Find<Transform>("Pitcher/Players/Starter/{0}/Player", lineupPlayer.lineupOrder);
					break;
				case LineupPosition.RP:
					target = Find<Transform>("Pitcher/Players/Relief/{0}/Player", lineupPlayer.lineupOrder);
					break;
				case LineupPosition.CL:
					target = Find<Transform>("Pitcher/Players/Closer/{0}/Player", lineupPlayer.lineupOrder);
					break;
				}
			}
			else if (lineupPosition == LineupPosition.BP)
			{
				target = Find<Transform>("Fielder/Players/Bench/{0}/Player", lineupPlayer.lineupOrder);
			}
			else
			{
				target = Find<Transform>("Fielder/Players/Starter/{0}/Player", lineupPosition);
			}

			if (!(target != null))
			{
				return;
			}

			// A lineup entry without a player record hides its card; all further drawing needs the
			// record.
			target.gameObject.SetActive(player != null);
			if (player != null)
			{
				target.GetComponent<DataHolder>().Data = lineupPlayer;

				UIUtils.Find(target, "Selected").SetActive(selectedPlayer == lineupPlayer);

				// Chage Poision Match.
				if (selectedPlayer != null && selectedPlayer != lineupPlayer && SelectedChangePosition)
					SetStatePositionMatch(target, lineupPlayer);
				else
					UIUtils.Find(target, "MatchState").SetActive(false);

				// isFit colors the position and fielding labels, while positionGrade below decides
				// the mismatch marker and grade badge. These are separate checks.
				bool isFit = player != null && LineupPositionUtils.IsFit(lineupPosition, player);
				UIUtils.Find(target, "LineupPosition").SetActive(cardViewStateType == CardViewStateType.Basic);
				UIUtils.Find(target, "Fielding").SetActive(cardViewStateType == CardViewStateType.Fielding);
				UIUtils.Find(target, "PP").SetActive(cardViewStateType == CardViewStateType.PP);
				
				PositionGrade positionGrade = player.PlayerOrigin.GetPositionGrade(lineupPosition);
				// The grade is taken as a real fit when it is S to C, the grades declared before
				// NONE. NONE shows the mismatch marker.
				bool positionMatch = positionGrade < PositionGrade.NONE;
				UIUtils.Find(target, "PositionMissMatch").SetActive(positionGrade == PositionGrade.NONE);

				UIUtils.Find(target, "SubPositionGrade").SetActive(positionMatch);
				if (positionMatch)
                {
					SpriteStyles.PositionGradeRank(UIUtils.Find<UISprite>(target, "SubPositionGrade/Sprite"), positionGrade);
				}

                // 기록 보기.
                SetInfo_Record(target.gameObject, lineupPlayer);

				// Only the label for the active mode gets new text; the other two stay hidden from
				// the SetActive calls above.
				switch (cardViewStateType)
				{
				case CardViewStateType.Basic:
					{
						string text = string.Empty;
						if (LineupPositionUtils.IsPitcher(lineupPosition))
						{
							// Starting and relief pitchers show their position plus their order
							// number within that group, while the closer shows only the position.
							// For fielders, bench players show an empty label and starters show
							// their position.
							text = ((lineupPosition != LineupPosition.CL) ? string.Format("{0}{1}", I18nUtils.ToLocalizedString(lineupPosition, false), LineupOrderUtils.GetOrder(lineupPlayer.lineupOrder)) : I18nUtils.ToLocalizedString(lineupPosition, false));
						}
						else
						{
							text = ((lineupPosition != LineupPosition.BP) ? I18nUtils.ToLocalizedString(lineupPosition, false) : string.Empty);
						}

						UIUtils.Find<UILabel>(target, "LineupPosition").text = text;
						LableStyles.ValidPosition(UIUtils.Find<UILabel>(target, "LineupPosition"), isFit);
						break;
					}
				case CardViewStateType.Fielding:
					UIUtils.Find<UILabel>(target, "Fielding/Value").text = lineupDataHolder.Builder.GetLineupAbility(player).GetFielding(player.IsBatter).ToString();
					LableStyles.ValidPosition(UIUtils.Find<UILabel>(target, "Fielding/Value"), isFit);
					break;
				case CardViewStateType.PP:
					// PP is read for the position the builder currently gives this player.
					UIUtils.Find<UILabel>(target, "PP/Value").text = player.GetPP(lineupDataHolder.Builder.GetLineupPosition(player.id)).ToString("N0");
					break;
				}
			}
		}

		/// <summary>
		/// Enters change-position mode for a non-null player and leaves it for null. The bottom
		/// buttons and the position state panel are shown in turn, never together.
		/// </summary>
		private void SetStateChangePoision(LineupPlayer lineupPlayer)
		{
			SelectedChangePosition = lineupPlayer != null;
			Find("BottomInfo").SetActive(lineupPlayer == null);
			Find("PositionState").SetActive(lineupPlayer != null);
		}

		/// <summary>
		/// Result of checking how well a swap with the selected card would fit, drawn on each
		/// candidate card.
		/// </summary>
		enum PositionMatchType
		{
			Perfect, Good, Bad
		};

		/// <summary>
		/// Perfect when each player fits the other's current position. Good when only the selected
		/// player fits the target's position. Bad in every other case, including when only the
		/// target player fits the selected one's position. Bad hides the marker, and Perfect and
		/// Good each get their own color.
		/// </summary>
		private void SetStatePositionMatch(Transform t, LineupPlayer lineupPlayer)
		{
			var match = PositionMatchType.Bad;

			var player1 = lineupDataHolder.Builder.GetPlayer(selectedPlayer.playerId);
			var player2 = lineupDataHolder.Builder.GetPlayer(lineupPlayer.playerId);

			if (LineupPositionUtils.IsFit(lineupPlayer.lineupPosition, player1) && LineupPositionUtils.IsFit(selectedPlayer.lineupPosition, player2))
			{
				match = PositionMatchType.Perfect;
			}
			else if ((LineupPositionUtils.IsFit(lineupPlayer.lineupPosition, player1) && !LineupPositionUtils.IsFit(selectedPlayer.lineupPosition, player2)))
			{
				match = PositionMatchType.Good;
			}

			UIUtils.Find(t, "MatchState").SetActive(match != PositionMatchType.Bad);
			UIUtils.Find<UISprite>(t, "MatchState").color = (match == PositionMatchType.Perfect) ? new Color32(96, 255, 0, 255) : new Color32(255, 208, 84, 255);
		}

		/// <summary>
		/// ConfirmDiscard gets this method as its callback. When it returns true, this call stops
		/// and the scene change waits on that confirmation. Otherwise it loads the scene or lobby
		/// view for prevState, and states not listed here do nothing.
		/// </summary>
		private void GotoLineupPrevState()
		{
			if (LineupView.ConfirmDiscard(GotoLineupPrevState))
			{
				return;
			}

			switch (prevState)
			{
			case LineupPrevState.StarChallenge:				UIManager.Instance.LoadLevel("StarChallenge");		break;
			case LineupPrevState.NationalBattle:			UIManager.Instance.LoadLevel("Lobby", "NationalBattleView");		break;
            case LineupPrevState.OfficialLeague:			UIManager.Instance.LoadLevel("OfficialLeague");		break;
			case LineupPrevState.RankingBattle:				UIManager.Instance.LoadLevel("Lobby", "RankingView");		break;
			case LineupPrevState.PlayerLocker:				UIManager.Instance.LoadLevel("Lobby", "PlayerLockerView");		break;
			}
		}

		/// <summary>
		/// Shows the On or Off art of the record button to match bRecordShow.
		/// </summary>
		private void SetState_ModeRecordBtn()
		{
			Find("TopInfo/ModeRecordBtn/On").SetActive(bRecordShow);
			Find("TopInfo/ModeRecordBtn/Off").SetActive(!bRecordShow);
		}

		/// <summary>
		/// Turns the record panels off. Cards are redrawn with it off on the next UpdatePlayer
		/// pass.
		/// </summary>
		void Disable_ModeRecord()
        {
			bRecordShow = false;
			SetState_ModeRecordBtn();
        }

		/// <summary>
		/// Fills the batting-order list with starting batters sorted by batting order number and
		/// clears the row selection. Pass false to keep the scroll position, as done after an order
		/// swap.
		/// </summary>
		private void SetInfo_BattingOrder(bool isReposition = true)
		{
			var batter = Find("BattingOrder");
			selectedBattingOrderPlayer = null;

			var lineupPlayers = lineupDataHolder.Builder.lineupPlayers.FindAll(p => LineupOrderUtils.IsBatter(p.lineupOrder) && LineupOrderUtils.IsStarter(p.lineupOrder));

			lineupPlayers.Sort((x, y) => LineupOrderUtils.GetOrder(x.lineupOrder).CompareTo(LineupOrderUtils.GetOrder(y.lineupOrder)));
			UIUtils.Find<DataHolder>(batter, "List/Scroll/Data").Data = lineupPlayers;

			if (isReposition)
				UIUtils.Find<DataGridPanel>(batter, "List/Scroll/Data").ScrollView.ResetPosition();
		}

		/// <summary>
		/// Shows either the batter or the pitcher record block by the player's position. Each value
		/// shows "-" when no stats exist for the id. The batting average has no leading zero, so
		/// 0.2866 rounds to 0.287 and shows ".287". ERA keeps two places, so 3.456 shows "3.46".
		/// </summary>
		private void SetInfo_Record(GameObject go, LineupPlayer target)
		{
			UIUtils.Find(go, "Record").SetActive(bRecordShow);
			UIUtils.Find(go, "Record/Batter").SetActive(LineupPositionUtils.IsBatter(target.lineupPosition));
			UIUtils.Find(go, "Record/Pitcher").SetActive(!LineupPositionUtils.IsBatter(target.lineupPosition));
			
			var p = LineupView.GetPlayerStats(target.playerId);
			if (LineupPositionUtils.IsBatter(target.lineupPosition))
			{
				UIUtils.Find<UILabel>(go, "Record/Batter/ab/Label").text = (p != null) ? p.bs.ab.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Batter/ba/Label").text = (p != null) ? string.Format("{0:.000}", Math.Round(p.bs.ba, 3, MidpointRounding.AwayFromZero)) : "-";
				UIUtils.Find<UILabel>(go, "Record/Batter/hr/Label").text = (p != null) ? p.bs.hr.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Batter/rbi/Label").text = (p != null) ? p.bs.rbi.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Batter/r/Label").text = (p != null) ? p.bs.r.ToString() : "-";
				// Stolen bases come from the rs stats, not bs like the other batter values.
				UIUtils.Find<UILabel>(go, "Record/Batter/sb/Label").text = (p != null) ? p.rs.sb.ToString() : "-";
			} 
			else
            {
				UIUtils.Find<UILabel>(go, "Record/Pitcher/ip/Label").text = (p != null) ? p.ps.IP : "-";
				UIUtils.Find<UILabel>(go, "Record/Pitcher/era/Label").text = (p != null) ? string.Format("{0:0.00}", Math.Round(p.ps.era, 2, MidpointRounding.AwayFromZero)) : "-";
				UIUtils.Find<UILabel>(go, "Record/Pitcher/w/Label").text = (p != null) ? p.ps.w.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Pitcher/l/Label").text = (p != null) ? p.ps.l.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Pitcher/hldp/Label").text = (p != null) ? p.ps.hldp.ToString() : "-";
				UIUtils.Find<UILabel>(go, "Record/Pitcher/sv/Label").text = (p != null) ? p.ps.sv.ToString() : "-";
			}
		}

		/// <summary>
		/// Swaps the two batting orders in the builder, refreshes Save and Reset for the new dirty
		/// state, and redraws the list without moving the scroll. That redraw also clears
		/// selectedBattingOrderPlayer.
		/// </summary>
		private void SwapLineupOrder(LineupPlayer target)
		{
			lineupDataHolder.Builder.SwapLineupOrder(selectedBattingOrderPlayer, target);
			UpdateButtons();
			SetInfo_BattingOrder(false);
		}
		
		/// <summary>
		/// First lineup tutorial. It waits until no popup is open, then queues scripted lines, the
		/// later ones highlighting every batter slot and the lineup change button. It finishes by
		/// requiring a tap on the menu button, which leads on through the menu to auto lineup.
		/// </summary>
		private IEnumerator Tutorial_LineupStart()
		{
			while (UIManager.Instance.IsExistAcivePopup())
			{
				yield return null;
			}

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_order_text01";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_order_text02";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);
			
			var highLights = new List<UIWidget>();
			// Collects highlights for batter positions only. The bench expands into BENCH_1
			// through BENCH_4 by stepping the LineupOrder value, so those values must be
			// consecutive.
			foreach (var position in Enum.GetValues(typeof(LineupPosition)))
			{
				var pos = (LineupPosition)position;
				if (LineupPositionUtils.IsBatter(pos))
				{
					if(pos == LineupPosition.BP)
                    {
						for (var i = LineupOrder.BENCH_1; i <= LineupOrder.BENCH_4; i++)
							highLights.Add(Find<UIWidget>("Fielder/Players/Bench/{0}/HightLight", i));
					}
					else
						highLights.Add(Find<UIWidget>("Fielder/Players/Starter/{0}/HightLight", pos));
				}
			}

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text03";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data, false, highLights);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text04";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data, false, highLights);

			highLights = new List<UIWidget>();
			highLights.Add(Find<UIWidget>("TopInfo/LineupChangeBtn"));
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text05";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data, false, highLights);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_order_text06";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_order_text07";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);

			tutorial.AddTouch(Find<BoxCollider>("BottomInfo/LineupMenuBtn"));
			tutorial.AddEnd();
		}

		/// <summary>
		/// Shown after an auto lineup while the user is still on the LINE_UP step. It ends on a
		/// required tap of Save and sends the tutorial analytics event through SdkManager.
		/// </summary>
		private void Tutorial_SaveLineup()
		{
			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text10";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text11";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);
			tutorial.AddTouch(Find<BoxCollider>("BottomInfo/SaveBtn"));

			tutorial.AddCallback(() =>
			{
				SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Order);
			});

			tutorial.AddEnd();
		}

		/// <summary>
		/// Stops a still waiting or running intro coroutine by name so two scenario popups do not
		/// open together. It then requires a tap on the team policy button.
		/// </summary>
		private void Tutorial_TeamPolicy()
		{
			StopCoroutine("Tutorial_LineupStart");
			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_order_text12";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true }); tutorial.AddMent(data);
			tutorial.AddTouch(Find<BoxCollider>("BottomInfo/TeamPolicyBtn"));
			tutorial.AddEnd();
		}

		/// <summary>
		/// 팀 규정 알려준 이후 스타차레지에 대한 튜토리얼
		/// </summary>
		private IEnumerator Tutorial_GotoStarChallenge()
        {
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_StarChallenge_text01";
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileIdle", loop = true }); tutorial.AddMent(data);
			var footer = UIManager.Instance.Footer<CommonButtons>();
			tutorial.AddTouch(UIUtils.Find<BoxCollider>(footer.gameObject, "Widget/GameMode"));
			tutorial.AddEnd();
		}

		/// <summary>
		/// 라인업 첫 진입시 국제대회 Tip 공지
		/// </summary>
		private IEnumerator Tutorial_NationalBattle()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			PlayerPrefs.SetString(string.Format("Tutorial_NB_FirstJoin_{0}", CommonData.user.authId), CommonData.user.authId);
			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			tutorial.AddToastMsg("tutorial_help_text02");

			tutorial.AddEnd();
		}

		/// <summary>
		/// Loads a stored lineup of the chosen type and makes it the working builder. The baseline
		/// builder is left unchanged. Loading is set and a frame is yielded first so the loading
		/// state can appear before the request. A request error from the custom handler sends the
		/// user home. A failed result just clears Loading.
		/// </summary>
		private IEnumerator LoadLineup(LineupType lineupType)
		{
			Loading = true;
			yield return null;

			// request lineup respone start //
			using (var req = HttpApi.PostLineup(lineupType))
			{
				HttpApiUtils.SetCustomErrorHandler(req, r => NPBUIManager.Instance.GoToHome());
				// Polls once per frame until the request reaches a final state. The using block
				// disposes the request on every exit, including yield break.
				while (req.State.IsFinal() == false)
				{
					yield return null;
				}

				if (req.ResultState.IsOK() == false)
				{
					Loading = false;
					yield break;
				}

				LineupRespone respone = HttpApiUtils.GetResponse<LineupRespone>(req);
				lineupDataHolder.Builder = new LineupBuilder(lineupDataHolder, respone.lineup);
				Refresh();
			}
			// request lineup respone end //

			Loading = false;
		}

		/// <summary>
		/// Asks the server for an automatic lineup of the chosen kind for the current lineup type
		/// and replaces the working builder with it. During the LINE_UP tutorial step it moves on
		/// to the save tutorial.
		/// </summary>
		private IEnumerator PostCheckAutoLineup(AutoLineupType autoLineupType)
		{
			// request playerStat list respone start //
			Loading = true;

			using (var req = HttpApi.PostCheckAutoLineup(lineupDataHolder.LineupType, autoLineupType))
			{
				while (req.State.IsFinal() == false)
				{
					yield return null;
				}

				if (req.ResultState.IsOK() == false)
				{
					Loading = false;
					yield break;
				}

				lineupDataHolder.Builder = new LineupBuilder(lineupDataHolder, HttpApiUtils.GetResponse<Lineup>(req));
				Refresh();

				if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
				{
					Tutorial_SaveLineup();
				}
			}
			// request playerStat list respone end //
			Loading = false;
		}

		/// <summary>
		/// Sends the current lineup players to the server. On success, Refresh(Lineup) makes the
		/// reply both the working data and the new baseline. A toast confirms the save, and the
		/// team rule tutorial follows if the user is on that step. Loading is cleared whatever the
		/// result.
		/// </summary>
		private IEnumerator PostModifyLineup()
		{
			using (var req = HttpApi.PostModifyLineup(lineupDataHolder.LineupType, lineupDataHolder.Builder.lineupPlayers))
			{
				while (req.State.IsFinal() == false)
				{
					yield return null;
				}

				if (req.ResultState.IsOK())
				{
					Refresh(HttpApiUtils.GetResponse<Lineup>(req));
					UIManager.Instance.Popup<ToastMessagePopup>().Open(
						"info_popup_lineup_save");

					if (CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE)
						Tutorial_TeamPolicy();
				}
			}
			Loading = false;
		}

		#region Event Mothods.
		/// <summary>
		/// Runs once per created batting-order row and gives its renderer the builder and the
		/// batting-order toggle, so the row can follow that toggle's mode.
		/// </summary>
		private void OnCreate_BattingOrder(GameObject go)
		{
			var renderer = go.GetComponent<PlayerInfoRenderer>();
			renderer.LineupBuilder = lineupDataHolder.Builder;
			renderer.ToggleButton = battingOrderToggleBtn;
		}

		/// <summary>
		/// Binds the row to its lineup player, labels it with the batting order number through the
		/// localized format, and fills its record. It then applies selection and record visibility
		/// through OnRedraw_BattingOrder.
		/// </summary>
		private void OnRender_BattingOrder(GameObject go, object value)
		{
			LineupPlayer lineupPlayer = (LineupPlayer)value;
			go.GetComponent<DataHolder>().Data = lineupPlayer;
			UIUtils.Find<UILabel>(go, "BattingOrder/Label").text = string.Format(Localization.Get("order_batter_number"), LineupOrderUtils.GetOrder(lineupPlayer.lineupOrder));
			SetInfo_Record(UIUtils.Find(go, "Slot"), lineupPlayer);
			OnRedraw_BattingOrder(go, value);
		}

		/// <summary>
		/// Redraws only the selection frame and record visibility. Rows are matched by player id
		/// rather than by reference.
		/// </summary>
		private void OnRedraw_BattingOrder(GameObject go, object value)
		{
			LineupPlayer lineupPlayer = (LineupPlayer)value;
			UIUtils.Find(go, "Selection").SetActive(selectedBattingOrderPlayer != null && selectedBattingOrderPlayer.playerId == lineupPlayer.playerId);
			UIUtils.Find(go, "Slot/Record").SetActive(bRecordShow);
		}

		/// <summary>
		/// Reloads player data in the holder and then redraws everything.
		/// </summary>
		private void OnSyncPlayers()
		{
			lineupDataHolder.RefreshPlayers();
			Refresh();
		}

		/// <summary>
		/// Any tab change drops card and row selections and leaves change-position mode. The card
		/// view toggle is shown on card tabs and the batting-order toggle only on the batting-order
		/// tab.
		/// </summary>
		private void OnSelectedTap(int selectedIndex)
		{
			currentTab = (Tab)selectedIndex;
			SetStateChangePoision(null);
			SelectPlayer(null);
			selectedBattingOrderPlayer = null;

			viewStateToggleBtn.gameObject.SetActive(currentTab != Tab.BattingOrder);
            battingOrderToggleBtn.gameObject.SetActive(currentTab == Tab.BattingOrder);
        }

        /// <summary>
        /// Page 0, 1 and 2 map to Basic, PP and Fielding. The bench caption is shown only in Basic.
        /// Cards are redrawn, but the selection is not cleared.
        /// </summary>
        private void OnStateChange_ViewStateToggleBtn(int page)
		{
			cardViewStateType = (CardViewStateType)page;
			Find("Fielder/Players/BenchText").SetActive(cardViewStateType == CardViewStateType.Basic);
			lineupDataHolder.Builder.lineupPlayers.ForEach(UpdatePlayer);
		}

		private void OnClick_ResetBtn()
		{
			Reset();
		}

		/// <summary>
		/// The popup's close callback continues the tutorial chain only while the user is on the
		/// team rule step.
		/// </summary>
		private void OnClick_TeamPolicyBtn()
        {
            var popup = UIManager.Instance.Popup<TeamOperationPopup>().Open(lineupDataHolder.LineupType);
			popup.OnClose = p => 
			{ 
				if(CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE)
				{
					StartCoroutine(Tutorial_GotoStarChallenge());
				}
			};
        }

		/// <summary>
		/// Dispatches the chosen menu entry. Load and auto lineup open a second popup whose OK
		/// starts the matching coroutine with that popup's result as the type.
		/// </summary>
		private void OnClick_LineupMenuBtn()
        {
			var popup = UIManager.Instance.Popup<LineupMenuPopup>().Open();
			popup.OnOK = p =>
			{
				switch((LineupMenuType)p.ResultParam)
                {
					case LineupMenuType.ChangeLineup:
						OnClick_LineupChangeBtn();
						break;

					case LineupMenuType.LoadLineup:
                        var loadPop = UIManager.Instance.Popup<LineupLoadPopup>().Open(lineupDataHolder.LineupType);
                        loadPop.OnOK = p1 => StartCoroutine(LoadLineup((LineupType)p1.ResultParam));
					break;

					case LineupMenuType.AutoLineup:
						var autoLineupPop = UIManager.Instance.Popup<AutoLineupPopup>().Open();
						autoLineupPop.OnOK = p1 => StartCoroutine(PostCheckAutoLineup((AutoLineupType)p1.ResultParam));
					break;

					case LineupMenuType.ChangeBattingOrder:
						if (onChangeBattingOrderView != null)
							onChangeBattingOrderView();
						break;

					case LineupMenuType.LineupSkill:
						lineupDataHolder.OpenOrderSkillPopup();
						break;

					case LineupMenuType.LineupInfo:
						UIManager.Instance.Popup<LineupInfoPopup>().Open(CommonData.team.userId, false, lineupDataHolder.LineupType, 0);
						break;
                }
			};
        }

		/// <summary>
		/// Guarded by ConfirmDiscard like GotoLineupPrevState. Choosing the current lineup type
		/// again does nothing. Any other type is opened through LineupView.ShowLineup, keeping the
		/// return state and current tab.
		/// </summary>
		private void OnClick_LineupChangeBtn()
		{
			if (LineupView.ConfirmDiscard(OnClick_LineupChangeBtn))
			{
				return;
			}

			var popup = UIManager.Instance.Popup<LineupChangePopup>().Open(lineupDataHolder.LineupType);
			popup.OnOK = p => 
			{
				var type = (LineupType)popup.ResultParam;
				if (type != lineupDataHolder.LineupType)
				{
					LineupView.ShowLineup(type, prevState, currentTab);
				}
			};
		}

		/// <summary>
		/// Flips record mode, then redraws every card and every batting-order row so both show or
		/// hide their record panels.
		/// </summary>
		private void OnClick_ModeRecordBtn()
		{
			bRecordShow = !bRecordShow;
			SetState_ModeRecordBtn();
			lineupDataHolder.Builder.lineupPlayers.ForEach(UpdatePlayer);
			Find<DataGridPanel>("BattingOrder/List/Scroll/Data").Redraw(OnRedraw_BattingOrder);
		}

		private void OnClick_TipHelpBtn()
		{
			UIManager.Instance.Popup<LineupSkillPopup>().Open(lineupDataHolder, rollingSkill);
		}

		private void OnClick_RankingConditionInfoBtn()
        {
			UIManager.Instance.Popup<Ranking_ConditionPopup>().Open(lineupDataHolder.Builder);
		}

		/// <summary>
		/// A tap works in three ways. With nothing selected, it opens the player info popup, or
		/// does nothing for an empty slot (id 0 or less). Tapping the selected card again calls
		/// Refresh, which cancels the selection. With another card selected, the two are swapped.
		/// </summary>
		private void OnClick_Player(DataEventSource eventSource)
		{
			LineupPlayer lineupPlayer = (eventSource as DataHolder).Data as LineupPlayer;
			if (selectedPlayer == null)
			{
				if (lineupPlayer.playerId <= 0)
				{
					return;
				}

				var popup = UIManager.Instance.Popup<LineupPlayerInfoPopup>().Open(lineupDataHolder, lineupPlayer, playerStats);
				popup.OnOK = p =>
				{
					Disable_ModeRecord();
					if (onChangeSubstitutionView != null)
						onChangeSubstitutionView(lineupPlayer);
				};
				// Yes starts change-position mode with this card as the first half of a swap.
				popup.OnYes = p =>
				{
					Disable_ModeRecord();
					SetStateChangePoision(lineupPlayer);
					SelectPlayer(lineupPlayer);
				};
			}
			else if (selectedPlayer == lineupPlayer)
			{
				Refresh();
			}
			else if (selectedPlayer.playerId > 0L && lineupPlayer.playerId > 0L)
			{
				// A position swap applies only when neither card is on the bench and the tapped
				// card is at a batter position. Any other pair of real players swaps players, and
				// both cases ask for confirmation first.
				var isSwapPosition = lineupPlayer.lineupPosition != LineupPosition.BP &&
					selectedPlayer.lineupPosition != LineupPosition.BP &&
					LineupPositionUtils.IsBatter(lineupPlayer.lineupPosition);
				
				if (isSwapPosition)
				{
					var popup = UIManager.Instance.Popup<CompareLineupPlayerPopup>().OpenSwapPosition(lineupDataHolder.Builder, selectedPlayer.playerId, lineupPlayer.playerId);
					popup.OnOK = p => SwapPosition(lineupPlayer);
				}
				else
				{
					var popup = UIManager.Instance.Popup<CompareLineupPlayerPopup>().OpenSwapPlayer(lineupDataHolder.Builder, selectedPlayer.playerId, lineupPlayer.playerId);
					popup.OnOK = p => SwapPlayer(lineupPlayer);
				}
			}
			else
			{
				// When either slot is empty there is nothing to compare, so the swap happens at
				// once.
				SwapPlayer(lineupPlayer);
			}
		}

		/// <summary>
		/// 선수 선택.
		/// </summary>
		private void OnClick_BattingOrder(DataEventSource source)
		{
			var holder = source as DataHolder;
			var target = holder.Data as LineupPlayer;
			// The first tap selects a row, tapping the same player again clears it, and tapping a
			// different row asks to confirm an order swap.
			if (selectedBattingOrderPlayer == null)
			{
				selectedBattingOrderPlayer = target;
				Find<DataGridPanel>("BattingOrder/List/Scroll/Data").Redraw(OnRedraw_BattingOrder);
			}
			else if (selectedBattingOrderPlayer.playerId == target.playerId)
			{
				selectedBattingOrderPlayer = null;
				Find<DataGridPanel>("BattingOrder/List/Scroll/Data").Redraw(OnRedraw_BattingOrder);
			}
			else
			{
				var popup = UIManager.Instance.Popup<CompareLineupPlayerPopup>().OpenSwapOrder(lineupDataHolder.Builder, selectedBattingOrderPlayer.playerId, target.playerId);
				popup.OnOK = p => SwapLineupOrder(target);
			}
		}

		/// <summary>
		/// Opens the large card for the pressed player. Both the slot cards and the batting-order
		/// rows use this handler.
		/// </summary>
		private void OnLongPress_Player(DataEventSource source)
		{
			LineupPlayer target = (source as DataHolder).Data as LineupPlayer;
			UIManager.Instance.Popup<PlayerBigCardPopup>().Open(target);
		}
		#endregion

		/// <summary>
		/// Ranking lineups that fail the competition condition show the penalty popup first and
		/// save only if it is confirmed. All other lineups save at once.
		/// </summary>
		private void OnClick_SaveBtn()
		{
			// 조건에 맞지 않으면 팝업 창 띄우기.
			if (lineupDataHolder.Builder.lineupType == LineupType.COMPETITION_RANKING)
			{
				if(lineupDataHolder.Builder.IsMatch_CompetitionLineupCondition())
                {
					StartCoroutine(PostModifyLineup());
				}
				else
                {
					var popup = UIManager.Instance.Popup<LineupPPpaneltyPopup>().Open();
					popup.OnOK = p => StartCoroutine(PostModifyLineup());
				}
			}
			else
            {
				StartCoroutine(PostModifyLineup());
			}
		}

		/// <summary>
		/// With no screen to return to, Back goes home; otherwise it returns through
		/// GotoLineupPrevState with its discard check.
		/// </summary>
		public void OnClick_BackBtn()
		{
			if(prevState == LineupPrevState.None)
            {
				NPBUIManager.Instance.GoToHome();
			}
			else
            {
				GotoLineupPrevState();
			}
		}
	}
}
