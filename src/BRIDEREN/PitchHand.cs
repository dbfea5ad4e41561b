namespace BRIDEREN {
    /// <summary>
    /// 投球利き腕
    /// </summary>
    public enum PitchHand
    {
        /// <summary>
        /// 左
        /// </summary>
        [Localization("common_leftpitcher")]LEFT,

        /// <summary>
        /// 右
        /// </summary>
        [Localization("common_rightpitcher")]RIGHT

    }

}
