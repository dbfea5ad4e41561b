/*
 * Converts lineup positions to in-game positions and tests whether a position is one of the eight
 * fielders.
 */
using System;

namespace BRIDEREN {
    public static class IngamePositionUtils {
        /// <summary>
        /// This public array is read on every IsFielder call; P and DH are not in it, so neither
        /// counts as a fielder.
        /// </summary>
        public static IngamePosition[] Fielders = new[] {
            IngamePosition.C,
            IngamePosition.B1,
            IngamePosition.B2,
            IngamePosition.B3,
            IngamePosition.SS,
            IngamePosition.LF,
            IngamePosition.CF,
            IngamePosition.RF,
        };

        /// <summary>
        /// Maps each of the nine listed lineup positions to the matching in-game position; every
        /// other value falls to P.
        /// </summary>
        public static IngamePosition FromLineupPosition(LineupPosition position) {
            switch (position) {
                case LineupPosition.C:
                    return IngamePosition.C;
                case LineupPosition.B1:
                    return IngamePosition.B1;
                case LineupPosition.B2:
                    return IngamePosition.B2;
                case LineupPosition.B3:
                    return IngamePosition.B3;
                case LineupPosition.SS:
                    return IngamePosition.SS;
                case LineupPosition.LF:
                    return IngamePosition.LF;
                case LineupPosition.CF:
                    return IngamePosition.CF;
                case LineupPosition.RF:
                    return IngamePosition.RF;
                case LineupPosition.DH:
                    return IngamePosition.DH;
                default:
                    return IngamePosition.P;
            }
        }

        /// <summary>
        /// Scans Fielders with Array.IndexOf, so C through RF return true and every other position
        /// returns false.
        /// </summary>
        public static bool IsFielder(this IngamePosition position) {
            return Array.IndexOf(Fielders, position) >= 0;
        }
    }
}
