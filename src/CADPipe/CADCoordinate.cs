/*
 * Draws surveyed points into model space, and lets the user place leader labels that show a picked
 * point's coordinates. DrawCoordinate runs one transaction per EntCoordinate. Each one adds a
 * number text and a small circle on two fixed layers, and the layers are created on first use.
 * Both CheQiCoordinate methods call MethodQePointCoor, and the flag they pass only changes which
 * picked value is labelled X and which Y. MethodQePointCoor asks for a text height, a target point
 * and a leader point, then writes three texts and a leader polyline in a single transaction. Both
 * drawing paths lock the active document while they write.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;

using Com.Entity;
using TortaFen.CADEntity;
using TortaFen.CADPipe;
using TortaFen.CADApplication;

namespace TortaFen.CADPipe
{
    /// <summary>
    /// CAD辅助坐标类
    /// </summary>
    public class CADCoordinate
    {
        #region 坐标点绘制
        /// <summary>
        /// 绘制坐标点
        /// </summary>
        public void DrawCoordinate(List<EntCoordinate> coordinates, double douTextHeight=1, bool isMeasureCoor=true)
        {
            // The lock covers the whole loop and the final zoom request, so every per-coordinate
            // transaction below runs against a locked document.
            Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Doc.LockDocument())
            {
                int iLayer = 1;
                foreach (var coor in coordinates)
                {
                    // When isMeasureCoor is false, X and Y are swapped. For example, coor.X=100
                    // and coor.Y=200 give a point at (200,100). coor.H always becomes the Z
                    // elevation.
                    double x = 0;
                    double y = 0;
                    if (isMeasureCoor)
                    {
                        x = coor.X;
                        y = coor.Y;
                    }
                    else
                    {
                        y = coor.X;
                        x = coor.Y;
                    }
                    double h = coor.H;
                    Database acCurDb = HostApplicationServices.WorkingDatabase;
                    // Each coordinate gets its own transaction. If a step throws before Commit,
                    // the finally block disposes the transaction, and that coordinate's new layer,
                    // text and circle are discarded. Coordinates committed in earlier iterations
                    // stay in the drawing.
                    Transaction Trans = acCurDb.TransactionManager.StartTransaction();
                    ObjectId blockID;
                    try
                    {
                        // The layer table is opened for write because a missing layer may be added
                        // below.
                        LayerTable lt = Trans.GetObject(acCurDb.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        BlockTable bt = Trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = Trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        Point3d point = new Point3d(x, y, h);
                        //创建标签图层
                        string layerBal = "测量点号";
                        // The layer is created only when absent, with colour ACI 7. If the layer
                        // already exists, its colour is left as it is. blockID holds a layer id
                        // here, not a block id.
                        if (lt.Has(layerBal))
                            blockID = lt[layerBal];
                        else
                        {
                            LayerTableRecord Layer = new LayerTableRecord();
                            Layer.Name = layerBal;
                            Layer.Color = Color.FromColorIndex(ColorMethod.ByAci, 7);
                            blockID = lt.Add(Layer);
                            Trans.AddNewlyCreatedDBObject(Layer, true);
                            iLayer++;
                        }

                        //创建文字
                        DBText objText = new DBText();
                        // The text's insertion point is the coordinate itself, so the label starts
                        // exactly at the point, with height douTextHeight (1 by default).
                        objText.TextString = coor.MeasureNum;
                        objText.Position = point;
                        objText.LayerId = blockID;
                        objText.Height = douTextHeight;
                        btr.AppendEntity(objText);
                        Trans.AddNewlyCreatedDBObject(objText, true);

                        // 创建圆形
                        string layerCircle = "测量点";
                        // The circle layer follows the same create-if-missing rule, and blockID is
                        // reused for its id.
                        if (lt.Has(layerCircle))
                            blockID = lt[layerCircle];
                        else
                        {
                            LayerTableRecord Layer = new LayerTableRecord();
                            Layer.Name = layerCircle;
                            Layer.Color = Color.FromColorIndex(ColorMethod.ByAci, 7);
                            blockID = lt.Add(Layer);
                            Trans.AddNewlyCreatedDBObject(Layer, true);
                        }
                        // The radius is a fixed 0.25 drawing units and does not scale with
                        // douTextHeight. The ZAxis normal keeps the circle in the XY plane at
                        // elevation h.
                        Circle cl = new Circle(point, Vector3d.ZAxis, 0.25);
                        cl.LayerId = blockID;
                        btr.AppendEntity(cl);
                        Trans.AddNewlyCreatedDBObject(cl, true);

                        // This commits one coordinate's layer changes, text and circle together.
                        Trans.Commit();
                    }
                    finally
                    {
                        Trans.Dispose();
                    }
                }

                // Zoom extents is queued rather than run here, so AutoCAD carries it out after
                // this method returns. It then includes every entity added above. An empty list
                // adds nothing, but the zoom is still sent.
                Doc.SendStringToExecute("zoom e ", true, false, false);
            }

        }
        
        #endregion

        #region 扯注点击
        /// <summary>
        /// 扯出AutoCAD注
        /// </summary>
        public void CheQiCoordinate_AutoCAD()
        {
            // Passing true labels the picked X as "X:" and the picked Y as "Y:".
            MethodQePointCoor(true);
        }

        /// <summary>
        /// 扯出Meterage注
        /// </summary>
        public void CheQiCoordinate_Meterage()
        {
            // Passing false swaps the labels: the picked Y is shown as "X:" and the picked X as
            // "Y:", matching the swap in DrawCoordinate.
            MethodQePointCoor(false);
        }

        /// <summary>
        /// 扯出坐标值方法
        /// </summary>
        /// <param name="StringYn">true:表示为AutoCAD注；false:表示为Meterage注 </param>
        private void MethodQePointCoor(bool StringYn)
        {
            // The command runs through a text-height prompt, then a target pick, then a leader
            // pick. Cancelling any prompt ends it without drawing anything.
            CADAppliction.SetCADFocus();
            Database db = HostApplicationServices.WorkingDatabase;
            Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Doc.LockDocument())
            {
                double douNumberHeight = 0;             //数字注字高
                PromptDoubleResult pdr = edt.GetDouble("请输入字高");
                // Any status other than OK, such as Esc, returns before a point is requested.
                if (pdr.Status != PromptStatus.OK)
                {
                    return;
                }
                douNumberHeight = pdr.Value;

                // Sizes are derived from the entered height. With 2.5, the horizontal text inset
                // is 1.25 and the row offset is 0.5.
                double douSizeHeight = douNumberHeight * 0.5;           //尺寸注字高
                double douNumberOffset = douNumberHeight * 0.2;        //数字与文字偏移量
                //-----------------定点点击-------------------
                PromptPointOptions ppo = new PromptPointOptions("\n请在注坐标点取");
                ppo.BasePoint = new Point3d(0, 0, 0);
                PromptPointResult ppr = edt.GetPoint(ppo);
                if (ppr.Status == PromptStatus.OK)
                {
                    double x = ppr.Value.X;
                    double y = ppr.Value.Y;
                    double z = ppr.Value.Z;
                    Point3d ptA = new Point3d(x, y, z);
                    //-----------------拉出点击-------------------
                    PromptPointOptions ppo1 = new PromptPointOptions("\n请在扯注处点击");
                    // Using the first pick as base point gives a rubber-band line from it while
                    // the second point is chosen.
                    ppo1.UseBasePoint = true;
                    ppo1.BasePoint = new Point3d(ppr.Value.X, ppr.Value.Y, ppr.Value.Z);
                    PromptPointResult ppr1 = edt.GetPoint(ppo1);
                    if (ppr1.Status == PromptStatus.OK)
                    {
                        //----------红线----------
                        double x1 = ppr1.Value.X;
                        double y1 = ppr1.Value.Y;
                        double z1 = ppr1.Value.Z;

                        // The three texts and the polyline share this transaction. If any step
                        // throws, using disposes it without Commit and nothing is kept.
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            //-----------加载文字样式-------------
                            ObjectId idTextStyle = CADTextStyle.CreateTextStyle("坐标点扯注", "黑体");
                            //-----------创建图层-------------
                            ObjectId idLayer = CADLayer.CreateLayer("扯注坐标值", 1);

                            string textX = "";
                            string textY = "";
                            string textH = "";
                            // Three decimals are always shown, for example 12.3456 becomes
                            // "12.346". H always comes from the picked Z.
                            if (StringYn)
                            {
                                textX = "X:" + x.ToString("0.000");
                                textY = "Y:" + y.ToString("0.000");
                                textH = "H:" + z.ToString("0.000");
                            }
                            else
                            {
                                textY = "Y:" + x.ToString("0.000");
                                textX = "X:" + y.ToString("0.000");
                                textH = "H:" + z.ToString("0.000");
                            }
                            //----------根据文字单位字符串计算拉出点距离----------
                            double douChangeOffXY = 0;
                            double douLenghtX = CADFunction.GetStringLenght(textX, douNumberHeight, idTextStyle);
                            double douLenghtY = CADFunction.GetStringLenght(textY, douNumberHeight, idTextStyle);
                            // The shelf length is the wider of the X and Y label widths plus 2,
                            // and the H label is not considered. With widths 10 and 12 the shelf
                            // is 14 long.
                            if (douLenghtX < douLenghtY)
                            {
                                douChangeOffXY = douLenghtY + 2;
                            }
                            else
                            {
                                douChangeOffXY = douLenghtX + 2;
                            }
                            Point3d ptNumX = new Point3d();
                            Point3d ptNumY = new Point3d();
                            Point3d ptNumH = new Point3d();
                            Point3d ptPl = new Point3d();
                            //--------------创建注数字坐标值---------------
                            if (x < x1)
                            {
                                // A second pick right of the first makes the shelf run right from
                                // ptB, with texts starting at x1+douSizeHeight. Otherwise the
                                // shelf runs left, and texts start at its far end plus
                                // douSizeHeight. In both cases the texts sit over the shelf, left
                                // aligned.
                                ptPl = new Point3d(x1 + douChangeOffXY, y1, z1);
                                // Rows are set relative to the shelf at y1. With height 2.5 and
                                // offset 0.5, X sits at y1+3.5 and Y at y1+0.5, both above the
                                // shelf, and H at y1-3.0 below it.
                                ptNumX = new Point3d(x1 + douSizeHeight, y1 + douNumberHeight + douNumberOffset * 2, z1);
                                ptNumY = new Point3d(x1 + douSizeHeight, y1 + douNumberOffset, z1);
                                ptNumH = new Point3d(x1 + douSizeHeight, y1 - douNumberHeight - douNumberOffset, z1);
                            }
                            else
                            {
                                ptPl = new Point3d(x1 - douChangeOffXY, y1, z1);
                                ptNumX = new Point3d(x1 - douChangeOffXY + douSizeHeight, y1 + douNumberHeight + douNumberOffset * 2, z1);
                                ptNumY = new Point3d(x1 - douChangeOffXY + douSizeHeight, y1 + douNumberOffset, z1);
                                ptNumH = new Point3d(x1 - douChangeOffXY + douSizeHeight, y1 - douNumberHeight - douNumberOffset, z1);
                            }
                            // ptB is the elbow where the sloped leader meets the horizontal shelf.
                            Point3d ptB = new Point3d(x1, y1, z1);

                            // The three texts differ only in position and string. Height, style
                            // and layer are the same for all of them.
                            DBText txtX = new DBText();
                            txtX.Height = douNumberHeight;
                            txtX.Position = ptNumX;
                            txtX.TextStyleId = idTextStyle;
                            txtX.TextString = textX;
                            txtX.LayerId = idLayer;
                            acBlkTblRec.AppendEntity(txtX);
                            acTrans.AddNewlyCreatedDBObject(txtX, true);

                            DBText txtY = new DBText();
                            txtY.Height = douNumberHeight;
                            txtY.Position = ptNumY;
                            txtY.TextStyleId = idTextStyle;
                            txtY.TextString = textY;
                            txtY.LayerId = idLayer;
                            acBlkTblRec.AppendEntity(txtY);
                            acTrans.AddNewlyCreatedDBObject(txtY, true);

                            DBText txtH = new DBText();
                            txtH.Height = douNumberHeight;
                            txtH.Position = ptNumH;
                            txtH.TextStyleId = idTextStyle;
                            txtH.TextString = textH;
                            txtH.LayerId = idLayer;
                            acBlkTblRec.AppendEntity(txtH);
                            acTrans.AddNewlyCreatedDBObject(txtH, true);

                            //-----------------绘制引线-------------
                            Polyline acPoly = new Polyline();
                            acPoly.LayerId = idLayer;
                            // Every vertex is inserted at index 0, so the final order is ptPl,
                            // ptB, ptA. The shape is still the leader from the point to the elbow
                            // plus the shelf. Only X and Y are used, so the picked Z values do not
                            // shape the polyline.
                            acPoly.AddVertexAt(0, new Point2d(ptA.X, ptA.Y), 0, 0, 0);
                            acPoly.AddVertexAt(0, new Point2d(ptB.X, ptB.Y), 0, 0, 0);
                            acPoly.AddVertexAt(0, new Point2d(ptPl.X, ptPl.Y), 0, 0, 0);
                            acBlkTblRec.AppendEntity(acPoly);
                            acTrans.AddNewlyCreatedDBObject(acPoly, true);

                            // Commit is reached only after all four entities have been appended.
                            acTrans.Commit();
                        }

                    }
                }
            }

        }
        #endregion
    }
}
