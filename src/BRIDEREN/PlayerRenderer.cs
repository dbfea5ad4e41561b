/*
 * Draws a small player card from whichever kind of player data it receives, and opens a big card
 * popup on long press. `OnDataChange` dispatches on the runtime type; every path passes through
 * `DrawCommon`, which toggles the on/off roots and fills the name, grade, position, team frame and
 * card data. The type-specific overloads then set level, lock, status and limit-break markers.
 * Null data or an unrecognized type shows the empty "off" state.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN {
    public class PlayerRenderer : ListItem {

        public enum LongPressActions {
            None,
            BigCard,
            UnreleasableBigCard
        }

        [SerializeField]
        private GameObject on;

        [SerializeField]
        private GameObject off;

        [SerializeField]
        private UISprite teamFrame;

        [SerializeField]
        private UISprite grade;

        [SerializeField]
        private DataHolder cardData;

        [SerializeField]
        private UILabel mainPosition;

        [SerializeField]
        private UILabel playerName;

        [SerializeField]
        private GameObject status;

        [SerializeField]
        private GameObject limitBreak;

        [SerializeField]
        private UILabel limitBreakLabel;

        [SerializeField]
        private GameObject locked;

        [SerializeField]
        private GameObject selection;

        [SerializeField]
        private GameObject grayed;

        [SerializeField]
        private UILabel level;

        [SerializeField]
        private UILabel levelText;
        
        [SerializeField]
        private GameObject silhouette;

        [SerializeField]
        private GameObject penalty;

        /// <summary>
        /// Defaults to `BigCard`; lists such as `PlayerOriginCardList` overwrite it per item.
        /// </summary>
        private LongPressActions longPressAction = LongPressActions.BigCard;

        /// <summary>
        /// When false, the lineup status marker stays hidden even for players assigned to a lineup.
        /// </summary>
        public bool PlayerStatusVisible { get; set; }
        
        public bool PlayerNewStatusVisible { get; set; }

        public LongPressActions LongPressAction {
            get {
                return longPressAction;
            }
            set {
                longPressAction = value;
            }
        }

        /// <summary>
        /// Only set, never read back; a missing overlay object makes it a no-op.
        /// </summary>
        public override bool Grayed {
            set {
                if (grayed != null) {
                    grayed.SetActive (value);
                }
            }
        }

        public override bool Selected {
            set {
                if (selection != null) {
                    selection.SetActive (value);
                }
            }
        }

        private void OnEnable ()
        {
            // Clears the penalty marker so a recycled card does not keep an earlier lineup
            // player's penalty.
            if ( penalty != null ) {
                penalty.SetActive(false);
            }
        }

        private void OnDisable()
        {

        }

        internal override void OnDataChange (object value) {
            if (value != null) {
                // `LineupPlayer` is tested first, so lineup entries get the penalty marker in
                // addition to the player drawing.
                if (value is LineupPlayer) {
                    DrawCard(value as LineupPlayer);
                } else if (value is Player) {
                    DrawCard (value as Player);
                } else if (value is PlayerOrigin) {
                    DrawCard (value as PlayerOrigin);
                } else if (value is IngamePlayer) {
                    DrawCard (value as IngamePlayer);
                } else if (value is UnknownPlayer) {
                    DrawCard (value as UnknownPlayer);
                } else {
                    DrawCommon (null);
                }
            } else {
                DrawCommon (null);
            }
        }

        private void DrawCommon (PlayerOrigin playerOrigin) {
            // Exactly one of the two roots is active: "on" when there is an origin, "off"
            // otherwise.
            on.SetActive (playerOrigin != null);
            off.SetActive (playerOrigin == null);

            if (playerOrigin != null) {
                LableStyles.PlayerName (playerName, playerOrigin);
                cardData.Data = playerOrigin;
                SpriteStyles.PlayerGradeMark (grade, playerOrigin);
                mainPosition.text = I18nUtils.ToLocalizedString(playerOrigin.mainPosition, true);
                SpriteStyles.LoadSmallCardTeamFrame (teamFrame, playerOrigin.teamOrigin);
                if (silhouette != null) {
                    // The silhouette overlay appears only when the origin has a non-empty alias.
                    silhouette.SetActive(!string.IsNullOrEmpty(playerOrigin.alias));
                }
            }
        }
        
        /// <summary>
        /// LineupPlayer用のカード生成。
        /// </summary>
        private void DrawCard (LineupPlayer lineupPlayer)
        {
            // When the player cannot be found, the previous drawing stays and only the penalty
            // marker is updated.
            Player player = CommonData.FindPlayer(lineupPlayer.playerId);
            if (player != null) {
                DrawCard(player);
            }

            //ペナルティフラグ状態を代入
            penalty.SetActive(lineupPlayer.penalty);
        }

        private void DrawCard (Player player) {
            PlayerOrigin playerOrigin = player.PlayerOrigin;

            DrawCommon (playerOrigin);

            if (playerOrigin != null) {
                StopAllCoroutines ();
                bool bVisibleStatus = false;
                if (PlayerStatusVisible)
                {
                    // The status marker shows when any lineup type other than `NONE` is present;
                    // for example, [NONE, NONE] keeps it hidden.
                    if (player.lineupTypes.Count > 0)
                    {
                        foreach (LineupType lineupType in player.lineupTypes)
                        {
                            if (lineupType != LineupType.NONE)
                            {
                                bVisibleStatus = true;
                                break;
                            }
                        }
                    }
                }

                status.SetActive(bVisibleStatus);
                // The lock icon is shown only for the local user's own locked players.
                locked.SetActive (player.locked && player.IsMyPlayer);
                level.text = player.level.ToString ();
                // Green marks a maxed level, and the yellow-orange color marks any other level;
                // the label and its caption share the color.
                level.color = player.IsMaxLevel ? new Color32 (96, 255, 0, 255) : new Color32 (255, 208, 84, 255);
                levelText.color = player.IsMaxLevel ? new Color32 (96, 255, 0, 255) : new Color32 (255, 208, 84, 255);
                // The marker appears from the first limit pass; at 2 passes the label reads "+2".
                limitBreak.SetActive ((player.limitPassCount > 0));
                limitBreakLabel.text = string.Format ("+{0}", player.limitPassCount);
                // The count turns green once the limit break is maxed and stays white otherwise.
                limitBreakLabel.color = player.MaxLimitBreaked ? new Color32 (96, 255, 0, 255) : new Color32 (255, 255, 255, 255);
            }
        }

        private void DrawCard (PlayerOrigin playerOrigin) {
            DrawCommon (playerOrigin);

            if (playerOrigin != null) {
                // A bare origin has no owner progress, so every marker is reset and the level
                // shows as 1 in the non-max color.
                status.SetActive (false);
                locked.SetActive (false);
                limitBreak.SetActive (false);
                limitBreakLabel.color = new Color32 (255, 255, 255, 255);
                level.text = "1";
                level.color = new Color32 (255, 208, 84, 255);
                levelText.color = new Color32 (255, 208, 84, 255);
            }
        }
        
        private void DrawCard (UnknownPlayer player) {
            // Drawn exactly like its origin, with no player-specific markers.
            DrawCard (player.PlayerOrigin);
        }
        
        private void DrawCard (IngamePlayer player) {
            PlayerOrigin playerOrigin = player.PlayerOrigin;

            DrawCommon (playerOrigin);

            if (playerOrigin != null) {
                status.SetActive (false);
                locked.SetActive (false);
                limitBreak.SetActive (false);
                // Level text comes from the in-game player, while lock, status and limit-break
                // markers are hidden.
                level.text = player.level.ToString ();
            }
        }

        private void OnLongPress () {
            // Any action other than `None` opens the big card in the same way.
            if (LongPressAction == LongPressActions.None) {
                return;
            }

            DataHolder dataHolder = GetComponent <DataHolder> ();

            if (dataHolder.Data is Player) {

                // Own players get the normal popup; other users' players get the read-only
                // variant.
                if (((Player)dataHolder.Data).IsMyPlayer) {
                    UIManager.Instance.Popup<PlayerBigCardPopup>().Open ((Player)dataHolder.Data);
                } else {
                    UIManager.Instance.Popup<PlayerBigCardPopup>().OpenReadOnly ((Player)dataHolder.Data);
                }

            } else if (dataHolder.Data is PlayerOrigin) {
                UIManager.Instance.Popup<PlayerBigCardPopup>().Open ((PlayerOrigin)dataHolder.Data);
                
            } else if (dataHolder.Data is UnknownPlayer) {
            }
        }
    }
}
