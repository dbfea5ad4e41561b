/*
 * A card list of player origins. It sets the long-press behavior on each created card and opens
 * popups for filtering and sorting. Items may be a `PlayerRenderer` or a slot that wraps one.
 * Filter and sort results are applied only when the popup's OK callback fires.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    public class PlayerOriginCardList : PlayerCardListView<PlayerOrigin> {

        [SerializeField]
        private PlayerRenderer.LongPressActions longPressAction = PlayerRenderer.LongPressActions.BigCard;

        protected override void OnCreateItem (GameObject go)
        {
            PlayerRenderer pr = go.GetComponent<PlayerRenderer>();
            // Falls back to the card inside a `PlayerCardSlot` when the item is not itself a
            // renderer.
            if (pr == null) pr = go.GetComponent<PlayerCardSlot>().Card;
            pr.LongPressAction = longPressAction;
        }

        protected override System.Predicate<PlayerOrigin> GetFilterPredicate (PlayerFilter filter)
        {
            return filter.MatchesPlayerOrigin;
        }

        protected override void OnClickFilter ()
        {
            // Starts from the current filter, or from a fresh one of `filterType` when none is set
            // yet.
            var popup = UIManager.Instance.Popup<PlayerFilterPopup> ().Open (Filter ?? new PlayerFilter (filterType), AvailableFilterValues, false);
            popup.OnOK = p => Filter = popup.ResultParam;
        }
        
        protected override void OnClickSort ()
        {
            var popup = UIManager.Instance.Popup<PlayerSortPopup> ().Open (SortOption);
            popup.OnOK = p => SortOption = popup.ResultParam;
        }
    }
}
