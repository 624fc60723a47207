/*
 * Collects circles, arcs, lines and lightweight polylines that the user picks in the active
 * AutoCAD drawing, summarises them, and exports a summary to an Excel file. The selection button
 * hides the window and reads each picked entity's layer, colour index, length, area, closure and
 * 2D points into the elsis list. It then writes a per-type count and kilometre total into the text
 * box. The classify button regroups that same list by layer or colour, optionally split by object
 * type, and binds the totals to the grid. The export button writes whatever rows the grid holds,
 * so selection comes before classification and classification before export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using WPF;
using Com;
using PipeStandard.Excel;
using Com.Entity;
using Com.Struct;
using Point = Com.Struct.Point;

namespace TortaFen.Win
{
    /// <summary>
    /// WinLineStat.xaml 的交互逻辑
    /// </summary>
    public partial class WinLineStat : Window
    {
        /// <summary>
        /// 线段统计数据
        /// </summary>
        private List<EntLineStatInfo> elsis = new List<EntLineStatInfo>();
        public WinLineStat()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hiding the window first lets the user pick in the drawing. elsis is replaced by the new
        /// result even when the pick is cancelled, so a cancelled pick clears the earlier selection
        /// and shows the hint text instead.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            elsis = this.GetObjects();
            this.Show();
            //如果获取到对象，则显示出来
            if (elsis.Count > 0)
            {
                // Groups by object name and totals Length_KM per group, in order of first
                // appearance. For example, two lines with Length_KM 0.7 and 0.8 give the entry
                // 直线[2，1.50kM], with the "0.00" format rounding to two decimals.
                var elMultiLine = elsis.GroupBy(b => new { b.ObjectName }).Select(g => new { g.Key, SumNumber = g.Count(), SumLenght = g.Sum(p => p.Length_KM) });
                string s = string.Empty;
                foreach (var x in elMultiLine)
                {
                    // Every group is written with its count and length; only the separator differs
                    // for the first one.
                    if (string.IsNullOrEmpty(s))
                    {
                        s = x.Key.ObjectName + "[" + x.SumNumber.ToString() + "，" + x.SumLenght.ToString("0.00") + "kM]";
                    }
                    else
                    {
                        s += "，" + x.Key.ObjectName + "[" + x.SumNumber.ToString() + "，" + x.SumLenght.ToString("0.00") + "kM]";
                    }
                }
                txtText.Text = "您所选择的对象：" + s;
            }
            else
            {
                txtText.Text = "温馨提示：只能统计圆、圆弧、直线、多段线";
            }
        }

        /// <summary>
        /// Builds the grid rows from the last selection, so it refuses to run until a selection has
        /// filled elsis. The layer option takes precedence over the colour option, and the object
        /// option adds the object name to the grouping key, giving six combinations. Each row
        /// carries only the fields in its key plus Number, Area and Length, and IdNum counts the
        /// groups from 1 in order of first appearance.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (elsis.Count <=0)
            {
                WPFApplication.ShowMessageBox("请您先选择对象，再进行此操作！");
                return;
            }
            //分类统计
            if (this.isLayer.IsChecked.Value)
            {
                if (this.isObject.IsChecked.Value)
                {
                    var elMultiLine = elsis.GroupBy(b => new { b.LayerName, b.ObjectName }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.ObjectName = g.Key.ObjectName;
                        elsi.LayerName = g.Key.LayerName;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    // Clearing ItemsSource first drops the old rows before the new list is bound.
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
                else
                {
                    var elMultiLine = elsis.GroupBy(b => new { b.LayerName }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.LayerName = g.Key.LayerName;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
            }
            else if (this.isColor.IsChecked.Value)
            {
                if (this.isObject.IsChecked.Value)
                {
                    // Entities whose colour is ByLayer report ColorIndex 256, so they form one
                    // group here whatever colour their layers actually have.
                    var elMultiLine = elsis.GroupBy(b => new { b.ColorIndex, b.ObjectName }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.ObjectName = g.Key.ObjectName;
                        elsi.ColorIndex = g.Key.ColorIndex;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
                else
                {
                    var elMultiLine = elsis.GroupBy(b => new { b.ColorIndex }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.ColorIndex = g.Key.ColorIndex;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
            }
            else
            {
                if (this.isObject.IsChecked.Value)
                {
                    var elMultiLine = elsis.GroupBy(b => new { b.ObjectName }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.ObjectName = g.Key.ObjectName;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
                else
                {
                    // The empty anonymous key makes every item equal, so all items fall into one
                    // group and the grid shows a single totals row. For example, three lines and
                    // two circles give one row with Number 5.
                    var elMultiLine = elsis.GroupBy(b => new { }).Select(g => new { g.Key, SumNumber = g.Count(), SumArea = g.Sum(m => m.Area), SumLength = g.Sum(m => m.Length) });
                    int a = 1;
                    List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
                    foreach (var g in elMultiLine)
                    {
                        EntLineStatInfo elsi = new EntLineStatInfo();
                        elsi.IdNum = a++;
                        elsi.Number = g.SumNumber;
                        elsi.Area = g.SumArea;
                        elsi.Length = g.SumLength;
                        lsis.Add(elsi);
                    }
                    this.listData.ItemsSource = null;
                    this.listData.ItemsSource = lsis;
                }
            }
        }
        /// <summary>
        /// Exports the rows currently shown in the grid, not elsis, so the file reflects the last
        /// classification. It stops with a message when the grid is empty.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();                
                foreach (var item in listData.Items)
                {
                    lsis.Add(item as EntLineStatInfo);
                }
                if (lsis.Count <= 0)
                {
                    WPFApplication.ShowMessageBox("数据视图为空，请您先统计，再进行此操作！");
                    return;
                }
                // The filter limits the choice to .xls files. Cancelling the dialog writes nothing
                // and shows no message.
                System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
                fileDialog.Filter = "Excel文件(*.xls)|*.xls";
                fileDialog.Title = "线段统计文件";
                fileDialog.FileName = "";
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ExportExcel.ExportLineStat(lsis, fileDialog.FileName);
                    WPFApplication.ShowMessageBox("Excel导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while building or saving the file is reported in a message box
                // rather than thrown out of the event handler.
                WPFApplication.ShowMessageBox("导出Excel文件发生错误：" + ex.Message);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Row headers show the 1-based row position padded with spaces, so the first row gets " 1
        /// ". LoadingRow also fires when rows are recycled, so headers follow each row's current
        /// index.
        /// </summary>
        private void listData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = " " + (e.Row.GetIndex() + 1).ToString() + " ";
        }

        /// <summary>
        /// 选择对象
        /// </summary>
        /// <returns></returns>
        private List<EntLineStatInfo> GetObjects()
        {
            // Stays empty when the selection prompt does not end with OK, for example when the
            // user presses Escape. The caller treats that as "nothing selected".
            List<EntLineStatInfo> lsis = new List<EntLineStatInfo>();
            // The drawing is read from a window event rather than from an AutoCAD command, so the
            // active document is locked for the duration of the using block.
            using (DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                CADAppliction.SetCADFocus();
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                // Only the four types handled below are selected; LWPOLYLINE is the Polyline
                // entity, so splines, multilines, construction lines and old-style polylines are
                // left out.
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Circle,Arc,Line,LWPOLYLINE") };
                SelectionFilter filter = new SelectionFilter(values);
                // With the filter passed to GetSelection, the user can pick freely, but only
                // matching entities end up in psr.Value.
                PromptSelectionResult psr = ed.GetSelection(filter);
                if (psr.Status == PromptStatus.OK)
                {
                    //开启事务
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        // IdNum numbers the entities from 1 in the order of the selected object
                        // IDs.
                        int idNum = 1;
                        foreach (var item in psr.Value.GetObjectIds())
                        {
                            List<Point> points = new List<Point>();
                            EntLineStatInfo lsi = new EntLineStatInfo();
                            // Every object is opened read-only; nothing in the drawing is
                            // modified.
                            Entity e = transaction.GetObject(item, OpenMode.ForRead) as Entity;
                            lsi.ColorIndex = e.ColorIndex;
                            lsi.LayerName = e.Layer;
                            //类型判断进行取值
                            if (e is Circle)
                            {
                                lsi.ObjectName = "圆";
                                Circle c = e as Circle;
                                lsi.Area = c.Area;
                                lsi.IsClose = true;
                                // Length is the circumference 2πr, so a radius of 10 gives about
                                // 62.83. The centre is the only point stored.
                                lsi.Length = 2 * Math.PI * c.Radius;
                                Point p = new Point(c.Center.X, c.Center.Y, 0);
                                points.Add(p);
                            }
                            else if (e is Arc)
                            {
                                lsi.ObjectName = "圆弧";
                                Arc a = e as Arc;
                                lsi.Area = a.Area;
                                lsi.IsClose = false;
                                lsi.Length = a.Length;
                                // An arc stores its start and end points, not its centre.
                                Point p = new Point(a.StartPoint.X, a.StartPoint.Y, 0);
                                points.Add(p);
                                p = new Point(a.EndPoint.X, a.EndPoint.Y, 0);
                                points.Add(p);
                            }
                            else if (e is Line)
                            {
                                lsi.ObjectName = "直线";
                                Line l = e as Line;
                                // A line encloses nothing, so its area is set to zero and its two
                                // end points are stored.
                                lsi.Area = 0;
                                lsi.IsClose = false;
                                lsi.Length = l.Length;
                                Point p = new Point(l.StartPoint.X, l.StartPoint.Y, 0);
                                points.Add(p);
                                p = new Point(l.EndPoint.X, l.EndPoint.Y, 0);
                                points.Add(p);
                            }
                            else if (e is Polyline)
                            {
                                lsi.ObjectName = "多段线";
                                Polyline pl = e as Polyline;
                                lsi.Area = pl.Area;
                                lsi.IsClose = pl.Closed;
                                lsi.Length = pl.Length;
                                // Only vertex positions are stored, flattened to Z = 0, so the
                                // bulges of arc segments are not kept. A closed polyline does not
                                // repeat its first vertex; its closure is recorded in IsClose
                                // instead.
                                for (int i = 0; i < pl.NumberOfVertices; i++)
                                {
                                    Point3d p3d = pl.GetPoint3dAt(i);
                                    Point p = new Point(p3d.X, p3d.Y, 0);
                                    points.Add(p);
                                }
                            }
                            lsi.Points = points;
                            lsi.IdNum = idNum++;
                            lsis.Add(lsi);
                        }
                        // Committing ends the read-only transaction normally instead of letting
                        // disposal abort it.
                        transaction.Commit();
                    }
                }

            }
            return lsis;
        }
    }

    /// <summary>
    /// 管线数据检查分类统计模型
    /// </summary>
    public class PipeDataCheckClassifiedStatistics
    {
        /// <summary>
        /// 索引号
        /// </summary>
        public int IndexNum { get; set; }

        /// <summary>
        /// 管线最大类型
        /// </summary>
        public string PipeMaxType { get; set; }

        /// <summary>
        /// 管线最小类型
        /// </summary>
        public string PipeMinType { get; set; }

        /// <summary>
        /// 检查类型
        /// </summary>
        public string CheckType { get; set; }

        /// <summary>
        /// 异常数
        /// </summary>
        public int ErrorNum { get; set; }
    }
}
