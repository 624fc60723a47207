/*
 * Lists every pipe point in a modify-only grid and writes back the rows edited since the last
 * save. Stored rows are located by the point number as of the last save, plus Id, because ExpNum
 * may have changed in the grid.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using WPF.UiConfigure;

namespace WPF.WinWPF
{
    /// <summary>
    /// 管点数据：表格显示当前数据文件的全部管点，保存修改过的管点
    /// </summary>
    public class WinPipePointData : WinConfigureTable<EntPipePoint>
    {
        /// <summary>
        /// 管点上次保存时的点号（修改按原点号和Id找到数据行）
        /// </summary>
        private readonly Dictionary<EntPipePoint, string> dicOldExpNum;

        public WinPipePointData() : base("管点数据", new DaoPipePoint().GetData(), true)
        {
            // Taken from the loaded rows before any edit, and keyed by the same row objects that
            // the grid edits.
            dicOldExpNum = rows.ToDictionary(b => b, b => b.ExpNum);
        }

        protected override void Save()
        {
            DaoPipePoint daoPipePoint = new DaoPipePoint();
            foreach (EntPipePoint point in editRows)
            {
                daoPipePoint.ModifyData(point, dicOldExpNum[point], point.Id);
                // Updating the snapshot lets a later save in the same window locate the row by its
                // new number.
                dicOldExpNum[point] = point.ExpNum;
            }
        }
    }
}
