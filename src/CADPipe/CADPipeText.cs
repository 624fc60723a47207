/*
 * Draws single-line pipe labels into model space, finds or highlights drawing objects whose text
 * or attached data matches a search string, and writes positions picked in the drawing back to the
 * pipe database. The instance properties describe one label, and both DrawText overloads send each
 * label through the shared CreateTextObjectMethod; the static label methods work from a pipe
 * segment entity or a Line instead. Every drawing method opens one transaction, appends DBText
 * entities to model space and commits once, so an exception before the commit leaves nothing
 * drawn. The Return* methods let the user pick texts, read point numbers from the text or from an
 * Xrecord stored under ComApplication.SerchKeyString in its extension dictionary, and pass
 * coordinates with X and Y swapped to a DAO update.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Com;
using Com.Entity.Pipe;
using TortaFen.CADCmd;
using TortaFen.CADEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using DaoBase.DaoPipe;
using DaoFactory.DaoPipe;
using Com.Struct;
namespace TortaFen.CADPipe
{
    /// <summary>
    /// CAD文字对象
    /// </summary>
    public class CADPipeText
    {
        
        /// <summary>
        /// 文字所在的图层
        /// </summary>
        public string LayerName { get; set; }
        /// <summary>
        /// 文字的图层颜色
        /// </summary>
        public int LayerColorIndex { get; set; }
        /// <summary>
        /// 文字高度
        /// </summary>
        public double TextHeight { get; set; }
        /// <summary>
        /// 文字插入点
        /// </summary>
        public Point InsPoint { get; set; }



        /// <summary>
        /// Backing field for Offset; the default 0.0 means the label is placed exactly at InsPoint.
        /// Only CreateTextObjectMethod reads it, and only when Angle is also non-zero.
        /// </summary>
        private  double _Offset = 0.0;
        /// <summary>
        /// 控制点相对路面的偏移 0 则不偏移，与路面坐标一直
        /// </summary>
        public double Offset 
        {
            get {
                return _Offset;
            }
            set {
                _Offset = value;
            }
        }
        /// <summary>
        /// 文字倾斜角度
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// 文字内容
        /// </summary>
        public string TextString { get; set; }


       


        /// <summary>
        /// 绘制一批文字(性能较高，线程方便)
        /// </summary>
        /// <param name="texts"></param>
        public void DrawText(List<CADPipeText> texts)
        {

            // One document lock and one transaction cover the whole batch, so many labels cost a
            // single commit instead of one per label. The layer is built from this instance's
            // LayerName and LayerColorIndex and is applied to every text in the list, whatever
            // layer the items themselves carry.
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {

                //创建图层
                ObjectId textLayerObjId = TortaFen.CADEntity.CADLayer.CreateLayer(LayerName, LayerColorIndex);

                //创建字体
                ObjectId textStyleObjId = CADTextStyle.GxTextStyleId();

                // Entities are written into the working database, while the lock above is taken on
                // the active document, so the two are expected to be the same drawing.
                Database thisdb = HostApplicationServices.WorkingDatabase;


                //获取编辑器
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                //开启事物处理
                using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                {
                    // The block table only needs reading, but model space is opened for write
                    // because AppendEntity adds records to it.
                    BlockTable acBlkTbl = (BlockTable)trans.GetObject(thisdb.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    // Items are appended in list order; an exception from any item escapes before
                    // Commit, and disposing the uncommitted transaction discards the texts already
                    // appended in this batch.
                    foreach(CADPipeText t in texts)
                    {
                        // The layer and style ids are passed by ref but not reassigned by
                        // CreateTextObjectMethod, so every item receives the same two ids.
                        CreateTextObjectMethod(t, ref textLayerObjId, ref textStyleObjId, trans, btr);
                    }
                    

                    // A single commit makes the whole batch appear together; an empty list still
                    // opens and commits an empty transaction.
                    trans.Commit();

                }
               
                
            }
        }


        /// <summary>
        /// 绘制一个文字 
        /// </summary>
        /// <param name="textObject"></param>
        public void DrawText(CADPipeText textObject)
        {

            // Unlike the batch overload, the layer comes from the passed label's own LayerName and
            // LayerColorIndex, not from this instance.
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {

                //创建图层
                ObjectId textLayerObjId = TortaFen.CADEntity.CADLayer.CreateLayer(textObject.LayerName, textObject.LayerColorIndex);

                //创建字体
                ObjectId textStyleObjId = CADTextStyle.GxTextStyleId();

                Database thisdb = HostApplicationServices.WorkingDatabase;


                //获取编辑器
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                //开启事物处理
                using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)trans.GetObject(thisdb.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    // Same per-label work as the batch path, wrapped in its own lock and
                    // transaction so the label is committed at once.
                    CreateTextObjectMethod(textObject, ref textLayerObjId, ref textStyleObjId, trans, btr);

                    trans.Commit();

                }


            }
        }



        /// <summary>
        /// 创建文字的具体方法
        /// </summary>
        /// <param name="textObject"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="laeryObjectId"></param>
        /// <param name="trans"></param>
        /// <param name="btr"></param>
        private void CreateTextObjectMethod(CADPipeText textObject, ref ObjectId laeryObjectId, ref ObjectId textStyleObjectId, Transaction trans, BlockTableRecord btr)
        {
            

            // InsPoint uses lowercase x, y, z members; the Z value is kept as given unless the
            // offset branch below rebuilds the point.
            Point3d insertPoint = new Point3d(textObject.InsPoint.x, textObject.InsPoint.y, textObject.InsPoint.z);
            DBText text = new DBText();
            text.TextString = textObject.TextString;
            text.Position = insertPoint;
            // Rotation is in radians, so Angle must be stored in radians too; the offset math
            // below feeds the same value straight to Math.Cos and Math.Sin.
            text.Rotation = textObject.Angle;
            //设置偏移位置
            if (textObject.Offset != 0.0)
            {
                //有角度
                if (textObject.Angle != 0.0)
                {
                    // The label is moved sideways, perpendicular to its own direction: adding π/2
                    // turns the text direction into its left-hand normal. Example: Angle π/6 and
                    // Offset 2 move the point by 2·(cos 2π/3, sin 2π/3) ≈ (−1.0, 1.73); a negative
                    // Offset moves it to the right-hand side instead.
                    double offset = textObject.Offset;
                    insertPoint = new Point3d(insertPoint.X + offset * Math.Cos(textObject.Angle + Math.PI /2.0), insertPoint.Y + offset*Math.Sin(textObject.Angle + Math.PI /2.0), 0.0);
                    // With centre justification the shifted point becomes the anchor through
                    // AlignmentPoint, so the text is centred on the offset point rather than
                    // starting at it; the rebuilt point also drops Z to 0.
                    text.HorizontalMode = TextHorizontalMode.TextCenter;
                    text.AlignmentPoint = insertPoint;
                }
                //横向
                else
                {
                    insertPoint = new Point3d(insertPoint.X, insertPoint.Y, 0.0);

                }

            }
            

            // Height is taken as given; there is no guard here for zero or negative heights.
            text.Height = textObject.TextHeight;

            // A width factor of 0.8 narrows every glyph; the label methods below pass the same 0.8
            // to CADFunction.GetStringLenght when they measure text.
            text.WidthFactor = 0.8;

            // The style id comes from the caller, which obtains it through
            // CADTextStyle.GxTextStyleId before the transaction starts.
            text.TextStyleId = textStyleObjectId;

            text.LayerId = laeryObjectId;

            // The entity must be appended to a block table record opened for write before the
            // transaction is told about it; the order of these two calls matters.
            btr.AppendEntity(text);

            // Registering the new object with the transaction makes it part of the commit; without
            // this call the text would not be saved by Commit.
            trans.AddNewlyCreatedDBObject(text, true);
        }






        /// <summary>
        /// 查找文字，返回符合文字的坐标集合,符合条件的文字都返回
        /// </summary>
        /// <param name="strTextString">文字内容</param>
        /// <param name="chkTextString">查询文本文字开关-文本文字内容</param>
        /// <param name="chkDefunXData">查询文本定义-块定义扩展数据文字内容</param>
        /// <param name="chkBlockProp">查询块文本-块属性文字内容</param>
        /// <param name="chkPointProp">查询地井要素-地井要素文字内容</param>
        /// <param name="chkSelectAll">查询所有-符合条件的</param>
        public List<Point> FindText(string strTextString, bool chkTextString = true, bool chkDefunXData = true, bool chkBlockProp = true, bool chkPointProp = true, bool chkSelectAll = true)
        {
            // Results are collected across up to four independent searches, in the order text,
            // xdata, attribute, Xrecord; a block that matches in more than one search is added
            // once per search that matches it.
            List<Point> rst = new List<Point>();
            // A null or empty search string returns an empty list at once, before any lock or
            // selection is made.
            if (string.IsNullOrEmpty(strTextString))
            {
                return rst;
            }
            Database thisdb = HostApplicationServices.WorkingDatabase;

            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // The document is locked while selections and reads run, although no search writes
            // anything to the database.
            using (DocumentLock docLock = acDocEd.Document.LockDocument())
            {

                #region 文本文字
                // Search one: every DBText in the drawing whose content matches the search string
                // through group code 1. Selection filter strings are wildcard patterns, so
                // characters such as * or # in the search string act as wildcards here.
                if (chkTextString)
                {
                    //文本文字
                    TypedValue[] acTypValAr1 = new TypedValue[]
                    {
                            new TypedValue((int)DxfCode.Start, "Text"),
                            new TypedValue((int)DxfCode.Text, strTextString),
                            
                    };

                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr1);
                    PromptSelectionResult acSSPrompt;
                    // SelectAll scans the whole database without prompting the user; when nothing
                    // matches, the status is not OK and the section is skipped.
                    acSSPrompt = acDocEd.SelectAll(acSelFtr);

                    // Both the status and a non-zero count are checked before the selection set is
                    // read.
                    if ((acSSPrompt.Status == PromptStatus.OK) && acSSPrompt.Value.Count != 0)
                    {
                        // 以当前数据库启动事务处理
                        using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objId in acSSPrompt.Value.GetObjectIds())
                            {

                                // The filter admits only Text entities, which are opened as DBText
                                // for their insertion position.
                                DBText text = trans.GetObject(objId, OpenMode.ForRead) as DBText;
                                double x = text.Position.X;
                                double y = text.Position.Y;
                                // Every returned point has Z set to 0 and uses drawing X and Y as
                                // they are, with no northing/easting swap.
                                Point p = new Point(x, y, 0.0);
                                rst.Add(p);
                                // With chkSelectAll false each search stops after its first hit,
                                // so the list holds at most one point per enabled search and at
                                // most four in all.
                                if (!chkSelectAll)
                                {
                                    break;
                                }

                            }

                            // 提交事务处理    
                            trans.Commit();
                        }


                    }
                }
                #endregion

                #region 块定义扩展数据
                // Search two: block references that carry extended data registered under an
                // application name equal to the search string, group code 1001.
                if (chkDefunXData)
                {
                    // Group code 1001 filters on the registered application name, so the search
                    // string has to equal that application name, and wildcards in it apply here as
                    // well.
                    TypedValue[] acTypValAr2 = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "Insert"),
                        new TypedValue((int)DxfCode.ExtendedDataRegAppName, strTextString),
                        
                    };
                    SelectionFilter acSelFtr2 = new SelectionFilter(acTypValAr2);
                    PromptSelectionResult acSSPrompt2;
                    acSSPrompt2 = acDocEd.SelectAll(acSelFtr2);

                    if ((acSSPrompt2.Status == PromptStatus.OK) && acSSPrompt2.Value.Count != 0)
                    {
                        // 以当前数据库启动事务处理
                        using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objId in acSSPrompt2.Value.GetObjectIds())
                            {

                                // The filter admits only Insert entities, so each id opens as a
                                // BlockReference and its insertion point is recorded.
                                BlockReference blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;

                                double x = blkRef.Position.X;
                                double y = blkRef.Position.Y;
                                Point p = new Point(x, y, 0.0);
                                rst.Add(p);
                                if (!chkSelectAll)
                                {
                                    break;
                                }
                            }

                            // 提交事务处理    
                            trans.Commit();
                        }


                    }
                }
                #endregion

                #region 块属性
                // Search three: every block reference in the drawing, compared on attribute text;
                // the filter has no text condition, so the match is done in code.
                if (chkBlockProp)
                {
                    //块属性：地井编码 矩形块编码
                    TypedValue[] acTypValAr3 = new TypedValue[]
                    {
                    new TypedValue((int)DxfCode.Start, "Insert")
                    };
                    SelectionFilter acSelFtr3 = new SelectionFilter(acTypValAr3);
                    PromptSelectionResult acSSPrompt3;
                    // This selects every Insert in the drawing, so the cost grows with the number
                    // of block references, and each one has its attributes read.
                    acSSPrompt3 = acDocEd.SelectAll(acSelFtr3);

                    if ((acSSPrompt3.Status == PromptStatus.OK) && acSSPrompt3.Value.Count != 0)
                    {
                        // 以当前数据库启动事务处理
                        using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                        {
                            BlockReference blkRef = null;

                            foreach (ObjectId objId in acSSPrompt3.Value.GetObjectIds())
                            {
                                // The cast with 'as' yields null for any non-block object, and
                                // such objects are skipped.
                                blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;


                                if (blkRef != null)
                                {
                                    BlockReference tmpbr = blkRef;
                                    AttributeReference attRef = new AttributeReference();
                                    AttributeCollection attCol = tmpbr.AttributeCollection;
                                    // Each attribute overwrites attRef, so after the loop it holds
                                    // the last attribute in the collection, and only that
                                    // attribute's text is compared. The search string is trimmed
                                    // and both sides are upper-cased, so "ab " finds an attribute
                                    // "AB" but not one stored as " AB".
                                    foreach (ObjectId attId in attCol)
                                    {
                                        attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);


                                    }
                                    //先比较块属性是否与我们的文字匹配
                                    if (attRef.TextString.ToUpper().Equals(strTextString.ToUpper().Trim()))
                                    {
                                        // The block's insertion point is recorded, not the
                                        // attribute's own position.
                                        double x = tmpbr.Position.X;
                                        double y = tmpbr.Position.Y;
                                        Point p = new Point(x, y, 0.0);
                                        rst.Add(p);
                                        if (!chkSelectAll)
                                        {
                                            break;
                                        }
                                    }
                                 

                                }
                            }

                            // 提交事务处理    
                            trans.Commit();
                        }


                    }
                }
                #endregion

                #region 地井要素
                if (chkPointProp)
                {
                    //地井要素
                    //块属性：地井编码 矩形块编码
                    TypedValue[] acTypValAr4 = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "Insert")
                    };
                    SelectionFilter acSelFtr4 = new SelectionFilter(acTypValAr4);
                    PromptSelectionResult acSSPrompt4;
                    acSSPrompt4 = acDocEd.SelectAll(acSelFtr4);

                    if ((acSSPrompt4.Status == PromptStatus.OK) && acSSPrompt4.Value.Count != 0)
                    {
                        // 以当前数据库启动事务处理
                        using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                        {
                            BlockReference blkRef = null;

                            foreach (ObjectId objId in acSSPrompt4.Value.GetObjectIds())
                            {
                                // Search four: every block reference again, this time compared on
                                // the first value of an Xrecord in its extension dictionary.
                                blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;


                                if (blkRef != null)
                                {
                                    BlockReference tmpbr = blkRef;
                                    string tmpStr = "";
                                    try { 
                                        // Passing false means erased objects are not opened. A
                                        // block with no extension dictionary, no entry under
                                        // ComApplication.SerchKeyString, or an empty record throws
                                        // here, and the catch below skips that block.
                                        DBDictionary dict = (DBDictionary)trans.GetObject(tmpbr.ExtensionDictionary, OpenMode.ForRead, false);

                                        // The Xrecord is found by the key held in
                                        // ComApplication.SerchKeyString; the same key is used by
                                        // ZoomText and by the Return* methods.
                                        Xrecord record = (Xrecord)trans.GetObject(dict.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);


                                        ResultBuffer buffer = record.Data;


                                        // Only the first value of the record's data is compared,
                                        // converted to a string whatever its type.
                                        tmpStr = buffer.AsArray()[0].Value.ToString();

                                    }
                                    catch { continue; }
                                    
                                    //先比较地井要素是否与我们的文字匹配
                                    if (tmpStr.ToUpper().Equals(strTextString.ToUpper().Trim()))
                                    {
                                        // Matching uses the same rule as the attribute search: the
                                        // search string is trimmed and both sides are upper-cased.
                                        double x = tmpbr.Position.X;
                                        double y = tmpbr.Position.Y;
                                        Point p = new Point(x, y, 0.0);
                                        rst.Add(p);
                                        if (!chkSelectAll)
                                        {
                                            break;
                                        }
                                    }


                                }
                            }

                            // 提交事务处理    
                            trans.Commit();
                        }


                    }
                }
                #endregion





            }
            // The list holds points from every enabled search, or is empty when nothing matched.
            return rst;
        }


        /// <summary>
        /// 放大到指定文本
        /// </summary>
        /// <param name="strTextString"></param>
        public void ZoomText(string strTextString, double x, double y)
        {
            // Nothing happens for a null or empty string; the view is not zoomed either.
            if (string.IsNullOrEmpty(strTextString))
            {
                return;
            }
            Database thisdb = HostApplicationServices.WorkingDatabase;

            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            using (DocumentLock docLock = acDocEd.Document.LockDocument())
            {

                // The view is zoomed before selecting because crossing-window selection only finds
                // objects that are shown in the current view. The window is 20 drawing units
                // square, centred on (x, y).
                CADAppliction.SetCADFocus();

                //放大到指定位置
                new TortaFen.CADCmd.CADCommand().ZoomWindow(new Point(x + 10, y + 10, 0.0), new Point(x - 10, y - 10, 0.0));


                // These corners repeat the zoom window and bound all three crossing selections
                // below; an object with any part inside the 20 by 20 square is selected.
                Point3d point1 = new Point3d(x + 10, y + 10, 0.0);
                Point3d point2 = new Point3d(x - 10, y - 10, 0.0);
                //第一步：查询文本文字，如果文本文字在这个可视范围区域时，则高亮显示
                #region 优先第一：第一步：查询文本文字，如果文本文字在这个可视范围区域时，则高亮显示


               

                TypedValue[] acTypValAr22 = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, strTextString)
                };
                SelectionFilter filter2 = new SelectionFilter(acTypValAr22);

                PromptSelectionResult psr;
                // Tier one: a block reference inside the window that has xdata registered under
                // the search string. The first one returned is highlighted and the method ends.
                psr = acDocEd.SelectCrossingWindow(point1, point2, filter2);

                if ((psr.Status == PromptStatus.OK) && psr.Value.Count != 0)
                {
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {
                        ObjectId[] beginIds = psr.Value.GetObjectIds();
                        // The return inside the loop means only the first id of the selection is
                        // used.
                        foreach (ObjectId entityId in beginIds)
                        {
                            BlockReference br = trans.GetObject(entityId, OpenMode.ForRead) as BlockReference;
                            br.Highlight();
                            return;

                        }
                    }

                }
                // Tier two runs only when tier one found nothing: every block reference in the
                // window, compared on attribute text.
                acTypValAr22 = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "Insert")
                };
                filter2 = new SelectionFilter(acTypValAr22);
                // The same window is selected again, now without the xdata condition.
                psr = acDocEd.SelectCrossingWindow(point1, point2, filter2);

                if ((psr.Status == PromptStatus.OK) && psr.Value.Count != 0)
                {
                    // 以当前数据库启动事务处理
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {

                        BlockReference blkRef = null;
                        foreach (ObjectId objId in psr.Value.GetObjectIds())
                        {
                            blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;


                            if (blkRef != null)
                            {
                                BlockReference tmpbr = blkRef;
                                AttributeReference attRef = new AttributeReference();
                                //类型一
                                AttributeCollection attCol = tmpbr.AttributeCollection;
                                // As in FindText, only the last attribute read is compared, with
                                // the trimmed search string and both sides upper-cased.
                                foreach (ObjectId attId in attCol)
                                {
                                    attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);


                                }
                                //先比较块属性是否与我们的文字匹配
                                if (attRef.TextString.ToUpper().Equals(strTextString.ToUpper().Trim()))
                                {
                                    // Highlight only changes how the entity is displayed; the
                                    // method returns on the first match, so at most one object is
                                    // highlighted per call.
                                    blkRef.Highlight();
                                    return;
                                }

                            }
                        }

                    }
                    


                }
                // Tier three runs only when the first two found nothing: block references in the
                // window compared on the first Xrecord value under ComApplication.SerchKeyString.
                acTypValAr22 = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "Insert")
                };
                filter2 = new SelectionFilter(acTypValAr22);

                // A third crossing selection over the same window; blocks without the dictionary
                // or record throw and are skipped by the catch below.
                psr = acDocEd.SelectCrossingWindow(point1, point2, filter2);

                if ((psr.Status == PromptStatus.OK) && psr.Value.Count != 0)
                {
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {

                        BlockReference blkRef = null;

                        foreach (ObjectId objId in psr.Value.GetObjectIds())
                        {
                            blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;


                            if (blkRef != null)
                            {
                                BlockReference tmpbr = blkRef;
                                string tmpStr = "";
                                try
                                {
                                    DBDictionary dict = (DBDictionary)trans.GetObject(tmpbr.ExtensionDictionary, OpenMode.ForRead, false);

                                    // Same lookup as the fourth FindText search, so a block found
                                    // there can also be highlighted here.
                                    Xrecord record = (Xrecord)trans.GetObject(dict.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);


                                    ResultBuffer buffer = record.Data;


                                    tmpStr = buffer.AsArray()[0].Value.ToString();

                                }
                                catch { continue; }
                                //先比较地井要素是否与我们的文字匹配
                                if (tmpStr.ToUpper().Equals(strTextString.ToUpper().Trim()))
                                {
                                    // When no tier matches, the method ends with the view zoomed
                                    // and nothing highlighted.
                                    blkRef.Highlight();
                                    return;
                                }

                            }
                        }

                    }
                }
                #endregion







            }
        }









        #region 挖掘定点
        /// <summary>
        /// 创建探井埋深
        /// </summary>
        /// <param name="entPipePline"></param>
        /// <param name="laeryObjectId"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="TextHeight"></param>
        /// <param name="TextLenghtYN"></param>
        public static void CreatePipeDeepText(EntPipePline entPipePline,ObjectId textLayerObjId,ObjectId textStyleObjId,double TextHeight,bool TextLenghtYN)
        {
            // Labels are drawn only when all four plan coordinates exist; a missing coordinate
            // skips the segment silently, without creating a layer or a transaction.
            if (entPipePline.BenX != null && entPipePline.BenY != null && entPipePline.EndX != null && entPipePline.EndY != null)
            {
                //获得线段长度
                double lineLength = Math.Sqrt(Math.Pow(entPipePline.BenX.Value - entPipePline.EndX.Value, 2) + Math.Pow(entPipePline.BenY.Value - entPipePline.EndY.Value, 2));

                // The database stores survey X as northing and Y as easting, so drawing X takes
                // BenY and drawing Y takes BenX; the Z is the surface height, or 0 when it is
                // missing. Swapping these would mirror every label across the diagonal.
                Point3d beginpoint = new Point3d(entPipePline.BenY.Value, entPipePline.BenX.Value, entPipePline.BenSurf_H ?? 0);
                // lineLength is computed from the raw coordinates before the swap; the distance is
                // the same either way because both axes are squared.
                Point3d endpoint = new Point3d(entPipePline.EndY.Value, entPipePline.EndX.Value, entPipePline.EndSurf_H ?? 0);
                // The text rotation comes from CADFunction.GetLineAngleJust, so both depth labels
                // share one angle along the segment.
                double degreeAngle = CADFunction.GetLineAngleJust(beginpoint, endpoint);

                //创建文字图层
                if (textLayerObjId == ObjectId.Null)
                {
                    // A layer is made only when the caller passes ObjectId.Null. ObjectId is a
                    // value type, so the new id is not seen by the caller, and each call with Null
                    // runs CreateLayer again.
                    textLayerObjId = TortaFen.CADEntity.CADLayer.CreateLayer(entPipePline.DeepLayerName,entPipePline.LayerColor);
                }
               

                

                //探井埋深
                string strBenDepth = "";
                if (entPipePline.BenDepth != null)
                {
                    // A missing depth leaves an empty string, and an empty DBText is still created
                    // when the length test passes. Both formats give two decimals: 1.5 becomes
                    // "1.50".
                    strBenDepth = entPipePline.BenDepth.Value.ToString("F2");
                }
                string strEndDepth = "";
                if (entPipePline.EndDepth != null)
                {
                    // "0.00" and "F2" both round to two decimals here, so the end label is
                    // formatted the same way as the begin label.
                    strEndDepth = entPipePline.EndDepth.Value.ToString("0.00");
                }





                Point3d BenDeepPosi, EndDeepPosi;
                // GetLineSEpoint supplies the two anchor points for the begin and end labels from
                // the swapped endpoints.
                CADFunction.GetLineSEpoint(ref beginpoint, ref endpoint, 1, out BenDeepPosi, out EndDeepPosi);

                // No document lock is taken in this method, so the caller has to hold one when
                // this runs from outside a command context.
                Database acCurDb = HostApplicationServices.WorkingDatabase;


                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false);
                    // Model space is opened for write so both depth texts can be appended to it.
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);


                    //创建埋深文字


                    if (lineLength > CADFunction.GetStringLenght(strBenDepth, TextHeight,textStyleObjId,0.8) * 4 || !TextLenghtYN)
                    {
                        //量取探井点至入口探井文本要素
                        DBText dbText = new DBText();

                        dbText.TextString = strBenDepth;
                        dbText.Position = BenDeepPosi;
                        dbText.Height = TextHeight;
                        dbText.Rotation = degreeAngle;
                        // The justification depends on which endpoint lies further left: the begin
                        // label is left-justified when the begin point is left of the end point,
                        // otherwise right-justified, and the end label takes the opposite mode.
                        if (beginpoint.X < endpoint.X)
                        {
                            dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                        }
                        else
                        {
                            dbText.HorizontalMode = TextHorizontalMode.TextRight;

                        }
                        // Middle vertical alignment centres the text on the line through its
                        // anchor. For any justification other than left/baseline, AlignmentPoint
                        // is the point that places the text, so it is set to the same anchor as
                        // Position.
                        dbText.VerticalMode = TextVerticalMode.TextVerticalMid;
                        dbText.AlignmentPoint = BenDeepPosi;
                        dbText.LayerId = textLayerObjId;
                        dbText.TextStyleId = textStyleObjId;

                        acBlkTblRec.AppendEntity(dbText);
                        trans.AddNewlyCreatedDBObject(dbText, true);

                        //量取探井点至入口探井文本要素
                        DBText dbText2 = new DBText();
                        // The end label takes its text from the end depth and its anchor from
                        // EndDeepPosi.
                        dbText2.TextString = strEndDepth;
                        dbText2.Position = EndDeepPosi;
                        dbText2.Height = TextHeight;
                        dbText2.Rotation = degreeAngle;
                        // This test is the reverse of the begin label's, so when the begin label
                        // is left-justified the end label is right-justified.
                        if (beginpoint.X > endpoint.X)
                        {
                            dbText2.HorizontalMode = TextHorizontalMode.TextLeft;
                        }
                        else
                        {
                            dbText2.HorizontalMode = TextHorizontalMode.TextRight;
                        }
                        dbText2.VerticalMode = TextVerticalMode.TextVerticalMid;
                        dbText2.AlignmentPoint = EndDeepPosi;
                        dbText2.LayerId = textLayerObjId;
                        dbText2.TextStyleId = textStyleObjId;

                        acBlkTblRec.AppendEntity(dbText2);
                        trans.AddNewlyCreatedDBObject(dbText2, true);
                    }
                  




                    trans.Commit();
                }




            }
        }


        /// <summary>
        /// 创建探井标高
        /// </summary>
        /// <param name="entPipePline"></param>
        /// <param name="textLayerObjId"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="TextHeight"></param>
        /// <param name="TextLenghtYN"></param>
        public static void CreatePipeGDText(EntPipePline entPipePline,ObjectId textLayerObjId,ObjectId textStyleObjId,double TextHeight,bool TextLenghtYN)
        {
            // Same flow as the entity overload of CreatePipeDeepText, but the text is an elevation
            // instead of a depth, and the layer comes from GDLayerName.
            if (entPipePline.BenX != null && entPipePline.BenY != null && entPipePline.EndX != null && entPipePline.EndY != null)
            {
                //获得线段长度
                double lineLength = Math.Sqrt(Math.Pow(entPipePline.BenX.Value - entPipePline.EndX.Value, 2) + Math.Pow(entPipePline.BenY.Value - entPipePline.EndY.Value, 2));

                // The same northing/easting swap as the depth labels is applied; Z falls back to 0
                // when the surface height is missing.
                Point3d beginpoint = new Point3d(entPipePline.BenY.Value, entPipePline.BenX.Value, entPipePline.BenSurf_H ?? 0);
                Point3d endpoint = new Point3d(entPipePline.EndY.Value, entPipePline.EndX.Value, entPipePline.EndSurf_H ?? 0);

                
                double degreeAngle = CADFunction.GetLineAngleJust(beginpoint, endpoint);

                //创建文字图层
                if (textLayerObjId == ObjectId.Null)
                {
                    // A layer is created only for an ObjectId.Null argument, and the new id stays
                    // local to this call.
                    textLayerObjId = TortaFen.CADEntity.CADLayer.CreateLayer(entPipePline.GDLayerName, entPipePline.LayerColor);
                }
                

                //探井标高
                string strBenDepth = "";
                if (entPipePline.BenSurf_H != null && entPipePline.BenDepth != null)
                {
                    // Elevation is surface height minus depth, and both must be present, otherwise
                    // the string stays empty. Example: surface 12.50 and depth 1.25 give 11.25,
                    // shown as "11.25".
                    strBenDepth = (entPipePline.BenSurf_H.Value-entPipePline.BenDepth.Value).ToString("F2");
                }
                string strEndDepth = "";
                if (entPipePline.EndSurf_H != null && entPipePline.EndDepth != null)
                {
                    // Same rule for the end point: without both the end surface height and the end
                    // depth the end label is empty.
                    strEndDepth = (entPipePline.EndSurf_H.Value - entPipePline.EndDepth.Value).ToString("0.00");
                }





                Point3d BenDeepPosi, EndDeepPosi;
                // The anchors come from the same GetLineSEpoint call as the depth labels, so
                // elevation and depth labels for one segment share anchor positions.
                CADFunction.GetLineSEpoint(ref beginpoint, ref endpoint, 1, out BenDeepPosi, out EndDeepPosi);

                Database acCurDb = HostApplicationServices.WorkingDatabase;


                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);


                    //创建标高文字


                    if (lineLength > CADFunction.GetStringLenght(strBenDepth, TextHeight,textStyleObjId, 0.8) * 4 || !TextLenghtYN)
                    {
                        //量取探井点至入口探井文本要素
                        DBText dbText = new DBText();

                        dbText.TextString = strBenDepth;
                        dbText.Position = BenDeepPosi;
                        dbText.Height = TextHeight;
                        dbText.Rotation = degreeAngle;
                        // The justification rule matches the depth labels: the endpoint further
                        // left gets a left-justified label.
                        if (beginpoint.X < endpoint.X)
                        {
                            dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                        }
                        else
                        {
                            dbText.HorizontalMode = TextHorizontalMode.TextRight;

                        }
                        dbText.VerticalMode = TextVerticalMode.TextVerticalMid;
                        dbText.AlignmentPoint = BenDeepPosi;
                        dbText.LayerId = textLayerObjId;
                        dbText.TextStyleId = textStyleObjId;

                        acBlkTblRec.AppendEntity(dbText);
                        trans.AddNewlyCreatedDBObject(dbText, true);

                        //量取探井点至入口探井文本要素
                        DBText dbText2 = new DBText();
                        dbText2.TextString = strEndDepth;
                        dbText2.Position = EndDeepPosi;
                        dbText2.Height = TextHeight;
                        dbText2.Rotation = degreeAngle;
                        if (beginpoint.X > endpoint.X)
                        {
                            dbText2.HorizontalMode = TextHorizontalMode.TextLeft;
                        }
                        else
                        {
                            dbText2.HorizontalMode = TextHorizontalMode.TextRight;
                        }
                        dbText2.VerticalMode = TextVerticalMode.TextVerticalMid;
                        dbText2.AlignmentPoint = EndDeepPosi;
                        dbText2.LayerId = textLayerObjId;
                        dbText2.TextStyleId = textStyleObjId;

                        acBlkTblRec.AppendEntity(dbText2);
                        trans.AddNewlyCreatedDBObject(dbText2, true);
                    }




                    trans.Commit();
                }




            }
        }




        /// <summary>
        /// 创建探井埋深
        /// </summary>
        /// <param name="LineObject"></param>
        /// <param name="LayerId"></param>
        /// <param name="textStyleObjId"></param>
        /// <param name="QDtext"></param>
        /// <param name="ZDtext"></param>
        /// <param name="TextHeight"></param>
        /// <param name="TextLenghtYN"></param>
        public static void CreatePipeDeepText(Line LineObject,ObjectId LayerId,ObjectId textStyleObjId,string QDtext,string ZDtext,double TextHeight,bool TextLenghtYN)
        {
            //获得线段长度
            double lineLength = LineObject.Length;

            //获取两个端点
            Point3d StartPoint = LineObject.StartPoint;
            // Overload for an existing Line: the label texts come from the caller and the given
            // layer id is used as is, with no layer created.
            Point3d EndPoint = LineObject.EndPoint;

            //求出直线与X轴的夹角
            double degreeAngle = LineObject.Angle;

            //文字上不倒着显示

            if (degreeAngle > Math.PI / 2 && degreeAngle < Math.PI * 1.5)
            {
                // Angles between π/2 and 3π/2 are turned by π so the text never reads upside down.
                // Example: a line at 3π/4 (135°) gets −π/4. Exactly π/2 and 3π/2 are not changed,
                // and angles between 3π/2 and 2π are already readable.
                degreeAngle = degreeAngle - Math.PI;
            }


            Point3d QDPosi, ZDPosi;
            // Each anchor is moved one drawing unit along the corrected direction, toward the
            // middle of the line. Example: start (0,0), end (10,0) gives angle 0, so QDPosi is
            // (1,0) and ZDPosi is (9,0). A line with equal X at both ends takes the else branch.
            if (StartPoint.X < EndPoint.X)
            {
                // When the start is on the left, the corrected direction points from start to end,
                // so the start anchor adds the unit vector and the end anchor subtracts it by
                // adding π.
                QDPosi = new Point3d(StartPoint.X + Math.Cos(degreeAngle), StartPoint.Y + Math.Sin(degreeAngle), StartPoint.Z);
                ZDPosi = new Point3d(EndPoint.X + Math.Cos(degreeAngle + Math.PI), EndPoint.Y + Math.Sin(degreeAngle + Math.PI), EndPoint.Z);
            }
            else
            {
                // When the start is on the right, the corrected direction points from end to
                // start. Example: start (10,0), end (0,0): Angle π is turned to 0, so QDPosi is
                // (9,0) and ZDPosi is (1,0), both moved one unit inward again.
                QDPosi = new Point3d(StartPoint.X + Math.Cos(degreeAngle + Math.PI), StartPoint.Y + Math.Sin(degreeAngle + Math.PI), StartPoint.Z);
                ZDPosi = new Point3d(EndPoint.X + Math.Cos(degreeAngle), EndPoint.Y + Math.Sin(degreeAngle), EndPoint.Z);
            }

            Database acCurDb = HostApplicationServices.WorkingDatabase;



            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false);
                BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);


                // The same length test as the entity overloads: only the start text is measured
                // against four times its width. Example: with a measured width of 2.5, lines of 10
                // units or shorter get no labels unless TextLenghtYN is false.
                if (lineLength > CADFunction.GetStringLenght(QDtext , TextHeight,textStyleObjId, 0.8) * 4 || !TextLenghtYN)
                {
                    //量取探井点至入口探井文本要素
                    DBText dbText = new DBText();

                    dbText.TextString = QDtext;
                    dbText.Position = QDPosi;
                    dbText.Height = TextHeight;
                    // Both texts use the corrected angle. The start text is left-justified when
                    // the start is on the left, so it runs from its anchor toward the middle of
                    // the line; the end text is right-justified and ends at its anchor.
                    dbText.Rotation = degreeAngle;
                    if (StartPoint.X < EndPoint.X)
                    {
                        dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    }
                    else
                    {
                        dbText.HorizontalMode = TextHorizontalMode.TextRight;

                    }
                    dbText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    dbText.AlignmentPoint = QDPosi;
                    // The caller's layer id is assigned directly; no null check is made here.
                    dbText.LayerId = LayerId;
                    dbText.TextStyleId = textStyleObjId;

                    acBlkTblRec.AppendEntity(dbText);
                    trans.AddNewlyCreatedDBObject(dbText, true);

                    //量取探井点至入口探井文本要素
                    DBText dbText2 = new DBText();
                    dbText2.TextString = ZDtext;
                    dbText2.Position = ZDPosi;
                    dbText2.Height = TextHeight;
                    dbText2.Rotation = degreeAngle;
                    if (StartPoint.X > EndPoint.X)
                    {
                        dbText2.HorizontalMode = TextHorizontalMode.TextLeft;
                    }
                    else
                    {
                        dbText2.HorizontalMode = TextHorizontalMode.TextRight;
                    }
                    dbText2.VerticalMode = TextVerticalMode.TextVerticalMid;
                    dbText2.AlignmentPoint = ZDPosi;
                    dbText2.LayerId = LayerId;
                    dbText2.TextStyleId = textStyleObjId;

                    acBlkTblRec.AppendEntity(dbText2);
                    trans.AddNewlyCreatedDBObject(dbText2, true);
                }




                trans.Commit();
            }




        }




        #endregion







        /// <summary>
        /// 返回图上的坐标（物探点号）
        /// </summary>
        public static string ReturnExpNumCoordinate()
        {
            // An empty string is returned when the user cancels, picks nothing usable, or the
            // update reports no rows.
            string rst = string.Empty;
            // The document is locked while the user picks and while the DAO update runs inside the
            // transaction.
            using (DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database thisdb = HostApplicationServices.WorkingDatabase;
                //选择要返回图上坐标的探坑对象
                TypedValue[] acTypValAr = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.LayerName, "*"+ComApplication.TextLayerNameSuffix),
                    new TypedValue((int)DxfCode.Start, "Text"),
                    new TypedValue((int)DxfCode.Angle, 0)
                };
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acSSPrompt;
                // GetSelection prompts the user interactively, unlike the SelectAll calls in
                // FindText.
                acSSPrompt = acDocEd.GetSelection(acSelFtr);

                // Cancelling the prompt gives a status other than OK, so nothing is read or
                // updated.
                if ((acSSPrompt.Status == PromptStatus.OK) && (acSSPrompt.Value.Count != 0))
                {


                    // 以当前数据库启动事务处理
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {
                        List<EntPipePoint> list_entPoint = new List<EntPipePoint>();
                        // Each picked text becomes one update record; the DBText type check guards
                        // the cast below.
                        foreach (ObjectId objId in acSSPrompt.Value.GetObjectIds())
                        {

                            Entity tmpE = trans.GetObject(objId, OpenMode.ForRead) as Entity;

                            if (tmpE is DBText)
                            {
                                BlockTable acBlkTbl = (BlockTable)trans.GetObject(thisdb.BlockTableId, OpenMode.ForRead, false);
                                BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
                                //成功获取到文字对象
                                DBText tmp_text = (DBText)tmpE;
                                Point3d point = tmp_text.Position;

                                string strText = tmp_text.TextString;
                                // Texts with fewer than two non-space characters are skipped; "A"
                                // or " 1 " is ignored, while "A1" is kept.
                                if (strText.Trim().Length < 2)
                                {
                                    continue;
                                }
                                EntPipePoint tmp_PipePoint = new EntPipePoint();
                                // The text content itself, untrimmed, is the point number the
                                // update is keyed by.
                                tmp_PipePoint.ExpNum = strText;
                                // Drawing Y goes to ExpX and drawing X to ExpY, the reverse of the
                                // swap used when labels are drawn.
                                tmp_PipePoint.ExpX = point.Y;
                                tmp_PipePoint.ExpY = point.X;
                                list_entPoint.Add(tmp_PipePoint);


                            }
                        }

                        // The DAO is called only when at least one text qualified; its return
                        // value is treated as the number of coordinates written.
                        if (list_entPoint.Count > 0)
                        {
                            DaoPipePoint dao = new DaoPipePoint();
                            int num = dao.UpdateExpNumCoordinate(list_entPoint);
                            // A count of zero leaves the message empty, so callers cannot tell
                            // "nothing updated" from "cancelled".
                            if (num > 0)
                            {
                                rst = "成功返回物探点号：" + num.ToString() + "个坐标！";
                            }
                        }

                        // 提交事务处理    
                        trans.Commit();
                    }

                }


            }
            // The message carries the updated count, for example 5 gives the success text ending
            // in 5 and the coordinate unit text.
            return rst;
        }

        /// <summary>
        /// 返回图上的坐标（图上点号）
        /// </summary>
        public static string ReturnMapNumCoordinate()
        {
            string rst = string.Empty;
            using (DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database thisdb = HostApplicationServices.WorkingDatabase;
                //选择要返回图上坐标的探坑对象
                TypedValue[] acTypValAr = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.LayerName, "*"+ComApplication.TextLayerNameSuffix),
                    new TypedValue((int)DxfCode.Start, "Text"),
                    new TypedValue((int)DxfCode.Angle, 0)
                };
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acSSPrompt;
                // The same prompt and filter as ReturnExpNumCoordinate, but here the point number
                // comes from the Xrecord instead of the text content.
                acSSPrompt = acDocEd.GetSelection(acSelFtr);

                if ((acSSPrompt.Status == PromptStatus.OK) && (acSSPrompt.Value.Count != 0))
                {


                    // 以当前数据库启动事务处理
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {
                        List<EntPipePoint> list_entPoint = new List<EntPipePoint>();
                        foreach (ObjectId objId in acSSPrompt.Value.GetObjectIds())
                        {

                            Entity tmpE = trans.GetObject(objId, OpenMode.ForRead) as Entity;

                            if (tmpE is DBText)
                            {
                                BlockTable acBlkTbl = (BlockTable)trans.GetObject(thisdb.BlockTableId, OpenMode.ForRead, false);
                                BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
                                //成功获取到文字对象
                                DBText tmp_text = (DBText)tmpE;
                                Point3d point = tmp_text.Position;

                                // This repeats the rotation 0 condition the filter already
                                // applies, so every selected text passes it.
                                if (tmp_text.Rotation == 0.0)
                                {
                                    try
                                    {
                                        // Texts without an extension dictionary or without the
                                        // ComApplication.SerchKeyString entry throw here, and the
                                        // empty catch skips them.
                                        DBDictionary dict = (DBDictionary)trans.GetObject(tmp_text.ExtensionDictionary, OpenMode.ForRead, false);

                                        // The record's data is converted to an array twice below;
                                        // index 0 is the point number used as the key.
                                        Xrecord record = (Xrecord)trans.GetObject(dict.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);


                                        ResultBuffer buffer = record.Data;


                                        // The first value is the point number the update is keyed
                                        // by; a record with fewer than two values throws, and the
                                        // catch drops that text from the update.
                                        string strExpNum = buffer.AsArray()[0].Value.ToString();

                                    // The second value is read, so a record with fewer than two
                                    // values throws and the text is dropped, even though only the
                                    // first value and the position are used.
                                    string strMapNum = buffer.AsArray()[1].Value.ToString();


                                    EntPipePoint tmp_PipePoint = new EntPipePoint();
                                    tmp_PipePoint.ExpNum = strExpNum;
                                    // MapX takes drawing Y and MapY drawing X, the same swap as in
                                    // ReturnExpNumCoordinate.
                                    tmp_PipePoint.MapX = point.Y;
                                    tmp_PipePoint.MapY = point.X;

                                    list_entPoint.Add(tmp_PipePoint);
                                    }
                                    catch
                                    {
                                    }
                                }
                                   

                                
                            }
                        }

                        if (list_entPoint.Count > 0)
                        {
                            DaoPipePoint dao = new DaoPipePoint();
                            // Only the point number and the map coordinates are set on each record
                            // before it is passed to UpdateMapNumCoordinate.
                            int num = dao.UpdateMapNumCoordinate(list_entPoint);
                            if (num > 0)
                            {
                                rst = "成功返回图上点号：" + num.ToString() + "个坐标！";
                            }
                        }

                        // 提交事务处理    
                        trans.Commit();
                    }

                }


            }
            // The message is empty unless the DAO reports at least one updated row.
            return rst;
        }


        /// <summary>
        /// 返回图上的坐标（管点标注）
        /// </summary>
        public static string ReturnPointExplainCoordinate()
        {
            string rst = string.Empty;
            using (DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database thisdb = HostApplicationServices.WorkingDatabase;
                //选择要返回图上坐标的探坑对象
                TypedValue[] acTypValAr = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.LayerName, "CL_立管*,管点说明,*Note"),
                    new TypedValue((int)DxfCode.Start, "Text"),
                    new TypedValue((int)DxfCode.Angle, 0)
                };
                // The layer filter holds three comma-separated wildcard patterns, any one of which
                // may match, combined with the Text type and rotation 0.
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acSSPrompt;
                acSSPrompt = acDocEd.GetSelection(acSelFtr);

                if ((acSSPrompt.Status == PromptStatus.OK) && (acSSPrompt.Value.Count != 0))
                {

                    // 以当前数据库启动事务处理
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {
                        List<EntPipePoint> list_entPoint = new List<EntPipePoint>();
                        foreach (ObjectId objId in acSSPrompt.Value.GetObjectIds())
                        {

                            Entity tmpE = trans.GetObject(objId, OpenMode.ForRead) as Entity;

                            if (tmpE is DBText)
                            {
                                BlockTable acBlkTbl = (BlockTable)trans.GetObject(thisdb.BlockTableId, OpenMode.ForRead, false);
                                BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
                                //成功获取到文字对象
                                DBText tmp_text = (DBText)tmpE;
                                Point3d point = tmp_text.Position;

                                string strText = tmp_text.TextString;
                                // Texts shorter than two non-space characters are skipped before
                                // the Xrecord is read, so such a text is never updated even if its
                                // record exists.
                                if (strText.Trim().Length < 2)
                                {
                                    continue;
                                }

                                try
                                    {
                                        // As in the other Return methods, a text without the
                                        // dictionary or record throws and the empty catch drops
                                        // it.
                                        DBDictionary dict = (DBDictionary)trans.GetObject(tmp_text.ExtensionDictionary, OpenMode.ForRead, false);

                                        Xrecord record = (Xrecord)trans.GetObject(dict.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);


                                        ResultBuffer buffer = record.Data;


                                        string strExpNum = buffer.AsArray()[0].Value.ToString();

                                        // The second value is read but not stored, so a record
                                        // with fewer than two values throws and the text is
                                        // dropped.
                                        string strMapNum = buffer.AsArray()[1].Value.ToString();


                                        EntPipePoint tmp_PipePoint = new EntPipePoint();
                                        tmp_PipePoint.ExpNum = strExpNum;
                                       

                                        // The text's position is stored as ExplainX/ExplainY with
                                        // X and Y swapped, keyed by the point number from the
                                        // first Xrecord value.
                                        tmp_PipePoint.ExplainX = point.Y;
                                        tmp_PipePoint.ExplainY = point.X;
                                        list_entPoint.Add(tmp_PipePoint);
                                    }
                                    catch
                                    {
                                    }
                            }
                        }

                        if (list_entPoint.Count > 0)
                        {
                            DaoPipePoint dao = new DaoPipePoint();
                            // UpdateExplainCoordinate receives only records that passed the length
                            // check and had a readable Xrecord.
                            int num = dao.UpdateExplainCoordinate(list_entPoint);
                            if (num > 0)
                            {
                                rst = "成功返回图上标注：" + num.ToString() + "个坐标！";
                            }
                        }

                        // 提交事务处理    
                        trans.Commit();
                    }

                }


            }
            return rst;
        }


        /// <summary>
        /// 返回图上的坐标（管段标注）
        /// </summary>
        public static string ReturnPipePlineNoteCoordinate()
        {
            Database thisdb = HostApplicationServices.WorkingDatabase;
            // The editor and database are taken before the lock here, unlike the other Return
            // methods; both refer to the active document.
            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            string rst = string.Empty;
            using (DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                

                //选择注记文字及管线段
                TypedValue[] acTypValAr = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.LayerName, "*" + ComApplication.NoteLayerNameSuffix + ",CL_*层"),
                        new TypedValue((int)DxfCode.Start, "Text"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.LayerName, "*" + ComApplication.PlineLayerNameSuffix + ",CL_*层"),
                        new TypedValue((int)DxfCode.Start, "Line"),
                        new TypedValue((int)DxfCode.Operator, "and>"),

                        new TypedValue((int)DxfCode.Operator, "or>"),
                    };
                // The filter accepts either texts on note layers or Lines on pipe-segment layers;
                // each layer test is a comma-separated wildcard list whose second pattern matches
                // names beginning with CL_ and ending with 层.
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acSSPrompt;
                // The user picks labels and segments together; the code then pairs them by
                // point-number key, so picking only lines gives every segment null note
                // coordinates.
                acSSPrompt = acDocEd.GetSelection(acSelFtr);

                // Only the status is checked; an empty selection still opens and commits a
                // transaction, and the DAO is not called.
                if ((acSSPrompt.Status == PromptStatus.OK))
                {


                    // 以当前数据库启动事务处理
                    using (Transaction trans = thisdb.TransactionManager.StartTransaction())
                    {
                        CADPipePline cadPipePline = new CADPipePline();
                        List<EntPipePline> list_entPipePline = new List<EntPipePline>();

                        List<Line> TmpPipeLine = new List<Line>(); //临时管线数组
                        Dictionary<string, Point3d> dicNote = new Dictionary<string, Point3d>(); //注记字典


                        // The first pass sorts the picked objects into a note dictionary and a
                        // line list, so the pairing below does not depend on the order in which
                        // the user picked them.
                        foreach (ObjectId objId in acSSPrompt.Value.GetObjectIds())
                        {

                            Entity tmpE = trans.GetObject(objId, OpenMode.ForRead) as Entity;

                            if (tmpE is DBText)
                            {
                                //放到注记字典中
                                try
                                {
                                    //成功获取到文字对象
                                    DBText tmp_text = (DBText)tmpE;
                                    // Texts without an extension dictionary or Xrecord throw here
                                    // and are left out of the dictionary by the empty catch.
                                    DBDictionary dict = (DBDictionary)trans.GetObject(tmp_text.ExtensionDictionary, OpenMode.ForRead, false);

                                    Xrecord record = (Xrecord)trans.GetObject(dict.GetAt(ComApplication.SerchKeyString), OpenMode.ForRead, false);


                                    ResultBuffer buffer = record.Data;


                                    string strBenExpNum = buffer.AsArray()[0].Value.ToString();

                                    string strEndExpNum = buffer.AsArray()[1].Value.ToString();


                                    // The key joins the begin and end point numbers with a dash,
                                    // for example "J1" and "J2" give "J1-J2"; a segment recorded
                                    // as J2 to J1 gives "J2-J1" and does not match.
                                    string key = strBenExpNum + "-" + strEndExpNum;
                                    // When two notes share a key, the first one seen is kept and
                                    // later ones are ignored.
                                    if (!dicNote.ContainsKey(key))
                                    {
                                        // The note's AlignmentPoint, not its Position, is stored
                                        // as its location.
                                        dicNote.Add(key, tmp_text.AlignmentPoint);
                                    }
                                    
                                }
                                catch { }      
                            }else if (tmpE is Line)
                            {
                                // Lines are only collected here; their segment data is fetched in
                                // the second pass.
                                TmpPipeLine.Add(tmpE as Line);
                            }
                        }


                        //循环管线文字对应
                        foreach (Line L in TmpPipeLine)
                        {
                            // Any exception while building a segment's entity skips that line
                            // only; the other lines are still processed.
                            try
                            {
                                // GetPipePlineEntity turns the Line into a segment entity whose
                                // begin and end point numbers form the lookup key.
                                EntPipePline tmpE = cadPipePline.GetPipePlineEntity(L);
                                // The key is built the same way as for the notes, so only a note
                                // whose Xrecord holds the same begin and end numbers in the same
                                // order is paired.
                                string strKey = tmpE.BenExpNum + "-" + tmpE.EndExpNum;
                                if (dicNote.ContainsKey(strKey))
                                {
                                    // Note coordinates are stored with X and Y swapped, as in the
                                    // other Return methods.
                                    Point3d t = dicNote[strKey];
                                    tmpE.NoteX = t.Y;
                                    tmpE.NoteY = t.X;
                                }
                                else
                                {
                                    // A segment with no matching note is still sent to the update,
                                    // with both note coordinates set to null.
                                    tmpE.NoteX = null;
                                    tmpE.NoteY = null;
                                }
                                
                                // Every line that produced an entity is added, matched or not, so
                                // the update count can include segments without a note.
                                list_entPipePline.Add(tmpE);
                            }
                            catch (Exception)
                            {
                                
                            }
                        }



                        //将所有信息录入到数据库



                        DaoPipePline dao = new DaoPipePline();
                        if (list_entPipePline.Count() > 0)
                        {
                            // The DAO is created before the count check but used only when at
                            // least one segment was built.
                            int num = dao.UpdatePipePlineNoteCoordinate(list_entPipePline);
                            if (num > 0)
                            {
                                rst = "成功更新管线段" + num.ToString() + "个注记坐标！";
                            }
                        }


                        // 提交事务处理    
                        trans.Commit();
                    }

                }


            }
            // The message reports how many segments the DAO updated, and is empty otherwise.
            return rst;
        }



        public static void FHcoorDD()
        {
        }


    }
}
