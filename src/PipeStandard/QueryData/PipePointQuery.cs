/*
 * Loads every pipe point in the data file once and looks points up by ExpNum, ignoring case. Later
 * changes to the data file are not seen by an existing instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;

namespace PipeStandard.QueryData
{
    /// <summary>
    /// 按点号查询数据文件中的管点（点号不区分大小写，同号的取先添加的）
    /// </summary>
    internal class PipePointQuery
    {
        /// <summary>
        /// 点号 → 管点
        /// </summary>
        private readonly Dictionary<string, EntPipePoint> points;

        /// <summary>
        /// 读取数据文件的全部管点
        /// </summary>
        internal PipePointQuery()
        {
            // Grouping first means duplicate point numbers such as "J1" and "j1" do not make
            // ToDictionary throw. Each group keeps the first point in GetData order.
            points = new DaoPipePoint().GetData().GroupBy(b => b.ExpNum, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(b => b.Key, b => b.First(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 该点号的管点，没有时为null
        /// </summary>
        internal EntPipePoint Find(string expNum)
        {
            EntPipePoint point;
            // An unknown point number gives null instead of throwing.
            return points.TryGetValue(expNum, out point) ? point : null;
        }
    }
}
