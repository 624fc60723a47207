/*
 * Loads survey points from a text, Excel or database file into the coordinate grid, then hands
 * them to CADCoordinate for drawing. The open handler stores the chosen path in PathString and
 * picks one of four readers by extension. Each reader reads that field and turns rows into
 * EntCoordinate objects holding name, X, Y and H. It drops rows whose X or Y is zero or
 * unparsable, and shows a message box for errors that reach its own catch while still returning
 * whatever it collected. The draw handler takes the grid's items back out, so a file must be
 * opened with a non-empty result before drawing has anything to send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using OfficeOpenXml;
using System.Data;
using System.Data.OleDb;
using Microsoft.Data.Sqlite;
using TortaFen.CADPipe;

namespace TortaFen.Win
{
    /// <summary>
    /// WinDrawCoordinate.xaml 的交互逻辑
    /// </summary>
    public partial class WinDrawCoordinate : Window
    {
        public WinDrawCoordinate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Full path of the last file accepted in the open dialog. The four readers take no
        /// parameter and read it from here, so it must be set before any of them runs.
        /// </summary>
        private string PathString = "";

        #region 按钮事件
        //打开展点文件
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the dialog leaves PathString and the grid untouched. On OK the grid is
            // cleared first, so a file with an unrecognised extension or no usable rows leaves it
            // empty and shows the prompt instead of a count.
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.Title = "打开展点文件";
            OpenDialog.Filter = "测量坐标|*.xls;*.xlsx;*.txt;*.dat;*.mdb";
            OpenDialog.FileName = "";
            if (OpenDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PathString = OpenDialog.FileName;
                gridCoordinates.ItemsSource = null;
                List<Com.Entity.EntCoordinate> EntList = new List<Com.Entity.EntCoordinate>();
                // The reader is chosen by the file's extension, so a folder or file name
                // containing "TXT", "DAT", "XLS" or "MDB" does not decide it.
                if (PathString.ToUpper().EndsWith(".DAT") || PathString.ToUpper().EndsWith(".TXT"))         //记事本
                {
                    EntList = GetCoordinateData_Txt();
                }
                else
                    if (PathString.ToUpper().EndsWith(".XLS") || PathString.ToUpper().EndsWith(".XLSX"))  //Excel
                    {
                        if (PathString.ToUpper().EndsWith(".XLSX"))    //xlsx
                        {
                            EntList = GetCoordinateData_XlSX();
                        }
                        else                                            //xls
                        {
                            EntList = GetCoordinateData_XlS();
                        }
                    }
                    else
                        if (PathString.ToUpper().EndsWith(".MDB"))  //mdb数据库
                        {
                            EntList = GetCoordinateData_Mdb();
                        }
                // An empty list also results when a reader fails early, since each reader catches
                // its exceptions and returns only what it had collected by then.
                if (EntList.Count > 0)
                {
                    gridCoordinates.ItemsSource = EntList;
                    txtExplain.Text = "总点数：" + EntList.Count.ToString();
                }
                else
                {
                    txtExplain.Text = "操作指示：请先打开坐标文件，再进行图上展点。";
                }
            }
        }
        //展点
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // TryParse writes 0 when it fails, so the fallback of 1 has to be reassigned. An
                // empty or non-numeric height box therefore draws text at height 1.
                double dTextHeight = 1;
                if (!double.TryParse(txtHeight.Text.Trim(), out dTextHeight)) dTextHeight = 1;
                CADPipe.CADCoordinate DrawCoordinate = new CADCoordinate();

                //获取输入数据
                List<Com.Entity.EntCoordinate> coordinate = new List<Com.Entity.EntCoordinate>();

                // This loop needs ItemsSource set by an open that found points. When it is null
                // the loop throws, and the catch below shows that exception's message instead of
                // drawing.
                foreach (var item in gridCoordinates.ItemsSource)
                {
                    if (item is Com.Entity.EntCoordinate)
                    {
                        coordinate.Add(item as Com.Entity.EntCoordinate);
                    }
                }
                // The radio button's checked state goes through unchanged as the third argument;
                // its meaning is decided inside CADCoordinate.
                DrawCoordinate.DrawCoordinate(coordinate, dTextHeight, (bool)robCLD.IsChecked);

                System.Windows.MessageBox.Show("测量坐标生成完毕！");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 获取展点文本坐标
        /// <summary>
        /// 获取记事本测量数据
        /// </summary>
        private List<Com.Entity.EntCoordinate> GetCoordinateData_Txt()
        {
            string s = "";
            // Reads one point per line: name, X, Y, height. Each field is cut at the next
            // separator and the rest is re-trimmed, so runs of spaces between fields are
            // tolerated. Example: 'P1  100.5 200.3 12' splits on space into name 'P1', X 100.5, Y
            // 200.3 and H 12.
            List<Com.Entity.EntCoordinate> EntList = new List<Com.Entity.EntCoordinate>();
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(PathString))
                {
                    while ((s = sr.ReadLine()) != null)
                    {
                        try
                        {
                            s = s.Trim(); //测点,X,Y,H
                            if (s.Length > 0)
                            {
                                string split = "";
                                // The separator is chosen per line. A comma anywhere wins, then a
                                // tab, otherwise a single space, so a line that mixes commas and
                                // tabs is split on commas only.
                                if (s.IndexOf(",") >= 0)
                                {
                                    split = ",";
                                }
                                else
                                    if (s.IndexOf("\t") > 0)
                                    {
                                        split = "\t";
                                    }
                                    else
                                    {
                                        split = " ";
                                    }
                                int n = 0;
                                n = s.IndexOf(split);
                                string sMeasureNum = s.Substring(0, n).Trim();
                                s = s.Substring(n + 1).Trim();
                                // Only for comma lines: when StringNum on the remainder returns 3
                                // or more, one more field after the name is discarded before X is
                                // read.
                                if (split == ",")
                                    if (Com.Calculation.StringNum(split, s) >= 3)
                                    {
                                        n = s.IndexOf(split);
                                        s = s.Substring(n + 1).Trim();
                                    }
                                n = s.IndexOf(split);
                                // A failed parse leaves x at 0, which the positive check below
                                // rejects. The same holds for y, while an unparsable height simply
                                // stays 0.
                                double x = 0;
                                if (double.TryParse(s.Substring(0, n).Trim(), out x)) ;
                                s = s.Substring(n + 1).Trim();
                                n = s.IndexOf(split);
                                double y = 0;
                                if (double.TryParse(s.Substring(0, n).Trim(), out y)) ;
                                double h = 0;
                                // Height is the whole remainder after Y, so any trailing field
                                // makes it unparsable. For example, '100 200 5 X9' after the name
                                // gives X 100, Y 200 and H 0.
                                if (double.TryParse(s.Substring(n + 1).Trim(), out h)) ;
                                // Both coordinates must be strictly positive; a zero or negative X
                                // or Y drops the line.
                                if (x > 0 && y > 0)
                                {
                                    Com.Entity.EntCoordinate coord = new Com.Entity.EntCoordinate();
                                    coord.MeasureNum = sMeasureNum;
                                    coord.X = x;
                                    coord.Y = y;
                                    coord.H = h;
                                    EntList.Add(coord);
                                }
                            }
                        }
                        catch (NullReferenceException)
                        {
                        }
                        // A line without a separator or without the height field is skipped, and
                        // the lines after it are still read.
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure opening or reading the file ends the loop, but points parsed before it
                // are still returned.
                System.Windows.MessageBox.Show("获取记事本测量数据发生错误：" + ex.Message);
            }
            return EntList;
        }
        /// <summary>
        /// 获取Excel测量数据
        /// </summary>
        private List<Com.Entity.EntCoordinate> GetCoordinateData_XlS()
        {
            List<Com.Entity.EntCoordinate> EntList = new List<Com.Entity.EntCoordinate>();
            try
            {
                // The Jet provider is used in a 32-bit process, and ACE 12.0 with HDR=YES when
                // IntPtr.Size is 8. With HDR=YES the sheet's first row becomes column names rather
                // than data.
                string con = "Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = '" + PathString + "';Extended Properties=Excel 8.0";
                if (IntPtr.Size == 8)//64位
                {
                    con = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + PathString + ";Extended Properties=\"Excel 12.0;HDR=YES\";";
                }
                OleDbConnection conn = new OleDbConnection(con);
                try
                {
                    conn.Open();
                    // The third column of the table list holds the table name, and the first
                    // listed entry is the sheet queried. An empty list makes Rows[0] throw into
                    // the catch below.
                    DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    string SheetName = dt.Rows[0][2].ToString().Trim();
                    // The adapter receives the connection string rather than conn, so it manages
                    // its own connection. conn only serves the schema lookup.
                    OleDbDataAdapter odda = new OleDbDataAdapter("select * from " + "[" + SheetName + "]", con);
                    DataSet ds = new DataSet();
                    odda.Fill(ds, "table1");
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        string sMeasureNum = string.Empty;
                        double dbl_X = 0;//X1
                        double dbl_Y = 0;//Y1
                        double dbl_H = 0;//H1
                        int n = 0;
                        // Columns are taken by position: the first is the point name, the next
                        // three are X, Y and H. The loop leaves once n passes 3, so any further
                        // columns are ignored.
                        foreach (DataColumn column in ds.Tables[0].Columns)
                        {
                            if (n == 0)
                            {
                                sMeasureNum = row[column].ToString();
                            }
                            else
                                if (n >= 1 && n <= 3)
                                {
                                    double dblNum = 0;
                                    // An unparsable or empty cell yields 0.
                                    if (double.TryParse(row[column].ToString(), out dblNum)) ;
                                    switch (n)
                                    {
                                        case 0:
                                            sMeasureNum = row[column].ToString();
                                            break;
                                        case 1:
                                            dbl_X = dblNum;
                                            break;
                                        case 2:
                                            dbl_Y = dblNum;
                                            break;
                                        case 3:
                                            dbl_H = dblNum;
                                            break;
                                    }
                                }
                            if (n > 3)
                            {
                                break;
                            }
                            n++;
                        }
                        // Unlike the text reader, negative coordinates pass here; only a zero X or
                        // Y drops the row.
                        if (dbl_X != 0 && dbl_Y != 0)
                        {
                            Com.Entity.EntCoordinate ent = new Com.Entity.EntCoordinate();
                            ent.MeasureNum = sMeasureNum;
                            ent.X = dbl_X;
                            ent.Y = dbl_Y;
                            ent.H = dbl_H;
                            EntList.Add(ent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("获取Excel测量数据发生错误：" + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures before the inner try, such as the OleDbConnection
                // constructor rejecting the connection string.
                System.Windows.MessageBox.Show("获取Excel测量数据发生错误：" + ex.Message);
            }
            return EntList;
        }
        /// <summary>
        /// 获取Excel测量数据
        /// </summary>
        private List<Com.Entity.EntCoordinate> GetCoordinateData_XlSX()
        {
            List<Com.Entity.EntCoordinate> EntList = new List<Com.Entity.EntCoordinate>();
            try
            {
                using (System.IO.FileStream fs = System.IO.File.OpenRead(PathString))
                {
                    using (ExcelPackage CurrentExcelPackage = new ExcelPackage(fs))
                    {
                        // Dimension is the sheet's used range. It is null on an empty sheet, which
                        // throws into the catch below.
                        ExcelWorksheet CurrentExcelWorksheet = CurrentExcelPackage.Workbook.Worksheets[1];
                        int iStartColumn = CurrentExcelWorksheet.Dimension.Start.Column;
                        int iEndColumn = CurrentExcelWorksheet.Dimension.End.Column;
                        int iStartRow = CurrentExcelWorksheet.Dimension.Start.Row;
                        int iEndRow = CurrentExcelWorksheet.Dimension.End.Row;
                        string strMeasureNum = "";
                        string strSourceX = "";
                        string strSourceY = "";
                        string strSourceH = "";
                        double dblValueX = 0;
                        double dblValueY = 0;
                        double dblValueH = 0;
                        // Rows run from 1 to the last used row wherever the used range starts, and
                        // columns 1–4 are fixed as name, X, Y and H. A text header row fails the X
                        // parse and is dropped by the zero check.
                        for (int i = 1; i <= iEndRow; i++)
                        {
                            strMeasureNum = Convert.ToString(CurrentExcelWorksheet.Cells[i, 1].Value);
                            strSourceX = Convert.ToString(CurrentExcelWorksheet.Cells[i, 2].Value);
                            strSourceY = Convert.ToString(CurrentExcelWorksheet.Cells[i, 3].Value);
                            strSourceH = Convert.ToString(CurrentExcelWorksheet.Cells[i, 4].Value);
                            if (!double.TryParse(strSourceX, out dblValueX))
                            {
                                dblValueX = 0;
                            }
                            if (!double.TryParse(strSourceY, out dblValueY))
                            {
                                dblValueY = 0;
                            }
                            if (!double.TryParse(strSourceH, out dblValueH))
                            {
                                dblValueH = 0;
                            }
                            if (dblValueX != 0 && dblValueY != 0)
                            {
                                Com.Entity.EntCoordinate ent = new Com.Entity.EntCoordinate();
                                ent.MeasureNum = strMeasureNum;
                                ent.X = dblValueX;
                                ent.Y = dblValueY;
                                ent.H = dblValueH;
                                EntList.Add(ent);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("获取Excel测量数据发生错误：" + ex.Message);
            }
            return EntList;
        }

        /// <summary>
        /// 获取Mdb数据库测量数据
        /// </summary>
        private List<Com.Entity.EntCoordinate> GetCoordinateData_Mdb()
        {
            List<Com.Entity.EntCoordinate> EntList = new List<Com.Entity.EntCoordinate>();
            // The .mdb file is opened through Microsoft.Data.Sqlite. It needs a Coordinate table
            // with SurNum, X, Y and Surf_H columns; otherwise Open, the query or a column lookup
            // throws into the catch, which keeps the points read so far.
            SqliteConnection conn = new SqliteConnection();
            try
            {
                conn.ConnectionString = GetConnString(PathString);
                conn.Open();
                SqliteCommand cmd = new SqliteCommand("Select * From Coordinate", conn);
                SqliteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    string strMeasureNum = Convert.ToString(dr["SurNum"]).Trim();//测点号
                    string strSourceY = Convert.ToString(dr["Y"]);
                    string strSourceX = Convert.ToString(dr["X"]);
                    string strSourceH = Convert.ToString(dr["Surf_H"]);
                    double Y = 0, X = 0, H = 0;
                    // NULL fields convert to empty strings and are skipped, leaving the value at
                    // 0.
                    if (strSourceY.Length > 0)//Y
                    {
                        if (double.TryParse(strSourceY, out Y)) ;
                    }
                    if (strSourceX.Length > 0)//X
                    {
                        if (double.TryParse(strSourceX, out X)) ;
                    }
                    if (strSourceH.Length > 0)//H
                    {
                        if (double.TryParse(strSourceH, out H)) ;
                    }
                    // Only rows with positive X and Y are kept.
                    if (Y > 0 && X > 0)
                    {
                        Com.Entity.EntCoordinate ent = new Com.Entity.EntCoordinate();
                        ent.MeasureNum = strMeasureNum;
                        // The columns are crossed over: the table's Y becomes the entity's X, and
                        // its X becomes the entity's Y. For example, table X 3500.2 and Y 1200.7
                        // give an entity with X 1200.7 and Y 3500.2.
                        ent.X = Y;
                        ent.Y = X;
                        ent.H = H;
                        EntList.Add(ent);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("获取Mdb数据库的Coordinate发生错误: " + ex.Message);
            }
            finally
            {
                // Pooling is off in the connection string, so Close releases the file instead of
                // keeping it in a pool.
                conn.Close();
            }
            return EntList;
        }
        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <param name="s">路径</param>
        public static string GetConnString(string s)
        {
            // 与数据文件相同的提供程序（DaoConnection）
            return new SqliteConnectionStringBuilder { DataSource = s, Pooling = false }.ToString();
        }
        #endregion

        #region 数据表格行号
        private void gridCoordinates_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based and space-padded, so the row at index 0 shows ' 1 '.
            e.Row.Header = " " + (e.Row.GetIndex() + 1).ToString() + " ";
        }
        #endregion

        
    }
}
