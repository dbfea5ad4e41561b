/*
 * Lists the players who can be registered and lets the user pick one, returning that player as the
 * popup result on OK. Open stores the excluded origin ids, then InitPopup filters and sorts
 * CommonData.players, wires the list's selection callback and fills the list. Every selection
 * change updates selectedPlayer and re-enables or disables the OK button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class HF_RegistrationPlayerPopup : NGUIPopup
    {
        [SerializeField] private PlayerCardList registerPlayerList;
        /// <summary>
        /// Origin ids to leave out, compared against each player's playerOriginId.
        /// </summary>
        private List<long> registrationIds;
        /// <summary>
        /// Set only through the list's selection callback; null until a player is picked.
        /// </summary>
        private Player selectedPlayer;
        private List<Player> registerPlayers;

        public PopupState Open(List<long> registrationIds)
        {
            this.registrationIds = registrationIds;
            ShowLayer();
            InitPopup();
            SetState_SelectBtn();
            return state;
        }

        protected override void OnFirstShow()
        {
        }

        protected override void OnShow()
        {
        }

        private void InitPopup()
        {
            InitRegisterPlayers();
            InitRegisterPlayerList();
            SetRegisterPlayers();
        }

        private void InitRegisterPlayers()
        {
            // A player qualifies only if its origin is not already in registrationIds, is not
            // anonymous, has reached its grade's max level, is not playing and is not locked.
            registerPlayers = CommonData.players.FindAll(p =>
                !registrationIds.Contains(p.playerOriginId) &&
                !p.PlayerOrigin.IsAnonymous &&
                p.level >= p.PlayerOrigin.grade.GetMaxLevel() &&
                !p.IsPlaying &&
                !p.locked);

            if (registerPlayers.Count > 1)
            {
                registerPlayers.Sort(new ComparePlayer_Default());
            }
        }

        private void InitRegisterPlayerList()
        {
            // Multi-selection is reduced to its first entry, and an empty selection becomes null,
            // which disables OK.
            registerPlayerList.OnSelectionChange = () => { OnClick_MaterialPlayer(registerPlayerList.Selections.Count > 0 ? registerPlayerList.Selections[0] : null); };
            registerPlayerList.ClearSelection();
            registerPlayerList.GetComponent<FadeInUIWidget>().FadeIn();
        }

        private void SetRegisterPlayers()
        {
            registerPlayerList.Init(registerPlayers, PlayerFilterType.All, null, null, null);
            // The Empty marker shows when no player qualifies.
            Find("Info/PlayerList/Empty").SetActive(registerPlayers.Count == 0);
        }

        private void SetState_SelectBtn()
        {
            Find<UIButton>("Info/Frame/OK").isEnabled = (selectedPlayer != null);
        }

        /// <summary>
        /// Rebuilds the list from the current CommonData.players with the same filter.
        /// </summary>
        private void OnSyncPlayers()
        {
            InitPopup();
        }

        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                // selectedPlayer becomes the result only on OK; other results leave ResultParam as
                // it was.
                state.ResultParam = selectedPlayer;
            }
            base.OnResult(result);
        }

        private void OnClick_MaterialPlayer(Player player)
        {
            selectedPlayer = player;
            SetState_SelectBtn();
        }
    }
}
