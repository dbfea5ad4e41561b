/*
 * Plans one fielder's movement and actions on a shared timeline. Most public entry points turn a
 * target point and a deadline into a speed profile through Move, then schedule catch, tag or
 * animation actions at absolute times through the inherited scheduling helpers. IdleTime and
 * FinalPosition mark where the plan so far ends, so each call builds on what earlier calls
 * appended; Init waits out the fielding delay first. Speed limits come from a per-role fielding
 * configuration that is cached on first use. ThrowTo plans both the thrower and the receiving
 * fielder, and ThrowingStyle picks and times a throw by distance and direction.
 */
using Valvador;
using BRIDEREN.Simulation;
using UnityEngine;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// All times taken and returned here are absolute, on the same clock as IdleTime and
    /// Mover.Duration; deadlines such as maxTime or catchTime are compared against IdleTime, not
    /// against zero.
    /// </summary>
    public class FielderSimulator : PlayerSimulator
    {
        // フィールドを守る選手
        private FieldingConfiguration config;

        /// <summary>
        /// True only for the LF, CF and RF roles; every other role, P and C included, falls to the
        /// default branch and gives false.
        /// </summary>
        public bool IsOutfielder
        {
            get
            {
                switch (Role)
                {
                    case PlayerRole.LF:
                    case PlayerRole.CF:
                    case PlayerRole.RF:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public FielderPlayer FielderPlayer
        {
            // A direct cast, so this throws InvalidCastException when Player is not a
            // FielderPlayer; PitcherPlayer below uses 'as' and yields null instead.
            get { return (FielderPlayer)Player; }
        }

        public PitcherPlayer PitcherPlayer
        {
            get { return Player as PitcherPlayer; }
        }

        public FieldingConfiguration FieldingConfig
        {
            // Looked up from Config for the current Role on first access and reused afterwards; a
            // null result is looked up again on the next access.
            get { return config ?? (config = Config.GetFieldingConfiguration(Role)); }
        }

        public bool IsIdle
        {
            // True while the plan ends no later than the fielding delay that Init waits out, so it
            // turns false once anything is scheduled past that point.
            get { return IdleTime <= FieldingConfig.FieldingDelay; }
        }

        public float MaxBallFieldingSpeed
        {
            get { return FieldingConfig.MaxBallFieldingSpeed; }
        }

        public float MaxSpeed
        {
            get { return FieldingConfig.MaxSpeed; }
        }

        public float MinSpeed
        {
            get { return FieldingConfig.MinSpeed; }
        }

        public float MinWalkSpeed
        {
            get { return FieldingConfig.MinWalkSpeed; }
        }

        public float Acceleration
        {
            get { return FieldingConfig.Acceleration; }
        }

        public float Deceleration
        {
            get { return FieldingConfig.Deceleration; }
        }

        /// <summary>
        /// Full profile: accelerate, run at most at speed, then decelerate to a stop after
        /// distance.
        /// </summary>
        private LinearMovement GetMovement(float distance, float speed)
        {
            return LinearMovement.Calc(distance, speed, Acceleration, Deceleration);
        }

        /// <summary>
        /// Omits deceleration, so the fielder reaches distance still moving; CalcMinMovingTime
        /// reports this overrun time and CalcMovingTime the full-stop time, and PredictCatch and
        /// ThrowTo place a deadline between the two.
        /// </summary>
        private LinearMovement GetOverrunMovement(float distance, float speed)
        {
            return LinearMovement.Calc(distance, speed, Acceleration);
        }

        public float CalcMinMovingTime(float distance, float speed)
        {
            return GetOverrunMovement(distance, speed).TotalTime;
        }

        public float CalcMovingTime(float distance, float speed)
        {
            return GetMovement(distance, speed).TotalTime;
        }

        private Vector3 Mirror(Vector3 pos)
        {
            return Mirror(pos, Player.IsLeftHander);
        }

        /// <summary>
        /// Flips x for left-handers so offsets given for one hand serve both, e.g. (0.3, 1, 0.5)
        /// becomes (-0.3, 1, 0.5); Vector3 is a struct, so only the local copy changes.
        /// </summary>
        private static Vector3 Mirror(Vector3 pos, bool isLeftHander)
        {
            if (isLeftHander)
            {
                pos.x *= -1;
            }

            return pos;
        }

        /// <summary>
        /// Absolute arrival time from the end of the current plan at MaxSpeed, using horizontal
        /// distance; e.g. IdleTime 0.5 and a 2.0 s run give 2.5.
        /// </summary>
        public float CalcArrivalTime(Vector3 position, bool overrun = true)
        {
            float distance = position.DistanceXZ(FinalPosition);
            if (overrun)
            {
                return IdleTime + CalcMinMovingTime(distance, MaxSpeed);
            }
            else
            {
                return IdleTime + CalcMovingTime(distance, MaxSpeed);
            }
        }

        /// <summary>
        /// Fills prediction and returns Catchable: the ball must be no higher than
        /// MaxCatchableHeight, the overrun arrival at MaxBallFieldingSpeed must come by time, and a
        /// ball that has hit the fence must not be within NearFenceDistance of it.
        /// </summary>
        public bool PredictCatch(BallState ballState, float time, CatchPrediction prediction)
        {
            float timeFromIdle = time - IdleTime;
            float distance = FinalPosition.DistanceXZ(ballState.Position);
            prediction.Distance = distance;
            prediction.MinMovingTime = CalcMinMovingTime(distance, MaxBallFieldingSpeed) + IdleTime;
            prediction.Catchable = ballState.Position.y <= Config.MaxCatchableHeight &&
                prediction.MinMovingTime <= time &&
                !(ballState.IsFenceCollided && ballState.FenceDistance <= Config.NearFenceDistance);

            if (prediction.Catchable)
            {
                // A running catch means too little time to arrive and stop; e.g. IdleTime 1, time
                // 3 and a 2.4 s stop time give timeFromIdle 2 <= 2.4, so the fielder catches on
                // the run.
                prediction.RunningCatch = timeFromIdle <= CalcMovingTime(distance, MaxBallFieldingSpeed);
                // Close to the fence a running catch is ruled out, so Catchable becomes the
                // opposite of RunningCatch.
                if (ballState.FenceDistance <= Config.NoOverrunFenceDistance)
                {
                    prediction.Catchable = !prediction.RunningCatch;
                }
            }
            return prediction.Catchable;
        }

        /// <summary>
        /// 野手を移動させるメイン処理
        /// </summary>
        private void Move(Vector3 pos, float maxTime, float defaultMaxSpeed, bool overrun, bool canWalk, bool canSideStep)
        {
            Debug.LogFormat("## Move ({0}) : {1}=>{2}, until={3}, overrun={4}, canWalk={5}", Player.name, FinalPosition, pos, maxTime, overrun, canWalk);

            Vector3 p0 = FinalPosition;
            Vector3 p1 = pos.XZ();
            // Horizontal distance only; when it is zero nothing is appended and the plan is left
            // as it was.
            float distance = p0.DistanceXZ(p1);

            // Stays 0 unless the grounder-wait branch sets it; a positive value selects the
            // side-step ending below and is the side-step speed.
            float speedRatio = 0;
            if (distance > 0f)
            {
                LinearMovement movement = null;
                Vector3 d = (p1 - p0).XZ().normalized;
                // Time available between the end of the current plan and the deadline maxTime.
                float timeLeft = maxTime - IdleTime;
                float turnAngle = MathUtils.Angle(FinalForward, d);
                // Turns up to SideStepTurnAngle give InverseLerp 0, cos 0 = 1 and so
                // MaxSideStepSpeed; a 180-degree turn gives cos 90 = 0 and
                // MaxBackwardSideStepSpeed; e.g. SideStepTurnAngle 90 and a 135-degree turn give
                // 0.5, 45 degrees, and a 0.71 blend toward MaxSideStepSpeed.
                float maxSideStepSpeed = Mathf.Lerp(Config.MaxBackwardSideStepSpeed, Config.MaxSideStepSpeed,
                    Mathf.Cos(Mathf.Lerp(0, 90, Mathf.InverseLerp(Config.SideStepTurnAngle, 180.0f, Mathf.Abs(turnAngle))) * Mathf.Deg2Rad));

                Mover.TrimAfter(IdleTime);

                if (overrun)
                {
                    // Overrun: solve a profile that covers distance in exactly timeLeft using
                    // acceleration only, then attach Deceleration for the closing segment.
                    movement = LinearMovement.CalcWithTime(timeLeft, distance, Acceleration);
                    movement.SetDeceleration(Deceleration);

                    // オーバーランの場合は、最初に加速してから最後に定速で走る移動モデルにする。
                    // ※最初に定速で走ってからやや加速し、最後にまた定速で走る動きがキモいので。
                    if (movement.MaxSpeed < defaultMaxSpeed)
                    {
                        // t1 is the time to reach defaultMaxSpeed from rest, e.g. 8 / 4 = 2 s;
                        // only when that fits inside timeLeft is the profile rebuilt from the
                        // acceleration distance dist1, the cruise distance dist2 over the rest of
                        // timeLeft, and t3, which solves s = a*t*t/2 with Deceleration for what
                        // distance remains.
                        float t1 = defaultMaxSpeed / Acceleration;
                        if (t1 < timeLeft)
                        {
                            float dec = -defaultMaxSpeed / Deceleration;
                            float dist1 = MathUtils.CalcDisplacement(0, Acceleration, t1);
                            float dist2 = MathUtils.CalcDisplacement(defaultMaxSpeed, 0, timeLeft - t1);
                            float t3 = Mathf.Sqrt(((distance - dist1 - dist2) / Deceleration) * 2);
                            movement = LinearMovement.Create(timeLeft + dec - t3, defaultMaxSpeed, Acceleration, Deceleration);
                        }
                    }
                }
                else
                {
                    // walkMovement arrives exactly at the deadline with minSpeed as its floor;
                    // movement is the fastest full-stop run at defaultMaxSpeed, and the walk
                    // profile replaces it only when that run is late.
                    float minSpeed = canWalk ? MinWalkSpeed : MinSpeed;
                    LinearMovement walkMovement = LinearMovement.CalcWithTime(timeLeft, distance, Acceleration, Deceleration, minSpeed);
                    movement = LinearMovement.Calc(distance, defaultMaxSpeed, Acceleration, Deceleration);

                    // 静止していた移動制約がある場合は、移動に余裕のある時間を待たせて前にステップさせる。
                    if (movement.TotalTime > timeLeft)
                    {
                        movement = walkMovement;
                    }
                    else
                    {
                        // Spare time after the fast run, less CatchWaitTime and floored at 0; e.g.
                        // timeLeft 4, TotalTime 2.5 and CatchWaitTime 0.5 give 1.0.
                        float waitTime = Mathf.Max(timeLeft - movement.TotalTime - Config.CatchWaitTime, 0);

                        // ダッシュでゴロを追うときで移動に余裕のあるときは、早く近づいて待たせる。
                        if (canWalk && waitTime > 0 && movement.MaxSpeed * movement.MaxSpeedTime > Config.SideStepTime * minSpeed &&
                            movement.MaxSpeedTime + waitTime > Config.SideStepTime)
                        {
                            // Entered only when walking is allowed, there is spare time, and both
                            // the cruise distance and the cruise time plus wait exceed a
                            // SideStepTime; d1 is the distance for the final side step, e.g.
                            // minSpeed 1.5 and SideStepTime 1 give 1.5, and waitTime 0.4 at
                            // MaxSpeed 6 raises it to 0.6 * 6 = 3.6, so speedRatio 3.6.
                            float d1 = minSpeed * Config.SideStepTime;
                            if (waitTime < Config.SideStepTime)
                            {
                                // 待ち時間とサイドステップの時間が短い場合は、少し無理してでも最高速で移動して待つ。
                                d1 = Mathf.Max((Config.SideStepTime - waitTime) * movement.MaxSpeed, d1);
                            }
                            speedRatio = d1 / Config.SideStepTime;
                        }
                        else
                        {
                            // With time beyond CatchWaitTime, re-solve with no speed floor so the
                            // fielder arrives exactly CatchWaitTime before the deadline instead of
                            // early.
                            if (timeLeft > movement.TotalTime + Config.CatchWaitTime)
                            {
                                movement = LinearMovement.CalcWithTime(timeLeft - Config.CatchWaitTime, distance, Acceleration, Deceleration, 0.0f);
                            }

                            // 移動とサイドステップの大きな方向の差が大きい場合は、1段階遅くして方向をそろえる。
                            if (Mathf.Abs(turnAngle) >= Config.SideStepTurnAngle && movement.MaxSpeed > maxSideStepSpeed &&
                                walkMovement.MaxSpeed <= maxSideStepSpeed)
                            {
                                // Fires only when the walk profile would fit under the side-step
                                // limit and the chosen run would not; the new cap is their
                                // midpoint.
                                movement = LinearMovement.Calc(distance, (walkMovement.MaxSpeed + maxSideStepSpeed) / 2, Acceleration, Deceleration);
                            }

                            // 歩きを指定してもダッシュにしないと間に合わない場合は、ダッシュで移動する。
                            if (minSpeed > movement.MaxSpeed)
                            {
                                // Also catches the zero-floor re-solve above, which can end up
                                // slower than minSpeed.
                                movement = LinearMovement.Calc(distance, minSpeed, Acceleration, Deceleration);
                            }
                        }
                    }
                }

                // 後ろ向きの移動はなし。歩きやサイドステップの場合も移動方向を向いたままとする。
                if (movement.MaxSpeed < FieldingConfig.MaxWalkSpeed || distance <= Config.NoTurnDistance)
                {
                    // Slow moves and moves no farther than NoTurnDistance keep the current facing.
                    turnAngle = 0;
                }
                else if (movement.MaxSpeed <= maxSideStepSpeed && !FielderPlayer.IsFieldingPopfly && canSideStep)
                {
                    // Side-step-speed moves turn at most SideStepTurnAngle either way, so the rest
                    // of the angle is covered sideways; popfly fielding or canSideStep false skips
                    // this and turns fully.
                    turnAngle = Mathf.Clamp(turnAngle, -Config.SideStepTurnAngle, Config.SideStepTurnAngle);
                }

                // A point 100 units along the rotated facing serves as the look target, so
                // RotateTo gives the direction rather than a nearby point.
                Vector3 forward = Quaternion.AngleAxis(turnAngle, Vector3.up) * FinalForward;
                Mover.RotateTo(forward * 100 + Mover.FinalPosition, false);
                // From zero velocity, accelerate along d for AccelerationTime; the cruise and
                // deceleration segments follow in one of the two branches.
                Mover.Move(Vector3.zero, d * movement.Acceleration, movement.AccelerationTime);
                if (speedRatio > 0)
                {
                    // Cruise and deceleration are cut by the fractions speedRatio / MaxSpeed of
                    // SideStepTime and DecelerationTime, and that time is spent at speedRatio
                    // instead; e.g. SideStepTime 1, speedRatio 3 and MaxSpeed 6 remove 0.5 s of
                    // cruise.
                    float sideStepTime = Config.SideStepTime * speedRatio / movement.MaxSpeed;
                    float secondDeceleratingTime = movement.DecelerationTime * speedRatio / movement.MaxSpeed;
                    Mover.Move(d * movement.MaxSpeed, Vector3.zero, movement.MaxSpeedTime - sideStepTime);
                    Mover.Move(d * movement.MaxSpeed, d * movement.Deceleration, movement.DecelerationTime - secondDeceleratingTime);
                    if (speedRatio <= 5f)
                    {
                        // ステップ移動用係数が高すぎる場合は、スライディングのような変な動きになるので係数5以下の場合だけ調整。
                        Mover.RotateTo(IngameSimulator.Instance.CurrentBall.Mover.GetPositionAtTime(Mover.Duration), false);
                    }
                    Mover.Move(d * speedRatio, Vector3.zero, Config.SideStepTime);
                    Mover.Move(d * speedRatio, d * movement.Deceleration, secondDeceleratingTime);
                }
                else
                {
                    Mover.Move(d * movement.MaxSpeed, Vector3.zero, movement.MaxSpeedTime);
                    Mover.Move(d * movement.MaxSpeed, d * movement.Deceleration, movement.DecelerationTime);
                }

                Debug.LogFormat("#### Move Result ({0}) : MaxSpeed={1:0.00}, Acceleration={2:0.00}, SecondSpeed={3:0.00}", 
                    Player.name, movement.MaxSpeed, movement.Acceleration, speedRatio);
            }
        }

        public void RotateIfRunning(Vector3 rotateTo)
        {
            // Acts only while planned motion runs past IdleTime; the turn starts MaxTurnTime
            // before the motion ends but not before IdleTime, e.g. Duration 3, IdleTime 1 and
            // MaxTurnTime 0.5 give 2.5.
            if (Mover.Duration > IdleTime)
            {
                Mover.RotateTo(Mathf.Max(Mover.Duration - Config.MaxTurnTime, IdleTime), rotateTo, false);
            }
        }

        private void CatchBall(float beginTime, float catchTime, bool runningCatch, Vector3 ballPosition, bool adjustSpine, bool firstBase = false, bool isAo = false, bool isThrowing = false)
        {
            // Facing is read at beginTime and the body position at catchTime; firstBase selects
            // the first-base catch type, and isAo or isThrowing enables the early turn for running
            // catches.
            Vector3 forward = Mover.GetForwardAt(beginTime);
            Vector3 finalPosition = Mover.GetPositionAt(catchTime);
            Vector3 glovePosition = Vector3.zero;
            bool isBackhand = false;
            bool isLeftHander = Player.IsLeftHander;

            if (runningCatch)
            {
                if (isAo || isThrowing)
                {
                    // inDirection is the ball's horizontal travel over its last 0.2 s before the
                    // catch; after the flip a is its angle away from head-on, and beyond 70
                    // degrees the fielder turns early, at time but no sooner than beginTime + 0.1,
                    // by b = |a| - 45 clamped to 0..90, e.g. a = 100 gives b = 55.
                    Vector3 inDirection = (ballPosition - IngameSimulator.Instance.CurrentBall.Mover.GetPositionAtTime(catchTime - 0.2f).XZ()).normalized;
                    float a = MathUtils.AngleXZ(inDirection, forward);

                    float time = Mathf.Max(catchTime - Config.MinReadyCatchTime - Config.MaxTurnTime, beginTime + 0.1f);
                    a = (180 - Mathf.Abs(a)) * Mathf.Sign(a);

                    if (Mathf.Abs(a) > 70)
                    {
                        float b = Mathf.Clamp(Mathf.Abs(a) - 45.0f, 0, 90.0f);
                        forward = Quaternion.AngleAxis(((180 - b) * Mathf.Sign(a)) - MathUtils.AngleXZ(inDirection, ballPosition), Vector3.up) * finalPosition.normalized;
                        Mover.RotateTo(time, Mover.GetPositionAt(time) + forward * 100, false);
                    }
                }
            }

            // Both closures run later through ScheduleActionAt; they capture the variables
            // glovePosition and isBackhand, so they see the values assigned below.
            System.Action readyCatch = () =>
            {
                if (firstBase)
                {
                    FielderPlayer.ReadyCatch(glovePosition, FielderPlayer.CatchTypes.FirstBase);
                }
                else if (runningCatch)
                {
                    FielderPlayer.ReadyCatch(glovePosition, isBackhand ? FielderPlayer.CatchTypes.Backhand : FielderPlayer.CatchTypes.Forhand);
                }
                else
                {
                    FielderPlayer.ReadyCatch(glovePosition, FielderPlayer.CatchTypes.Normal);
                }
            };

            System.Action doCatch = () =>
            {
                FielderPlayer.CatchBallLookAt(false);
                PlayerSpineTransform.Stop(Player);
                FielderPlayer.Catch();
                FielderPlayer.IsFieldingPopfly = false;
            };

            float lookAtTime;
            if (runningCatch)
            {
                // Backhand when the angle is negative, swapped for left-handers; after the clamp,
                // 180 degrees maps to 0 and anything up to 90 maps to 90.
                float a = MathUtils.AngleXZ(ballPosition.XZ(), forward);
                isBackhand = a < 0;
                if (isLeftHander)
                {
                    isBackhand = !isBackhand;
                }
                a = Mathf.Clamp(180 - Mathf.Abs(a), 0, 90);

                Vector3 pos1 = Mirror(MathUtils.LerpY(isBackhand ? IngameConstants.FrontBackhandGlovePositions : IngameConstants.FrontForehandGlovePositions, ballPosition.y));
                Vector3 pos2 = Mirror(MathUtils.LerpY(isBackhand ? IngameConstants.LeftBackhandGlovePositions : IngameConstants.RightForehandGlovePositions, ballPosition.y));
                // Blends from the front glove position toward the side one by sin(a); e.g. a = 30
                // gives an even mix, and the height is then set to the ball's.
                glovePosition = Vector3.Lerp(pos1, pos2, Mathf.Sin(a * Mathf.Deg2Rad));
                glovePosition.y = ballPosition.y;

                if (adjustSpine)
                {
                    // Passes the horizontal gap between the ball and the glove, rotated into the
                    // facing, to Mover.Translate so the glove rather than the body meets the ball.
                    Vector3 d = (ballPosition - (finalPosition + MathUtils.FromToRotationXZ(Vector3.forward, forward) * glovePosition)).XZ();
                    Mover.Translate(d);
                }
                lookAtTime = catchTime;
            }
            else
            {
                // Standing catch: the ball's offset from the body, expressed in the facing frame,
                // with height relative to the fielder.
                glovePosition = MathUtils.FromToRotationXZ(forward, Vector3.forward) * (ballPosition - finalPosition).XZ();
                glovePosition.y = ballPosition.y - finalPosition.y;
                lookAtTime = Mover.Duration;
            }

            Debug.LogFormat("### CatchHeigh({0}) : {1:0.00}m, running={2}, time={3}", Player.name, ballPosition.y, runningCatch, catchTime);

            // Ready no later than MinReadyCatchTime before the catch and not after lookAtTime;
            // standing catches are also ready no earlier than MaxReadyCatchTime before it, e.g.
            // catchTime 3, Min 0.3, Max 0.8 and Duration 1.5 give min(1.5, 2.7) = 1.5, then
            // max(1.5, 2.2) = 2.2.
            float readyCatchTime = Mathf.Min(lookAtTime, catchTime - Config.MinReadyCatchTime);
            if (!runningCatch)
            {
                // 座りキャッチの場合は、キャッチの直前に素早く指定位置に移動させる。
                float time = Mathf.Min(readyCatchTime - Config.MaxTurnTime, lookAtTime - Config.MaxTurnTime);
                readyCatchTime = Mathf.Max(readyCatchTime, catchTime - Config.MaxReadyCatchTime);
                float time2 = readyCatchTime;
                var ballMover = IngameSimulator.Instance.CurrentBall.Mover;
                BattedBallPath battedBall = ballMover.BattedBall;
                // A ball that has hit the fence by catch time is faced where it was at the
                // collision; the turn starts at time, computed before readyCatchTime was raised,
                // and never before FieldingDelay + 0.1.
                if (battedBall != null && battedBall.IsFenceCollidedAtTime(catchTime))
                {
                    time2 = IngameSimulator.Instance.CurrentBall.Mover.BattedBall.FenceCollisionTime.Value;
                }
                Mover.RotateTo(Mathf.Max(FieldingConfig.FieldingDelay + 0.1f, time), ballMover.GetPositionAtTime(time2), true);
            }
            ScheduleActionAt(readyCatchTime, readyCatch);
            ScheduleActionAt(catchTime, doCatch);

            // Holds the fielder longer after low catches: LowCatchDelay when the glove is below
            // LowCatchHeight, otherwise NormalCatchDelay.
            float minActionDelay = catchTime +
                (glovePosition.y < Config.LowCatchHeight ? Config.LowCatchDelay : Config.NormalCatchDelay);

            if (runningCatch)
            {
                // A null action reserves the fielder until that time; running catches hold until
                // the later of the catch delay and the midpoint between the catch and the end of
                // the run.
                ScheduleActionAt(Mathf.Max(minActionDelay, (catchTime + Mover.Duration) / 2), null);
            }
            else
            {
                ScheduleActionAt(minActionDelay, null);
                Mover.WaitUntil(IdleTime);
            }
            Debug.LogFormat("*** {0} : readyCatchTime={1}, catchTime={2}, nextActionTime={3}", Role, readyCatchTime, catchTime, IdleTime);
        }

        /// <summary>
        /// Point on the line from p0 toward target, delta beyond target, capped at maxDistance;
        /// e.g. target 10 away, delta 2 and max 8 give 8, short of target, while max 15 gives 12. A
        /// zero offset normalizes to zero in Unity, so p0 itself is returned.
        /// </summary>
        private Vector3 GetTargetPosition(Vector3 p0, Vector3 target, float delta, float maxDistance)
        {
            Vector3 d = (target - p0).XZ().normalized;
            float distance = Mathf.Min(p0.DistanceXZ(target) + delta, maxDistance);
            return p0.XZ() + (d * distance);
        }

        public void CatchBattedBall(Vector3 pos, bool runningCatch, float maxTime, bool isAO)
        {
            // Read before the look-at action and Move are added, so CatchBall gets the start of
            // this plan.
            float idleTime = IdleTime;
            Vector3 currentPosition = FinalPosition;
            Vector3 destination = pos.XZ();

            if (runningCatch)
            {
                // 走りながらの場合はグラブ位置を考慮して移動する。
                Vector3 glovePosition = Mirror(MathUtils.LerpY(IngameConstants.RunningGlovePositions, pos.y));
                // Running: subtract the glove offset, rotated into the direction of travel, so the
                // glove rather than the body passes the ball.
                destination -= MathUtils.FromToRotationXZ(Vector3.forward, destination - currentPosition) * glovePosition;
            }
            else
            {
                Vector3 glovePosition = Mirror(MathUtils.LerpY(IngameConstants.GlovePositions, pos.y));
                // Standing: add a vector with the glove offset's horizontal length turned fully
                // toward destination, as 2π radians are allowed and the length change is 0.
                destination += Vector3.RotateTowards(glovePosition.XZ(), destination, 2 * Mathf.PI, 0);
            }

            ScheduleActionAfter(0, () =>
            {
                FielderPlayer.CatchBallLookAt(true);
            });
            // Walking is allowed, side steps for every role but P, and spine adjustment in
            // CatchBall for every role but C.
            Move(destination, maxTime, MaxBallFieldingSpeed, runningCatch, true, Role != PlayerRole.P);
            CatchBall(idleTime, maxTime, runningCatch, pos, Role != PlayerRole.C, false, isAO);
        }
        public void TryCatchBattedBall(Vector3 ballPosition, float time, bool isAirBall)
        {
            float startTime = IdleTime;
            // Farthest reach by time without stopping; destination goes BackupFieldingDistance
            // past the ball but no farther than that reach, and a catch is tried only if it ends
            // within TryCatchDistance of the ball.
            float movingDistance = LinearMovement.Create(time - startTime, MaxBallFieldingSpeed, Acceleration).Distance;
            Vector3 destination = GetTargetPosition(FinalPosition, ballPosition, Config.BackupFieldingDistance, movingDistance);
            bool runningCatch = ballPosition.DistanceXZ(destination) <= Config.TryCatchDistance;

            ScheduleActionAfter(0, () =>
            {
                FielderPlayer.CatchBallLookAt(true);
            });

            Move(destination, time, MaxBallFieldingSpeed, true, true, false);
            if (runningCatch)
            {
                CatchBall(startTime, time, true, ballPosition, false, false, isAirBall);
            }
            else
            {
                ScheduleActionAt(time, () =>
                {
                    FielderPlayer.CatchBallLookAt(false);
                });
            }
            // The popfly flag is cleared 0.2 s before the planned run ends.
            ScheduleActionAt(Mover.Duration - 0.2f, () =>
            {
                FielderPlayer.IsFieldingPopfly = false;
            });
        }

        public void BackupBattedBall(Vector3 backupPosition, float time, float catchTime = float.MaxValue)
        {
            float startTime = IdleTime;
            // Like TryCatchBattedBall but with a full-stop profile and no catch.
            float movingDistance = LinearMovement.Create(time - startTime, MaxBallFieldingSpeed, Acceleration, Deceleration).Distance;
            Vector3 destination = GetTargetPosition(FinalPosition, backupPosition, Config.BackupFieldingDistance, movingDistance);

            ScheduleActionAfter(0, () =>
            {
                FielderPlayer.CatchBallLookAt(true);
            });

            Move(destination, time, MaxBallFieldingSpeed, false, true, false);
            ScheduleActionAt(time, () =>
            {
                FielderPlayer.CatchBallLookAt(false);
            });
            ScheduleActionAt(Mover.Duration, () =>
            {
                FielderPlayer.IsFieldingPopfly = false;
            });

            if (catchTime < float.MaxValue)
            {
                // With a catchTime given, face the ball's position at the earlier of IdleTime and
                // MaxTurnTime plus MinReadyCatchTime before the catch.
                float rotateTime = Mathf.Min(catchTime - Config.MaxTurnTime - Config.MinReadyCatchTime, IdleTime);
                Mover.RotateTo(rotateTime, IngameSimulator.Instance.CurrentBall.Mover.GetPositionAtTime(rotateTime), true);
            }
        }

        public void CatchThrowedBall(Vector3 ballPosition, float catchTime, BaseFielding baseFielding)
        {
            float startTime = IdleTime;
            Vector3 currentPosition = FinalPosition;
            Vector3 destination = ballPosition.XZ();
            bool tag = baseFielding != null && baseFielding.tag;

            float movingTime = catchTime - startTime;
            float distance = currentPosition.DistanceXZ(destination);
            // Catch on the run when there is no time to stop at MaxSpeed, unless this is a tag
            // play.
            bool runningCatch = movingTime <= CalcMovingTime(distance, MaxSpeed) && !tag;

            Move(destination, catchTime, MaxSpeed, runningCatch, false, false);
            // First-base catch only for a standing, non-tag play at baseNumber 1 by the B1 role.
            CatchBall(startTime, catchTime, runningCatch, ballPosition, false, !runningCatch && baseFielding != null &&
                !baseFielding.tag && baseFielding.baseNumber == 1 && Role == PlayerRole.B1);

            if (tag)
            {
                Tag(baseFielding, catchTime);
            }
        }

        public void WalkTo(Vector3 target, float delay = 0.3f, bool rotateToHome = false)
        {
            Vector3 direction = (target - FinalPosition).normalized;
            float distance = target.DistanceXZ(FinalPosition);
            // The deadline is the full-stop time at MinWalkSpeed, counted from IdleTime after the
            // delay wait.
            float time = LinearMovement.Calc(distance, MinWalkSpeed, Acceleration, Deceleration).TotalTime;
            WaitFor(delay);
            if (rotateToHome)
            {
                // Faces the origin when rotateToHome is set, otherwise the target.
                Mover.RotateTo(Vector3.zero, false);
            }
            else
            {
                Mover.RotateTo(target, false);
            }
            Move(target, IdleTime + time, MinWalkSpeed, false, true, true);
            ScheduleActionAt(Mover.Duration, null);
        }

        public void EndFielding(Vector3 target, float elapsedTime)
        {
            // How far the plan reaches past elapsedTime: below zero the final move starts at once,
            // under 2 s it starts 0.3 s later, and from 2 s on nothing is added.
            float delay = IdleTime - elapsedTime;
            if (delay < 0.0f)
            {
                FinalMove(target, 2.8f, Acceleration);
            }
            else if (delay < 2.0f)
            {
                ScheduleActionAfter(0.3f, () =>
                {
                    FinalMove(target, 2.8f, Acceleration);
                });
            }
        }

        private void Tag(BaseFielding baseFielding, float catchTime)
        {
            // When baseRunningTime comes more than TagTime before baseFielding.time, no tag action
            // is scheduled and the fielder just holds until that time.
            if (baseFielding.baseRunningTime < baseFielding.time - Config.TagTime)
            {
                WaitUntil(baseFielding.time);
            }
            else
            {
                // Tag at the later of the catch and TagTime before baseRunningTime, or at the
                // catch when sb is set; e.g. catchTime 3, baseRunningTime 3.5 and TagTime 0.3 give
                // 3.2 and a hold until 3.5. The fielder faces the base numbered baseNumber - 1.
                float t = Mathf.Max(catchTime, baseFielding.baseRunningTime - Config.TagTime);
                float t2 = baseFielding.sb ? catchTime : t;
                ScheduleActionAt(t2, FielderPlayer.TagBase);
                Mover.RotateTo(t2 + 0.1f, IngameSimulator.Instance.GetBasePosition(baseFielding.baseNumber - 1), false);
                WaitUntil(t + Config.TagTime);
            }
        }

        public void BaseTouch(Vector3 pos, BaseFielding baseFielding)
        {
            float startTime = IdleTime;
            float catchTime = baseFielding.time;
            Vector3 currentPosition = FinalPosition;
            Vector3 destination = pos.XZ();

            float movingTime = catchTime - startTime;
            float distance = currentPosition.DistanceXZ(destination);
            // Same choice as CatchThrowedBall: overrun only when there is no time to stop and this
            // is not a tag play.
            bool runningCatch = movingTime <= CalcMovingTime(distance, MaxSpeed) && !baseFielding.tag;

            Move(destination, baseFielding.time, MaxSpeed, runningCatch, false, false);
            ScheduleActionAt(catchTime, null);

            if (baseFielding.tag)
            {
                Tag(baseFielding, catchTime);
            }
            else
            {
                WaitUntil(baseFielding.time);
            }
        }

        /// <summary>
        /// 指定位置のベースカバーに入る
        /// </summary>
        /// <param name="pos"></param>
        public void BaseCover(Vector3 pos)
        {
            float startTime = IdleTime;
            Vector3 currentPosition = FinalPosition;
            Vector3 destination = pos.XZ();

            float distance = currentPosition.DistanceXZ(destination);

            // 早めにつけられるなら間に合わせる
            float coverTime = CalcMovingTime(distance, MaxSpeed) + Config.BaseCoverMarginTime;
            Move(destination, startTime + coverTime, MaxSpeed, false, false, false);
            ScheduleActionAt(startTime + coverTime, null);
        }

        public void ThrowTo(BallField ballField, Vector3 target, float time, ThrowingStyle style,
            ThrowingParameters parameters, FielderSimulator targetFielder, float throwingCatchTime, BaseFielding baseFielding, float rotateDelay = 0.0f)
        {
            Mover.RotateTo(IdleTime + rotateDelay, target, false);
            if (baseFielding != null)
            {
                // When the ball reaches the base after the planned catch, the thrower holds for
                // the difference, plays TakeBall if that exceeds 0.3 s, and the catch moves later;
                // e.g. 4.0 against 3.4 holds 0.6 s.
                float waitTime = Mathf.Max(baseFielding.ballArrivalTime - throwingCatchTime, 0);
                if (waitTime > 0)
                {
                    if (waitTime > 0.3f)
                    {
                        ScheduleActionAfter(0, FielderPlayer.TakeBall);
                    }
                    WaitUntil(waitTime + IdleTime);
                    throwingCatchTime += waitTime;
                }
            }

            Vector3 throwPosition = Mover.GetPositionAt(IdleTime);
            Vector3 catchPosition = target.XZ();

            bool runningCatch = baseFielding != null && baseFielding.tag;
            float targetDistance = MathUtils.DistanceXZ(targetFielder.FinalPosition, target);

            // Places the receiver's remaining time between their overrun time (0) and full-stop
            // time (1), clamped by InverseLerp; below 0.8 the receiver catches on the run.
            float runningCatchRatio = Mathf.InverseLerp(
                targetFielder.CalcMinMovingTime(targetDistance, MaxSpeed),
                targetFielder.CalcMovingTime(targetDistance, MaxSpeed),
                throwingCatchTime - targetFielder.IdleTime);

            bool targetCatchBall = runningCatchRatio < 0.8f && !runningCatch;
            // A standing, non-tag catch by the B1 role uses the first-base glove position.
            bool useFirstBase = !targetCatchBall && !runningCatch && targetFielder.Role == PlayerRole.B1;

            float forwardAngle = MathUtils.AngleXZ(Vector3.forward, Mover.GetForwardAt(IdleTime));
            Vector3 glovePosition;
            if (useFirstBase)
            {
                glovePosition = IngameConstants.FirstBaseCatchPosition;
            }
            else if (targetCatchBall)
            {
                glovePosition = MathUtils.LerpY(IngameConstants.RunningGlovePositions, target.y);
            }
            else
            {
                glovePosition = MathUtils.LerpY(IngameConstants.GlovePositions, target.y);
            }

            // Throw and catch points get hand offsets rotated by the thrower's facing; the
            // receiver's is turned 180 degrees because they face the thrower, and each is mirrored
            // by its own player's hand.
            throwPosition += Quaternion.AngleAxis(forwardAngle, Vector3.up) * Mirror(style.ThrowPosition);
            catchPosition += Quaternion.AngleAxis(forwardAngle + 180, Vector3.up) * Mirror(glovePosition, targetFielder.Player.IsLeftHander);

            throwPosition.y -= Mover.FinalPosition.y;
            ThrowedBallPath ballPath = new ThrowedBallPath(ballField, throwPosition, catchPosition, time - style.Delay, parameters);
            Mover.TrimAfter(IdleTime);

            // The throw animation starts now; after style.Delay the receiver becomes
            // CurrentFielder.
            ScheduleActionAfter(0, () =>
            {
                FielderPlayer.Throw(style.Style);
            });
            ScheduleActionAfter(style.Delay, () =>
            {
                IngameSimulator.Instance.CurrentFielder = targetFielder;
            });

            Mover.WaitUntil(IdleTime);

            BallMover ballMover = IngameSimulator.Instance.CurrentBall.Mover;
            // The ball is registered with the thrower at 30% of the delay before IdleTime and at
            // IdleTime, then the throw path is appended.
            ballMover.CatchBy(FielderPlayer, IdleTime - (style.Delay * 0.3f), true);
            ballMover.CatchBy(FielderPlayer, IdleTime, false);
            ballMover.AddPath(ballPath, ballPath.Duration, 1.0f);

            // The receiver's move, catch with isThrowing set, and tag on tag plays are all planned
            // here.
            targetFielder.Move(target, throwingCatchTime, MaxSpeed, targetCatchBall, false, false);
            targetFielder.CatchBall(targetFielder.IdleTime, throwingCatchTime, targetCatchBall, catchPosition, false, useFirstBase, false, true);
            if (runningCatch)
            {
                targetFielder.Tag(baseFielding, throwingCatchTime);
            }
        }

        public void TakeBall()
        {
            // Faces the origin if still running, takes the ball when the run ends but at least 0.1
            // s from now, and reserves 1 s.
            RotateIfRunning(Vector3.zero);
            ScheduleActionAfter(Mathf.Max(0.1f, Mover.Duration - IdleTime), FielderPlayer.TakeBall);

            ScheduleActionAfter(1.0f, null);
        }
        public void FakeThrow(Vector3 target)
        {
            // Waits at least 0.3 s or until the run ends, turns to the target by then, fakes the
            // throw, and reserves 2 s.
            float waitTime = Mathf.Max(0.3f, Mover.Duration - IdleTime);
            Mover.RotateTo(IdleTime + waitTime, target, false);

            ScheduleActionAfter(waitTime, () =>
            {
                FielderPlayer.FakeThrow();
            });

            ScheduleActionAfter(2.0f, null);
        }

        public void FinalThrow(Vector3 target)
        {
            // Same pattern as FakeThrow with a 0.1 s minimum wait.
            float waitTime = Mathf.Max(0.1f, Mover.Duration - IdleTime);
            Mover.RotateTo(IdleTime + waitTime, target, false);

            ScheduleActionAfter(waitTime, () =>
            {
                FielderPlayer.FinalThrow();
            });

            ScheduleActionAfter(2.0f, null);
        }

        public override void Init(bool bunt)
        {
            // Only B1 and B3 advance on a bunt; every other role gets an advance of 0, and it is
            // set before base.Init runs.
            bool hasBunt = bunt && (Role == PlayerRole.B1 || Role == PlayerRole.B3);
            FielderPlayer.SetAdvance(Config.BuntFieldingAdvanceTo, hasBunt ? Config.BuntFieldingAdvance : 0.0f);
            base.Init(bunt);

            // Holds the plan and the mover's start at FieldingDelay, which keeps IsIdle true until
            // something is scheduled past it.
            WaitUntil(FieldingConfig.FieldingDelay);
            Mover.BeginTime = FieldingConfig.FieldingDelay;
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Stops looking at the ball after the base stop.
            FielderPlayer.CatchBallLookAt(false);
        }

        public class BaseFielding
        {
            // 送球の場合の送球ポジション
            public PlayerRole fielder;
            public float beginTime;
            public float throwingDistance;
            public float time;
            /// <summary>
            /// Tag compares baseRunningTime with time and catchTime to choose when to tag.
            /// </summary>
            public float baseRunningTime;

            // ゴール予定野手の到着予定時間。送球場合は送球時間も考慮する。（カバーは未考慮
            public float fielderArrivalTime;
            // ベース到着予定時間。タッチの場合はタッチ時間も考慮する。
            public float ballArrivalTime;
            /// <summary>
            /// baseNumber 1 allows the first-base catch; Tag faces the base numbered baseNumber -
            /// 1.
            /// </summary>
            public int baseNumber;
            public int runnerBaseNumber;
            public bool tag;
            public bool baseTouch;
            public bool relay;
            public float relayTime;
            /// <summary>
            /// When set, Tag fires at the catch instead of waiting for baseRunningTime.
            /// </summary>
            public bool sb;
        }
    }

    [System.Serializable]
    public class ThrowingStyle
    {
        public FielderPlayer.ThrowingStyles Style;
        public int MinDistance;
        public int MaxDistance;
        public Vector3 ThrowPosition;
        public float CatchHeight = 1.4f;
        public float TagHeight = 1.0f;
        public float Delay = 0.8f;
        public float Time;
        public bool ToRight = true;
        public bool ToLeft = true;
        public ThrowingParameters Parameters;

        /// <summary>
        /// Distance must lie between MinDistance and MaxDistance; a direction of 0 or less needs
        /// ToLeft and a positive one needs ToRight.
        /// </summary>
        public bool Matches(int distance, float direction)
        {
            if (MathUtils.Between(MinDistance, MaxDistance, distance))
            {
                if (direction <= 0 && ToLeft || direction > 0 && ToRight)
                {
                    return true;
                }
            }
            return false;
        }

        public float GetTime(float distance, ThrowingData throwingData)
        {
            // A positive fixed Time overrides throwingData; e.g. Delay 0.8 and Time 1.2 give 2.0.
            if (Time > 0)
            {
                return Delay + Time;
            }
            return Delay + throwingData.GetTime(distance);
        }

        public ThrowingParameters GetParameters(float distance, bool isTag, ThrowingData throwingData)
        {
            // Without fixed Parameters, they come from throwingData for the distance and the drop
            // from ThrowPosition.y to TagHeight on tags or CatchHeight otherwise; e.g. 1.4 - 1.8
            // gives -0.4.
            if (Parameters == null)
            {
                float targetHeight = isTag ? TagHeight : CatchHeight;
                return throwingData.GetParameters(distance, targetHeight - ThrowPosition.y);
            }
            return Parameters;
        }


    }

}
