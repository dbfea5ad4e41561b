/*
 * Two-step result popup for top league players, showing batters first and then pitchers, each with
 * its own reward list. Open stores the reward data, resets the popup to the batter step with every
 * part hidden, shows it and starts the batter coroutine. Each page coroutine renders one stat row
 * per child object, fades the page in, then reveals the rewards. It keeps the close button's
 * collider disabled until the sequence ends. The first close click switches selectPage to PITCHER
 * and runs the pitcher sequence, and the second closes the popup.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class OF_TopPlayerResultPopup : NGUIPopup
    {
        [SerializeField]
        private TweenAlpha tweenAlpha;
        [SerializeField]
        private TweenScale tweenScale;

        private OfficialLeagueTopPlayerReward topPlayerReward;
        /// <summary>
        /// Tracks which step is showing; OnClickCloseBtn reads it to choose between advancing and
        /// closing.
        /// </summary>
        private SelectPage selectPage;

        public OF_TopPlayerResultPopup()
        { }

        public PopupState Open(OfficialLeagueTopPlayerReward topPlayerReward)
        {
            this.topPlayerReward = topPlayerReward;

            // InitPopup runs before ShowPopup, so the widgets are hidden and the close collider is
            // off before the popup first appears.
            this.InitPopup();
            this.ShowPopup();
            this.SetPage();

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_TOPPLAYER_RESULT");

            // Returns the popup's state field instead of ShowPopup's result, which is discarded
            // above.
            return this.state;
        }

        protected override void OnFirstShow()
        {
            this.Find<DataGridPanel>("Reward").RenderItem = this.OnRenderReward;
            this.Find<DataGridPanel>("Reward").AddChildEventListener(new DataEvents { OnPress = NPBUIManager.Instance.OnPress_ItemInfo });
            // The redraw callback turns on each existing reward cell's EffectManager.
            this.Find<DataGridPanel>("Reward").Redraw(this.OnRedraw_Item);

            EventDelegate.Add(this.Find<UIButton>("Frame/CloseBtn").onClick, this.OnClickCloseBtn);
        }

        private void InitPopup()
        {
            this.selectPage = SelectPage.BATTER;

            this.Find<UIWidget>("TopPlayer/Batter").alpha = 0f;
            this.Find<UIWidget>("TopPlayer/Pitcher").alpha = 0f;
            this.Find("Reward").SetActive(false);
            // Turning off the collider blocks clicks until a page coroutine's finally block turns
            // it back on.
            this.Find<BoxCollider>("Frame/CloseBtn").enabled = false;

            this.HidePlayerPage();
        }

        private void SetPage()
        {
            this.HidePlayerPage();

            switch (this.selectPage)
            {
                case SelectPage.BATTER:
                    // The coroutine runs on UIManager's instance, not on this popup, so it is tied
                    // to that object's lifetime.
                    UIManager.Instance.StartCoroutine(this.ShowBatterPage());
                    break;

                default:
                    UIManager.Instance.StartCoroutine(this.ShowPitcherPage());
                    break;
            }
        }

        /// <summary>
        /// Resets both pages, the reward block and the empty-reward notice to hidden, and turns off
        /// every card effect under both Data parents before a page is drawn.
        /// </summary>
        private void HidePlayerPage()
        {
            this.Find("TopPlayer/Batter").SetActive(false);
            this.Find("TopPlayer/Pitcher").SetActive(false);
            this.Find("Reward").SetActive(false);
            this.Find("EmptyReward").SetActive(false);
            foreach (Transform dataObj in this.Find("TopPlayer/Batter/Data").transform)
            {
                dataObj.gameObject.Find<EffectManager>("Card").Set(false);
            }
            foreach (Transform dataObj in this.Find("TopPlayer/Pitcher/Data").transform)
            {
                dataObj.gameObject.Find<EffectManager>("Card").Set(false);
            }
        }

        private void RenderPlayers(bool isBatter)
        {
            // The page is chosen by name, so the Batter and Pitcher objects must share the same
            // Data layout.
            var dataParent = this.Find("TopPlayer/{0}/Data", isBatter ? "Batter" : "Pitcher");

            foreach (Transform dataObj in dataParent.transform)
            {
                // Each child under Data must be named exactly after a PlayerStatType member, or
                // Enum.Parse throws.
                var type = (PlayerStatType)Enum.Parse(typeof(PlayerStatType), dataObj.name);
                var topPlayer = isBatter ? this.topPlayerReward.batters[type] : this.topPlayerReward.pitchers[type];

                dataObj.gameObject.Find<UILabel>("Title/Label").text = type.ToLocalizedString();
                // A stat with no top player shows "-" for value and team and turns on the
                // Condition hint in place of a card.
                dataObj.gameObject.Find<UILabel>("Value").text = topPlayer != null ? this.GetPlayerStatValueString(type, topPlayer.value) : "-";
                dataObj.gameObject.Find<UILabel>("TeamName").text = topPlayer != null ? topPlayer.teamName : "-";
                // The "My" marker appears only when the top player's team id equals the current
                // user's id.
                dataObj.gameObject.Find("My").SetActive(topPlayer != null ? topPlayer.teamId == CommonData.team.userId : false);
                dataObj.gameObject.Find("Condition").SetActive(topPlayer == null);

                if (topPlayer != null)
                {
                    if (topPlayer.player != null)
                    {
                        dataObj.gameObject.Find<DataHolder>("Card").Data = topPlayer.player;
                    }
                    else
                    {
                        // With no player object, the card falls back to the origin looked up by
                        // playerOriginId.
                        dataObj.gameObject.Find<DataHolder>("Card").Data = CommonData.FindPlayerOrigin(topPlayer.playerOriginId);
                    }
                }
                else
                {
                    // Inside the Condition hint, the wr sub-object is shown only for the WR stat.
                    dataObj.gameObject.Find("Condition/wr").SetActive(type == PlayerStatType.WR);
                }
            }
        }

        /// <summary>
        /// Picks decimal places by stat: ratio stats get three and ERA/WHIP get two, after rounding
        /// with midpoints away from zero. For example, 0.25 as BA gives "0.250" and 3.456 as ERA
        /// gives "3.46". Any other stat uses the value's default ToString, so 12 gives "12".
        /// </summary>
        private string GetPlayerStatValueString(PlayerStatType type, double value)
        {
            switch (type)
            {
                case PlayerStatType.OBP:
                case PlayerStatType.SLG:
                case PlayerStatType.RISP:
                case PlayerStatType.BA:
                case PlayerStatType.WR:
                    return string.Format("{0:0.000}", Math.Round(value, 3, MidpointRounding.AwayFromZero));
                case PlayerStatType.ERA:
                case PlayerStatType.WHIP:
                    return string.Format("{0:0.00}", Math.Round(value, 2, MidpointRounding.AwayFromZero));
                default:
                    return value.ToString();
            }
        }

        private IEnumerator ShowBatterPage()
        {
            // The finally block turns the close collider back on when the iterator ends or throws.
            try
            {
                this.RenderPlayers(true);
                this.Find("TopPlayer/Batter").SetActive(true);
                this.Find<FadeInUIWidget>("TopPlayer/Batter").FadeIn(0f, 1f, 0.5f, 0f);
                // The 0.6 s wait is a little longer than the 0.5 s fade, so the rewards appear
                // only once the page is fully visible.
                yield return new WaitForSeconds(0.6f);

                this.SetRewards(this.topPlayerReward.batterRewards);
                yield return new WaitForSeconds(0.5f);
            }
            finally
            {
                this.Find<BoxCollider>("Frame/CloseBtn").enabled = true;
            }
        }

        private IEnumerator ShowPitcherPage()
        {
            // The collider is disabled again because this page starts from a close click, after
            // the batter coroutine turned it on.
            this.Find<BoxCollider>("Frame/CloseBtn").enabled = false;

            try
            {
                this.RenderPlayers(false);
                // The batter page fades out over 0.5 s, and the wait below matches it before the
                // pitcher page fades in.
                this.Find<FadeInUIWidget>("TopPlayer/Batter").FadeOut(1f, 0, 0.5f, 0f);
                yield return new WaitForSeconds(0.5f);
                this.Find("TopPlayer/Pitcher").SetActive(true);
                this.Find<FadeInUIWidget>("TopPlayer/Pitcher").FadeIn(0f, 1f, 0.5f, 0f);
                yield return new WaitForSeconds(0.6f);

                this.SetRewards(this.topPlayerReward.pitcherRewards);
                yield return new WaitForSeconds(0.5f);
            }
            finally
            {
                this.Find<BoxCollider>("Frame/CloseBtn").enabled = true;
            }
        }

        /// <summary>
        /// A null list shows the EmptyReward notice. Any non-null list, even an empty one, binds to
        /// the grid and plays the 0.5 s alpha and scale tweens with a sound.
        /// </summary>
        private void SetRewards(List<Item> rewards)
        {
            if (rewards != null)
            {
                this.Find<DataHolder>("Reward").Data = rewards;
                // The tweens are rewound before the block is activated, so a second page replays
                // the animation from the start.
                this.tweenAlpha.ResetToBeginning();
                this.tweenScale.ResetToBeginning();

                this.Find("Reward").SetActive(true);
                this.tweenAlpha.duration = 0.5f;
                this.tweenScale.duration = 0.5f;
                this.tweenAlpha.PlayForward();
                this.tweenScale.PlayForward();

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_REWARD");
            }
            else
            {
                this.Find("EmptyReward").SetActive(true);
            }
        }

        private void OnRenderReward(GameObject go, object value)
        {
            Item item = (Item)value;

            // Items without game data are skipped, so their cells keep whatever they last showed.
            var itemData = CommonData.gameData.GetItemData(item.id);
            if (itemData != null)
            {
                // N0 adds group separators with no decimals, e.g. 12000 becomes "12,000" in
                // cultures that use commas.
                go.Find<UILabel>("Amount").Text(item.amount.ToString("N0"));
                TextureStyles.ItemIcon(go.Find<UITexture>("Icon"), itemData);
                go.Find<EffectManager>(string.Empty).Set(true);
            }
        }

        private void OnRedraw_Item(GameObject go, object value)
        {
            go.Find<EffectManager>(string.Empty).Set(true);
        }

        private void OnClickCloseBtn()
        {
            switch (this.selectPage)
            {
                case SelectPage.BATTER:
                    this.selectPage = SelectPage.PITCHER;
                    this.SetPage();
                    break;

                default:
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// Pages run in declaration order; OnClickCloseBtn treats every value other than BATTER as
        /// the last page.
        /// </summary>
        private enum SelectPage
        {
            BATTER, PITCHER
        }
    }
}
