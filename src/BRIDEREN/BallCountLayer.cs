/*
 * Shows the inning label and the ball, strike and out lamps, all read from the IngameState that
 * Init must supply before any refresh runs.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class BallCountLayer : UILayer
	{
		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		IngameState ingameState;

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;
		}

		protected void SetCount(string name, int max, int value)
		{
			// The loop starts at 1 and stops before max, so max 4 checks lamps 1 to 3. With value
			// 2, lamps 1 and 2 turn on and lamp 3 turns off. A tween plays only on a lamp that was
			// off and now turns on.
			for (int i = 1;i < max; ++i)
			{
				var go = Find(string.Format("{0}/{1}/On", name, i));
				bool needSound = i <= value && !go.activeSelf;
				go.SetActive(i <= value);
				if (needSound) NGUIUtils.PlayAllTweeners(go, true, true);
			}
		}

		public void RefreshBS()
		{
			SetCount("B", 4, ingameState.B);
			SetCount("S", 3, ingameState.S);
		}

		public void RefreshAll()
		{
			string inningFormat = (ingameState.Offense == HomeAway.AWAY) ? "common_topOfTheInning" : "common_bottomOfTheInning";
			NGUIUtils.LocalizedText(Find<UILabel>("Inning"), inningFormat, new object[] { ingameState.Inning });
			RefreshBS();
			SetCount("O", 3, ingameState.Outs);
		}
	}
}
