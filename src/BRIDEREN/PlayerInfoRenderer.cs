/*
 * Shows a player's name, worth, PP, small card, skill list and characteristic in one panel. A
 * toggle button switches between Ability, Skill and Characteristic views. `OnDataChange` lets the
 * base class fill `player`/`origin` and then calls `SetInfo`, which fills every section. The
 * toggle button's page index is cast straight to `PlayerInfoToggleState`, so the button's pages
 * must follow that enum's order. The `OnChange` subscription is added in `Awake` or in the
 * `ToggleButton` setter and removed on destroy or when the button is replaced.
 */
using System;
using UnityEngine;
using Valvador;

namespace BRIDEREN {
    public class PlayerInfoRenderer : PlayerAbilityRenderer {

        [SerializeField]
        private ToggleButtonRenderer toggleBtn;

        [SerializeField]
        private DataGridPanel gridPanel;

        [SerializeField]
        private UILabel playerName;
        
        [SerializeField]
        private UILabel worth;
        
        [SerializeField]
        private UILabel pp;
        
        [SerializeField]
        private PlayerCardSlot slot;

        /// <summary>
        /// Drives which child groups `SetViewState` shows.
        /// </summary>
        private PlayerInfoToggleState toggleState;

        public PlayerRenderer Card {
            get {
                return slot.Card;
            }
        }
        
        /// <summary>
        /// Assigning the state immediately updates which sections are visible.
        /// </summary>
        public PlayerInfoToggleState ToggleState {
            get {
                return toggleState;
            }
            set {
                toggleState = value;
                SetViewState ();
            }
        }

        public ToggleButtonRenderer ToggleButton {
            get {
                return toggleBtn;
            }
            set {
                // Reassigning the same button is ignored, so its handler is never subscribed
                // twice.
                if (toggleBtn != value) {
                    if (toggleBtn != null) {
                        toggleBtn.OnChange -= OnStateChange_ToggleBtn;
                    }

                    toggleBtn = value;

                    if (toggleBtn != null) {
                        toggleBtn.OnChange += OnStateChange_ToggleBtn;
                    }
                    
                    if (toggleBtn != null) {
                        // Syncs the view to whatever page the new button is already on.
                        ToggleState = (PlayerInfoToggleState)toggleBtn.CurPage;
                    }
                }
            }
        }
        
        private void Awake ()
        {
            if (toggleBtn != null)
            {
                // The button gets one page per enum value; for three states it gets pages 0 to 2.
                toggleBtn.Set (Enum.GetValues(typeof(PlayerInfoToggleState)).Length);
                toggleBtn.OnChange += OnStateChange_ToggleBtn;
            }
            if (gridPanel != null) {
                // Each skill item in the grid opens skill info when pressed.
                gridPanel.AddChildEventListener (new DataEvents () { OnPress = NPBUIManager.Instance.OnPress_SkillInfo });
            }
        }

        internal override void OnDataChange (object value) {
            base.OnDataChange (value);
            SetInfo ();
        }
        
        protected override void OnDestoryDataRenderer () {
            if (toggleBtn != null) {
                toggleBtn.OnChange -= OnStateChange_ToggleBtn;
            }
        }
        
        protected void SetInfo ()
        {
            // With neither a player nor an origin there is nothing to show, so labels keep their
            // previous text.
            if (player == null && origin == null) {
                return;
            }

            SetPlayerSamllCard ();

            if (playerName != null) {
                // An owned player's display name takes precedence over the origin's.
                playerName.text = player != null ? player.DisplayName : origin.DisplayName;
            }

            if (worth != null) {
                worth.text = origin.value.ToString ();
            }

            if (pp != null) {
                if (player != null) {
                    // The lineup position passed to `GetPP` depends on the player's slot in a
                    // lineup; null means PP is computed without one.
                    LineupPosition? pos = null;
                    if ((LineupBuilder == null) && (lineupDataHolder != null)) {
                        // Caches the builder from the data holder the first time one is needed.
                        LineupBuilder = lineupDataHolder.Builder;
                    }
                    if (LineupBuilder != null) {
                        pos = LineupBuilder.GetLineupPosition (player.id);
                    } else if (lineupDataHolder == null) {
                        pos = null;
                    } else {
                        pos = lineupDataHolder.Builder.GetLineupPosition (player.id);
                    }
                    // "N0" formats with group separators and no decimals, for example 12345
                    // becomes "12,345" in an invariant-style culture.
                    pp.text = player.GetPP (pos).ToString ("N0");   
                } else {
                    pp.text = origin.GetPP ().ToString ("N0");   
                }
            }

            SetSkillInfo();
            SetCharacteristicInfo();
            
            if (toggleBtn != null) {
                // Redraws the toggle button after the data changes.
                toggleBtn.Draw ();
            }
        }

        protected void SetPlayerSamllCard () {
            if (slot != null) {
                // A lineup player is resolved to a full player record, through the lineup data
                // holder when present and otherwise through `CommonData`.
                if (lineupPlayer != null) {
                    if (lineupDataHolder != null) {
                        slot.Card.GetComponent<DataHolder> ().Data = lineupDataHolder.FindPlayer (lineupPlayer.playerId);
                    } else {
                        slot.Card.GetComponent<DataHolder> ().Data = CommonData.FindPlayer (lineupPlayer.playerId);
                    }
                } else if (player != null) {
                    slot.Card.GetComponent<DataHolder> ().Data = player;
                } else if (origin != null) {
                    slot.Card.GetComponent<DataHolder> ().Data = origin;
                }
            }
        }

        private void SetSkillInfo()
        {
            if (gridPanel != null) {
                if (player != null) {
                    var skillDatas = player.GetPlayerSkillDatas();
                    // The "Empty" placeholder is shown only when the player has no skills.
                    Find ("SkillInfo/List/Empty").SetActive(skillDatas.Count == 0);

                    gridPanel.gameObject.GetComponent<DataHolder>().Data = skillDatas;
                } else {
                    // Clearing the grid's data keeps skills from a previous player from showing
                    // for an origin-only entry.
                    gridPanel.gameObject.GetComponent<DataHolder>().Data = null;
                }
            }
        }

        private void SetCharacteristicInfo()
        {
            GameObject go = Find ("CharacteristicInfo");
            CharacteristicProperty characteristicProperty = null;
            if (player != null && player.characteristic != null)
            {
                characteristicProperty = CommonData.gameData.GetCharacteristicProperty(player.characteristic.Value);
            }
            // Without a player or without a characteristic, both name and description show "-".
            UIUtils.Find<UILabel>(go, "Name").text = characteristicProperty != null ? characteristicProperty.Name : "-";
            UIUtils.Find<UILabel>(go, "Desc").text = characteristicProperty != null ? characteristicProperty.Desc : "-";
        }

        private void SetViewState ()
        {
            // The Ability state shows both the default and the ability groups; every other group
            // appears only for its own state.
            Find ("DefaultInfo").SetActive (toggleState == PlayerInfoToggleState.Ability);
            Find ("AbilityInfo").SetActive (toggleState == PlayerInfoToggleState.Ability);
            Find ("SkillInfo").SetActive (toggleState == PlayerInfoToggleState.Skill);
            Find ("CharacteristicInfo").SetActive (toggleState == PlayerInfoToggleState.Characteristic);
        }

        public void SetActiveToggleButton (bool bActive)
        {
            if (toggleBtn != null) {
                toggleBtn.gameObject.SetActive (bActive);
            }
        }

        private void OnStateChange_ToggleBtn (int page)
        {
            ToggleState = (PlayerInfoToggleState)page;
        }
    }
}
