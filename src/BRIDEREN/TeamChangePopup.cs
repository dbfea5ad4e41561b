/*
 * Lets the user pick a preferred team from every TeamOrigin value, sorted by GetSortOrder, and
 * saves it on the server. Grid items pass their GameObject on click, and a redraw moves the
 * Selected marker. Confirm sends HttpApi.ChangeTeam through UIManager.WaitForResponse, and only on
 * the response does it close the popup and show a toast.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
  public class TeamChangePopup : NGUIPopup
  {
    List<TeamOrigin> teamList;

    TeamOrigin currentTeam;

    TeamOrigin selectedTeam;

    #region ÄÎ

    public PopupState Open()
    {
      teamList = new List<TeamOrigin>();
      foreach (TeamOrigin team in Enum.GetValues(typeof(TeamOrigin)))
      {
        teamList.Add(team);
      }
      teamList.Sort((x, y) => x.GetSortOrder().CompareTo(y.GetSortOrder()));

      // preferedTeam is read with .Value, so it must hold a value before Open is called.
      selectedTeam = currentTeam = CommonData.team.preferedTeam.Value;

      return ShowPopup();
    }

    #endregion ÄÎ

    #region âã

    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIButton>("Info/ConfirmBtn").onClick, OnClick_ChangeTeam);

      Find<DataGridPanel>("Info/TeamGrid").OnCreateItem = (go) =>
      {
        EventDelegate.Add(go.GetComponent<UIButton>().onClick, () =>
        {
          OnClick_SelectTeam(go);
        });
      };

      Find<DataGridPanel>("Info/TeamGrid").RenderItem = OnRender_Team;
    }

    protected override void OnShow()
    {
      Find<DataHolder>("Info/TeamGrid").Data = teamList;
      // The header shows the saved team, not the selection, and clicks do not change it.
      Find<UILabel>("Info/TeamNameLabel").text = currentTeam.GetLocalizedName();
      SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/CurrentTeamSprite"), currentTeam);
    }

    private void OnRender_Team(GameObject go, object value)
    {
      TeamOrigin team = (TeamOrigin)value;
      SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "TeamSprite"), team);
      UIUtils.Find(go, "Selected").SetActive(team == selectedTeam);
    }

    private void OnClick_SelectTeam(GameObject go)
    {
      selectedTeam = (TeamOrigin)go.GetComponent<DataHolder>().Data;
      Find<DataGridPanel>("Info/TeamGrid").Redraw((gridItemGo, value) =>
      {
        UIUtils.Find(gridItemGo, "Selected").SetActive((TeamOrigin)value == selectedTeam);
      });
    }

    private void OnClick_ChangeTeam()
    {
      // An unchanged choice sends no request and leaves the popup open.
      if (selectedTeam == currentTeam)
      {
        return;
      }

      UIManager.Instance.WaitForResponse<object>(HttpApi.ChangeTeam(selectedTeam), (res) =>
      {
        Close();
        NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_userInfo_confirm_text01");
      });
    }
    #endregion âã
  }
}
