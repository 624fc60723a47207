namespace Com.Entity
{
    /// <summary>
    /// 查找高程为零的管点时的标记方式
    /// </summary>
    public class EntFindPointHZero
    {
        /// <summary>
        /// 是否在管点处画圆
        /// </summary>
        public bool IsDrawCircle { get; set; }

        /// <summary>
        /// 圆的半径（为0时取2）
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// 是否在管点处写文字
        /// </summary>
        public bool IsDrawText { get; set; }

        /// <summary>
        /// 文字内容
        /// </summary>
        public string DrawTextString { get; set; } = "";

        /// <summary>
        /// 文字高度
        /// </summary>
        public double TextHeight { get; set; }
    }
}
