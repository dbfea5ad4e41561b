namespace BRIDEREN {
    /// <summary>
    /// 投手 勝敗結果
    /// </summary>
    public enum PitcherDecision
    {
        /// <summary>
        /// 勝利
        /// </summary>
        [Localization("common_record_pitcher_result01")]W,

        /// <summary>
        /// 敗戦
        /// </summary>
        [Localization("common_record_pitcher_result02")]L,

        /// <summary>
        /// セーブ
        /// </summary>
        [Localization("common_record_pitcher_result04")]SV,

        /// <summary>
        /// ホールド
        /// </summary>
        [Localization("common_record_pitcher_result03")]HLD,

        /// <summary>
        /// ブロウンセーブ
        /// </summary>
        BS,

        /// <summary>
        /// 何もついていない
        /// </summary>
        ND

    }

}
