/*
 * Shows the inning-change banner. Play makes the layer visible, and a coroutine fills in the
 * inning number and a top/bottom plus offense/defense text from IngameState, waits duration
 * seconds, then hides the layer.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ChangeTurnLayer : UILayer
	{
		[SerializeField]
		private float duration = 0.8f;

		IngameState ingameState;

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;
		}

		private IEnumerator ChangeTurn()
		{
			string inning = ingameState.Inning.ToString();
			// Offense AWAY picks the top-of-inning key. The second key depends on whether the
			// user's side is the one batting.
			string text = Localization.Get(ingameState.Offense == HomeAway.AWAY ? "ingame_topOfTheInning" : "ingame_bottomOfTheInning") + Localization.Get(ingameState.Offense == ingameState.User ? "ingame_offenseInning" : "ingame_defenseInning");

			var table = Find("Table");
			// The inning and text go into both each label and its child Label, so both copies must
			// change together.
			UIUtils.Find<UILabel>(table, "Inning").text = inning;
			UIUtils.Find<UILabel>(table, "Text").text = text;
			UIUtils.Find<UILabel>(table, "Inning/Label").text = inning;
			UIUtils.Find<UILabel>(table, "Text/Label").text = text;
			// The table is repositioned after the texts change, so the layout follows the new
			// label contents.
			table.GetComponent<UITable>().Reposition();

			yield return new WaitForSeconds(duration);
			gameObject.SetActive(false);
		}

		public YieldInstruction Play()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INNING");
			gameObject.SetActive(true);
			return StartCoroutine("ChangeTurn");
		}
	}
}
