/*
 * Builds the results table by joining each segment with its start point, then writes it either as
 * one workbook or as one workbook per map sheet. Rows reads all segments in Id order, looks up
 * each start point through PipePointQuery and shapes each pair with Row. Write passes the rows and
 * the fixed titles to ExcelSheet. The per-sheet export groups these rows by their first cell,
 * which holds the map sheet name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using PipeStandard.Excel;
using PipeStandard.QueryData;

namespace PipeStandard.Export.ResultsTable
{
    /// <summary>
    /// 导出成果表：一张“成果表”工作表，每条管线段一行，列出起点管点（管线点号）与管线段的属性；
    /// 图幅为起点管点的图幅名
    /// </summary>
    public class ExportResultsTableFactory
    {
        #region 成果表的列
        /// <summary>
        /// 成果表的标题
        /// </summary>
        private static readonly string[] Headers =
        {
            "图幅名", "管线点号", "连接点号", "管线类型", "点特征", "附属物", "X坐标", "Y坐标", "地面高程", "起点埋深", "终点埋深",
            "管径", "材质", "埋设方式", "压力/电压", "电缆条数", "总孔数", "已用孔数", "权属单位", "道路", "备注"
        };
        #endregion

        #region 导出
        /// <summary>
        /// 选择文件并导出全部数据的成果表；取消时不导出
        /// </summary>
        public void ExportCgb_All()
        {
            PipeFileDialog.Save("导出成果表--全部数据", PipeFileDialog.ExcelFilter, ExportCgb_All);
        }

        /// <summary>
        /// 导出全部数据的成果表
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportCgb_All(string fileName)
        {
            List<object[]> rows = Rows();
            Write(fileName, rows);
            return "成果表导出完毕！共" + rows.Count + "条管线段，文件：" + fileName;
        }

        /// <summary>
        /// 选择文件夹并按图幅导出成果表；取消时不导出
        /// </summary>
        public void ExportCgb_Unit()
        {
            string strFolder = WPF.WPFApplication.GetFolderPath();
            // An empty folder path is treated as cancel, and nothing is written.
            if (strFolder != "")
            {
                ExportCgb_Unit(strFolder);
            }
        }

        /// <summary>
        /// 按图幅导出成果表：每个图幅一个工作簿“成果表_图幅名.xlsx”
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportCgb_Unit(string folder)
        {
            // Segments go to a file named after their start point's map sheet name. A null name
            // concatenates as empty text, which gives 成果表_.xlsx.
            List<IGrouping<object, object[]>> units = Rows().GroupBy(b => b[0]).ToList();
            units.ForEach(b => Write(Path.Combine(folder, "成果表_" + b.Key + ".xlsx"), b));
            return "成果表导出完毕！共" + units.Count + "个图幅，文件夹：" + folder;
        }
        #endregion

        #region 数据行
        /// <summary>
        /// 每条管线段一行（起点不在管点表中时，管点的列为空）
        /// </summary>
        private static List<object[]> Rows()
        {
            PipePointQuery query = new PipePointQuery();
            // There is one point lookup per segment, and rows keep the Id order of GetData.
            return new DaoPipePline().GetData().Select(b => Row(b, query.Find(b.BenExpNum) ?? new EntPipePoint())).ToList();
        }

        /// <summary>
        /// 一条管线段的一行，与标题同序
        /// </summary>
        private static object[] Row(EntPipePline pline, EntPipePoint point)
        {
            return new object[]
            {
                point.MapName, pline.BenExpNum, pline.EndExpNum, pline.PipeType, point.Feature, point.Subsid, point.X, point.Y, point.Z,
                pline.BenDepth, pline.EndDepth, pline.D_S, pline.Material, pline.Buried, pline.PressureOrVoltage, pline.CabNum,
                pline.TotalHole, pline.UsedHole, pline.Belong, pline.Road, pline.Remark
            };
        }

        /// <summary>
        /// 把数据行写成成果表工作簿
        /// </summary>
        private static void Write(string fileName, IEnumerable<object[]> rows)
        {
            ExcelSheet.Save(fileName, package => ExcelSheet.Write(package, "成果表", Headers, rows));
        }
        #endregion
    }
}
