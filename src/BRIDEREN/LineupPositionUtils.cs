/*
 * Decides whether a player suits a lineup position and gives each position's localized
 * record-sheet label. The IsFit overloads narrow step by step: a Player gives its PlayerOrigin,
 * the origin gives a main and an optional sub position, and each of these is checked against the
 * slot. Batters and Pitchers are filled once from attribute markers on the LineupPosition fields.
 */
using System;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    // 選手の所属ポジションによる適正か否か
    public static class LineupPositionUtils
    {
        /// <summary>
        /// Built once at type load from attribute-marked enum fields; the membership tests search
        /// these arrays.
        /// </summary>
        public static readonly LineupPosition[] Batters = BatterAttribute.Select<LineupPosition>();
        public static readonly LineupPosition[] Pitchers = PitcherAttribute.Select<LineupPosition>();

        // 打者かどうか
        public static bool IsBatter(this LineupPosition code)
        {
            return Array.IndexOf(Batters, code) >= 0;
        }

        // 投手かどうか
        public static bool IsPitcher(this LineupPosition code)
        {
            return Array.IndexOf(Pitchers, code) >= 0;
        }

        /// <summary>
        /// Fielding and pitching slots need the exact matching position. DH and pinch-hitter (BP)
        /// slots accept any batter position. Any other code is never a fit.
        /// </summary>
        public static bool IsFit(this LineupPosition code, Position position)
        {
            switch (code)
            {
                case LineupPosition.C:  return position == Position.C;
                case LineupPosition.B1: return position == Position.B1;
                case LineupPosition.B2: return position == Position.B2;
                case LineupPosition.B3: return position == Position.B3;
                case LineupPosition.SS: return position == Position.SS;
                case LineupPosition.LF: return position == Position.LF;
                case LineupPosition.CF: return position == Position.CF;
                case LineupPosition.RF: return position == Position.RF;
                case LineupPosition.DH: return position.IsBatter();
                case LineupPosition.BP: return position.IsBatter();
                case LineupPosition.SP: return position == Position.SP;
                case LineupPosition.RP: return position == Position.RP;
                case LineupPosition.CL: return position == Position.CL;
                default: return false;
            }
        }

        /// <summary>
        /// Falls back to the sub position. For example, a player with main SS and sub B2 fits a B2
        /// slot; with no sub position the check ends false.
        /// </summary>
        public static bool IsFit(this LineupPosition code, Position mainPosition, Position? subPosition)
        {
            if (IsFit(code, mainPosition))
            {
                return true;
            }

            if (subPosition != null)
            {
                return IsFit(code, subPosition.Value);
            }

            return false;
        }

        /// <summary>
        /// A null origin is never a fit.
        /// </summary>
        public static bool IsFit(this LineupPosition code, PlayerOrigin playerOrigin)
        {
            if (playerOrigin != null)
            {
                return IsFit(code, playerOrigin.mainPosition, playerOrigin.subPosition);
            }
            return false;
        }

        /// <summary>
        /// A null player is never a fit; a null PlayerOrigin is handled by the next overload down.
        /// </summary>
        public static bool IsFit(this LineupPosition code, Player player)
        {
            if (player != null)
            {
                return IsFit(code, player.PlayerOrigin);
            }
            return false;
        }

        /// <summary>
        /// Maps each position to its record-paper label key. Pitching slots use
        /// start/reliever/close keys and BP uses the pinch-hit key. Unlisted codes return null.
        /// </summary>
        public static string RecordPosition(this LineupPosition code)
        {
            switch (code)
            {
                case LineupPosition.C:
                    return Localization.Get("ingame_recordPaper_position_c");
                case LineupPosition.B1:
                    return Localization.Get("ingame_recordPaper_position_1b");
                case LineupPosition.B2:
                    return Localization.Get("ingame_recordPaper_position_2b");
                case LineupPosition.B3:
                    return Localization.Get("ingame_recordPaper_position_3b");
                case LineupPosition.SS:
                    return Localization.Get("ingame_recordPaper_position_ss");
                case LineupPosition.LF:
                    return Localization.Get("ingame_recordPaper_position_lf");
                case LineupPosition.CF:
                    return Localization.Get("ingame_recordPaper_position_cf");
                case LineupPosition.RF:
                    return Localization.Get("ingame_recordPaper_position_rf");
                case LineupPosition.DH:
                    return Localization.Get("ingame_recordPaper_position_dh");
                case LineupPosition.SP:
                    return Localization.Get("ingame_recordPaper_position_start");
                case LineupPosition.RP:
                    return Localization.Get("ingame_recordPaper_position_reliever");
                case LineupPosition.CL:
                    return Localization.Get("ingame_recordPaper_position_close");
                case LineupPosition.BP:
                    return Localization.Get("ingame_recordPaper_position_ph");
                default:
                    return null;
            }
        }
    }
}
