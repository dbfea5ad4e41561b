/*
 * Lets the player pick one material card for a limit break. Candidates are other cards of the same
 * person and grade as the target, excluding anonymous ones. The OK button is enabled only while
 * the selected card reports LimitBreakMaterialAvailable, and OK returns the selected player. In
 * guide-reward mode, the reward's last player is put at the head of the list and a tutorial walks
 * through selecting a card and pressing OK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class PlayerLimitBreakMaterialPopup : NGUIPopup
    {
        [SerializeField]
        PlayerCardList materialPlayerList;

        Player targetPlayer;
        Player selectedPlayer;

        List<Player> materialList;
        PromoteGuideReward promoteGuideReward;

        public PlayerLimitBreakMaterialPopup()
        {
        }

        public PopupState Open(Player targetPlayer, PromoteGuideReward promoteGuideReward = null)
        {
            this.targetPlayer = targetPlayer;
            this.promoteGuideReward = promoteGuideReward;
            // The selection is cleared on every open, so OK starts disabled until a card is
            // picked.
            selectedPlayer = null;
            ShowLayer();
            InitPopup();
            SetState_SelectBtn();
            if (promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_SelectMaterialPlayer());
            }
            return state;
        }

        void InitPopup()
        {
            InitMaterialPlayers();
            InitMaterialPlayerList();
            SetMaterialPlayers();
        }

        void InitMaterialPlayers()
        {
            // Candidates match on personCode and grade, have a different id from the target, and
            // are not anonymous.
            materialList = CommonData.players.FindAll(p => p.PlayerOrigin.personCode == targetPlayer.PlayerOrigin.personCode
                                                        && p.id != targetPlayer.id
                                                        && !p.PlayerOrigin.IsAnonymous
                                                        && p.PlayerOrigin.grade == targetPlayer.PlayerOrigin.grade);
            if(promoteGuideReward != null)
            {
                // The last entry of the reward's player list goes in front of the owned
                // candidates.
                materialList.Insert(0, promoteGuideReward.player[promoteGuideReward.player.Count - 1]);
            }
        }

        void InitMaterialPlayerList()
        {
            PlayerFilter playerFilter = new PlayerFilter(PlayerFilterType.All);
            playerFilter.grades = null;
            materialPlayerList.AvailableFilterValues = playerFilter;
            // The list is treated as single-select: the first selection is used, or null when the
            // selection is empty, which disables OK again.
            materialPlayerList.OnSelectionChange = () =>
            {
                OnClick_MaterialPlayer(materialPlayerList.Selections.Count > 0 ? materialPlayerList.Selections[0] : null);
            };
            materialPlayerList.ClearSelection();
            materialPlayerList.GetComponent<FadeInUIWidget>().FadeIn();
        }

        void SetMaterialPlayers()
        {
            // Init receives materialList, so it must already be built by InitMaterialPlayers.
            materialPlayerList.Init(materialList, PlayerFilterType.All, null, null, null);
        }

        void SetState_SelectBtn()
        {
            // OK needs both a selection and that player's LimitBreakMaterialAvailable flag.
            this.Find<UIButton>("Info/Frame/OK").isEnabled = selectedPlayer != null && selectedPlayer.LimitBreakMaterialAvailable;
        }

        void OnSyncPlayers()
        {
            // Rebuilds the candidates from CommonData.players and resets the list's selection.
            InitPopup();
        }

        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                // Only OK sets the result parameter; other results leave it as it was.
                state.ResultParam = selectedPlayer;
            }

            base.OnResult(result);
        }

        void OnClick_MaterialPlayer(Player player)
        {
            selectedPlayer = player;
            SetState_SelectBtn();
        }

        /// <summary>
        /// Shows two messages, then requires touching the list's first child and then the OK
        /// button.
        /// </summary>
        IEnumerator Tutorial_SelectMaterialPlayer()
        {
            while (Tutorial_ScenarioPopup.IsActive) yield return null;

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            Tutorial_MentData data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_breakLimit_trigger_text05";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_breakLimit_trigger_text06";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);
            tutorial.AddTouch(materialPlayerList.GetChild(0).GetComponent<BoxCollider>());
            tutorial.AddTouch(this.Find<BoxCollider>("Info/Frame/OK"));
            tutorial.AddEnd();
        }
    }
}
