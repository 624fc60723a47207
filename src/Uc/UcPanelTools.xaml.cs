/*
 * Hosts the WPF tool panel that edits pipe points and pipe segments in the CAD drawing, plus their
 * records, in bulk. Selection buttons fill the two entity lists held as fields, and the batch-edit
 * handler then writes one column into every cached entity. The clear button empties both lists.
 * Point renumbering and depth editing work on entities picked fresh at click time, not on those
 * cached lists. Depth editing first loads segments into listDeeps and flips them to a common
 * orientation, then writes them back in the stored orientation and redraws each one.
 */
using DaoFactory.DaoPipe;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Com.Entity.Pipe;
using WPF;
using TortaFen.CADPipe;

namespace TortaFen.Uc
{
    /// <summary>
    /// UcPanelTools.xaml 的交互逻辑
    /// </summary>
    public partial class UcPanelTools : UserControl
    {
        /// <summary>
        /// Points chosen by btnSelectEntity_Click, written to by btnBatchEdit_Click and emptied by
        /// btnClearEntity_Click; each selection replaces the whole list.
        /// </summary>
        private List<EntPipePoint> entPipePoints = new List<EntPipePoint>();
        /// <summary>
        /// Segment counterpart of entPipePoints, filled when the point radio button is not checked
        /// at selection time.
        /// </summary>
        private List<EntPipePline> entPipePlines = new List<EntPipePline>();

        public UcPanelTools()
        {
            InitializeComponent();

            //管点状态赋值
            cobState.Items.Clear();
            cobState.Items.Add("旧管");
            cobState.Items.Add("接旧管");
            cobState.Items.Add("拆除");
            cobState.Items.Add("废弃");
            cobState.Items.Add("新建");
            cobState.Items.Add("修正");
            cobState.Items.Add("删除");
            cobState.Items.Add("新测");

            //批量替换点号赋值
            txtTextPosition.Text = "1";
            // With these defaults, the sample number set next previews through GetReplaceText as
            // "DX1234": position 1 leaves an empty prefix, then "DX" is added, then
            // "D1234".Substring(1).
            txtTextLength.Text = "1";
            txtTextString.Text = "DX";
            txtReplaceBeforeText.Text = "D1234";
        }

        private void btnState_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus moves to CAD before the update, presumably so the selection it uses there
                // can go ahead.
                CADAppliction.SetCADFocus();
                string strState = cobState.Text.Trim();

                // Blank or whitespace-only text returns without touching the drawing and without a
                // message.
                if (!string.IsNullOrEmpty(strState))
                {
                    CADPipePointAndPline cadPipePointAndPline = new CADPipePointAndPline();
                    // The returned count is the number of records changed, and it is shown as is,
                    // so zero is reported as well.
                    int i= cadPipePointAndPline.UpdatePipeState(strState);
                    WPFApplication.ShowMessageBox("共修改：" + i + "条记录！");

                }
                else
                {
                    return;
                }
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("状态编辑错误：" + E.Message);
            }

        }

        private void robBatch_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (robBatchPline != null)
                {
                }
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("获取表的字段名称发生错误：" + E.Message);
            }
        }

        //批量编辑
        private void btnBatchEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These values are used only on the generic path; the road-name branch overwrites
                // both, and the elevation branch returns or writes nothing.
                string strColumnName = cobBatchColumnName.Text;
                string strValue = txtBatchTextString.Text;

                //编辑常用字段
                if (rabRoadName.IsChecked.Value)
                {
                    if (string.IsNullOrEmpty(txtRoadName.Text))
                    {
                        WPFApplication.ShowMessageBox("请先填写道路名称，再进行此操作！");
                        this.txtRoadName.Focus();
                        return;
                    }
                    // The road name always goes to the "Road" column, whatever the column combo
                    // box holds.
                    strColumnName = "Road";
                    strValue = txtRoadName.Text.Trim();
                }
                else if (rabUpdateSurf_H.IsChecked.Value)
                {
                    string strValue2 = txtUpdateSurf_H.Text.Trim();
                    if (string.IsNullOrEmpty(strValue2))
                    {
                        WPFApplication.ShowMessageBox("请先填写高程加减值，再进行此操作！");
                        this.txtUpdateSurf_H.Focus();
                        return;
                    }

                    // Elevation shifts apply only to cached points; with segments selected,
                    // control falls through and the segment loop below is skipped, so "0" records
                    // is reported.
                    if (robBatchPoint.IsChecked.Value)
                    {
                        double dReplace = 0;
                        if (double.TryParse(strValue2, out dReplace))
                        {

                        }
                        else
                        {
                            WPFApplication.ShowMessageBox("请填写正确的高程加减值，再进行此操作！");
                            this.txtUpdateSurf_H.Focus();
                            return;
                        }
                        // A zero shift is rejected because it would write every point back
                        // unchanged.
                        if (dReplace == 0)
                        {
                            WPFApplication.ShowMessageBox("高程加减值不能为零！");
                            this.txtUpdateSurf_H.Focus();
                            return;
                        }

                        int j = 0;
                        foreach (EntPipePoint entPipePoint in entPipePoints)
                        {
                            // The += changes Z on the cached entity itself, so each further click
                            // adds the shift again; for example, Z 10.0 with shift 0.5 becomes
                            // 10.5, then 11.0.
                            j += new CADPipePointAndPline().UpdatePointValue(entPipePoint, "地面高程", entPipePoint.Z += dReplace);
                        }

                        if (j > 0)
                        {
                            WPFApplication.ShowMessageBox("地面高程加减值共修改：" + j + "条记录！");
                        }
                        // Returns here so the generic loop below does not write the elevation a
                        // second time as a string.
                        return;
                    }

                }
                else//编辑通用字段
                {
                    // Both column and value must be non-empty; a space typed as the value passes,
                    // because the value is not trimmed.
                    if (string.IsNullOrEmpty(strColumnName))
                    {
                        WPFApplication.ShowMessageBox("请指定要编辑的表字段！");
                        return;
                    }

                    if (string.IsNullOrEmpty(strValue))
                    {
                        WPFApplication.ShowMessageBox("请设置你编辑的内容！");
                        return;
                    }

                    double dValue = 0;
                    // Numeric input is written in its normalized ToString form, for example
                    // "1.50" becomes "1.5". Anything else is written as typed.
                    if (double.TryParse(strValue, out dValue))
                    {
                        strValue = dValue.ToString();
                    }
                }

                //通用批量编辑方法
                int i = 0;
                CADPipePointAndPline cadPipePointAndPline = new CADPipePointAndPline();
                // The counts from every per-entity update are summed into i, so the message
                // reports records changed, not entities visited.
                if (robBatchPoint.IsChecked.Value)
                {
                    foreach (EntPipePoint entPipePoint in entPipePoints)
                    {
                        i += cadPipePointAndPline.UpdatePointValue(entPipePoint, strColumnName, strValue);
                    }
                }
                else if (!rabUpdateSurf_H.IsChecked.Value)
                {
                    // Reached only when the point radio button is off and elevation mode is off,
                    // so road names and generic values go to the cached segments.
                    foreach (EntPipePline entPipePline in entPipePlines)
                    {
                        i += cadPipePointAndPline.UpdatePlineValue(entPipePline, strColumnName, strValue);
                    }
                }
                WPFApplication.ShowMessageBox("成功编辑：" + i + "条记录！");
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("批量编辑发生错误：" + E.Message);
            }
        }

        #region 通用
        /// <summary>
        /// Fills only the list that matches the point/segment radio button; the other list and its
        /// count box keep their earlier contents.
        /// </summary>
        private void btnSelectEntity_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADAppliction.SetCADFocus();

                if (this.robBatchPoint.IsChecked.Value)//编辑点
                {
                    CADPipePoint cadPipePoint = new CADPipePoint();
                    // The rabSelect_Point flag is handed to the CAD helper unchanged, and the
                    // result replaces the field, so earlier picks are dropped.
                    entPipePoints = cadPipePoint.GetPipePoints(rabSelect_Point.IsChecked.Value);
                    this.txtSelectPointNum.Text = entPipePoints.Count.ToString();
                }
                else
                {
                    CADPipePline cadPipePline = new CADPipePline();
                    entPipePlines = cadPipePline.GetPipePlines(rabSelect_Point.IsChecked.Value);
                    this.txtSelectPlineNum.Text = entPipePlines.Count.ToString();
                }
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("获取批量编辑对象发生错误：" + E.Message);
            }
        }

        /// <summary>
        /// Empties both caches at once, so a later batch edit touches nothing until a new selection
        /// is made.
        /// </summary>
        private void btnClearEntity_Click(object sender, RoutedEventArgs e)
        {
            entPipePoints.Clear();
            this.txtSelectPointNum.Text = "0";

            entPipePlines.Clear();
            txtSelectPlineNum.Text = "0";
        }

        #endregion

        #region 管点

        /// <summary>
        /// Builds each new point number by splicing the replacement text into the old number at a
        /// 1-based position, and skips numbers already in use.
        /// </summary>
        private void btnGetPointReplace_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strTextPosition = txtTextPosition.Text;
                if (string.IsNullOrEmpty(strTextPosition))
                {
                    WPFApplication.ShowMessageBox("替换前点号的起始位置未设置！");
                    return;
                }

                int intTextPosition = 0;
                // A value that does not parse leaves the position at 0; GetReplaceText treats 0
                // like 1, but the suffix starts one character earlier, so with length 1 the text
                // is prefixed to the whole old number.
                if (int.TryParse(strTextPosition, out intTextPosition))
                {

                }

                string strTextLength = txtTextLength.Text;
                if (string.IsNullOrEmpty(strTextLength))
                {
                    WPFApplication.ShowMessageBox("替换前点号的文本长度未设置！");
                    return;
                }

                int intTextLength = 0;
                if (int.TryParse(strTextLength, out intTextLength))
                {

                }

                string strTextString = txtTextString.Text;
                if (string.IsNullOrEmpty(strTextString))
                {
                    WPFApplication.ShowMessageBox("替换的文本内容未设置！");
                    return;
                }

                string strGroupNumPosition = txtGroupNumPosition.Text;
                // The group-number fields are required only while robNoGroupNum is unchecked.
                if ((robNoGroupNum.IsChecked.Value == false) && string.IsNullOrEmpty(strGroupNumPosition))
                {
                    WPFApplication.ShowMessageBox("组号的起始位置未设置！");
                    return;
                }

                int intGroupNumPosition = 0;
                if (int.TryParse(strGroupNumPosition, out intGroupNumPosition))
                {

                }

                string strGroupLength = txtGroupNumLength.Text;
                if ((robNoGroupNum.IsChecked.Value == false) && string.IsNullOrEmpty(strGroupLength))
                {
                    WPFApplication.ShowMessageBox("组号的文本长度未设置！");
                    return;
                }

                int intGroupLength = 0;
                if (int.TryParse(strGroupLength, out intGroupLength))
                {

                }

                int intChangeNum = 0;
                //获取前点号
                CADPipePoint cadPipePoint = new CADPipePoint();

                DaoPipePoint daoPipePoint = new DaoPipePoint();

                int intSameNumCount = 0;//相同管点流水号数量

                // Passing true asks CADPipePoint for the points the user picks now, not the
                // panel's stored entPipePoints selection. A new number that another point already
                // uses is not written and is counted in intSameNumCount.
                foreach (EntPipePoint entPipePoint in cadPipePoint.GetPipePoints(true))
                {
                    // A number too short for the position and length makes Substring throw; the
                    // outer catch then stops the loop, and any points already renumbered stay
                    // changed.
                    string strOldExpNum = entPipePoint.ExpNum;
                    string strNewExpNum = GetReplaceText(intTextPosition, intTextLength, strTextString, strOldExpNum);

                    // The new number is set on the entity before the duplicate check; a skipped
                    // point is simply not written.
                    entPipePoint.ExpNum = strNewExpNum;
                    // Asks the data layer whether the new number is already present, passing this
                    // point's Id along with it.
                    if (daoPipePoint.IsHasPoint(strNewExpNum, entPipePoint.Id))
                    {
                        intSameNumCount++;
                        continue;
                    }
                    // The checkbox value is passed through to the update, and the returned counts
                    // are summed for the message.
                    intChangeNum += new CADPipePointAndPline().UpdatePointExpNum(entPipePoint, chkTXUpdatePlinePoint.IsChecked.Value);
                }

                cadPipePoint.DeleteLineFromObjId();
                // The duplicate count is appended on a new line only when at least one point was
                // skipped.
                WPFApplication.ShowMessageBox("替换完成" + intChangeNum + "个点！" + ((intSameNumCount > 0) ? "\n管点流水号重复" + intSameNumCount + "个点" : ""));
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("批量替换点号发生错误：" + E.Message);
            }
        }
        #endregion

        #region 管段

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, so the guard keeps RemoveAt from receiving
        /// an invalid index.
        /// </summary>
        private void btnDelSelectDeep_Click(object sender, RoutedEventArgs e)
        {
            if (listDeeps.SelectedIndex >= 0)
            {
                listDeeps.Items.RemoveAt(listDeeps.SelectedIndex);
            }
        }

        /// <summary>
        /// Loads picked segments into listDeeps, oriented so that every segment starting where the
        /// first one starts keeps its direction, and the rest are shown reversed.
        /// </summary>
        private void btnGetPipePline_Ms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADAppliction.SetCADFocus();

                CADPipePline cadPipePline = new CADPipePline();
                // This local list hides the entPipePlines field, so the cached batch-edit
                // selection is left alone.
                List<EntPipePline> entPipePlines = cadPipePline.GetPipePlines_UpdateDeep();
                listDeeps.Items.Clear();

                foreach (var entPipePline in entPipePlines)
                {
                    // Begin coordinates are truncated to int before comparing; for example,
                    // (100.7, 200.2) and (100.3, 200.9) both become (100, 200) and count as the
                    // same start. A null BenX or BenY makes .Value throw, and the catch below
                    // reports it.
                    if ((int)entPipePline.BenX.Value == (int)entPipePlines[0].BenX.Value && (int)entPipePline.BenY.Value == (int)entPipePlines[0].BenY.Value)
                    {
                        entPipePline.IsAdjust = true;
                    }
                    else
                    {
                        entPipePline.IsAdjust = false;
                    }

                    // Reversing swaps both depths and both point numbers, so the "begin" fields of
                    // every listed segment now refer to the shared start.
                    if (entPipePline.IsAdjust == false)
                    {
                        double? dBenDeep = entPipePline.BenDepth;
                        entPipePline.BenDepth = entPipePline.EndDepth;
                        entPipePline.EndDepth = dBenDeep;

                        string strBenExpNum = entPipePline.BenExpNum;
                        entPipePline.BenExpNum = entPipePline.EndExpNum;
                        entPipePline.EndExpNum = strBenExpNum;
                    }

                    // The entity objects themselves go into listDeeps, and btnDeepUpdate_Click
                    // later reads their IsAdjust flags and swapped fields from there.
                    listDeeps.Items.Add(entPipePline);
                }
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("获取批量编辑对象发生错误：" + E.Message);
            }
        }

        /// <summary>
        /// Writes the typed begin and/or end depth into every listed segment, restores each one's
        /// stored orientation, saves it, and redraws it.
        /// </summary>
        private void btnDeepUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CADPipePline cadPipePline = new CADPipePline();

                DaoPipePline daoPipePline = new DaoPipePline();

                // Iterates listDeeps.Items directly; an empty list saves nothing but still shows
                // the success message.
                foreach (EntPipePline entPipePline in listDeeps.Items)
                {
                    double depth = 0;
                    // Text that does not parse leaves that depth unchanged rather than setting it
                    // to 0.
                    if (chkBenDeep.IsChecked.Value)
                    {
                        if (Double.TryParse(txtBenDeep.Text.Trim(), out depth))
                        {
                            entPipePline.BenDepth = depth;
                        }
                    }

                    if (chkEndDeep.IsChecked.Value)
                    {
                        if (Double.TryParse(txtEndDeep.Text.Trim(), out depth))
                        {
                            entPipePline.EndDepth = depth;
                        }
                    }

                    // The swap back must come after the depths are set: the typed values refer to
                    // the displayed orientation, and this restores the orientation the record is
                    // stored in.
                    if (entPipePline.IsAdjust == false)
                    {
                        double? dBenDeep = entPipePline.BenDepth;
                        entPipePline.BenDepth = entPipePline.EndDepth;
                        entPipePline.EndDepth = dBenDeep;

                        string strBenExpNum = entPipePline.BenExpNum;
                        entPipePline.BenExpNum = entPipePline.EndExpNum;
                        entPipePline.EndExpNum = strBenExpNum;
                    }

                    // Numbers and Id are passed explicitly alongside the entity, after the swap,
                    // so the record is found by its stored begin/end order.
                    bool isModify = daoPipePline.ModifyData(entPipePline, entPipePline.BenExpNum, entPipePline.EndExpNum, entPipePline.Id);

                    if (isModify)
                    {
                        // The old CAD object is removed before the updated one is drawn, so the
                        // segment does not appear twice; this happens only when the save
                        // succeeded.
                        cadPipePline.DeletePline(entPipePline.ObjectId);
                        cadPipePline.DrawPline(entPipePline);
                    }

                }

                // Clearing means a second click does nothing until segments are fetched again;
                // after an exception the list is kept, and segments already saved stay changed.
                listDeeps.Items.Clear();
                WPFApplication.ShowMessageBox("批量修改埋深成功！");
            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("批量修改埋深发生错误：" + E.Message);
            }
        }

        /// <summary>
        /// Reads the box's current state, so the text box follows it whenever this handler runs;
        /// `as` yields null if the sender is not a CheckBox.
        /// </summary>
        private void chkBenDeep_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.Value)
            {
                txtBenDeep.IsEnabled = true;
            }
            else
            {
                txtBenDeep.IsEnabled = false;
            }
        }

        private void chkEndDeep_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.Value)
            {
                txtEndDeep.IsEnabled = true;
            }
            else
            {
                txtEndDeep.IsEnabled = false;
            }
        }
        #endregion

        #region 通用字段

        /// <summary>
        /// The null check lets this run before gbCustom has been assigned, with no effect.
        /// </summary>
        private void rabCustomColumn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.gbCustom != null)
                {
                    this.gbCustom.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch { }
        }

        /// <summary>
        /// The empty catch hides any failure to collapse the group box.
        /// </summary>
        private void rabCustomColumn_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.gbCustom.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch { }
        }

        private void rabRoadName_Checked(object sender, RoutedEventArgs e)
        {
            this.gbRoadName.Visibility = System.Windows.Visibility.Visible;
        }

        private void rabRoadName_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.gbRoadName.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch { }
        }

        private void rabUpdateSurf_H_Checked(object sender, RoutedEventArgs e)
        {
            this.gbUpdateSurf_H.Visibility = System.Windows.Visibility.Visible;
        }

        private void rabUpdateSurf_H_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.gbUpdateSurf_H.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch { }
        }

        /// <summary>
        /// Builds a layer-key-to-color-index map from three text boxes and hands it to the CAD
        /// layer helper in one call.
        /// </summary>
        private void btnModifyPsLayerColor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Defaults used for any box whose trimmed text is not an integer; for example,
                // "abc" in txtYColor keeps 150.
                int redY = 150;
                int redW = 6;
                int redP = 16;

                int colorIndex = 0;
                if (int.TryParse(txtYColor.Text.Trim(), out colorIndex))
                {
                    redY = colorIndex;
                }

                if (int.TryParse(txtWColor.Text.Trim(), out colorIndex))
                {
                    redW = colorIndex;
                }

                if (int.TryParse(txtPColor.Text.Trim(), out colorIndex))
                {
                    redP = colorIndex;
                }

                Dictionary<string, int> dicColor = new Dictionary<string, int>();
                dicColor.Add("Y", redY);
                dicColor.Add("W", redW);
                dicColor.Add("P", redP);
                // "H" reuses the "P" value, so both layers always receive the same index.
                dicColor.Add("H", redP);

                CADPipeLayer cadLayer = new CADPipeLayer();

                cadLayer.ModifyPsLayerColor(dicColor);

            }
            catch (Exception E)
            {
                WPFApplication.ShowMessageBox("修改排水图层颜色发生错误：" + E.Message);
            }
        }
        #endregion

        #region 批量替换点号
        /// <summary>
        /// Keeps the characters before the 1-based position, inserts the new text, and drops
        /// intTextLength characters from there; for example, "D1234" with position 3, length 2,
        /// text "AB" gives "D1" + "AB" + "4" = "D1AB4".
        /// </summary>
        private static string GetReplaceText(int intTextPosition, int intTextLength, string strTextString, string strOldExpNum)
        {
            // Substring throws ArgumentOutOfRangeException when the position or position plus
            // length runs past the old number; callers must catch it.
            string strNewExpNum = (intTextPosition <= 1 ? "" : strOldExpNum.Substring(0, intTextPosition - 1))
                + strTextString + strOldExpNum.Substring(intTextPosition + intTextLength - 1);

            return strNewExpNum;
        }

        /// <summary>
        /// Live preview of the renumbering for the sample number; it uses the same checks as the
        /// batch button but returns silently instead of showing messages.
        /// </summary>
        private void txtReplaceBeforeText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strTextPosition = txtTextPosition.Text;
            // Any missing required field leaves the previous preview text in place.
            if (string.IsNullOrEmpty(strTextPosition))
            {
                return;
            }

            int intTextPosition = 0;
            if (int.TryParse(strTextPosition, out intTextPosition))
            {

            }

            string strTextLength = txtTextLength.Text;
            if (string.IsNullOrEmpty(strTextLength))
            {
                return;
            }

            int intTextLength = 0;
            if (int.TryParse(strTextLength, out intTextLength))
            {

            }

            string strTextString = txtTextString.Text;
            if (string.IsNullOrEmpty(strTextString))
            {
                return;
            }

            string strGroupNumPosition = txtGroupNumPosition.Text;
            if ((robNoGroupNum.IsChecked.Value == false) && string.IsNullOrEmpty(strGroupNumPosition))
            {
                return;
            }

            int intGroupNumPosition = 0;
            if (int.TryParse(strGroupNumPosition, out intGroupNumPosition))
            {

            }

            string strGroupLength = txtGroupNumLength.Text;
            if ((robNoGroupNum.IsChecked.Value == false) && string.IsNullOrEmpty(strGroupLength))
            {
                return;
            }

            int intGroupLength = 0;
            if (int.TryParse(strGroupLength, out intGroupLength))
            {

            }

            // The sample number is user text and may be shorter than the position and length, so
            // Substring can throw here.
            try
            {
                this.txtReplaceAfterText.Text = GetReplaceText(intTextPosition, intTextLength, strTextString
                    , this.txtReplaceBeforeText.Text);
            }
            catch (Exception)
            {
                // An out-of-range splice blanks the preview instead of showing a stale result.
                this.txtReplaceAfterText.Text = string.Empty;
            }
        }
        #endregion
    }
}
