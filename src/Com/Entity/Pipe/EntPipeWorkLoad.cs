namespace Com.Entity.Pipe
{
    /// <summary>
    /// 工作量统计的一行
    /// </summary>
    public class EntPipeWorkLoad
    {
        /// <summary>
        /// 作业组号
        /// </summary>
        public string GroupNum { get; set; } = "";

        /// <summary>
        /// 管线大类
        /// </summary>
        public string PipyMaxTypeName { get; set; } = "";

        /// <summary>
        /// 管线小类（合计行为“总 计”等）
        /// </summary>
        public string PipyMinTypeName { get; set; } = "";

        /// <summary>
        /// 管线段数
        /// </summary>
        public int PlineNum { get; set; }

        /// <summary>
        /// 管线长度（米）
        /// </summary>
        public double PlineLenght { get; set; }

        /// <summary>
        /// 明显点数
        /// </summary>
        public int TruePoint { get; set; }

        /// <summary>
        /// 隐蔽点数
        /// </summary>
        public int FalsePoint { get; set; }
    }
}
