/*
 * Loads every pipe point and pipe line, builds shared lookups from them, and then runs each
 * enabled check in a fixed order. Every check appends its findings to one result list, which is
 * numbered at the end. The public bool fields choose which checks run. The private check methods
 * read the points, lines and lookups that ExecutePipeDataCheck fills, so that method must run
 * first. Every finding goes through AddPoint or AddPline into Add, which takes the pipe category
 * from a point number. Results can be saved, replacing the stored ones, and read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com;
using Com.Configure;
using Com.Entity.Pipe;
using Com.Kind;
using DaoFactory.BasicData;

namespace DaoFactory.DaoPipe
{
    /// <summary>
    /// 管线数据检查：按检查选项检查数据文件中的管点和管线，每个问题得一条检查结果；检查结果可保存和提取
    /// </summary>
    public class DaoPipeDataCheck
    {
        #region 检查选项
        /// <summary>
        /// 管点坐标检查：管点的X或Y为空或为0
        /// </summary>
        public bool chkGdZB;

        /// <summary>
        /// 管点属性检查：点特征、附属物不是该管线类型的可选值
        /// </summary>
        public bool chkGdSS;

        /// <summary>
        /// 管线属性检查：管线材质不是该管线类型的可选值
        /// </summary>
        public bool chkGxSS;

        /// <summary>
        /// 缺失编码检查：管点点号不以管线类型代码开头，管线的起点号或终点号为空
        /// </summary>
        public bool chkQsBM;

        /// <summary>
        /// 管点重复检查：几个管点用同一个点号
        /// </summary>
        public bool chkGdDouble;

        /// <summary>
        /// 深度合理性检查：管线起点或终点的埋深小于等于0
        /// </summary>
        public bool chkSdHL;

        /// <summary>
        /// 多余注释检查：有注记位置却没有注记文字（管点说明、图上点号、管线注记）
        /// </summary>
        public bool chkDYZS;

        /// <summary>
        /// 点线位置检查：管线的起点或终点在管点表中没有，或管线端点坐标与管点坐标不一致
        /// </summary>
        public bool chkDXWZ;

        /// <summary>
        /// 管线重复检查：几条管线连接同样的两个点号（不论方向）
        /// </summary>
        public bool chkGxDouble;

        /// <summary>
        /// 必填项检查：管点的点特征和附属物都为空或地面高程为空；管线的材质、管径、起点埋深、终点埋深为空
        /// </summary>
        public bool chkRequiredIsNullCheck;

        /// <summary>
        /// 排水异常检查：排水管线起点的管底高程低于终点（逆坡）
        /// </summary>
        public bool chkPSYC;

        /// <summary>
        /// 井内异常检查：所连管线在井点的埋深大于井深
        /// </summary>
        public bool chkJNYC;

        /// <summary>
        /// 埋深一致性检查：没有附属物（或为探测点）且不是变深点的管点上，各管线的埋深不一致
        /// </summary>
        public bool chkMyXY;

        /// <summary>
        /// 小管接大管检查：排水管线由大管流入小管
        /// </summary>
        public bool chkSmallTolargePipeCheck;

        /// <summary>
        /// 管点间距检查：两个管点相距小于0.1米
        /// </summary>
        public bool chkGDDC;

        /// <summary>
        /// 管线超长检查：管线平面长度大于GXCCValue
        /// </summary>
        public bool chkGXCC;

        /// <summary>
        /// 管线超长检查的长度（米），默认75米（1:500图上15厘米）
        /// </summary>
        public double GXCCValue = 75;
        #endregion

        #region 检查中的数据
        /// <summary>
        /// 管点间距检查的最小间距（米）
        /// </summary>
        private const double dblMinPointDistance = 0.1;

        /// <summary>
        /// 全部管点
        /// </summary>
        private List<EntPipePoint> points;

        /// <summary>
        /// 全部管线
        /// </summary>
        private List<EntPipePline> plines;

        /// <summary>
        /// 点号 → 该点号的第一个管点（不区分大小写）
        /// </summary>
        private Dictionary<string, EntPipePoint> pointByNum;

        /// <summary>
        /// 点号 → 连到该点号的管线及其在该点的埋深（不区分大小写）
        /// </summary>
        private ILookup<string, (EntPipePline Pline, double? Depth)> plineEnds;

        /// <summary>
        /// 管线类型Id → 该类型的属性选择列表
        /// </summary>
        private Dictionary<int, Dictionary<string, List<string>>> selectLists;

        /// <summary>
        /// 检查结果
        /// </summary>
        private List<EntPipeDataCheck> results;
        #endregion

        #region 检查
        /// <summary>
        /// 执行选中的各项检查，返回全部检查结果（序号从1起）
        /// </summary>
        public List<EntPipeDataCheck> ExecutePipeDataCheck()
        {
            // Data is reloaded on every run, so the checks see the current tables and nothing
            // carries over from an earlier run.
            points = new DaoPipePoint().GetData();
            plines = new DaoPipePline().GetData();
            // Point numbers are matched case-insensitively. When several points share a number,
            // only the first is indexed, and FindPoint and AddPline use that one. The duplicates
            // themselves are reported by CheckPointDouble.
            pointByNum = points.GroupBy(b => b.ExpNum, StringComparer.OrdinalIgnoreCase).ToDictionary(b => b.Key, b => b.First(), StringComparer.OrdinalIgnoreCase);
            // Each line is entered twice: under its start number with its start depth, and under
            // its end number with its end depth. For example, line JS1→JS2 with depths 1.2 and 1.5
            // gives JS1→(line, 1.2) and JS2→(line, 1.5). An unknown number yields an empty
            // sequence from the lookup.
            plineEnds = plines.Select(b => (Num: b.BenExpNum, Pline: b, Depth: b.BenDepth)).Concat(plines.Select(b => (Num: b.EndExpNum, Pline: b, Depth: b.EndDepth)))
                .ToLookup(b => b.Num, b => (b.Pline, b.Depth), StringComparer.OrdinalIgnoreCase);
            // Selection lists are cached per pipe type only for the length of this run.
            selectLists = new Dictionary<int, Dictionary<string, List<string>>>();
            results = new List<EntPipeDataCheck>();
            (bool IsOn, Action Check)[] checks =
            {
                (chkGdZB, CheckPointCoordinate),
                (chkGdSS, CheckPointAttribute),
                (chkGxSS, CheckPlineAttribute),
                (chkQsBM, CheckMissingCode),
                (chkGdDouble, CheckPointDouble),
                (chkSdHL, CheckDepth),
                (chkDYZS, CheckRedundantNote),
                (chkDXWZ, CheckPointLinePosition),
                (chkGxDouble, CheckPlineDouble),
                (chkRequiredIsNullCheck, CheckRequired),
                (chkPSYC, CheckDrainageSlope),
                (chkJNYC, CheckWell),
                (chkMyXY, CheckDepthConsistent),
                (chkSmallTolargePipeCheck, CheckSmallToLarge),
                (chkGDDC, CheckPointDistance),
                (chkGXCC, CheckPlineLength)
            };
            // Checks run in array order, so the results come grouped by check type in that order.
            foreach (var item in checks.Where(b => b.IsOn))
            {
                item.Check();
            }
            // Numbering happens after all checks, so IndexNum is the 1-based position in the
            // combined list.
            for (int i = 0; i < results.Count; i++)
            {
                results[i].IndexNum = i + 1;
            }
            return results;
        }

        /// <summary>
        /// 管点坐标检查：管点的X或Y为空或为0
        /// </summary>
        private void CheckPointCoordinate()
        {
            // Null and zero both count as missing. A point with X=0 and a valid Y still gives a
            // single result.
            foreach (EntPipePoint point in points.Where(b => !b.X.HasValue || !b.Y.HasValue || b.X == 0 || b.Y == 0))
            {
                AddPoint(point, "管点坐标检查", "管点坐标为空或为0", "");
            }
        }

        /// <summary>
        /// 管点属性检查：点特征、附属物不是该管线类型的可选值
        /// </summary>
        private void CheckPointAttribute()
        {
            foreach (EntPipePoint point in points)
            {
                // An unknown pipe type gives an empty dictionary, so ContainsKey fails and the
                // point yields no result.
                Dictionary<string, List<string>> lists = SelectLists(point.ExpNum);
                foreach (string[] item in new[] { new[] { "点特征", point.Feature }, new[] { "附属物", point.Subsid } })
                {
                    // Empty values are left to CheckRequired. A value is flagged only when the
                    // type defines a list for that attribute and the value is not in it.
                    if (item[1] != "" && lists.ContainsKey(item[0]) && !lists[item[0]].Contains(item[1]))
                    {
                        AddPoint(point, "管点属性检查", item[0] + "不是可选值", item[1]);
                    }
                }
            }
        }

        /// <summary>
        /// 管线属性检查：管线材质不是该管线类型的可选值
        /// </summary>
        private void CheckPlineAttribute()
        {
            foreach (EntPipePline pline in plines)
            {
                // The line's pipe type comes from its start number.
                Dictionary<string, List<string>> lists = SelectLists(pline.BenExpNum);
                if (pline.Material != "" && lists.ContainsKey("管线材质") && !lists["管线材质"].Contains(pline.Material))
                {
                    AddPline(pline, "管线属性检查", "管线材质不是可选值", pline.Material);
                }
            }
        }

        /// <summary>
        /// 缺失编码检查：管点点号不以管线类型代码开头，管线的起点号或终点号为空
        /// </summary>
        private void CheckMissingCode()
        {
            // A number counts as coded when SystemConfigure can resolve a pipe type from it.
            foreach (EntPipePoint point in points.Where(b => SystemConfigure.GetPipeTypeColour(b.ExpNum) == null))
            {
                AddPoint(point, "缺失编码检查", "点号没有管线类型代码", point.ExpNum);
            }
            // Numbers made only of whitespace count as empty.
            foreach (EntPipePline pline in plines.Where(b => b.BenExpNum.Trim() == "" || b.EndExpNum.Trim() == ""))
            {
                AddPline(pline, "缺失编码检查", "起点号或终点号为空", "");
            }
        }

        /// <summary>
        /// 管点重复检查：几个管点用同一个点号
        /// </summary>
        private void CheckPointDouble()
        {
            // Grouping is case-insensitive, matching pointByNum, so JS1 and js1 are duplicates.
            // Every member of a group is reported together with the group size.
            foreach (IGrouping<string, EntPipePoint> group in points.GroupBy(b => b.ExpNum, StringComparer.OrdinalIgnoreCase).Where(b => b.Count() > 1))
            {
                foreach (EntPipePoint point in group)
                {
                    AddPoint(point, "管点重复检查", "点号重复", "共" + group.Count() + "个");
                }
            }
        }

        /// <summary>
        /// 深度合理性检查：管线起点或终点的埋深小于等于0
        /// </summary>
        private void CheckDepth()
        {
            foreach (EntPipePline pline in plines)
            {
                // A null depth compares false, so only present depths reach .Value. Missing depths
                // are reported by CheckRequired instead.
                if (pline.BenDepth <= 0)
                {
                    AddPline(pline, "深度合理性检查", "起点埋深小于等于0", pline.BenDepth.Value.ToString("0.00"));
                }
                if (pline.EndDepth <= 0)
                {
                    AddPline(pline, "深度合理性检查", "终点埋深小于等于0", pline.EndDepth.Value.ToString("0.00"));
                }
            }
        }

        /// <summary>
        /// 多余注释检查：有注记位置却没有注记文字（管点说明、图上点号、管线注记）
        /// </summary>
        private void CheckRedundantNote()
        {
            foreach (EntPipePoint point in points)
            {
                // Empty text with either coordinate present is enough to flag the point.
                if (point.Explain == "" && (point.ExplainX.HasValue || point.ExplainY.HasValue))
                {
                    AddPoint(point, "多余注释检查", "没有说明却有说明注记位置", "");
                }
                if (point.MapNum == "" && (point.MapX.HasValue || point.MapY.HasValue))
                {
                    AddPoint(point, "多余注释检查", "没有图上点号却有其注记位置", "");
                }
            }
            foreach (EntPipePline pline in plines.Where(b => b.NoteTextString == "" && (b.NoteX.HasValue || b.NoteY.HasValue)))
            {
                AddPline(pline, "多余注释检查", "没有管线注记文字却有注记位置", "");
            }
        }

        /// <summary>
        /// 点线位置检查：管线的起点或终点在管点表中没有，或管线端点坐标与管点坐标不一致
        /// </summary>
        private void CheckPointLinePosition()
        {
            foreach (EntPipePline pline in plines)
            {
                CheckPlineEnd(pline, "起点", pline.BenExpNum, pline.BenX, pline.BenY);
                CheckPlineEnd(pline, "终点", pline.EndExpNum, pline.EndX, pline.EndY);
            }
        }

        /// <summary>
        /// 点线位置检查的一端：该点号的管点要存在，且与管线端点坐标相差不超过1毫米
        /// </summary>
        private void CheckPlineEnd(EntPipePline pline, string end, string expNum, double? x, double? y)
        {
            // The lookup is case-insensitive. When either side lacks a coordinate, only the
            // point's existence is checked.
            EntPipePoint point = FindPoint(expNum);
            if (point == null)
            {
                AddPline(pline, "点线位置检查", end + "在管点表中没有", expNum);
            }
            else if (x.HasValue && y.HasValue && point.X.HasValue && point.Y.HasValue)
            {
                // Example: line end (100.000, 200.000) and point (100.003, 200.004) are 0.005 m
                // apart, which is over the 1 mm tolerance, so the result reads "相差0.005米".
                double dblDistance = Math.Sqrt(Math.Pow(x.Value - point.X.Value, 2) + Math.Pow(y.Value - point.Y.Value, 2));
                if (dblDistance > 0.001)
                {
                    AddPline(pline, "点线位置检查", end + "坐标与管点坐标不一致", "相差" + dblDistance.ToString("0.000") + "米");
                }
            }
        }

        /// <summary>
        /// 管线重复检查：几条管线连接同样的两个点号（不论方向）
        /// </summary>
        private void CheckPlineDouble()
        {
            // The key upper-cases both numbers and sorts them, so JS2→js1 and JS1→JS2 both become
            // "JS1|JS2". Each line in a group of two or more is reported.
            foreach (IGrouping<string, EntPipePline> group in plines.GroupBy(b => string.Join("|", new[] { b.BenExpNum.ToUpper(), b.EndExpNum.ToUpper() }.OrderBy(c => c, StringComparer.Ordinal)))
                .Where(b => b.Count() > 1))
            {
                foreach (EntPipePline pline in group)
                {
                    AddPline(pline, "管线重复检查", "管线重复", "共" + group.Count() + "条");
                }
            }
        }

        /// <summary>
        /// 必填项检查：管点的点特征和附属物都为空或地面高程为空；管线的材质、管径、起点埋深、终点埋深为空
        /// </summary>
        private void CheckRequired()
        {
            foreach (EntPipePoint point in points)
            {
                List<string> names = new List<string>();
                // Only both being empty is flagged, because one of the two attributes is enough.
                if (point.Feature == "" && point.Subsid == "")
                {
                    names.Add("点特征或附属物");
                }
                if (!point.Z.HasValue)
                {
                    names.Add("地面高程");
                }
                // All missing fields of one point go into a single result, for example
                // "点特征或附属物、地面高程".
                if (names.Count > 0)
                {
                    AddPoint(point, "必填项检查", "必填项为空", string.Join("、", names));
                }
            }
            foreach (EntPipePline pline in plines)
            {
                List<string> names = new List<string>();
                if (pline.Material == "")
                {
                    names.Add("材质");
                }
                if (pline.D_S == "")
                {
                    names.Add("管径");
                }
                if (!pline.BenDepth.HasValue)
                {
                    names.Add("起点埋深");
                }
                if (!pline.EndDepth.HasValue)
                {
                    names.Add("终点埋深");
                }
                if (names.Count > 0)
                {
                    // As with points, each line gives at most one result listing every missing
                    // field.
                    AddPline(pline, "必填项检查", "必填项为空", string.Join("、", names));
                }
            }
        }

        /// <summary>
        /// 排水异常检查：排水管线起点的管底高程低于终点，即逆坡（管底高程为地面高程减埋深，流向为起点到终点）
        /// </summary>
        private void CheckDrainageSlope()
        {
            // Only drainage lines, judged by start number, that have both surface heights and both
            // depths are compared.
            foreach (EntPipePline pline in plines.Where(b => IsDrainage(b.BenExpNum) && b.BenSurf_H.HasValue && b.BenDepth.HasValue && b.EndSurf_H.HasValue && b.EndDepth.HasValue))
            {
                // Example: start surface 10.00 minus depth 2.00 gives 8.000, and end 10.20 minus
                // 1.90 gives 8.300. Since 8.000 < 8.300, the line is reported with "8.000/8.300".
                double dblBenH = pline.BenSurf_H.Value - pline.BenDepth.Value;
                double dblEndH = pline.EndSurf_H.Value - pline.EndDepth.Value;
                if (dblBenH < dblEndH)
                {
                    AddPline(pline, "排水异常检查", "起点管底低于终点（逆坡）", dblBenH.ToString("0.000") + "/" + dblEndH.ToString("0.000"));
                }
            }
        }

        /// <summary>
        /// 井内异常检查：所连管线在井点的埋深大于井深
        /// </summary>
        private void CheckWell()
        {
            foreach (EntPipePoint point in points.Where(b => b.WellDepth.HasValue))
            {
                // Each connected line whose depth at this point exceeds the well depth gives its
                // own result, with the line's other end number recorded as the end number.
                foreach ((EntPipePline Pline, double Depth) item in DepthsAt(point.ExpNum).Where(b => b.Depth > point.WellDepth.Value))
                {
                    AddPoint(point, "井内异常检查", "管线埋深大于井深", "埋深" + item.Depth.ToString("0.00") + "，井深" + point.WellDepth.Value.ToString("0.00"), OtherEnd(item.Pline, point.ExpNum));
                }
            }
        }

        /// <summary>
        /// 埋深一致性检查：没有附属物（或为探测点）且不是变深点的管点上，各管线的埋深不一致
        /// </summary>
        private void CheckDepthConsistent()
        {
            // Only points with no attachment or a detection-point attachment, and whose feature is
            // not a depth change, are checked.
            foreach (EntPipePoint point in points.Where(b => (b.Subsid == "" || b.Subsid == "探测点") && b.Feature != "变深"))
            {
                List<double> depths = DepthsAt(point.ExpNum).Select(b => b.Depth).ToList();
                // Depths within 1 mm count as equal. For example, 1.20, 1.20 and 1.35 spread by
                // 0.15 and are reported. Points with fewer than two known depths are skipped.
                if (depths.Count > 1 && depths.Max() - depths.Min() > 0.001)
                {
                    AddPoint(point, "埋深一致性检查", "各管线埋深不一致", string.Join("、", depths.Select(b => b.ToString("0.00"))));
                }
            }
        }

        /// <summary>
        /// 小管接大管检查：排水管线由大管流入小管
        /// </summary>
        private void CheckSmallToLarge()
        {
            // Flow runs from start to end, so the lines feeding a line are those whose end number
            // equals its start number.
            foreach (EntPipePline down in plines.Where(b => IsDrainage(b.BenExpNum) && b.Width > 0))
            {
                // Example: an upstream drainage line ending at JS5 with Width 600 and a line
                // starting at JS5 with Width 400 give one result on the downstream line. Each
                // wider feeding line gives its own result.
                foreach (EntPipePline up in plineEnds[down.BenExpNum].Select(b => b.Pline).Where(b => DaoPipePoint.SameNum(b.EndExpNum, down.BenExpNum) && IsDrainage(b.BenExpNum) && b.Width > down.Width))
                {
                    AddPline(down, "小管接大管检查", "大管接小管", "上游" + up.BenExpNum + "-" + up.EndExpNum + "管径" + up.D_S + "，本管线管径" + down.D_S);
                }
            }
        }

        /// <summary>
        /// 管点间距检查：两个管点相距小于0.1米
        /// </summary>
        private void CheckPointDistance()
        {
            // Sorting by X allows a sweep: the inner loop stops once the X gap reaches 0.1 m,
            // because the straight-line distance can then be no smaller.
            List<EntPipePoint> located = points.Where(b => b.X.HasValue && b.Y.HasValue).OrderBy(b => b.X.Value).ToList();
            for (int i = 0; i < located.Count; i++)
            {
                for (int j = i + 1; j < located.Count && located[j].X.Value - located[i].X.Value < dblMinPointDistance; j++)
                {
                    // Example: X 10.00 and 10.05 with Y 5.00 and 5.08 give
                    // sqrt(0.0025+0.0064)≈0.094 m. The later point in X order is reported,
                    // carrying the earlier point's number.
                    double dblDistance = Math.Sqrt(Math.Pow(located[j].X.Value - located[i].X.Value, 2) + Math.Pow(located[j].Y.Value - located[i].Y.Value, 2));
                    if (dblDistance < dblMinPointDistance)
                    {
                        AddPoint(located[j], "管点间距检查", "与管点" + located[i].ExpNum + "相距小于" + dblMinPointDistance + "米", dblDistance.ToString("0.000"), located[i].ExpNum);
                    }
                }
            }
        }

        /// <summary>
        /// 管线超长检查：管线平面长度大于GXCCValue
        /// </summary>
        private void CheckPlineLength()
        {
            // The length is compared with whatever GXCCValue holds when the check runs.
            foreach (EntPipePline pline in plines.Where(b => b.Length > GXCCValue))
            {
                AddPline(pline, "管线超长检查", "管线长度超过" + GXCCValue + "米", pline.Length.ToString("0.000"));
            }
        }
        #endregion

        #region 检查用的方法
        /// <summary>
        /// 该点号的管点，没有时为null
        /// </summary>
        private EntPipePoint FindPoint(string expNum)
        {
            EntPipePoint point;
            // Uses the case-insensitive pointByNum built in ExecutePipeDataCheck, so it returns
            // the first point with that number.
            return pointByNum.TryGetValue(expNum, out point) ? point : null;
        }

        /// <summary>
        /// 点号所属管线类型的属性选择列表（属性名称 → 可选值），类型不明时为空
        /// </summary>
        private Dictionary<string, List<string>> SelectLists(string expNum)
        {
            // The list is loaded once per type id for the current pipe standard and then reused
            // from selectLists.
            ScPipeTypeColour pipeType = SystemConfigure.GetPipeTypeColour(expNum);
            if (pipeType == null)
            {
                return new Dictionary<string, List<string>>();
            }
            if (!selectLists.ContainsKey(pipeType.Id))
            {
                selectLists[pipeType.Id] = new ScPipeSelectList().GetDicPipeSelectLists(ComApplication.CurrentPipeStandardId, pipeType.Id, "");
            }
            return selectLists[pipeType.Id];
        }

        /// <summary>
        /// 点号是否属于排水类管线
        /// </summary>
        private static bool IsDrainage(string expNum)
        {
            ScPipeTypeColour pipeType = SystemConfigure.GetPipeTypeColour(expNum);
            return pipeType != null && pipeType.PipeMaxTypeName == "排水";
        }

        /// <summary>
        /// 连到该点号的各管线在该点的埋深（没有埋深的不计）
        /// </summary>
        private IEnumerable<(EntPipePline Pline, double Depth)> DepthsAt(string expNum)
        {
            // Ends with no depth are dropped.
            return plineEnds[expNum].Where(b => b.Depth.HasValue).Select(b => (b.Pline, b.Depth.Value));
        }

        /// <summary>
        /// 管线另一端的点号
        /// </summary>
        private static string OtherEnd(EntPipePline pline, string expNum)
        {
            // Returns the end number when the start matches and the start number otherwise, so a
            // line whose ends are equal returns that same number.
            return DaoPipePoint.SameNum(pline.BenExpNum, expNum) ? pline.EndExpNum : pline.BenExpNum;
        }

        /// <summary>
        /// 记下一个管点的问题
        /// </summary>
        private void AddPoint(EntPipePoint point, string checkType, string errorContent, string information, string endExpNum = "")
        {
            // The location and map sheet are the point's own.
            Add("管线点", point.ExpNum, endExpNum, point.MapName, point.X, point.Y, point.Id, checkType, errorContent, information);
        }

        /// <summary>
        /// 记下一条管线的问题（位置取起点，图幅取起点管点的图幅）
        /// </summary>
        private void AddPline(EntPipePline pline, string checkType, string errorContent, string information)
        {
            // The map sheet comes from the start point and is empty when no such point exists.
            EntPipePoint point = FindPoint(pline.BenExpNum);
            Add("管线段", pline.BenExpNum, pline.EndExpNum, point == null ? "" : point.MapName, pline.BenX, pline.BenY, pline.Id, checkType, errorContent, information);
        }

        /// <summary>
        /// 记下一条检查结果，管线大类、小类由点号得到
        /// </summary>
        private void Add(string checkObject, string expNum, string endExpNum, string mapName, double? x, double? y, long id, string checkType, string errorContent, string information)
        {
            // For line results, expNum is the start number, so the category is the start's type.
            // Unknown types give empty category strings.
            ScPipeTypeColour pipeType = SystemConfigure.GetPipeTypeColour(expNum);
            results.Add(new EntPipeDataCheck
            {
                CheckObject = checkObject,
                CheckType = checkType,
                MapName = mapName,
                PipeMaxType = pipeType == null ? "" : pipeType.PipeMaxTypeName,
                PipeMinType = pipeType == null ? "" : pipeType.PipeMinTypeName,
                ExpNum = expNum,
                EndExpNum = endExpNum,
                Information = information,
                ErrorContent = errorContent,
                X = x,
                Y = y,
                PipeId = id
            });
        }
        #endregion

        #region 检查记录
        /// <summary>
        /// 保存检查记录（替换原有的记录）
        /// </summary>
        public void ImportDataCheck(List<EntPipeDataCheck> checks)
        {
            DaoConnection.Batch(() =>
            {
                // Deleting first means the table afterwards holds only the given list. The list's
                // count is returned as the batch result.
                DaoConnection.Execute("DELETE FROM PipeDataCheck");
                checks.ForEach(b => DaoDataTable.Insert(DaoDataTable.PipeDataCheck, DaoDataTable.PipeDataCheckColumns, b));
                return checks.Count;
            });
        }

        /// <summary>
        /// 提取保存的检查记录
        /// </summary>
        public List<EntPipeDataCheck> GetDataCheck()
        {
            // Uses the same column list as the insert, so the read mapping matches what was saved.
            // Rows come back in Id order.
            return DaoDataTable.Read<EntPipeDataCheck>("SELECT " + string.Join(", ", DaoDataTable.PipeDataCheckColumns) + " FROM PipeDataCheck ORDER BY Id");
        }
        #endregion
    }
}
