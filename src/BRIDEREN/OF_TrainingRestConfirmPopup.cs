using UnityEngine;

namespace BRIDEREN
{
    public class OF_TrainingRestConfirmPopup : Valvador.NGUIPopup
    {
        /// <summary>
        /// Shown with thousands separators, e.g. 12500 becomes "12,500".
        /// </summary>
        int amount;

        public OF_TrainingRestConfirmPopup()
        { }

        public Valvador.PopupState Open(int amount)
        {
            this.amount = amount;

            return this.ShowPopup();
        }

        protected override void OnShow()
        {
            this.Find<UILabel>("Info/Amount").text = this.amount.ToString("N0");
        }
    }
}
