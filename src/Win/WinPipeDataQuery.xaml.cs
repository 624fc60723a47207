/*
 * Looks up pipe points and the pipe segments joined to them by a point number, shows both in two
 * grids, and writes edits and deletions back through DAO objects. The number comes from the text
 * box, or from a point block picked in CAD when the box is blank. FindExpNumAboutData fills both
 * grids and sets ColorConvert's shared static text, so grid cells equal to the searched number get
 * a highlight brush. The modify handlers read edited values back out of template-cell controls
 * through FindName. After any successful save or delete, the grids reload from FindExpNum, the
 * number stored by the last query.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TortaFen.CADPipe;

namespace TortaFen.Win
{
    /// <summary>
    /// Compares each bound value with the one shared search text, ignoring case, so "ab12" matches
    /// a search for "AB12". A match returns a fixed-colour SolidColorBrush, and any other value
    /// returns the string "Black". ConvertBack always returns an empty string.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(string), typeof(string))]
    public class ColorConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Static, so every window and every converter instance sees the same value.
        /// FindExpNumAboutData sets it before assigning ItemsSource, so the bindings built for the
        /// new rows compare against the current search.
        /// </summary>
        public static string strFindText = "";
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value.ToString();
            if (str.ToUpper() == strFindText.ToUpper())
            {
                return new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF27D2C6"));
            }
            return "Black";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }

    /// <summary>
    /// WinPipeDataQuery.xaml 的交互逻辑
    /// </summary>
    public partial class WinPipeDataQuery : Window
    {
        /// <summary>
        /// Holds the number used by the last query, and reloads after edits or deletes reuse it. It
        /// is stored even when empty, and FindExpNumAboutData does nothing with an empty string, so
        /// a reload after an empty query leaves both grids as they were.
        /// </summary>
        private String FindExpNum = "";
        public WinPipeDataQuery()
        {
            InitializeComponent();
        }

        private void txtQueryExpNum_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Blank or whitespace-only text switches the button to picking in the drawing, and any
            // other text switches it to a data query. This matches the branch that
            // btnQeryData_Click takes on the same trimmed text.
            if (string.IsNullOrEmpty(txtQueryExpNum.Text.Trim()))
            {
                btnQeryData.Content = "图上点取";
            }
            else
            {
                btnQeryData.Content = "数据查询";
            }
        }

        private void btnQeryData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both counters are reset first. When the search text ends up empty (pick
                // cancelled or no block found), FindExpNumAboutData returns without touching the
                // grids, so the old rows stay visible while the counts read 0.
                this.txtPointNum.Text = "0";
                this.txtPlineNum.Text = "0";
                String strQueryText = this.txtQueryExpNum.Text.Trim();
                if (string.IsNullOrEmpty(strQueryText))
                {
                    // Focus moves to CAD before the pick so the user can select in the drawing. If
                    // GetPointBlock returns null, strQueryText stays empty and no query runs.
                    CADAppliction.SetCADFocus();
                    CADPipePoint cadPipePoint = new CADPipePoint();
                    Com.Entity.Pipe.EntPipePoint pPoint = cadPipePoint.GetPointBlock(false);
                    if(pPoint != null)
                    {
                        strQueryText = pPoint.ExpNum;
                    }
                }
                FindExpNum = strQueryText;
                FindExpNumAboutData(strQueryText);
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线删除错误：" + ex.Message);
            }
        }
        /// <summary>
        /// Loads every point record for the number into dgPoint and every segment returned for it
        /// into dgPline. The point DAO instance is reused inside the loop to check each segment's
        /// other end, and the counts are written to the two text boxes. An empty number leaves the
        /// grids and the highlight text unchanged.
        /// </summary>
        private void FindExpNumAboutData(String strQueryText)
        {
            if (!string.IsNullOrEmpty(strQueryText))
            {
                // Set before either ItemsSource assignment, so the converter already has the new
                // text when the rows are generated.
                ColorConvert.strFindText = strQueryText;
                DaoFactory.DaoPipe.DaoPipePoint TheDaoPipePoint = new DaoFactory.DaoPipe.DaoPipePoint();
                List<Com.Entity.Pipe.EntPipePoint> PipePointQueryList = TheDaoPipePoint.GetData(strQueryText);
                this.dgPoint.ItemsSource = PipePointQueryList;
                this.txtPointNum.Text = PipePointQueryList.Count.ToString();

                DaoFactory.DaoPipe.DaoPipePline TheDaoPipePline = new DaoFactory.DaoPipe.DaoPipePline();
                List<Com.Entity.Pipe.EntPipePline> PipePlineQueryList = TheDaoPipePline.GetPipePlineDataFromExpNum(strQueryText);
                // The segment's far end is the end that does not match the query, compared
                // ignoring case. With a query of "J1", a segment from "j1" to "J2" checks "J2". A
                // segment whose begin number does not match is checked at its begin number.
                foreach (var ss in PipePlineQueryList)
                {
                    String queryExpNum = string.Empty;
                    if(ss.BenExpNum.ToUpper() == strQueryText.ToUpper())
                    {
                        queryExpNum = ss.EndExpNum;
                    }
                    else
                    {
                        queryExpNum = ss.BenExpNum;
                    }
                    List<Com.Entity.Pipe.EntPipePoint> PipePointPlineList = TheDaoPipePoint.GetData(queryExpNum);
                    // Only the first returned record decides the status. Nonzero X and Y gives
                    // "有记录", and a zero in either gives "无坐标": for example, X=0 with Y=500 still
                    // counts as having no coordinates. No record at all gives "无记录". HasConnect is
                    // set on the entities before they are bound, so the grid shows it on load.
                    if (PipePointPlineList.Count > 0)
                    {
                        if (PipePointPlineList[0].X != 0 && PipePointPlineList[0].Y != 0)
                        {
                            ss.HasConnect = "有记录";
                        }
                        else
                        {
                            ss.HasConnect = "无坐标";
                        }
                    }
                    else
                    {
                        ss.HasConnect = "无记录";
                    }
                }
                this.dgPline.ItemsSource = PipePlineQueryList;
                this.txtPlineNum.Text = PipePlineQueryList.Count.ToString();
            }
        }
        /// <summary>
        /// Returns the named control inside a template cell. A row the grid has not generated
        /// (virtualised or scrolled away) is brought into view first, so GetCellContent finds its
        /// cell; the cast gives null for non-template columns, which throws on CellTemplate.
        /// </summary>
        public object FindName(System.Windows.Controls.DataGrid myDataGrid, int columnIndex, int rowIndex, string controlName)
        {
            System.Windows.FrameworkElement cellContent = myDataGrid.Columns[columnIndex].GetCellContent(myDataGrid.Items[rowIndex]);
            if (cellContent == null)
            {
                myDataGrid.ScrollIntoView(myDataGrid.Items[rowIndex]);
                myDataGrid.UpdateLayout();
                cellContent = myDataGrid.Columns[columnIndex].GetCellContent(myDataGrid.Items[rowIndex]);
            }
            System.Windows.Controls.DataGridTemplateColumn templateColumn = myDataGrid.Columns[columnIndex] as System.Windows.Controls.DataGridTemplateColumn;
            return templateColumn.CellTemplate.FindName(controlName, cellContent);
        }

        /// <summary>
        /// Walks the segment grid row by row and pairs grid row i with theList[i], the same list
        /// object that is bound to the grid. Each row's values are read from its template cells by
        /// column index, and every changed entity is sent to ModifyData.
        /// </summary>
        private void btnPlineModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean isModify = false;
                DaoFactory.DaoPipe.DaoPipePline TheDaoPipePline = new DaoFactory.DaoPipe.DaoPipePline();
                List<Com.Entity.Pipe.EntPipePline> theList = this.dgPline.ItemsSource as List<Com.Entity.Pipe.EntPipePline>;
                for (int i = 0; i < this.dgPline.Items.Count; i++)
                {
                    // Column indices start at 1. In order, the fields read are begin number, end
                    // number, a skipped type column, material, D_S, begin depth, end depth, total
                    // holes, used holes, cable count, state, owner and remark. Each j++ moves one
                    // column, so reordering the grid's columns changes which field is read.
                    int j = 1;
                    String strBenExpNum = string.Empty;
                    var cellTextbox1 = this.FindName(dgPline, j++, i, "txtDgBenExpNum") as System.Windows.Controls.TextBox;
                    if (cellTextbox1 != null)
                    {
                        strBenExpNum = cellTextbox1.Text;
                    }
                    String strEndExpNum = string.Empty;
                    var cellTextbox2 = this.FindName(dgPline, j++, i, "txtDgEndExpNum") as System.Windows.Controls.TextBox;
                    if (cellTextbox2 != null)
                    {
                        strEndExpNum = cellTextbox2.Text;
                    }

                    // This column is only stepped over; its value is never read or saved.
                    j++;//跳过管线类型列

                    String strMaterial = string.Empty;
                    var cellTextbox5 = this.FindName(dgPline, j++, i, "txtMaterial") as System.Windows.Controls.TextBox;
                    if (cellTextbox5 != null)
                    {
                        strMaterial = cellTextbox5.Text;
                    }
                    String strD_S = string.Empty;
                    var cellTextbox6 = this.FindName(dgPline, j++, i, "txtD_S") as System.Windows.Controls.TextBox;
                    if (cellTextbox6 != null)
                    {
                        strD_S = cellTextbox6.Text;
                    }
                    // A blank or unparsable cell gives null rather than 0, so clearing a depth or
                    // typing "abc" stores no value. TryParse uses the current culture's number
                    // format.
                    double dTemp = 0.0;
                    double? dBenDeep = null;
                    var cellTextbox7 = this.FindName(dgPline, j++, i, "txtBenDeep") as System.Windows.Controls.TextBox;
                    if (cellTextbox7 != null)
                    {
                        if (Double.TryParse(cellTextbox7.Text, out dTemp))
                        {
                            dBenDeep = dTemp;
                        }
                    }
                    double? dEndDeep = null;
                    var cellTextbox8 = this.FindName(dgPline, j++, i, "txtEndDeep") as System.Windows.Controls.TextBox;
                    if (cellTextbox8 != null)
                    {
                        if (Double.TryParse(cellTextbox8.Text, out dTemp))
                        {
                            dEndDeep = dTemp;
                        }
                    }
                    
                    int iTemp = 0;
                    int? iTotalHole = null;
                    var cellTextbox9 = this.FindName(dgPline, j++, i, "txtTotalHole") as System.Windows.Controls.TextBox;
                    if (cellTextbox9 != null)
                    {
                        if (Int32.TryParse(cellTextbox9.Text, out iTemp))
                        {
                            iTotalHole = iTemp;
                        }
                    }
                    int? iUsedHole = null;
                    var cellTextbox10 = this.FindName(dgPline, j++, i, "txtUsedHole") as System.Windows.Controls.TextBox;
                    if (cellTextbox10 != null)
                    {
                        if (Int32.TryParse(cellTextbox10.Text, out iTemp))
                        {
                            iUsedHole = iTemp;
                        }
                    }

                    int? iCabNum = null;
                    var cellTextbox11 = this.FindName(dgPline, j++, i, "txtCabNum") as System.Windows.Controls.TextBox;
                    if (cellTextbox11 != null)
                    {
                        if (Int32.TryParse(cellTextbox11.Text, out iTemp))
                        {
                            iCabNum = iTemp;
                        }
                    }

                    // If the state combo box is not found, the literal text "null" is saved, not a
                    // null reference.
                    String strState = "null";
                    var cellCombox12 = this.FindName(dgPline, j++, i, "cobState") as System.Windows.Controls.ComboBox;
                    if (cellCombox12 != null)
                    {
                        strState = cellCombox12.Text;
                    }
                    String strBelong = string.Empty;
                    var cellTextbox13 = this.FindName(dgPline, j++, i, "txtBelong") as System.Windows.Controls.TextBox;
                    if (cellTextbox13 != null)
                    {
                        strBelong = cellTextbox13.Text;
                    }
                    String strRemark = string.Empty;
                    var cellTextbox14 = this.FindName(dgPline, j++, i, "txtRemark") as System.Windows.Controls.TextBox;
                    if (cellTextbox14 != null)
                    {
                        strRemark = cellTextbox14.Text;
                    }
                    // The check runs per row, so rows before the first one with an empty number
                    // have already been saved. The method then returns without the success message
                    // or a reload.
                    if (string.IsNullOrEmpty(strBenExpNum))
                    {
                        WPF.WPFApplication.ShowMessageBox("管线点号不能为空!");
                        return;
                    }
                    if (string.IsNullOrEmpty(strEndExpNum))
                    {
                        WPF.WPFApplication.ShowMessageBox("连接点号不能为空!");
                        return;
                    }
                    // The old endpoint numbers are captured before the entity is overwritten and
                    // are passed to ModifyData along with the Id. The entity in the bound list is
                    // changed in place, so the list holds the new values even when ModifyData
                    // returns false.
                    String oldBenExpNum = theList[i].BenExpNum;
                    String oldEndExpNum = theList[i].EndExpNum;
                    theList[i].BenExpNum = strBenExpNum;
                    theList[i].EndExpNum = strEndExpNum;
                    theList[i].Material = strMaterial;
                    theList[i].D_S = strD_S;
                    theList[i].BenDepth = dBenDeep;
                    theList[i].EndDepth = dEndDeep;
                    theList[i].TotalHole = iTotalHole;
                    theList[i].UsedHole = iUsedHole;
                    theList[i].CabNum = iCabNum;
                    theList[i].State = strState;
                    theList[i].Belong = strBelong;
                    theList[i].Remark = strRemark;
                    if (TheDaoPipePline.ModifyData(theList[i], oldBenExpNum,oldEndExpNum, theList[i].Id))
                    {
                        isModify = true;
                    }
                }
                // Set when at least one row's ModifyData returned true. The reload searches
                // FindExpNum, so if the searched point's number was edited, the reload still uses
                // the old number.
                if (isModify)
                {
                    WPF.WPFApplication.ShowMessageBox("管线数据修改成功！");
                    FindExpNumAboutData(FindExpNum);
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线修改错误：" + ex.Message);
            }
        }

        private void btnPlineDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is deleted unless the user confirms.
                Boolean isDelete = WPF.WPFApplication.ShowMessageBox_OKCancel("是否要进行管线删除？");
                if (isDelete)
                {
                    DaoFactory.DaoPipe.DaoPipePline TheDaoPipePline = new DaoFactory.DaoPipe.DaoPipePline();
                    List<Com.Entity.Pipe.EntPipePline> theList = this.dgPline.ItemsSource as List<Com.Entity.Pipe.EntPipePline>;
                    Boolean isDel = false;
                    foreach (var ss in theList)
                    {
                        // Only rows whose check flag YesOrNo is set and whose Id is positive are
                        // deleted, and each deletion is made by Id alone. A row with Id 0 or below
                        // is skipped even when checked.
                        if(ss.YesOrNo && ss.Id >0)
                        {
                            if (TheDaoPipePline.DeleteData(ss.Id))
                            {
                                isDel = true;
                            }
                        }
                    }
                    // The message and the reload appear only if at least one DeleteData call
                    // returned true. If nothing was deleted, the dialog closes silently.
                    if (isDel)
                    {
                        WPF.WPFApplication.ShowMessageBox("管线数据删除成功！");
                        FindExpNumAboutData(FindExpNum);
                    }
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线删除错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Only the point-number column is saved. j counts every row, so the grid row read is the
        /// one that shows ss even when an earlier row has Id &lt;= 0.
        /// </summary>
        private void btnPointModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int j = 0;
                // iCount adds up the values ModifyExpNum returns, and the success message and
                // reload follow only when that total is positive.
                int iCount = 0;
                DaoFactory.DaoPipe.DaoPipePoint TheDaoPipePoint = new DaoFactory.DaoPipe.DaoPipePoint();
                List<Com.Entity.Pipe.EntPipePoint> theList = this.dgPoint.ItemsSource as List<Com.Entity.Pipe.EntPipePoint>;
                foreach (var ss in theList)
                {
                    if(ss.Id > 0)
                    {
                        var cellTextbox1 = this.FindName(dgPoint, 1, j, "txtDgExpNum") as System.Windows.Controls.TextBox;
                        if (cellTextbox1 != null)
                        {
                            // The cell text is trimmed before saving, and an empty cell is still
                            // sent as an empty number.
                            iCount += TheDaoPipePoint.ModifyExpNum(cellTextbox1.Text.Trim(), ss.Id);
                        }
                    }
                    j++;
                }
                if(iCount > 0)
                {
                    WPF.WPFApplication.ShowMessageBox("管点数据修改成功！");
                    FindExpNumAboutData(FindExpNum);
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管点修改错误：" + ex.Message);
            }
        }

        private void btnPointDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean isDelete = WPF.WPFApplication.ShowMessageBox_OKCancel("是否要进行管点删除？");
                if (isDelete)
                {
                    DaoFactory.DaoPipe.DaoPipePoint TheDaoPipePoint = new DaoFactory.DaoPipe.DaoPipePoint();
                    List<Com.Entity.Pipe.EntPipePoint> theList = this.dgPoint.ItemsSource as List<Com.Entity.Pipe.EntPipePoint>;
                    // As with segments, the success message and the reload come only when at
                    // least one checked row was deleted.
                    Boolean isDel = false;
                    foreach (var ss in theList)
                    {
                        if (ss.YesOrNo && ss.Id > 0)
                        {
                            // The point DAO receives the whole entity, while segment deletion
                            // passes only the Id.
                            if (TheDaoPipePoint.DeleteData(ss))
                            {
                                isDel = true;
                            }
                        }
                    }
                    if (isDel)
                    {
                        WPF.WPFApplication.ShowMessageBox("管点数据删除成功！");
                        FindExpNumAboutData(FindExpNum);
                    }
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管点删除错误：" + ex.Message);
            }
        }
    }
}
