/*
 * Runs scripted in-game tutorial dialogue by queuing character lines, highlights, delays, touch
 * targets and callbacks onto the Tutorial_ScenarioPopup, then polling once per frame as coroutines
 * until the popup or a game flag signals the step is over. The star-challenge coroutines save
 * Time.timeScale, set it to 1 while their dialogue plays, restore it once
 * Tutorial_ScenarioPopup.IsActive goes false, mark their step completed and persist all seven
 * flags per user through PlayerPrefs. The other tutorial methods mostly work on a popup the caller
 * already has open, switching its frame on and off. LoadPrefs should run once CommonData.user is
 * set and before any step is stored, since StorePrefs writes every flag from memory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class GamePlayViewTutorial
    {
       

        #region StarChallenge
        static System.Action pendingCallback;
        /// <summary>
        /// Builds one dialogue line whose navigator plays beginAni once and then loops loopAni. The
        /// naviDatas block is a collection initializer, so it calls Add on the list
        /// Tutorial_MentData already holds rather than creating one; that list must exist after
        /// construction or this throws.
        /// </summary>
        public static Tutorial_MentData CreateMentData(TutorialMentType type, string ment, string beginAni, string loopAni)
        {
            return new Tutorial_MentData()
            {
                type = type,
                ment = ment,
                naviDatas =
                {
                    new Tutorial_SpineData()
                    {
                        ani_name = beginAni,
                        loop = false,
                    },
                    new Tutorial_SpineData()
                    {
                        ani_name = loopAni,
                        loop = true,
                    }
                }
            };
        }

        /// <summary>
        /// Looks the popup up through UIManager on every call instead of taking it as a parameter,
        /// so even methods handed a popup queue their lines onto whatever this lookup returns.
        /// Highlights are queued just before their line; with no widgets, or an explicit null
        /// array, only the line is added.
        /// </summary>
        public static void AddMent(TutorialMentType type, string ment, string beginAni, string loopAni, params UIWidget[] highlights)
        {
            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            if (highlights != null && highlights.Length > 0)
                tutorial.AddHighLight(new List<UIWidget>(highlights));
            tutorial.AddMent(CreateMentData(type, ment, beginAni, loopAni));
        }

        /// <summary>
        /// These flags live only in memory until StorePrefs runs. Their setters are private, and
        /// nothing here ever sets them back to false apart from LoadPrefs reading a missing or zero
        /// key.
        /// </summary>
        public static bool IsBeginCompleted { get; private set; }
        public static bool IsTacticCompleted { get; private set; }
        public static bool IsSpecialTacticCompleted { get; private set; }
        public static bool IsBadResultCompleted { get; private set; }
        public static bool IsNotBadResultCompleted { get; private set; }
        public static bool IsGoodResultCompleted { get; private set; }
        public static bool IsCrazyResultCompleted { get; private set; }

        /// <summary>
        /// Substitutes the user's authId into the {0} slot so each account on the device has its
        /// own flags, e.g. "Tutorial_SC_Begin_{0}" with authId 42 becomes "Tutorial_SC_Begin_42". A
        /// key that was never written reads as 0, which means not completed.
        /// </summary>
        static bool GetPref(string format)
        {            
            string key = string.Format(format, CommonData.user.authId);
            return PlayerPrefs.GetInt(key, 0) != 0;
        }

        /// <summary>
        /// Stores the bool as 1 or 0, matching GetPref's nonzero test. The key must be built the
        /// same way as in GetPref or the saved value would never be read back.
        /// </summary>
        static void SetPref(string format, bool value)
        {
            string key = string.Format(format, CommonData.user.authId);
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static void LoadPrefs()
        {
            IsBeginCompleted = GetPref("Tutorial_SC_Begin_{0}");
            IsTacticCompleted = GetPref("Tutorial_SC_Tactic_{0}");
            IsSpecialTacticCompleted = GetPref("Tutorial_SC_SpecialTactic_{0}");
            IsBadResultCompleted = GetPref("Tutorial_SC_BadResult_{0}");
            IsNotBadResultCompleted = GetPref("Tutorial_SC_NotBadResult_{0}");
            IsGoodResultCompleted = GetPref("Tutorial_SC_GoodResult_{0}");
            IsCrazyResultCompleted = GetPref("Tutorial_SC_CrazyResult_{0}");
        }

        /// <summary>
        /// Writes all seven flags every time, so finishing one step also rewrites the others from
        /// memory. Calling this before LoadPrefs would overwrite saved true values with false.
        /// </summary>
        public static void StorePrefs()
        {
            SetPref("Tutorial_SC_Begin_{0}", IsBeginCompleted);
            SetPref("Tutorial_SC_Tactic_{0}", IsTacticCompleted);
            SetPref("Tutorial_SC_SpecialTactic_{0}", IsSpecialTacticCompleted);
            SetPref("Tutorial_SC_BadResult_{0}", IsBadResultCompleted);
            SetPref("Tutorial_SC_NotBadResult_{0}", IsNotBadResultCompleted);
            SetPref("Tutorial_SC_GoodResult_{0}", IsGoodResultCompleted);
            SetPref("Tutorial_SC_CrazyResult_{0}", IsCrazyResultCompleted);
        }


        /// <summary>
        /// Introduces the in-game view with six lines, highlighting the score board and ball count
        /// on the second, the left and right team panels on the fourth, and the centre panel on the
        /// fifth.
        /// </summary>
        public static IEnumerator StarChallengeBegin(ScoreBoardLayer scoreBoardLayer, BallCountLayer ballCountLayer, TeamInfoLayer teamInfoLayer)
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            // The saved scale is restored only after the popup closes; if the coroutine is stopped
            // early, Time.timeScale stays at 1 and the step is neither marked nor stored.
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text01", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text02", "CuriousTalk", "CuriousIdle",
                    scoreBoardLayer.Find<UIWidget>("Highlight"), ballCountLayer.Find<UIWidget>("Highlight"));
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text03", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text04", "CuriousTalk", "CuriousIdle",
                    teamInfoLayer.Find<UIWidget>("Highlight/Left"), teamInfoLayer.Find<UIWidget>("Highlight/Right"));
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text05", "CuriousTalk", "CuriousIdle",
                    teamInfoLayer.Find<UIWidget>("Highlight/Center"));
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_ingame_view_text06", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            // Polls the static IsActive once per frame; the step counts as done only after the
            // queued sequence, ended by AddEnd, has closed the popup.
            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsBeginCompleted = true;
            StorePrefs();
        }

        /// <summary>
        /// Runs in two phases: intro lines plus a touch step on the given collider, then a wait
        /// until the TacticListPopup is dismissed, then a second batch of explanation lines on the
        /// reopened popup.
        /// </summary>
        public static IEnumerator StarChallengeTactic(BoxCollider collider)
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            // Hides the popup frame and queues a one-second pause before the first line.
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(1.0f);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_operation_info_text01", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_operation_info_text02", "CuriousTalk", "CuriousIdle");
            tutorial.AddTouch(collider);
            tutorial.AddToastMsg("tutorial_help_text03");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            // Waits while the tactic list's GameObject is active; if that popup is already
            // inactive when this line is reached, the loop ends at once and the second batch
            // follows immediately.
            GameObject popup = UIManager.Instance.Popup<TacticListPopup>().gameObject;
            while (popup.activeSelf)
                yield return null;

            // Reuses the same popup instance for the follow-up lines, which needs its own AddEnd
            // so the next wait loop can finish.
            tutorial.Open();
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_operation_info_text03", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_operation_info_text04", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_operation_info_text05", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsTacticCompleted = true;
            StorePrefs();
        }

        /// <summary>
        /// Highlights the supplied button on the first line only; the remaining two lines show no
        /// highlight.
        /// </summary>
        public static IEnumerator StarChallengeSpecialTactic(UIWidget button)
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(1.0f);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_specialoperation_text01", "CuriousTalk", "CuriousIdle", button);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_specialoperation_text02", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_specialoperation_text03", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsSpecialTacticCompleted = true;
            StorePrefs();
        }

        /// <summary>
        /// The four result coroutines share one shape: hidden frame, a two-second pause, two or
        /// three lines, then the usual wait, restore and store. They differ only in text, navigator
        /// expressions and which completion flag they set; this one opens with a Type_A line.
        /// </summary>
        public static IEnumerator StarChallengeTacticBad()
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(2.0f);
            AddMent(TutorialMentType.Type_A, "tutorial_play_scenario_fail_command_text01", "SurpriseTalk", "SurpriseIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_fail_command_text02", "HappyTalk", "HappyIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_fail_command_text03", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsBadResultCompleted = true;
            StorePrefs();
        }


        public static IEnumerator StarChallengeTacticNotBad()
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(2.0f);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_notbad_command_text01", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_notbad_command_text02", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_notbad_command_text03", "HappyTalk", "HappyIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsNotBadResultCompleted = true;
            StorePrefs();
        }

        public static IEnumerator StarChallengeTacticGood()
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(2.0f);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_good_command_text01", "HappyTalk", "HappyIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_good_command_text02", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsGoodResultCompleted = true;
            StorePrefs();
        }

        public static IEnumerator StarChallengeTacticCrazy()
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            float savedScale = Time.timeScale;
            Time.timeScale = 1;

            tutorial.Open();
            tutorial.IsFrameVisible = false;
            tutorial.AddDelay(2.0f);
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_dramatic_command_text01", "HappyTalk", "HappyIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_dramatic_command_text02", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_play_scenario_dramatic_command_text03", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            Time.timeScale = savedScale;
            IsCrazyResultCompleted = true;
            StorePrefs();
        }
        #endregion

        /// <summary>
        /// Does not open the popup or touch Time.timeScale; the caller owns both. It finishes when
        /// the popup reaches the callback queued after the three lines, not when the popup closes.
        /// </summary>
        public static IEnumerator TutorialBegin(Tutorial_ScenarioPopup tutorial)
        {
            bool completed = false;
            tutorial.IsFrameVisible = true;
            AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text01", "NormalTalk", "Idle");
            AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text02", "NormalTalk", "Idle");
            AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text03", "NormalTalk", "Idle");
            // The lambda captures the local completed flag, so the loop below ends on the frame
            // after the popup runs this callback.
            tutorial.AddCallback(() => completed = true);

            while (!completed)
                yield return null;

            tutorial.IsFrameVisible = false;
        }

        /// <summary>
        /// Offense and defense get different lines, but both end with a touch on the same OffBtn
        /// collider and an analytics callback. The coroutine then waits on the team info layer's
        /// Interrupt flag rather than on the popup, so it ends only when the game registers the
        /// interrupt.
        /// </summary>
        public static IEnumerator TutorialInterrupt(Tutorial_ScenarioPopup tutorial, bool isOffense, TeamInfoLayer teamInfoLayer)
        {
            tutorial.IsFrameVisible = true;
            if (isOffense)
            {
                AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text04", "SurpriseTalk", "SurpriseIdle");
                AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text05", "NormalTalk", "Idle");
            }
            else
            {
                AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text16", "SurpriseTalk", "SurpriseIdle");
                AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text17", "NormalTalk", "Idle");
            }
            tutorial.AddTouch(teamInfoLayer.Find<BoxCollider>("Button/OffBtn"));
            // isOffense is captured when the lambda is created, so the event sent (step 1 for
            // offense, step 2 for defense) matches the branch taken above.
            tutorial.AddCallback(() => SdkManager.Instance.SendAdjustEvent(isOffense ? SdkManager.AdjustEventKey_Tutorial_Step1 : SdkManager.AdjustEventKey_Tutorial_Step2));

            while (!teamInfoLayer.Interrupt)
                yield return null;

            tutorial.IsFrameVisible = false;
        }


        /// <summary>
        /// Not a coroutine: it queues the result dialogue and returns at once. The decision popup
        /// is fetched first so its buttons can be used as touch targets once the tutorial popup is
        /// closed, reopened and given a two-second pause.
        /// </summary>
        public static void TutorialTacticResult(Tutorial_ScenarioPopup tutorial, bool isOffense, PaResultCode resultCode)
        {
            var decisionPopup = UIManager.Instance.Popup<TacticDecisionPopup>();
            tutorial.Close();
            tutorial.Open();
            tutorial.AddDelay(2.0f);
            if (isOffense)
            {
                // On offense, any result other than HR points the player to the OK button after
                // two lines; an HR result shows three lines and points to Cancel instead.
                if (resultCode != PaResultCode.HR)
                {
                    AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text08", "SmileTalk", "SmileIdle");
                    AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text09",  "SmileTalk", "SmileIdle");
                    tutorial.AddTouch(decisionPopup.Find<BoxCollider>("Info/Confirm/OK"));
                }
                else
                {
                    AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text13", "SmileTalk", "SmileIdle");
                    AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text14", "SmileTalk", "SmileIdle");
                    AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text15", "NormalTalk", "Idle");
                    tutorial.AddTouch(decisionPopup.Find<BoxCollider>("Info/Confirm/Cancel"));
                }
            }
            else
            {
                // On defense the result code is ignored; the player is sent to the end-of-game
                // Cancel button and the step-2 finish event is queued after that touch.
                AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text20", "SmileTalk", "SmileIdle");
                tutorial.AddTouch(decisionPopup.Find<BoxCollider>("Info/EndOfGame/Cancel"));
                tutorial.AddCallback(() => SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Step2_Finish));
            }
        }


        /// <summary>
        /// Opens the popup for three closing lines, waits until it is no longer active, then
        /// returns to home. It leaves Time.timeScale and the completion flags untouched.
        /// </summary>
        public static IEnumerator TutorialEnd()
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            AddMent(TutorialMentType.Type_C, "tutorial_scenario_ingame_text21", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_scenario_ingame_text22", "CuriousTalk", "CuriousIdle");
            AddMent(TutorialMentType.Type_C, "tutorial_scenario_ingame_text23", "CuriousTalk", "CuriousIdle");
            tutorial.AddEnd();

            while(Tutorial_ScenarioPopup.IsActive)
                yield return null;

            NPBUIManager.Instance.GoToHome();
        }


        /// <summary>
        /// Waits one second before showing anything; WaitForSeconds counts scaled time, so this
        /// delay follows Time.timeScale. It leaves the frame visible on exit.
        /// </summary>
        public static IEnumerator TutorialInput(PaTactics tactics, BoxCollider collider)
        {
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            yield return new WaitForSeconds(1.0f);
            tutorial.IsFrameVisible = true;
            // The offensive tactic is checked first, so when both tactics are set only the
            // offensive lines are queued. Tactics without a matching case add no lines, but the
            // touch on the given collider is still queued.
            if (tactics.offensiveTactic.HasValue)
            {
                switch (tactics.offensiveTactic.Value)
                {
                    case OffensiveTactics.LIGHT_BAT:
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text06", "NormalTalk", "Idle");
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text07", "NormalTalk", "Idle");
                        break;
                    case OffensiveTactics.HR:
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text10", "NormalTalk", "Idle");
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text11", "NormalTalk", "Idle");
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text12", "NormalTalk", "Idle");
                        break;
                }
            }
            else if (tactics.defensiveTactic.HasValue)
            {
                switch (tactics.defensiveTactic.Value)
                {
                    // All four BEST_PITCH variants share the same two lines.
                    case DefensiveTactics.BEST_PITCH:
                    case DefensiveTactics.BEST_PITCH_O:
                    case DefensiveTactics.BEST_PITCH_M:
                    case DefensiveTactics.BEST_PITCH_C:
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text18", "NormalTalk", "Idle");
                        AddMent(TutorialMentType.Type_B, "tutorial_scenario_ingame_text19", "NormalTalk", "Idle");
                        break;
                }
            }
            tutorial.AddTouch(collider);
        }
    }
}
