/*
 * Runs the star-challenge screen: it hides the three sub-views, fetches the top data from the
 * server in a coroutine, and then shows the level select, the stage list or one game stage. Both
 * Show overloads go through CheckStarChallengeTop. Loading stays set for the whole request.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class StarChallengeView : UIView
	{
		[SerializeField]
		private StarChallengeView_LevelSelect levelSelectView;

		[SerializeField]
		private StarChallengeView_Stage stageView;

		[SerializeField]
		private StarChallengeView_Game gameView;

		public void Show()
		{
			ShowLayer();
			HideAll();
			// param stays null when there is no game data, and the chosen sub-view then receives
			// null.
			LoadingParam_StarChallenge param = null;
			if (CommonData.gameData != null)
			{
				param = CommonData.gameData.starChallengeLoadingParam;
			}
			StartCoroutine(CheckStarChallengeTop(0, param));
		}

		public void Show(int level, int directStage)
		{
			ShowLayer();
			HideAll();
			StartCoroutine(CheckStarChallengeTop(level, null, directStage));
		}

		protected override void OnFirstShow()
		{
			Initialize();
		}

		protected override void OnShow()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey);
		}

		protected void Initialize()
		{
			levelSelectView.Initialize();
			stageView.Initialize();
		}

		private void HideAll()
		{
			levelSelectView.Hide();
			stageView.Hide();
			gameView.Hide();
		}

		private IEnumerator CheckStarChallengeTop(int level, LoadingParam_StarChallenge param, int directStage = -1)
		{
			try
			{
				base.Loading = true;
				yield return null;
				using HttpRequest req = HttpApi.PostStarChallengeTop(level);
				HttpApiUtils.SetCustomErrorHandler(req, delegate
				{
					NPBUIManager.Instance.GoToHome();
				});
				while (!req.State.IsFinal())
				{
					yield return null;
				}
				// A failed request stops here with every sub-view still hidden. The finally block
				// still clears Loading.
				if (!req.ResultState.IsOK())
				{
					yield break;
				}
				StarChallengeTopRespone respone = HttpApiUtils.GetResponse<StarChallengeTopRespone>(req);
				// A null top means the level select is shown with the response banner.
				if (respone.top == null)
				{
					levelSelectView.Show(param, respone.banner);
				}
				else
				{
					if (respone.top.finalStageLoss)
					{
						// When finalStageLoss is set, any incoming param is replaced by one that
						// carries only that flag.
						param = null;
						param = new LoadingParam_StarChallenge
						{
							finalStageLoss = true
						};
					}
					// -1 is the default and means no direct stage. Otherwise Find returns null if
					// no stageNumber matches.
					if (directStage != -1)
					{
						gameView.Show(level, respone.top, respone.top.stages.Find((StarChallengeStage p) => p.stageNumber == directStage), null);
						yield break;
					}
					stageView.Show(respone.top, param);
				}
			}
			finally
			{
				base.Loading = false;
			}
		}

		internal override void OnEscapePressed()
		{
			// The sub-views are checked in this order. If none is active, escape does nothing.
			if (levelSelectView.gameObject.activeInHierarchy)
			{
				NPBUIManager.Instance.GoToGameModeBridge();
			}
			else if (stageView.gameObject.activeInHierarchy)
			{
				stageView.OnClick_BackBtn();
			}
			else if (gameView.gameObject.activeInHierarchy)
			{
				gameView.OnClick_BackBtn();
			}
		}
	}
}
