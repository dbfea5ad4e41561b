/*
 * Plans how a player moves during a simulated play and then replays that plan over time.
 * LinearMovement turns a distance or time budget plus acceleration limits into a three-phase speed
 * profile: speed up, hold, slow down. PlayerSimulator keeps a time-sorted list of scheduled
 * actions, and the last action's time marks when the player goes idle, while a PlayerMover
 * timeline holds the motion itself. Play starts a coroutine that fires each action once its time
 * is reached. RunnerSimulator builds that timeline for a base runner from a BaseRunning record:
 * when retouching it first returns to its own base, then advances, with optional slides and
 * overruns. AverageVector3 keeps a running mean of vectors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// Motion from rest: accelerate for AccelerationTime up to MaxSpeed, hold MaxSpeed for
    /// MaxSpeedTime, then, when Deceleration is negative, brake to zero over DecelerationTime. The
    /// static factories fill these values through Init.
    /// </summary>
    public class LinearMovement
    {
        public float Distance { get; private set; }
        public float MaxSpeed { get; private set; }

        public float Acceleration { get; private set; }
        public float Deceleration { get; private set; }

        public float AccelerationTime { get; private set; }
        public float MaxSpeedTime { get; private set; }
        public float DecelerationTime { get; private set; }

        public float TotalTime { get { return AccelerationTime + MaxSpeedTime + DecelerationTime; } }

        public LinearMovement()
        {
        }

        /// <summary>
        /// MaxSpeed is derived as acceleration times accTime rather than taken from the caller, so
        /// it is the speed actually reached. SetDeceleration computes the braking time and Distance
        /// from the fields set before it, so it has to run last.
        /// </summary>
        private void Init(float acceleration, float accTime, float maxSpeedTime, float deceleration)
        {
            Acceleration = acceleration;
            AccelerationTime = accTime;
            MaxSpeed = acceleration * accTime;
            MaxSpeedTime = maxSpeedTime;
            SetDeceleration(deceleration);
        }

        public void Log(string header)
        {
            Debug.LogFormat("{0} Distance={1:0.00}, TotalTime={2:0.00}, MaxSpeed={3:0.00}, Acceleration={4:0.00}, Deceleration={5:0.00}",
                header, Distance, TotalTime, MaxSpeed, Acceleration, Deceleration);
        }

        /// <summary>
        /// A negative deceleration is a braking rate; zero or positive means no braking phase.
        /// Example: MaxSpeed 8 and deceleration -4 give DecelerationTime 2 and a braking distance
        /// of 8*2 - 4*2*2/2 = 8. Distance is recomputed from all three phases, so calling this on
        /// an existing instance keeps Distance consistent.
        /// </summary>
        public void SetDeceleration(float deceleration)
        {
            Deceleration = deceleration;
            DecelerationTime = deceleration >= 0 ? 0 : MaxSpeed / -deceleration;
            Distance = MathUtils.CalcDisplacement(0, Acceleration, AccelerationTime)
                + MathUtils.CalcDisplacement(MaxSpeed, 0, MaxSpeedTime)
                + MathUtils.CalcDisplacement(MaxSpeed, Deceleration, DecelerationTime);
        }

        /// <summary>
        /// Fixed-duration movement with no braking: it speeds up until maxSpeed is reached or time
        /// runs out, then holds. Example: time 3, maxSpeed 8, acceleration 4 give 2 s of
        /// acceleration and 1 s at 8, covering 16. With time 1 the profile only reaches speed 4.
        /// </summary>
        public static LinearMovement Create(float time, float maxSpeed, float acceleration)
        {
            var m = new LinearMovement();
            var accTime = Mathf.Min(maxSpeed / acceleration, time);
            var maxSpeedTime = time - accTime;
            m.Init(acceleration, accTime, maxSpeedTime, 0);
            return m;
        }

        /// <summary>
        /// Fixed-duration movement that ends at rest. maxSpeed is first lowered to the peak of a
        /// pure speed-up/slow-down triangle lasting time, so accTime plus decTime does not exceed
        /// time. Example: time 4, acceleration 4, deceleration -4 cap the speed at 8 (2 s up, 2 s
        /// down). A maxSpeed of 6 gives 1.5 s up, 1 s hold and 1.5 s down.
        /// </summary>
        public static LinearMovement Create(float time, float maxSpeed, float acceleration, float deceleration)
        {
            var m = new LinearMovement();
            maxSpeed = Mathf.Min(MathUtils.CalcMaxSpeed(time, acceleration, deceleration), maxSpeed);
            var accTime = maxSpeed / acceleration;
            var decTime = maxSpeed / -deceleration;
            var maxSpeedTime = time - accTime - decTime;
            m.Init(acceleration, accTime, maxSpeedTime, deceleration);
            return m;
        }

        /// <summary>
        /// Covers a distance with no braking and ends at whatever speed it reached. Example:
        /// distance 20, maxSpeed 8, acceleration 4 take 2 s and 8 units to reach 8, then hold for
        /// 12/8 = 1.5 s. For distance 4 the speed-up alone would overshoot, so it accelerates for
        /// sqrt(2*4/4) = 1.41 s and ends at about 5.66.
        /// </summary>
        public static LinearMovement Calc(float distance, float maxSpeed, float acceleration)
        {
            var m = new LinearMovement();
            var accTime = maxSpeed / acceleration;
            var dist = MathUtils.CalcDisplacement(0, acceleration, accTime);
            if (dist < distance)
            {
                var maxSpeedTime = (distance - dist) / maxSpeed;
                m.Init(acceleration, accTime, maxSpeedTime, 0);
            }
            else
            {
                accTime = Mathf.Sqrt((2 * distance) / acceleration);
                m.Init(acceleration, accTime, 0, 0);
            }
            return m;
        }

        /// <summary>
        /// Covers a distance and stops. If speeding up to maxSpeed and braking back down fit inside
        /// the distance, the rest is cruised. Otherwise the peak is lowered to the triangle that
        /// exactly fits. Example: acceleration 4, deceleration -4 and distance 8 give a peak of
        /// sqrt(4*-4*8/(-8)*2) = 5.66, with 1.41 s and 4 units each way.
        /// </summary>
        public static LinearMovement Calc(float distance, float maxSpeed, float acceleration, float deceleration)
        {
            var m = new LinearMovement();
            var accTime = maxSpeed / acceleration;
            var decTime = maxSpeed / -deceleration;
            var accDist = MathUtils.CalcDisplacement(0, acceleration, accTime);
            var decDist = MathUtils.CalcDisplacement(maxSpeed, deceleration, decTime);

            if (accDist + decDist < distance)
            {
                var maxSpeedTime = (distance - accDist - decDist) / maxSpeed;
                m.Init(acceleration, accTime, maxSpeedTime, deceleration);
            }
            else
            {
                maxSpeed = Mathf.Sqrt(acceleration * deceleration * distance / (deceleration - acceleration) * 2);
                accTime = maxSpeed / acceleration;
                m.Init(acceleration, accTime, 0, deceleration);
            }

            return m;
        }

        /// <summary>
        /// Finds a no-braking profile that covers distance in exactly time. If accelerating for the
        /// whole time would overshoot, CalcSpeed gives the cruise speed. Example: time 2, distance
        /// 4, acceleration 4 would cover 8, so CalcSpeed gives 2.34: 0.59 s up covering 0.69, then
        /// 1.41 s at 2.34.
        /// </summary>
        public static LinearMovement CalcWithTime(float time, float distance, float acceleration)
        {
            float maxSpeed;
            var accDist = MathUtils.CalcDisplacement(0f, acceleration, time);
            if (accDist > distance)
            {
                maxSpeed = MathUtils.CalcSpeed(time, distance, acceleration);
            }
            else
            {
                // Pure acceleration falls short, so the acceleration itself is raised to
                // 2*distance/time². Example: time 2, distance 10, acceleration 2 cover only 4, so
                // acceleration becomes 5 and maxSpeed 10. Calc then takes its pure-acceleration
                // branch for exactly 2 s.
                acceleration = distance * 2 / time / time;
                maxSpeed = acceleration * time;
            }

            return Calc(distance, maxSpeed, acceleration);
        }

        /// <summary>
        /// Time-constrained movement that ends at rest. The first peak is the triangle that uses
        /// all of time. If that triangle covers more than distance, CalcSpeed with deceleration
        /// solves for a lower cruise speed. Otherwise the peak is raised to the triangle peak for
        /// distance under the original rates, and both rates are scaled by newPeak/oldPeak, so the
        /// speed-up and slow-down times stay those of the full-time triangle. minSpeed sets a floor
        /// on the speed passed to Calc.
        /// </summary>
        public static LinearMovement CalcWithTime(float time, float distance, float acceleration, float deceleration, float minSpeed = 0)
        {
            var maxSpeed = MathUtils.CalcMaxSpeed(time, acceleration, deceleration);
            var accTime = maxSpeed / acceleration;
            var accDist = MathUtils.CalcDisplacement(0, acceleration, accTime);
            var decTime = maxSpeed / -deceleration;
            var decDist = MathUtils.CalcDisplacement(maxSpeed, deceleration, decTime);
            if (accDist + decDist > distance)
            {
                maxSpeed = MathUtils.CalcSpeed(time, distance, acceleration, deceleration);
            }
            else
            {
                float ratio = 1f / maxSpeed;
                maxSpeed = Mathf.Sqrt(acceleration * deceleration * distance * 2 / (deceleration - acceleration));
                ratio *= maxSpeed;
                acceleration *= ratio;
                deceleration *= ratio;
            }
            maxSpeed = Mathf.Max(maxSpeed, minSpeed);

            return Calc(distance, maxSpeed, acceleration, deceleration);
        }
    }

    /// <summary>
    /// Base for the per-role simulators. Subclasses queue motion on the PlayerMover and schedule
    /// actions. The schedule's last time is the moment the player becomes idle, so FinalPosition
    /// and FinalForward read the mover at that time. Init clears both before a new plan is built,
    /// and Play then runs them.
    /// </summary>
    public abstract class PlayerSimulator : MonoBehaviour
    {
        public PlayerRole Role;

        public class ScheduledAction
        {
            public float time;
            public System.Action action;
        }

        private Player player;
        private PlayerMover mover;
        /// <summary>
        /// ScheduleActionAt keeps this sorted by time. ScheduleActionAfter appends at or after the
        /// current last time, which keeps the order only while timeAfter is not negative.
        /// </summary>
        private List<ScheduledAction> actions = new List<ScheduledAction>();

        public Player Player
        {
            // Resolved lazily from the in-game manager by Role and cached on first use.
            get { return player ?? (player = Valvador.SingletonMonoBehaviour<MgrIngame>.Instance.GetPlayer(Role)); }
        }

        protected PlayerMover Mover { get { return GetMover(); } }

        /// <summary>
        /// Reuses the PlayerMover already on the player, or adds one. The second check reads the
        /// player field directly; the Player getter called in the first check has already filled
        /// it.
        /// </summary>
        public PlayerMover GetMover()
        {
            if (mover == null) mover = Player.GetComponent<PlayerMover>();
            if (mover == null) mover = player.gameObject.AddComponent<PlayerMover>();
            return mover;
        }

        /// <summary>
        /// Zero when nothing is scheduled. Otherwise it is the time of the last action, which is
        /// the latest because the list is kept in time order.
        /// </summary>
        public float IdleTime
        {
            get
            {
                return actions.Count == 0 ? 0 : actions[actions.Count - 1].time;
            }
        }

        public Vector3 FinalPosition
        {
            get { return Mover.GetPositionAt(IdleTime); }
        }

        public Vector3 FinalForward
        {
            get { return Mover.GetForwardAt(IdleTime); }
        }

        /// <summary>
        /// Clears the schedule and resets the mover and the clock; call this before building a new
        /// plan. The bunt flag is unused here and only passed on to overrides.
        /// </summary>
        public virtual void Init(bool bunt)
        {
            actions.Clear();
            Mover.Init();
            ElapsedTime = 0;

        }

        /// <summary>
        /// Does nothing on an inactive object, where a coroutine cannot start. The coroutine is
        /// started by name so that Stop can end it by the same name.
        /// </summary>
        public void Play()
        {
            if (gameObject.activeSelf)
            {
                OnPlay();
                StartCoroutine("ActionLoop");
            }
        }

        protected virtual void OnPlay()
        {
            Mover.Play();
        }

        protected virtual void OnStop()
        {
            PlayerSpineTransform.Stop(Player);
        }

        /// <summary>
        /// The mover is touched only when the player has already been resolved, so stopping does
        /// not trigger the manager lookup or add a PlayerMover. The coroutine is stopped in either
        /// case.
        /// </summary>
        public virtual void Stop()
        {
            if(player != null)
            {
                Mover.Stop();
                OnStop();
            }
            StopCoroutine("ActionLoop");
        }

        /// <summary>
        /// Inserts and then re-sorts, so actions can be added out of order. A null action serves as
        /// a time marker that extends IdleTime.
        /// </summary>
        protected void ScheduleActionAt(float time, System.Action action)
        {
            actions.Add(new ScheduledAction { time = time, action = action });
            actions.Sort((x, y) => x.time.CompareTo(y.time));
        }

        protected void ScheduleActionAfter(float timeAfter, System.Action action)
        {
            actions.Add(new ScheduledAction { time = IdleTime + timeAfter, action = action });
        }

        /// <summary>
        /// A null marker is added only when time lies beyond the current end, so IdleTime does not
        /// move backwards. The same time is then passed to the mover's WaitUntil.
        /// </summary>
        public void WaitUntil(float time)
        {
            if(IdleTime < time)
            {
                ScheduleActionAt(time, null);
            }
            Mover.WaitUntil(time);
        }

        public void WaitFor(float time)
        {
            WaitUntil(IdleTime + time);
        }

        protected static IngameConfiguration Config
        {
            get { return Valvador.SingletonMonoBehaviour<IngameSimulator>.Instance.Configuration; }
        }

        public float ElapsedTime { get; private set; }

        /// <summary>
        /// Moves the clock and the mover ahead together. ActionLoop resets ElapsedTime to 0 when it
        /// starts, so this skips ahead only once the loop is running.
        /// </summary>
        public void FastForward(float time)
        {
            ElapsedTime += time;
            Mover.FastForward(time);
        }

        /// <summary>
        /// Walks the schedule by index and waits frame by frame until ElapsedTime reaches each
        /// action's time before invoking it. Actions due at the same time run in the same frame.
        /// Count is re-read on every pass, so actions that an action schedules, such as a deferred
        /// JogTo move, still run. When the list is exhausted, OnStop is called.
        /// </summary>
        private IEnumerator ActionLoop()
        {
            int current = 0;
            ElapsedTime = 0;
            while (actions.Count > current)
            {
                var action = actions[current++];
                if (action.time > ElapsedTime)
                {
                    while (ElapsedTime < action.time)
                    {
                        yield return null;
                        ElapsedTime += Time.deltaTime;
                    }
                }
                if (action.action != null)
                {
                    action.action();
                }
            }
            OnStop();
        }

        /// <summary>
        /// Replaces any queued motion with a straight move from the current position to target. The
        /// move ends at rest and brakes at the same rate it accelerates. Under 2 units the cruise
        /// speed is limited to 1. The player turns toward target only when the move has a cruise
        /// phase at 1.5 or faster. The three Move calls append the speed-up, hold and brake phases
        /// in that order, and Play restarts the mover.
        /// </summary>
        protected void FinalMove(Vector3 target, float maxSpeed, float acceleration)
        {
            var position = Player.transform.position;
            var direction = (target - position).normalized;
            var distance = Vector3.Distance(target, position);
            var linear = LinearMovement.Calc(distance, distance < 2 ? 1 : maxSpeed, acceleration, -acceleration);
            Mover.Stop();
            Mover.Init(position);
            if (linear.MaxSpeedTime > 0 && linear.MaxSpeed >= 1.5f)
            {
                Mover.RotateTo(target, false);
            }
            Mover.Move(Vector3.zero, direction * linear.Acceleration, linear.AccelerationTime);
            Mover.Move(direction * linear.MaxSpeed, Vector3.zero, linear.MaxSpeedTime);
            Mover.Move(direction * linear.MaxSpeed, direction * linear.Deceleration, linear.DecelerationTime);
            Mover.Play();
        } 
    }

    /// <summary>
    /// Simulator for a base runner. The caller creates a BaseRunning record with CreateBaseRunning
    /// and sets it up. OnPlay then turns that record into mover segments and scheduled actions
    /// through DoBaseRunning.
    /// </summary>
    public class RunnerSimulator : PlayerSimulator {


        #region common getter/setter

        private RunningConfiguration config;


        public Vector3 Position
        {
            get { return Player.transform.position; }
        }

        public RunnerPlayer RunnerPlayer
        {
            get { return (RunnerPlayer)Player; }
        }

        public BatterPlayer BatterPlayer
        {
            get { return Player as BatterPlayer; }
        }

        public RunningConfiguration RunningConfig
        {
            get { return config ?? (config = Config.GetRunningConfiguration(Role)); }
        }

        public BaseRunning CurrentBaseRunning { get; private set; }

        public BaseRunning CreateBaseRunning(bool isForce)
        {
            CurrentBaseRunning = new BaseRunning(BaseNumber, isForce, RunningConfig);
            return CurrentBaseRunning;
        }

        #endregion

        /// <summary>
        /// The role's enum value is used directly as the number of the base this runner starts
        /// from.
        /// </summary>
        public int BaseNumber { get { return (int)Role; } }

        public float Acceleration { get { return RunningConfig.Acceleration; } }
        public float Deceleration { get { return RunningConfig.Deceleration; } }

        // 주자 시뮬레이션중 베이스 러닝 부분 추출.
        void DoBaseRunning(BaseRunning baseRunning, int targetBaseNumber)
        {
            // Appends one leg of running to the existing timeline. The leg starts at
            // FinalPosition, and its time budget runs until the BaseRunning arrival time for
            // targetBaseNumber. A target equal to BaseNumber is a return to the runner's own base;
            // a higher target passes every base in between. The leg picks a top speed and splits
            // it into acceleration, cruise and braking distances. It spreads those distances over
            // the waypoints in actures, then schedules slide animations or an end marker so that
            // IdleTime ends where the motion does.
            var cfg = RunningConfig;
            var simulator = Valvador.SingletonMonoBehaviour<IngameSimulator>.Instance;
            // 도착지.
            var base_t = simulator.GetBasePosition(targetBaseNumber);
            // 타자주자 또는 태그업 주자인가? desti -> 목적지.
            var isFinalBase = targetBaseNumber == BaseNumber || !baseRunning.IsRetouch;
            // 주자 출발 지연 시간 타자주자인경우는 무시.
            float delay = targetBaseNumber > BaseNumber ? baseRunning.Delay : 0;
            // 가속도.
            var acceleration = cfg.Acceleration;
            // 감속도.
            var deceleration = cfg.Deceleration;

            // 현재 위치.
            var nextBase_position = FinalPosition;
            // 도착지 도달 시간.
            var end_t = baseRunning.GetBaseRunningTime(targetBaseNumber);
            // 필요한 시간 계산.
            var time = end_t - IdleTime;

            // 마지막까지 추가된 목표지점
            var actures = new List<Vector3>();
            // 1루 단순 주루 여부.
            var isSlide = false;
            // 슬라이딩 여부.
            var isRandomSelection = !float.IsNaN(baseRunning.BaseFieldingTime);
            // 헤드 퍼스트 슬라이딩 여부.
            var isHeadSlide = false;
            // 리터치시 catchWait.
            var catchWait = isFinalBase ? baseRunning.CatchWaitTime : 0;

            // The departure delay is spent standing still and is taken out of the time budget.
            if (delay > 0)
            {
                Mover.WaitForSeconds(delay);
                time -= delay;
            }

            float speed;

            // 리터치시 체공상태에서 베이스 복귀 후 다음 베이스로 나가기 시뮬레이션
            if (catchWait > 0)
            {
                float maxReturnSpeed = cfg.MaxReturnSpeed;
                // Movement toward the base ahead uses equal speed-up and slow-down phases, each
                // capped so that the two together do not exceed CatchWaitTime; any remainder is
                // spent waiting. Example: MaxReturnSpeed 6, acceleration 4 and CatchWaitTime 5
                // give 1.5 s each way and 2 s of waiting.
                float returnTime = Mathf.Min(maxReturnSpeed / acceleration, baseRunning.CatchWaitTime / 2);
                float delayTime = baseRunning.CatchWaitTime - returnTime - returnTime;
                Vector3 returnDirection = (Valvador.SingletonMonoBehaviour<IngameSimulator>.Instance.GetBasePosition(BaseNumber + 1) - nextBase_position).normalized;
                Mover.RotateTo(Mover.FinalPosition + returnDirection * 10, false);
                Mover.Move(returnDirection * Mover.FinalSpeed, returnDirection * acceleration, returnTime);
                Mover.Move(returnDirection * Mover.FinalSpeed, returnDirection * -acceleration, returnTime);
                Mover.WaitForSeconds(delayTime);
                // Null marker so that IdleTime and FinalPosition reflect the end of this wait
                // before the rest of the leg is planned from there.
                ScheduleActionAt(Mover.Duration, null);
                time -= delayTime + returnTime + returnTime;
                nextBase_position = FinalPosition;
            }

            // 표준 베이스 러닝 계산 방식.
            if (targetBaseNumber == BaseNumber)
            {
                // 리터치시 파울이나 리터치 사운드 연출 및 속도 계산 계산.
                float remainTime = 0;
                // 베이스부터 도착위치까지의 거리.
                float distance = Vector3.Distance(nextBase_position, base_t);

                // 강제진루 이고 마지막 베이스시 슬라이딩 예측.
                if (isRandomSelection && (baseRunning.TargetBaseNumber == targetBaseNumber))
                {
                    time -= 0.15f; // 파울 및 지연신호 치는 시간 반영.
                    // A slide is expected at this final base, so the speed is what pure
                    // acceleration reaches in the remaining time, capped at MaxReturnSpeed. No
                    // braking phase is planned.
                    speed = Mathf.Min(cfg.MaxReturnSpeed, time * acceleration);
                    if (catchWait > 0)
                        remainTime = time - LinearMovement.Calc(distance, speed, acceleration).TotalTime;
                }
                // 리터치 루프아웃시에.
                else
                {
                    // No slide on this return: braking is planned, and the peak is capped at
                    // MaxReturnSpeed.
                    isRandomSelection = false;
                    speed = Mathf.Min(cfg.MaxReturnSpeed, MathUtils.CalcMaxSpeed(time, acceleration, deceleration));

                    if (catchWait > 0)
                        remainTime = time - LinearMovement.Calc(distance, speed, acceleration, deceleration).TotalTime;
                }

                // When the chosen profile would finish early, the runner waits first so that it
                // arrives on time. remainTime stays 0 unless catchWait is set.
                if (remainTime > 0)
                {
                    WaitFor(remainTime);
                    time -= remainTime;
                }
            }
            else
            {
                // 마지막 베이스 슬라이딩 테스트.
                if (!isRandomSelection)
                {
                    // Without a fielding time, a slide is still chosen when the ball, sampled at
                    // the arrival time, is within MaxSlideBallDistance of the target base on the
                    // ground plane.
                    var ballPos = simulator.CurrentBall.Mover.GetPositionAtTime(end_t);
                    isRandomSelection = MathUtils.DistanceXZ(ballPos, base_t) < PlayerSimulator.Config.MaxSlideBallDistance;
                }

                float distance = 0;
                // Sums the path through each base from the next one up to the target, so running
                // through an intermediate base counts its corner. Each base becomes a waypoint.
                for (int next = BaseNumber + 1; next <= targetBaseNumber; ++next)
                {
                    var p = simulator.GetBasePosition(next);
                    distance += Vector3.Distance(actures.Count == 0 ? nextBase_position : actures[actures.Count - 1], p);
                    actures.Add(p);
                }
                if (isRandomSelection && targetBaseNumber == 1) // 1루는 슬라이딩 제거.
                {
                    isRandomSelection = false;
                }

                // 1루의 경우 단순 실행 한다.
                isSlide = !isRandomSelection && targetBaseNumber == 1;

                if (isRandomSelection)
                {
                    // 슬라이딩으로 판정될 경우에는 목표 지점을 조정한다.
                    // 슬라이딩 위치가 너무 멀리서 일어나거나 하면 보기 안좋다. 따라서
                    // 슬라이딩이 시작되는 위치를 베이스까지의 거리를 감안하여 조금 조정한다.
                    int last = actures.Count;
                    // 진행 방향을 구한다.
                    Vector3 direction = last <= 1 ? nextBase_position : actures[last - 2];
                    // 슬라이딩 베이스 포지션
                    Vector3 slideBasePosition = actures[last - 1];
                    // 슬라이딩 판정시 규칙이 다르다.
                    // 2, 3루에서의 강제 진루가 아니면 오버룬 혹은 머리 쓸어 넘기기 슬라이딩으로 판정
                    if (!baseRunning.IsForce || (targetBaseNumber > (BaseNumber + 1)))
                    {
                        // A head-first slide is possible only when the advance is not forced or
                        // skips a base. It is chosen by coin flip when RandomSliding is set, and
                        // otherwise when the arrival is within MaxHeadFirstSlideTime of the
                        // fielding time.
                        if (baseRunning.RandomSliding)
                        {
                            isHeadSlide = UnityEngine.Random.value < 0.5f;
                        }
                        else
                        {
                            isHeadSlide = Mathf.Abs(end_t - baseRunning.BaseFieldingTime) < PlayerSimulator.Config.MaxHeadFirstSlideTime;
                        }
                    }

                    // The slide covers this many units, so the running part of the path ends that
                    // much short of the base.
                    float slideLength = isHeadSlide ? 2.03f : 1.32f;

                    // 슬라이딩 타이밍.
                    distance -= slideLength;

                    // 진행 방향과 반대 방향으로 만큼 이동.
                    slideBasePosition -= (slideBasePosition - direction).normalized * slideLength;
                    // The last waypoint moves back by slideLength along the approach from the
                    // previous waypoint, or from the start position when there is only one.
                    actures[last - 1] = slideBasePosition;
                    time -= 0.15f; // 정확한 슬라이딩 지점에 도달하기 위한 시간 보정.

                    // Sliding plans no braking, so the speed comes from the
                    // acceleration-and-cruise equation.
                    speed = MathUtils.CalcSpeed(time, distance, acceleration);
                }
                else if (isSlide) // 1루의 경우 단순 계산, v^2 = v0^2 + 2ad 의 근을 구하는 방식으로 가속율을 구한다.
                {
                    // Base 1 without a slide: the speed solves the no-braking equation, so the
                    // runner reaches the base at full speed. The OverrunDeceleration braking then
                    // runs after arrival, because maxTime below does not subtract decTime in this
                    // case.
                    speed = MathUtils.CalcSpeed(time, distance, acceleration);
                    // 홈베이스의 경우는 오버룬만 약간 늦춰 준다.
                    deceleration = cfg.OverrunDeceleration;
                    if (targetBaseNumber == 4)
                    {
                        deceleration *= 0.5f;
                    }
                }
                else
                {
                    // Ordinary advance: the profile brakes to a stop at the base within the time
                    // budget.
                    speed = MathUtils.CalcSpeed(time, distance, acceleration, deceleration);
                }
            }

            // max speed로 도달 하는 시간.
            var accTime = speed / acceleration;
            var accDisplacement = MathUtils.CalcDisplacement(0, acceleration, accTime);
            // accTimeRemain, and maxTimeRemain below, hold distances rather than times: the part
            // of the acceleration and cruise displacement still to be spread over the waypoints.
            var accTimeRemain = accDisplacement;

            // max speed에서 감속하여 running 종료할때까지의 시간.
            var decTime = isRandomSelection ? 0 : speed / -deceleration;
            // Zero when sliding, since decTime is then 0.
            var decDisplacement = MathUtils.CalcDisplacement(speed, deceleration, decTime);

            // max speed 유지하는 시간.
            var maxTime = time - accTime - (isSlide ? 0 : decTime);

            // 베이스 터치하는 시간에 최대한 정확하게 베이스에 도달하기 위한 시간 보정.
            if(BaseNumber == 0 && !float.IsNaN(baseRunning.AoTime))
            {
                // For the runner at base 0 with AoTime set, cruising is cut so that acceleration
                // plus cruise ends no later than one second after AoTime.
                maxTime = Mathf.Min(baseRunning.AoTime + 1 - accTime, maxTime);
            }
            // max speed 유지하는 거리
            var maxDisplacement = MathUtils.CalcDisplacement(speed, 0, maxTime);
            var maxTimeRemain = maxDisplacement;

            if (targetBaseNumber == BaseNumber)
            {
                Vector3 target = base_t;
                var offsetLength = isRandomSelection ? 1.32f : 0;
                // 슬라이딩 포인트 - 베이스 지점까지의 거리.
                float distance = accDisplacement + maxDisplacement + decDisplacement + offsetLength;
                // For a return, the profile may cover more ground than the straight line to the
                // base. Half of the excess goes out away from the base as an extra first waypoint,
                // so going out and coming back uses all of it. Example: a profile covering 10 with
                // 6 to the base adds a point 2 away from it.
                float gap = (distance - UnityEngine.Vector3.Distance(nextBase_position, target)) / 2;
                if (gap > 0)
                {
                    actures.Add(nextBase_position + (nextBase_position - target).normalized * gap);
                }
                if (offsetLength > 0)
                {
                    // When sliding, the run ends 1.32 short of the base, which matches the
                    // feet-first slide length used for advances.
                    target -= (target - nextBase_position).normalized * offsetLength;
                }
                actures.Add(target);
            }

            Debug.LogFormat("## RUNNER({0}) : Base=>{1}, MaxSpeed={2:0.00}",
                Player.name, targetBaseNumber, speed);

            // 가속구간
            for (int i = 0; i < actures.Count; i++)
            {
                float t = Mover.Duration;
                Vector3 position = Mover.FinalPosition;
                Vector3 target = actures[i];
                Vector3 direction = (target - position).normalized;
                float dist = Vector3.Distance(position, target);

                Mover.RotateTo(target, false);
                // Each waypoint first uses up what is left of the acceleration distance. The time
                // for that solves acceleration/2·t² + v0·t = d, carrying the speed over from the
                // previous segment but pointing it at the new waypoint. Example: v0 0,
                // acceleration 4 and d 8 give t = 2.
                if (accTimeRemain > 0 && dist > 0)
                {
                    Vector3 acc = direction * acceleration;
                    Vector3 v0 = (i == 0) ? Vector3.zero : Mover.FinalVelocity;
                    float remainAccDisp = Mathf.Min(accTimeRemain, dist);
                    float elapsed = MathUtils.CalcQuadraticEquation(acceleration / 2, v0.magnitude, -remainAccDisp);

                    // 가속 구간 만큼 이동.
                    Mover.Move(direction * Mover.FinalSpeed
                        , acc, elapsed);

                    dist -= remainAccDisp;
                    accTimeRemain -= remainAccDisp;
                    position = Mover.FinalPosition;
                }
                // Then the runner cruises at speed for whichever is smaller: the cruise distance
                // still left or this waypoint's remaining distance.
                if (maxTimeRemain > 0 && dist > 0)
                {
                    float remainMaxDisp = Mathf.Min(maxTimeRemain, dist);
                    float elapsed = remainMaxDisp / speed;
                    Mover.Move(direction * speed, Vector3.zero, elapsed);

                    dist -= remainMaxDisp;
                    maxTimeRemain -= remainMaxDisp;
                }
            }

            // 감속
            Vector3 dir = Mover.FinalDirection;
            // Braking continues along the last direction of travel. With decTime 0 this segment
            // lasts zero seconds.
            Mover.Move(Mover.FinalVelocity, dir * deceleration, decTime);

            // 홈은 정지할 때 떨림을 막기 위해 끝나기 직전에 미끄러지는 것 처럼 보이도록 한다.
            if (!isRandomSelection && targetBaseNumber == 4)
            {
                // At base 4 without a slide, the last 0.8 s are replaced by a constant speed that
                // covers the same distance, and that speed is kept for 3 more seconds.
                float speedTime = 0.8f;
                float disp = Vector3.Distance(Mover.GetPositionAt(Mover.Duration - speedTime), Mover.FinalPosition);
                Mover.TrimAfter(Mover.Duration - speedTime);
                Mover.Move(dir * disp / speedTime, Vector3.zero, speedTime + 3);
            }

            // playAnim을 넣어 준다.
            if (isRandomSelection)
            {
                // The slide animation starts 0.3 s before the motion ends. The null markers that
                // follow extend IdleTime by 0.3 s plus 2 s for head-first or 1 s for feet-first.
                ScheduleActionAt(Mover.Duration - 0.3f,
                                 isHeadSlide ? new System.Action(RunnerPlayer.SlideHeadFirst) : new System.Action(RunnerPlayer.SlideFeetFirst));
                // 슬라이딩 하는 시간
                ScheduleActionAfter(0.3f, null);
                ScheduleActionAfter(isHeadSlide ? 2 : 1, null);

                // 만루 끝나고 슬라이딩 한 경우는 그대로 뛰어라.
                if (targetBaseNumber == 4)
                {
                    // After a slide at base 4, the runner jogs off 2 s later.
                    ScheduleActionAfter(2, JogToForward);
                }
            }
            else
            {
                // End marker so that IdleTime matches the end of the motion. A retouching runner
                // is then turned to face the next base.
                ScheduleActionAt(Mover.Duration, null);
                if (baseRunning.IsRetouch)
                    Mover.RotateTo(Valvador.SingletonMonoBehaviour<IngameSimulator>.Instance.GetBasePosition(BaseNumber + 1), false);
            }
        }

        void JogToForward()
        {
            // Jogs 100 units along the horizontal diagonal between -x and +z, with top speed 4.5.
            var target = Player.transform.position + (Vector3.left + Vector3.forward).normalized * 100;
            FinalMove(target, 4.5f, Acceleration);
        }

        // elapsedTime: 다음 플레이로 넘어가기까지 경과된 시간(초)
        public void JogTo(Vector3 target, float elapsedTime)
        {
            // time is how much of the schedule is left after elapsedTime. If the runner is already
            // idle, it moves now. With less than 2 s left, the move is queued at the end of the
            // schedule; otherwise no jog is set up.
            var time = IdleTime - elapsedTime;
            if (time < 0)
            {
                FinalMove(target, 4.5f, Acceleration);
            }
            else if (time < 2)
            {
                ScheduleActionAfter(0, () => FinalMove(target, 4.5f, Acceleration));
            }
        }

        public override void Init(bool bunt)
        {
            base.Init(bunt);
            CurrentBaseRunning = null;
        }

        public override void Stop()
        {
            base.Stop();
            CurrentBaseRunning = null;
        }

        /// <summary>
        /// Runs after the mover starts. A retouch, or a target equal to the runner's own base,
        /// first plans the return to that base. A target beyond it then plans the advance from
        /// wherever the return ended. A retouching runner holds until AoTime before leaving, and an
        /// end marker makes the advance start from that time.
        /// </summary>
        protected override void OnPlay()
        {
            base.OnPlay();

            // 현재 베이스 러닝이 걸려서 오는 경우.
            if (CurrentBaseRunning != null)
            {
                // 주자 혹은 리터치 베이스러너인 경우.
                if (CurrentBaseRunning.IsRetouch || (CurrentBaseRunning.TargetBaseNumber == BaseNumber))
                {
                    DoBaseRunning(CurrentBaseRunning, BaseNumber);
                }

                // 다음 베이스 러닝이 있는 경우는 다음 베이스로 러닝 진행.
                if (CurrentBaseRunning.TargetBaseNumber > BaseNumber)
                {
                    // 리터치 주자가 다음 러닝을 위해서는 출발시간 지연 비행 시간이 도달해야 가능하다.
                    if (CurrentBaseRunning.IsRetouch)
                    {
                        Mover.WaitUntil(CurrentBaseRunning.AoTime);
                        ScheduleActionAt(Mover.Duration, null);
                    }

                    DoBaseRunning(CurrentBaseRunning, CurrentBaseRunning.TargetBaseNumber);
                }
            }
        }

        /// <summary>
        /// Timing record for one runner: the base it starts from, when it must reach its target,
        /// and the retouch and slide inputs. Times are in seconds, and NaN in OutTime, AoTime or
        /// BaseFieldingTime means unset. Call Retouch before RunTo when both are needed, because
        /// RunTo reads the advance start that Retouch sets.
        /// </summary>
        public class BaseRunning
        {
            RunningConfiguration config;

            public BaseRunning(int baseNumber, bool isForce, RunningConfiguration config)
            {
                this.BaseNumber = baseNumber;
                this.config = config;
                IsForce = isForce;
            }

            /// <summary>
            /// Earliest time the runner may leave its base after a retouch; it stays 0 until
            /// Retouch sets it.
            /// </summary>
            float beginAdvanceTime = 0;
            public float CatchWaitTime = 0;
            public float OutTime = float.NaN;
            public float AoTime = float.NaN;
            public float BaseFieldingTime = float.NaN;
            public bool RandomSliding = false;
            public float Delay = 0;
            public bool IsForce = false;
            public bool IsFoulFly = false;

            public int BaseNumber { get; private set; }
            public bool IsOut
            {
                get
                {
                    return !float.IsNaN(OutTime);
                }
            }

            public bool IsRetouch { get; private set; }

            /// <summary>
            /// 베이스 러닝 목표 베이스 함수(타자 및 리터치 주자의 경우는 자신의 베이스가 목표 베이스가 된다)
            /// </summary>
            public int TargetBaseNumber { get; private set; }
            public float TargetBaseTime { get; private set; }

            /// <summary>
            /// Arrival time at base to. For the own base it is the configured time plus any catch
            /// wait. For the base ahead after a retouch it is the retouch start plus
            /// TagUpAdvanceTime. On a foul fly for the base-0 runner it is double the configured
            /// time. Otherwise it is the configured time shifted by the retouch start and the catch
            /// wait.
            /// </summary>
            public float GetBaseRunningTime(int to)
            {
                if (to == BaseNumber)
                {
                    return config.GetBaseRunningTime(to) + CatchWaitTime;
                }
                if (to == BaseNumber + 1 && beginAdvanceTime > 0)
                {
                    return beginAdvanceTime + config.TagUpAdvanceTime;
                }
                if (IsFoulFly && BaseNumber == 0)
                {
                    return config.GetBaseRunningTime(to) * 2;
                }
                return beginAdvanceTime + config.GetBaseRunningTime(to) + CatchWaitTime;
            }

            /// <summary>
            /// Only runners on a base with fewer than two outs wait. The wait is the flight time
            /// minus the time needed to speed up to MaxReturnSpeed and slow down again, floored at
            /// 0. Example: flight 4, MaxReturnSpeed 6 and Acceleration 4 give 4 - 3 = 1.
            /// </summary>
            public void SetNearAo(float flightTime, int outCount)
            {
                if (BaseNumber > 0 && outCount < 2)
                {
                    CatchWaitTime = Mathf.Max(flightTime - config.MaxReturnSpeed / config.Acceleration * 2, 0);
                }
            }

            /// <summary>
            /// Turns the record into a retouch: the target becomes the runner's own base, and the
            /// earliest advance time is the later of AoTime and the return time, so AoTime must be
            /// set first. On a running catch with fewer than two outs from a base below 3,
            /// CatchWaitTime becomes AoTime minus half the return time; it drops to 0 when below
            /// MinRetouchCatchWaitTime.
            /// </summary>
            public void Retouch(bool runningCatch, int outCount)
            {
                var time = config.GetBaseRunningTime(BaseNumber);
                if (runningCatch && BaseNumber < 3 && outCount < 2)
                {
                    CatchWaitTime = Mathf.Max(AoTime - time / 2, 0);
                    if(CatchWaitTime < PlayerSimulator.Config.MinRetouchCatchWaitTime)
                    {
                        CatchWaitTime = 0;
                    }
                }
                time += CatchWaitTime;
                IsRetouch = true;
                TargetBaseNumber = BaseNumber;
                TargetBaseTime = config.GetBaseRunningTime(BaseNumber) + CatchWaitTime;
                beginAdvanceTime = Mathf.Max(AoTime, time);
            }

            /// <summary>
            /// Sets the target and caches its arrival time. That time depends on CatchWaitTime and
            /// on any retouch state set before this call.
            /// </summary>
            public void RunTo(int targetBaseNumber)
            {
                TargetBaseNumber = targetBaseNumber;
                TargetBaseTime = GetBaseRunningTime(TargetBaseNumber);
            }
        }
    }
}

/// <summary>
/// Running mean of vectors. With MaxCount 0 it is the plain mean of every sample. With MaxCount
/// above 0, the weight of a new sample stops shrinking at 1/MaxCount, so older samples fade.
/// </summary>
public class AverageVector3
{
    private Vector3 average = Vector3.zero;

    private int count = 0;

    public AverageVector3() : this(0)
    {
    }

    public AverageVector3(int maxCount)
    {
        MaxCount = maxCount;
    }

    public Vector3 Value { get { return average; } }
    public int MaxCount { get; set; }

    public void Update(Vector3 v)
    {
        if(MaxCount > 0)
        {
            count = Mathf.Min(count + 1, MaxCount);
        }
        else
        {
            ++count;
        }
        // Example: with MaxCount 4, once four samples are in, each new sample v gives average*3/4
        // + v/4. The first sample after Reset replaces the value, because count becomes 1.
        average = (average * (count - 1) + v) / count;
    }

    public void Reset()
    {
        count = 0;
        average = Vector3.zero;
    }
}
