namespace Com.Enums
{
    /// <summary>
    /// 文字垂直对齐方式
    /// </summary>
    public enum EVerticalMode
    {
        /// <summary>
        /// 底部对齐
        /// </summary>
        Bottom
    }
}
