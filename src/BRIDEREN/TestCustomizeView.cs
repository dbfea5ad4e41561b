/*
 * Debug UI panel that wires its run button once, on first show, so that pressing it passes the two
 * inspector-set Customize settings, defense first and offense second, to
 * TestCustomize.CustomizeRun.
 */
using UnityEngine;

namespace BRIDEREN
{
    using Valvador;
    using Ingame;
    using UnityEngine.UI;

    public class TestCustomizeView : UIView
    {
        [SerializeField] TestCustomize testCustomize;

        [Header("[ 투수 / 수비 ]")]
        [SerializeField] Customize.Setting setting_defense;

        [Header("[ 타자 / 주자 ]")]
        [SerializeField] Customize.Setting setting_offense;

        public void Show() => ShowLayer();

        protected override void OnFirstShow()
        {
            // The handler is added in OnFirstShow, so it is registered a single time however often
            // the layer is shown again.
            EventDelegate.Add(Find<UIButton>("CustomizeRunBtn").onClick, OnClick_CustomizeRunBtn);
        }

        protected override void OnShow()
        {
        }

        void OnClick_CustomizeRunBtn()
        {
            testCustomize.CustomizeRun(setting_defense, setting_offense);
        }
    }
}
