/*
 * Shows the candidates that can replace one lineup slot and applies the swap once a candidate is
 * confirmed. Initialize stores the lineup holder, fetches the stats map and shows the layer.
 * Show_Info then picks the slot, builds the candidate list in InitData and draws it in SetInfo.
 * The filter and sort popups store their result and call SetInfo again, which narrows and orders
 * the prepared list without rebuilding it. The record toggle flips bRecordShow and redraws rows in
 * place, and both the back button and a confirmed swap raise onChangeLineupView so the owner can
 * switch views.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class LineupView_Substitution : Valvador.UILayer
	{
		/// <summary>
		/// Signature of the callback raised when this layer hands control back, after a swap or on
		/// back.
		/// </summary>
		public delegate void OnChangeLineupView();

		private LineupDataHolder lineupDataHolder;
		/// <summary>
		/// Player currently in the slot being replaced, or null when the slot is empty; set by
		/// InitData.
		/// </summary>
		private Player player;
		private LineupPlayer lineupPlayer;
		/// <summary>
		/// Candidates built by InitData, already ordered by position fit then PP; SetInfo filters
		/// and sorts starting from this list.
		/// </summary>
		private List<Player> inventoryPlayers;
		/// <summary>
		/// Batter or Pitcher, taken from the current player or the slot position; used to seed the
		/// filter popup.
		/// </summary>
		private PlayerFilterType filterType;
		/// <summary>
		/// Null or a default filter means SetInfo applies no filtering; the same holds for
		/// sortOption and sorting.
		/// </summary>
		private PlayerFilter filter;
		private PlayerSortOption sortOption;
		private PlayerDetail playerInfo_Current;
		/// <summary>
		/// Stats map captured in Initialize; when it is null the record toggle button is hidden.
		/// </summary>
		private Dictionary<long, PlayerStats> playerStats;
		/// <summary>
		/// Whether stat rows are visible; reset to false on each Show_Info.
		/// </summary>
		private bool bRecordShow;

		/// <summary>
		/// Raised through GoToLineupViewState; if unset, the call is skipped.
		/// </summary>
		public OnChangeLineupView onChangeLineupView;

		public override Valvador.UILayerTypes LayerType { get { return Valvador.UILayerTypes.Default; } }

		public void Initialize(LineupDataHolder lineupDataHolder)
		{
			this.lineupDataHolder = lineupDataHolder;
			
			// Fetched once here, so the toggle button's visibility reflects the stats available at
			// initialization.
			this.playerStats = LineupView.GetLineupPlayerStats();

			// Clearing these means each Initialize starts with the unfiltered candidate list in
			// its default order.
			filter = null;
			sortOption = null;

			ShowLayer();
		}

		protected override void OnFirstShow()
		{
			// OnCreate_Player sets up a row object, and OnRender_Player binds it to a Player from
			// the list given in SetInfo.
			Find<Valvador.DataScrollPanel>("List/Scroll/Data").OnCreateItem = OnCreate_Player;
			Find<Valvador.DataScrollPanel>("List/Scroll/Data").RenderItem = OnRender_Player;
			Find<Valvador.DataScrollPanel>("List/Scroll/Data").AddChildEventListener(new Valvador.DataEvents()
			{
				OnClick = OnClick_InventoryPlayer,
				OnLongPress = OnLongPress_InventoryPlayer
			});

			EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
			
			EventDelegate.Add(Find<UIButton>("SubBar/Filter").onClick, OnClick_Filter);
			EventDelegate.Add(Find<UIButton>("SubBar/Sort").onClick, OnClick_Sort);
			EventDelegate.Add(Find<UIButton>("SubBar/ModeRecordBtn").onClick, OnClick_ModeRecordBtn);

			// Cached for SetInfo and for OnCreate_Player, which copies this panel's builder and
			// ToggleButton onto each row.
			this.playerInfo_Current = Find<PlayerDetail>("PlayerInfo_Current");
		}

		/// <summary>
		/// Needs Initialize and the first show to have run, since InitData reads lineupDataHolder
		/// and SetInfo uses playerInfo_Current.
		/// </summary>
		public void Show_Info(LineupPlayer lineupPlayer)
		{
			this.lineupPlayer = lineupPlayer;
			this.bRecordShow = false;

			InitData();
			SetInfo();
		}

		/// <summary>
		/// Candidates are owned players of the same role who are not in the lineup, have a status
		/// that can be main lineup, and share no personCode with a lineup member.
		/// </summary>
		void InitData()
		{
			bool isBatter = true;

			List<int> personCodes = lineupDataHolder.Builder.players.ConvertAll(p => { return p.PlayerOrigin.personCode; });
			LineupPosition position = lineupPlayer.lineupPosition;

			player = lineupDataHolder.Builder.GetPlayer(lineupPlayer.playerId);
			if (player != null)
			{
				// Dropping the replaced player's own code keeps other cards of the same person
				// eligible; e.g. if the slot holds personCode 42, another 42 card can still be
				// offered.
				personCodes.Remove(player.PlayerOrigin.personCode);
			}

			// An empty slot falls back to whether the position itself is a batting position.
			isBatter = player != null ? player.IsBatter : position.IsBatter();
			filterType = isBatter ? PlayerFilterType.Batter : PlayerFilterType.Pitcher;
			
			this.inventoryPlayers = CommonData.players.FindAll(p => p.IsBatter == isBatter &&
																	lineupDataHolder.Builder.GetPlayer(p.id) == null &&
																	p.status.CanBeMainLineup() &&
																	personCodes.Contains(p.PlayerOrigin.personCode) == false);


			// Comparing y to x puts players who fit the slot first, then higher PP first; e.g. a
			// fitting player with PP 50 comes before a non-fitting one with PP 80.
			this.inventoryPlayers.Sort((x, y) =>
			{
				bool xFit = position.IsFit(x.PlayerOrigin);
				bool yFit = position.IsFit(y.PlayerOrigin);
				
				int ret = yFit.CompareTo(xFit);
				if (ret == 0)
				{
					ret = y.GetPP(null).CompareTo(x.GetPP(null));
				}

				return ret;
			});
		}

		/// <summary>
		/// Derives the shown list from inventoryPlayers on every call, so changing the filter or
		/// sort works on the full candidate set.
		/// </summary>
		void SetInfo()
		{
			List<Player> players = this.inventoryPlayers;
			// Reads as players != null.
			if (players == null == false)
			{
				bool isEmptyFilter = filter == null || filter.IsDefault;
				bool isEmptySortOption = sortOption == null || sortOption.IsDefault;

				if (isEmptyFilter == false)
				{
					// FindAll returns a new list, so with a filter active the sort below leaves
					// inventoryPlayers untouched; without a filter, Sort reorders inventoryPlayers
					// itself and that order carries into later calls.
					players = players.FindAll(filter.MatchesPlayer);
				}

				if (isEmptySortOption == false)
				{
					players.Sort(sortOption);
				}
			}

			UILabel countLabel = Find<UILabel>("SubBar/Count");
			// The count shows the size of the filtered list, not the full candidate set.
			countLabel.text = string.Format("{0} {1}", Localization.Get("order_card_change_possibility"), players.Count);

			playerInfo_Current.InfoRenderer.LineupBuilder = lineupDataHolder.Builder;
			// The top panel shows the player being replaced, which is null for an empty slot.
			playerInfo_Current.GetComponent<Valvador.DataHolder>().Data = this.player;
			SetInfo_Record(playerInfo_Current.gameObject, player);

			Find<Valvador.DataHolder>("List/Scroll/Data").Data = players;
			// Each refresh scrolls back to the first row.
			Find<Valvador.DataScrollPanel>("List/Scroll/Data").EnsureItemVisible(0);

			SetState_ModeRecordBtn();
		}

		/// <summary>
		/// Applies the swap on the shared builder, then hands control back to the lineup view.
		/// </summary>
		void SubstitutePlayer(Player selectedPlayer)
		{
			this.lineupDataHolder.Builder.SubstitutePlayer(lineupPlayer, selectedPlayer);

			GoToLineupViewState();
		}

		void GoToLineupViewState()
		{
			if (onChangeLineupView != null)
			{
				onChangeLineupView();
			}
		}

		#region ButtonHandler

		/// <summary>
		/// On and Off children mirror bRecordShow.
		/// </summary>
		void SetState_ModeRecordBtn()
		{
			Find("SubBar/ModeRecordBtn").SetActive(this.playerStats != null);
			Find("SubBar/ModeRecordBtn/On").SetActive(this.bRecordShow);
			Find("SubBar/ModeRecordBtn/Off").SetActive(!this.bRecordShow);
		}

		#region PlayerItemList

		/// <summary>
		/// Fills one stat block from LineupView.GetPlayerStats, showing "-" in every field when no
		/// entry exists. Batting average is rounded to 3 places with midpoints away from zero and
		/// printed without a leading zero, e.g. 0.2866 shows as .287. ERA is rounded to 2 places,
		/// e.g. 3.456 shows as 3.46.
		/// </summary>
		void SetInfo_Record(GameObject go, Player target)
		{
			Valvador.UIUtils.Find(go, "Record").SetActive(this.bRecordShow);
			Valvador.UIUtils.Find(go, "Record/Batter").SetActive(target.IsBatter);
			Valvador.UIUtils.Find(go, "Record/Pitcher").SetActive(!target.IsBatter);

			PlayerStats playerStats = LineupView.GetPlayerStats(target.id);
			if (target.IsBatter)
			{
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/ab/Label").text = playerStats != null ? playerStats.bs.ab.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/ba/Label").text = playerStats != null ? string.Format("{0:.000}", Math.Round(playerStats.bs.ba, 3, MidpointRounding.AwayFromZero)) : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/hr/Label").text = playerStats != null ? playerStats.bs.hr.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/rbi/Label").text = playerStats != null ? playerStats.bs.rbi.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/r/Label").text = playerStats != null ? playerStats.bs.r.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Batter/sb/Label").text = playerStats != null ? playerStats.rs.sb.ToString() : "-";
			}
			else
			{
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/ip/Label").text = playerStats != null ? playerStats.ps.IP : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/era/Label").text = playerStats != null ? string.Format("{0:0.00}", Math.Round(playerStats.ps.era, 2, MidpointRounding.AwayFromZero)) : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/w/Label").text = playerStats != null ? playerStats.ps.w.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/l/Label").text = playerStats != null ? playerStats.ps.l.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/hldp/Label").text = playerStats != null ? playerStats.ps.hldp.ToString() : "-";
				Valvador.UIUtils.Find<UILabel>(go, "Record/Pitcher/sv/Label").text = playerStats != null ? playerStats.ps.sv.ToString() : "-";
			}
		}

		/// <summary>
		/// Runs when a row object is created; each row gets the same builder and ToggleButton
		/// reference as the current-player panel.
		/// </summary>
		void OnCreate_Player(GameObject go)
		{
			var playerInfo = go.GetComponent<PlayerDetail>();
			playerInfo.InfoRenderer.LineupBuilder = this.lineupDataHolder.Builder;
			playerInfo.InfoRenderer.ToggleButton = this.playerInfo_Current.InfoRenderer.ToggleButton;
		}

		void OnRender_Player(GameObject go, object value)
		{
			Player player = (Player)value;
	
			go.GetComponent<Valvador.DataHolder>().Data = player;
			// Setting visibility on each render keeps rows bound after a toggle in step with
			// bRecordShow.
			Valvador.UIUtils.Find(go, "Record").SetActive(this.bRecordShow);
			SetInfo_Record(go, player);
		}

		/// <summary>
		/// Passed to Redraw by the record toggle to show or hide stats on existing rows without
		/// rebinding their data.
		/// </summary>
		void OnRedraw_Player(GameObject go, object value)
		{
			Valvador.UIUtils.Find(go, "Record").SetActive(this.bRecordShow);
		}

		#endregion

		#region EventHandler

		void OnClick_BackBtn()
		{
			GoToLineupViewState();
		}

		/// <summary>
		/// Opens a comparison popup; the swap happens only when the popup reports OK, and the
		/// closure keeps the clicked player.
		/// </summary>
		void OnClick_InventoryPlayer(Valvador.DataEventSource source)
		{
			SoundManager.Instance.PlaySoundByKey("COMMON_RADIO_BTN");

			Valvador.DataHolder dataHolder = source as Valvador.DataHolder;
			Player selectedPlayer = (Player)dataHolder.Data;

			var p = Valvador.UIManager.Instance.Popup<CompareLineupPlayerPopup>();
			Valvador.PopupState state = p.OpenSubstitute(lineupDataHolder.Builder, lineupPlayer.playerId, selectedPlayer);
			state.OnOK = (v) =>
			{
				SubstitutePlayer(selectedPlayer);
			};
		}

		void OnLongPress_InventoryPlayer(Valvador.DataEventSource source)
		{
			PlayerDetail playerInfo = source.GetComponent<PlayerDetail>();
			// DontRequireReceiver means a card with no OnLongPress handler is silently ignored.
			playerInfo.InfoRenderer.Card.SendMessage("OnLongPress", SendMessageOptions.DontRequireReceiver);
		}

		void OnClick_Filter()
		{
			// The popup edits the current filter, or a new one for the slot's role when none is
			// set; on OK the result replaces filter and the list is rebuilt.
			var state = Valvador.UIManager.Instance.Popup<PlayerFilterPopup>().Open(filter != null ? filter : new PlayerFilter(filterType), PlayerFilter.Create(filterType), true);
			state.OnOK = (v) =>
			{
				filter = state.ResultParam;
				SetInfo();
			};
		}

		void OnClick_Sort()
		{
			// A null sortOption is passed through when none has been chosen yet.
			var state = Valvador.UIManager.Instance.Popup<PlayerSortPopup>().Open(sortOption);
			state.OnOK = (v) =>
			{
				sortOption = state.ResultParam;
				SetInfo();
			};
		}

		void OnClick_ModeRecordBtn()
		{
			// Only visibility changes here; stat text was already filled when the rows were
			// rendered.
			this.bRecordShow = !bRecordShow;

			SetState_ModeRecordBtn();
			Valvador.UIUtils.Find(playerInfo_Current.gameObject, "Record").SetActive(this.bRecordShow);
			Find<Valvador.DataScrollPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
		}

		#endregion



		#endregion
	}
}
