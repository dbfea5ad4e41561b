/*
 * Confirms a card re-training and lets the user pay with tickets or diamonds. OnShow fills in both
 * costs, the step and the ability bonus, and disables the ticket button when tickets are short.
 * Each button checks its funds again, records the cost type and completes with OK, which returns
 * that TrainingCostType in ResultParam. If diamonds are short, the shortage popup opens instead.
 */
using Valvador;
namespace BRIDEREN
{
    public class PlayerReTrainingConfirmPopup : NGUIPopup
    {
		private Training training;
		private int haveTicket;

		private TrainingCostType costType;

		public PlayerReTrainingConfirmPopup()
		{
		}

		public PopupState Open(Training training, int haveTicket)
		{
			this.training = training;
			this.haveTicket = haveTicket;

			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(this.Find<UIButton>("Info/TicketBtn").onClick, OnClick_TicketBtn);
			EventDelegate.Add(this.Find<UIButton>("Info/DiamondBtn").onClick, OnClick_DiamondBtn);
		}

		protected override void OnShow()
		{
			this.Find<UILabel>("Info/TicketAmount").text = this.training.retrainingTicketCost.ToString("N0");
			this.Find<UILabel>("Info/Amount").text = this.training.cost.ToString("N0");

			this.Find<UILabel>("Info/Step").text = string.Format("STEP {0}", this.training.step);

			// Stays empty when the training has no ability type. Otherwise it reads like "Name+2".
			var ability = string.Empty;
			if (this.training.abilityType != null)
			{
				var abilityName = this.training.abilityType.Value.ToLocalizedString();
				ability += string.Format("{0}+{1}", abilityName, this.training.abilityValue);
			}
			this.Find<UILabel>("Info/Ability").text = ability;

			// For example, with 1 ticket held and a cost of 2, the button is disabled.
			this.Find<UIButton>("Info/TicketBtn").isEnabled = this.haveTicket >= this.training.retrainingTicketCost;
		}

		protected override void OnResult(PopupResults result)
		{
			if (result == PopupResults.OK)
			{
				// costType was set by whichever button completed the popup.
				this.state.ResultParam = this.costType;
			}
			base.OnResult(result);
		}

		private void OnClick_TicketBtn()
		{
			// Checked again here, not only by the button's enabled state.
			if (this.haveTicket >= this.training.retrainingTicketCost)
			{
				this.costType = TrainingCostType.TICKET;
				OnResult(PopupResults.OK);
			}
		}

		private void OnClick_DiamondBtn()
		{
			if (this.training.cost <= CommonData.user.diamond)
			{
				this.costType = TrainingCostType.DIAMOND;
				OnResult(PopupResults.OK);
			}
			else
			{
				NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Dia);
			}
		}
    }
}
