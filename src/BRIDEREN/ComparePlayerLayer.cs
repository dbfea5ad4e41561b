/*
 * Shows the user's player against the opponent before a play. Play fills both cards from
 * IngameState, marks the weaker side and starts DoPlay. DoPlay tweens the cards in, shows VS,
 * holds for duration seconds, tweens everything back and hides the layer. Stop ends the sequence
 * early and hides the layer.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ComparePlayerLayer : UILayer
	{
		[SerializeField]
		private float duration = 3.0f;

		public override UILayerTypes LayerType => UILayerTypes.Default;

		IngameState ingameState;

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;
		}

		private void SetPlayer(string n, IngamePlayer player, bool down)
		{
			Find<DataHolder>("{0}/Card", n).Data = player;
			Find<UILabel>("{0}/Name", n).text = player.DisplayName;
			Find<UITexture>("{0}/Rarity", n).mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("ingame", string.Format("ingame_gradepanel_{0}", PlayerGradeUtils.GetCode(player.PlayerOrigin.grade)));
			Find<UILabel>("{0}/PP/Value", n).text = player.playerPower.ToString("n0");
			Find<UITable>("{0}/PP", n).Reposition();
			Find("{0}/Down", n).SetActive(down);
		}

		private IEnumerator DoPlay()
		{
			// Only the MyPlayer tween length sets the first wait. The other card and the layer's
			// own tweens start at the same moment.
			float effectDuration = NGUIUtils.PlayAllTweeners(Find("MyPlayer"), true, true);
			NGUIUtils.PlayAllTweeners(Find("OtherPlayer"), true, true);
			NGUIUtils.PlayAllTweeners(gameObject, true, false);
			yield return new WaitForSeconds(effectDuration);

			Find("VS").SetActive(true);

			yield return new WaitForSeconds(duration);

			// Playing the layer's tweens in reverse takes the cards out, and the returned length
			// decides how long to wait before hiding.
			effectDuration = NGUIUtils.PlayAllTweeners(gameObject, false, false);
			yield return new WaitForSeconds(effectDuration);

			gameObject.SetActive(false);
		}

		public YieldInstruction Play()
		{
			// When the user's side is on offense, MyPlayer shows the batter; otherwise it shows
			// the pitcher.
			var myBat = (ingameState.Offense == ingameState.User);
			IngamePlayer battle = myBat ? ingameState.Batter : ingameState.Pitcher;
			IngamePlayer pitch = myBat ? ingameState.Pitcher : ingameState.Batter;
			// Down is set only for a strictly lower playerPower, so equal powers mark neither
			// card. For example, 1200 against 1500 marks only the 1200 card.
			SetPlayer("MyPlayer", battle, battle.playerPower < pitch.playerPower);
			SetPlayer("OtherPlayer", pitch, pitch.playerPower < battle.playerPower);
			// VS stays hidden until DoPlay finishes the entry tweens.
			Find("VS").SetActive(false);

			gameObject.SetActive(true);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTRO");
            return StartCoroutine("DoPlay");
		}

		public void Stop()
		{
			StopCoroutine("DoPlay");
			gameObject.SetActive(false);
		}
	}
}
