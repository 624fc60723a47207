using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AC = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AD = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices;
using DaoFactory.DaoPipe;
using Com.Entity;
using Com.Entity.Pipe;
using Com.Configure;
using Com.Function;
using Com.Enums;
using TortaFen.Win;
using WPF;
using Com.Struct;
using Autodesk.AutoCAD.Colors;
using TortaFen.CADPipe;
using TortaFen.CADEntity;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Com;
using DaoBase.DaoPipe;
using System.IO;
using TortaFen.Function;
using Application = System.Windows.Forms.Application;
namespace TortaFen.CADPipe
{
    /// <summary>
    /// 管线点
    /// </summary>
    public class CADPipePoint
    {
        #region --构造函数--
        //构造函数
        private string strPipeStandardName;//当前管线点图块标准
        /// <summary>
        /// These six layer ids stay ObjectId.Null until the list overload of DrawPoint runs with
        /// param.IsGzSzPsMap set. That call creates the fixed-name layers and then, in the same
        /// mode, assigns them to the blocks picked by the Subsid, Remark and Feature keyword tests;
        /// layerId_Dx is shared by two of those cases. Because they are fields, values from an
        /// earlier call remain on the instance, but outside that mode the drawing loop does not
        /// read them.
        /// </summary>
        private ObjectId layerId_WsLgBz;//污水立管标志
        private ObjectId layerId_YsLgBz;//雨水立管标志
        private ObjectId layerId_HsLgBz;//混水立管标志
        private ObjectId layerId_Hfc;//化粪池
        private ObjectId layerId_Pfk;//排放口
        private ObjectId layerId_Dx;//地形
        /// <summary>
        /// Holds boxed ids of lines to erase. DeleteLineFromObjId erases each entry that is an
        /// ObjectId, skipping nulls and other types, and empties the list once its transaction has
        /// committed.
        /// </summary>
        private List<object> lineObjIds;//待删除的管线
        /// <summary>
        /// Reads the current pipe standard once, through ComApplication.CurrentPipeStandardId, and
        /// keeps only its name. InsertFile builds block file paths from that name, so this must
        /// succeed before any point whose block is not yet in the block table can be drawn.
        /// </summary>
        public CADPipePoint()
        {
            strPipeStandardName = string.Empty;

            layerId_WsLgBz = ObjectId.Null;
            layerId_YsLgBz = ObjectId.Null;
            layerId_HsLgBz = ObjectId.Null;
            layerId_Hfc = ObjectId.Null;
            layerId_Pfk = ObjectId.Null;
            layerId_Dx = ObjectId.Null;
            lineObjIds = new List<object>();

            // GetStandard runs only here, so if ComApplication.CurrentPipeStandardId changes after
            // construction, this instance keeps loading block files from the old standard's
            // folder; create a new CADPipePoint to pick up the new standard.
            ScPipeStandard bll = new ScPipeStandard().GetStandard(ComApplication.CurrentPipeStandardId);
            strPipeStandardName = bll.StandardName;
        }
        #endregion

        #region --从cad图中获取一个或多个管点对象--
        /// <summary>
        /// 从cad图中获取一个管点对象
        /// </summary>
        /// <returns>返回管点对象</returns>
        public EntPipePoint GetPointBlock(bool isSelect = false)
        {
            // 进入特殊对象选择过程
            CADAppliction.SetCADFocus();
            // 获取当前文档编辑器
            Database db = AD.WorkingDatabase;
            // Interactive lookup of one pipe point. The user selects objects, and the first
            // selected block reference that has an extension dictionary is decoded through
            // GetPipePointEntity. If the prompt is cancelled or no selected reference qualifies,
            // the method returns null.
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert") };
                // DxfCode.Start with "Insert" limits the selection to block references, so the
                // later cast with as yields null only for objects opened under some other class.
                SelectionFilter filter = new SelectionFilter(values);
                // 提示用户选择对象
                PromptSelectionResult psr = ed.GetSelection(filter);
                // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
                if (psr.Status == PromptStatus.OK)
                {
                    //打开事务处理
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // blockObject keeps the last object examined, so after the loop it is the
                        // qualifying reference only when bolResult is true. Without that flag the
                        // code below could decode a reference that has no dictionary, or
                        // dereference null.
                        BlockReference blockObject = null; //图块对象
                        bool bolResult = false;
                        // 将选择的图形串遍历到id中
                        foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                        {
                            // 将id赋值给图块对象
                            blockObject = tr.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;
                            if (blockObject != null)
                            {
                                // The point data lives in the extension dictionary, so references
                                // without one are skipped. For example, selecting a title block
                                // and a pipe-point block together yields the pipe point, whatever
                                // order they were picked in.
                                if (blockObject.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }
                                else
                                {
                                    bolResult = true;
                                    break;
                                }
                            }
                        }
                        if (bolResult)
                        {
                            try
                            {
                                // CADAppliction.PointObjectId is assigned before decoding, so it
                                // already holds this block's id even if the decoding below throws.
                                CADAppliction.PointObjectId = blockObject.ObjectId;
                                // Returning here leaves the using block, which disposes the
                                // transaction without Commit. The transaction has only read
                                // objects, so nothing in the drawing is lost.
                                return GetPipePointEntity(blockObject, isSelect);
                            }
                            catch
                            {
                                // Any failure during decoding reaches the caller as this single
                                // message, whatever the real cause was. The original exception is
                                // not attached as an inner exception.
                                throw new System.Exception("您所选的对象没扩展属性！");
                            }
                        }
                        // Reached only when no selected reference had an extension dictionary. The
                        // commit closes a read-only transaction, and the method then returns null.
                        tr.Commit(); // 结束事务的执行
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 从cad图中获取一个管点对象
        /// </summary>
        /// <returns>返回管点对象</returns>
        public EntPipePoint GetPointBlock(string strExpNum, long logPipePointId, bool isSelect = false)
        {
            // 获取当前文档编辑器
            Database db = AD.WorkingDatabase;
            // Non-interactive variant. There is no focus change or prompt: SelectAll searches the
            // whole drawing with a filter built from the point number and id, and the same
            // first-match and decoding rules as the interactive overload then apply.
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert"), new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.ExtendedDataRegAppName, strExpNum), new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.ExtendedDataRegAppName, logPipePointId.ToString()) };
                // The point number and the id text are placed in the filter as XData application
                // names, the same names CreatePoint registers and writes into each pipe-point
                // block's XData. The "Insert" entry keeps out the note texts, which carry the same
                // names.
                SelectionFilter filter = new SelectionFilter(values);
                // 提示用户选择对象
                PromptSelectionResult psr = ed.SelectAll(filter);
                // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
                if (psr.Status == PromptStatus.OK)
                {
                    //打开事务处理
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockReference blockObject = null; //图块对象
                        bool bolResult = false;
                        // 将选择的图形串遍历到id中
                        foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                        {
                            // 将id赋值给图块对象
                            blockObject = tr.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;
                            if (blockObject != null)
                            {
                                if (blockObject.ExtensionDictionary == ObjectId.Null)
                                {
                                    continue;
                                }
                                else
                                {
                                    bolResult = true;
                                    break;
                                }
                            }
                        }
                        if (bolResult)
                        {
                            try
                            {
                                CADAppliction.PointObjectId = blockObject.ObjectId;
                                return GetPipePointEntity(blockObject, isSelect);
                            }
                            catch
                            {
                                throw new System.Exception("您所选的对象没扩展属性！");
                            }
                        }
                        tr.Commit(); // 结束事务的执行
                    }
                }
            }
            return null;
        }
        #endregion

        #region -- 生成一个或多个管线点图块 --
        /// <summary>
        /// 生成一个管线点图块
        /// </summary>
        public ObjectId DrawPoint(EntPipePoint point, CADParameter param = null)
        {
            // Draws a single point in its own document lock and transaction. It prepares text
            // styles and layers, chooses the layer set from the point's state, delegates to
            // CreatePoint and commits. It returns the new block id, or ObjectId.Null when
            // CreatePoint skipped the point because a coordinate is missing or zero.
            ObjectId id = ObjectId.Null;
            Database db = AD.WorkingDatabase;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //获得当前数据库的块表(BlockTable)
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    //获得块表记录
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    // A null param is replaced by a default CADParameter, so every height, scale,
                    // rotation and drawing switch below then comes from that default object.
                    if (param == null)
                    {
                        param = new CADParameter();
                    }
                    // "PipeTextStyle" becomes cgTextStyleObjId inside CreatePoint and is used for
                    // the point-number, elevation and note texts. gxTextStyleId is used only for
                    // the attribute attached to the block.
                    ObjectId pipeTextStyleId = CADTextStyle.CreateTextStyle("PipeTextStyle", param.TextFontFileName, param.TextBigFontFileName);
                    ObjectId gxTextStyleId = CADTextStyle.GxTextStyleId();//管线注记的附加数据的文字样式
                    double douDHTextHeight = param.DHTextHeight;// 标准中的管点点号字高
                    // This scale is applied to both X and Y of the block, with Z left at 1; when
                    // param.IsGzSzPsMap is set, CreatePoint replaces it with 0.5.
                    double douBlockScaleFactors = param.BlockScaleFactors;// 标准管点图块的缩放比例
                    List<string> listBlockRotations = param.BlockRotations;// 标准管点图块需旋转的类型
                    // When DrawTextObject is ExpNum, the point-number text shows ExpNum and may
                    // use ExpX/ExpY; otherwise it shows MapNum and may use MapX/MapY.
                    bool isDrawExpNum = param.DrawTextObject == EDHTextObject.ExpNum; //是否显示探测点号

                    // Key under which CreatePoint stores the Xrecord in each new entity's
                    // extension dictionary; the readers use the same ComApplication.SerchKeyString
                    // value, so the two must agree.
                    string strSerchKeyString = ComApplication.SerchKeyString;
                    ObjectId pointLayerObjId = ObjectId.Null;// 把管点所在的图层定义无效
                    // The _DEL and _Old layers for both point and text are created on every call,
                    // whether or not this point's state sends it to them.
                    ObjectId pointLayerObjId_Del = CADLayer.CreateLayer(point.PointLayerName + "_DEL", 252);
                    ObjectId pointLayerObjId_Old = CADLayer.CreateLayer(point.PointLayerName + "_Old", 35);
                    ObjectId textLayerObjId = ObjectId.Null;// 把管点附属信息所在的图层定义无效
                    ObjectId textLayerObjId_Del = CADLayer.CreateLayer(point.TextLayerName + "_DEL", 252);
                    ObjectId textLayerObjId_Old = CADLayer.CreateLayer(point.TextLayerName + "_Old", 35);
                    ObjectId noteLayerObjId = ObjectId.Null;// 把管点附注所在的图层定义无效
                    ObjectId dmgcLayerObjId = ObjectId.Null;// 把管点地面高程点所在的图层定义无效

                    // The colour setting decides which CreateLayer overload builds the four
                    // layers: with a ColourIndex the RGB overload is called with true and 7,
                    // otherwise only point.LayerColor is passed.
                    ScPipeTypeColour pipeTypeColour = SystemConfigure.GetPipeTypeColour(point.ExpNum);//管线类型颜色
                    if (pipeTypeColour != null && pipeTypeColour.ColourIndex.HasValue)
                    {
                        pointLayerObjId = CADLayer.CreateLayer(point.PointLayerName, point.LayerRGBColor, true, 7);
                        textLayerObjId = CADLayer.CreateLayer(point.TextLayerName, point.LayerRGBColor, true, 7);
                        // Elevation and note layers are named from the type code plus a suffix.
                        // For a type code "JS" they become "JSDmGc" and "JSNote", so all points of
                        // that type share them.
                        dmgcLayerObjId = CADLayer.CreateLayer(pipeTypeColour.PipeMinTypeCode + "DmGc", point.LayerRGBColor, true, 7);
                        noteLayerObjId = CADLayer.CreateLayer(pipeTypeColour.PipeMinTypeCode + "Note", point.LayerRGBColor, true, 7);
                    }
                    else
                    {
                        pointLayerObjId = CADLayer.CreateLayer(point.PointLayerName, point.LayerColor);
                        textLayerObjId = CADLayer.CreateLayer(point.TextLayerName, point.LayerColor);
                        dmgcLayerObjId = CADLayer.CreateLayer(SystemConfigure.GetPipeTypeCode(point.ExpNum) + "DmGc", point.LayerColor);
                        noteLayerObjId = CADLayer.CreateLayer(SystemConfigure.GetPipeTypeCode(point.ExpNum) + "Note", point.LayerColor);
                    }

                    // Only the point and text layers switch to _DEL or _Old. This happens when the
                    // matching global flag is on and State equals the literal; note and elevation
                    // layers are the same in all three branches. With a flag off, a point in that
                    // state is drawn on the normal layers.
                    if (ComApplication.IsStateDelete && point.State == "删除")
                    {
                        id = CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId_Del, textLayerObjId_Del, noteLayerObjId, dmgcLayerObjId, point);
                    }
                    else if (ComApplication.IsStateOldPipe && point.State == "旧管")
                    {
                        id = CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId_Old, textLayerObjId_Old, noteLayerObjId, dmgcLayerObjId, point);
                    }
                    else
                    {
                        id = CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId, textLayerObjId, noteLayerObjId, dmgcLayerObjId, point);
                    }
                    // One commit covers every entity CreatePoint appended. If CreatePoint throws,
                    // this line is skipped and disposing the transaction discards the partly built
                    // point.
                    tr.Commit(); //写盘
                }
            }
            // Stays ObjectId.Null when CreatePoint returned early for a point without usable X and
            // Y.
            return id;
        }

        /// <summary>
        /// 生成一个或多个管线点图块
        /// </summary>
        /// <param name="points">管点集合</param>
        public void DrawPoint(List<EntPipePoint> points, CADParameter param = null, bool isOpenProgressMeter = false)
        {
            // In this mode the six fixed-name layers are created first and stored in the fields,
            // because the per-point loop below reads them. A null param also counts as this mode
            // being off, since the check happens before the default CADParameter is created.
            if (param != null && param.IsGzSzPsMap)
            {
                layerId_WsLgBz = CADLayer.CreateLayer("CL_立管污", 220);
                layerId_YsLgBz = CADLayer.CreateLayer("CL_立管雨", 3);
                layerId_HsLgBz = CADLayer.CreateLayer("CL_立管混", 30);
                layerId_Hfc = CADLayer.CreateLayer("CL_化粪池", 20);
                layerId_Dx = CADLayer.CreateLayer("CL_地形", 8);
                layerId_Pfk = CADLayer.CreateLayer("CL_排放口", 3);
            }
            Database db = AD.WorkingDatabase;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //获得当前数据库的块表(BlockTable)
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    //获得块表记录
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    // Defaulting happens only after the IsGzSzPsMap check above. A null argument
                    // therefore always draws in the normal mode.
                    if (param == null)
                    {
                        param = new CADParameter();
                    }

                    // The meter limit is the full list count. Points skipped in the IsGzSzPsMap
                    // mode never reach the progress step, so the meter may stop short of its
                    // limit.
                    int iCount = points.Count;
                    int iIndex = 0;
                    ProgressMeter pm = null;
                    if (isOpenProgressMeter)
                    {
                        pm = new ProgressMeter();
                        pm.Start("生成管线点实体对象");
                        pm.SetLimit(iCount);
                    }
                    //初始化信息
                    ObjectId pipeTextStyleId = CADTextStyle.CreateTextStyle("PipeTextStyle", param.TextFontFileName, param.TextBigFontFileName);
                    ObjectId gxTextStyleId = CADTextStyle.GxTextStyleId();//管线注记的附加数据的文字样式
                    double douDHTextHeight = param.DHTextHeight;// 标准中的管点点号字高
                    double douBlockScaleFactors = param.BlockScaleFactors;// 标准管点图块的缩放比例
                    List<string> listBlockRotations = param.BlockRotations;// 标准管点图块需旋转的类型
                    bool isDrawExpNum = param.DrawTextObject == EDHTextObject.ExpNum; //是否显示探测点号
                    string strSerchKeyString = ComApplication.SerchKeyString;
                    // Points are grouped by PointLayerName in first-seen order, and each group
                    // re-filters the whole list with Where. For two layers holding 3 and 5 points,
                    // the outer loop runs twice and the inner loops run 3 and 5 times.
                    IEnumerable<string> pointLayerNames = points.Select(b => b.PointLayerName).Distinct();
                    foreach (string pointLayer in pointLayerNames)
                    {
                        IEnumerable<EntPipePoint> layerPoints = points.Where(b => b.PointLayerName == pointLayer);
                        // 把该类管线的相应的图层定义无效
                        ObjectId pointLayerObjId = ObjectId.Null;
                        ObjectId pointLayerObjId_Del = ObjectId.Null;
                        ObjectId pointLayerObjId_Old = ObjectId.Null;
                        ObjectId textLayerObjId = ObjectId.Null;
                        ObjectId textLayerObjId_Del = ObjectId.Null;
                        ObjectId textLayerObjId_Old = ObjectId.Null;
                        ObjectId noteLayerObjId = ObjectId.Null;
                        ObjectId dmgcLayerObjId = ObjectId.Null;
                        int iNumber = 0;
                        foreach (EntPipePoint point in layerPoints)
                        {
                            // Layers are created only for the first point of each group. Every
                            // later point in the group reuses those ids, which were built from the
                            // first point's TextLayerName, colours and ExpNum, even where its own
                            // values differ.
                            if (iNumber == 0)
                            {
                                pointLayerObjId_Del = CADLayer.CreateLayer(point.PointLayerName + "_DEL", 252);
                                pointLayerObjId_Old = CADLayer.CreateLayer(point.PointLayerName + "_Old", 35);
                                textLayerObjId_Del = CADLayer.CreateLayer(point.TextLayerName + "_DEL", 252);
                                textLayerObjId_Old = CADLayer.CreateLayer(point.TextLayerName + "_Old", 35);
                                ScPipeTypeColour pipeTypeColour = SystemConfigure.GetPipeTypeColour(point.ExpNum);//管线类型颜色
                                if (pipeTypeColour != null && pipeTypeColour.ColourIndex.HasValue)
                                {
                                    pointLayerObjId = CADLayer.CreateLayer(point.PointLayerName, point.LayerColor);
                                    textLayerObjId = CADLayer.CreateLayer(point.TextLayerName, point.LayerColor);
                                    dmgcLayerObjId = CADLayer.CreateLayer(pipeTypeColour.PipeMinTypeCode + "DmGc", point.LayerColor);
                                    noteLayerObjId = CADLayer.CreateLayer(pipeTypeColour.PipeMinTypeCode + "Note", point.LayerColor);
                                }
                                else
                                {
                                    pointLayerObjId = CADLayer.CreateLayer(point.PointLayerName, point.LayerRGBColor, true, point.LayerColor);
                                    textLayerObjId = CADLayer.CreateLayer(point.TextLayerName, point.LayerRGBColor, true, point.LayerColor);
                                    noteLayerObjId = CADLayer.CreateLayer(SystemConfigure.GetPipeTypeCode(point.ExpNum) + "Note", point.LayerRGBColor, true, point.LayerColor);
                                    dmgcLayerObjId = CADLayer.CreateLayer(SystemConfigure.GetPipeTypeCode(point.ExpNum) + "DmGc", point.LayerRGBColor, true, point.LayerColor);
                                }
                            }
                            iNumber = iNumber + 1;
                            // Defaults to the point's own block; only the IsGzSzPsMap branch below
                            // replaces it, and only that branch's normal-state call passes it on
                            // to CreatePoint.
                            string strBlockName = point.BlockName;
                            if (param.IsGzSzPsMap)
                            {
                                // The keyword tests run in order and the first match wins. A
                                // Subsid of "化粪池井" contains "井", so it gets "PYJ" and the
                                // layerId_Dx layer, not the septic layer. Subsid must be non-null
                                // here; Remark and Feature are read only when the earlier tests
                                // fail.
                                if (point.Subsid.Contains("井"))
                                {
                                    strBlockName = "PYJ";
                                    // pointLayerObjId belongs to the group, not the point, so this
                                    // assignment also stays in effect for later points of the same
                                    // group until another branch overwrites it.
                                    pointLayerObjId = layerId_Dx;
                                }
                                else if (point.Subsid.Contains("篦") || point.Subsid.Contains("蓖"))
                                {
                                    strBlockName = "PSB";
                                    pointLayerObjId = layerId_Dx;
                                }
                                else if (point.Subsid.Contains("化粪池") || point.Remark.Contains("化粪池"))
                                {
                                    strBlockName = "gcbj0129";
                                    pointLayerObjId = layerId_Hfc;
                                }
                                else if (point.Subsid.Contains("出水口") || point.Feature.Contains("出水口"))
                                {
                                    strBlockName = "PFK";
                                    // Adding "PFK" to listBlockRotations makes CreatePoint apply
                                    // point.Angle to this block. The name is added again for every
                                    // such point, so the list can hold it several times.
                                    listBlockRotations.Add(strBlockName);
                                    pointLayerObjId = layerId_Pfk;
                                }
                                else if (point.Subsid.Contains("立管") || point.Remark.Contains("立管"))
                                {
                                    strBlockName = "立管点";
                                    // Only the first character of ExpNum picks the layer, so
                                    // ExpNum must not be empty. For "W12" the layer is
                                    // layerId_WsLgBz; for a first letter other than Y, W, P or H
                                    // the layer is left as it was, either the group's layer or one
                                    // an earlier point assigned.
                                    switch (point.ExpNum.Substring(0, 1).ToUpper())
                                    {
                                        case "Y":
                                            pointLayerObjId = layerId_YsLgBz;
                                            break;
                                        case "W":
                                            pointLayerObjId = layerId_WsLgBz;
                                            break;
                                        case "P":
                                        case "H":
                                            pointLayerObjId = layerId_HsLgBz;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // A point matching none of the keywords is not drawn in this
                                    // mode, and the continue also skips its progress step.
                                    continue;
                                }
                            }
                            // The _DEL and _Old branches take precedence over the IsGzSzPsMap
                            // choices. They pass neither strBlockName nor its layer, so such
                            // points are drawn with point.BlockName on the _DEL or _Old layers.
                            if (ComApplication.IsStateDelete && point.State == "删除")
                            {
                                CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId_Del, textLayerObjId_Del, noteLayerObjId, dmgcLayerObjId, point);
                            }
                            else if (ComApplication.IsStateOldPipe && point.State == "旧管")
                            {
                                CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId_Old, textLayerObjId_Old, noteLayerObjId, dmgcLayerObjId, point);
                            }
                            else
                            {
                                // Only normal-state points in the IsGzSzPsMap mode pass the
                                // replacement block name; douDis 0 leaves CreatePoint to choose
                                // the label offset itself.
                                if (param.IsGzSzPsMap)
                                {
                                    CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString,
                                        pointLayerObjId, textLayerObjId, noteLayerObjId, dmgcLayerObjId, point, 0, strBlockName);
                                }
                                else
                                {
                                    CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, listBlockRotations, isDrawExpNum, strSerchKeyString, pointLayerObjId, textLayerObjId, noteLayerObjId, dmgcLayerObjId, point);
                                }
                            }

                            if (isOpenProgressMeter)
                            {
                                pm.MeterProgress();
                                iIndex++;
                                // Windows messages are pumped every tenth point and for each of
                                // the last nine. For 25 points that means after points 10 and 16
                                // through 25, since 25 − iIndex < 10 holds from iIndex 16.
                                if (iIndex % 10 == 0 || iCount - iIndex < 10)
                                {
                                    Application.DoEvents();
                                }
                            }
                        }
                    }
                    if (isOpenProgressMeter)
                    {
                        pm.Stop();
                    }
                    // A single commit covers the whole batch. An exception from any one point,
                    // which CreatePoint rethrows with its ExpNum, therefore discards every point
                    // drawn in this call.
                    tr.Commit(); //写盘
                }
            }
        }

        /// <summary>
        /// 生成一个管点及其附属项,返回值为管点图块的ObjectId
        /// </summary>
        /// <param name="ta">事务处理数据</param>
        /// <param name="bt">数据表信息</param>
        /// <param name="btr">数据块信息</param>
        /// <param name="cgTextStyleObjId">测高标桩点文字样式</param>
        /// <param name="xgTextStyleObjId">坐标点号或探测点号文字样式</param>
        /// <param name="douDHTextHeight">坐标点号或探测点号文字高度</param>
        /// <param name="douBlockScaleFactors">管线点图块缩放比例</param>
        /// <param name="listBlockRotations">管线点图块是否旋转的列表</param>
        /// <param name="isDrawExpNum">是否绘制测点号</param>
        /// <param name="strSerchKeyString">扩展键值</param>
        /// <param name="pointLayerObjId">管线点图层</param>
        /// <param name="textLayerObjId">管线点附属信息图层</param>
        /// <param name="noteLayerObjId">管线点说明对应的图层</param>
        /// <param name="dmgcLayerObjId">管线点地面高程对应图层</param>
        /// <param name="point">实体管点信息</param>
        /// <param name="douDis">附加信息对话点前后间距（探测点0.3，其余为0.4），默认值为0.0</param>
        /// <param name="strBlockName">强行替换图块名称</param>
        /// <returns>返回管点图块的ObjectId</returns>
        private ObjectId CreatePoint(Transaction ta, BlockTable bt, BlockTableRecord btr, CADParameter param, ObjectId cgTextStyleObjId, ObjectId xgTextStyleObjId,
            double douDHTextHeight, double douBlockScaleFactors, List<string> listBlockRotations, bool isDrawExpNum, string strSerchKeyString,
            ObjectId pointLayerObjId, ObjectId textLayerObjId, ObjectId noteLayerObjId, ObjectId dmgcLayerObjId, EntPipePoint point, double douDis = 0.0, string strBlockName = null)
        {
            // Builds one pipe point: the block reference, its XData, the encrypted Xrecord, and
            // optionally an attribute label, point-number text, elevation text and note text, all
            // appended to btr inside the caller's transaction. A point with null or zero X or Y is
            // skipped and ObjectId.Null is returned. Any other failure is rethrown with the point
            // number prefixed.
            ObjectId resultObjId = ObjectId.Null;
            if (point.X != null && point.Y != null && point.X != 0 && point.Y != 0)
            {
                try
                {
                    // A caller-supplied block name overrides point.BlockName. The list DrawPoint
                    // uses this in the IsGzSzPsMap mode, while the other callers leave it null.
                    if (string.IsNullOrEmpty(strBlockName))
                    {
                        strBlockName = point.BlockName;
                    }
                    double dblSurf_H = 0;
                    if (point.Z != null)
                    {
                        dblSurf_H = point.Z.Value;
                    }
                    // Record X and Y are swapped into drawing coordinates. A point with X = 2500,
                    // Y = 800 and Z = 12.3 is inserted at (800, 2500, 12.3); a null Z places it at
                    // elevation 0.
                    Point3d pt3d = new Point3d(Convert.ToDouble(point.Y), Convert.ToDouble(point.X), dblSurf_H);
                    ObjectId objBlock;
                    // The block table is checked first, so InsertFile reads a block file from disk
                    // only the first time a name is used. If neither source yields a definition,
                    // the exception below reports Subsid and the block name.
                    if (bt.Has(strBlockName))
                    {
                        objBlock = bt[strBlockName];
                    }
                    else
                    {
                        objBlock = InsertFile(strBlockName);
                    }
                    if (objBlock != ObjectId.Null)
                    {
                        // 实例化图块对象
                        BlockReference blockReference = new BlockReference(pt3d, objBlock);
                        blockReference.RecordGraphicsModified(true);
                        // 设置图块图层       
                        blockReference.LayerId = pointLayerObjId;
                        // 设置图块旋转角度
                        if (listBlockRotations.Contains(strBlockName))
                        {
                            blockReference.Rotation = point.Angle;
                        }
                        // In the IsGzSzPsMap mode the scale is fixed at 0.5 whatever the caller
                        // passed, and it changes only this call's local copy of the parameter.
                        if (param.IsGzSzPsMap)
                        {
                            douBlockScaleFactors = 0.5;
                        }
                        blockReference.ScaleFactors = new Scale3d(douBlockScaleFactors, douBlockScaleFactors, 1);

                        // The block must be in the database before its extension dictionary is
                        // created, because CreateExtensionDictionary needs a database-resident
                        // object.
                        resultObjId = btr.AppendEntity(blockReference);

                        // 附加键值对
                        try
                        {
                            // 往图块里附加扩展数据
                            RegAppTable acRegAppTbl = ta.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                            // The XData is three pairs of an application name followed by a
                            // string: the id with "Id编号", ExpNum with "点号", and "管点说明" with
                            // Explain. Using the id and number themselves as application names is
                            // what lets the filtering overload of GetPointBlock find the block
                            // with SelectAll.
                            List<TypedValue> tvList = new List<TypedValue>()
                            {
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.Id.ToString()),//主键Id号
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Id编号"),
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.ExpNum),
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "点号"),
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "管点说明"),
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, point.Explain)
                            };
                            // AutoCAD accepts XData only under application names already in the
                            // RegAppTable, so each 1001 entry not yet registered is added first.
                            // If anything in this block throws, the point is kept without XData
                            // and drawing continues.
                            foreach (TypedValue value in tvList)
                            {
                                if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                {
                                    string item = value.Value.ToString();
                                    if (!acRegAppTbl.Has(item))
                                    {
                                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                                        regAppTblRec.Name = item;
                                        acRegAppTbl.Add(regAppTblRec);
                                        ta.AddNewlyCreatedDBObject(regAppTblRec, true);
                                    }
                                }
                            }
                            ResultBuffer rb = new ResultBuffer(tvList.ToArray());
                            // 将基于应用程序的数据作为扩展数据关联实体
                            blockReference.XData = rb;
                        }
                        catch (System.Exception exp)
                        {

                        }
                        // 将键值信息写入附加数据
                        Xrecord xRecord = new Xrecord();
                        ResultBuffer resBud = new ResultBuffer();
                        // The whole EntPipePoint is serialized to JSON, passed through
                        // SymmetricMethod.Encrypto and stored as the single Text value of an
                        // Xrecord. GetPipePointEntity reverses this by decrypting value[0] and
                        // deserializing it.
                        string strRecordInfo = JsonClass.ObjectToJSON(point);
                        SymmetricMethod sm = new SymmetricMethod();
                        resBud.Add(new TypedValue((int)DxfCode.Text, sm.Encrypto(strRecordInfo)));
                        xRecord.Data = resBud;
                        //为块定义创建扩展字典
                        blockReference.CreateExtensionDictionary();
                        //获取块表记录的扩展字典
                        DBDictionary blockDict = (DBDictionary)ta.GetObject(blockReference.ExtensionDictionary, OpenMode.ForWrite, false);
                        // 添加Xrecord对象
                        blockDict.SetAt(strSerchKeyString, xRecord);
                        // SetAt puts the new Xrecord into the dictionary, and
                        // AddNewlyCreatedDBObject puts it under the transaction, so it is saved or
                        // discarded together with the block.
                        ta.AddNewlyCreatedDBObject(xRecord, true);

                        // 添加附加信息文字对象
                        if (param.IsDrawAttributeReference)
                        {
                            // The label offset is chosen in order: the caller's douDis if nonzero,
                            // then param.Dis if nonzero, then 0.3 when Subsid is exactly "探测点" and
                            // 0.4 otherwise. A null Subsid also gives 0.4.
                            if (douDis == 0)
                            {
                                if (param.Dis != 0)
                                {
                                    douDis = param.Dis;
                                }
                                else
                                {
                                    if (point.Subsid != null)
                                    {
                                        if (point.Subsid.Equals("探测点"))
                                        {
                                            douDis = 0.3;
                                        }
                                        else
                                        {
                                            douDis = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        douDis = 0.4;
                                    }
                                }
                            }
                            // 管点有附属信息，则显示附加信息对象
                            // 实例化点书名对象
                            Point3d attPoin3d = new Point3d(pt3d.X + douDis, pt3d.Y + douDis, pt3d.Z);
                            // The attribute sits diagonally off the insertion point by the same
                            // distance in X and Y. For an insertion at (800, 2500) and douDis 0.4,
                            // it is placed at (800.4, 2500.4).
                            AttributeReference att = new AttributeReference();
                            // 设置（X、Y）点
                            att.Position = attPoin3d;
                            // 设置点书名字体高度
                            att.Height = douDHTextHeight;
                            // 设置点名样式，需有一个样式为“bzz-txt”
                            att.TextStyleId = xgTextStyleObjId;
                            // 设置点名宽度比例
                            att.WidthFactor = 0.8;
                            // 设置点名角度，0度同X轴重合，沿逆时针方向。
                            att.Rotation = 0;
                            // 定义Atribute Refernce（AttributeTag属性等于AttDef属性中的Tag参数）
                            att.Tag = "管线点号";
                            // ModifyPoint looks for the "管线点号" tag to recover this label's style,
                            // height and X offset, so the tag text and this layout must stay in
                            // step with it.
                            att.TextString = point.ExpNum;
                            // 插入Att对你的Bref中
                            blockReference.AttributeCollection.AppendAttribute(att);
                            // 将建立的命令写入命令集合对象
                            ta.AddNewlyCreatedDBObject(att, true);
                        }
                        // 将建立的命令写入命令集合对象
                        ta.AddNewlyCreatedDBObject(blockReference, true);

                        // 添加测高点信息
                        if (param.IsDrawDHText)
                        {
                            // The displayed text and its position are chosen together: ExpNum with
                            // ExpX/ExpY, or MapNum with MapX/MapY. Without a stored override the
                            // text sits exactly at the block's insertion point.
                            string displayText = point.ExpNum;
                            Point3d dhxTextPoint = new Point3d(Convert.ToDouble(point.Y), Convert.ToDouble(point.X), dblSurf_H);
                            // 如果为明井，独立显示
                            if (isDrawExpNum)
                            {
                                displayText = point.ExpNum;
                                if (param.IsFHDHTextCoor && point.ExpX != null && point.ExpY != null)
                                {
                                    Point3d point3dExp = new Point3d(Convert.ToDouble(point.ExpY), Convert.ToDouble(point.ExpX), dblSurf_H);
                                    // A stored label position is used only when IsFHDHTextCoor is
                                    // set and it lies within 500 drawing units of the point in 3D.
                                    // A label saved 30 units away is honoured; one 600 units away
                                    // is ignored and the text stays on the point.
                                    if (dhxTextPoint.DistanceTo(point3dExp) <= 500)
                                    {
                                        dhxTextPoint = new Point3d(point3dExp.X, point3dExp.Y, point3dExp.Z);
                                    }
                                }
                            }
                            else
                            {
                                displayText = point.MapNum;
                                if (param.IsFHDHTextCoor && point.MapX != null && point.MapY != null)
                                {
                                    Point3d point3dMap = new Point3d(Convert.ToDouble(point.MapY), Convert.ToDouble(point.MapX), dblSurf_H);
                                    if (dhxTextPoint.DistanceTo(point3dMap) <= 500)
                                    {
                                        dhxTextPoint = new Point3d(point3dMap.X, point3dMap.Y, point3dMap.Z);
                                    }
                                }
                            }
                            // This text takes its height from param.DHTextHeight and its layer
                            // from textLayerObjId, independently of the attribute above.
                            DBText dhxValueText = new DBText();
                            dhxValueText.TextString = displayText;//测高值
                            dhxValueText.Position = dhxTextPoint;//设置点名插入点
                            dhxValueText.Height = param.DHTextHeight;//设置点名字体高度
                            dhxValueText.WidthFactor = param.DHTextWidthFactor;//设置点名宽度比例
                            dhxValueText.LayerId = textLayerObjId;//点号图层
                            dhxValueText.TextStyleId = cgTextStyleObjId;//设置点名样式
                            btr.AppendEntity(dhxValueText);
                            // 附加XRecord到DbText
                            try
                            {
                                // 往图块里附加扩展数据
                                RegAppTable acRegAppTbl = ta.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                                // The original coordinates are stored swapped like the insertion
                                // point: "原点坐标X" holds point.Y and "原点坐标Y" holds point.X. The same
                                // registration rule applies, and a failure again leaves the text
                                // without XData.
                                List<TypedValue> tvList = new List<TypedValue>()
                                {
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "原点坐标X"),
                                    new TypedValue((int)DxfCode.ExtendedDataReal,point.Y),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "原点坐标Y"),
                                    new TypedValue((int)DxfCode.ExtendedDataReal,point.X),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "管点ID"),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, point.Id)
                                };
                                foreach (TypedValue value in tvList)
                                {
                                    if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                    {
                                        string item = value.Value.ToString();
                                        if (!acRegAppTbl.Has(item))
                                        {
                                            RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                                            regAppTblRec.Name = item;
                                            acRegAppTbl.Add(regAppTblRec);
                                            ta.AddNewlyCreatedDBObject(regAppTblRec, true);
                                        }
                                    }
                                }
                                ResultBuffer rb = new ResultBuffer(tvList.ToArray());
                                // 将基于应用程序的数据作为扩展数据关联实体
                                dhxValueText.XData = rb;
                            }
                            catch (System.Exception exp)
                            {

                            }

                            // 将键值信息写入附加数据
                            Xrecord xRecord2 = new Xrecord();
                            ResultBuffer resBud2 = new ResultBuffer();
                            // This text's Xrecord holds three plain, unencrypted values: ExpNum,
                            // MapNum (each replaced by "空" when empty) and the id. It is stored
                            // under the same key as the block's encrypted record, so readers must
                            // know which entity type they opened.
                            resBud2.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(point.ExpNum) ? "空" : point.ExpNum));
                            resBud2.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(point.MapNum) ? "空" : point.MapNum));
                            resBud2.Add(new TypedValue((int)DxfCode.Text, point.Id));
                            xRecord2.Data = resBud2;
                            //为块定义创建扩展字典
                            dhxValueText.CreateExtensionDictionary();
                            //获取块表记录的扩展字典
                            DBDictionary blockDict2 = (DBDictionary)ta.GetObject(dhxValueText.ExtensionDictionary, OpenMode.ForWrite, false);
                            // 添加Xrecord对象
                            blockDict2.SetAt(strSerchKeyString, xRecord2);
                            ta.AddNewlyCreatedDBObject(xRecord2, true);
                            // 将建立的命令写入命令集合对象
                            ta.AddNewlyCreatedDBObject(dhxValueText, true);
                        }
                        // 添加点的高程值
                        if (param.IsDrawDmGc)
                        {
                            // The elevation text sits 0.4 units up and right of the point and
                            // shows Z with at least one integer digit and two decimals, so 12.3
                            // becomes "12.30" and a missing Z becomes "0.00".
                            Point3d dmgcTextPoint = new Point3d(Convert.ToDouble(point.Y) + 0.4, Convert.ToDouble(point.X) + 0.4, dblSurf_H);
                            DBText dmgcValueText = new DBText();
                            dmgcValueText.TextString = dblSurf_H.ToString("#0.00");//测高值
                            dmgcValueText.Position = dmgcTextPoint;//设置点名插入点
                            dmgcValueText.Height = param.OtherTextHeight;//设置点名字体高度
                            dmgcValueText.WidthFactor = param.DHTextWidthFactor;//设置点名宽度比例
                            dmgcValueText.LayerId = dmgcLayerObjId;//点号图层
                            dmgcValueText.TextStyleId = cgTextStyleObjId;//设置点名样式
                            btr.AppendEntity(dmgcValueText);
                            ta.AddNewlyCreatedDBObject(dmgcValueText, true);
                        }

                        // 添加点附属说明
                        if (param.IsDrawPointExplain && !string.IsNullOrEmpty(point.Explain))
                        {
                            // By default the note sits 0.4 units right of and 0.25 units below the
                            // point. Stored ExplainX/ExplainY replace that under the same
                            // IsFHDHTextCoor flag and 500-unit limit as the point-number text.
                            Point3d noteTextPoint = new Point3d(Convert.ToDouble(point.Y) + 0.4, Convert.ToDouble(point.X) - 0.25, dblSurf_H);
                            if (param.IsFHDHTextCoor && point.ExplainX != null && point.ExplainY != null)
                            {
                                Point3d point3dExplain = new Point3d(Convert.ToDouble(point.ExplainY), Convert.ToDouble(point.ExplainX), dblSurf_H);
                                if (noteTextPoint.DistanceTo(point3dExplain) <= 500)
                                {
                                    noteTextPoint = new Point3d(point3dExplain.X, point3dExplain.Y, point3dExplain.Z);
                                }
                            }
                            DBText noteText = new DBText();
                            noteText.TextString = point.Explain;//测高值
                            // In the IsGzSzPsMap mode the note follows the block's layer with a
                            // fixed height of 0.5 and width factor of 0.8; otherwise it goes to
                            // the note layer using param sizes.
                            if (param.IsGzSzPsMap)
                            {
                                noteText.Height = 0.5;
                                noteText.WidthFactor = 0.8;
                                noteText.LayerId = blockReference.LayerId;//图层与管线一样
                            }
                            else
                            {
                                noteText.Height = param.NoteTextHeight;
                                noteText.WidthFactor = param.DHTextWidthFactor;
                                noteText.LayerId = noteLayerObjId;//图层
                            }
                            noteText.Position = noteTextPoint;//设置说明插入点                       
                            noteText.TextStyleId = cgTextStyleObjId;//设置说明样式
                            btr.AppendEntity(noteText);
                            // 附加XRecord到DbText
                            try
                            {
                                // 往图块里附加扩展数据
                                RegAppTable acRegAppTbl = ta.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                                // The note gets the same three XData pairs as the block, so a
                                // search by the id and number application names matches both
                                // unless it also filters on the entity type.
                                List<TypedValue> tvList = new List<TypedValue>()
                                {
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.Id.ToString()),//主键Id号
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Id编号"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.ExpNum),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "点号"),
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "管点说明"),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, point.Explain)
                                };
                                foreach (TypedValue value in tvList)
                                {
                                    if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                    {
                                        string item = value.Value.ToString();
                                        if (!acRegAppTbl.Has(item))
                                        {
                                            RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                                            regAppTblRec.Name = item;
                                            acRegAppTbl.Add(regAppTblRec);
                                            ta.AddNewlyCreatedDBObject(regAppTblRec, true);
                                        }
                                    }
                                }
                                ResultBuffer rb = new ResultBuffer(tvList.ToArray());
                                // 将基于应用程序的数据作为扩展数据关联实体
                                noteText.XData = rb;
                            }
                            catch (System.Exception exp)
                            {

                            }
                            // 将键值信息写入附加数据
                            Xrecord xRecord2 = new Xrecord();
                            ResultBuffer resBud2 = new ResultBuffer();
                            // Only the two point numbers are stored here, without the id that the
                            // point-number text's record carries.
                            resBud2.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(point.ExpNum) ? "空" : point.ExpNum));
                            resBud2.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(point.MapNum) ? "空" : point.MapNum));
                            xRecord2.Data = resBud2;
                            //为块定义创建扩展字典
                            noteText.CreateExtensionDictionary();
                            //获取块表记录的扩展字典
                            DBDictionary blockDict2 = (DBDictionary)ta.GetObject(noteText.ExtensionDictionary, OpenMode.ForWrite, false);
                            // 添加Xrecord对象
                            blockDict2.SetAt(strSerchKeyString, xRecord2);
                            ta.AddNewlyCreatedDBObject(xRecord2, true);
                            // 将建立的命令写入命令集合对象
                            ta.AddNewlyCreatedDBObject(noteText, true);
                        }
                    }
                    else
                    {
                        // Raised when neither the block table nor InsertFile provides a
                        // definition, and then rewrapped by the catch below.
                        throw new System.Exception(point.Subsid + "图块[" + strBlockName + "]不存在！");
                    }
                }
                catch (System.Exception sysExp)
                {
                    // Every failure above, including the missing-block one, is rethrown as a new
                    // exception whose message starts with the point's ExpNum, followed by a line
                    // break and the inner message.
                    throw new System.Exception("管点" + point.ExpNum + "发生错误：\n" + sysExp.Message);
                }
            }
            // Holds the id returned by AppendEntity for the block reference; the texts created
            // alongside it are not returned.
            return resultObjId;
        }
        #endregion

        #region -- 对单个管点实体进行修改 --
        /// <summary>
        /// 删除一个管点实体对象
        /// </summary>
        public void DeletePoint(object pointObjId)
        {
            // Erases one pipe-point block. Arguments that are not ObjectIds, are ObjectId.Null or
            // are already erased are ignored without error. The id must belong to a
            // BlockReference, since the cast below throws for any other entity.
            if (pointObjId is ObjectId)
            {
                ObjectId id = (ObjectId)pointObjId;
                if (!id.IsNull)
                {
                    using (AC.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        if (!id.IsErased)
                        {
                            Database db = AD.WorkingDatabase;
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                //获得当前数据库的块表(BlockTable)
                                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                //获得块表记录
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                                BlockReference objBlock = (BlockReference)tr.GetObject(id, OpenMode.ForWrite, false);
                                objBlock.Erase();
                                tr.Commit();
                                tr.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 修改一个管线点对象
        /// </summary>
        /// <param name="originalPointObjId">原始管点对象</param>
        /// <param name="point">新管点对象</param>
        public ObjectId ModifyPoint(object originalPointObjId, EntPipePoint point, CADParameter param = null)
        {
            // Replaces a drawn point with a new one built from point. Text style, attribute height
            // and label offset are taken from the old block's "管线点号" attribute and the scale from
            // its X factor, the new block is created on the old block's layer, and then the old
            // block is erased. It returns the new id, or ObjectId.Null if nothing was done.
            ObjectId id = ObjectId.Null;
            if (originalPointObjId is ObjectId)
            {
                ObjectId objFrom = (ObjectId)originalPointObjId;
                if (!objFrom.IsNull)
                {
                    using (AC.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        if (!objFrom.IsErased)
                        {
                            Database db = AD.WorkingDatabase;
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                //获得当前数据库的块表(BlockTable)
                                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                //获得块表记录
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                                BlockReference originalBlock = (BlockReference)tr.GetObject(objFrom, OpenMode.ForWrite, false);

                                if (param == null)
                                {
                                    param = new CADParameter();
                                }
                                ObjectId pipeTextStyleId = CADTextStyle.CreateTextStyle("PipeTextStyle", param.TextFontFileName, param.TextBigFontFileName);
                                ObjectId gxTextStyleId = CADTextStyle.GxTextStyleId();//管线注记的附加数据的文字样式
                                double douDHTextHeight = 1;// 标准中的管点点号字高
                                double douBlockScaleFactors = 0.0;// 标准管点图块的缩放比例
                                double douDis = 0.0;
                                // If no attribute has the "管线点号" tag, the defaults stay in force:
                                // the freshly created text styles, height 1 and douDis 0, which
                                // lets CreatePoint choose the offset itself.
                                foreach (ObjectId attId in originalBlock.AttributeCollection)
                                {
                                    AttributeReference att = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                    if (att.Tag == "管线点号")
                                    {
                                        pipeTextStyleId = att.TextStyleId;
                                        gxTextStyleId = att.TextStyleId;
                                        douDHTextHeight = att.Height;
                                        // The offset is read back from the X distance alone, since
                                        // CreatePoint places the attribute the same distance off
                                        // in X and Y. An old block at X = 800 with its label at
                                        // 800.4 gives 0.4.
                                        douDis = Math.Abs(originalBlock.Position.X - att.Position.X);
                                        break;
                                    }
                                }
                                // Only the X scale is copied; CreatePoint applies it to X and Y
                                // and keeps Z at 1, except in the IsGzSzPsMap mode, where 0.5
                                // replaces it.
                                douBlockScaleFactors = originalBlock.ScaleFactors.X;
                                // The old block's layer is passed for the point, text, note and
                                // elevation slots, so all new entities land on that one layer.
                                // isDrawExpNum is fixed to true, so the point-number text shows
                                // ExpNum. Position comes from point, not from the old block.
                                id = CreatePoint(tr, bt, btr, param, pipeTextStyleId, gxTextStyleId, douDHTextHeight, douBlockScaleFactors, param.BlockRotations, true, ComApplication.SerchKeyString,
                                    originalBlock.LayerId, originalBlock.LayerId, originalBlock.LayerId, originalBlock.LayerId, point, douDis);

                                // Erasing follows the creation, so if CreatePoint throws, the
                                // commit is skipped and the old block survives. If CreatePoint
                                // skips a point without coordinates, the old block is still erased
                                // and ObjectId.Null is returned.
                                originalBlock.Erase();

                                tr.Commit();
                                tr.Dispose();
                            }
                        }
                    }
                }
            }
            return id;
        }
        #endregion

        #region -- 获取管点及5级实体目录对应整理项 --

        /// <summary>
        /// 绘制测量点
        /// </summary>
        /// <param name="coors">测量点列表</param>
        public void DrawCoor(List<EntCoordinate> coors, CADParameter param = null, bool isOpenProgressMeter = false)
        {
            // Draws survey points as "Ty_GXD" blocks on the "LsCoor" layer, each with an
            // unencrypted Xrecord holding its measure number and a "测量点号" attribute showing it.
            // Everything is built in one transaction that commits at the end.
            Database db = AD.WorkingDatabase;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    //获得当前数据库的块表(BlockTable)
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    //获得块表记录
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    if (param == null)
                    {
                        // Unlike DrawPoint, a null param falls back to the shared
                        // CADAppliction.Param instead of a fresh CADParameter.
                        param = CADAppliction.Param;
                    }
                    ObjectId gxTextStyleId = CADTextStyle.GxTextStyleId();//管线注记的附加数据的文字样式
                    double douDHTextHeight = param.NoteTextHeight;//管线点点号字高
                    double douBlockScaleFactors = param.BlockScaleFactors;// 标准管点图块的缩放比例
                    bool isDrawExpNum = param.DrawTextObject == EDHTextObject.ExpNum; //是否显示探测点号
                    string strSerchKeyString = ComApplication.SerchKeyString;
                    ObjectId lsCoorLayerId = CADLayer.CreateLayer("LsCoor", 255);//图层名称
                    int iCount = coors.Count;
                    int iIndex = 0;
                    ProgressMeter pm = null;
                    if (isOpenProgressMeter)
                    {
                        pm = new ProgressMeter();
                        pm.Start("生成测量点实体对象");
                        pm.SetLimit(iCount);
                    }
                    foreach (EntCoordinate item in coors)
                    {
                        Point3d pt3d = new Point3d(item.Y, item.X, item.H);
                        // The coordinate swap matches CreatePoint: the record's Y becomes drawing
                        // X. The BlockTable indexer throws when "Ty_GXD" is not defined, and
                        // nothing here loads it from a file, so the block must already be in the
                        // drawing.
                        BlockReference blockReference = new BlockReference(pt3d, bt["Ty_GXD"]);
                        blockReference.LayerId = lsCoorLayerId;
                        blockReference.ScaleFactors = new Scale3d(douBlockScaleFactors, douBlockScaleFactors, 1);
                        btr.AppendEntity(blockReference);

                        // 将键值信息写入附加数据
                        Xrecord xRecord = new Xrecord();
                        // The measure number is stored as plain text under the same dictionary key
                        // as pipe points, not encrypted JSON. GetPipePointEntity therefore expects
                        // blocks made by CreatePoint and not these.
                        ResultBuffer resBud = new ResultBuffer();
                        resBud.Add(new TypedValue((int)DxfCode.Text, item.MeasureNum));
                        xRecord.Data = resBud;
                        //为块定义创建扩展字典
                        blockReference.CreateExtensionDictionary();
                        //获取块表记录的扩展字典
                        DBDictionary blockDict = (DBDictionary)tr.GetObject(blockReference.ExtensionDictionary, OpenMode.ForWrite, false);
                        // 添加Xrecord对象
                        blockDict.SetAt(ComApplication.SerchKeyString, xRecord);
                        tr.AddNewlyCreatedDBObject(xRecord, true);

                        // 添加管点标记
                        // 管点有附属信息，则显示附加信息对象
                        // 实例化点书名对象
                        AttributeReference att = new AttributeReference();
                        // 设置（X、Y）点
                        att.Position = pt3d;
                        // 设置点书名字体高度
                        att.Height = douDHTextHeight;
                        // 设置点名样式，需有一个样式为“bzz-txt”
                        att.TextStyleId = gxTextStyleId;
                        // 设置点名宽度比例
                        att.WidthFactor = 0.8;
                        // 设置点名角度，0度同X轴重合，沿逆时针方向。
                        att.Rotation = 0;
                        // 定义Atribute Refernce（AttributeTag属性等于AttDef属性中的Tag参数）
                        att.Tag = "测量点号";
                        // The attribute sits exactly on the insertion point with no offset and
                        // uses NoteTextHeight as its height.
                        att.TextString = item.MeasureNum;
                        // 插入Att对你的Bref中
                        blockReference.AttributeCollection.AppendAttribute(att);
                        // 将建立的命令写入命令集合对象
                        tr.AddNewlyCreatedDBObject(att, true);
                        // 将建立的命令写入命令集合对象
                        tr.AddNewlyCreatedDBObject(blockReference, true);
                        if (isOpenProgressMeter)
                        {
                            pm.MeterProgress();
                            iIndex++;
                            if (iIndex % 10 == 0 || iCount - iIndex < 10)
                            {
                                Application.DoEvents();
                            }
                        }
                    }
                    if (isOpenProgressMeter)
                    {
                        pm.Stop();
                    }
                    tr.Commit(); //写盘
                }
            }
        }

        /// <summary>
        /// 删除测量点
        /// </summary>
        /// <returns></returns>
        public int DeleteCoordinates()
        {
            int iNumber = 0;
            CADAppliction.SetCADFocus();
            // 获取当前文档编辑器
            Database db = AD.WorkingDatabase;
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 建立过滤器，过滤除Insert对象之外的其它对象
                    TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert"), new TypedValue((int)DxfCode.LayerName, "LsCoor") };
                    SelectionFilter filter = new SelectionFilter(values);
                    // 提示用户选择对象
                    PromptSelectionResult psr = ed.GetSelection(filter);
                    // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
                    if (psr.Status == PromptStatus.OK)
                    {
                        // 将选择的图形串遍历到id中
                        foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                        {
                            // 将id赋值给图块对象
                            BlockReference blockObject = (BlockReference)tr.GetObject(blockObjId, OpenMode.ForWrite);
                            string strNote = string.Empty;
                            DBDictionary bd = tr.GetObject(blockObject.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                            Xrecord xRecord = tr.GetObject(bd.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead) as Xrecord;
                            foreach (TypedValue typeValue in xRecord.Data)
                                strNote = typeValue.Value.ToString();

                            if (!string.IsNullOrEmpty(strNote))
                            {
                                Point3d basePonit = blockObject.Position;
                            }
                        }
                    }
                    tr.Commit(); // 结束事务的执行
                }
            }
            return iNumber;
        }

        /// <summary>
        /// 更新了管线,需重绘指定实体的管线
        /// </summary>
        /// <param name="strExpNum">点号</param>
        public void DrawUpdatePipeLine(string strExpNum, CADParameter param = null)
        {
            // Reloads every line that touches strExpNum from the database, refreshes both of its
            // end coordinates from the stored point records and hands the list to
            // CADPipePline.DrawPline. GetData(strExpNum)[0] requires at least one stored point
            // with that number.
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DaoPipePline bllLine = new DaoPipePline();
                List<EntPipePline> lines = bllLine.GetPipePlineDataFromExpNum(strExpNum);
                DaoPipePoint bllPoint = new DaoPipePoint();
                EntPipePoint point = bllPoint.GetData(strExpNum)[0];
                foreach (EntPipePline item in lines)
                {
                    // 判断该点号是否是指对管线的起点
                    if (item.BenExpNum.ToUpper() == point.ExpNum.ToUpper())
                    {
                        // When this point is the start, the start comes from it and the end from a
                        // fresh lookup of EndExpNum. Point numbers are compared case-insensitively
                        // through ToUpper, so "ys01" matches "YS01".
                        item.BenX = point.X;
                        item.BenY = point.Y;
                        item.BenSurf_H = point.Z;

                        EntPipePoint pointEnd = bllPoint.GetData(item.EndExpNum)[0];
                        item.EndX = pointEnd.X;
                        item.EndY = pointEnd.Y;
                        item.EndSurf_H = pointEnd.Z;
                    }
                    // 判断该点号是否是指对管线的终点
                    if (item.EndExpNum.ToUpper() == point.ExpNum.ToUpper())
                    {
                        // A line whose start and end both equal this number passes both tests. The
                        // second branch then runs last and sets both ends from the same point.
                        EntPipePoint pointStart = bllPoint.GetData(item.BenExpNum)[0];
                        item.BenX = pointStart.X;
                        item.BenY = pointStart.Y;
                        item.BenSurf_H = pointStart.Z;

                        item.EndX = point.X;
                        item.EndY = point.Y;
                        item.EndSurf_H = point.Z;
                    }
                }
                CADPipePline pipe = new CADPipePline();
                // The refreshed coordinates live only in these in-memory line objects; nothing
                // here writes them back to the database.
                pipe.DrawPline(lines, param);
            }
        }

        /// <summary>
        /// 删除指定管点需删除的管线
        /// </summary>
        /// <param name="pointObjId">管点图块对象</param>
        public void DeletePipeLine(object pointObjId, string GxDHstring, bool bolDelGxLine)
        {
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            // Removes the lines attached to a pipe-point block. It decodes the point, leaves a
            // small marker circle at the block, finds candidate lines by XData and layer (or,
            // failing that, by a small crossing window) and processes each through
            // DeletePipeLineSub. GxDHstring and bolDelGxLine are passed through unchanged.
            if (pointObjId is ObjectId)
            {
                ObjectId id = (ObjectId)pointObjId;
                if (!id.IsNull)
                {
                    using (AC.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            //获得当前数据库的块表(BlockTable)
                            BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                            //获得块表记录
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                            BlockReference basePonitBlock = (BlockReference)tr.GetObject(id, OpenMode.ForWrite, false);
                            EntPipePoint point = GetPipePointEntity(basePonitBlock);
                            // The 0.25-radius circle on the "Temp" layer stays in the drawing
                            // after the commit and marks the point that was processed.
                            Circle myCircle = new Circle(basePonitBlock.Position, Vector3d.ZAxis, 0.25);
                            myCircle.LayerId = CADLayer.CreateLayer("Temp", 002);// 把模型图层定义无效
                            myCircle.Color = Color.FromColorIndex(ColorMethod.ByAci, 2);
                            btr.AppendEntity(myCircle);
                            tr.AddNewlyCreatedDBObject(myCircle, true);
                            // Candidates are lines carrying the point number as an XData
                            // application name on a pipe-line layer. With a suffix "_L" the layer
                            // pattern becomes "*_L,*_L_DEL,*_L_Old", so deleted and old line
                            // layers are searched too.
                            TypedValue[] tyValue = new TypedValue[]
                            {
                            new TypedValue((int)DxfCode.Start,"Line"),
                            new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.ExpNum), // 点号
                            new TypedValue((int)DxfCode.LayerName, "*"+ComApplication.PlineLayerNameSuffix+",*"+ComApplication.PlineLayerNameSuffix+"_DEL,*"+ComApplication.PlineLayerNameSuffix+"_Old"),// 图层
                            };
                            SelectionFilter filter = new SelectionFilter(tyValue);
                            Point3d pt3d = basePonitBlock.Position;
                            CADPipePline cadPipePline = new CADPipePline();
                            // 全图选择
                            PromptSelectionResult psr = ed.SelectAll(filter);
                            if (psr.Status == PromptStatus.OK && psr.Value.Count != 0)
                            {
                                // 将选择的图形串遍历到id中
                                foreach (ObjectId lineObjId in psr.Value.GetObjectIds())
                                {
                                    DeletePipeLineSub(GxDHstring, bolDelGxLine, point, cadPipePline, pt3d, lineObjId);
                                }
                            }
                            else
                            {
                                // The fallback is a crossing window 0.1 units each side of the
                                // insertion point, covering lines that lack the XData but run
                                // through the point. Crossing-window selection only finds entities
                                // visible in the current view.
                                Point3d ptMax = new Point3d(pt3d.X + 0.1, pt3d.Y + 0.1, pt3d.Z);
                                Point3d ptMin = new Point3d(pt3d.X - 0.1, pt3d.Y - 0.1, pt3d.Z);
                                TypedValue[] tyValue2 = new TypedValue[]
                                {
                                    new TypedValue((int)DxfCode.Start,"Line"),
                                    new TypedValue((int)DxfCode.LayerName, "*"+ComApplication.PlineLayerNameSuffix+",*"+ComApplication.PlineLayerNameSuffix+"_DEL,*"+ComApplication.PlineLayerNameSuffix+"_Old"),// 图层
                                };
                                SelectionFilter filter2 = new SelectionFilter(tyValue2);
                                PromptSelectionResult psr2 = ed.SelectCrossingWindow(ptMax, ptMin, filter2);
                                if (psr2.Status == PromptStatus.OK && psr2.Value.Count != 0)
                                {
                                    // 将选择的图形串遍历到id中
                                    foreach (ObjectId lineObjId in psr2.Value.GetObjectIds())
                                    {
                                        DeletePipeLineSub(GxDHstring, bolDelGxLine, point, cadPipePline, pt3d, lineObjId);
                                    }
                                }
                            }
                            tr.Commit(); // 结束事务的执行
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除指定管线
        /// </summary>
        private static void DeletePipeLineSub(string GxDHstring, bool bolDelGxLine,
            EntPipePoint point, CADPipePline cadPipePline, Point3d insPoint, ObjectId lineObjId)
        {
            // Handles one candidate line in its own transaction, nested inside the caller's. The
            // line must end at the block position to within 0.1 and must name the point as its
            // start or end; it then updates the database as asked and erases the line.
            using (Transaction tempTrans = AD.WorkingDatabase.TransactionManager.StartTransaction())
            {
                Line cadLine = tempTrans.GetObject(lineObjId, OpenMode.ForRead) as Line;
                if (cadLine != null)
                {
                    Point3d pt3dStart = cadLine.StartPoint;
                    Point3d pt3dEnd = cadLine.EndPoint;
                    // Ends are matched by comparing coordinates formatted to one decimal. Against
                    // a block at (800.0, 2500.0), an end at (800.04, 2500.01) formats to "800.0"
                    // and "2500.0" and matches, while 800.06 formats to "800.1" and does not.
                    if (pt3dStart.X.ToString("0.0").Equals(insPoint[0].ToString("0.0")) && pt3dStart.Y.ToString("0.0").Equals(insPoint[1].ToString("0.0"))
                        || pt3dEnd.X.ToString("0.0").Equals(insPoint[0].ToString("0.0")) && pt3dEnd.Y.ToString("0.0").Equals(insPoint[1].ToString("0.0")))
                    {
                        if (cadLine != null)
                        {
                            EntPipePline ety = cadPipePline.GetPipePlineEntity(cadLine);
                            // The drawing match alone is not enough: the line's decoded record
                            // must also name this point as its start or end, compared
                            // case-insensitively.
                            if (ety.BenExpNum.ToUpper() == point.ExpNum.ToUpper() || ety.EndExpNum.ToUpper() == point.ExpNum.ToUpper())
                            {
                                DaoPipePline bllline = new DaoPipePline();
                                if (bolDelGxLine)
                                {
                                    // With bolDelGxLine set, the database record of the line is
                                    // deleted by its two point numbers and id before any renaming
                                    // below.
                                    bllline.DeleteData(ety.BenExpNum, ety.EndExpNum, ety.Id);
                                }
                                #region -- 修改管线起点或终点的管点号 --
                                string strOldBen = ety.BenExpNum;
                                string strOldEnd = ety.EndExpNum;
                                // 判断管点号不是要删除的管线的起点或终点
                                if (!point.ExpNum.ToUpper().Equals(GxDHstring.ToUpper()))
                                {
                                    // When GxDHstring differs from the point number, the matching
                                    // end is renamed to it. The start is checked first, so a line
                                    // that starts and ends at this point only has its start
                                    // renamed; ModifyData receives the numbers saved before the
                                    // change.
                                    if (ety.BenExpNum.ToUpper().Equals(point.ExpNum.ToUpper()))
                                    {
                                        ety.BenExpNum = GxDHstring;
                                    }
                                    else
                                    {
                                        ety.EndExpNum = GxDHstring;
                                    }
                                    bllline.ModifyData(ety, strOldBen, strOldEnd, ety.Id);
                                }
                                #endregion
                                //判断管点号是要删除的管线的起点或终点
                                if (point.ExpNum.ToUpper() == strOldBen.ToUpper() || point.ExpNum.ToUpper() == strOldEnd.ToUpper())
                                {
                                    // 调用引用类的方法，启动对象编辑
                                    cadLine.UpgradeOpen();
                                    // This repeats the earlier test on the saved original numbers,
                                    // so every line that reaches this point is erased. UpgradeOpen
                                    // is needed because the line was opened ForRead.
                                    cadLine.Erase();//删除管线对象
                                }
                            }
                        }
                    }
                }
                // Committing the nested transaction makes the erase final only once the caller's
                // outer transaction also commits.
                tempTrans.Commit();
            }
        }
        #endregion

        #region -- 获取管线点的所有信息/获取实体目录的所有信息/获取视图或图纸中的管线点实体的所有信息 --
        /// <summary>
        /// 获取管点信息
        /// </summary>
        /// <param name="blockObject">管点图块对象</param>
        /// <returns></returns>
        public EntPipePoint GetPipePointEntity(BlockReference blockObject, bool isSelect = false)
        {
            // Runs the decoding in its own transaction. Any exception, including a block without
            // an extension dictionary, is replaced by the fixed message, so callers cannot tell
            // the causes apart.
            EntPipePoint point = new EntPipePoint();
            try
            {
                // 获取当前文档实例化
                Database db = AD.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    point = GetPipePointEntity(blockObject, tr, isSelect);
                    tr.Commit(); //结束事务
                }
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("您所选的对象没扩展属性！");
            }
            return point;
        }

        /// <summary>
        /// 获取管点信息
        /// </summary>
        /// <param name="blockObject">管点图块对象</param>
        /// <param name="trans">事务对象</param>
        /// <returns></returns>
        public EntPipePoint GetPipePointEntity(BlockReference blockObject, Transaction trans, bool isSelect = false)
        {
            // Decoding with a caller-supplied transaction. The block must have an extension
            // dictionary. If the dictionary lacks the ComApplication.SerchKeyString entry, or the
            // Xrecord is empty, an empty EntPipePoint is returned instead of null.
            EntPipePoint point = new EntPipePoint();
            DBDictionary pointInfoDictionary = trans.GetObject(blockObject.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
            if (pointInfoDictionary.Contains(ComApplication.SerchKeyString))
            {
                Xrecord xRecord = (Xrecord)trans.GetObject(pointInfoDictionary.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);
                ResultBuffer res = xRecord.Data;
                TypedValue[] value = res.AsArray();
                if (value.Length != 0)
                {
                    SymmetricMethod sm = new SymmetricMethod();
                    // Only the first value is read, decrypted with SymmetricMethod.Decrypto and
                    // deserialized from JSON, reversing what CreatePoint stored. Blocks from
                    // DrawCoor hold a plain measure number under the same key and are not in this
                    // format.
                    point = JsonClass.JsonToObject<EntPipePoint>(sm.Decrypto(value[0].Value.ToString()));
                }
            }
            return point;
        }

        /// <summary>
        /// 获取管点信息
        /// </summary>
        /// <param name="blockObject">管点图块对象</param>
        /// <returns></returns>
        private Dictionary<EPointXrecordInfo, string> LzxGetXrecord(BlockReference blockObject)
        {
            Dictionary<EPointXrecordInfo, string> pointXRecord = new Dictionary<EPointXrecordInfo, string>();
            try
            {
                // 获取当前文档实例化
                Database db = AD.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    pointXRecord = GetXrecordSub(blockObject, tr);

                    tr.Commit(); //结束事务
                }
            }
            catch { }
            return pointXRecord;
        }


        /// <summary>
        /// 获取管点信息
        /// </summary>
        /// <param name="blockObject">管点图块对象</param>
        /// <param name="trans">事务对象</param>
        /// <returns></returns>
        private static Dictionary<EPointXrecordInfo, string> GetXrecordSub(BlockReference blockObject, Transaction trans)
        {
            Dictionary<EPointXrecordInfo, string> pointXRecord = new Dictionary<EPointXrecordInfo, string>();
            // 获取图块对象的扩展字典
            EntPipePoint point = new EntPipePoint();
            DBDictionary pointInfoDictionary = trans.GetObject(blockObject.ExtensionDictionary, OpenMode.ForRead, false) as DBDictionary;
            Xrecord xRecord = (Xrecord)trans.GetObject(pointInfoDictionary.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);
            ResultBuffer res = xRecord.Data;
            return pointXRecord;
        }
        #endregion

        #region -- 从地图上获取点位坐标 --
        public Com.Struct.Point GetPointFromMap()
        {
            // Returns the picked point in raw drawing coordinates, without the X/Y swap the
            // pipe-point methods apply. On a cancelled prompt the freshly constructed point is
            // returned unchanged.
            Com.Struct.Point point = new Com.Struct.Point();
            CADAppliction.EscSelectObject();
            CADAppliction.SetCADFocus();
            //选择观察测量的坐标点
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            PromptPointOptions ppo = new PromptPointOptions("\n请点击");
            // Setting BasePoint to the origin makes the prompt draw a rubber-band line from
            // (0,0,0) to the cursor.
            ppo.BasePoint = new Point3d(0.0, 0.0, 0.0);
            PromptPointResult ppr = ed.GetPoint(ppo);
            if (ppr.Status == PromptStatus.OK)//建立监控对象
            {
                point.x = ppr.Value.X;
                point.y = ppr.Value.Y;
                point.z = ppr.Value.Z;
            }
            return point;
        }

        /// <summary>
        /// 从cad图中指定点坐标
        /// </summary>
        public Com.Struct.Point GetPointFromObject()
        {
            // Returns a position from the user's selection: a block's insertion point, a circle's
            // centre or a text's position. Only the last selected entity counts, and any other
            // entity type yields (0,0,0).
            Com.Struct.Point point = new Com.Struct.Point();
            CADAppliction.EscSelectObject();
            // 进入特殊对象选择过程
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            // 选择图中已存在的图形
            PromptSelectionResult psr = ed.GetSelection();
            // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
            if (psr.Status == PromptStatus.OK)
            {
                //打开事务处理
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity blockObject = null; //图块对象
                    bool bolResult = false;
                    // 将选择的图形串遍历到id中
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        // 将id赋值给图块对象
                        blockObject = tr.GetObject(blockObjId, OpenMode.ForRead) as Entity;
                        // Each pass overwrites blockObject, so after the loop it holds the last
                        // selected entity, not the first.
                        if (blockObject != null)
                        {
                            bolResult = true;
                        }
                    }
                    Point3d pt3d = new Point3d();
                    if (bolResult)
                    {
                        // Matching on the exact runtime type name means classes derived from
                        // these, such as Table from BlockReference, fall through to the empty
                        // branch and give the origin.
                        if (blockObject.GetType().Name == "BlockReference")
                        {
                            BlockReference lzxNote = (BlockReference)blockObject;
                            pt3d = lzxNote.Position;
                        }
                        else if (blockObject.GetType().Name == "Circle")
                        {
                            Circle cir = (Circle)blockObject;
                            pt3d = cir.Center;
                        }
                        else if (blockObject.GetType().Name == "DBText")
                        {
                            DBText dbText = (DBText)blockObject;
                            pt3d = dbText.Position;
                        }
                        else
                        {

                        }
                        point.x = pt3d.X;
                        point.y = pt3d.Y;
                        point.z = pt3d.Z;
                    }
                    tr.Commit(); // 结束事务的执行
                }
            }
            return point;
        }

        /// <summary>
        /// 获取拾取点的Z轴值
        /// </summary>
        /// <returns></returns>
        public double GetPointZValue()
        {
            // Returns the Z of the last selected entity by the same rules as GetPointFromObject.
            // Cancelling, an empty selection or an unhandled type all return 0, so 0 cannot be
            // told apart from a real zero elevation.
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            // 选择图中已存在的图形
            PromptSelectionResult psr = ed.GetSelection();
            // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
            if (psr.Status == PromptStatus.OK)
            {
                //打开事务处理
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity blockObject = null; //图块对象
                    bool bolResult = false;
                    // 将选择的图形串遍历到id中
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        // 将id赋值给图块对象
                        blockObject = tr.GetObject(blockObjId, OpenMode.ForRead) as Entity;
                        if (blockObject != null)
                        {
                            bolResult = true;
                        }
                    }
                    if (bolResult)
                    {
                        if (blockObject.GetType().Name == "BlockReference")
                        {
                            BlockReference lzxNote = (BlockReference)blockObject;
                            return lzxNote.Position.Z;
                        }
                        else if (blockObject.GetType().Name == "Circle")
                        {
                            Circle cir = (Circle)blockObject;
                            return cir.Center.Z;
                        }
                        else if (blockObject.GetType().Name == "DBText")
                        {
                            DBText dbText = (DBText)blockObject;
                            return dbText.Position.Z;
                        }
                        // The early returns leave the using block without Commit; the transaction
                        // only read objects, so nothing is lost.
                        return 0;
                    }
                    tr.Commit(); // 结束事务的执行
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// 菜单：从cad图中指定点获取管点
        /// </summary>
        public EntPipePoint GetPointEntity(BlockReference blockObject, bool isSelect = false)
        {
            Dictionary<EPointXrecordInfo, string> pointXRecord = LzxGetXrecord(blockObject);
            // A block without an extension dictionary yields a blank entity rather than an
            // exception, and only the position fields below are then filled.
            EntPipePoint point = blockObject.ExtensionDictionary == ObjectId.Null ? new EntPipePoint() : GetPipePointEntity(blockObject, isSelect);
            // Position is swapped back into stored X and Y, mirroring CreatePoint.
            point.X = blockObject.Position.Y;
            point.Y = blockObject.Position.X;
            // Z always comes from the drawn insertion point, so elevations written into block
            // positions by the elevation helpers replace the stored Z here.
            point.Z = blockObject.Position.Z;
            // Records which block the entity came from, so UpdatePoint_OnlyMap and
            // UpdatePoints_OnlyMap can reopen and replace it.
            point.ObjectId = blockObject.ObjectId;
            return point;
        }
        #endregion

        #region -- 获取视图或图纸中的管线点实体数据 --
        /// <summary>
        /// 框选截取数据
        /// </summary>
        /// <returns></returns>
        public List<EntPipePoint> GetPipePoints(bool isSelect_Point = true)
        {
            // Collects pipe points either from a direct selection of block references or from
            // every block crossing a polyline the user picks. Only blocks with extension
            // dictionaries are decoded; cancelling, or picking anything other than a Polyline,
            // returns an empty list.
            List<EntPipePoint> list = new List<EntPipePoint>();
            CADAppliction.SetCADFocus();
            // 获取当前文档实例化
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 建立过滤器，过滤除Insert对象之外的其它对象
                    TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert") };
                    SelectionFilter filter = new SelectionFilter(values);
                    PromptSelectionResult psr = null;
                    if (isSelect_Point)
                    {
                        // 获取所有的管点信息
                        psr = ed.GetSelection(filter);
                    }
                    else
                    {
                        // In polyline mode psr stays null unless a Polyline is picked, and that
                        // null is what makes the check below skip to an empty result.
                        PromptEntityOptions opt = new PromptEntityOptions("\n请选择一个多段线对象");
                        PromptEntityResult entity = ed.GetEntity(opt);
                        if (entity.Status == PromptStatus.OK)
                        {
                            Entity en = (Entity)tr.GetObject(entity.ObjectId, OpenMode.ForRead);
                            // 仅处理多段线中的边界点号
                            Point3dCollection point3Ds = new Point3dCollection();
                            if (en is Polyline)
                            {
                                // 设置边界点集合 
                                Polyline plo = (Polyline)en;
                                for (int i = 0; i < plo.NumberOfVertices; i++)
                                {
                                    Point3d point = plo.GetPoint3dAt(i); //多段线中的点为OCS系中的坐标，在使用是需要利用Utility的UcsToWorld方法，将其由OCS转换为WCS所描述的坐标。
                                    point3Ds.Add(point);
                                }
                                // The polyline's vertices form the crossing polygon, so blocks
                                // inside it or touching its edges are returned. It is treated as
                                // closed even if the polyline is open.
                                psr = ed.SelectCrossingPolygon(point3Ds, filter);
                            }
                        }
                    }
                    // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
                    if (psr != null && psr.Status == PromptStatus.OK)
                    {
                        // 将选择的图形串遍历到id中
                        foreach (ObjectId item in psr.Value.GetObjectIds())
                        {
                            // 将id赋值给图块对象
                            BlockReference blockObject = tr.GetObject(item, OpenMode.ForWrite) as BlockReference;
                            // 仅处理管点块中的文字(选定的实体，若没有扩展数据，则非需要数据）
                            if (blockObject.ExtensionDictionary != ObjectId.Null)
                            {
                                // Each block is decoded through GetPointEntity, which opens a
                                // nested transaction and overwrites X, Y and Z with the drawn
                                // position.
                                list.Add(GetPointEntity(blockObject));
                            }
                        }
                    }
                    tr.Commit(); //结束事务
                }
            }
            return list;
        }
        #endregion

        #region -- 仅更新图上实体的数据信息 --
        /// <summary>
        /// 仅更新图上实体的数据信息
        /// </summary>
        /// <param name="points">要更新的数据</param>
        public void UpdatePoints_OnlyMap(List<EntPipePoint> points, string strOldExpNum)
        {
            // 获取当前文档实例
            Database db = AD.WorkingDatabase; // 获取当前文档编辑器
            // Replaces each listed point's block in one shared transaction. Points whose ObjectId
            // is missing or ObjectId.Null are skipped, and the commit applies all replacements
            // together.
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CADPipePline cadPipeLine = new CADPipePline();
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    foreach (EntPipePoint point in points)
                    {
                        if (point.ObjectId != null)
                        {
                            // point.ObjectId is normally set by GetPointEntity, so these points
                            // are expected to come from an earlier read of the drawing.
                            ObjectId id = (ObjectId)point.ObjectId;
                            if (!id.IsNull)
                            {
                                id = UpdatePoint_OnlyMap_Sub(ed, tr, cadPipeLine, point, strOldExpNum, id);
                            }
                        }
                    }
                    tr.Commit(); //结束事务
                }
            }
        }

        /// <summary>
        /// 仅更新图上实体的数据信息
        /// </summary>
        /// <param name="point">要更新的数据</param>
        public void UpdatePoint_OnlyMap(EntPipePoint point, string strOldExpNum, bool isTxPlinePointUpdate = false)
        {
            // 获取当前文档实例
            Database db = AD.WorkingDatabase; // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CADPipePline cadPipeLine = new CADPipePline();
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    if (point.ObjectId != null)
                    {
                        ObjectId id = (ObjectId)point.ObjectId;
                        if (!id.IsNull)
                        {
                            id = UpdatePoint_OnlyMap_Sub(ed, tr, cadPipeLine, point, strOldExpNum, id, isTxPlinePointUpdate);
                        }
                    }
                    tr.Commit(); //结束事务
                }
            }
        }

        /// <summary>
        /// 仅更新图上实体的数据信息子方法
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="ta"></param>
        /// <param name="cadPipePline"></param>
        /// <param name="point"></param>
        /// <param name="strOldExpNum"></param>
        /// <param name="PointObjId"></param>
        /// <returns></returns>
        private ObjectId UpdatePoint_OnlyMap_Sub(Editor ed, Transaction ta, CADPipePline cadPipePline, EntPipePoint point, string strOldExpNum, ObjectId PointObjId, bool isTxPlinePointUpdate = false)
        {
            // Redraws one point: it zooms the view to the block, runs a small crossing selection
            // of lines around it, erases the old block and calls DrawPoint(point) to create the
            // new one.
            BlockReference blockReference = (BlockReference)ta.GetObject(PointObjId, OpenMode.ForWrite, false);
            EntPipePoint ptold = GetPointEntity(blockReference);
            // 修改与原点相邻的点信息
            //点的缩放比大于1时，原点在下面，管线起点在原点正下方0.01m，选择的框选的点却不能找到相应得点，导致括选范围较小
            Point3d basePonitBlock = blockReference.Position;
            Point3d pt3dMax = new Point3d(basePonitBlock.X + 0.1, basePonitBlock.Y + 0.1, basePonitBlock.Z);// 从管点图块中识取
            Point3d pt3dMin = new Point3d(basePonitBlock.X - 0.1, basePonitBlock.Y - 0.1, basePonitBlock.Z);
            double dblZoomValue = 20;
            // The view is zoomed to 20 units each side of the block because crossing-window
            // selection only sees what is on screen. This changes the user's view as a side
            // effect.
            CADViewTable.ZoomWindow(new Point3d(basePonitBlock.X + dblZoomValue, basePonitBlock.Y + dblZoomValue, 0), new Point3d(basePonitBlock.X - dblZoomValue, basePonitBlock.Y - dblZoomValue, 0));
            TypedValue[] tyValue = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Line") };
            SelectionFilter filter = new SelectionFilter(tyValue);
            PromptSelectionResult psr = ed.SelectCrossingWindow(pt3dMax, pt3dMin, filter);
            if (psr.Status == PromptStatus.OK)
            {
                if (psr.Value.Count != 0)
                {
                }
            }

            // 删除原始实体对象
            blockReference.Erase();
            // 重新画点 
            DrawPoint(point);
            // DrawPoint opens its own transaction nested inside the caller's, so the new block is
            // kept only when the outer transaction commits. The id returned is the one passed in,
            // which now belongs to the erased block; the new block's id is not returned.
            return PointObjId;
        }
        #endregion

        #region --其它--
        /// <summary>
        /// 删除选择的管线
        /// </summary>
        public void DeleteLineFromObjId()
        {
            // 获取当前文档实例
            Database db = AD.WorkingDatabase; // 获取当前文档编辑器
            // Erases every line id queued in lineObjIds in one transaction and then empties the
            // list. Each ObjectId entry must refer to a Line, because the as cast yields null for
            // anything else and Erase is called on the result.
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (object objId in lineObjIds)
                    {
                        if (objId != null)
                        {
                            if (objId is ObjectId)
                            {
                                ObjectId id = (ObjectId)objId;
                                Line line = tr.GetObject(id, OpenMode.ForWrite) as Line;
                                line.Erase();
                            }
                        }
                    }
                    tr.Commit(); //结束事务
                }
                // Clearing runs only after a successful commit; if an erase throws, the queued ids
                // remain for a later call.
                lineObjIds.Clear();
            }
        }

        /// <summary>
        /// 重开多个管点，绘制背景图或展绘管点，用框选指定的管点
        /// </summary>
        public void RestartManyPoint()
        {
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert") };
                SelectionFilter filter = new SelectionFilter(values);
                // 获取所有的管点信息
                PromptSelectionResult psr = ed.GetSelection(filter);
                // 如果用户选择了对象，则psr.Status =PromptStatus.OK; 
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        tr.Commit(); //结束事务
                    }
                }
            }
        }

        /// <summary>
        /// 快速移动点(modele中单独一个点的位移)
        /// </summary>
        public void FastMovePoint()
        {
            try
            {
                // 进入特殊对象选择过程
                CADAppliction.SetCADFocus();
                // 获取当前文档实例
                Database db = AD.WorkingDatabase; // 获取当前文档编辑器
                Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
                using (AC.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    PromptEntityResult en = ed.GetEntity("选取管点图块");
                    if (en.Status == PromptStatus.OK)
                    {
                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {
                            Entity originalEntity = (Entity)trans.GetObject(en.ObjectId, OpenMode.ForWrite, true);
                            if (originalEntity is BlockReference)
                            {
                            }
                            trans.Commit();
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                AC.ShowAlertDialog("管点移位发生错误：" + exp.Message);
            }
        }

        /// <summary>
        /// 移动管点图块对应的管线实体对象的位置
        /// </summary>
        /// <param name="trans">cad的事务处理对象</param>
        /// <param name="newBlockInsPoint">新的管点位置</param>
        /// <param name="oldBlockInsPoint">初始管点位置</param>
        /// <param name="id">需要移动的管线实体对象的ID对象</param>
        private static void FastMovePoint_Sub(Autodesk.AutoCAD.DatabaseServices.Transaction trans, ref Autodesk.AutoCAD.Geometry.Point3d newBlockInsPoint, ref Autodesk.AutoCAD.Geometry.Point3d oldBlockInsPoint, Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            // Moves any end of a line that sits on the old block position to the new one, inside
            // the caller's transaction.
            Line cadLine = trans.GetObject(id, OpenMode.ForWrite) as Line;
            if (cadLine != null)
            {
                Point3d pt3dStart = cadLine.StartPoint;
                Point3d pt3dEnd = cadLine.EndPoint;
                // oldBlockInsPoint is compared in swapped order, its first component against the
                // line's Y and its second against X, each formatted to two decimals. For example,
                // old (2500.004, 800.001) matches a start at (800.00, 2500.00). The new point is
                // written in its own component order.
                if (pt3dStart.Y.ToString("0.00").Equals(oldBlockInsPoint[0].ToString("0.00")) && pt3dStart.X.ToString("0.00").Equals(oldBlockInsPoint[1].ToString("0.00")))
                {
                    cadLine.StartPoint = new Point3d(newBlockInsPoint[0], newBlockInsPoint[1], newBlockInsPoint[2]);
                }
                if (pt3dEnd.Y.ToString("0.00").Equals(oldBlockInsPoint[0].ToString("0.00")) && pt3dEnd.X.ToString("0.00").Equals(oldBlockInsPoint[1].ToString("0.00")))
                {
                    cadLine.EndPoint = new Point3d(newBlockInsPoint[0], newBlockInsPoint[1], newBlockInsPoint[2]);
                }
            }
        }
        #endregion

        #region --查找高程为零的管线点--
        /// <summary>
        /// 查找高程为零的管点
        /// </summary>
        public void FindPointHZero(EntFindPointHZero fphz)
        {
            // Marks pipe points whose insertion Z is exactly zero. For each selected block on a
            // layer matching "*P*" that has an extension dictionary, it decodes the point and
            // optionally adds a circle and a text on the "高程为零" layer, both tagged with the
            // point's XData.
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert"), new TypedValue((int)DxfCode.LayerName, "*P*") };
                // The layer wildcard "*P*" keeps any layer whose name contains a P, and the match
                // is case-insensitive as in AutoCAD layer filters.
                SelectionFilter filter = new SelectionFilter(values);
                // 提示用户选择对象
                PromptSelectionResult psr = ed.GetSelection(filter);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        //获得当前数据库的块表(BlockTable)
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                        //获得块表记录
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                        ObjectId drawLayerId = CADLayer.CreateLayer("高程为零", 001);// 标记图层
                        foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                        {
                            BlockReference blockObject = trans.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;
                            // The test is exact, so a block at Z = 0.0001 is not marked.
                            if (blockObject.Position.Z == 0)
                            {
                                if (blockObject.ExtensionDictionary != ObjectId.Null)
                                {
                                    EntPipePoint point = GetPipePointEntity(blockObject);

                                    RegAppTable acRegAppTbl = trans.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                                    // The marker XData uses the same application names as
                                    // CreatePoint, the id and the number, but the third pair is
                                    // "文本内容" with the marker text instead of the point
                                    // explanation.
                                    List<TypedValue> tvList = new List<TypedValue>()
                            {
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.Id.ToString()),//主键Id号
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Id编号"),
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, point.ExpNum),
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "点号"),
                                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "文本内容"),
                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, fphz.DrawTextString)
                            };
                                    foreach (TypedValue value in tvList)
                                    {
                                        if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                        {
                                            string item = value.Value.ToString();
                                            if (!acRegAppTbl.Has(item))
                                            {
                                                RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                                                regAppTblRec.Name = item;
                                                acRegAppTbl.Add(regAppTblRec);
                                                trans.AddNewlyCreatedDBObject(regAppTblRec, true);
                                            }
                                        }
                                    }
                                    // The same ResultBuffer is assigned to both the circle and the
                                    // text, so both markers carry identical XData.
                                    ResultBuffer rb = new ResultBuffer(tvList.ToArray());
                                    if (fphz.IsDrawCircle)
                                    {
                                        // 在原点位置画圆，半径未指定时为2
                                        Circle myCircle = new Circle(blockObject.Position, Vector3d.ZAxis, fphz.Radius == 0 ? 2 : fphz.Radius);
                                        myCircle.LayerId = drawLayerId;
                                        btr.AppendEntity(myCircle);
                                        myCircle.XData = rb;
                                        trans.AddNewlyCreatedDBObject(myCircle, true);
                                    }

                                    if (fphz.IsDrawText && !string.IsNullOrEmpty(fphz.DrawTextString))
                                    {
                                        DBText dbTextEntity = new DBText();
                                        dbTextEntity.LayerId = drawLayerId;
                                        // The text is placed 0.5 units up and right of the block
                                        // at Z = 0, and only when a non-empty string was supplied.
                                        dbTextEntity.Position = new Point3d(blockObject.Position.X + 0.5, blockObject.Position.Y + 0.5, 0); // 插入点
                                        dbTextEntity.TextString = fphz.DrawTextString; //字符串
                                        dbTextEntity.Height = fphz.TextHeight;
                                        btr.AppendEntity(dbTextEntity);
                                        dbTextEntity.XData = rb;
                                        trans.AddNewlyCreatedDBObject(dbTextEntity, true);
                                    }
                                }
                            }
                        }
                        trans.Commit(); // 结束事务的执行
                    }
                }
            }
        }

        /// <summary>
        /// 生成随机的管点高程值
        /// </summary>
        /// <param name="Value_Z_Is_Zero">true:Z值为零，false：Z值不为零</param>
        public void UpdateRandomPointSurf_H(bool Value_Z_Is_Zero = true)
        {
            // Gives selected pipe points a random elevation close to a value the user types. With
            // Value_Z_Is_Zero true only blocks at Z = 0 change; with false every selected block
            // does. Each change is written to the database and to the block's Z, and the number
            // changed is reported.
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert") };
                SelectionFilter filter = new SelectionFilter(values);
                // 提示用户选择对象
                PromptSelectionResult psr = ed.GetSelection(filter);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        List<EntPipePoint> points = new List<EntPipePoint>();
                        DaoPipePoint bllPoint = new DaoPipePoint();
                        WinPromptText winPromptText = new WinPromptText();
                        // The dialog opens after the selection and while the transaction is open.
                        // A returned value of 0 is rejected with a message and nothing changes.
                        winPromptText.ShowDialog();
                        double dblValue = winPromptText.TextValue;
                        if (dblValue != 0)
                        {
                            long ticks = DateTime.Now.Ticks;
                            // The seed combines the low and high 32 bits of the tick count into
                            // one int; a single generator then serves the whole loop.
                            Random ran = new Random((int)(ticks & 0xFFFFFFFFL) | (int)(ticks >> 32));//解决循环里面生成随机数相等问题
                            int iNumber = 0;
                            foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                            {
                                BlockReference blockObject = tr.GetObject(blockObjId, OpenMode.ForWrite) as BlockReference;
                                if ((Value_Z_Is_Zero == true && blockObject.Position.Z == 0) || Value_Z_Is_Zero == false)
                                {
                                    if (blockObject.ExtensionDictionary != ObjectId.Null)
                                    {
                                        EntPipePoint point = GetPipePointEntity(blockObject);
                                        // Each elevation lies within 0.01 of the typed value:
                                        // (NextDouble − 0.5) / 50 ranges from −0.01 to just under
                                        // 0.01. For a value of 12.5 and a draw of 0.8 the result
                                        // is 12.5 + 0.3 / 50 = 12.506.
                                        double dblSurf_H = dblValue + (ran.NextDouble() - 0.5) / 50;
                                        Dictionary<string, object> updates = new Dictionary<string, object>();
                                        updates.Add("地面高程", dblSurf_H);
                                        updates.Add("管点状态", "手工加高程");
                                        // Points without ExpNum, or with an Id of −1 or below, are
                                        // left unchanged and not counted.
                                        if (!string.IsNullOrEmpty(point.ExpNum) && point.Id > -1)
                                        {
                                            // The database record is written immediately for each
                                            // point, while the drawing change waits for the commit
                                            // at the end. The state is also set to "手工加高程".
                                            bllPoint.ModifyPipePointValue(updates, point.ExpNum, point.Id);
                                            blockObject.Position = new Point3d(blockObject.Position.X, blockObject.Position.Y, dblSurf_H);
                                            iNumber++;
                                        }
                                    }
                                }
                            }
                            if (iNumber != 0)
                            {
                                WPFApplication.ShowMessageBox("总共修改：" + iNumber.ToString() + "个高程点！");
                            }
                        }
                        else
                        {

                            WPFApplication.ShowMessageBox("指定的高程值不能为零！");
                        }
                        tr.Commit(); // 结束事务的执行
                    }
                }
            }
        }

        /// <summary>
        /// 用身边的点的值赋给高程为零的管点
        /// </summary>
        public void UpdateLatelyPointSurf_H()
        {
            // Fills zero elevations from the nearest neighbour. For each selected zero-Z block
            // with an extension dictionary, it searches a square window around it for other blocks
            // with a nonzero Z, copies the nearest one's Z plus a small random jitter, and writes
            // it to the database and the block.
            double dblSearchKM = 3;//搜索的距离
            int iNumber = 0;
            CADAppliction.SetCADFocus();
            // 获取当前文档实例
            Database db = AD.WorkingDatabase;
            // 获取当前文档编辑器
            Editor ed = AC.DocumentManager.MdiActiveDocument.Editor;
            using (AC.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // 建立过滤器，过滤除Insert对象之外的其它对象
                TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert"), new TypedValue((int)DxfCode.LayerName, "*Point,*P") };
                SelectionFilter filter = new SelectionFilter(values);
                // 提示用户选择对象
                PromptSelectionResult psr = ed.GetSelection(filter);
                if (psr.Status == PromptStatus.OK)
                {
                    // The search half-width defaults to 3. A cancelled prompt, zero or a negative
                    // entry keeps that default.
                    PromptDoubleResult pdResult = ed.GetDouble("\n请输入获取附近高程的限定距离[默认:3.0]");
                    if (pdResult.Status == PromptStatus.OK)
                    {
                        double dblValue = pdResult.Value;
                        if (dblValue > 0)
                        {
                            dblSearchKM = dblValue;
                        }
                    }
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        DaoPipePoint bllPoint = new DaoPipePoint();
                        foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                        {
                            BlockReference blockObject = tr.GetObject(blockObjId, OpenMode.ForWrite) as BlockReference;
                            Point3d pt3d = blockObject.Position;
                            if (pt3d.Z == 0)
                            {
                                if (blockObject.ExtensionDictionary != ObjectId.Null)
                                {
                                    Point3d pt3dMax = new Point3d(pt3d.X + dblSearchKM, pt3d.Y + dblSearchKM, pt3d.Z);
                                    Point3d pt3dMin = new Point3d(pt3d.X - dblSearchKM, pt3d.Y - dblSearchKM, pt3d.Z);
                                    TypedValue[] values2 = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert") };
                                    SelectionFilter filter2 = new SelectionFilter(values2);
                                    // The window spans the search distance on each side of the
                                    // block; crossing-window selection only finds entities visible
                                    // in the current view.
                                    PromptSelectionResult psr2 = ed.SelectCrossingWindow(pt3dMax, pt3dMin, filter2);
                                    if (psr2.Status == PromptStatus.OK)
                                    {
                                        double dblFind = 0;
                                        // Starting at 100 means a neighbour is only accepted when
                                        // its 3D distance is below 100, in addition to lying
                                        // inside the window.
                                        double dblDis = 100;
                                        foreach (ObjectId blockObjId2 in psr2.Value.GetObjectIds())
                                        {
                                            long ticks = DateTime.Now.Ticks;
                                            Random ran = new Random((int)(ticks & 0xFFFFFFFFL) | (int)(ticks >> 32));//解决循环里面生成随机数相等问题
                                            BlockReference blockObject2 = tr.GetObject(blockObjId2, OpenMode.ForRead) as BlockReference;
                                            // Blocks on layers whose name contains "POINT" in any
                                            // case are ignored as sources, so other pipe-point
                                            // layers supply the elevations.
                                            if (!blockObject2.Layer.ToUpper().Contains("POINT"))
                                            {

                                                Point3d pt3d2 = blockObject2.Position;
                                                if (pt3d2.Z != 0)
                                                {
                                                    // DistanceTo is measured in 3D from a point at Z =
                                                    // 0, so a neighbour's own elevation adds to its
                                                    // distance. One 2 units away at Z = 10 counts as √(4
                                                    // + 100) ≈ 10.2.
                                                    double dblDis2 = pt3d2.DistanceTo(pt3d);
                                                    if (dblDis2 < dblDis)
                                                    {
                                                        dblDis = dblDis2;
                                                        dblFind = pt3d2.Z + (ran.NextDouble() - 0.5) / 50;
                                                    }
                                                }
                                            }
                                        }
                                        // GetPointEntity supplies ExpNum and Id for the database
                                        // update, and it also overwrites X, Y and Z from the drawn
                                        // position.
                                        EntPipePoint point = GetPointEntity(blockObject);
                                        // dblFind stays 0 when no neighbour qualified, and such
                                        // points are left unchanged and not counted.
                                        if (dblFind != 0)
                                        {
                                            bllPoint.ModifyPipePointValue("地面高程", dblFind, point.ExpNum, point.Id);
                                            blockObject.Position = new Point3d(blockObject.Position.X, blockObject.Position.Y, dblFind);
                                            iNumber++;
                                        }
                                    }
                                }
                            }
                        }
                        tr.Commit(); // 结束事务的执行
                    }
                }
            }
            if (iNumber != 0)
            {
                WPFApplication.ShowMessageBox("总共修改：" + iNumber.ToString() + "个高程点！");
            }
        }
        #endregion

        #region -- 插入图块 --

        public ObjectId InsertFile(string strBlockName)
        {
            ObjectId id = ObjectId.Null;
            // The block file is looked up under the standard's folder. For standard "Std" and
            // block "PYJ" the path is SysPathString() followed by \Std\管线点图块文件\PYJ.dwg. A missing
            // file, or any failure while reading it, returns ObjectId.Null, which CreatePoint
            // turns into a block-not-found error.
            string strFile = ComApplication.SysPathString() + @"\" + strPipeStandardName + @"\管线点图块文件\" + strBlockName + ".dwg";
            if (strFile != "")
            {
                if (File.Exists(strFile))
                {
                    try
                    {
                        // The file is read into a separate Database with no document attached;
                        // CloseInput(true) reads it fully so the file can be released before the
                        // insert.
                        Database database = new Database(false, true);
                        database.ReadDwgFile(strFile, System.IO.FileShare.Read, true, null);//有自动关闭功能。
                        database.CloseInput(true);//不加确保程序所有的内存全部释放掉
                        // Insert copies the file's model space into the working drawing as a block
                        // definition named strBlockName and returns its id, so later lookups find
                        // the name in the block table.
                        id = HostApplicationServices.WorkingDatabase.Insert(strBlockName, database, true);
                        database.Dispose();
                    }
                    catch (System.Exception exception)
                    {
                        id = ObjectId.Null;
                    }
                }
            }
            return id;
        }

        private Database GetDatabaseFromFile(string sourceFileName)
        {
            Database source = new Database(false, true);
            source.ReadDwgFile(sourceFileName, System.IO.FileShare.Read, true, null);//有自动关闭功能。
            source.CloseInput(true);//不加确保程序所有的内存全部释放掉 
            return source;
        }

        private string FindFile(string FileName)
        {
            try
            {
                return HostApplicationServices.Current.FindFile(FileName, AC.DocumentManager.MdiActiveDocument.Database, FindFileHint.Default);
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        #endregion
    }
}
