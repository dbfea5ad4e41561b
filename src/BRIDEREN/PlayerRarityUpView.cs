/*
 * Lists players eligible for a rarity up and runs it. A player is eligible if it has the GRADE_UP
 * card type and a positive gradeupId, is at or above its grade's max level, and is not anonymous.
 * Selecting a player looks up the RarityUpProperty for its grade, which sets the gold cost and
 * enables the button. Clicking it checks gold, then chains a material popup, a confirm popup, the
 * server request and a result popup that compares the origin before and after. OnSyncPlayers
 * rebuilds the list while keeping the filter, sort and selection.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerRarityUpView : UIView
    {

        [SerializeField]
        PlayerCardList playerList;

        PlayerFilter filter;
        PlayerSortOption sort;
        /// <summary>
        /// selectedPlayer and currentProperty are always set or cleared together in OnClick_Player;
        /// the button is enabled only while currentProperty is non-null.
        /// </summary>
        Player selectedPlayer;
        RarityUpProperty currentProperty;


        public void Show()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey);

            this.filter = null;
            this.sort = null;
            this.selectedPlayer = null;
            this.currentProperty = null;

            ShowLayer();
            SetInfo();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("RarityUpBtn").onClick, OnClick_RarityUpBtn);
            EventDelegate.Add(Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);
            playerList.OnSelectionChange = OnClick_Player;
        }

        void SetInfo()
        {
            SetPlayerList();
            SetState_RarityUpBtn();
        }

        void SetPlayerList()
        {
            List<Player> targetPlayers = CommonData.players.FindAll(p => (p.PlayerOrigin.cardType == CardType.GRADE_UP) && (p.PlayerOrigin.gradeupId > 0) && (p.level >= PlayerGradeUtils.GetMaxLevel(p.PlayerOrigin.grade)) && !p.PlayerOrigin.IsAnonymous);
            // The saved filter and sort are reapplied; both are null after Show.
            playerList.Init(targetPlayers, PlayerFilterType.All, filter, sort, null);

            Find("PlayerList/Empty").SetActive(targetPlayers.Count == 0);
        }

        void SetState_RarityUpBtn()
        {
            Find<UIButton>("RarityUpBtn").isEnabled = currentProperty != null;
            // "N0" formats with group separators and no decimals, for example 12500 as "12,500"
            // under an English culture.
            Find<UILabel>("RarityUpBtn/Price/Label").text = currentProperty != null ? currentProperty.costGold.ToString("N0") : "0";
        }


        #region Event
        void OnSyncPlayers()
        {
            // The selected ID is captured before SetInfo rebuilds the list and reselected by ID
            // afterwards; 0 stands for no selection.
            long selectID = 0;
            if (selectedPlayer != null)
            {
                selectID = selectedPlayer.id;
            }

            filter = playerList.Filter;
            sort = playerList.SortOption;
            SetInfo();

            if (selectID > 0)
            {
                playerList.SelectPlayer(selectID);
            }
        }

        IEnumerator PostExcuteGradeUp(long[] materialIds)
        {
            try
            {
                Loading = true;

                // The deep clone captures the player before the request, so the result popup shows
                // the origin as it was before the change.
                var beforePlayer = ObjectCopy.DeepClone(selectedPlayer);
                using (HttpRequest req = HttpApi.PostExcuteGradeUp(selectedPlayer.id, materialIds))
                {
                    // Wait
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    var resultPlayer = HttpApiUtils.GetResponse<Player>(req);
                    UIManager.Instance.Popup<PlayerRarityUpResultPopup>().Open(beforePlayer.PlayerOrigin, resultPlayer.PlayerOrigin);
                }
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion


        #region UI Event
        void OnClick_BackBtn()
        {
            UIManager.Instance.View<PlayerManagementView>().Show();
        }

        void OnClick_RarityUpBtn()
        {
            // 골드 부족 알림
            if (currentProperty != null && CommonData.user.gold < currentProperty.costGold)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
                return;
            }

            // The material popup returns the chosen IDs through ResultParam as a long array. Only
            // OK on both this popup and the confirm popup starts the request; cancelling either
            // one leaves the screen unchanged.
            UIManager.Instance.Popup<PlayerRarityUpMaterialPopup>().Open(selectedPlayer).OnOK = (PopupState p) =>
            {
                long[] materialPlayerIds = (long[])p.ResultParam;
                var p1 = UIManager.Instance.Popup<PlayerRarityUpConfirmPopup>().Open(selectedPlayer);
                p1.OnOK = (PopupState p2) =>
                {
                    // 재료선수 넘김
                    StartCoroutine(PostExcuteGradeUp(materialPlayerIds));
                };
            };
        }

        void OnClick_HelpBtn()
        {
            UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("RarityUp_A");
        }

        void OnClick_Player()
        {
            // Only the first selected player is used.
            if (0 < playerList.Selections.Count)
            {
                selectedPlayer = playerList.Selections[0];
                currentProperty = CommonData.gameData.GetRarityUpProperty(selectedPlayer.PlayerOrigin.grade);
            }
            else
            {
                selectedPlayer = null;
                currentProperty = null;
            }

            SetState_RarityUpBtn();
        }

        internal override void OnEscapePressed()
        {
            OnClick_BackBtn();
        }
        #endregion
    }
}
