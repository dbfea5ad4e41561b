/*
 * Drives a team training screen where the user spends separate batter and pitcher points to raise
 * each ability one step at a time, then saves. The last server state is kept in teamTraining.
 * trainingAbility is a working copy, and point_B and point_P are the points still left. All three
 * are reloaded together from each server response or by Refresh. Each press on an ability button
 * subtracts the next step's cost and adds one level. Holding the button repeats the step from
 * Update every dealyTime seconds while training remains possible. Save posts the working copy,
 * Reset All posts a reset after confirmation, and both redraw from the response.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN {

    /// <summary>
    /// 팀 트레이닝
    /// </summary>
    public class OfficialLeagueView_Training : UILayer {

        /// <summary>
        /// Receives the Back button so it can return to the previous state.
        /// </summary>
        [SerializeField] private OfficialLeagueView officialLeagueView;
        /// <summary>
        /// The per-ability level cap. A value at or above it shows MAX, disables its button and
        /// fills the progress bar.
        /// </summary>
        [SerializeField] private int maxAbilityValue = 9;
        /// <summary>
        /// Seconds between repeated steps while a training button is held.
        /// </summary>
        [SerializeField] private float dealyTime = 0.3f;

        /// <summary>
        /// The last state received from the server. Its trainingAbility holds the saved levels and
        /// is never changed by presses, only by responses.
        /// </summary>
        private OfficialLeagueTeamTraining teamTraining;
        private PlayerAbility trainingAbility;
        private int point_B;        //타자 트레이닝 가능포인트
        private int point_P;        //투수 트레이닝 가능포인트

        /// <summary>
        /// A value of 0 means no hold is in progress. Otherwise it is the time of the last step,
        /// which Update measures against.
        /// </summary>
        private float checkTime;    //트레이닝 버튼을 누른 시간
        private GameObject pressingObj = null;  //현재 누르고 있는 트레이닝 버튼

        #region UI

        public override UILayerTypes LayerType {
            get { return UILayerTypes.Default; }
        }

        // APP EDITOR ------------------

        public void Show() {
            // The coroutine runs on UIManager rather than on this layer, and the layer is shown
            // only later, in ShowInfo, after the data arrives.
            UIManager.Instance.StartCoroutine(GetOF_TeamTraining());
        }

        private void ShowInfo() {
            Find("Training/ToolTip").SetActive(false);
            ShowLayer();
        }

        protected override void OnFirstShow() {
            foreach (PlayerAbilityType enumData in System.Enum.GetValues(typeof(PlayerAbilityType))) {
                // Button paths are built from Batter or Pitcher plus the enum name.
                // OnPress_TrainingBtn later parses the button's parent name back into the enum, so
                // object names must match enum names.
                UIEventListener.Get(Find("Training/{0}/{1}/Btn", (PlayerAbilityTypeUtils.IsBatterAbility(enumData) ? "Batter" : "Pitcher"), enumData.ToString())).onPress += OnPress_TrainingBtn;
            }

            UIEventListener.Get(Find("HelpBtn")).onPress += OnPress_HelpBtn;
            EventDelegate.Add(this.Find<UIButton>("Buttons/ResetAllBtn").onClick, OnClick_ResetAllBtn);
            EventDelegate.Add(this.Find<UIButton>("Buttons/RefreshBtn").onClick, OnClick_RefreshBtn);
            EventDelegate.Add(this.Find<UIButton>("Buttons/SaveBtn").onClick, OnClick_SaveBtn);
            EventDelegate.Add(this.Find<UIButton>("Buttons/BackBtn").onClick, OnClick_BackBtn);
        }

        protected override void OnShow() {
            SetInfo();

            // The key is per account and the stored value is the account id, so the guide appears
            // once per account on this device.
            if (PlayerPrefs.GetString(string.Format("TutorialGuide_OF_TeamTraining_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId) {
                PlayerPrefs.SetString(string.Format("TutorialGuide_OF_TeamTraining_{0}", CommonData.user.authId), CommonData.user.authId);

                NPBUIManager.Instance.TutorialGuide_OF_TeamTraining();
            }
        }

        private void Update() {
            if (this.checkTime > 0) {
                IsLongPressTrainingBtn();
            }
        }

        // LOGIC EDITOR --------------------

        private void SetInfo() {
            var obj_Training = Find("Training");

            //타자
            UIUtils.Find<UILabel>(obj_Training, "Batter/TopInfo/TrainingState").text = string.Format(Localization.Get("League_teamTraining_batter"), trainingAbility.BatterAbility.Total, teamTraining.totalAbilityLimit);
            UIUtils.Find<UILabel>(obj_Training, "Batter/TopInfo/CurPoint").text = point_B.ToString();

            //투수
            UIUtils.Find<UILabel>(obj_Training, "Pitcher/TopInfo/TrainingState").text = string.Format(Localization.Get("League_teamTraining_pitcher"), trainingAbility.PitcherAbility.Total, teamTraining.totalAbilityLimit);
            UIUtils.Find<UILabel>(obj_Training, "Pitcher/TopInfo/CurPoint").text = point_P.ToString();

            //트레이닝 내
            foreach (PlayerAbilityType enumData in System.Enum.GetValues(typeof(PlayerAbilityType))) {
                SetTrainingInfo(enumData);
            }

            SetState_Buttons();
        }

        private void SetTrainingInfo(PlayerAbilityType type) {
            bool isBatter = PlayerAbilityTypeUtils.IsBatterAbility(type);
            GameObject obj_Type = (isBatter ? Find("Training/Batter") : Find("Training/Pitcher"));
            // The current value is the working copy, including unsaved presses. The origin value
            // is the saved level, which is shown as the lower progress bar.
            int curAbilityValue = PlayerAbilityTypeUtils.GetValue(trainingAbility, type);
            int originAbilityValue = PlayerAbilityTypeUtils.GetValue(teamTraining.trainingAbility, type);

            if (curAbilityValue < maxAbilityValue) {
                // The cost is for the next level. For example, at +3 the button shows the cost of
                // level 4.
                int cost = CommonData.gameData.GetOF_TrainingCost(curAbilityValue + 1);

                UIUtils.Find<UILabel>(obj_Type, "{0}/Value", type.ToString()).text = string.Format("+{0}", curAbilityValue);
                UIUtils.Find<UILabel>(obj_Type, "{0}/Value", type.ToString()).color = new Color32(255, 255, 255, 255);
                UIUtils.Find<UILabel>(obj_Type, "{0}/Btn/Cost", type.ToString()).text = cost.ToString();
                UIUtils.Find<UIButton>(obj_Type, "{0}/Btn", type.ToString()).isEnabled = IsTrainingAble(type);
            }
            else {  //맥스값 도달
                UIUtils.Find<UILabel>(obj_Type, "{0}/Value", type.ToString()).text = "MAX";
                UIUtils.Find<UILabel>(obj_Type, "{0}/Value", type.ToString()).color = new Color32(96, 255, 0, 255);
                UIUtils.Find<UILabel>(obj_Type, "{0}/Btn/Cost", type.ToString()).text = "-";
                UIUtils.Find<UIButton>(obj_Type, "{0}/Btn", type.ToString()).isEnabled = false;
            }

            //프로그레스바 수치
            var addedProgress = (float)curAbilityValue / (float)maxAbilityValue;

            UIUtils.Find<UIProgressBar>(obj_Type, "{0}/Progress/Added", type.ToString()).value = addedProgress;
            UIUtils.Find<UISprite>(obj_Type, "{0}/Progress/Added", type.ToString()).spriteName = (addedProgress >= 1) ? "progressBar_teamtraining_green" : "progressBar_teamtraining_yellow";

            var originProgress = (float)originAbilityValue / (float)maxAbilityValue;

            UIUtils.Find<UIProgressBar>(obj_Type, "{0}/Progress/Current", type.ToString()).value = originProgress;
            UIUtils.Find<UISprite>(obj_Type, "{0}/Progress/Current", type.ToString()).spriteName = (originProgress >= 1) ? "progressBar_teamtraining_green" : "progressBar_teamtraining_yellow";
        }

        private void SetState_Buttons() {
            bool isEqualTraining = IsEqualTrainingAbility();

            // Reset All depends only on the saved levels having any total, not on unsaved presses.
            // Refresh and Save are enabled only when the working copy differs from the saved
            // levels.
            Find<UIButton>("Buttons/ResetAllBtn").isEnabled = (teamTraining.trainingAbility.Total > 0);
            Find<UIButton>("Buttons/RefreshBtn").isEnabled = !isEqualTraining;
            Find<UIButton>("Buttons/SaveBtn").isEnabled = !isEqualTraining;
        }

        private void IsLongPressTrainingBtn() {
            // After dealyTime has passed since the last step, this acts as another press on the
            // held button. That press resets checkTime, so with the default 0.3 the steps repeat
            // about every 0.3 seconds, limited by frame timing.
            if (Time.time - checkTime >= dealyTime) {
                OnPress_TrainingBtn(pressingObj, true);
            }
        }

        private bool IsEqualTrainingAbility() {
            // Compares the working copy with the saved levels field by field, returning false at
            // the first difference.
            if (trainingAbility.contact != teamTraining.trainingAbility.contact)                return false;
            if (trainingAbility.power != teamTraining.trainingAbility.power)                    return false;
            if (trainingAbility.eye != teamTraining.trainingAbility.eye)                        return false;
            if (trainingAbility.running != teamTraining.trainingAbility.running)                return false;
            if (trainingAbility.batterFielding != teamTraining.trainingAbility.batterFielding)  return false;
            if (trainingAbility.offspeed != teamTraining.trainingAbility.offspeed)              return false;
            if (trainingAbility.movement != teamTraining.trainingAbility.movement)              return false;
            if (trainingAbility.control != teamTraining.trainingAbility.control)                return false;
            if (trainingAbility.stamina != teamTraining.trainingAbility.stamina)                return false;
            if (trainingAbility.pitcherFielding != teamTraining.trainingAbility.pitcherFielding)    return false;

            return true;
        }

        /// <summary>
        /// A step is allowed only when the side's remaining points cover the next level's cost, the
        /// ability is below the cap, and that side's total is below totalAbilityLimit. For example,
        /// with a limit of 20 and a batter total of 20, every batter button is disabled even if
        /// points remain.
        /// </summary>
        private bool IsTrainingAble(PlayerAbilityType type) {
            int curAbilityValue = PlayerAbilityTypeUtils.GetValue(trainingAbility, type);
            int cost = CommonData.gameData.GetOF_TrainingCost(curAbilityValue + 1);     //다음 단계 맞춰서..
            bool isEnoughPoint = (PlayerAbilityTypeUtils.IsBatterAbility(type) ? (cost <= point_B) : (cost <= point_P));
            bool isUnderMax = (PlayerAbilityTypeUtils.GetValue(trainingAbility, type) < maxAbilityValue);
            int totalAbility = PlayerAbilityTypeUtils.IsBatterAbility(type) ? trainingAbility.BatterAbility.Total : trainingAbility.PitcherAbility.Total;
            bool isEnoughTotal = (totalAbility < teamTraining.totalAbilityLimit);

            if (isEnoughPoint && isUnderMax && isEnoughTotal) {
                return true;
            }

            return false;
        }

        #endregion

        #region HTTP

        private System.Collections.IEnumerator GetOF_TeamTraining() {
            try {
                Loading = true;

                using (var req = HttpApi.GetOF_TeamTraining()) {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); }, false);

                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    teamTraining = HttpApiUtils.GetResponse<OfficialLeagueTeamTraining>(req);

                    // A missing trainingAbility becomes an empty PlayerAbility, so the GetValue,
                    // Total and Copy calls below have an object to work on.
                    if (teamTraining.trainingAbility == null) {
                        teamTraining.trainingAbility = new PlayerAbility();
                    }

                    point_B = teamTraining.batterTrainingAblePoint;
                    point_P = teamTraining.pitcherTrainingAblePoint;
                    // A copy, so that presses change only the working values and the saved levels
                    // stay available for comparison and Refresh.
                    trainingAbility = teamTraining.trainingAbility.Copy();

                    ShowInfo();
                }
            }
            finally {
                Loading = false;
            }
        }

        private System.Collections.IEnumerator PostOF_TeamTrainingApply() {
            try {
                Loading = true;

                // Sends the working copy. The response then replaces the saved state, the points
                // and the working copy together.
                using (var req = HttpApi.PostOF_TeamTrainingApply(trainingAbility)) {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); }, false);

                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    // The success toast opens before the response is read.
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("League_teamTraining_toast_text01");
                    teamTraining = HttpApiUtils.GetResponse<OfficialLeagueTeamTraining>(req);

                    if (teamTraining.trainingAbility == null) {
                        teamTraining.trainingAbility = new PlayerAbility();
                    }

                    point_B = teamTraining.batterTrainingAblePoint;
                    point_P = teamTraining.pitcherTrainingAblePoint;
                    trainingAbility = teamTraining.trainingAbility.Copy();
                    SetInfo();
                }
            }
            finally {
                Loading = false;
            }
        }

        private System.Collections.IEnumerator PostOF_TeamTrainingReset() {
            try {
                Loading = true;

                // The reset request carries no data. Its response reloads every value the same way
                // as the fetch.
                using (var req = HttpApi.PostOF_TeamTrainingReset()) {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); }, false);

                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    teamTraining = HttpApiUtils.GetResponse<OfficialLeagueTeamTraining>(req);

                    if (teamTraining.trainingAbility == null) {
                        teamTraining.trainingAbility = new PlayerAbility();
                    }

                    point_B = teamTraining.batterTrainingAblePoint;
                    point_P = teamTraining.pitcherTrainingAblePoint;
                    trainingAbility = teamTraining.trainingAbility.Copy();
                    SetInfo();
                }
            }
            finally {
                Loading = false;
            }
        }

        #endregion

        #region Events

        private void OnPress_TrainingBtn(GameObject sender, bool pressed) {
            if (pressed) {
                // pressingObj is kept from the first press, so repeated presses from
                // IsLongPressTrainingBtn act on the same button.
                if (pressingObj == null) {
                    pressingObj = sender;
                }

                PlayerAbilityType type = (PlayerAbilityType)System.Enum.Parse(typeof(PlayerAbilityType), pressingObj.transform.parent.name);

                //포인트 처리
                int curAbilityValue = PlayerAbilityTypeUtils.GetValue(trainingAbility, type);
                // The cost is read before the increment, so it equals the cost shown on the
                // button. It is subtracted from the batter or pitcher points according to the
                // ability.
                int cost = CommonData.gameData.GetOF_TrainingCost(curAbilityValue + 1);

                if (PlayerAbilityTypeUtils.IsBatterAbility(type)) {
                    point_B -= cost;
                }
                else {
                    point_P -= cost;
                }

                //증가
                List<PlayerAbilityType> listPlayerAbilityType = new List<PlayerAbilityType>();
                listPlayerAbilityType.Add(type);

                // Adds one level to just this ability in the working copy.
                trainingAbility.Add(listPlayerAbilityType, 1);

                SetInfo();

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_TEAMTRAINING_ACTION");

                // Repeating continues only if another step is still possible. Otherwise the hold
                // state is cleared, so Update stops repeating.
                if (IsTrainingAble(type)) {
                    checkTime = Time.time;
                }
                else {
                    checkTime = 0f;
                    pressingObj = null;
                }
            }
            else {
                // Releasing the button ends the hold.
                checkTime = 0f;
                pressingObj = null;
            }
        }

        private void OnPress_HelpBtn(GameObject sender, bool pressed) {
            // The tooltip stays visible only while the help button is held down.
            Find("Training/ToolTip").SetActive(pressed);
        }

        /// <summary>
        /// Discards unsaved presses by restoring the points and working copy from the saved state,
        /// without a server call.
        /// </summary>
        private void OnClick_RefreshBtn() {
            if (teamTraining.trainingAbility == null) {
                teamTraining.trainingAbility = new PlayerAbility();
            }

            point_B = teamTraining.batterTrainingAblePoint;
            point_P = teamTraining.pitcherTrainingAblePoint;
            trainingAbility = teamTraining.trainingAbility.Copy();
            SetInfo();
        }

        private void OnClick_ResetAllBtn() {
            // Shows the reset cost in a confirmation popup, and the reset request is sent only on
            // OK.
            PopupState popup = UIManager.Instance.Popup<OF_TrainingRestConfirmPopup>().Open(teamTraining.trainingResetCost);

            popup.OnOK = (p) => {
                StartCoroutine(PostOF_TeamTrainingReset());
            };
        }

        private void OnClick_SaveBtn() {
            StartCoroutine(PostOF_TeamTrainingApply());
        }

        private void OnClick_BackBtn() {
            officialLeagueView.GotoPrevState();
        }

        #endregion
    }
}
