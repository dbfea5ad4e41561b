/*
 * Lists the player cards that can inherit from another card, lets the user pick one target, and
 * runs a two-step server exchange for the transfer. Each show rebuilds validPlayers from
 * CommonData.players and feeds it, with the list's current filter and sort, into targetPlayers.
 * Selection changes set targetPlayer and the transfer button's state. The transfer button opens a
 * material popup. Choosing a material requests transfer info and opens a confirm popup. Confirming
 * executes the transfer and shows a result popup built from a pre-transfer copy of the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerTransferView : UIView
    {
        [SerializeField]
        PlayerCardList targetPlayers;

        /// <summary>
        /// These are read back from targetPlayers before each Init so a rebuild keeps the user's
        /// current filter and sort.
        /// </summary>
        PlayerFilter filter_Target;
        PlayerSortOption sort_Target;

        Player targetPlayer;
        /// <summary>
        /// Serves both as the shown list and as the pool GetOnSyncMaterialPlayers searches, so
        /// materials are limited to valid players.
        /// </summary>
        List<Player> validPlayers = new List<Player>();

        public PlayerTransferView()
        {
        }

        /// <summary>
        /// Has the same shape as GetOnSyncMaterialPlayers, which is handed to the material popup.
        /// </summary>
        public delegate List<Player> GetOnSyncPlayers();

        public void Show()
        {
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("TransferBtn").onClick, OnClick_TransferBtn);
        }

        protected override void OnShow()
        {
            // The list is rebuilt first, so the selection check below reads the fresh list; with
            // no selection the button ends up disabled.
            InitTransferValues();
            OnChange_TargetPlayer();
        }

        void InitTransferValues()
        {
            validPlayers = InitValidTransferPlayers();
            InitValidTransferPlayers();

            SetValidTransferPlayers();
            SetValidTransferPlayersCount();
        }

        void OnChange_TargetPlayer()
        {
            // A null target must leave the button disabled, because GetOnSyncMaterialPlayers
            // dereferences targetPlayer.
            if (targetPlayers.Selections.Count == 0)
            {
                targetPlayer = null;
                SetTransferBtnState(false);
                return;
            }

            // Only the first selection is used as the target.
            targetPlayer = targetPlayers.Selections[0];
            SetTransferBtnState(true);
        }

        void SetTransferBtnState(bool isEnable)
        {
            Find<UIButton>("TransferBtn").isEnabled = isEnable;
        }

        /// <summary>
        /// 계승 가능한 선수를 선택한다
        /// - 같은 personCode, grade를 가지면서 PlayerOriginId가 다른 선수가 있는 선수
        /// </summary>
        List<Player> InitValidTransferPlayers()
        {
            //선수 계승가능한 선수 목록
            HashSet<Player> validPlayers = new HashSet<Player>();

            //같은 personCode를 가진 선수 목록
            HashSet<Player> playerOriginTransferInfos = new HashSet<Player>();

            //personCode로 assign된 선수
            Dictionary<int, Player> personCodePlayers = new Dictionary<int, Player>();

            //PersonCode가 겹치는 선수들을 찾는다
            foreach (var p in CommonData.players)
            {
                if (p.PlayerOrigin.IsAnonymous) continue;

                // The first player seen with a personCode stays in the dictionary. Each later one
                // adds both itself and that first player; the HashSet absorbs repeats.
                if (personCodePlayers.ContainsKey(p.PlayerOrigin.personCode))
                {
                    playerOriginTransferInfos.Add(p);
                    playerOriginTransferInfos.Add(personCodePlayers[p.PlayerOrigin.personCode]);
                    continue;
                }

                personCodePlayers.Add(p.PlayerOrigin.personCode, p);
            }

            //같은 code, grade를 가진 다른 원정보의 선수를 찾고 추가 한다
            foreach (var p in playerOriginTransferInfos)
            {
                if (p.PlayerOrigin.IsAnonymous) continue;

                // Example: A (origin 1, code 5, grade 3), B (origin 2, code 5, grade 3), C (origin
                // 1, code 5, grade 4). All three share code 5. A finds B, B finds A, and C finds
                // nothing, so the result holds A and B.
                var findResult = CommonData.players.FindAll(x => x.id != p.id && x.playerOriginId != p.playerOriginId && x.PlayerOrigin.personCode == p.PlayerOrigin.personCode && x.PlayerOrigin.grade == p.PlayerOrigin.grade);

                foreach (var player in findResult)
                {
                    validPlayers.Add(player);
                }
            }

            List<Player> result = new List<Player>(validPlayers);
            // Sorting the set's contents gives the list a defined order rather than hash order.
            result.Sort(new ComparePlayer_Default());

            return result;
        }

        void OnSyncPlayers()
        {
            filter_Target = targetPlayers.Filter;
            sort_Target = targetPlayers.SortOption;

            if (targetPlayer != null)
            {
                // The id is saved before the rebuild and used to look the target up again in the
                // new list. Find yields null if it is no longer valid.
                long targetPlayersId = targetPlayer.id;
                InitTransferValues();
                targetPlayer = validPlayers.Find(p => p.id == targetPlayersId);
            }
            else
            {
                InitTransferValues();
            }
        }

        void SetValidTransferPlayers()
        {
            filter_Target = targetPlayers.Filter;
            sort_Target = targetPlayers.SortOption;

            targetPlayers.Init(validPlayers, PlayerFilterType.All, filter_Target, sort_Target, null, true, true);

            // Hooked after Init and reassigned on every rebuild, so there is one callback on the
            // current list.
            targetPlayers.OnSelectionChange = OnChange_TargetPlayer;

            // Shows the empty-state placeholder when no player qualifies.
            Find("PlayerList/Empty").SetActive(validPlayers.Count == 0);
        }

        void SetValidTransferPlayersCount()
        {
            this.Find<UILabel>("PlayerCount")
                .Text(Localization.Get("PlayerSet_PlayerCount"), validPlayers.Count);
        }

        void OnClick_BackBtn()
        {
            UIManager.Instance.View<PlayerManagementView>().Show();
        }

        void OnClick_TransferBtn()
        {
            var materialPlayers = GetOnSyncMaterialPlayers();

            // The delegate lets the popup recompute materials against the current targetPlayer and
            // validPlayers.
            var materialSelectPopup = UIManager.Instance.Popup<PlayerTransferMaterialPopup>().Open(targetPlayer, materialPlayers, GetOnSyncMaterialPlayers);
            materialSelectPopup.OnOK = (p) =>
            {
                // ResultParam is read when OnOK fires, so it holds the material the user picked.
                Player materialPlayer = materialSelectPopup.ResultParam;
                StartCoroutine(GetTransferInfoData(materialPlayer));
            };
        }

        /// <summary>
        /// 계승 대상으로 삼을 수 있는 재료선수 목록을 구한다
        /// </summary>
        List<Player> GetOnSyncMaterialPlayers()
        {
            // Uses the same match rule as the second pass of InitValidTransferPlayers, applied
            // only to the current target.
            return validPlayers.FindAll(x => x.id != targetPlayer.id && x.playerOriginId != targetPlayer.playerOriginId && x.PlayerOrigin.personCode == targetPlayer.PlayerOrigin.personCode && x.PlayerOrigin.grade == targetPlayer.PlayerOrigin.grade);
        }

        IEnumerator GetTransferInfoData(Player materialPlayer)
        {
            try
            {
                Loading = true;
                // The copy keeps the target's pre-transfer state for the result popup.
                Player beforeTargetPlayer = targetPlayer.Copy();
                using (var req = HttpApi.PostPlayerTransferInfo(beforeTargetPlayer.id, materialPlayer.id))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        // On failure the coroutine ends and the finally block clears Loading.
                        yield break;
                    }

                    var info = HttpApiUtils.GetResponse<PlayerTransferInfo>(req);
                    var transferPopup = UIManager.Instance.Popup<PlayerTransferConfirmPopup>().Open(targetPlayer, materialPlayer, info);
                    transferPopup.OnOK = (p) =>
                    {
                        StartCoroutine(PostTransferPlayer(beforeTargetPlayer, materialPlayer));
                    };
                }
            }
            finally
            {
                Loading = false;
            }
        }

        IEnumerator PostTransferPlayer(Player beforeTargetPlayer, Player materialPlayer)
        {
            try
            {
                Loading = true;

                // The current targetPlayer id is sent here, while the snapshot is used only for
                // display.
                using (var req = HttpApi.PostExcutePlayerTransfer(targetPlayer.id, materialPlayer.id))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    var info = HttpApiUtils.GetResponse<PlayerTransferInfo>(req);
                    // The result popup receives the pre-transfer snapshot together with the
                    // server's response.
                    var transferResultPopup = UIManager.Instance.Popup<PlayerTransferResultPopup>().Open(beforeTargetPlayer, info);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        void OnClick_HelpBtn()
        {
            UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Inheriting_A");
        }

        internal override void OnEscapePressed()
        {
            // Escape behaves exactly like the back button.
            OnClick_BackBtn();
        }
    }
}
