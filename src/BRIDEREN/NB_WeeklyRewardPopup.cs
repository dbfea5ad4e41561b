/*
 * Shows the weekly total rank and its reward items with a fade and scale intro. Open shows the
 * popup, and RenderPopup sets the rank label and the reward list, then starts SetInfo. SetInfo
 * rewinds and plays both tweens over duration with a sound, waits that long, and then redraws the
 * list so each row's icon effect switches on. OnDisable rewinds the tweens for the next opening.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class NB_WeeklyRewardPopup : NGUIPopup
  {
    [SerializeField] private TweenAlpha tweenAlpha;
    [SerializeField] private TweenScale tweenScale;

    [SerializeField] private float duration = 0.5f;

    public PopupState Open(NationalBattleTotalRankReward totalRankReward)
    {
      ShowPopup();
      RenderPopup(totalRankReward);
      // Returns the base class's state field after rendering, not ShowPopup's result.
      return state;
    }

    protected override void OnFirstShow()
    {
      Find<DataGridPanel>("Info/RankingReward/List/Scroll/Data").RenderItem = OnRender_Item;
      Find<DataGridPanel>("Info/RankingReward/List/Scroll/Data").AddChildEventListener(new DataEvents
      {
        OnPress = NPBUIManager.Instance.OnPress_ItemInfo
      });
    }

    protected override void OnShow()
    {
    }

    private void OnDisable()
    {
      tweenAlpha.ResetToBeginning();
      tweenScale.ResetToBeginning();
    }

    void RenderPopup(NationalBattleTotalRankReward totalRankReward)
    {
      Find<UILabel>("Info/RankingReward/MyRanking").text = totalRankReward.rank.ToString();

      // The OnRender_Item callback bound in OnFirstShow draws these rows.
      Find<DataHolder>("Info/RankingReward/List/Scroll/Data").Data = totalRankReward.rewards;

      StartCoroutine(SetInfo());
    }

    /// <summary>
    /// The redraw waits for duration seconds, so the icon effects appear only after the fade and
    /// scale intro has finished.
    /// </summary>
    private IEnumerator SetInfo()
    {
      tweenAlpha.ResetToBeginning();
      tweenScale.ResetToBeginning();

      tweenAlpha.duration = duration;
      tweenScale.duration = duration;

      tweenAlpha.PlayForward();
      tweenScale.PlayForward();

      SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_15");

      yield return new WaitForSeconds(duration);

      Find<DataGridPanel>("Info/RankingReward/List/Scroll/Data").Redraw(OnRedraw_Item);
    }

    /// <summary>
    /// If an item id has no ItemData, the method returns early and leaves the row unfilled;
    /// otherwise the amount uses N0 format and Amount/Label is hidden.
    /// </summary>
    void OnRender_Item(GameObject go, object value)
    {
      Item item = (Item)value;
      ItemData data = CommonData.gameData.GetItemData(item.id);

      if (data == null) return;

      UIUtils.Find<UILabel>(go, "Amount").text = item.amount.ToString("N0");
      UIUtils.Find(go, "Amount/Label").SetActive(false);

      TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), data);

      UIUtils.Find<UILabel>(go, "Name").text = data.Name;
    }

    void OnRedraw_Item(GameObject go, object value)
    {
      UIUtils.Find<EffectManager>(go, "Icon/Effect").Set(true);
    }
  }
}
