/*
 * Pause popup. The exit button appears only for StarChallenge or NationalBattle games when
 * hideExit is false, and confirming the exit restores the time scale and loads that mode's scene.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class GamePausePopup : NGUIPopup
    {
        private LeagueType leagueType;


        public PopupState Open(LeagueType leagueType, bool hideExit)
        {
            // NationalBattle with hideExit set to false shows the button. NationalBattle with
            // hideExit set to true, or any other league, hides it.
            var exitable = leagueType == LeagueType.StarChallenge || leagueType == LeagueType.NationalBattle;

            this.leagueType = leagueType;
            Find("Info/ExitBtn").SetActive(!hideExit && exitable);

            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/ExitBtn").onClick, OnClickExit);
        }

        void OnClickExit()
        {
            // Exit runs only when OK is chosen. Cancel leaves the pause popup as it was.
            var state = NPBUIManager.Instance.MessagePopup.Open("Ingame_gameout_txt01", PopupResults.OK | PopupResults.Cancel, "Ingame_gameout_title");
            state.OnOK = p => { Exit(); };
        }

        void Exit()
        {
            // The normal time scale is restored before leaving the game.
            Time.timeScale = 1;

            // Other league types load nothing, but Open never shows the exit button for them.
            switch(leagueType)
            {
                case LeagueType.StarChallenge:
                    UIManager.Instance.LoadLevel("StarChallenge", "StarChallengeView");
                    break;

                case LeagueType.NationalBattle:
                    UIManager.Instance.LoadLevel("NationalBattle", "NationalBattleView");
                    break;
            }
        }
    }
}
