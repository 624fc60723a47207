namespace TortaFen.CADCmd
{
    /// <summary>
    /// 面板发送给CAD的命令名
    /// </summary>
    public enum CommandTypeEnum
    {
        /// <summary>
        /// 面板获取管线属性
        /// </summary>
        PaletteGetPipePline,

        /// <summary>
        /// 获取起点点号
        /// </summary>
        GetBenExpNum,

        /// <summary>
        /// 获取终点点号
        /// </summary>
        GetEndExpNum
    }
}
