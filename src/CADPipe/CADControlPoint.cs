/*
 * Draws surveying control points into AutoCAD model space and reads them back. Each point becomes
 * a scaled block reference with a name label, plus a leader line and height label when requested.
 * Every drawn entity carries the point's attributes as an Xrecord in its extension dictionary.
 * DrawControlPoint picks the block and layer from the first letter of the point name, reuses layer
 * ids cached in dicLayerObjectId, calls CreateXrecord for each entity and then zooms to the
 * points' extent. GetBlockOutHarvest reverses the path: the user's selection passes through
 * GetEntKZDTable and GetKZDXrecord. GetKZDInfoName fixes the field order, so writing and reading
 * match values by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Com;
using Com.Struct;
using Com.Entity;
using Com.Function;
using Com.ExpandMethod;

namespace TortaFen.CADPipe
{
    /// <summary>
    /// Instances hold state shared across calls: textObjectId, set by CreateControlPointTextStyle,
    /// and the layer cache. Keeping one instance lets repeated DrawControlPoint calls reuse layers
    /// it has already created.
    /// </summary>
    public class CADControlPoint
    {
        /// <summary>
        /// 创建控制点块
        /// </summary>
        public void CreateControlPointBlock()
        {
            // One document lock covers all the block-definition calls, so the drawing can be
            // written even when this is called from outside a command.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.TrianglePt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.STrianglePt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.WirewayPt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.MappingPt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.NMappingPt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.GPSPt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.GPSPt();
                CADEntity.CADBlock.CreateBlock.CreateBlockControlPoint.LevelPt();
            }
        }
        /// <summary>
        /// 创建文本样式用于导线点显示
        /// </summary>
        public void CreateControlPointTextStyle()
        {
            // Until this runs textObjectId stays null, and DrawControlPoint then leaves its
            // labels' text style unset.
            textObjectId = CADEntity.CADTextStyle.CreateTextStyle("控制点样式", "宋体");
        }
        /// <summary>
        /// 设置AutoCAD为首窗口
        /// </summary>
        public void SetCADFocus()
        {
            CADAppliction.SetCADFocus();
        }
        /// <summary>
        /// 绘制控制点
        /// </summary>
        /// <param name="douSize"></param>
        /// <param name="controlPoints"></param>
        public void DrawControlPoint(double douSize, List<EntControlPoint> controlPoints, bool isGc)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction mytrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)mytrans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    // Model space is opened for write because every block, line and label below is
                    // appended to it.
                    BlockTableRecord btr = (BlockTableRecord)mytrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    // i is only a first-iteration marker, so the extent variables are seeded from
                    // the first point rather than from zero.
                    int i = 0;
                    // With an empty list these stay 0, and the final zoom window becomes (-10,10)
                    // to (10,-10), a 20 by 20 view around the origin.
                    double maxX = 0, maxY = 0, minX = 0, minY = 0;

                    foreach (EntControlPoint kzd in controlPoints)
                    {
                        //记录坐标最小值进行图形窗口化
                        if (i == 0)
                        {
                            maxX = kzd.X;
                            maxY = kzd.Y;
                            minX = kzd.X;
                            minY = kzd.Y;
                        }
                        else
                        {
                            if (kzd.X > maxX)
                                maxX = kzd.X;
                            if (kzd.X < minX)
                                minX = kzd.X;
                            if (kzd.Y > maxY)
                                maxY = kzd.Y;
                            if (kzd.Y < minY)
                                minY = kzd.Y;
                        }

                        // The elevation H is used as the insertion Z, so blocks sit at their
                        // height while the line and labels are placed at Z 0.
                        Point3d position = new Point3d(kzd.X, kzd.Y, kzd.H);
                        // These defaults apply to any name that matches no branch below. The color
                        // index 1 is used for every layer this method creates.
                        string kzdBlockName = "SZD";
                        string layerName = "水准点";
                        int layerColorIndex = 1;
                        // PadRight(1) turns an empty or blank name into a single space, so
                        // Substring(0,1) cannot throw. The comparison uses the uppercased first
                        // letter, so "i12" is treated as a traverse point.
                        if (kzd.KZDName.Trim().PadRight(1).Substring(0,1).ToUpper().Equals("I"))
                        {
                            //导线点
                            if (kzd.YnMound)
                                kzdBlockName = "DXDyes";
                            else
                                kzdBlockName = "DXDno";

                            layerName = "导线点";
                        }
                        else if (kzd.KZDName.Trim().PadRight(1).Substring(0, 1).ToUpper().Equals("T") || kzd.KZDName.Trim().PadRight(1).Substring(0, 1).ToUpper().Equals("Z"))
                        {
                            //图根
                            if (kzd.YnMound)
                                kzdBlockName = "TGDyes";
                            else
                                kzdBlockName = "NoTGD";

                            layerName = "图根点";
                        }
                        else if ("CDERV".Contains(kzd.KZDName.Trim().PadRight(1).Substring(0, 1).ToUpper()))
                        {
                            kzdBlockName = "GPS";
                            layerName = "卫星定位点";
                        }
                        else
                        {
                            //水准点
                            kzdBlockName = "SZD";
                            layerName = "水准点";
                        }


                        // The block table indexer requires a definition with this name to already
                        // exist in the drawing, as created by CreateControlPointBlock.
                        Autodesk.AutoCAD.DatabaseServices.BlockReference controlBlock = new BlockReference(position, bt[kzdBlockName]);
                        // douSize scales the block uniformly. All the offsets and text heights
                        // below are multiples of it, so the whole symbol grows together.
                        controlBlock.ScaleFactors = new Scale3d(douSize);

                        // The cache is looked up before creating a layer, so each layer name is
                        // created at most once per instance. The same check is repeated for each
                        // entity drawn below.
                        if(dicLayerObjectId.ContainsKey(layerName))
                            controlBlock.LayerId = (ObjectId)dicLayerObjectId[layerName];
                        else
                        {
                            ObjectId layerId = CADEntity.CADLayer.CreateLayer(layerName, layerColorIndex);
                            dicLayerObjectId.Add(layerName, layerId);
                            controlBlock.LayerId = layerId;
                        }

                        // The entity is appended before CreateXrecord runs, because an extension
                        // dictionary can only be created on an object that is already in the
                        // database.
                        ObjectId wayKZD = btr.AppendEntity(controlBlock);

                        // CreateXrecord opens and commits its own nested transaction, while this
                        // outer transaction is still open.
                        CreateXrecord(kzd, controlBlock);
                        mytrans.AddNewlyCreatedDBObject(controlBlock, true);

                        Point3d pt3;
                        // In height mode, a point at (100,200) with douSize 1 gets a line from
                        // x=102.5 to x=112.5 at y=200. The height text is centred at x=107.5 with
                        // its top at y=199.5, and the name sits above it with its bottom at
                        // y=200.4.
                        if (isGc)
                        {
                            Point3d lpt1 = new Point3d(position.X + 2 * douSize + 0.5,
                                                       position.Y,
                                                       0);
                            Point3d lpt2 = new Point3d(position.X + 12 * douSize + 0.5,
                                                       position.Y,
                                                       0);

                            Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(lpt1, lpt2);
                            
                            
                            if(dicLayerObjectId.ContainsKey(layerName))
                                line.LayerId = (ObjectId)dicLayerObjectId[layerName];
                            else
                            {
                                ObjectId layerId = CADEntity.CADLayer.CreateLayer(layerName, layerColorIndex);
                                dicLayerObjectId.Add(layerName, layerId);
                                line.LayerId = layerId;
                            }

                            ObjectId kzdLineId = btr.AppendEntity(line);

                            CreateXrecord(kzd, line);
                            mytrans.AddNewlyCreatedDBObject(line, true);

                            DBText heightText = new DBText();
                            Point3d hpt = new Point3d(position.X + 7 * douSize + 0.5,
                                                      position.Y - 0.5 * douSize,
                                                      0);
                            // The height is always shown with exactly three decimals, e.g. 12.3
                            // becomes "12.300".
                            heightText.TextString = kzd.H.ToString("0.000");
                            heightText.Position = hpt;
                            heightText.Height = 2 * douSize;
                            // With centred or top alignment, DBText positions itself by
                            // AlignmentPoint, so it is set to the same point as Position.
                            heightText.HorizontalMode = TextHorizontalMode.TextCenter;
                            heightText.VerticalMode = TextVerticalMode.TextTop;
                            heightText.AlignmentPoint = hpt;

                            if (dicLayerObjectId.ContainsKey(layerName))
                                heightText.LayerId = (ObjectId)dicLayerObjectId[layerName];
                            else
                            {
                                ObjectId layerId = CADEntity.CADLayer.CreateLayer(layerName, layerColorIndex);
                                dicLayerObjectId.Add(layerName, layerId);
                                heightText.LayerId = layerId;
                            }

                            // The boxed ObjectId is only unboxed when a style was created;
                            // otherwise the label keeps its default style.
                            if (textObjectId != null)
                            {
                                heightText.TextStyleId = (ObjectId)textObjectId;
                            }

                            ObjectId heightObjectId = btr.AppendEntity(heightText);
                            CreateXrecord(kzd, heightText);
                            mytrans.AddNewlyCreatedDBObject(heightText, true);

                            pt3 = new Point3d(position.X + 7 * douSize + 0.5,
                                                  position.Y + 0.4 * douSize,
                                                  0);
                        }
                        else
                        {
                            // Without height labels the name sits closer to the symbol. For a
                            // point at (100,200) with douSize 1, it is centred at x=103.5 with its
                            // bottom at y=200.2.
                            pt3 = new Point3d(position.X + 3 * douSize + 0.5,
                                                  position.Y + 0.2 * douSize,
                                                  0);
                        }
                         
                        DBText nameText = new DBText();
                        nameText.TextString = kzd.KZDName.Trim();
                        nameText.Position = pt3;
                        nameText.Height = 2 * douSize;
                        nameText.HorizontalMode = TextHorizontalMode.TextCenter;
                        nameText.VerticalMode = TextVerticalMode.TextBottom;
                        nameText.AlignmentPoint = pt3;

                        if (dicLayerObjectId.ContainsKey(layerName))
                            nameText.LayerId = (ObjectId)dicLayerObjectId[layerName];
                        else
                        {
                            ObjectId layerId = CADEntity.CADLayer.CreateLayer(layerName, layerColorIndex);
                            dicLayerObjectId.Add(layerName, layerId);
                            nameText.LayerId = layerId;
                        }

                        if (textObjectId != null)
                        {
                            nameText.TextStyleId = (ObjectId)textObjectId;
                        }

                        ObjectId nameObjectId = btr.AppendEntity(nameText);
                        CreateXrecord(kzd, nameText);
                        mytrans.AddNewlyCreatedDBObject(nameText, true);

                        // Incremented after each point so that only the first point seeds the
                        // extents.
                        i++;
                    }

                    // The commit comes before zooming so the new entities exist when the view
                    // changes.
                    mytrans.Commit();

                    // The window is padded by 10 drawing units on every side. Points spanning x
                    // 100–300 and y 50–80 give a view 220 wide and 50 high, centred at (200,65).
                    ZoomWindows(new Com.Struct.Point(minX - 10, maxY + 10, 0), new Com.Struct.Point(maxX + 10, minY - 10, 0));

                    CADAppliction.SetCADFocus();
                }
            }
        }
        /// <summary>
        /// 获取矩形选择框对角点
        /// </summary>
        /// <returns></returns>
        public Com.Struct.Point[] GetRange()
        {
            // Brings AutoCAD to the front so the user can pick in the drawing window.
            CADAppliction.SetCADFocus();

            // If the first pick is cancelled neither element is assigned. If only the corner pick
            // is cancelled, PT[1] keeps its default value, so callers must check both.
            Com.Struct.Point[] PT = new Com.Struct.Point[2];
            
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//给当前工程文件加锁
            {
                PromptPointOptions ppo = new PromptPointOptions("\n请点击");
                ppo.BasePoint = new Point3d(0, 0, 0);
                PromptPointResult ppr = ed.GetPoint(ppo);

                if (ppr.Status == PromptStatus.OK)
                {
                    Point3d pt = ppr.Value;
                    PT[0] = new Com.Struct.Point(pt.X, pt.Y,pt.Z);

                    //对角点
                    PromptCornerOptions pco = new PromptCornerOptions("\n请再点击", ppr.Value);
                    pco.BasePoint = ppr.Value;
                    PromptPointResult pp2 = ed.GetCorner(pco);
                    if (pp2.Status == PromptStatus.OK)
                    {
                        Point3d pt2 = pp2.Value;
                        PT[1] = new Com.Struct.Point(pt2.X,pt2.Y,pt2.Z);
                    }
                }
            }

            return PT;
        }
        /// <summary>
        /// 获取选择框范围内图块进行地物编辑（非批量）
        /// </summary>
        public Dictionary<string, EntControlPoint> GetBlockOutHarvest()
        {
            CADAppliction.SetCADFocus();

            Dictionary<string, EntControlPoint> dic = new Dictionary<string, EntControlPoint>();
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

                Autodesk.AutoCAD.DatabaseServices.TypedValue[]
                    acTypValAr = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1];

                // The filter accepts only INSERT entities, so the selection returns block
                // references and the cast below yields a BlockReference.
                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "Insert"), 0);

                Autodesk.AutoCAD.EditorInput.SelectionFilter acSelFtr = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);

                PromptSelectionResult psr = ed.GetSelection(acSelFtr);

                if (psr.Status == PromptStatus.OK)
                {

                    using (Transaction mytrans = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId item in psr.Value.GetObjectIds())
                        {
                            BlockReference blockObject = mytrans.GetObject(item, OpenMode.ForRead) as BlockReference;

                            //根据块名判定要素
                            if ("HjKZDHjTGDHjGPSSJXyesSJXnoSJXnoSSJXyesSDXDnoDXDyesTGDnoTGDyesGPSNoTGDSZD".ToUpper().Contains(blockObject.Name.ToUpper()))
                            {
                                //判断块中是否存有物探属性数据
                                if (blockObject.ExtensionDictionary != ObjectId.Null)
                                {
                                    //获取控制点点列表
                                    EntControlPoint kzdEnt = GetEntKZDTable(blockObject);

                                    string kzdName = NumFormat.StringToDigitEven(kzdEnt.KZDName);

                                    //控制点名称如有重名则ID递增
                                    while (dic.ContainsKey(kzdName))
                                    {
                                        int index = NumFormat.GetFistNumPosition(kzdName);
                                        int num = 0;
                                        if (int.TryParse(kzdName.Substring(index), out num))
                                            kzdName = kzdName.Substring(0, index) + (num + 1).ToString();
                                        else
                                            kzdName = kzdName.Substring(0, index) + kzdName.Substring(index) + "1";
                                    }

                                    // The key may differ from kzdEnt.KZDName, which keeps the name
                                    // read from the record.
                                    dic.Add(kzdName, kzdEnt);
                                }
                            }
                        }
                    }
                }
            }

            return dic;
        }
        /// <summary>
        /// 缩放窗口
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        public void ZoomWindows(Com.Struct.Point pt1,Com.Struct.Point pt2)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            using (Transaction acTrans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                ViewTable viewTbl = (ViewTable)acTrans.GetObject(db.ViewTableId, OpenMode.ForRead);

                // The current view record is changed in memory and only takes effect through
                // SetCurrentView.
                ViewTableRecord view = ed.GetCurrentView();

                // Absolute differences make the corner order irrelevant. Only the midpoint and
                // size of the two points matter.
                view.Width = Math.Abs(pt1.x - pt2.x);
                view.Height = Math.Abs(pt1.y - pt2.y);
                view.CenterPoint = new Point2d((pt1.x + pt2.x) / 2, (pt1.y + pt2.y) / 2);

                ed.SetCurrentView(view);
                
                acTrans.Commit();
            }
        }
        /// <summary>
        /// 创建扩展属性
        /// </summary>
        /// <param name="EntKZDTable"></param>
        /// <param name="EntObject"></param>
        public void CreateXrecord(EntControlPoint EntKZDTable, Autodesk.AutoCAD.DatabaseServices.Entity EntObject)
        {
            // Y is stored under 横坐标值 and X under 纵坐标值. GetEntKZDTable reads them back with the
            // same mapping, so both sides must change together.
            System.Collections.Generic.Dictionary<string, string> dicXrecordInfo = new System.Collections.Generic.Dictionary<string, string>();
            dicXrecordInfo.Add("控制点号", EntKZDTable.KZDName);
            dicXrecordInfo.Add("控制等级", EntKZDTable.Grade);
            dicXrecordInfo.Add("横坐标值", EntKZDTable.Y.ToString());
            dicXrecordInfo.Add("纵坐标值", EntKZDTable.X.ToString());
            dicXrecordInfo.Add("地面高程", EntKZDTable.H.ToString());
            dicXrecordInfo.Add("高程等级", EntKZDTable.HeightGrade);
            dicXrecordInfo.Add("标石类型", EntKZDTable.IdStyle);
            dicXrecordInfo.Add("控制位置", EntKZDTable.Position);
            dicXrecordInfo.Add("控制备注", EntKZDTable.Remark);
            dicXrecordInfo.Add("保存状况", EntKZDTable.SaveStatus);
            dicXrecordInfo.Add("筑建年份", EntKZDTable.CreateYear);
            // A missing date is stored as an empty string. Otherwise the date is formatted with
            // the current culture's short date pattern.
            dicXrecordInfo.Add("入库时间", EntKZDTable.InsDate.HasValue ? EntKZDTable.InsDate.Value.ToShortDateString() : "");
            dicXrecordInfo.Add("记录编号", EntKZDTable.Id.ToString());

            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            // The method takes its own lock and transaction, so it also works when the caller
            // already has them open, as DrawControlPoint does.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction mytrans = db.TransactionManager.StartTransaction())
                {
                    Xrecord kzdInfoXrecord = new Xrecord();
                    ResultBuffer resultbuffer = new ResultBuffer();

                    List<string> keyList = GetKZDInfoName();
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        // Values are written as plain text in GetKZDInfoName order, with no keys,
                        // and any name missing from the map is written as "". Position is the only
                        // link to the field name when reading back.
                        resultbuffer.Add(new TypedValue((int)DxfCode.Text, dicXrecordInfo.ContainsKey(keyList[i]) ? dicXrecordInfo[keyList[i]] : ""));
                    }

                    kzdInfoXrecord.Data = resultbuffer;

                    // The entity must already be database-resident for this call to succeed.
                    EntObject.CreateExtensionDictionary();

                    DBDictionary exdic = (DBDictionary)mytrans.GetObject(EntObject.ExtensionDictionary, OpenMode.ForWrite, false);
                    // The record is stored under ComApplication.SerchKeyString, the same key
                    // GetKZDXrecord looks up.
                    exdic.SetAt(ComApplication.SerchKeyString, kzdInfoXrecord);
                    // Registering the new Xrecord with the transaction lets it manage and commit
                    // the object with the dictionary entry.
                    mytrans.AddNewlyCreatedDBObject(kzdInfoXrecord, true);
                    mytrans.Commit();
                }
            }
        }
        /// <summary>
        /// 获取扩展属性
        /// </summary>
        /// <param name="EntObject"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetKZDXrecord(Autodesk.AutoCAD.DatabaseServices.Entity EntObject)
        {
            System.Collections.Generic.Dictionary<string, string> kzdInfoDic = new System.Collections.Generic.Dictionary<string, string>();

            try
            {
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

                // Only reads happen here, so no document lock is taken.
                using (Transaction mytrans = db.TransactionManager.StartTransaction())
                {
                    DBDictionary exdic = (DBDictionary)mytrans.GetObject(EntObject.ExtensionDictionary, OpenMode.ForRead);
                    Xrecord kzdInfoXrecord = (Xrecord)mytrans.GetObject(exdic.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead);
                    ResultBuffer resultbuffer = kzdInfoXrecord.Data;

                    List<string> keyList = GetKZDInfoName();
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        // Values are paired with names purely by index. A record with fewer than
                        // 13 values throws here, and the catch below turns that into the generic
                        // message.
                        kzdInfoDic.Add(keyList[i], resultbuffer.AsArray()[i].Value.ToString());
                    }

                    mytrans.Commit();
                }
            }
            catch
            {
                // Every failure is replaced by this one message: no extension dictionary, a
                // missing key, a wrong object type or a short record. The original exception is
                // not kept.
                throw new System.Exception("您所选的对象没扩展属性！");
            }

            return kzdInfoDic;
        }
        /// <summary>
        /// 根据CAD对象获取控制点实体类
        /// </summary>
        /// <param name="EntObject"></param>
        /// <returns></returns>
        public Com.Entity.EntControlPoint GetEntKZDTable(Autodesk.AutoCAD.DatabaseServices.Entity EntObject)
        {
            Dictionary<string, string> dicInfo = GetKZDXrecord(EntObject);

            EntControlPoint entKZD = new EntControlPoint();

            entKZD.KZDName = dicInfo["控制点号"];
            entKZD.Grade = dicInfo["控制等级"];
            // X, Y and H are first taken from the record, but for block references they are
            // overwritten below.
            entKZD.X = dicInfo["纵坐标值"].ToDouble();
            entKZD.H = dicInfo["地面高程"].ToDouble();
            entKZD.Y = dicInfo["横坐标值"].ToDouble();
            entKZD.HeightGrade = dicInfo["高程等级"];
            entKZD.IdStyle = dicInfo["标石类型"];
            entKZD.Position = dicInfo["控制位置"];
            entKZD.Remark = dicInfo["控制备注"];
            entKZD.SaveStatus = dicInfo["保存状况"];
            entKZD.CreateYear = dicInfo["筑建年份"];

            // When parsing fails, TryParse sets dt to DateTime.MinValue, so an empty stored date
            // yields MinValue rather than the current time.
            DateTime dt = DateTime.Now;
            DateTime.TryParse(dicInfo["入库时间"], out dt);
            entKZD.InsDate = dt;

            int id = 0;
            // An unparsable or empty record number becomes 0.
            int.TryParse(dicInfo["记录编号"], out id);
            entKZD.Id = id;

            // For a block, the live insertion point wins over the stored coordinates, so a block
            // moved in the drawing reports its new X, Y and H (from Z).
            if (EntObject is Autodesk.AutoCAD.DatabaseServices.BlockReference)
            {
                Autodesk.AutoCAD.DatabaseServices.BlockReference blockObject = (Autodesk.AutoCAD.DatabaseServices.BlockReference)EntObject;

                entKZD.X = blockObject.Position.X;
                entKZD.Y = blockObject.Position.Y;
                entKZD.H = blockObject.Position.Z;
            }

            return entKZD;
        }
        //default setting     
        protected object textObjectId = null;
        /// <summary>
        /// Maps each layer name to its boxed ObjectId. It lives for the instance and is filled
        /// lazily by DrawControlPoint.
        /// </summary>
        protected Dictionary<string, object> dicLayerObjectId = new Dictionary<string, object>();

        #region 控制点扩展属性
        /// <summary>
        /// This list is the storage layout of the Xrecord: position i holds field i. Reordering or
        /// inserting names would misread records already saved in drawings, while appending at the
        /// end keeps existing positions valid.
        /// </summary>
        protected List<string> GetKZDInfoName()
        {
            List<string> keyList = new List<string>();

            keyList.Add("控制点号");
            keyList.Add("控制等级");
            keyList.Add("横坐标值");
            keyList.Add("纵坐标值");
            keyList.Add("地面高程");
            keyList.Add("高程等级");
            keyList.Add("标石类型");
            keyList.Add("控制位置");
            keyList.Add("控制备注");
            keyList.Add("保存状况");
            keyList.Add("筑建年份");
            keyList.Add("入库时间");
            keyList.Add("记录编号");

            return keyList;
        }
        #endregion //控制点扩展属性
    }
}
