/*
 * Shows a confirmation for one league operation at a chosen level. Open stores the level and
 * operation type before calling ShowPopup, and OnShow calls SetInfo, which looks up the effect
 * data for that pair and fills the title, type, description and LP cost labels. SetInfo reads only
 * these two fields, so Open must set them before the popup is shown.
 */
using System;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class OF_OperationApplyConfirmPopup : NGUIPopup
    {
        private LeagueOperationType type;
        private int operationLevel;

        public PopupState Open(int operationLevel, LeagueOperationType type)
        {
            this.operationLevel = operationLevel;
            this.type = type;

            return ShowPopup();
        }

        override protected void OnShow()
        {
            SetInfo();
        }

        void SetInfo()
        {
            var data = CommonData.gameData.GetOF_OperationEffectProperty(operationLevel, type);
            var desc = string.Empty;

            // Operation types not listed here leave the description empty.
            switch (type)
            {
                case LeagueOperationType.ADD_FACILITY:
                    desc = string.Format(Localization.Get("League_manage_popup_text02"), data.effectValue);
                    break;
                case LeagueOperationType.IMPROVE_ROCKER:
                    desc = string.Format(Localization.Get("League_manage_popup_text03"), data.effectValue);
                    break;
                case LeagueOperationType.LEADER_PRESENT:
                case LeagueOperationType.CONCENTRATION_TRAINING:
                case LeagueOperationType.NIGHT_TRAINING:
                    var value = string.Empty;
                    // For these three operations the description stays empty when the effect data
                    // has no item.
                    if (data.item != null)
                    {
                        var itemData = CommonData.gameData.GetItemData(data.item.id);
                        // The amount gets group separators: 12500 shows as 12,500 under a culture
                        // that groups with commas.
                        value = string.Format("{0} {1:#,##0}", itemData.Name, data.item.amount);
                        desc = string.Format(Localization.Get("League_manage_popup_text06"), value);
                    }
                    break;
            }

            Find<UILabel>("Info/Title/Label").text = I18nUtils.ToLocalizedString(type);
            Find<UILabel>("Info/Type").text = string.Format(Localization.Get("League_manage_popup_text01"), I18nUtils.ToLocalizedString(type));
            Find<UILabel>("Info/Desc").text = desc;
            Find<UILabel>("Info/CostLP").text = data.costLP.ToString("N0");
        }    
    }
}
