/*
 * Shows the official league result screen. Init stores the start data, in-game state, result state
 * and exhibition result, then shows the layer. Show offers the reward popup, and the Next button
 * returns to the lobby's official league view, while the Record button opens the match record for
 * both lineups.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class Result_OfficialLeague : UILayer
    {
        private GameStartDataParam startParam;
        private IngameState ingameState;
        private InGameResultState inGameResultState;
        private ExhibitionGameResult exhibitionGameResult;
        
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }
        
        public void Init(GameStartDataParam startParam, IngameState ingameState
                       , InGameResultState inGameResultState, ExhibitionGameResult exhibitionGameResult)
        {
            this.startParam    = startParam;
            this.ingameState   = ingameState;
            this.inGameResultState   = inGameResultState;
            this.exhibitionGameResult = exhibitionGameResult;
            
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("RecordBtn").onClick, OnClick_RecordBtn);
        }
        
        public void Show()
        {
            // The reward popup opens only when a reward exists and its id is positive; an id of 0
            // or less is treated as no reward.
            if (exhibitionGameResult.reward != null 
                && exhibitionGameResult.reward.id > 0)
            {
                UIManager.Instance.Popup<CommonItemRewardPopup>().Open(exhibitionGameResult.reward, string.Empty);
            }
        }
        
        IEnumerator NextProcess()
        {
            // The exhibition flag is set on shared game data before the lobby scene loads, so the
            // lobby can read it.
            CommonData.gameData.isExhibitionGame = true;
            NPBUIManager.Instance.LoadLevel("Lobby", "OfficialLeagueView", null);
            yield return null;
        }
        
        #region EVENT CALLBABK
        public void OnClick_NextBtn()
        {
            StartCoroutine(NextProcess());
        }
        
        void OnClick_RecordBtn()
        {
            GameRecordData recordData = new GameRecordData();
            recordData.myTeam = startParam.MyTeam;
            recordData.otherTeam = startParam.OtherTeam;
            
            // My lineup is the away lineup when MyHomeAway is AWAY and the home lineup otherwise;
            // the opponent gets the other one.
            recordData.myLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup;
            recordData.otherLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.HomeLineup : ingameState.AwayLineup;

            UIManager.Instance.Popup<IngameRecordPopup>().Open(recordData);
        }
        #endregion
    }
}
