using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 재화를 소진하는 기능에 대한 사용자 확인 창을 출력하기 위한 공용 팝업.
    /// </summary>
    public class CommonCostConfirmPopup : NGUIPopup
    {
        /// <summary>
        /// 출력에 필요한 정보.
        /// </summary>
        private CostCurrencyInfo costInfo;

        /// <summary>
        /// 팝업을 연다.
        /// 팝업의 show 이벤트가 발생하면 costInfo에 지정한 정보를 출력한다.
        /// </summary>
        /// <param name="costInfo">출력 정보.</param>
        /// <returns>팝업의 상태.</returns>
        public PopupState Open(CostCurrencyInfo costInfo)
        {
            // Stored before ShowLayer because OnShow reads costInfo to set every label.
            this.costInfo = costInfo;
            // Uses ShowLayer rather than ShowPopup and returns the current state directly.
            ShowLayer();
            return this.state;
        }

        /// <summary>
        /// 최초 출력 시 재화 항목 출력 핸들러 등록.
        /// </summary>
        protected override void OnFirstShow()
        {
            this.Find<DataTablePanel>("Info/Table").RenderItem = this.OnRender_CostItem;
        }

        /// <summary>
        /// 팝업 콘텐츠 출력 시 제목, 버튼, 설명, 재화 목록 설정.
        /// </summary>
        protected override void OnShow()
        {
            // An empty title or button key falls back to the default keys; null is not equal to
            // string.Empty, so a null key is passed on as is.
            this.Find<UILabel>("Info/Title").text = this.GetText(costInfo.title != string.Empty ? costInfo.title : "warning_message_title");
            this.Find<UILabel>("Info/OK/Label").text = this.GetText(costInfo.okBtn != string.Empty ? costInfo.okBtn : "common_button_confirm");
            this.Find<UILabel>("Info/Desc").text = this.GetText(costInfo.desc);
            this.Find<DataHolder>("Info/Table").Data = costInfo.datas;
        }

        /// <summary>
        /// 로컬리제이션 처리 된 텍스트 반환.
        /// </summary>
        /// <param name="text">텍스트</param>
        /// <returns>로컬리제이션이 적용된 텍스트</returns>
        private string GetText(string text)
        {
            // Strings that are not localization keys are shown as literal text, so callers may
            // pass keys or ready-made text.
            if (Localization.Exists(text))
            {
                return Localization.Get(text);
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// 재화 종류와 수량을 팝업UI에 그림.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="value">재화 정보</param>
        private void OnRender_CostItem(GameObject go, object value)
        {
            var data = value as CostCurrencyData;
            // A zero amount is shown as "FREE" rather than "0"; other amounts use digit grouping,
            // e.g. 12000 shows as "12,000".
            UIUtils.Find<UILabel>(go, string.Empty).text = data.amount == 0 ? "FREE" : data.amount.ToString("N0");
            UIUtils.Find<UISprite>(go, "Sprite").spriteName = CostCurrencyTypeUtils.GetSpriteName(data.type, data.param);
        }
    }
}
