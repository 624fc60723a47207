/*
 * Lists every pipe segment in a modify-only grid and writes back the rows edited since the last
 * save. Stored rows are located by their start and end numbers as of the last save, plus Id,
 * because the user may have changed the numbers in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using WPF.UiConfigure;

namespace WPF.WinWPF
{
    /// <summary>
    /// 管线数据：表格显示当前数据文件的全部管线段，保存修改过的管线段
    /// </summary>
    public class WinPipePlineData : WinConfigureTable<EntPipePline>
    {
        /// <summary>
        /// 管线段上次保存时的起点点号和终点点号（修改按原点号和Id找到数据行）
        /// </summary>
        private readonly Dictionary<EntPipePline, Tuple<string, string>> dicOldExpNum;

        public WinPipePlineData() : base("管线数据", new DaoPipePline().GetData(), true)
        {
            // Taken from the loaded rows before any edit, and keyed by the same row objects that
            // the grid edits.
            dicOldExpNum = rows.ToDictionary(b => b, b => Tuple.Create(b.BenExpNum, b.EndExpNum));
        }

        protected override void Save()
        {
            DaoPipePline daoPipePline = new DaoPipePline();
            foreach (EntPipePline pline in editRows)
            {
                daoPipePline.ModifyData(pline, dicOldExpNum[pline].Item1, dicOldExpNum[pline].Item2, pline.Id);
                // After saving, the snapshot moves on, so a second save in the same window finds
                // the row by its new numbers. For example, if J1 is changed to J2, the first save
                // locates the row by J1 and later saves by J2.
                dicOldExpNum[pline] = Tuple.Create(pline.BenExpNum, pline.EndExpNum);
            }
        }
    }
}
