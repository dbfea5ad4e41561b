/*
 * Plays a substitution banner. Play makes the layer visible and starts a coroutine that walks the
 * IngameState's substitutions, shows each incoming and outgoing player pair for duration seconds,
 * and then hides the layer. Init must supply the state first.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ChangePlayerLayer : UILayer
	{
		[SerializeField]
		private float duration = 1.8f;

		public override UILayerTypes LayerType => UILayerTypes.Default;

		IngameState ingameState;

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;
		}

		private void SetSubstitutionPlayer(string n, IngamePlayer player)
		{
			Find<DataHolder>("{0}/Card", n).Data = player;
			Find<UILabel>("{0}/Name", n).text = player.DisplayName;
			Find<UITexture>("{0}/Rarity", n).mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("ingame", string.Format("ingame_gradepanel_{0}", PlayerGradeUtils.GetCode(player.PlayerOrigin.grade)));
		}

		private IEnumerator SubstitutionLoop()
		{
			foreach (IngameSubstitution substitution in ingameState.Substitutions)
			{
				var pos = substitution.substitution.position;
				// Only PH and P substitutions get cards and a wait, with the PH or RP badge
				// matching the position. Any other position is passed over at once.
				if ((pos == IngamePosition.PH && pos != null) || (pos == IngamePosition.P && pos != null))
				{
					Find("PH").SetActive(pos == IngamePosition.PH);
					Find("RP").SetActive(pos == IngamePosition.P);
					SetSubstitutionPlayer("InPlayer", substitution.inPlayer);
					SetSubstitutionPlayer("OutPlayer", substitution.outPlayer);

					yield return new WaitForSeconds(duration);
				}
			}
			gameObject.SetActive(false);
		}

		public YieldInstruction Play()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_PLAYER_CHANGE");
			gameObject.SetActive(true);
			// The returned coroutine lets a caller yield until every shown substitution has had
			// its time on screen.
			return StartCoroutine("SubstitutionLoop");
		}
	}
}
