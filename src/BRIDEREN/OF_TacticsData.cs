/*
 * Holds the tactics state for one block of league games: the schedule, the opponent, the ids of
 * the applied tactics, and the tactics catalogue with a usable flag on each entry.
 * OF_TacticsDataUtils.ConvertData fills every field. The formatting properties then build display
 * strings, and the tactics methods read or edit applyTactics. GetApplyTacticsPropertyInfos joins
 * applyTactics against propertyInfos by property id, so both lists must be filled before it is
 * called.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class OF_TacticsData
    {
        public string Round
        {
            get
            {
                // Inserts round into the localized template as argument {0}.
                return string.Format(Localization.Get("League_gameInfo_text01"), this.round);
            }
        }

        public string Time
        {
            get
            {
                // Each part is zero-padded to two digits; hour 9 and minute 5 give "09:05".
                return string.Format("{0:D2}:{1:D2}", this.hour, this.minute);
            }
        }

        public string MatchText
        {
            get
            {
                // matchFrom becomes {0} and matchTo becomes {1} in the localized template.
                return string.Format(Localization.Get("LeagueOperation_text02"), this.matchFrom, this.matchTo);
            }
        }

        public bool IsApplyTactics(int id)
        {
            return this.applyTactics.Contains(id);
        }

        /// <summary>
        /// Adds the id without checking whether it is already present, so calling it twice keeps
        /// two copies.
        /// </summary>
        public void AddTactics(int id)
        {
            this.applyTactics.Add(id);
        }

        public void RemoveTactics(int id)
        {
            this.applyTactics.Remove(id);
        }

        /// <summary>
        /// Treats the lists as equal when their counts match and every id in this list is found in
        /// the other, so order is ignored; [3,5] matches [5,3].
        /// </summary>
        public bool IsSameTactics(OF_TacticsData tacticsData)
        {
            bool result;
            if (this.applyTactics.Count != tacticsData.applyTactics.Count)
            {
                result = false;
            }
            else
            {
                using (List<int>.Enumerator enumerator = this.applyTactics.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        int item = enumerator.Current;
                        if (!tacticsData.applyTactics.Contains(item))
                        {
                            return false;
                        }
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns one entry per applied id, in applyTactics order, found by matching property.id;
        /// an id with no match adds null, and an empty applyTactics gives an empty list.
        /// </summary>
        public List<OF_TacticsPropertyInfo> GetApplyTacticsPropertyInfos()
        {
            List<OF_TacticsPropertyInfo> list = new List<OF_TacticsPropertyInfo>();
            if (this.applyTactics.Count > 0)
            {
                using (List<int>.Enumerator enumerator = this.applyTactics.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        int id = enumerator.Current;
                        list.Add(this.propertyInfos.Find((OF_TacticsPropertyInfo p) => p.property.id == id));
                    }
                }
            }
            return list;
        }

        public OfficialLeagueSeries series;

        public int round;

        public int hour;

        public int minute;

        public int matchFrom;

        public int matchTo;

        public bool nextMatch;

        public List<long> gameIds;

        public string otherTeamName;

        public int otherTP;

        public int otherRank;

        public TeamOrigin otherTeamOrigin;

        /// <summary>
        /// Ids of the tactics in effect for this block; starts empty and is replaced by
        /// ConvertData.
        /// </summary>
        public List<int> applyTactics = new List<int>();

        /// <summary>
        /// Every tactic offered for this block with its usable flag; lookups by id read property,
        /// so each entry needs a non-null property.
        /// </summary>
        public List<OF_TacticsPropertyInfo> propertyInfos = new List<OF_TacticsPropertyInfo>();
    }
}
