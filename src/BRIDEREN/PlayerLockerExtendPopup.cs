/*
 * Confirms a locker expansion from one size to the next. The diamond cost is shown and checked
 * unless an item pays for it, and OK is returned only when the cost can be met.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class PlayerLockerExtendPopup : NGUIPopup
    {
        LockerExpansion lockerExpansion;
        bool bUseItem;

        public PlayerLockerExtendPopup()
        {
        }

        public PopupState Open(bool bUseItem, LockerExpansion lockerExpansionData)
        {
            this.bUseItem = bUseItem;
            lockerExpansion = lockerExpansionData;

            // SetInfo needs only the fields set above, so it can run before ShowLayer.
            SetInfo();
            ShowLayer();

            return state;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/ExtendBtn").onClick, OnClick_ExtendBtn);
        }

        void SetInfo()
        {
            this.Find<UILabel>("Info/CurSize").text = lockerExpansion.from.ToString();
            this.Find<UILabel>("Info/NextSize").text = lockerExpansion.to.ToString();
            // When an item is used, the cost label is cleared and hidden.
            this.Find<UILabel>("Info/Cost").text = !bUseItem ? lockerExpansion.cost.ToString() : string.Empty;
            Find("Info/Cost").SetActive(!bUseItem);
        }

        void OnClick_ExtendBtn()
        {
            // Only the diamond path checks the balance; a shortage opens the diamond shortage
            // popup and leaves this popup open.
            if(!bUseItem && CommonData.user.diamond < lockerExpansion.cost)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Dia);
            }
            else
            {
                OnResult(PopupResults.OK);
            }
        }
    }
}
