/*
 * Moves cards from the store box into the player's locker. Static Open fetches the store box from
 * the server and opens the popup with the response. The instance Open loads the ids saved last
 * time for this account; cards missing from that list are marked New. It then builds the list with
 * selection capped at the free locker slots. Move asks for confirmation, posts the pull, refetches
 * the store box and rebuilds the list. Whenever the popup finishes, the current ids are saved and
 * the locker view is refreshed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class PlayerStoreBoxPopup : NGUIPopup
    {
		[UnityEngine.SerializeField] private PlayerCardList playerList;

		/// <summary>
		/// Ids seen last time. It starts empty so IsNewPlayer works before the preferences load.
		/// </summary>
		private List<long> storeBoxPlayerIds = new List<long>();
		private List<Player> storeboxPlayers;
		private PlayerFilter filter;
		private PlayerSortOption sortOption;

		public static void Open()
		{
			UIManager.Instance.WaitForResponse(HttpApi.GetStoreboxPlayers(), delegate(List<Player> res) 
			{
				UIManager.Instance.Popup<PlayerStoreBoxPopup>().Open(res);
			});
		}

		public PopupState Open(List<Player> storeboxPlayers)
		{
			this.storeboxPlayers = storeboxPlayers;

			// This has to run after storeboxPlayers is set, because on first use it saves the
			// current list. That makes every card now in the box count as already seen.
			LoadStoreBoxPlayersPrefs();

			// Null values let the list use its own defaults. After a move, OnClick_MoveBtn keeps
			// the user's choices here for the rebuild.
			this.filter = null;
			this.sortOption = null;

			ShowLayer();

			SetInfo();

			return this.state;
		}

		protected override void OnFirstShow()
		{
	        EventDelegate.Add(this.Find<UIButton>("Info/MoveBtn").onClick, OnClick_MoveBtn);
	        EventDelegate.Add(this.Find<UIButton>("Info/LockerState/ResetBtn").onClick, OnClick_ResetBtn);
	        EventDelegate.Add(this.Find<UIButton>("Info/LockerState/SelectAllBtn").onClick, OnClick_SelectAllBtn);

			this.playerList.RenderItem = OnRender_Player;
            this.playerList.OnSelectionChange = OnClick_Player;
		}

		protected override void OnShow()
		{
		}

		private void SetInfo()
		{
			// Free locker slots. For example, a size of 100 holding 95 cards leaves 5 that can be
			// selected.
			var availableCount = CommonData.user.playerLockerSize - CommonData.players.Count;
			this.playerList.Init(this.storeboxPlayers, PlayerFilterType.All, this.filter, this.sortOption, availableCount, true, true);
			// Selection is cleared on every rebuild, so moved cards do not stay selected.
			this.playerList.ClearSelection();
			SetState_Selection();
		}

		private void SetState_Selection()
		{
			// Locker count if the move goes ahead: 95 cards plus 3 selected shows 98/100.
			var availableCount = CommonData.players.Count + this.playerList.Selections.Count;

			this.Find<UILabel>("Info/LockerState/Cur").text = availableCount.ToString();
			this.Find<UILabel>("Info/LockerState/Total").text = string.Format("/{0}", CommonData.user.playerLockerSize);
			this.Find<UIButton>("Info/MoveBtn").isEnabled = this.playerList.Selections.Count > 0;
			this.Find<UIButton>("Info/LockerState/ResetBtn").isEnabled = this.playerList.Selections.Count > 0;
			// Select All is enabled only while filtered cards remain unselected and the locker
			// would still have room.
			this.Find<UIButton>("Info/LockerState/SelectAllBtn").isEnabled = this.playerList.FilterPlayers.Count > 0 && this.playerList.Selections.Count < this.playerList.FilterPlayers.Count
				&& availableCount < CommonData.user.playerLockerSize;
		}

		bool IsNewPlayer(long playerId)
		{
            // List.Find returns 0 when the id is absent, so any card not in the saved ids counts
            // as New.
            var recentPosition = this.storeBoxPlayerIds.Find(p => p == playerId);
            return recentPosition == 0;
		}

		void AutoSelect()
		{
			var availableCount = CommonData.user.playerLockerSize - CommonData.players.Count;
			// Walks the filtered cards in list order and stops once the free slots are used. With
			// 5 free slots, the first 5 are selected.
			foreach (var player in this.playerList.FilterPlayers)
			{
				if (this.playerList.Selections.Count < availableCount)
                {
					this.playerList.SelectPlayer(player);
                }
				else
                {
					break;
				}
			}

			SetState_Selection();
		}

		System.Collections.IEnumerator PostStoreboxPlayerPull()
		{
			// The finally block clears Loading even after yield break or when the coroutine is
			// stopped.
			try
			{
				Loading = true;

				var selectedIDs = this.playerList.Selections.ConvertAll(p => p.id);
				using (var req = HttpApi.PostStoreboxPlayerPull(selectedIDs.ToArray()))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					// On failure the list is left unchanged.
					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					// The refresh runs as a separate coroutine with its own Loading handling.
					StartCoroutine(GetStoreboxPlayers());
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private System.Collections.IEnumerator GetStoreboxPlayers()
		{
			try
			{
				Loading = true;

				using (var req = HttpApi.GetStoreboxPlayers())
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					// Replaces the list with the server's, and SetInfo rebuilds the list and
					// clears the selection.
					this.storeboxPlayers = HttpApiUtils.GetResponse<List<Player>>(req);

					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private void OnRender_Player(UnityEngine.GameObject go, object value)
		{
            var player = (Player)value;
            UIUtils.Find<DataHolder>(go).Data = player;
            UIUtils.Find(go, "New").SetActive(IsNewPlayer(player.id));
			// The selection mark follows the list's current selection each time an item renders.
			go.GetComponent<ListItem>().Selected = this.playerList.Selections.Contains(player);
		}

		/// <summary>
		/// Used for redraws after a selection change. It updates only the selection mark and leaves
		/// the data and the New badge alone.
		/// </summary>
		private void OnRedraw_Player(UnityEngine.GameObject go, object value)
		{
			var player = (Player)value;

			go.GetComponent<ListItem>().Selected = this.playerList.Selections.Contains(player);
		}

		protected override void OnResult(Valvador.PopupResults result)
		{
			// Saving here counts every card now in the box as seen, so on the next opening only
			// cards that arrived later show New.
			SaveStoreBoxPlayersPrefs();

			((PlayerLockerView)UIManager.Instance.CurrentView).RefreshLockerMain();
			base.OnResult(result);
		}

		private void OnClick_Player()
		{
			this.playerList.Redraw(OnRedraw_Player);

			SetState_Selection();
		}

		private void OnClick_MoveBtn()
		{
			var popup = UIManager.Instance.Popup<PlayerStoreBoxMoveConfirmPopup>().Open(this.playerList.Selections);
			// Nothing happens until the user confirms. Keeping the filter and sort lets the list
			// rebuilt after the refetch keep the user's view.
			popup.OnOK = delegate(PopupState p)
			{
				this.filter = this.playerList.Filter;
				this.sortOption = this.playerList.SortOption;

				StartCoroutine(PostStoreboxPlayerPull());
			};
		}

		private void OnClick_ResetBtn()
		{
			this.playerList.ClearSelection();
			SetState_Selection();
		}

		private void OnClick_SelectAllBtn()
		{
			AutoSelect();
		}

		void LoadStoreBoxPlayersPrefs()
		{
			// The key includes the account's authId, so each account keeps its own seen list.
			var json = UnityEngine.PlayerPrefs.GetString(string.Format("StoreBoxPlayerIds_{0}", CommonData.user.authId), string.Empty);
			if (json == string.Empty)
			{
				SaveStoreBoxPlayersPrefs();
			}
			else
			{
				this.storeBoxPlayerIds = JsonMapper.ToObject<List<long>>(json);
			}
		}

		void SaveStoreBoxPlayersPrefs()
		{
			this.storeBoxPlayerIds = this.storeboxPlayers.ConvertAll(p => p.id);
			UnityEngine.PlayerPrefs.SetString(string.Format("StoreBoxPlayerIds_{0}", CommonData.user.authId), JsonMapper.ToJson(this.storeBoxPlayerIds));
		}
    }
}
