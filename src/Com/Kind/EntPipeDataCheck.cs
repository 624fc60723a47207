namespace Com.Kind
{
    /// <summary>
    /// 数据检查的一条结果
    /// </summary>
    public class EntPipeDataCheck
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int IndexNum { get; set; }

        /// <summary>
        /// 检查对象（管线点、管线段）
        /// </summary>
        public string CheckObject { get; set; } = "";

        /// <summary>
        /// 检查类型
        /// </summary>
        public string CheckType { get; set; } = "";

        /// <summary>
        /// 图幅编号
        /// </summary>
        public string MapName { get; set; } = "";

        /// <summary>
        /// 管线大类
        /// </summary>
        public string PipeMaxType { get; set; } = "";

        /// <summary>
        /// 管线小类
        /// </summary>
        public string PipeMinType { get; set; } = "";

        /// <summary>
        /// 管线点号
        /// </summary>
        public string ExpNum { get; set; } = "";

        /// <summary>
        /// 连接点号
        /// </summary>
        public string EndExpNum { get; set; } = "";

        /// <summary>
        /// 参考信息
        /// </summary>
        public string Information { get; set; } = "";

        /// <summary>
        /// 错误内容
        /// </summary>
        public string ErrorContent { get; set; } = "";

        /// <summary>
        /// 备注内容
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// X坐标（纵坐标，图上Y）
        /// </summary>
        public double? X { get; set; }

        /// <summary>
        /// Y坐标（横坐标，图上X）
        /// </summary>
        public double? Y { get; set; }

        /// <summary>
        /// 旋转角度
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// 有错误的管点或管线的Id
        /// </summary>
        public long PipeId { get; set; }
    }
}
