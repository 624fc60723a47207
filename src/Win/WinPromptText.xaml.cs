/*
 * A WPF dialog that gets one number, either picked from the active AutoCAD drawing or typed in,
 * and exposes it through TextValue. The pick button hides the dialog, lets the user select
 * single-line text or block references, reads a value from them, fills the text box and reopens
 * the dialog modally. OK parses the text box into TextValue and closes.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TortaFen.Win
{
    /// <summary>
    /// 识别Text值(通过图上拾取识别/手动输入)
    /// </summary>
    public partial class WinPromptText : Window
    {
        /// <summary>
        /// 最后得到的Text值
        /// </summary>
        public double TextValue { get; set; }

        public WinPromptText()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 通过图上已知的值读取
        /// 注：值存储在TEXT中或是井块中(按块的Position Z拾取出来)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMapGetValue_Click(object sender, RoutedEventArgs e)
        {
            // The drawing cannot take selection input while the dialog covers it, so the window is
            // hidden here and shown again at the end of this method.
            this.Hide(); // 隐藏WPF窗体
            CADAppliction.SetCADFocus();

            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            using (DocumentLock dockLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument()) //文档锁定
            {
                //选取集过滤器
                TypedValue[] filList = new [] {
                    new TypedValue((int)DxfCode.Start, "Text,Insert"),
                };

                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionResult selRes = ed.GetSelection(filter);
                if (selRes.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        var ids = selRes.Value.GetObjectIds();
                        // Each selected entity overwrites TextValue, so the last one processed
                        // decides. Text that does not parse leaves the earlier value: picking
                        // "12.5" and then "abc" gives 12.5.
                        foreach (ObjectId id in ids)
                        {
                            var entity = trans.GetObject(id, OpenMode.ForRead) as Entity;
                            if (entity is DBText)
                            {
                                DBText dbText = entity as DBText;
                                double dVal = 0;
                                if (double.TryParse(dbText.TextString, out dVal))
                                {
                                    TextValue = dVal;
                                }
                            }
                            else if (entity is BlockReference)
                            {
                                BlockReference brRef = entity as BlockReference;
                                // A block reference contributes the Z elevation of its insertion
                                // point.
                                TextValue = brRef.Position.Z;
                            }
                            else
                            {
                                TextValue = 0;
                            }
                        }
                    }
                }
            }

            // A cancelled selection leaves TextValue unchanged, so this check sees its earlier
            // value.
            if (TextValue == 0)
            {
                WPF.WPFApplication.ShowMessageBox("指定的高程值不能为零！");
            }
            else
            {
                // The value is shown with three decimals, so 12.5 becomes "12.500".
                txtValue.Text = TextValue.ToString("0.000");
            }
            this.ShowDialog(); //重新打开WPF窗体
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Double dVal = 0;
            // If the typed text does not parse, TextValue keeps the picked or earlier value when
            // the dialog closes.
            if (double.TryParse(txtValue.Text.Trim(), out dVal))
            {
                TextValue = dVal;
            }
            this.Close();
        }
    }
}
