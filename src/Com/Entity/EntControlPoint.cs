using System;

namespace Com.Entity
{
    /// <summary>
    /// 控制点（X、Y与图上坐标相同，不交换）
    /// </summary>
    public class EntControlPoint
    {
        /// <summary>
        /// 记录编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 控制点号（首字母决定图块）
        /// </summary>
        public string KZDName { get; set; } = "";

        /// <summary>
        /// 控制等级
        /// </summary>
        public string Grade { get; set; } = "";

        /// <summary>
        /// X坐标
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 地面高程
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// 高程等级
        /// </summary>
        public string HeightGrade { get; set; } = "";

        /// <summary>
        /// 标石类型
        /// </summary>
        public string IdStyle { get; set; } = "";

        /// <summary>
        /// 控制位置
        /// </summary>
        public string Position { get; set; } = "";

        /// <summary>
        /// 控制备注
        /// </summary>
        public string Remark { get; set; } = "";

        /// <summary>
        /// 保存状况
        /// </summary>
        public string SaveStatus { get; set; } = "";

        /// <summary>
        /// 筑建年份
        /// </summary>
        public string CreateYear { get; set; } = "";

        /// <summary>
        /// 入库时间
        /// </summary>
        public DateTime? InsDate { get; set; }

        /// <summary>
        /// 是否有标石（埋石）
        /// </summary>
        public bool YnMound { get; set; }
    }
}
