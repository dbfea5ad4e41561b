/*
 * Shows this week's league level and its level rewards, and animates a change from last season's
 * level. Open shows the popup. RenderPopup then fills the level badge, the title, the fame points
 * and the reward list, and starts PlayResultAnimation. If the level changed, that coroutine plays
 * a division or level up or down clip with a sound, waits, and redraws the badge through
 * RenderCurrentLevel. It then starts SetInfo, which fades and scales the reward section in and
 * afterwards switches on the reward icon effects. OnDisable rewinds both tweens so the next
 * opening starts from their beginning.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class NB_ThisWeekLeagueLevelPopup : NGUIPopup
  {
    [SerializeField] private Animator upDownAnimator;
    [SerializeField] private TweenAlpha tweenAlpha;
    [SerializeField] private TweenScale tweenScale;
    /// <summary>
    /// Seconds used as the length of both tweens and as SetInfo's wait before the icon effects are
    /// switched on.
    /// </summary>
    [SerializeField] private float duration = 0.5f;

    public PopupState Open(NationalBattleLevelReward levelReward, Prefecture prefecture)
    {
      // Rendering runs after ShowPopup, and the method returns the base class's state field rather
      // than ShowPopup's result.
      ShowPopup();
      RenderPopup(levelReward, prefecture);
      return state;
    }

    protected override void OnFirstShow()
    {
      Find<DataGridPanel>("Info/LevelReward/List/Scroll/Data").RenderItem = OnRender_Item;
      Find<DataGridPanel>("Info/LevelReward/List/Scroll/Data").AddChildEventListener(new DataEvents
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

    void RenderPopup(NationalBattleLevelReward levelReward, Prefecture prefecture)
    {
      NationalBattleLevel currentLevel = levelReward.level;
      // The enum value picks the east or west overlay only from 6 to 10 inclusive: level value 8
      // shows the East or West icon for the prefecture, and value 5 hides the overlay.
      int value = (int)currentLevel;

      Find<UITexture>("Info/RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", currentLevel.GetTextureName());
      Find<UITexture>("Info/RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format(Localization.Get("txtNB_regionNum_{0}"), currentLevel.GetDepartment()));

      if (6 <= value && value <= 10)
      {
        Find<UITexture>("Info/RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", prefecture.GetEastNWest() == EastNWest.EAST ? "iconNB_Title_Step3_East" : "iconNB_Title_Step3_West");
        Find("Info/RegionStep/Step/EastWest").SetActive(true);
      }
      else
      {
        Find("Info/RegionStep/Step/EastWest").SetActive(false);
      }

      Find<UILabel>("Info/LevelReward/Bu").text = NationalBattleLevelUtils.GetTitleName(currentLevel, prefecture);
      Find<UILabel>("Info/Fame").text = levelReward.currentSeasonFamePoint.ToString("N0");

      Find<DataHolder>("Info/LevelReward/List/Scroll/Data").Data = levelReward.rewards;

      StartCoroutine(PlayResultAnimation(levelReward, prefecture));
    }

    private IEnumerator PlayResultAnimation(NationalBattleLevelReward levelReward, Prefecture prefecture)
    {
      // The current level is subtracted from the previous one, so a negative value means the
      // current enum value is higher. For example, before 3 and now 5 gives -2, and the code plays
      // the Down clips.
      var diffValue = (int)levelReward.beforeSeasonLevel - (int)levelReward.level;

      // When the level is unchanged, no clip plays and the coroutine goes straight to SetInfo.
      if (!levelReward.beforeSeasonLevel.Equals(levelReward.level))
      {
        // IsPlayDownUpAnimation chooses the Division clips with a 0.3 s wait; otherwise the Level
        // clips play with a 0.6 s wait. After either wait the badge is redrawn.
        if (NationalBattleLevelUtils.IsPlayDownUpAnimation(levelReward.level, levelReward.beforeSeasonLevel))
        {
          if (diffValue < 0)
          {
            upDownAnimator.Play("DivisionDown");

            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_11");

            yield return new WaitForSeconds(0.3f);

            RenderCurrentLevel(levelReward.level, prefecture);
          }
          else
          {
            upDownAnimator.Play("DivisionUp");

            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_10");

            yield return new WaitForSeconds(0.3f);

            RenderCurrentLevel(levelReward.level, prefecture);
          }
        }
        else
        {
          if (diffValue < 0)
          {
            upDownAnimator.Play("LevelDown");

            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_11");

            yield return new WaitForSeconds(0.6f);

            RenderCurrentLevel(levelReward.level, prefecture);
          }
          else
          {
            upDownAnimator.Play("LevelUp");

            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_10");

            yield return new WaitForSeconds(0.6f);

            RenderCurrentLevel(levelReward.level, prefecture);
          }
        }
      }

      // SetInfo runs as a separate coroutine, so the reward tweens start only after any level clip
      // wait has finished.
      StartCoroutine(SetInfo());
    }

    /// <summary>
    /// Applies the same 6 to 10 overlay rule as RenderPopup, then sets the step texture, and builds
    /// the number texture name as txtNB_regionNum_ followed by GetDepartment().
    /// </summary>
    private void RenderCurrentLevel(NationalBattleLevel currentLevel, Prefecture prefecture)
    {
      int value = (int)currentLevel;

      if (6 <= value && value <= 10)
      {
        Find<UITexture>("Info/RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", prefecture.GetEastNWest() == EastNWest.EAST ? "iconNB_Title_Step3_East" : "iconNB_Title_Step3_West");
        Find("Info/RegionStep/Step/EastWest").SetActive(true);
      }
      else
      {
        Find("Info/RegionStep/Step/EastWest").SetActive(false);
      }

      Find<UITexture>("Info/RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", currentLevel.GetTextureName());
      Find<UITexture>("Info/RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format("txtNB_regionNum_{0}", currentLevel.GetDepartment()));
    }

    /// <summary>
    /// Rewinds both tweens, sets their length to duration, plays them with a sound and waits the
    /// same time. The list redraw that switches on the icon effects therefore runs only after the
    /// intro ends.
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

      Find<DataGridPanel>("Info/LevelReward/List/Scroll/Data").Redraw(OnRedraw_Item);
    }

    /// <summary>
    /// A row whose item id has no ItemData returns early and is left unfilled. Otherwise the amount
    /// is shown in N0 format and its Amount/Label child is hidden.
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

    /// <summary>
    /// Callback used by Redraw; it switches on the EffectManager under the row's icon.
    /// </summary>
    void OnRedraw_Item(GameObject go, object value)
    {
      UIUtils.Find<EffectManager>(go, "Icon/Effect").Set(true);
    }
  }
}
