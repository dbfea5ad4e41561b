/*
 * Shows the odds for a gacha product or a package product in three panes: the grade rates of the
 * chosen rate entry, a per-team list of grades with each player's share, and a per-team list of
 * obtainable player cards. Both Open overloads set curInfo and playerOrigins before ShowPopup.
 * OnShow reads those two fields through UpdateProduct, which rebuilds all three panes. The step
 * buttons and the rate-list popup change the same two fields and then call UpdateProduct again, so
 * the panes reflect one rate entry and one player list at a time.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class GachaShopInfoPopup : NGUIPopup
	{
		/// <summary>
		/// One grade group in the probability pane: a grade and that team's players of it, sorted
		/// by ComparePlayerOrigin. The new modifier hides an inherited member of the same name.
		/// </summary>
		new public class PlayerPercentageData
		{
			public PlayerGrade grade;
			public List<PlayerOrigin> origins;
		}

		enum InfoMode
		{
			GACHA,
			PACKAGE
		}

		/// <summary>
		/// Step-up step, counted from 1. Valid steps run from 1 to product.maxStep, as the step
		/// buttons and their click handlers enforce.
		/// </summary>
		int currentStep = 1;
		/// <summary>
		/// Chooses which of product (GACHA) or packageProduct (PACKAGE) the other members read.
		/// </summary>
		InfoMode infoMode;
		GachaProduct product;
		Product packageProduct;
		/// <summary>
		/// The rate entry on display. It is null when the product has no rate entries; the rate
		/// labels are then left untouched and every per-player share is 0.
		/// </summary>
		GachaPercentageInfo curInfo;

		/// <summary>
		/// Players offered by the current product or step. Both the probability pane and the
		/// acquirable-player pane are built by filtering this list.
		/// </summary>
		List<PlayerOrigin> playerOrigins;
		/// <summary>
		/// Built by UpdateProbability. Each team that has at least one player in a grade with a
		/// positive share maps to its grade groups, highest grade first.
		/// </summary>
		Dictionary<TeamOrigin, List<PlayerPercentageData>> percentageDatas = new Dictionary<TeamOrigin, List<PlayerPercentageData>>();
		/// <summary>
		/// Team whose cards are listed in the acquirable-player pane. It is reset to the first
		/// listed team on every UpdateProduct.
		/// </summary>
		TeamOrigin selectedTeamOrigin;
		/// <summary>
		/// Team shown in the probability pane. It is kept apart from selectedTeamOrigin so that the
		/// two panes hold their own selections.
		/// </summary>
		TeamOrigin selectedProbabilityTeamOrigin;

		/// <summary>
		/// Set once FixedUpdate has requested a layout of the probability table while it is active.
		/// It is cleared when tab index 1 is selected, so the layout runs again.
		/// </summary>
		bool bTableReposition = false;

		private void UpdateTitleText()
		{
			Find<UILocalize>("Info/Frame/Title_Bar/Label").key = infoMode == InfoMode.GACHA ? "gacha_info_popup_main01" : "gacha_info_popup_main03";
			Find<UILocalize>("Info/GachaInfo/Frame/Explain/Label").key = infoMode == InfoMode.GACHA ? "gacha_info_popup_text10" : "gacha_info_popup_main04";
		}

		public PopupState Open(GachaProduct product)
		{
			infoMode = InfoMode.GACHA;
			this.product = product;
			// A step-up product keeps a separate rate list and player list per step. The popup
			// opens on the product's current step and that step's first rate entry.
			if (product.gachaType == GachaType.STEPUP)
			{
				currentStep = product.currentStep;
				curInfo = product.stepPercentages.Count > 0 ? product.stepPercentages[currentStep][0] : null;
				playerOrigins = CommonData.FindPlayerOrigins(product.stepPlayerOriginIds[currentStep]);
			}
			else
			{
				// Other gacha types open on their first rate entry, with one player list for the
				// whole product.
				curInfo = product.percentages.Count > 0 ? product.percentages[0] : null;
				playerOrigins = CommonData.FindPlayerOrigins(product.playerOriginIds);
			}

			UpdateTitleText();

			return ShowPopup();
		}

		public PopupState Open(Product product)
		{
			infoMode = InfoMode.PACKAGE;
			packageProduct = product;
			// For a package, the player list comes from the chosen rate entry itself, not from the
			// product.
			curInfo = packageProduct.percentageInfo.Count > 0 ? packageProduct.percentageInfo[0] : null;
			playerOrigins = CommonData.FindPlayerOrigins(((PackageProductPercentageInfo)curInfo).playerOriginIds);

			UpdateTitleText();

			return ShowPopup();
		}

		override protected void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/GachaInfo/PercentageListBtn").onClick, OnClick_PercentageListBtn);
			EventDelegate.Add(Find<UIButton>("Info/GachaInfo/PercentInfo/Step/PrevBtn").onClick, OnClick_StepPrevBtn);
			EventDelegate.Add(Find<UIButton>("Info/GachaInfo/PercentInfo/Step/NextBtn").onClick, OnClick_StepNextBtn);

			// The probability pane nests tables. Each grade row created by
			// OnCreate_ProbabilityGrade gets its own inner table for that grade's players.
			Find<DataGridPanel>("Info/GachaShopProbability/Info/TopInfo/Data").RenderItem = OnRender_ProbabilityTeamLogoBtn;
			Find<DataGridPanel>("Info/GachaShopProbability/Info/TopInfo/Data").AddChildEventListener(new DataEvents() { OnClick = OnClick_ProbabilityTeamLogoBtn });
			Find<DataTablePanel>("Info/GachaShopProbability/Info/List/Scroll/Data").OnCreateItem = OnCreate_ProbabilityGrade;
			Find<DataTablePanel>("Info/GachaShopProbability/Info/List/Scroll/Data").RenderItem = OnRender_ProbabilityGrade;

			Find<DataGridPanel>("Info/GachaShopAquirePlayers/Info/TopInfo/Data").RenderItem = OnRender_AquirePlayersTeamLogoBtn;
			Find<DataGridPanel>("Info/GachaShopAquirePlayers/Info/TopInfo/Data").AddChildEventListener(new DataEvents() { OnClick = OnClick_AquirePlayersTeamOrigin });
			Find<DataScrollPanel>("Info/GachaShopAquirePlayers/Info/PlayerList/Scroll/Data").RenderItem = OnRender_AquirePlayersPlayers;
			Find<DataScrollPanel>("Info/GachaShopAquirePlayers/Info/PlayerList/Scroll/Data").AddChildEventListener(new DataEvents() { OnClick = OnClick_AquirePlayersPlayerOrigin });

			// Selecting tab index 1 clears bTableReposition, so FixedUpdate lays out the
			// probability table again once it is active.
			Find<TabButtonController>("Info/TabBtn").onSelected = (index) =>
			{
				if (index == 1)
				{
					bTableReposition = false;
				}
			};
		}

		override protected void OnShow()
		{
			if (infoMode == InfoMode.GACHA)
			{
				Find<UILabel>("Info/GachaInfo/Desc/Scroll/Label").text = product.description;
			}
			else
			{
				Find<UILabel>("Info/GachaInfo/Desc/Scroll/Label").text = packageProduct.description;
			}

			UpdateProduct();

			// Each show starts on the first tab.
			Find<TabButtonController>("Info/TabBtn").SelectIndex = 0;
		}

		private void UpdateProduct()
		{
			UpdateInfo();
			UpdateProbability();
			UpdateAquirePlayers();
		}

		private void UpdateInfo()
		{
			GameObject root = Find("Info/GachaInfo/PercentInfo");
			// The step row is hidden first and shown again only for a step-up gacha that has a
			// rate entry.
			UIUtils.Find(root, "Step").SetActive(false);
			if (curInfo != null)
			{
				if (infoMode == InfoMode.GACHA)
				{
					UIUtils.Find<UILabel>(root, "Current").text = curInfo.Description;
					UIUtils.Find(root, "Step").SetActive(product.gachaType == GachaType.STEPUP);
					if (product.gachaType == GachaType.STEPUP)
					{
						UIUtils.Find<UILabel>(root, "Step/CurrentStep").text = string.Format("STEP{0}", currentStep);
						SetState_StepButtons();
					}
				}
				else
				{
					UIUtils.Find<UILabel>(root, "Current").text = ((PackageProductPercentageInfo)curInfo).itemName;
				}

				// Rates are printed as stored, so a rate of 2.5 becomes "2.5%".
				UIUtils.Find<UILabel>(root, "Data/N/Percent").text = string.Format("{0}%", curInfo.nRate);
				UIUtils.Find<UILabel>(root, "Data/R/Percent").text = string.Format("{0}%", curInfo.rRate);
				UIUtils.Find<UILabel>(root, "Data/SR/Percent").text = string.Format("{0}%", curInfo.srRate);
				UIUtils.Find<UILabel>(root, "Data/SSR/Percent").text = string.Format("{0}%", curInfo.ssrRate);
				UIUtils.Find<UILabel>(root, "Data/UR/Percent").text = string.Format("{0}%", curInfo.urRate);
			}

			// The grid is repositioned even when curInfo is null.
			UIUtils.Find<UIGrid>(root, "Data").Reposition();
		}

		/// <summary>
		/// Orders players by grade from the highest enum value down, then by ascending
		/// playerOriginId. For example, two RARE players with ids 12 and 7 sort as 7, 12, and any
		/// higher-grade player comes before both.
		/// </summary>
		private int ComparePlayerOrigin(PlayerOrigin x, PlayerOrigin y)
		{
			int result = y.grade.CompareTo(x.grade);
			if (result == 0)
			{
				result = x.playerOriginId.CompareTo(y.playerOriginId);
			}
			return result;
		}

		private void SetState_StepButtons()
		{
			// Previous is enabled from step 2 on, and Next up to maxStep - 1. These match the
			// bounds checked in the click handlers.
			Find<UIButton>("Info/GachaInfo/PercentInfo/Step/PrevBtn").isEnabled = (currentStep > 1);
			Find<UIButton>("Info/GachaInfo/PercentInfo/Step/NextBtn").isEnabled = (currentStep < product.maxStep);
		}

		private void UpdateAquirePlayers()
		{
			List<TeamOrigin> teamOrigins = new List<TeamOrigin>();
			// Collects only the teams that have at least one offered player. They are put in
			// GetSortOrder order, and the first one becomes the selection.
			foreach (TeamOrigin item in Enum.GetValues(typeof(TeamOrigin)))
			{
				List<PlayerOrigin> origins = playerOrigins.FindAll(p => p.teamOrigin == item);
				if (origins.Count > 0)
				{
					teamOrigins.Add(item);
				}
			}

			teamOrigins.Sort((x, y) => TeamOriginExtensions.GetSortOrder(x).CompareTo(TeamOriginExtensions.GetSortOrder(y)));
			selectedTeamOrigin = teamOrigins[0];

			Find<DataHolder>("Info/GachaShopAquirePlayers/Info/TopInfo/Data").Data = teamOrigins;

			SetAquirePlayersPlayerOriginList();
		}

		private void SetAquirePlayersPlayerOriginList()
		{
			List<PlayerOrigin> origins = playerOrigins.FindAll(p => p.teamOrigin == selectedTeamOrigin);
			// Within a team, cards are listed highest grade first. The Empty marker is shown when
			// the selected team has no player.
			if (origins.Count > 1)
			{
				origins.Sort(ComparePlayerOrigin);
			}

			Find("Info/GachaShopAquirePlayers/Info/PlayerList/Empty").SetActive(origins.Count == 0);
			Find<DataHolder>("Info/GachaShopAquirePlayers/Info/PlayerList/Scroll/Data").Data = origins;
		}

		private void OnRender_AquirePlayersTeamLogoBtn(GameObject go, object value)
		{
			TeamOrigin teamOrigin = (TeamOrigin)value;
			// Render draws both the logo and the selection alpha.
			// OnRedraw_AquirePlayersTeamLogoBtn updates only the alpha: 1.0 for the selected team
			// and 0.3 for the rest.
			SpriteStyles.SmallTeamLogo(UIUtils.Find<UISprite>(go, string.Empty), teamOrigin, false);
			UIUtils.Find<UISprite>(go, string.Empty).alpha = (selectedTeamOrigin == teamOrigin) ? 1.0f : 0.3f;
		}

		private void OnRedraw_AquirePlayersTeamLogoBtn(GameObject go, object value)
		{
			TeamOrigin teamOrigin = (TeamOrigin)value;
			UIUtils.Find<UISprite>(go, string.Empty).alpha = (selectedTeamOrigin == teamOrigin) ? 1.0f : 0.3f;
		}

		private void OnRender_AquirePlayersPlayers(GameObject go, object value)
		{
			PlayerOrigin playerOrigin = (PlayerOrigin)value;
			UIUtils.Find<DataHolder>(go, "Card").Data = playerOrigin;
			SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(go, "Grade/Sprite"), playerOrigin);
			UIUtils.Find<UILabel>(go, "Name").text = playerOrigin.DisplayName;
		}

		private void OnClick_AquirePlayersTeamOrigin(DataEventSource source)
		{
			DataHolder holder = source as DataHolder;
			TeamOrigin teamOrigin = (TeamOrigin)holder.Data;
			// Clicking the team that is already selected does nothing. Otherwise the logos are
			// redrawn for the new selection and the card list is rebuilt.
			if (selectedTeamOrigin != teamOrigin)
			{
				selectedTeamOrigin = teamOrigin;
				Find<DataGridPanel>("Info/GachaShopAquirePlayers/Info/TopInfo/Data").Redraw(OnRedraw_AquirePlayersTeamLogoBtn);

				SetAquirePlayersPlayerOriginList();
			}
		}

		private void OnClick_AquirePlayersPlayerOrigin(DataEventSource source)
		{
			DataHolder holder = source as DataHolder;
			PlayerOrigin playerOrigin = (PlayerOrigin)holder.Data;
			UIManager.Instance.Popup<PlayerBigCardPopup>().Open(playerOrigin);
		}

		private void UpdateProbability()
		{
			// Cleared first, because each call rebuilds the whole map for the current curInfo and
			// playerOrigins.
			percentageDatas.Clear();

			List<TeamOrigin> teamOrigins = new List<TeamOrigin>();
			foreach (TeamOrigin item in Enum.GetValues(typeof(TeamOrigin)))
			{
				teamOrigins.Add(item);
			}
			// All teams are walked in GetSortOrder order, but only teams with qualifying players
			// end up in percentageDatas.
			teamOrigins.Sort((x, y) => TeamOriginExtensions.GetSortOrder(x).CompareTo(TeamOriginExtensions.GetSortOrder(y)));

			foreach (TeamOrigin t in teamOrigins)
			{
				List<PlayerOrigin> origins = playerOrigins.FindAll(p => p.teamOrigin == t);
				if (origins.Count > 0)
				{
					List<PlayerPercentageData> dataList = new List<PlayerPercentageData>();
					foreach (PlayerGrade grade in Enum.GetValues(typeof(PlayerGrade)))
					{
						// A grade is listed only if its per-player share is above 0. A share of 0
						// comes from a 0% rate, no player of that grade overall, no curInfo, or a
						// share that rounds to 0 at four decimals.
						float percentage = GetPlayerGradePersent(grade);
						if (percentage > 0.0f)
						{
							List<PlayerOrigin> gradeOrigins = origins.FindAll(p => p.grade == grade);
							if (gradeOrigins.Count > 0)
							{
								gradeOrigins.Sort(ComparePlayerOrigin);
								PlayerPercentageData data = new PlayerPercentageData();
								data.grade = grade;
								data.origins = gradeOrigins;
								dataList.Add(data);
							}
						}
					}

					if (dataList.Count > 0)
					{
						// Grade groups are ordered highest grade first for display.
						dataList.Sort((x, y) => y.grade.CompareTo(x.grade));
						percentageDatas.Add(t, dataList);
					}
				}
			}

			List<TeamOrigin> teamOriginList = new List<TeamOrigin>(percentageDatas.Keys);
			// With no team whose grades have a positive share, as when there is no rate info, the
			// list stays empty.
			selectedProbabilityTeamOrigin = teamOriginList.Count > 0 ? teamOriginList[0] : default(TeamOrigin);
			Find<DataHolder>("Info/GachaShopProbability/Info/TopInfo/Data").Data = teamOriginList;
			// When percentageDatas is empty, default(TeamOrigin) is not a key, so the list is
			// bound to null.
			Find<DataHolder>("Info/GachaShopProbability/Info/List/Scroll/Data").Data = GetPlayerPersentageData(selectedProbabilityTeamOrigin);
			// Requests a layout pass after the new rows are bound.
			Find<UITable>("Info/GachaShopProbability/Info/List/Scroll/Data").repositionNow = true;
		}

		/// <summary>
		/// Runs every fixed step but works only while bTableReposition is false and the table is
		/// active in the hierarchy. It then requests one layout pass and sets the flag.
		/// </summary>
		private void FixedUpdate()
		{
			if (!bTableReposition)
			{
				GameObject root = Find("Info/GachaShopProbability/Info/List/Scroll/Data");
				if (root != null && root.activeInHierarchy)
				{
					Find<UITable>("Info/GachaShopProbability/Info/List/Scroll/Data").repositionNow = true;
					bTableReposition = true;
				}
			}
		}

		/// <summary>
		/// Returns a team's grade groups, or null when the team has no entry in percentageDatas.
		/// </summary>
		private List<PlayerPercentageData> GetPlayerPersentageData(TeamOrigin teamOrigin)
		{
			List<PlayerPercentageData> data;
			if (percentageDatas.TryGetValue(teamOrigin, out data)) {
				return data;
			}

			return null;
		}

		/// <summary>
		/// Returns one player's share of a grade: the grade rate divided by the number of players
		/// of that grade across all teams, rounded to 4 decimals. For example, a 3% rate split over
		/// 7 players is 0.428571, shown as 0.4286. The result is 0 when no player has the grade or
		/// there is no rate info.
		/// </summary>
		private float GetPlayerGradePersent(PlayerGrade grade)
		{
			float totalPercentage = 0.0f;
			double playerPercentage = 0.0;
			if (curInfo == null)
			{
				return totalPercentage;
			}
			// Picks the rate that matches the grade; any other grade value leaves the rate at 0.
			switch (grade)
			{
				case PlayerGrade.NORMAL:
					playerPercentage = curInfo.nRate;
					break;
				case PlayerGrade.RARE:
					playerPercentage = curInfo.rRate;
					break;
				case PlayerGrade.S_RARE:
					playerPercentage = curInfo.srRate;
					break;
				case PlayerGrade.SS_RARE:
					playerPercentage = curInfo.ssrRate;
					break;
				case PlayerGrade.U_RARE:
					playerPercentage = curInfo.urRate;
					break;
			}

			// Because the count spans every team, a grade shows the same share on every team tab.
			List<PlayerOrigin> origins = playerOrigins.FindAll(p => p.grade == grade);
			if (origins.Count > 0)
			{
				totalPercentage = (float)(playerPercentage / origins.Count);
				totalPercentage = Mathf.Round(totalPercentage * 10000) / 10000;
			}

			return totalPercentage;
		}

		private void OnCreate_ProbabilityGrade(GameObject go)
		{
			// Each new grade row gets its inner player table wired to OnRender_ProbabilityPlayer.
			// OnRender_ProbabilityGrade binds the data to it later.
			UIUtils.Find<DataTablePanel>(go, "Data").RenderItem = OnRender_ProbabilityPlayer;
		}

		private void OnRender_ProbabilityTeamLogoBtn(GameObject go, object value)
		{
			TeamOrigin teamOrigin = (TeamOrigin)value;
			SpriteStyles.SmallTeamLogo(UIUtils.Find<UISprite>(go, "Logo/Sprite"), teamOrigin, true);
			UIUtils.Find<UISprite>(go, "Logo/Sprite").alpha = (selectedProbabilityTeamOrigin == teamOrigin) ? 1.0f : 0.3f;
		}

		private void OnRedraw_ProbabilityTeamLogoBtn(GameObject go, object value)
		{
			TeamOrigin teamOrigin = (TeamOrigin)value;
			UIUtils.Find<UISprite>(go, "Logo/Sprite").alpha = (selectedProbabilityTeamOrigin == teamOrigin) ? 1.0f : 0.3f;
		}

		private void OnRender_ProbabilityGrade(GameObject go, object value)
		{
			PlayerPercentageData data = (PlayerPercentageData)value;
			// The label shows one player's share, not the grade's total rate.
			UIUtils.Find<UILabel>(go, "Percentage").text = string.Format("{0}%", GetPlayerGradePersent(data.grade));
			SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(go, "RarityLogo/Logo"), data.grade);
			UIUtils.Find<DataHolder>(go, "Data").Data = data.origins;
			// The inner table is laid out again after its player rows are bound.
			UIUtils.Find<UITable>(go, "Data").repositionNow = true;
		}

		private void OnRender_ProbabilityPlayer(GameObject go, object value)
		{
			PlayerOrigin origin = (PlayerOrigin)value;
			UIUtils.Find<UILabel>(go, "SeasonInfo").text = SeasonUtils.GetText(origin.season);
			UIUtils.Find<UILabel>(go, "PlayerName").text = origin.DisplayName;

			// At most one badge is shown, matching the card type. MONTHLY_MVP also takes its
			// sprite from BadgeSpriteName, and Pickup is always hidden.
			UIUtils.Find(go, "InterLeagueMVP").SetActive(origin.cardType == CardType.INTER_LEAGUE_MVP);
			UIUtils.Find(go, "MonthlyMVP").SetActive(origin.cardType == CardType.MONTHLY_MVP);
			if (origin.cardType == CardType.MONTHLY_MVP)
			{
				UIUtils.Find<UISprite>(go, "MonthlyMVP/Sprite").spriteName = origin.BadgeSpriteName;
			}
			UIUtils.Find(go, "SignatureAllstar").SetActive(origin.cardType == CardType.SIGNATURE_ALLSTAR);
			UIUtils.Find(go, "GradeUP").SetActive(origin.cardType == CardType.GRADE_UP);
			UIUtils.Find(go, "Pickup").SetActive(false);
		}

		private void OnClick_ProbabilityTeamLogoBtn(DataEventSource source)
		{
			DataHolder holder = source as DataHolder;
			TeamOrigin teamOrigin = (TeamOrigin)holder.Data;
			// Follows the same pattern as the acquirable-player tabs: a click on the selected team
			// is ignored. Otherwise the alphas are redrawn and that team's grade groups are
			// rebound.
			if (selectedProbabilityTeamOrigin != teamOrigin)
			{
				selectedProbabilityTeamOrigin = teamOrigin;
				Find<DataGridPanel>("Info/GachaShopProbability/Info/TopInfo/Data").Redraw(OnRedraw_ProbabilityTeamLogoBtn);
				Find<DataHolder>("Info/GachaShopProbability/Info/List/Scroll/Data").Data = GetPlayerPersentageData(selectedProbabilityTeamOrigin);
				Find<UITable>("Info/GachaShopProbability/Info/List/Scroll/Data").repositionNow = true;
			}
		}

		private void OnClick_PercentageListBtn()
		{
			// Opens the rate-entry list with the current entry preselected. It passes the current
			// step's list for a step-up gacha, the product's list for other gachas, and the
			// package's list otherwise.
			PopupState state;
			if (infoMode == InfoMode.GACHA)
			{
				List<GachaPercentageInfo> tempPercentages = null;
				if (product.gachaType == GachaType.STEPUP)
				{
					tempPercentages = product.stepPercentages[currentStep];
				}
				else
				{
					tempPercentages = product.percentages;
				}

				state = UIManager.Instance.Popup<GatchaShopInfoPercentagePopup>().Open(curInfo, tempPercentages);
			}
			else
			{
				state = UIManager.Instance.Popup<GatchaShopInfoPercentagePopup>().Open(curInfo, packageProduct.percentageInfo);
			}

			// On OK, the chosen entry becomes curInfo. For gacha products, playerOrigins is
			// reloaded from the same product or step ids. For packages, it comes from the chosen
			// entry's own ids. UpdateProduct then redraws all panes.
			state.OnOK = p =>
			{
				curInfo = (GachaPercentageInfo)p.ResultParam;
				if (infoMode == InfoMode.GACHA)
				{
					if (product.gachaType != GachaType.STEPUP)
					{
						playerOrigins = CommonData.FindPlayerOrigins(product.playerOriginIds);
					}
					else
					{
						playerOrigins = CommonData.FindPlayerOrigins(product.stepPlayerOriginIds[currentStep]);
					}
				}
				else
				{
					playerOrigins = CommonData.FindPlayerOrigins(((PackageProductPercentageInfo)curInfo).playerOriginIds);
				}

				UpdateProduct();
			};
		}

		/// <summary>
		/// Moves one step back, no lower than 1. It loads that step's first rate entry and player
		/// list before redrawing.
		/// </summary>
		private void OnClick_StepPrevBtn()
		{
			if (currentStep > 1)
			{
				currentStep--;
				SetState_StepButtons();
				curInfo = product.stepPercentages.Count > 0 ? product.stepPercentages[currentStep][0] : null;
				playerOrigins = CommonData.FindPlayerOrigins(product.stepPlayerOriginIds[currentStep]);

				UpdateProduct();
			}
		}

		/// <summary>
		/// Mirrors OnClick_StepPrevBtn, moving one step forward up to maxStep.
		/// </summary>
		private void OnClick_StepNextBtn()
		{
			if (currentStep < product.maxStep)
			{
				currentStep++;
				SetState_StepButtons();
				curInfo = product.stepPercentages.Count > 0 ? product.stepPercentages[currentStep][0] : null;
				playerOrigins = CommonData.FindPlayerOrigins(product.stepPlayerOriginIds[currentStep]);

				UpdateProduct();
			}
		}
	}
}
