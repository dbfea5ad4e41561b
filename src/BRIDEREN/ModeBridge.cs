/*
 * Mode-screen state read from JSON under short keys. It holds a bingo flag and an event list for
 * star challenge and for national battle, plus whether real-time command battle is open and its
 * maintenance notice.
 */
using System.Collections.Generic;
using Valvador.LitJson;
using BRIDEREN;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// The event lists hold ModeEvent entries, which ModeBrigeEventInfoUtils.ConvertData can turn
    /// into badge and tooltip data.
    /// </summary>
    public class ModeBridge
    {
        /// <summary>
        /// スター争奪戦ビンゴイベント有無
        /// </summary>
        [JsonProperty("sbe")]
        public bool starChallengeBingoEvent;

        /// <summary>
        /// スタ争イベント情報保持用
        /// </summary>
        [JsonProperty("sme")]
        public List<ModeEvent> starChallengeModeEvents;

        /// <summary>
        /// ナショナルバトルビンゴイベント有無
        /// </summary>
        [JsonProperty("nbe")]
        public bool nationalBattleBingoEvent;

        /// <summary>
        /// ナショナルバトルイベント情報保持用
        /// </summary>
        [JsonProperty("nme")]
        public List<ModeEvent> nationalBattleModeEvents;

        /// <summary>
        /// リアルタイム命令対戦が開催しているかどうか。
        /// </summary>
        [JsonProperty("rco")]
        public bool realTimeCommandBattleOpen;
        
        /// <summary>
        /// リアルタイム命令対戦のメンテナンス時のお知らせ
        /// </summary>
        [JsonProperty("rcn")]
        public string realTimeCommandBattleNotice;
    }
}
