namespace Com.Enums
{
    /// <summary>
    /// 窗口打开方式
    /// </summary>
    public enum EOpenMode
    {
        /// <summary>
        /// 编辑已有数据
        /// </summary>
        编辑,

        /// <summary>
        /// 新建数据
        /// </summary>
        新建
    }
}
