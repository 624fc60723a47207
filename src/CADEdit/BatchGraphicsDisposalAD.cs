/*
 * Batch-processes drawing files and labels pipe lines in the active drawing. An instance holds a
 * file list, an output folder and a target format version. The layer-filter and merge routines
 * read each listed file into a side database, copy the wanted model-space entities out with
 * Wblock, and save the copy under the same file name in the output folder. The renaming routine
 * opens each file as a document and saves it under a sheet name computed from its view. The static
 * labelling routines each lock the active document, take a filtered selection and a text height,
 * and add text or block references to model space in one transaction, skipping any entity whose
 * processing throws.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Com.Entity.Pipe;
using System;
using System.Collections.Generic;
using System.Linq;

using Appliction = Autodesk.AutoCAD.ApplicationServices.Core;

namespace TortaFen.CADEdit
{
    /// <summary>
    /// The instance routines read lstFile and strSavePath directly, so they expect the
    /// three-argument constructor; the parameterless one leaves both fields null.
    /// </summary>
    public class BatchGraphicsDisposalAD
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        protected List<string> lstFile;
        /// <summary>
        /// 保存类型
        /// </summary>
        protected Com.Enums.EDwgVersion dwgVersion;
        /// <summary>
        /// 保存路径
        /// </summary>
        protected string strSavePath;
        /// <summary>
        /// CAD转换后的版本号
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.DwgVersion CADDwgVersion
        {
            get
            {
                // Converted from the stored enum on every read, so every save made by one instance
                // uses the same target format.
                return CADFunction.ConvertDwgVersion(this.dwgVersion);
            }
        }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public BatchGraphicsDisposalAD() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lstFile">文件列表</param>
        /// <param name="strSavePath">保存路径</param>
        /// <param name="dwgVersion">保存类型</param>
        public BatchGraphicsDisposalAD(List<string> lstFile, string strSavePath, Com.Enums.EDwgVersion dwgVersion)
        {
            // The caller's list is stored by reference, so later changes the caller makes to it
            // are seen by the batch routines.
            this.lstFile = lstFile;
            this.dwgVersion = dwgVersion;
            this.strSavePath = strSavePath;
        }
        /// <summary>
        /// 抽取图层
        /// </summary>
        /// <param name="lstLayerName">图层列表</param>
        /// <param name="IsDeleteLayer">是否删除该图层</param>
        /// <returns>返回处理信息</returns>
        public string GraphicsDisposal_LayerWork(List<string> lstLayerName, bool IsDeleteLayer)
        {
            // An empty list returns the prompt message before the editor is touched; the count in
            // the final message covers only files that exist and were read.
            if (lstFile.Count <= 0)
                return "请先获取要操作的图形！";
            //当前图形
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            //处理图幅数量
            int iCount = 0;
            for (int i = 0; i < lstFile.Count; i++)
            {
                string strPath = lstFile[i];//图幅路径
                // Missing paths are skipped silently and are not counted.
                if (!System.IO.File.Exists(strPath))
                    continue;
                    // false, true: an empty database without default tables and with no document
                    // attached, to be filled by ReadDwgFile.
                    Database db = new Database(false, true);
                    ObjectIdCollection objCollect = new ObjectIdCollection();
                    using (DocumentLock pDocLock = editor.Document.LockDocument())
                    {
                        // Read allowing others read access, with code-page conversion allowed and
                        // no password.
                        db.ReadDwgFile(strPath, System.IO.FileShare.Read, true, null);
                        #region 删除抽取图层
                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {
                            #region 解冻锁定图层
                            BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                            // Every layer is thawed and unlocked so the layers arrive in the saved
                            // copy in that state; the change lives only in this side database and
                            // is never saved back to the source file.
                            LayerTable layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                            foreach (ObjectId layerId in layerTable)
                            {
                                LayerTableRecord layerTableRecord = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForWrite);
                                if (layerTableRecord.IsFrozen)
                                    layerTableRecord.IsFrozen = false;
                                if (layerTableRecord.IsLocked)
                                    layerTableRecord.IsLocked = false;
                            }
                            #endregion
                            // Only model space is scanned; entities in paper-space layouts are not
                            // examined.
                            foreach (ObjectId id in btr)
                            {
                                Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    bool bFit = false;
                                    for (int j = 0; j < lstLayerName.Count; j++)
                                    {
                                        // Case-insensitive compare, so layer "Road" matches list
                                        // entry "ROAD"; the loop does not stop at a hit, and bFit
                                        // only records whether any listed name matched.
                                        if (ent.Layer.ToUpper() == lstLayerName[j].ToString().ToUpper())
                                            bFit = true;
                                    }
                                    // IsDeleteLayer true keeps everything not on the listed
                                    // layers, so those layers drop out of the output; false keeps
                                    // only entities on them. With list [GX] and an entity on layer
                                    // gx: kept when false, dropped when true.
                                    if (IsDeleteLayer)
                                    {
                                        if (!bFit)
                                            objCollect.Add(ent.ObjectId);
                                    }
                                    else
                                    {
                                        if (bFit)
                                            objCollect.Add(ent.ObjectId);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                        #region 保存图形
                        // A trailing backslash is added when missing: "out" becomes "out\", while
                        // "out\" is left unchanged.
                        string strSave = this.strSavePath;
                        if (strSave.LastIndexOf("\\") != (strSave.Length - 1))
                            strSave += "\\";
                        // When nothing is kept, no file is written, but the drawing is still
                        // counted in iCount.
                        if (objCollect.Count > 0)
                        {
                            // Wblock builds a new database from the kept entities and the records
                            // they depend on, with the origin as base point, so coordinates stay
                            // as they were. It is disposed once saved.
                            using (Database dbGrid = db.Wblock(objCollect, Point3d.Origin))
                            {
                                // The output keeps the source file name, so two listed files with
                                // the same name from different folders save to the same output
                                // path, the later one last.
                                dbGrid.SaveAs(strSave + System.IO.Path.GetFileName(lstFile[i]), this.CADDwgVersion);
                            }
                        }
                        #endregion
                        #endregion
                        iCount++;
                    }
                    // The side database is released once its file has been processed.
                    db.Dispose();
            }
            return "共处理：" + iCount.ToString() + "幅！";
        }
        /// <summary>
        /// 图幅融合
        /// </summary>
        /// <param name="lstUnite">文件列表</param>
        /// <returns>返回处理信息</returns>
        public string GraphicsDisposal_Unite(List<string> lstUnite)
        {
            // Same precondition as the layer routine: an empty sheet list stops here with the
            // prompt message.
            if (lstFile.Count <= 0)
                return "请先获取要操作的图形！";
            //当前图形
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            //融合文件名列表
            List<string> lstFileName = new List<string>();
            //去外包文件名称构造
            for (int i = 0; i < lstUnite.Count; i++)
            {
                // Names are compared upper-cased without folders, so "a\X.dwg" and "b\x.DWG" both
                // become "X.DWG" and appear once in lstFileName.
                string strPath = System.IO.Path.GetFileName(lstUnite[i]).ToUpper();
                if (!lstFileName.Contains(strPath))
                    lstFileName.Add(strPath);
            }
            //处理图幅数量
            int iCount = 0;
            // A listed sheet is processed only if some merge file shares its file name; all other
            // sheets are skipped and not counted.
            for (int i = 0; i < lstFile.Count; i++)
            {
                string strPath = lstFile[i];//图幅路径
                if (!System.IO.File.Exists(strPath))
                    continue;
                //判断文件名是否存在
                string strFileName = System.IO.Path.GetFileName(strPath).ToUpper();
                if (!lstFileName.Contains(strFileName))
                    continue;
                    //图幅中相交过滤后生成的要素列表
                    ObjectIdCollection objCollect = new ObjectIdCollection();
                    using (DocumentLock pDocLock = editor.Document.LockDocument())
                    {
                        //当前图幅
                        Database dbPiece = new Database(false, true);
                        // dbPiece receives every matching merge file in turn and is saved once,
                        // after all of them have been inserted.
                        dbPiece.ReadDwgFile(strPath, System.IO.FileShare.ReadWrite, true, null);
                        //插入的图幅
                        foreach (string strUnitePath in lstUnite)
                        {
                            // Every merge file with the same name is inserted, in list order; with
                            // two such files, both sets of entities end up in the sheet.
                            string strInFile = System.IO.Path.GetFileName(strUnitePath).ToUpper();
                            if (strInFile != strFileName)
                                continue;
                            #region 读取插入文件数据
                            // objColl takes every model-space id of the merge file, including
                            // objects that are not entities.
                            ObjectIdCollection objColl = new ObjectIdCollection();
                            Database dbInsert = new Database(false, true);
                            dbInsert.ReadDwgFile(strUnitePath, System.IO.FileShare.Read, true, null);
                            //实体过滤
                            using (Transaction trans = dbPiece.TransactionManager.StartTransaction())
                            {
                                BlockTable bt = trans.GetObject(dbInsert.BlockTableId, OpenMode.ForRead) as BlockTable;
                                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                                //过滤出要操作的实体，并实体扩展属性设置成实体关系
                                foreach (ObjectId id in btr)
                                {
                                    objColl.Add(id);
                                    Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                                    if (ent != null)
                                    {
                                        ObjectId attID = ent.ExtensionDictionary;
                                        if (attID != ObjectId.Null)
                                        {
                                            DBDictionary dictionary = trans.GetObject(attID, OpenMode.ForWrite) as DBDictionary;
                                            if (dictionary != null)
                                            {
                                                // Marking extension-dictionary entries as hard
                                                // references makes Wblock clone them along with
                                                // their entity, so data attached to entities
                                                // survives the merge.
                                                dictionary.TreatElementsAsHard = true;
                                            }
                                        }
                                    }//end if(ent != null)
                                }//end foreach(ObjectId )
                                trans.Commit();
                            }
                            Database dbWork = new Database();
                            // Copies the merge file's model space into a fresh database. Replace
                            // lets same-named records from dbInsert overwrite the defaults already
                            // in dbWork.
                            dbInsert.Wblock(dbWork, objColl, Point3d.Origin, DuplicateRecordCloning.Replace);
                            // The identity matrix merges dbWork's model space into the sheet's
                            // model space at unchanged coordinates.
                            dbPiece.Insert(Matrix3d.Identity, dbWork, false);
                            // dbWork and dbInsert are disposed for each merge file, before the
                            // next one is read.
                            dbWork.Dispose();
                            dbInsert.Dispose();
                            #endregion
                        }
                        #region 保存图形
                        // All model-space ids of the merged sheet, original plus inserted, are
                        // gathered so that the Wblock below writes the whole sheet in the
                        // requested version.
                        using (Transaction trans = dbPiece.TransactionManager.StartTransaction())
                        {
                            BlockTable bt = trans.GetObject(dbPiece.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                            foreach (ObjectId id in btr)
                            {
                                objCollect.Add(id);
                            }
                            trans.Commit();
                        }
                        string strSave = this.strSavePath;
                        if (strSave.LastIndexOf("\\") != (strSave.Length - 1))
                            strSave += "\\";
                        if (objCollect.Count > 0)
                        {
                            using (Database dbSave = dbPiece.Wblock(objCollect, Point3d.Origin))
                            {
                                dbSave.SaveAs(strSave + System.IO.Path.GetFileName(lstFile[i]), this.CADDwgVersion);
                            }
                        }
                        // A processed sheet is counted even when its model space was empty and
                        // nothing was saved.
                        iCount++;
                        dbPiece.Dispose();
                        #endregion
                    }//end using(文档锁)
            }
            return "共处理：" + iCount.ToString() + "幅！";
        }
        /// <summary>
        /// 图幅旋入切除
        /// </summary>
        public void GraphicsDisposal_ConvetTF()
        {
            // Unlike the other two batch routines, there is no empty-list message; an empty list
            // simply does nothing.
            DocumentCollection docLib = Appliction.Application.DocumentManager;
            for (int i = 0; i < lstFile.Count; i++)
            {
                string strFile = lstFile[i];
                // A failure to open, zoom or save a file is written to the command line, and the
                // loop moves on to the next file.
                try
                {
                    // true opens the drawing read-only, so the source file is left unmodified and
                    // the result goes to a new path.
                    Document doc = docLib.Open(strFile, true);
                    // Filled inside the lock; it is used only once the lock block has completed,
                    // since any throw jumps to the catch.
                    Point3d pMid = new Point3d();
                    using (DocumentLock pDocLock = doc.LockDocument())
                    {                        
                        // The new document's view is zoomed before the current view is read, so
                        // the point taken below reflects the zoomed view.
                        Utils.ZoomObjects(true);
                        //全文本打屏
                        doc.Editor.UpdateTiledViewportsInDatabase();

                        // The X and Y of the current view's Target are what the sheet-name
                        // calculation receives.
                        ViewTableRecord newView = doc.Editor.GetCurrentView();
                        pMid = newView.Target;
                        doc.Editor.UpdateScreen();
                    }
                    //利用中心点换幅名
                    string strSavePath = this.strSavePath;
                    if (strSavePath.LastIndexOf("\\") != strSavePath.Length - 1)
                        strSavePath += "\\";
                    // CalculationMapName turns the point into the output file name, so two files
                    // that yield the same name save to the same path.
                    string strMapNum = CADAppliction.Param.CalculationMapName(pMid.X, pMid.Y);
                    //操作后自动保存
                    doc.CloseAndSave(strSavePath + strMapNum + ".dwg");
                }
                catch (System.Exception ex)
                {
                    // The message goes to whichever document is active at that moment and names
                    // the failing path.
                    docLib.MdiActiveDocument.Editor.WriteMessage("\n" + strFile + " 处理发生错误：" + ex.Message);
                }
            }
        }
        #region 附注批量标注
        /// <summary>
        /// 测绘管线附注标注
        /// </summary>
        public static void LableGxZjString()
        {
            // Works on the working database while locking the active document by hand, so the lock
            // must be released on every exit path, as at the early return and at the end.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument();
            //选中要建立关联标注的管线
            TypedValue[] typedValue = new TypedValue[2]{
                new TypedValue((int)DxfCode.Start, "Line"),//SelectionFilter限定对象
                new TypedValue((int)DxfCode.LayerName,"*L*")
            };
            // Only Line entities on layers whose names contain L, matched by the wildcard *L*, can
            // be picked.
            SelectionFilter selFilter = new SelectionFilter(typedValue);
            PromptSelectionResult selRes;
            selRes = editor.GetSelection(selFilter);
            // A cancelled or empty selection releases the lock and leaves without starting a
            // transaction.
            if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
            {
                pDocLock.Dispose();
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                //直接采用所有线进行关联标注
                CADParameter parm = CADAppliction.Param;
                // These two values are set on the object returned by CADAppliction.Param before
                // the prompt, so the prompt default is always 1 and coordinate notes are switched
                // off for this run.
                parm.NoteTextHeight = 1;
                parm.IsFHNoteCoor = false;
                //字高输入
                double hText = TortaFen.CADEdit.BatchGraphicsDisposalAD.GetValue("请输入注记字高", parm.NoteTextHeight);
                // The entered height is stored back on parm, which is the object
                // CreatePipeNoteText receives.
                parm.NoteTextHeight = hText;
                // A text style named PipeNoteStyle, built from the configured font files; its id
                // is passed to every note.
                ObjectId ZJstyId = TortaFen.CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", parm.TextFontFileName, parm.TextBigFontFileName);
                TortaFen.CADPipe.CADPipePline CADEditPipl = new TortaFen.CADPipe.CADPipePline();
                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    Line line = trans.GetObject(id, OpenMode.ForRead) as Line;
                    if (line == null)
                        continue;
                    // A failure on one line is swallowed so the remaining lines are still
                    // labelled, and the transaction still commits whatever was added.
                    try
                    {
                        TortaFen.CADPipe.CADPipePline.CreatePipeNoteText(trans, btr, parm, ZJstyId, CADEditPipl.GetPipePlineEntity(line));
                    }
                    catch
                    {
                    }
                }
                trans.Commit();
            }
            pDocLock.Dispose();
        }
        /// <summary>
        /// 测绘管线图上量测符号批量标注点位
        /// </summary>
        public static void LableGxPSslx()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument();
            //选中要建立关联标注的管线
            TypedValue[] typedValue = new TypedValue[2]{
                new TypedValue((int)DxfCode.Start, "Line"),//SelectionFilter限定对象
                new TypedValue((int)DxfCode.LayerName,"*L*")
            };
            SelectionFilter selFilter = new SelectionFilter(typedValue);
            PromptSelectionResult selRes;
            selRes = editor.GetSelection(selFilter);
            if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
            {
                pDocLock.Dispose();
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                TortaFen.CADPipe.CADPipePoint CADEditPipPoint = new TortaFen.CADPipe.CADPipePoint();
                Line line = null;
                TortaFen.CADPipe.CADPipePline CADPipl = new TortaFen.CADPipe.CADPipePline();
                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    line = trans.GetObject(id, OpenMode.ForRead) as Line;
                    if (line == null)
                        continue;
                    try
                    {
                        // Only lines whose layer name starts with W, P or Y get the symbol: "WS_L"
                        // passes, "RL" is skipped. An empty layer name throws in Substring and is
                        // skipped by the catch.
                        if ("WPY".IndexOf(line.Layer.Substring(0, 1)) < 0)
                            continue;
                        // Reopened for each line; within one transaction, these calls return the
                        // same already-open objects.
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                        //求线的中心点
                        Line deLine = line;
                        Point3d sPoint = deLine.StartPoint;
                        Point3d ePoint = deLine.EndPoint;
                        // Midpoint flattened to Z = 0: a line from (0,0) to (10,4) gives an
                        // insertion point of (5,2,0).
                        Point3d pInsert = new Point3d((sPoint.X + ePoint.X) / 2, (sPoint.Y + ePoint.Y) / 2, 0);
                        string strBlockName = "SLX";
                        ObjectId idref = ObjectId.Null;
                        // An existing SLX definition is reused; otherwise it is loaded through
                        // InsertFile, and a null id from that call means no symbol is drawn for
                        // this line.
                        if (bt.Has(strBlockName))
                        {
                            idref = bt[strBlockName];
                        }
                        else
                        {
                            idref = CADEditPipPoint.InsertFile(strBlockName);
                        }
                        //插入块
                        if (idref != ObjectId.Null)
                        {
                            //创建块参照对象
                            BlockReference br = new BlockReference(pInsert, idref);
                            //设定块参照比例
                            br.Rotation = deLine.Angle;
                            // The rotation set above is the line's angle in radians in the XY
                            // plane, so the symbol lies along the pipe: for (0,0)-(10,4), about
                            // 0.38 rad. The scale is fixed at 1.
                            br.ScaleFactors = new Scale3d(1, 1, 1);
                            EntPipePline entpipeline = CADPipl.GetPipePlineEntity(line);
                            // The symbol goes on the pipe's note layer, which is created with the
                            // pipe's colour.
                            ObjectId idLayer = CADEntity.CADLayer.CreateLayer(entpipeline.NoteLayerName, entpipeline.LayerColor);
                            br.LayerId = idLayer;
                            // The reference is appended to model space and registered with the
                            // transaction, so the commit below keeps it.
                            btr.AppendEntity(br);
                            trans.AddNewlyCreatedDBObject(br, true);
                        }
                    }
                    catch
                    {
                    }
                }
                trans.Commit();
            }
            pDocLock.Dispose();
        }
        /// <summary>
        /// 测绘管线管线埋深批量标注文本并附标识
        /// </summary>
        public static void LableGxMsText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument();
            //选中要建立关联标注的管线
            TypedValue[] typedValue = new TypedValue[2]{
                new TypedValue((int)DxfCode.Start, "Line"),//SelectionFilter限定对象
                new TypedValue((int)DxfCode.LayerName,"*L*")
            };
            SelectionFilter selFilter = new SelectionFilter(typedValue);
            PromptSelectionResult selRes;
            selRes = editor.GetSelection(selFilter);
            if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
            {
                pDocLock.Dispose();
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line line = null;
                TortaFen.CADPipe.CADPipePline CADPipl = new TortaFen.CADPipe.CADPipePline();
                CADParameter parm = CADAppliction.Param;
                // The default is the configured OtherTextHeight; unlike the note routine, the
                // entered height is not written back to parm.
                double hText = TortaFen.CADEdit.BatchGraphicsDisposalAD.GetValue("请输入埋深字高", parm.OtherTextHeight);
                ObjectId ssID = TortaFen.CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", parm.TextFontFileName, parm.TextBigFontFileName);
                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    line = trans.GetObject(id, OpenMode.ForRead) as Line;
                    if (line == null)
                        continue;
                    try
                    {
                        EntPipePline entpipeline = CADPipl.GetPipePlineEntity(line);
                        ObjectId idLayer = CADEntity.CADLayer.CreateLayer(entpipeline.DeepLayerName, entpipeline.LayerColor);
                        // Depth text is placed on the pipe's depth layer with the chosen height
                        // and the shared PipeNoteStyle.
                        TortaFen.CADPipe.CADPipeText.CreatePipeDeepText(entpipeline, idLayer, ssID, hText, true);
                    }
                    catch
                    {
                    }
                }
                trans.Commit();
            }
            pDocLock.Dispose();
        }
        /// <summary>
        /// 测绘管线管线管顶、管底高程批量标注文本并附标识
        /// </summary>
        public static void LableGxGdText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument();
            //选中要建立关联标注的管线
            TypedValue[] typedValue = new TypedValue[2]{
                new TypedValue((int)DxfCode.Start, "Line"),//SelectionFilter限定对象
                new TypedValue((int)DxfCode.LayerName,"*L*,*现状小区*")
            };
            // The comma separates two patterns: a Line qualifies if its layer name contains L or
            // contains 现状小区.
            SelectionFilter selFilter = new SelectionFilter(typedValue);
            PromptSelectionResult selRes;
            selRes = editor.GetSelection(selFilter);
            if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
            {
                pDocLock.Dispose();
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line line = null;
                TortaFen.CADPipe.CADPipePline CADPipl = new TortaFen.CADPipe.CADPipePline();
                CADParameter parm = CADAppliction.Param;
                // As with depth text, the default comes from OtherTextHeight and is not stored
                // back.
                double hText = TortaFen.CADEdit.BatchGraphicsDisposalAD.GetValue("请输入管顶（底）高程字高", parm.OtherTextHeight);
                ObjectId ssID = TortaFen.CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", parm.TextFontFileName, parm.TextBigFontFileName);
                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    line = trans.GetObject(id, OpenMode.ForRead) as Line;
                    if (line == null)
                        continue;
                    try
                    {
                        EntPipePline entpipeline = CADPipl.GetPipePlineEntity(line);
                        ObjectId idLayer = CADEntity.CADLayer.CreateLayer(entpipeline.GDLayerName, entpipeline.LayerColor);
                        // Top/bottom elevation text is placed on the pipe's GD layer.
                        TortaFen.CADPipe.CADPipeText.CreatePipeGDText(entpipeline, idLayer, ssID, hText, true);
                    }
                    catch
                    {
                    }
                }
                trans.Commit();
            }
            pDocLock.Dispose();
        }
        /// <summary>
        /// 批量读取管线号
        /// </summary>
        public static void LableGxDHText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument();
            //选中要建立关联标注的管点块
            TypedValue[] typedValue = new TypedValue[2]{
                new TypedValue((int)DxfCode.Start, "Insert"),//SelectionFilter限定对象
                new TypedValue((int)DxfCode.LayerName,"*P*")
            };
            // Here the selection takes block references (INSERT entities) on layers whose names
            // contain P, not lines.
            SelectionFilter selFilter = new SelectionFilter(typedValue);
            PromptSelectionResult selRes;
            selRes = editor.GetSelection(selFilter);
            if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
            {
                pDocLock.Dispose();
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // No default is passed, so GetValue's own default of 1 applies.
                double hText = TortaFen.CADEdit.BatchGraphicsDisposalAD.GetValue("请输入管线点号字高");
                CADParameter parm = CADAppliction.Param;
                // Point numbers use a separate style named PipeTextStyle, not PipeNoteStyle.
                ObjectId ssID = TortaFen.CADEntity.CADTextStyle.CreateTextStyle("PipeTextStyle", parm.TextFontFileName, parm.TextBigFontFileName);
                BlockReference br = null;
                TortaFen.CADPipe.CADPipePoint CADPub = new TortaFen.CADPipe.CADPipePoint();
                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    br = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;
                    if (br == null)
                        continue;
                    try
                    {
                        // Each block reference is turned into a pipe-point entity, whose ExpNum
                        // and text layer drive the label.
                        EntPipePoint entpoint = CADPub.GetPipePointEntity(br, false);
                        Point3d pStart = br.Position;
                        ObjectId idLayer = CADEntity.CADLayer.CreateLayer(entpoint.TextLayerName, entpoint.LayerColor);
                        DBText dbtext = new DBText();
                        // The text sits at the block's insertion point, on the block's text layer,
                        // showing the point number from ExpNum.
                        dbtext.Position = pStart;
                        dbtext.TextString = entpoint.ExpNum;
                        dbtext.TextStyleId = ssID;
                        dbtext.LayerId = idLayer;
                        dbtext.Height = hText;
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                        // The text is added to model space and registered with the transaction
                        // before the commit.
                        btr.AppendEntity(dbtext);
                        trans.AddNewlyCreatedDBObject(dbtext, true);
                    }
                    catch
                    {
                    }
                }
                trans.Commit();
            }
            pDocLock.Dispose();
        }
        /// <summary>
        /// 批量标注管线长度
        /// </summary>
        public static void LableGxLenght()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor editor = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            // Here the lock sits in a using block, so the early return after a failed selection
            // also releases it.
            using (DocumentLock pDocLock = Appliction.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                //选中要建立关联标注的管线
                TypedValue[] typedValue = new TypedValue[2]{
                    new TypedValue((int)DxfCode.Start, "Line"),//SelectionFilter限定对象
                    new TypedValue((int)DxfCode.LayerName,"*L*")
                };
                SelectionFilter selFilter = new SelectionFilter(typedValue);
                PromptSelectionResult selRes;
                selRes = editor.GetSelection(selFilter);
                if (selRes.Status != PromptStatus.OK || selRes.Value.Count == 0)
                    return;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Line line = null;
                    TortaFen.CADPipe.CADPipePline CADPipl = new TortaFen.CADPipe.CADPipePline();
                    CADParameter parm = CADAppliction.Param;
                    // The length text height defaults to 1, not to a configured parameter.
                    double hText = TortaFen.CADEdit.BatchGraphicsDisposalAD.GetValue("请输入管线长度文本字高", 1);
                    ObjectId ssID = TortaFen.CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", parm.TextFontFileName, parm.TextBigFontFileName);
                    foreach (ObjectId id in selRes.Value.GetObjectIds())
                    {
                        line = trans.GetObject(id, OpenMode.ForRead) as Line;
                        if (line == null)
                            continue;
                        try
                        {
                            //获取管线实体
                            Com.Entity.Pipe.EntPipePline entline = CADPipl.GetPipePlineEntity(line);
                            //创建长度
                            TortaFen.CADPipe.CADPipePline.CreateGXLenght(entline, ssID, hText, true, false, db, "");
                        }
                        catch
                        {
                        }
                    }
                    // Lengths created for lines that did not throw are committed together.
                    trans.Commit();
                }
            }
        }
        #endregion
        /// <summary>
        /// 获取用户输入的数值
        /// </summary>
        /// <param name="defaultText">提示文本</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>返回用户输入的数值</returns>
        public static double GetValue(string defaultText = "请输入数值", double defaultValue = 1)
        {
            // Prompts on the active document's command line, whatever database the caller is
            // working on.
            Editor editors = Appliction.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptDoubleOptions pDoubleOps = new PromptDoubleOptions("\n" + defaultText);
            // Negative numbers are refused by the prompt itself, so callers never receive a
            // negative height.
            pDoubleOps.AllowNegative = false;
            pDoubleOps.DefaultValue = defaultValue;
            PromptDoubleResult pDbRes = editors.GetDouble(pDoubleOps);
            // Any status other than OK, such as a cancel, returns defaultValue, so callers always
            // get a number back.
            if (pDbRes.Status == PromptStatus.OK)
                return pDbRes.Value;
            else
                return defaultValue;
        }
    }
}
