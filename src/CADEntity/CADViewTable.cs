/*
 * Changes and reads the active document's current view. The ZoomWindow overloads set the view's
 * width, height and center directly from two corners, and GetViewScale reads the visible window
 * back out as corner coordinates. The private Zoom routine serves the command methods and
 * ZoomCenter(pt, dFactor). It picks a target box from given corners, a center point or the drawing
 * extents, and carries that box into view coordinates. It then widens the box to the view's shape
 * and applies a scale factor. Changes are made on the view copy returned by Editor.GetCurrentView
 * and take effect through SetCurrentView.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace TortaFen.CADEntity
{
    public class CADViewTable
    {
        public static void ZoomWindow(Com.Struct.Point ptLowerLeft, Com.Struct.Point ptUpperRight)
        {
            // Converts the point struct field by field, keeping z, and delegates to the Point3d
            // overload.
            ZoomWindow(new Point3d(ptLowerLeft.x, ptLowerLeft.y, ptLowerLeft.z), new Point3d(ptUpperRight.x, ptUpperRight.y, ptUpperRight.z));
        }

        /// <summary>
        /// 缩放视口
        /// </summary>
        /// <param name="LowerLeft">视口左下角</param>
        /// <param name="UpperRight">视口右上角</param>
        public static void ZoomWindow(Point3d LowerLeft, Point3d UpperRight)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = trans.GetObject(db.ViewTableId, OpenMode.ForWrite) as ViewTable;
                ViewTableRecord view = ed.GetCurrentView();
                // Width and height are absolute differences and the center is the midpoint, so the
                // corners may come in either order. For example, (10,4) and (0,0) give width 10,
                // height 4 and center (5,2). Z values are ignored, and the size is applied as
                // given without matching the window's aspect ratio.
                view.Width = Math.Abs(LowerLeft.X - UpperRight.X);
                view.Height = Math.Abs(LowerLeft.Y - UpperRight.Y);
                view.CenterPoint = new Point2d((LowerLeft.X + UpperRight.X) / 2, (LowerLeft.Y + UpperRight.Y) / 2);
                ed.SetCurrentView(view);
                trans.Commit();
            }
        }
        /// <summary>
        /// 缩放视口
        /// </summary>
        /// <param name="LowerLeft">视口左下角</param>
        /// <param name="UpperRight">视口右上角</param>
        /// <param name="ed">编辑器</param>
        public static void ZoomWindow(Point3d LowerLeft, Point3d UpperRight, Editor ed)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = trans.GetObject(db.ViewTableId, OpenMode.ForWrite) as ViewTable;
                // Does the same as the two-corner overload but reads and sets the view through the
                // Editor passed in rather than the active document's.
                ViewTableRecord view = ed.GetCurrentView();
                view.Width = Math.Abs(LowerLeft.X - UpperRight.X);
                view.Height = Math.Abs(LowerLeft.Y - UpperRight.Y);
                view.CenterPoint = new Point2d((LowerLeft.X + UpperRight.X) / 2, (LowerLeft.Y + UpperRight.Y) / 2);
                ed.SetCurrentView(view);
                trans.Commit();
            }
        }

        /// <summary>
        /// 获取当前界面的比例大小
        /// </summary>
        /// <param name="LowerLeft">视口左下角</param>
        /// <param name="UpperRight">视口右上角</param>
        public static void GetViewScale(ref double[] LowerLeft, ref double[] UpperRight)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ViewTable vt = trans.GetObject(db.ViewTableId, OpenMode.ForWrite) as ViewTable;
                //view 值得是VIEWTABLERECORD表记录
                ViewTableRecord view = ed.GetCurrentView();
                Point2d centerPoint = view.CenterPoint;
                double width = view.Width;
                double height = view.Height;
                // Both arrays must already hold at least three elements, and they are filled from
                // the view center and size. For example, center (5,2) with width 10 and height 4
                // gives (0,0,0) and (10,4,0). Index 2 is always written as 0.
                LowerLeft[0] = centerPoint.X - (width / 2);
                LowerLeft[1] = centerPoint.Y - (height / 2);
                LowerLeft[2] = 0;
                UpperRight[0] = centerPoint.X + (width / 2);
                UpperRight[1] = centerPoint.Y + (height / 2);
                UpperRight[2] = 0;
                trans.Commit();
            }
        }
        /// <summary>
        /// 定义zoom函数，运用AutoCAD内部函数
        /// </summary>
        /// <param name="pMin">窗口最小点</param>
        /// <param name="pMax">窗口最大点</param>
        /// <param name="pCenter">中心点</param>
        /// <param name="dFactor">缩放比例</param>
        private static void Zoom(Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // CVPORT tells the paper space viewport of a layout (value 1) apart from a model space
            // viewport inside it.
            int nCurVport = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CVPORT"));
            // Get the extents of the current space if no points 
            // or window were specified
            if (db.TileMode == true)
            {
                // Both corners left at the origin mean that no window was given, so the drawing
                // extents are used instead. Model extents apply when model space is shown through
                // TileMode.
                if (pMin.Equals(new Point3d()) == true &&
                pMax.Equals(new Point3d()) == true)
                {
                    pMin = db.Extmin;
                    pMax = db.Extmax;
                }
            }
            else
            {
                // In a layout, the paper space viewport uses the paper extents, and any other
                // viewport falls back to the model extents.
                if (nCurVport == 1)
                {
                    if (pMin.Equals(new Point3d()) == true &&
                    pMax.Equals(new Point3d()) == true)
                    {
                        pMin = db.Pextmin;
                        pMax = db.Pextmax;
                    }
                }
                else
                {
                    if (pMin.Equals(new Point3d()) == true &&
                    pMax.Equals(new Point3d()) == true)
                    {
                        pMin = db.Extmin;
                        pMax = db.Extmax;
                    }
                }
            }
            using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                using (ViewTableRecord acView = doc.Editor.GetCurrentView())
                {
                    Extents3d eExtents;
                    // Translate WCS coordinates to DCS
                    Matrix3d matWCS2DCS;
                    // The matrix combines the view direction, target and twist. It is inverted
                    // below so that world points can be carried into the view's display plane.
                    matWCS2DCS = Matrix3d.PlaneToWorld(acView.ViewDirection);
                    matWCS2DCS = Matrix3d.Displacement(acView.Target - Point3d.Origin) * matWCS2DCS;
                    matWCS2DCS = Matrix3d.Rotation(-acView.ViewTwist, acView.ViewDirection, acView.Target) * matWCS2DCS;
                    // If a center point is specified, define the min and max
                    // points of the view
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        // Any center other than the origin switches to center mode, so a center
                        // exactly at (0,0,0) counts as no center. The box built here has the
                        // current view's size around that center.
                        pMin = new Point3d(pCenter.X - (acView.Width / 2),
                        pCenter.Y - (acView.Height / 2), 0);
                        pMax = new Point3d((acView.Width / 2) + pCenter.X,
                        (acView.Height / 2) + pCenter.Y, 0);
                    }
                    // Create an extents object using a line
                    using (Line acLine = new Line(pMin, pMax))
                    {
                        // The bounds of a line between the corners give a normalized box whatever
                        // the corner order. For example, (1.3,7.8) and (13.7,-2.6) give min
                        // (1.3,-2.6) and max (13.7,7.8).
                        eExtents = new Extents3d(acLine.Bounds.Value.MinPoint,
                        acLine.Bounds.Value.MaxPoint);
                    }
                    // Calculate the ratio between the width and height of the current view
                    double dViewRatio;
                    // Shape of the current view, used below so that the new window keeps the same
                    // proportions.
                    dViewRatio = (acView.Width / acView.Height);
                    matWCS2DCS = matWCS2DCS.Inverse();
                    // Tranform the extents of the view
                    eExtents.TransformBy(matWCS2DCS);
                    // Calculate the new width and height of the current view
                    double dWidth;
                    double dHeight;
                    Point2d pNewCentPt;
                    // Check to see if a center point was provided (Zoom Center)
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        // In center mode the size stays the current view's and only the center
                        // moves. The center is converted to view coordinates only when dFactor is
                        // 0; otherwise it is used as given.
                        dWidth = acView.Width;
                        dHeight = acView.Height;
                        if (dFactor == 0)
                        {
                            pCenter = pCenter.TransformBy(matWCS2DCS);
                        }
                        pNewCentPt = new Point2d(pCenter.X, pCenter.Y);
                    }
                    else // Zoom Window or Extents
                    {
                        // In window or extents mode, the size and center come from the box after
                        // it has been carried into view coordinates.
                        dWidth = eExtents.MaxPoint.X - eExtents.MinPoint.X;
                        dHeight = eExtents.MaxPoint.Y - eExtents.MinPoint.Y;
                        pNewCentPt = new Point2d(((eExtents.MaxPoint.X + eExtents.MinPoint.X) * 0.5),
                        (eExtents.MaxPoint.Y + eExtents.MinPoint.Y) * 0.5);
                    }
                    // Check to see if the new width fits in current window
                    if (dWidth > (dHeight * dViewRatio)) dHeight = dWidth / dViewRatio;
                    // Resize and scale the view
                    if (dFactor != 0)
                    {
                        // Just above, a box wider than the view's shape has its height raised to
                        // width / ratio. With width 12.4 and height 10.4, ratio 2 keeps height
                        // 10.4 because 12.4 < 20.8, while ratio 1 raises it to 12.4. Both sizes
                        // are then multiplied by dFactor, and a factor of 0 leaves the size
                        // unchanged.
                        acView.Height = dHeight * dFactor;
                        acView.Width = dWidth * dFactor;
                    }
                    // Set the new center point for the current view
                    acView.CenterPoint = pNewCentPt;
                    // Set the current view
                    doc.Editor.SetCurrentView(acView);
                }
                acTrans.Commit();
            }
        }
        /// <summary>
        /// 缩放窗口命令
        /// </summary>
        [CommandMethod("ZoomWindow")]
        public static void ZoomWindow()
        {
            // Fixed corners with factor 1, so the view covers exactly their box, widened to the
            // view's shape.
            Point3d pCornerA = new Point3d(1.3, 7.8, 0);
            Point3d pCornerB = new Point3d(13.7, -2.6, 0);
            Zoom(pCornerA, pCornerB, new Point3d(), 1);
        }
        /// <summary>
        /// 缩放比例命令
        /// </summary>
        [CommandMethod("ZoomScale")]
        public static void ZoomScale()
        {
            // Get the current document
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (ViewTableRecord acView = acDoc.Editor.GetCurrentView())
            {
                Point3d pCenterPt = new Point3d(acView.CenterPoint.X,
                acView.CenterPoint.Y, 0);
                // Passing 1 / 0.5 = 2 doubles the current width and height around the current
                // center, showing twice the area. If that center lies exactly at the origin, Zoom
                // treats it as no center and zooms to the extents instead.
                double dFactor = 0.5;
                Zoom(new Point3d(), new Point3d(), pCenterPt, (1 / dFactor));
            }
        }

        /// <summary>
        /// 缩放中心命令
        /// </summary>
        [CommandMethod("ZoomCenter")]
        public static void ZoomCenter()
        {
            // Centers the view on (5,5) and keeps its current size.
            Zoom(new Point3d(), new Point3d(), new Point3d(5, 5, 0), 1);
        }
        public static void ZoomCenter(Point3d pt,double dFactor)
        {
            // A pt at the origin makes Zoom fall back to the extents. A dFactor of 0 keeps the
            // size and converts pt into view coordinates before centering on it.
            Zoom(new Point3d(), new Point3d(), pt, dFactor);
        }

        /// <summary>
        /// 缩放范围
        /// </summary>
        [CommandMethod("ZoomExtents")]
        public static void ZoomExtents()
        {
            // Zero corners and center select the extents, and the factor adds a margin of about
            // 1%. For example, extents 100 wide give a view 101.075 wide.
            Zoom(new Point3d(), new Point3d(), new Point3d(), 1.01075);
        }
        /// <summary>
        /// 缩放到界线
        /// </summary>
        [CommandMethod("ZoomLimits")]
        public static void ZoomLimits()
        {
            // The limits are 2D, so Z is set to 0. If both limit corners are at (0,0), Zoom reads
            // them as no window and zooms to the extents instead.
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            // Zoom to the drawing limits
            Zoom(new Point3d(acCurDb.Limmin.X, acCurDb.Limmin.Y, 0),
            new Point3d(acCurDb.Limmax.X, acCurDb.Limmax.Y, 0),
            new Point3d(), 1);
        }
    }
}
