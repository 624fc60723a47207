/*
 * Reads and writes rows of the PipePoint table, and counts PipePline segments for a point number.
 * Queries return points in Id order. Updates match by Id, by point number and Id, or by point
 * number alone for the label-position writers. UpdateWellDepth joins the two tables: it loads all
 * segments once through DaoPipePline and then walks every point, so the segment depths must
 * already be stored. SameNum is the in-memory number comparison that the data-processing code also
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Configure;
using Com.Entity.Pipe;
using DaoFactory.BasicData;

namespace DaoFactory.DaoPipe
{
    /// <summary>
    /// 管点表的读写（点号比较不区分大小写）
    /// </summary>
    public class DaoPipePoint
    {
        #region 添加
        /// <summary>
        /// 添加一个管点，返回新管点的Id
        /// </summary>
        public long AddData(EntPipePoint point)
        {
            return DaoDataTable.Insert(DaoDataTable.PipePoint, DaoDataTable.PipePointColumns, point);
        }

        /// <summary>
        /// 成批添加管点（各得新的Id），返回添加的个数
        /// </summary>
        public int AddData(List<EntPipePoint> points)
        {
            return DaoConnection.Batch(() =>
            {
                points.ForEach(b => DaoDataTable.Insert(DaoDataTable.PipePoint, DaoDataTable.PipePointColumns, b));
                // The result is the list count, so an empty list returns 0.
                return points.Count;
            });
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除该管点（按Id）
        /// </summary>
        public bool DeleteData(EntPipePoint point)
        {
            return DaoConnection.Execute("DELETE FROM PipePoint WHERE Id = @p0", point.Id) > 0;
        }

        /// <summary>
        /// 删除点号和Id都相符的管点
        /// </summary>
        public bool DeleteData(string expNum, long id)
        {
            return DaoConnection.Execute("DELETE FROM PipePoint WHERE ExpNum = @p0 AND Id = @p1", expNum, id) > 0;
        }
        #endregion

        #region 查询
        /// <summary>
        /// 全部管点
        /// </summary>
        public List<EntPipePoint> GetData()
        {
            return DaoDataTable.Read<EntPipePoint>("SELECT * FROM PipePoint ORDER BY Id");
        }

        /// <summary>
        /// 该点号的管点
        /// </summary>
        public List<EntPipePoint> GetData(string expNum)
        {
            return DaoDataTable.Read<EntPipePoint>("SELECT * FROM PipePoint WHERE ExpNum = @p0 ORDER BY Id", expNum);
        }

        /// <summary>
        /// 存有排水扯旗位置的管点
        /// </summary>
        public List<EntPipePoint> GetDataFromPsCheQi()
        {
            return DaoDataTable.Read<EntPipePoint>("SELECT * FROM PipePoint WHERE PsCheQiX IS NOT NULL AND PsCheQiY IS NOT NULL ORDER BY Id");
        }

        /// <summary>
        /// 以该点号为起点或终点的管线段数
        /// </summary>
        public int GetExpNumPipeNum(string expNum)
        {
            // One parameter serves both ends, so a segment whose two ends carry this number is
            // counted once.
            return Convert.ToInt32(DaoConnection.Scalar("SELECT COUNT(*) FROM PipePline WHERE BenExpNum = @p0 OR EndExpNum = @p0", expNum));
        }

        /// <summary>
        /// 该点号的管点的Id，没有时为-1
        /// </summary>
        public long IsHasPoint(string expNum)
        {
            // When several points share the number, ORDER BY Id with LIMIT 1 picks the lowest Id.
            // A null result means there is no such point and becomes -1, so callers test for a
            // negative value.
            object id = DaoConnection.Scalar("SELECT Id FROM PipePoint WHERE ExpNum = @p0 ORDER BY Id LIMIT 1", expNum);
            return id == null ? -1 : (long)id;
        }

        /// <summary>
        /// 除Id为id的管点外，是否还有管点用这个点号
        /// </summary>
        public bool IsHasPoint(string expNum, long id)
        {
            // Excluding the given Id lets an edited point keep its own number. Passing point 7's
            // Id and number finds only other points that use that number.
            return Convert.ToInt32(DaoConnection.Scalar("SELECT COUNT(*) FROM PipePoint WHERE ExpNum = @p0 AND Id <> @p1", expNum, id)) > 0;
        }
        #endregion

        #region 修改
        /// <summary>
        /// 用point的全部属性修改点号为oldExpNum、Id为id的管点（可改点号），返回修改的行数
        /// </summary>
        public int ModifyData(EntPipePoint point, string oldExpNum, long id)
        {
            // Matches by the old number and the Id, so the row is still found when point.ExpNum
            // already holds the new number.
            return DaoDataTable.Update(DaoDataTable.PipePoint, DaoDataTable.PipePointColumns, point, "ExpNum = @p0 AND Id = @p1", oldExpNum, id);
        }

        /// <summary>
        /// 修改Id为id的管点的点号，返回修改的行数
        /// </summary>
        public int ModifyExpNum(string newExpNum, long id)
        {
            return DaoConnection.Execute("UPDATE PipePoint SET ExpNum = @p0 WHERE Id = @p1", newExpNum, id);
        }

        /// <summary>
        /// 修改管点的一个字段（字段标签如“管点状态”“地面高程”，或字段名），返回修改的行数
        /// </summary>
        public int ModifyPipePointValue(string field, object value, string expNum, long id)
        {
            // Delegates to the dictionary version, so editing one field or several builds the same
            // kind of SQL.
            return ModifyPipePointValue(new Dictionary<string, object> { { field, value } }, expNum, id);
        }

        /// <summary>
        /// 修改管点的几个字段（字段标签 → 值），返回修改的行数
        /// </summary>
        public int ModifyPipePointValue(Dictionary<string, object> values, string expNum, long id)
        {
            List<string> sets = new List<string>();
            // @p0 and @p1 are reserved for the WHERE clause, so field values start at @p2.
            List<object> parameters = new List<object> { expNum, id };
            foreach (KeyValuePair<string, object> item in values)
            {
                parameters.Add(item.Value);
                // Each placeholder is the value's index in parameters after it is added, so two
                // entries give SET first = @p2, second = @p3. Keys pass through the
                // PipePointLabels mapping, so either a label or a column name works.
                sets.Add(DaoDataTable.LabelToColumn(DaoDataTable.PipePointLabels, item.Key) + " = @p" + (parameters.Count - 1));
            }
            return DaoConnection.Execute("UPDATE PipePoint SET " + string.Join(", ", sets) + " WHERE ExpNum = @p0 AND Id = @p1", parameters.ToArray());
        }
        #endregion

        #region 标注位置
        /// <summary>
        /// 按点号写入物探点号文字的位置（ExpX、ExpY），返回修改的行数
        /// </summary>
        public int UpdateExpNumCoordinate(List<EntPipePoint> points)
        {
            return UpdateByExpNum(points, "ExpX", "ExpY");
        }

        /// <summary>
        /// 按点号写入图上点号文字的位置（MapX、MapY），返回修改的行数
        /// </summary>
        public int UpdateMapNumCoordinate(List<EntPipePoint> points)
        {
            return UpdateByExpNum(points, "MapX", "MapY");
        }

        /// <summary>
        /// 按点号写入说明文字的位置（ExplainX、ExplainY），返回修改的行数
        /// </summary>
        public int UpdateExplainCoordinate(List<EntPipePoint> points)
        {
            return UpdateByExpNum(points, "ExplainX", "ExplainY");
        }

        /// <summary>
        /// 按点号写入排水扯旗的位置和方向，返回修改的行数
        /// </summary>
        public int UpdatePsCheQiCoordinateAndDirection(List<EntPipePoint> points)
        {
            return UpdateByExpNum(points, "PsCheQiX", "PsCheQiY", "PsCheQiDirection");
        }

        /// <summary>
        /// 在一个事务中按点号写入各管点的这些字段
        /// </summary>
        private int UpdateByExpNum(List<EntPipePoint> points, params string[] columns)
        {
            // Matches by number only, so every point sharing that number receives the item's
            // values. If a number appears twice in the list, the later item wins.
            return DaoConnection.Batch(() => points.Sum(b => DaoDataTable.Update(DaoDataTable.PipePoint, columns, b, "ExpNum = @p0", b.ExpNum)));
        }
        #endregion

        #region 井深
        /// <summary>
        /// 排水井深更新：排水类管点中附属物为井的，井深取所连管线在该点的最大埋深；返回更新的管点数
        /// </summary>
        public int UpdateWellDepth()
        {
            // Segments are read once before the loop and then scanned in memory for each point.
            List<EntPipePline> plines = new DaoPipePline().GetData();
            return DaoConnection.Batch(() =>
            {
                int intCount = 0;
                foreach (EntPipePoint point in GetData())
                {
                    ScPipeTypeColour pipeType = SystemConfigure.GetPipeTypeColour(point.ExpNum);
                    // Only drainage points whose attachment text contains 井 are updated. The pipe
                    // type is looked up from the point number, and a point with no configured type
                    // is skipped.
                    if (pipeType == null || pipeType.PipeMaxTypeName != "排水" || !point.Subsid.Contains("井"))
                    {
                        continue;
                    }
                    // Gathers this point's depth from both ends: the start depth of segments that
                    // begin here and the end depth of segments that end here, skipping empty
                    // values. Example: if W5 starts one segment with start depth 1.2 and ends
                    // another with end depth 1.8, its well depth becomes 1.8.
                    List<double> depths = plines.Where(b => SameNum(b.BenExpNum, point.ExpNum) && b.BenDepth.HasValue).Select(b => b.BenDepth.Value)
                        .Concat(plines.Where(b => SameNum(b.EndExpNum, point.ExpNum) && b.EndDepth.HasValue).Select(b => b.EndDepth.Value)).ToList();
                    // A point with no recorded depth on any connected segment keeps its current
                    // well depth.
                    if (depths.Count > 0)
                    {
                        // The count grows by the rows actually updated, so the result counts
                        // points, not segments.
                        intCount += DaoConnection.Execute("UPDATE PipePoint SET WellDepth = @p0 WHERE Id = @p1", depths.Max(), point.Id);
                    }
                }
                return intCount;
            });
        }

        /// <summary>
        /// 两个点号是否相同（不区分大小写，与数据表的比较一致）
        /// </summary>
        internal static bool SameNum(string num1, string num2)
        {
            // Uses ordinal ignore-case comparison, so ys3 and YS3 are equal and no
            // culture-specific case rules apply.
            return string.Equals(num1, num2, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
