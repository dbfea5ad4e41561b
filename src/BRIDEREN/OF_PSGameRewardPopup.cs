/*
 * Plays an animated summary of post-season results and rewards. Open records the report and
 * colours each series icon under PostSeason by where it falls relative to the report's
 * fromSeries..toSeries range. It then shows the popup and starts PlayRewardEffect, which runs the
 * series effects, then the win/lose/draw labels, then reveals the reward grid with tweens. The
 * Close object stays hidden until that sequence ends, and the tweens are reset on disable so the
 * next opening starts from the beginning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
  public class OF_PSGameRewardPopup : NGUIPopup
  {
    /// <summary>
    /// END greys the icon and shows its Disable object, REWARDED colours it green, and NONE greys
    /// it without Disable.
    /// </summary>
    private enum RoundIconState
    {
      END,
      REWARDED,
      NONE,
    }

    [SerializeField]
    private TweenAlpha tweenAlpha;
    [SerializeField]
    private TweenScale tweenScale;

    private OfficialLeagueGameReport gameReport;

    public PopupState Open(OfficialLeagueGameReport gameReport)
    {
      this.gameReport = gameReport;

      InitPopup();
      ShowPopup();
      StartCoroutine(PlayRewardEffect());

      return state;
    }

    protected override void OnFirstShow()
    {
      Find<DataGridPanel>("Reward").RenderItem = OnRender_Item;
      Find<DataGridPanel>("Reward").AddChildEventListener(new DataEvents()
      {
        OnPress = NPBUIManager.Instance.OnPress_ItemInfo
      });
    }

    protected override void OnShow()
    {
    }

    private void OnClickCloseBtn()
    {
      Close();
    }

    private void InitPopup()
    {
      Find("Frame/Close").SetActive(false);

      var roundIconState = RoundIconState.NONE;
      // Each child's name must be an OfficialLeagueSeries member name, or Enum.Parse throws.
      // Series before fromSeries start as END, those in the inclusive range as REWARDED until
      // PlayPSEffect greys them, and later ones as NONE.
      foreach (Transform tr in Find<Transform>("PostSeason"))
      {
        var series = (OfficialLeagueSeries)System.Enum.Parse(typeof(OfficialLeagueSeries), tr.name);
        if (series < gameReport.fromSeries)
        {
          roundIconState = RoundIconState.END;
        }
        else if (series >= gameReport.fromSeries && series <= gameReport.toSeries)
        {
          roundIconState = RoundIconState.REWARDED;
        }
        else
        {
          roundIconState = RoundIconState.NONE;
        }

        SetPSIcon(roundIconState, tr.gameObject, series);
      }
    }

    /// <summary>
    /// For a range of three series, the sequence lasts about 1 + 3 × 0.15 + 0.5 + 0.2 + 0.5 + 0.3 =
    /// 2.95 seconds before the finally shows Close again.
    /// </summary>
    private IEnumerator PlayRewardEffect()
    {
      try
      {
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(PlayPSEffect());
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(PlayRoundResultEffect());
        yield return new WaitForSeconds(0.5f);

        SetRoundReward();
        yield return new WaitForSeconds(0.3f);
      }
      finally
      {
        Find("Frame/Close").SetActive(true);
      }
    }

    private IEnumerator PlayPSEffect()
    {
      // Steps through the enum's integer values from fromSeries to toSeries inclusive; each series
      // plays its effect and sound, and its icon then turns to END.
      for (int i = (int)gameReport.fromSeries; i < (int)(gameReport.toSeries + 1); ++i)
      {
        Find<EffectManager>("PostSeason/{0}", ((OfficialLeagueSeries)i).ToString()).Set(true);
        SoundManager.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_NUMBER");
        yield return new WaitForSeconds(0.1f);

        SetPSIcon(RoundIconState.END, Find("PostSeason/{0}", ((OfficialLeagueSeries)i).ToString()), (OfficialLeagueSeries)System.Enum.Parse(typeof(OfficialLeagueSeries), ((OfficialLeagueSeries)i).ToString()));
        yield return new WaitForSeconds(0.05f);
      }
    }

    private IEnumerator PlayRoundResultEffect()
    {
      // The effect is played only on the Result/Lose object, and the three result labels are
      // filled 0.2 seconds later.
      Find<EffectManager>("Result/Lose").Set(true);
      SoundManager.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_VL");
      yield return new WaitForSeconds(0.2f);

      SetRoundResult();
    }

    private void SetRoundReward()
    {
      Find<DataHolder>("Reward").Data = gameReport.gameRewards;

      // Resetting first lets the alpha and scale tweens replay from their start values over 0.5
      // seconds each.
      tweenAlpha.ResetToBeginning();
      tweenScale.ResetToBeginning();

      tweenAlpha.duration = 0.5f;
      tweenScale.duration = 0.5f;

      tweenAlpha.PlayForward();
      tweenScale.PlayForward();
      SoundManager.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_REWARD");
    }

    private void SetPSIcon(RoundIconState iconState, GameObject seriesObj, OfficialLeagueSeries series)
    {
      if(seriesObj == null)
      {
        return;
      }

      if (iconState == RoundIconState.END)
      {
        seriesObj.Find<UISprite>("Left").color = new Color32(103, 103, 103, 255);
        seriesObj.Find<UISprite>("Right").color = new Color32(103, 103, 103, 255);
        seriesObj.Find<UILabel>("Title").color = new Color32(103, 103, 103, 255);
        seriesObj.Find("Disable").SetActive(true);
      }
      else if (iconState == RoundIconState.REWARDED)
      {
        seriesObj.Find<UISprite>("Left").color = new Color32(96, 255, 0, 255);
        seriesObj.Find<UISprite>("Right").color = new Color32(96, 255, 0, 255);
        seriesObj.Find<UILabel>("Title").color = new Color32(96, 255, 0, 255);
        seriesObj.Find("Disable").SetActive(false);
      }
      else
      {
        seriesObj.Find<UISprite>("Left").color = new Color32(103, 103, 103, 255);
        seriesObj.Find<UISprite>("Right").color = new Color32(103, 103, 103, 255);
        seriesObj.Find<UILabel>("Title").color = new Color32(103, 103, 103, 255);
        seriesObj.Find("Disable").SetActive(false);
      }
    }

    private void SetRoundResult()
    {
      Find<UILabel>("Result/Win").text = gameReport.win.ToString();
      Find<UILabel>("Result/Lose").text = gameReport.lose.ToString();
      Find<UILabel>("Result/Draw").text = gameReport.draw.ToString();
    }

    /// <summary>
    /// A reward whose item data is not found is left as the row already was.
    /// </summary>
    private void OnRender_Item(GameObject go, object value)
    {
      var item = (Item)value;
      var itemData = CommonData.gameData.GetItemData(item.id);

      if (itemData != null)
      {
        go.Find<UILabel>("Amount").Text(item.amount.ToString("N0"));
        TextureStyles.ItemIcon(go.Find<UITexture>("Icon"), itemData);
      }
    }

    /// <summary>
    /// Resets the tweens when the popup is disabled, so a later Open replays them from the start.
    /// </summary>
    private void OnDisable()
    {
      tweenAlpha.ResetToBeginning();
      tweenScale.ResetToBeginning();
    }
  }
}
