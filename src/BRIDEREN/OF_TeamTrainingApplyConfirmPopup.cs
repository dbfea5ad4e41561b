/*
 * Confirmation popup for a team-training ability boost. Open stores the chosen ability type and
 * shows the popup, and the show hook writes the type's name, a "+N" value and a localized
 * description, all from addAbilityValue.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class OF_TeamTrainingApplyConfirmPopup : Valvador.NGUIPopup
    {
        private PlayerAbilityType type;
        [SerializeField]
        private int addAbilityValue = 1; // 증가량

        public OF_TeamTrainingApplyConfirmPopup()
        { }

        public Valvador.PopupState Open(PlayerAbilityType type)
        {
            this.type = type;

            return this.ShowPopup();
        }

        protected override void OnShow()
        {
            this.SetInfo();
        }

        private void SetInfo()
        {
            this.Find<UILabel>("Info/Type/Label").text = type.ToLocalizedString();
            this.Find<UILabel>("Info/Type/Value").text = string.Format("+{0}", addAbilityValue);
            // The localized text is a format string whose {0} gets the same increment that Value
            // shows, so the two labels always agree.
            this.Find<UILabel>("Info/Desc").text = string.Format(Localization.Get("League_teamTraining_popup_text02"), addAbilityValue);
        }
    }
}
