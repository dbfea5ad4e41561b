/*
 * Shows the settings menu. The static Open asks the server for the event-mode list through
 * UIManager.WaitForResponse, and opens the popup only when the response arrives, keeping the list
 * for the Event button. Each grid button is wired to a handler. A handler either opens another
 * popup over the menu, hands off to an SDK menu, a URL or a mail client, or navigates to a screen
 * and closes the menu. The friends, mailbox, gacha and shop handlers first pass themselves to
 * LineupView.ConfirmDiscard and stop when it returns true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
  public class MenuPopup : NGUIPopup
  {
    /// <summary>
    /// Set by Open(List) before ShowPopup and read by OnClick_Event, where a null or empty list
    /// means no event is running.
    /// </summary>
    private List<EventModeBridge> eventModes;

    public static void Open()
    {
      UIManager.Instance.WaitForResponse(HttpApi.GetEventModeBridge(), (List<EventModeBridge> res) =>
      {
        UIManager.Instance.Popup<MenuPopup>().Open(res);
      });
    }

    public PopupState Open(List<EventModeBridge> eventModes)
    {
      this.eventModes = eventModes;
      return ShowPopup();
    }

    #region âã는ê

    /// <summary>
    /// The PlayGameService and Coupon rows are set active here whatever their state in the prefab,
    /// so both always appear in the grid.
    /// </summary>
    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/Grid/UserInfo").onClick, OnClick_UserInfo);
      EventDelegate.Add(Find<UIButton>("Info/Grid/GameSetting").onClick, OnClick_GameSetting);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Homepage").onClick, OnClick_Homepage);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Friends").onClick, OnClick_Friends);
      EventDelegate.Add(Find<UIButton>("Info/Grid/MailBox").onClick, OnClick_MailBox);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Gacha").onClick, OnClick_Gacha);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Shop").onClick, OnClick_Shop);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Mission").onClick, OnClick_Mission);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Achievement").onClick, OnClick_Achievement);
      EventDelegate.Add(Find<UIButton>("Info/Grid/DailyStamp").onClick, OnClick_DailyStamp);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Event").onClick, OnClick_Event);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Notice").onClick, OnClick_Notice);
      EventDelegate.Add(Find<UIButton>("Info/Grid/QA").onClick, OnClick_QA);
      EventDelegate.Add(Find<UIButton>("Info/Grid/FAQ").onClick, OnClick_FAQ);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Help").onClick, OnClick_Help);
      EventDelegate.Add(Find<UIButton>("Info/Grid/TermsAndCondition").onClick, OnClick_TermsAndCondition);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Lisence").onClick, OnClick_Lisence);
      EventDelegate.Add(Find<UIButton>("Info/Grid/AcquisitionInfo").onClick, OnClick_AcquisitionInfo);
      EventDelegate.Add(Find<UIButton>("Info/Grid/PlayerAlbum").onClick, OnClick_PlayerAlbum);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Coupon").onClick, OnClick_Coupon);
      EventDelegate.Add(Find<UIButton>("Info/Grid/Clan").onClick, OnClick_Clan);

      transform.Find("Info/Grid/PlayGameService").gameObject.SetActive(true);

      transform.Find("Info/Grid/Coupon").gameObject.SetActive(true);

      // The Play Games button is wired after its row is activated, and its textures are synced to
      // the current sign-in state straight away.
      EventDelegate.Add(Find<UIButton>("Info/Grid/PlayGameService").onClick, OnClick_PlayGameService);
      UpdatePlayGameServiceButtonState();
    }

    private void OnClick_UserInfo()
    {
      NPBUIManager.Instance.Popup<UserInfoPopup>().Open();
    }

    private void OnClick_GameSetting()
    {
      NPBUIManager.Instance.Popup<GameSettingPopup>().Open();
    }

    private void OnClick_Homepage()
    {
      SdkManager.Instance.ShowPlugSdkMenu(565);
    }

    private void OnClick_Friends()
    {
      // On true, ConfirmDiscard has been given this method as its callback, so the handler
      // navigates nothing now; on false it goes to Friends and closes the menu.
      if (LineupView.ConfirmDiscard(OnClick_Friends)) { return; }
      NPBUIManager.Instance.GoToFriend();
      Close();
    }

    private void OnClick_MailBox()
    {
      if (LineupView.ConfirmDiscard(OnClick_MailBox)) { return; }
      NPBUIManager.Instance.GoToMailBox();
      Close();
    }

    private void OnClick_Gacha()
    {
      if (LineupView.ConfirmDiscard(OnClick_Gacha)) { return; }
      NPBUIManager.Instance.GoToGachaShop();
      Close();
    }

    private void OnClick_Shop()
    {
      if (LineupView.ConfirmDiscard(OnClick_Shop)) { return; }
      NPBUIManager.Instance.GoToShop();
      Close();
    }

    private void OnClick_Mission()
    {
      UIManager.Instance.Popup<DailyMissionPopup>().Open();
    }

    private void OnClick_Achievement()
    {
      AchievementPopup.Open();
    }

    private void OnClick_DailyStamp()
    {
      UIManager.Instance.Popup<DailyLoginPopup>().Open();
    }

    private void OnClick_Event()
    {
      // Opens the event bridge and closes the menu only when at least one event mode came back;
      // otherwise a toast is shown and the menu stays open.
      if (eventModes != null && eventModes.Count > 0)
      {
        EventModeBridgePopup.Open();
        Close();
      }
      else
      {
        NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_main_non_event");
      }
    }

    private void OnClick_Notice()
    {
      SdkManager.Instance.ShowPlugSdkMenu(558);
    }

    private void OnClick_QA()
    {
      string to = Localization.Get("QA_Mail");
      string subject = WWW.EscapeURL(Localization.Get("QA_Mail_Subject")).Replace("+", "%20"); ;
      // The template is filled by position: {0} team name, {1} SDK user id, {2} operating system,
      // {3} device model, {4} app version.
      string body = string.Format(Localization.Get("QA_Mail_BodyForm"), CommonData.team.name,
        SdkManager.Instance.GetUserId(),
        SystemInfo.operatingSystem,
        SystemInfo.deviceModel,
        BuildPhaseSetting.Instance.appVersion);
      var bodyEncordString = WWW.EscapeURL(body).Replace("+", "%20");
      Application.OpenURL("mailto:" + to + "?subject=" + subject + "&body=" + bodyEncordString);
    }

    private void OnClick_FAQ()
    {
      Application.OpenURL("https://support.example/hc/ja/categories/360001591872");
    }

    private void OnClick_Help()
    {
      Application.OpenURL("https://support.example/hc/ja/categories/360001591872");
    }

    private void OnClick_TermsAndCondition()
    {
      NPBUIManager.Instance.Popup<TermsOfUsePopup>().Open();
    }

    private void OnClick_Lisence()
    {
      NPBUIManager.Instance.Popup<FontLicensePopup>().Open();
    }

    private void OnClick_AcquisitionInfo()
    {
      NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
    }

    private void OnClick_PlayerAlbum()
    {
      // The album is opened first and the menu then closed, so the album is not stacked over the
      // menu.
      PlayerAlbumPopup.Open();
      Close();
    }

    private void OnClick_PlayGameService()
    {
      // Passes the texture refresh as a callback, so this menu follows sign-in or sign-out done in
      // the sub-popup.
      NPBUIManager.Instance.Popup<PlayGameServicePopup>().Open(UpdatePlayGameServiceButtonState);
    }

    /// <summary>
    /// Exactly one of the On and Off textures is active, following Social.localUser.authenticated
    /// at call time.
    /// </summary>
    private void UpdatePlayGameServiceButtonState()
    {
      Find("Info/Grid/PlayGameService/OnTexture").SetActive(Social.localUser.authenticated);
      Find("Info/Grid/PlayGameService/OffTexture").SetActive(!Social.localUser.authenticated);
    }

    private void OnClick_Coupon()
    {
      NPBUIManager.Instance.Popup<CouponPopup>().Open();
    }

    private void OnClick_Clan()
    {
      // Unlike the other navigation handlers, this one goes to Clan without a ConfirmDiscard
      // check.
      NPBUIManager.Instance.GoToClan();
      Close();
    }
    #endregion âã
  }
}
