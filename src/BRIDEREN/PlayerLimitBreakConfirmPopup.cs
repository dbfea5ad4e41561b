/*
 * Asks the player to confirm a limit break. It shows what one more break adds and what it costs:
 * gold alone, or gold plus grade-specific tickets when ticket data is passed. Confirming checks
 * the ticket stock for the player's grade and returns OK only when enough tickets are held. When a
 * guide reward is passed, the gold cost reads "FREE" and a tutorial step points at the select
 * button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class PlayerLimitBreakConfirmPopup : NGUIPopup
    {
        Player targetPlayer;
        PlayerDetail playerDetail;
        LimitBreakProperty property;
        LimitPassTicketResult tickets;
        PromoteGuideReward promoteGuideReward;

        public PlayerLimitBreakConfirmPopup()
        {
        }

        public PopupState Open(Player targetPlayer, LimitBreakProperty property, LimitPassTicketResult tickets, PromoteGuideReward promoteGuideReward = null)
        {
            this.targetPlayer = targetPlayer;
            // With no property given, the one for the next break is looked up, e.g. a player at
            // limitPassCount 2 uses the entry for 3 at its grade.
            this.property = property == null ? CommonData.gameData.GetLimitBreakProperty(targetPlayer.limitPassCount + 1, targetPlayer.PlayerOrigin.grade) : property;
            this.tickets = tickets;
            this.promoteGuideReward = promoteGuideReward;

            // SetInfo uses playerDetail, which OnFirstShow assigns, so it runs after ShowLayer.
            ShowLayer();
            SetInfo();
            if (promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_LimitBreakExecute());
            }
            // The caller attaches its OK handler to the returned state.
            return state;
        }

        protected override void OnFirstShow()
        {
            playerDetail = this.Find<PlayerDetail>("Info/PlayerDetail");

            EventDelegate.Add(this.Find<UIButton>("Info/SelectBtn").onClick, OnClick_SelectBtn);
        }

        void SetInfo()
        {
            // PlayerDetail gets the player to display through its DataHolder.
            playerDetail.GetComponent<DataHolder>().Data = targetPlayer;

            SetAddEffect();
            SetStateCost();
        }

        void SetAddEffect()
        {
            GameObject go = Find("Info/AddEffect");

            // A confirmation always covers a single break, hence the fixed "+1".
            go.Find<UILabel>("LimitBreak/Label").text = "+1";
            go.Find<UILabel>("Ability").text = string.Format(Localization.Get("breakLimit_info_popup_text02"), property.addAbility);
            go.Find<UILabel>("MaxLevel").text = string.Format(Localization.Get("breakLimit_info_popup_text03"), property.addMaxLevel);
            go.Find<UILabel>("PP").text = string.Format(Localization.Get("breakLimit_info_popup_text04"), CommonData.gameData.ppProperty.limitpass);
        }

        void SetStateCost()
        {
            // The ticket row is only shown when ticket data was passed, while the gold row is
            // always shown.
            Find("Info/Cost/Ticket").SetActive(tickets != null);
            Find("Info/Cost/Gold").SetActive(true);

            if (tickets == null)
            {
                // Without tickets, the gold label shows the material gold cost, or "FREE" in
                // guide-reward mode.
                this.Find<UILabel>("Info/Cost/Gold/Amount").text = promoteGuideReward != null ? "FREE" : property.materialCostGold.ToString("N0");
            }
            else
            {
                // Only the S_RARE, SS_RARE and U_RARE grades map to a ticket count; any other
                // grade shows 0 held.
                int ticketCountByGrade = 0;
                switch (targetPlayer.PlayerOrigin.grade)
                {
                    case PlayerGrade.S_RARE:
                        ticketCountByGrade = tickets.srTicketCount;
                        break;
                    case PlayerGrade.SS_RARE:
                        ticketCountByGrade = tickets.ssrTicketCount;
                        break;
                    case PlayerGrade.U_RARE:
                        ticketCountByGrade = tickets.urTicketCount;
                        break;
                }

                // The ticket path shows ticketCostGold, not materialCostGold.
                this.Find<UILabel>("Info/Cost/Gold/Amount").text = property.ticketCostGold.ToString("N0");
                SpriteStyles.LimitBreakTicket(this.Find<UISprite>("Info/Cost/Ticket"), targetPlayer.PlayerOrigin.grade);
                // Shows cost and stock side by side, e.g. costTicket 3 with 5 held gives "3 (5)".
                this.Find<UILabel>("Info/Cost/Ticket/Amount").text = string.Format("{0} ({1})", property.costTicket, ticketCountByGrade);
            }

            // The row visibility and text widths change above, so the cost group is recentred on
            // the next update.
            this.Find<CenterAlign>("Info/Cost").RecenterOnUpdate = true;
        }

        void OnClick_SelectBtn()
        {
            // On the ticket path, each grade compares its own stock with costTicket; a shortage
            // opens the matching shortage popup and leaves this popup open.
            if (tickets != null)
            {
                int ticketCountByGrade = 0;
                switch (targetPlayer.PlayerOrigin.grade)
                {
                    case PlayerGrade.S_RARE:
                        ticketCountByGrade = tickets.srTicketCount;
                        if (ticketCountByGrade < property.costTicket)
                        {
                            NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.LimitTicket_SR);
                        }
                        else
                        {
                            OnResult(PopupResults.OK);
                        }
                        break;
                    case PlayerGrade.SS_RARE:
                        ticketCountByGrade = tickets.ssrTicketCount;
                        if (ticketCountByGrade < property.costTicket)
                        {
                            NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.LimitTicket_SSR);
                        }
                        else
                        {
                            OnResult(PopupResults.OK);
                        }
                        break;
                    case PlayerGrade.U_RARE:
                        ticketCountByGrade = tickets.urTicketCount;
                        if (ticketCountByGrade < property.costTicket)
                        {
                            NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.LimitTicket_UR);
                        }
                        else
                        {
                            OnResult(PopupResults.OK);
                        }
                        break;
                }
            }
            else
            {
                // Without tickets, the popup confirms directly; gold is not checked here.
                OnResult(PopupResults.OK);
            }
        }

        /// <summary>
        /// Waits until no tutorial scenario is active, then queues one message, a required touch on
        /// the select button, and the end step.
        /// </summary>
        IEnumerator Tutorial_LimitBreakExecute()
        {
            while (Tutorial_ScenarioPopup.IsActive) yield return null;

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            Tutorial_MentData data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_breakLimit_trigger_text07";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);
            tutorial.AddTouch(this.Find<BoxCollider>("Info/SelectBtn"));
            tutorial.AddEnd();
        }
    }
}
