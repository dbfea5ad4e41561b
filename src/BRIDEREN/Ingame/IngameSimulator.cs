/*
 * Turns one batted-ball parameter set into a complete fielding play. It builds a trajectory, steps
 * it through time to rank the fielders who can reach it, and then schedules catches, backups,
 * throws, relays, base covers and runner advances on the per-role simulator components.
 * InitParameters must run first: it stores the parameters, the plate appearance and the path that
 * Hit and Simulate read, and the runner flags in those parameters gate every GetRunner lookup.
 * Simulate only computes the outcome, while the Hit coroutine also plays it, firing out, safe,
 * score and camera events at their scheduled times. Other coroutines script steals, mound visits
 * and substitutions, and when a plate appearance result is supplied, the played outcome is checked
 * against it and any mismatch is logged as an exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valvador;
using BRIDEREN.Simulation;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// 타구 시뮬레이터.
    /// </summary>
    public class IngameSimulator : SingletonMonoBehaviour<IngameSimulator>
    {
        #region 내부 레퍼런스

        /// <summary>
        /// 각 베이스 포지션 캐싱
        /// </summary>
        private Vector3[] basePos;
        #endregion

        #region 플레이어 관련

        /// <summary>
        /// 시뮬레이션 설정
        /// </summary>
        IngameConfiguration configuration = new IngameConfiguration();
        /// <summary>
        /// 타구 시뮬레이터 (재사용을 위해 한 번 생성 후 Load)
        /// </summary>
        BallPathFactory ballSimulator = new BallPathFactory();

        /// <summary>
        /// 플레이어 모델&모터 맵
        /// </summary>
        List<PlayerSimulator> players = new List<PlayerSimulator>();
        /// <summary>
        /// 주루수 리스트
        /// </summary>
        private List<RunnerSimulator> runners = new List<RunnerSimulator>();
        /// <summary>
        /// 야수 리스트
        /// </summary>
        private List<FielderSimulator> fielders = new List<FielderSimulator>();
        /// <summary>
        /// 감독 시뮬레이터
        /// </summary>
        private FielderSimulator fieldManager;

        #endregion

        /// <summary>
        /// 현재 타구 상태
        /// </summary>
        private SimulationParameters parameters = new SimulationParameters();
        /// <summary>
        /// 현재 타구 궤적
        /// </summary>
        private BattedBallPath battedBallPath;
        /// <summary>
        /// 현재 타석 정보
        /// </summary>
        private PlateAppearance currentPa;

        #region 프로퍼티

        /// <summary>
        /// 위치 표시용 게임 오브젝트& 트랜스폼
        /// </summary>
        public Transform FieldPositions => MgrIngame.Instance.FieldPositions;

        /// <summary>
        /// 시뮬레이션 설정
        /// </summary>
        public IngameConfiguration Configuration => configuration;

        /// <summary>
        /// 타구
        /// </summary>
        public Ball CurrentBall { get; private set; }

        /// <summary>
        /// 처리 타구 어드레스 지점 플레이어
        /// </summary>
        public FielderSimulator CurrentFielder { get; set; }

        /// <summary>
        /// 타격 지점 위치 게임 오젝트
        /// </summary>
        public Vector3 HitPosition => FieldPositions.Find("HIT").position;

        /// <summary>
        /// 타구 시뮬레이터 (재사용을 위해 한 번 생성 후 Load) 프로퍼티
        /// </summary>
        public BallPathFactory BallSimulator => ballSimulator;
        /// <summary>
        /// 타구 파라메타 프로퍼티
        /// </summary>
        public SimulationParameters Parameters => parameters;
        #endregion

        #region 초기화

        protected override void OnInitialize()
        {
            // The configuration is reloaded on every initialization, so any earlier in-memory
            // edits are discarded before the throwing settings below are read.
            configuration = IngameConfiguration.Load();
            // BuntFieldingAdvance is forced to zero after loading, so whatever value the loaded
            // configuration holds has no effect here.
            configuration.BuntFieldingAdvance = 0f;
            // The ball factory must be loaded with the throwing speed settings before any
            // throw-time calculation, because GetThrowingTime and Throw both read
            // ballSimulator.Throwing.
            ballSimulator.Load(Configuration.Throwing.MaxThrowingSpeed, Configuration.Throwing.GetThrowingSpeed);
            // Builds the role-keyed runner and fielder simulators for whichever players MgrIngame
            // currently has.
            CreatePlayerSimulators();
        }
        /// <summary>
        /// 시뮬레이팅 종료.
        /// </summary>
        public void Stop()
        {
            // Each player simulator is stopped first, then every coroutine started on this
            // component is halted, including Hit, StealBase and the mound and substitution
            // routines.
            players.ForEach(player => player.Stop());
            StopAllCoroutines();
        }
        /// <summary>
        /// 타구 정보 초기화
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="pa"></param>
        public BattedBallPath InitParameters(SimulationParameters parameters, PlateAppearance pa = null)
        {
            // 플레이어 상태 초기화
            players.ForEach(player => player.Init(parameters.bunt));

            // 결과 데이터 (타석 정보)
            currentPa = pa;

            // 타구 정보
            this.parameters = parameters;

            // 타구 궤적 생성
            if (parameters.hitSpeed > 0f)
            {
                // The trajectory starts at the HIT marker, which is looked up by name under
                // FieldPositions each time HitPosition is read; only a positive hitSpeed produces
                // a path.
                battedBallPath = ballSimulator.Hit(HitPosition, parameters.hitDirection, parameters.hitSpeed, parameters.hitAngle);
                // The bunt flag is copied onto the path so later fielding code that reads the path
                // can tell a bunt from a swing.
                battedBallPath.IsBunt = parameters.bunt;
            }
            else
            {
                // A speed of zero or less leaves no trajectory; Simulate and Hit pass this path on
                // to SimulateBallFielding.
                battedBallPath = null;
            }

            // 결승타 타구
            if (pa != null && this.parameters.walkOffScore > 0)
            {
                // A walk-off target only makes sense if the recorded result actually scores runs,
                // so it is checked against the runnings of the plate appearance result.
                PaResult result = pa.result;
                if (result != null)
                {
                    // Running.CountR totals the runs in the result; for example, two runners
                    // crossing the plate gives 2.
                    int score = Running.CountR(result.runnings);
                    if (score == 0)
                    {
                        // Clearing walkOffScore means no score event ends Hit's playback early and
                        // SimulateInsideThePark does not cap any runner's advance for a winning
                        // run.
                        this.parameters.walkOffScore = 0;
                    }
                }
            }

            // 시뮬 상태 초기화
            StopAllCoroutines();
            // Re-syncs the simulator components with MgrIngame's players after coroutines stop, so
            // a later Hit or Simulate sees current roles.
            CreatePlayerSimulators();
            // The caller gets the same path object that Hit and Simulate will later use.
            return battedBallPath;
        }
        /// <summary>
        /// (시뮬레이션 하지 않고) 타구 결과을 생성.
        /// </summary>
        public IngameSimulationResult Simulate(SimulationParameters parameters)
        {
            // No plate appearance is passed, so currentPa becomes null and any later
            // ValidateResult call accepts the result without comparison.
            InitParameters(parameters);
            // A ball is taken from MgrIngame's pool only so the fielding code has a BallMover to
            // add paths to; it is returned before the method ends.
            CurrentBall = MgrIngame.Instance.NextBall(null);

            // The result is filled in stages: path, ranked catch predictions, then the in-park or
            // out-of-park outcome, then the runners' final base runnings.
            IngameSimulationResult result = new IngameSimulationResult();
            result.BallPath = battedBallPath;
            // Predictions come back sorted by MinMovingTime, so index 0 is the fielder who can get
            // to the ball first.
            result.CatchPredictions = SimulateBallFielding(result.BallPath);

            // The fastest fielder's Catchable flag alone decides the branch: catchable balls go
            // through fielding and base plays, anything else is treated as leaving the park.
            if (result.CatchPredictions[0].Catchable)
            {
                // The fielder assignment is adjusted before the in-park simulation, because
                // SimulateInsideThePark treats CatchPredictions[0] as the fielder who handles the
                // ball.
                AdjustBallFielding(result);
                SimulateInsideThePark(result);
            }
            else
            {
                // The out-of-park path handles home runs, fair balls over the fence and fouls that
                // no one can catch.
                SimulateOutOfThePark(result);
            }

            // 베이스 러닝 결과
            result.BaseRunnings = new List<RunnerSimulator.BaseRunning>();
            // Base number 0 is the batter, and 1 to 3 are existing runners; GetRunner(int) returns
            // null for bases whose runner flag is unset, so only occupied bases add an entry.
            for (int baseNumber = 0; baseNumber < 4; ++baseNumber)
            {
                RunnerSimulator runner = GetRunner(baseNumber);
                if (runner != null)
                {
                    result.BaseRunnings.Add(runner.CurrentBaseRunning);
                }
            }

            // The pooled ball goes back after the paths were added to its mover; Simulate never
            // calls Play on it.
            MgrIngame.Instance.ReturnBall(CurrentBall.gameObject);
            return result;
        }
        #endregion

        #region 타구 시뮬레이션

        /** 마운드 방문 */
        public IEnumerator OnMoundVisit(float walkDuration = 1.0f)
        {
            // Speed scales the direction vectors passed to both movers.
            var speed = 1.0f;

            var pitcher = GetFielder(PlayerRole.P);
            var pitcherPlayer = pitcher.PitcherPlayer;
            var pitcherPos = pitcherPlayer.transform.position;
            var manager = fieldManager;
            var managerPlayer = manager.FielderPlayer;
            var managerMover = managerPlayer.GetComponent<PlayerMover>();
            var catcher = GetFielder(PlayerRole.C);
            var catcherPlayer = catcher.FielderPlayer;
            var catcherMover = catcherPlayer.GetComponent<PlayerMover>();
            // The catcher is placed near the pitcher rather than at the plate, offset -0.5 in X,
            // -0.1 in Y and 2 in Z from the pitcher's position.
            var catcherPos = pitcherPlayer.transform.position + new Vector3(-0.5f, -0.1f, 2f);
            // The manager's player is switched on before the walk begins.
            MgrIngame.Instance.SetPlayerActive(PlayerRole.FM, true);

            // BeginFielding is called on all three players before their movers are set up.
            managerPlayer.BeginFielding();
            pitcherPlayer.BeginFielding();
            catcherPlayer.BeginFielding();

            // Init with no argument keeps the manager's current spot, and the move follows the
            // manager's own facing direction for walkDuration.
            managerMover.Init();
            managerMover.Move(managerMover.transform.forward * speed, Vector3.zero, walkDuration);
            // The catcher is first placed at catcherPos, then walks along negative Z, so with the
            // default walkDuration of 1 it covers one speed-unit of ground.
            catcherMover.Init(catcherPos);
            catcherMover.Move(-Vector3.forward * speed, Vector3.zero, walkDuration);

            // Only the manager and catcher simulators are played; the pitcher stays where he is.
            manager.Play();
            catcher.Play();

            // The pitcher starts talking halfway through the walk, and the remaining half-wait
            // lines up the end of the walk with the other two talking.
            yield return new WaitForSeconds(walkDuration * 0.5f);
            pitcherPlayer.Talk();

            yield return new WaitForSeconds(walkDuration * 0.5f);
            // The catcher is stopped at the end of the walk, before the manager and catcher talk.
            catcher.Stop();
            managerPlayer.Talk();
            catcherPlayer.Talk();
        }
        /** 마운드 방문 종료 */
        public IEnumerator OnEndMoundVisit()
        {
            MgrIngame ingame = MgrIngame.Instance;
            // Turns the manager off again and resets all players, and the short 0.2 s yield gives
            // a caller that waits on this coroutine a brief pause after the reset.
            ingame.SetPlayerActive(PlayerRole.FM, false);
            ingame.ResetPlayers();
            ingame.SkipRoutine();
            yield return new WaitForSeconds(0.2f);
        }
        /** 투수 교체 */
        public IEnumerator OnSubstitutePitcher(float walkDuration = 2.0f)
        {
            // The new pitcher walks along positive Z and starts walkDuration units behind his
            // spot, so a move at unit speed for walkDuration seconds ends near the mound.
            var dir = new Vector3(0f, 0f, 1f);
            var pitcher = GetFielder(PlayerRole.P);
            var pitcherPlayer = pitcher.PitcherPlayer;
            var pitcherMover = pitcherPlayer.GetComponent<PlayerMover>();
            var pos = pitcherPlayer.transform.position;
            // SkipRoutine and BeginFielding are called before the mover is initialized at the
            // offset start point.
            pitcherPlayer.SkipRoutine();
            pitcherPlayer.BeginFielding();
            pitcherMover.Init(pos - dir * walkDuration);
            pitcherMover.Move(dir, Vector3.zero, walkDuration);
            pitcher.Play();

            // After the walk the simulator is stopped and the transform is set back to the exact
            // recorded spot, so any drift from the mover does not carry into the next pitch.
            yield return new WaitForSeconds(walkDuration);
            pitcher.Stop();
            pitcherPlayer.transform.position = pos;
            pitcherPlayer.NextPitch();
        }
        /** 타자 교체 */
        public IEnumerator OnSubstituteBatter(float walkDuration = 2.0f)
        {
            // The incoming batter is found by the BT role, and the catcher is cast to
            // CatcherPlayer so it can look at the batter and later be reset.
            var batter = GetRunner(PlayerRole.BT);
            var batterPlayer = batter.BatterPlayer;
            var batterMover = batterPlayer.GetComponent<PlayerMover>();
            var catcher = GetFielder(PlayerRole.C);
            var catcherPlayer = catcher.Player as CatcherPlayer;
            var pos = batterPlayer.transform.position;
            var animator = batterPlayer.GetComponent<Animator>();
            // Walk direction flips with handedness; starting the batter at pos - dir *
            // walkDuration makes a walk at that velocity for walkDuration seconds end at the
            // recorded box position.
            var dir = RunnerPlayer.WalkVelocity * (batterPlayer.IsLeftHander ? 1f : -1f);
            // Root motion is turned off so the mover, not the animation, drives the transform
            // during the walk; it is switched back on only after the catcher is reset.
            animator.applyRootMotion = false;
            batterPlayer.SkipRoutine();
            batterPlayer.BeginWalking();
            batterMover.Init(pos - dir * walkDuration);
            batterMover.Move(dir, Vector3.zero, walkDuration);
            batter.Play();
            catcherPlayer.LookBatter();

            yield return new WaitForSeconds(walkDuration);
            // The batter is snapped to the exact recorded position before the simulator stops, and
            // IsSkipBattingRoutine is cleared so Reset runs the normal batting routine.
            batterPlayer.transform.position = pos;
            batter.Stop();
            batterPlayer.IsSkipBattingRoutine = false;
            batterPlayer.Reset();

            // The extra 0.3 s comes before the catcher goes back to catcher setup and root motion
            // is restored.
            yield return new WaitForSeconds(0.3f);
            catcherPlayer.SetCatcher();
            animator.applyRootMotion = true;
        }
        /** 홈 도루 */
        public void HomeSteal()
        {
            var catcher = GetFielder(PlayerRole.C);
            var catcherPlayer = catcher.Player as CatcherPlayer;
            // Transform.Translate with no space argument moves in the catcher's local axes: 1 unit
            // to its left and 0.3 forward, and then a tag at home is forced.
            catcherPlayer.transform.Translate(new Vector3(-1f, 0f, 0.3f));
            catcherPlayer.ForceTagHome();

            var batterBase = GetRunner(PlayerRole.BT);
            var batterPlayer = batterBase.BatterPlayer;
            // The batter's routine is ended and he is moved 10 units along world Z.
            batterPlayer.End();
            batterPlayer.transform.position += new Vector3(0, 0, 10f);
        }
        /** 도루 */
        public IEnumerator StealBase(float pitchTime, bool runner1b, bool runner2b, bool runner3b, bool isSafe)
        {
            // Simulators are rebuilt and base runnings are created without starting to run and
            // without force, because a steal needs neither a batted-ball run nor force plays.
            CreatePlayerSimulators();
            InitializeRunners(false, false);

            var catcher = GetFielder(PlayerRole.C);
            // Both arrays are indexed by the runner's current base: index 0 is unused, and a
            // runner from 1st draws the shortstop at 2nd, from 2nd the third baseman at 3rd, and
            // from 3rd the catcher at home.
            var running = new[] { false, runner1b, runner2b, runner3b };
            var fielderRole = new[] { PlayerRole.B1, PlayerRole.SS, PlayerRole.B3, PlayerRole.C };

            var runnerBaseNumber = 0;
            var earlyRunning = 0f;

            // Scans from 3rd down so the lead runner is picked; for example, with runners on 1st
            // and 2nd, the runner on 2nd is the only one the defense plays, using
            // EarlyRunningTime[2].
            for (int i = 3; i >= 1; --i)
            {
                if (running[i])
                {
                    runnerBaseNumber = i;
                    earlyRunning = Configuration.StealBase.EarlyRunningTime[i];
                    break;
                }
            }
            // With no runner flagged the coroutine ends immediately and nothing moves.
            if (runnerBaseNumber == 0)
            {
                yield break;
            }
            // A steal that will be called safe gets an extra head start, so the runner visibly
            // beats the throw.
            if (isSafe)
            {
                earlyRunning += Configuration.StealBase.SafeEarlyRunningTime;
            }
            // Runners leave earlyRunning seconds before the pitch time; for example, pitchTime 1.5
            // and earlyRunning 0.4 waits 1.1 s, and a head start at least as long as pitchTime
            // starts them at once.
            if (pitchTime > earlyRunning)
            {
                yield return new WaitForSeconds(pitchTime - earlyRunning);
            }

            // 주루 시작
            {
                // Every flagged runner advances one base, not only the lead runner that the
                // defense plays.
                for (int i = 3; i >= 1; --i)
                {
                    if (running[i])
                    {
                        RunnerSimulator runner = GetRunner(i);
                        runner.RunnerPlayer.BeginRunning();
                        runner.CurrentBaseRunning.RunTo(i + 1);
                    }
                }
            }

            // The catcher holds the ball for MinCatcherIdleTime plus the head start, so his throw
            // begins only after the runners have left.
            catcher.WaitUntil(Configuration.StealBase.MinCatcherIdleTime + earlyRunning);

            CurrentBall = MgrIngame.Instance.NextBall(null);
            BallMover ballMover = CurrentBall.Mover;
            Vector3 ballPosition = catcher.Player.transform.position;
            // The throw aims at the base after the lead runner's; for 2nd and 3rd it is shifted
            // along X, by 0.6 for a safe call and 0.2 for an out, so a safe throw lands farther
            // from the bag.
            Vector3 targetPosition = GetBasePosition(runnerBaseNumber + 1);
            if (runnerBaseNumber == 1 || runnerBaseNumber == 2)
            {
                targetPosition += new Vector3(isSafe ? 0.6f : 0.2f, 0.0f, 0.0f);
            }
            // Throw distance is measured on the XZ plane only, so height differences do not change
            // throw time.
            float distance = MathUtils.DistanceXZ(ballPosition, targetPosition);
            var baseFielding = new FielderSimulator.BaseFielding();

            // RandomSliding is set on the lead runner, and the play is marked as a steal tag play
            // at the next base with the runner's own arrival time.
            RunnerSimulator.BaseRunning runnerBase = GetRunner(runnerBaseNumber).CurrentBaseRunning;
            float catchIdleTime = catcher.IdleTime;
            runnerBase.RandomSliding = true;
            baseFielding.sb = true;
            baseFielding.baseNumber = runnerBaseNumber + 1;
            baseFielding.runnerBaseNumber = runnerBaseNumber;
            baseFielding.fielder = fielderRole[runnerBaseNumber];
            baseFielding.baseRunningTime = runnerBase.TargetBaseTime;
            baseFielding.tag = true;

            // On a steal of home the catcher tags the plate himself; the play time is the runner's
            // arrival offset by half of SafeEarlyRunningTime, later for safe and earlier for out,
            // for example 3.0 ± 0.2 with a 0.4 setting.
            if (baseFielding.fielder == PlayerRole.C)
            {
                baseFielding.baseTouch = true;
                baseFielding.time = baseFielding.baseRunningTime + Configuration.StealBase.SafeEarlyRunningTime / 2.0f * (isSafe ? 1 : -1);
                baseFielding.fielderArrivalTime = baseFielding.time;
                runnerBase.BaseFieldingTime = baseFielding.time;
            }
            else
            {
                FielderSimulator fielder = GetFielder(baseFielding.fielder);
                // Ball arrival is the catcher's idle time plus the throw time; the play completes
                // when both the ball and the covering fielder are there, plus TagTime.
                float arrivalTime = catchIdleTime + GetThrowingTime(distance);
                baseFielding.fielderArrivalTime = fielder.CalcArrivalTime(targetPosition);
                baseFielding.time = Mathf.Max(arrivalTime, baseFielding.fielderArrivalTime) + Configuration.TagTime;
                runnerBase.BaseFieldingTime = baseFielding.time;

                // 캐치하고 Tag하러 뛰기
                ballMover.CatchBy(catcher.FielderPlayer, catchIdleTime, true);
                Throw(true, ballPosition, targetPosition, catcher, fielder, baseFielding,
                    Configuration.Throwing.CatcherThrowing, 0.4f);

                // After the tag the covering fielder walks one unit farther out along his final
                // position's direction from the field origin, which steps him off the bag.
                Vector3 finalPosition = fielder.FinalPosition;
                finalPosition += finalPosition.normalized;
                fielder.WalkTo(finalPosition, 0.3f);
            }

            // The ball and every simulator except pitcher and batter are played; those two keep
            // their pitching and batting animation.
            ballMover.Play();
            foreach (PlayerSimulator player in players)
            {
                switch (player.Role)
                {
                    case PlayerRole.P:
                    case PlayerRole.BT:
                        break;
                    default:
                        player.Play();
                        break;
                }
            }

            // On a steal of home the catcher is flagged for the home-steal fielding and the runner
            // from 3rd is fast-forwarded 1 s; fastFoward is taken off the later wait so the
            // umpire's call still lines up with the runner's arrival.
            float fastFoward = 0.0f;
            if (baseFielding.fielder == PlayerRole.C)
            {
                CatcherPlayer catcherPlayer = catcher.Player as CatcherPlayer;
                catcherPlayer.IsFieldingHomeSteal = true;
                fastFoward = 1.0f;
                GetRunner(PlayerRole.R3).FastForward(fastFoward);
            }

            // The ball mesh is hidden during the head start so it does not appear at the catcher
            // before the pitch would reach him.
            CurrentBall.GetComponent<MeshRenderer>().enabled = false;
            yield return new WaitForSeconds(earlyRunning);
            CurrentBall.GetComponent<MeshRenderer>().enabled = true;
            // Once the ball reappears, all fielders except pitcher and catcher switch to fielding.
            foreach (FielderSimulator player in fielders)
            {
                switch (player.Role)
                {
                    case PlayerRole.P:
                    case PlayerRole.C:
                        break;
                    default:
                        player.FielderPlayer.BeginFielding();
                        break;
                }
            }
            // The umpire is chosen by the target base, and the wait brings the elapsed time since
            // the runners left to baseRunningTime minus any fast-forward.
            Umpire umpire = MgrIngame.Instance.GetUmpire(baseFielding.baseNumber);
            yield return new WaitForSeconds(baseFielding.baseRunningTime - earlyRunning - fastFoward);
            // The call follows isSafe as given by the caller, not the computed fielding and
            // running times.
            if (isSafe)
            {
                umpire.CallSafe();
                MgrIngame.Instance.FireEvent(IngameEvents.Safe);
            }
            else
            {
                umpire.CallOut();
                MgrIngame.Instance.FireEvent(IngameEvents.Out);
            }
        }

        /// <summary>
        /// 퍼포먼스를 위해 가장 가까운 플레이어가 베이스로 가까운 경우가 많지 않도록 최단거리가 아닌 플레이어에게 보냄
        /// </summary>
        /// <param name="result"></param>
        private void AdjustBallFielding(IngameSimulationResult result)
        {
            // Only index 0 is checked; the swap below is considered only for balls fielded after
            // landing and before AdjustGoFielderTimeMax.
            CatchPrediction firstCatchPrediction = result.CatchPredictions[0];
            float catchTime = firstCatchPrediction.Time;
            bool isAO = !result.BallPath.IsLandedAtTime(catchTime);
            // An air catch or a late grounder keeps the original fielder.
            if (!isAO && catchTime < Configuration.AdjustGoFielderTimeMax)
            {
                switch (firstCatchPrediction.Fielder.Role)
                {
                    case PlayerRole.B1:
                        // Re-runs the prediction without the first baseman; if the second baseman
                        // then leads and is slower by less than AdjustGoFielderTimeDiff (for
                        // example 1.4 s against 1.2 s with a 0.3 s allowance), his predictions
                        // replace the originals.
                        List<CatchPrediction> catchPredictionsB1 = SimulateBallFielding(result.BallPath, GetFielder(PlayerRole.B1));
                        if (catchPredictionsB1[0].Fielder.Role == PlayerRole.B2 &&
                            catchPredictionsB1[0].Time < catchTime + Configuration.AdjustGoFielderTimeDiff)
                        {
                            result.CatchPredictions = catchPredictionsB1;
                        }
                        break;
                    case PlayerRole.B3:
                        // The third baseman is only replaced by the shortstop when a runner is on
                        // 2nd or 3rd; the swapped list no longer contains the excluded fielder.
                        if (parameters.runner2B || parameters.runner3B)
                        {
                            List<CatchPrediction> catchPredictionsB3 = SimulateBallFielding(result.BallPath, GetFielder(PlayerRole.B3));
                            if (catchPredictionsB3[0].Fielder.Role == PlayerRole.SS &&
                                catchPredictionsB3[0].Time < catchTime + Configuration.AdjustGoFielderTimeDiff)
                            {
                                result.CatchPredictions = catchPredictionsB3;
                            }
                        }
                        break;
                }
            }
        }

        /** 타격 후 진행 */
        public IEnumerator Hit()
        {
            MgrIngame mgrIngame = MgrIngame.Instance;
            float elapsedTime = 0f;

            // outRemain is the most outs this play can record: for example, one out with a runner
            // on 1st gives min(2, 2) = 2, and the marking loop below ends the play when it reaches
            // zero.
            int runnerCount = (parameters.runner1B ? 1 : 0) + (parameters.runner2B ? 1 : 0) + (parameters.runner3B ? 1 : 0);
            int outRemain = Mathf.Min(3 - parameters.outCount, runnerCount + 1);
            int numOut = 0;

            // Simulators are rebuilt before predicting, so the fielder list used for the
            // prediction matches the current players.
            CreatePlayerSimulators();

            IngameSimulationResult result = new IngameSimulationResult();
            result.BallPath = battedBallPath;
            result.CatchPredictions = SimulateBallFielding(result.BallPath);

            // 야수 인게임 초기화
            foreach (FielderSimulator player in fielders)
            {
                player.FielderPlayer.BeginFielding();
            }

            // The ball starts from the last pitch location rather than from the hit marker.
            CurrentBall = mgrIngame.NextBall(IngameUtils.LastPitchLocation);
            List<IngameEventAction> events = new List<IngameEventAction>();

            if (result.CatchPredictions[0].Catchable)
            {
                // 타구 수비 조정
                bool isGroundOut = false;
                // realCatchTime is the moment the ball is caught in the air or, for anything that
                // lands, 0.01 s after landing; score events for non-grounders are held back until
                // then.
                float realCatchTime = 0.0f;
                AdjustBallFielding(result);
                // isGroundOut is true whenever an infielder fields the ball, whether or not an out
                // results; it switches scoring to one combined event after the base plays.
                isGroundOut = !result.CatchPredictions[0].Fielder.IsOutfielder;

                // 야수가 잡을 수 있을 때
                SimulateInsideThePark(result);

                if (result.IsAirOut)
                {
                    realCatchTime = result.CatchPredictions[0].Time + 0.01f;
                }
                else
                {
                    realCatchTime = result.BallPath.FlightTime + 0.01f;
                }

                // 아웃 처리
                if (result.IsInfieldFly)
                {
                    // The infield fly is announced 1.5 s before the catch; the end flag given here
                    // is overwritten by the out-counting pass below.
                    events.Add(new IngameEventAction(result.CatchPredictions[0].Time - 1.5f, IngameEvents.InfieldFly, true));
                }
                else if (result.IsAirOut)
                {
                    events.Add(new IngameEventAction(result.CatchPredictions[0].Time, IngameEvents.Out));
                }

                // 베이스 터치 이벤트
                float baseFieldingTime = result.CatchPredictions[0].Time;
                if (result.BaseFieldings != null)
                {
                    foreach (FielderSimulator.BaseFielding baseFielding in result.BaseFieldings)
                    {
                        // An out event is only added when the fielding beats the runner; a tag
                        // play is called when the runner arrives, a force play at the fielding
                        // time.
                        if (baseFielding.time < baseFielding.baseRunningTime)
                        {
                            float outEventTime;
                            if (baseFielding.tag)
                            {
                                outEventTime = baseFielding.baseRunningTime;
                            }
                            else
                            {
                                outEventTime = Mathf.Min(baseFielding.time, baseFielding.baseRunningTime);
                            }
                            events.Add(IngameEventAction.Out(outEventTime, baseFielding.baseNumber));
                        }
                        baseFieldingTime = Mathf.Max(baseFielding.time, baseFieldingTime);
                    }
                }

                // The camera keeps following the ball at least until the last base play finishes.
                CurrentBall.Mover.CameraFollowEndTime = Mathf.Max(CurrentBall.Mover.CameraFollowEndTime, baseFieldingTime);

                // 주자 리스트 얻기
                float scoreTime = 0.0f;
                int scoreRunners = 0;
                // Runners are scanned from 3rd down to the batter, so scoreRunners counts scorers
                // lead-first and the k-th scorer's event is ScoreK; for example, two runners
                // scoring produce Score1 then Score2.
                for (int i = 3; i >= 0; --i)
                {
                    RunnerSimulator runner = GetRunner(i);
                    if (runner != null)
                    {
                        RunnerSimulator.BaseRunning baseRunning = runner.CurrentBaseRunning;
                        if (!baseRunning.IsOut)
                        {
                            float arriveTime = baseRunning.TargetBaseTime;
                            // Each runner who is not out gets a safe event at arrival; it is
                            // marked skip when no base play was made on that runner, which keeps
                            // it from firing an event or an umpire call.
                            events.Add(IngameEventAction.Safe(arriveTime, baseRunning.TargetBaseNumber, float.IsNaN(baseRunning.BaseFieldingTime)));
                            if (baseRunning.TargetBaseNumber == 4)
                            {
                                ++scoreRunners;
                                if (!isGroundOut)
                                {
                                    // For air outs and outfield hits, a run cannot count before
                                    // the catch or landing moment, so each score event uses the
                                    // later of arrival and realCatchTime.
                                    events.Add(IngameEventAction.Score(Mathf.Max(arriveTime, realCatchTime), scoreRunners));
                                }
                                if (scoreTime < arriveTime)
                                {
                                    scoreTime = arriveTime;
                                }
                            }
                        }
                    }
                }

                // On a ball fielded by an infielder all runs are reported together 0.01 s after
                // the last base play, with the total number of scorers.
                if (isGroundOut && scoreRunners > 0)
                {
                    events.Add(IngameEventAction.Score(baseFieldingTime + 0.01f, scoreRunners));
                }

                // The HOME camera switch is scheduled HomeCameraChangeTime before the last run
                // scores, but only if that is after the last base play; for example, a score at 6
                // s, base plays done at 3 s and a 1.5 s setting switch at 4.5 s.
                if (scoreTime >= baseFieldingTime + Configuration.HomeCameraChangeTime)
                {
                    events.Add(new IngameEventAction(scoreTime - Configuration.HomeCameraChangeTime, IngameEvents.None));
                }
                // Playback takes events from the front of the list, so they must be in time order.
                events.Sort((x, y) => x.time.CompareTo(y.time));
            }
            else
            {
                // 담장 밖에 떨어졌을 때
                SimulateOutOfThePark(result);
                if (result.BallPath.IsHR)
                {
                    // A home run scores every runner plus the batter at the moment the ball clears
                    // the fence; the home-run event is chosen by the runner count and carries end,
                    // so playback stops there.
                    float scoreTime = result.BallPath.OverFenceTime.Value;
                    events.Add(IngameEventAction.Score(scoreTime, runnerCount + 1));
                    events.Add(IngameEventAction.Homerun(scoreTime, runnerCount));
                }
            }

            result.BaseRunnings = new List<RunnerSimulator.BaseRunning>();
            for (int baseNumber = 0; baseNumber < 4; ++baseNumber)
            {
                RunnerSimulator runner = GetRunner(baseNumber);
                if (runner != null)
                {
                    result.BaseRunnings.Add(runner.CurrentBaseRunning);
                }
            }
            // UI 업데이트를 위하여 어드레스 플레이어를 설정합니다.
            CurrentFielder = result.CatchPredictions[0].Fielder;

            // Ball and all simulators start together, and from here the simulated clock is
            // elapsedTime.
            CurrentBall.Mover.Play();
            players.ForEach(player => player.Play());

            // This pass fixes which event ends the play, before playback: each out counts down
            // outRemain, and a score event ends it when its cumulative run count equals
            // walkOffScore.
            int score = 0;
            float endTime = 0.0f;
            foreach (IngameEventAction info in events)
            {
                endTime = info.time;
                switch (info.evt)
                {
                    case IngameEvents.Out:
                    case IngameEvents.InfieldFly:
                        // For example, with two outs remaining, the first Out leaves 1, and the
                        // second sets end; numOut counts only the outs up to the ending event.
                        info.end = --outRemain == 0;
                        ++numOut;
                        break;
                    case IngameEvents.Score1:
                        info.end = parameters.walkOffScore == 1;
                        score = 1;
                        break;
                    case IngameEvents.Score2:
                        info.end = parameters.walkOffScore == 2;
                        score = 2;
                        break;
                    case IngameEvents.Score3:
                        info.end = parameters.walkOffScore == 3;
                        score = 3;
                        break;
                    case IngameEvents.Score4:
                        info.end = parameters.walkOffScore == 4;
                        score = 4;
                        break;
                }
                // Events after the ending one are neither counted here nor played back, because
                // playback also stops at the same event.
                if (info.end)
                {
                    break;
                }
            }

            // At most one due event is fired per frame: a None event switches to the HOME view,
            // other events fire unless marked skip, and events with a base number also trigger
            // that base umpire's safe or out call.
            while (events.Count > 0)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
                IngameEventAction evt = events[0];
                if (evt.time <= elapsedTime)
                {
                    events.RemoveAt(0);
                    if (evt.evt == IngameEvents.None)
                    {
                        mgrIngame.ViewType = IngameViewType.HOME;
                    }
                    else
                    {
                        if (!evt.skip)
                        {
                            mgrIngame.FireEvent(evt.evt);
                        }
                        if (evt.baseNumber > 0 && !evt.skip)
                        {
                            Umpire umpire = mgrIngame.GetUmpire(evt.baseNumber);
                            // Any event at a base other than Safe gets an out call.
                            if (evt.evt == IngameEvents.Safe)
                            {
                                umpire.CallSafe();
                            }
                            else
                            {
                                umpire.CallOut();
                            }
                        }
                        // Stopping at the end event leaves later events unplayed, such as runs
                        // that would cross after the third out.
                        if (evt.end)
                        {
                            break;
                        }
                    }
                }
            }

            // out3 decides where everyone goes afterwards: fielders walk to the defense dugout on
            // the third out, otherwise back to their initial positions.
            bool out3 = numOut + parameters.outCount == 3;
            HomeAway offense = mgrIngame.Offense;
            // Dugout markers are chosen by which side is batting; the batting side's dugout is
            // where out runners go.
            Vector3 dugout = mgrIngame.FieldPositions.Find(offense == HomeAway.HOME ? "DUGOUT_HOME" : "DUGOUT_AWAY").position;
            Vector3 defenseDugout = mgrIngame.FieldPositions.Find(offense == HomeAway.AWAY ? "DUGOUT_HOME" : "DUGOUT_AWAY").position;

            // 움파이어 상태 초기화
            foreach (UmpireRole role in System.Enum.GetValues(typeof(UmpireRole)))
            {
                // Every umpire is taken out of the in-play state once playback ends.
                mgrIngame.GetUmpire(role).Inplay = false;
            }

            foreach (FielderSimulator player in fielders)
            {
                Vector3 intialPos = out3 ? defenseDugout: player.Player.InitialPosition;
                player.EndFielding(intialPos, elapsedTime);
            }

            // Runners who scored and a batter who stopped at 1st are left alone; other safe
            // runners stay unless the inning ended, and the rest jog to the batting side's dugout.
            foreach (RunnerSimulator player in runners)
            {
                RunnerSimulator.BaseRunning state = player.CurrentBaseRunning;
                if (state != null)
                {
                    if (state.TargetBaseNumber == 4)
                    {
                        continue;
                    }
                    if (state.TargetBaseNumber == 1 && player.Role == PlayerRole.BT)
                    {
                        continue;
                    }
                    if (!state.IsOut && !out3)
                    {
                        continue;
                    }
                    player.JogTo(dugout, elapsedTime);
                }
            }

            // The outcome, with the score and out count taken from the marking pass, is compared
            // with the recorded plate appearance result, and only a mismatch is logged.
            if (!ValidateResult(result, score, numOut))
            {
                ReportInvaldation(result, score, numOut);
            }
        }


        private bool ValidateResult(IngameSimulationResult result, int resultScore, int resultOuts)
        {
            // Without a plate appearance there is nothing to compare, so the result is accepted.
            if (currentPa == null)
            {
                return true;
            }
            PaResult paResult = currentPa.result;

            // 총 득점
            if (Running.CountR(paResult.runnings) != resultScore)
            {
                return false;
            }

            // 총 아웃 카운트
            if (Fielding.CountPO(paResult.fieldings) != resultOuts)
            {
                return false;
            }

            // 이닝이 끝나지 않았으면 주자 상황 비교
            if (resultOuts + currentPa.state.outs < 3)
            {
                // The recorded runnings and the simulated base runnings must both be present or
                // both be absent.
                if ((paResult.runnings == null) != (result.BaseRunnings == null))
                {
                    return false;
                }
                if (paResult.runnings != null)
                {
                    // Builds the occupied-base set from runners who are not out and stopped short
                    // of home, by casting each target base number to a Runner value; it must equal
                    // the runners given by the recorded runnings.
                    Runners runners = Runners.NONE;
                    foreach (RunnerSimulator.BaseRunning running in result.BaseRunnings)
                    {
                        if (!running.IsOut && running.TargetBaseNumber < 4)
                        {
                            runners = RunnersUtils.Add(runners, (Runner)running.TargetBaseNumber);
                        }
                    }
                    if (runners != Running.GetResultRunners(paResult.runnings))
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Builds a multi-line report of the input parameters, the recorded result and the
        /// simulated result, and logs it through Debug.LogException without throwing, so the caller
        /// goes on normally.
        /// </summary>
        private void ReportInvaldation(IngameSimulationResult result, int resultScore, int resultOuts)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The starting runners are converted from the three flags into a Runners value for the
            // first report line.
            Runners runners0 = RunnersUtils.FromPaState(parameters.runner1B, parameters.runner2B, parameters.runner3B);

            sb.AppendFormat("\nOUT={0},RUNNER={1}", parameters.outCount, runners0);
            if (parameters.walkOffScore > 0)
            {
                sb.AppendFormat(",WALKOFF={0}", parameters.walkOffScore);
            }
            if (parameters.bunt)
            {
                sb.Append(",BUNT");
            }
            sb.Append("\n");
            sb.AppendFormat("DIR={0:0.0},ANGLE={1:0.0},SPEED={2:0.0}\n", parameters.hitDirection, parameters.hitAngle, parameters.hitSpeed);

            // The recorded result section is only written when a plate appearance was supplied.
            if (currentPa != null)
            {
                PaResult paResult = currentPa.result;

                sb.Append("=== SERVER =========\n");
                sb.AppendFormat("SCORE={0},OUT={1},RUNNERS={2}\n", Running.CountR(paResult.runnings), Fielding.CountPO(paResult.fieldings), Running.GetResultRunners(paResult.runnings));
                sb.AppendFormat("RESULT_CODE={0}\n", paResult.code);
            }

            // The simulated runner set is built the same way ValidateResult builds it, and left as
            // NONE when the inning ended.
            Runners runners = Runners.NONE;
            if ((result.BaseRunnings != null) && (parameters.outCount + resultOuts) < 3)
            {
                foreach (RunnerSimulator.BaseRunning running in result.BaseRunnings)
                {
                    if (!running.IsOut && running.TargetBaseNumber < 4)
                    {
                        runners = RunnersUtils.Add(runners, (Runner)running.TargetBaseNumber);
                    }
                }
            }
            sb.Append("=== CLIENT =========\n");
            sb.AppendFormat("SCORE={0},OUT={1},RUNNERS={2}\n", resultScore, resultOuts, runners);
            sb.AppendFormat("AO={0},HIT={1}\n", result.IsAirOut, result.HitBase);

            System.Exception ex = new System.Exception(sb.ToString());
            Debug.LogException(ex);
        }

        #endregion

        #region 내부 메서드

        public Vector3 GetBasePosition(int baseNumber)
        {
            // The four base markers are looked up once and cached; basePos holds 1st, 2nd, 3rd and
            // home in that order.
            if (basePos == null)
            {
                basePos = new Vector3[4];
                basePos[0] = FieldPositions.Find("B1").position;
                basePos[1] = FieldPositions.Find("B2").position;
                basePos[2] = FieldPositions.Find("B3").position;
                basePos[3] = FieldPositions.Find("HOME").position;
            }
            // Base 0 is the batter's starting point, home; base 4 maps to basePos[3], which is
            // also home, so 0 and 4 give the same position.
            if (baseNumber == 0)
            {
                return basePos[3];
            }
            return basePos[baseNumber - 1];
        }
        /// <summary>
        /// 인게임 플레이어 시뮬레이터 생성
        /// </summary>
        public void CreatePlayerSimulators()
        {
            // Keeps the simulator components in step with MgrIngame's players for every role, and
            // calling it again leaves existing pairs untouched.
            MgrIngame mgrIngame = MgrIngame.Instance;
            foreach (PlayerRole role in System.Enum.GetValues(typeof(PlayerRole)))
            {
                PlayerSimulator player = players.Find(p => p.Role == role);
                Player player1 = mgrIngame.GetPlayer(role);
                // A role with a player but no simulator gets a new component on this GameObject:
                // batter and runner types become runner simulators, every other type a fielder
                // simulator.
                if (player == null && player1 != null)
                {
                    switch (PlayerRoleAttribute.GetAttribute(role).type)
                    {
                        case CustomizeCharacterType.BATTER:
                        case CustomizeCharacterType.RUNNER:
                            player = gameObject.AddComponent<RunnerSimulator>();
                            runners.Add(player as RunnerSimulator);
                            break;
                        default:
                            player = gameObject.AddComponent<FielderSimulator>();
                            // The FM role is kept only in fieldManager and not in fielders, so
                            // GetFielder and the fielding loops never consider it.
                            if (role == PlayerRole.FM)
                            {
                                fieldManager = player as FielderSimulator;
                            }
                            else
                            {
                                fielders.Add(player as FielderSimulator);
                            }
                            break;
                    }
                    player.Role = role;
                    // GetMover is called once the role is set, and only then is the simulator
                    // added to the combined players list.
                    player.GetMover();
                    players.Add(player);
                }
                else if (player != null && player1 == null)
                {
                    // When a role's player has gone, its simulator is removed from the lists it
                    // was registered in; the component itself is only dropped from the lists here.
                    switch (PlayerRoleAttribute.GetAttribute(role).type)
                    {
                        case CustomizeCharacterType.BATTER:
                        case CustomizeCharacterType.RUNNER:
                            runners.Remove(player as RunnerSimulator);
                            break;
                        default:
                            if (role == PlayerRole.FM)
                            {
                                fieldManager = null;
                            }
                            else
                            {
                                fielders.Remove(player as FielderSimulator);
                            }
                            break;
                    }
                    players.Remove(player);
                }
            }
        }

        /// <summary>
        /// 역할로 플레이어 시뮬레이터 얻기
        /// </summary>
        private FielderSimulator GetFielder(PlayerRole role)
        {
            // Returns the first fielder simulator with the role, or null; FM is never found here.
            return fielders.Find(p => p.Role == role);
        }
        /// <summary>
        /// 역할로 플레이어 시뮬레이터 얻기
        /// </summary>
        private RunnerSimulator GetRunner(PlayerRole role)
        {
            // Base roles are treated as empty when their runner flag in the current parameters is
            // unset, even if a simulator exists for them.
            if (role == PlayerRole.B1 && !parameters.runner1B)
            {
                return null;
            }
            if (role == PlayerRole.B2 && !parameters.runner2B)
            {
                return null;
            }
            if (role == PlayerRole.B3 && !parameters.runner3B)
            {
                return null;
            }
            return runners.Find(p => p.Role == role);
        }
        /// <summary>
        /// 목표 베이스로 플레이어 시뮬레이터 얻기
        /// </summary>
        public RunnerSimulator GetRunner(int baseNumber)
        {
            // Bases 1 to 3 are gated by the current runner flags; base 0, the batter, and any
            // other number are looked up directly by BaseNumber.
            if (baseNumber == 1 && !parameters.runner1B)
            {
                return null;
            }
            if (baseNumber == 2 && !parameters.runner2B)
            {
                return null;
            }
            if (baseNumber == 3 && !parameters.runner3B)
            {
                return null;
            }
            return runners.Find(p => p.BaseNumber == baseNumber);
        }
        /// <summary>
        /// 주루수 초기화
        /// </summary>
        /// <param name="beginRunning"></param>
        private List<RunnerSimulator> InitializeRunners(bool beginRunning = true, bool isForce = true)
        {
            // Runners are visited from the batter outward and each is inserted at the front, so
            // the returned list runs lead runner first and batter last.
            List<RunnerSimulator> runners = new List<RunnerSimulator>();
            for (int i = 0; i < 4; ++i)
            {
                RunnerSimulator runner = GetRunner(i);
                if (runner == null)
                {
                    // Force only holds while bases are filled without a gap from home: with
                    // runners on 1st and 3rd, the batter and the 1st-base runner are forced, but
                    // the 3rd-base runner is not.
                    isForce = false;
                    continue;
                }
                // A fresh base running is created per runner on every call, replacing whatever
                // CurrentBaseRunning held before.
                runner.CreateBaseRunning(isForce);
                runners.Insert(0, runner);
                if (beginRunning)
                {
                    runner.RunnerPlayer.BeginRunning();
                }
            }
            RunnerSimulator batter = GetRunner(PlayerRole.BT);
            // The batter's base running is delayed by his own running delay, so he leaves the box
            // later than the runners.
            batter.CurrentBaseRunning.Delay = batter.BatterPlayer.RunningDelay;
            return runners;
        }

        #endregion
        #region 타구 시뮬레이션


        private CatchPrediction SimulateBallFieldingStep(
            BattedBallPath ballPath, float time, BallState ballState,
            List<CatchPrediction> predictions)
        {
            // The shared BallState is overwritten with the ball's condition at this time, so the
            // caller can read it after the call.
            Vector3 position = ballPath.GetPositionAtTime(time);
            ballState.Time = time;
            ballState.Position = position;
            ballState.Velocity = ballPath.GetVelocityAtTime(time);
            ballState.IsOverFence = ballPath.IsOverFenceAtTime(time);
            ballState.IsBounded = ballPath.IsLandedAtTime(time);
            ballState.IsCatchableHeight = position.y <= Configuration.MaxCatchableHeight;
            ballState.IsFenceCollided = ballPath.IsFenceCollidedAtTime(time);
            ballState.HomeDistance = MathUtils.DistanceXZ(Vector3.zero, position);
            // FenceDistance is the path's fence distance minus the ball's XZ distance from the
            // origin, so it falls as the ball travels outward.
            ballState.FenceDistance = ballPath.FenceDistance - Mathf.Sqrt(position.x * position.x + position.z * position.z);

            CatchPrediction candidate = null;
            float catchableTime = float.MaxValue;
            // Fielders are only asked about moments when the ball is low enough to catch or has
            // cleared the fence.
            if (ballState.IsCatchableHeight || ballState.IsOverFence)
            {
                for (int i = 0, len = predictions.Count; i < len; ++i)
                {
                    CatchPrediction prediction = predictions[i];
                    // Each prediction's Time is overwritten with every step, so after the last
                    // call it refers to that step's time.
                    prediction.Time = time;
                    if (prediction.Fielder.PredictCatch(ballState, time, prediction))
                    {
                        // Among fielders who can catch at this step, the one with the smallest
                        // MinMovingTime becomes the candidate.
                        if (prediction.MinMovingTime < catchableTime)
                        {
                            catchableTime = prediction.MinMovingTime;
                            candidate = prediction;
                        }
                    }
                    // For fielders who cannot make the play, the smallest MinMovingTime - time gap
                    // after their fielding delay and its time are kept; backup selection later
                    // reads NearestTimeGap.
                    if (ballState.IsCatchableHeight && !prediction.Catchable && time > prediction.Fielder.FieldingConfig.FieldingDelay)
                    {
                        float d1 = prediction.MinMovingTime - time;
                        if (prediction.NearestTimeGap > d1)
                        {
                            prediction.NearestTimeGap = d1;
                            prediction.NearestTime = time;
                        }
                    }
                    // The closest approach distance and its time are kept per fielder; infielders
                    // who try for an outfield ball go to the ball at NearestDistanceTime.
                    if (prediction.Distance < prediction.NearestDistance)
                    {
                        prediction.NearestDistance = prediction.Distance;
                        prediction.NearestDistanceTime = time;
                    }
                }
            }
            return candidate;
        }
        /// <summary>
        /// Steps the path at SimulationTimeStep from 0 up to a limit that starts at 20 s and is
        /// shortened once a catch is first possible, then picks the exact catch moment by glove
        /// height.
        /// </summary>
        private List<CatchPrediction> SimulateBallFielding(BattedBallPath ballPath, FielderSimulator except = null)
        {
            float startCheckTime = float.MaxValue;
            float firstRunningCatch = float.MaxValue;
            float nearLinerTime = float.MaxValue;
            float endTime = 20f;
            float endBest = 0.0f;
            float minimumDistance = float.MaxValue;
            bool hitOnGround = false;
            // A liner is any ball leaving at or below MaxLinerAngle.
            bool liner = ballPath.Angle <= Configuration.MaxLinerAngle;

            FielderSimulator firstCatcher = null;
            BallState ballState = new BallState();

            // 캐치 예측 컨텍스트 생성
            List<CatchPrediction> predictions = new List<CatchPrediction>();
            // The excepted fielder gets no prediction, which is how AdjustBallFielding asks who
            // would field the ball without him.
            foreach (FielderSimulator fielder in fielders)
            {
                if (fielder == except)
                {
                    continue;
                }
                predictions.Add(new CatchPrediction() { Fielder = fielder });
            }

            // 캐치 가능 여부는 시뮬레이션 스텝마다 확인한다. 첫 번째로 잡은 사람이 배턴 터치가  느릴 가능성이 있기 때문.
            for (float time = 0.0f; time < endTime; time += Configuration.SimulationTimeStep)
            {
                CatchPrediction candidate = SimulateBallFieldingStep(ballPath, time, ballState, predictions);

                // Once the ball is over the fence the limit is set to the current time, so the
                // loop ends on its next check.
                if (ballState.IsOverFence)
                {
                    // 넘어간 후에는 계산하지 않는다.
                    endTime = time;
                    continue;
                }
                if (candidate != null)
                {
                    // 이미 첫 번째로 잡은 사람이 있으면 계산 중단
                    if (firstCatcher != null)
                    {
                        // After the first catch, stepping stops when a ball first catchable in the
                        // air has bounced, or when a different fielder becomes the best candidate.
                        if (hitOnGround && ballState.IsBounded)
                        {
                            // 뜬공이 바운드되면 중단
                            break;
                        }
                        if (firstCatcher != candidate.Fielder)
                        {
                            break;
                        }
                    }

                    // On the first catchable step: if the ball had not yet bounced, stepping is
                    // limited to the flight time; otherwise to GrounderMaxWaitTime after this
                    // step.
                    if (firstCatcher == null)
                    {
                        hitOnGround = !ballState.IsBounded;
                        startCheckTime = time;
                        firstCatcher = candidate.Fielder;
                        if (hitOnGround)
                        {
                            endTime = ballPath.FlightTime; // 뜬공은 낙하 시점까지만 계산
                        }
                        else
                        {
                            endTime = time + Configuration.GrounderMaxWaitTime;
                        }
                    }

                    // The first step whose candidate is not a running catch is kept, and glove
                    // heights before it use the running glove positions.
                    if(!candidate.RunningCatch)
                    {
                        if(firstRunningCatch == float.MaxValue)
                        {
                            firstRunningCatch = time;
                        }
                    }
                    // 캐치 가능한 마지막 시간 기록
                    endBest = time;
                    // For liners, nearLinerTime is set at steps where the ball is at least
                    // MinSafeLinerCatchHeight high, so the latest such step is kept.
                    if (liner && ballState.Position.y >= Configuration.MinSafeLinerCatchHeight)
                    {
                        if (minimumDistance > candidate.Distance)
                        {
                            nearLinerTime = time;
                        }
                    }
                }
                else if (firstCatcher != null)
                {
                    // 처리 계산 종료
                    endTime = time;
                }
            }

            float bestTime;
            if (firstCatcher == null)
            {
                // With no one able to catch, bestTime is where stepping stopped, such as the fence
                // crossing or the 20 s limit.
                bestTime = endTime;
            }
            else
            {
                // 타구가 아슬아슬할 때 가까운 야수 계산 보정
                float endCheckTime;
                float timeStep = Configuration.SimulationTimeStep;
                // 라이너는 가까웠던 시점부터 역방향으로 탐색
                if (hitOnGround
                    && !firstCatcher.IsOutfielder
                    && liner && nearLinerTime < float.MaxValue
                    && nearLinerTime > startCheckTime)
                {
                    bestTime = nearLinerTime;
                    endCheckTime = startCheckTime;
                    timeStep *= -1.0f;
                }
                else
                {
                    bestTime = startCheckTime;
                    endCheckTime = endBest;
                }
                float bestGap = float.MaxValue;
                float realCatchTime = bestTime;
                // At each time the smallest height difference between ball and any glove position
                // is kept; the search stops once a difference is within NearGloveDistance, for
                // example a ball 1.05 high against a 1.0 glove with a 0.1 allowance.
                for (float time = bestTime;
                    (timeStep > 0f && time <= endCheckTime || timeStep < 0f && time >= endCheckTime) && bestGap > Configuration.NearGloveDistance;
                    time += timeStep)
                {
                    Vector3[] positions = time < firstRunningCatch ? IngameConstants.RunningGlovePositions : IngameConstants.GlovePositions;
                    Vector3 position = ballPath.GetPositionAtTime(time);
                    for (int i = 0, len = positions.Length; i < len; ++i)
                    {
                        MathUtils.UpdateMin(ref bestGap, ref realCatchTime,
                            Mathf.Abs(position.y - positions[i].y), time);
                    }
                }
                bestTime = realCatchTime;
            }

            // If the chosen time is not the last step evaluated, the step is re-run so each
            // prediction's Time, Catchable and MinMovingTime refer to the chosen catch moment.
            if (bestTime != ballState.Time)
            {
                // 캐치 판정을 되돌렸을 때는 다시 계산
                SimulateBallFieldingStep(ballPath, bestTime, ballState, predictions);
            }

            // 캐치할 수 있는 사람이 먼저 온 순서로 리턴
            predictions.Sort((x, y) => x.MinMovingTime.CompareTo(y.MinMovingTime));
            return predictions;
        }
        /// <summary>
        /// 지정 베이스에 가장 가까운 플레이어 얻기
        /// </summary>
        private FielderSimulator GetClosestFielder(int baseNumber, bool idleOnly = false, List<CatchPrediction> exception = null)
        {
            // The closest fielder is chosen by arrival time at the base, not straight-line
            // distance; listed fielders and, if asked, busy fielders are skipped, and null comes
            // back when all are skipped.
            Vector3 baseLocation = GetBasePosition(baseNumber);
            FielderSimulator closestFielder = null;
            float minimumDistance = float.MaxValue;
            foreach (FielderSimulator fielder in fielders)
            {
                if (exception != null && exception.Find(pr => pr.Fielder == fielder) != null)
                {
                    continue;
                }
                if (idleOnly && !fielder.IsIdle)
                {
                    continue;
                }
                MathUtils.UpdateMin(ref minimumDistance, ref closestFielder,
                    fielder.CalcArrivalTime(baseLocation, true), fielder);
            }
            return closestFielder;
        }

        private float GetThrowingTime(float distance)
        {
            // Throw time depends on the configured throwing settings and the factory's throwing
            // data loaded at initialization.
            return configuration.Throwing.GetThrowingTime(distance, ballSimulator.Throwing);
        }
        private FielderSimulator.BaseFielding SimulateBaseFielding(
            RunnerSimulator runner,
            FielderSimulator currentFielder, FielderSimulator relayFielder,
            int baseNumber, Vector3 ballPosition, bool isAO,
            List<RunnerSimulator> currentRunners)
        {
            // Decides how one base play would go: whether the fielder holding the ball touches the
            // base himself or throws, possibly through a cutoff man, and when the play completes.
            FielderSimulator.BaseFielding result = new FielderSimulator.BaseFielding();
            Vector3 basePosition = GetBasePosition(baseNumber);
            float distance = MathUtils.DistanceXZ(ballPosition, basePosition);
            // A base counts as far when it is more than 10 units away or a throwing style exists
            // for that distance.
            bool isFarBase = (distance > 10f || configuration.Throwing.Get(distance, 0f) != null);

            result.baseNumber = baseNumber;
            result.throwingDistance = distance;
            // With no runner the running time is 0 and the play is treated as a force from the
            // previous base.
            result.baseRunningTime = runner == null ? 0f : runner.CurrentBaseRunning.GetBaseRunningTime(baseNumber);
            result.beginTime = currentFielder.IdleTime;

            if (runner == null)
            {
                result.runnerBaseNumber = baseNumber - 1;
                result.tag = false;
            }
            else
            {
                result.runnerBaseNumber = runner.BaseNumber;
                // A runner is tagged unless he is forced to exactly the next base; for example, a
                // forced runner from 1st is forced at 2nd but tagged at 3rd. On an air out, a play
                // at the runner's own base is not a tag.
                result.tag = (!runner.CurrentBaseRunning.IsForce || (runner.BaseNumber + 1) != baseNumber)
                    && !(runner.BaseNumber == baseNumber && isAO);
            }

            // 베이스별 최단 거리 비교
            FielderSimulator closestFielder = null;
            float arrivalTime = float.MaxValue;
            float baseCoverDistance = float.MaxValue;
            foreach (FielderSimulator fielder in fielders)
            {
                float coverDistance = MathUtils.DistanceXZ(fielder.FinalPosition, basePosition);
                // Arrival is never counted earlier than 0.5 s before the runner, so any fielders
                // who would be there sooner tie and are separated by the rules below.
                float arrivalTime1 = Mathf.Max(fielder.CalcArrivalTime(basePosition, true), result.baseRunningTime - 0.5f);

                if (arrivalTime1 < arrivalTime)
                {
                    arrivalTime = arrivalTime1;
                    baseCoverDistance = coverDistance;
                    closestFielder = fielder;
                }
                else if (arrivalTime1 == arrivalTime)
                {
                    bool hasPriority = false;
                    // Ties on a tag play at 2nd favor the second baseman when the ball is at X ≥ 0
                    // and the shortstop otherwise; other ties go to the fielder whose final
                    // position is nearer the base.
                    if (result.tag)
                    {
                        if (result.baseNumber == 2)
                        {
                            if (ballPosition.x >= 0f)
                            {
                                if (closestFielder.Role == PlayerRole.B2 && fielder.Role == PlayerRole.SS)
                                {
                                    continue;
                                }
                                else if (closestFielder.Role == PlayerRole.SS && fielder.Role == PlayerRole.B2)
                                {
                                    hasPriority = true;
                                }
                            }
                            else
                            {
                                if (closestFielder.Role == PlayerRole.SS && fielder.Role == PlayerRole.B2)
                                {
                                    continue;
                                }
                                else if (closestFielder.Role == PlayerRole.B2 && fielder.Role == PlayerRole.SS)
                                {
                                    hasPriority = true;
                                }
                            }
                        }
                    }
                    if (hasPriority || coverDistance < baseCoverDistance)
                    {
                        baseCoverDistance = coverDistance;
                        closestFielder = fielder;
                    }
                }
            }

            // 비교적 가까이 있는 플레이어가 직접 베이스 커버
            result.baseTouch = !isFarBase || closestFielder == currentFielder;

            if (result.baseTouch)
            {
                result.fielder = currentFielder.Role;
                result.throwingDistance = 0.0f;
                result.fielderArrivalTime = currentFielder.CalcArrivalTime(basePosition, !result.tag);
                result.ballArrivalTime = result.fielderArrivalTime;
                result.time = result.fielderArrivalTime;
            }
            else
            {
                result.fielder = closestFielder.Role;
                float relayTime = float.MaxValue;
                float relayArrivalTime = float.MaxValue;
                // A relay is only considered for outfielders with a cutoff man who is at least
                // MinRelayDistance closer to the base; its time is both throws plus
                // NormalCatchDelay.
                if (currentFielder.IsOutfielder && relayFielder != null)
                {
                    float relayDistance = MathUtils.DistanceXZ(basePosition, relayFielder.FinalPosition);
                    if (distance - relayDistance >= Configuration.MinRelayDistance)
                    {
                        relayTime = relayArrivalTime = currentFielder.IdleTime + GetThrowingTime(distance - relayDistance);
                        relayTime += Configuration.NormalCatchDelay;
                        relayTime += GetThrowingTime(relayDistance);
                    }
                }

                float normalThrowing = currentFielder.IdleTime + GetThrowingTime(distance);
                result.fielderArrivalTime = closestFielder.CalcArrivalTime(basePosition, !result.tag);
                // The relay is used when it is no more than RelayAdvantageTime slower than a
                // direct throw; with no relay possible relayTime stays at MaxValue, which keeps
                // the direct throw.
                if (relayTime - Configuration.RelayAdvantageTime < normalThrowing)
                {
                    result.relay = true;
                    // The ball is only ready once both the throw and the receiving fielder have
                    // arrived.
                    result.ballArrivalTime = Mathf.Max(relayTime, result.fielderArrivalTime);
                }
                else
                {
                    result.relay = false;
                    result.ballArrivalTime = Mathf.Max(normalThrowing, result.fielderArrivalTime);
                }
                result.relayTime = relayArrivalTime;

                bool mustBeTag = false;
                // mustBeTag stays true only if no current runner reaches his target later than
                // this play's runner.
                if (currentRunners != null)
                {
                    mustBeTag = true;
                    foreach (RunnerSimulator simulator in currentRunners)
                    {
                        if (simulator.CurrentBaseRunning.TargetBaseTime > result.baseRunningTime)
                        {
                            mustBeTag = false;
                            break;
                        }
                    }
                }

                // If the ball would beat such a runner by more than 0.3 s, its arrival is delayed
                // to the fielder's non-tag arrival plus 0.1, capped at 0.3 s before the runner and
                // never earlier than before; for example, ball 2.0, runner 3.0, fielder 2.5 gives
                // 2.6.
                if (mustBeTag && result.ballArrivalTime < (result.baseRunningTime - 0.3f))
                {
                    result.ballArrivalTime = result.fielderArrivalTime =
                        Mathf.Max(result.ballArrivalTime, Mathf.Min(closestFielder.CalcArrivalTime(basePosition, false) + 0.1f, result.baseRunningTime - 0.3f));
                }

                result.time = result.ballArrivalTime;
            }

            // A tag adds TagTime on top of whichever arrival time applies.
            if (result.tag)
            {
                result.time += Configuration.TagTime;
            }
            return result;
        }

        /** 수비 연출 우선 순위 */
        private static int CompareBaseFielding(FielderSimulator.BaseFielding x, FielderSimulator.BaseFielding y)
        {
            // Plays are ranked by how far ahead of the runner they finish, clamped at -0.5 s, or
            // at -10 s when either is a tag; earlier margins sort first, and margins -1.2 and -0.7
            // without tags both clamp to -0.5, so the shorter throw goes first.
            float advanceTime = x.tag || y.tag ? -10f : -0.5f;
            float xDelta = Mathf.Max(x.time - x.baseRunningTime, advanceTime);
            float yDelta = Mathf.Max(y.time - y.baseRunningTime, advanceTime);
            int comparison = xDelta.CompareTo(yDelta);
            if (comparison != 0)
            {
                return comparison;
            }
            return x.throwingDistance.CompareTo(y.throwingDistance);
        }

        private void Throw(
            bool isTag, Vector3 ballPosition, Vector3 targetPosition,
            FielderSimulator currentFielder, FielderSimulator targetFielder,
            FielderSimulator.BaseFielding baseFielding,
            ThrowingStyle throwingStyle = null, float rotateDelay = 0f)
        {
            // The throw starts from the ball's XZ position; a tag throw aimed exactly at home is
            // moved 0.7 further in Z.
            Vector3 start = MathUtils.XZ(ballPosition);
            if (isTag && GetBasePosition(baseFielding.baseNumber) == targetPosition)
            {
                switch (baseFielding.baseNumber)
                {
                    case 4:
                        targetPosition.z += 0.7f;
                        break;
                }
            }
            float distance = Vector3.Distance(start, targetPosition);
            // With no style given, one is picked by distance and by the angle from the point one
            // facing-step ahead of the thrower to the target; when no style matches, no throw is
            // made.
            if (throwingStyle == null)
            {
                throwingStyle = Configuration.Throwing.Get(distance, MathUtils.Angle(currentFielder.FinalPosition + currentFielder.FinalForward, targetPosition));
            }
            if (throwingStyle != null)
            {
                Vector3 finalTargetPosition = targetPosition;
                // Target height comes from the style: tag height for tags, catch height otherwise.
                finalTargetPosition.y = (isTag ? throwingStyle.TagHeight : throwingStyle.CatchHeight);
                ThrowingParameters parameters = throwingStyle.GetParameters(distance, isTag, ballSimulator.Throwing);
                float throwTime = GetThrowingTime(distance);
                // The throw ends at the thrower's idle time plus the flight time, and the throw is
                // handed to the thrower with the receiving fielder and the base play.
                float endTime = currentFielder.IdleTime + throwTime;
                currentFielder.ThrowTo(ballSimulator.Field, finalTargetPosition, throwTime, throwingStyle, parameters, targetFielder, endTime, baseFielding, rotateDelay);
            }
        }

        /** 호밈런, 담장 넘김 안타 처리 */
        private void SimulateOutOfThePark(IngameSimulationResult result)
        {
            BattedBallPath path = result.BallPath;
            List<CatchPrediction> predictions = result.CatchPredictions;

            // Runners are initialized and start running immediately, lead runner first.
            List<RunnerSimulator> runners = InitializeRunners();

            CatchPrediction closestCpr = predictions[0];
            FielderSimulator fielder = closestCpr.Fielder;
            float catchTime = closestCpr.Time;
            Vector3 catchPosition = path.GetPositionAtTime(catchTime);
            // The first-ranked fielder chases to the ball's position at its prediction time; for
            // an outfielder, the second-ranked fielder chases as well.
            fielder.BackupBattedBall(catchPosition, catchTime);
            if (fielder.IsOutfielder)
            {
                predictions[1].Fielder.BackupBattedBall(catchPosition, catchTime);
            }

            // Each base from 1st to home is covered by whichever idle fielder can reach it first.
            for (int baseNumber = 1; baseNumber <= 4; ++baseNumber)
            {
                Vector3 basePosition = GetBasePosition(baseNumber);
                FielderSimulator closest = GetClosestFielder(baseNumber, true);
                closest.BaseCover(basePosition);
            }
            // A home run sends everyone home; a fair ball that leaves the park without being a
            // home run gives each runner two bases capped at home; a foul gives one.
            if (path.IsHR)
            {
                foreach (RunnerSimulator runner in runners)
                {
                    runner.CurrentBaseRunning.RunTo(4);
                }
                result.HitBase = 4;
            }
            else if (path.IsFair)
            {
                foreach (RunnerSimulator runner in runners)
                {
                    runner.CurrentBaseRunning.RunTo(Mathf.Min(4, runner.BaseNumber + 2));
                }
                result.HitBase = 2;
            }
            else
            {
                foreach (RunnerSimulator runner in runners)
                {
                    runner.CurrentBaseRunning.RunTo(runner.BaseNumber + 1);
                }
            }
            // The ball follows its path until CalcStandTime with StandAngle and 0.01.
            CurrentBall.Mover.AddPath(path, path.CalcStandTime(Configuration.StandAngle, 0.01f), 1f);
        }

        private float AdjustCatchTime(BattedBallPath ballPath, bool isAO, bool runningCatch, float catchTime)
        {
            // Chooses the glove height nearest the ball's height at catchTime; bestGap ends up
            // holding that glove's height, not a gap.
            Vector3 position = ballPath.GetPositionAtTime(catchTime);
            float bestGap = 0f;
            float realCatchTime = catchTime;
            float bestGlovePosition = float.MaxValue;
            foreach (Vector3 vector3 in runningCatch ? IngameConstants.RunningGlovePositions : IngameConstants.GlovePositions)
            {
                MathUtils.UpdateMin(ref bestGlovePosition, ref bestGap, Mathf.Abs(vector3.y - position.y), vector3.y);
            }

            bestGlovePosition = float.MaxValue;

            // 글러브 높이에 공이 오는 캐치 시간으로 보정
            foreach (float step in new[] { 0f, -0.01f, +0.01f, -0.02f})
            {
                float t1 = catchTime + step;
                float t2 = catchTime + step + 0.01f;
                float m1 = ballPath.GetPositionAtTime(t1).y;
                float m2 = ballPath.GetPositionAtTime(t2).y;
                float candidateTime = Mathf.Lerp(t1, t2, Mathf.InverseLerp(m1, m2, bestGap));
                float t = ballPath.GetPositionAtTime(candidateTime).y;
                // A candidate is only kept when its landed state matches the catch type, airborne
                // for an air out and landed otherwise; if none qualifies, catchTime comes back
                // unchanged.
                if (isAO != ballPath.IsLandedAtTime(candidateTime))
                {
                    MathUtils.UpdateMin(ref bestGlovePosition, ref realCatchTime, Mathf.Abs(bestGap - t), candidateTime);
                }
            }

            return realCatchTime;
        }

        private static float GetRunExpectancy(int outCount, bool b1, bool b2, bool b3)
        {
            // The three base flags become a 3-bit index, 1 for 1st, 2 for 2nd and 4 for 3rd;
            // runners on 2nd and 3rd give index 6.
            int b = (b1 ? 1 : 0) + (b2 ? 2 : 0) + (b3 ? 4 : 0);
            float[] re0 = new[] { 0.481f, 0.859f, 1.100f, 1.437f, 1.350f, 1.784f, 1.964f, 2.292f };
            float[] re1 = new[] { 0.254f, 0.509f, 0.664f, 0.884f, 0.950f, 1.130f, 1.376f, 1.541f };
            float[] re2 = new[] { 0.098f, 0.224f, 0.319f, 0.429f, 0.353f, 0.478f, 0.580f, 0.752f };
            // One table per out count from 0 to 2; any other out count returns 0.
            switch (outCount)
            {
                case 0: return re0[b];
                case 1: return re1[b];
                case 2: return re2[b];
                default: return 0f;
            }
        }

        private void SimulateInsideThePark(IngameSimulationResult result)
        {
            BattedBallPath path = result.BallPath;
            List<CatchPrediction> predictions = result.CatchPredictions;

            CatchPrediction closestCpr = predictions[0];
            FielderSimulator fielder = closestCpr.Fielder;
            float catchTime = closestCpr.Time;
            bool runningCatch = closestCpr.RunningCatch;

            Vector3 catchPosition = Vector3.zero;
            float flightTime = path.FlightTime;
            bool isAO = !path.IsLandedAtTime(catchTime);

            // relayFielders is indexed by base 1 to 4 and records who receives a throw at each
            // base, so the base-cover pass at the end leaves those bases to them.
            FielderSimulator[] relayFielders = new FielderSimulator[5];
            // Balls leaving at 45 degrees or more are treated as pop flies for the fielding
            // animations.
            bool isLongFlyBall = path.Angle >= 45f;

            bool isNearAO = false;
            // A ball caught after landing counts as near an air out if it is fielded within
            // MaxNearAoTime of landing, or the fielder could reach the landing spot within that
            // time.
            if (!isAO)
            {
                // 낙하 직후에 처리되는 뜬공에 가까운 타구인지 판정
                isNearAO = catchTime - flightTime <= Configuration.MaxNearAoTime ||
                    fielder.CalcArrivalTime(path.GetPositionAtTime(flightTime), true) - flightTime <= Configuration.MaxNearAoTime;
            }
            FielderSimulator relayFielder = null;

            result.BattedBallFielder = fielder.Role;
            result.IsAirOut = isAO;
            result.BaseFieldings = new List<FielderSimulator.BaseFielding>();

            // The catch time is moved to the moment the ball reaches glove height, and the
            // result's position and time use the adjusted value.
            catchTime = AdjustCatchTime(path, isAO, runningCatch, catchTime);
            catchPosition = path.GetPositionAtTime(catchTime);
            result.Position = catchPosition;
            result.TimeCatch = catchTime;

            if (path.IsFair && result.IsAirOut)
            {
                // Infield fly needs a fair air out caught by an infielder with fewer than two
                // outs, runners on 1st and 2nd, and a catch time and hit angle at or above the
                // configured minimums.
                if (!fielder.IsOutfielder && parameters.outCount < 2 && parameters.runner1B && parameters.runner2B && catchTime >= Configuration.InfieldFlyMinTime && parameters.hitAngle >= Configuration.InfieldFlyMinAngle)
                {
                    result.IsInfieldFly = true;
                }
            }

            // The ball follows its path until the catch, then the fielder is sent to catch it
            // there.
            CurrentBall.Mover.AddPath(path, catchTime);
            fielder.FielderPlayer.IsFieldingPopfly = isLongFlyBall;
            fielder.CatchBattedBall(catchPosition, runningCatch, catchTime, isAO);

            // The cutoff man is the second baseman for balls hit toward positive direction or
            // fielded by him, the shortstop otherwise; infield plays have no cutoff.
            if (path.Direction > 0f || fielder.Role == PlayerRole.B2)
            {
                relayFielder = GetFielder(PlayerRole.B2);
            }
            else
            {
                relayFielder = GetFielder(PlayerRole.SS);
            }

            if (!fielder.IsOutfielder)
            {
                relayFielder = null;
            }

            List<CatchPrediction> backupFieldings = new List<CatchPrediction>();

            if (fielder.IsOutfielder)
            {
                // For an outfield ball, idle infielders within NearCatchTimeGap and idle
                // outfielders within BackupFieldingTimeGap back up; if no infielder qualifies, the
                // first idle infielder in prediction order is added.
                backupFieldings.AddRange(predictions.FindAll(pr => pr.Fielder.IsIdle && !pr.Fielder.IsOutfielder && pr.NearestTimeGap <= Configuration.NearCatchTimeGap));
                backupFieldings.AddRange(predictions.FindAll(pr => pr.Fielder.IsIdle && pr.Fielder.IsOutfielder && pr.NearestTimeGap <= Configuration.BackupFieldingTimeGap));
                if (backupFieldings.Find(pr => !pr.Fielder.IsOutfielder) == null)
                {
                    backupFieldings.Add(predictions.Find(pr => pr.Fielder.IsIdle && !pr.Fielder.IsOutfielder));
                }
            }
            else
            {
                CatchPrediction hitFielding = null;
                CatchPrediction pitcherPrediction = predictions.Find(pr => pr.Fielder.Role == PlayerRole.P);
                CatchPrediction firstBasePrediction = predictions.Find(pr => pr.Fielder.Role == PlayerRole.B1);
                CatchPrediction secondBasePrediction = predictions.Find(pr => pr.Fielder.Role == PlayerRole.B2);
                CatchPrediction thirdBasePrediction = predictions.Find(pr => pr.Fielder.Role == PlayerRole.B3);
                CatchPrediction shortStopPrediction = predictions.Find(pr => pr.Fielder.Role == PlayerRole.SS);

                // For an infield ball one backup is picked by role, usually the pitcher when he is
                // faster than the other candidate.
                switch (fielder.Role)
                {
                    case PlayerRole.B1:
                        hitFielding = pitcherPrediction.MinMovingTime < secondBasePrediction.MinMovingTime ? pitcherPrediction : secondBasePrediction;
                        break;
                    case PlayerRole.B2:
                        if (pitcherPrediction.MinMovingTime < shortStopPrediction.MinMovingTime)
                        {
                            hitFielding = pitcherPrediction;
                        }
                        else if (!parameters.runner1B)
                        {
                            hitFielding = shortStopPrediction;
                        }
                        break;
                    case PlayerRole.B3:
                        if (pitcherPrediction.MinMovingTime < shortStopPrediction.MinMovingTime)
                        {
                            hitFielding = pitcherPrediction;
                        }
                        else if (!parameters.runner2B)
                        {
                            hitFielding = shortStopPrediction;
                        }
                        break;
                    case PlayerRole.SS:
                        if (thirdBasePrediction == null)
                        {
                            hitFielding = secondBasePrediction;
                        }
                        else
                        {
                            // For the shortstop, the quicker of the second and third baseman is
                            // taken, then replaced by the pitcher if he is faster.
                            hitFielding = secondBasePrediction.MinMovingTime < thirdBasePrediction.MinMovingTime ? secondBasePrediction : thirdBasePrediction;
                        }
                        if (pitcherPrediction.MinMovingTime < hitFielding.MinMovingTime)
                        {
                            hitFielding = pitcherPrediction;
                        }
                        else if (parameters.runner1B)
                        {
                            // Otherwise, with a runner on 1st, the second baseman is used unless
                            // he was already the quicker one, in which case there is no backup;
                            // with a runner on 2nd the same rule uses the third baseman.
                            hitFielding = hitFielding == secondBasePrediction ? null : secondBasePrediction;
                        }
                        else if (parameters.runner2B)
                        {
                            hitFielding = hitFielding == thirdBasePrediction ? null : thirdBasePrediction;
                        }
                        break;
                    case PlayerRole.P:
                    case PlayerRole.C:
                        if (parameters.bunt)
                        {
                            // On a bunt fielded by pitcher or catcher, the third baseman backs up
                            // when the ball is at X ≥ 0 and the first baseman otherwise.
                            hitFielding = (catchPosition.x >= 0.0f ? thirdBasePrediction : firstBasePrediction);
                        }
                        break;
                }
                if (hitFielding != null)
                {
                    backupFieldings.Add(hitFielding);
                }
            }
            // At least one idle outfielder is always added to the backup list.
            if (backupFieldings.Find(pr => pr.Fielder.IsOutfielder) == null)
            {
                backupFieldings.Add(predictions.Find(pr => pr.Fielder.IsIdle && pr.Fielder.IsOutfielder));
            }
            int backupRole = 0;
            foreach (CatchPrediction backupFielding in backupFieldings)
            {
                if (!backupFielding.Fielder.IsIdle)
                {
                    continue;
                }
                // Only the first catchable idle backup shadows the ball, aiming at catchTime plus
                // BackupCatchTimeGap (no gap for pop flies), never past the fence time; if that
                // point is within 2 units of the catch, he goes to the catch spot.
                if (backupFielding.Catchable && backupRole == 0)
                {
                    float backupTime = catchTime + (isLongFlyBall ? 0f : Configuration.BackupCatchTimeGap);
                    float? overFenceTime = path.OverFenceTime;
                    if (overFenceTime.HasValue)
                    {
                        backupTime = Mathf.Min(backupTime, overFenceTime.Value);
                    }
                    Vector3 backupPosition = path.GetPositionAtTime(backupTime);
                    backupFielding.Fielder.FielderPlayer.IsFieldingPopfly = isLongFlyBall;
                    if (Vector3.Distance(backupPosition, catchPosition) < 2f)
                    {
                        backupFielding.Fielder.BackupBattedBall(catchPosition, catchTime, catchTime);
                    }
                    else
                    {
                        backupFielding.Fielder.BackupBattedBall(backupPosition, backupTime, catchTime);
                    }
                    ++backupRole;
                    continue;
                }
                // Infielders backing up an outfield ball go for the ball at their closest moment
                // when it is on the ground (except the pitcher) or when they come within
                // InfielderTryCatchDistance.
                if (fielder.IsOutfielder && !backupFielding.Fielder.IsOutfielder)
                {
                    // 내야수가 충분히 근접했을 때 수비 트라이
                    if ((!isAO && backupFielding.Fielder.Role != PlayerRole.P) ||
                        backupFielding.NearestDistance < Configuration.InfielderTryCatchDistance)
                    {
                        float nearestTime = backupFielding.NearestDistanceTime;
                        backupFielding.Fielder.TryCatchBattedBall(
                            path.GetPositionAtTime(nearestTime), nearestTime,
                            isAO && nearestTime <= catchTime || !result.BallPath.IsLandedAtTime(nearestTime));
                    }
                    continue;
                }
                // Every remaining idle backup heads to the catch spot at the catch time.
                backupFielding.Fielder.BackupBattedBall(catchPosition, catchTime);
            }

            // outs is a local count that rises with each out made during this simulation.
            int outs = parameters.outCount;

            // The list runs lead runner first and batter last, and both advancement and the throw
            // loop depend on that order.
            List<RunnerSimulator> runners = InitializeRunners();

            int walkOffScore = parameters.walkOffScore;
            int maxBaseCount1 = 4;
            float walkOffScoreTime = float.MaxValue;

            // The winning run is runner walkOffScore - 1 in lead-first order; the batter may
            // advance at most 4 minus that runner's base, so a winning run from 3rd holds the
            // batter to 1st.
            if (walkOffScore > 0 && walkOffScore <= runners.Count)
            {
                // 끝내기 주자 기준으로 타자 주자의 최대 진루 베이스 제한
                maxBaseCount1 = 4 - runners[walkOffScore - 1].BaseNumber;
            }
            else
            {
                // 끝내기 없음
                walkOffScore = 5;
            }

            // A foul ball that lands sends each runner one base forward.
            if (!isAO && !path.IsFair)
            {
                // 파울 타구
                foreach (RunnerSimulator simulator in runners)
                {
                    simulator.CurrentBaseRunning.RunTo(simulator.BaseNumber + 1);
                }
            }
            else
            {
                if (isAO)
                {
                    // On an air out the batter is out at the catch and dropped from the list, and
                    // if the inning continues, the other runners must retouch and lose force.
                    RunnerSimulator batter = GetRunner(PlayerRole.BT);
                    RunnerSimulator.BaseRunning batterState = batter.CurrentBaseRunning;
                    batterState.IsFoulFly = !path.IsFair;
                    // For an infield fly the batter's air-out time is InfieldFlyMinTime, not the
                    // catch time.
                    batterState.AoTime = result.IsInfieldFly ? Configuration.InfieldFlyMinTime : catchTime;
                    batterState.RunTo(1);
                    batterState.OutTime = catchTime;
                    runners.Remove(batter);
                    ++outs;
                    if (outs < 3)
                    {
                        foreach (RunnerSimulator simulator in runners)
                        {
                            RunnerSimulator.BaseRunning predState = simulator.CurrentBaseRunning;
                            predState.AoTime = catchTime;
                            predState.IsFoulFly = !path.IsFair;
                            predState.Retouch(runningCatch, parameters.outCount);
                            predState.IsForce = false;
                        }
                    }
                }

                // maxBaseCount keeps each runner behind the one ahead: after a runner stops at
                // base n, the next runner may go no further than n - 1.
                if (!result.IsInfieldFly)
                {
                    int maxBaseCount = 4;

                    foreach (RunnerSimulator runner in runners)
                    {
                        int baseNumber = runner.BaseNumber;
                        int advanceBaseNumber = 0;

                        if (result.BallPath.IsFair || !runner.CurrentBaseRunning.IsRetouch)
                        {
                            if (isNearAO)
                            {
                                runner.CurrentBaseRunning.SetNearAo(flightTime, parameters.outCount);
                            }
                            // A runner keeps taking bases while he would arrive before the play
                            // there could finish plus the extra-base attempt time, outfield or
                            // infield, and stops at the first base where he would not.
                            for (int candidateBase = baseNumber + 1; candidateBase <= maxBaseCount; ++candidateBase)
                            {
                                FielderSimulator.BaseFielding result1 = SimulateBaseFielding(runner, fielder, relayFielder, candidateBase, catchPosition, isAO, runners);
                                float attemptTime = fielder.IsOutfielder ? Configuration.MaxOfExtraBaseAttemptTime : Configuration.MaxIfExtraBaseAttemptTime;
                                if (result1.baseRunningTime < (result1.time + attemptTime))
                                {
                                    advanceBaseNumber = candidateBase;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        // A runner with no advance and no target yet moves one base if forced or
                        // with two outs, and otherwise stays on his base.
                        if (advanceBaseNumber == 0 && runner.CurrentBaseRunning.TargetBaseNumber == 0)
                        {
                            advanceBaseNumber = baseNumber + (!runner.CurrentBaseRunning.IsForce && (outs != 2) ? 0 : 1);
                        }
                        if (advanceBaseNumber > 0)
                        {
                            // Once the winning run is already on its way home, the batter is held
                            // to maxBaseCount1 and every other runner to 3rd.
                            if (walkOffScore == 0)
                            {
                                if (baseNumber == 0)
                                {
                                    // 타자 주자
                                    advanceBaseNumber = Mathf.Min(advanceBaseNumber, maxBaseCount1);
                                }
                                else
                                {
                                    advanceBaseNumber = Mathf.Min(advanceBaseNumber, 3);
                                }
                            }
                            if (advanceBaseNumber < 4)
                            {
                                maxBaseCount = advanceBaseNumber - 1;
                            }
                            else
                            {
                                // 득점 주자
                                --walkOffScore;
                            }
                            runner.CurrentBaseRunning.RunTo(advanceBaseNumber);
                            if (walkOffScore == 0 && runner.CurrentBaseRunning.TargetBaseNumber == 4)
                            {
                                walkOffScoreTime = runner.CurrentBaseRunning.TargetBaseTime;
                            }
                        }
                        else
                        {
                            maxBaseCount = runner.BaseNumber - 1;
                        }
                    }
                }
            }
            

            FielderSimulator batterFielder = fielder;

            // If the winning run scores before the ball is even caught, no base plays are made and
            // the hit is whatever base the batter was sent to.
            if (walkOffScoreTime < catchTime)
            {
                result.HitBase = GetRunner(PlayerRole.BT).CurrentBaseRunning.TargetBaseNumber;
            }
            else
            {
                float baseFieldingTime = 0.0f;
                bool firstBaseBlock = false;
                if (!fielder.IsOutfielder && !isAO)
                {
                    // For an infield grounder, firstBaseBlock is true when a play at 1st would not
                    // beat the batter, and it later makes this an infield single.
                    var b = SimulateBaseFielding(GetRunner(PlayerRole.BT), fielder, relayFielder, 1, catchPosition, isAO, null);
                    firstBaseBlock = (b.time >= b.baseRunningTime);
                }
                Vector3 lastPosition = catchPosition;

                // Each pass makes at most one throw from lastPosition by the current holder
                // batterFielder, until three outs or an infield fly.
                while (!result.IsInfieldFly && outs < 3)
                {
                    FielderSimulator fielder1 = null;
                    Vector3 target = Vector3.zero;
                    bool tag = false;
                    List<FielderSimulator.BaseFielding> baseFielding = new List<FielderSimulator.BaseFielding>();
                    FielderSimulator.BaseFielding decidedBaseFielding = null;
                    foreach (RunnerSimulator runner in runners)
                    {
                        FielderSimulator.BaseFielding fielding = SimulateBaseFielding(runner, batterFielder, relayFielder, runner.CurrentBaseRunning.TargetBaseNumber, lastPosition, isAO, runners);
                        // A right fielder does not throw to 1st on the batter unless it would beat
                        // him.
                        if (!isAO && batterFielder.Role == PlayerRole.RF && fielding.baseNumber == 1 && runner.BaseNumber == 0 && fielding.time > fielding.baseRunningTime)
                        {
                            continue;
                        }

                        // A play is only considered if it finishes within
                        // MaxBaseFieldingAttemptTime of the runner's arrival, plus TagTime for
                        // tags.
                        if (fielding.time < fielding.baseRunningTime + Configuration.MaxBaseFieldingAttemptTime + (fielding.tag ? Configuration.TagTime : 0.0f))
                        {
                            baseFielding.Add(fielding);
                        }
                    }
                    if (baseFielding.Count == 0)
                    {
                        // With no base play possible, only the original outfielder still holding
                        // the ball throws, and he throws toward a relay base instead of a play.
                        if (batterFielder != fielder || !fielder.IsOutfielder)
                        {
                            break;
                        }
                        int relayBaseNumber = 0;
                        if (walkOffScore == 0)
                        {
                            // 끝내기를 보내야 하는 경우에는 무조건 홈으로
                            relayBaseNumber = 4;
                        }
                        else if (isAO)
                        {
                            // 가장 멀리 나가있는 주자의 다음 베이스로 중계
                            foreach (RunnerSimulator simulator in runners)
                            {
                                relayBaseNumber = Mathf.Max(simulator.BaseNumber + 1, relayBaseNumber);
                            }
                        }
                        else
                        {
                            // 주자들의 목표 베이스 다음 베이스까지 중계 진행
                            relayBaseNumber = Mathf.Min(GetRunner(PlayerRole.BT).CurrentBaseRunning.TargetBaseNumber + 1, 4);
                            foreach (RunnerSimulator simulator in runners)
                            {
                                if (simulator.CurrentBaseRunning.TargetBaseNumber < 4)
                                {
                                    relayBaseNumber = Mathf.Max(simulator.CurrentBaseRunning.TargetBaseNumber + 1, relayBaseNumber);
                                }
                            }
                        }
                        if (relayBaseNumber > 1)
                        {
                            Vector3 relayPosition = GetBasePosition(relayBaseNumber);
                            float distance = MathUtils.DistanceXZ(batterFielder.FinalPosition, relayPosition);
                            // Throws home, and long throws to 3rd from anyone but the left
                            // fielder, go to the cutoff man, placed on the line to the base at the
                            // cutoff's own distance from it; other throws go to the fielder who
                            // reaches the base first.
                            if (((distance >= Configuration.MaxNoRelayDistance && relayBaseNumber == 3 && batterFielder.Role != PlayerRole.LF) ||
                                 (relayBaseNumber == 4)) && relayFielder != null)
                            {
                                float distance1 = MathUtils.DistanceXZ(relayFielder.FinalPosition, relayPosition);
                                Vector3 dir = MathUtils.XZ(GetBasePosition(relayBaseNumber) - batterFielder.FinalPosition).normalized;
                                target = batterFielder.FinalPosition + dir * (distance - distance1);
                                fielder1 = relayFielder;
                            }
                            else
                            {
                                fielder1 = GetClosestFielder(relayBaseNumber);
                                target = GetBasePosition(relayBaseNumber);
                                relayFielders[relayBaseNumber] = fielder1;
                            }
                        }
                        // A receiver within 5 units of the ball gets no throw, which ends the
                        // loop.
                        if (fielder1 != null && MathUtils.DistanceXZ(fielder1.FinalPosition, lastPosition) < 5f)
                        {
                            // 중계할 선수의 위치가 베이스터치할 선수의 위치와 5미터 이내일 경우 중계하지 않음
                            fielder1 = null;
                        }
                        if (fielder1 == null)
                        {
                            break;
                        }
                        result.IsRelayEnd = true;
                    }
                    else
                    {
                        // With several possible plays, the one that leaves the lowest run
                        // expectancy is chosen; bases marks bases being played at and outs1 counts
                        // plays at home.
                        if (baseFielding.Count > 1)
                        {
                            // 득점 기대값이 가장 낮아지는 베이스 수비를 선택
                            float outs1 = 0.0f;
                            bool[] bases = { false, false, false, false };
                            foreach (FielderSimulator.BaseFielding candidate in baseFielding)
                            {
                                if (candidate.baseNumber < 4)
                                {
                                    bases[candidate.baseNumber] = true;
                                }
                                else
                                {
                                    ++outs1;
                                }
                            }

                            // Plays within FieldersChoiceTime of the runner's arrival count as
                            // viable outs; with at least two of them and fewer than two outs, each
                            // is paired with each other one as a possible double play.
                            List<FielderSimulator.BaseFielding> advance1 = baseFielding.FindAll(bf => bf.time - bf.baseRunningTime <= Configuration.FieldersChoiceTime);
                            if (advance1.Count > 1 && outs < 2)
                            {
                                List<FielderSimulator.BaseFielding> best = new List<FielderSimulator.BaseFielding>();
                                float bestRE = float.MaxValue;
                                foreach (FielderSimulator.BaseFielding candidate in advance1)
                                {
                                    float candidateRE = float.MaxValue;
                                    foreach (FielderSimulator.BaseFielding candidate1 in advance1)
                                    {
                                        if (candidate.baseNumber == candidate1.baseNumber)
                                        {
                                            continue;
                                        }
                                        float distance1 = MathUtils.DistanceXZ(GetBasePosition(candidate.baseNumber), GetBasePosition(candidate1.baseNumber));
                                        bool tag1 = candidate1.tag;
                                        // The second play finishes after the first play's time, a
                                        // throw between the two bases and NormalCatchDelay, plus
                                        // TagTime when tagging.
                                        float time1 = candidate.time + GetThrowingTime(distance1) + Configuration.NormalCatchDelay;

                                        if (!tag1)
                                        {
                                            // A second play that is not a tag becomes one when its
                                            // runner is forced and the first base played is
                                            // earlier on the path, since the first out removes the
                                            // force.
                                            tag1 = GetRunner(candidate1.runnerBaseNumber).CurrentBaseRunning.IsForce && candidate.baseNumber < candidate1.baseNumber;
                                        }

                                        if (tag1)
                                        {
                                            time1 += Configuration.TagTime;
                                        }

                                        float re0 = outs1;
                                        bool[] bases1 = (bool[])bases.Clone();
                                        if (candidate.baseNumber < 4)
                                        {
                                            bases1[candidate.baseNumber] = false;
                                        }
                                        else
                                        {
                                            --re0;
                                        }

                                        // If the second out is possible with no outs, the
                                        // expectancy is read at two outs with both runners
                                        // removed; with one out it would end the inning, so only
                                        // the runs from home plays count.
                                        if (time1 - candidate1.baseRunningTime <= Configuration.FieldersChoiceTime)
                                        {
                                            if (outs == 0)
                                            {
                                                if (candidate1.baseNumber < 4)
                                                {
                                                    bases1[candidate1.baseNumber] = false;
                                                }
                                                else
                                                {
                                                    --re0;
                                                }
                                                re0 += GetRunExpectancy(outs + 2, bases1[1], bases1[2], bases1[3]);
                                            }
                                            else
                                            {
                                                re0 = 0.0f;
                                            }
                                        }
                                        else
                                        {
                                            // If the second play would not work, the expectancy is
                                            // read at one more out.
                                            re0 += GetRunExpectancy(outs + 1, bases1[1], bases1[2], bases1[3]);
                                        }
                                        candidateRE = Mathf.Min(re0, candidateRE);
                                    }
                                    if (candidateRE < bestRE)
                                    {
                                        bestRE = candidateRE;
                                        best.Clear();
                                        best.Add(candidate);
                                    }
                                    else if (candidateRE == bestRE)
                                    {
                                        best.Add(candidate);
                                    }
                                }
                                // Ties on expectancy are broken with CompareBaseFielding.
                                if (best.Count > 1)
                                {
                                    best.Sort(CompareBaseFielding);
                                    advance1.Clear();
                                    advance1.Add(best[0]);
                                }
                                else
                                {
                                    advance1 = best;
                                }
                            }
                            if (advance1.Count > 0)
                            {
                                baseFielding = advance1;
                            }
                        }

                        if (baseFielding.Count > 1)
                        {
                            // If this out would be the third, the play is chosen by
                            // CompareBaseFielding; otherwise the earliest play wins.
                            if (outs + 1 == 3)
                            {
                                // 세 번째 아웃이면 수비 연출 우선 순위로 정렬
                                baseFielding.Sort(CompareBaseFielding);
                            }
                            else
                            {
                                baseFielding.Sort((x, y) => x.time.CompareTo(y.time));
                            }
                        }
                        decidedBaseFielding = baseFielding[0];
                        if (walkOffScore == 0 && decidedBaseFielding.baseNumber != 4)
                        {
                            // While the winning run is heading home, a play elsewhere is allowed
                            // only if it ends the threat: a forced out clearly before the run
                            // scores with fewer than two outs, or any viable out with two outs;
                            // otherwise the play goes home.
                            bool isEmptyScoreTime = false;
                            switch (outs)
                            {
                                case 0:
                                case 1:
                                    isEmptyScoreTime = (GetRunner(decidedBaseFielding.runnerBaseNumber).CurrentBaseRunning.IsForce && decidedBaseFielding.time < walkOffScoreTime - 1f);
                                    break;
                                case 2:
                                    isEmptyScoreTime = (decidedBaseFielding.time - decidedBaseFielding.baseRunningTime <= Configuration.FieldersChoiceTime);
                                    break;
                            }
                            if (!isEmptyScoreTime)
                            {
                                // 끝내기 홈(baseNumber=4)으로 아직 뛰는 주자가 있는데,
                                // FC가 잡아지지 않았으므로 다른 베이스로 수비를 주면 않됨
                                RunnerSimulator winnerRunner = runners.Find(r => r.CurrentBaseRunning.TargetBaseNumber == 4);
                                if (winnerRunner != null)
                                {
                                    decidedBaseFielding = SimulateBaseFielding(winnerRunner, batterFielder, relayFielder, 4, lastPosition, isAO, runners);
                                }
                            }
                        }
                        RunnerSimulator runnerSimulator = GetRunner(decidedBaseFielding.runnerBaseNumber);
                        FielderSimulator fielder2 = GetFielder(decidedBaseFielding.fielder);
                        target = GetBasePosition(decidedBaseFielding.baseNumber);
                        tag = decidedBaseFielding.tag;
                        // A fielder who touches the base himself becomes the new holder; otherwise
                        // he is the receiver, and a relay throw to the cutoff on the line to the
                        // base is made first.
                        if (decidedBaseFielding.baseTouch)
                        {
                            fielder2.BaseTouch(target, decidedBaseFielding);
                            batterFielder = fielder2;
                        }
                        else
                        {
                            fielder1 = fielder2;
                            if (decidedBaseFielding.relay)
                            {
                                float distance = MathUtils.DistanceXZ(relayFielder.FinalPosition, target);
                                Vector3 dir = MathUtils.XZ(target - batterFielder.FinalPosition).normalized;
                                Vector3 target1 = target - dir * distance;
                                Throw(false, lastPosition, target1, batterFielder, relayFielder, null);
                                batterFielder = relayFielder;
                                lastPosition = target1;
                                baseFieldingTime = relayFielder.IdleTime;
                            }

                            relayFielders[decidedBaseFielding.baseNumber] = fielder1;
                        }
                        // An out is recorded only when the play beats the runner; an out at home
                        // cancels the run counted toward the walk-off.
                        if (decidedBaseFielding.time < decidedBaseFielding.baseRunningTime)
                        {
                            ++outs;
                            runnerSimulator.CurrentBaseRunning.OutTime = decidedBaseFielding.time;
                            if (decidedBaseFielding.baseNumber == 4)
                            {
                                ++walkOffScore;
                            }
                        }
                        runnerSimulator.CurrentBaseRunning.BaseFieldingTime = decidedBaseFielding.time;
                        // The played runner is removed from the list whether he is out or safe, so
                        // each runner is played at most once.
                        runners.Remove(runnerSimulator);
                        result.BaseFieldings.Add(decidedBaseFielding);

                        // When a forced runner is out, runners further ahead lose their force.
                        if (decidedBaseFielding.time < decidedBaseFielding.baseRunningTime && runnerSimulator.CurrentBaseRunning.IsForce)
                        {
                            foreach (RunnerSimulator runner1 in runners)
                            {
                                if (runner1.BaseNumber > runnerSimulator.BaseNumber)
                                {
                                    runner1.CurrentBaseRunning.IsForce = false;
                                }
                            }
                        }
                    }

                    // The throw to the chosen receiver is made and he becomes the holder;
                    // relayFielder is cleared after the first pass, so only the first throw can
                    // use the cutoff man.
                    if (fielder1 != null)
                    {
                        Throw(tag, lastPosition, target, batterFielder, fielder1, decidedBaseFielding);
                        if (decidedBaseFielding == null)
                        {
                            baseFieldingTime = fielder1.IdleTime;
                        }
                        batterFielder = fielder1;
                    }
                    lastPosition = target;
                    relayFielder = null;
                }

                if (isAO)
                {
                    // An air out is never a hit; an outfield hit is the batter's target base,
                    // minus one if he was put out there.
                    result.HitBase = 0;
                }
                else
                {
                    if (fielder.IsOutfielder)
                    {
                        RunnerSimulator batter = GetRunner(PlayerRole.BT);
                        result.HitBase = batter.CurrentBaseRunning.TargetBaseNumber - (batter.CurrentBaseRunning.IsOut ? 1 : 0);
                    }
                    else
                    {
                        // An infield grounder is a single only when the play at 1st was late and
                        // no out was made.
                        result.HitBase = firstBaseBlock && outs == parameters.outCount ? 1 : 0;
                    }
                }

                if (walkOffScore > 0 && outs < 3 && result.BaseFieldings.Count > 0)
                {
                    // After a single or double with no walk-off, the batter may try for one more
                    // base if no play was made on him, he was not just played on, and the defense
                    // stopped well before he arrived.
                    if (result.HitBase == 1 || result.HitBase == 2)
                    {
                        RunnerSimulator batter = GetRunner(PlayerRole.BT);
                        FielderSimulator.BaseFielding last = result.BaseFieldings[result.BaseFieldings.Count - 1];
                        if (last.baseNumber != result.HitBase
                            && last.baseNumber != result.HitBase + 1
                            && float.IsNaN(batter.CurrentBaseRunning.BaseFieldingTime)
                            && batter.CurrentBaseRunning.TargetBaseTime > Mathf.Max(last.beginTime, baseFieldingTime) + Configuration.HitExtraBaseAttemptWaitTime)
                        {
                            bool notExistOnBase = true;
                            int targetBaseNumber = result.HitBase + 1;
                            // The extra base is only tried when no runner is heading for it.
                            for (int baseNumber = 0; baseNumber < 4; ++baseNumber)
                            {
                                RunnerSimulator simulator = GetRunner(baseNumber);
                                if (simulator != null && simulator.CurrentBaseRunning.TargetBaseNumber == targetBaseNumber)
                                {
                                    notExistOnBase = false;
                                    break;
                                }
                            }
                            if (notExistOnBase)
                            {
                                // The batter goes only if he would beat the play by less than
                                // MaxOfExtraBaseAttemptTime, and a throw is made only if the play
                                // is still close.
                                FielderSimulator.BaseFielding extraRunning = SimulateBaseFielding(batter, batterFielder, null, targetBaseNumber, lastPosition, false, null);
                                if(extraRunning.baseRunningTime - extraRunning.time < Configuration.MaxOfExtraBaseAttemptTime)
                                {
                                    batter.CurrentBaseRunning.RunTo(targetBaseNumber);

                                    if (extraRunning.time < (extraRunning.baseRunningTime + Configuration.MaxBaseFieldingAttemptTime + (extraRunning.tag ? Configuration.TagTime : 0.0f)))
                                    {
                                        FielderSimulator batter1 = GetFielder(extraRunning.fielder);
                                        relayFielders[extraRunning.baseNumber] = batter1;
                                        if (extraRunning.time < extraRunning.baseRunningTime)
                                        {
                                            ++outs;
                                            batter.CurrentBaseRunning.OutTime = extraRunning.time;
                                        }
                                        batter.CurrentBaseRunning.BaseFieldingTime = extraRunning.time;
                                        result.BaseFieldings.Add(extraRunning);
                                        Throw(extraRunning.tag, lastPosition, GetBasePosition(extraRunning.baseNumber), batterFielder, batter1, extraRunning);
                                        batterFielder = batter1;
                                    }
                                }
                            }
                        }
                    }
                }

                if (batterFielder != null)
                {
                    // The final holder catches the ball 0.5 s after his idle time and again at 2 s
                    // with the false flag.
                    BallMover mover = Valvador.SingletonMonoBehaviour<IngameSimulator>.Instance.CurrentBall.Mover;
                    mover.CatchBy(batterFielder.FielderPlayer, batterFielder.IdleTime + 0.5f);
                    mover.CatchBy(batterFielder.FielderPlayer, batterFielder.IdleTime + 2f, false);
                }
            }

            // On an air out the fielder who made the catch is excluded from base covering, and
            // covering starts at 2nd.
            List<CatchPrediction> baseCoveringTargets = new List<CatchPrediction>();
            if (isAO)
            {
                baseCoveringTargets.Add(predictions[0]);
            }

            for (int baseNumber = isAO ? 2 : 1; baseNumber <= 4; ++baseNumber)
            {
                Vector3 baseLocation = GetBasePosition(baseNumber);
                FielderSimulator.BaseFielding baseFielding = result.BaseFieldings?.Find(bf => bf.baseNumber == baseNumber);
                FielderSimulator relayBatterFielder = null;
                if (baseFielding != null)
                {
                    relayBatterFielder = GetFielder(baseFielding.fielder);
                    if (baseNumber > 1)
                    {
                        // A fielder standing within 0.2 of a base he played at steps off it,
                        // toward (0, 0, 0.5) at home or one unit outward elsewhere.
                        if (MathUtils.DistanceXZ(relayBatterFielder.FinalPosition, baseLocation) < 0.2f)
                        {
                            if (baseNumber == 4)
                            {
                                relayBatterFielder.WalkTo(new Vector3(0, 0, 0.5f), 0.3f);
                            }
                            else
                            {
                                Vector3 dir0 = relayBatterFielder.FinalPosition;
                                if (MathUtils.DistanceXZ(dir0, baseLocation) < 0.3f)
                                {
                                    dir0 += dir0.normalized;
                                    relayBatterFielder.WalkTo(dir0, 0.5f);
                                }
                            }
                        }
                    }
                }
                // Bases that received a throw are skipped; otherwise a cover spot is set 1 unit
                // from the base toward the covering fielder, or 3 units when a fielder touched the
                // base himself and the next nearest covers.
                if (relayFielders[baseNumber] == null)
                {
                    FielderSimulator closestBaseCoverTarget = null;
                    FielderSimulator baseCoverBatter = null;

                    if (baseFielding != null && baseFielding.baseTouch)
                    {
                        baseCoverBatter = relayBatterFielder;
                    }

                    float delta = 1f;
                    if (baseCoverBatter == null)
                    {
                        // On an infield ball with 2nd empty, no one covers 3rd.
                        if (baseNumber == 3 && !fielder.IsOutfielder && !parameters.runner2B)
                        {
                            closestBaseCoverTarget = null;
                        }
                        else
                        {
                            closestBaseCoverTarget = GetClosestFielder(baseNumber, false, isAO ? baseCoveringTargets : null);
                        }
                    }
                    else
                    {
                        float minimumDistance = float.MaxValue;
                        foreach (FielderSimulator fielder1 in fielders)
                        {
                            if (fielder1 != baseCoverBatter)
                            {
                                MathUtils.UpdateMin(ref minimumDistance, ref closestBaseCoverTarget, fielder1.CalcArrivalTime(baseLocation, true), fielder1);
                            }
                        }
                        delta = 3f;
                    }

                    if (closestBaseCoverTarget != null)
                    {
                        Vector3 delta1 = closestBaseCoverTarget.FinalPosition - baseLocation;
                        baseLocation += delta1.normalized * delta;
                        closestBaseCoverTarget.BaseCover(baseLocation);
                    }
                }
            }

            if (batterFielder != null)
            {
                // If the inning goes on, the holder fakes a throw to the nearest occupied target
                // base more than 3 units away, unless he is a first baseman who did not field the
                // ball.
                if (outs < 3)
                {
                    float maxDistance = float.MaxValue;
                    Vector3 batterPos = batterFielder.FinalPosition;
                    Vector3 dest = Vector3.zero;

                    for (int baseNumber = 0; baseNumber < 4; ++baseNumber)
                    {
                        RunnerSimulator runner = GetRunner(baseNumber);
                        if (runner != null)
                        {
                            RunnerSimulator.BaseRunning baseRunning1 = runner.CurrentBaseRunning;
                            if (!baseRunning1.IsOut && baseRunning1.TargetBaseNumber < 4)
                            {
                                Vector3 target = GetBasePosition(baseRunning1.TargetBaseNumber);
                                float distance = MathUtils.DistanceXZ(target, batterPos);
                                if (distance < maxDistance && distance > 3f)
                                {
                                    maxDistance = distance;
                                    dest = target;
                                }
                            }
                        }
                    }

                    if (maxDistance < float.MaxValue && (batterFielder.Role != PlayerRole.B1 || batterFielder == fielder))
                    {
                        batterFielder.FakeThrow(dest);
                    }
                    else
                    {
                        // With no such base, the pitcher keeps the ball, and anyone else throws to
                        // the midpoint between 1st and 3rd bases.
                        if (batterFielder.Role == PlayerRole.P)
                        {
                            batterFielder.TakeBall();
                        }
                        else
                        {
                            Vector3 big = (GetBasePosition(1) + GetBasePosition(3)) / 2f;
                            batterFielder.FinalThrow(big);
                        }
                    }
                }
                else
                {
                    batterFielder.TakeBall();
                }
            }
        }
        /// <summary>
        /// 타격 파라미터를 타구 궤적으로 변환.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="velocity"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public BattedBallPath GetBattedBallPath(float direction, float velocity, float angle)
        {
            // Builds a trajectory from the hit marker without storing it, so parameters and the
            // current path are not changed.
            return ballSimulator.Hit(HitPosition, direction, velocity, angle);
        }
        #endregion
        /// <summary>
        /// 타구 이벤트
        /// </summary>
        private class IngameEventAction
        {
            /// <summary>
            /// 타구 시간
            /// </summary>
            public float time;
            /// <summary>
            /// 행동
            /// </summary>
            public IngameEvents evt;
            /// <summary>
            /// 끝
            /// </summary>
            public bool end = false;
            /// <summary>
            /// 베이스 번호
            /// </summary>
            public int baseNumber = 0;
            /// <summary>
            /// 스킵
            /// </summary>
            public bool skip = false;
            /// <summary>
            /// Used by the factory methods, which set the fields through initializers.
            /// </summary>
            public IngameEventAction() { }
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="time">타구 시간</param>
            /// <param name="evt">행동</param>
            /// <param name="end">끝</param>
            public IngameEventAction(float time, IngameEvents evt, bool end = false)
            {
                // time is seconds on the Hit playback clock, and end stops playback after this
                // event fires.
                this.time = time;
                this.evt = evt;
                this.end = end;
            }
            /// <summary>
            /// 주자 세이프 이벤트
            /// </summary>
            /// <param name="time">타구 시간</param>
            /// <param name="baseNumber">베이스 번호</param>
            /// <param name="noBaseFielding">수비가되지 않았음</param>
            /// <returns>타구 이벤트</returns>
            public static IngameEventAction Safe(float time, int baseNumber, bool noBaseFielding)
            {
                // skip suppresses both the event and the umpire call, and is used for runners no
                // play was made on.
                return new IngameEventAction() { time = time, evt = IngameEvents.Safe, baseNumber = baseNumber, skip = noBaseFielding };
            }
            /// <summary>
            /// 주자 아웃 이벤트
            /// </summary>
            /// <param name="time">타구 시간</param>
            /// <param name="baseNumber">베이스 번호</param>
            /// <returns>타구 이벤트</returns>
            public static IngameEventAction Out(float time, int baseNumber)
            {
                // The base number makes that base's umpire call the runner out during playback.
                return new IngameEventAction() { time = time, evt = IngameEvents.Out, baseNumber = baseNumber };
            }
            /// <summary>
            /// 점수 이벤트
            /// </summary>
            /// <param name="time">타구 시간</param>
            /// <param name="numScore">득점</param>
            /// <returns></returns>
            public static IngameEventAction Score(float time, int numScore)
            {
                // numScore from 1 to 4 picks Score1 to Score4; the Hit marking pass compares the
                // run count with walkOffScore.
                var events = new[] { IngameEvents.Score1, IngameEvents.Score2, IngameEvents.Score3, IngameEvents.Score4 };
                return new IngameEventAction() { time = time, evt = events[numScore - 1] };
            }
            /// <summary>
            /// 홈런 이벤트
            /// </summary>
            /// <param name="time">타구 시간</param>
            /// <param name="runnerCount">주자 수</param>
            /// <returns>타구 이벤트</returns>
            public static IngameEventAction Homerun(float time, int runnerCount)
            {
                var events = new[] { IngameEvents.SoloHomerun, IngameEvents.TwoRunHomerun, IngameEvents.ThreeRunHomerun, IngameEvents.GrandSlam };
                // runnerCount 0 to 3 picks solo through grand slam, and the event always ends
                // playback.
                return new IngameEventAction() { time = time, evt = events[runnerCount], end = true };
            }
        }
    }
}
