/*
 * Holds a simplified game as exchanged in JSON: settings, both lineups and teams, power figures,
 * plate appearances, the current state and the final result. Derived properties search both
 * lineups for a player, filter home runs by side, and pick the winner and the winning, losing and
 * save pitchers from line scores and pitcher decisions. Several of them compare
 * CommonData.team.userId with the team user ids to tell the user's side from the other.
 * CreateMovie builds a fixed demo game from CommonData.players and leaves result null, which every
 * property that reads result needs to be set.
 */
using System.Collections.Generic;
using Valvador.LitJson;

using UnityEngine;

namespace BRIDEREN
{
    [JsonAutoDetect( Property = false )]
    public class SimpleIngame
    {
        [JsonProperty( "set" )]
        public SimulationGameSetting setting = new SimulationGameSetting(); // ほとんど未使用
        [JsonProperty( "int" )]
        public PaInterruptionType interruptionType;
        [JsonProperty( "alu" )]
        public SimpleIngameLineup awayLineup;
        [JsonProperty( "hlu" )]
        public SimpleIngameLineup homeLineup;

        [JsonProperty( "atm" )]
        public Team awayTeam;
        [JsonProperty( "adp" )]
        public int awayDefaultPower;
        [JsonProperty( "asp" )]
        public int awayLineupSkillPower;
        [JsonProperty( "acs" )]
        public List<int> awayLineupSkillCodes;
        [JsonProperty( "htm" )]
        public Team homeTeam;
        [JsonProperty( "hdp" )]
        public int homeDefaultPower;
        [JsonProperty( "hsp" )]
        public int homeLineupSkillPower;
        [JsonProperty( "hcs" )]
        public List<int> homeLineupSkillCodes;

        [JsonProperty( "mtp" )]
        public MatchType? matchType; // ほとんど未使用
        [JsonProperty( "pas" )]
        public List<PlateAppearance> plateAppearances;
        [JsonProperty( "pst" )]
        public PaState paState;
        [JsonProperty( "rst" )]
        public IngameResult result;
        [JsonProperty( "sin" )]
        public int startInning = 1;
        [JsonProperty( "spi" )]
        public int starterPitch;
        /// <summary>
        /// Counts innings from the entries of the away line score.
        /// </summary>
        public int Inning { get { return result.away.lineScore.inningScores.Count; } }
        public IngamePlayer FindPlayer( long playerId )
        {
            // The away lineup is searched first, so an id present on both sides resolves to the
            // away player.
            return awayLineup.FindPlayer( playerId ) ?? homeLineup.FindPlayer( playerId );
        }
        /// <summary>
        /// Home runs by side, judged by PaResultCodeUtils.IsHR on each plate appearance's code.
        /// </summary>
        public List<PlateAppearance> AwayHR => plateAppearances.FindAll( pa => pa.Offense == HomeAway.AWAY && PaResultCodeUtils.IsHR( pa.Code ) );
        public List<PlateAppearance> HomeHR => plateAppearances.FindAll( pa => pa.Offense == HomeAway.HOME && PaResultCodeUtils.IsHR( pa.Code ) );
        /// <summary>
        /// True when the away team won and false when the home team won. Null on a tie.
        /// </summary>
        public bool? AwayWin
        {
            get
            {
                // When the user plays, the sides are compared as mine against the other and then
                // mapped back to away; e.g. the user at home winning 5 to 3 returns false. Equal
                // runs fall through to null.
                if ( ContainMyTeam )
                {
                    if ( MyLineupResult.lineScore.r > OtherLineupResult.lineScore.r )
                    {
                        return CommonData.team.userId == awayTeam.userId;
                    }

                    if ( MyLineupResult.lineScore.r < OtherLineupResult.lineScore.r )
                    {
                        return CommonData.team.userId != awayTeam.userId;
                    }
                }
                else
                {
                    if ( result.away.lineScore.r > result.home.lineScore.r )
                    {
                        return true;
                    }

                    if ( result.away.lineScore.r < result.home.lineScore.r )
                    {
                        return false;
                    }
                }

                return null;
            }
        }

        public IngamePlayer WinningPitcher
        {
            get
            {
                // The winning and save pitchers are taken from the away side when AwayWin is true,
                // so these lookups follow the same meaning of AwayWin.
                if ( AwayWin.HasValue )
                {
                    // A tie, or no pitcher marked W, gives null.
                    IngamePitcherResult pitcherResult = AwayWin.Value
                        ? result.away.pitchers.Find( p => p.decision == PitcherDecision.W )
                        : result.home.pitchers.Find( p => p.decision == PitcherDecision.W );
                    if ( pitcherResult != null )
                    {
                        return FindPlayer( pitcherResult.playerId );
                    }
                }

                return null;
            }
        }

        public IngamePlayer LosingPitcher
        {
            get
            {
                if ( AwayWin.HasValue )
                {
                    // The loser comes from the side opposite the winner.
                    IngamePitcherResult pitcherResult = AwayWin.Value
                        ? result.home.pitchers.Find( p => p.decision == PitcherDecision.L )
                        : result.away.pitchers.Find( p => p.decision == PitcherDecision.L );
                    if ( pitcherResult != null )
                    {
                        return FindPlayer( pitcherResult.playerId );
                    }
                }

                return null;
            }
        }

        public IngamePlayer SavePitcher
        {
            get
            {
                if ( AwayWin.HasValue )
                {
                    IngamePitcherResult pitcherResult = AwayWin.Value
                        ? result.away.pitchers.Find( p => p.decision == PitcherDecision.SV )
                        : result.home.pitchers.Find( p => p.decision == PitcherDecision.SV );
                    if ( pitcherResult != null )
                    {
                        return FindPlayer( pitcherResult.playerId );
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// True when the user owns either team.
        /// </summary>
        public bool ContainMyTeam => CommonData.team.userId == awayTeam.userId || CommonData.team.userId == homeTeam.userId;
        /// <summary>
        /// When the user is on neither side, MyTeam and MyLineupResult fall back to home and the
        /// Other properties fall back to away.
        /// </summary>
        public Team MyTeam => CommonData.team.userId == awayTeam.userId ? awayTeam : homeTeam;
        public Team OtherTeam => CommonData.team.userId == awayTeam.userId ? homeTeam : awayTeam;
        public LineupResult MyLineupResult => CommonData.team.userId == awayTeam.userId ? result.away : result.home;
        public LineupResult OtherLineupResult => CommonData.team.userId == awayTeam.userId ? result.home : result.away;

        /// <summary>
        /// Null only when result is null; otherwise it looks up the hero of MyLineupResult.
        /// </summary>
        public IngamePlayer MvpIngamePlayer => result == null ? null : FindPlayer( MyLineupResult.heroPlayerId );

        public static SimpleIngame CreateMovie()
        {
            // The away lineup is built with isUser false and the home lineup with true; result
            // stays null and plate appearances start empty.
            return new SimpleIngame()
            {
                awayLineup = CreateMovieLineup( false ),
                homeLineup = CreateMovieLineup( true ),
                awayTeam = new Team() { name = TeamOrigin.YOMIURI_GIANTS.GetShortName(), preferedTeam = TeamOrigin.YOMIURI_GIANTS },
                homeTeam = new Team() { name = TeamOrigin.CHUNICHI_DRAGONS.GetShortName(), preferedTeam = TeamOrigin.CHUNICHI_DRAGONS },
                plateAppearances = new List<PlateAppearance>(),
                paState = CreateMoviePaState()
            };
        }
        static IngamePlayer CreateMoviePlayer( Player player, LineupPosition lineupPosition, LineupOrder lineupOrder, bool isUser )
        {
            var result = new IngamePlayer();
            // isUser is passed as SetPlayer_Movie's second argument, so it picks which fixed
            // origin the player gets.
            result.SetPlayer_Movie( player, isUser );
            result.health = 1.0;
            result.lineupPosition = lineupPosition;
            result.lineupOrder = lineupOrder;

            if ( !isUser )
            {
                // Both lineups draw from the same CommonData.players, so the non-user copies get
                // negated ids, which keeps each FindPlayer match on one side.
                result.playerId = -player.id;
            }

            return result;
        }

        static SimpleIngameLineup CreateMovieLineup( bool isUser )
        {
            List<IngamePlayer> players = new List<IngamePlayer>();

            // These are working copies: each chosen player and each assigned position is removed
            // so that none is used twice.
            List<Player> unusePlayers = new List<Player>();
            List<LineupPosition> unuseLineupPositions = new List<LineupPosition>();
            unusePlayers.AddRange( CommonData.players );
            unuseLineupPositions.AddRange( LineupPositionUtils.Batters );
            unuseLineupPositions.Remove( LineupPosition.BP );

            foreach ( LineupOrder lineupOrder in System.Enum.GetValues( typeof( LineupOrder ) ) )
            {
                Player player = null;
                // Orders with a fixed position use it; the others take the next unused batter
                // position in list order, with BP excluded.
                LineupPosition? lineupPosition = lineupOrder.GetLineupPosition();
                if ( !lineupPosition.HasValue )
                {
                    lineupPosition = unuseLineupPositions[ 0 ];
                    unuseLineupPositions.RemoveAt( 0 );
                }

                // The first unused player who fits the position is chosen; failing that, the first
                // unused batter or non-batter by order type. CommonData.players must hold enough
                // players, since a null player would reach CreateMoviePlayer.
                foreach ( Player p in unusePlayers )
                {
                    if ( lineupPosition.Value.IsFit( p ) )
                    {
                        player = p;
                        break;
                    }
                }

                if ( player == null )
                {
                    if ( lineupOrder.IsBatter() )
                    {
                        player = unusePlayers.Find( p => p.IsBatter );
                    }
                    else
                    {
                        player = unusePlayers.Find( p => !p.IsBatter );
                    }
                }

                players.Add( CreateMoviePlayer( player, lineupPosition.Value, lineupOrder, isUser ) );
                unusePlayers.Remove( player );
            }

            SimpleIngameLineup result = new SimpleIngameLineup();
            result.players = players;
            result.startingPitcher = LineupOrder.CL;
            // Scans from the end, so the last pitcher by main position who throws overhand and
            // right-handed starts; without one, CL stays.
            for ( int i = players.Count - 1; i >= 0; i -- )
            {
                IngamePlayer p = players[ i ];
                if ( p.mainPosition.IsPitcher() && p.pitchForm == PitchForm.OVER && p.pitchHand == PitchHand.RIGHT )
                {
                    result.startingPitcher = p.lineupOrder;
                    break;
                }
            }

            // If the player at index 3 does not hit right-handed, the first right-handed hitter
            // among indices 0 to 8 swaps places and lineup orders with that player and becomes
            // BATTER_4. The list must hold at least 9 players unless a swap is found earlier.
            // result.players is this same list, so the swap shows in the returned lineup.
            if ( players[ 3 ].hitHand != HitHand.RIGHT )
            {
                for ( int i = 0; i < 9; i ++ )
                {
                    if ( players[ i ].hitHand == HitHand.RIGHT )
                    {
                        IngamePlayer lead1 = players[ 3 ];
                        IngamePlayer help = players[ i ];
                        players[ 3 ] = help;
                        players[ i ] = lead1;

                        lead1.lineupOrder = help.lineupOrder;
                        help.lineupOrder = LineupOrder.BATTER_4;
                        break;
                    }
                }
            }

            return result;
        }

        static PaState CreateMoviePaState()
        {
            PaState paState = new PaState();
            PaInterruption paInterruption = new PaInterruption();
            
            // Sets a fixed scene: ninth inning, home batting, two outs, with preset runner, batter
            // and score arrays; only the second interruption slot is filled.
            paState.inning = 9;
            paState.offense = HomeAway.HOME;
            paState.inningPaNum = 6;
            paState.outs = 2;
            paState.runners = new[] { 3, 2, 0 };
            paState.batters = new[] { 7, 7 };
            paState.scores = new[] { 2, 1 };
            paState.interruptions = new[] { null, paInterruption  };
            return paState;
        }
    }
}
