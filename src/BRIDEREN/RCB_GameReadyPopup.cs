/*
 * Drives the PvP room waiting screen for both the host and a challenger. OnShow resets the UI and
 * starts DoJoinRoom. DoJoinRoom fetches the host team, then long-polls challenge changes. Each
 * state goes through SetChallenge, which updates the guest, buttons and countdown and tells the
 * loop whether to stop. After an ACCEPT it joins the room until roomInfo.sync is set. It then
 * either returns roomInfo with OK or closes, cancelling on the server if cancelled. The closable
 * and canceled fields make close requests during this flow into cancellation that the loop picks
 * up.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN {
public class RCB_GameReadyPopup : NGUIPopup {

	/// <summary>
	/// Stays false while DoJoinRoom runs; OnResult closes the popup only after the finally block
	/// sets it.
	/// </summary>
	bool closable = false;

	/// <summary>
	/// Set by escape, the back button or an early OnResult. The watch loop polls it every frame to
	/// abort.
	/// </summary>
	bool canceled;

	MatchRoomInfo roomInfo;
	MatchChallengeState challenge;

	SimpleIngameTeam host;
	SimpleIngameTeam guest;

	/// <summary>
	/// Non-null only while the deny confirmation is open, so OnResult knows to close that
	/// MessagePopup too.
	/// </summary>
	PopupState confirmPopup;

	/// <summary>
	/// Consecutive failed watch requests allowed before giving up; the count resets after each
	/// successful watch.
	/// </summary>
	int watchMaxRetry = 5;
	float watchRetryInterval = 1f;

	// 호스트면 true, 도전자면 false
	bool isHost = true;

	// 호스트가 결정되어있다면 challenge는 nil이어야 하고, 방송 관전, 리플레이 등의 이유로 도전자는 challenge에 자기 정보를 넣어줘야 한다
	public PopupState<MatchRoomInfo> Open(MatchRoomInfo roomInfo, MatchChallengeState challenge = null)
	{
		// A missing challenge marks the host. The host gets a fresh state with seq 0, so watching
		// starts from seq 0.
		this.isHost = (challenge == null);
		this.roomInfo = roomInfo;
		this.challenge = challenge ?? new MatchChallengeState(){ seq = 0 };
		return ShowPopup<MatchRoomInfo>();
	}

	internal override void OnEscapePressed()
	{
		// Requests cancellation only; DoJoinRoom notices it and handles closing.
		canceled = true;
	}

	protected override void OnResult(PopupResults result)
	{
		// While joining, a close request becomes cancellation, and the finally block of DoJoinRoom
		// later calls OnResult again with closable set.
		if (closable) {
			if (UIManager.Instance.IsPopupLoaded<LineupInfoPopup>()) UIManager.Instance.Popup<LineupInfoPopup>().Close();
			if (confirmPopup != null && UIManager.Instance.IsPopupLoaded<MessagePopup>()) UIManager.Instance.Popup<MessagePopup>().Close();
			base.OnResult(result);
		} else {
			canceled = true;
		}
	}

	protected override void OnFirstShow()
	{
		EventDelegate.Add(Find<UIButton>("Info/CopyBtn").onClick, OnClickCopyPassword);
		EventDelegate.Add(Find<UIButton>("Info/InvitationMatchBtn").onClick, OnClickAccept);
		EventDelegate.Add(Find<UIButton>("Info/Button/StoreBoxBtn").onClick, OnClickDeny);
		EventDelegate.Add(Find<UIButton>("Info/BackBtn").onClick, OnClickBack);
		EventDelegate.Add(Find<UIButton>("Info/Other/DetailBtn").onClick, OnClickOtherDetail);
	}

	protected override void OnShow()
	{
		// Clears both teams and disables the buttons before DoJoinRoom refills them.
		SetNoticeText("PVP_GameReadyPop_Text01");
		SetRoomId(roomInfo.roomId);
		SetHost(null);
		SetGuest(null);
		EnableButtons(false);
		StartCoroutineWhenActive("DoJoinRoom");
	}

	void OnClickCopyPassword()
	{
		UniClipboard.SetText(roomInfo.roomId.ToString());
		UIManager.Instance.Popup<ToastMessagePopup>().Open("PVP_InvitationPop_Toast01");
	}

	void SetNoticeText(string key, params object[] args)
	{
		var noticeText = Find<UILabel>("Info/NoticeText");
		if (string.IsNullOrEmpty(key)) {
			noticeText.text = string.Empty;
		} else {
			noticeText.LocalizedText(key, args);
		}
	}

	void SetRoomId(long roomId)
	{
		// Room id 0 shows an empty password and disables the copy button.
		var passwordText = roomId == 0 ? string.Empty : roomId.ToString();
		Find<UILabel>("Info/PasswordText").text = passwordText;
		Find<UIButton>("Info/CopyBtn").isEnabled = roomId != 0;
	}

	void SetTeam(string root, SimpleIngameTeam team, HomeAway homeAway)
	{
		// The home/away label is written even when team is null. A null team then hides the whole
		// root node.
		Find<UILabel>("Info/{0}HomeAway/Label", root).text = HomeAwayUtils.ToLocalization(homeAway);
		if (team != null) {
			SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/{0}/TeamLogo/Sprite", root), team.team.preferedTeam.Value);
			Find<UILabel>("Info/{0}/TP", root).text = team.teamPower.ToString("N0");
			Find<UILabel>("Info/{0}/TeamName", root).text = team.team.name;

			// The starting pitcher is the player whose lineupOrder equals startingPitcher. If none
			// matches, the batting-order item is hidden.
			var player = team.simpleIngameLineup.players.Find(p => p.lineupOrder == team.simpleIngameLineup.startingPitcher);
			if (player != null) {
				Find<DataHolder>("Info/{0}/BattingOrderItem/Card", root).Data = player;
				SpriteStyles.PlayerGradeMark(Find<UISprite>("Info/{0}/BattingOrderItem/Grade/Sprite", root), player.grade);
				Find<UILabel>("Info/{0}/BattingOrderItem/Name", root).text = player.DisplayName;
				Find<UILabel>("Info/{0}/BattingOrderItem/Position/Label", root).text = player.lineupPosition.ToLocalizedString();
				Find<UILabel>("Info/{0}/BattingOrderItem/Order", root).LocalizedText("common_position_pitcher_abbr");
			}
			Find("Info/{0}/BattingOrderItem", root).SetActive(player != null);
		}
		Find("Info/{0}", root).SetActive(team != null);
	}

	void SetHost(SimpleIngameTeam team)
	{
		host = team;
		// isHost decides whether the host is drawn on the "My" or the "Other" side. The loading
		// node shows only for a host who has a team but no guest yet.
		SetTeam(isHost ? "My" : "Other", host, HomeAway.HOME);
		Find("Info/Loading").SetActive(isHost && host != null && guest == null);
	}

	void SetGuest(SimpleIngameTeam team)
	{
		// The sound plays only for the host, and only when a guest appears where there was none.
		if (isHost && guest == null && team != null) SoundManager.Instance.PlaySoundByKey("PVP_01");
		guest = team;
		SetTeam(isHost ? "Other" : "My", guest, HomeAway.AWAY);
		Find("Info/Loading").SetActive(isHost && host != null && guest == null);
	}

	void EnableButtons(bool enable)
	{
		Find<UIButton>("Info/InvitationMatchBtn").isEnabled = enable;
		Find("Info/InvitationMatchBtn/Disabled").SetActive(!enable);
		Find<UIButton>("Info/Button/StoreBoxBtn").isEnabled = enable;
		Find<EffectManager>("Info/InvitationMatchBtn/Info/Effect").Set(enable);
		Find("Info/InvitationMatchBtn/Circle").SetActive(!enable);
	}

	void OnClickAccept()
	{
		StartCoroutine("DoAcceptChallenger");
	}

	void OnClickDeny()
	{
		StartCoroutine("DoDenyChallenger");
	}

	void OnClickBack()
	{
		OnResult(PopupResults.Cancel);
	}

	void OnClickOtherDetail()
	{
		var team = isHost ? guest : host;
		if (team != null) UIManager.Instance.Popup<LineupInfoPopup>().Open(team.team.userId, false, LineupType.NATIONAL_BATTLE);
	}

	IEnumerator RefreshSeconds()
	{
		// Counts down the challenge's remaining time, waking on each second boundary. E.g. 2350 ms
		// gives mod 350 and ceil(2.35) = 3, so 3 shows and the wait is 0.35 s. Then 2000 ms gives
		// 2 with a 1 s wait.
		for (var remain = challenge.CalcMillisRemain(); remain > 0; remain = challenge.CalcMillisRemain()) {
			var mod = remain % 1000;
			var sec = Mathf.CeilToInt(0.001f * remain);
			SetNoticeText("PVP_GameReadyPop_Text03", sec);
			yield return new WaitForSeconds(mod > 0?0.001f * mod:1);
		}
		SetNoticeText("PVP_GameReadyPop_Text03", 0);
	}

	IEnumerator DoAcceptChallenger()
	{
		// Nothing here changes local state; an ACCEPT status reaching the watch loop in DoJoinRoom
		// moves the popup on.
		using (var req = HttpApi.AcceptPvPChallenger(roomInfo, guest.team.userId)) {
			while (!req.State.IsFinal()) yield return null;
			if (!req.ResultState.IsOK()) yield break;
		}
	}

	IEnumerator DoDenyChallenger()
	{
		// Waits for the confirmation to close. The server deny is sent only if OK was chosen and a
		// guest is still present.
		confirmPopup = UIManager.Instance.Popup<MessagePopup>().Open("PVP_GameReadyPop_Text05", PopupResults.OK | PopupResults.Cancel);
		while (confirmPopup.State != PopupStates.Closed) yield return null;
		var isOk = confirmPopup.Result == PopupResults.OK;
		confirmPopup = null;
		if (isOk && guest != null) {
			using (var req = HttpApi.DenyPvPChallenger(roomInfo, guest.team.userId)) {
				while (!req.State.IsFinal()) yield return null;
				if (!req.ResultState.IsOK()) yield break;
			}
		}
	}

	/// <summary>
	/// Returns false to leave (a stranger challenge or a deny for the challenger), true on ACCEPT,
	/// and null to keep watching. Each call restarts the countdown only for a CHALLENGE status.
	/// </summary>
	bool? SetChallenge(MatchChallengeState challenge)
	{
		this.challenge = challenge;
		challenge.SetReceived();
		StopCoroutine("RefreshSeconds");
		// Host buttons are usable only while a challenge is pending.
		if (isHost) EnableButtons(challenge.status == MatchChallengeStatus.CHALLENGE);
		// 모르는 사람이 끼어들면 그냥 빠져나간다
		if (!isHost && challenge.challengerId != CommonData.user.id) return false;
		if (challenge.status == MatchChallengeStatus.ACCEPT) return true;
		// 거부되면 true 빼고 끌 수 있다
		if (!isHost && challenge.status == MatchChallengeStatus.DENY) {
			UIManager.Instance.Popup<MessagePopup>().Open("PVP_GameReadyPop_Text06", false, false, string.Empty);
			return false;
		}
		if (challenge.status == MatchChallengeStatus.CHALLENGE) {
			SetGuest(challenge.challenger);
			StartCoroutine("RefreshSeconds");
		} else if (guest != null && guest.team.userId == challenge.challengerId) {
			SetGuest(null);
		}
		if (guest == null && isHost) {
			SetNoticeText("PVP_GameReadyPop_Text02");
		}
		return null;
	}

	IEnumerator DoCancel()
	{
		if (isHost) {
			using (var req = HttpApi.CancelPvPRoom(roomInfo)) {
				while (!req.State.IsFinal()) yield return null;
			}
		} else {
			using (var req = HttpApi.CancelPvPChallenge(roomInfo)) {
				while (!req.State.IsFinal()) yield return null;
			}
		}
	}

	IEnumerator DoJoinRoom()
	{
		// Applies the initial state so the guest side and buttons match it before the first
		// request.
		SetChallenge(challenge);

		// Any exit from the try, including the yield breaks, runs the finally block. That block
		// decides between returning OK and closing.
		try {
			var watchRetry = 0;
			canceled = false;
			closable = false;
			using (var req = HttpApi.GetPvPHostTeam(roomInfo)) {
				while (!req.State.IsFinal()) yield return null;
				if (!req.ResultState.IsOK()) yield break;
				SetHost(req.GetResponse<SimpleIngameTeam>());
			}
			// Loops until ACCEPT or cancellation; a non-null answer from SetChallenge also breaks
			// out.
			while (!canceled && challenge.status != MatchChallengeStatus.ACCEPT) {
				// Each watch passes the current challenge.seq, which SetChallenge replaces
				// whenever a new state arrives.
				using (var req = HttpApi.WatchPvPChallenge(roomInfo, challenge.seq, 30000)) {
					while (!req.State.IsFinal() && !canceled) yield return null;
					if (canceled) {
						// A cancelled watch that is still running is aborted.
						if (!req.State.IsFinal()) req.Abort();
					} else if (req.ResultState.IsOK()) {
						var newChallenge = req.ResponseJson<MatchChallengeState>();
						if (newChallenge != null && SetChallenge(newChallenge) != null) {
							break;
						}
						watchRetry = 0;
					} else {
						var result = req.GetErrorResult();
						// 입력 불가능한 타임아웃
						if (result != null && result.code > 0 || ++watchRetry > watchMaxRetry) {
							req.FireHttpError();
							break;
						} else {
							// Waits about watchRetryInterval seconds of frame time before
							// retrying, stopping early on cancel.
							for (var remainTime = watchRetryInterval; remainTime > 0 && !canceled; remainTime -= Time.deltaTime) yield return null;
						}
					}
				}
			}
			if (challenge.status == MatchChallengeStatus.ACCEPT) {
				// Only the host or the accepted challenger joins; anyone else falls through to the
				// finally block and closes.
				if (isHost || challenge.challengerId  == CommonData.user.id) {
					Loading = true;
					// Retries the join until sync is filled. A failed request sets canceled, which
					// leads to DoCancel and then Close.
					while (roomInfo.sync == null) {
						using (var req = HttpApi.JoinPvPRoom(roomInfo)) {
							while (!req.State.IsFinal()) yield return null;
							if (!req.ResultState.IsOK()) {
								canceled = true;
								break;
							} else {
								roomInfo.sync = req.ResponseJson<IngameApiResult>().ingameSync;
							}
						}
					}
				}
			}
			if (canceled) {
				yield return StartCoroutine("DoCancel");
			}
		} finally {
			// roomInfo.sync being set is the only case that returns roomInfo with OK; every other
			// exit closes the popup.
			Loading = false;
			closable = true;
			if (roomInfo.sync != null) {
				state.ResultParam = roomInfo;
				OnResult(PopupResults.OK);
				SoundManager.Instance.PlaySoundByKey("PVP_02");
			} else {
				Close();
			}
		}
	}
}
}
