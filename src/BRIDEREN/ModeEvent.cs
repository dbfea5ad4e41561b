/*
 * Describes a timed mode event and turns it into display data. ModeEvent maps its type to an exp
 * flag, a badge sprite, a tooltip title and a tooltip message, using Localization for the text and
 * its value for message numbers. ModeBrigeEventInfoUtils calls the three display getters for each
 * event and packs the results into ModeBrigeEventInfo objects. Every getter falls back to false or
 * an empty string for types it does not list.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class ModeEvent
    {
        /// <summary>
        /// イベント種別
        /// </summary>
        [JsonProperty("typ")]
        public ModeEventType type;

        /// <summary>
        /// イベント達成条件値
        /// </summary>
        [JsonProperty("vlu")]
        public double value;

        /// <summary>
        /// イベント開始日時
        /// </summary>
        [JsonProperty("sdt")]
        public DateTime startDtm;

        /// <summary>
        /// イベント終了日時
        /// </summary>
        [JsonProperty("edt")]
        public DateTime endDtm;

        /// <summary>
        /// 経験値系のイベントかどうか
        /// </summary>
        public bool IsExpEvent()
        {
            // Team and player exp events of both modes count as exp events; game point, bingo and
            // any other type do not.
            switch (type)
            {
                case ModeEventType.STAR_CHALLENGE_TEAM_EXP:
                case ModeEventType.STAR_CHALLENGE_PLAYER_EXP:
                case ModeEventType.NATIONAL_BATTLE_TEAM_EXP:
                case ModeEventType.NATIONAL_BATTLE_PLAYER_EXP:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// イベントバッジスプライト名取得
        /// </summary>
        public string GetEventBadgeSpriteName()
        {
            // Star challenge and national battle share a badge for the same kind of event;
            // unlisted types get an empty name, which the caller receives unchanged.
            switch (type)
            {
                case ModeEventType.NATIONAL_BATTLE_TEAM_EXP:
                case ModeEventType.STAR_CHALLENGE_TEAM_EXP:
                    return "iconBadgeEvent_teamEXP";
                case ModeEventType.NATIONAL_BATTLE_PLAYER_EXP:
                case ModeEventType.STAR_CHALLENGE_PLAYER_EXP:
                    return "iconBadgeEvent_playerEXP";
                case ModeEventType.NATIONAL_BATTLE_GAME_POINT:
                    return "iconBadgeEvent_gameGauge";
                case ModeEventType.BINGO:
                    return "iconBadgeEvent_bingo";
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// バッジツールチップタイトル取得
        /// </summary>
        public string GetTooltipTitle()
        {
            // National battle exp events reuse the star challenge title keys, so both modes show
            // the same titles.
            switch (type)
            {
                case ModeEventType.NATIONAL_BATTLE_TEAM_EXP:
                case ModeEventType.STAR_CHALLENGE_TEAM_EXP:
                    return Localization.Get("StarChallenge_Team_Exp_MainTitle");
                case ModeEventType.NATIONAL_BATTLE_PLAYER_EXP:
                case ModeEventType.STAR_CHALLENGE_PLAYER_EXP:
                    return Localization.Get("StarChallenge_Player_Exp_MainTitle");
                case ModeEventType.NATIONAL_BATTLE_GAME_POINT:
                    return Localization.Get("NB_Game_gauge_MainTitle");
                case ModeEventType.BINGO:
                    return Localization.Get("Bingo_condition_MainTitle");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// バッジツールチップメッセージ
        /// </summary>
        public string GetTooltipMsg(LeagueType leagueType)
        {
            // The event's value fills the {0} slot of the localized template, so a value of 2
            // appears as 2. Bingo ignores value and picks its text by league: the zero LeagueType
            // uses the star key, and any other league uses the fame key.
            switch (type)
            {
                case ModeEventType.NATIONAL_BATTLE_TEAM_EXP:
                case ModeEventType.STAR_CHALLENGE_TEAM_EXP:
                    return string.Format(Localization.Get("StarChallenge_Team_Exp_Badge"), value);
                case ModeEventType.NATIONAL_BATTLE_PLAYER_EXP:
                case ModeEventType.STAR_CHALLENGE_PLAYER_EXP:
                    return string.Format(Localization.Get("StarChallenge_Player_Exp_Badge"), value);
                case ModeEventType.NATIONAL_BATTLE_GAME_POINT:
                    return string.Format(Localization.Get("NB_Game_gauge_Badge"), value);
                case ModeEventType.BINGO:
                    return Localization.Get(leagueType == default(LeagueType) ? "Bingo_condition_Star" : "Bingo_condition_Fame");
                default:
                    return string.Empty;
            }
        }
}

    /// <summary>
    /// Plain display record filled by ModeBrigeEventInfoUtils.ConvertData.
    /// </summary>
    public class ModeBrigeEventInfo
    {
        public string badgeSprite;
        public string tooltip_Title;
        public string tooltip_Msg;
    }

    public static class ModeBrigeEventInfoUtils
    {
        /// <summary>
        /// Returns a new list with one entry per event, in input order. An empty input gives an
        /// empty list, and a null list throws when Count is read. leagueType only changes bingo
        /// messages and defaults to StarChallenge.
        /// </summary>
        public static List<ModeBrigeEventInfo> ConvertData(List<ModeEvent> modeEvents, LeagueType leagueType = LeagueType.StarChallenge)
        {
            List<ModeBrigeEventInfo> modeBrigeEventInfos = new List<ModeBrigeEventInfo>();

            if (modeEvents.Count > 0)
            {
                foreach (ModeEvent modeEvent in modeEvents)
                {
                    modeBrigeEventInfos.Add(ConvertData(modeEvent, leagueType));
                }
            }

            return modeBrigeEventInfos;
        }

        /// <summary>
        /// Reads the sprite, title and message from the event at call time; the stored strings are
        /// not refreshed if the event or the language changes later.
        /// </summary>
        public static ModeBrigeEventInfo ConvertData(ModeEvent modeEvent, LeagueType leagueType)
        {
            return new ModeBrigeEventInfo()
            {
                badgeSprite = modeEvent.GetEventBadgeSpriteName(),
                tooltip_Title = modeEvent.GetTooltipTitle(),
                tooltip_Msg = modeEvent.GetTooltipMsg(leagueType),
            };
        }
    }
}
