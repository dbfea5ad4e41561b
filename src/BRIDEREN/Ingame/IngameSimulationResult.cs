using System.Collections.Generic;
using UnityEngine;
using BRIDEREN.Simulation;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// What IngameSimulator worked out for one batted ball: the path, who fields it, the base
    /// plays and the runners' plans.
    /// </summary>
    public class IngameSimulationResult
    {
        public BattedBallPath BallPath;
        public List<CatchPrediction> CatchPredictions;
        public List<RunnerSimulator.BaseRunning> BaseRunnings;
        public List<FielderSimulator.BaseFielding> BaseFieldings;
        public bool IsAirOut;
        public bool IsInfieldFly;
        public bool IsRelayEnd;
        public int HitBase;
        public PlayerRole BattedBallFielder;
        public Vector3 Position;
        public float TimeCatch;
    }
}
