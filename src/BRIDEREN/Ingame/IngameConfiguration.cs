using System.Collections.Generic;
using UnityEngine;
using BRIDEREN.Simulation;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// Tunables of the batted-ball staging. Times are in seconds from the start of the play (or
    /// durations), distances and heights in metres, speeds in m/s, angles in degrees.
    /// </summary>
    public class IngameConfiguration
    {
        public float SimulationTimeStep = 0.02f;
        public float TagTime = 0.3f;
        public float HomeCameraChangeTime = 1.5f;

        // 捕球判定
        public float MaxCatchableHeight = 2.5f;
        public float MaxLinerAngle = 15.0f;
        public float MinSafeLinerCatchHeight = 0.5f;
        public float GrounderMaxWaitTime = 1.0f;
        public float NearGloveDistance = 0.05f;
        public float AdjustGoFielderTimeMax = 2.0f;
        public float AdjustGoFielderTimeDiff = 0.3f;
        public float MaxNearAoTime = 0.5f;
        public float InfieldFlyMinTime = 2.5f;
        public float InfieldFlyMinAngle = 45.0f;
        public float StandAngle = 30.0f;
        public float NearFenceDistance = 3.0f;
        public float NoOverrunFenceDistance = 5.0f;

        // 捕球動作
        public float NormalCatchDelay = 0.3f;
        public float LowCatchDelay = 0.5f;
        public float LowCatchHeight = 0.5f;
        public float CatchWaitTime = 0.3f;
        public float MinReadyCatchTime = 0.3f;
        public float MaxReadyCatchTime = 0.8f;
        public float MaxTurnTime = 0.3f;
        public float NoTurnDistance = 1.0f;
        public float MaxSideStepSpeed = 3.0f;
        public float MaxBackwardSideStepSpeed = 2.0f;
        public float SideStepTurnAngle = 60.0f;
        public float SideStepTime = 0.5f;

        // カバー・バックアップ
        public float NearCatchTimeGap = 0.5f;
        public float BackupFieldingTimeGap = 1.5f;
        public float BackupCatchTimeGap = 0.5f;
        public float BackupFieldingDistance = 5.0f;
        public float InfielderTryCatchDistance = 3.0f;
        public float TryCatchDistance = 1.5f;
        public float BaseCoverMarginTime = 0.5f;

        // 送球・中継
        public float MinRelayDistance = 10.0f;
        public float RelayAdvantageTime = 0.2f;
        public float MaxNoRelayDistance = 70.0f;

        // 進塁判断
        public float MaxOfExtraBaseAttemptTime = 1.0f;
        public float MaxIfExtraBaseAttemptTime = 0.5f;
        public float MaxBaseFieldingAttemptTime = 0.5f;
        public float FieldersChoiceTime = 0.0f;
        public float HitExtraBaseAttemptWaitTime = 1.0f;

        // 走塁
        public float MaxHeadFirstSlideTime = 0.3f;
        public float MaxSlideBallDistance = 10.0f;
        public float MinRetouchCatchWaitTime = 0.3f;

        // バント守備: 一塁手・三塁手が BuntFieldingAdvanceTo に向かって前進する距離
        public float BuntFieldingAdvance = 0.0f;
        public Vector3 BuntFieldingAdvanceTo = Vector3.zero;

        public StealBaseConfiguration StealBase = new StealBaseConfiguration();
        public ThrowingConfiguration Throwing = new ThrowingConfiguration();

        private FieldingConfiguration fielding = new FieldingConfiguration();
        private Dictionary<PlayerRole, RunningConfiguration> runnings = new Dictionary<PlayerRole, RunningConfiguration>
        {
            { PlayerRole.BT, new RunningConfiguration { BaseRunningTimes = new[] { 0.0f, 4.3f, 8.0f, 11.7f, 15.4f } } },
            { PlayerRole.R1, new RunningConfiguration { BaseRunningTimes = new[] { 0.0f, 1.0f, 4.0f, 7.7f, 11.4f } } },
            { PlayerRole.R2, new RunningConfiguration { BaseRunningTimes = new[] { 0.0f, 0.0f, 1.0f, 4.0f, 7.7f } } },
            { PlayerRole.R3, new RunningConfiguration { BaseRunningTimes = new[] { 0.0f, 0.0f, 0.0f, 1.0f, 4.0f } } },
        };

        public FieldingConfiguration GetFieldingConfiguration(PlayerRole role)
        {
            return fielding;
        }

        public RunningConfiguration GetRunningConfiguration(PlayerRole role)
        {
            return runnings[role];
        }

        /// <summary>
        /// The configuration has no data file: the defaults above are the settings.
        /// </summary>
        public static IngameConfiguration Load()
        {
            return new IngameConfiguration();
        }

        public class StealBaseConfiguration
        {
            /// <summary>
            /// How long before the pitch reaches the plate the stealing runner leaves, by his base
            /// (index 1 to 3).
            /// </summary>
            public float[] EarlyRunningTime = { 0.0f, 1.3f, 1.2f, 1.0f };
            public float SafeEarlyRunningTime = 0.3f;
            public float MinCatcherIdleTime = 0.2f;
        }

        public class ThrowingConfiguration
        {
            /// <summary>
            /// Names the throwing tables (ThrowingTime{N} and Throwing{N}) and caps the throwing
            /// speed in km/h.
            /// </summary>
            public int MaxThrowingSpeed = 120;

            public ThrowingStyle CatcherThrowing = new ThrowingStyle
            {
                Style = FielderPlayer.ThrowingStyles.Hard,
                MinDistance = 3,
                MaxDistance = 100,
                ThrowPosition = new Vector3(0.3f, 1.4f, 0.0f),
                Delay = 0.4f,
            };

            /// <summary>
            /// Styles by distance: the throwing tables hold 3 to 125 m, which takes in every throw
            /// from inside the fence (122 m at its deepest); shorter distances are not thrown.
            /// </summary>
            public List<ThrowingStyle> Styles = new List<ThrowingStyle>
            {
                new ThrowingStyle
                {
                    Style = FielderPlayer.ThrowingStyles.UnderToss,
                    MinDistance = 3,
                    MaxDistance = 15,
                    ThrowPosition = new Vector3(0.3f, 1.4f, 0.2f),
                    Delay = 0.4f,
                },
                new ThrowingStyle
                {
                    Style = FielderPlayer.ThrowingStyles.Normal,
                    MinDistance = 16,
                    MaxDistance = 125,
                    ThrowPosition = new Vector3(0.3f, 1.4f, 0.0f),
                    Delay = 0.8f,
                },
            };

            /// <summary>
            /// Launch speed in km/h for a throw of this distance (m): 100 km/h plus 0.3 per
            /// metre, up to MaxThrowingSpeed. Never 15, where a throw has no spin.
            /// </summary>
            public float GetThrowingSpeed(float distance)
            {
                return Mathf.Min(100.0f + 0.3f * distance, MaxThrowingSpeed);
            }

            /// <summary>
            /// The style for a throw of this distance in this direction (signed degrees), or
            /// null when none is set for it.
            /// </summary>
            public ThrowingStyle Get(float distance, float direction)
            {
                int intDistance = Mathf.RoundToInt(distance);
                return Styles.Find(s => s.Matches(intDistance, direction));
            }

            /// <summary>
            /// Release delay plus flight time of a throw of this distance; a distance without a
            /// style is timed as a normal throw.
            /// </summary>
            public float GetThrowingTime(float distance, ThrowingData throwingData)
            {
                ThrowingStyle style = Get(distance, 0.0f) ?? Styles[Styles.Count - 1];
                return style.GetTime(distance, throwingData);
            }
        }
    }
}
