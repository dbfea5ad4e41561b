/*
 * Shows the national battle reward tables as three lists: grade rewards, rank rewards and game
 * point rewards. Open() with no argument requests the reward info over HTTP through
 * UIManager.WaitForResponse and hands the reply to Open(info), which stores it and shows the
 * popup. OnFirstShow binds a render callback to each list. OnShow sorts every rank entry's
 * rewards, gives the three lists to their DataHolders and selects the first tab. Each render
 * callback fills one row from its list item and alternates two background colors by row index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Valvador;


namespace BRIDEREN
{
  public class NB_RewardInfoPopup : NGUIPopup
  {
    /// <summary>
    /// Set by Open(info) before ShowPopup so that OnShow can read it; OnShow and SortReward
    /// dereference it without a null check.
    /// </summary>
    NationalBattleRewardInfo rewardInfo;

    public NB_RewardInfoPopup() : base() { }


    public PopupState Open(NationalBattleRewardInfo info)
    {
      rewardInfo = info;
      return ShowPopup();
    }

    public void Open()
    {
      // This overload shows nothing by itself; the popup appears only when the response callback
      // passes the result to Open(info).
      UIManager.Instance.WaitForResponse<NationalBattleRewardInfo>(HttpApi.GetNationalBattleRewardInfo(), (res) => Open(res));
    }

    protected override void OnFirstShow()
    {
      Find<DataGridPanel>("Info/Grade/List/Scroll/Data").RenderItem = OnRender_GradeReward;
      Find<DataScrollPanel>("Info/Ranking/List/Scroll/Data").RenderItem = OnRender_RankingReward;
      Find<DataScrollPanel>("Info/GamePT/List/Scroll/Data").RenderItem = OnRender_GamePTReward;
    }

    protected override void OnShow()
    {
      // Sorting runs before the lists are bound, so rank rows render with their rewards already
      // ordered; the sort changes rewardInfo in place.
      SortReward();
      Find<DataHolder>("Info/Grade/List/Scroll/Data").Data = rewardInfo.levelGridRewards;
      Find<DataHolder>("Info/Ranking/List/Scroll/Data").Data = rewardInfo.rankRewards;
      Find<DataHolder>("Info/GamePT/List/Scroll/Data").Data = rewardInfo.gamePointRewards;

      // Every show starts on the first tab, whichever tab was chosen last time.
      Find<TabButtonController>("Info/TabBtn").SelectIndex = 0;
    }

    /// <summary>
    /// Sorts each rank entry's rewards in place by id, largest first, because the comparer returns
    /// -1 when A.id &gt; B.id; ids 3, 7, 5 become 7, 5, 3. A null rankRewards list or a null
    /// rewards list is skipped, and List.Sort gives no fixed order for equal ids.
    /// </summary>
    void SortReward() {
      if (rewardInfo.rankRewards == null) return; 
      for (int i = 0; i < rewardInfo.rankRewards.Count; i++)
      {
        if (rewardInfo.rankRewards[i].rewards == null) continue;
        rewardInfo.rankRewards[i].rewards.Sort((A, B) => { if (A.id > B.id) return -1; else if (A.id < B.id) return 1; else return 0; });
      }
    }
    /// <summary>
    /// A grade row's value is a whole list of NationalBattleRewardData with one entry per reward
    /// slot in the row. The row label key uses Index + 1, so row 0 reads NB_RewardInfo_Table01.
    /// </summary>
    void OnRender_GradeReward(GameObject go, object value)
    {
      List<NationalBattleRewardData> gradeReward = (List<NationalBattleRewardData>)value;

      DataHolder holder = go.GetComponent<DataHolder>();

      // Even rows get the darker color and odd rows the lighter one.
      UIUtils.Find<UISprite>(go, "RegionBgSprite").color = holder.Index % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);
      UIUtils.Find<UILabel>(go, "RegionLabel").text = Localization.Get(string.Format("NB_RewardInfo_Table0{0}", holder.Index + 1));

      List<GameObject> rewards = new List<GameObject>();

      // Collects the children Reward0, Reward1 and so on up to the first missing name, so the
      // prefab decides how many slots are drawn; a gap in the numbering ends the scan.
      int ix = 0;
      while (true)
      {
        GameObject rewardGo = UIUtils.Find(go, string.Format("RewardList/Reward{0}", ix));
        if (rewardGo != null)
        {
          rewards.Add(rewardGo);
        }
        else
        {
          break;
        }

        ix++;
      }

      for (int i = 0; i < rewards.Count; i++)
      {        
        // gradeReward needs at least one entry for each slot found, because slot i reads entry i
        // directly.
        NationalBattleRewardData rewardData = gradeReward[i];
        GameObject rewardObj = rewards[i];
        
        // Colors alternate on row index plus slot, which gives a checkerboard: row 0 slot 1 is odd
        // and light, row 1 slot 1 is even and dark.
        UIUtils.Find<UISprite>(rewardObj, "BgSprite1").color = (holder.Index + i) % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);
        UIUtils.Find<UISprite>(rewardObj, "BgSprite2").color = (holder.Index + i) % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);
        UIUtils.Find<UILabel>(rewardObj, "RegionLabel").text = string.Format(Localization.Get("NB_RewardInfo_Table05"), i+1);

        // With no rewards, this slot keeps its label and color, and its icons and grid are left as
        // they were.
        if (rewardData.rewards == null) continue;

        // Shows at most three rewards. Slots past the reward count are hidden, so two rewards show
        // Reward_0 and Reward_1 and hide Reward_2. A fourth reward is never drawn.
        for (int j = 0; j < 3; j++)
        {
          UIUtils.Find(rewardObj, "Grid/Reward_{0}", j).SetActive(j < rewardData.rewards.Count);

          if (j >= rewardData.rewards.Count) continue;

          ItemData item = CommonData.gameData.GetItemData(rewardData.rewards[j].id);

          TextureStyles.ItemIcon(UIUtils.Find<UITexture>(rewardObj, "Grid/Reward_{0}/Item", j), item);
          // Reward text is the item name followed by the amount in N0 format, so 12000 displays
          // with a group separator.
          UIUtils.Find<UILabel>(rewardObj, "Grid/Reward_{0}/RewardLabel", j).text = string.Format("{0} {1:N0}", item.Name, rewardData.rewards[j].amount);
        }

        // Makes the UIGrid lay its children out again after slots were turned on or off.
        UIUtils.Find<UIGrid>(rewardObj, "Grid").repositionNow = true;
      }      
    }

    /// <summary>
    /// The rank label is the Table01 text followed by the Table06 format with one rank when
    /// fromRank equals toRank, or else the Table07 format with both ranks. For example, 4 to 10
    /// uses Table07 with 4 and 10.
    /// </summary>
    void OnRender_RankingReward(GameObject go, object value)
    {
      NationalBattleRewardData rankingReward = (NationalBattleRewardData)value;

      DataHolder holder = go.GetComponent<DataHolder>();

      UIUtils.Find<UISprite>(go, "BgSprite1").color = holder.Index % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);
      UIUtils.Find<UISprite>(go, "BgSprite2").color = holder.Index % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);

      string text = Localization.Get("NB_RewardInfo_Table01");
      text += rankingReward.fromRank == rankingReward.toRank ? 
        string.Format(Localization.Get("NB_RewardInfo_Table06"), rankingReward.fromRank) : string.Format(Localization.Get("NB_RewardInfo_Table07"), rankingReward.fromRank, rankingReward.toRank);

      UIUtils.Find<UILabel>(go, "RankLabel").text = text;

      // With null rewards, the method returns before any slot or the grid is changed.
      if (rankingReward.rewards == null) return;

      for (int i = 0; i < 3; i++)
      {
        UIUtils.Find(go, "Grid/Reward_{0}", i).SetActive(i < rankingReward.rewards.Count);

        if (i >= rankingReward.rewards.Count) continue;

        ItemData item = CommonData.gameData.GetItemData(rankingReward.rewards[i].id);

        TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Grid/Reward_{0}/Item", i), item);
        UIUtils.Find<UILabel>(go, "Grid/Reward_{0}/RewardLabel", i).text = string.Format("{0} {1:N0}", item.Name, rankingReward.rewards[i].amount);
      }

      UIUtils.Find<UIGrid>(go, "Grid").repositionNow = true;
    }

    /// <summary>
    /// Uses the same row layout as ranking rows, but the label formats the entry's percent with
    /// Table08.
    /// </summary>
    void OnRender_GamePTReward(GameObject go, object value)
    {
      NationalBattleRewardData rankingReward = (NationalBattleRewardData)value;

      DataHolder holder = go.GetComponent<DataHolder>();

      UIUtils.Find<UISprite>(go, "BgSprite1").color = holder.Index % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);
      UIUtils.Find<UISprite>(go, "BgSprite2").color = holder.Index % 2 == 0 ? new Color32(24, 31, 37, 255) : new Color32(45, 53, 60, 255);

      UIUtils.Find<UILabel>(go, "RankLabel").text = string.Format(Localization.Get("NB_RewardInfo_Table08"), rankingReward.percent);

      if (rankingReward.rewards == null) return;

      for (int i = 0; i < 3; i++)
      {
        UIUtils.Find(go, "Grid/Reward_{0}", i).SetActive(i < rankingReward.rewards.Count);

        if (i >= rankingReward.rewards.Count) continue;

        ItemData item = CommonData.gameData.GetItemData(rankingReward.rewards[i].id);

        TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Grid/Reward_{0}/Item", i), item);
        UIUtils.Find<UILabel>(go, "Grid/Reward_{0}/RewardLabel", i).text = string.Format("{0} {1:N0}", item.Name, rankingReward.rewards[i].amount);
      }

      UIUtils.Find<UIGrid>(go, "Grid").repositionNow = true;
    }
  }
}
