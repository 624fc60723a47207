/*
 * Rewrites pipe points and pipe lines in place. It copies point coordinates and surface heights
 * onto line ends, points each point toward a connected point, fills empty features from the number
 * of connected lines, assigns 1:500 sheet names and per-sheet map numbers, and copies ownership
 * between lines and points. DataDisposal runs the enabled steps in a fixed order using the option
 * flags from the base class. Each step reloads the data it needs and writes inside
 * DaoConnection.Batch, returning a count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.Configure;
using Com.Entity.Pipe;
using DaoBase.DaoPipe;

namespace DaoFactory.DaoPipe
{
    /// <summary>
    /// 数据处理（数据入库）：按处理选项整理数据文件中的管点、管线
    /// </summary>
    public class DaoPipeDispose : DaoPipeDisposeBase
    {
        #region 处理
        /// <summary>
        /// 按处理选项依次处理：管线坐标、管点角度、点特征、图名、权属
        /// </summary>
        public override void DataDisposal()
        {
            // Each enabled step runs once, in this order, and reloads its data from the tables.
            if (IsDisposePipePline)
            {
                UpdatePipePointCoor();
            }
            if (IsDisposePipePoint)
            {
                UpdatePointAngle();
            }
            if (IsFillIFeatureOnPipeNum)
            {
                FillFeatureOnPipeNum();
            }
            if (IsFillInMapName)
            {
                FillMapName();
            }
            if (IsFillInBelong)
            {
                FillBelong();
            }
        }

        /// <summary>
        /// 绘管线图前的处理：由管点更新管线坐标，并计算管点角度
        /// </summary>
        public void DataDisposalToDrawMap()
        {
            UpdatePipePointCoor();
            UpdatePointAngle();
        }

        /// <summary>
        /// 由管点表更新管线起止点的坐标和地面高程（没有该点号的管点时不变）
        /// </summary>
        public void UpdatePipePointCoor()
        {
            // The format runs once with Ben and once with End, giving the BenX/BenY/BenSurf_H and
            // EndX/EndY/EndSurf_H updates. The WHERE clause leaves ends whose number has no point
            // unchanged instead of nulling them. The two row counts are summed.
            DaoConnection.Batch(() => new[] { "Ben", "End" }.Sum(b => DaoConnection.Execute(string.Format(
                "UPDATE PipePline SET {0}X = (SELECT X FROM PipePoint WHERE ExpNum = PipePline.{0}ExpNum), "
                + "{0}Y = (SELECT Y FROM PipePoint WHERE ExpNum = PipePline.{0}ExpNum), "
                + "{0}Surf_H = (SELECT Z FROM PipePoint WHERE ExpNum = PipePline.{0}ExpNum) "
                + "WHERE {0}ExpNum IN (SELECT ExpNum FROM PipePoint)", b))));
        }

        /// <summary>
        /// 填写图上点号：同一图幅内同一类型代码的管点按点号顺序编为类型代码加序号（如JS1、JS2）
        /// </summary>
        public override void UpdateMapNum()
        {
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            DaoConnection.Batch(() =>
            {
                // Groups are keyed by map sheet and type code, so numbering restarts at 1 in each
                // sheet for each type.
                foreach (var group in points.GroupBy(b => new { b.MapName, Code = SystemConfigure.GetPipeTypeCode(b.ExpNum) }))
                {
                    int intNum = 0;
                    // Ordering is ordinal and ignores case, so JS10 sorts before JS2. In one sheet
                    // they get map numbers JS1 and JS2 respectively.
                    foreach (EntPipePoint point in group.OrderBy(b => b.ExpNum, StringComparer.OrdinalIgnoreCase))
                    {
                        intNum++;
                        DaoConnection.Execute("UPDATE PipePoint SET MapNum = @p0 WHERE Id = @p1", group.Key.Code + intNum, point.Id);
                    }
                }
                // The batch result is the number of points loaded, not the number of rows changed.
                return points.Count;
            });
        }
        #endregion

        #region 各处理步骤
        /// <summary>
        /// 管点角度：朝所连第一条管线另一端管点的方向（图上角度，弧度）
        /// </summary>
        private void UpdatePointAngle()
        {
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            // Only points with coordinates can be targets, and the first such point for each
            // number is used.
            Dictionary<string, EntPipePoint> located = points.Where(b => b.X.HasValue && b.Y.HasValue).GroupBy(b => b.ExpNum, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(b => b.Key, b => b.First(), StringComparer.OrdinalIgnoreCase);
            // 点号 → 所连第一条管线另一端的点号
            Dictionary<string, string> otherNums = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The first line seen for a number wins; later lines at that number do not change its
            // target.
            foreach (EntPipePline pline in new DaoPipePline().GetData())
            {
                if (!otherNums.ContainsKey(pline.BenExpNum))
                {
                    otherNums[pline.BenExpNum] = pline.EndExpNum;
                }
                if (!otherNums.ContainsKey(pline.EndExpNum))
                {
                    otherNums[pline.EndExpNum] = pline.BenExpNum;
                }
            }
            DaoConnection.Batch(() =>
            {
                int intCount = 0;
                foreach (EntPipePoint point in points.Where(b => b.X.HasValue && b.Y.HasValue))
                {
                    string strOtherNum;
                    EntPipePoint other;
                    if (otherNums.TryGetValue(point.ExpNum, out strOtherNum) && located.TryGetValue(strOtherNum, out other))
                    {
                        // Atan2(dX, dY) measures from the +Y direction: a target straight along +Y
                        // gives 0, and one straight along +X gives π/2.
                        double dblAngle = Math.Atan2(other.X.Value - point.X.Value, other.Y.Value - point.Y.Value);
                        intCount += DaoConnection.Execute("UPDATE PipePoint SET Angle = @p0 WHERE Id = @p1", dblAngle, point.Id);
                    }
                }
                return intCount;
            });
        }

        /// <summary>
        /// 点特征为空的管点按所连管线数填写：3条为三通，4条为四通，更多为多通
        /// </summary>
        private void FillFeatureOnPipeNum()
        {
            // Each line adds one count to each of its end numbers, ignoring case. A line with both
            // ends equal counts twice at that number.
            Dictionary<string, int> pipeNums = new DaoPipePline().GetData().SelectMany(b => new[] { b.BenExpNum, b.EndExpNum })
                .GroupBy(b => b, StringComparer.OrdinalIgnoreCase).ToDictionary(b => b.Key, b => b.Count(), StringComparer.OrdinalIgnoreCase);
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            DaoConnection.Batch(() =>
            {
                int intCount = 0;
                foreach (EntPipePoint point in points.Where(b => b.Feature == "" && pipeNums.ContainsKey(b.ExpNum) && pipeNums[b.ExpNum] >= 3))
                {
                    int intNum = pipeNums[point.ExpNum];
                    // Example: 3 lines gives 三通, 4 gives 四通, and 5 or more gives 多通. Points with a
                    // non-empty feature or fewer than three lines are left alone.
                    intCount += DaoConnection.Execute("UPDATE PipePoint SET Feature = @p0 WHERE Id = @p1", intNum == 3 ? "三通" : intNum == 4 ? "四通" : "多通", point.Id);
                }
                return intCount;
            });
        }

        /// <summary>
        /// 图名：1:500图幅（250米见方）按西南角坐标的公里数编号，纵坐标在前，如“3810.25-502.50”
        /// </summary>
        private void FillMapName()
        {
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            // Example: X=3810312.4 gives floor(15241.2496)=15241, times 0.25 = 3810.25, and
            // Y=502600 gives 2010 × 0.25 = 502.50, so the name is 3810.25-502.50. Invariant
            // culture keeps the decimal separator a dot.
            DaoConnection.Batch(() => points.Where(b => b.X.HasValue && b.Y.HasValue).Sum(b => DaoConnection.Execute("UPDATE PipePoint SET MapName = @p0 WHERE Id = @p1",
                string.Format(CultureInfo.InvariantCulture, "{0:0.00}-{1:0.00}", Math.Floor(b.X.Value / 250) * 0.25, Math.Floor(b.Y.Value / 250) * 0.25), b.Id)));
        }

        /// <summary>
        /// 权属：权属为空的管线取起止点管点的权属，再让权属为空的管点取所连管线的权属
        /// </summary>
        private void FillBelong()
        {
            // The line update runs first, so the point update can pick up ownership just copied
            // onto lines. A line takes a non-empty ownership from either end point. Rows with no
            // match get an empty string through COALESCE. Both row counts are added.
            DaoConnection.Batch(() => DaoConnection.Execute("UPDATE PipePline SET Belong = COALESCE((SELECT Belong FROM PipePoint "
                    + "WHERE ExpNum IN (PipePline.BenExpNum, PipePline.EndExpNum) AND IFNULL(Belong, '') <> ''), '') WHERE IFNULL(Belong, '') = ''")
                + DaoConnection.Execute("UPDATE PipePoint SET Belong = COALESCE((SELECT Belong FROM PipePline "
                    + "WHERE (BenExpNum = PipePoint.ExpNum OR EndExpNum = PipePoint.ExpNum) AND IFNULL(Belong, '') <> ''), '') WHERE IFNULL(Belong, '') = ''"));
        }
        #endregion
    }
}
