/*
 * Answers questions about a plate appearance result code by reading the PaResultCodeAttribute on
 * the enum field of the same name. Each predicate looks the attribute up again by reflection, so
 * every code passed in must be a named member carrying that attribute.
 */
using System;
using System.Reflection;

namespace BRIDEREN {
    public static class PaResultCodeUtils {
        /// <summary>
        /// Finds the enum field by the code's name; a value with no named field makes the lookup
        /// throw, and a field without the attribute yields null, which the callers dereference.
        /// </summary>
        private static PaResultCodeAttribute GetAttribute(PaResultCode code) {
            return Attribute.GetCustomAttribute(typeof(PaResultCode).GetField(code.ToString()),
                typeof(PaResultCodeAttribute)) as PaResultCodeAttribute;
        }

        /// <summary>
        /// SH and SF count as positive whatever their Out value; every other code is positive only
        /// when its Out value is zero.
        /// </summary>
        public static bool IsPositiveToOffense(this PaResultCode code) => code == PaResultCode.SH || code == PaResultCode.SF || GetAttribute(code).Out == 0;

        public static bool IsAB(this PaResultCode code) => GetAttribute(code).AB;

        public static int GetHitBase(this PaResultCode code) => GetAttribute(code).Hit;
        public static bool IsH(this PaResultCode code) => GetAttribute(code).Hit > 0;
        /// <summary>
        /// Hit values above 1 count as extra base; exactly 4 counts as a home run.
        /// </summary>
        public static bool IsXbh(this PaResultCode code) => GetAttribute(code).Hit > 1;
        public static bool IsHR(this PaResultCode code) => GetAttribute(code).Hit == 4;

        public static bool IsB(this PaResultCode code) => GetAttribute(code).Walk;
        /// <summary>
        /// Unlike IsB, which reads the Walk flag, only the BB and IBB codes qualify here.
        /// </summary>
        public static bool IsBB(this PaResultCode code) => code == PaResultCode.BB || code == PaResultCode.IBB;

        public static bool IsOut(this PaResultCode code) => GetAttribute(code).Out > 0;
        public static bool IsAO(this PaResultCode code) => GetAttribute(code).Out > 0 &&
                                                            (GetAttribute(code).BattedBall == BattedBallType.Fly ||
                                                            GetAttribute(code).BattedBall == BattedBallType.PopFly ||
                                                            GetAttribute(code).BattedBall == BattedBallType.Liner);
        public static bool IsE(this PaResultCode code) => GetAttribute(code).Error;
        public static bool IsSO(this PaResultCode code) => GetAttribute(code).SO;
        /// <summary>
        /// Any Out value of 2 or more counts, so a code with 3 outs also qualifies.
        /// </summary>
        public static bool IsDP(this PaResultCode code) => GetAttribute(code).Out >= 2;
        public static bool IsSH(this PaResultCode code) => code == PaResultCode.SHE ||
                                                            code == PaResultCode.SH ||
                                                            code == PaResultCode.SHFC;
        public static bool IsFoulFly(this PaResultCode code) => GetAttribute(code).Foul;

        public static bool IsBatted(this PaResultCode code) => GetAttribute(code).BattedBall != BattedBallType.None;
        public static BattedBallType GetBattedBallType(this PaResultCode code) => GetAttribute(code).BattedBall;
        public static bool IsGrounder(this PaResultCode code) => GetBattedBallType(code) == BattedBallType.Grounder;
        public static bool IsLiner(this PaResultCode code) => GetBattedBallType(code) == BattedBallType.Liner;
        public static bool IsFly(this PaResultCode code) => GetBattedBallType(code) == BattedBallType.Fly;
        public static bool IsPopFly(this PaResultCode code) => GetBattedBallType(code) == BattedBallType.PopFly;
        public static bool IsPositiveToOffensePlayView(this PaResultCode code) => code.IsB() || code.IsH();
    }
}
