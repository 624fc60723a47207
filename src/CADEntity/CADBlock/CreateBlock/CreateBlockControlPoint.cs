/*
 * Adds to the working AutoCAD drawing a set of block definitions for control-point map symbols.
 * Each method builds one or two BlockTableRecord objects in memory, drawn around the origin, and
 * fills them with lines, circles and a DBPoint. It then opens the block table for write and adds
 * each record only if no block of that name exists yet. The methods share no state and need no
 * calling order. Each runs in its own transaction, so calling one again leaves any earlier
 * definitions of the same names unchanged.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TortaFen.CADEntity.CADBlock.CreateBlock
{
    /// <summary>
    /// 创建控制点图块
    /// </summary>
    public class CreateBlockControlPoint
    {
        /// <summary>
        /// 三角点加符号
        /// </summary>
        public static void TrianglePt()
        {
            // The target is whatever database is current when the method runs, so the blocks go
            // into the active drawing rather than a chosen file.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            ObjectId btrId1 = ObjectId.Null;

            BlockTableRecord btr = new BlockTableRecord();
            BlockTableRecord btr1 = new BlockTableRecord();

            // All geometry and both block table changes sit in one transaction, so both
            // definitions are committed together at the end.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //图块定义
                btr.Name = "SJXyes";

                Point3d ptt = new Point3d(0.0, 0.0, 0.0);
                // The three vertices form an equilateral triangle with its centroid at the origin:
                // side 3 (from x = -1.5 to 1.5), circumradius 1.732 and inradius 0.866. The
                // centroid's y is (1.732 - 0.866 - 0.866) / 3 = 0.
                Point3d pt1 = new Point3d(0.0, 1.732, 0.0);
                Point3d pt2 = new Point3d(1.5, -0.866, 0.0);
                Point3d pt3 = new Point3d(-1.5, -0.866, 0.0);

                Line ptLine = new Line(pt1, pt2);
                Line ptLine1 = new Line(pt2, pt3);
                Line ptLine2 = new Line(pt3, pt1);
                btr.AppendEntity(ptLine);
                btr.AppendEntity(ptLine1);
                btr.AppendEntity(ptLine2);
                DBPoint ptPoint = new DBPoint(ptt);
                btr.AppendEntity(ptPoint);

                // Six ticks, two per edge, each 0.6 long and perpendicular to its edge, pointing
                // outward. For the first, the offset (-0.5196, -0.3) has length sqrt(0.27 + 0.09)
                // = 0.6. Its dot product with the edge direction (1.5, -2.598) is 0.
                Line ZFLine = new Line(new Point3d(1.0304, 1.1472, 0.0), new Point3d(0.5108, 0.8472, 0.0));
                Line ZFLine1 = new Line(new Point3d(1.5182, 0.3022, 0.0), new Point3d(0.9986, 0.0022, 0.0));
                Line ZFLine2 = new Line(new Point3d(0.4974, -1.4660, 0.0), new Point3d(0.4974, -0.8660, 0.0));
                Line ZFLine3 = new Line(new Point3d(-0.4782, -1.4660, 0.0), new Point3d(-0.4782, -0.8660, 0.0));
                Line ZFLine4 = new Line(new Point3d(-1.5182, 0.3022, 0.0), new Point3d(-0.9986, 0.0022, 0.0));
                Line ZFLine5 = new Line(new Point3d(-1.0304, 1.1472, 0.0), new Point3d(-0.5108, 0.8472, 0.0));
                btr.AppendEntity(ZFLine);
                btr.AppendEntity(ZFLine1);
                btr.AppendEntity(ZFLine2);
                btr.AppendEntity(ZFLine3);
                btr.AppendEntity(ZFLine4);
                btr.AppendEntity(ZFLine5);

                // The block table is opened only after both records hold their geometry, and it is
                // opened for write because Add changes it.
                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // If a block named SJXyes already exists, this record is not added and the
                // existing definition stays as it is.
                if (!blockTable.Has("SJXyes"))
                {
                    // Add puts the record into the block table, and AddNewlyCreatedDBObject
                    // registers it with the transaction so the commit keeps it.
                    btrId = blockTable.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }

                // The second symbol reuses the same triangle without the edge ticks.
                btr1.Name = "SJXno";

                Point3d ptt1 = new Point3d(0.0, 1.732, 0.0);
                Point3d pt11 = new Point3d(1.5, -0.866, 0.0);
                Point3d pt21 = new Point3d(-1.5, -0.866, 0.0);

                Line ptLine4 = new Line(ptt1, pt11);
                Line ptLine41 = new Line(pt11, pt21);
                Line ptLine42 = new Line(pt21, ptt1);
                btr1.AppendEntity(ptLine4);
                btr1.AppendEntity(ptLine41);
                btr1.AppendEntity(ptLine42);

                // The point reuses the origin variable from the first symbol, so both blocks have
                // their reference point at the same spot.
                DBPoint ptPoint1 = new DBPoint(ptt);
                btr1.AppendEntity(ptPoint1);

                // The check is made separately from the first one, so SJXno can still be added
                // when SJXyes already exists, and the other way round.
                if (!blockTable.Has("SJXno"))
                {
                    btrId1 = blockTable.Add(btr1);
                    tr.AddNewlyCreatedDBObject(btr1, true);
                }

                //提交事务
                tr.Commit();
            }
        }
        /// <summary>
        /// 三角点加符号(深埋)
        /// </summary>
        public static void STrianglePt()
        {
            // Follows the same steps as TrianglePt but writes the blocks named SJXyesS and SJXnoS.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            ObjectId btrId1 = ObjectId.Null;

            BlockTableRecord btr = new BlockTableRecord();
            BlockTableRecord btr1 = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //图块定义
                btr.Name = "SJXyesS";
                Point3d ptt = new Point3d(0.0, 0.0, 0.0);
                // This triangle is the earlier one rotated half a turn about the origin, so it
                // points downward. The flat edge lies at y = 0.866 and the apex at y = -1.732.
                Point3d pt1 = new Point3d(-1.5, 0.866, 0.0);
                Point3d pt2 = new Point3d(1.5, 0.866, 0.0);
                Point3d pt3 = new Point3d(0.0, -1.732, 0.0);

                Line ptLine = new Line(pt1, pt2);
                Line ptLine1 = new Line(pt2, pt3);
                Line ptLine2 = new Line(pt3, pt1);
                btr.AppendEntity(ptLine);
                btr.AppendEntity(ptLine1);
                btr.AppendEntity(ptLine2);
                DBPoint ptPoint = new DBPoint(ptt);
                btr.AppendEntity(ptPoint);

                // Each tick here is a tick of SJXyes rotated half a turn. For example, (1.0304,
                // 1.1472) becomes (-1.0304, -1.1472), which is the start of ZFLine4.
                Line ZFLine = new Line(new Point3d(-0.4974, 1.4660, 0.0), new Point3d(-0.4974, 0.8660, 0.0));
                Line ZFLine1 = new Line(new Point3d(0.4782, 1.4660, 0.0), new Point3d(0.4782, 0.8660, 0.0));
                Line ZFLine2 = new Line(new Point3d(1.5182, -0.3022, 0.0), new Point3d(0.9986, -0.0022, 0.0));
                Line ZFLine3 = new Line(new Point3d(1.0304, -1.1472, 0.0), new Point3d(0.5108, -0.8472, 0.0));
                Line ZFLine4 = new Line(new Point3d(-1.0304, -1.1472, 0.0), new Point3d(-0.5108, -0.8472, 0.0));
                Line ZFLine5 = new Line(new Point3d(-1.5182, -0.3022, 0.0), new Point3d(-0.9986, -0.0022, 0.0));
                btr.AppendEntity(ZFLine);
                btr.AppendEntity(ZFLine1);
                btr.AppendEntity(ZFLine2);
                btr.AppendEntity(ZFLine3);
                btr.AppendEntity(ZFLine4);
                btr.AppendEntity(ZFLine5);

                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // The name check works the same way as in TrianglePt, with the rotated names.
                if (!blockTable.Has("SJXyesS"))
                {
                    btrId = blockTable.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }

                btr1.Name = "SJXnoS";

                // The outline repeats the downward triangle of SJXyesS without the ticks.
                Point3d ptt1 = new Point3d(-1.5, 0.866, 0.0);
                Point3d pt11 = new Point3d(1.5, 0.866, 0.0);
                Point3d pt21 = new Point3d(0.0, -1.732, 0.0);

                Line ptLine4 = new Line(ptt1, pt11);
                Line ptLine41 = new Line(pt11, pt21);
                Line ptLine42 = new Line(pt21, ptt1);
                btr1.AppendEntity(ptLine4);
                btr1.AppendEntity(ptLine41);
                btr1.AppendEntity(ptLine42);

                // The reference point is again the origin, which is the triangle's centroid.
                DBPoint ptPoint1 = new DBPoint(ptt);
                btr1.AppendEntity(ptPoint1);

                if (!blockTable.Has("SJXnoS"))
                {
                    btrId1 = blockTable.Add(btr1);
                    tr.AddNewlyCreatedDBObject(btr1, true);
                }

                //提交事务
                tr.Commit();
            }
        }
        /// <summary>
        /// 电信点加符号
        /// </summary>
        public static void WirewayPt()
        {
            // Builds a pair of circle blocks, DXDyes and DXDno, with the same structure as the
            // triangle methods.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            ObjectId btrId1 = ObjectId.Null;

            BlockTableRecord btr = new BlockTableRecord();
            BlockTableRecord btr1 = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //图块定义
                btr.Name = "DXDyes";

                Point3d ptt = new Point3d(0.0, 0.0, 0.0);
                
                // The circle has radius 1.2 and a +Z normal, so it lies flat in the XY plane.
                Circle ptCircle = new Circle(ptt, new Vector3d(0, 0, 1), 1.2);
                btr.AppendEntity(ptCircle);

                DBPoint ptPoint = new DBPoint(ptt);
                btr.AppendEntity(ptPoint);

                // Four spokes, each 1 long, run outward from the circle's edge at radius 1.2 to
                // radius 2.2. They point along +Y, +X, -Y and -X.
                Line ptLine = new Line(new Point3d(0.0, 1.2, 0.0), new Point3d(0.0, 2.2, 0.0));
                Line ptLine1 = new Line(new Point3d(1.2, 0.0, 0.0), new Point3d(2.2, 0.0, 0.0));
                Line ptLine2 = new Line(new Point3d(0.0, -1.2, 0.0), new Point3d(0.0, -2.2, 0.0));
                Line ptLine3 = new Line(new Point3d(-1.2, 0.0, 0.0), new Point3d(-2.2, 0.0, 0.0));
                btr.AppendEntity(ptLine);
                btr.AppendEntity(ptLine1);
                btr.AppendEntity(ptLine2);
                btr.AppendEntity(ptLine3);

                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                if (!blockTable.Has("DXDyes"))
                {
                    btrId = blockTable.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }

                // DXDno keeps only the circle and the centre point, without the spokes.
                btr1.Name = "DXDno";
                Circle ptCircle1 = new Circle(ptt, new Vector3d(0, 0, 1), 1.2);
                btr1.AppendEntity(ptCircle1);

                DBPoint ptPoint1 = new DBPoint(ptt);
                btr1.AppendEntity(ptPoint1);

                if (!blockTable.Has("DXDno"))
                {
                    btrId1 = blockTable.Add(btr1);
                    tr.AddNewlyCreatedDBObject(btr1, true);
                }

                //提交事务
                tr.Commit();
            }
        }
        /// <summary>
        /// 地理测量点加符号
        /// </summary>
        public static void MappingPt()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            ObjectId btrId1 = ObjectId.Null;

            BlockTableRecord btr = new BlockTableRecord();
            BlockTableRecord btr1 = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //图块定义
                btr.Name = "TGDyes";

                // The outer square has side 2.5, from -1.25 to 1.25 on both axes, and is centred
                // on the origin.
                Point3d ptt = new Point3d(0.0, 0.0, 0.0);
                Point3d pt1 = new Point3d(-1.25, 1.25, 0.0);
                Point3d pt2 = new Point3d(1.25, 1.25, 0.0);
                Point3d pt3 = new Point3d(1.25, -1.25, 0.0);
                Point3d pt4 = new Point3d(-1.25, -1.25, 0.0);

                Line ptLine = new Line(pt1, pt2);
                Line ptLine1 = new Line(pt2, pt3);
                Line ptLine2 = new Line(pt3, pt4);
                Line ptLine3 = new Line(pt4, pt1);
                btr.AppendEntity(ptLine);
                btr.AppendEntity(ptLine1);
                btr.AppendEntity(ptLine2);
                btr.AppendEntity(ptLine3);
                DBPoint ptPoint = new DBPoint(ptt);
                btr.AppendEntity(ptPoint);
                
                // Eight outward ticks, each 1 long, with two per side. They sit at x = ±0.4164 on
                // the top and bottom sides and at y = ±0.4578 on the left and right sides. So the
                // spacing differs between the horizontal and vertical sides.
                Line ZFLine = new Line(new Point3d(-0.4164, 1.2500, 0.0), new Point3d(-0.4164, 2.2500, 0.0));
                Line ZFLine1 = new Line(new Point3d(0.4164, 1.2500, 0.0), new Point3d(0.4164, 2.2500, 0.0));

                // The right-side ticks start on the square's edge at x = 1.25 and end at x = 2.25.
                Line ZFLine2 = new Line(new Point3d(1.2500, 0.4578, 0.0), new Point3d(2.2500, 0.4578, 0.0));
                Line ZFLine3 = new Line(new Point3d(1.2500, -0.4578, 0.0), new Point3d(2.2500, -0.4578, 0.0));

                Line ZFLine4 = new Line(new Point3d(0.4164, -1.2500, 0.0), new Point3d(0.4164, -2.2500, 0.0));
                Line ZFLine5 = new Line(new Point3d(-0.4164, -1.2500, 0.0), new Point3d(-0.4164, -2.2500, 0.0));

                Line ZFLine6 = new Line(new Point3d(-1.2500, -0.4578, 0.0), new Point3d(-2.2500, -0.4578, 0.0));
                Line ZFLine7 = new Line(new Point3d(-1.2500, 0.4578, 0.0), new Point3d(-2.2500, 0.4578, 0.0));

                btr.AppendEntity(ZFLine);
                btr.AppendEntity(ZFLine1);
                btr.AppendEntity(ZFLine2);
                btr.AppendEntity(ZFLine3);
                btr.AppendEntity(ZFLine4);
                btr.AppendEntity(ZFLine5);
                btr.AppendEntity(ZFLine6);
                btr.AppendEntity(ZFLine7);

                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // If a block named TGDyes already exists, the existing definition is kept
                // unchanged.
                if (!blockTable.Has("TGDyes"))
                {
                    btrId = blockTable.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }

                // TGDno uses a smaller square of side 2 with a single tick at the middle of each
                // side.
                btr1.Name = "TGDno";

                Point3d ptt1 = new Point3d(-1.0, 1, 0.0);
                Point3d pt11 = new Point3d(1.0, 1.0, 0.0);
                Point3d pt12 = new Point3d(1.0, -1.0, 0.0);
                Point3d pt13 = new Point3d(-1.0, -1.0, 0.0);

                Line ptLine4 = new Line(ptt1, pt11);
                Line ptLine41 = new Line(pt11, pt12);
                Line ptLine42 = new Line(pt12, pt13);
                Line ptLine43 = new Line(pt13, ptt1);
                btr1.AppendEntity(ptLine4);
                btr1.AppendEntity(ptLine41);
                btr1.AppendEntity(ptLine42);
                btr1.AppendEntity(ptLine43);

                // The centre point uses the same origin variable as TGDyes.
                DBPoint ptPoint1 = new DBPoint(ptt);
                btr1.AppendEntity(ptPoint1);

                // Each tick starts on the square's edge at distance 1 and ends at distance 2 from
                // the origin.
                Line ZFLine8 = new Line(new Point3d(0.0000, 1.0000, 0.0), new Point3d(0.0000, 2.0000, 0.0));
                Line ZFLine9 = new Line(new Point3d(1.0000, 0.0000, 0.0), new Point3d(2.0000, 0.0000, 0.0));
                Line ZFLine10 = new Line(new Point3d(0.0000, -1.0000, 0.0), new Point3d(0.0000, -2.0000, 0.0));
                Line ZFLine11 = new Line(new Point3d(-1.0000, 0.0000, 0.0), new Point3d(-2.0000, 0.0000, 0.0));

                btr1.AppendEntity(ZFLine8);
                btr1.AppendEntity(ZFLine9);
                btr1.AppendEntity(ZFLine10);
                btr1.AppendEntity(ZFLine11);

                // The name is checked on its own, so TGDno is added even when TGDyes already
                // existed.
                if (!blockTable.Has("TGDno"))
                {
                    btrId1 = blockTable.Add(btr1);
                    tr.AddNewlyCreatedDBObject(btr1, true);
                }

                //提交事务
                tr.Commit();
            }
        }
        /// <summary>
        /// 非测量点符号
        /// </summary>
        public static void NMappingPt()
        {
            // Builds the single square block NoTGD, with the same 2.5 outline and centre point as
            // TGDyes but no ticks.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            BlockTableRecord btr = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                btr.Name = "NoTGD";
                Point3d pntt = new Point3d(0.0, 0.0, 0.0);
                Point3d pnt1 = new Point3d(-1.25, 1.25, 0.0);
                Point3d pnt2 = new Point3d(1.25, 1.25, 0.0);
                Point3d pnt3 = new Point3d(1.25, -1.25, 0.0);
                Point3d pnt4 = new Point3d(-1.25, -1.25, 0.0);

                Line pntLine = new Line(pnt1, pnt2);
                Line pntLine1 = new Line(pnt2, pnt3);
                Line pntLine2 = new Line(pnt3, pnt4);
                Line pntLine3 = new Line(pnt4, pnt1);
                btr.AppendEntity(pntLine);
                btr.AppendEntity(pntLine1);
                btr.AppendEntity(pntLine2);
                btr.AppendEntity(pntLine3);
                DBPoint pntPoint = new DBPoint(pntt);
                btr.AppendEntity(pntPoint);

                //获取当前符号块表记录
                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // The commit is inside the check. When NoTGD already exists, the transaction is
                // disposed without committing, so it is aborted and the drawing does not change.
                if (!blockTable.Has("NoTGD"))
                {
                    // The id is stored in btrId, but only the block's name is used to look it up
                    // later in this class.
                    btrId = blockTable.Add(btr);//将块定义添加到块表中，可以获取他的Id
                    tr.AddNewlyCreatedDBObject(btr, true);//将块定义添加到事务

                    //提交事务
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// GPS点加符号
        /// </summary>
        public static void GPSPt()
        {
            // Builds one block, GPS, that combines a triangle with a circle. It follows the same
            // commit-only-when-added pattern as NMappingPt.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            BlockTableRecord btr = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                btr.Name = "GPS";
                Point3d PntGpst = new Point3d(0.0, 0.0, 0.0);
                // These are the same triangle vertices as SJXno: side 3, with the centroid at the
                // origin.
                Point3d pntpointt1 = new Point3d(0.0, 1.732, 0.0);
                Point3d pnt12 = new Point3d(1.5, -0.866, 0.0);
                Point3d pnt22 = new Point3d(-1.5, -0.866, 0.0);

                Line pntLine4 = new Line(pntpointt1, pnt12);
                Line pntLine41 = new Line(pnt12, pnt22);
                Line pntLine42 = new Line(pnt22, pntpointt1);
                btr.AppendEntity(pntLine4);
                btr.AppendEntity(pntLine41);
                btr.AppendEntity(pntLine42);
                DBPoint pnt1Point1 = new DBPoint(PntGpst);
                btr.AppendEntity(pnt1Point1);

                // The radius 0.866 equals the triangle's inradius, 3 / (2 * sqrt(3)). So the
                // circle touches each of the three edges, for example the bottom edge at y =
                // -0.866.
                Circle pntCircle = new Circle(PntGpst, new Vector3d(0, 0, 1), 0.866);
                btr.AppendEntity(pntCircle);

                // 获取当前符号块表记录
                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // If GPS already exists, nothing is committed and the existing block is left as it
                // is.
                if (!blockTable.Has("GPS"))
                {
                    btrId = blockTable.Add(btr);//将块定义添加到块表中，可以获取他的Id
                    tr.AddNewlyCreatedDBObject(btr, true);//将块定义添加到事务

                    //提交事务
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// 高程点加符号
        /// </summary>
        public static void LevelPt()
        {
            // Builds the single block SZD, a circle crossed by an X. The transaction is committed
            // only when the block is added.
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId btrId = ObjectId.Null;
            BlockTableRecord btr = new BlockTableRecord();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                btr.Name = "SZD";
                Point3d t1 = new Point3d(0.0, 0.0, 0.0);
                // A unit circle centred on the origin with a +Z normal.
                Circle t31 = new Circle(t1, new Vector3d(0, 0, 1), 1);
                btr.AppendEntity(t31);
                // The diagonal endpoints lie on the circle, since 0.7072 * sqrt(2) ≈ 1.0001. So
                // the two lines form an X that spans the circle. Unlike the other symbols, this
                // block has no DBPoint at its centre.
                Line l1 = new Line(new Point3d(-0.7072, 0.7072, 0.0), new Point3d(0.7072, -0.7072, 0.0));
                Line l2 = new Line(new Point3d(0.7072, 0.7072, 0.0), new Point3d(-0.7072, -0.7072, 0.0));
                btr.AppendEntity(l1);
                btr.AppendEntity(l2);

                // 获取当前符号块表记录
                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // When SZD already exists, the transaction ends without Commit and is aborted, so
                // the drawing stays unchanged.
                if (!blockTable.Has("SZD"))
                {
                    btrId = blockTable.Add(btr);//将块定义添加到块表中，可以获取他的Id
                    tr.AddNewlyCreatedDBObject(btr, true);//将块定义添加到事务

                    //提交事务
                    tr.Commit();
                }
            }
        }
    }
}
