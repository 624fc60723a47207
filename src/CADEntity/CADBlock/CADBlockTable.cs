/*
 * Exports block definitions of the working drawing to separate DWG files, and writes a
 * comma-separated list of selected block references with their layer, attribute text and
 * coordinates. ExprotAllBlock works inside one transaction. For each block definition other than
 * the model and paper space records, it inserts a temporary reference into model space and
 * explodes it. It then saves the pieces with Wblock and erases everything it added.
 * GetBlockTextAndPoint prompts for a selection filtered to block references and hands the
 * collected lines to FileClass.WriteFile. Both methods lock the active document before touching
 * the database.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using TortaFen.CADEntity;
using Com.Function;
using WPF;
using Database = Autodesk.AutoCAD.DatabaseServices.Database;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace TortaFen.CADEntity.CADBlock
{
    public class CADBlockTable
    {

        /// <summary>
        /// 导出所有图块
        /// </summary>
        public static void ExprotAllBlock()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock mydoclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    string path = WPFApplication.GetFolderPath();
                    // A null or empty folder from the dialog falls back to the root of drive D.
                    // Otherwise a separator is appended so that the file name can be added
                    // directly.
                    if (string.IsNullOrEmpty(path))
                    {
                        path = "D:\\";
                    }
                    else
                    {
                        path += "\\";
                    }
                    BlockTable openBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable; //打开图块记录表
                    BlockTableRecord openBlockTableRecode = trans.GetObject(openBlockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;//打开模型空间
                    // Every record in the block table is visited, including anonymous and layout
                    // blocks; the two checks below filter out the layout ones.
                    foreach (ObjectId blockId in openBlockTable)
                    {
                        try
                        {
                            // The active model and paper space records are skipped by id. The name
                            // test below also skips the other layout records, whose names contain
                            // "Paper_Space" followed by a number.
                            if (blockId != openBlockTable[BlockTableRecord.ModelSpace] && blockId != openBlockTable[BlockTableRecord.PaperSpace])
                            {
                                // The reference is placed at the origin with no scale or rotation,
                                // so the exploded entities keep the block definition's own
                                // coordinates.
                                BlockReference block = new BlockReference(new Point3d(0, 0, 0), blockId);
                                if (!block.Name.Contains("Paper_Space"))
                                {
                                    // The reference is appended to model space and the transaction
                                    // so that it is database-resident and can be erased at the end
                                    // of the loop.
                                    ObjectId idInBtr = openBlockTableRecode.AppendEntity(block);
                                    trans.AddNewlyCreatedDBObject(block, true);

                                    DBObjectCollection objs = new DBObjectCollection();

                                    // Explode returns new entities that belong to no database yet.
                                    // Each one is appended to model space so that Wblock, which
                                    // takes object ids, can copy it.
                                    block.Explode(objs);
                                    ObjectIdCollection ObjectIdColl = new ObjectIdCollection();
                                    foreach (DBObject obj in objs)
                                    {
                                        Entity ent = obj as Entity;
                                        ObjectIdColl.Add(openBlockTableRecode.AppendEntity(ent));
                                        trans.AddNewlyCreatedDBObject(ent, true);
                                    }
                                    // Wblock copies only the exploded entities, with the UCS
                                    // origin as the base point, into a database that is disposed
                                    // once it is saved.
                                    using (Database destdb = db.Wblock(ObjectIdColl, db.Ucsorg))
                                    {
                                        // The block name becomes the file name, with characters
                                        // that a file name cannot hold (the "*" of anonymous
                                        // blocks) replaced by "_". Files are saved in the AutoCAD
                                        // 2004 format.
                                        destdb.SaveAs(path + string.Join("_", block.Name.Split(System.IO.Path.GetInvalidFileNameChars())) + ".dwg", DwgVersion.AC1800);
                                    }

                                    // The exploded copies and the temporary reference are erased
                                    // once the file is written, so committing leaves model space
                                    // with none of the entities added for the export.
                                    foreach (ObjectId entId in ObjectIdColl)
                                    {
                                        Entity delEnt = trans.GetObject(entId, OpenMode.ForWrite) as Entity;
                                        delEnt.Erase();
                                    }
                                    block.Erase();
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // A failed block ends the export: the transaction is not committed,
                            // so its temporary entities are rolled back, and the command reports
                            // the error.
                            throw;
                        }

                    }
                    // Commit runs only after every block has been exported, and the temporary
                    // objects are committed in their erased state.
                    trans.Commit();
                }
            }

        }
        /// <summary>
        /// 获取块参照对应文本和坐标
        /// </summary>
        public static void GetBlockTextAndPoint()
        {
            using (DocumentLock mydoclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = HostApplicationServices.WorkingDatabase;

                // Filtering on the DXF start code INSERT limits the selection to block references.
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                PromptSelectionResult res = ed.GetSelection(filter);
                if (res.Status != PromptStatus.OK || res.Value.Count == 0) return;//点击空白处退出
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    List<string> str = new List<string>();
                    // The first line is the header row, and each selected reference adds one
                    // comma-separated row after it.
                    str.Add("图块名称,图层名称,属性文本,图块X坐标,图块Y坐标,图块Z高程,属性X坐标,属性Y坐标");
                    foreach (ObjectId id in res.Value.GetObjectIds())
                    {
                        BlockReference blockstr = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                        Point3d pt = blockstr.Position;
                        // When a reference has no attributes, this fresh object supplies the row's
                        // text and attribute position. When it has several, the loop below keeps
                        // only the last one.
                        AttributeReference attText = new AttributeReference();
                        //获取块参照
                        AttributeCollection attributes = blockstr.AttributeCollection;
                        //获取块参照中的属性
                        foreach (ObjectId blockattributeid in attributes)
                        {
                            attText = (AttributeReference)tr.GetObject(blockattributeid, OpenMode.ForRead);//记录属性

                        }
                        // Coordinates are written with three decimals and a point whatever the
                        // regional settings, e.g. 12.3456 gives "12.346". Only attribute X and Y
                        // are written, not Z.
                        str.Add(blockstr.Name + "," + blockstr.Layer + "," + attText.TextString + "," + pt.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + pt.Y.ToString("0.000", CultureInfo.InvariantCulture) + ","+ pt.Z.ToString("0.000", CultureInfo.InvariantCulture) + "," + attText.Position.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + attText.Position.Y.ToString("0.000", CultureInfo.InvariantCulture));
                    }
                    // The whole list, header first, is passed to FileClass.WriteFile in one call.
                    // The commit only ends a transaction in which everything was opened for read.
                    FileClass.WriteFile(str);
                    tr.Commit();
                }
            }
        }
    }

}
