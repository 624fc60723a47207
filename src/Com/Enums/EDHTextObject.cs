namespace Com.Enums
{
    /// <summary>
    /// 管点点号的标注文字对象
    /// </summary>
    public enum EDHTextObject
    {
        /// <summary>
        /// 不标注
        /// </summary>
        None,

        /// <summary>
        /// 单行文字标注探测点号
        /// </summary>
        ExpNum,

        /// <summary>
        /// 单行文字标注探测点号（与ExpNum为同一个值）
        /// </summary>
        EXP = ExpNum,

        /// <summary>
        /// 多行文字
        /// </summary>
        Mtext
    }
}
