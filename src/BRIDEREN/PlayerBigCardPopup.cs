/*
 * Shows a detailed card for one baseball player, either an owned Player instance or only its
 * PlayerOrigin template. Each Open overload stores the player, origin, popup type and optional
 * lineup position, shows the popup and starts the SetInfo coroutine. SetInfo fills the top and
 * bottom bars, level and PP, five ability rows, info, training slots and lock button from those
 * fields. It then waits for the origin's record from the server and redraws the record block. Tab
 * changes, the pitch-page toggle and the big-card view only switch panels or redraw parts from the
 * same shared fields.
 */
using System;
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class PlayerBigCardPopup : NGUIPopup
	{
		#region SerializeField
		/// <summary>
		/// Toggle that pages through pitch types when the pitcher's abilities span more than one
		/// page; its OnChange handler passes a zero-based page.
		/// </summary>
		[SerializeField] ToggleButtonRenderer pitchTypeBtn;
		#endregion

		#region Variables
		/// <summary>
		/// Origin means there is no Player, so every Player-only value falls back to the origin's
		/// defaults; ReadOnly takes the same paths as Player in this class.
		/// </summary>
		protected BigCardPopupType type;
		protected TabButtonController tabControl;
		protected Player player;
		protected PlayerOrigin origin;
		protected PlayerRecord playerRecord;
		/// <summary>
		/// Passed to Player.GetPP so the PP shown can depend on the lineup slot; null when opened
		/// without a lineup entry.
		/// </summary>
		protected LineupPosition? lineupPosition;
		protected Tabs curTab;
		/// <summary>
		/// One-based page of pitching abilities currently shown; the maximum is the highest page
		/// found in origin.pitchingAbilities.
		/// </summary>
		protected int nowPitchingAbilityPage = 1;
		protected int maxPitchingAbilityPage = 1;
		#endregion

		#region Public Methods
		public PopupState Open(Player player)
		{
			// All overloads set every field SetInfo reads before starting it, since the same popup
			// instance is reused between opens.
			this.type = BigCardPopupType.Player;
			this.player = player;
			this.lineupPosition = null;
			this.origin = player.PlayerOrigin;

			ShowPopup();

			StartCoroutine(SetInfo());
			return state;
		}

		public PopupState Open(LineupPlayer lineupPlayer)
		{
			this.type = BigCardPopupType.Player;
			// The Player is resolved from shared data, so origin is read from the found player
			// rather than from the lineup entry.
			this.player = CommonData.FindPlayer(lineupPlayer);
			this.lineupPosition = lineupPlayer.lineupPosition;
			this.origin = player.PlayerOrigin;

			ShowPopup();

			StartCoroutine(SetInfo());
			return state;
		}

		public PopupState OpenReadOnly(Player player)
		{
			this.nowPitchingAbilityPage = 1;
			this.type = BigCardPopupType.ReadOnly;
			this.player = player;
			this.lineupPosition = null;
			this.origin = player.PlayerOrigin;

			ShowPopup();

			StartCoroutine(SetInfo());
			return state;
		}

		public PopupState Open(PlayerOrigin origin)
		{
			this.nowPitchingAbilityPage = 1;
			this.type = BigCardPopupType.Origin;
			// Player is cleared so the owned-player checks elsewhere (buttons, lock, training)
			// treat this card as not owned.
			this.player = null;
			this.origin = origin;

			ShowPopup();

			StartCoroutine(SetInfo());
			return state;
		}
		#endregion

		#region UI Events
		/// <summary>
		/// Wires handlers once. The five tooltip buttons match the five ability rows that
		/// SetInfo_Ability fills; each row stores its ability type in a DataHolder that
		/// OnPress_AbilityInfo reads back.
		/// </summary>
		protected override void OnFirstShow()
		{
			this.tabControl = Find<TabButtonController>("Detail/TabBtn");
			this.tabControl.onSelected = OnSelectedTap;

			this.pitchTypeBtn.OnChange += OnStateChange_PitchTypeBtn;

			Find<DataGridPanel>("Detail/Info/Characteristic/NoticePanel/List/Scroll/Data").RenderItem = OnRender_Characteristic;

			EventDelegate.Add(Find<UIButton>("Detail/Default/CardBG").onClick, OnClick_SmallCard);
			EventDelegate.Add(Find<UIButton>("Detail/Default/Level/LevelExpandBtn").onClick, OnClick_LevelExpandBtn);
			EventDelegate.Add(Find<UIButton>("Detail/Info/Characteristic/InfoBtn").onClick, OnClick_CharacteristicInfoBtn);
			EventDelegate.Add(Find<UIButton>("Detail/Info/Characteristic/NoticePanel/CloseBtn").onClick, OnClick_CharacteristicNoticePanelCloseBtn);
			EventDelegate.Add(Find<UIButton>("BigCard").onClick, OnClick_BigCard);
			EventDelegate.Add(Find<UIButton>("BottomInfo/MyButtons/SkillBtn").onClick, OnClick_SkillBtn);
			EventDelegate.Add(Find<UIButton>("BottomInfo/MyButtons/TrainingBtn").onClick, OnClick_TrainingBtn);
			EventDelegate.Add(Find<UIButton>("TopInfo/LockBtn").onClick, OnClick_LockBtn);

			for (int i = 0; i < 5; i++)
			{
				UIEventListener.Get(Find("Detail/Ability/Ability/{0}/TooltipBtn", i + 1)).onPress = OnPress_AbilityInfo;
			}
		}

		/// <summary>
		/// Resets per-open view state: pitch page 1, the Ability tab, the detail panel visible and
		/// the big card hidden.
		/// </summary>
		protected override void OnShow()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("CARD_POP_BIG");

			this.nowPitchingAbilityPage = 1;
			this.curTab = Tabs.Ability;
			Find("Detail").SetActive(true);
			Find("BigCard").SetActive(false);

			// Only an owned Player can open the level-expand popup; Origin cards have no player
			// and are always disabled.
			Find<UIButton>("Detail/Default/Level/LevelExpandBtn").isEnabled = (player != null && player.IsMyPlayer);

			this.SetAcive_CharacteristicNoticePanel(false);
		}
		#endregion

		#region Hepler Methods
		/// <summary>
		/// The synchronous fills run first so the popup is complete at once; the record block is
		/// drawn again after the server fetch, because SetInfo_Info first draws it with whatever
		/// record the field holds.
		/// </summary>
		private IEnumerator SetInfo()
		{
			this.SetInfo_Top();
			this.SetInfo_Bottom();
			this.SetInfo_Default();
			this.SetInfo_Ability();
			this.SetInfo_Info();
			this.SetInfo_Training();
			this.SetState_LockBtn();

			// Reapplies the stored tab so the tab controller matches curTab, which OnShow resets
			// to Ability.
			tabControl.SelectIndex = (int)curTab;
			yield return StartCoroutine(this.GetPlayerOriginRecord());

			if (PositionUtils.IsBatter(origin.mainPosition))
				this.SetRecord_B();
			else
				this.SetRecord_P();
		}

		private void SetInfo_Top()
		{
			GameObject go_TopInfo = Find("TopInfo");
			SpriteStyles.TeamColorTop(go_TopInfo.Find<UISprite>("TeamColor"), origin.teamOrigin);
			go_TopInfo.Find<UILabel>("BackNumber").text = origin.backNumber.ToString();
			SpriteStyles.MediumTeamLogo(go_TopInfo.Find<UISprite>("TeamLogo/Sprite"), origin.teamOrigin);
		}

		private void SetInfo_Bottom()
		{
			GameObject go_BottomInfo = Find("BottomInfo");
			SpriteStyles.TeamColorTop(go_BottomInfo.Find<UISprite>("TeamColor"), origin.teamOrigin);
			TextureStyles.SeasonTextImage(go_BottomInfo.Find<UITexture>("Season"), origin.season);
			bool isMyPlayer = (this.player != null && this.player.IsMyPlayer);
			// The silhouette is shown only for an owned player whose origin has a non-empty alias.
			go_BottomInfo.Find("Silhouette").SetActive(isMyPlayer ? !string.IsNullOrEmpty(origin.alias) : false);
			go_BottomInfo.Find("MyButtons").SetActive(isMyPlayer);
			go_BottomInfo.Find("OtherButtons").SetActive(!isMyPlayer);

			if (isMyPlayer)
			{
				// Training is enabled only for grades above NORMAL.
				go_BottomInfo.Find<UIButton>("MyButtons/TrainingBtn").isEnabled = (origin.grade > PlayerGrade.NORMAL);
			}
		}

		private void SetInfo_Default()
		{
			GameObject go_DefaultInfo = Find("Detail/Default");
			go_DefaultInfo.Find<DataHolder>("CardBG/Card").Data = origin;
			SpriteStyles.PlayerGradeMark(go_DefaultInfo.Find<UISprite>("CardBG/Grade"), origin);
			go_DefaultInfo.Find<UILabel>("Name").text = origin.DisplayName;

			// 팀은 속한 팀을 표기
			go_DefaultInfo.Find<UILabel>("TeamName/Label").text = origin.teamOrigin.GetFullName();

			// Origin cards show level 1, an empty gauge and the grade's max level; otherwise the
			// gauge is currentExp/needExp, e.g. 30/120 gives 0.25.
			int maxLevel = this.type == BigCardPopupType.Origin ? PlayerGradeUtils.GetMaxLevel(origin.grade) : player.maxLevel;
			go_DefaultInfo.Find<UILabel>("Level/CurLevel").text = string.Format("Lv.{0}", this.type == BigCardPopupType.Origin ? 1 : player.level);
			go_DefaultInfo.Find<UILabel>("Level/MaxLevel").text = string.Format("/{0}", maxLevel);
			go_DefaultInfo.Find<UIProgressBar>("Level/LevelGaugeBG").value = this.type == BigCardPopupType.Origin ? 0.0f : (((float)player.currentExp) / ((float)player.needExp));

			go_DefaultInfo.Find<UILabel>("LimitBreak/Cur").text = string.Format("{0}", this.type == BigCardPopupType.Origin ? 0 : player.limitPassCount);
			go_DefaultInfo.Find<UILabel>("LimitBreak/Max").text = string.Format("/{0}", PlayerGradeUtils.GetMaxLimitBreakCount(origin.grade));

			// The added PP is the lineup-aware player PP minus the origin's base PP, e.g. 1,250
			// against 1,000 shows "(+250)"; Origin cards always show "+0".
			go_DefaultInfo.Find<UILabel>("PP/Value").text = this.type == BigCardPopupType.Origin ? origin.GetPP().ToString("N0") : player.GetPP(lineupPosition).ToString("N0");
			go_DefaultInfo.Find<UILabel>("PP/AddValue").text = this.type == BigCardPopupType.Origin ? "+0" : string.Format("(+{0:N0})", (player.GetPP(lineupPosition) - origin.GetPP()));

			go_DefaultInfo.Find<UISprite>("CardBG/GradeUP").SetActive(false);
		}

		private void SetInfo_Ability()
		{
			GameObject go_AbilityInfo = Find("Detail/Ability");
			// Final values come from the player's current abilities, or the origin defaults on
			// Origin cards, where every add value is therefore 0.
			PlayerAbility playerAbility = this.type == BigCardPopupType.Origin ? origin.defaultAbility : player.playerAbility;
			// The loop reads exactly five entries, so AllAbilities must return at least five for
			// the main position.
			PlayerAbilityType[] abilities = PlayerAbilityTypeUtils.AllAbilities(origin.mainPosition);
			for (int i = 0; i < 5; i++)
			{
				var ability = abilities[i];
				int finalValue = PlayerAbilityTypeUtils.GetValue(ability, playerAbility);
				int addValue = finalValue - PlayerAbilityTypeUtils.GetValue(ability, origin.defaultAbility);

				go_AbilityInfo.Find<UILabel>("Ability/{0}/Name", i + 1).text = ability.ToLocalizedString();
				LableStyles.AbilityValueColor(go_AbilityInfo.Find<UILabel>("Ability/{0}/Value", i + 1), finalValue);
				go_AbilityInfo.Find<UILabel>("Ability/{0}/AddValue", i + 1).Text("(+{0})", addValue);
				go_AbilityInfo.Find<DataHolder>("Ability/{0}/TooltipBtn", i + 1).Data = ability;
				// The Default gauge is the base value (final minus added) and Final is the full
				// value, both on a 0–100 scale; final 72 with base 60 gives 0.60 and 0.72.
				go_AbilityInfo.Find<UIProgressBar>("Ability/{0}/Gauge/Default", i + 1).value = (PlayerAbilityTypeUtils.GetValue(ability, playerAbility) - addValue) / 100.0f;
				go_AbilityInfo.Find<UIProgressBar>("Ability/{0}/Gauge/Final", i + 1).value = PlayerAbilityTypeUtils.GetValue(ability, playerAbility) / 100.0f;
			}

			go_AbilityInfo.Find("Talent/Batter").SetActive(PositionUtils.IsBatter(origin.mainPosition));
			go_AbilityInfo.Find("Talent/Pitcher").SetActive(!PositionUtils.IsBatter(origin.mainPosition));
			go_AbilityInfo.Find<UILabel>("Talent/MainPosition/Label").text = origin.mainPosition.ToLocalizedString(false);
			go_AbilityInfo.Find("Talent/SubPosition").SetActive(origin.subPosition.HasValue);
			if (origin.subPosition.HasValue) go_AbilityInfo.Find<UILabel>("Talent/SubPosition/Label").text = origin.subPosition.Value.ToLocalizedString(false);

			if (PositionUtils.IsBatter(origin.mainPosition))
			{
				SetTalent_B();
			}
			else
			{
				// Recomputes the highest page over all pitching abilities, never below 1; the
				// toggle is shown only when there is more than one page.
				this.maxPitchingAbilityPage = 1;
				foreach (var item in origin.pitchingAbilities)
				{
					if (item.page > maxPitchingAbilityPage)
						maxPitchingAbilityPage = item.page;
				}

				pitchTypeBtn.gameObject.SetActive(this.maxPitchingAbilityPage > 1);
				pitchTypeBtn.Set(this.maxPitchingAbilityPage);
			}
		}

		private void SetInfo_Info()
		{
			GameObject go_Info = Find("Detail/Info");

			// Age and debut are hidden as "-" for anonymous origins unless the card is an owned
			// player; Origin cards count as not owned.
			bool isNoAnonym = this.type == BigCardPopupType.Origin ? false : this.player.IsMyPlayer;

			go_Info.Find<UILabel>("Default/Age/Label").text = (this.origin.IsAnonymous && !isNoAnonym) ? "-" : string.Format(Localization.Get("bigCard_text09"), this.origin.age);
			go_Info.Find<UILabel>("Default/Years/Label").text = (this.origin.IsAnonymous && !isNoAnonym) ? "-" : string.Format(Localization.Get("bigCard_text10"), this.origin.debut);
			go_Info.Find<UILabel>("Default/Hand/Label").text = origin.pitchHand.ToLocalizedString() + origin.hitHand.ToLocalizedString();
			go_Info.Find<UILabel>("Default/Position/Label").text = origin.subPosition != null ? string.Format("{0}/{1}", origin.mainPosition.ToLocalizedString(false), origin.subPosition.Value.ToLocalizedString(false)) : origin.mainPosition.ToLocalizedString(false);
			// The record heading shows the season's year minus one.
			go_Info.Find<UILabel>("Record/Years").text = string.Format(Localization.Get("bigCard_text16"), SeasonUtils.GetYear(origin.season) - 1);

			go_Info.Find("Record/Batter").SetActive(PositionUtils.IsBatter(origin.mainPosition));
			go_Info.Find("Record/Pitcher").SetActive(!PositionUtils.IsBatter(origin.mainPosition));

			if (PositionUtils.IsBatter(origin.mainPosition))
				SetRecord_B();
			else
				SetRecord_P();

			CharacteristicProperty characteristicProperty = null;
			// A characteristic is looked up only for a Player that has one; otherwise both labels
			// show "-".
			if (this.type != BigCardPopupType.Origin && player.characteristic != null)
				characteristicProperty = CommonData.gameData.GetCharacteristicProperty(player.characteristic.Value);

			go_Info.Find<UILabel>("Characteristic/Name").text = (characteristicProperty != null) ? characteristicProperty.Name : "-";
			go_Info.Find<UILabel>("Characteristic/Desc").text = (characteristicProperty != null) ? characteristicProperty.Desc : "-";

			// The notice panel lists every characteristic id of the origin; each row is drawn by
			// OnRender_Characteristic.
			go_Info.Find<DataHolder>("Characteristic/NoticePanel/List/Scroll/Data").Data = origin.characteristics;
		}

		/// <summary>
		/// Built only when the Skill tab is selected; Origin cards get an empty list, which shows
		/// the Empty marker.
		/// </summary>
		private void SetInfo_Skill()
		{
			GameObject go_SkillInfo = Find("Detail/Skill");

			var skillDatas = this.type == BigCardPopupType.Origin ? new System.Collections.Generic.List<PlayerSkillData>() : this.player.GetPlayerSkillDatas();
			go_SkillInfo.Find("Empty").SetActive(skillDatas.Count == 0);
			go_SkillInfo.Find<DataHolder>("List/Scroll/Data").Data = skillDatas;
		}

		private void SetInfo_Training()
		{
			GameObject go_TrainingInfo = Find("Detail/Training");

			// Ten fixed slots. Each is reset first, then exactly one state is enabled: Disabled
			// beyond the player's training count (or with no player), Empty for an empty entry,
			// otherwise Enabled with a label.
			for (int i = 1; i <= 10; i++)
			{
				go_TrainingInfo.Find("Steps/{0}/Disabled", i).SetActive(false);
				go_TrainingInfo.Find("Steps/{0}/Enabled", i).SetActive(false);
				go_TrainingInfo.Find("Steps/{0}/Empty", i).SetActive(false);
				go_TrainingInfo.Find<EffectManager>("Steps/{0}/Enabled/CompleteEffect", i).Set(false);

				if (player != null && player.trainings != null && i <= player.trainings.Count)
				{
					var training = player.trainings[i - 1];
					if (training.IsEmpty())
					{
						go_TrainingInfo.Find("Steps/{0}/Empty", i).SetActive(true);
					}
					else
					{
						go_TrainingInfo.Find("Steps/{0}/Enabled", i).SetActive(true);

						string label = string.Empty;

						if (training.abilityType != null)
						{
							label += ((PlayerAbilityType)training.abilityType).ToLocalizedString();

							// A value of 2 appends "2" to the ability name; other values add
							// nothing.
							if (training.abilityValue == 2) label += training.abilityValue.ToString();
						}

						go_TrainingInfo.Find<UILabel>("Steps/{0}/Enabled/Label", i).text = label;
					}
				}
				else
				{
					go_TrainingInfo.Find("Steps/{0}/Disabled", i).SetActive(true);
				}
			}
		}

		private void SetRecord_B()
		{
			GameObject go_Record = Find("Detail/Info/Record/Batter");

			// A null record is replaced by an empty one. An anonymous origin that the user owns a
			// player of also gets an empty record, so its stats display as defaults.
			if (playerRecord == null || (this.origin.IsAnonymous && CommonData.FindPlayerByPlayerOriginId(this.origin.playerOriginId) != null))
				this.playerRecord = new PlayerRecord();

			go_Record.Find<UILabel>("game/Label").text = this.playerRecord.game.ToString();
			go_Record.Find<UILabel>("avg/Label").text = this.playerRecord.battingAverage.ToString(".##0");
			go_Record.Find<UILabel>("h/Label").text = this.playerRecord.hits.ToString();
			go_Record.Find<UILabel>("hr/Label").text = this.playerRecord.homeruns.ToString();
			go_Record.Find<UILabel>("rbi/Label").text = this.playerRecord.runBattedIn.ToString();
			go_Record.Find<UILabel>("sb/Label").text = this.playerRecord.stolenBase.ToString();
			go_Record.Find<UILabel>("obp/Label").text = this.playerRecord.onBasePercentage.ToString(".##0");
			go_Record.Find<UILabel>("slg/Label").text = this.playerRecord.sluggingAverage.ToString(".##0");
		}

		private void SetRecord_P()
		{
			GameObject go_Record = Find("Detail/Info/Record/Pitcher");

			if (playerRecord == null || (this.origin.IsAnonymous && CommonData.FindPlayerByPlayerOriginId(this.origin.playerOriginId) != null))
				this.playerRecord = new PlayerRecord();

			go_Record.Find<UILabel>("game/Label").text = this.playerRecord.game.ToString();
			// The custom formats drop a leading zero on batting rates and keep two decimals on
			// ERA.
			go_Record.Find<UILabel>("era/Label").text = this.playerRecord.earnedRunAverage.ToString("0.#0");
			go_Record.Find<UILabel>("ip/Label").text = this.playerRecord.IP;
			go_Record.Find<UILabel>("w/Label").text = this.playerRecord.win.ToString();
			go_Record.Find<UILabel>("l/Label").text = this.playerRecord.loss.ToString();
			go_Record.Find<UILabel>("hp/Label").text = this.playerRecord.holdPoints.ToString();
			go_Record.Find<UILabel>("sv/Label").text = this.playerRecord.save.ToString();
			go_Record.Find<UILabel>("so/Label").text = this.playerRecord.strikeout.ToString();
		}

		/// <summary>
		/// Hides every position marker, then marks the main position with the A select sprite and M
		/// rank and, if present, the sub position with B and S.
		/// </summary>
		private void SetTalent_B()
		{
			GameObject go_Talent = Find("Detail/Ability/Talent/Batter");

			for (int i = 0; i < go_Talent.Find<Transform>("Position").childCount; i++)
				go_Talent.Find<Transform>("Position").GetChild(i).gameObject.SetActive(false);

			go_Talent.Find("Position/{0}", origin.mainPosition).SetActive(true);
			go_Talent.Find("Position/{0}/Select", origin.mainPosition).SetActive(true);
			go_Talent.Find("Position/{0}/Grade", origin.mainPosition).SetActive(true);
			go_Talent.Find<UISprite>("Position/{0}/Select", origin.mainPosition).spriteName = "position_A";
			go_Talent.Find<UISprite>("Position/{0}/Grade", origin.mainPosition).spriteName = "position_rank_M";

			if (origin.subPosition.HasValue)
			{
				go_Talent.Find("Position/{0}", origin.subPosition.Value).SetActive(true);
				go_Talent.Find("Position/{0}/Select", origin.subPosition.Value).SetActive(true);
				go_Talent.Find("Position/{0}/Grade", origin.subPosition.Value).SetActive(true);
				go_Talent.Find<UISprite>("Position/{0}/Select", origin.subPosition.Value).spriteName = "position_B";
				go_Talent.Find<UISprite>("Position/{0}/Grade", origin.subPosition).spriteName = "position_rank_S";
			}
		}

		/// <summary>
		/// Hides every direction slot, then shows only pitches on the current page, placed by
		/// direction relative to the pitching hand. Max speed is shown only if that page holds a
		/// fastball.
		/// </summary>
		private void SetTalent_P()
		{
			GameObject go_Talent = Find("Detail/Ability/Talent/Pitcher");

			foreach (PitchTypeDirection item in Enum.GetValues(typeof(PitchTypeDirection)))
				go_Talent.Find("PitchType/{0}", item).SetActive(false);

			bool isHaveFastball = false;
			foreach (var item in origin.pitchingAbilities)
			{
				// Also raises maxPitchingAbilityPage here, so paging works even if SetInfo_Ability
				// has not computed it.
				if (item.page > this.maxPitchingAbilityPage)
				{
					this.maxPitchingAbilityPage = item.page;
				}

				if (item.page == this.nowPitchingAbilityPage)
				{
					PitchTypeDirection direction = item.type.GetDirection(origin.pitchHand);
					go_Talent.Find("PitchType/{0}", direction).SetActive(true);
					go_Talent.Find<UILabel>("PitchType/{0}/Label", direction).text = item.type.ToLocalization();

					if (isHaveFastball == false)
						isHaveFastball = (item.type == PitchType.FASTBALL);
				}
			}

			go_Talent.Find("MaxSpeed").SetActive(isHaveFastball);
			if (isHaveFastball)
			{
				go_Talent.Find<UILabel>("MaxSpeed").text = string.Format(Localization.Get("bigCard_text20"), origin.MaxPitchVelocity);
			}
		}

		/// <summary>
		/// Tapping the big card is disabled and a loading cover shown until the large texture
		/// finishes downloading, so the view cannot be closed mid-load.
		/// </summary>
		private IEnumerator ShowBigBard()
		{
			GameObject go = Find("BigCard");
			go.Find<EffectManager>("LoadingCoverEffect").Set(true);
			go.GetComponent<UIButton>().isEnabled = false;

			TextureStyles.LargePlayerCard(go.Find<UITexture>("Card"), this.origin);
			go.Find<UILabel>("TeamName").text = this.origin.teamOrigin.GetFullName();

			TextureLoader loader = go.Find<TextureLoader>("Card");
			// With no TextureLoader on the card the wait is skipped and the cover is removed
			// immediately.
			if (loader != null)
				while (loader.IsDownloading)
					yield return null;

			go.Find<EffectManager>("LoadingCoverEffect").Set(false);
			go.GetComponent<UIButton>().isEnabled = true;
		}

		/// <summary>
		/// The lock button exists only for owned players; all three button sprites are set to the
		/// same name so hover and press don't change the lock state image.
		/// </summary>
		private void SetState_LockBtn()
		{
			Find("TopInfo/LockBtn").SetActive(this.player != null && this.player.IsMyPlayer);

			if (this.player != null && this.player.IsMyPlayer)
			{
				string s = string.Empty;
				s = this.player.locked ? "lock_btn_on" : "lock_btn_off";
				Find<UIButton>("TopInfo/LockBtn").normalSprite = s;
				Find<UIButton>("TopInfo/LockBtn").hoverSprite = s;
				Find<UIButton>("TopInfo/LockBtn").pressedSprite = s;
			}
		}

		private void SetAcive_CharacteristicNoticePanel(bool bActive)
		{
			Find("Detail/Info/Characteristic/NoticePanel").SetActive(bActive);
		}
		#endregion

		#region Http Request
		/// <summary>
		/// The finally block clears Loading even on the early exit after a non-OK result; in that
		/// case playerRecord keeps its previous value.
		/// </summary>
		private IEnumerator GetPlayerOriginRecord()
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.GetPlayerOriginRecord(origin.playerOriginId))
				{
					while (req.State.IsFinal() == false) yield return null;
					if (req.ResultState.IsOK() == false)
						yield break;

					this.playerRecord = req.GetResponse<PlayerRecord>();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// Sends only this player's id; the button image is not changed here and is refreshed
		/// through SetState_LockBtn.
		/// </summary>
		private IEnumerator PostPlayerLock()
		{
			try
			{
				Loading = true;

				long[] ids = { this.player.id };
				using (HttpRequest req = HttpApi.PostPlayerLock(ids))
				{
					while (req.State.IsFinal() == false) yield return null;
					if (req.ResultState.IsOK() == false)
						yield break;
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostPlayerUnLock()
		{
			try
			{
				Loading = true;

				long[] ids = { this.player.id };
				using (HttpRequest req = HttpApi.PostPlayerUnLock(ids))
				{
					while (req.State.IsFinal() == false) yield return null;
					if (req.ResultState.IsOK() == false)
						yield break;
				}
			}
			finally
			{
				Loading = false;
			}
		}

		#endregion

		#region UI Events
		/// <summary>
		/// Refetches the player by id from shared data so the lock state reflects the synced copy.
		/// </summary>
		private void OnSyncPlayers()
		{
			this.player = CommonData.FindPlayer(this.player.id);
			SetState_LockBtn();
		}

		/// <summary>
		/// Each row value is a characteristic property id; if no property is found, the row's
		/// labels are left unchanged.
		/// </summary>
		private void OnRender_Characteristic(GameObject go, object value)
		{
			int characteristicPropertyId = (int)value;

			var characteristicProperty = CommonData.gameData.GetCharacteristicProperty(characteristicPropertyId);
			if (characteristicProperty != null)
			{
				go.Find<UILabel>("Name").text = characteristicProperty.Name;
				go.Find<UILabel>("Desc").text = characteristicProperty.Desc;
			}
		}

		/// <summary>
		/// Advances the page and wraps past the maximum, e.g. with 3 pages 3 becomes 1, then
		/// replays the rotate tween from its start.
		/// </summary>
		private void OnClick_PitchTypeBtn()
		{
			this.nowPitchingAbilityPage++;
			if (this.nowPitchingAbilityPage > this.maxPitchingAbilityPage)
				this.nowPitchingAbilityPage = 1;

			pitchTypeBtn.gameObject.Find<UITweener>("Toggle/Rotate").ResetToBeginning();
			pitchTypeBtn.gameObject.Find<UITweener>("Toggle/Rotate").PlayForward();

			SetTalent_P();
		}

		/// <summary>
		/// The cast relies on the Tabs order matching the tab button indices; the notice panel is
		/// closed on every tab change.
		/// </summary>
		void OnSelectedTap(int selectedIndex)
		{
			this.curTab = (Tabs)selectedIndex;

			this.SetAcive_CharacteristicNoticePanel(false);

			if (this.curTab == Tabs.Skill)
			{
				SetInfo_Skill();
			}
		}

		void OnStateChange_PitchTypeBtn(int page)
		{
			// The toggle reports zero-based pages, while pitching ability pages start at 1.
			this.nowPitchingAbilityPage = page + 1;
			SetTalent_P();
		}

		private void OnClick_SmallCard()
		{
			Find("Detail").SetActive(false);
			Find("BigCard").SetActive(true);
			StartCoroutine(ShowBigBard());
		}

		private void OnClick_LevelExpandBtn()
		{
			UIManager.Instance.Popup<PlayerLevelExpandMissionPopup>().Open(this.player);
		}

		private void OnClick_CharacteristicInfoBtn()
		{
			this.SetAcive_CharacteristicNoticePanel(true);
		}

		private void OnClick_CharacteristicNoticePanelCloseBtn()
		{
			this.SetAcive_CharacteristicNoticePanel(false);
		}

		/// <summary>
		/// Returning from the big card reapplies curTab so the tab controller shows the tab that
		/// was open before.
		/// </summary>
		private void OnClick_BigCard()
		{
			Find("Detail").SetActive(true);
			Find("BigCard").SetActive(false);
			tabControl.SelectIndex = (int)curTab;
		}

		private void OnClick_SkillBtn()
		{
			// Asks for confirmation first; only OK opens the skill view and closes this popup.
			PopupState messageState = NPBUIManager.Instance.MessagePopup.Open("Playerskill_card_popup_text01", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			messageState.OnOK = (PopupState popupState) =>
			{
				UIManager.Instance.View<PlayerSkillView>().Show(this.player);
				Close();
			};
		}

		private void OnClick_TrainingBtn()
		{
			PopupState messageState = NPBUIManager.Instance.MessagePopup.Open("playerTraining_card_popup_text01", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			messageState.OnOK = (PopupState popupState) =>
			{
				UIManager.Instance.View<PlayerTrainingView>().Show(this.player);
				Close();
			};
		}

		/// <summary>
		/// Chooses lock or unlock from the current locked flag; nothing happens when there is no
		/// player.
		/// </summary>
		private void OnClick_LockBtn()
		{
			if (this.player != null)
			{
				if (this.player.locked == false)
					StartCoroutine(this.PostPlayerLock());
				else
					StartCoroutine(this.PostPlayerUnLock());
			}
		}

		/// <summary>
		/// Shows the ability tooltip while the button is held and closes it on release.
		/// </summary>
		private void OnPress_AbilityInfo(GameObject go, bool isPressed)
		{
			var playerAbilityType = (PlayerAbilityType)go.GetComponent<DataHolder>().Data;
			if (isPressed)
				UIManager.Instance.Popup<Tooltip_MessagePopup>().Open(playerAbilityType.ToLocalizedString(), playerAbilityType.GetTooltipDescription());
			else
				UIManager.Instance.Popup<Tooltip_MessagePopup>().Close();
		}

		protected enum BigCardPopupType
		{
			Player,
			Origin,
			ReadOnly
		}

		/// <summary>
		/// The order must match the tab button indices, since tabs are converted to and from ints.
		/// </summary>
		protected enum Tabs
		{
			Ability,
			Info,
			Skill,
			Training
		}
		#endregion
	}
}
