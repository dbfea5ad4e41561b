/*
 * Drives the loading screen. Show reveals the layer and starts a coroutine that branches on the
 * concrete parameter type: it may play a cover animation, then asynchronously loads the Ingame,
 * StarChallenge or Lobby scene and updates a percentage label until loading is done. In-game
 * starts hide the loading text and tip, while other loads show them.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
	public class LoadingView : Valvador.UIView
	{
		[SerializeField]
		ChangeCoverAppear	changeCoverAppear;

		bool bCoverAppear = false;
		bool isIngameLoading = false;

		protected override void OnAwakeLayer()
		{
			base.OnAwakeLayer ();
		}

		public void Show(object param)
		{
			ShowLayer ();

			// Only a GameStartDataParam hides the "Loading" and "Tip" objects; any other parameter
			// shows them.
			var isEnable = param is GameStartDataParam ? false : true;

			Find("Loading").SetActive(isEnable);
			Find("Tip").SetActive(isEnable);

			changeCoverAppear.gameObject.SetActive (false);
			StartCoroutine (LoadScene(param));
		}

		IEnumerator LoadScene(object param)
		{
			// Yields one frame, so scene loading starts on the frame after Show.
			yield return null;

			AsyncOperation async = null;

			var ingameParam = param as GameStartDataParam;
			if(null != ingameParam)
			{
				changeCoverAppear.CoverAppear (ingameParam.MyTeamOrigin);

				// The in-game scene load begins only after the cover animation reports that it has
				// ended.
				while(!changeCoverAppear.AnimationEnd)
					yield return null;

				async = UIManager.Instance.LoadLevelAsync( "Ingame", ingameParam.viewName, param );
			}

			var starChallengeParam = param as LoadingParam_StarChallenge;
			if(null != starChallengeParam)
			{
				async = UIManager.Instance.LoadLevelAsync( "StarChallenge", starChallengeParam.viewName, starChallengeParam );
			}

			var lobbyLoadingParam = param as LobbyLoadingParam;
			if(null != lobbyLoadingParam)
			{
				// These three views receive isFromIngame as their load argument; every other lobby
				// view gets null.
				switch (lobbyLoadingParam.viewName) {
					case "RankingView":
					case "HomerunDerbyView":
					case "IntensiveTrainingView":
						async = UIManager.Instance.LoadLevelAsync( "Lobby", lobbyLoadingParam.viewName, lobbyLoadingParam.isFromIngame );
						break;
					default:
						async = UIManager.Instance.LoadLevelAsync( "Lobby", lobbyLoadingParam.viewName, null );
						break;
				}
			}

			if(false == isIngameLoading)
			{
				while(false == async.isDone)
				{
					// Progress runs from 0 to 1, so a value of 0.456 is shown as "46 %".
					float progress = async.progress * 100f;
					int pRounded = Mathf.RoundToInt(progress);

					NGUIUtils.Text(Find<UILabel>("Loading/Per"), "{0} %", pRounded);

					yield return true;
				}
			}
		}

		void SetTip(LoadingTipType type)
		{
			int rand = 0;
			string tipKey = string.Empty;
		
			switch (type)
			{
				case LoadingTipType.All:
					// Random.Range with ints excludes the upper bound, so this picks 1 to 21, and
					// D2 pads the number, for example 7 becomes "tip_07".
					rand = Random.Range(1, 22);
					tipKey = "tip_" + rand.ToString("D2");
					break;
				case LoadingTipType.Single:
					rand = Random.Range(1, 10);
					tipKey = "tip_singleLeague_" + rand.ToString("D2");
					break;
				case LoadingTipType.Ranking:
					rand = Random.Range(1, 7);
					tipKey = "tip_rankMatch_" + rand.ToString("D2");
					break;
				case LoadingTipType.IntensiveTraining:
					rand = Random.Range(1, 7);
					tipKey = "tip_training_" + rand.ToString("D2");
					break;
			}

			Find<UILabel>("Tip").text = "Tips.\n\n" + Localization.Get(tipKey);
		}

		/// <summary>
		/// The empty override gives the escape key no effect while this view is loading.
		/// </summary>
		internal override void OnEscapePressed()
		{
		}
	}
}
