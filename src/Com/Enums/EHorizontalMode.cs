namespace Com.Enums
{
    /// <summary>
    /// 文字水平对齐方式
    /// </summary>
    public enum EHorizontalMode
    {
        /// <summary>
        /// 左对齐
        /// </summary>
        Left
    }
}
