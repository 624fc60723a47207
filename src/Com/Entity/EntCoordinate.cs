namespace Com.Entity
{
    /// <summary>
    /// 测量坐标（测点）
    /// </summary>
    public class EntCoordinate
    {
        /// <summary>
        /// 测点号
        /// </summary>
        public string MeasureNum { get; set; } = "";

        /// <summary>
        /// X坐标
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 高程
        /// </summary>
        public double H { get; set; }
    }
}
