/*
 * Popup for editing a team's tactic settings, eight values shown as sliders, for one lineup type.
 * Open shows the layer and fetches the current tactic from the server. The tactic is kept twice:
 * tactic is the working copy edited by the sliders, and tactic_init is the last loaded or saved
 * state. Save and Reset are enabled only while the sliders differ from tactic_init. A dropdown of
 * automatic presets can replace the working copy. Saving writes the sliders into tactic, puts it
 * to the server and, on success, makes it the new tactic_init. During the lineup tutorial step,
 * scripted tutorial messages follow the load and the save.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN {
    public class TeamOperationPopup : NGUIPopup {
        #region field		
        [SerializeField]
        string[] autoOperrationTypes;
        [SerializeField]
        float maxStep = 9;

        LineupType lineupType;
        Tactic tactic;
        /// <summary>
        /// Snapshot of the last loaded or saved tactic. Reset restores it and EqualTactic compares
        /// against it; it stays null until GetTeamTactic succeeds.
        /// </summary>
        Tactic tactic_init;

        UIPopupList popupBox;
        AutoTeamOperationType selectedType;

        UISlider slider_Steal;
        UISlider slider_Running;
        UISlider slider_Bunt;
        UISlider slider_HitandRun;
        UISlider slider_PinchHitter;
        UISlider slider_PinchRunner;
        UISlider slider_StartingPitcher;
        UISlider slider_CloserPitcher;
        #endregion

        #region init
        public PopupState Open(LineupType lineupType) {
            this.lineupType = lineupType;
            ShowLayer();

            // Runs on the UI manager rather than on this popup, so the request keeps going even if
            // this object is deactivated.
            UIManager.Instance.StartCoroutine(GetTeamTactic());
            return state;
        }

        protected override void OnFirstShow() {
            //UI 연결
            slider_Steal = this.Find<UISlider>("Info/Steal/Controll");
            slider_Running = this.Find<UISlider>("Info/Running/Controll");
            slider_Bunt = this.Find<UISlider>("Info/Bunt/Controll");
            slider_HitandRun = this.Find<UISlider>("Info/HitandRun/Controll");
            slider_PinchHitter = this.Find<UISlider>("Info/PinchHitter/Controll");
            // The PinchRnner spelling must match the scene object name and the key passed to
            // OnChange_SliderValue below.
            slider_PinchRunner = this.Find<UISlider>("Info/PinchRnner/Controll");
            slider_StartingPitcher = this.Find<UISlider>("Info/StartingPitcher/Controll");
            slider_CloserPitcher = this.Find<UISlider>("Info/CloserPitcher/Controll");

            //기본값 설정
            slider_Steal.Set(0, false);
            slider_Running.Set(0, false);
            slider_Bunt.Set(0, false);
            slider_HitandRun.Set(0, false);
            slider_PinchHitter.Set(0, false);
            slider_PinchRunner.Set(0, false);
            slider_StartingPitcher.Set(0, false);
            slider_CloserPitcher.Set(0, false);

            // Each slider passes its child name, which is used both as the switch key and as the
            // path to its State label.
            EventDelegate.Set(slider_Steal.onChange, () => {
                OnChange_SliderValue("Steal");
            });
            EventDelegate.Set(slider_Running.onChange, () => {
                OnChange_SliderValue("Running");
            });
            EventDelegate.Set(slider_Bunt.onChange, () => {
                OnChange_SliderValue("Bunt");
            });
            EventDelegate.Set(slider_HitandRun.onChange, () => {
                OnChange_SliderValue("HitandRun");
            });
            EventDelegate.Set(slider_PinchHitter.onChange, () => {
                OnChange_SliderValue("PinchHitter");
            });
            EventDelegate.Set(slider_PinchRunner.onChange, () => {
                OnChange_SliderValue("PinchRnner");
            });
            EventDelegate.Set(slider_StartingPitcher.onChange, () => {
                OnChange_SliderValue("StartingPitcher");
            });
            EventDelegate.Set(slider_CloserPitcher.onChange, () => {
                OnChange_SliderValue("CloserPitcher");
            });

            popupBox = this.Find<UIPopupList>("Info/FreeSet/PopupList");
            for (int i = 0; i < autoOperrationTypes.Length; ++i) {
                popupBox.AddItem(Localization.Get(autoOperrationTypes[i]));
            }
            EventDelegate.Add(popupBox.onChange, OnChange_AutoOperationType);

            EventDelegate.Add(this.Find<UIButton>("Info/ResetBtn").onClick, OnClick_ResetBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/SaveBtn").onClick, OnClick_SaveBtn);
        }

        protected override void OnShow() {
            // Resets the dropdown to the "disuse" entry on every show. The notify flag makes
            // OnChange_AutoOperationType run for that entry.
            popupBox.Set(Localization.Get("order_teamOperation_auto_disuse"), true);
        }

        void SetInfo() {
            // Maps each value to a slider fraction, e.g. steal 4 with maxStep 9 gives about 0.444;
            // then refreshes the buttons.
            slider_Steal.value = tactic.steal / maxStep;
            slider_Running.value = tactic.running / maxStep;
            slider_Bunt.value = tactic.bunt / maxStep;
            slider_HitandRun.value = tactic.hitAndRun / maxStep;
            slider_StartingPitcher.value = tactic.startingPitcherChnge / maxStep;
            slider_CloserPitcher.value = tactic.closerChange / maxStep;
            slider_PinchHitter.value = tactic.pinchHitter / maxStep;
            slider_PinchRunner.value = tactic.pinchRunner / maxStep;
            SetStateButton();
        }

        /// <summary>
        /// Save and Reset share one rule: both are highlighted and enabled only when the sliders
        /// differ from tactic_init.
        /// </summary>
        void SetStateButton() {
            bool equal = EqualTactic();
            this.Find<UIButton>("Info/SaveBtn").normalSprite = (!equal) ? "btn_A_yellow_on" : "btn_A_off";
            this.Find<UIButton>("Info/ResetBtn").normalSprite = (!equal) ? "btn_A_yellow_on" : "btn_A_off";
            this.Find<UIButton>("Info/SaveBtn").isEnabled = (!equal);
            this.Find<UIButton>("Info/ResetBtn").isEnabled = (!equal);
        }

        void SetAutoOperation() {
            Tactic autoTactic = CommonData.gameData.GetAutoTeamOperation(selectedType);
            if (autoTactic != null) {
                // Copies the preset, so editing the sliders doesn't change the shared game data. A
                // null preset leaves the sliders unchanged.
                tactic = autoTactic.Copy();
                SetInfo();
            }
        }

        bool EqualTactic() {
            // With nothing loaded yet, it reports "equal", so Save and Reset stay disabled.
            if (tactic_init == null) {
                return true;
            }

            // Turns each slider back into a step the same way Save does, Lerp over 0..maxStep then
            // truncation, so a match here means a save would change nothing.
            if (((int)Mathf.Lerp(0, maxStep, slider_Steal.value)) != tactic_init.steal) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_Running.value)) != tactic_init.running) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_Bunt.value)) != tactic_init.bunt) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_HitandRun.value)) != tactic_init.hitAndRun) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_StartingPitcher.value)) != tactic_init.startingPitcherChnge) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_CloserPitcher.value)) != tactic_init.closerChange) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_PinchHitter.value)) != tactic_init.pinchHitter) {
                return false;
            }
            if (((int)Mathf.Lerp(0, maxStep, slider_PinchRunner.value)) != tactic_init.pinchRunner) {
                return false;
            }
            return true;
        }
        #endregion

        #region tutorial
        IEnumerator Tutorial() {
            // Waits until no scenario popup is active, then queues three narrator lines, a help
            // toast and an end marker.
            while (Tutorial_ScenarioPopup.IsActive) {
                yield return null;
            }

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            Tutorial_MentData data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_order_text13";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_order_text14";            
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_order_text15";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileIdle", loop = true });
            tutorial.AddMent(data);
            tutorial.AddToastMsg("tutorial_help_text01");
            tutorial.AddEnd();
        }

        IEnumerator Tutorial_CloseBtn() {
            // Waits for any active scenario, then asks the player to touch the Cancel collider in
            // the frame.
            while (Tutorial_ScenarioPopup.IsActive) {
                yield return null;
            }

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            tutorial.AddTouch(this.Find<BoxCollider>("Info/Frame/Cancel"));
            tutorial.AddEnd();
        }
        #endregion

        #region name
        IEnumerator GetTeamTactic() {
            try {
                Loading = true;
                using (HttpRequest req = HttpApi.GetTeamTactic(lineupType)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }
                    // On failure the finally block still clears Loading, and tactic stays null, so
                    // slider events remain ignored.
                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    tactic = req.GetResponse<Tactic>();
                    // The copy keeps tactic_init separate from the working tactic the sliders
                    // edit.
                    tactic_init = tactic.Copy();
                    SetInfo();

					if(CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE) {
						StartCoroutine(Tutorial());
					}
				}
            }
            finally {
                Loading = false;
            }
        }

        IEnumerator PutTeamTactic() {
            try {
                Loading = true;
                using (HttpRequest req = HttpApi.PutTeamTactic(tactic, lineupType)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("order_teamOperation_save");

                    // The saved tactic becomes the new baseline. SetInfo then finds the sliders
                    // equal, which disables Save and Reset.
                    tactic_init = tactic.Copy();
                    // The dropdown goes back to the "disuse" entry after a save.
                    popupBox.Set(Localization.Get("order_teamOperation_auto_disuse"), true);
                    SetInfo();

					if(CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE) {
						StartCoroutine(Tutorial_CloseBtn());
					}
				}
            }
            finally {
                Loading = false;
            }
        }
        #endregion

        #region Callback        
        void OnClick_ResetBtn() {
            // Restores a copy, so later edits don't touch tactic_init.
            tactic = tactic_init.Copy();
            popupBox.Set(Localization.Get("order_teamOperation_auto_disuse"), true);
            SetInfo();
        }

        void OnClick_SaveBtn() {
            // Every slider is read again with maxStep as the range, e.g. 0.444 × 9 = 4.0,
            // truncated to 4.
            tactic.steal = (int)Mathf.Lerp(0, maxStep, slider_Steal.value);
            tactic.running = (int)Mathf.Lerp(0, maxStep, slider_Running.value);
            tactic.bunt = (int)Mathf.Lerp(0, maxStep, slider_Bunt.value);
            tactic.hitAndRun = (int)Mathf.Lerp(0, maxStep, slider_HitandRun.value);
            tactic.startingPitcherChnge = (int)Mathf.Lerp(0, maxStep, slider_StartingPitcher.value);
            tactic.closerChange = (int)Mathf.Lerp(0, maxStep, slider_CloserPitcher.value);
            tactic.pinchHitter = (int)Mathf.Lerp(0, maxStep, slider_PinchHitter.value);
            tactic.pinchRunner = (int)Mathf.Lerp(0, maxStep, slider_PinchRunner.value);
            StartCoroutine(PutTeamTactic());
        }

        // 자동운영 타입 선택함수
        void OnChange_AutoOperationType() {
            // Finds the preset by comparing localized labels with the chosen text. The first match
            // gives its index as the enum value, and no match leaves selectedType unchanged.
            string type_str = popupBox.value;
            for (int i = 0; i < autoOperrationTypes.Length; ++i) {
                if (Localization.Get(autoOperrationTypes[i]) == type_str) {
                    selectedType = (AutoTeamOperationType)i;
                    SetAutoOperation();
                    break;
                }
            }
        }

        void OnChange_SliderValue(string parentPath) {
            // Ignores changes until a tactic exists, which includes every change made before the
            // first load finishes.
            if (tactic == null) {
                return;
            }

            // Resolves the slider's parent object, e.g. "Info/Steal", whose State child shows the
            // tier text.
            var obj = Find("Info/{0}", parentPath);
            string operation_str = string.Empty;
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_BTN_07");
            switch (parentPath) {
                case "Steal": {
                        // Zero is not allowed: the slider moves to the first step (1/maxStep, 1/9
                        // by default) and the method returns without updating tactic or the label.
                        if (slider_Steal.value == 0) {
                            slider_Steal.value = 1.0f / maxStep;
                            return;
                        }
                        // This uses the slider's own numberOfSteps as the top of the range, unlike
                        // Save and EqualTactic, which use maxStep.
                        tactic.steal = (int)Mathf.Lerp(0, slider_Steal.numberOfSteps, slider_Steal.value);
                        // Three tiers: below 4, 4 to 6, and 7 or more each pick a different
                        // localized text. Every case below uses the same thresholds with its own
                        // keys.
                        if (tactic.steal < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation01");
                        }
                        else if(tactic.steal >=4 && tactic.steal < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation02");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation03");
                        }
                    }
                    break;
                case "Running": {
                        if (slider_Running.value == 0) {
                            slider_Running.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.running = (int)Mathf.Lerp(0, slider_Running.numberOfSteps, slider_Running.value);
                        if (tactic.running < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation04");
                        }
                        else if (tactic.running >= 4 && tactic.running < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation05");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation06");
                        }
                    }
                    break;
                case "Bunt": {
                        if (slider_Bunt.value == 0) {
                            slider_Bunt.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.bunt = (int)Mathf.Lerp(0, slider_Bunt.numberOfSteps, slider_Bunt.value);
                        if (tactic.bunt < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation07");
                        }
                        else if (tactic.bunt >= 4 && tactic.bunt < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation08");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation09");
                        }
                    }
                    break;
                case "HitandRun": {
                        if (slider_HitandRun.value == 0) {
                            slider_HitandRun.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.hitAndRun = (int)Mathf.Lerp(0, slider_HitandRun.numberOfSteps, slider_HitandRun.value);
                        if (tactic.hitAndRun < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation10");
                        }
                        else if (tactic.hitAndRun >= 4 && tactic.hitAndRun < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation11");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation12");
                        }
                    }
                    break;
                case "PinchHitter": {
                        if (slider_PinchHitter.value == 0) {
                            slider_PinchHitter.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.pinchHitter = (int)Mathf.Lerp(0, slider_PinchHitter.numberOfSteps, slider_PinchHitter.value);
                        if (tactic.pinchHitter < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation13");
                        }
                        else if (tactic.pinchHitter >= 4 && tactic.pinchHitter < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation14");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation15");
                        }
                    }
                    break;
                case "PinchRnner": {
                        if (slider_PinchRunner.value == 0) {
                            slider_PinchRunner.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.pinchRunner = (int)Mathf.Lerp(0, slider_PinchRunner.numberOfSteps, slider_PinchRunner.value);
                        if (tactic.pinchRunner < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation16");
                        }
                        else if (tactic.pinchRunner >= 4 && tactic.pinchRunner < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation17");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation18");
                        }
                    }
                    break;
                case "StartingPitcher": {
                        if (slider_StartingPitcher.value == 0) {
                            slider_StartingPitcher.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.startingPitcherChnge = (int)Mathf.Lerp(0, slider_StartingPitcher.numberOfSteps, slider_StartingPitcher.value);
                        if (tactic.startingPitcherChnge < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation19");
                        }
                        else if (tactic.startingPitcherChnge >= 4 && tactic.startingPitcherChnge < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation20");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation21");
                        }
                    }
                    break;
                case "CloserPitcher": {
                        if (slider_CloserPitcher.value == 0) {
                            slider_CloserPitcher.value = 1.0f / maxStep;
                            return;
                        }
                        tactic.closerChange = (int)Mathf.Lerp(0, slider_CloserPitcher.numberOfSteps, slider_CloserPitcher.value);
                        if (tactic.closerChange < 4) {
                            operation_str = Localization.Get("order_teamOperation_operation22");
                        }
                        else if (tactic.closerChange >= 4 && tactic.closerChange < 7) {
                            operation_str = Localization.Get("order_teamOperation_operation23");
                        }
                        else {
                            operation_str = Localization.Get("order_teamOperation_operation24");
                        }
                    }
                    break;
                default:
                    break;
            }

            // An unmatched key leaves operation_str empty, so the label is cleared; the buttons
            // are then refreshed against tactic_init.
            UIUtils.Find<UILabel>(obj, "State").text = operation_str;
            SetStateButton();
        }
        #endregion
    }
}
