/*
 * Drives the national battle region picker. Show resets the selection to HOKKAIDO, builds the
 * 47-entry prefecture list, shows the layer and binds that list to the region scroll view. Each
 * selection, from a list row or from InitView, records selectedPrefecture, updates the labels and
 * starts a request for the player IDs tied to that prefecture. When the request succeeds,
 * SetFilterPlayer maps the IDs to player records, applies any non-default filter, sorts them by
 * grade and renders them. The join button chains a confirm popup and a structure popup before
 * passing selectedPrefecture to nationalBattleView. A one-time tutorial is tracked per user id in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN {
  public class NationalBattleView_SelectRegion : UILayer {

    /*===========================================================================*/
		/* VARIABLE																																	 */
		/*===========================================================================*/
    [SerializeField]
    NationalBattleView nationalBattleView = null;
    [SerializeField]
    GameObject regionRoot = null;
    /// <summary>
    /// Filled by CreateRegionList and given to the region scroll view as its data source in
    /// SetRegion.
    /// </summary>
    List<Prefecture> prefectures = new List<Prefecture>();
    /// <summary>
    /// Player IDs from the latest successful region request; replaced whole each time and read by
    /// SetFilterPlayer.
    /// </summary>
    List<long> nationalPlayerOrigins = new List<long>();
    PlayerFilterType filterType;
    /// <summary>
    /// Null until the filter popup returns a result; SetFilterPlayer treats null and IsDefault the
    /// same way, as no filtering.
    /// </summary>
    PlayerFilter filter = null;
    PlayerSortOption sortOption = null;

    /// <summary>
    /// Region the join button submits; set by InitView and by every OnSelectedRegion call.
    /// </summary>
    Prefecture selectedPrefecture;
    public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

    public void Show() {
      InitView();
      CreateRegionList();
      ShowLayer();
      SetRegion();

      // チュートリアル関連
      if(PlayerPrefs.GetString(string.Format("Tutorial_NB_SelectRegion_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId) {
        StartCoroutine(Tutorial_NB_SelectRegion());
      }
    }

    /// <summary>
		/// UILayerの初回表示時のコールバック
		/// </summary>
		protected override void OnFirstShow() {
      // ボタンイベント
      EventDelegate.Add(Find<UIButton>("Title/InfoBtn").onClick, OnClickInfoBtn);
      EventDelegate.Add(Find<UIButton>("RegionSelectBtn").onClick, OnClickRegionBtn);
      EventDelegate.Add(Find<UIButton>("JoinBtn").onClick, OnClickSelectRegionBtn);
      EventDelegate.Add(Find<UIButton>("PlayerList/Title/FilterBtn").onClick, OnClickFilterBtn);

      // 地方情報表示のスクロールビューのコールバック
      Find<DataScrollPanel>("Regions/RegionList/ScrollView/Data").OnCreateItem = OnCreateRegion;
      Find<DataScrollPanel>("Regions/RegionList/ScrollView/Data").RenderItem = OnRenderRegion;
    }

		void InitView() {
      // Each Show starts from HOKKAIDO, and OnSelectedRegion immediately requests that region's
      // players.
      selectedPrefecture = Prefecture.HOKKAIDO;

      Find<UILabel>("RegionNameField/SeletedRegionLabel").Text("NB_SelectRegion_text05", LocalizationAttribute.GetLocalizedString(selectedPrefecture));
      OnSelectedRegion(selectedPrefecture);

      SetRegionSelectArea(false);
    }

    void CreateRegionList() {
      prefectures.Clear();
      // Casts enum values 0 through 46 to Prefecture; because the list is re-sorted after each
      // add, it is ordered by GetSortNum when the loop ends.
      for(int i = 0; i < 47; i++) {
        prefectures.Add((Prefecture)i);

        prefectures.Sort((x, y) => {
          return x.GetSortNum().CompareTo(y.GetSortNum());
        });
      }
    }

    #region 地方情報の表示

    /// <summary>
		/// 地方情報を表示
		/// </summary>
		void SetRegion() {
      Find<DataHolder>("Regions/RegionList/ScrollView/Data").Data = prefectures;
    }

    IEnumerator GetNationalTeamOriginPlayers(Prefecture prefecture) {
			try {
				Loading = true;
				// Yields one frame after raising Loading and before issuing the request.
				yield return null;

				using(var req = HttpApi.GetNationalTeamOriginPlayers(prefecture)) {
					// On a request error the handler sends the user home, and the non-OK check
					// below ends the coroutine without touching the player list.
					HttpApiUtils.SetCustomErrorHandler(req, r => {
            NPBUIManager.Instance.GoToHome();
          }, false);

					while(!req.State.IsFinal())
						yield return null;

					if(!req.ResultState.IsOK())
						yield break;

					// Only a successful response replaces the IDs and refreshes the rendered list.
					nationalPlayerOrigins = HttpApiUtils.GetResponse<List<long>>(req);
          SetFilterPlayer();
				}
			} finally {
				// Runs after normal completion and after the yield break, so Loading is cleared in
				// both cases.
				Loading = false;
			}
		}

    void OnCreateRegion(GameObject go) {
      // The prefecture is read from the row's DataHolder when it is clicked, not when the row is
      // created.
      EventDelegate.Add(go.Find<UIButton>(string.Empty).onClick, () => {
        OnClickRegion((Prefecture)go.GetComponent<DataHolder>().Data);
      });
    }

    void OnRenderRegion(GameObject go, object value) {
      var prefecture = (Prefecture)value;
      go.Find<UILabel>("Text").text = LocalizationAttribute.GetLocalizedString(prefecture);
    }
    #endregion

    #region 各種ボタン

    #region プレイヤーリスト
    void RenderPlayerOrigin(List<PlayerOrigin> playerOrigins) {
			Find<DataHolder>("PlayerList/ScrollView/Data").Data = playerOrigins;
		}
		#endregion
    #region 　選択した地方の所属選手

    void OnClickRegion(Prefecture prefecture) {
      OnSelectedRegion(prefecture);
      // Choosing a row also toggles the selection area, which closes it because the row was
      // visible.
      OnClickRegionBtn();
    }

    /// <summary>
    /// 選択した地方を表示する
    /// </summary>
    /// <param name="prefecture"></param>
    void OnSelectedRegion(Prefecture prefecture) {
      selectedPrefecture = prefecture;
      // Runs on UIManager instead of this layer, so the request does not depend on this object
      // staying active. Each selection starts its own request; if several overlap, the one that
      // finishes last sets nationalPlayerOrigins.
      UIManager.Instance.StartCoroutine(GetNationalTeamOriginPlayers(prefecture));
      Find<UILabel>("RegionSelectBtn/Region").text = I18nUtils.ToLocalizedString(prefecture);
      Find<UILabel>("RegionNameField/SeletedRegionLabel").Text("NB_SelectRegion_text05", I18nUtils.ToLocalizedString(prefecture.GetProvince()));
    }
    #endregion
    #region 地方(情報)選択部分を開く/閉じるボタン
    void OnClickInfoBtn() {
      UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.NationalBattle);
    }

    void OnClickRegionBtn() {
      SetRegionSelectArea(!regionRoot.activeSelf);
    }

    /// <summary>
    /// 地方(情報)選択部分を開く/閉じる
    /// </summary>
    /// <param name="setActive"></param>
    void SetRegionSelectArea(bool setActive) {
      regionRoot.SetActive(setActive);

      // When closed the button collider is 480x48. When open it grows to 960x1480, so taps inside
      // that larger box reach OnClickRegionBtn and toggle the area shut.
      if(!setActive) {
        Find<BoxCollider>("RegionSelectBtn").size = new Vector3(480.0f, 48.0f, 0.0f);
      } else {
        Find<BoxCollider>("RegionSelectBtn").size = new Vector3(960.0f, 1480.0f, 0.0f);
      }
    }
    #endregion

    #region 地方参加ボタン
    void OnClickSelectRegionBtn() {
      var popup = UIManager.Instance.Popup<NB_RegionConfirmPopup>().Open(selectedPrefecture);
      // Joining takes two steps: OK on the confirm popup opens the structure popup, and only
      // closing that popup calls JoinNationalBattle. The event is sent at the OK step.
      popup.OnOK = (p) => {
        var popup2 = UIManager.Instance.Popup<NB_RegionStructurePopup>().Open(selectedPrefecture);
        popup2.OnClose = (q) => {
          nationalBattleView.JoinNationalBattle(selectedPrefecture);
        };
        
        SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_National_Battle_Home_Select);
      };
    }
    #endregion
    #region フィルターボタン
    void OnClickFilterBtn() {
			// Opens with the current filter, or with a new one built for filterType if none has
			// been chosen yet.
			var popup = UIManager.Instance.Popup<PlayerFilterPopup>().Open(filter ?? new PlayerFilter(filterType), PlayerFilter.Create(filterType), true);

			// The popup's result replaces the stored filter, and the current player IDs are
			// filtered again without a new request.
			popup.OnOK = p => {
				filter = popup.ResultParam;
				SetFilterPlayer();
			};
		}
    #endregion

    #region プレイヤー情報
    /// <summary>
    /// フィルターにかけられたプレイヤーリスト情報表示
    /// </summary>
    void SetFilterPlayer() {
      var players = CommonData.FindPlayerOrigins(nationalPlayerOrigins);
      if(players != null) {
        var hasCondition = (filter != null && !filter.IsDefault);
        if(hasCondition) {
          players = players.FindAll(filter.MatchesPlayerOrigin);
        }
      }

      //OVR降順に並び変える
      players.Sort((x, y) => {
        return y.grade.CompareTo(x.grade);
      });

      RenderPlayerOrigin(players);
    }

    #endregion
    #endregion

    public void Hide() {
      // Only deactivates the object. The filter and player IDs are kept, and the next Show resets
      // the selection through InitView.
      gameObject.SetActive(false);
    }

    /*===========================================================================*/
    /* TUTORIAL																																  */
    /*===========================================================================*/
    #region チュートリアル
    IEnumerator Tutorial_NB_SelectRegion() {
      // もしシナリオポップアップが表示中なら待機しておく
      while(Tutorial_ScenarioPopup.IsActive) {
        yield return null;
      }
      // 表示済みとして記録する
      PlayerPrefs.SetString(string.Format("Tutorial_NB_SelectRegion_{0}", CommonData.user.authId), CommonData.user.authId);

      var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      tutorial.Open();

      // Four lines are queued in order, each with the same talk-then-idle animation pair.
      var data = new Tutorial_MentData();
      data.type = TutorialMentType.Type_A;
      data.ment = "tutorial_scenario_NB_text03";
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
      tutorial.AddMent(data);

      data = new Tutorial_MentData();
      data.type = TutorialMentType.Type_A;
      data.ment = "tutorial_scenario_NB_text04";
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
      tutorial.AddMent(data);

      data = new Tutorial_MentData();
      data.type = TutorialMentType.Type_A;
      data.ment = "tutorial_scenario_NB_text05";
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
      tutorial.AddMent(data);

      data = new Tutorial_MentData();
      data.type = TutorialMentType.Type_A;
      data.ment = "tutorial_scenario_NB_text06";
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
      data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
      tutorial.AddMent(data);

      // After the lines, RegionSelectBtn's collider is registered as a touch step, and AddEnd ends
      // the sequence.
      tutorial.AddTouch(Find<BoxCollider>("RegionSelectBtn"));

      tutorial.AddEnd();
    }
    #endregion
  }
}
