/*
 * Loads surveyed point coordinates from a text file into the Coordinate table, replacing any
 * stored point that has the same number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.ExpandMethod;
using DaoFactory;

namespace PipeStandard.Import
{
    /// <summary>
    /// 导入测量（GPS）坐标到数据文件的测量坐标表
    /// </summary>
    public class ImportCoordinatetData
    {
        /// <summary>
        /// 选择坐标文件并导入；取消时返回空字符串
        /// </summary>
        public string ImportCoordinateToData()
        {
            return PipeFileDialog.Open("导入GPS坐标数据", "测量坐标(*.txt;*.dat)|*.txt;*.dat", ImportCoordinateToData);
        }

        /// <summary>
        /// 导入坐标文件：每行“点号,X,Y,H”（也可用制表符或空格分隔；多于四项时取第一项和最后三项），
        /// X为纵坐标（存入表的Y），Y为横坐标（存入表的X）；X、Y不是数值的行跳过，同号的测点被替换
        /// </summary>
        /// <returns>结果文字</returns>
        public string ImportCoordinateToData(string fileName)
        {
            // Only the second- and third-from-last items are checked as numbers. Lines with fewer
            // than four items are dropped.
            List<string[]> lines = File.ReadAllLines(fileName).Select(b => b.Split(new[] { ',', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(b => b.Length >= 4 && b[b.Length - 3].IsNumber() && b[b.Length - 2].IsNumber()).ToList();
            // Example: P12,3456.1,789.2,10.5 stores SurNum P12, X 789.2, Y 3456.1 and Surf_H 10.5.
            // Because each insert is preceded by a delete, a number repeated in the file keeps its
            // last line.
            DaoConnection.Batch(() => lines.Sum(b => DaoConnection.Execute("DELETE FROM Coordinate WHERE SurNum = @p0", b[0])
                + DaoConnection.Execute("INSERT INTO Coordinate (SurNum, X, Y, Surf_H) VALUES (@p0, @p1, @p2, @p3)",
                    b[0], b[b.Length - 2].ToDouble(), b[b.Length - 3].ToDouble(), b[b.Length - 1].ToDouble())));
            // The reported count is the number of lines kept, not the number of rows written.
            return "测量坐标导入完毕！共导入" + lines.Count + "个测点。";
        }
    }
}
