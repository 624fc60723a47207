/*
 * Backs a WPF palette form that adds, edits, deletes and locates one pipe point, keeping its
 * database row and its block in the drawing in step. ContrlToEntity reads the controls into a
 * point entity, and EntityToContrl fills the controls from one. The DAO stores the row, and the
 * CAD helper draws or removes the point block and its connected lines. The fields logPointId and
 * strExpNum remember which row the form is bound to, and edit and delete act on that row rather
 * than on what is typed. The public Add/Edit/Delete/Map wrappers let outside code fire the button
 * handlers.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TortaFen.Uc
{
    public partial class UcPointProperty : UserControl
    {
        private TortaFen.CADCmd.CADCommand cmd = null;//调用CAD命令类的对象
        /// <summary>
        /// Database access for pipe point rows. Each add, edit, delete and lookup goes through this
        /// one instance.
        /// </summary>
        private DaoFactory.DaoPipe.DaoPipePoint daoPipePoint = null;
        /// <summary>
        /// Draws, modifies and deletes point blocks and their pipe lines, and picks coordinates
        /// from the drawing.
        /// </summary>
        private CADPipe.CADPipePoint cadPipePoint = null;
        /// <summary>
        /// Id of the row the form is bound to, or -1 when none is. It is set by a lookup, a
        /// successful add or an overwrite, and reset to -1 after a delete. Edit and delete use it
        /// to find the row.
        /// </summary>
        private long logPointId = -1;
        /// <summary>
        /// Point number of the bound row as it was last saved or loaded, not the current text box
        /// value. This lets an edit that renames the point still find the old row.
        /// </summary>
        private string strExpNum = "";
        public bool ClickGxDH_YN = false;

        public UcPointProperty()
        {
            // The helpers are created and the WPF assemblies loaded before InitializeComponent
            // builds the controls from XAML.
            cmd = new CADCmd.CADCommand();
            daoPipePoint = new DaoFactory.DaoPipe.DaoPipePoint();
            cadPipePoint = new CADPipe.CADPipePoint();
            CADAppliction.LoadWPFDll();

            InitializeComponent();
            // Fills the big-type list from the pipe type colour configuration of the current
            // standard. Distinct keeps one entry per big type even though the configuration has
            // one record per small type.
            List<Com.Configure.ScPipeTypeColour> pipeTypeColours = new Com.Configure.ScPipeTypeColour().GetPipeTypeColours(Com.ComApplication.CurrentPipeStandardId);
            IEnumerable<string> pipeMaxTypeNames = pipeTypeColours.Select(b => b.PipeMaxTypeName).Distinct();
            cobPipeMaxType.Items.Clear();
            foreach (var item in pipeMaxTypeNames)
            {
                cobPipeMaxType.Items.Add(item);
            }
        }
        /// <summary>
        /// 管线类别为类拉条件，查找相应的管线小类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cobPipeMaxType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox)
            {
                ComboBox cobPipeMaxType = sender as ComboBox;
                if (cobPipeMaxType.SelectedItem != null)
                {
                    string strPipeMaxType = cobPipeMaxType.SelectedItem.ToString();
                    List<Com.Configure.ScPipeTypeColour> pipeTypeColours = new Com.Configure.ScPipeTypeColour().GetPipeTypeColours(Com.ComApplication.CurrentPipeStandardId);
                    var PipeMinTypes = pipeTypeColours.Where(b => b.PipeMaxTypeName == strPipeMaxType);
                    cobPipeMinType.Items.Clear();
                    foreach (var item in PipeMinTypes)
                    {
                        cobPipeMinType.Items.Add(item.PipeMinTypeName);
                        // The Tag is overwritten on each pass, so after the loop it holds the
                        // configuration record of the last small type listed.
                        cobPipeMinType.Tag = item;
                    }
                }
            }
        }
        /// <summary>
        /// 根据输入的点号，查找管线点规则，把查询结果显示在下拉列表中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtExpNum_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int intExpNumPipeNum = 0;
            if (sender is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox txtExpNum = sender as System.Windows.Controls.TextBox;
                if (!string.IsNullOrEmpty(txtExpNum.Text))
                {
                    // This local shadows the field of the same name, so typing never changes which
                    // row edit and delete will act on.
                    string strExpNum = txtExpNum.Text.Trim();
                    // Number of pipe lines already linked to this point number, shown read-only so
                    // the user can see the point is in use.
                    intExpNumPipeNum = daoPipePoint.GetExpNumPipeNum(strExpNum);
                    txtHasPipePlines.Text = intExpNumPipeNum.ToString();
                    // The pipe type is worked out from the point number itself, and its big and
                    // small type names and record are pushed into the two type boxes.
                    Com.Configure.ScPipeTypeColour pipeColorStruct = Com.Configure.SystemConfigure.GetPipeTypeColour(strExpNum);
                    cobPipeMaxType.Text = pipeColorStruct.PipeMaxTypeName;
                    cobPipeMinType.Text = pipeColorStruct.PipeMinTypeName;
                    cobPipeMinType.Tag = pipeColorStruct;

                    // Choice lists are looked up by the configuration record's Id for the current
                    // standard. Each LoadListValue call below refills one combo box from the entry
                    // with that Chinese key.
                    Dictionary<string, List<string>> dicPipeSelectList = new Com.Configure.ScPipeSelectList().GetDicPipeSelectLists(Com.ComApplication.CurrentPipeStandardId, pipeColorStruct.Id, "");
                    LoadListValue(dicPipeSelectList, "点特征", cobFeature);
                    LoadListValue(dicPipeSelectList, "附属物", cobSubsid);
                    LoadListValue(dicPipeSelectList, "构筑物", cobSurfBldg);
                    LoadListValue(dicPipeSelectList, "状态", cobState);
                    LoadListValue(dicPipeSelectList, "探查方法", cobExpMethod);
                    LoadListValue(dicPipeSelectList, "管点备注", cobPointRemark);
                    LoadListValue(dicPipeSelectList, "窨井材质", cobWellMaterial);
                    LoadListValue(dicPipeSelectList, "井盖形状", cobWellCoverShape);
                    LoadListValue(dicPipeSelectList, "井盖材质", cobWellCoverMaterial);
                }
            }
        }
        /// <summary>
        /// 加载选择列表的数据
        /// </summary>
        /// <param name="dicPipeSelectList">数据字典对象</param>
        /// <param name="strContentOptions"></param>
        /// <param name="comboBox">下拉列表控件</param>
        public void LoadListValue(Dictionary<string, List<string>> dicPipeSelectList, string strContentOptions, ComboBox comboBox)
        {
            if (dicPipeSelectList.ContainsKey(strContentOptions))
            {
                comboBox.Items.Clear();
                foreach (var item in dicPipeSelectList[strContentOptions])
                {
                    comboBox.Items.Add(item);
                }
            }
        }


        /// <summary>
        /// 从地图库选择管线点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hands point picking over to the CAD command of that name. The form is filled later,
            // outside this handler.
            cmd.InputCommand("PaletteGetExpNum");
        }
        /// <summary>
        /// 添加管点
        /// </summary>
        public void PipePointAdd()
        {
            // Passes null sender and args, which the handler never reads, so outside code can run
            // the same add logic as the button.
            btnAdd_Click(null, null);
        }
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Validation runs on the form values first. An empty number stops at once, and a
                // zero or empty surface height asks the user whether to go on.
                Com.Entity.Pipe.EntPipePoint entPipePoint = ContrlToEntity();
                if (!PointCheck(entPipePoint))
                    return;
                bool YN = false;
                // This local shadows the field. A negative result means no row has this number
                // yet, so a new row is inserted; otherwise the user is offered an overwrite of
                // that row.
                long logPointId = daoPipePoint.IsHasPoint(entPipePoint.ExpNum);
                if (logPointId < 0)
                {
                    // Id is forced to 0 so the insert does not carry over the id of a point shown
                    // earlier in the form.
                    entPipePoint.Id = 0;
                    long logPointIdnew = daoPipePoint.AddData(entPipePoint);
                    // Only a positive new id counts as success. The form, the bound id, the bound
                    // number and the entity then all take the new id before the point is drawn.
                    if (logPointIdnew > 0)
                    {
                        YN = true;
                        txtPointId.Text = logPointIdnew.ToString();
                        this.logPointId = logPointIdnew;
                        entPipePoint.Id = logPointIdnew;
                        strExpNum = entPipePoint.ExpNum;
                    }
                }
                else
                {
                    if (WPF.WPFApplication.ShowMessageBox_OKCancel("管线点号【" + entPipePoint.ExpNum + "】已存在！是否要进行编辑?"))
                    {
                        // The overwrite finds the row by the typed number and the id found for it.
                        int i = daoPipePoint.ModifyData(entPipePoint, entPipePoint.ExpNum, logPointId);
                        if (i > 0)
                        {
                            YN = true;
                            strExpNum = entPipePoint.ExpNum;
                            this.logPointId = logPointId;
                            entPipePoint.Id = logPointId;
                            // 图上已有的该管点与其管线先删去，下面按改写后的数据重画
                            if (cadPipePoint.GetPointBlock(entPipePoint.ExpNum, logPointId) != null)
                            {
                                cadPipePoint.DeletePipeLine(CADAppliction.PointObjectId, entPipePoint.ExpNum, false);
                                cadPipePoint.DeletePoint(CADAppliction.PointObjectId);
                            }
                        }
                        else
                        {
                            WPF.WPFApplication.ShowMessageBox("管点编辑失败!");
                        }
                    }
                    else
                    {
                        // Cancelling the overwrite leaves the database and drawing untouched and
                        // shows no message.
                        return;
                    }
                }
                // Both branches meet here. DrawPoint returns the new block's ObjectId, which is
                // stored as the current point for later edits and deletes; then the pipe lines
                // attached to this number are redrawn.
                if (YN)
                {
                    CADAppliction.PointObjectId = cadPipePoint.DrawPoint(entPipePoint, CADAppliction.Param);
                    cadPipePoint.DrawUpdatePipeLine(entPipePoint.ExpNum, CADAppliction.Param);
                }
                else
                {
                    WPF.WPFApplication.ShowMessageBox("管点添加失败!");
                }
            }
            catch (Exception ee)
            {
                WPF.WPFApplication.ShowMessageBox("管点添加发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 编辑管点
        /// </summary>
        public void PipePointEdit()
        {
            // Runs the edit handler with null arguments, so outside code can trigger an edit.
            btnEdit_Click(null, null);
        }
        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Com.Entity.Pipe.EntPipePoint entPipePoint = ContrlToEntity();
                if (!PointCheck(entPipePoint))
                    return;
                // The DAO is asked with both the typed number and the form's id. When it reports a
                // match, the edit stops and nothing is written.
                if (daoPipePoint.IsHasPoint(entPipePoint.ExpNum, entPipePoint.Id))
                {
                    WPF.WPFApplication.ShowMessageBox("管线点号【" + entPipePoint.ExpNum + "】在数据库中已存在！");
                    return;
                }
                // The row is found by the remembered number and id, not by the form values. For
                // example, after loading "J12" and retyping it as "J13", the row for J12 with the
                // bound id is rewritten to J13.
                int intLine = daoPipePoint.ModifyData(entPipePoint, strExpNum, logPointId);
                if (intLine > 0)
                {
                    // On success the old lines of the current block are removed, the lines for the
                    // new number redrawn, and the block modified in place. The returned ObjectId
                    // replaces the stored one.
                    cadPipePoint.DeletePipeLine(CADAppliction.PointObjectId, entPipePoint.ExpNum, false);
                    cadPipePoint.DrawUpdatePipeLine(entPipePoint.ExpNum, CADAppliction.Param);
                    CADAppliction.PointObjectId = cadPipePoint.ModifyPoint(CADAppliction.PointObjectId, entPipePoint, CADAppliction.Param);
                    // The bound number moves to the new value, so the next edit finds the row
                    // under its new name.
                    strExpNum = entPipePoint.ExpNum;
                    WPF.WPFApplication.ShowMessageBox("管点编辑成功!");
                }
                else
                {
                    WPF.WPFApplication.ShowMessageBox("管点编辑失败!");
                }
            }
            catch (Exception ee)
            {
                WPF.WPFApplication.ShowMessageBox("管点编辑发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 删除管点
        /// </summary>
        public void PipePointDelete()
        {
            btnDelete_Click(null, null);
        }
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The confirmation comes first. The check that a point block is currently selected in
            // the drawing only runs after the user agrees.
            if (WPF.WPFApplication.ShowMessageBox_OKCancel("是否要进行管线点删除操作？\n数据删除后，将不能返回！"))
            {
                if (CADAppliction.PointObjectId.IsNull)
                {
                    WPF.WPFApplication.ShowMessageBox("请先选取管线点后，现进行些操作!");
                    return;
                }
                try
                {
                    Com.Entity.Pipe.EntPipePoint entPipePoint = ContrlToEntity();
                    // The delete uses the remembered number and id, not the form. The entity read
                    // just above only supplies the number used in the follow-up prompt.
                    Boolean YN = daoPipePoint.DeleteData(strExpNum, logPointId);
                    // The form id and the bound state are cleared before the result is checked, so
                    // even a failed delete leaves the form unbound.
                    txtPointId.Text = "";
                    logPointId = -1;
                    strExpNum = "";
                    if (YN)
                    {
                        // Removing the connected pipe lines is optional and asked separately. The
                        // point block itself is always removed after a successful row delete, and
                        // the stored ObjectId is set to Null.
                        if (WPF.WPFApplication.ShowMessageBox_OKCancel("是否要删除“" + entPipePoint.ExpNum + "”相关的管线？"))
                        {
                            cadPipePoint.DeletePipeLine(CADAppliction.PointObjectId, entPipePoint.ExpNum, true);
                        }
                        cadPipePoint.DeletePoint(CADAppliction.PointObjectId);
                        CADAppliction.PointObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                        WPF.WPFApplication.ShowMessageBox("管点删除成功!");
                    }
                    else
                    {
                        WPF.WPFApplication.ShowMessageBox("管点删除失败!");
                    }
                    // Focus is released back to the drawing whether or not the delete succeeded.
                    CADAppliction ss = new CADAppliction();
                    ss.SetPaletteKeepFocus_False();
                }
                catch (Exception ee)
                {
                    WPF.WPFApplication.ShowMessageBox("管点删除发生错误：" + ee.Message);
                }
            }
        }
        /// <summary>
        /// 清空表单文本框的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClean_Click(object sender, RoutedEventArgs e)
        {
            // Clears the text boxes and then the combo boxes under the point grid. The bound id
            // and number fields are left unchanged.
            WPF.WPFApplication.EnumVisual_Text(gridPoint);
            WPF.WPFApplication.EnumVisual_ComboBox(gridPoint);
        }
        /// <summary>
        /// 归位到管线点位置
        /// </summary>
        public void PipePointMap()
        {
            // Lets outside code zoom to the point shown in the form.
            btnMap_Click(null, null);
        }
        /// <summary>
        /// 归位到管线点位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMap_Click(object sender, RoutedEventArgs e)
        {
            // The active document is locked for the zoom and released when the using block ends.
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Com.Entity.Pipe.EntPipePoint entPipePoint = ContrlToEntity();
                // A zero or missing coordinate is treated as no location, and the view is not
                // changed.
                if (entPipePoint.X != null && entPipePoint.X != 0 && entPipePoint.Y != null && entPipePoint.Y != 0)
                {
                    // The window is centred on the point with a half-width of len. Entity Y is
                    // used as the drawing's x and entity X as its y. For example, X=3000 and Y=500
                    // give corners (510,3010) and (490,2990), a 20-unit square.
                    double len = 10;
                    Autodesk.AutoCAD.Geometry.Point3d p1 = new Autodesk.AutoCAD.Geometry.Point3d(entPipePoint.Y.Value + len, entPipePoint.X.Value + len, 0);
                    Autodesk.AutoCAD.Geometry.Point3d p2 = new Autodesk.AutoCAD.Geometry.Point3d(entPipePoint.Y.Value - len, entPipePoint.X.Value - len, 0);
                    CADEntity.CADViewTable.ZoomWindow(p1, p2);
                }
            }
        }
        /// <summary>
        /// 管点数据验证方法
        /// </summary>
        /// <param name="entPipePoint"></param>
        /// <returns></returns>
        private bool PointCheck(Com.Entity.Pipe.EntPipePoint entPipePoint)
        {
            if (string.IsNullOrEmpty(entPipePoint.ExpNum))
            {
                WPF.WPFApplication.ShowMessageBox("管线点号不能为空！");
                return false;
            }
            else if (System.Convert.ToDouble(entPipePoint.Z) == 0)
            {
                if (WPF.WPFApplication.ShowMessageBox_OKCancel("地面高程为零,是否还要编辑?"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 把对象实体显示在表单中
        /// </summary>
        /// <param name="entPipePoint"></param>
        /// <param name="isSelect"></param>
        public void EntityToContrl(Com.Entity.Pipe.EntPipePoint entPipePoint, Boolean isSelect = false, Boolean isClear = false)
        {
            if (isSelect)
            {
                logPointId = entPipePoint.Id;
                strExpNum = entPipePoint.ExpNum;
            }
            if (isClear)
            {
                WPF.WPFApplication.EnumVisual_Text(gridPoint);
                WPF.WPFApplication.EnumVisual_ComboBox(gridPoint);
            }
            txtExpNum.Text = entPipePoint.ExpNum;
            cobFeature.Text = entPipePoint.Feature;
            cobSubsid.Text = entPipePoint.Subsid;
            cobSurfBldg.Text = entPipePoint.Structure;
            cobState.Text = entPipePoint.State;
            txtOffset.Text = entPipePoint.Offset;
            cobExpMethod.Text = entPipePoint.ExpMethod;
            txtNoteText.Text = entPipePoint.Explain;
            cobPointRemark.Text = entPipePoint.Remark;
            if (entPipePoint.Y != null && entPipePoint.Y.HasValue)
            {
                // The X text box shows the entity's Y and the Y text box its X, matching the swap
                // in ContrlToEntity. Values are shown with three decimals, so 12.3456 shows as
                // "12.346".
                txtCoorX.Text = entPipePoint.Y.Value.ToString("0.000");
            }
            else
            {
                txtCoorX.Text = "";
            }
            if (entPipePoint.X != null && entPipePoint.X.HasValue)
            {
                txtCoorY.Text = entPipePoint.X.Value.ToString("0.000");
            }
            else
            {
                txtCoorY.Text = "";
            }
            if (entPipePoint.Z != null && entPipePoint.Z.HasValue)
            {
                txtSurfH.Text = entPipePoint.Z.Value.ToString("0.000");
            }
            else
            {
                txtSurfH.Text = "";
            }
            txtWellSize.Text = entPipePoint.WellSize;
            cobWellMaterial.Text = entPipePoint.WellMaterial;
            if (entPipePoint.WellNeck != null && entPipePoint.WellNeck.HasValue)
            {
                txtWellNeck.Text = entPipePoint.WellNeck.Value.ToString();
            }
            else
            {
                txtWellNeck.Text = "";
            }
            if (entPipePoint.WellDepth != null && entPipePoint.WellDepth.HasValue)
            {
                // Well depth, water and mud use two decimals. The neck value is an integer and
                // uses its default format.
                txtWellDeep.Text = entPipePoint.WellDepth.Value.ToString("0.00");
            }
            else
            {
                txtWellDeep.Text = "";
            }
            if (entPipePoint.WellWater != null && entPipePoint.WellWater.HasValue)
            {
                txtWellWater.Text = entPipePoint.WellWater.Value.ToString("0.00");
            }
            else
            {
                txtWellWater.Text = "";
            }
            if (entPipePoint.WellMud != null && entPipePoint.WellMud.HasValue)
            {
                txtWellMud.Text = entPipePoint.WellMud.Value.ToString("0.00");
            }
            else
            {
                txtWellMud.Text = "";
            }
            cobWellCoverShape.Text = entPipePoint.WellCoverShape;
            cobWellCoverMaterial.Text = entPipePoint.WellCoverMaterial;
            txtWellCoverSize.Text = entPipePoint.WellCoverSize;
            txtMapName.Text = entPipePoint.MapName;
            txtMapNum.Text = entPipePoint.MapNum;
            txtMeasureNum.Text = entPipePoint.MeasureNum;
            txtRoad.Text = entPipePoint.Road;
            txtProjectNo.Text = entPipePoint.ProjectNo;
            txtProjectName.Text = entPipePoint.ProjectName;
            txtDivision.Text = entPipePoint.Division;
            txtOwner.Text = entPipePoint.Belong;
            txtSurveyDate.SelectedDate = entPipePoint.SurveyDate;
            txtSurveyUnit.Text = entPipePoint.SurveyUnit;
            txtExpGroup.Text = entPipePoint.ExpGroup;
            txtMeasureGroup.Text = entPipePoint.SurGroup;
            txtInteriorGroup.Text = entPipePoint.InsGroup;
            // The form's id box carries the row id, which ContrlToEntity reads back as the entity
            // Id.
            txtPointId.Text = entPipePoint.Id.ToString();
        }
        /// <summary>
        /// 把表单数据保存在实体对象中
        /// </summary>
        /// <returns>管线对象</returns>
        public Com.Entity.Pipe.EntPipePoint ContrlToEntity()
        {
            Com.Entity.Pipe.EntPipePoint entPipePoint = new Com.Entity.Pipe.EntPipePoint();
            entPipePoint.ExpNum = txtExpNum.Text;
            entPipePoint.Feature = cobFeature.Text;
            entPipePoint.Subsid = cobSubsid.Text;
            entPipePoint.Structure = cobSurfBldg.Text;
            entPipePoint.State = cobState.Text;
            entPipePoint.Offset = txtOffset.Text;
            entPipePoint.ExpMethod = cobExpMethod.Text;
            entPipePoint.Explain = txtNoteText.Text;
            entPipePoint.Remark = cobPointRemark.Text;
            // The X coordinate box is stored as entity Y and the Y box as entity X, the reverse of
            // EntityToContrl, so one round trip keeps each value in its field.
            entPipePoint.Y = Com.ExpandMethod.StringExpand.ToDouble(txtCoorX.Text);
            entPipePoint.X = Com.ExpandMethod.StringExpand.ToDouble(txtCoorY.Text);
            entPipePoint.Z = Com.ExpandMethod.StringExpand.ToDouble(txtSurfH.Text);
            entPipePoint.WellSize = txtWellSize.Text;
            entPipePoint.WellMaterial = cobWellMaterial.Text;
            // The well values use the Null converters, so an empty box can give a null value that
            // EntityToContrl shows as empty text.
            entPipePoint.WellNeck = Com.ExpandMethod.StringExpand.ToIntNull(txtWellNeck.Text);
            entPipePoint.WellDepth = Com.ExpandMethod.StringExpand.ToDoubleNull(txtWellDeep.Text);
            entPipePoint.WellWater = Com.ExpandMethod.StringExpand.ToDoubleNull(txtWellWater.Text);
            entPipePoint.WellMud = Com.ExpandMethod.StringExpand.ToDoubleNull(txtWellMud.Text);
            entPipePoint.WellCoverShape = cobWellCoverShape.Text;
            entPipePoint.WellCoverMaterial = cobWellCoverMaterial.Text;
            entPipePoint.WellCoverSize = txtWellCoverSize.Text;
            entPipePoint.MapName = txtMapName.Text;
            entPipePoint.MapNum = txtMapNum.Text;
            entPipePoint.MeasureNum = txtMeasureNum.Text;
            entPipePoint.Road = txtRoad.Text;
            entPipePoint.ProjectNo = txtProjectNo.Text;
            entPipePoint.ProjectName = txtProjectName.Text;
            entPipePoint.Division = txtDivision.Text;
            entPipePoint.Belong = txtOwner.Text;
            entPipePoint.SurveyDate = txtSurveyDate.SelectedDate;
            entPipePoint.SurveyUnit = txtSurveyUnit.Text;
            entPipePoint.ExpGroup = txtExpGroup.Text;
            entPipePoint.SurGroup = txtMeasureGroup.Text;
            entPipePoint.InsGroup = txtInteriorGroup.Text;
            // The Id comes from the read-only id box. Add resets it to 0 before inserting, while
            // the Edit duplicate check uses it as read.
            entPipePoint.Id = Com.ExpandMethod.StringExpand.ToLong(txtPointId.Text);
            return entPipePoint;
        }
        /// <summary>
        /// 选取实体输入坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetPointFromObject_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADAppliction ss = new CADAppliction();
                // Palette focus is released before picking so the user can click in the drawing.
                // The picked x, y and z go into the X, Y and height boxes with three decimals.
                ss.SetPaletteKeepFocus_False();
                Com.Struct.Point p = cadPipePoint.GetPointFromObject();
                txtCoorX.Text = p.x.ToString("0.000");
                txtCoorY.Text = p.y.ToString("0.000");
                txtSurfH.Text = p.z.ToString("0.000");
            }
            catch(Exception ee)
            {
                WPF.WPFApplication.ShowMessageBox("获取坐标发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 在地形图上选取输入坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetPointFromMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADAppliction ss = new CADAppliction();
                // Same flow as picking from an object, but the point is taken from a pick on the
                // map. A failure is reported instead of thrown.
                ss.SetPaletteKeepFocus_False();
                Com.Struct.Point p = cadPipePoint.GetPointFromMap();
                txtCoorX.Text = p.x.ToString("0.000");
                txtCoorY.Text = p.y.ToString("0.000");
                txtSurfH.Text = p.z.ToString("0.000");
            }
            catch (Exception ee)
            {
                WPF.WPFApplication.ShowMessageBox("获取坐标发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 选取实体输入高程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetSurfH_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADAppliction ss = new CADAppliction();
                ss.SetPaletteKeepFocus_False();
                // Only the surface height is filled here; the coordinate boxes are left as they
                // were.
                txtSurfH.Text = (cadPipePoint.GetPointZValue()).ToString("0.000");
            }
            catch (Exception ee)
            {
                WPF.WPFApplication.ShowMessageBox("获取高程发生错误：" + ee.Message);
            }
        }
        /// <summary>
        /// 编辑管点时，检索相关的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindExpNum_Click(object sender, RoutedEventArgs e)
        {
            // Loads the first stored row whose number matches the trimmed text. When there is
            // none, the form and its binding stay as they were.
            if (!string.IsNullOrEmpty(txtExpNum.Text))
            {
                List<Com.Entity.Pipe.EntPipePoint> entPipePoints = daoPipePoint.GetData(txtExpNum.Text.Trim());
                if (entPipePoints.Count > 0)
                {
                    Com.Entity.Pipe.EntPipePoint entPipePoint = entPipePoints[0];
                    if (entPipePoint != null)
                    {
                        // isSelect is true, so the bound id and number become this row's, and Edit
                        // and Delete then act on it.
                        EntityToContrl(entPipePoint, true, false);
                    }
                }
            }
        }
    }
}
#pragma warning restore CS1591
