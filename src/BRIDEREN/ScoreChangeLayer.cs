/*
 * Shows a short score popup: the user's team logo and runs beside the opponent's, plays every
 * tween under the layer from its start, then hides itself after duration seconds. Play returns the
 * coroutine, so a caller can yield on it until the popup closes.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
	public class ScoreChangeLayer : UILayer
	{
		IngameState ingameState;
		[SerializeField] float duration = 1.5f;

		public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;
		}

		public YieldInstruction Play()
		{
			gameObject.SetActive(true);
			return StartCoroutine("DoPlay");
		}

        IEnumerator DoPlay()
        {
            HomeAway myTurn = this.ingameState.User;
            SpriteStyles.LargeTeamLogo(Find<UISprite>("MyTeam/Emblem"), this.ingameState.GetLineup(myTurn).PreferedTeam, true);
            Find<UILabel>("MyTeam/Score").text = this.ingameState.GetLineScore(myTurn).r.ToString();
            SpriteStyles.LargeTeamLogo(Find<UISprite>("OtherTeam/Emblem"), this.ingameState.GetLineup(HomeAwayUtils.Other(myTurn)).PreferedTeam, true);
            Find<UILabel>("OtherTeam/Score").text = this.ingameState.GetLineScore(HomeAwayUtils.Other(myTurn)).r.ToString();

            foreach (var tween in transform.GetComponentsInChildren<UITweener>(true))
            {
                tween.ResetToBeginning();
                tween.Play(true);
            }

            // WaitForSeconds uses scaled time, so a changed Time.timeScale changes how long the
            // popup stays.
            yield return new WaitForSeconds(duration);
            gameObject.SetActive(false);
        }
	}
}
