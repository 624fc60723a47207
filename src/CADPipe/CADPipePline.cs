/*
 * Draws pipe segment records into AutoCAD model space as Lines and reads them back. Each Line
 * carries XData keyed by the record id and point numbers. It also carries an extension-dictionary
 * Xrecord that holds the record as encrypted JSON under Com.ComApplication.SerchKeyString, which
 * GetPipePlineEntity decodes. Both DrawPline overloads pick layers and send each record through
 * CeaterPline, which adds the optional labels, flow blocks, jacking polylines, double outlines and
 * line types. Line types and text styles made in the constructor, and two caches of generated line
 * types, are shared by every draw on the instance. ModifyDrainageFlow decodes selected lines,
 * swaps their ends, redraws them and saves them through the DAO layer.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TortaFen.CADEntity;
using Acap = Autodesk.AutoCAD.ApplicationServices;

namespace TortaFen.CADPipe
{
    /// <summary>
    /// 管线显示
    /// </summary>
    public class CADPipePline
    {
        /// <summary>
        /// Set in the constructor; InsertFile uses it as the folder under the system path that
        /// holds the flow-symbol block drawings.
        /// </summary>
        private string strPipeStandardName;//当前管线标准

        /// <summary>
        /// 管线APPLINE线型
        /// </summary>
        private ObjectId PsLineStyleObjId;

        /// <summary>
        /// 排水的虚线线型 Objid
        /// </summary>
        private Dictionary<string, ObjectId> dicPsLineTypes;

        /// <summary>
        /// 去掉管段虚线线型
        /// </summary>
        private ObjectId NullPipeLineTypeObjId;

        /// <summary>
        /// 归属线型
        /// </summary>
        private Dictionary<string, ObjectId> dicBelongs;

        /// <summary>
        /// 获取线型 Objid
        /// </summary>
        private Dictionary<string, ObjectId> dicLineTypes;

        /// <summary>
        /// 排水流向符号 文字样式
        /// </summary>
        private ObjectId ObjIdDrainLineFont;

        /// <summary>
        /// 获取线型 文字样式
        /// </summary>
        private ObjectId ObjIdLineTypeFont;

        /// <summary>
        /// 图元缩放比例
        /// </summary>
        private double d = 0.3;

        /// <summary>
        ///构造 函数 
        /// </summary>
        public CADPipePline()
        {
            strPipeStandardName = string.Empty;
            PsLineStyleObjId = ObjectId.Null;
            dicPsLineTypes = new Dictionary<string, ObjectId>();
            NullPipeLineTypeObjId = ObjectId.Null;
            dicBelongs = new Dictionary<string, ObjectId>();
            dicLineTypes = new Dictionary<string, ObjectId>();
            ObjIdDrainLineFont = ObjectId.Null;
            ObjIdLineTypeFont = ObjectId.Null;

            //获取当前管线标准
            Com.Configure.ScPipeStandard entPipeStandard = new Com.Configure.ScPipeStandard().GetStandard(Com.ComApplication.CurrentPipeStandardId);
            // The standard is looked up by the globally selected id, and its name selects the
            // block folder used by InsertFile.
            strPipeStandardName = entPipeStandard.StandardName;
            // Creating line types and text styles writes to the active document's tables, so the
            // document is locked first. An instance can therefore only be built while a drawing is
            // open and active.
            using (Acap.DocumentLock acplock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Plain drainage line type, applied to drainage pipes when composite drainage line
                // types are off; CeaterPline rebuilds it if this id is still Null.
                PsLineStyleObjId = CADEntity.CADLineTypeTable.CreateDrainLineType();//创建排水的虚线线型
                dicBelongs.Clear();//归属线型
                dicPsLineTypes.Clear();
                dicLineTypes.Clear();
                // Line type used for dashed records, for pipes whose point numbers end in Z or Y,
                // for jacking polylines and for the two outline lines of double-line pipes.
                NullPipeLineTypeObjId = CADEntity.CADLineTypeTable.CreateNullPipeLineType();
                // The two text styles feed the composite line type builders in CeaterPline: the
                // drainage builder gets both, the other builders only the second.
                ObjIdDrainLineFont = CADEntity.CADTextStyle.CreateTextStyle("DrainLineFont", "txt.shx", "hzdxt.shx");
                ObjIdLineTypeFont = CADEntity.CADTextStyle.CreateTextStyle("LineTypeFont", "rs.shx", "hzdxt.shx");
            }
        }

        /// <summary>
        /// 绘制干线管线
        /// </summary>
        /// <param name="pline">管线实体对象</param> 
        /// <returns>ObjectId</returns>
        public ObjectId DrawPline(Com.Entity.Pipe.EntPipePline pline, CADParameter param = null)
        {
            // All six start and end coordinates and surface heights must have values; otherwise
            // nothing is drawn and ObjectId.Null is returned without locking the document.
            if (!pline.BenX.HasValue || !pline.BenY.HasValue || !pline.BenSurf_H.HasValue || !pline.EndX.HasValue || !pline.EndY.HasValue || !pline.EndSurf_H.HasValue)
            {
                return ObjectId.Null;
            }

            Point3d pointStart = new Point3d(pline.BenY.Value, pline.BenX.Value, pline.BenSurf_H.Value);
            Point3d pointEnd = new Point3d(pline.EndY.Value, pline.EndX.Value, pline.EndSurf_H.Value);

            Point3d GxLineMpoint = new Point3d((pointStart.X + pointEnd.X) / 2, (pointStart.Y + pointEnd.Y) / 2, (pointStart.Z + pointEnd.Z) / 2);

            //生成管线实体
            ObjectId objIdPipeLine = ObjectId.Null;
            // The lock and transaction are owned here, and CeaterPline appends everything inside
            // this transaction, which commits once at the end.
            using (Acap.DocumentLock acplock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database db = HostApplicationServices.WorkingDatabase;
                // An open-close transaction; CreatePolylineDG, when CeaterPline reaches it, starts
                // a transaction of its own on the working database.
                using (Transaction ta = db.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTable bt = (BlockTable)ta.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    // A null param is replaced with a default CADParameter, whose fonts and
                    // switches then drive every drawing option below.
                    if (param == null)
                    {
                        param = new CADParameter();
                    }

                    // Text style for every label CeaterPline draws, built from the font files
                    // named in param.
                    ObjectId textStyleObjId = CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", param.TextFontFileName, param.TextBigFontFileName);
                    string strSerchKeyString = Com.ComApplication.SerchKeyString;

                    ObjectId plineLayerObjId = ObjectId.Null;

                    // The deleted and old-pipe layers are created on every call, whatever the
                    // record's state, with fixed colour indexes 252 and 35.
                    ObjectId deletePlineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName + "_DEL", 252);
                    ObjectId oldPlineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName + "_Old", 35);

                    ObjectId noteLayerObjId = ObjectId.Null;
                    ObjectId deepLayerObjId = ObjectId.Null;
                    ObjectId gdLayerObjId = ObjectId.Null;
                    ObjectId explainLayerObjId = ObjectId.Null;

                    // The pipe type colour is looked up by the start point number. When it exists
                    // with a ColourIndex, the five layers take the record's RGB colour with 7 as
                    // the extra colour argument; otherwise they take the record's LayerColor
                    // index.
                    Com.Configure.ScPipeTypeColour pipetypecolour = Com.Configure.SystemConfigure.GetPipeTypeColour(pline.BenExpNum);
                    if (pipetypecolour != null && pipetypecolour.ColourIndex.HasValue)
                    {
                        plineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName, pline.LayerRGBColor, true, 7);
                        noteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName, pline.LayerRGBColor, true, 7);
                        deepLayerObjId = CADEntity.CADLayer.CreateLayer(pline.DeepLayerName, pline.LayerRGBColor, true, 7);
                        gdLayerObjId = CADEntity.CADLayer.CreateLayer(pline.GDLayerName, pline.LayerRGBColor, true, 7);
                        explainLayerObjId = CADEntity.CADLayer.CreateLayer(pline.ExplainLayerName, pline.LayerRGBColor, true, 7);
                    }
                    else
                    {
                        plineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName, pline.LayerColor);
                        noteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName, pline.LayerColor);
                        deepLayerObjId = CADEntity.CADLayer.CreateLayer(pline.DeepLayerName, pline.LayerColor);
                        gdLayerObjId = CADEntity.CADLayer.CreateLayer(pline.GDLayerName, pline.LayerColor);
                        explainLayerObjId = CADEntity.CADLayer.CreateLayer(pline.ExplainLayerName, pline.LayerColor);
                    }

                    // A record marked deleted goes to the _DEL layer only while the global delete
                    // switch is on, and an old pipe goes to the _Old layer only while the old-pipe
                    // switch is on. Every other case uses the normal layer, and the note layer is
                    // the same in all three.
                    if (Com.ComApplication.IsStateDelete && pline.State == "删除")
                    {
                        objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, deletePlineLayerObjId, noteLayerObjId, explainLayerObjId, pline);
                    }
                    else if (Com.ComApplication.IsStateOldPipe && pline.State == "旧管")
                    {
                        objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, oldPlineLayerObjId, noteLayerObjId, explainLayerObjId, pline);
                    }
                    else
                    {
                        objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, plineLayerObjId, noteLayerObjId, explainLayerObjId, pline);
                    }
                    // The commit also keeps what CeaterPline appended; exceptions inside
                    // CeaterPline are caught there, so this line is still reached with whatever it
                    // added.
                    ta.Commit();
                }
            }
            // Null when CeaterPline skipped the record, for example because a coordinate was
            // exactly zero.
            return objIdPipeLine;
        }

        /// <summary>
        /// 绘制管线
        /// </summary>
        /// <param name="plines"></param>
        /// <param name="param"></param>
        /// <param name="isOpenProgressMeter"></param>
        public void DrawPline(List<Com.Entity.Pipe.EntPipePline> plines, CADParameter param = null, bool isOpenProgressMeter = false)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Acap.DocumentLock acplock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // One lock and one transaction cover the whole list, so every record drawn here is
                // committed together at the end.
                using (Transaction ta = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)ta.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    if (param == null)
                    {
                        param = new CADParameter();//默认参数设置
                    }
                    // total sets the progress meter limit; current counts records only when the
                    // meter is on.
                    int total = plines.Count;//项目总数
                    int current = 0;//当前进度
                    Autodesk.AutoCAD.Runtime.ProgressMeter pm = null;
                    // The meter is optional, so pm stays null unless requested, and every later
                    // use is guarded by the same flag.
                    if (isOpenProgressMeter)
                    {
                        pm = new Autodesk.AutoCAD.Runtime.ProgressMeter();
                        pm.Start("生成管线段实体对象");//开启进度条
                        pm.SetLimit(total);
                    }
                    // One text style is resolved for the whole batch and shared by every label.
                    ObjectId textStyleObjId = CADEntity.CADTextStyle.CreateTextStyle("PipeNoteStyle", param.TextFontFileName, param.TextBigFontFileName);
                    string strSerchKeyString = Com.ComApplication.SerchKeyString;
                    // Records are grouped by pipe layer name, and outside map mode the layers are
                    // resolved only once per group.
                    IEnumerable<string> layers = plines.Select(b => b.PlineLayerName).Distinct();
                    foreach (string plineLayer in layers)
                    {
                        // Descending LayerColor puts the record with the highest colour index
                        // first. Because layers are resolved only when i is 0, that record fixes
                        // the colours of every layer in the group. Example: colours 5 and 3 under
                        // one layer name give the layers colour 5.
                        IOrderedEnumerable<Com.Entity.Pipe.EntPipePline> Dim_gxs = from b in plines where b.PlineLayerName == plineLayer orderby b.LayerColor descending select b;

                        ObjectId plineLayerObjId = ObjectId.Null;
                        ObjectId deletePlineLayerObjId = ObjectId.Null;
                        ObjectId oldPlineLayerObjId = ObjectId.Null;

                        ObjectId noteLayerObjId = ObjectId.Null;
                        ObjectId deleteNoteLayerObjId = ObjectId.Null;
                        ObjectId oldNoteLayerObjId = ObjectId.Null;

                        ObjectId deepLayerObjId = ObjectId.Null;
                        ObjectId gdLayerObjId = ObjectId.Null;
                        ObjectId explainLayerObjId = ObjectId.Null;

                        // i resets for each group and only gates layer creation.
                        int i = 0;
                        foreach (Com.Entity.Pipe.EntPipePline pline in Dim_gxs)
                        {
                            // In the rain/sewage map mode, layers come from the first letter of
                            // the start point number and are created for each record, not once per
                            // group. The pipe and its notes share one layer, and the depth layer
                            // id stays Null.
                            if (param.IsGzSzPsMap)
                            {
                                int col = 1;
                                string lyname = "None";
                                // Y gives colour 3, W gives 220, and P or H gives 30; any other
                                // first letter falls to a layer named None with colour 1.
                                switch (pline.BenExpNum.ToUpper().Substring(0, 1))
                                {
                                    case "Y":
                                        col = 3;
                                        lyname = "CL_雨水层";
                                        break;

                                    case "W":
                                        col = 220;
                                        lyname = "CL_污水层";
                                        break;

                                    case "P":
                                    case "H":
                                        col = 30;
                                        lyname = "CL_雨污混合层";
                                        break;

                                    default:
                                        break;
                                }
                                // The returned id is not kept; the batch overload only draws.
                                ObjectId objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, CADEntity.CADLayer.CreateLayer(pline.GDLayerName, pline.LayerColor), strSerchKeyString, CADEntity.CADLayer.CreateLayer(lyname, col), CADEntity.CADLayer.CreateLayer(lyname, col), CADEntity.CADLayer.CreateLayer(pline.ExplainLayerName, pline.LayerColor), pline);
                            }
                            else
                            {
                                // On the first record of a group, the _DEL and _Old variants of
                                // both the pipe and note layers are created with colours 252 and
                                // 35, and then the regular layers.
                                if (i == 0)
                                {
                                    deletePlineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName + "_DEL", 252);
                                    oldPlineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName + "_Old", 35);

                                    deleteNoteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName + "_DEL", 252);
                                    oldNoteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName + "_Old", 35);

                                    // With a configured ColourIndex the layers take the record's
                                    // LayerColor index; without one they take its RGB colour, with
                                    // LayerColor as the extra argument.
                                    Com.Configure.ScPipeTypeColour pipetypecolour = Com.Configure.SystemConfigure.GetPipeTypeColour(pline.BenExpNum);
                                    if (pipetypecolour != null && pipetypecolour.ColourIndex.HasValue)
                                    {
                                        plineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName, pline.LayerColor);
                                        noteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName, pline.LayerColor);
                                        deepLayerObjId = CADEntity.CADLayer.CreateLayer(pline.DeepLayerName, pline.LayerColor);
                                        gdLayerObjId = CADEntity.CADLayer.CreateLayer(pline.GDLayerName, pline.LayerColor);
                                        explainLayerObjId = CADEntity.CADLayer.CreateLayer(pline.ExplainLayerName, pline.LayerColor);
                                    }
                                    else
                                    {
                                        plineLayerObjId = CADEntity.CADLayer.CreateLayer(pline.PlineLayerName, pline.LayerRGBColor, true, pline.LayerColor);
                                        noteLayerObjId = CADEntity.CADLayer.CreateLayer(pline.NoteLayerName, pline.LayerRGBColor, true, pline.LayerColor);
                                        deepLayerObjId = CADEntity.CADLayer.CreateLayer(pline.DeepLayerName, pline.LayerRGBColor, true, pline.LayerColor);
                                        gdLayerObjId = CADEntity.CADLayer.CreateLayer(pline.GDLayerName, pline.LayerRGBColor, true, pline.LayerColor);
                                        explainLayerObjId = CADEntity.CADLayer.CreateLayer(pline.ExplainLayerName, pline.LayerRGBColor, true, pline.LayerColor);
                                    }
                                }
                                // Counting only after the first record keeps the layer ids of the
                                // group's first record for the rest of the group.
                                i++;

                                // Same state routing as the single overload, except that deleted
                                // and old pipes also move their notes to the matching _DEL or _Old
                                // note layer.
                                if (Com.ComApplication.IsStateDelete && pline.State == "删除")
                                {
                                    ObjectId objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, deletePlineLayerObjId, deleteNoteLayerObjId, explainLayerObjId, pline);
                                }
                                else if (Com.ComApplication.IsStateOldPipe && pline.State == "旧管")
                                {
                                    ObjectId objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, oldPlineLayerObjId, oldNoteLayerObjId, explainLayerObjId, pline);
                                }
                                else
                                {
                                    ObjectId objIdPipeLine = CeaterPline(ta, bt, btr, param, textStyleObjId, deepLayerObjId, gdLayerObjId, strSerchKeyString, plineLayerObjId, noteLayerObjId, explainLayerObjId, pline);
                                }
                            }
                            // The meter advances once per record, in both map and normal mode.
                            if (isOpenProgressMeter)//进度条
                            {
                                pm.MeterProgress();
                                current++;
                                // DoEvents runs on every tenth record and on each of the last
                                // nine. Example: with 25 records it runs at 10 and 20, and at 16
                                // through 25 because total minus current drops below 10 once
                                // current exceeds 15.
                                if (current % 10 == 0 || (total - current) < 10)//CAD 的循环运行过多被锁定问题，很多情况都无法规避
                                {
                                    System.Windows.Forms.Application.DoEvents();
                                }
                            }
                        }
                    }
                    // pm is non-null only when the meter was requested, so Stop uses the same
                    // guard.
                    if (isOpenProgressMeter)
                    {
                        pm.Stop();//关闭进度条
                    }
                    // Nothing drawn in this batch is committed until every group has been
                    // processed.
                    ta.Commit();
                }
            }
        }

        /// <summary>
        /// 根据参数绘制-管线
        /// </summary>
        /// <param name="ta">事务</param>
        /// <param name="bt">图块表</param>
        /// <param name="btr">图块记录</param>
        /// <param name="param">参数</param>
        /// <param name="textStyleObjId">文字样式对象</param>
        /// <param name="deepTextLayerObjId">埋深文字图层</param>
        /// <param name="gdTextStyleObjId">高程文字图层</param>
        /// <param name="strSerchKeyString">自定义关键字</param>
        /// <param name="plineLayerObjId">管线图层</param>
        /// <param name="noteLayerObjId">管线标注图层</param>
        /// <param name="explainLayerObjId">管线说明图层</param>
        /// <param name="pline">管线对象</param>
        /// <returns>ObjectId</returns>
        private ObjectId CeaterPline(Transaction ta, BlockTable bt, BlockTableRecord btr, CADParameter param,
            ObjectId textStyleObjId, ObjectId deepTextLayerObjId, ObjectId gdTextStyleObjId, string strSerchKeyString,
            ObjectId plineLayerObjId, ObjectId noteLayerObjId, ObjectId explainLayerObjId, Com.Entity.Pipe.EntPipePline pline)
        {
            // Stays Null unless the Line is appended. Once appended, that id is returned even if a
            // later step throws and is caught.
            ObjectId objIdPipeLine = ObjectId.Null;
            // Records with any missing start or end plan coordinate are skipped and return Null.
            if (pline.BenY != null && pline.BenX != null && pline.EndY != null && pline.EndX != null)
            {
                // A coordinate of exactly 0 also skips the record, so nothing is drawn.
                if (pline.BenY != 0 && pline.BenX != 0 && pline.EndY != 0 && pline.EndX != 0)
                {
                    // Any exception inside ends processing of this record without a message.
                    // Entities already appended stay in the caller's transaction.
                    try
                    {
                        //虚线判断
                        if (param.IsDottedLine)
                        {
                            // An estimated detection method at either end sets LinetypeName to the
                            // dashed name on the record itself. This runs before the record is
                            // serialised, so the stored JSON carries the dashed name too.
                            if (pline.BenExpMethod.Contains("推测") || pline.EndExpMethod.Contains("推测"))
                            {
                                pline.LinetypeName = "虚线";
                            }
                        }
                        //UCS坐标控制
                        double benH = 0;
                        // Heights default to 0 when missing, so such a line is drawn at zero
                        // elevation.
                        if (pline.BenSurf_H != null)
                        {
                            benH = pline.BenSurf_H.Value;
                        }
                        double endH = 0;
                        if (pline.EndSurf_H != null)
                        {
                            endH = pline.EndSurf_H.Value;
                        }

                        //给水管高程设置
                        if (param.IsGDElevation)
                        {
                            // With IsGDElevation, Z becomes surface height minus depth, rounded to
                            // 3 decimals. Example: surface 12.345 and depth 1.2 give 11.145. A
                            // missing depth keeps the surface height.
                            if (pline.BenSurf_H != null && pline.BenDepth != null)
                            {
                                benH = Math.Round(pline.BenSurf_H.Value - pline.BenDepth.Value, 3);
                            }
                            if (pline.EndSurf_H != null && pline.EndDepth != null)
                            {
                                endH = Math.Round(pline.EndSurf_H.Value - pline.EndDepth.Value, 3);
                            }
                        }

                        // CAD X comes from the record's Y value and CAD Y from its X value; every
                        // method here uses the same swap.
                        Point3d pointStart = new Point3d(pline.BenY.Value, pline.BenX.Value, benH);
                        Point3d pointEnd = new Point3d(pline.EndY.Value, pline.EndX.Value, endH);

                        // The 3D midpoint anchors the note text, the explanation text and the flow
                        // block.
                        Point3d GxLineMpoint = new Point3d((pointStart.X + pointEnd.X) / 2, (pointStart.Y + pointEnd.Y) / 2, (pointStart.Z + pointEnd.Z) / 2);

                        //绘制管线
                        Line objPipeLine = new Line(pointStart, pointEnd);
                        // The layer is set before appending. The line must be in the database
                        // before CreateExtensionDictionary can be called on it below.
                        objPipeLine.LayerId = plineLayerObjId;
                        objIdPipeLine = btr.AppendEntity(objPipeLine);

                        #region 扩展属性

                        //管线扩展属性
                        try
                        {
                            string topNote = pline.NoteTextString;
                            // A null Belong is replaced by an empty string on the record so the
                            // Contains tests cannot throw, and the record keeps that empty string
                            // when serialised.
                            pline.Belong = pline.Belong == null ? "" : pline.Belong;
                            // When the owner contains any of these keywords, the owner is appended
                            // to the note after a space. This topNote goes only into XData; the
                            // drawn note uses NoteTextString.
                            if (pline.Belong.Contains("电信") ||
                                pline.Belong.Contains("交通") ||
                                pline.Belong.Contains("移动") ||
                                pline.Belong.Contains("联通") ||
                                pline.Belong.Contains("铁通") ||
                                pline.Belong.Contains("网通") ||
                                pline.Belong.Contains("盈通") ||
                                pline.Belong.Contains("吉通") ||
                                pline.Belong.Contains("数码") ||
                                pline.Belong.Contains("有线") ||
                                pline.Belong.Contains("电视") ||
                                pline.Belong.Contains("监控") ||
                                pline.Belong.Contains("视频") ||
                                pline.Belong.Contains("宽带") ||
                                pline.Belong.Contains("军用") ||
                                pline.Belong.Contains("部队") || pline.Belong.Contains("联合"))
                            {
                                topNote = topNote + " " + pline.Belong;
                            }
                            // Depths are stored as text with two decimals, or as "0.00" when
                            // missing. Example: 1.5 becomes "1.50".
                            string strBenDepth = "0.00";
                            if (pline.BenDepth != null)
                            {
                                strBenDepth = ((double)pline.BenDepth).ToString("0.00");
                            }
                            string strEndDepth = "0.00";
                            if (pline.EndDepth != null)
                            {
                                strEndDepth = ((double)pline.EndDepth).ToString("0.00");
                            }

                            // Opened for write because every application name used in the XData
                            // must be registered before it is assigned.
                            RegAppTable ratb = ta.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                            // Each application-name group is followed by its strings: record id,
                            // start point number, end point number, the search key and a fixed
                            // explanation name. The search-key group carries the note, the start
                            // depth and the end depth. GetPlineLine with point numbers filters on
                            // the first three names.
                            List<TypedValue> extPipeLineDataList = new List<TypedValue>
                               {
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.Id.ToString()),              new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Id编号"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.BenExpNum),                  new TypedValue((int)DxfCode.ExtendedDataAsciiString, "起点"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.EndExpNum),                  new TypedValue((int)DxfCode.ExtendedDataAsciiString, "终点"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, Com.ComApplication.SerchKeyString),new TypedValue((int)DxfCode.ExtendedDataAsciiString, topNote),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, strBenDepth),                      new TypedValue((int)DxfCode.ExtendedDataAsciiString, strEndDepth),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "管线说明"),                         new TypedValue((int)DxfCode.ExtendedDataAsciiString, pline.Explain),
                               };

                            //新建一个AppId;
                            foreach (TypedValue item in extPipeLineDataList)
                            {
                                // Names not yet in the registered application table are added
                                // there, since XData naming an unregistered application cannot be
                                // assigned.
                                if (item.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                {
                                    string appName = item.Value.ToString();
                                    if (!ratb.Has(appName))
                                    {
                                        RegAppTableRecord ratbr = new RegAppTableRecord();
                                        ratbr.Name = appName;
                                        ratb.Add(ratbr);
                                        ta.AddNewlyCreatedDBObject(ratbr, true);
                                    }
                                }
                            }
                            // XData is assigned only after the registration loop, as required.
                            ResultBuffer rb = new ResultBuffer(extPipeLineDataList.ToArray());
                            objPipeLine.XData = rb;
                        }
                        catch (Exception ex)
                        {
                            // A failure here leaves the line without XData, but drawing goes on.
                            string err = ex.Message;
                        }

                        // The Xrecord holds one Text value: the whole record as JSON passed
                        // through Encrypto. GetPipePlineEntity reads the first value back and
                        // reverses both steps, so the two must stay in step.
                        Xrecord dicdata = new Xrecord();
                        ResultBuffer dicvalrbf = new ResultBuffer();

                        string strPipeLineInfo = Com.Function.JsonClass.ObjectToJSON(pline);
                        Com.Function.SymmetricMethod smethod = new Com.Function.SymmetricMethod();

                        dicvalrbf.Add(new TypedValue((int)DxfCode.Text, smethod.Encrypto(strPipeLineInfo)));//写入字段

                        dicdata.Data = dicvalrbf;
                        // This requires the line to be database-resident, which the AppendEntity
                        // above ensures.
                        objPipeLine.CreateExtensionDictionary();
                        DBDictionary objDict = ta.GetObject(objPipeLine.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                        // Stored under the search key, the same key that GetPipePlineEntity and
                        // the selection methods look up.
                        objDict.SetAt(strSerchKeyString, dicdata);
                        ta.AddNewlyCreatedDBObject(dicdata, true);
                        // The Xrecord and line are registered with the transaction only after the
                        // dictionary entry is set, so they commit or roll back together with it.
                        ta.AddNewlyCreatedDBObject(objPipeLine, true);

                        #endregion

                        #region 处理管线的显示样式

                        //给水管虚线
                        if (param.IsGxSC)
                        {
                            // Codes are upper-cased and trimmed, so "12z " and "12Z" both end in
                            // Z.
                            string benPointCode = pline.BenExpNum.ToUpper().Trim();
                            string endPointCode = pline.EndExpNum.ToUpper().Trim();
                            bool isNullLineType = false;
                            // A Z or Y as the last character of either point number gives the line
                            // the no-dash pipe line type and passes that choice on to the jacking
                            // polyline.
                            if (benPointCode.Substring(benPointCode.Length - 1, 1) == "Z" ||
                                benPointCode.Substring(benPointCode.Length - 1, 1) == "Y" ||
                                endPointCode.Substring(endPointCode.Length - 1, 1) == "Z" ||
                                endPointCode.Substring(endPointCode.Length - 1, 1) == "Y"
                                )
                            {
                                objPipeLine.LinetypeId = NullPipeLineTypeObjId;
                                isNullLineType = true;
                            }

                            // A jacking remark at either end adds a wide polyline over the pipe.
                            // Its width is the first diameter in D_S, in millimetres divided by
                            // 1000.
                            if (pline.BenRemark.Contains("顶管") || pline.EndRemark.Contains("顶管"))
                            {
                                double douPipeWidth = 0;
                                // Examples: "600" gives 0.6. "800X600" finds X at index 3 and uses
                                // "800", giving 0.8. D_S with X at position 0, or with no number,
                                // leaves 0.
                                if (Com.ExpandMethod.StringExpand.IsNumber(pline.D_S))
                                {
                                    douPipeWidth = Convert.ToDouble(pline.D_S) / 1000;
                                }
                                else
                                {
                                    int nindex = pline.D_S.ToUpper().IndexOf("X");
                                    if (nindex > 0)
                                    {
                                        string dindex = pline.D_S.Substring(0, nindex).Trim();
                                        if (Com.ExpandMethod.StringExpand.IsNumber(dindex))
                                        {
                                            douPipeWidth = Convert.ToDouble(dindex) / 1000;
                                        }
                                    }
                                }

                                // Drawn through CreatePolylineDG's own transaction; the value it
                                // returns is not used.
                                CreatePolylineDG(plineLayerObjId, pline, isNullLineType, douPipeWidth);
                            }
                        }

                        //按照位置绘制埋深
                        if (param.IsDrawDeep)
                        {
                            // Depth and elevation labels are delegated to CADPipeText with the
                            // shared text style and OtherTextHeight.
                            CADPipeText.CreatePipeDeepText(pline, deepTextLayerObjId, textStyleObjId, param.OtherTextHeight, true);
                        }

                        //按照位置绘制高程
                        if (param.IsDrawGD)
                        {
                            CADPipeText.CreatePipeGDText(pline, gdTextStyleObjId, textStyleObjId, param.OtherTextHeight, true);
                        }

                        //按照位置绘制文字注记
                        if (param.IsDrawNoteText)
                        {
                            // The note uses the 3D midpoint computed above; its offset, length
                            // check and map-mode text are handled in CreatePipeNoteText.
                            CreatePipeNoteText(ta, btr, param, textStyleObjId, strSerchKeyString, noteLayerObjId, pline, GxLineMpoint);
                        }

                        //管线说明
                        if (param.IsDrawPlineExplain && !string.IsNullOrEmpty(pline.Explain))
                        {
                            // The angle uses flat points, and GetLineAngleJust keeps the text from
                            // reading upside down.
                            Point3d ptPipeStart = new Point3d(pline.BenY.Value, pline.BenX.Value, 0);
                            Point3d ptPipeEnd = new Point3d(pline.EndY.Value, pline.EndX.Value, 0);
                            //判断小于零度时候，自动旋转180度导致文字上下颠倒的问题
                            double douAngle = CADFunction.GetLineAngleJust(ptPipeStart, ptPipeEnd);

                            // 0.25 is the perpendicular offset from the midpoint to the text.
                            // Example: for a horizontal pipe the angle is 0, so the text sits at
                            // (x, y + 0.25).
                            double douDistToLine = 0.25;//顶部三行字
                            Point3d notePoint = new Point3d(
                                   GxLineMpoint.X + douDistToLine * Math.Cos(douAngle + System.Math.PI / 2),
                                   GxLineMpoint.Y + douDistToLine * Math.Sin(douAngle + System.Math.PI / 2),
                                   GxLineMpoint.Z
                                   );
                            // Centre alignment needs Position and AlignmentPoint set to the same
                            // point.
                            DBText DBTextObj = new DBText();
                            DBTextObj.TextString = pline.Explain;
                            DBTextObj.Position = notePoint;
                            DBTextObj.Height = param.DHTextHeight;
                            DBTextObj.Rotation = douAngle;
                            DBTextObj.HorizontalMode = TextHorizontalMode.TextCenter;
                            DBTextObj.AlignmentPoint = notePoint;
                            DBTextObj.LayerId = explainLayerObjId;
                            DBTextObj.TextStyleId = textStyleObjId;
                            DBTextObj.WidthFactor = param.DHTextWidthFactor;
                            btr.AppendEntity(DBTextObj);

                            //扩展属性
                            try
                            {
                                // Same registration rule as the pipe XData, with a fixed
                                // point-explanation application name in place of the search key.
                                RegAppTable ratb = ta.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                                List<TypedValue> extDataList = new List<TypedValue>
                               {
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.Id.ToString()),     new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Id编号"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.BenExpNum),         new TypedValue((int)DxfCode.ExtendedDataAsciiString, "起点"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, pline.EndExpNum),         new TypedValue((int)DxfCode.ExtendedDataAsciiString, "终点"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "管点说明"),                new TypedValue((int)DxfCode.ExtendedDataAsciiString, pline.Explain),
                               };

                                //新建一个AppId;
                                foreach (TypedValue item in extDataList)
                                {
                                    if (item.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                    {
                                        string appName = item.Value.ToString();
                                        if (!ratb.Has(appName))
                                        {
                                            RegAppTableRecord ratbr = new RegAppTableRecord();
                                            ratbr.Name = appName;
                                            ratb.Add(ratbr);
                                            ta.AddNewlyCreatedDBObject(ratbr, true);
                                        }
                                    }
                                }
                                ResultBuffer rb = new ResultBuffer(extDataList.ToArray());
                                DBTextObj.XData = rb;
                            }
                            catch (Exception ex)
                            {
                                string err = ex.Message;
                            }
                            // The text is registered with the transaction after its XData step,
                            // whether that step succeeded or not.
                            ta.AddNewlyCreatedDBObject(DBTextObj, true);
                        }

                        //设置虚线管线线型
                        if (pline.LinetypeName == "虚线")
                        {
                            // Dashed records get the no-dash line type here, but a line type
                            // assigned later in this method replaces it.
                            objPipeLine.LinetypeId = NullPipeLineTypeObjId;
                        }

                        bool chkReverse = true;
                        // Line.Angle lies in [0, 2π), measured from the X axis. For example, a
                        // line running toward negative X has angle π and makes chkReverse false.
                        double douPipeAngle = objPipeLine.Angle;//管段角度
                        // chkReverse is false for angles in (π/2, 3π/2], the left-pointing half,
                        // so the line type text is turned to read upright; it feeds the line type
                        // cache keys and the text direction passed to the line type builders.
                        if ((Math.PI / 2 < douPipeAngle && douPipeAngle < Math.PI) || (Math.PI <= douPipeAngle && douPipeAngle <= (Math.PI * 3 / 2)))
                        {
                            chkReverse = false;
                        }
                        // The text shown inside composite line types; it is also part of the cache
                        // keys.
                        string textLineTypeName = pline.LineTypeText;
                        //排水管需要比较特殊处理
                        string typeName = Com.Configure.SystemConfigure.GetPipeMinTypeName(pline.BenExpNum);
                        // This is a substring test against one joined string, so any contiguous
                        // part of it, such as a single category name, counts as drainage.
                        if (!string.IsNullOrWhiteSpace(typeName) && "排水雨水污水雨污合流".Contains(typeName))
                        {
                            // IsTakeModifyLineStyle enables line-type replacement; without it the
                            // line keeps any line type set above.
                            if (param.IsTakeModifyLineStyle)//修改管线
                            {
                                try
                                {
                                    if (param.IsDrawSsDx)
                                    {
                                        // The key joins the text and the direction flag, so text T
                                        // with false gives "TFalse". Each text and direction pair
                                        // is built once per instance and then reused.
                                        string strKey = textLineTypeName + chkReverse;
                                        if (!dicPsLineTypes.ContainsKey(strKey))
                                        {
                                            ObjectId lineTypeId = CADEntity.CADLineTypeTable.CreatePsLineType(textLineTypeName, chkReverse, ObjIdDrainLineFont, ObjIdLineTypeFont);
                                            dicPsLineTypes.Add(strKey, lineTypeId);
                                        }
                                        if (dicPsLineTypes.ContainsKey(strKey))
                                        {
                                            objPipeLine.LinetypeId = dicPsLineTypes[strKey];
                                        }
                                    }
                                    else
                                    {
                                        // The constructor's id is reused, and it is rebuilt only
                                        // while still Null.
                                        if (PsLineStyleObjId == ObjectId.Null)
                                        {
                                            PsLineStyleObjId = CADEntity.CADLineTypeTable.CreateDrainLineType();//排水线型
                                        }
                                        objPipeLine.LinetypeId = PsLineStyleObjId;//排水线型
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // On any failure the plain drainage line type is rebuilt and
                                    // applied, so a drainage pipe still ends up with a drainage
                                    // line type.
                                    string err = ex.Message;
                                    PsLineStyleObjId = CADEntity.CADLineTypeTable.CreateDrainLineType();//排水线型
                                    objPipeLine.LinetypeId = PsLineStyleObjId;//排水线型
                                }
                            }
                            // The flow symbol is drawn only for pipes longer than 1 unit.
                            if (param.IsDrawPSFlow)//是否创建排水流量
                            {
                                if (pline.Length > 1)
                                {
                                    // SLX is used unless map mode selects a QLX or GLX variant.
                                    string blockname = "SLX";
                                    ObjectId blockobj;
                                    //分雨污排水设置
                                    if (param.IsGzSzPsMap)
                                    {
                                        bool isLeftPointing = false;
                                        // isLeftPointing is true when the angle falls in (π/2, 3π/2], the
                                        // left-pointing half, and selects the "_1" variant of the
                                        // flow block.
                                        if ((Math.PI / 2 < douPipeAngle && douPipeAngle <= Math.PI) || ((Math.PI) < douPipeAngle && douPipeAngle <= (Math.PI * 3 / 2)))
                                        {
                                            isLeftPointing = true;
                                        }
                                        // && binds tighter than ||, so this reads: option on and
                                        // Width at least GdQBGj with a numeric D_S, or option on
                                        // and Width at least GqQBKd with an X in D_S. Those pipes
                                        // get the QLX symbols, all others GLX. The double-line
                                        // test below uses the same expression.
                                        if (param.IsDrawGdQB && pline.Width >= param.GdQBGj && Com.ExpandMethod.StringExpand.IsNumber(pline.D_S) || param.IsDrawGqQB && pline.Width >= param.GqQBKd && pline.D_S.ToUpper().Contains("X"))//石墨标、光泉标注
                                        {
                                            if (isLeftPointing)
                                            {
                                                blockname = "QLX_1";
                                            }
                                            else
                                            {
                                                blockname = "QLX_2";
                                            }
                                        }
                                        else
                                        {
                                            if (isLeftPointing)
                                            {
                                                blockname = "GLX_1";
                                            }
                                            else
                                            {
                                                blockname = "GLX_2";
                                            }
                                        }
                                    }

                                    // An existing block definition is reused; otherwise InsertFile
                                    // loads it from the standard's block folder.
                                    if (bt.Has(blockname))
                                    {
                                        blockobj = bt[blockname];
                                    }
                                    else
                                    {
                                        blockobj = InsertFile(blockname); //图块文件
                                    }

                                    // When the block drawing is missing or fails to load,
                                    // InsertFile returns Null and no symbol is drawn.
                                    if (blockobj != ObjectId.Null)
                                    {
                                        // Placed at the 3D midpoint, rotated to the pipe and
                                        // scaled uniformly in X and Y by BlockScaleFactors.
                                        BlockReference blockrf = new BlockReference(GxLineMpoint, blockobj);
                                        blockrf.Rotation = objPipeLine.Angle;
                                        blockrf.ScaleFactors = new Scale3d(param.BlockScaleFactors, param.BlockScaleFactors, 1);
                                        blockrf.LayerId = noteLayerObjId;//从管线图层中移到标注图层

                                        // 256 means ByLayer. In map mode the colour follows
                                        // GetSzPsGqColor, and the pipe line takes the same colour,
                                        // so the line's colour changes only when a flow block is
                                        // drawn.
                                        int colorIndex = 256;
                                        if (param.IsGzSzPsMap)
                                        {
                                            colorIndex = GetSzPsGqColor(pline.D_S, pline.Buried, pline.Remark);
                                        }
                                        blockrf.ColorIndex = colorIndex;
                                        objPipeLine.ColorIndex = colorIndex;
                                        btr.AppendEntity(blockrf);
                                        ta.AddNewlyCreatedDBObject(blockrf, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (param.IsTakeModifyLineStyle)//修改管线
                            {
                                if (param.IsDrawSsDx)
                                {
                                    try
                                    {
                                        string strKey = string.Empty;
                                        // A dashed record, or one with zero cables or zero used
                                        // holes, gets the variant without dashes. That variant is
                                        // cached under its own key, with the dashed name inserted
                                        // between the text and the flag.
                                        if (pline.LinetypeName == "虚线" || (pline.CabNum != null && pline.CabNum.Value == 0) || (pline.UsedHole != null && pline.UsedHole.Value == 0))
                                        {
                                            strKey = textLineTypeName + "虚线" + chkReverse;
                                            if (!dicLineTypes.ContainsKey(strKey))
                                            {
                                                ObjectId lineTypeId = CADEntity.CADLineTypeTable.CreateNullPipeComplexLineType(textLineTypeName, chkReverse, ObjIdLineTypeFont);//去掉虚线
                                                dicLineTypes.Add(strKey, lineTypeId);
                                            }
                                        }
                                        else
                                        {
                                            strKey = textLineTypeName + chkReverse;
                                            if (!dicLineTypes.ContainsKey(strKey))
                                            {
                                                ObjectId lineTypeId = CADEntity.CADLineTypeTable.CreateComplexLineType(textLineTypeName, chkReverse, ObjIdLineTypeFont);
                                                dicLineTypes.Add(strKey, lineTypeId);
                                            }
                                        }
                                        // Errors from the builders are caught below, leaving the
                                        // line's current line type in place.
                                        if (dicLineTypes.ContainsKey(strKey))
                                        {
                                            objPipeLine.LinetypeId = dicLineTypes[strKey];
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string err = ex.Message;
                                    }
                                }
                            }
                        }

                        #endregion

                        #region 双线管

                        //双线管线绘制
                        if (param.IsDrawGdQB && pline.Width >= param.GdQBGj && Com.ExpandMethod.StringExpand.IsNumber(pline.D_S) || param.IsDrawGqQB && pline.Width >= param.GqQBKd && pline.D_S.ToUpper().Contains("X"))//石墨标、光泉标注
                        {
                            // Half the width goes on each side. Example: width 1.2 on a pipe at
                            // angle 0 puts the outlines 0.6 below and 0.6 above the centre line.
                            double douWidth = pline.Width / 2;
                            double douAngle = objPipeLine.Angle;//管段角度
                            // One side uses angle minus π/2 and the other angle plus π/2; each end
                            // keeps its own elevation.
                            Point3d ps1 = new Point3d(pointStart.X + douWidth * Math.Cos(douAngle - System.Math.PI / 2), pointStart.Y + douWidth * Math.Sin(douAngle - System.Math.PI / 2), pointStart.Z);
                            Point3d pe1 = new Point3d(pointEnd.X + douWidth * Math.Cos(douAngle - System.Math.PI / 2), pointEnd.Y + douWidth * Math.Sin(douAngle - System.Math.PI / 2), pointEnd.Z);
                            Line objSJLine = new Line(ps1, pe1);
                            // Outlines go on the note layer, take the pipe's colour index as set
                            // at this point and use the no-dash line type.
                            objSJLine.LayerId = noteLayerObjId;
                            objSJLine.ColorIndex = objPipeLine.ColorIndex;
                            objSJLine.LinetypeId = NullPipeLineTypeObjId;
                            btr.AppendEntity(objSJLine);
                            ta.AddNewlyCreatedDBObject(objSJLine, true);

                            Point3d ps2 = new Point3d(pointStart.X + douWidth * Math.Cos(douAngle + System.Math.PI / 2), pointStart.Y + douWidth * Math.Sin(douAngle + System.Math.PI / 2), pointStart.Z);
                            Point3d pe2 = new Point3d(pointEnd.X + douWidth * Math.Cos(douAngle + System.Math.PI / 2), pointEnd.Y + douWidth * Math.Sin(douAngle + System.Math.PI / 2), pointEnd.Z);
                            Line objSJLineT = new Line(ps2, pe2);
                            objSJLineT.LayerId = noteLayerObjId;
                            objSJLineT.ColorIndex = objPipeLine.ColorIndex;
                            objSJLineT.LinetypeId = NullPipeLineTypeObjId;
                            btr.AppendEntity(objSJLineT);
                            ta.AddNewlyCreatedDBObject(objSJLineT, true);
                        }
                        #endregion

                    }
                    catch (Exception ex)
                    {
                        string err = ex.Message;
                    }
                }
            }
            // Null if the record was skipped, otherwise the pipe line's id.
            return objIdPipeLine;
        }

        /// <summary>
        /// 在模型空间中插入文件
        /// </summary>
        /// <param name="strBlockName">图块名</param>
        /// <returns>图块ID</returns>
        public ObjectId InsertFile(string strBlockName)
        {
            // Stays Null unless the drawing exists and inserts without error.
            ObjectId objBlockId = ObjectId.Null;
            // The path is the system path, the standard name, the fixed block folder, and the
            // block name with .dwg.
            string strDwgPath = Com.ComApplication.SysPathString() + "\\" + strPipeStandardName + "\\管线点图块文件\\" + strBlockName + ".dwg";
            if (strDwgPath != "" && File.Exists(strDwgPath))
            {
                try
                {
                    /*********块的插入部分***********/
                    Database blockDatabase = new Database(false, true);
                    // Read with shared read access into a database created with no default
                    // contents and no document.
                    blockDatabase.ReadDwgFile(strDwgPath, FileShare.Read, true, null);
                    // CloseInput(true) loads everything and releases the file before the insert.
                    blockDatabase.CloseInput(true);
                    // Insert copies the drawing into the working database as a block definition
                    // named strBlockName and returns that block's id, which CeaterPline uses for
                    // the BlockReference.
                    objBlockId = HostApplicationServices.WorkingDatabase.Insert(strBlockName, blockDatabase, true);
                    blockDatabase.Dispose();
                }
                catch (Exception)
                {
                    // Any load failure is reported to the caller as Null.
                    objBlockId = ObjectId.Null;
                }
            }
            return objBlockId;
        }

        /// <summary>
        /// 根据深浅，杆圈确定管线图元颜色
        /// </summary>
        /// <param name="strD_S"></param>
        /// <param name="strBuried"></param>
        /// <param name="strRemark"></param>
        public static int GetSzPsGqColor(string strD_S, string strBuried, string strRemark)
        {
            // 256 means ByLayer, which is returned for round sections.
            int i = 256;//默认颜色
            // An X in D_S marks a box section, such as "1000X800".
            if (strD_S.ToUpper().Contains("X"))//方形的排水管
            {
                // Box sections whose remark or burial field mentions an open ditch or channel get
                // index 4, others get 5. Example: "1000X800" with an open-channel remark gives 4.
                if (strRemark.Contains("明沟") || strRemark.Contains("明渠") || strBuried.Contains("明沟") || strBuried.Contains("明渠"))
                {
                    i = 4;//青色
                }
                else
                {
                    i = 5;//蓝色
                }
            }
            return i;
        }

        /// <summary>
        /// 根据3点获取管点文字注记标注
        /// </summary>
        /// <param name="btr"></param>
        /// <param name="param"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="entPipePline"></param>
        public static void CreatePipeNoteText(Transaction ta, BlockTableRecord btr, CADParameter param, ObjectId textStyleObjId, Com.Entity.Pipe.EntPipePline entPipePline)
        {
            // The note layer is created from the record's name and colour before the coordinate
            // check, so it exists even when no text is drawn.
            ObjectId noteLayerObjId = CADEntity.CADLayer.CreateLayer(entPipePline.NoteLayerName, entPipePline.LayerColor);
            if (entPipePline.BenX != null && entPipePline.BenY != null && entPipePline.BenSurf_H != null && entPipePline.EndX != null && entPipePline.EndY != null && entPipePline.EndSurf_H != null)
            {
                // The midpoint Z averages the surface heights, not depth-adjusted elevations.
                Point3d GxLineMpoint = new Point3d((entPipePline.BenY.Value + entPipePline.EndY.Value) / 2, (entPipePline.BenX.Value + entPipePline.EndX.Value) / 2, (entPipePline.BenSurf_H.Value + entPipePline.EndSurf_H.Value) / 2);
                CreatePipeNoteText(ta, btr, param, textStyleObjId, Com.ComApplication.SerchKeyString, noteLayerObjId, entPipePline, GxLineMpoint);
            }
        }

        /// <summary>
        /// 根据3点获取管点文字注记标注
        /// </summary>
        /// <param name="btr"></param>
        /// <param name="param"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="strSerchKeyString"></param>
        /// <param name="noteLayerObjId"></param>
        /// <param name="entPipePline"></param>
        /// <param name="GxLineMpoint"></param>
        public static void CreatePipeNoteText(Transaction ta, BlockTableRecord btr, CADParameter param, ObjectId textStyleObjId, string strSerchKeyString, ObjectId noteLayerObjId, Com.Entity.Pipe.EntPipePline entPipePline, Point3d GxLineMpoint)
        {
            // Without note text nothing is drawn.
            string strPipeNoteText = entPipePline.NoteTextString;
            if (string.IsNullOrEmpty(strPipeNoteText))
            {
                return;
            }

            if (param.IsGzSzPsMap)
            {
                int i;

                // Map mode rewrites the note. An integer D_S becomes D followed by the number, so
                // "600" gives "D600".
                if (int.TryParse(entPipePline.D_S, out i))
                {
                    strPipeNoteText = "D" + i.ToString();
                }
                else
                {
                    if (entPipePline.D_S.ToUpper().Contains("X"))
                    {
                        string strWidth = entPipePline.Width.ToString("0.0");
                        // (Width*100) % 10 is non-zero when a second decimal digit is present.
                        // Example: 1.25 gives 125 % 10 = 5, so "1.25"; 1.2 gives 120 % 10 = 0, so
                        // "1.2".
                        if (((entPipePline.Width) * 100) % 10 != 0)
                        {
                            strWidth = entPipePline.Width.ToString("0.00");
                        }

                        string strHeight = entPipePline.Height.ToString("0.0");
                        if (((entPipePline.Height) * 100) % 10 != 0)
                        {
                            strHeight = entPipePline.Height.ToString("0.00");
                        }

                        // Width and height are joined with an asterisk. A prefix then shows
                        // whether the remark or burial field mentions an open ditch or channel.
                        strPipeNoteText = strWidth + "*" + strHeight;
                        if (entPipePline.Remark.Contains("明沟") || entPipePline.Remark.Contains("明渠") || entPipePline.Buried.Contains("明沟") || entPipePline.Buried.Contains("明渠"))
                        {
                            strPipeNoteText = "明渠" + strPipeNoteText;
                        }
                        else
                        {
                            strPipeNoteText = "暗渠" + strPipeNoteText;
                        }
                    }
                }
            }

            // The angle comes from flat start and end points, turned by GetLineAngleJust so the
            // text does not read upside down.
            double douAngle = CADFunction.GetLineAngleJust(new Point3d(entPipePline.BenY.Value, entPipePline.BenX.Value, 0), new Point3d(entPipePline.EndY.Value, entPipePline.EndX.Value, 0));
            double douDistToLine = 0.25; //顶部三行字
            // The default position is 0.25 to the left of the pipe direction from the midpoint,
            // the same offset the explanation text uses.
            Point3d notePoint = new Point3d(
                GxLineMpoint.X + douDistToLine * Math.Cos(douAngle + System.Math.PI / 2), GxLineMpoint.Y + douDistToLine * Math.Sin(douAngle + System.Math.PI / 2), GxLineMpoint.Z);

            //固定坐标,顶部三行字
            if (param.IsFHNoteCoor)
            {
                // In fixed-coordinate mode, a record without stored note coordinates gets no note
                // at all.
                if (entPipePline.NoteX == null || entPipePline.NoteY == null)
                {
                    return;
                }

                // Stored note coordinates use the same axis swap as pipe coordinates; Z averages
                // the surface heights.
                notePoint = new Point3d(entPipePline.NoteY.Value, entPipePline.NoteX.Value, (entPipePline.BenSurf_H.Value + entPipePline.EndSurf_H.Value) / 2);
            }
            double douHeight = param.NoteTextHeight;
            double WidthFactor = param.NoteWidthFactor;

            // The rendered length of the text at this height, style and width factor.
            double textLength = CADFunction.GetStringLenght(strPipeNoteText, douHeight, textStyleObjId, WidthFactor);

            // The text is drawn only when the pipe is longer than it, unless the length check is
            // switched off.
            if (entPipePline.Length > textLength || !param.IsAccordingToPipeLenghtDrawText)
            {
                DBText DBTextObj = new DBText();
                DBTextObj.TextString = strPipeNoteText;
                DBTextObj.Position = notePoint;
                DBTextObj.Height = douHeight;
                DBTextObj.Rotation = douAngle;
                DBTextObj.HorizontalMode = TextHorizontalMode.TextCenter;
                DBTextObj.AlignmentPoint = notePoint;
                DBTextObj.LayerId = noteLayerObjId;

                //根据需要是否可以绘制排水管线颜色
                if (param.IsGzSzPsMap)
                {
                    // Map mode colours box sections through GetSzPsGqColor; other text keeps
                    // ByLayer.
                    DBTextObj.ColorIndex = GetSzPsGqColor(entPipePline.D_S, entPipePline.Buried, entPipePline.Remark);
                }

                //新建文字样式并创建文字样式ID
                DBTextObj.TextStyleId = textStyleObjId;
                DBTextObj.WidthFactor = WidthFactor;
                btr.AppendEntity(DBTextObj);

                //扩展属性
                Xrecord dicdata = new Xrecord();
                ResultBuffer dicvalrbf = new ResultBuffer();

                // The Xrecord links the text back to its pipe by start and end point numbers, with
                // a placeholder when a number is empty.
                dicvalrbf.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(entPipePline.BenExpNum) ? "空" : entPipePline.BenExpNum));
                dicvalrbf.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(entPipePline.EndExpNum) ? "空" : entPipePline.EndExpNum));

                dicdata.Data = dicvalrbf;
                DBTextObj.CreateExtensionDictionary();
                DBDictionary objDict = ta.GetObject(DBTextObj.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                // Stored under the search key; the text itself is registered with the transaction
                // only after this.
                objDict.SetAt(strSerchKeyString, dicdata);
                ta.AddNewlyCreatedDBObject(dicdata, true);
                ta.AddNewlyCreatedDBObject(DBTextObj, true);
            }
        }

        /// <summary>
        /// 绘制顶管管线
        /// </summary>
        /// <param name="plineLayerObjId"></param>
        /// <param name="pline"></param>
        /// <param name="isNullLineType"></param>
        /// <param name="douWidth"></param>
        /// <returns></returns>
        private ObjectId CreatePolylineDG(ObjectId plineLayerObjId, Com.Entity.Pipe.EntPipePline pline, bool isNullLineType, double douWidth)
        {
            // Locks the document again and starts another transaction on the working database
            // instead of using the caller's.
            Database db = HostApplicationServices.WorkingDatabase;
            using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction ta = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)ta.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
                    BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    Polyline polyline = new Polyline();
                    // Two vertices at zero elevation with the usual axis swap; per-vertex widths
                    // are 0 until ConstantWidth applies douWidth.
                    polyline.AddVertexAt(0, new Point2d(pline.BenY.Value, pline.BenX.Value), 0, 0, 0);
                    polyline.AddVertexAt(1, new Point2d(pline.EndY.Value, pline.EndX.Value), 0, 0, 0);
                    //加入块表记录，返回线的Id
                    ObjectId dotObjectId = btr.AppendEntity(polyline);
                    ta.AddNewlyCreatedDBObject(polyline, true);// 加入事务管理
                    polyline.LayerId = plineLayerObjId;
                    polyline.ColorIndex = 256;
                    polyline.Closed = false;
                    polyline.ConstantWidth = douWidth;
                    // The name is set first and then the id, so the final line type is the no-dash
                    // pipe line type.
                    if (isNullLineType)
                    {
                        polyline.Linetype = "2_1";
                        polyline.LinetypeId = NullPipeLineTypeObjId;
                    }
                    // This commit covers only the polyline.
                    ta.Commit();
                }
            }
            // Returns the layer id it was given, not the polyline's; CeaterPline ignores the
            // value.
            return plineLayerObjId;
        }

        /// <summary>
        /// 输出管线长度
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="GxZJHeight"></param>
        /// <param name="chkGxLenght"></param>
        /// <param name="chkZjFhCoor"></param>
        /// <param name="db"></param>
        /// <param name="strModelName"></param>
        public static ObjectId CreateGXLenght(Com.Entity.Pipe.EntPipePline pline, ObjectId textStyleObjId, double GxZJHeight, bool chkGxLenght, bool chkZjFhCoor, Database db, string strModelName = "")
        {
            // A default ObjectId, which is Null, is returned when no text is drawn.
            ObjectId objid = new ObjectId();
            double douAngle = CADFunction.GetLineAngleJust(new Point3d((double)pline.BenY, (double)pline.BenX, 0),
                new Point3d((double)pline.EndY, (double)pline.EndX, 0));
            Point3d ptEntMSGx;
            // Fixed-coordinate mode applies only when NoteH is positive, and NoteH then replaces
            // the computed angle. Both stored coordinates must be positive, or nothing is drawn.
            if (chkZjFhCoor && pline.NoteH > 0)
            {
                if (pline.NoteX > 0 && pline.NoteY > 0)
                {
                    ptEntMSGx = new Point3d((double)pline.NoteY, (double)pline.NoteX, ((double)pline.BenSurf_H + (double)pline.EndSurf_H) / 2);
                    douAngle = pline.NoteH;
                }
                else
                {
                    return objid;
                }
            }
            else
            {
                double douDistToLine = 0.25;//顶部三行字
                // Otherwise the stored midpoint fields anchor the text, offset by 0.25 like the
                // other labels.
                Point3d GxLineMpoint = new Point3d(pline.MidY, pline.MidX, pline.MidSurf_H);
                ptEntMSGx = new Point3d(
                    GxLineMpoint.X + douDistToLine * Math.Cos(douAngle + System.Math.PI / 2),
                    GxLineMpoint.Y + douDistToLine * Math.Sin(douAngle + System.Math.PI / 2),
                    GxLineMpoint.Z);
            }

            // The length is the plan distance between the two points, to two decimals. Example:
            // points 3 apart in X and 4 apart in Y give "<type code> L:5.00M".
            string strPipeText = pline.GetPipeTypeCode + " L:" + Math.Sqrt(Math.Pow((double)pline.BenX - (double)pline.EndX, 2) + Math.Pow((double)pline.BenY - (double)pline.EndY, 2)).ToString("0.00") + "M";
            // When the model name contains any of the four listed place names, the type code is
            // dropped and the text reads "L=5.00M".
            if (strModelName.Contains("惠州") || strModelName.Contains("博罗") || strModelName.Contains("惠东") || strModelName.Contains("龙门"))
            {
                strPipeText = "L=" + Math.Sqrt(Math.Pow((double)pline.BenX - (double)pline.EndX, 2) + Math.Pow((double)pline.BenY - (double)pline.EndY, 2)).ToString("0.00") + "M";
            }

            if (strPipeText.Length > 0)
            {
                using (Transaction ta = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)ta.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    // The width factor is fixed at 0.8 for both measuring and drawing.
                    double widthFactor = 0.8;
                    double msTxtLen = CADFunction.GetStringLenght(strPipeText, GxZJHeight, textStyleObjId, widthFactor);
                    double dis = Math.Sqrt(Math.Pow((double)pline.BenX - (double)pline.EndX, 2) + Math.Pow((double)pline.BenY - (double)pline.EndY, 2));
                    // Same rule as notes: the text is drawn when the pipe is longer than it or
                    // when the check is off.
                    if (dis > msTxtLen || !chkGxLenght)
                    {
                        // Length labels get their own layer, named from the type code plus LEN and
                        // coloured with the record's colour.
                        ObjectId GxZJLayerId = CADEntity.CADLayer.CreateLayer(pline.GetPipeTypeCode + "LEN", pline.LayerColor);
                        DBText GxZJTxt = new DBText();
                        GxZJTxt.TextString = strPipeText;
                        GxZJTxt.Position = ptEntMSGx;
                        GxZJTxt.Height = GxZJHeight;
                        GxZJTxt.Rotation = douAngle;
                        GxZJTxt.HorizontalMode = TextHorizontalMode.TextCenter;
                        GxZJTxt.AlignmentPoint = ptEntMSGx;
                        GxZJTxt.LayerId = GxZJLayerId;
                        //新建文字样式并创建文字样式ID
                        GxZJTxt.TextStyleId = textStyleObjId;
                        GxZJTxt.WidthFactor = widthFactor;
                        objid = btr.AppendEntity(GxZJTxt);

                        // Same Xrecord link as pipe notes, but without the placeholder for empty
                        // numbers.
                        Xrecord dicdata = new Xrecord();
                        ResultBuffer dicvalrbf = new ResultBuffer();
                        dicvalrbf.Add(new TypedValue((int)DxfCode.Text, pline.BenExpNum));
                        dicvalrbf.Add(new TypedValue((int)DxfCode.Text, pline.EndExpNum));
                        dicdata.Data = dicvalrbf;
                        GxZJTxt.CreateExtensionDictionary();
                        DBDictionary objDict = ta.GetObject(GxZJTxt.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;
                        objDict.SetAt(Com.ComApplication.SerchKeyString, dicdata);
                        ta.AddNewlyCreatedDBObject(dicdata, true);
                        ta.AddNewlyCreatedDBObject(GxZJTxt, true);
                    }
                    ta.Commit();
                }
            }
            // The appended text's id, or Null when nothing was drawn.
            return objid;
        }

        /// <summary>
        /// 删除指定管线
        /// </summary>
        /// <param name="lineObjId"></param>
        public void DeletePline(object lineObjId)
        {
            // Anything other than a non-null, non-erased ObjectId is ignored.
            if (lineObjId is ObjectId)
            {
                ObjectId objid = (ObjectId)lineObjId;
                if (!objid.IsNull)
                {
                    using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        if (!objid.IsErased)
                        {
                            Database db = HostApplicationServices.WorkingDatabase;
                            using (Transaction ta = db.TransactionManager.StartTransaction())
                            {
                                BlockTable bt = (BlockTable)ta.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                                // The cast throws when the id is not a Line.
                                Line objLine = (Line)ta.GetObject(objid, OpenMode.ForWrite, false);
                                // Only the line is erased; labels, blocks and outlines drawn with
                                // it remain.
                                objLine.Erase();
                                ta.Commit();
                            }
                        }
                    }
                }
            }
        }

        #region 获取管线信息
        /// <summary>
        /// 获取管线扩展属性 输入管线属性线对象
        /// </summary>
        /// <param name="LineObject"></param>
        /// <returns></returns>
        public Com.Entity.Pipe.EntPipePline GetPipePlineEntity(Line LineObject)
        {
            // Wraps the transaction overload in its own transaction. Any failure is rethrown as an
            // exception with a fixed message, replacing the original one.
            Com.Entity.Pipe.EntPipePline pline = new Com.Entity.Pipe.EntPipePline();
            try
            {
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction ta = db.TransactionManager.StartTransaction())
                {
                    pline = GetPipePlineEntity(LineObject, ta);
                    ta.Commit();
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                // Callers can rely on this one message for any object that cannot be decoded.
                throw new Exception("您所选的对象没扩展属性！");
            }

            return pline;
        }

        /// <summary>
        /// Reuses the caller's transaction. The line must have an extension dictionary, and when
        /// the search key is absent an empty new record comes back.
        /// </summary>
        public Com.Entity.Pipe.EntPipePline GetPipePlineEntity(Line LineObject, Transaction trans)
        {
            Com.Entity.Pipe.EntPipePline pline = new Com.Entity.Pipe.EntPipePline();
            DBDictionary dict = (DBDictionary)trans.GetObject(LineObject.ExtensionDictionary, OpenMode.ForRead, false);
            if (dict.Contains(Com.ComApplication.SerchKeyString))
            {
                Xrecord xrecord = (Xrecord)trans.GetObject(dict.GetAt(Com.ComApplication.SerchKeyString), OpenMode.ForRead, false);

                ResultBuffer rb = xrecord.Data;
                TypedValue[] dataValues = rb.AsArray();
                if (dataValues.Length > 0)
                {
                    Com.Function.SymmetricMethod smethod = new Com.Function.SymmetricMethod();
                    // The reverse of CeaterPline: the first Xrecord value is decrypted and then
                    // deserialised into a record.
                    pline = Com.Function.JsonClass.JsonToObject<Com.Entity.Pipe.EntPipePline>(smethod.Decrypto(dataValues[0].Value.ToString()));
                }
            }
            return pline;
        }
        #endregion

        #region 调整管线

        /// <summary>
        /// 选择管点及数据
        /// </summary>
        /// <returns></returns>
        public Com.Entity.Pipe.EntPipePline GetPlineLine()
        {
            // Focus moves to the CAD window before the selection prompt.
            CADAppliction.SetCADFocus();
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Acap.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                #region 通过管线图层，选择
                TypedValue[] tvStart = new TypedValue[1];
                tvStart.SetValue(new TypedValue((int)DxfCode.Start, "Line"), 0);
                SelectionFilter sf = new SelectionFilter(tvStart);
                // Prompts the user, and only Lines pass the filter.
                PromptSelectionResult psr = ed.GetSelection(sf);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Line PipePlineObject = null;
                        bool isFound = false;
                        // The first picked Line with an extension dictionary wins. If none has
                        // one, PipePlineObject is left pointing at the last Line checked and isFound
                        // stays false.
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            PipePlineObject = trans.GetObject(id, OpenMode.ForRead) as Line;
                            if (PipePlineObject != null)
                            {
                                if (PipePlineObject.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }
                                isFound = true;
                                break;
                            }
                        }
                        if (isFound)
                        {
                            try
                            {
                                // The chosen line's id is stored in the shared
                                // CADAppliction.PlineObjectId for later commands.
                                CADAppliction.PlineObjectId = PipePlineObject.ObjectId;
                                return GetPipePlineEntity(PipePlineObject);
                            }
                            catch
                            {
                                // Any decoding failure becomes the fixed "no extended attributes"
                                // exception.
                                throw new Exception("您所选的对象没扩展属性！");
                            }
                        }
                        trans.Commit();
                    }
                }
                #endregion
            }
            // Null when the prompt is cancelled or no picked line has an extension dictionary.
            return null;
        }

        /// <summary>
        /// 根据管点编号获取连线信息
        /// </summary>
        /// <param name="strBenExpNum"></param>
        /// <param name="strEndExpNum"></param>
        /// <returns></returns>
        public Com.Entity.Pipe.EntPipePline GetPlineLine(string strBenExpNum, string strEndExpNum, Int64 logPipePlineId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Acap.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                #region 通过管线图层，选择
                // The filter names the start point number, end point number and record id, the
                // application names CeaterPline writes into each pipe line's XData.
                TypedValue[] tvStart = new TypedValue[4];
                tvStart.SetValue(new TypedValue((int)DxfCode.Start, "Line"), 0);
                tvStart.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, strBenExpNum), 1);
                tvStart.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, strEndExpNum), 2);
                tvStart.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, logPipePlineId.ToString()), 3);
                SelectionFilter sf = new SelectionFilter(tvStart);
                // SelectAll scans the whole drawing without prompting.
                PromptSelectionResult psr = ed.SelectAll(sf);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // Same pick rule as the prompting overload: the first Line with an
                        // extension dictionary wins.
                        Line PipePlineObject = null;
                        bool isFound = false;
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            PipePlineObject = trans.GetObject(id, OpenMode.ForRead) as Line;
                            if (PipePlineObject != null)
                            {
                                if (PipePlineObject.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }
                                isFound = true;
                                break;
                            }
                        }
                        if (isFound)
                        {
                            try
                            {
                                CADAppliction.PlineObjectId = PipePlineObject.ObjectId;
                                return GetPipePlineEntity(PipePlineObject);
                            }
                            catch
                            {
                                throw new Exception("您所选的对象没扩展属性！");
                            }
                        }
                        trans.Commit();
                    }
                }
                #endregion
            }
            return null;
        }

        #endregion

        #region 调整管线属性用-获取管线信息

        /// <summary>
        /// 选择管线并获取管线信息
        /// </summary>
        /// <returns></returns>
        public List<Com.Entity.Pipe.EntPipePline> GetPipePlines(bool isSelect_Point = true)
        {
            // Returns an empty list when selection fails or is cancelled.
            List<Com.Entity.Pipe.EntPipePline> pipeLines = new List<Com.Entity.Pipe.EntPipePline>();
            CADAppliction.SetCADFocus();
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Acap.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // 锁定文档
            using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    TypedValue[] datatype = new TypedValue[1];
                    datatype.SetValue(new TypedValue((int)DxfCode.Start, "Line"), 0);
                    SelectionFilter filter = new SelectionFilter(datatype);
                    PromptSelectionResult psr = null;
                    // True lets the user select lines directly. False asks for one polyline and
                    // selects the lines crossing the polygon formed by its vertices.
                    if (isSelect_Point)
                    {
                        psr = ed.GetSelection(filter);
                    }
                    else
                    {
                        PromptEntityOptions pe = new PromptEntityOptions("\n请选择一个多段线对象");
                        PromptEntityResult entResult = ed.GetEntity(pe);
                        //判断当选择成功的时候
                        if (entResult.Status == PromptStatus.OK)
                        {
                            Entity ent = (Entity)trans.GetObject(entResult.ObjectId, OpenMode.ForRead);
                            Point3dCollection points = new Point3dCollection();
                            //将多段线点赋值到点集合中
                            if (ent is Polyline)
                            {
                                // Any other picked entity leaves psr null, so the list stays
                                // empty.
                                Polyline pline = ent as Polyline;
                                for (int i = 0; i < pline.NumberOfVertices; i++)
                                {
                                    Point3d p = pline.GetPoint3dAt(i);
                                    points.Add(p);
                                }
                                psr = ed.SelectCrossingPolygon(points, filter);
                            }
                        }
                    }
                    if (psr != null && psr.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            // Lines without an extension dictionary are skipped.
                            Line PipePlineObject = trans.GetObject(id, OpenMode.ForWrite) as Line;
                            if (PipePlineObject.ExtensionDictionary != ObjectId.Null)
                            {
                                // The stored JSON is decoded through a nested transaction, then
                                // stamped with the live ObjectId so the caller can reach the
                                // entity.
                                Com.Entity.Pipe.EntPipePline pipeline = GetPipePlineEntity(PipePlineObject);
                                pipeline.ObjectId = PipePlineObject.ObjectId;
                                pipeLines.Add(pipeline);
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            return pipeLines;
        }

        /// <summary>
        /// 获取桩号的时候使用
        /// </summary>
        /// <returns></returns>
        public List<Com.Entity.Pipe.EntPipePline> GetPipePlines_UpdateDeep()
        {
            List<Com.Entity.Pipe.EntPipePline> pipeLines = new List<Com.Entity.Pipe.EntPipePline>();
            CADAppliction.SetCADFocus();
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Acap.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // 锁定文档
            using (Acap.DocumentLock doclock = Acap.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                #region  框选

                // Both points stay at the origin unless a selection succeeds.
                Point3d p1P = new Point3d();
                Point3d p2P = new Point3d();
                TypedValue[] dataTypeP = new TypedValue[1];
                dataTypeP.SetValue(new TypedValue((int)DxfCode.Start, "Line"), 0);
                SelectionFilter filterP = new SelectionFilter(dataTypeP);
                PromptSelectionResult psrP = ed.GetSelection(filterP);//获取所选择的管线

                if (psrP.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        //遍历所选管线
                        foreach (ObjectId id in psrP.Value.GetObjectIds())
                        {
                            // When several lines are picked, only the last one's endpoints are
                            // kept.
                            Line PipePlineObjectPoint = trans.GetObject(id, OpenMode.ForRead) as Line;
                            p1P = PipePlineObjectPoint.StartPoint;
                            p2P = PipePlineObjectPoint.EndPoint;
                        }
                        trans.Commit();
                    }
                }

                // A crossing window with those endpoints as corners finds every Line touching that
                // rectangle.
                psrP = ed.SelectCrossingWindow(p1P, p2P, filterP);

                if (psrP.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId id in psrP.Value.GetObjectIds())
                        {
                            Line PipePlineObject = trans.GetObject(id, OpenMode.ForRead) as Line;
                            if (PipePlineObject.ExtensionDictionary != ObjectId.Null)
                            {
                                Point3d p1 = PipePlineObject.StartPoint;
                                Point3d p2 = PipePlineObject.EndPoint;
                                // A line matches when its endpoints agree with the picked ones
                                // after truncation to integers, in either direction. Example:
                                // picked (100.7, 50.2)-(200.1, 80.9) matches (100.3, 50.9)-(200.8,
                                // 80.0) and its reverse.
                                if (((int)p1P.X == (int)p1.X && (int)p1P.Y == (int)p1.Y && (int)p2P.X == (int)p2.X && (int)p2P.Y == (int)p2.Y)
                                       || ((int)p1P.X == (int)p2.X && (int)p1P.Y == (int)p2.Y && (int)p2P.X == (int)p1.X && (int)p2P.Y == (int)p1.Y))
                                {
                                    // Every matching pipe on the same span is returned, including
                                    // the picked one.
                                    Com.Entity.Pipe.EntPipePline pipeline = GetPipePlineEntity(PipePlineObject);
                                    pipeline.ObjectId = PipePlineObject.ObjectId;
                                    pipeLines.Add(pipeline);
                                }
                            }
                        }
                        trans.Commit();
                    }
                }
                #endregion
            }
            return pipeLines;
        }

        #endregion

        /// <summary>
        /// 修改顶部的流量指向
        /// </summary>
        public int ModifyDrainageFlow()
        {
            // Counts the lines that were reversed and redrawn.
            int Result = 0;
            Editor ed = Acap.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Acap.DocumentLock doclock = ed.Document.LockDocument())
            {
                #region 通过管线图层，选择
                // Lines are selected only when their layer name matches one of the eight wildcard
                // patterns.
                TypedValue[] tvStart = new TypedValue[13];
                tvStart.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 0);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "YL*"), 1);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "YSL*"), 2);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "WL*"), 3);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "WSL*"), 4);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "PL*"), 5);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "PSL*"), 6);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "HL*"), 7);
                tvStart.SetValue(new TypedValue((int)DxfCode.LayerName, "HSL*"), 8);
                tvStart.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 9);
                tvStart.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 10);
                tvStart.SetValue(new TypedValue((int)DxfCode.Start, "line"), 11);
                tvStart.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 12);


                SelectionFilter sf = new SelectionFilter(tvStart);
                PromptSelectionResult psr = ed.GetSelection(sf);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                        DaoFactory.DaoPipe.DaoPipePline daoPipe = new DaoFactory.DaoPipe.DaoPipePline();
                        List<Com.Entity.Pipe.EntPipePline> pipeLines = new List<Com.Entity.Pipe.EntPipePline>();
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            Entity ent = trans.GetObject(id, OpenMode.ForWrite, false) as Entity;
                            // A line without pipe data is left as it is.
                            if (ent is Line && ent.ExtensionDictionary != ObjectId.Null)
                            {
                                Line objLine = (Line)ent;
                                Com.Entity.Pipe.EntPipePline pline = GetPipePlineEntity(objLine);
                                //修改系数
                                string EndExpNum = pline.EndExpNum;
                                // Only the point number, plan coordinates, surface height and
                                // depth are swapped; the record's other start and end fields stay
                                // as they were.
                                double? EndX = pline.EndX;
                                double? EndY = pline.EndY;
                                double? EndSurf_H = pline.EndSurf_H;
                                double? EndDepth = pline.EndDepth;
                                pline.EndExpNum = pline.BenExpNum;
                                pline.EndX = pline.BenX;
                                pline.EndY = pline.BenY;
                                pline.EndSurf_H = pline.BenSurf_H;
                                pline.EndDepth = pline.BenDepth;
                                pline.BenExpNum = EndExpNum;
                                pline.BenX = EndX;
                                pline.BenY = EndY;
                                pline.BenSurf_H = EndSurf_H;
                                pline.BenDepth = EndDepth;
                                pipeLines.Add(pline);

                                // The old line is erased and a new one is drawn from the swapped
                                // record through DrawPline, which takes its own lock and
                                // transaction. The old line's labels are not erased here.
                                objLine.Erase();
                                //绘制
                                DrawPline(pline, CADAppliction.Param);
                                Result++;
                            }
                        }
                        if (pipeLines.Count > 0)
                        {
                            // All reversed records are saved through one ModifyData call after the
                            // loop, before this transaction commits.
                            daoPipe.ModifyData(pipeLines);
                        }
                        trans.Commit();
                    }
                }
                #endregion
            }
            // 0 when nothing is selected or no selected line carries pipe data.
            return Result;
        }

        /// <summary>
        /// 增加图形节点
        /// </summary>
        public void PlineAddPoint()
        { }
    }
}
