/*
 * Provides the interactive AutoCAD commands behind the pipe-editing palettes: showing the system
 * menu and the property palette, picking a point block to fill panel fields, forwarding point add,
 * edit, delete and locate requests, and following the user's selection. The palette, the panel
 * controls and the selected object ids live in static members of CADAppliction, so these commands
 * read and write that shared state rather than fields of their own. TSQ hooks the active
 * document's ImpliedSelectionChanged event and TSG unhooks it. While the event is hooked, each
 * selection change runs doc_ImpliedSelectionChanged, which sorts the selected entities into a
 * point block and lines and loads the matching panel. Command errors go to message boxes; errors
 * in the event handler are written to the command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace TortaFen.CADCmd
{
    public class CADCommand : CADCmdBase
    {
        public static int PaneCollectionIndex = 19;

        /// <summary>
        /// 系统菜单面板（SSM命令首次创建）
        /// </summary>
        private static PaletteSet paletteSetSystemMenu;

        /// <summary>
        /// 显示系统菜单
        /// </summary>
        [CommandMethod("SSM")]
        public void showPalette()
        {
            try
            {
                // The menu palette is created once and kept, so repeated commands show the same
                // palette rather than adding another.
                PaletteSet ps = paletteSetSystemMenu;
                if (ps == null)
                {
                    // Built on the first SSM only; keeping it in a static field lets it outlive
                    // this command object.
                    ps = paletteSetSystemMenu = new PaletteSet("wellevik●管线数据处理软件");
                    ps.Size = new System.Drawing.Size(250, 1000);
                    ps.AddVisual("软件菜单", new UcSystemMenu());
                }
                ps.Visible = true;
                // Size, dock side and focus are reapplied on every run, not only at creation, so a
                // resized or undocked menu returns to a 250 by 1000 panel docked on the left.
                ps.Size = new System.Drawing.Size(250, 1000);
                ps.Dock = DockSides.Left;
                ps.KeepFocus = true;
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("加载显示系统菜单发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 显示编辑管线属性面板
        /// </summary>
        [CommandMethod("TPE")]
        [CommandMethod("ShowPipeEditPanel")]
        public void CmdShowPipeEditPanel()
        {
            try
            {
                // Same create-once pattern as SSM, but the palette is stored on CADAppliction and
                // hosts the shared ucPipeInfo tab control, so other code reaches the same
                // instance.
                if (CADAppliction.PaletteSetPipeInfo == null)
                {
                    CADAppliction.PaletteSetPipeInfo = new PaletteSet("wellevik●管线数据编辑");
                    CADAppliction.PaletteSetPipeInfo.AddVisual("属性工具面板", CADAppliction.ucPipeInfo.ucPanelTabControl);
                }
                CADAppliction.PaletteSetPipeInfo.Visible = true;
                CADAppliction.PaletteSetPipeInfo.Size = new System.Drawing.Size(250, 1000);
                // Docked on the right, opposite the system menu, with the same 250 by 1000 size
                // reapplied on every call.
                CADAppliction.PaletteSetPipeInfo.Dock = DockSides.Right;
                CADAppliction.PaletteSetPipeInfo.KeepFocus = true;
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("加载显示属性工具面板发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 面板获取管点号
        /// </summary>
        [CommandMethod("TGD")]
        [CommandMethod("PaletteGetExpNum")]
        public void CmdPaletteGetExpNum()
        {
            try
            {
                CADPipe.CADPipePoint cadPipePoint = new CADPipe.CADPipePoint();
                // GetPointBlock(false) prompts for a point block; a null result leaves the point
                // panel unchanged.
                Com.Entity.Pipe.EntPipePoint entPipePoint = cadPipePoint.GetPointBlock(false);
                if (entPipePoint != null)
                {
                    CADAppliction.ucPipeInfo.ucPointProperty.EntityToContrl(entPipePoint, true, false);
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("获取管线点号信息发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 面板获取管线属性
        /// </summary>
        [CommandMethod("TGX")]
        [CommandMethod("PaletteGetPipePline")]
        public void CmdPaletteGetPipePline()
        {
            try
            {
                CADPipe.CADPipePline cadPipePline = new CADPipe.CADPipePline();
                // A null line result likewise leaves the line panel untouched.
                Com.Entity.Pipe.EntPipePline entPipePline = cadPipePline.GetPlineLine();
                if (entPipePline != null)
                {
                    CADAppliction.ucPipeInfo.ucPlineProperty.EntityToContrl(entPipePline, false);
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("获取管线点号信息发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 起点按钮--获取起点点号--并自动显示对应坐标高程
        /// </summary>
        [CommandMethod("TQD")]
        [CommandMethod("GetBenExpNum")]
        public void CmdGetBenExpNum()
        {
            try
            {
                CADAppliction cadApp = new CADAppliction();
                // Called before the pick prompt, because the palettes are shown with KeepFocus set
                // to true.
                cadApp.SetPaletteKeepFocus_False();
                CADPipe.CADPipePoint cadPipePoint = new CADPipe.CADPipePoint();
                Com.Entity.Pipe.EntPipePoint entPipePoint = cadPipePoint.GetPointBlock(false);
                if (entPipePoint != null)
                {
                    // Fills the start-point fields of the line panel. X and Y cross over: the
                    // point's Y goes into the X box and its X into the Y box, with Z as elevation.
                    // Each value is formatted to three decimals, so 12.3456 shows as 12.346.
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtBenExpNum.Text = entPipePoint.ExpNum;
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtBenX.Text = ((double)entPipePoint.Y).ToString("0.000");
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtBenY.Text = ((double)entPipePoint.X).ToString("0.000");
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtBenH.Text = ((double)entPipePoint.Z).ToString("0.000");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("获取管线点号发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 终点按钮--获取终点点号--并自动显示对应坐标高程
        /// </summary>
        [CommandMethod("TZD")]
        [CommandMethod("GetEndExpNum")]
        public void CmdGetEndExpNum()
        {
            try
            {
                CADAppliction cadApp = new CADAppliction();
                cadApp.SetPaletteKeepFocus_False();
                CADPipe.CADPipePoint cadPipePoint = new CADPipe.CADPipePoint();
                Com.Entity.Pipe.EntPipePoint entPipePoint = cadPipePoint.GetPointBlock(false);
                if (entPipePoint != null)
                {
                    // Mirrors TQD but writes the end-point fields, with the same X and Y crossover
                    // and three-decimal formatting.
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtEndExpNum.Text = entPipePoint.ExpNum;
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtEndX.Text = ((double)entPipePoint.Y).ToString("0.000");
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtEndY.Text = ((double)entPipePoint.X).ToString("0.000");
                    CADAppliction.ucPipeInfo.ucPlineProperty.txtEndH.Text = ((double)entPipePoint.Z).ToString("0.000");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("获取连接点号发生错误：\n" + ex.Message);
            }
        }

        /// <summary>
        /// 管线点--添加管点
        /// </summary>
        [CommandMethod("TDA")]
        [CommandMethod("PalettePointAdd")]
        public void CmdPalettePointAdd()
        {
            try
            {
                // The four point commands (TDA, TDE, TDS, TDW) only forward to methods on the
                // shared point panel; these wrappers add nothing but the error box.
                CADAppliction.ucPipeInfo.ucPointProperty.PipePointAdd();
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线点添加时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 管线点--编辑管点
        /// </summary>
        [CommandMethod("TDE")]
        [CommandMethod("PalettePointEdit")]
        public void CmdPalettePointEdit()
        {
            try
            {
                CADAppliction.ucPipeInfo.ucPointProperty.PipePointEdit();
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线点编辑时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 管线点--删除管点
        /// </summary>
        [CommandMethod("TDS")]
        [CommandMethod("PalettePointDelete")]
        public void CmdPalettePointDelete()
        {
            try
            {
                CADAppliction.ucPipeInfo.ucPointProperty.PipePointDelete();
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线点删除发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 管线点--定位管点
        /// </summary>
        [CommandMethod("TDW")]
        [CommandMethod("PalettePointMap")]
        public void CmdPalettePointMap()
        {
            try
            {
                CADAppliction.ucPipeInfo.ucPointProperty.PipePointMap();
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("管线点定位时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 管线对象--选择后打开编辑工具面板
        /// </summary>
        [CommandMethod("TSQ")]
        [CommandMethod("SelectObjcet_Open")]
        public void CmdSelectObjcet_Open()
        {
            CADAppliction.SetCADFocus();
            // Only the document active at this moment is hooked; other open drawings do not
            // trigger the handler.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // An earlier subscription is removed first, so running TSQ again keeps a single handler
            // and one TSG detaches it.
            doc.ImpliedSelectionChanged -= new EventHandler(doc_ImpliedSelectionChanged);
            doc.ImpliedSelectionChanged += new EventHandler(doc_ImpliedSelectionChanged);
        }

        /// <summary>
        /// 管线对象--选择后关闭编辑工具面板
        /// </summary>
        [CommandMethod("TSG")]
        [CommandMethod("SelectObjcet_CLose")]
        public void CmdSelectObject_CLose()
        {
            CADAppliction.SetCADFocus();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Removal works even though a new delegate is built here, because delegates for the
            // same static method compare equal; removing a handler that was never added has no
            // effect.
            doc.ImpliedSelectionChanged -= new EventHandler(doc_ImpliedSelectionChanged);
        }

        /// <summary>
        /// Reads the current pick-first selection and loads the point panel, the line panel, or
        /// both. The choice depends on the kind and layer of the selected entities.
        /// </summary>
        private static void doc_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // The transaction runs on the working database, while prompts and messages use the
            // active document's editor.
            Database database = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                // Any status other than OK ends the handler without touching the panels or the
                // stored ids.
                PromptSelectionResult selResult = ed.SelectImplied();
                if (selResult.Status == PromptStatus.OK)
                {
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        ObjectId[] objId = selResult.Value.GetObjectIds();
                        Entity entity = null;
                        BlockReference blockRef = null;
                        List<Line> lineEntitys = new List<Line>();
                        bool isPline = false;
                        bool isPoint = false;
                        foreach (ObjectId item in objId)
                        {
                            entity = transaction.GetObject(item, OpenMode.ForRead) as Entity;
                            if (entity != null)
                            {
                                // Entities without an extension dictionary are skipped, so only
                                // objects that carry attached data can fill the panels.
                                if (entity.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }
                                if (entity is BlockReference)
                                {
                                    // A block reference counts as a pipe point when its
                                    // upper-cased layer name contains P; a layer named ws_p
                                    // qualifies as WS_P. If several blocks qualify, the last one
                                    // in selection order is kept in blockRef.
                                    if (entity.Layer.ToUpper().Contains("P") || entity.Layer.ToUpper().Contains("PDA"))
                                    {
                                        isPoint = true;
                                        blockRef = (BlockReference)entity;
                                    }
                                }
                                else if (entity is Line)
                                {
                                    // A line counts as a pipe segment when its upper-cased layer
                                    // contains L or PDA, so a line on a PDA_1 layer qualifies
                                    // without any L. Every qualifying line is collected, not just
                                    // one.
                                    if (entity.Layer.ToUpper().Contains("L") || entity.Layer.ToUpper().Contains("PDA"))
                                    {
                                        isPline = true;
                                        lineEntitys.Add((Line)entity);
                                    }
                                }
                            }
                        }
                        // A mixed selection loads both panels, point first, and each has its own
                        // try, so a failure in one still lets the other run.
                        if (isPoint)
                        {
                            try
                            {
                                Com.Entity.Pipe.EntPipePoint entPoint = new CADPipe.CADPipePoint().GetPipePointEntity(blockRef, false);
                                // When robCADCoor is checked, the stored coordinates are replaced
                                // by the block's insertion point, rounded to three places, with X
                                // and Y crossed as in TQD. A position of (500.12345, 300.5, 10)
                                // gives X 300.5, Y 500.123 and Z 10.
                                if (CADAppliction.ucPipeInfo.ucPointProperty.robCADCoor.IsChecked == true)
                                {
                                    entPoint.X = Math.Round(blockRef.Position.Y, 3);
                                    entPoint.Y = Math.Round(blockRef.Position.X, 3);
                                    entPoint.Z = Math.Round(blockRef.Position.Z, 3);
                                }
                                CADAppliction.ucPipeInfo.ucPointProperty.EntityToContrl(entPoint, true, false);
                                // The block's id is kept in shared state on CADAppliction,
                                // alongside the panel contents.
                                CADAppliction.PointObjectId = blockRef.ObjectId;
                                CADAppliction.ucPipeInfo.LoadPointPanel();
                            }
                            catch (System.Exception ex)
                            {
                                ed.WriteMessage("获取管点属性错误：" + ex.Message);
                            }
                        }
                        if (isPline)
                        {
                            try
                            {
                                // Properties come from the first qualifying line only. The ids of
                                // all collected lines replace any earlier list in PlineObjectIds,
                                // and the first id is also stored as PlineObjectId.
                                Com.Entity.Pipe.EntPipePline entPipe = new CADPipe.CADPipePline().GetPipePlineEntity(lineEntitys[0]);
                                CADAppliction.ucPipeInfo.ucPlineProperty.EntityToContrl(entPipe, false);
                                CADAppliction.PlineObjectIds.Clear();
                                foreach (Line lineEntity in lineEntitys)
                                {
                                    CADAppliction.PlineObjectIds.Add(lineEntity.ObjectId);
                                }
                                CADAppliction.PlineObjectId = lineEntitys[0].ObjectId;
                                CADAppliction.ucPipeInfo.LoadPlinePanel();
                            }
                            catch (System.Exception ex)
                            {
                                ed.WriteMessage("获取管线属性错误：" + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are caught at this level; they come from the
                // selection and transaction steps. The two panel-loading blocks catch their own
                // errors above.
                ed.WriteMessage(ex.Message);
            }
        }

        public void CmdOpenMinWindwos()
        {
        }
    }
}
