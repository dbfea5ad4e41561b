/*
 * Lets the user pick a prefecture and hands the choice back to the opener without calling the
 * server. Open lists every Prefecture value except NONE, sorted by GetSortNum, and starts with
 * both current and selected set to the team's prefecture. Clicking a grid item changes the
 * selection and redraws the On/Off states. Confirm ends with OK and puts the selection in
 * state.ResultParam.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
  public class RegionChangePopup : NGUIPopup
  {
    List<Prefecture> regionList;

    Prefecture currentPrefecture;

    Prefecture selectedPrefecture;

    #region ÄÎ

    public PopupState Open()
    {
      regionList = new List<Prefecture>();
      foreach (Prefecture region in Enum.GetValues(typeof(Prefecture)))
      {
        if (region == Prefecture.NONE) { continue; }
        regionList.Add(region);
      }

      regionList.Sort((x, y) => x.GetSortNum().CompareTo(y.GetSortNum()));

      // Current and selected start equal, so the confirm button stays disabled until a different
      // region is picked.
      currentPrefecture = selectedPrefecture = CommonData.team.prefecture;

      return ShowPopup();
    }

    #endregion ÄÎ

    #region âã

    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/ConfirmBtn").onClick, OnClick_ChangeRegion);

      // Each created item gets a click handler that passes the item's own GameObject, whose
      // DataHolder carries its Prefecture value.
      Find<DataGridPanel>("Info/RegionList/Scroll/Grid").OnCreateItem = (go) =>
      {
        EventDelegate.Add(go.GetComponent<UIButton>().onClick, () =>
        {
          OnClick_SelectRegion(go);
        });
      };

      Find<DataGridPanel>("Info/RegionList/Scroll/Grid").RenderItem = OnRender_Region;
    }

    protected override void OnShow()
    {
      Find<DataHolder>("Info/RegionList/Scroll/Grid").Data = regionList;
      Find<UILabel>("Info/CurrentRegionLabel").text = currentPrefecture.ToLocalizedString();
      Find<UILabel>("Info/TargetRegionLabel").text = selectedPrefecture.ToLocalizedString();
      Find<UIButton>("Info/ConfirmBtn").isEnabled = (selectedPrefecture != currentPrefecture);
    }

    private void OnRender_Region(GameObject go, object value)
    {
      Prefecture region = (Prefecture)value;
      UIUtils.Find<UILabel>(go, "On/Label").text = region.ToLocalizedString();
      UIUtils.Find<UILabel>(go, "Off/Label").text = region.ToLocalizedString();
      UIUtils.Find(go, "On").SetActive(region == selectedPrefecture);
      UIUtils.Find(go, "Off").SetActive(!(region == selectedPrefecture));
    }

    private void OnClick_SelectRegion(GameObject go)
    {
      selectedPrefecture = (Prefecture)go.GetComponent<DataHolder>().Data;

      Find<UILabel>("Info/TargetRegionLabel").text = selectedPrefecture.ToLocalizedString();

      // Only the On/Off children of existing items are toggled; their labels are left as rendered.
      Find<DataGridPanel>("Info/RegionList/Scroll/Grid").Redraw((gridItemGo, value) =>
      {
        UIUtils.Find(gridItemGo, "On").SetActive((Prefecture)value == selectedPrefecture);
        UIUtils.Find(gridItemGo, "Off").SetActive(!((Prefecture)value == selectedPrefecture));
      });

      Find<UIButton>("Info/ConfirmBtn").isEnabled = (selectedPrefecture != currentPrefecture);
    }

    private void OnClick_ChangeRegion()
    {
      // A team that has no prefecture gets a message popup and no result.
      if (currentPrefecture == Prefecture.NONE)
      {
        NPBUIManager.Instance.MessagePopup.Open("RegionChangePop_txt04", /*buy*/false, /*overlap*/false, string.Empty, string.Empty);
        return;
      }

      if (currentPrefecture == selectedPrefecture)
      {
        return;
      }

      OnResult(PopupResults.OK);
    }

    protected override void OnResult(PopupResults result)
    {
      // An OK with no change returns before base.OnResult; otherwise the selected region becomes
      // the result parameter.
      if (result == PopupResults.OK)
      {
        if (currentPrefecture == selectedPrefecture)
        {
          return;
        }

        Prefecture region = selectedPrefecture;
        state.ResultParam = region;
      }
      base.OnResult(result);
    }
    #endregion âã
  }
}
