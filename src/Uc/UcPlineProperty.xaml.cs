/*
 * A WPF panel for one pipeline segment record. It fills the pipe type combos from the pipe type
 * colours configured for the current standard and maps the form to and from an EntPipePline
 * through EntityToContrl and ContrlToEntity. It adds, updates or deletes the record through
 * DaoPipePline and draws or erases the matching polyline through CADPipePline. logPlineId together
 * with strBenExpNum and strEndExpNum hold the key of the loaded record; EntityToContrl or a
 * successful add sets them, and edit and delete use them. CADAppliction.PlineObjectId holds the
 * drawn polyline that edit and delete replace or erase. Picking in the drawing is started by
 * sending command names to the CAD command line.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Com;
using Com.Configure;
using Com.Entity.Pipe;
using Com.ExpandMethod;
using DaoBase.DaoPipe;
using DaoFactory.DaoPipe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TortaFen.CADCmd;
using TortaFen.CADEntity;
using TortaFen.CADPipe;
using WPF;
using Autodesk.AutoCAD.ApplicationServices;

namespace TortaFen.Uc
{
    /// <summary>
    /// UcPlineProperty.xaml 的交互逻辑
    /// </summary>
    public partial class UcPlineProperty : UserControl
    {
        #region 定义时变量
        /// <summary>
        /// Sends command names to CAD; the select and pick buttons use it to start picking in the
        /// drawing.
        /// </summary>
        CADCommand cmd = new CADCommand();
        DaoPipePline daoPipePline = new DaoPipePline();
        CADPipePline cadPipePline = new CADPipePline();
        /// <summary>
        /// Id of the loaded record, with -1 meaning none. EntityToContrl and a successful add set
        /// it, delete resets it, and edit refuses to run while it is negative.
        /// </summary>
        long logPlineId = -1;
        /// <summary>
        /// Add replaces its contents with the single entity it has just inserted.
        /// </summary>
        List<EntPipePline> entPipePlines = new List<EntPipePline>();
        /// <summary>
        /// Start and end numbers of the loaded record as the database knows them. They are kept
        /// apart from the text boxes so edit and delete can find the row after the user retypes the
        /// numbers.
        /// </summary>
        string strBenExpNum = "";
        string strEndExpNum = "";
        //较验当前管线起终点号是否发生了改变
        private bool _IsOnlyOnObject = true;
        /// <summary>
        /// Edit and delete do nothing at all while this is false. It starts true and the
        /// constructor sets it true again.
        /// </summary>
        public bool IsOnlyOnObject
        {
            get { return _IsOnlyOnObject; }
            set { this._IsOnlyOnObject = value; }
        }
        #endregion
        public UcPlineProperty()
        {
            InitializeComponent();
            this.IsOnlyOnObject = true;
            // Only the distinct major type names go into the first combo; the minor types are
            // filled when one is chosen.
            List<ScPipeTypeColour> list = new ScPipeTypeColour().GetPipeTypeColours(ComApplication.CurrentPipeStandardId);
            IEnumerable<string> enums = from b in list
                                        select b.PipeMaxTypeName;
            enums = enums.Distinct();
            cobPipeMaxType.Items.Clear();
            foreach (string a in enums)
            {
                cobPipeMaxType.Items.Add(a);
            }
        }

        /// <summary>
        /// 管线大类型改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cobPipeMaxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cob = sender as ComboBox;
                if (cob.SelectedItem != null)
                {
                    string strPipeMaxType = cob.SelectedItem.ToString();
                    List<ScPipeTypeColour> list = new ScPipeTypeColour().GetPipeTypeColours(ComApplication.CurrentPipeStandardId);
                    // The list is read again on every selection and filtered by the exact major
                    // type name.
                    var query = from b in list
                                where b.PipeMaxTypeName == strPipeMaxType
                                select b;
                    cobPipeMinType.Items.Clear();
                    foreach (ScPipeTypeColour a in query)
                    {
                        cobPipeMinType.Items.Add(a.PipeMinTypeName);
                        // Tag is overwritten on each pass, so after the loop it holds the last
                        // matching entry. A later start number change replaces it with the entry
                        // found for that number.
                        cobPipeMinType.Tag = a;
                    }
                }
            }
        }

        /// <summary>
        /// 改变了起点号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBenExpNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                // Empty text skips all updates, so the type and option combos keep their current
                // values.
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    string strExpNum = tb.Text.Trim();
                    // The pipe type is derived from the start point number by configuration, and
                    // that entry's Id keys the option lists loaded below.
                    ScPipeTypeColour scPipeTypeColour = SystemConfigure.GetPipeTypeColour(strExpNum);
                    cobPipeMaxType.Text = scPipeTypeColour.PipeMaxTypeName;
                    cobPipeMinType.Text = scPipeTypeColour.PipeMinTypeName;
                    cobPipeMinType.Tag = scPipeTypeColour;
                    Dictionary<string, List<string>> dicPipeSelectList = new ScPipeSelectList().GetDicPipeSelectLists(ComApplication.CurrentPipeStandardId, scPipeTypeColour.Id, "");
                    LoadListValue(dicPipeSelectList, "管线材质", cobMaterial);
                    // Pressure and voltage both fill the same combo. When the dictionary has both
                    // keys, the voltage list is loaded second and replaces the pressure list.
                    LoadListValue(dicPipeSelectList, "压力", cobPressureOrVoltage);
                    LoadListValue(dicPipeSelectList, "电压", cobPressureOrVoltage);
                    LoadListValue(dicPipeSelectList, "状态", cobState);
                    LoadListValue(dicPipeSelectList, "权属单位", cobOwner);
                    LoadListValue(dicPipeSelectList, "管线备注", cobPlineRemark);
                }
            }
        }
        /// <summary>
        /// 字典值内容项加载到 下拉框中
        /// </summary>
        /// <param name="dicPipeSelectList"></param>
        /// <param name="strContentOptions"></param>
        /// <param name="comboBox"></param>
        public void LoadListValue(Dictionary<string, List<string>> dicPipeSelectList, string strContentOptions, ComboBox comboBox)
        {
            // A missing key leaves the combo's items and text unchanged.
            if(dicPipeSelectList.ContainsKey(strContentOptions))
            {
                // The current text is saved before the items are cleared and put back afterwards.
                // A value already shown, for example one loaded from a record, then survives the
                // refill even if it is not among the new options.
                string strValue = comboBox.Text;
                comboBox.Items.Clear();
                foreach(string s in dicPipeSelectList[strContentOptions])
                {
                    comboBox.Items.Add(s);
                }
                comboBox.Text= strValue; 
            }
        }

        /// <summary>
        /// 选择起终点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // The segment is picked in the drawing by a CAD command, not by this panel.
            this.cmd.InputCommand(CommandTypeEnum.PaletteGetPipePline.ToString());
        }
        /// <summary>
        /// 写入
        /// </summary>
        public void PipePlineAdd()
        {
            // The handler never reads its sender or event args, so null is passed for both.
            this.btnAdd_Click(null, null);
        }
        /// <summary>
        /// 添加管线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EntPipePline entPipePline = ContrlToEntity();
                // Validation with isAdd true, which also rejects a start–end pair already in the
                // database.
                if (!PlineCheck(entPipePline, true))
                {
                    return;
                }
                // Id is forced to -1 so the insert does not depend on whatever txtPlineId holds.
                entPipePline.Id = -1;
                // The returned id is shown and becomes the loaded key at once; a negative id is
                // reported as a failure further down.
                long plineId = this.daoPipePline.AddData(entPipePline);
                this.txtPlineId.Text = plineId.ToString();
                this.logPlineId = plineId;
                this.entPipePlines.Clear();
                this.entPipePlines.Add(entPipePline);

                entPipePline.Id = plineId;
                // The new numbers become the key, so a following edit or delete finds this row.
                this.strBenExpNum = entPipePline.BenExpNum;
                this.strEndExpNum = entPipePline.EndExpNum;
                if (plineId >= 0)
                {
                    // The new polyline becomes the current one and the only entry in
                    // PlineObjectIds.
                    ObjectId plineObjectId = this.cadPipePline.DrawPline(entPipePline, CADAppliction.Param);
                    CADAppliction.PlineObjectId = plineObjectId;
                    CADAppliction.PlineObjectIds.Clear();
                    CADAppliction.PlineObjectIds.Add(plineObjectId);
                }
                else
                    WPFApplication.ShowMessageBox("管线添加失败!");
            }
            catch (Exception ee)
            {
                // Any exception from validation, the DAO or drawing ends here as a message. Fields
                // already set before the throw keep their new values.
                WPFApplication.ShowMessageBox("管线添加发生错误：" + ee.Message);
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void PipePlineEdit()
        {
            this.btnEdit_Click(null, null);
        }
        /// <summary>
        /// 修改管线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsOnlyOnObject)
                {
                    ObjectId plineObjectId = CADAppliction.PlineObjectId;
                    // A record must be loaded by selection or by a prior add before it can be
                    // edited.
                    if (this.logPlineId < 0)
                    {
                        WPFApplication.ShowMessageBox("请先选取管线段后，现进行些操作!");
                        return;
                    }
                    EntPipePline entPipePline = ContrlToEntity();
                    // isAdd false skips the duplicate lookup, so renaming to a pair that already
                    // exists is not caught here.
                    if (!PlineCheck(entPipePline, false))
                        return;

                    // The update is keyed by the previous start and end numbers plus the id, so it
                    // can find the row even when the user renamed the points. Only a successful
                    // update moves the baseline to the new numbers.
                    bool bl = this.daoPipePline.ModifyData(entPipePline, strBenExpNum, strEndExpNum, this.logPlineId);
                    if (bl)
                    {
                        this.strBenExpNum = entPipePline.BenExpNum;
                        this.strEndExpNum = entPipePline.EndExpNum;
                        // The old polyline is erased through the stored ObjectId before the
                        // redraw, and the new ObjectId then replaces it.
                        cadPipePline.DeletePline(CADAppliction.PlineObjectId);
                        CADAppliction.PlineObjectId = this.cadPipePline.DrawPline(entPipePline, CADAppliction.Param);
                        WPFApplication.ShowMessageBox("管线编辑成功!");
                    }
                    else
                        WPFApplication.ShowMessageBox("管线编辑失败!");

                }
            }
            catch (Exception ee)
            {
                WPFApplication.ShowMessageBox("管线编辑发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void PipePlineDelete()
        {
            this.btnDelete_Click(null, null);
        }
        /// <summary>
        /// 删除管线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms.
            if (WPFApplication.ShowMessageBox_OKCancel("是否要进行管线段删除操作？\n数据删除后，将不能返回！"))
            {
                ObjectId plineObjectId = CADAppliction.PlineObjectId;
                try
                {
                    if (this.IsOnlyOnObject)
                    {
                        EntPipePline entPipePline= ContrlToEntity();
                        // The row is chosen by the stored key, not by the form, so numbers typed
                        // after loading do not change which row is deleted.
                        bool bl = this.daoPipePline.DeleteData(strBenExpNum, strEndExpNum, logPlineId);
                        
                        // The id and key are cleared before the result is checked. After a failed
                        // delete the panel therefore no longer points at a record, and edit
                        // refuses until one is loaded again.
                        this.txtPlineId.Text = "";
                        logPlineId = -1;
                        strBenExpNum = "";
                        strEndExpNum = "";
                        if (bl)
                        {
                            // The drawing is touched only when the database delete succeeded.
                            cadPipePline.DeletePline(CADAppliction.PlineObjectId);
                            CADAppliction.PlineObjectId=ObjectId.Null;
                            WPFApplication.ShowMessageBox("管线删除成功!");
                        }
                        else
                            WPFApplication.ShowMessageBox("管线删除失败!");
                    }
                }
                catch (Exception ee)
                {
                    WPFApplication.ShowMessageBox("管线删除发生错误：" + ee.Message);
                }
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClean_Click(object sender, RoutedEventArgs e)
        {
            // The same two helpers EntityToContrl runs when isClear is set. logPlineId and the
            // stored numbers are left as they were.
            WPFApplication.EnumVisual_Text(gridPline);
            WPFApplication.EnumVisual_ComboBox(gridPline);
        }
        /// <summary>
        /// 选择出在图上定位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMap_Click(object sender, RoutedEventArgs e)
        {
            // The active document is locked while the view is changed from this panel.
            using (var docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                EntPipePline entPipePline = ContrlToEntity();
                // A missing or zero coordinate on either end skips the zoom with no message.
                if (entPipePline.BenX.HasValue && entPipePline.BenX.Value != 0)
                {
                    if (entPipePline.BenY.HasValue && entPipePline.BenY.Value != 0)
                    {
                        if (entPipePline.EndX.HasValue && entPipePline.EndX.Value != 0)
                        {
                            if (entPipePline.EndY.HasValue && entPipePline.EndY.Value != 0)
                            {
                                // Entity Y becomes the drawing X and entity X the drawing Y,
                                // matching the swapped box mapping in ContrlToEntity. The start
                                // and end points are the two window corners.
                                Point3d pointMinimum = new Point3d(entPipePline.BenY.Value, entPipePline.BenX.Value, 0);
                                Point3d pointMaximum = new Point3d(entPipePline.EndY.Value, entPipePline.EndX.Value, 0);
                                CADViewTable.ZoomWindow(pointMinimum, pointMaximum);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 互换起终点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwap_Click(object sender, RoutedEventArgs e)
        {
            string strTemp;

            // Only the number, X, Y, H and depth are swapped. The stored key is not, so a
            // following edit still finds the row under its old numbers and writes the swapped
            // ones.
            strTemp = txtBenExpNum.Text;
            //交换坐标
            string X = txtBenX.Text;
            string Y = txtBenY.Text;
            string H = txtBenH.Text;
            string Depth = txtBenDepth.Text;

            txtBenExpNum.Text = txtEndExpNum.Text;
            txtBenX.Text = txtEndX.Text;
            txtBenY.Text = txtEndY.Text;
            txtBenH.Text = txtEndH.Text;
            txtBenDepth.Text = txtEndDepth.Text;

            txtEndExpNum.Text = strTemp;
            txtEndX.Text = X;
            txtEndY.Text = Y;
            txtEndH.Text = H;
            txtEndDepth.Text = Depth;
        }

        /// <summary>
        /// 将实体的数据赋给控件
        /// </summary>
        /// <param name="entPipePline"></param>
        public void EntityToContrl(EntPipePline entPipePline, bool isClear=false)
        {
            // When isClear is set, the form is emptied first so no value from a previous record
            // remains.
            if (isClear)
            {
                WPFApplication.EnumVisual_Text(gridPline);
                WPFApplication.EnumVisual_ComboBox(gridPline);
            }
            txtBenExpNum.Text = entPipePline.BenExpNum;
            txtEndExpNum.Text = entPipePline.EndExpNum;
            // Loading a record makes its numbers the key for later edit and delete.
            this.strBenExpNum = entPipePline.BenExpNum;
            this.strEndExpNum = entPipePline.EndExpNum;
            // Depths are shown with two decimals, e.g. 1.5 becomes "1.50".
            if(entPipePline.BenDepth.HasValue)
                txtBenDepth.Text = entPipePline.BenDepth.Value.ToString("0.00");
            else
                txtBenDepth.Text = "";
            if (entPipePline.EndDepth.HasValue)
                txtEndDepth.Text = entPipePline.EndDepth.Value.ToString("0.00");
            else
                txtEndDepth.Text = "";
            cobMaterial.Text = entPipePline.Material;
            txtD_S.Text = entPipePline.D_S;
            cobState.Text = entPipePline.State;
            cobPressureOrVoltage.Text = entPipePline.PressureOrVoltage;
            cobOwner.Text = entPipePline.Belong;
            txtNoteText.Text = entPipePline.Explain;
            cobPlineRemark.Text = entPipePline.Remark;
            if (entPipePline.TotalHole.HasValue)
                txtTotalHole.Text = entPipePline.TotalHole.Value.ToString();
            else
                txtTotalHole.Text = "";
            if (entPipePline.UsedHole.HasValue)
                txtUsedHole.Text = entPipePline.UsedHole.Value.ToString();
            else
                txtUsedHole.Text = "";
            // Builds "used/total", then adds the cable count. With Used 3, Total 6 and CabNum 2 it
            // reads "3/6 2条"; with only CabNum 2 the Trim turns " 2条" into "2条".
            if (entPipePline.TotalHole.HasValue && entPipePline.UsedHole.HasValue)
                this.txtCableCommunicationInfo.Text = entPipePline.UsedHole.Value.ToString() + "/" + entPipePline.TotalHole.Value.ToString();
            else
                this.txtCableCommunicationInfo.Text = "";
            if (entPipePline.CabNum.HasValue)
            {
                txtCabNum.Text = entPipePline.CabNum.Value.ToString();
                string strCableCommunicationInfo = this.txtCableCommunicationInfo.Text + " " + entPipePline.CabNum.ToString() + "条";
                this.txtCableCommunicationInfo.Text = strCableCommunicationInfo.Trim();
            }
            else
                txtCabNum.Text = "";
            txtRowXCol.Text = entPipePline.RowXCol;
            txtHoleDiameter.Text = entPipePline.HoleDiameter;

            // The box named X shows the entity's Y and the reverse for Y, with three decimals.
            // ContrlToEntity undoes the same swap, so a round trip keeps the values in place.
            if (entPipePline.BenY.HasValue)
                txtBenX.Text = entPipePline.BenY.Value.ToString("0.000");
            else
                txtBenX.Text = "";
            if (entPipePline.BenX.HasValue)
                txtBenY.Text = entPipePline.BenX.Value.ToString("0.000");
            else
                txtBenY.Text = "";
            if (entPipePline.BenSurf_H.HasValue)
                txtBenH.Text = entPipePline.BenSurf_H.Value.ToString("0.000");
            else
                txtBenH.Text = "";
            if (entPipePline.EndY.HasValue)
                txtEndX.Text = entPipePline.EndY.Value.ToString("0.000");
            else
                txtEndX.Text = "";
            if (entPipePline.EndX.HasValue)
                txtEndY.Text = entPipePline.EndX.Value.ToString("0.000");
            else
                txtEndY.Text = "";
            if (entPipePline.EndSurf_H.HasValue)
                txtEndH.Text = entPipePline.EndSurf_H.Value.ToString("0.000");
            else
                txtEndH.Text = "";

            txtRoad.Text = entPipePline.Road;
            txtProjectNo.Text = entPipePline.ProjectNo;
            txtProjectName.Text = entPipePline.ProjectName;
            txtDivision.Text = entPipePline.Division;
            // Belong fills both the owner combo and the owner text box.
            txtOwner.Text = entPipePline.Belong;
            txtSurveyDate.SelectedDate = entPipePline.SurveyDate;
            txtSurveyUnit.Text = entPipePline.SurveyUnit;
            // The id is shown and also kept as the loaded key.
            txtPlineId.Text = entPipePline.Id.ToString();
            this.logPlineId = entPipePline.Id;
        }

        /// <summary>
        /// 控件的数据赋给实体
        /// </summary>
        /// <returns></returns>
        public EntPipePline ContrlToEntity(bool isSetValue = true)
        {
            // A fresh entity is built on every call and holds only what the form shows.
            EntPipePline entPipePline = new EntPipePline();
            entPipePline.BenExpNum = txtBenExpNum.Text;
            entPipePline.EndExpNum = txtEndExpNum.Text;
            // Numeric fields go through the nullable conversions and are stored as nullable
            // values.
            entPipePline.BenDepth = txtBenDepth.Text.ToDoubleNull();
            entPipePline.EndDepth = txtEndDepth.Text.ToDoubleNull();
            entPipePline.Material = cobMaterial.Text;
            entPipePline.D_S = txtD_S.Text;
            entPipePline.State = cobState.Text;
            entPipePline.PressureOrVoltage = cobPressureOrVoltage.Text;

            // The owner combo's value is kept; the project group's owner box is used only when
            // the combo is empty.
            entPipePline.Belong = cobOwner.Text;
            entPipePline.Explain = txtNoteText.Text;
            entPipePline.Remark = cobPlineRemark.Text;
            entPipePline.TotalHole = txtTotalHole.Text.ToIntNull();
            entPipePline.UsedHole = txtUsedHole.Text.ToIntNull();
            entPipePline.CabNum = txtCabNum.Text.ToIntNull();
            entPipePline.RowXCol = txtRowXCol.Text;
            entPipePline.HoleDiameter = txtHoleDiameter.Text;
            // The reverse of the display swap in EntityToContrl: txtBenX feeds BenY and txtBenY
            // feeds BenX.
            entPipePline.BenY = txtBenX.Text.ToDoubleNull();
            entPipePline.BenX = txtBenY.Text.ToDoubleNull();
            entPipePline.BenSurf_H = txtBenH.Text.ToDoubleNull();
            entPipePline.EndY = txtEndX.Text.ToDoubleNull();
            entPipePline.EndX = txtEndY.Text.ToDoubleNull();
            entPipePline.EndSurf_H = txtEndH.Text.ToDoubleNull();
            entPipePline.Road = txtRoad.Text;
            entPipePline.ProjectNo = txtProjectNo.Text;
            entPipePline.ProjectName = txtProjectName.Text;
            entPipePline.Division = txtDivision.Text;
            if (string.IsNullOrEmpty(entPipePline.Belong))
                entPipePline.Belong = txtOwner.Text;
            entPipePline.SurveyDate = txtSurveyDate.SelectedDate;
            entPipePline.SurveyUnit = txtSurveyUnit.Text;
            // Id comes from the id text box, not from logPlineId. Add overwrites it with -1 before
            // inserting.
            entPipePline.Id = txtPlineId.Text.ToInt();
            return entPipePline;
        }
        /// <summary>
        /// 埋深改变，计算管线压占
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DepthSurfHChangeed(object sender, TextChangedEventArgs e)
        {
            // Every box is parsed again on each change, so all derived boxes reflect the current
            // form.
            double? dblBenDepth = txtBenDepth.Text.ToDoubleNull();
            double? dblEndDepth = txtEndDepth.Text.ToDoubleNull();
            double? dblBenX = txtBenX.Text.ToDoubleNull();
            double? dblBenY = txtBenY.Text.ToDoubleNull();
            double? dblBenSurfH = txtBenH.Text.ToDoubleNull();
            double? dblEndX = txtEndX.Text.ToDoubleNull();
            double? dblEndY = txtEndY.Text.ToDoubleNull();
            double? dblEndSurfH = txtEndH.Text.ToDoubleNull();
            //显示X,Y,H
            if(sender is TextBox)
            {
                TextBox txt=sender as TextBox;
                // Which summary line to refresh depends on whether the sending box's name contains
                // "Ben" or "End".
                if(txt.Name.Contains("Ben"))
                {
                    txtBenInfo.Text = txtBenX.Text + "," + txtBenY.Text+","+txtBenH.Text;
                }
                if (txt.Name.Contains("End"))
                {
                    txtEndInfo.Text = txtEndX.Text + "," + txtEndY.Text + "," + txtEndH.Text;
                }
            }
            //压占计算
            if (dblBenSurfH.HasValue && dblBenDepth.HasValue)
                txtBenPipeH.Text = (dblBenSurfH.Value - dblBenDepth.Value).ToString("0.00");
            else
                txtBenPipeH.Text = "";
            // Pipe height is ground height minus depth, e.g. 10.00 − 1.50 = 8.50; the start side
            // above works the same way.
            if (dblEndSurfH.HasValue && dblEndDepth.HasValue)
                txtEndPipeH.Text = (dblEndSurfH.Value - dblEndDepth.Value).ToString("0.00");
            else
                txtEndPipeH.Text = "";
            // Depth difference is start minus end, e.g. 1.50 − 2.00 = -0.50.
            if (dblBenDepth.HasValue && dblEndDepth.HasValue)
                txtDepthDifference.Text = (dblBenDepth.Value - dblEndDepth.Value).ToString("0.00");
            else
                txtDepthDifference.Text = "";
            if(dblBenSurfH.HasValue && dblEndSurfH.HasValue)
                txtGroundDifference.Text = (dblBenSurfH.Value-dblEndSurfH.Value).ToString("0.000");
            else
                txtGroundDifference.Text = "";
            // Start pipe height minus end pipe height, e.g. 8.50 − 8.00 = 0.500. The same value
            // goes into both difference boxes.
            if (dblBenSurfH.HasValue && dblBenDepth.HasValue && dblEndSurfH.HasValue && dblEndDepth.HasValue)
            {
                double dblHeightDifference = dblBenSurfH.Value - dblBenDepth.Value - (dblEndSurfH.Value - dblEndDepth.Value);
                txtHeightDifference.Text = dblHeightDifference.ToString("0.000");
                txtTopBottomDifference.Text= dblHeightDifference.ToString("0.000");
            }
            else
            {
                txtHeightDifference.Text = "";
                txtTopBottomDifference.Text = "";
            }
            //管线长度和管线坡度
            if (dblBenX.HasValue && dblBenY.HasValue && dblEndX.HasValue && dblEndY.HasValue)
            {
                // Plan length from the X and Y boxes only, e.g. (0,0) to (30,40) gives 50.00.
                // Heights are ignored.
                double dblPipeLength = Math.Sqrt(Math.Pow(dblBenX.Value - dblEndX.Value, 2) + Math.Pow(dblBenY.Value - dblEndY.Value, 2));
                txtPipeLength.Text = dblPipeLength.ToString("0.00");
                txtPipelineLength.Text = dblPipeLength.ToString("0.00");
                if (dblBenSurfH.HasValue && dblBenDepth.HasValue && dblEndSurfH.HasValue && dblEndDepth.HasValue && dblPipeLength > 0)
                {
                    double dblHeightDifference = dblBenSurfH.Value - dblBenDepth.Value - (dblEndSurfH.Value - dblEndDepth.Value);
                    // Slope is the pipe height difference over the plan length, rounded to 4
                    // places, e.g. 0.5 / 50 = 0.0100. A positive value means the start lies
                    // higher; a zero plan length leaves it blank.
                    txtPipelineSlope.Text = Math.Round(dblHeightDifference / dblPipeLength,4).ToString("0.0000");
                }
                else
                {
                    txtPipelineSlope.Text = "";
                }
            }
            else
            {
                txtPipeLength.Text = "";
                txtPipelineLength.Text = "";
                txtPipelineSlope.Text = "";
            }
        }
        /// <summary>
        /// 检查管线数据是否正确
        /// </summary>
        /// <returns></returns>
        private bool PlineCheck(EntPipePline entPipePline, bool isAdd = false)
        {
            // Both numbers must be non-empty before anything else is checked.
            if (string.IsNullOrEmpty(entPipePline.BenExpNum))
            {
                WPFApplication.ShowMessageBox("管线起点号不能为空！");
                return false;
            }
            if (string.IsNullOrEmpty(entPipePline.EndExpNum))
            {
                WPFApplication.ShowMessageBox("管线终点号不能为空！");
                return false;
            }
            // The comparison ignores case, so "js1" and "JS1" count as the same point.
            if (entPipePline.BenExpNum.ToUpper() == entPipePline.EndExpNum.ToUpper())
            {
                WPFApplication.ShowMessageBox("起终点号不能一样！");
                return false;
            }
            if (isAdd)//添加时检查此管线是否之前已录入
            {
                // Only an add asks the database whether this start–end pair already exists.
                if (this.daoPipePline.HavePipePline(entPipePline))
                {
                    WPFApplication.ShowMessageBox("数据库中已存在此管线" + entPipePline.BenExpNum + "-" + entPipePline.EndExpNum + "！");
                    return false;
                }
            }
            return true;
        }

        private void btnGetBenExpNum_Click(object sender, RoutedEventArgs e)
        {
            // Starts a CAD command that picks the start point number in the drawing; the end
            // button below does the same for the end point.
            cmd.InputCommand(CommandTypeEnum.GetBenExpNum.ToString());
        }

        private void btnGetEndExpNum_Click(object sender, RoutedEventArgs e)
        {
            cmd.InputCommand(CommandTypeEnum.GetEndExpNum.ToString());
        }
    }
}
