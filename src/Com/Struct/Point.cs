namespace Com.Struct
{
    /// <summary>
    /// 三维点（不依赖CAD类型的坐标）
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// X坐标
        /// </summary>
        public double x;

        /// <summary>
        /// Y坐标
        /// </summary>
        public double y;

        /// <summary>
        /// Z坐标
        /// </summary>
        public double z;

        /// <summary>
        /// 以三个坐标值构造点
        /// </summary>
        public Point(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
