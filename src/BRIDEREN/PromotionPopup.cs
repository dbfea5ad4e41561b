/*
 * Shows event banners that have a big image, one at a time, and lets the user hide each one for
 * the rest of the day. ShowableBannerExist decides whether to show anything, and Open filters the
 * banners against a per-user refusal record read through PrefsUtils. The close handler saves
 * refusals, drops the front banner, and either shows the next one or ends. The static
 * firstLoginShowed flag is set when the popup ends, and from then on ShowableBannerExist returns
 * false for the rest of the process.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
  public class PromotionPopup : NGUIPopup
  {
    /// <summary>
    /// Formatted with the SDK user id, so each account keeps its own refusal record.
    /// </summary>
    private static readonly string prefsKey = "refused_promotion_{0}";

    private List<EventBanner> eventBanners = new List<EventBanner>();

    private static bool firstLoginShowed;

    /// <summary>
    /// Refusals hold until expireDtm; once that time has passed, the whole list is ignored.
    /// </summary>
    private class PromotionPrefs
    {
      public List<int> dayRefusedBannerIds;
      public DateTime expireDtm;
    }

    /// <summary>
    /// True when the flag is unset, some banner has a bigImageUrl, and the record is missing,
    /// expired, or lacks one such banner's id. Example: image banners 5 and 7 with unexpired
    /// refusals [5] give true through 7.
    /// </summary>
    public static bool ShowableBannerExist(List<EventBanner> banners)
    {
      if (!firstLoginShowed && banners != null)
      {
        if (banners.Exists(m => !string.IsNullOrEmpty(m.bigImageUrl)))
        {
          var prefs = PrefsUtils.GetObject<PromotionPrefs>(string.Format(prefsKey, SdkManager.Instance.GetUserId()));
          if (prefs != null)
          {
            if (prefs.expireDtm < DateTime.Now)
            {
              return true;
            }
            else
            {
              for (int i = 0; i < banners.Count; i++)
              {
                if (!string.IsNullOrEmpty(banners[i].bigImageUrl) && !prefs.dayRefusedBannerIds.Exists(m => m == banners[i].eventBannerId))
                {
                  return true;
                }
              }
            }
          }
          else
          {
            return true;
          }
        }
      }
      return false;
    }

    public PopupState Open(List<EventBanner> banners)
    {
      var prefs = PrefsUtils.GetObject<PromotionPrefs>(string.Format(prefsKey, SdkManager.Instance.GetUserId()));
      // A missing or expired record is replaced by an empty one whose expiry is already past, so
      // every image banner passes the filter below.
      if (prefs == null || prefs.expireDtm < DateTime.Now)
      {
        prefs = new PromotionPrefs();
        prefs.dayRefusedBannerIds = new List<int>();
        prefs.expireDtm = new DateTime(1970, 1, 1, 0, 0, 0);
      }

      // Banners are appended in server order; eventBanners[0] is always the one on screen.
      for (int i = 0; i < banners.Count; i++)
      {
        if (!string.IsNullOrEmpty(banners[i].bigImageUrl) && !prefs.dayRefusedBannerIds.Exists(m => m == banners[i].eventBannerId))
        {
          eventBanners.Add(banners[i]);
        }
      }
      return ShowPopup();
    }

    /// <summary>
    /// This overload adds the given banner without the image or refusal filter.
    /// </summary>
    public PopupState Open(EventBanner banner)
    {
      eventBanners.Add(banner);
      return ShowPopup();
    }

    #region âã

    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/DetailPossible/DetailButton").onClick, OnClick_Detail);
      EventDelegate.Add(Find<UIButton>("Info/DetailPossible/CloseButton").onClick, OnClick_Close);
      EventDelegate.Add(Find<UIButton>("Info/DetailImpossible/CloseButton").onClick, OnClick_Close);
    }

    protected override void OnShow()
    {
      UpdateBanner();
    }

    private void UpdateBanner()
    {
      if (eventBanners == null || eventBanners.Count == 0)
      {
        return;
      }

      NGUIUtils.Load(Find<UITexture>("Info/BannerTexture"), eventBanners[0].bigImageUrl);

      // A banner with an article or a conditional package offers Detail; package banners hide the
      // close-today checkbox, so they cannot be refused for the day.
      if (eventBanners[0].articleId > 0 || eventBanners[0].conditionalPackageType != ConditionalPackageType.NONE)
      {
        Find("Info/CheckboxCloseToday").SetActive(eventBanners[0].conditionalPackageType == ConditionalPackageType.NONE);
        Find("Info/DetailPossible").SetActive(true);
        Find("Info/DetailImpossible").SetActive(false);
      }
      else
      {
        Find("Info/CheckboxCloseToday").SetActive(true);
        Find("Info/DetailPossible").SetActive(false);
        Find("Info/DetailImpossible").SetActive(true);
      }
    }

    private void OnClick_Detail()
    {
      // Article banners open the SDK article and leave the popup open; other banners follow
      // linkTarget and end with OK.
      if (eventBanners[0].articleId > 0)
      {
        SdkManager.Instance.ShowPlugSdk(eventBanners[0].articleId);
      }
      else
      {
        NPBUIManager.Instance.MoveLinkTarget(eventBanners[0].linkTarget);
        firstLoginShowed = true;
        OnResult(PopupResults.OK);
      }
    }

    private void SaveDayRefuseBanner()
    {
      var prefs = PrefsUtils.GetObject<PromotionPrefs>(string.Format(prefsKey, SdkManager.Instance.GetUserId()));
      // An expired record is replaced, dropping earlier refusals; the new record has a null list,
      // hence the check below.
      if (prefs == null || prefs.expireDtm < DateTime.Now)
      {
        prefs = new PromotionPrefs();
      }
      if (prefs.dayRefusedBannerIds == null)
      {
        prefs.dayRefusedBannerIds = new List<int>();
      }
      if (!prefs.dayRefusedBannerIds.Exists(m => m == eventBanners[0].eventBannerId))
      {
        prefs.dayRefusedBannerIds.Add(eventBanners[0].eventBannerId);
      }
      // Tomorrow with its time of day removed is the next local midnight: a refusal at 15:30
      // expires at the coming 00:00.
      var dtm = DateTime.Now.AddDays(1);
      var time = new TimeSpan(0, dtm.Hour, dtm.Minute, dtm.Second, dtm.Millisecond);
      prefs.expireDtm = dtm.Subtract(time);

      PrefsUtils.SetObject(string.Format(prefsKey, SdkManager.Instance.GetUserId()), prefs);
    }

    private void OnClick_Close()
    {
      if (Find<UIToggle>("Info/CheckboxCloseToday").value)
      {
        SaveDayRefuseBanner();
        // The checkbox is reset with notify, so it starts unchecked for the next banner.
        Find<UIToggle>("Info/CheckboxCloseToday").Set(false, true);
      }

      // With more banners queued, the shown one is removed and the next rendered; the last close
      // sets the flag and ends with Cancel.
      if (eventBanners.Count > 1)
      {
        eventBanners.RemoveAt(0);
        UpdateBanner();
      }
      else
      {
        firstLoginShowed = true;
        OnResult(PopupResults.Cancel);
      }
    }

    #endregion âã
  }
}
