/*
 * A WPF dialog gathers options for a pipe-network drawing, writes them into the shared Param
 * settings reached through the static import of CADAppliction, and then draws the map. The draw
 * button runs the main sequence. It reads every control into Param, optionally refreshes the pipe
 * coordinates, creates a CAD document from the acadiso.dwt template, and draws pipe lines, pipe
 * points and, in one mode, coordinates. It finishes by zooming to the whole drawing and opening
 * object selection. The radio-button handler presets check boxes and text heights for each map
 * type. DrawPipeMap holds a second version of the drawing sequence that locks the document itself.
 */
using Com.Enums;
using DaoFactory;
using DaoFactory.DaoPipe;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TortaFen.CADCmd;
using TortaFen.CADPipe;
using WPF;
using static CADAppliction;

namespace TortaFen.Win
{
    /// <summary>
    /// Interaction logic for WinDrawPipeMap.xaml
    /// </summary>
    public partial class WinDrawPipeMap : Window
    {
        /// <summary>
        /// Set to true only after InitializeComponent returns. robMap_Checked ignores Checked
        /// events raised before this point, while the named controls may not all be assigned yet.
        /// </summary>
        private bool isInit = false;
        public WinDrawPipeMap()
        {
            InitializeComponent();
            isInit = true;

            // Setting txtGxDH also runs txtGxDH_TextChanged, which copies "0.5" into the other two
            // boxes, so the next two assignments repeat the same value.
            this.txtGxDH.Text = "0.5";
            this.txtGxZJ.Text = "0.5";
            this.txtQtZG.Text = "0.5";
            // Shown with two decimals, so a scale of 1 appears as "1.00".
            this.txtXYScale.Text = Param.BlockScaleFactors.ToString("0.00");
            txtGdGjValue.Text = Param.CanalWidth.ToString("0.00");
            this.txtGqKdValue.Text = Param.CanalWidth.ToString("0.00");
        }

        private void btnDrawPipe_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms. On cancel the window stays open and Param
            // is left untouched.
            if (WPFApplication.ShowMessageBox_OKCancel("是否要进行生成管线图？"))//显示提示框，是否进行执行操作？
            {
                // The window is hidden while drawing. It is closed on success and shown again by
                // the catch block on any exception.
                this.Hide();//隐藏窗口
                try
                {
                    string beginTime = System.DateTime.Now.ToLongTimeString();
                    DateTime beginDateTime = System.DateTime.Now;

                    #region 接收用户按钮操作参数
                    // TryParse sets XYScale to 0 when it fails, so Param is written only on
                    // success. Text such as "abc" keeps the previous scale.
                    double XYScale = Param.BlockScaleFactors;

                    string XYScaleStr = this.txtXYScale.Text.Trim();
                    if (double.TryParse(XYScaleStr, out XYScale))
                    {
                        Param.BlockScaleFactors = XYScale;//ok
                    }

                    // The three mode blocks run in order, and each one sets the same four flags.
                    // The IsDrawDHText value set here is later replaced by the chkGxDH check box
                    // below.
                    if (robModifyMap.IsChecked.Value)
                    {
                        Param.IsDrawAttributeReference = true;//是否绘制属性块参照ok

                        Param.IsDrawDHText = false;//是否绘制管线的点号,文字信息ok
                        Param.IsTakeModifyLineStyle = true;//是否绘制原图纸的线型ok
                        Param.IsGzSzPsMap = false;
                    }

                    if (robResultMap.IsChecked.Value)
                    {
                        Param.IsDrawAttributeReference = false;//是否绘制属性块参照ok

                        Param.IsDrawDHText = true;//是否绘制管线的点号,文字信息ok
                        Param.IsTakeModifyLineStyle = false;//是否绘制原图纸的线型ok
                        Param.IsGzSzPsMap = false;
                    }

                    if (robGzSzPsMap.IsChecked.Value)
                    {
                        Param.IsGzSzPsMap = true;//是否制作跟踪市政排水管线图

                        Param.IsDrawAttributeReference = false;//是否绘制属性块参照ok
                        Param.IsDrawDHText = false;//是否绘制管线的点号,文字信息ok
                        Param.IsTakeModifyLineStyle = false;//是否绘制原图纸的线型ok
                    }

                    // The label object type is chosen here: EXP when robExp is checked, otherwise
                    // Mtext.
                    if (robExp.IsChecked.Value)
                    {
                        Param.DrawTextObject = EDHTextObject.EXP;//ok
                    }
                    else
                    {
                        Param.DrawTextObject = EDHTextObject.Mtext;//ok
                    }

                    Param.IsUpdateGxZB = chkGxZB.IsChecked.Value;//是否更新管线坐标

                    Param.IsFHDHTextCoor = chkFhDH.IsChecked.Value;//是否反向点号的文字坐标，高于ok
                    Param.IsDrawDHText = chkGxDH.IsChecked.Value;//是否绘制管线的点号,文字信息ok
                    Param.IsFHNoteCoor = chkFhZJ.IsChecked.Value;//是否反向绘制注记文字的坐标ok

                    Param.IsAccordingToPipeLenghtDrawText = chkGcWB.IsChecked.Value;//是否按照管线的长度绘制管线的文本属性ok

                    Param.IsDrawNoteText = chkGxZJ.IsChecked.Value;//是否绘制管线的注记信息ok
                    Param.IsGxSC = chkGxSC.IsChecked.Value;//是否绘制管线的属性和管线的上西信息ok

                    // TextHeight is reused as the out target for every parse. Each height in Param
                    // is assigned only when its box parses, so "0.7" sets 0.7 and an empty box
                    // keeps the old height.
                    double TextHeight = 0;
                    string textDHStr = txtGxDH.Text.Trim();//get the dh text height from the windows.
                    if (double.TryParse(textDHStr, out TextHeight))
                    {
                        Param.DHTextHeight = TextHeight;
                    }

                    string textGxZJStr = txtGxZJ.Text.Trim();//get the gxzj text height from the windows.
                    if (double.TryParse(textGxZJStr, out TextHeight))
                    {
                        Param.NoteTextHeight = TextHeight;
                    }

                    string textQtZGStr = txtQtZG.Text.Trim();//get the qtzg text height from the windows.
                    if (double.TryParse(textQtZGStr, out TextHeight))
                    {
                        Param.OtherTextHeight = TextHeight;
                    }

                    Param.IsDrawPSFlow = chkPsLX.IsChecked.Value;//是否绘制污水系统、雨水系统、给水系统、燃气系统的流向标志
                    Param.IsDrawDmGc = chkDmGC.IsChecked.Value;//是否绘制地面高程
                    Param.IsDrawCanal = chkPsQB.IsChecked.Value;//是否要绘制排水渠道
                    Param.IsDrawDeep = chkGxMs.IsChecked.Value;//是否要绘制管线的埋深

                    Param.IsDrawGD = chkGdDG.IsChecked.Value;//是否要绘制井盖的直径
                    Param.IsDottedLine = chkDottedLine.IsChecked.Value;//是否绘制虚线
                    Param.IsGDElevation = chkGDElevation.IsChecked.Value;//是否绘制井深

                    Param.IsDrawPointExplain = chkGdExplain.IsChecked.Value;//是否绘制管点类型的图标
                    Param.IsDrawPlineExplain = chkGxExplain.IsChecked.Value;//是否绘制管线条类型的图

                    Param.IsDrawSsDx = chkSsXS.IsChecked.Value;//是否绘制三点到线的平距值

                    // Unlike the text heights, the well-edge width is forced to 0 when its box is
                    // unchecked or its text does not parse. For example, "1.20" with the box
                    // checked gives 1.2.
                    string gdBqgjStr = txtGdGjValue.Text.Trim();
                    if (chkGdQB.IsChecked.Value)
                    {
                        Param.IsDrawGdQB = true;//是否绘检查井的渠边
                        if (double.TryParse(gdBqgjStr, out TextHeight))
                        {
                            Param.GdQBGj = TextHeight;
                        }
                        else
                        {
                            Param.GdQBGj = 0;
                        }
                    }
                    else
                    {
                        Param.IsDrawGdQB = false;
                        Param.GdQBGj = 0;
                    }


                    // Same rule for the canal width: 0 unless chkGqQB is checked and the text
                    // parses.
                    string gqBqkdStr = txtGqKdValue.Text.Trim();
                    if (chkGqQB.IsChecked.Value)
                    {
                        Param.IsDrawGqQB = true;
                        if (double.TryParse(gqBqkdStr, out TextHeight))
                        {
                            Param.GqQBKd = TextHeight;
                        }
                        else
                        {
                            Param.GqQBKd = 0;
                        }
                    }
                    else
                    {
                        Param.IsDrawGqQB = false;
                        Param.GqQBKd = 0;
                    }
                    #endregion
                    //0.如果更新坐标，先更新与管线有关的坐标
                    DaoPipeDispose daoPipeDispose = new DaoPipeDispose();
                    // The coordinate update runs before any data is read, so the GetData calls
                    // below see the refreshed coordinates. This path calls DataDisposalToDrawMap,
                    // whereas DrawPipeMap calls DataDisposal.
                    if (Param.IsUpdateGxZB)
                    {
                        daoPipeDispose.DataDisposalToDrawMap();//获取坐标点数据
                    }

                    //1.创建CAD图文件
                    CADAppliction aplCAD = new CADAppliction();

                    // The pipe lines, points and coordinates below are drawn after the document is
                    // created from the acadiso.dwt template.
                    aplCAD.CreateTemplatePipeDocument("acadiso.dwt");
                    //2.开始绘管线图
                    #region 绘管线（管线、管点、管线注记）
                    DaoPipePline daoPipePline = new DaoPipePline();
                    CADPipePline cadPipePline = new CADPipePline();
                    // This path passes true as the third argument to both DrawPline and DrawPoint,
                    // while DrawPipeMap passes false.
                    cadPipePline.DrawPline(daoPipePline.GetData(), Param, true);//绘制cad管线

                    //绘管线点
                    DaoPipePoint daoPipePoint = new DaoPipePoint();
                    CADPipePoint cadPipePoint = new CADPipePoint();
                    cadPipePoint.DrawPoint(daoPipePoint.GetData(), Param, true);//绘制cad管线点

                    //绘坐标
                    if (Param.IsTakeModifyLineStyle)
                    {
                        DaoCoordinatet daoCoordinatet = new DaoCoordinatet();//绘坐标
                        cadPipePoint.DrawCoor(daoCoordinatet.ReaderCoordinateNoPoint(), Param, true);
                    }

                    CADCommand cadCmd = new CADCommand();
                    cadCmd.ZoomExtents();//缩放到全图范围
                    cadCmd.CmdSelectObjcet_Open();//选择对象，打开属性框

                    #endregion
                    // The window is closed before the summary is shown. The elapsed time is
                    // formatted with "00", so 3.6 seconds shows as "04" and 125.2 shows as "125".
                    this.Close();
                    string endTime = System.DateTime.Now.ToLongTimeString();
                    DateTime endDateTime = System.DateTime.Now;
                    TimeSpan theTime = endDateTime.Subtract(beginDateTime);
                    WPFApplication.ShowMessageBox("*O*管线图生成成功！" + System.Environment.NewLine
                        + "开始时间：" + beginTime + System.Environment.NewLine
                        + "结束时间：" + endTime + System.Environment.NewLine
                        + "共开销：" + theTime.TotalSeconds.ToString("00") + "秒");
                }
                catch (Exception ex)
                {
                    // Any failure reopens the window and shows the message. Param values written
                    // before the failure remain changed.
                    this.Show();//显示窗口
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Presets the check boxes and text boxes for the selected map type. txtGxDH is always set
        /// before txtGxZJ and txtQtZG, because its change handler copies its text into those two
        /// boxes. In each block chkGdQB and chkGqQB are set after chkPsQB, so their values here are
        /// final even when the chkPsQB handlers change them.
        /// </summary>
        private void robMap_Checked(object sender, RoutedEventArgs e)
        {
            if (isInit == true)
            {
                if (robModifyMap.IsChecked.Value)
                {
                    chkGxDH.IsChecked = false;
                    chkGxZJ.IsChecked = false;
                    chkPsLX.IsChecked = false;
                    chkGxXD.IsChecked = true;
                    chkFhDH.IsChecked = false;
                    chkFhZJ.IsChecked = false;
                    chkGcWB.IsChecked = true;
                    chkSsXS.IsChecked = true;
                    chkPsQB.IsChecked = false;
                    chkGqQB.IsChecked = false;
                    chkGdQB.IsChecked = false;

                    txtGxDH.Text = "0.5";
                    txtGxZJ.Text = "0.5";
                    txtQtZG.Text = "0.5";
                    // For the modify map every size box becomes "0.5", including the scale.
                    txtXYScale.Text = "0.5";
                }
                else if (robResultMap.IsChecked.Value)
                {
                    chkGxDH.IsChecked = true;
                    chkGxZJ.IsChecked = true;
                    chkPsLX.IsChecked = true;
                    chkGxXD.IsChecked = true;
                    chkFhDH.IsChecked = true;
                    chkFhZJ.IsChecked = false;
                    chkGcWB.IsChecked = true;
                    chkSsXS.IsChecked = false;
                    chkPsQB.IsChecked = true;
                    chkGqQB.IsChecked = true;
                    chkGdQB.IsChecked = false;

                    // Takes the current point-number height with one decimal, e.g. 0.5 gives
                    // "0.5", while the other sizes become "1.0".
                    txtGxDH.Text = Param.DHTextHeight.ToString("0.0");
                    txtGxZJ.Text = "1.0";
                    txtQtZG.Text = "1.0";
                    txtXYScale.Text = "1.0";

                    chkGdExplain.IsChecked = true;//井图例
                    chkGxSC.IsChecked = true;//管属性
                }
                else if (robGzSzPsMap.IsChecked.Value)
                {
                    chkGxDH.IsChecked = false;
                    chkGxZJ.IsChecked = true;
                    chkPsLX.IsChecked = true;
                    chkGxXD.IsChecked = true;
                    chkFhDH.IsChecked = true;
                    chkFhZJ.IsChecked = false;
                    chkGcWB.IsChecked = true;
                    chkSsXS.IsChecked = false;
                    chkPsQB.IsChecked = true;
                    chkGqQB.IsChecked = true;
                    chkGdQB.IsChecked = false;
                    chkGdExplain.IsChecked = true;//井图例

                    // This mode leaves txtXYScale unchanged.
                    txtGxDH.Text = Param.DHTextHeight.ToString("0.0");
                    txtGxZJ.Text = "0.7";
                    txtQtZG.Text = "0.5";

                    // The width factor is written straight into Param. The other modes never reset
                    // it, so it persists after switching away.
                    Param.NoteWidthFactor = 0.9;
                }
            }
        }
        /// <summary>
        /// Checking the canal box turns on both edge options, and unchecking it turns both off.
        /// </summary>
        private void chkPsQB_Checked(object sender, RoutedEventArgs e)
        {
            chkGdQB.IsChecked = true;
            chkGqQB.IsChecked = true;
        }

        private void chkPsQB_Unchecked(object sender, RoutedEventArgs e)
        {
            chkGdQB.IsChecked = false;
            chkGqQB.IsChecked = false;
        }
        /// <summary>
        /// A second version of the drawing sequence. It adds a document from the template through
        /// the DocumentManager, makes that document's database the working database, and draws
        /// inside a document lock. It passes false where the button path passes true.
        /// </summary>
        private void DrawPipeMap()
        {
            //0.如果更新坐标，先更新与管线有关的坐标
            DaoPipeDispose daoPipeDispose = new DaoPipeDispose();
            if (Param.IsUpdateGxZB)
            {
                daoPipeDispose.DataDisposal();//获取坐标点数据
            }

            //1.创建一个带锁的cad文档
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension.Add(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, "acadiso.dwt");
            // Database operations that use the working database now default to the new document
            // rather than the one active before.
            Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = doc.Database;

            // The lock is held for all drawing and released when the using block ends, even if a
            // drawing call throws.
            using (doc.LockDocument())
            {

                //2.开始绘管线图
                #region 绘管线（管线、管点、管线注记）
                DaoPipePline daoPipePline = new DaoPipePline();
                CADPipePline cadPipePline = new CADPipePline();
                cadPipePline.DrawPline(daoPipePline.GetData(), Param, false);//绘制cad管线

                //绘管线点
                DaoPipePoint daoPipePoint = new DaoPipePoint();
                CADPipePoint cadPipePoint = new CADPipePoint();
                cadPipePoint.DrawPoint(daoPipePoint.GetData(), Param, false);//绘制cad管线点

                //绘坐标
                try
                {
                    if (Param.IsTakeModifyLineStyle)
                    {
                        DaoCoordinatet daoCoordinatet = new DaoCoordinatet();//绘坐标
                        cadPipePoint.DrawCoor(daoCoordinatet.ReaderCoordinateNoPoint(), Param, false);
                    }

                }
                catch
                {

                }

                CADCommand cadCmd = new CADCommand();
                cadCmd.ZoomExtents();//缩放到全图范围
                // Selection is started by sending a command string to the editor instead of
                // calling CmdSelectObjcet_Open as the button path does.
                cadCmd.InputCommand("SelectObjcet_Open");

                #endregion
            }
        }

        /// <summary>
        /// Mirrors the point-number height into the note and other heights. Typing "0.8" sets all
        /// three boxes to "0.8", so different heights must be entered after this box. The null
        /// checks cover calls made before all three boxes exist, and exceptions are ignored.
        /// </summary>
        private void txtGxDH_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (txtGxDH != null && txtGxZJ != null && txtQtZG != null)
                {
                    txtGxZJ.Text = txtGxDH.Text;
                    txtQtZG.Text = txtGxDH.Text;
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// A plain holder for a found text item: its id number, its string and its X and Y coordinates.
    /// It has no behaviour.
    /// </summary>
    public class FindText
    {
        /// <summary>
        /// 找到的文字的ID号
        /// </summary>
        public int IdNum { get; set; }
        /// <summary>
        /// 找的文字的字符串
        /// </summary>
        public string TextString { get; set; }
        /// <summary>
        /// 找到的文字的X坐标
        /// </summary>
        public double x { get; set; }
        /// <summary>
        /// 找到的文字的Y坐标
        /// </summary>
        public double y { get; set; }
    }
}
