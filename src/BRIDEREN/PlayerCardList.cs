/*
 * Fills in the generic card list's hooks for Player items. Filtering uses
 * PlayerFilter.MatchesPlayer, each new card gets the status tag and long-press settings, and
 * selections are kept by matching ids. The filter and sort popups write their OK result back
 * through Filter and SortOption, which refresh the list.
 */
namespace BRIDEREN
{
	using Valvador;
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	public class PlayerCardList : PlayerCardListView<Player>
	{
		[SerializeField]
		private bool playingTagVisible;
		[SerializeField]
		private bool lineupFilterEnabled;
		[SerializeField]
		private PlayerRenderer.LongPressActions longPressAction = PlayerRenderer.LongPressActions.BigCard;

		public void RefreshPlayer(Player player)
		{
			if(players != null) {
				long id = player.id;

				// Matching by id lets a newer object replace the stored one; an unknown id changes
				// nothing.
				int index = players.FindIndex(p => p.id == id);
				if(index >= 0) {
					players[index] = player;
					UpdateList();
				}
			}
		}

		public void SelectPlayer(long playerId) {
			Player player = CommonData.FindPlayer(playerId);
			if(player != null) {
				SelectPlayer(player);
			}
		}

		protected override Predicate<Player> GetFilterPredicate(PlayerFilter filter)
		{
			return filter.MatchesPlayer;
		}

		protected override void OnCreateItem(GameObject go)
		{
			PlayerRenderer card = go.GetComponent<PlayerRenderer>();
			// The item is either a card itself or a slot that wraps one.
			if (card == null) card = go.GetComponent<PlayerCardSlot>().Card;
			card.PlayerStatusVisible = playingTagVisible;
			card.LongPressAction = longPressAction;
		}

		protected override void RefreshSelection(List<Player> filtered)
		{
			// 선택된 선수들을 유지한다.
			List<Player> keeps = filtered.FindAll(p => selections.FindIndex(p2 => p2.id == p.id) >= 0);
			selections.Clear();
			selections.AddRange(keeps);
		}

		protected override void OnClickFilter()
		{
			var p = UIManager.Instance.Popup<PlayerFilterPopup>()
				.Open(Filter ?? new PlayerFilter(filterType), AvailableFilterValues, lineupFilterEnabled);
			p.OnOK = _ => Filter = p.ResultParam;
		}

		protected override void OnClickSort()
		{
			var p = UIManager.Instance.Popup<PlayerSortPopup>()
				.Open(SortOption);
			p.OnOK = _ => SortOption = p.ResultParam;
		}
	}
}
