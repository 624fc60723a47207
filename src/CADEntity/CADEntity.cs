/*
 * Static helpers that build AutoCAD objects (layers, 2D curves, text, hatches, regions, 3D solids,
 * dimensions, leaders and tolerance frames) and place them in model space of the working database.
 * Most creators construct an entity in memory and pass it to AppendEntity, which appends it to
 * model space in its own short transaction, commits, and returns the new ObjectId. The layer
 * methods differ: they lock the active document and reuse an existing layer of the same name. Many
 * creators catch any exception and return ObjectId.Null, or a collection holding one Null id, so
 * callers must check the result. Dimension overloads without a text argument build the text from
 * the geometry, rounded to the database's Dimdec or Dimadec, and use the current dimension style.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace TortaFen.CADEntity
{
    /// <summary>
    /// CAD实体图元的生成类 (CAD实体类)
    /// </summary>
    public class CADEntity
    {
        #region 图层创建

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="LayerName">图层名字</param>
        /// <param name="ColorInt">颜色序号</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateLayer(string LayerName, int ColorInt)
        {
            // Both branches below assign retId, so it stays Null only on a path that throws. There
            // is no catch in this method, so such an exception reaches the caller.
            ObjectId retId = ObjectId.Null;

            // 当前数据库
            Database CurrentDB = HostApplicationServices.WorkingDatabase;

            // The lock is held until the using block ends. It is taken on MdiActiveDocument while
            // the writes go to WorkingDatabase, so both must refer to the same drawing. With no
            // open document, MdiActiveDocument is null and this line throws.
            using (DocumentLock acLckDoc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = CurrentDB.TransactionManager.StartTransaction())
                {
                    // The layer table is opened for write before the name check, so it is opened
                    // for write even when an existing layer is simply returned.
                    LayerTable acLyrTbl = trans.GetObject(CurrentDB.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    // An existing layer is returned as it is. Its color is not changed to
                    // ColorInt.
                    if (acLyrTbl.Has(LayerName) == true)
                    {
                        retId = acLyrTbl[LayerName];
                    }
                    else
                    {
                        // 新建的图层的对象
                        LayerTableRecord CurrentLayer = new LayerTableRecord();

                        // 设置图层名
                        CurrentLayer.Name = LayerName;

                        // 设置颜色 - 按索引色
                        CurrentLayer.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)ColorInt);

                        // Add gives the new record its ObjectId in the layer table.
                        // AddNewlyCreatedDBObject then places it under the transaction, so the
                        // commit keeps it. The color set above comes from (short)ColorInt, so only
                        // the low 16 bits of the int are used.
                        retId = acLyrTbl.Add(CurrentLayer);

                        // 把新建的图层加入到事务处理中
                        trans.AddNewlyCreatedDBObject(CurrentLayer, true);
                    }
                    // The commit runs in both branches. When the layer already existed nothing was
                    // changed, and the commit only closes the opened table.
                    trans.Commit();
                }
            }

            // This is the id of either the layer that was found or the layer that was just added.
            // Callers such as the LayerId overload of ValnoniaCreateLine can use it directly.
            return retId;
        }

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="LayerName">图层名字</param>
        /// <param name="color">颜色</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateLayer(string LayerName, Color color)
        {
            // This overload follows the same lock, look-up and add steps as the color-index
            // overload. The difference is that the caller's Color object is assigned as given,
            // with no index conversion.
            ObjectId retId = ObjectId.Null;

            // 当前数据库
            Database CurrentDB = HostApplicationServices.WorkingDatabase;

            using (DocumentLock acLckDoc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = CurrentDB.TransactionManager.StartTransaction())
                {
                    // The table is opened for write here as well, before it is known whether a
                    // layer will be added.
                    LayerTable acLyrTbl = trans.GetObject(CurrentDB.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    if (acLyrTbl.Has(LayerName) == true)
                    {
                        // A match by name returns the existing layer's id, and the color argument
                        // is ignored.
                        retId = acLyrTbl[LayerName];
                    }
                    else
                    {
                        // 新建的图层的对象
                        LayerTableRecord CurrentLayer = new LayerTableRecord
                        {
                            // 设置图层名
                            Name = LayerName,

                            // 设置颜色
                            Color = color
                        };

                        // Add must come before AddNewlyCreatedDBObject. The record has to be owned
                        // by the table before the transaction can take it as a new database
                        // object.
                        retId = acLyrTbl.Add(CurrentLayer);

                        // 把新建的图层加入到事务处理中
                        trans.AddNewlyCreatedDBObject(CurrentLayer, true);
                    }
                    // The transaction commits in either branch. Only the else branch has changed
                    // anything.
                    trans.Commit();
                }
            }

            return retId;
        }

        #endregion

        #region 添加实体

        /// <summary>
        /// 实体添加到图形中，返回实体的ObjectId
        /// </summary>
        public static ObjectId AppendEntity(Entity ent)
        {
            // This is the single append path used by most creators in this class. Each call starts
            // and commits its own transaction, so an entity is kept as soon as the call returns.
            ObjectId entId;

            // Unlike the layer methods, this method takes no document lock before writing to the
            // working database.
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The block table is only read, to look up the model space record. The model space
                // record is opened for write because appending changes its contents.
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                // The entity gets its ObjectId at this point. It has to be a new entity that does
                // not yet belong to a database.
                entId = btr.AppendEntity(ent);
                // Registering the new entity with the transaction lets the transaction close it at
                // commit. Without this step the appended object would not be managed by the
                // transaction.
                trans.AddNewlyCreatedDBObject(ent, true);
                // If the transaction were disposed without this commit, it would abort and the
                // append would be undone.
                trans.Commit();
            }

            // There is no catch here. Creators that need a Null result wrap their call to this
            // method in their own try block.
            return entId;
        }

        #endregion

        #region 基本实体

        /// <summary>
        /// 绘直线
        /// </summary>
        /// <param name="pt1">第一点</param>
        /// <param name="pt2">第二点</param>
        /// <returns>直线的ObjectId</returns>
        public static ObjectId ValnoniaCreateLine(Point3d pt1, Point3d pt2)
        {
            // The line's other properties, such as layer and color, are left at whatever the new
            // entity has by default. The line is added as soon as it is built.
            Line line = new Line(pt1, pt2);
            ObjectId lineId = AppendEntity(line);
            return lineId;
        }

        /// <summary>
        /// 绘直线
        /// </summary>
        /// <param name="pt1">第一点</param>
        /// <param name="pt2">第二点</param>
        /// <param name="LayerId">图层ID，目的是把实体添加到图层</param>
        /// <returns>直线的ObjectId</returns>
        public static ObjectId ValnoniaCreateLine(Point3d pt1, Point3d pt2, ObjectId LayerId)
        {
            // LayerId is set before the append. It should be the id of a layer in the working
            // database, for example the value returned by ValnoniaCreateLayer.
            Line line = new Line(pt1, pt2)
            {
                LayerId = LayerId
            };

            // Because the layer is already assigned, the entity is stored on that layer from the
            // moment it is appended.
            ObjectId lineId = AppendEntity(line);
            return lineId;
        }

        /// <summary>
        /// 绘圆 - 参数为圆心+半径
        /// </summary>
        /// <param name="cenPt">圆心</param>
        /// <param name="radius">圆半径</param>
        /// <returns>圆的ObjectId</returns>
        public static ObjectId ValnoniaCreateCircle(Point3d cenPt, double radius)
        {
            // Vector3d.ZAxis is the normal, so the circle lies in a plane parallel to XY at
            // cenPt's Z.
            Circle circle = new Circle(cenPt, Vector3d.ZAxis, radius);
            ObjectId circleId = AppendEntity(circle);
            return circleId;
        }

        /// <summary>
        /// 绘圆 - 参数为圆上三点
        /// </summary>
        /// <param name="pt1">圆上点1</param>
        /// <param name="pt2">圆上点2</param>
        /// <param name="pt3">圆上点3</param>
        /// <returns>圆的ObjectId</returns>
        public static ObjectId ValnoniaCreateCircle(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            // 三点共线时返回空的ObjectId
            Vector2d vec1 = pt1.GetVectorTo(pt2);
            // The test only catches exactly collinear points. For example, (0,0), (1,0), (2,0)
            // give an angle of 0 between vec1 and vec2, and (0,0), (1,0), (-1,0) give exactly π;
            // both return Null. Points that are only nearly collinear pass the test and go on to
            // the construction below.
            Vector2d vec2 = pt1.GetVectorTo(pt3);
            if (vec1.GetAngleTo(vec2) == 0.0 || vec1.GetAngleTo(vec2) == Math.PI)
            {
                ObjectId circleId = ObjectId.Null;
                return circleId;
            }
            else
            {
                // CircularArc2d through three points supplies the centre and radius of their
                // circumcircle. For example, (1,0), (0,1), (-1,0) give a centre of (0,0) and a
                // radius of 1.
                CircularArc2d cir2d = new CircularArc2d(pt1, pt2, pt3);
                // The 2D centre is raised to Z = 0, so this circle always lies in the XY plane of
                // the world.
                Point3d cenPt = new Point3d(cir2d.Center.X, cir2d.Center.Y, 0);
                double radius = cir2d.Radius;
                Circle circle = new Circle(cenPt, Vector3d.ZAxis, radius);

                // The circle is appended without a try block, so a failure inside AppendEntity
                // propagates to the caller.
                ObjectId circleId = AppendEntity(circle);
                return circleId;
            }
        }

        /// <summary>
        /// 绘圆弧
        /// </summary>
        /// <param name="cenPt">圆心</param>
        /// <param name="radius">半径</param>
        /// <param name="startAng">起始角（使用弧度制）</param>
        /// <param name="endAng">结束角（使用弧度制）</param>
        /// <returns>圆弧的ObjectId</returns>
        public static ObjectId ValnoniaCreateArc(Point3d cenPt, double radius, double startAng, double endAng)
        {
            // The angles are in radians, measured counter-clockwise from the X axis of the arc's
            // plane, and the arc runs from startAng to endAng. For example, 0 to π/2 gives a
            // quarter arc. Ang2Rad below converts degrees to these values.
            Arc arc = new Arc(cenPt, radius, startAng, endAng);
            ObjectId arcId = AppendEntity(arc);
            return arcId;
        }

        /// <summary>
        /// 绘椭圆
        /// </summary>
        /// <param name="cenPt">椭圆心</param>
        /// <param name="majorAxis">向量：主轴的长度和方向</param>
        /// <param name="radiusRatio">短轴和长轴的半轴之比（0～1]</param>
        /// <returns>椭圆的ObjectId</returns>
        public static ObjectId ValnoniaCreateEllipse(Point3d cenPt, Vector3d majorAxis, double radiusRatio)
        {
            // The parameters 0 to 2π make a closed, full ellipse. majorAxis is the vector from the
            // centre to the end of the major axis and must be perpendicular to the Z normal. For
            // example, (10,0,0) with a ratio of 0.5 gives semi-axes of 10 and 5.
            Ellipse elli = new Ellipse(cenPt, Vector3d.ZAxis, majorAxis, radiusRatio, 0, 2 * Math.PI);
            ObjectId elliId = AppendEntity(elli);
            return elliId;
        }

        /// <summary>
        /// 绘制Spline曲线
        /// </summary>
        /// <param name="pts">包含点的数组</param>
        /// <returns>Spline曲线的ObjectId</returns>
        public static ObjectId ValnoniaCreateSpline(Point3dCollection pts)
        {
            // The arguments are order 4, which makes a cubic spline, and a fit tolerance of 0.0,
            // so the spline passes through every point in pts.
            Spline sp = new Spline(pts, 4, 0.0);
            ObjectId spId = AppendEntity(sp);
            return spId;
        }

        /// <summary>
        /// 绘多段线
        /// </summary>
        /// <param name="pts">包含点的数组</param>
        /// <param name="width">多段线的宽度半径</param>
        /// <returns>多段线的ObjectId</returns>
        public static ObjectId ValnoniaCreatePolyline(Point2dCollection pts, double width)
        {
            try
            {
                // The count is read once, and the vertices are inserted in collection order at
                // indexes 0 to ptNum-1.
                int ptNum = pts.Count;
                Polyline pline = new Polyline();
                // Each vertex has a bulge of 0, so every segment is straight. The same width is
                // used as both the start and the end width, so the width is constant along the
                // polyline. Closed is not set, so the polyline stays open.
                for (int i = 0; i < ptNum; i++)
                    pline.AddVertexAt(i, pts[i], 0, width, width);

                // The append is inside the try block, so a failure while building or appending
                // ends in the catch below.
                ObjectId plineId = AppendEntity(pline);

                return plineId;
            }
            catch
            {
                // Any exception, including a null pts, is turned into ObjectId.Null rather than
                // passed to the caller.
                ObjectId plineId = ObjectId.Null;
                return plineId;
            }
        }

        /// <summary>
        /// 绘三维多段线
        /// </summary>
        /// <param name="pts">包含点的数组</param>
        /// <returns>三维多段线的ObjectId</returns>
        public static ObjectId ValnoniaCreatePolyline3d(Point3dCollection pts)
        {
            try
            {
                // SimplePoly with closed set to false joins pts in order with straight 3D segments
                // and leaves the last point unconnected to the first.
                Polyline3d pline = new Polyline3d(Poly3dType.SimplePoly, pts, false);
                ObjectId plineId = AppendEntity(pline);
                // If the constructor or the append throws, the catch returns Null instead.
                return plineId;
            }
            catch
            {
                ObjectId plineId = ObjectId.Null;
                return plineId;
            }
        }

        #endregion

        #region 文本实体

        /// <summary>
        /// 单行文本
        /// </summary>
        /// <param name="position">文字插入点</param>
        /// <param name="textString">文字内容</param>
        /// <param name="height">文字高度</param>
        /// <param name="oblique">文字倾斜角度</param>
        /// <returns>单行文字的ObjectId</returns>
        public static ObjectId ValnoniaCreateText(Point3d position, string textString, double height, double oblique)
        {
            try
            {
                // Only the position, string, height and oblique angle are set. Rotation, style and
                // justification keep the new DBText defaults. Oblique is an angle in radians.
                DBText texts = new DBText
                {
                    Position = position,
                    TextString = textString,
                    Height = height,
                    Oblique = oblique
                };

                // The text is appended inside the try block, so any failure returns Null instead
                // of throwing.
                ObjectId textId = AppendEntity(texts);

                return textId;
            }
            catch
            {
                ObjectId textId = ObjectId.Null;
                return textId;
            }
        }

        /// <summary>
        /// 单行文本
        /// </summary>
        /// <param name="position">文字插入点</param>
        /// <param name="textString">文字内容</param>
        /// <param name="style">字体样式</param>
        /// <param name="height">文字高度</param>
        /// <param name="oblique">文字倾斜角度</param>
        /// <param name="rotation">文字旋转角度</param>
        /// <returns>单行文字的ObjectId</returns>
        public static ObjectId ValnoniaCreateText(Point3d position, string textString, ObjectId style, double height, double oblique, double rotation)
        {
            try
            {
                // The style id is expected to be a text style in the working database. Rotation
                // and Oblique are both in radians.
                DBText texts = new DBText
                {
                    Position = position,
                    TextString = textString,
                    TextStyleId = style,
                    Height = height,
                    Oblique = oblique,
                    Rotation = rotation
                };

                // The id of the appended text is returned. On any exception the caller gets Null.
                ObjectId textId = AppendEntity(texts);

                return textId;
            }
            catch
            {
                ObjectId textId = ObjectId.Null;
                return textId;
            }
        }

        /// <summary>
        /// 多行文本
        /// </summary>
        /// <param name="location">文字插入点</param>
        /// <param name="textString">文字内容</param>
        /// <param name="height">文字高度</param>
        /// <param name="width">文本最大宽度</param>
        /// <returns>多行文字的ObjectId</returns>
        public static ObjectId ValnoniaCreateMText(Point3d location, string textString, double height, double width)
        {
            try
            {
                // Width is the wrapping width of the text box, and TextHeight sets the character
                // height. Attachment is left at its default, which decides which corner of the box
                // sits at Location.
                MText mt = new MText
                {
                    Location = location,
                    Contents = textString,
                    TextHeight = height,
                    Width = width
                };

                // The same append path as the other creators is used, and the catch reports any
                // failure as Null.
                ObjectId MTextId = AppendEntity(mt);

                return MTextId;
            }
            catch
            {
                ObjectId MTextId = ObjectId.Null;
                return MTextId;
            }
        }

        /// <summary>
        /// 多行文本
        /// </summary>
        /// <param name="location">文字插入点</param>
        /// <param name="textString">文字内容</param>
        /// <param name="style">字体样式</param>
        /// <param name="attachmentPoint">文字对齐方式</param>
        /// <param name="height">文字高度</param>
        /// <param name="width">文本最大宽度</param>
        /// <returns>多行文字的ObjectId</returns>
        public static ObjectId ValnoniaCreateMText(Point3d location, string textString, ObjectId style, AttachmentPoint attachmentPoint, double height, double width)
        {
            try
            {
                // Attachment chooses which point of the text box is placed at Location. For
                // example, TopLeft puts the box's upper-left corner there.
                MText mt = new MText
                {
                    Location = location,
                    Contents = textString,
                    TextStyleId = style,
                    Attachment = attachmentPoint,
                    TextHeight = height,
                    Width = width
                };

                // The text style and attachment are applied before the append, so the text is
                // stored with them from the start.
                ObjectId MTextId = AppendEntity(mt);

                return MTextId;
            }
            catch
            {
                ObjectId MTextId = ObjectId.Null;
                return MTextId;
            }
        }

        #endregion

        #region 图案填充

        /// <summary>
        /// 图案填充
        /// </summary>
        /// <param name="objIds">objIds数组 - 填充边界个数可以有多个 - 必须首位相连</param>
        /// <param name="patType">类型ID</param>
        /// <param name="patName">填充图案名</param>
        /// <param name="patternAngle">填充角度</param>
        /// <param name="patternScale">填充比例</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateHatch(ObjectIdCollection[] objIds, HatchPatternType patType, string patName, double patternAngle, double patternScale)
        {
            // The hatch is appended and registered before the pattern, associativity and loops are
            // set. Associative loops refer to the boundary objects by id, which needs the hatch to
            // already be in the database.
            try
            {
                //填充对象
                Hatch hatch = new Hatch
                {
                    //图案填充
                    HatchObjectType = HatchObjectType.HatchObject
                };

                // 当前数据库
                Database CurrentDB = HostApplicationServices.WorkingDatabase;
                // This method does not call AppendEntity because the loops must be added inside
                // the same transaction that appended the hatch.
                using (Transaction trans = CurrentDB.TransactionManager.StartTransaction())
                {
                    BlockTable BlkTbl = (BlockTable)trans.GetObject(CurrentDB.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord BlkTblRcd = (BlockTableRecord)trans.GetObject(BlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    // HatchId is valid from here on and is returned only after the commit
                    // succeeds.
                    ObjectId HatchId = BlkTblRcd.AppendEntity(hatch);

                    //将图案填充对象添加到事务处理中
                    trans.AddNewlyCreatedDBObject(hatch, true);

                    //设置填充的角度
                    hatch.PatternAngle = patternAngle;

                    //设置填充的比例
                    hatch.PatternScale = patternScale;

                    //设置填充类型
                    hatch.SetHatchPattern(patType, patName);

                    //设置填充关联为true
                    hatch.Associative = true;

                    //将loop添加到hatch中，表示填充的区域
                    //填充边界个数可以有多个 - 必须彼此连接在一起
                    for (int i = 0; i < objIds.Length; i++)
                        hatch.InsertLoopAt(i, HatchLoopTypes.Default, objIds[i]);

                    // If any step above throws, the commit is skipped, and disposing the
                    // transaction undoes the append. The catch then returns Null.
                    trans.Commit();

                    // Returning inside the using block still disposes the transaction, after it
                    // has been committed.
                    return HatchId;
                }
            }
            catch
            {
                // A failure caused by a bad pattern name, an invalid boundary id or a null objIds
                // all end here.
                ObjectId HatchId = ObjectId.Null;
                return HatchId;
            }
        }

        /// <summary>
        /// 图案填充
        /// </summary>
        /// <param name="objIds">objIds数组 - 填充边界个数可以有多个 - 必须首位相连</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateHatch(ObjectIdCollection[] objIds, GradientPatternType gradientType, Color hColor1, Color hColor2, string gradientName, double gradientAngle)
        {
            // The gradient version follows the same order as the pattern version: append and
            // register first, then set the properties, then insert the loops.
            try
            {
                //填充对象
                Hatch hatch = new Hatch
                {
                    //渐变填充
                    HatchObjectType = HatchObjectType.GradientObject
                };

                // 当前数据库
                Database CurrentDB = HostApplicationServices.WorkingDatabase;
                using (Transaction trans = CurrentDB.TransactionManager.StartTransaction())
                {
                    BlockTable BlkTbl = (BlockTable)trans.GetObject(CurrentDB.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord BlkTblRcd = (BlockTableRecord)trans.GetObject(BlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    ObjectId HatchId = BlkTblRcd.AppendEntity(hatch);

                    // 将图案填充对象添加到事务处理中
                    trans.AddNewlyCreatedDBObject(hatch, true);

                    // 设置两个颜色
                    GradientColor gc1 = new GradientColor(hColor1, 0);
                    // The second argument of GradientColor is its position along the gradient. The
                    // values 0 and 1 put hColor1 at the start and hColor2 at the end.
                    GradientColor gc2 = new GradientColor(hColor2, 1);
                    // The array order matches the positions set above, first the start color and
                    // then the end color.
                    GradientColor[] gcs = new GradientColor[] { gc1, gc2 };
                    // Setting the colors is not tied to the type. SetGradient below then selects
                    // the gradient type by name.
                    hatch.SetGradientColors(gcs);

                    // 设置渐变类型和角度
                    hatch.SetGradient(gradientType, gradientName);
                    // GradientAngle is in radians, like PatternAngle in the pattern version.
                    hatch.GradientAngle = gradientAngle;

                    // 设置填充关联为true
                    hatch.Associative = true;

                    // 将loop添加到hatch中，表示填充的区域
                    //填充边界个数可以有多个 - 必须彼此连接在一起
                    for (int i = 0; i < objIds.Length; i++)
                        hatch.InsertLoopAt(i, HatchLoopTypes.Default, objIds[i]);

                    // Each ObjectIdCollection in objIds was inserted above as one loop, in array
                    // order. An empty array commits a hatch with no loops.
                    trans.Commit();
                    return HatchId;
                }
            }
            catch
            {
                // The same Null result as the pattern version is returned, and the aborted
                // transaction has already removed the appended hatch.
                ObjectId HatchId = ObjectId.Null;
                return HatchId;
            }
        }

        #endregion

        #region 创建面域

        /// <summary>
        /// 创建面域
        /// </summary>
        /// <param name="ents">DBObjectCollection集</param>
        /// <returns>ObjectIdCollection集</returns>
        public static ObjectIdCollection ValnoniaCreateRegion(DBObjectCollection ents)
        {
            try
            {
                // CreateFromCurves builds new, unsaved regions from closed loops in ents. The
                // curves in ents are neither added to the drawing nor changed.
                DBObjectCollection retColl = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(ents);
                ObjectIdCollection ObjIdCol = new ObjectIdCollection();

                // 循环将面域集合的边界添加到基础数据库中
                for (int i = 0; i < retColl.Count; i++)
                {
                    // Each region is appended in its own AppendEntity transaction, so the regions
                    // already added stay in the drawing even if a later append fails.
                    ObjectId tempId = AppendEntity((Autodesk.AutoCAD.DatabaseServices.Entity)retColl[i]);
                    ObjIdCol.Add(tempId);
                }

                // The collection holds one id per region, in the order CreateFromCurves returned
                // them.
                return ObjIdCol;
            }
            catch
            {
                // On failure the collection holds one Null id rather than being empty. Callers
                // must test the element, not just Count, to detect the error.
                ObjectIdCollection ObjIdCol = new ObjectIdCollection();
                ObjectId retId = ObjectId.Null;
                ObjIdCol.Add(retId);
                return ObjIdCol;
            }
        }

        /// <summary>
        /// 创建面域
        /// </summary>
        /// <param name="ids">ObjectIdCollection集</param>
        /// <returns>ObjectIdCollection集</returns>
        public static ObjectIdCollection ValnoniaCreateRegion(ObjectIdCollection ids)
        {
            try
            {
                // 获取ObjectId所对应的实体，并添加到DBObjectCollection中
                Database Db = HostApplicationServices.WorkingDatabase;
                // The entities are gathered into ColEntity so this overload can reuse the same
                // CreateFromCurves call as the one above.
                Entity Entity;
                DBObjectCollection ColEntity = new DBObjectCollection();
                DBObjectCollection retColl;
                // The transaction is never committed, so it aborts on dispose. The entities are
                // only read as curve input, so the regions are made while it still holds them open.
                using (Transaction trans = Db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Count; i++)
                    {
                        // The cast throws if an id does not refer to an Entity, and the catch then
                        // returns the Null collection. The input curves remain in the drawing.
                        Entity = (Entity)trans.GetObject(ids[i], OpenMode.ForWrite);
                        ColEntity.Add(Entity);
                    }
                    // The regions are built while the transaction still has the curves open, and
                    // the result is held in retColl.
                    retColl = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(ColEntity);
                }

                // The regions are appended only after the read transaction has been disposed. Each
                // append uses its own committed transaction.
                ObjectIdCollection ObjIdCol = new ObjectIdCollection();

                //循环将面域集合的边界添加到基础数据库中
                for (int i = 0; i < retColl.Count; i++)
                {
                    ObjectId tempId = AppendEntity((Autodesk.AutoCAD.DatabaseServices.Entity)retColl[i]);
                    ObjIdCol.Add(tempId);
                }

                return ObjIdCol;
            }
            catch
            {
                // The failure result has the same shape as in the other overload: a collection
                // holding a single Null id.
                ObjectId retId = ObjectId.Null;
                ObjectIdCollection retObjIdCol = new ObjectIdCollection();
                retObjIdCol.Add(retId);
                return retObjIdCol;
            }
        }

        #endregion

        #region 基本三维实体

        /// <summary>
        /// 创建方体（长方体）实体
        /// </summary>
        /// <param name="cenPt">方体（长方体）中心</param>
        /// <param name="lengthAlongX">沿x轴长度</param>
        /// <param name="lengthAlongY">沿y轴长度</param>
        /// <param name="lengthAlongZ">沿z轴长度</param>
        /// <returns>方体（长方体）实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateBox(Point3d cenPt, double lengthAlongX, double lengthAlongY, double lengthAlongZ)
        {
            Solid3d solid3d = new Solid3d();
            // CreateBox builds the box centred on the origin. For example, 2 x 2 x 2 spans -1 to 1
            // on each axis.
            solid3d.CreateBox(lengthAlongX, lengthAlongY, lengthAlongZ);

            // Moving the solid by the vector from the origin to cenPt puts its centre at cenPt.
            // For example, with cenPt (10,5,0) the box above spans x 9 to 11 and y 4 to 6.
            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            // There is no try block here, so failures in CreateBox or the append reach the caller.
            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        /// <summary>
        /// 创建圆柱体实体
        /// </summary>
        /// <param name="cenPt">圆柱体中心</param>
        /// <param name="radius">底面半径</param>
        /// <param name="height">柱体高度</param>
        /// <returns>圆柱体实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateCylinder(Point3d cenPt, double radius, double height)
        {
            Solid3d solid3d = new Solid3d();

            // 顶面半径和底面半径相同即为圆柱
            solid3d.CreateFrustum(height, radius, radius, radius);

            // The same translation pattern as the box is used: the solid's centre, not its base,
            // ends up at cenPt.
            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        /// <summary>
        /// 创建圆锥体实体
        /// </summary>
        /// <param name="cenPt">圆锥体中心</param>
        /// <param name="radius">底面半径</param>
        /// <param name="height">圆锥体高度</param>
        /// <returns>圆锥体实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateCone(Point3d cenPt, double radius, double height)
        {
            Solid3d solid3d = new Solid3d();

            // 顶面半径为0即为圆锥
            solid3d.CreateFrustum(height, radius, radius, 0.0);

            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        /// <summary>
        /// 创建球体实体
        /// </summary>
        /// <param name="cenPt">球体中心</param>
        /// <param name="radius">球体半径</param>
        /// <returns>球体实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateSphere(Point3d cenPt, double radius)
        {
            Solid3d solid3d = new Solid3d();
            // The sphere is built around the origin and then moved so its centre is at cenPt.
            solid3d.CreateSphere(radius);

            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        /// <summary>
        /// 创建圆环实体
        /// </summary>
        /// <param name="cenPt">圆环中心</param>
        /// <param name="majorRadius">主半径</param>
        /// <param name="minorRadius">副半径</param>
        /// <returns>圆环实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateTorus(Point3d cenPt, double majorRadius, double minorRadius)
        {
            Solid3d solid3d = new Solid3d();
            // The torus lies in the XY plane around the origin. majorRadius is the distance from
            // the centre to the middle of the tube, and minorRadius is the tube's radius.
            solid3d.CreateTorus(majorRadius, minorRadius);

            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        /// <summary>
        /// 创建楔体实体
        /// </summary>
        /// <param name="cenPt">楔体中心</param>
        /// <param name="lengthAlongX">沿x轴长度</param>
        /// <param name="lengthAlongY">沿y轴长度</param>
        /// <param name="lengthAlongZ">沿z轴长度</param>
        /// <returns>楔体实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateWedge(Point3d cenPt, double lengthAlongX, double lengthAlongY, double lengthAlongZ)
        {
            Solid3d solid3d = new Solid3d();
            // The wedge is created about the origin using the three lengths as its extents, and
            // then shifted by the same displacement to cenPt.
            solid3d.CreateWedge(lengthAlongX, lengthAlongY, lengthAlongZ);

            Matrix3d displacement = Matrix3d.Displacement(cenPt - Point3d.Origin);
            solid3d.TransformBy(displacement);

            ObjectId solid3dId = AppendEntity(solid3d);
            return solid3dId;
        }

        #endregion

        #region 拉伸实体或旋转实体/群拉伸实体创建

        /// <summary>
        /// 创建拉伸实体 - 面域（区域）拉伸指定长度
        /// </summary>
        /// <param name="region">面域</param>
        /// <param name="height">面域（区域）拉伸的指定长度</param>
        /// <param name="taperAngle">拉伸轨迹和垂线之间的角度 - 锥角</param>
        /// <returns>拉伸实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateExtrudedSolid(Autodesk.AutoCAD.DatabaseServices.Region region, double height, double taperAngle)
        {
            try
            {
                Solid3d solid3d = new Solid3d();
                // The region is only read as the profile. It is neither appended nor erased here.
                // taperAngle is in radians, and height is measured along the region's normal.
                solid3d.Extrude(region, height, taperAngle);

                // Only the new solid is added. A failure, for example a taper too steep for the
                // given height, returns Null.
                ObjectId solid3dId = AppendEntity(solid3d);
                return solid3dId;
            }
            catch
            {
                ObjectId solid3dId = ObjectId.Null;
                return solid3dId;
            }
        }

        /// <summary>
        /// 创建拉伸实体 - 面域（区域）沿路径拉伸
        /// </summary>
        /// <param name="region">面域</param>
        /// <param name="path">拉伸路径曲线</param>
        /// <param name="taperAngle">拉伸轨迹和垂线之间的角度 - 锥角</param>
        /// <returns>拉伸实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateExtrudedSolid(Autodesk.AutoCAD.DatabaseServices.Region region, Curve path, double taperAngle)
        {
            try
            {
                Solid3d solid3d = new Solid3d();
                // The profile region is swept along path, and both stay unchanged. The path's
                // shape must be usable for the sweep, or the call throws and the catch returns
                // Null.
                solid3d.ExtrudeAlongPath(region, path, taperAngle);

                ObjectId solid3dId = AppendEntity(solid3d);
                return solid3dId;
            }
            catch
            {
                ObjectId solid3dId = ObjectId.Null;
                return solid3dId;
            }
        }

        /// <summary>
        /// 创建旋转实体 - 把面域（区域）绕轴线旋转形成的立体实体
        /// </summary>
        /// <param name="region">面域</param>
        /// <param name="axisPt1">轴起始点</param>
        /// <param name="axisPt2">轴结束点</param>
        /// <param name="angle">转动的度数</param>
        /// <returns>旋转实体的ObjectId</returns>
        public static ObjectId ValnoniaCreateRevolvedSolid(Autodesk.AutoCAD.DatabaseServices.Region region, Point3d axisPt1, Point3d axisPt2, double angle)
        {
            try
            {
                Solid3d solid3d = new Solid3d();
                // The axis is passed as a start point and a direction vector, axisPt2 - axisPt1.
                // The angle is in radians, so 2π gives a full revolution. If the two axis points
                // coincide, the direction is a zero vector and the call fails, returning Null.
                solid3d.Revolve(region, axisPt1, axisPt2 - axisPt1, angle);

                ObjectId solid3dId = AppendEntity(solid3d);
                return solid3dId;
            }
            catch
            {
                ObjectId solid3dId = ObjectId.Null;
                return solid3dId;
            }
        }
        #endregion

        #region 布尔运算

        /// <summary>
        /// 实体布尔运算：并集（Union）、差集（Subtract）、交集（Interset）。
        /// </summary>
        /// <param name="boolType">布尔运算类型</param>
        /// <param name="solid3dId1">体1的名字</param>
        /// <param name="solid3dId2">体2的名字</param>
        public static void ValnoniaCreateBoolSolid(BooleanOperationType boolType, ObjectId solid3dId1, ObjectId solid3dId2)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // The only result is the change to the first object. The method returns nothing, and
            // the result stays under solid3dId1.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Both objects are opened for write because the first is modified in place and
                    // the second is erased.
                    Entity entity1 = (Entity)trans.GetObject(solid3dId1, OpenMode.ForWrite);
                    Entity entity2 = (Entity)trans.GetObject(solid3dId2, OpenMode.ForWrite);

                    //第一个和第二个实体都是三维的
                    if (entity1 is Solid3d && entity2 is Solid3d)
                    {
                        Solid3d solid3d1 = (Solid3d)entity1;
                        Solid3d solid3d2 = (Solid3d)entity2;

                        //实体布尔运算：并集（Union）、差集（Subtract）、交集（Interset）
                        solid3d1.BooleanOperation(boolType, solid3d2);

                        //求完运算之后，将第二个实体从图形中删除.
                        entity2.Erase();
                    }

                    //第一个和第二个实体都是二维的
                    if (entity1 is Autodesk.AutoCAD.DatabaseServices.Region && entity2 is Autodesk.AutoCAD.DatabaseServices.Region)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Region region1 = (Autodesk.AutoCAD.DatabaseServices.Region)entity1;
                        Autodesk.AutoCAD.DatabaseServices.Region region2 = (Autodesk.AutoCAD.DatabaseServices.Region)entity2;

                        //实体布尔运算：并集（Union）、差集（Subtract）、交集（Interset）
                        region1.BooleanOperation(boolType, region2);

                        //求完运算之后，将第二个实体从图形中删除.
                        entity2.Erase();
                    }
                }
                catch
                {
                    // A failed operation ends the transaction without Commit, so nothing it
                    // changed is kept, and the caller gets the exception.
                    throw;
                }
                // Mixed types match neither branch and nothing changes.
                trans.Commit();
            }
        }

        #endregion

        #region 尺寸标注

        /// <summary>
        /// 创建尺寸 - RotatedDimension - 旋转角度类型
        /// </summary>
        /// <param name="angle">需要标注尺寸的旋转角度</param>
        /// <param name="pt1">第一个标注的点</param>
        /// <param name="pt2">第二个标注的点</param>
        /// <param name="ptText">尺寸线及文字的位置</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimRotated(double angle, Point3d pt1, Point3d pt2, Point3d ptText)
        {
            //文本的替代值.如果不是null则将标注值替换成改定值 - 否则为null生成默认值
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            // Dimstyle is the dimension style currently set in the working database, so these
            // overloads follow that setting.
            ObjectId dimstyle = CurrentDB.Dimstyle;

            // Only X and Y of pt1 and pt2 are used, so a difference in Z does not affect the
            // computed text.
            Point2d pt12 = new Point2d(pt1.X, pt1.Y);
            Point2d pt22 = new Point2d(pt2.X, pt2.Y);
            Vector2d vec22 = pt22 - pt12;
            // The text is the length of pt1→pt2 projected onto the direction angle. For example,
            // pt1 (0,0) and pt2 (3,4) give a length of 5 and a vector angle of about 0.9273. With
            // angle 0 the text is 5·cos(0.9273) = 3, and with angle π/2 it is 4. The result is
            // rounded to Dimdec decimals and formatted with the current culture.
            string text = Math.Round(Math.Abs(vec22.Length * Math.Cos(vec22.Angle - angle)), CurrentDB.Dimdec).ToString();

            // The computed string is passed as the dimension text, so it is fixed text and is not
            // recomputed if the points move later.
            RotatedDimension dim = new RotatedDimension(angle, pt1, pt2, ptText, text, dimstyle);
            ObjectId dimId = AppendEntity(dim);
            return dimId;
        }

        /// <summary>
        /// This overload passes the caller's text and style straight through, with no rounding and
        /// no use of the database defaults.
        /// </summary>
        public static ObjectId ValnoniaCreateDimRotated(double angle, Point3d pt1, Point3d pt2, Point3d ptText, string text, ObjectId style)
        {
            RotatedDimension dim = new RotatedDimension(angle, pt1, pt2, ptText, text, style);
            ObjectId dimId = AppendEntity(dim);
            return dimId;
        }

        /// <summary>
        /// 创建尺寸 - 与之前提到的旋转角度类型不同
        /// </summary>
        /// <param name="pt1">第一点</param>
        /// <param name="pt2">第二点</param>
        /// <param name="ptText">插入线性标注的文本中点W</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimAligned(Point3d pt1, Point3d pt2, Point3d ptText)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // The aligned text uses the full 3D distance. For example, (0,0,0) to (3,4,0) gives
            // "5".
            string text = Math.Round(pt1.DistanceTo(pt2), CurrentDB.Dimdec).ToString();

            // The aligned dimension measures along pt1→pt2. ptText places the dimension line and
            // the text.
            AlignedDimension aliDim = new AlignedDimension(pt1, pt2, ptText, text, dimstyle);
            ObjectId aliDimId = AppendEntity(aliDim);
            return aliDimId;
        }

        /// <summary>
        /// The caller-supplied text and style are used exactly as given.
        /// </summary>
        public static ObjectId ValnoniaCreateDimAligned(Point3d pt1, Point3d pt2, Point3d ptText, string text, ObjectId style)
        {
            AlignedDimension aliDim = new AlignedDimension(pt1, pt2, ptText, text, style);
            ObjectId aliDimId = AppendEntity(aliDim);
            return aliDimId;
        }

        /// <summary>
        /// 创建径向尺寸
        /// </summary>
        /// <param name="cenPt">圆或弧的圆心</param>
        /// <param name="ptChord">圆或弧上的一点</param>
        /// <param name="leaderLength">引线长度</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimRadial(Point3d cenPt, Point3d ptChord, double leaderLength)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // The text is "R" followed by the distance from the centre to the chord point. For
            // example, a centre of (0,0,0), a point of (0,2.5,0) and Dimdec 2 give "R2.5".
            string text = "R" + Math.Round(cenPt.DistanceTo(ptChord), CurrentDB.Dimdec).ToString();

            // leaderLength sets how far the leader extends from ptChord.
            RadialDimension radDim = new RadialDimension(cenPt, ptChord, leaderLength, text, dimstyle);
            ObjectId radDimId = AppendEntity(radDim);
            return radDimId;
        }

        /// <summary>
        /// The caller's text replaces the computed "R" text, so any prefix has to be included by
        /// the caller.
        /// </summary>
        public static ObjectId ValnoniaCreateDimRadial(Point3d cenPt, Point3d ptChord, double leaderLength, string text, ObjectId style)
        {
            RadialDimension radDim = new RadialDimension(cenPt, ptChord, leaderLength, text, style);
            ObjectId radDimId = AppendEntity(radDim);
            return radDimId;
        }

        /// <summary>
        /// 创建直径尺寸
        /// </summary>
        /// <param name="ptChord1">弦上一点</param>
        /// <param name="ptChord2">弦上另一点</param>
        /// <param name="leaderLength">引线长度</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimDiametric(Point3d ptChord1, Point3d ptChord2, double leaderLength)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // %%c is the AutoCAD control code for the diameter symbol. The number is the distance
            // between the two chord points, which are expected to lie opposite each other on the
            // circle. For example, points 10 apart give "%%c10".
            string text = "%%c" + Math.Round(ptChord1.DistanceTo(ptChord2), CurrentDB.Dimdec).ToString();

            DiametricDimension dimDimetric = new DiametricDimension(ptChord1, ptChord2, leaderLength, text, dimstyle);
            ObjectId dimDimetricId = AppendEntity(dimDimetric);
            return dimDimetricId;
        }

        /// <summary>
        /// The caller's text replaces the computed diameter text, so any symbol code has to be
        /// included by the caller.
        /// </summary>
        public static ObjectId ValnoniaCreateDimDiametric(Point3d ptChord1, Point3d ptChord2, double leaderLength, string text, ObjectId style)
        {
            DiametricDimension dimDimetric = new DiametricDimension(ptChord1, ptChord2, leaderLength, text, style);
            ObjectId dimDimetricId = AppendEntity(dimDimetric);
            return dimDimetricId;
        }

        /// <summary>
        /// 创建角度尺寸 - 直线之间的标注 - LineAngularDimension2
        /// </summary>
        /// <param name="line1StartPt">第一条直线的起点</param>
        /// <param name="line1EndPt">第一条直线的终点</param>
        /// <param name="line2StartPt">第二条直线的起点</param>
        /// <param name="line2EndPt">第二条直线的终点</param>
        /// <param name="arcPt">确定角度量的位置</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimLineAngular(Point3d line1StartPt, Point3d line1EndPt, Point3d line2StartPt, Point3d line2EndPt, Point3d arcPt)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // Each line's direction vector runs from its start point to its end point, so the
            // point order affects the angle.
            Vector3d vec1 = line1EndPt - line1StartPt;
            Vector3d vec2 = line2EndPt - line2StartPt;

            // GetAngleTo returns an unsigned angle between 0 and π, converted here to degrees.
            // Reversing one line's direction therefore turns 60 into 120. For example, (1,0,0) and
            // (0,1,0) give 90.
            double dimAngle = vec1.GetAngleTo(vec2) * 180 / Math.PI;
            // The angle is rounded to Dimadec, the angular precision, not Dimdec, and "%%d" adds
            // the degree sign. For example, the result is "90%%d".
            string text = Math.Round(dimAngle, CurrentDB.Dimadec).ToString() + "%%d";

            // arcPt chooses where the dimension arc is drawn. It does not change the text computed
            // above.
            LineAngularDimension2 LineAngDim = new LineAngularDimension2(line1StartPt, line1EndPt, line2StartPt, line2EndPt, arcPt, text, dimstyle);
            ObjectId LineAngDimId = AppendEntity(LineAngDim);
            return LineAngDimId;
        }

        /// <summary>
        /// This overload passes the text and style through unchanged.
        /// </summary>
        public static ObjectId ValnoniaCreateDimLineAngular(Point3d line1StartPt, Point3d line1EndPt, Point3d line2StartPt, Point3d line2EndPt, Point3d arcPt, string text, ObjectId style)
        {
            LineAngularDimension2 LineAngDim = new LineAngularDimension2(line1StartPt, line1EndPt, line2StartPt, line2EndPt, arcPt, text, style);
            ObjectId LineAngDimId = AppendEntity(LineAngDim);
            return LineAngDimId;
        }

        /// <summary>
        /// 创建角度尺寸
        /// </summary>
        /// <param name="cenPt">中心点</param>
        /// <param name="line1Pt">第一个用于定义角度端点</param>
        /// <param name="line2Pt">第二个用于定义角度端点</param>
        /// <param name="arcPt">确定角度量的位置</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimLineAngular(Point3d cenPt, Point3d line1Pt, Point3d line2Pt, Point3d arcPt)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // The vectors run from the vertex cenPt to each end point, so the measured angle is at
            // cenPt.
            Vector3d vec1 = line1Pt - cenPt;
            Vector3d vec2 = line2Pt - cenPt;

            // The angle is unsigned and lies between 0 and 180 degrees. For example, cenPt at the
            // origin with points (1,0,0) and (0,1,0) gives 90.
            double dimAngle = vec1.GetAngleTo(vec2) * 180 / Math.PI;

            string text = Math.Round(dimAngle, CurrentDB.Dimadec).ToString() + "%%d";

            // A three-point angular dimension measures at cenPt between line1Pt and line2Pt. arcPt
            // places the arc.
            Point3AngularDimension LineAngDim = new Point3AngularDimension(cenPt, line1Pt, line2Pt, arcPt, text, dimstyle);
            ObjectId LineAngDimId = AppendEntity(LineAngDim);
            return LineAngDimId;
        }

        /// <summary>
        /// This overload passes the text and style through unchanged.
        /// </summary>
        public static ObjectId ValnoniaCreateDimLineAngular(Point3d cenPt, Point3d line1Pt, Point3d line2Pt, Point3d arcPt, string text, ObjectId style)
        {
            Point3AngularDimension LineAngDim = new Point3AngularDimension(cenPt, line1Pt, line2Pt, arcPt, text, style);
            ObjectId LineAngDimId = AppendEntity(LineAngDim);
            return LineAngDimId;
        }

        /// <summary>
        /// 弧长标注
        /// </summary>
        /// <param name="cenPt">弧的圆心</param>
        /// <param name="pt1">弧线上的另外两个点</param>
        /// <param name="pt2">弧线上的另外两个点</param>
        /// <param name="arcPt">确定尺寸线的位置</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimArc(Point3d cenPt, Point3d pt1, Point3d pt2, Point3d arcPt)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            Vector3d vec11 = cenPt.GetVectorTo(pt1);
            Vector3d vec22 = cenPt.GetVectorTo(pt2);

            // The angle between the two radius vectors lies between 0 and π, so the text always
            // measures an arc no longer than a half circle.
            double dimAngle = vec11.GetAngleTo(vec22);
            // The radius is taken from pt1 only. pt2 is expected to lie at the same distance from
            // cenPt.
            double dimRadius = cenPt.DistanceTo(pt1);

            // The arc length is the angle times the radius. For example, a radius of 2 and an
            // angle of π/2 give about 3.1416, shown as "3.14" when Dimdec is 2.
            double dimArcLength = dimAngle * dimRadius;

            string text = Math.Round(dimArcLength, CurrentDB.Dimdec).ToString();

            ArcDimension arcDim = new ArcDimension(cenPt, pt1, pt2, arcPt, text, dimstyle);
            ObjectId arcDimId = AppendEntity(arcDim);
            return arcDimId;
        }

        /// <summary>
        /// This overload passes the text and style through unchanged.
        /// </summary>
        public static ObjectId ValnoniaCreateDimArc(Point3d cenPt, Point3d pt1, Point3d pt2, Point3d arcPt, string text, ObjectId style)
        {
            ArcDimension arcDim = new ArcDimension(cenPt, pt1, pt2, arcPt, text, style);
            ObjectId arcDimId = AppendEntity(arcDim);
            return arcDimId;
        }

        /// <summary>
        /// 创建坐标尺寸 - 将以一条指引线从原点位置上引出去
        /// </summary>
        /// <param name="useXAxis">true-X轴方向，false-Y轴方向</param>
        /// <param name="ordPt">点的原点位置</param>
        /// <param name="pt">定义指引线端点</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateDimOrdinate(bool useXAxis, Point3d ordPt, Point3d pt)
        {
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;

            string text;
            // useXAxis selects whether the X or the Y coordinate of ordPt becomes the text. For
            // example, ordPt (12.345, 7, 0) with Dimdec 2 gives "12.35" or "7".
            if (useXAxis)
                text = Math.Round(ordPt.X, CurrentDB.Dimdec).ToString();
            else
                text = Math.Round(ordPt.Y, CurrentDB.Dimdec).ToString();

            // ordPt is the feature being dimensioned, and pt is the end of the leader where the
            // text sits.
            OrdinateDimension ordinDim = new OrdinateDimension(useXAxis, ordPt, pt, text, dimstyle);
            ObjectId ordinDimId = AppendEntity(ordinDim);
            return ordinDimId;
        }

        /// <summary>
        /// The caller's text and style are used as given for one ordinate direction.
        /// </summary>
        public static ObjectId ValnoniaCreateDimOrdinate(bool useXAxis, Point3d ordPt, Point3d pt, string text, ObjectId style)
        {
            OrdinateDimension ordinDim = new OrdinateDimension(useXAxis, ordPt, pt, text, style);
            ObjectId ordinDimId = AppendEntity(ordinDim);
            return ordinDimId;
        }

        public static ObjectIdCollection ValnoniaCreateDimOrdinate(Point3d ordPt, Point3d ptX, Point3d ptY)
        {
            // 同时标注X坐标和Y坐标
            Database CurrentDB = HostApplicationServices.WorkingDatabase;
            ObjectId dimstyle = CurrentDB.Dimstyle;
            // Both texts use the same Dimdec rounding as the single-axis overload.
            string textX = Math.Round(ordPt.X, CurrentDB.Dimdec).ToString();
            string textY = Math.Round(ordPt.Y, CurrentDB.Dimdec).ToString();

            // The true and false arguments create one X-datum and one Y-datum dimension for the
            // same point, each with its own leader end, ptX and ptY.
            OrdinateDimension ordinDimX = new OrdinateDimension(true, ordPt, ptX, textX, dimstyle);
            OrdinateDimension ordinDimY = new OrdinateDimension(false, ordPt, ptY, textY, dimstyle);

            // The two appends are separate committed transactions. If the second one throws, the
            // first dimension stays in the drawing, and since there is no catch here the exception
            // reaches the caller.
            ObjectId ordinDimIdX = AppendEntity(ordinDimX);
            ObjectId ordinDimIdY = AppendEntity(ordinDimY);

            // The result always holds two ids, in the order X then Y.
            ObjectIdCollection ordinDimIdCol = new ObjectIdCollection();
            ordinDimIdCol.Add(ordinDimIdX);
            ordinDimIdCol.Add(ordinDimIdY);

            return ordinDimIdCol;
        }

        public static ObjectIdCollection ValnoniaCreateDimOrdinate(Point3d ordPt, Point3d ptX, Point3d ptY, string textX, string textY, ObjectId style)
        {
            try
            {
                // 同时标注X坐标和Y坐标
                OrdinateDimension ordinDimX = new OrdinateDimension(true, ordPt, ptX, textX, style);
                OrdinateDimension ordinDimY = new OrdinateDimension(false, ordPt, ptY, textY, style);

                // The X dimension is committed before the Y append starts, so it remains even if
                // the Y append fails.
                ObjectId ordinDimIdX = AppendEntity(ordinDimX);
                ObjectId ordinDimIdY = AppendEntity(ordinDimY);

                ObjectIdCollection ordinDimIdCol = new ObjectIdCollection();
                ordinDimIdCol.Add(ordinDimIdX);
                ordinDimIdCol.Add(ordinDimIdY);

                return ordinDimIdCol;
            }
            catch
            {
                // On failure a single Null id is returned instead of the usual X and Y pair, so a
                // Count of 1 signals the error.
                ObjectId retId = ObjectId.Null;
                ObjectIdCollection retObjIdCol = new ObjectIdCollection();
                retObjIdCol.Add(retId);
                return retObjIdCol;
            }
        }
        #endregion

        #region 特征控制框

        /// <summary>
        /// 创建引线
        /// </summary>
        /// <param name="pts">指引线的端点</param>
        /// <param name="splBool">true绘样条曲线指引线，false绘直线指引线</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateLeader(Point3dCollection pts, bool splBool)
        {
            // IsSplined is set before the vertices are added. true draws the leader as a spline
            // through the points, and false draws straight segments.
            Leader ld = new Leader
            {
                IsSplined = splBool
            };

            // Points are added in collection order, and the first point is the leader's first
            // vertex.
            for (int i = 0; i < pts.Count; i++)
            {
                // AppendVertex adds the point at index i, and SetVertexAt then writes the same
                // point to that same index.
                ld.AppendVertex(pts[i]);
                ld.SetVertexAt(i, pts[i]);
            }

            // There is no try block here, so a failure while adding vertices or appending reaches
            // the caller.
            ObjectId ldId = AppendEntity(ld);
            return ldId;
        }

        /// <summary>
        /// 创建公差指示框
        /// </summary>
        /// <param name="codes">特征控制框文本 - 用指定的字符代码表示，如:"{\Fgdt;j}%%v{\Fgdt;a}%%v{A}{\Fgdt;m}%%v{B} {C}"，其中代码的取值可以参考FeatureControlFrame类的库函数</param>
        /// <param name="inPt">中心点（插入点）</param>
        /// <param name="norVec">法向</param>
        /// <param name="xVec">将要出现公差指示框的平面的方位向量</param>
        /// <returns>ObjectId</returns>
        public static ObjectId ValnoniaCreateTolerance(string codes, Point3d inPt, Vector3d norVec, Vector3d xVec)
        {
            // codes is passed through unchanged as the frame text. norVec sets the frame's normal,
            // and xVec sets its direction within that plane.
            FeatureControlFrame tol = new FeatureControlFrame(codes, inPt, norVec, xVec);
            ObjectId tolId = AppendEntity(tol);
            return tolId;
        }
        #endregion

        #region AutoCAD角度、弧度转换

        /// <summary>
        /// 将度转换为弧度
        /// </summary>
        /// <param name="angle">度数（用于表示角度）</param>
        /// <returns>弧度</returns>
        public static double Ang2Rad(double angle)
        {
            // Degrees to radians. Example: 180 gives π and 90 gives about
            // 1.5708.
            double radAngle = angle * Math.PI / 180;
            return radAngle;
        }

        /// <summary>
        /// 极坐标转换为笛卡尔坐标
        /// </summary>
        /// <param name="basePt">基准点</param>
        /// <param name="angle">角度（使用弧度制）</param>
        /// <param name="distance">距离</param>
        /// <returns>弧度制极坐标下的点</returns>
        public static Point3d PolarPoint(Point3d basePt, double angle, double distance)
        {
            double[] doubleOutput = new double[3];
            // The X and Y offsets use cos and sin of the angle in radians. For example, basePt
            // (1,1,5), angle π/2 and distance 2 give about (1, 3, 5).
            doubleOutput[0] = (basePt[0] + distance * Math.Cos(angle));
            doubleOutput[1] = (basePt[1] + distance * Math.Sin(angle));
            // Z is copied from basePt, so the new point lies in a plane parallel to XY through
            // basePt.
            doubleOutput[2] = (basePt[2]);
            // The three computed coordinates become the returned point. No database access is
            // involved, so this can be used before any entity is created.
            Point3d retVal = new Point3d(doubleOutput[0], doubleOutput[1], doubleOutput[2]);
            return retVal;
        }
        #endregion
    }
}
