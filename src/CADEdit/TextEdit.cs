/*
 * Moves or places annotation text in the active drawing so that it does not overlap lines, other
 * text or block references. Each command prompts for a filtered selection inside a document lock,
 * zooms to each item and probes candidate spots with crossing-window selections. A spot is free
 * when the window finds nothing, or when its single hit is the label itself or matches the label.
 * FleetnessMoveText and FleetnessMoveGcdText try eight fixed offsets through MoveText and
 * MoveGcdText. Those helpers run nested transactions, so their moves last only when the caller's
 * outer transaction commits. AutoMoveText instead writes new point-number text for pipe points by
 * searching outward in rings, and GetTextObject exports selected text as comma-separated lines.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Com;
using Com.Entity.Pipe;
using Com.Function;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TortaFen.CADEntity;
using TortaFen.CADPipe;

namespace TortaFen.CADEdit
{
    /// <summary>
    /// Has no fields, so every method reads the working database and the active editor afresh on
    /// each call.
    /// </summary>
    public class TextEdit
    {
        /// <summary>
        /// 一键文字移位
        /// </summary>
        public static void FleetnessMoveText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The lock covers the whole run, including MoveText's nested transactions, which move
            // text and add leader lines.
            using (var mydoclock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The outer transaction opens texts only for read, and MoveText starts its
                // transactions while this one is open, so they are nested and become permanent
                // only when this transaction commits.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //构造自定义自动选择过滤器条件
                    TypedValue[] tvs = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "Text"),
                        new TypedValue((int)DxfCode.LayerName,"*T*,缺陷代码*"),
                        new TypedValue((int)DxfCode.ColorIndex,256)
                    };
                    //将过滤条件装配成一个SelectionFilter对象
                    SelectionFilter sf = new SelectionFilter(tvs);
                    //请求用户选择过滤条件范围内的物体
                    PromptSelectionResult psr = ed.GetSelection(sf);
                    // Only Text entities reach this point: their layer matches either wildcard and
                    // their color is 256 (ByLayer). A cancelled or empty pick goes straight to
                    // Commit with nothing changed.
                    if (psr.Status == PromptStatus.OK)
                    {
                        foreach (var objId in psr.Value.GetObjectIds())
                        {
                            // The filter admits only single-line Text, so the as-cast yields a
                            // DBText. The measured width is used to shift the left-side candidates
                            // by the whole text width.
                            DBText textTmp = trans.GetObject(objId, OpenMode.ForRead) as DBText;
                            double textWidth = CADFunction.GetStringLenght(textTmp.TextString, textTmp.Height, textTmp.TextStyleId, textTmp.WidthFactor);
                            double textHeight = textTmp.Height;
                            Point3d textPoint = textTmp.Position;
                            Point3d startPoint = new Point3d(textPoint.X - 8, textPoint.Y - 8, textPoint.Z);
                            Point3d endPoint = new Point3d(textPoint.X + 8, textPoint.Y + 8, textPoint.Z);
                            // Zooms to a 16-by-16 window around the insertion point, for example
                            // (92,42)-(108,58) for a text at (100,50), so that the crossing
                            // selections in MoveText look at this area.
                            CADViewTable.ZoomWindow(startPoint, endPoint);
                            Point3d MovePoint = new Point3d();
                            // Each candidate is the lower-left corner of the text's new box, tried
                            // in this order: upper-right, right centred, above centred,
                            // upper-left, left centred, lower-left, below centred, lower-right.
                            // For a position of (100,50) with width 6 and height 2 the candidates
                            // are (101,51), (101,49), (97,51), (93,51), (93,49), (93,47), (97,47)
                            // and (101,47).
                            double deltnum = 1;
                            MovePoint = new Point3d(textPoint.X + deltnum, textPoint.Y + deltnum, textPoint.Z);
                            // MoveText returns true only when it has moved the text, so continue
                            // skips the remaining candidates. If all eight are rejected, the text
                            // stays where it was.
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X + deltnum, textPoint.Y - textHeight / 2, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X - textWidth / 2, textPoint.Y + deltnum, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X - deltnum - textWidth, textPoint.Y + deltnum, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X - deltnum - textWidth, textPoint.Y - textHeight / 2, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X - deltnum - textWidth, textPoint.Y - deltnum - textHeight, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X - textWidth / 2, textPoint.Y - deltnum - textHeight, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;
                            MovePoint = new Point3d(textPoint.X + deltnum, textPoint.Y - deltnum - textHeight, textPoint.Z);
                            if (MoveText(MovePoint, objId))
                                continue;

                        }
                    }
                    // Commit makes the nested moves and leader lines permanent. Disposing this
                    // transaction without committing would roll them back.
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// 移动文字到移点
        /// </summary>
        /// <param name="MovePoint">移点</param>
        /// <param name="TextObjectId">文字ID</param>
        /// <returns></returns>
        private static bool MoveText(Point3d MovePoint, ObjectId TextObjectId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // Becomes true only when the probed box is judged free. Only then are the leader line
            // drawn and the text moved.
            bool isLoad = false;
            // Nested inside the caller's transaction. It opens the same text for write while the
            // caller still holds it for read.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                DBText textTmp = trans.GetObject(TextObjectId, OpenMode.ForWrite) as DBText;
                double textWidth = CADFunction.GetStringLenght(textTmp.TextString, textTmp.Height, textTmp.TextStyleId, textTmp.WidthFactor);
                double textHeight = textTmp.Height;

                // Keeps the point nearest to the text's current position among those that
                // CADFunction returns for the text placed at MovePoint. The starting bound of 200
                // means points at 200 or more are ignored, and if none is closer, tempPp stays at
                // the origin.
                double tempDis = 200;
                Point3d tempPp = new Point3d();
                foreach (var pp in CADFunction.GetTextSidePosition(MovePoint, textTmp))
                {
                    double Dis = CADFunction.GetDistance(textTmp.Position, pp);
                    if (tempDis > Dis)
                    {
                        tempDis = Dis;
                        tempPp = pp;
                    }
                }

                Point3d startPoint = MovePoint;
                // The probe box is the area the text would cover with MovePoint as its lower-left
                // corner. For MovePoint (101,51), width 6 and height 2, it spans
                // (101,51)-(107,53).
                Point3d endPoint = new Point3d(MovePoint.X + textWidth, MovePoint.Y + textHeight, MovePoint.Z);
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Line,Text,Insert")
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                // Only lines, text and block references count as obstacles. Entities of any other
                // type inside the box do not block the spot.
                PromptSelectionResult psr = ed.SelectCrossingWindow(startPoint, endPoint, sf);
                if (psr.Status == PromptStatus.OK)
                {
                    // An empty result is free. Two or more hits always reject the spot.
                    if (psr.Value.Count == 0)
                    {
                        isLoad = true;
                    }
                    // A single hit is accepted when it is text whose trimmed, upper-cased string
                    // equals this text's. That covers the moving text itself or another text with
                    // the same string.
                    if (psr.Value.Count == 1)
                    {
                        foreach (ObjectId oid in psr.Value.GetObjectIds())
                        {
                            Entity ent = trans.GetObject(oid, OpenMode.ForRead) as Entity;
                            if (ent is DBText)
                            {
                                DBText dBText = (DBText)ent;
                                if (dBText.TextString.ToUpper().Trim().Equals(textTmp.TextString.ToUpper().Trim()))
                                {
                                    isLoad = true;
                                }
                            }
                        }

                    }
                }
                else if (psr.Status == PromptStatus.Error)
                {
                    // The editor reports a window that selects nothing as Error, so this is also
                    // treated as a free spot.
                    isLoad = true;
                }
                if (isLoad)
                {

                    //设置文字位置
                    Point3d xdPoint = textTmp.Position;
                    // The leader starts at the origin recorded in the XData when one is present,
                    // and otherwise at the text's position before the move.
                    ResultBuffer rBuffer = textTmp.XData;
                    if (rBuffer != null)
                    {
                        string sKeyName = "";
                        double x = 0;
                        double y = 0;
                        // Each application-name entry sets the key, and the very next value is
                        // read as a double when the key is the X or Y name. The key is cleared
                        // after every value, so later values under the same application are
                        // ignored.
                        ResultBufferEnumerator e = rBuffer.GetEnumerator();
                        while (e.MoveNext())
                        {
                            TypedValue val = e.Current;
                            if (val.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                            {
                                sKeyName = (string)val.Value;
                            }
                            else
                            {
                                switch (sKeyName)
                                {
                                    case "原点坐标X":
                                        x = (double)val.Value;
                                        break;
                                    case "原点坐标Y":
                                        y = (double)val.Value;
                                        break;
                                    default:
                                        break;
                                }
                                sKeyName = "";
                            }
                        }
                        // The recorded origin is used only when both coordinates are non-zero. If
                        // either is missing or exactly 0, the pre-move text position stays the
                        // start point.
                        if (x != 0 && y != 0)
                        {
                            xdPoint = new Point3d(x, y, 0);
                        }
                    }
                    // Draws the leader from the start point to the chosen side point, on layer
                    // ExpNumMoveLine with color 7.
                    CADEntity.CADEntity.ValnoniaCreateLine(xdPoint, tempPp, CADLayer.CreateLayer("ExpNumMoveLine", 7));

                    // The text is moved after xdPoint was read, so the leader still starts at the
                    // old position.
                    textTmp.Position = MovePoint;
                }
                trans.Commit();

            }
            return isLoad;
        }
        /// <summary>
        /// 自动移动图面标识
        /// </summary>
        public static void AutoMoveText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (var mydoclock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Both collections are filled in the first transaction and read after it closes.
                // dicLayer maps each text layer to the color of the first point seen on it; later
                // colors for the same layer are ignored.
                List<EntPipePoint> pipePoints = new List<EntPipePoint>();
                Dictionary<string, int> dicLayer = new Dictionary<string, int>();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //构造自定义自动选择过滤器条件
                    TypedValue[] tvs = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "Insert"),
                        new TypedValue((int)DxfCode.LayerName,"*P*")
                    };
                    //将过滤条件装配成一个SelectionFilter对象
                    SelectionFilter sf = new SelectionFilter(tvs);
                    //请求用户选择过滤条件范围内的物体
                    PromptSelectionResult psr = ed.GetSelection(sf);
                    if (psr.Status == PromptStatus.OK)
                    {
                        //获取管线点
                        CADPipePoint cadPipe = new CADPipePoint();
                        foreach (var item in psr.Value.GetObjectIds())
                        {
                            var pointTmp = trans.GetObject(item, OpenMode.ForRead) as BlockReference;
                            // Skips blocks whose layer contains ZJ in any letter case. For
                            // example, a layer named WSPZJ passes the *P* filter but is left out
                            // here.
                            if (!pointTmp.Layer.ToUpper().Contains("ZJ"))
                            {
                                EntPipePoint entPipePoint = cadPipe.GetPipePointEntity(pointTmp, false);
                                pipePoints.Add(entPipePoint);
                                if (!dicLayer.ContainsKey(entPipePoint.TextLayerName))
                                {
                                    dicLayer.Add(entPipePoint.TextLayerName, entPipePoint.LayerColor);
                                }
                            }
                        }
                    }

                    trans.Commit();
                }
                //写字型地址
                ObjectId TextStyle_OId = CADTextStyle.CreateTextStyle("PipeTextStyle", CADAppliction.Param.TextFontFileName, CADAppliction.Param.TextBigFontFileName);
                //获取搜索关键字符串
                string SerchKeyStr = ComApplication.SerchKeyString;
                //按图层开始写点号
                foreach (KeyValuePair<string, int> layerObj in dicLayer)
                {
                    //创建图层
                    ObjectId LayerTmp_OId = CADLayer.CreateLayer(layerObj.Key, layerObj.Value);
                    ObjectId LayerTmp2_OId = CADLayer.CreateLayer("BD", 7);
                    //定排列顺序
                    var pipePoinsTmp = pipePoints.Where(b => b.TextLayerName == layerObj.Key).OrderBy(b => b.X).ThenBy(b => b.Y);
                    foreach (var pipPoint in pipePoinsTmp)
                    {
                        double textLen = (CADFunction.GetStringLenght(pipPoint.ExpNum, CADAppliction.Param.DHTextHeight, TextStyle_OId, CADAppliction.Param.DHTextWidthFactor));
                        // The point's Y becomes the drawing X and its X becomes the drawing Y. For
                        // example, X=3000 and Y=500 give pt (500,3000).
                        Point3d pt = new Point3d(pipPoint.Y.Value, pipPoint.X.Value, pipPoint.Z.Value);
                        //放大显示
                        CADViewTable.ZoomWindow(new Point3d(pt.X - 30, pt.Y - 30, 0), new Point3d(pt.X + 30, pt.Y + 30, 0));
                        // The search radius starts at half the text height and grows by 0.25 up to
                        // 25. With a height of 2 that gives radii 1, 1.25 and so on up to 25,
                        // which is 97 rings. If no ring has a free spot, the point gets no label.
                        double draw = CADAppliction.Param.DHTextHeight / 2;//控制距离的
                        bool isL = false;
                        while (draw <= 25)
                        {
                            //每5度转一圈
                            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                //创建文字插入点
                                BlockTable bkTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                BlockTableRecord bkRD = (BlockTableRecord)trans.GetObject(bkTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                                double jiandu = 0;
                                // The angle advances 5 degrees at a time in radians, from 0 up to
                                // a full turn. Each ring therefore probes about 72 directions,
                                // starting east of the point and turning counter-clockwise.
                                while (jiandu <= 360 * Math.PI / 180)
                                {
                                    Point3d pTemp = new Point3d(pt[0] + draw * Math.Cos(jiandu), pt[1] + draw * Math.Sin(jiandu), pt[2]); //第一个是X坐标，第二个是Y坐标，第三个是Z坐标  

                                    // The probe box is centred on pTemp and has the text's width
                                    // and height. For pTemp (10,20), width 6 and height 2, it
                                    // spans (7,19)-(13,21).
                                    Point3d leftPoint = new Point3d(pTemp.X - textLen / 2, pTemp.Y - CADAppliction.Param.DHTextHeight / 2, 0);
                                    Point3d rightPoint = new Point3d(pTemp.X + textLen / 2, pTemp.Y + CADAppliction.Param.DHTextHeight / 2, 0);
                                    //检测文字插入点是否压线
                                    TypedValue[] tvs = new TypedValue[]
                                 {
                                    new TypedValue((int)DxfCode.Start, "Line,Text,Insert")
                                 };
                                    SelectionFilter sf = new SelectionFilter(tvs);
                                    PromptSelectionResult psr = ed.SelectCrossingWindow(leftPoint, rightPoint, sf);
                                    bool isLB = false;
                                    // Unlike MoveText, any hit at all rejects the spot. Only an
                                    // empty OK result or an Error status counts as free.
                                    if (psr.Status == PromptStatus.OK)
                                    {
                                        if (psr.Value.Count == 0)
                                        {
                                            isLB = true;
                                        }
                                    }
                                    else if (psr.Status == PromptStatus.Error)
                                    {
                                        isLB = true;
                                    }
                                    if (isLB)
                                    {
                                        //创建文字
                                        Point3d insertPoint = new Point3d(leftPoint.X, leftPoint.Y, leftPoint.Z);
                                        DBText dBText = new DBText();
                                        dBText.TextString = pipPoint.ExpNum;
                                        dBText.Position = insertPoint;
                                        dBText.Height = CADAppliction.Param.DHTextHeight;
                                        dBText.WidthFactor = CADAppliction.Param.DHTextWidthFactor;
                                        dBText.LayerId = LayerTmp_OId;
                                        dBText.TextStyleId = TextStyle_OId;

                                        //加入模型空间
                                        bkRD.AppendEntity(dBText);

                                        //创建X扩展字典
                                        Xrecord xrecord = new Xrecord();
                                        ResultBuffer resultBuffer = new ResultBuffer();
                                        // The Xrecord holds two text values, ExpNum then MapNum.
                                        // Either is replaced by 空 when it is null or empty, and
                                        // the record is stored under SerchKeyStr.
                                        resultBuffer.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(pipPoint.ExpNum) ? "空" : pipPoint.ExpNum));
                                        resultBuffer.Add(new TypedValue((int)DxfCode.Text, string.IsNullOrEmpty(pipPoint.MapNum) ? "空" : pipPoint.MapNum));
                                        xrecord.Data = resultBuffer;
                                        dBText.CreateExtensionDictionary();
                                        DBDictionary dbX = (DBDictionary)trans.GetObject(dBText.ExtensionDictionary, OpenMode.ForWrite, false);
                                        dbX.SetAt(SerchKeyStr, xrecord);
                                        // Both new objects are registered with the transaction, so
                                        // they are committed or discarded together with it.
                                        trans.AddNewlyCreatedDBObject(xrecord, true);
                                        trans.AddNewlyCreatedDBObject(dBText, true);
                                        //画连线
                                        CADEntity.CADEntity.ValnoniaCreateLine(new Point3d(pt.X, pt.Y, pipPoint.Z.Value), insertPoint, CADLayer.CreateLayer("ExpNumMoveLine", 2));
                                        isL = true;
                                        break;
                                    }
                                    jiandu += 5 * Math.PI / 180;
                                }
                                trans.Commit();

                            }
                            if (isL)
                            {
                                break;
                            }
                            draw += 0.25;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 一键高程点文字移位
        /// </summary>
        public static void FleetnessMoveGcdText()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (var mydoclock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Attributes are opened for write in this outer transaction, and MoveGcdText
                // changes them through nested transactions. Their moves last only after this
                // transaction commits.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //构造自定义自动选择过滤器条件
                    TypedValue[] tvs = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "Insert"),
                        new TypedValue((int)DxfCode.LayerName,"GCD,高程点")
                    };
                    //将过滤条件装配成一个SelectionFilter对象
                    SelectionFilter sf = new SelectionFilter(tvs);
                    //请求用户选择过滤条件范围内的物体
                    PromptSelectionResult psr = ed.GetSelection(sf);
                    // Only block references on layer GCD or 高程点 are picked. Each attribute of each
                    // block is relocated on its own.
                    if (psr.Status == PromptStatus.OK)
                    {
                        foreach (var objId in psr.Value.GetObjectIds())
                        {
                            BlockReference pointTmp = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                            AttributeCollection attC = pointTmp.AttributeCollection;
                            foreach (var obj in attC)
                            {
                                AttributeReference pAttri = null;
                                // Handles collection entries that are either ids or attribute
                                // objects. Ids are opened for write here so that MoveGcdText can
                                // change the attribute.
                                if (obj is ObjectId)
                                {
                                    pAttri = trans.GetObject((ObjectId)obj, OpenMode.ForWrite) as AttributeReference;
                                }
                                else if (obj is AttributeReference)
                                {
                                    pAttri = (AttributeReference)obj;
                                }
                                double textWidth = CADFunction.GetStringLenght(pAttri.TextString, pAttri.Height, pAttri.TextStyleId, pAttri.WidthFactor);
                                double textHeight = pAttri.Height;
                                Point3d textPoint = pAttri.Position;
                                // The zoom window and all candidates are measured from the block's
                                // insertion point, not from the attribute's position.
                                Point3d startPoint = new Point3d(pointTmp.Position.X - 8, pointTmp.Position.Y - 8, pointTmp.Position.Z);
                                Point3d endPoint = new Point3d(pointTmp.Position.X + 8, pointTmp.Position.Y + 8, pointTmp.Position.Z);
                                CADViewTable.ZoomWindow(startPoint, endPoint);
                                Point3d MovePoint = new Point3d();
                                // Gaps are 0.6 horizontally (doubled to 1.2 on the left side) and
                                // 0.5 vertically. For a block at (100,50) with width 4 and height
                                // 1, the candidates in order are (100.6,49.5), (100.6,50.5),
                                // (98,50.5), (94.8,49.5), (94.8,50.5), (94.8,48.5), (98,48.5) and
                                // (100.6,48.5).
                                double deltnum = 0.6;
                                double drawBig = 0.5;
                                MovePoint = new Point3d(pointTmp.Position.X + deltnum, pointTmp.Position.Y - textHeight / 2, pointTmp.Position.Z);
                                // continue moves on to the block's next attribute and skips the
                                // remaining candidates. If none is free, the attribute keeps its
                                // place.
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X + deltnum, pointTmp.Position.Y + drawBig, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X - textWidth / 2, pointTmp.Position.Y + drawBig, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X - deltnum * 2 - textWidth, pointTmp.Position.Y - textHeight / 2, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X - deltnum * 2 - textWidth, pointTmp.Position.Y + drawBig, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X - deltnum * 2 - textWidth, pointTmp.Position.Y - drawBig - textHeight, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X - textWidth / 2, pointTmp.Position.Y - drawBig - textHeight, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;
                                MovePoint = new Point3d(pointTmp.Position.X + deltnum, pointTmp.Position.Y - drawBig - textHeight, pointTmp.Position.Z);
                                if (MoveGcdText(MovePoint, pAttri))
                                    continue;

                            }
                        }
                    }
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// 移动高程点文字到移点
        /// </summary>
        /// <param name="MovePoint">移点</param>
        /// <param name="pAttri">文字对象</param>
        /// <returns></returns>
        private static bool MoveGcdText(Point3d MovePoint, AttributeReference pAttri)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            bool isLoad = false;
            // Nested inside the caller's transaction. The attribute was opened for write by the
            // caller, and this transaction is used to read the hits.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                double textWidth = CADFunction.GetStringLenght(pAttri.TextString, pAttri.Height, pAttri.TextStyleId, pAttri.WidthFactor);
                double textHeight = pAttri.Height;

                double tempDis = 200;
                Point3d tempPp = new Point3d();
                foreach (var pp in CADFunction.GetTextSidePosition(MovePoint, pAttri))
                {
                    double Dis = CADFunction.GetDistance(pAttri.Position, pp);
                    if (tempDis > Dis)
                    {
                        tempDis = Dis;
                        tempPp = pp;
                    }
                }

                Point3d startPoint = MovePoint;
                // The probe box has MovePoint as its lower-left corner and the attribute's width
                // and height.
                Point3d endPoint = new Point3d(MovePoint.X + textWidth, MovePoint.Y + textHeight, MovePoint.Z);
                // No filter is used, so any entity in the box is a hit. A single hit is still
                // accepted when it is a block reference with an attribute whose trimmed,
                // upper-cased text matches, such as the block that owns this attribute.
                PromptSelectionResult psr = ed.SelectCrossingWindow(startPoint, endPoint);
                if (psr.Status == PromptStatus.OK)
                {
                    if (psr.Value.Count == 0)
                    {
                        isLoad = true;
                    }
                    if (psr.Value.Count == 1)
                    {
                        foreach (ObjectId oid in psr.Value.GetObjectIds())
                        {
                            Entity ent = trans.GetObject(oid, OpenMode.ForRead) as Entity;
                            if (ent is BlockReference)
                            {
                                BlockReference blkR = (BlockReference)ent;
                                AttributeCollection attCTmp = blkR.AttributeCollection;
                                foreach (var obj in attCTmp)
                                {
                                    AttributeReference pAttri1 = null;
                                    if (obj is ObjectId)
                                    {
                                        pAttri1 = trans.GetObject((ObjectId)obj, OpenMode.ForWrite) as AttributeReference;
                                    }
                                    else if (obj is AttributeReference)
                                    {
                                        pAttri1 = (AttributeReference)obj;
                                    }
                                    if (pAttri1.TextString.ToUpper().Trim().Equals(pAttri.TextString.ToUpper().Trim()))
                                    {
                                        isLoad = true;
                                    }
                                }

                            }
                        }

                    }
                }
                else if (psr.Status == PromptStatus.Error)
                {
                    // A window that selects nothing is reported as Error and counts as free.
                    isLoad = true;
                }


                if (isLoad)
                {
                    //设置文字位置
                    pAttri.Position = MovePoint;
                    // Left-baseline justification makes MovePoint the text's lower-left start,
                    // matching the probed box. AlignmentPoint is set to the same point.
                    pAttri.HorizontalMode = TextHorizontalMode.TextLeft;
                    pAttri.VerticalMode = TextVerticalMode.TextBase;
                    pAttri.AlignmentPoint = MovePoint;
                }
                trans.Commit();
            }
            return isLoad;
        }
        /// <summary>
        /// Exports the selected single-line text as lines of layer, content and X, Y and Z, after a
        /// header row, and hands the list to FileClass.WriteFile. It changes nothing in the
        /// drawing.
        /// </summary>
        public void GetTextObject()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //构造自定义自动选择过滤器条件
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Text")
                    };
                //将过滤条件装配成一个SelectionFilter对象
                SelectionFilter sf = new SelectionFilter(tvs);
                //请求用户选择过滤条件范围内的物体
                PromptSelectionResult psr = ed.GetSelection(sf);
                if (psr.Status == PromptStatus.OK)
                {
                    List<string> dataObj = new List<string>();
                    dataObj.Add("图层名称,文本内容,X,Y,Z");
                    foreach (var objId in psr.Value.GetObjectIds())
                    {
                        DBText textTmp = trans.GetObject(objId, OpenMode.ForRead) as DBText;
                        Point3d textPoint = textTmp.Position;
                        // Coordinates use three decimals in the invariant culture, so the decimal
                        // mark is always a dot and never clashes with the comma separators. For
                        // example, X 1234.56789 becomes 1234.568.
                        dataObj.Add(textTmp.Layer + "," + textTmp.TextString + "," + textPoint.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + textPoint.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + textPoint.Z.ToString("0.000", CultureInfo.InvariantCulture));
                    }
                    if (dataObj.Count > 0)
                    {
                        FileClass.WriteFile(dataObj);
                    }
                }
                trans.Commit();
            }
        }
    }
}
