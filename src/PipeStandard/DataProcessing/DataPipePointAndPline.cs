/*
 * Resolves segments whose start and end numbers carry different pipe type codes by inserting a
 * bridging point at the end and renaming the segment's end to it. It reads all segments and the
 * existing points through the DAO classes and collects the new points in memory. It then inserts
 * every new point before rewriting the affected segments.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Configure;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;

namespace PipeStandard.DataProcessing
{
    /// <summary>
    /// 管点与管线段的数据处理
    /// </summary>
    public class DataPipePointAndPline
    {
        /// <summary>
        /// 起终点类型不一致的处理：管线段的类型由起点号的类型代码得到，终点号（连接点号）的类型代码与之不同时，
        /// 在终点处添加一个与管线同类型的管点，点号为管线的类型代码加原终点号（如YS3→WS7的管线添加YSWS7），
        /// 复制原终点的全部属性（图上点号留空，原终点不在管点表中时取管线终点的坐标和地面高程），
        /// 并把管线段的终点号改为新点号；新点号已有管点时不再添加，只改终点号。
        /// </summary>
        /// <returns>添加的管点数</returns>
        public int BenEndPipeTypeDifferent()
        {
            DaoPipePoint daoPipePoint = new DaoPipePoint();
            List<EntPipePoint> newPoints = new List<EntPipePoint>();
            List<EntPipePline> plines = new DaoPipePline().GetData()
                .Where(b => SystemConfigure.GetPipeTypeCode(b.BenExpNum) != SystemConfigure.GetPipeTypeCode(b.EndExpNum)).ToList();
            foreach (EntPipePline pline in plines)
            {
                string strExpNum = SystemConfigure.GetPipeTypeCode(pline.BenExpNum) + pline.EndExpNum;
                // A new point is skipped both when the database already has it and when an earlier
                // segment in this run queued it. So YS3→WS7 and YS4→WS7 share one new YSWS7, and
                // both segments are renamed to end there.
                if (daoPipePoint.IsHasPoint(strExpNum) < 0 && !newPoints.Any(b => DaoPipePoint.SameNum(b.ExpNum, strExpNum)))
                {
                    // If the original end point exists, the object read for it is renumbered and
                    // queued as the new point.
                    EntPipePoint point = daoPipePoint.GetData(pline.EndExpNum).FirstOrDefault() ?? new EntPipePoint { X = pline.EndX, Y = pline.EndY, Z = pline.EndSurf_H };
                    point.ExpNum = strExpNum;
                    point.MapNum = "";
                    newPoints.Add(point);
                }
                // The end number is changed even when no point was added, so segments always end
                // up pointing at the bridging number.
                pline.EndExpNum = strExpNum;
            }
            daoPipePoint.AddData(newPoints);
            new DaoPipePline().ModifyData(plines);
            return newPoints.Count;
        }
    }
}
