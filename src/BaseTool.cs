using System;

namespace TortaFen
{
    /// <summary>
    /// 基础工具
    /// </summary>
    public static class BaseTool
    {
        /// <summary>
        /// 角度值转为弧度值
        /// </summary>
        /// <param name="degree">角度值</param>
        /// <returns>弧度值</returns>
        public static double degree2radian(double degree)
        {
            return degree * Math.PI / 180;
        }
    }
}
