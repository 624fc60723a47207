/*
 * Static helpers for an AutoCAD plug-in, with no state kept between calls: text measurement and an
 * eight-point box around a text, plane geometry on points, and operations that read or change the
 * active drawing. The geometry helpers build on each other: GetLineAngleCorrect starts from
 * GetLineAngle, GetLineSEpoint from GetLineAngleJust, GetIntersectionOfTwoLine from
 * GetLineEquation, the text boxes from GetStringLenght, and the interpolations GetScaleGxMs and
 * GetScaleGxGc from the planar GetDistance. IsHaveObject, ChangeBlockScale and ExprotAllBlock lock
 * the active document first, and the last two make all their edits in one transaction that is
 * committed at its end. ExprotAllBlock also writes one .dwg file per block, and ConvertDwgVersion
 * maps an enum of format names onto DwgVersion.
 */
using System;
using System.Drawing;
using System.Linq;
using PipeStandard;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;

namespace TortaFen
{
    /// <summary>
    /// Cad的功能类
    /// </summary>
    public class CADFunction
    {
        /// <summary>
        /// 得到字符长度
        /// </summary>
        /// <param name="StringText">字符串</param>
        /// <param name="StringHeight">字符串高度</param>
        /// <param name="StyleId">文字样式ID</param>
        /// <returns>字符串的长度</returns>
        public static double GetStringLenght(string StringText, double StringHeight, ObjectId StyleId)
        {
            // GetTextExtents measures the string in the given style and height; only the X extent,
            // the width along the baseline, is kept.
            double douLength = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(StyleId, StringText, StringHeight).X;

            // A fixed 1.5 drawing units is taken off whatever the height, so a width of 10 comes
            // back as 8.5, and a string narrower than 1.5 gives a negative length.
            return douLength - 1.5;
        }

        /// <summary>
        /// 得到字符长度
        /// </summary>
        /// <param name="StringText">字符串</param>
        /// <param name="StringHeight">字符串高度</param>
        /// <param name="StyleId">文字样式ID</param>
        /// <param name="TextScale">字符缩放比例</param>
        /// <returns>字符串的长度</returns>
        public static double GetStringLenght(string StringText, double StringHeight, ObjectId StyleId, double TextScale)
        {
            // Same measurement as the overload above, but without the 1.5 deduction.
            double douLength = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(StyleId, StringText, StringHeight).X;

            // The width is scaled by TextScale instead, so a width of 10 with a factor of 0.7
            // gives 7; the text-box methods below pass the text's WidthFactor here.
            return douLength * TextScale;
        }

        /// <summary>
        /// 取得文字的四边位置
        /// </summary>
        /// <param name="TextInsPoint">插入点位置</param>
        /// <param name="TextObject">文字</param>
        /// <returns>文字的四边位置</returns>
        public static Point3d[] GetTextSidePosition(Point3d TextInsPoint, DBText TextObject)
        {
            // The box is axis-aligned: the text's rotation, justification and alignment point are
            // not read, so TextInsPoint is taken as the bottom-left corner exactly as given. The
            // length comes from the WidthFactor overload, so no 1.5 is deducted.
            double douLength = GetStringLenght(TextObject.TextString, TextObject.Height, TextObject.TextStyleId, TextObject.WidthFactor);
            double douHeigth = TextObject.Height;

            Point3d BottomLeft = TextInsPoint;
            Point3d LeftMiddle = new Point3d(BottomLeft.X, BottomLeft.Y + douHeigth / 2, BottomLeft.Z);
            Point3d TopLeft = new Point3d(BottomLeft.X, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d TopMiddle = new Point3d(BottomLeft.X + douLength / 2, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d TopRight = new Point3d(BottomLeft.X + douLength, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d RightMiddle = new Point3d(BottomLeft.X + douLength, BottomLeft.Y + douHeigth / 2, BottomLeft.Z);
            Point3d BottomRight = new Point3d(BottomLeft.X + douLength, BottomLeft.Y, BottomLeft.Z);
            Point3d BottomMiddle = new Point3d(BottomLeft.X + douLength / 2, BottomLeft.Y, BottomLeft.Z);

            // The order starts at the bottom-left corner, goes up the left side, across the top
            // and down the right side, and ends at the bottom middle, each corner followed by the
            // midpoint of the next side. For an insertion point (0,0), height 2.5 and length 10,
            // index 4 is (10, 2.5) and index 7 is (5, 0); Z is copied from the insertion point.
            Point3d[] arrPoints = new Point3d[8]{BottomLeft,LeftMiddle,TopLeft,TopMiddle,TopRight,
                                                 RightMiddle,BottomRight,BottomMiddle};
            return arrPoints;
        }

        /// <summary>
        /// 取得属性文字的四边位置
        /// </summary>
        /// <param name="TextInsPoint">插入点位置</param>
        /// <param name="pAttri">属性文字</param>
        /// <returns>文字的四边位置</returns>
        public static Point3d[] GetTextSidePosition(Point3d TextInsPoint, AttributeReference pAttri)
        {
            // Same eight-point box as the DBText overload, built from the attribute's own text,
            // height, style and width factor; the index order is the same, and rotation is again
            // ignored.
            double douLength = GetStringLenght(pAttri.TextString,pAttri.Height, pAttri.TextStyleId, pAttri.WidthFactor);
            double douHeigth = pAttri.Height;

            Point3d BottomLeft = TextInsPoint;
            Point3d LeftMiddle = new Point3d(BottomLeft.X, BottomLeft.Y + douHeigth / 2, BottomLeft.Z);
            Point3d TopLeft = new Point3d(BottomLeft.X, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d TopMiddle = new Point3d(BottomLeft.X + douLength / 2, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d TopRight = new Point3d(BottomLeft.X + douLength, BottomLeft.Y + douHeigth, BottomLeft.Z);
            Point3d RightMiddle = new Point3d(BottomLeft.X + douLength, BottomLeft.Y + douHeigth / 2, BottomLeft.Z);
            Point3d BottomRight = new Point3d(BottomLeft.X + douLength, BottomLeft.Y, BottomLeft.Z);
            Point3d BottomMiddle = new Point3d(BottomLeft.X + douLength / 2, BottomLeft.Y, BottomLeft.Z);

            Point3d[] arrPoints = new Point3d[8]{BottomLeft,LeftMiddle,TopLeft,TopMiddle,TopRight,
                                                 RightMiddle,BottomRight,BottomMiddle};
            return arrPoints;
        }

        /// <summary>
        /// 根据点位来判断引线是否与其他物体相交
        /// </summary>
        public static bool IsHaveObject(Point3d pt1, Point3d pt2)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // SelectCrossingWindow picks the objects that lie inside or cross the rectangle
                // spanned by the two corners, without asking the user. Any object found, of any
                // kind, makes the method return true, and an empty or failed selection returns
                // false. The using block releases the document lock on either return.
                PromptSelectionResult result = ed.SelectCrossingWindow(pt1, pt2);
                if (result.Status == PromptStatus.OK)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 获得两点间的距离，只取得平面投影距离
        /// </summary>
        /// <param name="P1">第一个点</param>
        /// <param name="P2">第二个点</param>
        /// <returns>两点之间的距离</returns>
        public static double GetDistance(Point3d P1, Point3d P2)
        {
            // Only X and Y enter the sum, so Z differences are ignored: (0,0,0) and (3,4,12) are 5
            // apart here.
            double douDistance = Math.Sqrt(Math.Pow((P1.X - P2.X), 2) + Math.Pow((P1.Y - P2.Y), 2));
            return douDistance;
        }

        /// <summary>
        /// 获得两点间的距离，根据第三个Boo参数是三维距离还是平面距离
        /// </summary>
        /// <param name="P1">第一个点</param>
        /// <param name="P2">第二个点</param>
        /// <param name="PlineYN">如果是ＴＲＵＥ就是二维距离，反之为三维距离</param>
        /// <returns>两点间的距离</returns>
        public static double GetDistance(Point3d P1, Point3d P2, bool PlineYN)
        {
            // When PlineYN is true the plane-distance overload is reused; otherwise Z is added, so
            // the same two points come out 13 apart.
            if (PlineYN)
            {
                return GetDistance(P1, P2);
            }
            else
            {
                double douDistance = Math.Sqrt(Math.Pow((P1.X - P2.X), 2) + Math.Pow((P1.Y - P2.Y), 2) + Math.Pow((P1.Z - P2.Z), 2));
                return douDistance;
            }
        }

        /// <summary>
        /// 获得一条直线的角度
        /// </summary>
        /// <param name="LineStartPoint">直线起点</param>
        /// <param name="LineEndPoint">直线终点</param>
        /// <returns>和X轴正半轴的夹角(单位为弧度）</returns>
        public static double GetLineAngle(Point3d LineStartPoint, Point3d LineEndPoint)
        {
            double douAngle = 0;
            // The arctangent only covers (-PI/2, PI/2), so the sign tests below choose which
            // turn to add: none up and to the right, a whole turn down and to the right, a half
            // turn to the left. When X is equal at both points, the division gives an infinite
            // value, and Math.Atan turns that into plus or minus PI/2.
            double douTanAngle = Math.Atan((LineEndPoint.Y - LineStartPoint.Y) / (LineEndPoint.X - LineStartPoint.X));

            // Examples from a start at (0,0): to (1,1) gives PI/4; to (1,-1) gives -PI/4 + 2PI =
            // 7PI/4; to (-1,1) and (-1,-1) give 3PI/4 and 5PI/4; straight down gives 3PI/2. The
            // result lies in [0, 2PI). Two equal points make 0/0, which gives NaN; that NaN passes
            // this first test and is returned.
            if (LineEndPoint.Y - LineStartPoint.Y >= 0 && LineEndPoint.X - LineStartPoint.X >= 0)
            {
                douAngle = douTanAngle;
            }
            else if (LineEndPoint.Y - LineStartPoint.Y < 0 && LineEndPoint.X - LineStartPoint.X >= 0)
            {
                douAngle = Math.PI * 2 + douTanAngle;
            }
            else
            {
                douAngle = Math.PI + douTanAngle;
            }

            return douAngle;
        }

        /// <summary>
        /// 获得一条直线的角度
        /// </summary>
        /// <param name="LineStartPoint">直线起点</param>
        /// <param name="LineEndPoint">直线终点</param>
        /// <returns>和X轴正半轴的夹角(单位为弧度）</returns>
        public static double GetLineAngleJust(Point3d LineStartPoint, Point3d LineEndPoint)
        {
            double douAngle = 0;
            // This variant reduces the line to a direction that never points left: the cosine of
            // the result is never negative, so swapping the two points gives the same direction,
            // up to a whole turn.
            double douTanAngle = Math.Atan((LineEndPoint.Y - LineStartPoint.Y) / (LineEndPoint.X - LineStartPoint.X));

            // Upward lines keep the arctangent: a positive one gets a whole turn added and then
            // removed again by the modulo. A negative arctangent means the line runs up and to the
            // left, and it stays as 2PI plus that value, so (0,0) to (-1,1) gives 7PI/4.
            if (LineEndPoint.Y - LineStartPoint.Y > 0)
            {
                douAngle = (Math.PI * 2 + douTanAngle) % (Math.PI * 2);
            }
            else
            {
                // Horizontal and downward lines get a half turn added, which gives a value from
                // PI/2 up to below 3PI/2. From (0,0), the line to (1,-1) gives 3PI/4 and then
                // -PI/4, and the line to (-1,0) gives PI and then 0. Straight down gives exactly
                // PI/2, which the open bounds below leave as it is, so a vertical line reads PI/2
                // in either direction.
                douAngle = Math.PI + douTanAngle;
            }

            // A value strictly between PI/2 and 3PI/2 points left, so a half turn is taken off to
            // reverse it.
            if (douAngle > Math.PI / 2 && douAngle < Math.PI * 3 / 2)
            {
                douAngle = douAngle - Math.PI;
            }

            return douAngle;
        }

        /// <summary>
        /// 获得一条直线的正常角度
        /// </summary>
        /// <param name="LineStartPoint">直线起点</param>
        /// <param name="LineEndPoint">直线终点</param>
        /// <returns>和X轴正半轴的夹角(单位为弧度）</returns>
        public static double GetLineAngleCorrect(Point3d LineStartPoint, Point3d LineEndPoint)
        {
            // Starts from GetLineAngle's value in [0, 2PI) and flips directions that point left,
            // so the result is the same, up to a whole turn, whichever end is the start.
            double douTanAngle = CADFunction.GetLineAngle(LineStartPoint, LineEndPoint);

            // The two ranges join into PI/2 < angle < 3PI/2, and a half turn is taken off. (0,0)
            // to (-1,1) gives 3PI/4 and then -PI/4, while (0,0) to (1,-1) stays 7PI/4. Straight up
            // stays PI/2 and straight down stays 3PI/2, whereas GetLineAngleJust gives PI/2 for
            // both.
            if (Math.PI / 2 < douTanAngle && douTanAngle < Math.PI || Math.PI <= douTanAngle && douTanAngle < Math.PI * 3 / 2)
            {
                douTanAngle = douTanAngle - Math.PI;
            }

            return douTanAngle;
        }

        /// <summary>
        /// 根据偏移量返回直线偏移后的起点和终点坐标
        /// </summary>
        /// <param name="LineSpoint">直线起点坐标</param>
        /// <param name="LineEpoint">直线终点坐标</param>
        /// <param name="PYNum">偏移量</param>
        /// <param name="SMpoint">新起点</param>
        /// <param name="EMpoint">新终点</param>
        public static void GetLineSEpoint(ref Point3d LineSpoint, ref Point3d LineEpoint, double PYNum, out Point3d SMpoint, out Point3d EMpoint)
        {
            // PYNum moves each end toward the other along the line, so a positive value shortens
            // the segment at both ends and a negative value lengthens it. The branches pick Angle
            // or Angle + PI so that each end always moves toward the opposite end; a vertical
            // line has the angle PI/2, which points from the start to the end when it runs
            // upward. The ref points are only read and are never modified.
            double Angle = CADFunction.GetLineAngleJust(LineSpoint, LineEpoint);

            // Example with PYNum 1: from (0,0) to (10,0) the angle is 0, and this branch gives
            // (1,0) and (9,0). From (10,0) to (0,0) the angle is also 0, the else branch runs, and
            // the results are (9,0) and (1,0). Because the angle never points left, the order of
            // the two X values decides which end adds Angle and which adds Angle + PI.
            if (LineSpoint.X < LineEpoint.X || LineSpoint.X == LineEpoint.X && LineSpoint.Y < LineEpoint.Y)
            {
                SMpoint = new Point3d(LineSpoint.X + PYNum * Math.Cos(Angle), LineSpoint.Y + PYNum * Math.Sin(Angle), LineSpoint.Z);
                EMpoint = new Point3d(LineEpoint.X + PYNum * Math.Cos(Angle + Math.PI), LineEpoint.Y + PYNum * Math.Sin(Angle + Math.PI), LineEpoint.Z);
            }
            else
            {
                SMpoint = new Point3d(LineSpoint.X + PYNum * Math.Cos(Angle + Math.PI), LineSpoint.Y + PYNum * Math.Sin(Angle + Math.PI), LineSpoint.Z);
                EMpoint = new Point3d(LineEpoint.X + PYNum * Math.Cos(Angle), LineEpoint.Y + PYNum * Math.Sin(Angle), LineEpoint.Z);
            }
        }

        /// <summary>
        /// 清除ＣＡＤ图纸上面的选择
        /// </summary>
        public static void EscSelectObject()
        {
            Autodesk.AutoCAD.EditorInput.Editor m_editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // SelectImplied reads the pickfirst set, the objects already selected before a command
            // ran. Only when that read succeeds is the set replaced with an empty array; with
            // nothing selected the method does nothing.
            PromptSelectionResult psResult = m_editor.SelectImplied();
            if (psResult.Status == PromptStatus.OK)
            {
                m_editor.SetImpliedSelection(new ObjectId[0]);
            }
        }

        /// <summary>
        /// 更改ｃａｄ当前图纸上面得块参照的大小
        /// </summary>
        /// <param name="douValue">缩放比例</param>
        public static void ChangeBlockScale(double douValue = 0.5)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable BTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    // Every block table record is visited, including model space, the paper space
                    // layouts and anonymous blocks, and every entity in each is scaled by douValue
                    // about that record's Origin; the default 0.5 halves everything. A block
                    // reference in model space is scaled once as an entity and once more through
                    // its definition, so its contents end up scaled by douValue squared, which is
                    // 0.25 with the default.
                    foreach (ObjectId id in BTable)
                    {
                        BlockTableRecord Btr = (BlockTableRecord)trans.GetObject(id, OpenMode.ForWrite);

                        foreach (ObjectId objectId in Btr)
                        {
                            Entity ent = trans.GetObject(objectId, OpenMode.ForWrite) as Entity;
                            // The matrix depends only on the record, so all entities of one record
                            // share the same base point.
                            Matrix3d trans1 = Matrix3d.Scaling(douValue, Btr.Origin);
                            ent.TransformBy(trans1);
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// 导出ＣＡＤ系统中全部块，快速的实现块切割
        /// </summary>
        public static void ExprotAllBlock()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable BTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    // Model space is opened for write because every temporary reference and
                    // exploded copy is appended there before being erased again.
                    BlockTableRecord space = (BlockTableRecord)trans.GetObject(BTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    foreach (ObjectId id in BTable)
                    {
                        // Model space and the main paper space are skipped by id; other layout
                        // records are skipped below by name, since any name containing
                        // "Paper_Space" is rejected.
                        if (id != BTable[BlockTableRecord.ModelSpace] && id != BTable[BlockTableRecord.PaperSpace])
                        {
                            // A temporary reference at the origin, with default scale and
                            // rotation, is created so that Explode can produce copies of the
                            // definition's entities.
                            BlockReference blockRef = new BlockReference(new Point3d(0, 0, 0), id);
                            if (!blockRef.Name.Contains("Paper_Space"))
                            {
                                ObjectId refId = space.AppendEntity(blockRef);
                                trans.AddNewlyCreatedDBObject(blockRef, true);
                                DBObjectCollection objectCollection = new DBObjectCollection();
                                // Explode returns new copies of the reference's top-level entities
                                // that are not yet in any database; nested block references stay
                                // as references. Each copy is appended to model space and its id
                                // is kept, so that the group can be written out and then erased.
                                blockRef.Explode(objectCollection);
                                ObjectIdCollection objectIdCollection = new ObjectIdCollection();
                                foreach (DBObject item in objectCollection)
                                {
                                    Entity ent = item as Entity;
                                    objectIdCollection.Add(space.AppendEntity(ent));
                                    trans.AddNewlyCreatedDBObject(ent, true);
                                }

                                // Wblock writes the exploded entities into a new database, using
                                // the current UCS origin as its base point; the database is
                                // disposed once it is saved. Each file is named after the block,
                                // with characters that a file name cannot hold replaced by "_".
                                using (Autodesk.AutoCAD.DatabaseServices.Database ddb = db.Wblock(objectIdCollection, db.Ucsorg))
                                {
                                    // A block named *U12, for example, is saved as _U12.dwg,
                                    // because * cannot appear in a file name; the target folder is
                                    // fixed in the path.
                                    ddb.SaveAs("D:\\" + string.Join("_", blockRef.Name.Split(System.IO.Path.GetInvalidFileNameChars())) + ".dwg", Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1800);
                                }
                                // The exploded copies and the temporary reference are erased
                                // before the next block, so after the commit model space holds
                                // none of the objects this method added.
                                foreach (ObjectId idk in objectIdCollection)
                                {
                                    Entity ent = trans.GetObject(idk, OpenMode.ForWrite) as Entity;
                                    ent.Erase();
                                }
                                blockRef.Erase();
                            }
                        }
                    }

                    // The files were saved inside the loop, so they stay on disk even if this
                    // commit is never reached.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// 根据直线的起点和终点返回直线标准方程各参数
        /// </summary>
        /// <param name="StartPoint">起点</param>
        /// <param name="EndPoint">终点</param>
        /// <returns>Ａｘ＋Ｂｙ＋Ｃ＝０</returns>
        public static double[] GetLineEquation(Point3d StartPoint, Point3d EndPoint)
        {
            double[] LineEquation = new double[3];

            // For the line through (0,0) and (2,2) the coefficients are A = 2, B = -2 and C = 0,
            // that is 2x - 2y = 0. Both given points always satisfy the equation, and Z is
            // ignored; two equal points give A = B = C = 0.
            LineEquation[0] = EndPoint.Y - StartPoint.Y;
            LineEquation[1] = StartPoint.X - EndPoint.X;
            LineEquation[2] = EndPoint.X * StartPoint.Y - StartPoint.X * EndPoint.Y;

            return LineEquation;
        }

        /// <summary>
        /// 求两线的交点
        /// </summary>
        /// <param name="LineOneStratPoint">L1起点</param>
        /// <param name="LineOneEndPoint">L1终点</param>
        /// <param name="LineTwoStratPoint">L2起点</param>
        /// <param name="LineTwoEndPoint">L2终点</param>
        /// <param name="HeightNum">L1L2交点的Z坐标</param>
        /// <returns>Ｌ１Ｌ２这两条相交直线的交点</returns>
        public static Point3d GetIntersectionOfTwoLine(Point3d LineOneStratPoint, Point3d LineOneEndPoint, Point3d LineTwoStratPoint, Point3d LineTwoEndPoint, double HeightNum)
        {
            double[] LineOne = GetLineEquation(LineOneStratPoint, LineOneEndPoint);
            double[] LineTwo = GetLineEquation(LineTwoStratPoint, LineTwoEndPoint);

            double a11 = LineOne[0];
            double a12 = LineOne[1];
            double a13 = LineOne[2];
            double a21 = LineTwo[0];
            double a22 = LineTwo[1];
            double a23 = LineTwo[2];

            double[] GetQuality = new double[3];
            // Cramer's rule on A1x + B1y = -C1 and A2x + B2y = -C2: TempValue is the determinant,
            // and it is zero when the lines are parallel. The lines are treated as infinite, so
            // the point may lie outside both segments. Example: (0,0)-(2,2) gives 2, -2, 0 and
            // (0,2)-(2,0) gives -2, -2, 4; the determinant is -8 and the point is (-8/-8, -8/-8) =
            // (1, 1) at Z = HeightNum.
            double TempValue = a11 * a22 - a21 * a12;

            if (Math.Abs(TempValue) > 0.000000001)
            {
                double TempDValue = 1 / TempValue;
                GetQuality[0] = (a12 * a23 - a22 * a13) * TempDValue;
                GetQuality[1] = (a21 * a13 - a11 * a23) * TempDValue;
                GetQuality[2] = HeightNum;
            }

            // When the determinant's size is 1e-9 or less, GetQuality keeps its zeros, so
            // parallel, coincident or zero-length inputs return (0, 0, 0), with Z 0 rather than
            // HeightNum.
            Point3d Result = new Point3d(GetQuality[0], GetQuality[1], GetQuality[2]);

            return Result;
        }

        /// <summary>
        /// 判断一个点是否在一条直线上
        /// </summary>
        /// <param name="Point">要判断的点</param>
        /// <param name="LineObject">直线指针</param>
        /// <returns>是否在直线上</returns>
        public static bool WhetherOnLine(Point3d Point, Line LineObject)
        {
            double x = Point.X;
            double y = Point.Y;

            double startx = LineObject.StartPoint.X;
            double starty = LineObject.StartPoint.Y;

            double endx = LineObject.EndPoint.X;
            double endy = LineObject.EndPoint.Y;

            // The test checks the Y residual against the line through both ends (the X residual
            // for a vertical line), rounded to 5 decimals, so it acts as a tolerance of about
            // 0.000005. Only X and Y are compared, and the point may lie beyond the segment's ends.
            if ((Math.Round(endx == startx ? x - startx : y - starty - (endy - starty) / (endx - startx) * (x - startx), 5)) == 0)
            {
                // For the line from (0,0) to (2,2) and the point (5,5), the residual is 5 - 0 - 1
                // × 5 = 0, so the point counts as on the line.
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 获得一个比例点，目标点距离起点长度总长度的比值
        /// </summary>
        /// <param name="Ms1">起点的编码</param>
        /// <param name="Ms2">终点的编码</param>
        /// <param name="ScalePoint">比例中心点</param>
        /// <param name="LineObject">有数据的（起点和终点一直）Ｌｉｎｅ对象</param>
        /// <returns>比例点的编码返回出去</returns>
        public static double GetScaleGxMs(double Ms1, double Ms2, Point3d ScalePoint, Line LineObject)
        {
            double resultNum = 0;
            double Dis1 = CADFunction.GetDistance(ScalePoint, LineObject.StartPoint);
            double Dis2 = CADFunction.GetDistance(ScalePoint, LineObject.EndPoint);
            // Distances are planar. For a point off the segment, Dis1 and Dis2 no longer add up to
            // TotalDis, so the result is not a proportion along the line. A zero-length line makes
            // TotalDis 0, and the division then gives NaN or infinity.
            double TotalDis = CADFunction.GetDistance(LineObject.StartPoint, LineObject.EndPoint);

            if (Ms1 < Ms2)
            {
                resultNum = Ms1 + Dis1 * Math.Abs(Ms1 - Ms2) / TotalDis;
            }
            else
            {
                resultNum = Ms2 + Dis2 * Math.Abs(Ms1 - Ms2) / TotalDis;
            }

            return resultNum;
        }

        /// <summary>
        /// 获得一个比例点，目标点距离起点长度总长度的比值
        /// </summary>
        /// <param name="ScalePoint">比例中心点</param>
        /// <param name="LineObject">有数据的（起点和终点一直）Ｌｉｎｅ对象</param>
        /// <returns>比例点的高程返回出去</returns>
        public static double GetScaleGxGc(Point3d ScalePoint, Line LineObject)
        {
            double resultNum = 0;
            double Dis1 = CADFunction.GetDistance(ScalePoint, LineObject.StartPoint);
            double Dis2 = CADFunction.GetDistance(ScalePoint, LineObject.EndPoint);
            double TotalDis = CADFunction.GetDistance(LineObject.StartPoint, LineObject.EndPoint);

            // Same interpolation as GetScaleGxMs, with the Z values of the line's start and end as
            // the two values. With start Z 1, end Z 3, length 10 and a point 4 from the start, the
            // result is 1 + 4 × 2 / 10 = 1.8. The Z of ScalePoint itself is not used.
            if (LineObject.StartPoint.Z < LineObject.EndPoint.Z)
            {
                resultNum = LineObject.StartPoint.Z + Dis1 * Math.Abs(LineObject.StartPoint.Z - LineObject.EndPoint.Z) / TotalDis;
            }
            else
            {
                resultNum = LineObject.EndPoint.Z + Dis2 * Math.Abs(LineObject.StartPoint.Z - LineObject.EndPoint.Z) / TotalDis;
            }

            return resultNum;
        }

        /// <summary>
        /// 转换CAD的版本
        /// </summary>
        public static DwgVersion ConvertDwgVersion(Com.Enums.EDwgVersion dwgVersion)
        {
            DwgVersion dwg2017 = DwgVersion.MC0To0;

            // Each named member of the input enum, Unknown and Max included, maps to MC0To0, the
            // value the variable starts with. Only a number that matches no named member, such as
            // one cast from an int, reaches the default and gives AC1027.
            switch (dwgVersion)
            {
                case Com.Enums.EDwgVersion.MC0To0:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1_2:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1_40:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1_50:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2_20:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2_10:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2_21:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2_22:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1001:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1002:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1003:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1004:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1005:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1006:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1007:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1008:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1009:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1010:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1011:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1012:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1013:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1014:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1500:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1015:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1800a:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1800:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2100a:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1021:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2400a:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1024:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC2700a:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.AC1027:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.Unknown:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                case Com.Enums.EDwgVersion.Max:
                    dwg2017 = DwgVersion.MC0To0;
                    break;
                default:
                    dwg2017 = DwgVersion.AC1027;
                    break;
            }

            return dwg2017;
        }
    }
}
