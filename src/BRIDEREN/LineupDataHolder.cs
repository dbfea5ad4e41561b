/*
 * Holds one team's stored lineup, its players and a per-condition skill list for a UI component,
 * and can hand out a LineupBuilder for editing. When Initialize(replacement) sets Replacement,
 * most getters and methods forward to that other holder, so this component mirrors it;
 * RefreshPlayers returns instead of forwarding. Without a replacement, Initialize(team, type) runs
 * first and SetLineup then fills the lineup, players and skills. CreateBuilder or ResetBuilder
 * then makes the working copy that Lineup, Players, AllLineupSkills and TeamPower prefer over the
 * stored data.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;
using BRIDEREN;

namespace BRIDEREN
{
    public class LineupDataHolder : MonoBehaviour
    {
        private Lineup lineup;
        private LineupType lineupType;
        private LineupBuilder builder = null;
        private Team team;
        /// <summary>
        /// One entry per game-data skill condition, built by InitLineup and passed to new builders
        /// as their skill list.
        /// </summary>
        private List<LineupSkill> allLineupSkills = new List<LineupSkill>();
        private List<Player> players = new List<Player>();

        public Team Team
        {
            get { return Replacement != null ? Replacement.Team : team; }
        }

        /// <summary>
        /// Always the stored lineup, even while a builder holds edits.
        /// </summary>
        public Lineup OriginalLineup
        {
            get { return Replacement != null ? Replacement.OriginalLineup : lineup; }
        }

        /// <summary>
        /// Prefers the builder's working copy over the stored lineup.
        /// </summary>
        public Lineup Lineup
        {
            get { return Replacement != null ? Replacement.Lineup : Builder != null ? Builder : lineup; }
        }

        public LineupType LineupType
        {
            get { return Replacement != null ? Replacement.LineupType : lineupType; }
        }

        public List<LineupSkill> AllLineupSkills
        {
            get { return Replacement != null ? Replacement.AllLineupSkills : Builder != null ? Builder.allLineupSkills : allLineupSkills; }
        }

        public List<Player> OriginalPlayers
        {
            get { return Replacement != null ? Replacement.OriginalPlayers : players; }
        }

        public List<Player> Players
        {
            get { return Replacement != null ? Replacement.Players : Builder != null ? Builder.players : players; }
        }

        /// <summary>
        /// The setter writes the local field even when a Replacement exists, while the getter keeps
        /// returning the Replacement's builder.
        /// </summary>
        public LineupBuilder Builder
        {
            get { return Replacement != null ? Replacement.Builder : builder; }
            set { builder = value; }
        }

        public LineupDataHolder Replacement { get; private set; }

        public int TeamPower
        {
            get
            {
                if (Replacement != null)
                    return Replacement.TeamPower;

                if (Builder != null)
                    return Builder.TeamPower;
                // Without a builder, sums each stored player's PP at its lineup position; a player
                // not placed in the lineup passes a null position.
                int total = 0;
                foreach (Player player in players)
                {
                    LineupPosition? lineupPosition = lineup.GetLineupPosition(player.id);
                    total += player.GetPP(lineupPosition);
                }
                return total;
            }
        }

        public bool IsDirty
        {
            get
            {
                if (Replacement != null)
                    return Replacement.IsDirty;

                // Dirty means the builder's filled slots differ from the stored lineup's; with no
                // builder nothing can be dirty.
                if (Builder != null)
                    return !Builder.EqualsLineup(lineup.lineupPlayers);

                return false;
            }
        }

        /// <summary>
        /// Clears local state and keeps only the lineup type, so everything else is read from the
        /// other holder.
        /// </summary>
        public void Initialize(LineupDataHolder replacement)
        {
            lineup = null;
            lineupType = replacement.LineupType;
            builder = null;
            team = null;
            allLineupSkills = new List<LineupSkill>();
            players = new List<Player>();
            Replacement = replacement;
        }

        public void Initialize(Team team, LineupType lineupType)
        {
            lineup = null;
            this.lineupType = lineupType;
            builder = null;
            this.team = team;
            allLineupSkills = new List<LineupSkill>();
            players = new List<Player>();
            Replacement = null;
        }

        public void SetLineup(Lineup lineup)
        {
            if (Replacement != null)
            {
                Replacement.SetLineup(lineup);
                return;
            }

            InitLineup(lineup, CommonData.FindPlayers(lineup));
        }

        public void SetLineup(Lineup lineup, List<Player> players)
        {
            if (Replacement != null)
            {
                Replacement.SetLineup(lineup, players);
                return;
            }

            InitLineup(lineup, lineup.CollectPlayers(players));
        }

        private void InitLineup(Lineup lineup, List<Player> players)
        {
            this.lineup = lineup;
            this.players = players;

            // For each game-data condition the stored skill with the same code is reused, and only
            // missing ones are computed from the stored slots; a null lineup leaves the list
            // empty.
            allLineupSkills.Clear();
            if (lineup != null)
            {
                foreach (var condition in CommonData.gameData.lineupSkillConditions)
                {
                    LineupSkill lineupSkill = null;
                    if (lineup.skills != null)
                        lineupSkill = lineup.skills.Find((e) => { return e.skillCode == condition.code; });
                    if (lineupSkill == null)
                        lineupSkill = LineupBuilder.CreateOrderSkill(condition, lineup.lineupType, lineup.lineupPlayers, players);

                    allLineupSkills.Add(lineupSkill);
                }
            }

            // An existing builder is rebuilt so it reflects the new lineup rather than the old
            // one.
            if (Builder != null)
                CreateBuilder();
        }

        public LineupBuilder CreateBuilder()
        {
            if (Replacement != null)
                return Replacement.CreateBuilder();
            // Needs Initialize(team, type) and SetLineup first, since it reads team and the stored
            // lineup.
            builder = new LineupBuilder(team.preferedTeam.Value, LineupType, lineup, players, allLineupSkills);
            return builder;
        }

        public LineupBuilder ResetBuilder()
        {
            if (Replacement != null)
                return Replacement.ResetBuilder();

            // Keeps an unchanged builder; a dirty one is replaced by a fresh copy of the stored
            // lineup, which discards its edits.
            if (IsDirty || builder == null)
                builder = new LineupBuilder(team.preferedTeam.Value, LineupType, lineup, players, allLineupSkills);
            return builder;
        }

        public void RefreshPlayers()
        {
            if (Replacement != null)
                return;

            // Only the signed-in user's own team reloads players; the builder then clears slots
            // whose player is gone.
            if (CommonData.user != null && CommonData.user.id == team.userId)
            {
                SetPlayers(CommonData.FindPlayers(lineup));
                if (Builder != null)
                    Builder.RefreshPlayers();
            }
        }

        public void SetPlayers(List<Player> players)
        {
            if (Replacement != null)
            {
                Replacement.SetPlayers(players);
                return;
            }

            this.players = players;
        }

        public void OpenTPDetailPopup()
        {
            if (Replacement != null)
            {
                Replacement.OpenTPDetailPopup();
                return;
            }

            UIManager.Instance.Popup<LineupTPDetailPopup>().Open(Builder);
        }

        public void OpenStatusPopup()
        {
            if (Replacement != null)
            {
                Replacement.OpenStatusPopup();
                return;
            }

            UIManager.Instance.Popup<LineupStatusPopup>().Open(Players);
        }

        public void OpenOrderSkillPopup()
        {
            if (Replacement != null)
            {
                Replacement.OpenOrderSkillPopup();
                return;
            }

            UIManager.Instance.Popup<LineupSkillPopup>().Open(this, null);
        }

        public PlayerAbility GetDefaultAbility(Player player)
        {
            if (Replacement != null)
                return Replacement.GetDefaultAbility(player);

            if (Builder != null)
                return Builder.GetDefaultAbility(player);
            // Without a builder, the default ability uses grade S.
            return player.GetDefaultAbility(PositionGrade.S);
        }

        public PlayerAbility GetLineupAbility(Player player)
        {
            if (Replacement != null)
                return Replacement.GetLineupAbility(player);

            if (Builder != null)
                return Builder.GetLineupAbility(player);

            // Grade S applies unless the player sits in a stored slot, in which case the grade for
            // that slot's position is used.
            var positionGrade = PositionGrade.S;

            var lineupPlayer = lineup.GetLineupPlayer(player.id);
            if (lineupPlayer != null)
                positionGrade = player.PlayerOrigin.GetPositionGrade(lineupPlayer.lineupPosition);

            return player.GetLineupAbility(positionGrade);
        }

        public Player FindPlayer(long playerId)
        {
            // Searches Players, so it uses the builder's list when a builder exists.
            return Players.Find((p) => { return p.id == playerId; });
        }
    }
}
