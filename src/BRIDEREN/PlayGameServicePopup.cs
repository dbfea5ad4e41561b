/*
 * Shows Google Play Games controls. Open stores a callback from the opener, OnFirstShow wires the
 * three buttons and initialises the service through SdkManager, and OnShow sets the buttons from
 * Social.localUser.authenticated. After sign-in, sign-out and app resume the buttons are
 * refreshed, the stored callback runs, and the state is written to the PlayerPrefs keys GPGS_Login
 * and DISABLE_GPGS.
 */
using System;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class PlayGameServicePopup : NGUIPopup
  {
    /// <summary>
    /// Invoked with no null check after every auth change, so Open must be given a non-null action.
    /// </summary>
    private Action authUpdateCallback;

    public PopupState Open(Action updateCallback)
    {
      authUpdateCallback = updateCallback;
      return ShowPopup();
    }

    #region âã

    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/GoogleAchievementBtn").onClick, OnClick_ShowAchievement);
      EventDelegate.Add(Find<UIButton>("Info/GoogleAccountLoginBtn").onClick, OnClick_SignIn);
      EventDelegate.Add(Find<UIButton>("Info/GoogleAccountLogoutBtn").onClick, OnClick_SignOut);

      SdkManager.Instance.InitGooglePlayService();
    }

    protected override void OnShow()
    {
      UpdateUI(Social.localUser.authenticated);
    }

    /// <summary>
    /// When signed in, achievements are enabled and only logout is shown; when signed out,
    /// achievements are disabled and only login is shown.
    /// </summary>
    private void UpdateUI(bool authenticated)
    {
      if (authenticated)
      {
        Find<UIButton>("Info/GoogleAchievementBtn").isEnabled = true;
        Find("Info/GoogleAccountLoginBtn").SetActive(false);
        Find("Info/GoogleAccountLogoutBtn").SetActive(true);
      }
      else
      {
        Find<UIButton>("Info/GoogleAchievementBtn").isEnabled = false;
        Find("Info/GoogleAccountLoginBtn").SetActive(true);
        Find("Info/GoogleAccountLogoutBtn").SetActive(false);
      }
    }

    private void OnClick_SignIn()
    {
      SdkManager.Instance.SignInGooglePlayService(LoginCallback);
    }

    /// <summary>
    /// The success flag is not read; state is taken from Social.localUser, so a failed attempt
    /// records GPGS_Login as False, while DISABLE_GPGS becomes "false" either way.
    /// </summary>
    private void LoginCallback(bool success)
    {
      UpdateUI(Social.localUser.authenticated);
      authUpdateCallback();
      PlayerPrefs.SetString("GPGS_Login", Social.localUser.authenticated.ToString());
      PlayerPrefs.SetString("DISABLE_GPGS", "false");
    }

    private void OnClick_SignOut()
    {
      // The state is read right after the sign-out call, and DISABLE_GPGS is set to "true" so the
      // opt-out is stored.
      SdkManager.Instance.SignOutGooglePlayService();
      UpdateUI(Social.localUser.authenticated);
      authUpdateCallback();
      PlayerPrefs.SetString("GPGS_Login", Social.localUser.authenticated.ToString());
      PlayerPrefs.SetString("DISABLE_GPGS", "true");
    }

    private void OnClick_ShowAchievement()
    {    
      SdkManager.Instance.ShowAchievement();
    }

    /// <summary>
    /// Unity calls this with false on resume, and the state is then re-synced; DISABLE_GPGS stores
    /// the negated auth flag, so authenticated true gives "False".
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
      if (!pauseStatus)
      {
        UpdateUI(Social.localUser.authenticated); ;
        authUpdateCallback();
        PlayerPrefs.SetString("GPGS_Login", Social.localUser.authenticated.ToString());
        PlayerPrefs.SetString("DISABLE_GPGS", (!Social.localUser.authenticated).ToString());
      }
    }
    #endregion âã
  }
}
