/*
 * Shows the players just won from the gacha, lets the user tick some or all of them, and sends the
 * ticked ones to a release-confirm popup. Open plays a reward sound, starts with every player
 * ticked, shows the layer and calls SetInfo. SetInfo binds the grid, syncs the all-check toggle
 * and the release button, and may queue a tutorial. A tap toggles one player, a long press opens
 * its big card, and the all-check button flips the whole selection. After a confirmed release, the
 * released players leave the list and the rest are ticked again. The popup reports OK once the
 * list runs empty or when escape is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class GachaGetPlayerPopup : NGUIPopup
    {
        /// <summary>
        /// Players currently shown in the grid. Confirmed releases shrink this list.
        /// </summary>
        private List<Player> players;

        /// <summary>
        /// Players currently ticked for release. Rows show as checked when this list contains their
        /// Player.
        /// </summary>
        private List<Player> selectedPlayers;

        /// <summary>
        /// When set, SetInfo also runs the card-move tutorial.
        /// </summary>
        private bool bCardMoveStoreBox;

        /// <summary>
        /// The popup is shown with ShowLayer plus SetInfo, not ShowPopup, and the caller receives
        /// the popup's state.
        /// </summary>
        public PopupState Open(List<Player> players, bool bCardMoveStoreBox = false)
        {
            SoundManager.Instance.PlaySoundByKey("REWARD_GET_04");
            this.players = players;
            this.bCardMoveStoreBox = bCardMoveStoreBox;
            // The copy keeps later ticks and unticks from changing players, and it means every
            // player starts ticked.
            selectedPlayers = new List<Player>(players);
            // Clears any big-card id left over from an earlier opening, so OnSyncPlayers does
            // nothing until a new long press.
            showBigCardPlayerId = 0;

            ShowLayer();
            SetInfo();
            return state;
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/Data").RenderItem = OnRender_List;
            Find<DataGridPanel>("Info/Data").AddChildEventListener(new DataEvents()
            {
                OnClick = OnClick_Player,
                OnLongPress = OnLongPress_Player
            });

            EventDelegate.Add(Find<UIButton>("Info/ReleaseBtn").onClick, OnClick_ReleaseBtn);
            EventDelegate.Add(Find<UIButton>("Info/AllCheckBtn").onClick, OnClick_AllCheckBtn);
        }

        private void SetInfo()
        {
            Find<DataHolder>("Info/Data").Data = players;
            // The toggle is on only when at least one player is ticked and the ticked count equals
            // the shown count, so an empty list leaves it off.
            Find<UIToggle>("Info/AllCheckBtn/On").Set(selectedPlayers.Count > 0 && players.Count == selectedPlayers.Count);
            Find<UIButton>("Info/ReleaseBtn").isEnabled = selectedPlayers.Count > 0;

            // Every SetInfo call, including the one after a partial release, checks the tutorial
            // step and the card-move flag again.
            if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
            {
                Tutorial();
            }

            if (bCardMoveStoreBox)
            {
                Tutorial_CardMoveStoreBox();
            }
        }

        /// <summary>
        /// Id of the player whose editable big card was opened by a long press, or 0 when none is
        /// open.
        /// </summary>
        private long showBigCardPlayerId;

        /// <summary>
        /// Fetches the current copy of the long-pressed player from CommonData and puts it at the
        /// same index in both players and selectedPlayers, so the row keeps its place and its tick.
        /// It then rebinds the grid and clears the id, so a second call does nothing.
        /// </summary>
        private void OnSyncPlayers()
        {
            if (showBigCardPlayerId > 0)
            {
                var updatedPlayer = CommonData.FindPlayer(showBigCardPlayerId);

                var updatedIndex = players.FindIndex(f => f.id == showBigCardPlayerId);
                if (updatedIndex >= 0)
                {
                    players.RemoveAt(updatedIndex);
                    players.Insert(updatedIndex, updatedPlayer);
                }
                updatedIndex = selectedPlayers.FindIndex(f => f.id == showBigCardPlayerId);
                if (updatedIndex >= 0)
                {
                    selectedPlayers.RemoveAt(updatedIndex);
                    selectedPlayers.Insert(updatedIndex, updatedPlayer);
                }

                Find<DataHolder>("Info/Data").Data = players;
                showBigCardPlayerId = 0;
            }
        }

        private void OnRender_List(GameObject go, object value)
        {
            var player = (Player)value;

            // Binds the player to the row's DataHolder, which the click handlers later read back.
            go.Find<DataHolder>(string.Empty).Data = player;

            var check = selectedPlayers.Contains(player);
            go.Find<UIToggle>("CheckBox").Set(check);
            go.Find<ListItem>(string.Empty).Selected = check;

            // N표시
            go.Find("New").SetActive(player.firstPlayerOrigin == true);
        }

        /// <summary>
        /// Used for Redraw after a selection change. It updates only the check state and highlight
        /// and leaves the bound data and the New mark alone.
        /// </summary>
        private void OnRedraw_List(GameObject go, object value)
        {
            var player = (Player)value;
            var check = selectedPlayers.Contains(player);
            go.Find<UIToggle>("CheckBox").Set(check);
            go.Find<ListItem>(string.Empty).Selected = check;
        }

        private void OnClick_Player(DataEventSource source)
        {
            var holder = source as DataHolder;
            var player = (Player)holder.Data;

            // Toggles the tapped player in or out of the selection, then redraws every row's check
            // state and updates the toggle and button by the same rule as SetInfo.
            if (selectedPlayers.Contains(player))
            {
                selectedPlayers.Remove(player);
            }
            else
            {
                selectedPlayers.Add(player);
            }
            Find<DataGridPanel>("Info/Data").Redraw(OnRedraw_List);

            Find<UIToggle>("Info/AllCheckBtn/On").Set(selectedPlayers.Count > 0 && players.Count == selectedPlayers.Count);
            Find<UIButton>("Info/ReleaseBtn").isEnabled = selectedPlayers.Count > 0;
        }

        private void OnLongPress_Player(DataEventSource source)
        {
            var holder = source as DataHolder;
            var player = (Player)holder.Data;

            // Only the user's own players get the editable big card, and only then is their id
            // recorded for the later sync. Other players open read-only.
            if (player.IsMyPlayer)
            {
                showBigCardPlayerId = player.id;
                UIManager.Instance.Popup<PlayerBigCardPopup>().Open(player);
            }
            else
            {
                UIManager.Instance.Popup<PlayerBigCardPopup>().OpenReadOnly(player);
            }
        }
        
        private void OnClick_ReleaseBtn()
        {
            var popup = UIManager.Instance.Popup<PlayerReleaseConfirmPopup>();
            var state = popup.Open(selectedPlayers);
            // The handler runs only after the release is confirmed. It iterates over
            // selectedPlayers while removing from players, which is a separate list. For example,
            // with 5 shown and 2 ticked, 3 remain and are ticked again. With 2 shown and 2 ticked,
            // none remain and the popup ends with OK.
            state.OnOK = p =>
            {
                foreach (var player in selectedPlayers)
                {
                    players.Remove(player);
                }

                if (players.Count > 0)
                {
                    selectedPlayers = new List<Player>(players);
                    SetInfo();
                }
                else
                {
                    OnResult(PopupResults.OK);
                }
            };
        }
        
        private void OnClick_AllCheckBtn()
        {
            // Reads the toggle before changing it: when it is on, every tick is cleared, and when
            // it is off, every player is ticked. The toggle is then set to the opposite state.
            var check = Find<UIToggle>("Info/AllCheckBtn/On").value;
            if (check)
            {
                selectedPlayers.Clear();
            }
            else
            {
                selectedPlayers = new List<Player>(players);
            }
            Find<DataGridPanel>("Info/Data").Redraw(OnRedraw_List);

            Find<UIToggle>("Info/AllCheckBtn/On").Set(!check);
            Find<UIButton>("Info/ReleaseBtn").isEnabled = selectedPlayers.Count > 0;
        }
        
        /// <summary>
        /// Escape is treated as finishing the popup normally, with an OK result.
        /// </summary>
        internal override void OnEscapePressed()
        {
            OnResult(PopupResults.OK);
        }
        
        /// <summary>
        /// Queues three scenario lines, each pairing a talk animation played once with an idle
        /// animation that loops. It then marks the OK frame collider as the touch target, adds a
        /// callback that sends the gacha-result tutorial event, and ends the scenario.
        /// </summary>
        private void Tutorial()
        {
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_scenario_Gacha_text07";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "SmileTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "SmileIdle", loop = true });
            popup.AddMent(mentData);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_scenario_Gacha_text08";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(mentData);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_scenario_Gacha_text09";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(mentData);

            popup.AddTouch(Find<BoxCollider>("Info/Frame/OK"));
            popup.AddCallback(() => SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Gacha_Result));
            popup.AddEnd();
        }
        
        /// <summary>
        /// Same three-line scenario pattern as Tutorial, with different lines, no touch target and
        /// no event callback.
        /// </summary>
        private void Tutorial_CardMoveStoreBox()
        {
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_play_scenario_Gacha_text01";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(mentData);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_play_scenario_Gacha_text02";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(mentData);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_B;
            mentData.ment = "tutorial_play_scenario_Gacha_text03";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(mentData);

            popup.AddEnd();
        }
    }
}
