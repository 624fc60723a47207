/*
 * Computes pipeline survey workload statistics in a WPF window, shows them in a list view and can
 * export them to an Excel file. A statistics run clears the four per-type dictionaries and loads
 * points and segments either from the AutoCAD drawing or through the data access classes. It then
 * hands them to either an overall aggregation or a per-group one. Both fill the dictionaries
 * through GxLineStat and GxPointStat and then turn them into rows with WorkLoadStatGxStyle, so
 * those calls must come in that order. Summary rows are appended and the summary text boxes are
 * set. The container generator handler then bolds the summary rows and shades the even rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TortaFen.CADPipe;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using Com.Configure;
using PipeStandard.Excel;
using WPF;
using System.Windows.Forms;

namespace TortaFen.Win
{
    /// <summary>
    /// WinPipeWorkLoadStat.xaml 的交互逻辑
    /// </summary>
    public partial class WinPipeWorkLoadStat : Window
    {
        /// <summary>
        /// Summed segment length per minor pipe type name, as returned by
        /// SystemConfigure.GetPipeMinTypeName for a segment's start exploration number. GxLineStat
        /// adds to it rather than replacing it, so it must be emptied before each statistics pass.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> dicPipeLenght = new System.Collections.Generic.Dictionary<string, double>();
        /// <summary>
        /// Number of counted segments per minor pipe type name. It is updated together with the
        /// length entry in GxLineStat, so a type key is in both dictionaries or in neither.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> dicPipeNum = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// Point count per minor pipe type name for points where VerdictPatency returns false.
        /// GxPointStat replaces this dictionary each time it receives a non-null list.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> dicTruePoint = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// Point count per minor pipe type name for points where VerdictPatency returns true.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> dicFalsePoint = new System.Collections.Generic.Dictionary<string, int>();


        /// <summary>
        /// 管线工作量统计模块
        /// </summary>
        public WinPipeWorkLoadStat()
        {
            InitializeComponent();
            // Row containers do not exist until the list view generates them. Subscribing here
            // lets the row styling run each time the container generator changes status, for
            // instance after a new ItemsSource has been generated.
            dgPipeWorkLoadStat.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        /// <summary>
        /// 统计管线工作量事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStatistics_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The wall-clock time is taken twice: once as text for the message, and once as a
                // DateTime for computing the elapsed span.
                String strStartDate =DateTime.Now.ToLongTimeString();
                DateTime dtStatrt = DateTime.Now;
                // GxLineStat adds to the length and count dictionaries rather than replacing them.
                // Without this clearing, an overall run would add onto the previous run's figures.
                dicPipeLenght.Clear();
                dicPipeNum.Clear();
                dicTruePoint.Clear();
                dicFalsePoint.Clear();
                // Clearing the grid first means the old table is not left on screen if the run
                // throws, or if a grouped run finds neither points nor segments. The summary text
                // boxes are not reset here.
                dgPipeWorkLoadStat.ItemsSource = null;
                // The source radio button selects AutoCAD entities; otherwise the data is read
                // through the data access classes.
                if (robCAD.IsChecked.Value)
                {
                    WorkLoadStat_CAD();
                }
                else
                    WorkLoadStat_MDB();

                //宽度自适应
                System.Windows.Controls.GridView gView = dgPipeWorkLoadStat.View as System.Windows.Controls.GridView;
                if (gView != null)
                {
                    foreach (var gvc in gView.Columns)
                    {
                        // Each column is fixed to its current actual width and then set back to
                        // NaN (auto). This makes the GridView re-measure the column against the
                        // new rows; assigning NaN alone changes nothing if the width is already
                        // NaN.
                        gvc.Width = gvc.ActualWidth;
                        gvc.Width = Double.NaN;
                    }
                }
                string strEndDate = DateTime.Now.ToLongTimeString();
                DateTime dtEnd = DateTime.Now;
                TimeSpan ts = dtEnd.Subtract(dtStatrt);

                // TotalSeconds formatted with "00" is rounded to a whole number with at least two
                // digits, e.g. 3.6 s shows as "04" and 125.2 s as "125".
                WPFApplication.ShowMessageBox("管线工作量统计完成！" + Environment.NewLine + "开始时间：" + strStartDate + Environment.NewLine + "结束时间：" + strEndDate + Environment.NewLine +"共开销："+ts.TotalSeconds.ToString("00")+"秒");
            }
            catch (Exception ex)
            {
                // Any exception from loading or aggregating ends up here as a message box. This
                // includes a null Feature, Subsid or Remark reaching Trim in VerdictPatency.
                WPFApplication.ShowMessageBox("统计发生错误：" + ex.Message);
            }
        }
        

        /// <summary>
        /// 导出结果事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportResult_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast yields null when no statistics have run or the last run left the grid
                // cleared; in that case the button does nothing.
                List<EntPipeWorkLoad> itemsWorkLoad = dgPipeWorkLoadStat.ItemsSource as List<EntPipeWorkLoad>;
                if (itemsWorkLoad != null && itemsWorkLoad.Count > 0)
                {
                    // This initial value is overwritten by the dialog's file name on OK, and the
                    // method returns on any other result, so the export goes to the chosen file.
                    string savePath = @"D:\管线工作量统计\";
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel文件(*.xls)|*.xls";
                    saveFileDialog.Title = "导出管线点成果表";
                    saveFileDialog.FileName = "";
                    // If the dialog is cancelled, nothing is exported.
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        savePath = saveFileDialog.FileName;
                    }
                    else
                        return;
                    // The rows are passed exactly as the grid holds them, including the group
                    // subtotal and grand total rows, and the chosen path is repeated in the
                    // completion message.
                    ExportExcel.ExportWorkload(itemsWorkLoad, savePath);
                    WPFApplication.ShowMessageBox("导出完毕！请到" + savePath + ",查看！");
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("导出结果发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 管线工作量统计，CAD方式
        /// </summary>
        public void WorkLoadStat_CAD()
        {
            // Both lists start empty and are filled in place by GetPointsAndPlines, which also
            // receives the part-selection flag.
            List<EntPipePoint> allPipePoints = new List<EntPipePoint>();
            List<EntPipePline> allPipeplines = new List<EntPipePline>();
            // When selecting only part of the drawing, the window is hidden so the user can pick
            // entities in AutoCAD, then shown again afterwards, also when the statistics fail.
            if(robSelectPart.IsChecked.Value)
                this.Hide();
            try
            {
                new CADPipePointAndPline().GetPointsAndPlines(allPipePoints, allPipeplines, robSelectPart.IsChecked.Value);
                // A second radio button chooses between overall and grouped aggregation; both
                // write directly to the grid and the text boxes.
                if (robAllStat.IsChecked.Value)
                    LoadStat_All(allPipePoints, allPipeplines);
                else
                    LoadStat_Group(allPipePoints, allPipeplines);
            }
            finally
            {
                // The radio button is checked again here to decide whether to show the window,
                // matching the earlier Hide.
                if (robSelectPart.IsChecked.Value)
                    this.Show();
            }
        }


        /// <summary>
        /// Reads all pipe points and segments through the DAO classes and aggregates them the same
        /// way as the CAD path. UpdatePipePointCoor on DaoPipeDispose runs before the reads, so
        /// they see its result.
        /// </summary>
        public void WorkLoadStat_MDB()
        {
            DaoPipeDispose daoPipeDispose = new DaoPipeDispose();
            daoPipeDispose.UpdatePipePointCoor();
            string strDonwLoadXian = string.Empty;
            string strDownJYloadXian = string.Empty;
            if (robDataAll.IsChecked.Value) //数据类型为全部数据时
            {
                strDonwLoadXian = "";
                strDownJYloadXian = "";
            }

            DaoPipePoint daoPipePoint = new DaoPipePoint();
            // Both lists go to the aggregation unfiltered; entries with a zero coordinate are left
            // out later, in GxLineStat and GxPointStat.
            List<EntPipePoint> points = daoPipePoint.GetData();
            DaoPipePline daoPipeline = new DaoPipePline();
            List<EntPipePline> plines = daoPipeline.GetData();
            // Same overall-or-grouped choice as in the CAD path.
            if (robAllStat.IsChecked.Value)
                LoadStat_All(points, plines);
            else
                LoadStat_Group(points, plines);

        }

        /// <summary>
        /// 加载统计
        /// </summary>
        /// <param name="points"></param>
        /// <param name="plines"></param>
        private void LoadStat_All(List<EntPipePoint> points, List<EntPipePline> plines)
        {
            //管线工作量统计

            //管线段统计
            int intLineSum = GxLineStat(plines,false);

            //管线点统计
            int intPointSum = GxPointStat(points);

            //各小类统计
            List<string> pipeTypeList = new List<string>();
            // These counters receive the per-type sums through ref from WorkLoadStatGxStyle, so
            // they reflect only the types in SystemConfigure.scPipeTypeColours.
            int intSumMSGxPoint = 0;
            int intSumYBGxPoint = 0;
            double dblSumLineLenght = 0.000;

            //输出list<Pipeworkload>生成datagrid
            List<EntPipeWorkLoad> pipeWorkloads = new List<EntPipeWorkLoad>();
            // This must run after GxLineStat and GxPointStat because it reads the four
            // dictionaries they have just filled. The empty group string leaves the group column
            // blank for an overall run.
            WorkLoadStatGxStyle(pipeWorkloads, ref intSumMSGxPoint, ref intSumYBGxPoint, ref dblSumLineLenght, "", SystemConfigure.scPipeTypeColours);

            EntPipeWorkLoad pipeWorkLoadAll = new EntPipeWorkLoad();
            pipeWorkLoadAll.PipyMinTypeName = "总 计";
            // The segment count is the raw GxLineStat total, while the point and length totals are
            // sums of the per-type rows.
            pipeWorkLoadAll.PlineNum = intLineSum;
            pipeWorkLoadAll.TruePoint = intSumMSGxPoint;
            pipeWorkLoadAll.FalsePoint = intSumYBGxPoint;
            pipeWorkLoadAll.PlineLenght = dblSumLineLenght;
            pipeWorkloads.Add(pipeWorkLoadAll);

            txtLineSum.Text = intLineSum.ToString();
            // The length is also shown divided by 1000 with three decimals, e.g. 2500.5 gives
            // "2.501" beside "2500.500".
            txtLineLenghtGL.Text = (dblSumLineLenght / 1000).ToString("0.000");
            txtLineLenghtGF.Text = dblSumLineLenght.ToString("0.000");
            txtTruePoint.Text = intSumMSGxPoint.ToString();
            txtFalsePoint.Text = intSumYBGxPoint.ToString();
            // This is GxPointStat's total. It counts every point with non-zero X and Y, whether or
            // not its type is in the configured list.
            txtPointSum.Text = (intPointSum).ToString();
            // Assigning the list starts container generation, which the StatusChanged handler uses
            // to style the rows.
            dgPipeWorkLoadStat.ItemsSource = pipeWorkloads;
        }




        /// <summary>
        /// 分组统计
        /// </summary>
        /// <param name="points"></param>
        /// <param name="plines"></param>
        private void LoadStat_Group(List<EntPipePoint> points, List<EntPipePline> plines)
        {
            //统计点的分组情况
            Dictionary<string, List<EntPipePoint>> dicPoints = new Dictionary<string, List<EntPipePoint>>();
            // Points are bucketed by the group number derived from their exploration number. If
            // both the point and the segment buckets end up empty, the method writes nothing and
            // the grid stays cleared.
            foreach (var itemGxPointAll in points)
            {
                String strGroupNum = SystemConfigure.GetGroupNum(itemGxPointAll.ExpNum);
                if (dicPoints.ContainsKey(strGroupNum))
                {
                    List<EntPipePoint> points1 = dicPoints[strGroupNum];
                    points1.Add(itemGxPointAll);
                    dicPoints[strGroupNum] = points1;
                }
                else
                {
                    List<EntPipePoint> points1 = new List<EntPipePoint>();
                    points1.Add(itemGxPointAll);
                    dicPoints.Add(strGroupNum, points1);
                }

            }
            //统计管线的分组情况
            Dictionary<string, List<EntPipePline>> dicPlines = new Dictionary<string, List<EntPipePline>>();
            foreach (var itemLineAll in plines)
            {
                // A segment's group is decided by the exploration numbers at both of its ends; the
                // comparison below ignores case.
                String strBenGroupNum = SystemConfigure.GetGroupNum(itemLineAll.BenExpNum);
                String strEndGroupNum = SystemConfigure.GetGroupNum(itemLineAll.EndExpNum);
                if (strBenGroupNum.ToUpper().Equals(strEndGroupNum.ToUpper()))
                {
                    if (dicPlines.ContainsKey(strBenGroupNum))
                    {
                        List<EntPipePline> plines1 = dicPlines[strBenGroupNum];
                        plines1.Add(itemLineAll);
                        dicPlines[strBenGroupNum] = plines1;
                    }
                    else
                    {
                        List<EntPipePline> plines1 = new List<EntPipePline>();
                        plines1.Add(itemLineAll);
                        dicPlines.Add(strBenGroupNum, plines1);
                    }
                }
                else
                {
                    // With the half option off, a segment spanning two groups counts wholly in its
                    // start group. With it on, the segment goes into both groups and GxLineStat
                    // halves its length in each. Example: a 10 m segment from group 1 to group 2
                    // gives each group 5 m and a count of 1, so the total line count includes it
                    // twice while the total length stays 10 m.
                    if (!robHalf.IsChecked.Value)
                    {
                        if (dicPlines.ContainsKey(strBenGroupNum))
                        {
                            List<EntPipePline> plines1 = dicPlines[strBenGroupNum];
                            plines1.Add(itemLineAll);
                            dicPlines[strBenGroupNum] = plines1;
                        }
                        else
                        {
                            List<EntPipePline> plines1 = new List<EntPipePline>();
                            plines1.Add(itemLineAll);
                            dicPlines.Add(strBenGroupNum, plines1);
                        }
                    }
                    else
                    {
                        //管线段分里程
                        if (dicPlines.ContainsKey(strBenGroupNum))
                        {
                            List<EntPipePline> plines1 = dicPlines[strBenGroupNum];
                            plines1.Add(itemLineAll);
                            dicPlines[strBenGroupNum] = plines1;
                        }
                        else
                        {
                            List<EntPipePline> plines1 = new List<EntPipePline>();
                            plines1.Add(itemLineAll);
                            dicPlines.Add(strBenGroupNum, plines1);
                        }
                        // The end group's entry may be created here, so a group can exist only
                        // through segments that end in it.
                        if (dicPlines.ContainsKey(strEndGroupNum))
                        {
                            List<EntPipePline> plines1 = dicPlines[strEndGroupNum];
                            plines1.Add(itemLineAll);
                            dicPlines[strEndGroupNum] = plines1;
                        }
                        else
                        {
                            List<EntPipePline> plines1 = new List<EntPipePline>();
                            plines1.Add(itemLineAll);
                            dicPlines.Add(strEndGroupNum, plines1);
                        }
                    }

                }

            }
            //进行分组统计
            if (dicPoints.Count > 0 || dicPlines.Count > 0)
            {
                //各小类统计
                int intSumMSGxPoint = 0;
                int intSumYBGxPoint = 0;
                double dblSumLineLenght = 0.000;
                int intSumLineNum = 0;
                int intSumPointNum = 0;
                //管线分组统计
                List<EntPipeWorkLoad> pipeWorkloads = new List<EntPipeWorkLoad>();
                //管线点组别排序
                List<string> groupNumList = new List<string>();
                // Groups are ordered with the point dictionary's keys first, in its enumeration
                // order, followed by groups found only among segments. The Contains check is
                // exact, so keys that differ only in case become separate entries.
                foreach (var itemKeyPoints in dicPoints.Keys)
                    groupNumList.Add(itemKeyPoints);
                foreach (var itemKeyLines in dicPlines.Keys)
                {
                    if (!groupNumList.Contains(itemKeyLines))
                        groupNumList.Add(itemKeyLines);
                }
                //生成分组统计
                foreach (string groupNumString in groupNumList)
                {
                    //各小类统计
                    int intSumMSGxPoint1 = 0;
                    // These per-group sums are filled through ref in WorkLoadStatGxStyle. They
                    // feed both the group subtotal row and the grand totals.
                    int intSumYBGxPoint1 = 0;
                    double dblSumLineLenght1 = 0.000;
                    // The length, count and point dictionaries are replaced for each group, so
                    // every group's rows show only that group's segments and points.
                    dicPipeLenght = new Dictionary<string, double>();
                    dicPipeNum = new Dictionary<string, int>();
                    dicTruePoint = new Dictionary<string, int>();
                    dicFalsePoint = new Dictionary<string, int>();
                    //管线段统计
                    int intLineNum = 0;
                    // A group that has points but no segments keeps a line count of 0 and calls no
                    // segment statistics; one with segments but no points keeps no point counts.
                    if (dicPlines.ContainsKey(groupNumString))
                        intLineNum = GxLineStat(dicPlines[groupNumString], true);
                    //管线点统计
                    int intPointNum = 0;
                    // A group without points leaves the freshly reset point dictionaries empty, so
                    // its rows show only segment figures.
                    if (dicPoints.ContainsKey(groupNumString))
                        intPointNum = GxPointStat(dicPoints[groupNumString]);

                    //输出list<Pipeworkload>生成datagrid
                    WorkLoadStatGxStyle(pipeWorkloads, ref intSumMSGxPoint1, ref intSumYBGxPoint1, ref dblSumLineLenght1, groupNumString + "组", SystemConfigure.scPipeTypeColours);

                    //加入总计
                    intSumLineNum = intSumLineNum + intLineNum;
                    // The grand totals add up the per-group figures, so in half mode a segment
                    // that crosses groups adds to intSumLineNum once per group.
                    intSumPointNum = intSumPointNum + intPointNum;
                    intSumMSGxPoint = intSumMSGxPoint + intSumMSGxPoint1;
                    intSumYBGxPoint = intSumYBGxPoint + intSumYBGxPoint1;
                    dblSumLineLenght = dblSumLineLenght + dblSumLineLenght1;

                    //分组统计合计
                    EntPipeWorkLoad pipeWorkLoadAll = new EntPipeWorkLoad();
                    // The subtotal label contains the same character as the grand total label. The
                    // StatusChanged handler looks for that character to bold both kinds of row.
                    pipeWorkLoadAll.PipyMinTypeName = groupNumString + "组 合计";
                    pipeWorkLoadAll.PlineNum = intLineNum;
                    pipeWorkLoadAll.TruePoint = intSumMSGxPoint1;
                    pipeWorkLoadAll.FalsePoint = intSumYBGxPoint1;
                    pipeWorkLoadAll.PlineLenght = dblSumLineLenght1;
                    pipeWorkloads.Add(pipeWorkLoadAll);

                }

                EntPipeWorkLoad pipeWorkLoadAll1 = new EntPipeWorkLoad();
                pipeWorkLoadAll1.PipyMinTypeName = "总 计";
                pipeWorkLoadAll1.PlineNum = intSumLineNum;
                pipeWorkLoadAll1.TruePoint = intSumMSGxPoint;
                pipeWorkLoadAll1.FalsePoint = intSumYBGxPoint;
                pipeWorkLoadAll1.PlineLenght = dblSumLineLenght;
                pipeWorkloads.Add(pipeWorkLoadAll1);
                txtLineSum.Text = intSumLineNum.ToString();
                // Lengths here use two decimals, unlike the three used by the overall statistics,
                // e.g. 2500.5 m shows as "2.50" and "2500.50".
                txtLineLenghtGL.Text = (dblSumLineLenght / 1000).ToString("0.00");
                txtLineLenghtGF.Text = dblSumLineLenght.ToString("0.00");
                txtTruePoint.Text = intSumMSGxPoint.ToString();
                txtFalsePoint.Text = intSumYBGxPoint.ToString();
                txtPointSum.Text = intSumPointNum.ToString();
                dgPipeWorkLoadStat.ItemsSource = pipeWorkloads;
            }
        }

        /// <summary>
        /// 管线段统计
        /// </summary>
        /// <param name="plines"></param>
        /// <returns></returns>
        private int GxLineStat(List<EntPipePline> plines, bool GroupStatYN)
        {
            //管线段统计
            int intLineSum = 0;
            // Returns the number of segments actually counted. A null list yields 0 and leaves the
            // dictionaries untouched.
            if (plines != null)
            {
                foreach (var pline in plines)
                {
                    // The type is taken from the start exploration number only.
                    string strLineType = SystemConfigure.GetPipeMinTypeName(pline.BenExpNum);
                    double doubleLen = pline.Length;
                    // The 3D radio button switches the measured value to Length_3D.
                    if (robSolid.IsChecked.Value)
                        doubleLen = pline.Length_3D;
                    if (robHalf.IsChecked.Value)
                    {
                        string sBenGroupNum = SystemConfigure.GetGroupNum(pline.BenExpNum);
                        string sEndGroupNum = SystemConfigure.GetGroupNum(pline.EndExpNum);
                        // Halving applies only when all three hold: a grouped call (GroupStatYN),
                        // the half option switched on, and different group numbers at the two
                        // ends.
                        if (!sBenGroupNum.Equals(sEndGroupNum) & GroupStatYN)
                            doubleLen = doubleLen / 2;
                    }
                    // A segment with a zero start or end X or Y is skipped entirely. It adds no
                    // length and no count, and it is not included in the returned total.
                    if (pline.BenX != 0 && pline.BenY != 0 && pline.EndX != 0 && pline.EndY != 0)
                    {
                        if (dicPipeLenght.ContainsKey(strLineType))
                            dicPipeLenght[strLineType] = dicPipeLenght[strLineType] + doubleLen;
                        else
                            dicPipeLenght.Add(strLineType, doubleLen);

                        if (dicPipeNum.ContainsKey(strLineType))
                            dicPipeNum[strLineType] = dicPipeNum[strLineType] + 1;
                        else
                            dicPipeNum.Add(strLineType, 1);

                        intLineSum++;
                    }
                }
            }
            return intLineSum;
        }


        /// <summary>
        /// 管点统计
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private int GxPointStat(List<EntPipePoint> points)
        {
            //管线点统计
            int intPointSum = 0;
            if (points != null)
            {
                // The point dictionaries are replaced rather than added to, so each call starts
                // its counts from zero whatever the caller did before.
                dicTruePoint = new Dictionary<string, int>();
                dicFalsePoint = new Dictionary<string, int>();
                foreach (var point in points)
                {
                    // Points with a zero X or Y are neither classified nor counted.
                    if (point.X != 0 && point.Y != 0)
                    {
                        // The result is negated: points for which VerdictPatency returns false go
                        // to the true-point dictionary, and the rest go to the false-point
                        // dictionary.
                        bool bVerdictPatency = !VerdictPatency(point.Feature, point.Subsid, point.Remark);
                        string strPointType = SystemConfigure.GetPipeMinTypeName(point.ExpNum);
                        if (bVerdictPatency)
                        {
                            if (dicTruePoint.ContainsKey(strPointType))
                                dicTruePoint[strPointType] = dicTruePoint[strPointType] + 1;
                            else
                                dicTruePoint.Add(strPointType, 1);
                        }
                        else
                        {
                            if (dicFalsePoint.ContainsKey(strPointType))
                                dicFalsePoint[strPointType] = dicFalsePoint[strPointType] + 1;
                            else
                                dicFalsePoint.Add(strPointType, 1);
                        }
                        // Each kept point is counted once, whichever dictionary it went to.
                        intPointSum++;
                    }
                }
            }
            return intPointSum;
        }


        /// <summary>
        /// 判断上杆点
        /// </summary>
        /// <param name="strFeature"></param>
        /// <param name="strSubsid"></param>
        /// <param name="strRemark"></param>
        /// <returns></returns>
        private bool VerdictPatency(string strFeature, string strSubsid, string strRemark)
        {
            // The containment is reversed: it matches when the trimmed subsidiary value is a
            // substring of the fixed text, not the other way round. Trim on a null argument
            // throws, and the exception reaches the statistics button's catch.
            if ("探测点预留口".Contains(strSubsid.Trim()))   //判断上杆点
            {
                // Returns true only when three things hold: the subsidiary matches, the remark
                // does not contain the given character, and the feature is not a non-empty
                // substring of the second fixed text. Every other path returns false.
                if (strRemark.Trim().Contains("露") && strRemark.Trim().Length > 0)//是否上杆
                    return false;
                else if ("上杆进水口进出水口边点".Contains(strFeature.Trim()) && strFeature.Trim().Length > 0)//是否上杆
                    return false;
                else
                    return true;
            }
            else
                return false;
        }


        /// <summary>
        /// 统计管线类型
        /// </summary>
        /// <param name="pipeWorkLoads"></param>
        /// <param name="intSumMSGxPoint"></param>
        /// <param name="intSumYBGxPoint"></param>
        /// <param name="GroupString"></param>
        /// <param name="pipeTypeList"></param>
        private void WorkLoadStatGxStyle(List<EntPipeWorkLoad> pipeWorkLoads, ref int intSumMSGxPoint, ref int intSumYBGxPoint, ref double dblSumLineLenght, string GroupString, List<ScPipeTypeColour> pipeTypeList)
        {
            // Rows follow the order of the configured type list, one row per type found in any of
            // the point or length dictionaries. Types missing from the list produce no row and add
            // nothing to the sums.
            foreach (var itemGxType in pipeTypeList)
            {
                if (dicTruePoint.ContainsKey(itemGxType.PipeMinTypeName) || dicFalsePoint.ContainsKey(itemGxType.PipeMinTypeName) || dicPipeLenght.ContainsKey(itemGxType.PipeMinTypeName))
                {
                    EntPipeWorkLoad pipeWorkLoad = new EntPipeWorkLoad();
                    if (dicTruePoint.ContainsKey(itemGxType.PipeMinTypeName))
                    {
                        int intTempMSPoint = dicTruePoint[itemGxType.PipeMinTypeName];
                        // Sums are added to the caller's variables through ref, so a caller that
                        // starts them at zero gets just this call's totals. For example, types
                        // with 3 and 2 true points raise intSumMSGxPoint by 5.
                        intSumMSGxPoint = intSumMSGxPoint + intTempMSPoint;
                        pipeWorkLoad.TruePoint = intTempMSPoint;
                    }
                    if (dicFalsePoint.ContainsKey(itemGxType.PipeMinTypeName))
                    {
                        int intTempYBPoint = dicFalsePoint[itemGxType.PipeMinTypeName];
                        intSumYBGxPoint = intSumYBGxPoint + intTempYBPoint;
                        pipeWorkLoad.FalsePoint = intTempYBPoint;
                    }
                    if (dicPipeLenght.ContainsKey(itemGxType.PipeMinTypeName))
                    {
                        double dbTempPipeLenght = dicPipeLenght[itemGxType.PipeMinTypeName];
                        dblSumLineLenght = dblSumLineLenght + dbTempPipeLenght;
                        pipeWorkLoad.PlineLenght = dbTempPipeLenght;
                    }
                    pipeWorkLoad.PipyMaxTypeName = itemGxType.PipeMaxTypeName;
                    pipeWorkLoad.PipyMinTypeName = itemGxType.PipeMinTypeName;
                    pipeWorkLoad.GroupNum = GroupString;
                    // dicPipeNum has the same keys as dicPipeLenght, and the lookup falls back to
                    // 0 for types that are known only from points.
                    pipeWorkLoad.PlineNum = dicPipeNum.ContainsKey(itemGxType.PipeMinTypeName) ? dicPipeNum[itemGxType.PipeMinTypeName] : 0;
                    pipeWorkLoads.Add(pipeWorkLoad);
                }
            }
        }

        /// <summary>
        /// 管线工作量统计列表加载成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgPipeWorkLoadStat_Loaded(object sender, RoutedEventArgs e)
        {}


        /// <summary>
        /// 管线工作量统计表格生成器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler runs on every status change of the generator, including changes
                // while no results are bound.
                if (dgPipeWorkLoadStat.ItemsSource == null)
                    return;
                int itemIndex = 0;
                // The rows are walked with a parallel index so that it can serve both the
                // alternate shading and ContainerFromIndex.
                foreach (var item in dgPipeWorkLoadStat.ItemsSource)
                {
                    var sItem = dgPipeWorkLoadStat.Items[itemIndex];
                    if (item is EntPipeWorkLoad)
                    {
                        EntPipeWorkLoad p = item as EntPipeWorkLoad;

                        // Any row whose minor type name contains this character is treated as a
                        // summary row. That covers the overall total and each group subtotal.
                        if (p.PipyMinTypeName.Contains("计"))
                        {

                            System.Windows.Controls.ListViewItem itemShow = (dgPipeWorkLoadStat.ItemContainerGenerator.ContainerFromItem(p)) as System.Windows.Controls.ListViewItem;
                            // ContainerFromItem returns null for rows whose containers have not
                            // been generated yet. Those rows stay unstyled until a later status
                            // change.
                            if (itemShow != null)
                            {
                                itemShow.FontWeight = FontWeights.Bold;
                                itemShow.Foreground = Brushes.Black;
                            }
                        }
                        // Even positions (0, 2, 4, ...) get a grey background, which gives
                        // alternating stripes.
                        if (itemIndex % 2 == 0)
                        {
                            System.Windows.Controls.ListViewItem itemShow = (dgPipeWorkLoadStat.ItemContainerGenerator.ContainerFromIndex(itemIndex)) as System.Windows.Controls.ListViewItem;
                            if (itemShow != null)
                                itemShow.Background = Brushes.Gainsboro;
                        }
                    }
                    itemIndex++;
                }
            }
            catch (Exception ex)
            {
                // Errors while styling are shown in a message box rather than rethrown, since this
                // runs from a generator event.
                WPFApplication.ShowMessageBox(ex.Message);
            }

        }


    }
}
