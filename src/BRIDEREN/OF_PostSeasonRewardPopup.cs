/*
 * Shows the previous season's post-season record and rewards. Open stores the
 * OfficialLeagueReward, and each show renders the win/lose/draw summary from its
 * postSeasonGameReport and binds the game and rank reward grids. Both grids use OnRenderReward and
 * the item-info press handler set up on first show.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
  public class OF_PostSeasonRewardPopup : NGUIPopup
  {
    private OfficialLeagueReward beforeSeasonReward;

    public PopupState Open(OfficialLeagueReward beforeSeasonReward)
    {
      this.beforeSeasonReward = beforeSeasonReward;

      return ShowPopup();
    }

    protected override void OnFirstShow()
    {
      Find<DataGridPanel>("Info/RewardGrid/GameReward/ItemGrid").RenderItem = OnRenderReward;
      Find<DataGridPanel>("Info/RewardGrid/GameReward/ItemGrid").AddChildEventListener(new DataEvents()
      {
        OnPress = NPBUIManager.Instance.OnPress_ItemInfo
      });

      Find<DataGridPanel>("Info/RewardGrid/RankReward/ItemGrid").RenderItem = OnRenderReward;
      Find<DataGridPanel>("Info/RewardGrid/RankReward/ItemGrid").AddChildEventListener(new DataEvents()
      {
        OnPress = NPBUIManager.Instance.OnPress_ItemInfo
      });
    }

    protected override void OnShow()
    {
      RenderResult(beforeSeasonReward);
      RenderRewards(beforeSeasonReward);
    }

    private void RenderResult(OfficialLeagueReward beforeSeasonReward)
    {
      // Games played is the sum of wins, losses and draws, so 3, 1 and 0 give 4; the localized
      // format receives the count, wins, losses and draws in that order.
      var playCount = beforeSeasonReward.postSeasonGameReport.win + beforeSeasonReward.postSeasonGameReport.lose + beforeSeasonReward.postSeasonGameReport.draw;
      Find<UILabel>("Info/Frame/Result").Text(Localization.Get("League_afterReward_common_text01"), playCount, beforeSeasonReward.postSeasonGameReport.win, beforeSeasonReward.postSeasonGameReport.lose, beforeSeasonReward.postSeasonGameReport.draw);
    }

    private void RenderRewards(OfficialLeagueReward beforeSeasonReward)
    {
      // Game rewards are bound on every show with no null or empty check.
      Find<DataHolder>("Info/RewardGrid/GameReward/ItemGrid").Data = beforeSeasonReward.postSeasonGameReport.gameRewards;

      // The rank section is shown only when a rank reward exists with a non-empty rewards list;
      // otherwise it is hidden.
      if (beforeSeasonReward.postSeasonRankReward != null)
      {
        if (beforeSeasonReward.postSeasonRankReward.rewards == null || beforeSeasonReward.postSeasonRankReward.rewards.Count == 0)
        {
          Find("Info/RewardGrid/RankReward").SetActive(false);
        }
        else
        {
          Find<DataHolder>("Info/RewardGrid/RankReward/ItemGrid").Data = beforeSeasonReward.postSeasonRankReward.rewards;
          Find("Info/RewardGrid/RankReward").SetActive(true);
        }
      }
      else
      {
        Find("Info/RewardGrid/RankReward").SetActive(false);
      }

      // The title is set whenever a rank reward exists, even when its empty list has kept the
      // section hidden.
      if (beforeSeasonReward.postSeasonRankReward != null)
      {
        Find<UILabel>("Info/RewardGrid/RankReward/Title").Text(Localization.Get("League_afterReward_text03"), beforeSeasonReward.postSeasonRankReward.rank);
      }
    }

    /// <summary>
    /// A reward whose item data is not found is left as the row already was.
    /// </summary>
    private void OnRenderReward(GameObject go, object value)
    {
      var item = (Item)value;
      var itemData = CommonData.gameData.GetItemData(item.id);

      if (itemData != null)
      {
        go.Find<UILabel>("Amount").Text(item.amount.ToString("N0"));
        TextureStyles.ItemIcon(go.Find<UITexture>("Icon"), itemData);
      }
    }
  }
}
