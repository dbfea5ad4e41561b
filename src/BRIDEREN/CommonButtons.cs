/*
 * Footer bar of six navigation buttons. OnFirstShow wires each button to its click handler once,
 * and every OnShow clears the selected promote guide and re-runs UpdateButtons. UpdateButtons
 * disables the button for the view UIManager reports as current and sets the gacha button
 * highlight from the user's gacha flag. Each click handler runs the same guards before navigating:
 * a pending lineup discard, then a tactics discard, then the skill block edit tutorial. The first
 * guard that returns true ends the click.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN {

	public class CommonButtons : UILayer {

		/// <summary>
		/// Optional guide type passed to GoToPlayerManagement by the Management button. OnShow
		/// resets it to null, so a value has to be assigned after the footer is shown to take
		/// effect.
		/// </summary>
		public PromoteGuideType? SelectedPromoteGuideType { get; set; }

		public override UILayerTypes LayerType => UILayerTypes.Footer;

		protected override void OnFirstShow() {
			EventDelegate.Add(this.Find<UIButton>("Widget/Home").onClick, OnClick_Home);
			EventDelegate.Add(this.Find<UIButton>("Widget/GameMode").onClick, OnClick_GameMode);
			EventDelegate.Add(this.Find<UIButton>("Widget/Lineup").onClick, OnClick_Lineup);
			EventDelegate.Add(this.Find<UIButton>("Widget/Management").onClick, OnClick_Management);
			EventDelegate.Add(this.Find<UIButton>("Widget/Gacha").onClick, OnClick_Gacha);
			EventDelegate.Add(this.Find<UIButton>("Widget/Shop").onClick, OnClick_Shop);
		}

		protected override void OnShow() {
			SelectedPromoteGuideType = null;
			UpdateButtons();
		}

		private void UpdateButtons() {
			// Disables only the button whose view is already current. For example, with LineupView
			// current, Lineup is disabled and the other five are enabled.
			this.Find<UIButton>("Widget/Home").isEnabled = UIManager.Instance.CurrentView is LobbyView ? false : true;
			this.Find<UIButton>("Widget/GameMode").isEnabled = UIManager.Instance.CurrentView is GameModeBridgeView ? false : true;
			this.Find<UIButton>("Widget/Lineup").isEnabled = UIManager.Instance.CurrentView is LineupView ? false : true;
			this.Find<UIButton>("Widget/Management").isEnabled = UIManager.Instance.CurrentView is PlayerManagementView ? false : true;
			this.Find<UIButton>("Widget/Gacha").isEnabled = UIManager.Instance.CurrentView is GachaShopView ? false : true;
			this.Find<UIButton>("Widget/Shop").isEnabled = UIManager.Instance.CurrentView is ShopView ? false : true;
			SetState_GachaBtn();
		}

		/// <summary>
		/// With the gacha flag set, the sprite's tween plays forward and its effect is switched on.
		/// Otherwise the tween is rewound to its start and disabled and the effect is switched off,
		/// so the sprite rests in its initial state.
		/// </summary>
		private void SetState_GachaBtn() {
			if (CommonData.user.gachaFlag == true) {
				this.Find<UITweener>("Widget/Gacha/Sprite").PlayForward();
				this.Find<EffectManager>("Widget/Gacha/Sprite").Set(true);
			}
			else {
				this.Find<UITweener>("Widget/Gacha/Sprite").ResetToBeginning();
				this.Find<UITweener>("Widget/Gacha/Sprite").enabled = false;
				this.Find<EffectManager>("Widget/Gacha/Sprite").Set(false);
			}
		}

		private void OnSyncUser() {
			SetState_GachaBtn();
		}

		/// <summary>
		/// Polls the shop product request once per frame until it reaches a final state, and stops
		/// without showing ShopView if the result is not OK. The finally block clears Loading on
		/// both the early exit and the normal path, and the using block disposes the request.
		/// </summary>
		private IEnumerator OpenShopView() {
			try {
				Loading = true;
				using (var req = HttpApi.GetShopProduct()) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					if (!req.ResultState.IsOK()) {
						yield break;
					}
					UIManager.Instance.View<ShopView>().Show(req.GetResponse<ShopProductData>());
				}
			}
			finally {
				Loading = false;
			}
		}

		private void OnClick_Home() {
			// A ConfirmDiscard that returns true ends the click here. The handler itself is passed
			// in, so the guard holds a callback that repeats this same navigation.
			if (LineupView.ConfirmDiscard(OnClick_Home)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_Home)) {
				return;
			}

			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			NPBUIManager.Instance.GoToHome();
		}

		private void OnClick_GameMode() {
			if (LineupView.ConfirmDiscard(OnClick_GameMode)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_GameMode)) {
				return;
			}

			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			// At the LINE_UP_TEAM_RULE tutorial step, the next step is posted first in a
			// coroutine, with the navigation passed as its callback. At any other step it
			// navigates at once.
			if (CommonData.user.tutorialStep == TutorialStep.LINE_UP_TEAM_RULE) {
				StartCoroutine(NPBUIManager.Instance.PostNextTutorialStep(NPBUIManager.Instance.GoToGameModeBridge));
			}
			else {
				NPBUIManager.Instance.GoToGameModeBridge();
			}
		}

		private void OnClick_Lineup() {
			// Event lineup removal is checked before anything else. An already current LineupView
			// then ends the click before the discard guards run.
			if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Lineup)) {
				return;
			}
			if (UIManager.Instance.CurrentView is LineupView) {
				return;
			}
			if (LineupView.ConfirmDiscard(OnClick_Lineup)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_Lineup)) {
				return;
			}

			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			LineupView.ShowLineup(LineupPrevState.None);
		}

		private void OnClick_Management() {
			if (LineupView.ConfirmDiscard(OnClick_Management)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_Management)) {
				return;
			}
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			NPBUIManager.Instance.GoToPlayerManagement(SelectedPromoteGuideType);
		}

		private void OnClick_Gacha() {
			if (LineupView.ConfirmDiscard(OnClick_Gacha)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_Gacha)) {
				return;
			}

			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			if (CommonData.user.tutorialStep == TutorialStep.LOBBY_BASIC) {
				StartCoroutine(NPBUIManager.Instance.PostNextTutorialStep(NPBUIManager.Instance.GoToGachaShop));
			}
			else {
				NPBUIManager.Instance.GoToGachaShop();
			}
		}

		private void OnClick_Shop() {
			if (LineupView.ConfirmDiscard(OnClick_Shop)) {
				return;
			}
			if (OfficialLeagueView_Tactics.ConfirmDiscard(OnClick_Shop)) {
				return;
			}
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}

			NPBUIManager.Instance.GoToShop();
		}
	}
}
