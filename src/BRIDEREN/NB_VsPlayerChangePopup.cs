/*
 * Fills the rematch confirmation text for a national battle: the gold cost, the rematches left,
 * and the user's gold before and after paying. Open renders the text first and then shows the
 * popup.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class NB_VsPlayerChangePopup : NGUIPopup
  {
    public NB_VsPlayerChangePopup() : base() { }

    public PopupState Open(NationalBattleOverview overview)
    {
      RenderPopup(overview);
      return ShowPopup();
    }

    protected override void OnFirstShow()
    {

    }

    protected override void OnShow()
    {      
    }

    void RenderPopup(NationalBattleOverview overview)
    {
      NGUIUtils.Text(Find<UILabel>("Info/Question"), Localization.Get("NB_vsPlayerChange_Pop_question"), overview.rematchGoldCost);
      NGUIUtils.Text(Find<UILabel>("Info/RemainCount"), Localization.Get("NB_vsPlayerChange_Pop_remainNum"), overview.remainRematchCount);
      // Gold after paying is clamped at zero: 100 gold with cost 30 shows 70, and 20 or 30 gold
      // with cost 30 shows 0.
      NGUIUtils.Text(Find<UILabel>("Info/GoldChange"), Localization.Get("NB_vsPlayerChange_Pop_myGold"), CommonData.user.gold, CommonData.user.gold - overview.rematchGoldCost <= 0 ? 0 : CommonData.user.gold - overview.rematchGoldCost);
    }
  }

}
