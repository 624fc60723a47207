/*
 * Runs pipe data checks through DaoPipeDataCheck and shows the results in dgPipeDataCheck, with a
 * per-type summary grid and five filter combo boxes. The field entPipeDataChecks keeps the last
 * full check result. Filtering, "all data" and the filter choices all work from that field, while
 * saving, exporting, drawing into CAD and locating act on whatever the grid's ItemsSource
 * currently holds. Records loaded from storage or imported from Excel replace only the grid's
 * ItemsSource, so the field, combos and summary still describe the last check run. Locating a
 * record zooms the CAD view around it and loads the matching pipe point or segment into a property
 * panel.
 */
using static CADAppliction.ucPipeInfo;
using Com.ExpandMethod;
using Com.Kind;
using DaoFactory.DaoPipe;
using PipeStandard.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TortaFen.CADCmd;
using TortaFen.CADPipe;
using Com.Entity.Pipe;
using WPF;

namespace TortaFen.Win
{
    /// <summary>
    /// WinPipeDataCheck.xaml 的交互逻辑
    /// </summary>
    public partial class WinPipeDataCheck : Window
    {
        /// <summary>
        /// 编辑 打开模式、新建
        /// </summary>
        public Com.Enums.EOpenMode OpenMode { get; set; } = Com.Enums.EOpenMode.编辑;

        /// <summary>
        /// 检查记录
        /// </summary>
        List<EntPipeDataCheck> entPipeDataChecks = new List<EntPipeDataCheck>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public WinPipeDataCheck()
        {
            InitializeComponent();
            switch (OpenMode)
            {
                case Com.Enums.EOpenMode.编辑:

                    break;
                case Com.Enums.EOpenMode.新建:

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 清空检查数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearCheck_Click(object sender, RoutedEventArgs e)
        {
            // The summary is recomputed from the now-empty list, which empties the summary grid
            // and sets the row count to 0; the filter combo items are left as they were.
            entPipeDataChecks.Clear();
            dgPipeDataCheck.ItemsSource = null;
            GetPipeDataCheckClassifiedStatistics(entPipeDataChecks);
        }

        /// <summary>
        /// 开始检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBeginCheck_Click(object sender, RoutedEventArgs e)
        {
            DaoPipeDataCheck daoPipeDataCheck = new DaoPipeDataCheck();
            try
            {
                // IsChecked is a nullable bool, so .Value throws if a box is in the indeterminate
                // state; the catch below turns that into a message box.
                daoPipeDataCheck.chkDXWZ = chkDXWZ.IsChecked.Value;
                daoPipeDataCheck.chkDYZS = chkDYZS.IsChecked.Value;
                daoPipeDataCheck.chkGDDC = chkGDDC.IsChecked.Value;
                daoPipeDataCheck.chkGdDouble = chkGdDouble.IsChecked.Value;
                daoPipeDataCheck.chkGdSS = chkGdSS.IsChecked.Value;
                daoPipeDataCheck.chkGdZB = chkGdZB.IsChecked.Value;
                daoPipeDataCheck.chkGXCC = chkGXCC.IsChecked.Value;
                daoPipeDataCheck.chkGxDouble = chkGxDouble.IsChecked.Value;
                daoPipeDataCheck.chkGxSS = chkGxSS.IsChecked.Value;
                daoPipeDataCheck.chkJNYC = chkJNYC.IsChecked.Value;
                daoPipeDataCheck.chkPSYC = chkPSYC.IsChecked.Value;
                daoPipeDataCheck.chkQsBM = chkQsBM.IsChecked.Value;
                daoPipeDataCheck.chkSdHL = chkSdHL.IsChecked.Value;
                daoPipeDataCheck.chkMyXY = chkMyXY.IsChecked.Value;
                daoPipeDataCheck.chkRequiredIsNullCheck = chkBTX.IsChecked.Value;
                daoPipeDataCheck.chkSmallTolargePipeCheck = chkSmallTolargePipe.IsChecked.Value;
                // GXCCValue is set only when the text parses, so blank or unparsable text leaves
                // whatever the DAO holds by default; for example " 1.5 " trims to "1.5" and
                // becomes 1.5, while whitespace alone fails to parse.
                double useGXCC = 0;
                if (!string.IsNullOrEmpty(txtGXCC.Text))
                {
                    if (double.TryParse(txtGXCC.Text.Trim(), out useGXCC)) { daoPipeDataCheck.GXCCValue = useGXCC; }
                }

                // Clear empties the previous list object before the field is pointed at the new
                // result; if ExecutePipeDataCheck throws, the field is left as that emptied list.
                entPipeDataChecks.Clear();
                entPipeDataChecks = daoPipeDataCheck.ExecutePipeDataCheck();
                // List<T> raises no change notifications, so ItemsSource is set to null first to
                // make the grid rebind, even when the same list reference is assigned again.
                dgPipeDataCheck.ItemsSource = null;
                dgPipeDataCheck.ItemsSource = entPipeDataChecks;

                // Each filter combo is refilled with the distinct values of its property from the
                // new results, in first-seen order, so the choices match only the latest run.
                cobPipeMaxType.Items.Clear();
                foreach (string item in entPipeDataChecks.Select(b => b.PipeMaxType).Distinct())
                {
                    cobPipeMaxType.Items.Add(item);
                }
                cobPipeMinType.Items.Clear();
                foreach (string item in entPipeDataChecks.Select(b => b.PipeMinType).Distinct())
                {
                    cobPipeMinType.Items.Add(item);
                }
                cobMapName.Items.Clear();
                foreach (string item in entPipeDataChecks.Select(b => b.MapName).Distinct())
                {
                    cobMapName.Items.Add(item);
                }
                cobCheckType.Items.Clear();
                foreach (string item in entPipeDataChecks.Select(b => b.CheckType).Distinct())
                {
                    cobCheckType.Items.Add(item);
                }
                cobCheckObject.Items.Clear();
                foreach (string item in entPipeDataChecks.Select(b => b.CheckObject).Distinct())
                {
                    cobCheckObject.Items.Add(item);
                }

                GetPipeDataCheckClassifiedStatistics(entPipeDataChecks);

                WPFApplication.ShowMessageBox("检查完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Groups records by the combination of major type, minor type and check type, numbers the
        /// groups from 1 in order of first appearance, and counts each group. For example, records
        /// (A,a,X), (A,a,X), (B,b,Y) give rows (1,A,a,X,2) and (2,B,b,Y,1), while txtRowNum shows 3
        /// because it counts records, not groups. A null list changes nothing, and the parameter
        /// hides the field of the same name.
        /// </summary>
        public void GetPipeDataCheckClassifiedStatistics(List<EntPipeDataCheck> entPipeDataChecks)
        {
            if (entPipeDataChecks != null)
            {
                // Anonymous types compare all their members by value, so two records fall into the
                // same group only when all three keys are equal.
                var statistics = entPipeDataChecks.GroupBy(b => new { b.PipeMaxType, b.PipeMinType, b.CheckType }).Select(g => new { g.Key.PipeMaxType, g.Key.PipeMinType, g.Key.CheckType, 数量 = g.Count() });
                List<PipeDataCheckClassifiedStatistics> pipeDataClassifiedStatisticss = new List<PipeDataCheckClassifiedStatistics>();
                // The numbering follows the order that GroupBy yields, which is the order in which
                // each group is first met in the input.
                int indexNum = 1;
                foreach (var item in statistics)
                {
                    PipeDataCheckClassifiedStatistics pipeDataClassifiedStatistics = new PipeDataCheckClassifiedStatistics();
                    pipeDataClassifiedStatistics.IndexNum = indexNum++;
                    pipeDataClassifiedStatistics.PipeMaxType = item.PipeMaxType;
                    pipeDataClassifiedStatistics.PipeMinType = item.PipeMinType;
                    pipeDataClassifiedStatistics.CheckType = item.CheckType;
                    pipeDataClassifiedStatistics.ErrorNum = item.数量;
                    pipeDataClassifiedStatisticss.Add(pipeDataClassifiedStatistics);
                }

                dataStatistics.ItemsSource = null;
                dataStatistics.ItemsSource = pipeDataClassifiedStatisticss;

                txtRowNum.Text = entPipeDataChecks.Count.ToString();
            }
        }

        /// <summary>
        /// 遍历选项中的复选框修改选项状态
        /// </summary>
        /// <param name="myVisual"></param>
        /// <param name="isTrue"></param>
        private void EnumVisual_CheckBox(Visual myVisual, bool isTrue)
        {
            // Walks the visual tree depth first and sets every CheckBox found to isTrue; only
            // elements present in the visual tree at call time are reached.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual != null)
                {
                    // Recursion continues into a CheckBox's own children as well, so a CheckBox
                    // nested inside another one's content is also set.
                    if (childVisual is CheckBox) (childVisual as CheckBox).IsChecked = isTrue;
                    EnumVisual_CheckBox(childVisual, isTrue);
                }
            }
        }


        /// <summary>
        /// 选择全部选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            EnumVisual_CheckBox(spCheckOpiton, true);
        }

        /// <summary>
        /// 清除全部选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            EnumVisual_CheckBox(spCheckOpiton, false);
        }

        /// <summary>
        /// 清除过滤条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearFiter_Click(object sender, RoutedEventArgs e)
        {
            // An empty text counts as "no condition" in the filter, but the grid is not refreshed
            // until the filter or all-data button is clicked.
            cobCheckObject.Text = string.Empty;
            cobCheckType.Text = string.Empty;
            cobMapName.Text = string.Empty;
            cobPipeMaxType.Text = string.Empty;
            cobPipeMinType.Text = string.Empty;
        }

        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCheckFiter_Click(object sender, RoutedEventArgs e)
        {
            // Text is read rather than SelectedItem, so a typed value also works; it must still
            // match exactly, including case.
            string strCheckType = cobCheckType.Text;
            string strCheckObject = cobCheckObject.Text;
            string strMapName = cobMapName.Text;
            string strPipeMaxType = cobPipeMaxType.Text;
            string strPipeMinType = cobPipeMinType.Text;

            // The filter always starts from the last check result in the field, not from what the
            // grid shows, so records that were loaded or imported are not filtered here. The query
            // is lazy: the grid enumerates it, and ToList below enumerates it again.
            var entNewCheck = entPipeDataChecks.Where(b =>
                                          (string.IsNullOrEmpty(strCheckType) || b.CheckType == strCheckType) &&
                                          (string.IsNullOrEmpty(strCheckObject) || b.CheckObject == strCheckObject) &&
                                          (string.IsNullOrEmpty(strMapName) || b.MapName == strMapName) &&
                                          (string.IsNullOrEmpty(strPipeMaxType) || b.PipeMaxType == strPipeMaxType) &&
                                          (string.IsNullOrEmpty(strPipeMinType) || b.PipeMinType == strPipeMinType));

            dgPipeDataCheck.ItemsSource = null;
            dgPipeDataCheck.ItemsSource = entNewCheck;

            // The summary and the row count reflect only the filtered subset.
            GetPipeDataCheckClassifiedStatistics(entNewCheck.ToList());
        }

        /// <summary>
        /// 全部数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllData_Click(object sender, RoutedEventArgs e)
        {
            dgPipeDataCheck.ItemsSource = null;
            // Restores the full last check result, dropping any filter and any records that were
            // loaded or imported.
            dgPipeDataCheck.ItemsSource = entPipeDataChecks;
            GetPipeDataCheckClassifiedStatistics(entPipeDataChecks);
        }

        /// <summary>
        /// 保存检查记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves exactly what the grid shows, which may be a filtered subset or loaded
                // records. A non-null but empty source, such as a filter that matched nothing, is
                // still passed to ImportDataCheck.
                if (dgPipeDataCheck.ItemsSource != null)
                {
                    // This local list hides the field, so saving never changes the window's check
                    // result.
                    List<EntPipeDataCheck> entPipeDataChecks = new List<EntPipeDataCheck>();
                    foreach (var item in dgPipeDataCheck.ItemsSource)
                    {
                        // Items that are not EntPipeDataCheck are skipped rather than cast.
                        if (item is EntPipeDataCheck)
                        {
                            EntPipeDataCheck entPipeDataCheck = (EntPipeDataCheck)item;
                            entPipeDataChecks.Add(entPipeDataCheck);
                        }
                    }
                    DaoPipeDataCheck daoPipeDataCheck = new DaoPipeDataCheck();
                    daoPipeDataCheck.ImportDataCheck(entPipeDataChecks);
                    WPFApplication.ShowMessageBox("保存成功！");
                }
                else
                {
                    WPFApplication.ShowMessageBox("没有数据，请检查！");
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("保存数据发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 提取检查记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DaoPipeDataCheck daoPipeDataCheck = new DaoPipeDataCheck();
                var entPipeDataChecks = daoPipeDataCheck.GetDataCheck();
                // If GetDataCheck returns null, .Count throws and the catch shows the error.
                if (entPipeDataChecks.Count > 0)
                {
                    dgPipeDataCheck.ItemsSource = null;
                    // Only the grid is replaced; the field, filter choices and summary keep
                    // describing the last check run.
                    dgPipeDataCheck.ItemsSource = entPipeDataChecks;
                }
                else
                {
                    WPFApplication.ShowMessageBox("没有数据，请检查！");
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("获取数据发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDrawCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<CADPipeText> cADPipeTexts = new List<CADPipeText>();
                // A null ItemsSource makes this foreach throw, and the catch shows the exception
                // message.
                foreach (var item in dgPipeDataCheck.ItemsSource)
                {
                    if (item is EntPipeDataCheck)
                    {
                        EntPipeDataCheck entPipeDataCheck = (EntPipeDataCheck)item;
                        // Records without both coordinates get no label.
                        if (entPipeDataCheck.X.HasValue && entPipeDataCheck.Y.HasValue)
                        {
                            string strRemarks = string.Empty;
                            if (!string.IsNullOrEmpty(entPipeDataCheck.Remarks))
                            {
                                // Remarks are appended in brackets only when present.
                                strRemarks = "[" + entPipeDataCheck.Remarks + "]";
                            }
                            CADPipeText cADPipeText = new CADPipeText();
                            // A point record is labelled "ExpNum：ErrorContent[Remarks]"; any other
                            // check object uses "ExpNum-EndExpNum：ErrorContent[Remarks]", for
                            // example "J1-J2：…" for a segment from J1 to J2.
                            if (entPipeDataCheck.CheckObject == "管线点")
                            {
                                cADPipeText.TextString = entPipeDataCheck.ExpNum + "：" + entPipeDataCheck.ErrorContent + strRemarks;
                            }
                            else
                            {
                                cADPipeText.TextString = entPipeDataCheck.ExpNum + "-" + entPipeDataCheck.EndExpNum + "：" + entPipeDataCheck.ErrorContent + strRemarks;
                            }
                            // Y is passed as the point's first coordinate and X as its second, the
                            // same order FindAndGetEntityInfo uses for zooming.
                            cADPipeText.InsPoint = new Com.Struct.Point(entPipeDataCheck.Y.Value, entPipeDataCheck.X.Value, 0);
                            double txtheight = 0.8;
                            // The height is parsed again for each record; text that does not
                            // parse, or a value of 0, falls back to 0.8. For example "abc" and "0"
                            // both give 0.8, and "1.2" gives 1.2.
                            if (!double.TryParse(txtTextHeight.Text, out txtheight) || txtheight == 0.0) { txtheight = 0.8; }
                            cADPipeText.TextHeight = txtheight;
                            cADPipeText.Angle = entPipeDataCheck.Angle;
                            cADPipeText.Offset = 0.25;
                            cADPipeTexts.Add(cADPipeText);
                        }
                    }
                }
                // This separate instance carries only the layer settings, layer "错误检查" with color
                // index 1, and draws the whole list in one call, even when the list is empty.
                CADPipeText cADPipeDCheckText = new CADPipeText();
                cADPipeDCheckText.LayerColorIndex = 1;
                cADPipeDCheckText.LayerName = "错误检查";
                cADPipeDCheckText.DrawText(cADPipeTexts);
                WPFApplication.ShowMessageBox("错误信息在CAD图中生成完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// 查看管线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindCheck_Click(object sender, RoutedEventArgs e)
        {
            if (dgPipeDataCheck.SelectedIndex >= 0)
            {
                // The cast yields null when the selected value is not a record, and
                // FindAndGetEntityInfo then does nothing.
                FindAndGetEntityInfo(dgPipeDataCheck.SelectedValue as EntPipeDataCheck);
            }
        }


        /// <summary>
        /// 双击查看错误点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgPipeMdbCheck_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dgPipeDataCheck.SelectedIndex >= 0)
            {
                FindAndGetEntityInfo(dgPipeDataCheck.SelectedValue as EntPipeDataCheck);
            }
        }

        /// <summary>
        ///  选择查看管线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectRowFindPipe_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is cast to a record; anything else gives null, which is
            // ignored.
            FindAndGetEntityInfo((sender as Button).DataContext as EntPipeDataCheck);
        }

        /// <summary>
        ///  定位并提取信息
        /// </summary>
        /// <param name="entPipeDataCheck"></param>
        private void FindAndGetEntityInfo(EntPipeDataCheck entPipeDataCheck)
        {
            /*放大,定位显示*/
            if (entPipeDataCheck == null || entPipeDataCheck.X == null || entPipeDataCheck.Y == null)
            {
            }
            else
            {
                // The zoom window spans 10 units each way around (Y, X); for example X=100 and
                // Y=200 give corners (210,110) and (190,90).
                Com.Struct.Point ptMax = new Com.Struct.Point(entPipeDataCheck.Y.Value + 10, entPipeDataCheck.X.Value + 10, 0);
                Com.Struct.Point ptMin = new Com.Struct.Point(entPipeDataCheck.Y.Value - 10, entPipeDataCheck.X.Value - 10, 0);
                CADCommand cADCommand = new CADCommand();
                // The zoom runs before the try block, so only the entity lookup below reports its
                // errors through the message box.
                cADCommand.ZoomWindow(ptMax, ptMin);

                try
                {
                    // "管线点" looks up a point block by ExpNum and PipeId, and "管线段" looks up a
                    // segment by both end numbers and PipeId. Any other check object only zooms,
                    // and a lookup that returns null leaves the panels unchanged.
                    if (entPipeDataCheck.CheckObject == "管线点")
                    {
                        CADPipePoint cADPipePoint = new CADPipePoint();
                        var entPipePoint = cADPipePoint.GetPointBlock(entPipeDataCheck.ExpNum, entPipeDataCheck.PipeId, false);

                        if (entPipePoint != null)
                        {
                            ucPointProperty.EntityToContrl(entPipePoint, true, false);
                            LoadPointPanel();
                        }
                    }
                    if (entPipeDataCheck.CheckObject == "管线段")
                    {
                        CADPipePline cADPipeLine = new CADPipePline();
                        var entPlineLine = cADPipeLine.GetPlineLine(entPipeDataCheck.ExpNum, entPipeDataCheck.EndExpNum, entPipeDataCheck.PipeId);
                        if (entPlineLine != null)
                        {
                            ucPlineProperty.EntityToContrl(entPlineLine, false);
                            LoadPlinePanel();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WPFApplication.ShowMessageBox("获取管线信息发生错误：\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导出到Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports what the grid currently shows; an empty but non-null source still
                // produces a sheet with only the column headers.
                if (dgPipeDataCheck.ItemsSource != null)
                {
                    DataTable dt = new DataTable();
                    // Columns are added in the order they will appear in the sheet, and the width
                    // array below lists one width per column in that same order.
                    dt.Columns.Add(new DataColumn("序号", typeof(int)));
                    dt.Columns.Add(new DataColumn("检查对象", typeof(string)));
                    dt.Columns.Add(new DataColumn("检查类型", typeof(string)));
                    dt.Columns.Add(new DataColumn("图幅编号", typeof(string)));
                    dt.Columns.Add(new DataColumn("管线大类", typeof(string)));
                    dt.Columns.Add(new DataColumn("管线小类", typeof(string)));
                    dt.Columns.Add(new DataColumn("管线点号", typeof(string)));
                    dt.Columns.Add(new DataColumn("连接点号", typeof(string)));
                    dt.Columns.Add(new DataColumn("参考信息", typeof(string)));
                    dt.Columns.Add(new DataColumn("错误内容", typeof(string)));
                    dt.Columns.Add(new DataColumn("备注内容", typeof(string)));
                    dt.Columns.Add(new DataColumn("X", typeof(double)));
                    dt.Columns.Add(new DataColumn("Y", typeof(double)));
                    dt.Columns.Add(new DataColumn("旋转角度", typeof(double)));

                    foreach (var item in dgPipeDataCheck.ItemsSource)
                    {
                        if (item is EntPipeDataCheck)
                        {
                            EntPipeDataCheck entPipeDataCheck = (EntPipeDataCheck)item;
                            DataRow dr = dt.NewRow();
                            dr["序号"] = entPipeDataCheck.IndexNum;
                            dr["检查对象"] = entPipeDataCheck.CheckObject;
                            dr["检查类型"] = entPipeDataCheck.CheckType;
                            dr["管线大类"] = entPipeDataCheck.PipeMaxType;
                            dr["管线小类"] = entPipeDataCheck.PipeMinType;
                            dr["图幅编号"] = entPipeDataCheck.MapName;
                            dr["管线点号"] = entPipeDataCheck.ExpNum;
                            dr["连接点号"] = entPipeDataCheck.EndExpNum;
                            dr["参考信息"] = entPipeDataCheck.Information;
                            dr["错误内容"] = entPipeDataCheck.ErrorContent;
                            dr["备注内容"] = entPipeDataCheck.Remarks;
                            // Missing coordinates leave the cell as DBNull instead of writing 0.
                            if (entPipeDataCheck.X.HasValue) { dr["X"] = entPipeDataCheck.X.Value; }
                            if (entPipeDataCheck.Y.HasValue) { dr["Y"] = entPipeDataCheck.Y.Value; }
                            dr["旋转角度"] = entPipeDataCheck.Angle;
                            dt.Rows.Add(dr);
                        }
                    }
                    ExcelEpplus excelEpplus = new ExcelEpplus();
                    // The same sheet name is used by the Excel import, so an exported file can be
                    // read back in.
                    excelEpplus.SheetName = "管线逻辑错误检查";
                    excelEpplus.CloumnWidth = new double[] { 8,15,20,15,15,15,15,15,50,20,30,12,12,8 };
                    excelEpplus.ExportExcel(dt);
                }
                else
                {
                    WPFApplication.ShowMessageBox("没有数据，请检查！");
                    return;
                }
                WPFApplication.ShowMessageBox("错误内容导出完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("将错误内容导到Excel中发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 从Excel中导入错误数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExcelEpplus excelEpplus = new ExcelEpplus();
                excelEpplus.SheetName = "管线逻辑错误检查";
                // The returned table's first row is treated as the header titles and the rest as
                // data, so a sheet with only a header row yields no records.
                DataTable dt = excelEpplus.ReaderExcel();

                List<EntPipeDataCheck> entPipeDataChecks = new List<EntPipeDataCheck>();
                if (dt.Rows.Count > 0)
                {
                    DataRow drTitle = dt.Rows[0];
                    Dictionary<string, int> keyValuePairs = new Dictionary<string, int>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Maps each header title to its column index; when a title repeats, the
                        // first column with it wins. Columns may appear in any order.
                        string strTitle = drTitle[i].ToString();
                        if (!keyValuePairs.ContainsKey(strTitle))
                        {
                            keyValuePairs.Add(strTitle, i);
                        }
                    }

                    // Data starts at row 1 because row 0 holds the titles; a property whose title
                    // is absent keeps its default value.
                    for (int ii = 1; ii < dt.Rows.Count; ii++)
                    {
                        DataRow dr = dt.Rows[ii];
                        EntPipeDataCheck entPipeDataCheck = new EntPipeDataCheck();
                        if (keyValuePairs.ContainsKey("序号")) entPipeDataCheck.IndexNum = (dr[keyValuePairs["序号"]].ToString().ToInt());
                        if (keyValuePairs.ContainsKey("检查对象")) entPipeDataCheck.CheckObject = dr[keyValuePairs["检查对象"]].ToString();
                        if (keyValuePairs.ContainsKey("检查类型")) entPipeDataCheck.CheckType = (dr[keyValuePairs["检查类型"]].ToString());
                        if (keyValuePairs.ContainsKey("图幅编号")) entPipeDataCheck.MapName = (dr[keyValuePairs["图幅编号"]].ToString());
                        if (keyValuePairs.ContainsKey("管线大类")) entPipeDataCheck.PipeMaxType = (dr[keyValuePairs["管线大类"]].ToString());
                        if (keyValuePairs.ContainsKey("管线小类")) entPipeDataCheck.PipeMinType = (dr[keyValuePairs["管线小类"]].ToString());
                        if (keyValuePairs.ContainsKey("管线点号")) entPipeDataCheck.ExpNum = (dr[keyValuePairs["管线点号"]].ToString());
                        if (keyValuePairs.ContainsKey("连接点号")) entPipeDataCheck.EndExpNum = (dr[keyValuePairs["连接点号"]].ToString());
                        if (keyValuePairs.ContainsKey("参考信息")) entPipeDataCheck.Information = (dr[keyValuePairs["参考信息"]].ToString());
                        if (keyValuePairs.ContainsKey("错误内容")) entPipeDataCheck.ErrorContent = (dr[keyValuePairs["错误内容"]].ToString());
                        if (keyValuePairs.ContainsKey("备注内容")) entPipeDataCheck.Remarks = (dr[keyValuePairs["备注内容"]].ToString());
                        if (keyValuePairs.ContainsKey("X")) entPipeDataCheck.X = (dr[keyValuePairs["X"]].ToString().ToDouble());
                        if (keyValuePairs.ContainsKey("Y")) entPipeDataCheck.Y = (dr[keyValuePairs["Y"]].ToString().ToDouble());
                        if (keyValuePairs.ContainsKey("旋转角度")) entPipeDataCheck.Angle = (dr[keyValuePairs["旋转角度"]].ToString().ToDouble());
                        entPipeDataChecks.Add(entPipeDataCheck);
                    }
                }

                if (entPipeDataChecks.Count > 0)
                {
                    dgPipeDataCheck.ItemsSource = null;
                    // Imported records are shown in the grid only; the field, filter choices and
                    // summary are not updated.
                    dgPipeDataCheck.ItemsSource = entPipeDataChecks;
                }
                else
                {
                    WPFApplication.ShowMessageBox("没有数据，请检查！");
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("获取数据发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// datagrid 行号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // The header is padded to as many digits as the item count has; 2 is used when the
            // sender is not a DataGrid.
            int rowCount = 2;
            if (sender is DataGrid)
            {
                DataGrid dataGrid = sender as DataGrid;
                rowCount = dataGrid.Items.Count.ToString().Length;
            }

            string formatStr = "";
            // With 150 items the format is "000", so row index 6 gets the header " 007 ", where
            // the trailing space comes from the literal space in the format string.
            for (int i = 0; i < rowCount; i++)
            {
                formatStr += "0";
            }

            e.Row.Header = " " + (e.Row.GetIndex() + 1).ToString(formatStr + " ");
            // A new header style is built for each row as it loads: centered text in white on a
            // dark gray background.
            Style rowHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridRowHeader));
            rowHeaderStyle.Setters.Add(new Setter(Control.HorizontalAlignmentProperty, HorizontalAlignment.Center)); //列头水平居中
            rowHeaderStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF555555"))));//列头背景色
            rowHeaderStyle.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(Colors.White)));//列头前景色
            e.Row.HeaderStyle = rowHeaderStyle;
        }
    }
}
