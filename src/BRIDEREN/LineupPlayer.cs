/*
 * One player's slot in a lineup, plus static helpers that work on lists of slots. Lookups find the
 * first slot by player ID, position or order. EqualsLineup compares two lists without regard to
 * their order. FindInvalidPositionPlayer checks each slot against the player's positions through
 * LineupPositionUtils.IsFit. FillEmptyLineupPlayers adds a placeholder for every LineupOrder that
 * has no slot.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class LineupPlayer
    {
        [JsonProperty("pid")]
        public long playerId;
        [JsonProperty("lps")]
        public LineupPosition lineupPosition;
        [JsonProperty("lod")]
        public LineupOrder lineupOrder;
        [JsonProperty("poi")]
        public long playerOriginId;

        /// <summary>
        /// Not serialized; a flag kept only on the client.
        /// </summary>
        [JsonIgnore]
        public bool penalty;

        /// <summary>
        /// A shallow copy; Lineup.CopyLineupPlayers uses it to clone a whole lineup.
        /// </summary>
        public LineupPlayer Copy()
        {
            return (LineupPlayer)MemberwiseClone();
        }

        // ラインナップ（LineupPosition : playerId）から指定プレイヤーのLineupPositionを取得
        public static LineupPosition? GetLineupPosition(List<LineupPlayer> lineupPlayers, long playerNum)
        {
            var lineupPlayer = lineupPlayers.Find(p => p.playerId == playerNum);
            // Null when the player ID is absent.
            return lineupPlayer == null ? (LineupPosition?)null : lineupPlayer.lineupPosition;
        }

        public static LineupPosition? GetLineupPosition(List<LineupPlayer> lineupPlayers, Player player)
        {
            return GetLineupPosition(lineupPlayers, player.id);
        }

        // ラインナップ（LineupPosition : playerId）から指定ポジションのPlayerIdを取得
        public static long? GetLineupPlayerNum(List<LineupPlayer> lineupPlayers, LineupPosition position)
        {
            var lineupPlayer = lineupPlayers.Find(p => p.lineupPosition == position);
            // Returns 0 when no slot holds the position, so the nullable result is never null.
            return lineupPlayer == null ? 0 : lineupPlayer.playerId;
        }

        public static long? GetLineupPlayerNum(List<LineupPlayer> lineupPlayers, LineupOrder lineupOrder)
        {
            var lineupPlayer = lineupPlayers.Find(p => p.lineupOrder == lineupOrder);
            // Same rule: 0 when the order is empty.
            return lineupPlayer == null ? 0 : lineupPlayer.playerId;
        }

        /// <summary>
        /// True when both lists have the same size and each slot in list2 has a slot in list1 with
        /// the same player, order and position, in any order. For example, [A:1/C, B:2/SS] equals
        /// [B:2/SS, A:1/C], but moving A to B1 makes them differ.
        /// </summary>
        public static bool EqualsLineup(List<LineupPlayer> list1, List<LineupPlayer> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            foreach (var listItem2 in list2)
            {
                var matchItem = list1.Find(lp => lp.playerId == listItem2.playerId);
                if (matchItem == null
                    || matchItem.lineupOrder != listItem2.lineupOrder
                    || matchItem.lineupPosition != listItem2.lineupPosition)
                {
                    return false;
                }
            }

            return true;
        }

        // 守備位置に合致していない選手を集める
        public static List<LineupPlayer> FindInvalidPositionPlayer(List<LineupPlayer> lineupPlayers)
        {
            var invalidList = new List<LineupPlayer>();

            foreach (var lineupPlayer in lineupPlayers)
            {
                var player = CommonData.FindPlayer(lineupPlayer.playerId);
                if (player == null)
                {
                    continue;
                }

                if (!LineupPositionUtils.IsFit(lineupPlayer.lineupPosition, player))
                {
                    invalidList.Add(lineupPlayer);
                }
            }

            return invalidList;
        }

        // 足りない打順は追加して、守備位置も割り当てる
        public static void FillEmptyLineupPlayers(List<LineupPlayer> lineupPlayers)
        {
            foreach (LineupOrder lineupOrder in Enum.GetValues(typeof(LineupOrder)))
            {
                var lineupPlayer = lineupPlayers.Find(lp => lp.lineupOrder == lineupOrder);
                if (lineupPlayer != null)
                {
                    continue;
                }

                var defaultPosition = lineupOrder.GetLineupPosition();
                var emptyLineupPlayer = new LineupPlayer();
                emptyLineupPlayer.lineupOrder = lineupOrder;

                if (defaultPosition != null)
                {
                    emptyLineupPlayer.lineupPosition = defaultPosition.Value;
                }
                else
                {
                    // If every batter position is taken, the placeholder keeps the default
                    // LineupPosition value.
                    foreach (var position in LineupPositionUtils.Batters)
                    {
                        if (position == LineupPosition.BP)
                        {
                            continue;
                        }
                        // The list grows inside the outer loop, so a position given to an earlier
                        // placeholder is already taken for the next one.
                        var batterLineupPlayer = lineupPlayers.Find(lp => lp.lineupPosition == position);
                        if (batterLineupPlayer == null)
                        {
                            emptyLineupPlayer.lineupPosition = position;
                            break;
                        }
                    }
                }
                lineupPlayers.Add(emptyLineupPlayer);
            }
        }
    }
}
