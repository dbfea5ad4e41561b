/*
 * Header bar showing the user's currencies, ball count and refill timer, the team's level, name,
 * logo and experience gauge, and a news ticker strip. OnShow fills everything from CommonData and
 * picks a ticker, and the OnSync handlers redraw the user or team parts. While the layer is
 * enabled, a coroutine rewrites the refill countdown every second. An invitation ticker takes
 * priority: it is shown on show and when it arrives, and ordinary tickers are ignored while one
 * exists. Each button handler does nothing during the skill block edit tutorial; otherwise it
 * opens a shop, menu or ticker popup.
 */
using System;
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN {
	public class CommonHeader : UILayer {

		DateTime dateTime;
		UILabel remainTimeLabel;

		public override UILayerTypes LayerType => UILayerTypes.Header;

		protected override void OnFirstShow() {
			EventDelegate.Add(this.Find<UIButton>("Widget/UserInfo/Gold/BuyBtn").onClick, OnClick_Gold);
			EventDelegate.Add(this.Find<UIButton>("Widget/UserInfo/Diamond/BuyBtn").onClick, OnClick_Diamond);
			EventDelegate.Add(this.Find<UIButton>("Widget/UserInfo/Ball/BuyBtn").onClick, OnClick_Ball);
			EventDelegate.Add(this.Find<UIButton>("Widget/Ticker/OpenBtn").onClick, OnClick_Ticker);
			EventDelegate.Add(this.Find<UIButton>("Widget/UserInfo/MenuBtn").onClick, OnClick_MenuBtn);

			// Cached for the one-second countdown coroutine, which skips its update while this is
			// still null.
			remainTimeLabel = this.Find<UILabel>("Widget/UserInfo/Ball/RemainTime");
		}

		protected override void OnShow() {
			RefreshUser();
			RefreshPlayers();
			Ticker invitationTicker = TickerClient.Instance.InvitationTicker;
			Ticker lastTicker = TickerClient.Instance.LastTicker;
			if (invitationTicker != null) {
				SetTicker(invitationTicker);
			}
			else if (lastTicker != null) {
				SetTicker(lastTicker);
			}
		}

		protected override void OnEnableLayer() {
			// Started by name, so it can also be stopped by name with StopCoroutine. Each call
			// starts a new loop.
			StartCoroutine("RefreshBallGenerateRemainSecond");
		}

		private void OnSyncUser() {
			RefreshUser();
		}

        private void OnSyncPlayers() {
			RefreshPlayers();
		}

		private void OnSyncTeam() {
			RefreshPlayers();
		}

		private void SetTicker(Ticker ticker) {
			GameObject tickerWidget = Find("Widget/Ticker");
			// The placeholder child is hidden and the tag and message children are shown, so once
			// any ticker is set the default text does not come back.
			UIUtils.Find(tickerWidget, "Default").SetActive(false);
			SpriteStyles.TickerTag(UIUtils.Find<UISprite>(tickerWidget, "Tag"), ticker.type);
			UIUtils.Find<UILabel>(tickerWidget, "Msg").text = ticker.message;
			UIUtils.Find(tickerWidget, "Tag").SetActive(true);
			UIUtils.Find(tickerWidget, "Msg").SetActive(true);
		}

		private void OnTicker(Ticker ticker) {
			if (TickerClient.Instance.InvitationTicker == null) {
				SetTicker(ticker);
			}
		}

		private void OnInvitationTicker(Ticker ticker) {
			SetTicker(ticker);
		}

		private void RefreshUser() {
			if (CommonData.user != null) {
				GameObject userInfo = Find("Widget/UserInfo");
				int remainSeconds = CommonData.user.ballGenerateRemainSeconds;
				UIUtils.Find<UILabel>(userInfo, "Diamond/Value").text = CommonData.user.diamond.ToString("N0");
				UIUtils.Find<UILabel>(userInfo, "Gold/Value").text = CommonData.user.gold.ToString("N0");
				UIUtils.Find<UILabel>(userInfo, "Ball/Value").Text("{0}/{1}", CommonData.user.ball, CommonData.user.maxBallCount);
				// A negative remaining time means no refill is pending, so the Max marker replaces
				// the countdown. With 125 seconds left the label reads 02:05.
				UIUtils.Find(userInfo, "Ball/RemainTime").SetActive(remainSeconds >= 0);
				UIUtils.Find(userInfo, "Ball/Max").SetActive(remainSeconds < 0);
				UIUtils.Find<UILabel>(userInfo, "Ball/RemainTime").text = string.Format("{0:00}:{1:00}", (remainSeconds / 60), (remainSeconds % 60));

				//イベントバッヂ更新
				UIUtils.Find(userInfo, "Diamond/EventBadge").SetActive(CommonData.user.diamondEvent);
				UIUtils.Find(userInfo, "Gold/EventBadge").SetActive(CommonData.user.goldEvent);
				UIUtils.Find(userInfo, "Ball/EventBadge").SetActive(CommonData.user.ballEvent);
			}
		}

		private void RefreshPlayers() {
			if (CommonData.team != null) {
				GameObject userInfo = Find("Widget/UserInfo");
				UIUtils.Find<UILabel>(userInfo, "TeamLevel/Label").text = CommonData.team.level.ToString();
				UIUtils.Find<UILabel>(userInfo, "TeamName/Label").text = CommonData.team.name;
				SpriteStyles.SmallTeamLogo(UIUtils.Find<UISprite>(userInfo, "TeamLogo"), CommonData.team.preferedTeam.Value, true);

				int gauge = CommonData.gameData.GetTeamLevelExp(CommonData.team.level);
				// Fill ratio is the current experience over the experience needed at the team's
				// level. For example, 30 of 120 gives 0.25.
				UIUtils.Find<UIProgressBar>(userInfo, "TeamLevel/GaugeBG").value = (float)CommonData.team.currentExp / (float)gauge;

			}
		}

		private IEnumerator RefreshBallGenerateRemainSecond() {
			while (true) {
				// The user's remaining seconds are recomputed from the clock on every read, so
				// this loop shows the countdown falling without a new sync. When it reads -1, the
				// label keeps its last text.
				if (CommonData.user != null && CommonData.user.ballGenerateRemainSeconds >= 0 && remainTimeLabel != null) {
					remainTimeLabel.text = string.Format("{0:00}:{1:00}"
								, (CommonData.user.ballGenerateRemainSeconds / 60)
								, (CommonData.user.ballGenerateRemainSeconds % 60));
				}
				yield return new WaitForSeconds(1.0f);
			}
		}

		private void OnClick_Gold() {
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}
			NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.GOLD);
		}

		private void OnClick_Diamond() {
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}
			NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.DIAMOND);
		}

		private void OnClick_Ball() {
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}
			NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.BALL);
		}

		private void OnClick_MenuBtn() {
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}
			MenuPopup.Open();
		}

		private void OnClick_Ticker() {
			if (PlayerSkillView_BlockEdit.IsProcessTutorial()) {
				return;
			}
			TickerPopup.OpenPopup();
		}
	}
}
