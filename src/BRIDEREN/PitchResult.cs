using Valvador.LitJson;
namespace BRIDEREN {
    /// <summary>
    /// 投球結果
    /// </summary>
    public enum PitchResult
    {
        /// <summary>
        /// ボール
        /// </summary>
        [JsonEnumAlias("B")]
        B,

        /// <summary>
        /// ピッチアウト
        /// </summary>
        [JsonEnumAlias("PO")]
        PITCHOUT,

        /// <summary>
        /// 敬遠
        /// </summary>
        [JsonEnumAlias("IB")]
        INTENTIONAL_B,

        /// <summary>
        /// デッドボール
        /// </summary>
        [JsonEnumAlias("HP")]
        HBP,

        /// <summary>
        /// 見逃しストライク
        /// </summary>
        [JsonEnumAlias("LS")]
        LOOKING_S,

        /// <summary>
        /// 空振りストライク
        /// </summary>
        [JsonEnumAlias("SS")]
        SWINGING_S,

        /// <summary>
        /// バント空振り
        /// </summary>
        [JsonEnumAlias("BS")]
        BUNT_MISS,

        /// <summary>
        /// ゴロファウル
        /// </summary>
        [JsonEnumAlias("GF")]
        G_FOUL,

        /// <summary>
        /// フライファウル
        /// </summary>
        [JsonEnumAlias("FF")]
        F_FOUL,

        /// <summary>
        /// バントファウル
        /// </summary>
        [JsonEnumAlias("BF")]
        BUNT_FOUL,

        /// <summary>
        /// バントボール
        /// </summary>
        [JsonEnumAlias("BB")]
        BUNT_B,

        /// <summary>
        /// バント見逃し
        /// </summary>
        [JsonEnumAlias("BL")]
        BUNT_LOOKING_S,

        /// <summary>
        /// 打球発生
        /// </summary>
        [JsonEnumAlias("IN")]
        INPLAY,

        /// <summary>
        /// バントによる打球発生
        /// </summary>
        [JsonEnumAlias("BI")]
        BUNT_INPLAY

    }

}
