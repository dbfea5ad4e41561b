/*
 * Lobby screen state read from JSON short keys. It holds unread-badge flags for achievements,
 * missions, friends, mail, shop and gacha, and an event-mode switch. It also carries the
 * login-event and daily-attendance rewards, timed events, banners, the official league summary,
 * lobby text, a promotion guide, a pending clan invitation and a market-review flag. The class
 * holds no logic; screens read its fields directly.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class Lobby
    {
        [JsonProperty("acb")]
        public bool achievementBadge; // 達成報酬の未受取バッジ
        [JsonProperty("msb")]
        public bool missionBadge; // ミッションの未受取バッジ
        [JsonProperty("frb")]
        public bool friendBadge; // フレンドのやる気が0か
        [JsonProperty("mbg")]
        public bool mailBadge; // フレンドメールが存在するか
        [JsonProperty("spb")]
        public bool shopBadge; // ショップバッジ
        [JsonProperty("gcb")]
        public bool gachaBadge; // ガチャバッジ
        [JsonProperty("ema")]
        public bool eventModeActivated; // イベントモードそのものがONかどうか
        [JsonProperty("lel")]
        public List<LoginEventRewards> loginEventRewardsList; // 報酬ログイン
        [JsonProperty("atd")]
        public DailyAttendanceRewards attendanceRewards; // 毎日ログインボーナス
        [JsonProperty("ote")]
        public List<OntimeEvent> ontimeEvents; // 時報
        [JsonProperty("evb")]
        public List<EventBanner> eventBanners; // ロビー影バナー情報
        [JsonProperty("ols")]
        public OfficialLeagueSummaryLobby officialLeagueSummary; // 公式リーグの概要
        [JsonProperty("evt")]
        public string eventText; // ロビーテキスト
        [JsonProperty("pmg")]
        public PromoteGuide promoteGuide; // 下部宣伝ウィンドウ
        [JsonProperty("ivc")]
        public Clan inviteClan; // 誘われてるクラン情報。詳細は継ぎリリースで。
        [JsonProperty("nmr")]
        public bool needMarketReview; // マーケットレビューが記入されているか
    }
}
