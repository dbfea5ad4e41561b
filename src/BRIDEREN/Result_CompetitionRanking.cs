/*
 * Result panel for competition ranking games. Init stores the start data, the game state and the
 * shared result widget and shows the layer, and the Next and Record buttons are wired on first
 * show. Next sends a winner to the ranking result popup and anyone else back to the lobby ranking
 * view. Record opens the game record popup with both lineups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace BRIDEREN
{
    public class Result_CompetitionRanking : Valvador.UILayer
    {
        private GameStartDataParam startParam;
        private IngameState ingameState;
        InGameResultState inGameResultState;

        public override Valvador.UILayerTypes LayerType
        {
            get { return Valvador.UILayerTypes.Default;}
        }


        public void Init(GameStartDataParam startParam, IngameState ingameState, InGameResultState inGameResultState)
        {
            this.startParam = startParam;
            this.ingameState = ingameState;
            this.inGameResultState = inGameResultState;

            // Init must run before either button is used, because both read the stored fields.
            ShowLayer();
        }


        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
            EventDelegate.Add(this.Find<UIButton>("RecordBtn").onClick, OnClick_RecordBtn);
        }


        public void Show()
        {

        }

        private IEnumerator NextProcess()
        {
            LineScore myLineScore = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.AwayLineScore : ingameState.HomeLineScore;
            LineScore otherLineScore = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.HomeLineScore : ingameState.AwayLineScore;

            // Only strictly more runs counts as a win; a loss or a draw goes straight back to the
            // lobby ranking view.
            if(myLineScore.r > otherLineScore.r)
            {
                // The shared result widget is hidden before the ranking popup opens over it.
                inGameResultState.gameObject.SetActive(false);
                Valvador.UIManager.Instance.Popup<Ranking_ResultPopup>()
                    .Open(startParam.competitionStartResult.gameRankingResult);
            }
            else
            {
                Valvador.NPBUIManager.Instance.LoadLevel("Lobby", "RankingView", null);
            }

            yield return null;
        }


        public void OnClick_NextBtn()
        {
            StartCoroutine(NextProcess());
        }

        private void OnClick_RecordBtn()
        {
            GameRecordData recordInfoData = new GameRecordData();
            recordInfoData.myTeam = startParam.MyTeam;
            recordInfoData.otherTeam = startParam.OtherTeam;
            // Lineups are picked by my home or away side, the same way the main result view picks
            // them.
            recordInfoData.myLineup = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.AwayLineup : ingameState.HomeLineup;
            recordInfoData.otherLineup = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.HomeLineup : ingameState.AwayLineup;

            Valvador.UIManager.Instance.Popup<IngameRecordPopup>().Open(recordInfoData);
        }
    }
}
