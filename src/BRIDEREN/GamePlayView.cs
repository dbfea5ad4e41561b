/*
 * Runs the on-screen play of one game. Show builds an IngameState from the start parameters, turns
 * any server-reported ready plate-appearance count into a skip, and calls StartGame. StartGame
 * either resolves every plate appearance at once and posts the result, or sets up the UI layers
 * and starts the IngameLoop coroutine, which plays one plate appearance at a time. A plate
 * appearance can detour through OnInterrupt, where tactics are collected and some results are
 * replayed with the 3D simulator. When a room is given, a Sync coroutine long-polls the server
 * alongside the loop and writes into the same state. Time.timeScale is global and is changed in
 * several places, so the code resets it to 1 at game end and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;
using UnityEngine;

namespace BRIDEREN
{
	public class GamePlayView : UIView
	{
		[SerializeField]
		private Ingame2D ingamePrefab;

		[SerializeField]
		private bool pitchDisabled;

		[SerializeField]
		private ScoreBoardLayer scoreBoardLayer;

		[SerializeField]
		private TeamInfoLayer teamInfoLayer;

		[SerializeField]
		private BallCountLayer ballCountLayer;

		[SerializeField]
		private SkillInfoLayer skillInfoLayer;

		[SerializeField]
		private InterruptionLayer interruptionLayer;

		[SerializeField]
		private ChangePlayerLayer changePlayerLayer;

		[SerializeField]
		private ChangeTurnLayer changeTurnLayer;

		[SerializeField]
		private ComparePlayerLayer comparePlayerLayer;

		[SerializeField]
		private ScoreChangeLayer scoreChangeLayer;

		[SerializeField]
		private DirectionVSLayer directionVSLayer;

		/// <summary>
		/// Delay, in scaled seconds, before each plate appearance that the user did not interrupt.
		/// </summary>
		[SerializeField]
		[Range(0f, 5f)]
		private float hitDelay = 0.2f;

		/// <summary>
		/// Pushed to ingame2D by UpdateIngameSettings. It is also the speed OnInterrupt eases back
		/// to after a 3D replay.
		/// </summary>
		[SerializeField]
		[Range(1f, 10f)]
		private float timeScale = 5f;

		/// <summary>
		/// Wait after a plate appearance that scored no runs. IngameLoop also passes it as the
		/// window for hiding skill info.
		/// </summary>
		[SerializeField]
		[Range(0f, 5f)]
		private float resultDuration = 1f;

		[SerializeField]
		[Range(0f, 5f)]
		private float baseCutInDuration = 1.5f;

		[SerializeField]
		[Range(0f, 5f)]
		private float baseCutInDelay = 0.3f;

		protected GameStartDataParam startParam;

		protected IngameState ingameState;

		private Ingame2D ingame2D;

		/// <summary>
		/// Set by the escape key or by resuming the app. The next loop iteration clears it and
		/// turns on the team-info pause, so the pause begins between plate appearances and not in
		/// the middle of one.
		/// </summary>
		private bool pauseNextPa;

		/// <summary>
		/// IngameLoop waits for this coroutine to finish before it shows the game end.
		/// </summary>
		private Coroutine syncCoroutine;

		/// <summary>
		/// Collected once in OnFirstShow, inactive layers included. Sync sends OnIngameSync only to
		/// those active at that moment.
		/// </summary>
		private UILayer[] layers;

		/// <summary>
		/// Plate appearances skipped per real second spent paused, before scaling by play speed.
		/// </summary>
		private float skipPaPerSeconds = 0.1f;

		/// <summary>
		/// Shortest time, in real seconds, that the wait overlay stays up after a restore skip.
		/// </summary>
		private float minSkipWaitTime = 2f;

		/// <summary>
		/// When true, resuming the app skips plate appearances. When false, it only pauses at the
		/// next one.
		/// </summary>
		private bool skipOnRestore = true;

		/// <summary>
		/// Set true at the start of each loop iteration and cleared before a non-PvP interruption,
		/// so resuming during tactic input skips nothing.
		/// </summary>
		private bool canSkip;

		/// <summary>
		/// Pending skip count. OnApplicationPause sets it and the top of IngameLoop consumes it.
		/// </summary>
		private int skipNextPa;

		private float pauseTime;

		/// <summary>
		/// When true, a restore skip is applied at once and the game coroutines restart, instead of
		/// showing the wait overlay.
		/// </summary>
		private bool skipImmediately;

		/// <summary>
		/// Real time at which ShowWait ran. IngameLoop measures the minimum wait from this.
		/// </summary>
		private float beginWaitTime;

		/// <summary>
		/// Entry point. The state has to exist before the layers are initialised. For a synced
		/// start, lastReadyPa holds away's count at index 0 and home's at index 1, and the user's
		/// side becomes skipPaCount, which IngameLoop applies before its first iteration. Sync
		/// starts only after StartGame, so polling begins with the loop already running.
		/// </summary>
		public void Show(GameStartDataParam startParam)
		{
			this.startParam = startParam;
			ingameState = new IngameState();
			ingameState.Initialize(startParam.simpleIngame, "NORMAL");
			if (startParam.sync != null)
			{
				ingameState.ApplySync(startParam.sync);
				if (startParam.sync.lastReadyPa != null)
				{
					if (ingameState.User == HomeAway.AWAY)
					{
						startParam.skipPaCount = startParam.sync.lastReadyPa[0];
					}
					else if (ingameState.User == HomeAway.HOME)
					{
						startParam.skipPaCount = startParam.sync.lastReadyPa[1];
					}
				}
			}
			ShowLayer();
			StartGame(startParam.playType);
			if (startParam.roomInfo != null)
			{
				syncCoroutine = StartCoroutine("Sync");
			}
		}

		/// <summary>
		/// Runs once. It hooks the layer callbacks into this view and creates the 2D ingame from
		/// its prefab. Later code uses ingame2D without a null check, so the prefab has to be set.
		/// </summary>
		protected override void OnFirstShow()
		{
			layers = GetComponentsInChildren<UILayer>(includeInactive: true);
			teamInfoLayer.OnPausedChange = OnPausedChange;
			teamInfoLayer.InitCallback();
			interruptionLayer.PostTactics = PostTactics;
			interruptionLayer.PostReady = PostReady;
			interruptionLayer.InitCallback();
			Find("Wait").SetActive(value: false);
			if (ingamePrefab != null)
			{
				ingame2D = UnityEngine.Object.Instantiate(ingamePrefab, base.transform);
			}
		}

		protected override void OnShow()
		{
			SingletonMonoBehaviour<MgrIngame>.Instance.SetActive(bActive: false);
			Find("GameEnd").SetActive(value: false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, isIgnore: false);
			teamInfoLayer.Interrupt = false;
		}

		/// <summary>
		/// Stops the game loop, Sync and any replay coroutines together.
		/// </summary>
		protected override void OnDisableLayer()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// IngameLoop and OnInterrupt change the global time scale, so it is put back to normal
		/// when the view goes away.
		/// </summary>
		private void OnDestroy()
		{
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Result play resolves every plate appearance synchronously and goes straight to posting
		/// the end. Tutorial play fast-forwards while Inning is below 8 or away is batting, so it
		/// stops at the first plate appearance from inning 8 on with the other side at bat.
		/// OnApplicationPause also calls this to restart after an immediate skip.
		/// </summary>
		private void StartGame(GamePlayingType playType)
		{
			switch (playType)
			{
			case GamePlayingType.Result:
				while (!ingameState.IsEndOfGame)
				{
					ingameState.UpdateCurrentPA();
					ingameState.NextPA();
				}
				StartCoroutine("PostEndGame");
				break;
			default:
				if (playType == GamePlayingType.Tutorial)
				{
					while (ingameState.Inning < 8 || ingameState.Offense == HomeAway.AWAY)
					{
						ingameState.UpdateCurrentPA();
						ingameState.NextPA();
					}
				}
				scoreBoardLayer.Init(ingameState);
				teamInfoLayer.Init(ingameState);
				ballCountLayer.Init(ingameState);
				skillInfoLayer.Init(ingameState);
				interruptionLayer.Init(ingameState);
				changeTurnLayer.Init(ingameState);
				changePlayerLayer.Init(ingameState);
				comparePlayerLayer.Init(ingameState);
				scoreChangeLayer.Init(ingameState);
				directionVSLayer.Init(ingameState);
				StartCoroutine("IngameLoop");
				break;
			}
		}

		/// <summary>
		/// Passes 0 to RefreshTacticPoints. OnInterrupt passes the negative of the points spent, so
		/// 0 here redraws with no adjustment.
		/// </summary>
		private void RefreshAll()
		{
			ballCountLayer.RefreshAll();
			teamInfoLayer.RefreshScore();
			teamInfoLayer.RefreshPlayers();
			teamInfoLayer.RefreshTacticPoints(0);
			scoreBoardLayer.RefreshScoreBoard(redraw: false);
		}

		private void UpdateIngameSettings()
		{
			ingame2D.TimeScale = timeScale;
			ingame2D.IsPitchDisabled = pitchDisabled;
			ingame2D.CutInDelay = baseCutInDelay;
			ingame2D.CutInDuration = baseCutInDuration;
		}

		/// <summary>
		/// Closing the pause popup clears Paused. That releases the IngameLoop waits that poll
		/// teamInfoLayer.Paused.
		/// </summary>
		private void OnPausedChange()
		{
			if (teamInfoLayer.Paused)
			{
				PopupState popupState = UIManager.Instance.Popup<GamePausePopup>().Open(startParam.type, startParam.playType == GamePlayingType.Tutorial);
				popupState.OnClose = delegate
				{
					teamInfoLayer.Paused = false;
				};
			}
		}

		/// <summary>
		/// Only the invalid-room code sends the user home. Any other error is just logged.
		/// </summary>
		private void OnApiErrorResult(ErrorResult errorResult)
		{
			Debug.LogWarning(errorResult.message);
			if (errorResult.code == IngameState.PVP_INVALID_ROOM_ID)
			{
				NPBUIManager.Instance.GoToHome();
			}
		}

		/// <summary>
		/// Long-polls the server with the state's Version until the PvP game completes. A
		/// successful response is applied to the state and sent to the active layers, and the
		/// backoff is reset. A failure with a positive error code raises the global HTTP error and
		/// stops polling. Any other failure backs off and tries again. Either way, the room is left
		/// at the end.
		/// </summary>
		private IEnumerator Sync()
		{
			int defaultTimeout = 60000;
			int timeout = defaultTimeout;
			ExponentialBackoff backoff = new ExponentialBackoff();
			while (!ingameState.IsPvPCompleted)
			{
				// The request timeout is the server's remaining time capped at 60 s, plus 5 s. For
				// example, millisRemain of 12000 gives a 17000 ms request on the next poll.
				using (HttpRequest req = HttpApi.GetIngameSync(startParam.roomInfo, ingameState.Version, Mathf.Min(defaultTimeout, timeout) + 5000))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}
					timeout = defaultTimeout;
					if (req.ResultState.IsOK())
					{
						SimpleIngameSync simpleIngameSync = req.ResponseJson<SimpleIngameSync>();
						if (simpleIngameSync != null)
						{
							ingameState.ApplySync(simpleIngameSync);
							if (layers != null)
							{
								foreach (UILayer layer in layers)
								{
									if (layer.isActiveAndEnabled)
									{
										layer.SendMessage("OnIngameSync", simpleIngameSync, SendMessageOptions.DontRequireReceiver);
									}
								}
							}
							// A negative millisRemain is clamped to 0, so the next poll uses only
							// the 5000 ms margin.
							timeout = (int)Mathf.Max(simpleIngameSync.millisRemain, 0f);
						}
						backoff.Reset();
					}
					else
					{
						ErrorResult errorResult = req.GetErrorResult();
						if (errorResult != null && errorResult.code > 0)
						{
							DataHttp.FireHttpError(req);
							break;
						}
						yield return StartCoroutine(backoff.Backoff());
					}
				}
			}
			using (HttpRequest req = HttpApi.LeavePvPRoom(startParam.roomInfo))
			{
				while (!req.State.IsFinal())
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Collects tactics for the current plate appearance and presents what they did. The
		/// scoreboard is captured first, before any UI changes, so it can be shown in the center
		/// during a 3D replay. If the user gives up, the method returns without cleanup. If no
		/// tactic was chosen outside PvP, the interrupt flag is cleared and only the closing
		/// cleanup runs.
		/// </summary>
		private IEnumerator OnInterrupt()
		{
			Texture2D scoreBoard = scoreBoardLayer.Capture();
			ingame2D.ShowPlayerInfo(ingameState);
			teamInfoLayer.SetAllButtonEnabled(isEnabled: false);
			teamInfoLayer.SetInterruptionMode(interruptionMode: true);
			comparePlayerLayer.Play();
			yield return interruptionLayer.Show();
			yield return interruptionLayer.WaitForTacticsInput(startParam.playType == GamePlayingType.Tutorial);
			comparePlayerLayer.Stop();
			if (ingameState.IsGiveup)
			{
				yield break;
			}
			if (interruptionLayer.Tactics == null && !ingameState.IsPvP)
			{
				teamInfoLayer.Interrupt = false;
			}
			else
			{
				// In PvP a missing choice becomes an empty PaTactics, so the point refresh and the
				// offensive-tactic check below still work.
				PaTactics tactics = interruptionLayer.Tactics ?? new PaTactics();
				ingameState.ApplyAdditionalBuff();
				teamInfoLayer.RefreshTacticPoints(-tactics.tacticPoint);
				PaTactics defenseTactic = ingameState.CurrentPA.GetTactics(ingameState.Defense);
				PaTactics offenseTactic = ingameState.CurrentPA.GetTactics(ingameState.Offense);
				PaTacticResult defenseTacticResult = ingameState.CurrentPA.result.GetTacticResult(ingameState.Defense);
				PaTacticResult offenseTacticResult = ingameState.CurrentPA.result.GetTacticResult(ingameState.Offense);
				// The VS animation is skipped when neither side used a tactic. When both tactic
				// results are NORMAL, each tactic is shown on its own instead.
				bool skipVs = defenseTactic == null && offenseTactic == null;
				if (defenseTacticResult != null && offenseTacticResult != null && defenseTacticResult.status == TacticStatus.NORMAL && offenseTacticResult.status == TacticStatus.NORMAL)
				{
					skipVs = true;
					yield return interruptionLayer.ShowTactics(defenseTactic);
					yield return interruptionLayer.ShowTactics(offenseTactic);
				}
				if (defenseTactic != null)
				{
					switch (defenseTactic.defensiveTactic.Value)
					{
					case DefensiveTactics.PICKOFF_1B:
					case DefensiveTactics.PICKOFF_2B:
					case DefensiveTactics.PICKOFF_3B:
						// For a pickoff, the VS animation plays only if the offense has a tactic
						// result that was not cancelled.
						skipVs = (offenseTacticResult == null || offenseTacticResult.status == TacticStatus.CANCEL);
						break;
					}
				}
				// Outside PvP, a tactic from only one side is shown alone instead of the VS
				// animation.
				if (!skipVs && !ingameState.IsPvP)
				{
					if (defenseTactic != null && offenseTactic == null)
					{
						skipVs = true;
						yield return interruptionLayer.ShowTactics(defenseTactic);
					}
					else if (defenseTactic == null && offenseTactic != null)
					{
						skipVs = true;
						yield return interruptionLayer.ShowTactics(offenseTactic);
					}
				}
				ingameState.ApplyAdditionalBuff();
				interruptionLayer.RefreshPlayers(applyPP: true);
				if (!skipVs)
				{
					yield return directionVSLayer.Play();
				}
				PaResult result = ingameState.CurrentPA.result;
				bool threed = false;
				if (defenseTactic != null && defenseTactic.defensiveTactic == DefensiveTactics.MOUND_VISIT)
				{
					int duration = 1;
					yield return StartCoroutine(ingame2D.OnMoundVisit(ingameState.Defense));
					ingame2D.GetFielder(IngamePosition.P).Player.ShowEffect(duration);
					yield return new WaitForSeconds(duration);
					ingame2D.Reset(ingameState, startParam.MyHomeAway);
				}
				if (defenseTactic != null && defenseTactic.defensiveTactic == DefensiveTactics.FIELD_BUNT_SHIFT && result.fieldingTactic != 0)
				{
					yield return StartCoroutine(ingame2D.ChangeFieldingPosition(result.fieldingTactic.ToString()));
				}
				if (defenseTactic != null || offenseTactic != null)
				{
					// A 3D replay happens only when some tactic was used. For a
					// non-plate-appearance event, only a stolen base qualifies. For a plate
					// appearance, every result code except U3K does.
					threed = ((result.nonPa != 0) ? (result.nonPa == NonPaResultCode.SB) : (result.code != PaResultCode.U3K));
				}
				if (!threed)
				{
					switch (ingameState.CurrentPA.result.nonPa)
					{
					case NonPaResultCode.SUB:
						// The substitution is applied here only when the VS animation played.
						// Otherwise it is left to IngameLoop's handling of a plate appearance that
						// has not been processed.
						if (!skipVs)
						{
							ingameState.UpdateCurrentPA();
							teamInfoLayer.RefreshPlayers();
						}
						break;
					case NonPaResultCode.MV:
						ingameState.UpdateCurrentPA();
						teamInfoLayer.RefreshPlayers();
						break;
					}
				}
				if (threed)
				{
					MgrIngame ingame = SingletonMonoBehaviour<MgrIngame>.Instance;
					ingame2D.HidePlayerInfo();
					teamInfoLayer.SetInterruptButtonEnabled(isEnabled: true);
					teamInfoLayer.SetInterruptionMode(interruptionMode: false);
					interruptionLayer.HideBottom();
					yield return interruptionLayer.ShowCenter(scoreBoard);
					BattedBallPath battedBallPath = IngameUtils.InitSimulator(ingameState, result);
					Pitch pitch = result.pitching.pitch;
					PitchResult? pitchResult = PitchResultUtils.GetPitchResult(result);
					List<Running> runnings = result.runnings;
					bool isSB = runnings != null && runnings.Find((Running r) => r.IsSB || r.IsCS) != null;
					bool isHomeSteal = false;
					// Counts as a repeat hit for a non-bunt home run that is fully barreled or
					// clears the fence by at least 10. For example, a flight of 120 against a
					// fence at 105 clears it by 15.
					bool isRepeatHit = battedBallPath != null && !battedBallPath.IsBunt && battedBallPath.IsHR && (battedBallPath.BarreledBallRate >= 1f || battedBallPath.FlightDistance - battedBallPath.FenceDistance >= 10f);
					Action<float> onPitch = null;
					Coroutine coroutine = null;
					// Power tactics mark the batted ball as power batting and contact tactics
					// clear the mark. Any other tactic leaves the simulator's default.
					if (battedBallPath != null && tactics.offensiveTactic.HasValue)
					{
						switch (tactics.offensiveTactic.Value)
						{
						case OffensiveTactics.POWER:
						case OffensiveTactics.HR:
						case OffensiveTactics.HEAVY_BAT:
							battedBallPath.IsPowerBatting = true;
							break;
						case OffensiveTactics.CONTACT:
						case OffensiveTactics.LIGHT_BAT:
							battedBallPath.IsPowerBatting = false;
							break;
						}
					}
					// The plate appearance is applied before the 2D play starts, so the ball count
					// and pitcher health shown match the replay.
					ingameState.UpdateCurrentPA();
					ballCountLayer.RefreshBS();
					teamInfoLayer.RefreshPitcherHealth();
					ingame2D.IsSync3D = true;
					ingame2D.Ball.IsTrailVisible = false;
					skillInfoLayer.BeginHide();
					// Result codes that pass IsB delay the 2D base running by 2.5 s. All others
					// start at once.
					float baseRunningDelay = result.code.IsB() ? 2.5f : 0f;
					StartCoroutine(ingame2D.Play(ingameState.CurrentPA, baseRunningDelay));
					// For steals, runners flags each destination slot that has a steal-type
					// advance. A single caught stealing marks the whole animation as out. onPitch
					// starts the simulator's steal coroutine at the pitch's end time.
					if (isSB)
					{
						bool isSafe = true;
						bool[] runners = new bool[3];
						foreach (Running running in ingameState.CurrentPA.result.runnings)
						{
							switch (running.LastAdvanceBase)
							{
							case AdvanceBase.CS:
								isSafe = false;
								// The destination's enum value minus two is the slot index, so
								// each destination must map into 0 to 2. Slot 2 is the one read as
								// isHomeSteal.
								runners[(int)running.Destination - 2] = true;
								break;
							case AdvanceBase.SB:
							case AdvanceBase.AB:
							case AdvanceBase.ET:
								runners[(int)running.Destination - 2] = true;
								break;
							}
						}
						isHomeSteal = runners[2];
						onPitch = delegate(float endTime)
						{
							coroutine = StartCoroutine(SingletonMonoBehaviour<IngameSimulator>.Instance.StealBase(endTime, runners[0], runners[1], runners[2], isSafe));
						};
					}
					if (result.code == PaResultCode.IBB)
					{
						yield return StartCoroutine(IngameUtils.PlayIBB());
					}
					else
					{
						// Outside an intentional walk, this expects PitchResultUtils to return a
						// value.
						yield return StartCoroutine(IngameUtils.PlayPitch(pitch, pitchResult.Value, result.code, isSB, battedBallPath, onPitch, interruptionLayer.ShowPitch, isRepeatHit));
					}
					ingame.Cameraworks.Pause();
					// endTime is the last time the ball is at height 2. Flights lasting at least 2
					// s and longer than 70 get a slow-motion camera at 1.8x time scale. It holds
					// until 0.3 s before the ball crosses the fence on a home run, or 1.5 s before
					// endTime otherwise. For example, an OverFenceTime of 3.2 gives a 2.9 s scaled
					// wait.
					if (battedBallPath != null)
					{
						float endTime = battedBallPath.GetLastTimeAtHeight(2f);
						ingame.CameraShaker.Play("powerhit", 0f, 1f);
						coroutine = StartCoroutine(SingletonMonoBehaviour<IngameSimulator>.Instance.Hit());
						if (endTime >= 2f && battedBallPath.FlightDistance > 70f)
						{
							yield return new WaitForSeconds(0.5f);
							Time.timeScale = 1.8f;
							BRIDEREN.Ingame.Ball.Current.SetScale(2f);
							ingame.Cameraworks.PlayRandomHit(BRIDEREN.Ingame.Ball.Current.Mover, battedBallPath.Direction, battedBallPath.Angle);
							float? overFenceTime = battedBallPath.OverFenceTime;
							float cameraTime = battedBallPath.IsHR ? (overFenceTime.Value - 0.3f) : (endTime - 1.5f);
							yield return new WaitForSeconds(cameraTime);
							Time.timeScale = 1f;
						}
						else if (!battedBallPath.IsBunt)
						{
							yield return new WaitForSeconds(0.3f);
						}
					}
					else if (isSB)
					{
						yield return new WaitForSeconds(0.6f);
						// The steal camera aims at the base of the first fielding entry that has
						// one, so a steal result needs such an entry.
						ingame.Cameraworks.PlayRandomSB(BRIDEREN.Ingame.Ball.Current.Mover, result.fieldings.Find((Fielding f) => f.fieldingBase.HasValue).fieldingBase.Value);
						if (isHomeSteal)
						{
							SingletonMonoBehaviour<IngameSimulator>.Instance.HomeSteal();
						}
						yield return coroutine;
						yield return new WaitForSeconds(1.3f);
					}
					else
					{
						yield return new WaitForSeconds(1.3f);
					}
					interruptionLayer.HideTop();
					ingame2D.Ball.IsTrailVisible = true;
					yield return interruptionLayer.HideCenter();
					// Stops the hit or steal simulator coroutine only after the center panel has
					// hidden.
					if (coroutine != null)
					{
						StopCoroutine(coroutine);
					}
					ingame2D.IsSync3D = false;
					// Without a batted ball, the display refreshes right away and waits for the 2D
					// play to finish.
					if (battedBallPath == null)
					{
						RefreshAll();
						while (ingame2D.IsPlaying)
						{
							yield return null;
						}
						if (ingameState.CurrentPA.result.R > 0)
						{
							yield return scoreChangeLayer.Play();
						}
					}
					else
					{
						// After a hit, the 2D time scale restarts at 1 and eases back to the
						// configured speed with a 0.5 s SmoothDamp each frame. The exact value is
						// set once playback ends.
						float timeScale = ingame2D.TimeScale;
						float velocity = 0f;
						ingame2D.TimeScale = 1f;
						while (ingame2D.IsPlaying)
						{
							ingame2D.TimeScale = Mathf.SmoothDamp(ingame2D.TimeScale, timeScale, ref velocity, 0.5f);
							yield return null;
						}
						ingame2D.TimeScale = timeScale;
						RefreshAll();
						teamInfoLayer.RefreshAdvise();
						if (ingameState.CurrentPA.result.R > 0)
						{
							yield return scoreChangeLayer.Play();
						}
						else
						{
							yield return new WaitForSeconds(resultDuration);
						}
					}
				}
			}
			// Closing cleanup that runs whenever the give-up return above was not taken.
			if (teamInfoLayer.InterruptionMode)
			{
				interruptionLayer.HideTop();
				interruptionLayer.HideBottom();
				yield return teamInfoLayer.SetInterruptionMode(interruptionMode: false);
			}
			ingame2D.HidePlayerInfo();
			interruptionLayer.Hide();
			teamInfoLayer.SetAllButtonEnabled(isEnabled: true);
		}

		/// <summary>
		/// Records when the overlay appeared, so IngameLoop can keep it up for minSkipWaitTime.
		/// </summary>
		private void ShowWait(string textKey = "Ingame_WaitingMessage", float alpha = 0.78f)
		{
			ingame2D.IsHrTextVisible = false;
			Find<UIWidget>("Wait/BG").alpha = alpha;
			Find<UILocalize>("Wait/Label").key = textKey;
			Find("Wait").SetActive(value: true);
			beginWaitTime = Time.realtimeSinceStartup;
		}

		private void HideWait()
		{
			Find("Wait").SetActive(value: false);
			ingame2D.IsHrTextVisible = true;
		}

		/// <summary>
		/// Plays plate appearances until the game ends or the user gives up. inning and offense
		/// track turn changes. numPassed counts PvP plate appearances that arrived already resolved
		/// while tactics were available. While it is above zero, the decision popup is suppressed
		/// and the next interruption waits behind the overlay. After the loop, it waits for Sync
		/// and for any pause, saves play preferences, and hands off to OnEndIngame.
		/// </summary>
		private IEnumerator IngameLoop()
		{
			Tutorial_ScenarioPopup tutorial = InitTutorial();
			bool isStarChallenge = startParam.type == LeagueType.StarChallenge && tutorial == null;
			int startPa = ingameState.NumberOfPA;
			int inning = ingameState.Inning;
			HomeAway offense = ingameState.Offense;
			bool isFirst = true;
			int numPassed = 0;
			GamePlayViewTutorial.LoadPrefs();
			pauseNextPa = false;
			UpdateIngameSettings();
			ingame2D.SetUniform(startParam.AwayTeamOrigin, startParam.HomeTeamOrigin);
			if (startParam.skipPaCount > 0)
			{
				ingameState.SkipPA(startParam.skipPaCount);
			}
			skipNextPa = 0;
			while (!ingameState.IsEndOfGame)
			{
				if (skipNextPa > 0)
				{
					// At least one plate appearance is left unplayed. The overlay then stays up
					// for whatever is left of minSkipWaitTime: if 0.5 s have already passed, it
					// waits 1.5 s more.
					ingameState.SkipPA(Mathf.Min(skipNextPa, ingameState.RemainedPaCount - 1));
					scoreBoardLayer.RefreshScoreBoard(redraw: true);
					float elapsed = Time.realtimeSinceStartup - beginWaitTime;
					yield return new WaitForSecondsRealtime(Math.Max(minSkipWaitTime - elapsed, 0f));
					HideWait();
					skipNextPa = 0;
				}
				canSkip = true;
				skillInfoLayer.HideIfChanged();
				if (pauseNextPa)
				{
					pauseNextPa = false;
					teamInfoLayer.Paused = true;
				}
				RefreshAll();
				// The opening turn banner plays only while the loop is still on the plate
				// appearance it started from and that plate appearance opens its inning. startPa
				// is read before the restore skip.
				if (ingameState.NumberOfPA == startPa && ingameState.CurrentPA.state.inningPaNum == 1)
				{
					ingame2D.Reset(ingameState, startParam.MyHomeAway);
					yield return teamInfoLayer.ChangeTurn(beginning: true);
					yield return changeTurnLayer.Play();
					if (tutorial != null)
					{
						yield return StartCoroutine(GamePlayViewTutorial.TutorialBegin(tutorial));
					}
				}
				else if (ingameState.Inning != inning || ingameState.Offense != offense)
				{
					// A turn change since the last iteration closes out the old offense before the
					// banner. ingame2D is reset only after the banner has played.
					ingame2D.OnEndOfTurn(startParam.MyHomeAway, offense);
					inning = ingameState.Inning;
					offense = ingameState.Offense;
					yield return teamInfoLayer.ChangeTurn(beginning: false);
					yield return changeTurnLayer.Play();
					ingame2D.Reset(ingameState, startParam.MyHomeAway);
					teamInfoLayer.RefreshAdvise();
				}
				else
				{
					ingame2D.Reset(ingameState, startParam.MyHomeAway);
				}
				if (isFirst)
				{
					isFirst = false;
					if (isStarChallenge && !GamePlayViewTutorial.IsBeginCompleted)
					{
						yield return StartCoroutine(GamePlayViewTutorial.StarChallengeBegin(scoreBoardLayer, ballCountLayer, teamInfoLayer));
					}
				}
				if (ingameState.Substitutions.Count > 0)
				{
					yield return changePlayerLayer.Play();
				}
				// Waits out any remaining skill-info display in real time, so play speed does not
				// shorten it.
				if (skillInfoLayer.HideTimeRemains > 0f)
				{
					yield return new WaitForSecondsRealtime(skillInfoLayer.HideTimeRemains);
				}
				skillInfoLayer.Refresh();
				while (teamInfoLayer.Paused)
				{
					yield return new WaitForEndOfFrame();
				}
				if (!teamInfoLayer.Interrupt && ingameState.AvailableTacticsCount > 0 && tutorial != null)
				{
					bool isOffense = ingameState.Offense == startParam.MyHomeAway;
					yield return StartCoroutine(GamePlayViewTutorial.TutorialInterrupt(tutorial, isOffense, teamInfoLayer));
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_TURN");
				if (!teamInfoLayer.Interrupt)
				{
					yield return new WaitForSeconds(hitDelay);
				}
				// An interruption comes from the user's flag, from auto-interrupt on eligible
				// plate appearances, or, in PvP, from the server not having resolved this plate
				// appearance yet.
				bool autoInterrupt = teamInfoLayer.AutoInterrupt && ingameState.IsAutoInterruptPA;
				bool pvpInterrupt = ingameState.IsPvP && ingameState.CurrentPA.result == null;
				if (ingameState.IsPvP && ingameState.AvailableTacticsCount > 0 && ingameState.CurrentPA.result != null)
				{
					numPassed++;
				}
				if (teamInfoLayer.Interrupt || autoInterrupt || pvpInterrupt)
				{
					if (ingameState.AvailableTacticsCount > 0)
					{
						float playSpeed = teamInfoLayer.PlaySpeed;
						teamInfoLayer.HideAdvise();
						// Tactic input runs at normal speed, and the user's play speed is restored
						// afterwards.
						Time.timeScale = 1f;
						if (ingameState.IsPvP)
						{
							// After resolved plate appearances, PvP shows the wait overlay while
							// the server's begin-wait time runs and the result is still missing.
							// The interruption opens only if the result is still absent
							// afterwards.
							if (numPassed > 0 && ingameState.InterruptionBeginWaitTime > 0f)
							{
								ShowWait();
								while (ingameState.InterruptionBeginWaitTime > 0f && ingameState.CurrentPA.result == null)
								{
									yield return null;
								}
								HideWait();
							}
							if (ingameState.CurrentPA.result == null)
							{
								numPassed = 0;
								yield return StartCoroutine("OnInterrupt");
							}
						}
						else
						{
							canSkip = false;
							yield return StartCoroutine("OnInterrupt");
						}
						Time.timeScale = playSpeed;
					}
				}
				if (ingameState.IsGiveup)
				{
					break;
				}
				// A plate appearance that has not been processed is applied here. A substitution
				// only updates players. Any other result plays in 2D, then waits for the score
				// change or for resultDuration.
				if (!ingameState.IsProcessedPA)
				{
					if (ingameState.CurrentPA.result.nonPa == NonPaResultCode.SUB)
					{
						ingameState.UpdateCurrentPA();
						teamInfoLayer.RefreshPlayers();
						if (ingameState.Substitutions.Count > 0)
						{
							yield return changePlayerLayer.Play();
						}
					}
					else
					{
						ingameState.UpdateCurrentPA();
						ballCountLayer.RefreshBS();
						teamInfoLayer.RefreshPitcherHealth();
						skillInfoLayer.BeginHide();
						yield return StartCoroutine(ingame2D.Play(ingameState.CurrentPA, 0f));
						RefreshAll();
						teamInfoLayer.RefreshAdvise();
						skillInfoLayer.HideWithin(resultDuration);
						if (ingameState.CurrentPA.result.R > 0)
						{
							yield return scoreChangeLayer.Play();
						}
						else
						{
							yield return new WaitForSeconds(resultDuration);
						}
					}
				}
				// Outside PvP, the decision popup shows whenever there is a tactic result. In PvP
				// it also shows for a result reached without tactics, or when either side has a
				// tactic decision.
				PaTacticResult tacticResult = ingameState.CurrentTacticResult;
				bool showDecision = tacticResult != null;
				if (ingameState.IsPvP)
				{
					bool hasResultWithoutTactic = tacticResult == null && ingameState.CurrentPA.result.code != PaResultCode.NONE;
					showDecision = (hasResultWithoutTactic || ingameState.HasTacticDecision(ingameState.User) || ingameState.HasTacticDecision(ingameState.User.Other()));
				}
				if (numPassed == 0 && showDecision)
				{
					float playSpeed = teamInfoLayer.PlaySpeed;
					PopupState popup = UIManager.Instance.Popup<TacticDecisionPopup>().Open(ingameState, teamInfoLayer);
					if (tutorial != null)
					{
						bool isOffense = ingameState.Offense == startParam.MyHomeAway;
						GamePlayViewTutorial.TutorialTacticResult(tutorial, isOffense, ingameState.CurrentPA.result.code);
					}
					else if (isStarChallenge && tacticResult != null)
					{
						switch (tacticResult.decision)
						{
						case TacticDecision.CRAZY:
							if (!GamePlayViewTutorial.IsCrazyResultCompleted)
							{
								yield return StartCoroutine(GamePlayViewTutorial.StarChallengeTacticCrazy());
							}
							break;
						case TacticDecision.GOOD:
						case TacticDecision.PERFECT:
							if (!GamePlayViewTutorial.IsGoodResultCompleted)
							{
								yield return StartCoroutine(GamePlayViewTutorial.StarChallengeTacticGood());
							}
							break;
						case TacticDecision.NOT_BAD:
							if (!GamePlayViewTutorial.IsNotBadResultCompleted)
							{
								yield return StartCoroutine(GamePlayViewTutorial.StarChallengeTacticNotBad());
							}
							break;
						case TacticDecision.BAD:
							if (!GamePlayViewTutorial.IsBadResultCompleted)
							{
								yield return StartCoroutine(GamePlayViewTutorial.StarChallengeTacticBad());
							}
							break;
						}
					}
					// The popup runs at normal speed. Closing it with OK sets Interrupt, so the
					// next plate appearance opens for tactics.
					Time.timeScale = 1f;
					while (popup.State == PopupStates.Open)
					{
						yield return null;
					}
					Time.timeScale = playSpeed;
					pauseNextPa = false;
					teamInfoLayer.Interrupt = (popup.Result == PopupResults.OK);
					if (tutorial != null)
					{
						tutorial.IsFrameVisible = false;
					}
				}
				ingameState.NextPA();
			}
			// Clears an overlay left by a skip that was pending when the game ended.
			if (skipNextPa > 0)
			{
				HideWait();
				skipNextPa = 0;
			}
			if (tutorial != null)
			{
				tutorial.Close();
			}
			if (syncCoroutine != null)
			{
				yield return syncCoroutine;
				syncCoroutine = null;
			}
			while (teamInfoLayer.Paused)
			{
				yield return new WaitForEndOfFrame();
			}
			// Play preferences are saved only for manual-interruption games outside PvP and the
			// tutorial.
			if (ingameState.IsManualInterruption && !ingameState.IsPvP && startParam.playType != GamePlayingType.Tutorial)
			{
				PlayerPrefs.SetInt("IngameAutoInterrupt", teamInfoLayer.AutoInterrupt ? 1 : 0);
				PlayerPrefs.SetFloat("IngamePlaySpeed", teamInfoLayer.PlaySpeed);
			}
			StartCoroutine(OnEndIngame());
		}

		/// <summary>
		/// Shows the outcome from the user's lineup decision and waits 3 s at normal speed. The
		/// tutorial then ends its scenario. A given-up realtime battle goes back to the lobby
		/// without posting. Competition ranking opens the result view with no request. Every other
		/// type posts the game end first.
		/// </summary>
		private IEnumerator OnEndIngame()
		{
			Time.timeScale = 1f;
			skillInfoLayer.Hide();
			ingame2D.HideResults();
			GameDecision? gameDecision = ((startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup.Decision : ingameState.HomeLineup.Decision);
			if (gameDecision == GameDecision.WIN && gameDecision.HasValue)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_RESULT_WIN");
			}
			else if (gameDecision == GameDecision.LOSS && gameDecision.HasValue)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_RESULT_LOSE");
			}
			Find("GameEnd/Win").SetActive(gameDecision == GameDecision.WIN && gameDecision.HasValue);
			Find("GameEnd/Lose").SetActive(gameDecision == GameDecision.LOSS && gameDecision.HasValue);
			Find("GameEnd/Draw").SetActive(gameDecision == GameDecision.TIE && gameDecision.HasValue);
			if (ingameState.IsGiveup)
			{
				Find<UILocalize>("GameEnd/GiveUpResult/Label").key = ((gameDecision == GameDecision.WIN && gameDecision.HasValue) ? "Ingame_GiveUPWin" : "Ingame_GiveUPLose");
			}
			Find("GameEnd/GiveUpResult").SetActive(ingameState.IsGiveup);
			Find("GameEnd").SetActive(value: true);
			yield return new WaitForSeconds(3f);
			if (startParam.playType == GamePlayingType.Tutorial)
			{
				StartCoroutine(GamePlayViewTutorial.TutorialEnd());
				yield break;
			}
			switch (startParam.type)
			{
			case LeagueType.RealtimeCommandBattle:
				if (ingameState.IsGiveup)
				{
					NPBUIManager.Instance.LoadLevel("Lobby", "RealtimeCommandBattleView", null);
				}
				else
				{
					StartCoroutine(PostEndGame());
				}
				break;
			case LeagueType.CompetitionRanking:
				OnPostEndGame();
				break;
			default:
				StartCoroutine(PostEndGame());
				break;
			}
		}

		/// <summary>
		/// Keeps reissuing the request until it succeeds, then calls resAction once. After a
		/// failure, the custom handler flags when the error popup closes, and only then is the
		/// request retried. Loading is cleared in the finally block even if the coroutine is
		/// stopped.
		/// </summary>
		private IEnumerator CallServerAPI(Func<HttpRequest> reqFunc, Action<HttpRequest> resAction)
		{
			while (true)
			{
				bool errorPopupClosed = false;
				try
				{
					Loading = true;
					using (HttpRequest req = reqFunc())
					{
						req.SetCustomErrorHandler(delegate
						{
							errorPopupClosed = true;
						}, false);
						while (!req.State.IsFinal())
						{
							yield return null;
						}
						if (req.ResultState.IsOK())
						{
							resAction(req);
							break;
						}
					}
				}
				finally
				{
					Loading = false;
				}
				while (!errorPopupClosed)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Only four league types have an end-game request. For any other type this returns null.
		/// </summary>
		private HttpRequest DoPostEndGame()
		{
			switch (startParam.type)
			{
			case LeagueType.StarChallenge:
				return HttpApi.Post_SC_GameEnd(startParam.gameId);
			case LeagueType.NationalBattle:
				return HttpApi.Post_NB_GameEnd();
			case LeagueType.Exhibition:
				return HttpApi.PostOF_Exhibition_GameEnd();
			case LeagueType.RealtimeCommandBattle:
				return HttpApi.Post_RCB_GameEnd(startParam.gameId);
			default:
				return null;
			}
		}

		private void OnPostEndGame(HttpRequest req = null)
		{
			UIManager.Instance.View<GameResultView>().ShowView(startParam, ingameState, req);
		}

		private IEnumerator PostEndGame()
		{
			return CallServerAPI(DoPostEndGame, OnPostEndGame);
		}

		private HttpRequest PostPvP(string action, object content = null)
		{
			return HttpApi.PostPvPIngame<string>(startParam.roomInfo, ingameState.Version, action, content);
		}

		/// <summary>
		/// Only realtime battles send a ready signal. For any other type this returns null.
		/// </summary>
		private HttpRequest PostReady()
		{
			if (startParam.type == LeagueType.RealtimeCommandBattle)
			{
				return PostPvP("ready");
			}
			return null;
		}

		/// <summary>
		/// Tactics are sent under the current plate-appearance number. Realtime battles go through
		/// the PvP room and include the give-up flag from the interruption layer.
		/// </summary>
		private HttpRequest PostTactics(PaTactics tactics)
		{
			switch (startParam.type)
			{
			case LeagueType.StarChallenge:
				return HttpApi.Post_SC_Tactics(startParam.gameId, ingameState.NumberOfPA, tactics);
			case LeagueType.NationalBattle:
				return HttpApi.Post_NB_Tactics(ingameState.NumberOfPA, tactics);
			case LeagueType.Exhibition:
				return HttpApi.PostOF_Exhibition_Tactics(ingameState.NumberOfPA, tactics);
			case LeagueType.RealtimeCommandBattle:
				return PostPvP("command", new IngameTactics
				{
					tactics = tactics,
					giveup = interruptionLayer.IsGiveup
				});
			default:
				return null;
			}
		}

		private void OnClickResultBtn()
		{
			if (startParam.type == LeagueType.CompetitionRanking)
			{
				OnPostEndGame();
			}
			else
			{
				StartCoroutine(PostEndGame());
			}
		}

		/// <summary>
		/// Records the real time of the pause. On resume outside the tutorial and PvP, it either
		/// computes a skip or asks for a pause at the next plate appearance. For example, 100 s
		/// paused at play speed 2 gives floor(100 × 0.1 × 2) = 20 plate appearances, capped to
		/// leave one to play.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				pauseTime = Time.realtimeSinceStartup;
			}
			if (pauseStatus || startParam.playType == GamePlayingType.Tutorial || ingameState.IsPvP)
			{
				return;
			}
			if (skipOnRestore)
			{
				// A skip is computed only between plate appearances, when not paused, with no skip
				// already pending and the game still running.
				if (canSkip && !teamInfoLayer.Paused && skipNextPa == 0 && !ingameState.IsEndOfGame)
				{
					float pausedSeconds = Time.realtimeSinceStartup - pauseTime;
					skipNextPa = Mathf.FloorToInt(pausedSeconds * skipPaPerSeconds * teamInfoLayer.PlaySpeed);
					skipNextPa = Mathf.Min(skipNextPa, ingameState.RemainedPaCount - 1);
					if (skipNextPa > 0)
					{
						if (skipImmediately)
						{
							ingameState.SkipPA(skipNextPa);
							skipNextPa = 0;
							StopAllCoroutines();
							StartGame(startParam.playType);
						}
						else
						{
							ShowWait("ingame_back_text01", 0.9f);
						}
					}
				}
			}
			else if (!interruptionLayer.IsWaitingInput && !ingameState.IsEndOfGame)
			{
				pauseNextPa = true;
			}
		}

		/// <summary>
		/// Outside the tutorial and PvP, escape first cancels tactic input. If no input is pending,
		/// it asks for a pause at the next plate appearance.
		/// </summary>
		internal override void OnEscapePressed()
		{
			if (startParam.playType != GamePlayingType.Tutorial && !ingameState.IsPvP)
			{
				if (interruptionLayer.IsWaitingInput)
				{
					interruptionLayer.StopWaitingInput();
				}
				else if (!ingameState.IsEndOfGame)
				{
					pauseNextPa = true;
				}
			}
		}

		/// <summary>
		/// Forces play speed 1 and turns auto-interrupt off for the tutorial. For any other play
		/// type this returns null.
		/// </summary>
		private Tutorial_ScenarioPopup InitTutorial()
		{
			if (startParam.playType == GamePlayingType.Tutorial)
			{
				Tutorial_ScenarioPopup tutorialPopup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
				tutorialPopup.Open();
				tutorialPopup.IsFrameVisible = false;
				teamInfoLayer.PlaySpeed = 1f;
				teamInfoLayer.AutoInterrupt = false;
				return tutorialPopup;
			}
			return null;
		}

		/// <summary>
		/// Fetches a tutorial game from the server and restarts play with it. If the request fails,
		/// the current state is kept unchanged.
		/// </summary>
		private IEnumerator TestTutorial()
		{
			try
			{
				Loading = true;
				using (HttpRequest req = HttpApi.PostIngameTutorial())
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}
					if (!req.ResultState.IsOK())
					{
						yield break;
					}
					startParam.playType = GamePlayingType.Tutorial;
					startParam.simpleIngame = req.GetResponse<SimpleIngame>();
					ingameState = new IngameState();
					ingameState.Initialize(startParam.simpleIngame, "NORMAL");
					StartGame(startParam.playType);
				}
			}
			finally
			{
				Loading = false;
			}
		}
	}
}
