/*
 * Metadata attached to each result code field and read by reflection; AB defaults to true unless a
 * field sets it.
 */
using System;

namespace BRIDEREN {
    [AttributeUsage(AttributeTargets.Field)]
    public class PaResultCodeAttribute : Attribute {
        public BattedBallType BattedBall;
        public int Hit;
        public int Out;
        public bool Walk;
        public bool SO;
        public bool Error;
        public bool Foul;
        public bool AB = true;
    }
}
