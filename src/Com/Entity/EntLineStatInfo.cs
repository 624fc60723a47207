using System.Collections.Generic;

namespace Com.Entity
{
    /// <summary>
    /// 线段统计的一行
    /// </summary>
    public class EntLineStatInfo
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int IdNum { get; set; }

        /// <summary>
        /// 图层
        /// </summary>
        public string LayerName { get; set; } = "";

        /// <summary>
        /// 颜色索引
        /// </summary>
        public int ColorIndex { get; set; }

        /// <summary>
        /// 对象类型（圆、圆弧、直线、多段线）
        /// </summary>
        public string ObjectName { get; set; } = "";

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 长度（米）
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// 长度（千米）
        /// </summary>
        public double Length_KM
        {
            get { return Length / 1000; }
        }

        /// <summary>
        /// 面积
        /// </summary>
        public double Area { get; set; }

        /// <summary>
        /// 是否闭合
        /// </summary>
        public bool IsClose { get; set; }

        /// <summary>
        /// 顶点
        /// </summary>
        public List<Com.Struct.Point> Points { get; set; }
    }
}
