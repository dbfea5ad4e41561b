/*
 * Lists four terms documents, and each button opens its article in the SDK viewer.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class TermsOfUsePopup : NGUIPopup
  {
    #region ÄÎ

    public PopupState Open()
    {
      return ShowPopup();
    }

    #endregion ÄÎ

    #region âã

    /// <summary>
    /// Each handler passes its SdkManager.PlugArticleId constant to ShowPlugSdk and leaves this
    /// popup open underneath.
    /// </summary>
    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/Btn_ContentsTerms").onClick, OnClick_ContentsTerms);
      EventDelegate.Add(Find<UIButton>("Info/Btn_PrivacyTerms").onClick, OnClick_PrivacyTerms);
      EventDelegate.Add(Find<UIButton>("Info/Btn_PurchaseTerms").onClick, OnClick_PurchaseTerms);
      EventDelegate.Add(Find<UIButton>("Info/Btn_TradeLawTerms").onClick, OnClick_TradeLawTerms);
    }

    private void OnClick_ContentsTerms()
    {
      SdkManager.Instance.ShowPlugSdk(SdkManager.PlugArticleId_Contents);
    }

    private void OnClick_PrivacyTerms()
    {
      SdkManager.Instance.ShowPlugSdk(SdkManager.PlugArticleId_Privacy);
    }

    private void OnClick_PurchaseTerms()
    {
      SdkManager.Instance.ShowPlugSdk(SdkManager.PlugArticleId_Purchase);
    }

    private void OnClick_TradeLawTerms()
    {
      SdkManager.Instance.ShowPlugSdk(SdkManager.PlugArticleId_TradeLaw);
    }

    #endregion âã
  }
}
