/*
 * Shows the realtime command battle result screen. Init stores the match data and reward list and
 * shows the layer, and Show offers any rewards in one popup. Next loads the lobby's realtime
 * command battle view, while Record opens the match record with both lineups.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class Result_RealtimeCommandBattle : UILayer
    {
        private GameStartDataParam startParam;
        private IngameState ingameState;
        private InGameResultState inGameResultState;
        private List<Item> rewardItems;
        
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }
        
        public void Init(GameStartDataParam startParam, IngameState ingameState, InGameResultState inGameResultState, List<Item> rewardItems)
        {
            this.startParam    = startParam;
            this.ingameState   = ingameState;
            this.inGameResultState   = inGameResultState;
            this.rewardItems = rewardItems;
            
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("RecordBtn").onClick, OnClick_RecordBtn);
        }
        
        public void Show()
        {
            // A null or empty reward list skips the popup.
            if (rewardItems != null && rewardItems.Count > 0)
            {
                UIManager.Instance.Popup<CommonItemRewardPopup>().Open(rewardItems, string.Empty);
            }
        }
        
        IEnumerator NextProcess()
        {
            // The coroutine only starts the scene load and then yields once.
            NPBUIManager.Instance.LoadLevel("Lobby", "RealtimeCommandBattleView", null);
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
            
            // Lineups are picked by MyHomeAway so that myLineup holds the player's side and
            // otherLineup the opponent's.
            recordData.myLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup;
            recordData.otherLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.HomeLineup : ingameState.AwayLineup;

            UIManager.Instance.Popup<IngameRecordPopup>().Open(recordData);
        }
        #endregion
    }
}
