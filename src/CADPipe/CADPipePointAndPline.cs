/*
 * Keeps drawn pipe points (block references) and pipe segments (lines) in step with the records
 * kept by the DAO classes. Each update method first writes a field through DaoPipePoint or
 * DaoPipePline, then replaces the drawn entity with a newly drawn one, using CADPipePoint and
 * CADPipePline to read entity data and to draw. The int that is returned is the sum of the counts
 * the DAO calls report. UpdatePipeState and GetPointsAndPlines work on a selection made inside a
 * document lock and a transaction, while the single-item methods leave the entity work to the
 * helper classes. Drawing parameters for every redraw come from CADAppliction.Param.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CADApp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;

namespace TortaFen.CADPipe
{
    /// <summary>
    /// 包含管点和管线
    /// </summary>
    public class CADPipePointAndPline
    {
        /// <summary>
        /// 根据cad图形修改管点和管段的状态
        /// </summary>
        public int UpdatePipeState(string strState)
        {
            // The parameters are read once here and passed to every redraw in the loop below.
            CADParameter CADParam = CADAppliction.Param;
            int iNum = 0;

            CADAppliction.EscSelectObject();

            CADAppliction.SetCADFocus();

            Database acCurDb = HostApplicationServices.WorkingDatabase;
            Editor ed = CADApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The document stays locked for the whole prompt, update and erase sequence, because
            // entities are opened for write and erased inside it.
            using (CADApp.DocumentLock lock_dwg = CADApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Only block references (INSERT) and lines pass this filter; if the user cancels
                // or selects nothing, the status is not OK and 0 is returned without any record or
                // entity being changed.
                TypedValue[] filterList = new TypedValue[1] 
                { new TypedValue((int)DxfCode.Start, "Insert,Line") };

                SelectionFilter sf = new SelectionFilter(filterList);
                PromptSelectionResult psr = ed.GetSelection(sf);

                // 如果提示状态好，继续执行
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // 遍历选择集内部对象子对象
                        CADPipePoint CADPipePoints = new CADPipePoint();
                        CADPipePline CADPipePlines = new CADPipePline();
                        DaoFactory.DaoPipe.DaoPipePoint DaoPipePoints = new DaoFactory.DaoPipe.DaoPipePoint();
                        DaoFactory.DaoPipe.DaoPipePline DaoPipePlines = new DaoFactory.DaoPipe.DaoPipePline();
                        // Each selected entity is handled on its own and adds whatever count its
                        // DAO call reports, so two selected points each matched by one record give
                        // a result of 2.
                        foreach (ObjectId acObjId in psr.Value.GetObjectIds())
                        {
                            Entity acEnt = acTrans.GetObject(acObjId, OpenMode.ForWrite) as Entity;
                            // Entities without an extension dictionary are skipped silently, so
                            // inserts or lines that carry no pipe data are neither counted nor
                            // redrawn.
                            if (acEnt.ExtensionDictionary != ObjectId.Null)
                            {
                                if (acEnt is BlockReference)
                                {
                                    BlockReference acbr = acTrans.GetObject(acObjId, OpenMode.ForWrite) as BlockReference;

                                    // The entity data, including the ExpNum and Id used as the
                                    // record key, is read from the block before the block is
                                    // erased.
                                    Com.Entity.Pipe.EntPipePoint entPoint = CADPipePoints.GetPipePointEntity(acbr);
                                    iNum = iNum + (DaoPipePoints.ModifyPipePointValue("管点状态", strState, entPoint.ExpNum, entPoint.Id));
                                    // The point is redrawn with the new state before the old block
                                    // is erased, so each updated point ends up as a single new
                                    // entity drawn from the entity data read above with its new state.
                                    entPoint.State = strState;
                                    CADPipePoints.DrawPoint(entPoint, CADParam);

                                    acbr.Erase();
                                }
                                else if (acEnt is Line)
                                {
                                    Line line = acTrans.GetObject(acObjId, OpenMode.ForRead) as Line;

                                    Com.Entity.Pipe.EntPipePline entPline = CADPipePlines.GetPipePlineEntity(line);

                                    // A segment record is keyed by its start point number, its end
                                    // point number and its Id, all read from the line just above.
                                    iNum = iNum + (DaoPipePlines.ModifyPipePlineValue("管线状态", strState, entPline.BenExpNum, entPline.EndExpNum, entPline.Id));
                                    entPline.State = strState;
                                    // As with points, the new line is drawn before the old one is
                                    // erased.
                                    CADPipePlines.DrawPline(entPline, CADParam);
                                    line.Erase();
                                }
                            }
                        }
                        // The erasures made in this transaction are kept only if Commit is
                        // reached; an exception inside the loop leaves them undone.
                        acTrans.Commit();
                    }
                }
            }

            // The total of record counts from every processed point and segment, or 0 when the
            // selection was not OK.
            return iNum;
        }

        /// <summary>
        /// 批量编辑：修改管点的一个字段（字段标签或字段名），按数据文件中的新数据重画该管点（point.ObjectId随之更新），返回修改的条数
        /// </summary>
        public int UpdatePointValue(Com.Entity.Pipe.EntPipePoint point, string strField, object value)
        {
            DaoFactory.DaoPipe.DaoPipePoint DaoPipePoints = new DaoFactory.DaoPipe.DaoPipePoint();
            // The record is found by point number plus Id; when the DAO reports no change, the
            // drawing is left untouched and 0 is returned.
            int iNum = DaoPipePoints.ModifyPipePointValue(strField, value, point.ExpNum, point.Id);
            if (iNum > 0)
            {
                CADPipePoint CADPipePoints = new CADPipePoint();
                CADPipePoints.DeletePoint(point.ObjectId);
                // The redraw uses the record re-read from the data file rather than the passed-in
                // point, so the drawing shows the stored value; the new entity's id goes back into
                // point.ObjectId so later calls target the current entity.
                point.ObjectId = CADPipePoints.DrawPoint(DaoPipePoints.GetData(point.ExpNum).Find(b => b.Id == point.Id), CADAppliction.Param);
            }
            return iNum;
        }

        /// <summary>
        /// 批量编辑：修改管段的一个字段（字段标签或字段名），按数据文件中的新数据重画该管段（pline.ObjectId随之更新），返回修改的条数
        /// </summary>
        public int UpdatePlineValue(Com.Entity.Pipe.EntPipePline pline, string strField, object value)
        {
            DaoFactory.DaoPipe.DaoPipePline DaoPipePlines = new DaoFactory.DaoPipe.DaoPipePline();
            // Segments are keyed by both end point numbers plus Id, the same key UpdatePipeState
            // uses.
            int iNum = DaoPipePlines.ModifyPipePlineValue(strField, value, pline.BenExpNum, pline.EndExpNum, pline.Id);
            if (iNum > 0)
            {
                CADPipePline CADPipePlines = new CADPipePline();
                CADPipePlines.DeletePline(pline.ObjectId);
                // The fresh record is taken from the segments returned for the start point number
                // and narrowed by Id, and the id of the new drawing is stored back in
                // pline.ObjectId.
                pline.ObjectId = CADPipePlines.DrawPline(DaoPipePlines.GetPipePlineDataFromExpNum(pline.BenExpNum).Find(b => b.Id == pline.Id), CADAppliction.Param);
            }
            return iNum;
        }

        /// <summary>
        /// 批量替换点号：把管点（按Id）的点号改为point.ExpNum，并重画该管点；isUpdatePline为true时其管段随之改点号并重画，返回修改的条数
        /// </summary>
        public int UpdatePointExpNum(Com.Entity.Pipe.EntPipePoint point, bool isUpdatePline = false)
        {
            // Only the Id identifies the record here; point.ExpNum already holds the new number
            // that gets written.
            int iNum = new DaoFactory.DaoPipe.DaoPipePoint().ModifyExpNum(point.ExpNum, point.Id);
            if (iNum > 0)
            {
                CADPipePoint CADPipePoints = new CADPipePoint();
                if (isUpdatePline)
                {
                    // Attached segments are removed while point.ObjectId still refers to the old
                    // block, before that block itself is deleted.
                    CADPipePoints.DeletePipeLine(point.ObjectId, point.ExpNum, false);
                }
                CADPipePoints.DeletePoint(point.ObjectId);
                // The point is redrawn from the passed-in object, which already carries the new
                // number, rather than from re-read data.
                CADPipePoints.DrawPoint(point, CADAppliction.Param);
                if (isUpdatePline)
                {
                    // Segments are redrawn last, once the point with its new number is on the
                    // drawing, and are looked up by that new number.
                    CADPipePoints.DrawUpdatePipeLine(point.ExpNum, CADAppliction.Param);
                }
            }
            return iNum;
        }

        /// <summary>
        ///  根据图形获取所有的管点和管段数据
        /// </summary>
        public void GetPointsAndPlines(System.Collections.Generic.List<Com.Entity.Pipe.EntPipePoint> points, System.Collections.Generic.List<Com.Entity.Pipe.EntPipePline> plines, bool isGetSelection = true)
        {
            // Results are appended to the caller's lists, which are not cleared first; nothing is
            // written to the drawing, so the transaction only serves reading.
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            Editor ed = CADApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (CADApp.DocumentLock lock_dwg = CADApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {

                    // The filter keeps block references on layers whose names contain P, or lines
                    // on layers whose names contain L; an insert on layer PIPE_P passes, but a
                    // line on that same layer does not, because the name has no L.
                    TypedValue[] filterList = new TypedValue[]{
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Start, "Insert"),
                        new TypedValue((int)DxfCode.LayerName, "*P*"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Start, "Line"),
                        new TypedValue((int)DxfCode.LayerName, "*L*"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "or>")
                    
                    };

                    SelectionFilter sf = new SelectionFilter(filterList);
 
                    PromptSelectionResult psr = null;

                    // When isGetSelection is true the user picks the objects; otherwise every
                    // matching entity in the drawing is taken without a prompt.
                    if(isGetSelection)
                    {
                        CADAppliction.SetCADFocus();
                        psr = ed.GetSelection(sf);
                    }
                    else
                    {
                        psr = ed.SelectAll(sf);
                    }
                    
                    
                    // 如果提示状态好，继续执行
                    if (psr.Status == PromptStatus.OK)
                    {
                         // 遍历选择集内部对象子对象
                        CADPipePoint CADPipePoints = new CADPipePoint();
                        CADPipePline CADPipePlines = new CADPipePline();

                        // This loop is reached only with an OK status, so a cancelled or empty
                        // selection leaves both lists unchanged.
                        foreach (ObjectId acObjId in psr.Value.GetObjectIds())
                        {
                            Entity acEnt = trans.GetObject(acObjId, OpenMode.ForRead) as Entity;
                            if (acEnt != null)
                            {
                                if (acEnt.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }

                                if (acEnt is BlockReference)
                                {
                                    BlockReference acbr = acEnt as BlockReference;
                                    // Any exception while reading a block's data is swallowed, and
                                    // that block is simply left out of the points list.
                                    try
                                    {
                                        // Blocks on layer BD are left out in any letter case: bd
                                        // becomes BD and is skipped, while BD1 is kept.
                                        if (!acbr.Layer.ToUpper().Equals("BD"))
                                        {
                                            points.Add(CADPipePoints.GetPipePointEntity(acbr, trans));
                                        }
                                    }
                                    catch
                                    {
                                    }

                                }
                                else if (acEnt is Line)
                                {
                                    Line line = acEnt as Line;
                                    // As with blocks, a line whose data cannot be read is skipped
                                    // without an error reaching the caller.
                                    try
                                    {
                                        plines.Add(CADPipePlines.GetPipePlineEntity(line, trans));
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                    }

                    trans.Commit();

                }
            }
        }
    }
}
