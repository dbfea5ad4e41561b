namespace BRIDEREN {
    /// <summary>
    /// 球道表示の方向
    /// </summary>
    public enum PitchTypeDirection
    {
        /// <summary>
        /// 上
        /// </summary>
        UP,

        /// <summary>
        /// 右
        /// </summary>
        RIGHT,

        /// <summary>
        /// 右下
        /// </summary>
        RIGHT_DOWN,

        /// <summary>
        /// 下
        /// </summary>
        DOWN,

        /// <summary>
        /// 左下
        /// </summary>
        LEFT_DOWN,

        /// <summary>
        /// 左
        /// </summary>
        LEFT,

        /// <summary>
        /// 右上
        /// </summary>
        RIGHT_UP,

        /// <summary>
        /// 左上
        /// </summary>
        LEFT_UP

    }

}
