namespace BRIDEREN {
    /// <summary>
    /// ピッチデータフォーム種別
    /// </summary>
    public enum PitchForm
    {
        /// <summary>
        /// データ未使用
        /// </summary>
        NULL,

        /// <summary>
        /// オーバースロー
        /// </summary>
        OVER,

        /// <summary>
        /// サイドスロー 
        /// </summary>
        SIDE,

        /// <summary>
        /// アンダースロー 
        /// </summary>
        UNDER

    }

}
