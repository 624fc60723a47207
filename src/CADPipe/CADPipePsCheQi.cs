/*
 * Places leader labels for drainage networks in the active AutoCAD drawing. Each label is a
 * three-vertex polyline from a well or pipe end to a horizontal shelf, with an optional text above
 * and below the shelf, bundled into a group and tagged with one XData application name. Most
 * drawing commands follow one path: select well blocks, zoom to each, collect the Line entities
 * crossing a small square around it, orient every pipe so it starts at the well, sort the pipes by
 * direction, then place size, pipe-bottom and well labels through methodPsCheQiSub. The
 * application name built there, number&kind&suffix, is what CheQi_Ps_Move, CheQi_UpdateToPsLayer,
 * ReadCheQiLineToTxtFile and ReadCheQiLineToMdb later parse to find and classify labels.
 * ReadCheQiLineToMdb saves shelf positions through the DAO classes, and GetGxJDFromMdb reads them
 * back into dictionaries that CheQi_Ps_SZ2 and UpdatePsCheQi use instead of searching for free
 * space whenever a key is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.IO;

using Com.Model;
using Com.Entity;
using Com.Entity.Pipe;
using Com.ExpandMethod;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.UI;
using TortaFen.CADEntity;
using DaoFactory.DaoPipe;

namespace TortaFen.CADPipe
{
    public class CADPipePsCheQi
    {
        /// <summary>
        /// LayerId_Pline, layerId_UpText and layerId_DoText are the layers methodPsCheQiSub puts
        /// the leader polyline, the upper text and the lower text on; all three are set once in the
        /// constructor and shared by every label this instance draws.
        /// </summary>
        private ObjectId LayerId_Pline;

        private ObjectId layerId_UpText;

        private ObjectId layerId_DoText;

        /// <summary>
        /// The same style id is passed to CADFunction.GetStringLenght when a shelf length is
        /// measured and to every DBText that is drawn, so the measured shelf length and the drawn
        /// text rely on one style.
        /// </summary>
        private ObjectId textStyleId;

        /// <summary>
        /// Converters from a selected block reference to an EntPipePoint and from a Line to an
        /// EntPipePline; every later step reads well numbers, depths, sizes and remarks only
        /// through these entities, never from the drawing objects directly.
        /// </summary>
        private CADPipePoint cadPipePoint = new CADPipePoint();
        private CADPipePline cadPipePline = new CADPipePline();

        //图层过滤
        string PsLineLayerFilter = "PL*,PSL*,WL*,WSL*,YL*,YSL*,HL*,HSL*,排水*";

        /// <summary>
        /// Resolves every layer and text-style id the drawing methods need, so an instance has to
        /// be constructed before any label command runs.
        /// </summary>
        public CADPipePsCheQi()
        {
            // All three layer ids are requested with the same layer name and ACI index 7, so the
            // polyline and both texts go to a layer of one name; giving texts and polylines
            // separate layers means changing these three calls together.
            LayerId_Pline = CADLayer.CreateLayer("注记", 7);

            layerId_UpText = CADLayer.CreateLayer("注记", 7);

            layerId_DoText = CADLayer.CreateLayer("注记", 7);

            textStyleId = CADTextStyle.CreateTextStyle("排水注记", "rs.shx", "hztxt.shx");
        }
    
        /// <summary>
        /// 绘制排水管管线和检查井信息
        /// </summary>
        public void CheQi_Ps()
        {
            //获取到当前文档的的指针。
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Labels each selected well in four steps: find the connecting lines, draw size labels
            // on blocks named GCPL006 or PSK, otherwise draw one pipe-bottom height label per pipe
            // aimed into the gaps between pipes, and finally draw a well label with surface and
            // bed heights. The text height comes from the user and every label is created through
            // methodPsCheQiSub.
            Database db = HostApplicationServices.WorkingDatabase;
            // The document stays locked for the whole command, which also covers the lock and the
            // transaction that methodPsCheQiSub opens for each label it draws.
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // A cancelled or otherwise non-OK answer returns before anything is selected; the
                // value entered becomes the text height of every label drawn in this run.
                PromptDoubleResult result = aed.GetDouble("\n请输入字体高度");
                if (result.Status != PromptStatus.OK)
                    return;
                double doubleH = result.Value;

                // Only block references pass, and only on layers matching the wildcards or the
                // listed names; a pick on any other layer is silently dropped from the selection.
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.LayerName, "P*,Y*,W*,H*,HS*,雨水口,变径,泵站,排放口,窨井,窖井,排水闸,弯头,监测点,管线点,拍门,三通")
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);
                if (psr.Status != PromptStatus.OK)
                    return;

                // One outer transaction covers the whole selection. methodPsCheQiSub starts its
                // own transaction per label, which nests inside this one, so labels written there
                // become permanent only when this transaction commits at the end; an exception
                // before that point discards every label of the run.
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        BlockReference blockRef = acTrans.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;

                        // Blocks on a layer whose name contains ZJ, or whose block name contains
                        // SLX, are skipped; ToUpper makes both tests ignore letter case.
                        if (blockRef.Layer.ToUpper().Contains("ZJ") || blockRef.Name.ToUpper().Contains("SLX"))
                            continue;

                        // The insertion point is both the centre of the line search and the source
                        // of the surface height: its Z becomes surfH_W below.
                        Point3d ptSta = blockRef.Position;

                        // GetPipePointEntity supplies the well number (ExpNum) and the well depth;
                        // the other commands use GetPointEntity for the same purpose.
                        EntPipePoint entPipePoint = cadPipePoint.GetPipePointEntity(blockRef, false);

                        //1、将视口范围缩小为标注查询半径2倍，在进行查询，保证整个环的完整性和唯一性

                        CADViewTable.ZoomWindow(
                            new Point3d(ptSta.X - 15, ptSta.Y - 15, 0),
                            new Point3d(ptSta.X + 15, ptSta.Y + 15, 0));


                        //2、获取标注信息
                        double surfH_W = ptSta.Z;
                        // bedH_W stays 0.0 unless a positive depth is known; surface Z 12.50 with
                        // depth 2.30 gives 10.20. The 0.0 case matters in step 5, which compares
                        // bedH_W with pipe heights at two decimals, so pipes at height 0.00 are
                        // then treated as level with the well bottom.
                        double bedH_W = 0.0;

                        if (entPipePoint.WellDepth != null && entPipePoint.WellDepth > 0)
                            bedH_W = surfH_W - entPipePoint.WellDepth.Value;


                        //3、获取连接线
                        Point3d ptUp = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X + 0.5, ptSta.Y + 0.5, 0);
                        // ptUp and ptDn span a 1-by-1 square centred on the insertion point. The
                        // 30-by-30 zoom just above keeps this square on screen, since AutoCAD
                        // crossing-window selection only finds entities in the current view.
                        Point3d ptDn = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X - 0.5, ptSta.Y - 0.5, 0);

                        // Lines, lightweight polylines and old-style polylines on the layers in
                        // PsLineLayerFilter pass the filter, but the loop below only uses Line
                        // entities, so a pipe drawn as a polyline gets no label.
                        TypedValue[] tvsLine = new TypedValue[]{
                            new TypedValue((int)DxfCode.Start, "Line,LWPolyline,Poly"),
                            new TypedValue((int)DxfCode.LayerName,PsLineLayerFilter ),
                           };
                        SelectionFilter sfLine = new SelectionFilter(tvsLine);
                        // Every pipe whose geometry crosses the square is returned whichever of
                        // its ends touches the well; the end numbers, not the geometry, decide the
                        // orientation below.
                        PromptSelectionResult psrLine = aed.SelectCrossingWindow(ptUp, ptDn, sfLine);

                        if (psrLine.Status == PromptStatus.OK)
                        {
                            double angle = 0.0;
                            List<double> listAngle = new List<double>();
                            // Pipes keyed by their outward direction in radians, brought into 0 to
                            // 2π; SortedList keeps the keys ascending, so neighbouring keys are
                            // neighbouring pipes around the well, which is what step 5 relies on
                            // to aim each label into the gap beside its pipe.
                            SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                            foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                            {
                                Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                                EntPipePline entPipePline = null;
                                Line line = new Line();
                                // Any entity that is not a Line is passed over before conversion.
                                if (entLine is Line)
                                {
                                    line = (Line)entLine;
                                    entPipePline = cadPipePline.GetPipePlineEntity(line);
                                }
                                else
                                    continue;

                                //3.1 获取连接线的朝向
                                if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.BenExpNum.ToUpper()))
                                {
                                    //a端作为起始端
                                    angle = Math.Round(line.Angle, 4);
                                    // When the well is the pipe's start, the direction is the
                                    // line's own angle rounded to four decimals, the note point is
                                    // the start vertex, and NoteH is the well's Z minus the start
                                    // depth: Z 12.50 with BenDepth 1.80 gives 10.70. The pipe must
                                    // carry a start depth for this branch.
                                    entPipePline.NoteX = line.StartPoint.X;

                                    entPipePline.NoteY = line.StartPoint.Y;
                                    //读取a点标高
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.BenDepth.Value;
                                }
                                else if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.EndExpNum.ToUpper()))
                                {
                                    //b端作为基础端
                                    angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                    // When the well is the pipe's end, 180.0 / 180.0 * Math.PI is
                                    // π, so the direction is reversed to point from the well along
                                    // the pipe: a line angle of 0.5 gives 0.5 − 3.1416 = −2.6416,
                                    // which is normalised further down. The note point is the end
                                    // vertex and NoteH uses EndDepth instead.
                                    entPipePline.NoteX = line.EndPoint.X;

                                    entPipePline.NoteY = line.EndPoint.Y;

                                    //读取b端标高
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.EndDepth.Value;
                                    //端点交换
                                    string strTemp = entPipePline.BenExpNum;
                                    // After this swap, as in the start branch, BenExpNum holds the
                                    // labelled well's number, so the Ben-End text and every
                                    // dictionary key built from it later begin with the well being
                                    // labelled.
                                    entPipePline.BenExpNum = entPipePline.EndExpNum;
                                    entPipePline.EndExpNum = strTemp;
                                }
                                // Length and Angle are set for every Line, including one whose
                                // numbers matched neither branch; such a pipe gets no note point
                                // here, and step 5 skips entries whose NoteX or NoteY is null.
                                // Angle keeps the signed, unnormalised direction, which later only
                                // feeds Cos and Sin for the 0.5 leader offset.
                                entPipePline.Length = line.Length;
                                entPipePline.Angle = angle;

                                //3.2 按方向排序
                                if (angle < 0)
                                {
                                    // Negative directions are moved into 0 to 2π for the sort key:
                                    // −2.6416 becomes 6.2832 − 2.6416 = 3.6416. The stored Angle
                                    // above keeps −2.6416.
                                    angle = 2 * Math.PI - Math.Abs(angle);
                                }

                                // Two pipes leaving in the same rounded direction would collide as
                                // keys; each later one is nudged by 0.0001 until free, so 1.5708
                                // twice becomes 1.5708 and 1.5709 and both pipes keep their own
                                // slot.
                                while (emAngleEntPipeline.ContainsKey(angle))
                                    angle += 0.0001;

                                emAngleEntPipeline.Add(angle, entPipePline);

                                line.Dispose();
                            }

                            //4 绘制变径、排放口的管径信息
                            bool haveExBt = false;
                            // Blocks named GCPL006 or PSK, in any letter case, get a size label
                            // per pipe; as soon as one is drawn, haveExBt suppresses the
                            // bottom-height labels of step 5 for this block.
                            if (blockRef.Name.ToUpper() == "GCPL006" || blockRef.Name.ToUpper() == "PSK")
                            {
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    EntPipePline entPipeLine = emAngleEntPipeline[emAngleEntPipeline.Keys[n]];
                                    // Radius from the insertion point at which the eight candidate
                                    // shelf starts are tried.
                                    double dis = 3.5;
                                    string strCd = "";

                                    // A D_S containing X is a width-by-height size: Width 1.2 and
                                    // Height 0.8 give 1.20X0.80, while a zero or negative side
                                    // leaves the text empty. Otherwise a purely numeric D_S such
                                    // as 600 gives D600; any other text leaves it empty and the
                                    // pipe is passed over.
                                    if (entPipeLine.D_S.ToUpper().Contains("X"))
                                    {
                                        double w = entPipeLine.Width;
                                        double h = entPipeLine.Height;

                                        if (w > 0 && h > 0)
                                        {
                                            strCd = w.ToString("0.00") + "X" + h.ToString("0.00");
                                        }
                                    }
                                    else
                                    {
                                        if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                        {
                                            strCd = "D" + entPipeLine.D_S.Trim();
                                        }
                                    }

                                    // Only pipes with size text and a NoteH above zero get a size
                                    // label.
                                    if (strCd.Length > 0 && entPipeLine.NoteH > 0)
                                    {
                                        // Shelf length is the measured width of the size text at
                                        // the user's height and width factor 0.8, with no margin
                                        // added.
                                        double length = CADFunction.GetStringLenght(strCd, doubleH, textStyleId, 0.8);

                                        Point2d ptMid = new Point2d();
                                        Point2d ptEnd = new Point2d();

                                        // Tries eight directions in 45° steps, from 45° (i = 1)
                                        // round to 360° (i = 8), each 3.5 from the insertion
                                        // point. The loop never stops early: every free candidate
                                        // overwrites the previous one, so the last free direction
                                        // in that order wins; 360° beats 45° when both are free.
                                        for (int i = 1; i <= 8; i++)
                                        {
                                            double angle1 = (double)i * 2 * Math.PI / 8.0;

                                            Point2d ptMidTemp = new Point2d(ptSta.X + dis * Math.Cos(angle1), ptSta.Y + dis * Math.Sin(angle1));
                                            Point2d ptEndTemp = new Point2d(ptMidTemp.X + length, ptMidTemp.Y);

                                            Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                            Point3d j2Point2 = new Point3d(ptMidTemp.X + length, ptMidTemp.Y + 1.25, 0);

                                            // For 135°, 180° and 225°, the only values strictly
                                            // between π/2 and 3π/2, the shelf runs left from its
                                            // start so the text extends away from the well; the
                                            // test box is mirrored to match.
                                            if (angle1 > Math.PI / 2 && angle1 < Math.PI * 3 / 2)
                                            {
                                                j2Point2 = new Point3d(ptMidTemp.X - length, ptMidTemp.Y + 1.25, 0);
                                                ptEndTemp = new Point2d(ptMidTemp.X - length, ptMidTemp.Y);
                                            }

                                            // The box spans 1.25 below to 1.25 above the shelf
                                            // line over the text length; a direction becomes a
                                            // candidate only where IsHaveObject returns false for
                                            // that box.
                                            if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                            {
                                                ptMid = ptMidTemp;
                                                ptEnd = ptEndTemp;
                                            }
                                        }

                                        // A still-zero ptMid means no direction was free (a real
                                        // shelf start at the drawing origin reads the same way);
                                        // the label then goes 5.25 out at 45°, that is 1.5 × 3.5,
                                        // with the shelf running right.
                                        if (ptMid.X == 0 && ptMid.Y == 0)
                                        {
                                            ptMid = new Point2d(ptSta.X + dis * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + dis * 1.5 * Math.Sin(3.1415926 / 4));
                                        }
                                        if (ptEnd.X == 0 && ptEnd.Y == 0)
                                        {
                                            ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                        }

                                        // Leader from the insertion point; the group suffix is PFK
                                        // plus the pipe's index in four digits (index 0 gives
                                        // PFK0000), the upper text is the size, the lower text
                                        // NoteH at two decimals, colour ACI 7, width factor 0.8
                                        // through the short overload.
                                        methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "PFK" + n.ToString("0000"), entPipePoint.ExpNum, strCd, entPipeLine.NoteH.ToString("0.00"), 7, doubleH);
                                        haveExBt = true;
                                    }
                                }
                            }

                            //5 绘制管线管底信息
                            if (!haveExBt)
                            {
                                // notH is still 0.0 here, so the first half of the test below only
                                // asks whether bedH_W rounds to 0.00, the case where no well depth
                                // is known.
                                double notH = 0.0;
                                double offsetAngle = 0.0;
                                // When the well has no bed height, or the first and last pipes
                                // share a height, offsetAngle is seeded from the wrap-around gap
                                // between the last and the first key: keys 0.5 and 2.0 leave 1.5,
                                // not over π, so (6.2832 − 1.5) / 2 = 2.3916; keys 0.2 and 4.0
                                // leave 3.8, over π, so (6.2832 − 3.8) / 4 = 0.6208.
                                if (emAngleEntPipeline.Count > 0 && (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1]].NoteH, 2) == Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[0]].NoteH, 2)))
                                {
                                    // This indexes the first and last keys, so a well reached
                                    // only by polylines (no key) skips it.
                                    if (Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0]) / 2 > Math.PI / 2)
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 4;
                                    else
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 2;
                                }
                                // Heights already labelled at this well; with IsPsCheQiAllText
                                // off, a pipe whose height lies within 0.0001 of one of them gets
                                // no second label.
                                List<double> listH = new List<double>();
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    // defAgl starts at the pipe's sort key and is turned below
                                    // into the direction the label is placed along.
                                    double defAgl = emAngleEntPipeline.Keys[n];
                                    EntPipePline entPipeLine = emAngleEntPipeline[defAgl];

                                    // notH is reassigned per pipe, so from here on it holds this
                                    // pipe's NoteH rather than the 0.0 used for the seed test
                                    // above.
                                    notH = entPipeLine.NoteH;

                                    // Pipes whose end numbers matched neither branch in step 3
                                    // have no note point set there and are skipped when NoteX or
                                    // NoteY is null.
                                    if (entPipeLine.NoteX == null || entPipeLine.NoteY == null)
                                        continue;

                                    Point3d ptNote = new Point3d(entPipeLine.NoteX.Value, entPipeLine.NoteY.Value, 0);

                                    //判断是否可以插值
                                    if (!Com.ComApplication.IsPsCheQiAllText)
                                    {
                                        // The duplicate-height check runs only when
                                        // IsPsCheQiAllText is off; with it on, every pipe is
                                        // labelled even at equal heights.
                                        bool isHas = false;
                                        foreach (double hTemp in listH)
                                        {
                                            if (Math.Abs(hTemp - notH) < 0.0001)
                                            {
                                                isHas = true;
                                                break;
                                            }
                                        }
                                        if (isHas)
                                            continue;
                                    }


                                    double dblAngle = 0;

                                    // dblAngle is the turn from this pipe toward the next one:
                                    // half the gap, or a quarter when the gap exceeds π, so the
                                    // label stays near its own pipe. Keys 0.5 and 2.0 give (2.0 −
                                    // 0.5) / 2 = 0.75, aiming the label at 1.25 rad.
                                    if (n + 1 < emAngleEntPipeline.Keys.Count)
                                    {
                                        if ((emAngleEntPipeline.Keys[n + 1] - defAgl) / 2 > (Math.PI / 2))
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 4;
                                        else
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 2;
                                    }
                                    else
                                    {
                                        // With one pipe dblAngle is 0, and because first and last
                                        // key are the same pipe the seed above is (2π − 0) / 2 =
                                        // π, so the check below turns the label back by π before
                                        // the quarter turn is added.
                                        if (emAngleEntPipeline.Keys.Count == 1)
                                            dblAngle = 0;
                                        else
                                        {
                                            // The last pipe turns into the wrap-around gap back to
                                            // the first key: keys 0.5 and 4.0 give |4.0 − 0.5| =
                                            // 3.5, over π, so (6.2832 − 3.5) / 4 = 0.6958 and a
                                            // direction of 4.6958.
                                            if ((Math.Abs(defAgl - emAngleEntPipeline.Keys[0]) / 2) > Math.PI / 2)
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 4;
                                            else
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 2;
                                        }
                                    }

                                    // offsetAngle starts from the seed above, is replaced by a
                                    // skipped pipe's turn, and is cleared only when used here.
                                    // When it exceeds this pipe's own turn, the label swings
                                    // backwards by offsetAngle toward the gap before this pipe:
                                    // seed 2.3916 against a turn of 0.75 gives 0.5 − 2.3916 =
                                    // −1.8916.
                                    if (offsetAngle > dblAngle) //本点和上一个点角度不够，说明方向冲突
                                    {
                                        dblAngle = -offsetAngle;
                                        offsetAngle = 0.0;
                                    }

                                    // defAgl may now lie outside 0 to 2π; it is used as it stands
                                    // for Cos and Sin and for the left/right test below.
                                    defAgl += dblAngle;

                                    // For a lone pipe the net turn is −π + π/2 = −π/2: a pipe
                                    // leaving at 0 rad gets its label at −1.5708, straight down
                                    // from the note point.
                                    if (emAngleEntPipeline.Keys.Count == 1)
                                        defAgl += Math.PI / 2;

                                    //过滤：井底一致或管线过短时不写
                                    if (!Com.ComApplication.IsPsCheQiAllText && (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || (emAngleEntPipeline.Keys.Count > 1 && entPipeLine.Length < 4)))
                                    {
                                        // A skipped pipe hands its own turn on as offsetAngle, so
                                        // the next pipe is compared against it at the check above.
                                        // With IsPsCheQiAllText off a pipe is skipped when its
                                        // height equals the well bottom at two decimals, or, when
                                        // several pipes meet the well, when it is shorter than 4.
                                        offsetAngle = dblAngle;
                                        continue;
                                    }

                                    // Shelf length is the measured height text at the user's
                                    // height and width factor 0.8, plus 0.5 so the shelf reaches
                                    // past the text.
                                    double strigTextLen = CADFunction.GetStringLenght(notH.ToString("0.00"), doubleH, textStyleId, 0.8) + 0.5;

                                    // The leader starts 0.5 along the pipe from its note point,
                                    // using the stored signed Angle, so it begins on the pipe
                                    // rather than at the insertion point; Cos and Sin give the
                                    // same point for the signed and the normalised angle.
                                    Point2d na = new Point2d(ptNote.X + 0.5 * Math.Cos(entPipeLine.Angle), ptNote.Y + 0.5 * Math.Sin(entPipeLine.Angle));
                                    Point2d ptMid = new Point2d();
                                    Point2d ptEnd = new Point2d();
                                    double startDis = 1.5;

                                    // Candidate shelf starts lie along defAgl at 1.5, 2.0, 2.5 and
                                    // 3.0 from the note point; unlike the eight-direction
                                    // searches, the first free one is taken and the loop breaks.
                                    for (int m = 0; m < 4; m++)
                                    {
                                        Point2d ptMidTemp = new Point2d(ptNote.X + (startDis + 0.5 * m) * Math.Cos(defAgl), ptNote.Y + (startDis + 0.5 * m) * Math.Sin(defAgl));
                                        Point2d ptEndTemp = new Point2d(ptMidTemp.X + strigTextLen, ptMidTemp.Y);

                                        // Directions strictly between π/2 and 3π/2 run the shelf
                                        // left. defAgl is not renormalised after the turns, so
                                        // values such as 6.5 or −1.9 count as right-running here.
                                        if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                        {
                                            ptEndTemp = new Point2d(ptMidTemp.X - strigTextLen, ptMidTemp.Y);
                                        }

                                        // This box reaches from the shelf start to 1.25 above the
                                        // shelf end, so only the band the upper text occupies is
                                        // checked.
                                        Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y, 0);
                                        Point3d j2Point2 = new Point3d(ptEndTemp.X, ptEndTemp.Y + 1.25, 0);

                                        if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                        {
                                            ptMid = ptMidTemp;
                                            ptEnd = ptEndTemp;
                                            break;
                                        }
                                    }

                                    // If none of the four starts was free, the label goes 3.0 out
                                    // (twice startDis) along defAgl with the same left/right rule
                                    // for the shelf.
                                    if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                    {
                                        ptMid = new Point2d(ptNote.X + startDis * 2 * Math.Cos(defAgl), ptNote.Y + startDis * 2 * Math.Sin(defAgl));
                                        ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                        if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                        {
                                            ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                        }
                                    }

                                    // Group suffix GD plus the pipe's index; the application name
                                    // starts with Ben-End, this well first; upper text the pipe
                                    // bottom height, no lower text, ACI 2.
                                    methodPsCheQiSub(na, ptMid, ptEnd, "GD" + n.ToString("0000"), entPipeLine.BenExpNum + "-" + entPipeLine.EndExpNum, notH.ToString("0.00"), "", 2, doubleH);

                                    // Recorded only after drawing, so later pipes at the same
                                    // height are suppressed by the duplicate check.
                                    listH.Add(notH);
                                }
                            }
                        }

                        //6 绘制井底信息
                        #region 绘制井底信息
                        if (surfH_W > 0 && entPipePoint.WellDepth != null && entPipePoint.WellDepth.Value > 0)
                        {
                            // The well label is tried at radius 3 from the insertion point in the
                            // same eight directions, last free one winning, and only when the
                            // surface Z is above zero and a positive depth is known.
                            double radiu = 3.0;

                            //计算文字的长度
                            double dd = CADFunction.GetStringLenght(surfH_W.ToString("0.00"), doubleH, textStyleId, 1.0);

                            Point2d ptMid = new Point2d();
                            Point2d ptEnd = new Point2d();

                            for (int i = 1; i <= 8; i++)
                            {
                                double angle = (double)i * 2 * Math.PI / 8.0;

                                Point2d ptMidTemp = new Point2d(ptSta.X + radiu * Math.Cos(angle), ptSta.Y + radiu * Math.Sin(angle));
                                Point2d ptEndTemp = new Point2d(ptMidTemp.X + dd, ptMidTemp.Y);

                                Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                Point3d j2Point2 = new Point3d(ptMidTemp.X + dd, ptMidTemp.Y + 1.25, 0);

                                if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
                                {
                                    j2Point2 = new Point3d(ptMidTemp.X - dd, ptMidTemp.Y + 1.25, 0);
                                    ptEndTemp = new Point2d(ptMidTemp.X - dd, ptMidTemp.Y);
                                }

                                if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                {
                                    ptMid = ptMidTemp;
                                    ptEnd = ptEndTemp;
                                }
                            }

                            // With no free direction the well label goes 4.5 out at 45° (1.5 × 3)
                            // with the shelf running right.
                            if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                            {
                                ptMid = new Point2d(ptSta.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                ptEnd = new Point2d(ptMid.X + dd, ptMid.Y);
                            }

                            // Group suffix JD plus the block's ObjectId text; upper text the
                            // surface height, lower text the bed height, both at two decimals, ACI
                            // 3.
                            methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "JD" + blockObjId.ToString(), entPipePoint.ExpNum, surfH_W.ToString("0.00"), bedH_W.ToString("0.00"), 3, doubleH);
                        }

                        #endregion
                    }

                    // This commit is what makes every label drawn by the nested per-label
                    // transactions permanent.
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 绘制雨水管及检查井信息
        /// </summary>
        public void CheQi_GxAll()
        {
            //获取到当前文档的的指针。
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Same four steps as CheQi_Ps with looser input: any block reference can be selected,
            // any Line crossing the search square counts as a pipe, and a bed height is derived
            // only for points whose Subsid contains 井, 闸, 化粪池 or 篦.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                PromptDoubleResult result = aed.GetDouble("\n请输入字体高度");

                if (result.Status != PromptStatus.OK)
                    return;

                double doubleH = result.Value;

                // A single DXF type condition and no layer condition, so every selected block
                // reference becomes a candidate well.
                TypedValue[] tvs = new TypedValue[1];
                tvs[0] = new TypedValue((int)DxfCode.Start, "Insert");
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);
                if (psr.Status != PromptStatus.OK)
                    return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        BlockReference blockRef = acTrans.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;

                        // The same ZJ layer and SLX name exclusions as CheQi_Ps, case-insensitive.
                        if (blockRef.Layer.ToUpper().Contains("ZJ") || blockRef.Name.ToUpper().Contains("SLX"))
                            continue;

                        Point3d ptSta = blockRef.Position;

                        // GetPointEntity rather than GetPipePointEntity supplies the point entity
                        // in this command.
                        EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);

                        //1、将视口范围缩小为标注查询半径2倍，在进行查询，保证整个环的完整性和唯一性

                        CADViewTable.ZoomWindow(
                            new Point3d(ptSta.X - 15, ptSta.Y - 15, 0),
                            new Point3d(ptSta.X + 15, ptSta.Y + 15, 0));

                        //2、获取标注信息
                        double surfH_W = ptSta.Z;
                        double bedH_W = 0.0;
                        aed.WriteMessage("井底高程为1：" + bedH_W.ToString("0.00"));

                        // For any other Subsid bedH_W stays 0.0 even when a depth exists; step 5
                        // then compares pipe heights against 0.00, and step 6 still draws the well
                        // label because it tests only the depth, so its lower text reads 0.00.
                        if (entPipePoint.Subsid.Contains("井") || entPipePoint.Subsid.Contains("闸") || entPipePoint.Subsid.Contains("化粪池") || entPipePoint.Subsid.Contains("篦"))
                            if (entPipePoint.WellDepth != null && entPipePoint.WellDepth > 0)
                                bedH_W = surfH_W - entPipePoint.WellDepth.Value;

                        //3、获取连接线
                        Point3d ptUp = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X + 0.5, ptSta.Y + 0.5, 0);
                        Point3d ptDn = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X - 0.5, ptSta.Y - 0.5, 0);

                        // No layer condition here, unlike CheQi_Ps: a Line on any layer crossing
                        // the 1-by-1 square is converted and treated as a connecting pipe.
                        TypedValue[] tvsLine = new TypedValue[]{
                            new TypedValue((int)DxfCode.Start, "Line,LWPolyline,Poly"),
                           };
                        SelectionFilter sfLine = new SelectionFilter(tvsLine);
                        PromptSelectionResult psrLine = aed.SelectCrossingWindow(ptUp, ptDn, sfLine);

                        if (psrLine.Status == PromptStatus.OK)
                        {
                            double angle = 0.0;
                            List<double> listAngle = new List<double>();
                            // Pipes keyed by outward direction in ascending order, exactly as in
                            // CheQi_Ps; step 5 reads neighbouring keys as neighbouring pipes.
                            SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                            foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                            {
                                Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                                EntPipePline entPipePline = null;
                                Line line = new Line();
                                if (entLine is Line)
                                {
                                    line = (Line)entLine;
                                    entPipePline = cadPipePline.GetPipePlineEntity(line);
                                }
                                else
                                    continue;

                                //3.1 获取连接线的朝向
                                if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.BenExpNum.ToUpper()))
                                {
                                    //a端作为起始端
                                    angle = Math.Round(line.Angle, 4);
                                    entPipePline.NoteX = line.StartPoint.X;
                                    entPipePline.NoteY = line.StartPoint.Y;
                                    // NoteH is the block's Z minus the start depth; the start
                                    // depth has to be present for a pipe starting at this well.
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.BenDepth.Value;
                                }
                                else if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.EndExpNum.ToUpper()))
                                {
                                    //b端作为基础端
                                    angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                    entPipePline.NoteX = line.EndPoint.X;
                                    entPipePline.NoteY = line.EndPoint.Y;
                                    // Reversed pipes take the end vertex and the end depth, then
                                    // swap their numbers so BenExpNum names this well.
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.EndDepth.Value;

                                    //端点交换
                                    string strTemp = entPipePline.BenExpNum;
                                    entPipePline.BenExpNum = entPipePline.EndExpNum;
                                    entPipePline.EndExpNum = strTemp;
                                }
                                entPipePline.Length = line.Length;
                                entPipePline.Angle = angle;

                                //3.2 按方向排序
                                if (angle < 0)
                                {
                                    // Reversed directions such as −2.6416 become 3.6416 so all
                                    // keys lie in 0 to 2π.
                                    angle = 2 * Math.PI - Math.Abs(angle);
                                }

                                // Equal directions are separated by 0.0001 steps so no pipe is
                                // lost from the SortedList.
                                while (emAngleEntPipeline.ContainsKey(angle))
                                    angle += 0.0001;

                                emAngleEntPipeline.Add(angle, entPipePline);

                                line.Dispose();
                            }

                            //4 绘制变径、排放口的管径信息
                            bool haveExBt = false;
                            // Size labels for GCPL006/PSK blocks are built as in CheQi_Ps: a
                            // width-by-height or D-prefixed size above, the pipe's height below,
                            // placed by the eight-direction search at 3.5.
                            if (blockRef.Name.ToUpper() == "GCPL006" || blockRef.Name.ToUpper() == "PSK")
                            {
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    EntPipePline entPipeLine = emAngleEntPipeline[emAngleEntPipeline.Keys[n]];
                                    double dis = 3.5;
                                    string strCd = "";

                                    if (entPipeLine.D_S.ToUpper().Contains("X"))
                                    {
                                        double w = entPipeLine.Width;
                                        double h = entPipeLine.Height;

                                        if (w > 0 && h > 0)
                                        {
                                            strCd = w.ToString("0.00") + "X" + h.ToString("0.00");
                                        }
                                    }
                                    else
                                    {
                                        if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                        {
                                            strCd = "D" + entPipeLine.D_S.Trim();
                                        }
                                    }

                                    if (strCd.Length > 0 && entPipeLine.NoteH > 0)
                                    {
                                        double length = CADFunction.GetStringLenght(strCd, doubleH, textStyleId, 0.8);

                                        Point2d ptMid = new Point2d();
                                        Point2d ptEnd = new Point2d();

                                        // Last free direction wins, as in every eight-direction
                                        // search in this class.
                                        for (int i = 1; i <= 8; i++)
                                        {
                                            double angle1 = (double)i * 2 * Math.PI / 8.0;

                                            Point2d ptMidTemp = new Point2d(ptSta.X + dis * Math.Cos(angle1), ptSta.Y + dis * Math.Sin(angle1));
                                            Point2d ptEndTemp = new Point2d(ptMidTemp.X + length, ptMidTemp.Y);

                                            Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                            Point3d j2Point2 = new Point3d(ptMidTemp.X + length, ptMidTemp.Y + 1.25, 0);

                                            if (angle1 > Math.PI / 2 && angle1 < Math.PI * 3 / 2)
                                            {
                                                j2Point2 = new Point3d(ptMidTemp.X - length, ptMidTemp.Y + 1.25, 0);
                                                ptEndTemp = new Point2d(ptMidTemp.X - length, ptMidTemp.Y);
                                            }

                                            if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                            {
                                                ptMid = ptMidTemp;
                                                ptEnd = ptEndTemp;
                                            }
                                        }

                                        // Zero ptMid or ptEnd stands for no free direction and
                                        // triggers the 5.25 fallback at 45°.
                                        if (ptMid.X == 0 && ptMid.Y == 0)
                                        {
                                            ptMid = new Point2d(ptSta.X + dis * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + dis * 1.5 * Math.Sin(3.1415926 / 4));
                                        }
                                        if (ptEnd.X == 0 && ptEnd.Y == 0)
                                        {
                                            ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                        }

                                        methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "PFK" + n.ToString("0000"), entPipePoint.ExpNum, strCd, entPipeLine.NoteH.ToString("0.00"), 7, doubleH);
                                        haveExBt = true;
                                    }
                                }
                            }

                            //5 绘制管线管底信息
                            if (!haveExBt)
                            {
                                double notH = 0.0;
                                double offsetAngle = 0.0;
                                // offsetAngle seed from the wrap gap between last and first key,
                                // taken when the well has no bed height or both extreme pipes
                                // share a height.
                                if (emAngleEntPipeline.Count > 0 && (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1]].NoteH, 2) == Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[0]].NoteH, 2)))
                                {
                                    if (Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0]) / 2 > Math.PI / 2)
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 4;
                                    else
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 2;
                                }

                                List<double> listH = new List<double>();
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    double defAgl = emAngleEntPipeline.Keys[n];
                                    EntPipePline entPipeLine = emAngleEntPipeline[defAgl];

                                    notH = entPipeLine.NoteH;
                                    if (entPipeLine.NoteX == null || entPipeLine.NoteY == null)
                                        continue;
                                    Point3d ptNote = new Point3d(entPipeLine.NoteX.Value, entPipeLine.NoteY.Value, 0);

                                    //判断是否可以插值
                                    if (!Com.ComApplication.IsPsCheQiAllText)
                                    {
                                        bool isHas = false;
                                        // Heights within 0.0001 of an already labelled one are
                                        // skipped unless IsPsCheQiAllText is on.
                                        foreach (double hTemp in listH)
                                        {
                                            if (Math.Abs(hTemp - notH) < 0.0001)
                                            {
                                                isHas = true;
                                                break;
                                            }
                                        }
                                        if (isHas)
                                            continue;
                                    }

                                    double dblAngle = 0;

                                    // Half or quarter of the gap to the next key, or of the wrap
                                    // gap for the last pipe, exactly as in CheQi_Ps.
                                    if (n + 1 < emAngleEntPipeline.Keys.Count)
                                    {
                                        if ((emAngleEntPipeline.Keys[n + 1] - defAgl) / 2 > (Math.PI / 2))
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 4;
                                        else
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 2;
                                    }
                                    else
                                    {
                                        if (emAngleEntPipeline.Keys.Count == 1)
                                            dblAngle = 0;
                                        else
                                        {
                                            if ((Math.Abs(defAgl - emAngleEntPipeline.Keys[0]) / 2) > Math.PI / 2)
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 4;
                                            else
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 2;
                                        }
                                    }

                                    // A pending offset larger than this pipe's own turn swings the
                                    // label backwards and is then cleared.
                                    if (offsetAngle > dblAngle) //本点和上一个点角度不够，说明方向冲突
                                    {
                                        dblAngle = -offsetAngle;
                                        offsetAngle = 0.0;
                                    }

                                    defAgl += dblAngle;

                                    // A lone pipe ends up a quarter turn clockwise from its
                                    // direction after the −π offset and this +π/2.
                                    if (emAngleEntPipeline.Keys.Count == 1)
                                        defAgl += Math.PI / 2;

                                    //过滤：井底一致或管线过短时不写
                                    if (!Com.ComApplication.IsPsCheQiAllText && (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || (emAngleEntPipeline.Keys.Count > 1 && entPipeLine.Length < 4)))
                                    {
                                        // Skipped pipes hand their turn to the next; the skip
                                        // tests use length 4 and honour IsPsCheQiAllText.
                                        offsetAngle = dblAngle;
                                        continue;
                                    }

                                    double strigTextLen = CADFunction.GetStringLenght(notH.ToString("0.00"), doubleH, textStyleId, 0.8) + 0.5;

                                    Point2d na = new Point2d(ptNote.X + 0.5 * Math.Cos(entPipeLine.Angle), ptNote.Y + 0.5 * Math.Sin(entPipeLine.Angle));
                                    Point2d ptMid = new Point2d();
                                    Point2d ptEnd = new Point2d();
                                    double startDis = 1.5;
                                    // Shelf starts at 1.5, 2.0, 2.5 and 3.0 along defAgl, first
                                    // free one taken, fallback at 3.0.
                                    for (int m = 0; m < 4; m++)
                                    {
                                        Point2d ptMidTemp = new Point2d(ptNote.X + (startDis + 0.5 * m) * Math.Cos(defAgl), ptNote.Y + (startDis + 0.5 * m) * Math.Sin(defAgl));
                                        Point2d ptEndTemp = new Point2d(ptMidTemp.X + strigTextLen, ptMidTemp.Y);

                                        if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                        {
                                            ptEndTemp = new Point2d(ptMidTemp.X - strigTextLen, ptMidTemp.Y);
                                        }

                                        Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y, 0);
                                        Point3d j2Point2 = new Point3d(ptEndTemp.X, ptEndTemp.Y + 1.25, 0);

                                        if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                        {
                                            ptMid = ptMidTemp;
                                            ptEnd = ptEndTemp;
                                            break;
                                        }
                                    }

                                    if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                    {
                                        ptMid = new Point2d(ptNote.X + startDis * 2 * Math.Cos(defAgl), ptNote.Y + startDis * 2 * Math.Sin(defAgl));
                                        ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                        if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                        {
                                            ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                        }
                                    }

                                    // Same group suffix, texts and colour as the pipe labels of
                                    // CheQi_Ps.
                                    methodPsCheQiSub(na, ptMid, ptEnd, "GD" + n.ToString("0000"), entPipeLine.BenExpNum + "-" + entPipeLine.EndExpNum, notH.ToString("0.00"), "", 2, doubleH);

                                    listH.Add(notH);
                                }
                            }
                        }

                        //6 绘制井底信息
                        #region 绘制井底信息
                        if (surfH_W > 0 && entPipePoint.WellDepth != null && entPipePoint.WellDepth.Value > 0)
                        {
                            // Well label at radius 3 when surface Z is above zero and the depth is
                            // positive, regardless of Subsid.
                            double radiu = 3.0;
                            //计算文字的长度
                            double dd = CADFunction.GetStringLenght(surfH_W.ToString("0.00"), doubleH, textStyleId, 1.0);

                            Point2d ptMid = new Point2d();
                            Point2d ptEnd = new Point2d();

                            for (int i = 1; i <= 8; i++)
                            {
                                double angle = (double)i * 2 * Math.PI / 8.0;

                                Point2d ptMidTemp = new Point2d(ptSta.X + radiu * Math.Cos(angle), ptSta.Y + radiu * Math.Sin(angle));
                                Point2d ptEndTemp = new Point2d(ptMidTemp.X + dd, ptMidTemp.Y);

                                Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                Point3d j2Point2 = new Point3d(ptMidTemp.X + dd, ptMidTemp.Y + 1.25, 0);

                                if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
                                {
                                    j2Point2 = new Point3d(ptMidTemp.X - dd, ptMidTemp.Y + 1.25, 0);
                                    ptEndTemp = new Point2d(ptMidTemp.X - dd, ptMidTemp.Y);
                                }

                                if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                {
                                    ptMid = ptMidTemp;
                                    ptEnd = ptEndTemp;
                                }
                            }

                            if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                            {
                                ptMid = new Point2d(ptSta.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                ptEnd = new Point2d(ptMid.X + dd, ptMid.Y);
                            }

                            methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "JD" + blockObjId.ToString(), entPipePoint.ExpNum, surfH_W.ToString("0.00"), bedH_W.ToString("0.00"), 3, doubleH);

                        }

                        #endregion
                    }

                    // Commit point for every label drawn by the nested transactions during this
                    // run.
                    acTrans.Commit();
                }
            }
        }


        /// <summary>
        /// 绘制排水管检查井管线信息(针对多管线井)
        /// </summary>
        public void CheQi_Ps_Dm_Gd()
        {
            //获取到当前文档的的指针
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Labels wells from heights carried by the pipes rather than from geometry. Pass one
            // gathers well-like points and, per well number, every pipe-end bottom height; pass
            // two draws one label per well with its Z above and the lowest connected pipe bottom
            // below. No zoom or line search is involved.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                PromptDoubleResult result = aed.GetDouble("\n请输入字体高度");

                if (result.Status != PromptStatus.OK)
                    return;

                double doubleH = result.Value;

                // Block references and lines come in one selection, on the pipe layers of
                // PsLineLayerFilter plus any layer containing P.
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert,Line"),
                    new TypedValue((int)DxfCode.LayerName,PsLineLayerFilter + ",*P*"),
                    };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);

                if (psr.Status != PromptStatus.OK)
                    return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Wells are collected first and labelled only after every line has been read,
                    // so the order in which entities were selected does not matter.
                    List<EntPipePoint> listEntPipePoint = new List<EntPipePoint>();
                    // Maps an upper-cased well number to every bottom height (surface minus depth)
                    // recorded for a pipe end carrying that number.
                    Dictionary<string, List<double>> dicLineH = new Dictionary<string, List<double>>();

                    foreach (ObjectId id in psr.Value.GetObjectIds())
                    {
                        Entity entity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                        if (entity is BlockReference)
                        {
                            BlockReference blockRef = entity as BlockReference;
                            // Any exception while converting or reading a point leaves that block
                            // out without stopping the command.
                            try
                            {
                                EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);
                                // Only points whose Subsid contains 井, 闸, 池 or 篦 are kept for
                                // labelling.
                                if (entPipePoint.Subsid.Contains("井") || entPipePoint.Subsid.Contains("闸") || entPipePoint.Subsid.Contains("池") || entPipePoint.Subsid.Contains("篦"))
                                {
                                    listEntPipePoint.Add(entPipePoint);
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                        }
                        if (entity is Line)
                        {
                            Line line = entity as Line;
                            try
                            {
                                // Each pipe adds its start bottom under BenExpNum and its end
                                // bottom under EndExpNum: BenSurf_H 12.50 with BenDepth 1.80 adds
                                // 10.70. If reading the end fails after the start was added, the
                                // start value stays and the exception is swallowed.
                                EntPipePline entPipePline = cadPipePline.GetPipePlineEntity(line);
                                string strBenNum = entPipePline.BenExpNum.ToUpper();
                                if (dicLineH.ContainsKey(strBenNum))
                                {
                                    List<double> listHValue2 = dicLineH[strBenNum];
                                    listHValue2.Add(entPipePline.BenSurf_H.Value - entPipePline.BenDepth.Value);
                                }
                                else
                                {
                                    List<double> listHValue = new List<double>();
                                    listHValue.Add(entPipePline.BenSurf_H.Value - entPipePline.BenDepth.Value);
                                    dicLineH.Add(strBenNum, listHValue);
                                }

                                // 终点
                                string strEndNum = entPipePline.EndExpNum.ToUpper();
                                if (dicLineH.ContainsKey(strEndNum))
                                {
                                    List<double> listHValue2 = dicLineH[strEndNum];
                                    listHValue2.Add(entPipePline.EndSurf_H.Value - entPipePline.EndDepth.Value);
                                }
                                else
                                {
                                    List<double> listHValue = new List<double>();
                                    listHValue.Add(entPipePline.EndSurf_H.Value - entPipePline.EndDepth.Value);
                                    dicLineH.Add(strEndNum, listHValue);
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                        }
                    }

                    foreach (EntPipePoint entPipePoint in listEntPipePoint)
                    {
                        string strNumPoint = entPipePoint.ExpNum.ToUpper();
                        // Wells with an empty number, or with no pipe end carrying their number,
                        // get no label; keys are upper-cased on both sides, so the match ignores
                        // letter case.
                        if (!string.IsNullOrEmpty(strNumPoint) && dicLineH.ContainsKey(strNumPoint))
                        {
                            // A point with X or Y equal to zero is passed over.
                            if (entPipePoint.X != 0 && entPipePoint.Y != 0)
                            {
                                double HValuePoint = entPipePoint.Z.Value;
                                // Lowest bottom height among all pipe ends at the well: ends
                                // recorded as 10.70, 9.85 and 10.20 give 9.85.
                                double HValueLineMin = dicLineH[strNumPoint].Min();
                                double radiu = 3.0;

                                //计算文字的长度
                                double strigTextLen = CADFunction.GetStringLenght(HValuePoint.ToString("0.00"), doubleH, textStyleId, 1.0);

                                Point2d ptMid = new Point2d();
                                Point2d ptEnd = new Point2d();

                                // The label's drawing X comes from the entity's Y value and its
                                // drawing Y from the entity's X value; the block's insertion point
                                // is not used.
                                double pointX = entPipePoint.Y.Value;
                                double pointY = entPipePoint.X.Value;
                                double pointZ = entPipePoint.Z.Value;
                                Point3d ptNote = new Point3d(pointX, pointY, pointZ);

                                // Same eight-direction search at radius 3 as the well labels of
                                // CheQi_Ps, last free direction winning, with the 4.5 fallback at
                                // 45°.
                                for (int i = 1; i <= 8; i++)
                                {
                                    double angle = (double)i * 2 * Math.PI / 8.0;

                                    Point2d na = new Point2d(ptNote.X + radiu * Math.Cos(angle), ptNote.Y + radiu * Math.Sin(angle));
                                    Point2d nb = new Point2d(na.X + strigTextLen, na.Y);

                                    Point3d j2Point1 = new Point3d(na.X, na.Y - 1.25, 0);
                                    Point3d j2Point2 = new Point3d(na.X + strigTextLen, na.Y + 1.25, 0);

                                    if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
                                    {
                                        j2Point2 = new Point3d(na.X - strigTextLen, na.Y + 1.25, 0);
                                        nb = new Point2d(na.X - strigTextLen, na.Y);
                                    }

                                    if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                    {
                                        ptMid = na;
                                        ptEnd = nb;
                                    }
                                }

                                if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                {
                                    ptMid = new Point2d(ptNote.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptNote.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                    ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                }

                                // ACI 256 is ByLayer, so the label takes its layer's colour; group
                                // suffix GD plus the point entity's Id.
                                methodPsCheQiSub(new Point2d(ptNote.X, ptNote.Y), ptMid, ptEnd, "GD" + entPipePoint.Id.ToString(), entPipePoint.ExpNum, HValuePoint.ToString("0.00"), HValueLineMin.ToString("0.00"), 256, doubleH);
                            }
                        }
                    }

                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 绘制弯头、三通信息
        /// </summary>
        public void TCCheQi_Ps()
        {
            //获取到当前文档的的指针
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Marks points and lines whose Remark contains 推测: a point gets a label with that word
            // as upper text, and a Line gets a constant-width polyline overlay on the same layer.
            Database db =HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                PromptDoubleResult r = aed.GetDouble("\n请输入字体高度");
                if (r.Status != PromptStatus.OK)
                    return;

                //设置正文字高
                string currentTextStyle = "";
                double doubleH = r.Value;

                // *Line matches every DXF type name ending in LINE, but only BlockReference and
                // Line are handled below; lightweight polylines and other matches pass through
                // untouched.
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert,*Line"),
                    new TypedValue((int)DxfCode.LayerName, "P*,Y*,W*,H*,J*,R*,M*,L*,X*,D*,T*,S*,B*,G*,N*")
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);
                if (psr.Status != PromptStatus.OK)
                    return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in psr.Value.GetObjectIds())
                    {
                        Entity entity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                        if (entity is BlockReference)
                        {
                            BlockReference blockRef = entity as BlockReference;

                            Point3d ptSta = blockRef.Position;

                            EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);

                            // Only the Remark decides; no Subsid or layer check is made before
                            // labelling the point.
                            if (entPipePoint.Remark.Contains("推测"))
                            {
                                double radiu = 3.0;

                                //计算文字的长度
                                double TextLen = CADFunction.GetStringLenght("推测", doubleH, textStyleId, 1.0);

                                Point2d ptMid = new Point2d();
                                Point2d ptEnd = new Point2d();

                                // Eight directions at radius 3 with the last free one winning and
                                // the 4.5 fallback at 45°, the same placement as the well labels.
                                for (int i = 1; i <= 8; i++)
                                {
                                    double angle = (double)i * 2 * Math.PI / 8.0;

                                    Point2d ptMidTemp = new Point2d(ptSta.X + radiu * Math.Cos(angle), ptSta.Y + radiu * Math.Sin(angle));
                                    Point2d ptEndTemp = new Point2d(ptMidTemp.X + TextLen, ptMidTemp.Y);

                                    Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                    Point3d j2Point2 = new Point3d(ptMidTemp.X + TextLen, ptMidTemp.Y + 1.25, 0);

                                    if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
                                    {
                                        j2Point2 = new Point3d(ptMidTemp.X - TextLen, ptMidTemp.Y + 1.25, 0);
                                        ptEndTemp = new Point2d(ptMidTemp.X - TextLen, ptMidTemp.Y);
                                    }

                                    if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                    {
                                        ptMid = ptMidTemp;
                                        ptEnd = ptEndTemp;
                                    }
                                }

                                if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                {
                                    ptMid = new Point2d(ptSta.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                    ptEnd = new Point2d(ptMid.X + TextLen, ptMid.Y);
                                }

                                // No lower text; ACI 1; group suffix JD plus the ObjectId text.
                                methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "JD" + id.ToString(), entPipePoint.ExpNum, "推测", "", 1, doubleH);
                            }
                        }
                        else if (entity is Line)
                        {
                            Line line = entity as Line;

                            EntPipePline entPipePline = cadPipePline.GetPipePlineEntity((Line)entity);

                            if (entPipePline.Remark.Contains("推测"))
                            {
                                BlockTable bt = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                // Model space is opened for write only when an overlay is actually
                                // needed.
                                BlockTableRecord model = (BlockTableRecord)acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                                // Two vertices at the line's ends, each with start and end width
                                // 2, give a constant-width band along the pipe; the source line
                                // itself is not changed.
                                Polyline polyLineTemp = new Polyline();
                                polyLineTemp.AddVertexAt(0, new Point2d(line.StartPoint.X, line.StartPoint.Y), 0, 2, 2);
                                polyLineTemp.AddVertexAt(1, new Point2d(line.EndPoint.X, line.EndPoint.Y), 0, 2, 2);

                                // The overlay shares the source line's layer.
                                polyLineTemp.LayerId = entity.LayerId;

                                model.AppendEntity(polyLineTemp);
                                acTrans.AddNewlyCreatedDBObject(polyLineTemp, true);
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
        }



        /// <summary>
        /// 绘制雨水管检查井信息(读出库方式)
        /// </summary>
        public void CheQi_Ps_SZ2(Dictionary<string, string[]> dicGxGD = null, Dictionary<string, string[]> dicGxJD = null, Dictionary<string, string[]> dicGPFK = null)
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Variant of CheQi_Ps with no height prompt, drawing at text height 0.7 and width
            // factor 0.9. When a dictionary from GetGxJDFromMdb holds an entry for an outlet, a
            // pipe or a well, its stored shelf start and end or direction replace the free-space
            // search; called with nulls it searches like the other commands.
            Database db = HostApplicationServices.WorkingDatabase;

            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Layers containing P anywhere, plus the listed names, qualify.
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.LayerName, "*P*,雨水口,变径,泵站,排放口,窨井,窖井,排水闸,弯头,监测点,管线点,拍门,三通,雨水篦")//图层过滤
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);
                if (psr.Status != PromptStatus.OK)
                    return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        BlockReference blockRef = acTrans.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;

                        // Blocks named GXD draw only width-by-height pipes in step 5; blocks named
                        // LGD are skipped entirely, both tests case-insensitive.
                        bool isGxd = false;
                        if (blockRef.Name.ToUpper().Equals("GXD"))
                        {
                            isGxd = true;
                        }

                        if (blockRef.Name.ToUpper().Equals("LGD"))
                        {
                            continue;
                        }

                        Point3d ptSta = blockRef.Position;

                        EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);

                        //1、将视口范围缩小为标注查询半径2倍，在进行查询，保证整个环的完整性和唯一性

                        CADViewTable.ZoomWindow(
                            new Point3d(ptSta.X - 15, ptSta.Y - 15, 0),
                            new Point3d(ptSta.X + 15, ptSta.Y + 15, 0));


                        //2、获取标注信息
                        double surfH_W = ptSta.Z;
                        double bedH_W = 0.0;
                        // bedH_W comes from any positive depth, without a Subsid check.
                        if (entPipePoint.WellDepth != null && entPipePoint.WellDepth > 0)
                            bedH_W = surfH_W - entPipePoint.WellDepth.Value;

                        //3、获取连接线
                        Point3d ptUp = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X + 0.5, ptSta.Y + 0.5, 0);
                        Point3d ptDn = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X - 0.5, ptSta.Y - 0.5, 0);

                        // Old-style polylines are not in this filter, unlike CheQi_Ps; Line is the
                        // only type used in any case.
                        TypedValue[] tvsLine = new TypedValue[]{
                            new TypedValue((int)DxfCode.Start, "Line,LWPOLYLINE"),
                            new TypedValue((int)DxfCode.LayerName, PsLineLayerFilter),//图层过滤
                           };
                        SelectionFilter sfLine = new SelectionFilter(tvsLine);
                        PromptSelectionResult psrLine = aed.SelectCrossingWindow(ptUp, ptDn, sfLine);

                        if (psrLine.Status == PromptStatus.OK)
                        {
                            double angle = 0.0;
                            List<double> listAngle = new List<double>();
                            // Pipes keyed by outward direction as in CheQi_Ps; the key order
                            // decides which gap each label is aimed into.
                            SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                            foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                            {
                                Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                                EntPipePline entPipePline = null;
                                Line line = new Line();
                                if (entLine is Line)
                                {
                                    line = (Line)entLine;
                                    entPipePline = cadPipePline.GetPipePlineEntity(line);
                                }
                                else
                                    continue;

                                //3.1 获取连接线的朝向
                                if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.BenExpNum.ToUpper()))
                                {
                                    //a端作为起始端
                                    angle = Math.Round(line.Angle, 4);
                                    entPipePline.NoteX = line.StartPoint.X;
                                    entPipePline.NoteY = line.StartPoint.Y;
                                    // Start at this well: line angle, start vertex, block Z minus
                                    // start depth.
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.BenDepth.Value;
                                }
                                else if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.EndExpNum.ToUpper()))
                                {
                                    //b端作为基础端
                                    angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                    // End at this well: angle reversed by π, end vertex, block Z
                                    // minus end depth, numbers swapped.
                                    entPipePline.NoteX = line.EndPoint.X;
                                    entPipePline.NoteY = line.EndPoint.Y;
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.EndDepth.Value;

                                    //端点交换
                                    string strTemp = entPipePline.BenExpNum;
                                    entPipePline.BenExpNum = entPipePline.EndExpNum;
                                    entPipePline.EndExpNum = strTemp;
                                }
                                entPipePline.Length = line.Length;
                                entPipePline.Angle = angle;

                                //3.2 按方向排序
                                if (angle < 0)
                                {
                                    angle = 2 * Math.PI - Math.Abs(angle);
                                }

                                // Equal directions separated by 0.0001 so each pipe keeps its
                                // entry.
                                while (emAngleEntPipeline.ContainsKey(angle))
                                    angle += 0.0001;

                                emAngleEntPipeline.Add(angle, entPipePline);

                                line.Dispose();
                            }

                            //4 绘制检查井管径信息
                            bool haveExBt = false;
                            // Size labels on GCPL006/PSK blocks, built from D_S as in CheQi_Ps.
                            if (blockRef.Name.ToUpper() == "GCPL006" || blockRef.Name.ToUpper() == "PSK")
                            {
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    EntPipePline entPipeLine = emAngleEntPipeline[emAngleEntPipeline.Keys[n]];
                                    double dis = 3.5;
                                    string strCd = "";

                                    if (entPipeLine.D_S.ToUpper().Contains("X"))
                                    {
                                        double w = entPipeLine.Width;
                                        double h = entPipeLine.Height;

                                        if (w > 0 && h > 0)
                                        {
                                            strCd = w.ToString("0.00") + "X" + h.ToString("0.00");
                                        }
                                    }
                                    else
                                    {
                                        if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                        {
                                            strCd = "D" + entPipeLine.D_S.Trim();
                                        }
                                    }

                                    if (strCd.Length > 0 && entPipeLine.NoteH > 0)
                                    {
                                        // The shelf length is measured at height 1.0 and width
                                        // factor 0.8, not at the 0.7 and 0.9 used to draw the
                                        // text.
                                        double length = CADFunction.GetStringLenght(strCd, 1.0, textStyleId, 0.8) + 1.0; //加1米

                                        Point2d ptMid = new Point2d();
                                        Point2d ptEnd = new Point2d();

                                        //绘制排放口
                                        if (dicGPFK != null && dicGPFK.ContainsKey(entPipePoint.ExpNum.Trim()))
                                        {
                                            // Stored outlet entry, keyed by the trimmed well
                                            // number. Items 2 and 3 are the shelf start;
                                            // GetGxJDFromMdb puts the stored PsCheQiY there as X
                                            // and PsCheQiX as Y, undoing the swap
                                            // ReadCheQiLineToMdb made.
                                            string[] strPosArry = dicGPFK[entPipePoint.ExpNum.Trim()];

                                            ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));

                                            // A numeric fifth item means items 4 and 5 are an
                                            // explicit shelf end. Otherwise, in a five-item array,
                                            // 左 runs the shelf left and 右 right by the measured
                                            // length; any other word runs it away from the well,
                                            // right when the start lies right of the insertion
                                            // point. Arrays built by GetGxJDFromMdb always have
                                            // five items, the direction last.
                                            if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                            {
                                                ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                            }
                                            else
                                            {
                                                if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                                {
                                                    ptEnd = new Point2d(ptMid.X - length, ptMid.Y);
                                                }
                                                else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                                {

                                                    ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                                }
                                                else
                                                {
                                                    if (ptMid.X > ptSta.X)
                                                    {
                                                        ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                                    }
                                                    else
                                                    {
                                                        ptEnd = new Point2d(ptMid.X - length, ptMid.Y);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No stored entry: the usual eight-direction search at
                                            // radius 3.5 with the 5.25 fallback at 45°.
                                            for (int i = 1; i <= 8; i++)
                                            {
                                                double angle1 = (double)i * 2 * Math.PI / 8.0;

                                                Point2d ptMid1 = new Point2d(ptSta.X + dis * Math.Cos(angle1), ptSta.Y + dis * Math.Sin(angle1));
                                                Point2d ptEnd1 = new Point2d(ptMid1.X + length, ptMid1.Y);

                                                Point3d j2Point1 = new Point3d(ptMid1.X, ptMid1.Y - 1.25, 0);
                                                Point3d j2Point2 = new Point3d(ptMid1.X + length, ptMid1.Y + 1.25, 0);

                                                if (angle1 > Math.PI / 2 && angle1 < Math.PI * 3 / 2)
                                                {
                                                    j2Point2 = new Point3d(ptMid1.X - length, ptMid1.Y + 1.25, 0);
                                                    ptEnd1 = new Point2d(ptMid1.X - length, ptMid1.Y);
                                                }

                                                if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                                {
                                                    ptMid = ptMid1;
                                                    ptEnd = ptEnd1;
                                                }
                                            }

                                            if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                            {
                                                ptMid = new Point2d(ptSta.X + dis * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + dis * 1.5 * Math.Sin(3.1415926 / 4));
                                                ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                            }
                                        }

                                        // Drawn through the ten-argument overload at height 0.7
                                        // and width factor 0.9, ACI 7.
                                        methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "PFK" + n.ToString("0000"), entPipePoint.ExpNum, strCd, entPipeLine.NoteH.ToString("0.00"), 7, 0.7, 0.9);
                                        haveExBt = true;
                                    }
                                }
                            }

                            //5 绘制管线管底信息
                            #region
                            if (!haveExBt)
                            {
                                // notH is 0.0 here, so the seed test first checks for a bed height
                                // rounding to 0.00.
                                double notH = 0.0;
                                double offsetAngle = 0.0;
                                if (emAngleEntPipeline.Count > 0 && (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1]].NoteH, 2) == Math.Round(emAngleEntPipeline[emAngleEntPipeline.Keys[0]].NoteH, 2)))
                                {
                                    if (Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0]) / 2 > Math.PI / 2)
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 4;
                                    else
                                        offsetAngle = (2 * Math.PI - Math.Abs(emAngleEntPipeline.Keys[emAngleEntPipeline.Keys.Count - 1] - emAngleEntPipeline.Keys[0])) / 2;
                                }

                                List<double> listH = new List<double>();

                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    double defAgl = emAngleEntPipeline.Keys[n];
                                    EntPipePline entPipeLine = emAngleEntPipeline[defAgl];
                                    notH = entPipeLine.NoteH;

                                    if (entPipeLine.NoteX == null || entPipeLine.NoteY == null)
                                        continue;
                                    Point3d ptNote = new Point3d(entPipeLine.NoteX.Value, entPipeLine.NoteY.Value, 0);

                                    // This check runs before the duplicate test, so a skipped pipe
                                    // at a GXD block never enters listH.
                                    if (isGxd && !entPipeLine.D_S.ToUpper().Contains("X"))  // 雨水口信息不需写
                                        continue;

                                    //判断是否可以插值
                                    bool isHas = false;
                                    // Heights are compared exactly here, and the check always
                                    // applies; this method does not read IsPsCheQiAllText.
                                    foreach (double hTemp in listH)
                                    {
                                        if (hTemp == notH)
                                        {
                                            isHas = true;
                                            break;
                                        }
                                    }
                                    if (isHas)
                                        continue;

                                    double dblAngle = 0;
                                    // Half or quarter of the gap to the next key, the same rule as
                                    // CheQi_Ps.
                                    if (n + 1 < emAngleEntPipeline.Keys.Count)
                                    {
                                        if ((emAngleEntPipeline.Keys[n + 1] - defAgl) / 2 > (Math.PI / 2))
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 4;
                                        else
                                            dblAngle = (emAngleEntPipeline.Keys[n + 1] - defAgl) / 2;
                                    }
                                    else
                                    {
                                        if (emAngleEntPipeline.Keys.Count == 1)
                                            dblAngle = 0;
                                        else
                                        {
                                            if ((Math.Abs(defAgl - emAngleEntPipeline.Keys[0]) / 2) > Math.PI / 2)
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 4;
                                            else
                                                dblAngle = (2 * Math.PI - Math.Abs(defAgl - emAngleEntPipeline.Keys[0])) / 2;
                                        }
                                    }

                                    // A pending offset larger than this pipe's own turn swings the
                                    // label backwards by that offset and is cleared.
                                    if (offsetAngle > dblAngle) //本点和上一个点角度不够，说明方向冲突
                                    {
                                        dblAngle = -offsetAngle;
                                        offsetAngle = 0.0;
                                    }

                                    defAgl += dblAngle;

                                    // A lone pipe ends a quarter turn clockwise from its
                                    // direction, as in CheQi_Ps.
                                    if (emAngleEntPipeline.Keys.Count == 1)
                                        defAgl += Math.PI / 2;

                                    //过滤：井底一致或管线过短时不写
                                    if (Math.Round(bedH_W, 2) == Math.Round(notH, 2) || (emAngleEntPipeline.Keys.Count > 1 && entPipeLine.Length < 2))
                                    {
                                        // The skip test uses length 2 instead of 4 and applies
                                        // regardless of IsPsCheQiAllText; a skipped pipe still
                                        // hands its turn to the next.
                                        offsetAngle = dblAngle;
                                        continue;
                                    }

                                    //计算字符长度
                                    string zijin = "";
                                    // Size text for the upper line: with X in D_S, width and
                                    // height with one decimal, or two when the hundredths digit is
                                    // non-zero, so 1.5 and 1.25 give 1.5X1.25. A numeric D_S such
                                    // as 600 gives D600; anything else leaves the upper line
                                    // empty.
                                    if (entPipeLine.D_S.ToUpper().Contains("X"))
                                    {
                                        double widh = entPipeLine.Width;
                                        double hight = entPipeLine.Height;

                                        if (widh > 0 && hight > 0)
                                        {

                                            string _widh = widh.ToString("0.0");
                                            // widh * 100 % 10 picks out the hundredths digit: 1.25
                                            // gives 125 % 10 = 5, so two decimals are kept, while
                                            // 1.5 gives 150 % 10 = 0 and one decimal.
                                            if (widh * 100 % 10 != 0) _widh = widh.ToString("0.00");

                                            string _hight = hight.ToString("0.0");
                                            if (hight * 100 % 10 != 0) _hight = hight.ToString("0.00");

                                            zijin = _widh + "X" + _hight;
                                        }
                                    }
                                    else
                                    {
                                        if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                        {
                                            zijin = "D" + entPipeLine.D_S.Trim();
                                        }
                                    }

                                    // The shelf fits the longer of the two texts by character
                                    // count: height 12.34 (5 characters) against size 1.5X1.25 (8)
                                    // measures the size text. Both are measured at 0.7 and 0.9,
                                    // plus 0.5.
                                    double strigTextLen = CADFunction.GetStringLenght(notH.ToString("0.00"), 0.7, textStyleId, 0.9) + 0.5;

                                    if (!string.IsNullOrEmpty(zijin) && zijin.Length > notH.ToString("0.00").Length)
                                        strigTextLen = CADFunction.GetStringLenght(zijin, 0.7, textStyleId, 0.9) + 0.5;

                                    Point2d ptMid = new Point2d();
                                    Point2d ptEnd = new Point2d();
                                    // The leader start lies 0.5 along the pipe from its note
                                    // point, as in CheQi_Ps.
                                    Point2d na = new Point2d(ptNote.X + 0.5 * Math.Cos(entPipeLine.Angle), ptNote.Y + 0.5 * Math.Sin(entPipeLine.Angle));
                                    // Key into dicGxGD: trimmed well number, dash, trimmed far-end
                                    // number, the same Ben-End order ReadCheQiLineToMdb parses out
                                    // of stored labels.
                                    string strKey = entPipeLine.BenExpNum.Trim() + "-" + entPipeLine.EndExpNum.Trim();

                                    if (dicGxGD != null && dicGxGD.ContainsKey(strKey))
                                    {
                                        // Stored pipe entry, read like outlet entries: items 2 and
                                        // 3 the start, then an explicit end or a direction word.
                                        string[] strPosArry = dicGxGD[strKey];
                                        ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));
                                        ptEnd = new Point2d();
                                        if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                        {
                                            ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                        }
                                        else
                                        {
                                            if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                            {
                                                ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                            }
                                            else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                            {
                                                ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                            }
                                            else
                                            {
                                                if (ptMid.X > ptSta.X)
                                                {
                                                    ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                                }
                                                else
                                                {
                                                    ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No stored entry: the four-distance search along defAgl
                                        // from CheQi_Ps, first free start winning, fallback at
                                        // 3.0.
                                        double startDis = 1.5;
                                        for (int m = 0; m < 4; m++)
                                        {
                                            Point2d a = new Point2d(ptNote.X + (startDis + 0.5 * m) * Math.Cos(defAgl), ptNote.Y + (startDis + 0.5 * m) * Math.Sin(defAgl));
                                            Point2d b = new Point2d(a.X + strigTextLen, a.Y);

                                            if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                            {
                                                b = new Point2d(a.X - strigTextLen, a.Y);
                                            }

                                            Point3d j2Point1 = new Point3d(a.X, a.Y, 0);
                                            Point3d j2Point2 = new Point3d(b.X, b.Y + 1.25, 0);

                                            //添加扯旗信息
                                            if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                            {
                                                ptMid = a;
                                                ptEnd = b;
                                                break;
                                            }
                                        }

                                        if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                        {
                                            ptMid = new Point2d(ptNote.X + startDis * 2 * Math.Cos(defAgl), ptNote.Y + startDis * 2 * Math.Sin(defAgl));
                                            ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                            if (defAgl > Math.PI / 2 && defAgl < Math.PI * 3 / 2)
                                            {
                                                ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                            }
                                        }
                                    }

                                    // Upper text the size, lower text the pipe bottom height, ACI
                                    // 2; an empty size text leaves the upper line out.
                                    methodPsCheQiSub(na, ptMid, ptEnd, "GD" + n.ToString("0000"), entPipeLine.BenExpNum + "-" + entPipeLine.EndExpNum, zijin, notH.ToString("0.00"), 2, 0.7, 0.9);
                                    listH.Add(notH);

                                }
                            }
                            #endregion
                        }

                        //6 绘制井底信息
                        #region 绘制井底信息

                        if (surfH_W != 0 && entPipePoint.WellDepth != null && entPipePoint.WellDepth.Value > 0)
                        {
                            // Well label drawn when the surface Z is non-zero, so a negative
                            // surface also qualifies, and the depth is positive; the shelf adds
                            // 1.0 to the measured surface-height text.
                            double radiu = 3.0;
                            //计算文字的长度
                            double strigTextLen = CADFunction.GetStringLenght(surfH_W.ToString("0.00"), 0.7, textStyleId, 0.9) + 1.0;

                            Point2d ptMid = new Point2d();
                            Point2d ptEnd = new Point2d();

                            //获取井底高位置
                            if (dicGxJD != null && dicGxJD.ContainsKey(entPipePoint.ExpNum.Trim()))
                            {
                                // A stored entry for the trimmed well number fixes the shelf;
                                // otherwise the eight-direction search at radius 3 runs.
                                string[] strPosArry = dicGxJD[entPipePoint.ExpNum.Trim()];

                                ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));

                                if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                {
                                    ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                }
                                else
                                {
                                    if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                    {
                                        ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                    }
                                    else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                    {

                                        ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                    }
                                    else
                                    {
                                        if (ptMid.X > ptSta.X)
                                        {
                                            ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                        }
                                        else
                                        {
                                            ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Last free direction wins; the fallback goes 4.5 out at 45°.
                                for (int i = 1; i <= 8; i++)
                                {
                                    double angle1 = (double)i * 2 * Math.PI / 8.0;

                                    Point2d ptMid1 = new Point2d(ptSta.X + radiu * Math.Cos(angle1), ptSta.Y + radiu * Math.Sin(angle1));
                                    Point2d ptEnd1 = new Point2d(ptMid1.X + strigTextLen, ptMid1.Y);

                                    Point3d j2Point1 = new Point3d(ptMid1.X, ptMid1.Y - 1.25, 0);
                                    Point3d j2Point2 = new Point3d(ptMid1.X + strigTextLen, ptMid1.Y + 1.25, 0);

                                    if (angle1 > Math.PI / 2 && angle1 < Math.PI * 3 / 2)
                                    {
                                        j2Point2 = new Point3d(ptMid1.X - strigTextLen, ptMid1.Y + 1.25, 0);
                                        ptEnd1 = new Point2d(ptMid1.X - strigTextLen, ptMid1.Y);
                                    }

                                    if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                    {
                                        ptMid = ptMid1;
                                        ptEnd = ptEnd1;
                                    }
                                }

                                if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                {
                                    ptMid = new Point2d(ptSta.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                    ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                }
                            }

                            // Same naming and colour as the CheQi_Ps well label, drawn at 0.7 and
                            // 0.9.
                            methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "JD" + blockObjId.ToString(), entPipePoint.ExpNum, surfH_W.ToString("0.00"), bedH_W.ToString("0.00"), 3, 0.7, 0.9);
                        }

                        #endregion
                    }

                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// 读取数据库数据绘制扯旗
        /// </summary>
        public void CheQi_Ps_Sz2_Update_FromMdb()
        {
            // Loads stored shelf positions for pipes, wells and outlets, then redraws the
            // selection through CheQi_Ps_SZ2 so stored positions override the automatic search.
            Dictionary<string, string[]> dicGxGD = new Dictionary<string, string[]>();
            Dictionary<string, string[]> dicGxJD = new Dictionary<string, string[]>();
            Dictionary<string, string[]> dicGPFK = new Dictionary<string, string[]>();

            GetGxJDFromMdb(dicGxGD, dicGxJD, dicGPFK);
            CheQi_Ps_SZ2(dicGxGD, dicGxJD, dicGPFK);
        }

        /// <summary>
        /// 从数据库读取井底高信息
        /// </summary>
        /// <param name="dicGxGD"></param>
        /// <param name="dicGxJD"></param>
        private static void GetGxJDFromMdb(Dictionary<string, string[]> dicGxGD, Dictionary<string, string[]> dicGxJD, Dictionary<string, string[]> dicGPFK )
        {
            // Fills three caller-owned dictionaries, each mapping a key to {kind, key, X, Y,
            // direction}. A key already present is left alone, so the first record per key wins.
            DaoPipePoint daoPipePoint = new DaoPipePoint();
            // Point records carrying stored label data.
            List<EntPipePoint> listEntData1 = daoPipePoint.GetDataFromPsCheQi();

            foreach (EntPipePoint data in listEntData1)
            {
                string strExnum = data.ExpNum;
                string strFeat = data.Feature;
                string strSubi = data.Subsid;

                //排放口处理
                if (strFeat == "排放口" || strFeat == "出水口" || strFeat == "进水口" || strSubi == "排放口" || strSubi == "出水口" || strSubi == "进水口")
                {
                    // Outlet-type points, Feature or Subsid equal to 排放口, 出水口 or 进水口, go to
                    // dicGPFK once per number, and only when both stored coordinates have values.
                    if (!dicGPFK.ContainsKey(strExnum) && data.PsCheQiX != null && data.PsCheQiY != null)
                    {
                        // PsCheQiY goes to item 2 and PsCheQiX to item 3. ReadCheQiLineToMdb
                        // stores the drawing X in PsCheQiY and the drawing Y in PsCheQiX, so items
                        // 2 and 3 come back as drawing X and Y.
                        string[] str_Arr = new string[] { "排放口", strExnum, data.PsCheQiY.Value.ToString(), data.PsCheQiX.Value.ToString(), data.PsCheQiDirection };
                        dicGPFK.Add(strExnum, str_Arr);
                    }
                }
                else if (strSubi.Contains("井") || strSubi == "雨水口" || strSubi == "化粪池" || strSubi == "隔油池" || strSubi.Contains("蓖") || strSubi.Contains("篦"))
                {
                    // Well-like points, Subsid containing 井, 蓖 or 篦, or equal to 雨水口, 化粪池 or 隔油池,
                    // go to dicGxJD under the same rules.
                    if (!dicGxJD.ContainsKey(strExnum) && data.PsCheQiX != null && data.PsCheQiY != null)
                    {
                        string[] str_Arr = new string[] { "井底高", strExnum, data.PsCheQiY.Value.ToString(), data.PsCheQiX.Value.ToString(), data.PsCheQiDirection };
                        dicGxJD.Add(strExnum, str_Arr);
                    }
                }
                else
                {
                    // Every other point is ignored.
                    continue;
                }
            }

            DaoPipePline daoPipeLine = new DaoPipePline();
            // Pipe records with a stored start-side label; the key is Ben-End in the stored order.
            List<EntPipePline> listLine1 = daoPipeLine.GetDataFromBenPsCheQi();
            foreach (EntPipePline data in listLine1)
            {
                string strBenExnum = data.BenExpNum;
                string strEndExnum = data.EndExpNum;

                string strKey = strBenExnum + "-" + strEndExnum;

                // Item 2 holds PsCheQiBenY and item 3 PsCheQiBenX, the same swap as for points;
                // PsCheQiBenY must have a value.
                string[] str_Arr = new string[] { "管底高", strKey, data.PsCheQiBenY.Value.ToString(), data.PsCheQiBenX.ToString(), data.PsCheQiBenDirection };
                if (!dicGxGD.ContainsKey(strKey))
                {
                    dicGxGD.Add(strKey, str_Arr);
                }
            }

            // The second pass reads the pipes with a stored end flag and builds the reversed
            // "End-Ben" key from the end-side fields, for flags drawn at the pipe's end well.
            List<EntPipePline> listLine2 = daoPipeLine.GetDataFromEndPsCheQi();
            foreach (EntPipePline data in listLine2)
            {
                string strBenExnum = data.BenExpNum;
                string strEndExnum = data.EndExpNum;

                string strKey = strEndExnum + "-" + strBenExnum;

                string[] str_Arr = new string[] { "管底高", strKey, data.PsCheQiEndY.Value.ToString(), data.PsCheQiEndX.ToString(), data.PsCheQiEndDirection };
                // A reversed key already filled by the first pass keeps its start-side entry.
                if (!dicGxGD.ContainsKey(strKey))
                {
                    dicGxGD.Add(strKey, str_Arr);
                }
            }
        }

        /// <summary>
        /// 将CAD内图层更新为排水管线图层(流域处理井扯旗时使用)
        /// </summary>
        public void CheQi_UpdateToPsLayer()
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Moves labels drawn by methodPsCheQiSub from the shared annotation layer to one of
            // four CL_ layers, chosen from the number at the front of each label's XData
            // application name.
            Database db =HostApplicationServices.WorkingDatabase;

            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Layers requested with ACI 220, 3, 30 and 3; the ids are used only inside
                    // this transaction.
                    ObjectId lyOj = CADLayer.CreateLayer("CL_污水层", 220);
                    ObjectId lyRs = CADLayer.CreateLayer("CL_雨水层", 3);
                    ObjectId lyYR = CADLayer.CreateLayer("CL_雨污混合层", 30);
                    ObjectId lyPF = CADLayer.CreateLayer("CL_排放口", 3);

                    // Only leader polylines and single-line texts on 注记 are offered, so labels
                    // already moved to a CL_ layer are not selected again.
                    TypedValue[] tvs = new TypedValue[]{
                        new TypedValue((int)DxfCode.Start, "LWPolyline,Text"),
                        new TypedValue((int)DxfCode.LayerName, "注记")//图层过滤
                    };
                    SelectionFilter sf = new SelectionFilter(tvs);
                    PromptSelectionResult psr = aed.GetSelection(sf);

                    if (psr.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId lineObjId in psr.Value.GetObjectIds())
                        {
                            // Opened for write up front because layer and colour may change below.
                            Entity entPolyLine = acTrans.GetObject(lineObjId, OpenMode.ForWrite) as Entity;
                            ResultBuffer rb = entPolyLine.XData;

                            if (rb == null)
                                continue;

                            string XdataApp = string.Empty;

                            // The last application name in the XData is kept; labels from
                            // methodPsCheQiSub carry one.
                            ResultBufferEnumerator rbe = rb.GetEnumerator();
                            while (rbe.MoveNext())
                            {
                                TypedValue tv = rbe.Current;
                                if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                {
                                    XdataApp = tv.Value.ToString();
                                }
                            }

                            List<ObjectId> polyIds = new List<ObjectId>();
                            if (XdataApp.Length != 0)
                            {
                                string qilieType = "";
                                // The kind is read from the whole name, number included, in the
                                // order GD, JD, PFK; a number that itself contains GD classifies
                                // the label as a pipe label.
                                if (XdataApp.ToUpper().Contains("GD"))  //管底
                                {
                                    qilieType = "管底高";
                                }
                                else if (XdataApp.ToUpper().Contains("JD"))  //井底
                                {
                                    qilieType = "井底高";
                                }
                                else if (XdataApp.ToUpper().Contains("PFK"))  //排放口
                                {
                                    qilieType = "排放口";
                                }

                                // The prefix before the first & is the label's number: a well
                                // number, or Ben-End for pipe labels. A prefix of one character or
                                // less leaves the entity untouched.
                                if (XdataApp.Contains("&"))
                                {
                                    string temp = XdataApp.Trim().Substring(0, XdataApp.IndexOf("&"));
                                    if (temp != null && temp.Length > 1)
                                    {
                                        // Outlet labels (PFK) go to lyPF whatever their number;
                                        // the rest by the number's first letter: Y to lyRs, W to
                                        // lyOj, P and H to lyYR, any other letter keeps the
                                        // current layer.
                                        if (qilieType == "排放口")
                                            entPolyLine.LayerId = lyPF;
                                        else
                                        {
                                            switch (temp.ToUpper().Substring(0, 1))
                                            {
                                                case "Y": entPolyLine.LayerId = lyRs; break;
                                                case "W": entPolyLine.LayerId = lyOj; break;
                                                case "P": entPolyLine.LayerId = lyYR; break;
                                                case "H": entPolyLine.LayerId = lyYR; break;
                                                default:
                                                    break;
                                            }
                                        }
                                        // Colour becomes ByLayer (256) for every entity with a
                                        // usable prefix, even when the switch left its layer
                                        // unchanged.
                                        entPolyLine.ColorIndex = 256;
                                    }
                                }
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 扯旗生成方法
        /// </summary>
        /// <param name="ptSta"></param>
        /// <param name="ptMid"></param>
        /// <param name="ptEnd"></param>
        /// <param name="strStyleText"></param>
        /// <param name="strGXDHText"></param>
        /// <param name="strUpText"></param>
        /// <param name="strDoText"></param>
        public void methodPsCheQiSub(Point2d ptSta, Point2d ptMid, Point2d ptEnd, string strStyleText, string strGXDHText, string strUpText, string strDoText, short intColor, double TextHeight)
        {
            // Short overload: draws the same label with width factor 0.8.
            methodPsCheQiSub(ptSta, ptMid, ptEnd, strStyleText, strGXDHText, strUpText, strDoText, intColor, TextHeight, 0.8);
        }

        /// <summary>
        /// Draws one label in its own transaction: a polyline ptSta → ptMid → ptEnd, a text centred
        /// above the ptMid–ptEnd shelf and one below, on the constructor's layers and style,
        /// sharing one XData application name and one group. An empty strUpText or strDoText leaves
        /// that text out; strGXDHText and strStyleText become the front of the application name.
        /// </summary>
        public void methodPsCheQiSub(Point2d ptSta, Point2d ptMid, Point2d ptEnd, string strStyleText, string strGXDHText, string strUpText, string strDoText, short intColor, double douTextHeight, double douWidthFactor)
        {
            //获取到当前文档的的指针
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;

            // Lock and transaction nest inside the caller's when called from a command, so this
            // commit only becomes final with the caller's; called on its own, this commit is
            // final.
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false);

                    //block table record (model space)
                    BlockTableRecord model = (BlockTableRecord)acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                    // Group name GXCheQi&style&n with n from 1 to 999, drawn from a Random seeded
                    // by the current millisecond.
                    string qilieTypeSub = "GXCheQi&" + strStyleText + "&" + new Random(DateTime.Now.Millisecond).Next(1, 1000).ToString();

                    //添加一个组
                    Group qilieGroup = new Group(qilieTypeSub, true);
                    DBDictionary groupDict = (DBDictionary)acTrans.GetObject(db.GroupDictionaryId, OpenMode.ForWrite);
                    // A group name already taken gets the next free number, so no earlier flag's
                    // group is replaced.
                    for (int n = 1; groupDict.Contains(qilieTypeSub); n++)
                        qilieTypeSub = "GXCheQi&" + strStyleText + "&" + n.ToString();
                    // Registers the group under the free name found above.
                    groupDict.SetAt(qilieTypeSub, qilieGroup);

                    //加入xdata
                    RegAppTable regAppTbl = (RegAppTable)acTrans.GetObject(db.RegAppTableId, OpenMode.ForWrite);
                    // Application name number&style&n. The layer update and both exports split off
                    // the part before the first &, and CheQi_Ps_Move gathers a label's parts by
                    // this whole name.
                    string strAppNameTemp = strGXDHText + "&" + strStyleText + "&" + new Random(DateTime.Now.Millisecond).Next(1, 1000).ToString();

                    // Registered only when absent; a name that is already registered is used as it
                    // stands.
                    if (!regAppTbl.Has(strAppNameTemp))
                    {
                        RegAppTableRecord newRegAppTblRec = new RegAppTableRecord();
                        newRegAppTblRec.Name = strAppNameTemp;
                        regAppTbl.Add(newRegAppTblRec);
                        acTrans.AddNewlyCreatedDBObject(newRegAppTblRec, true);
                    }
                    // XData holds the application name and then the same name as an ASCII string;
                    // this one buffer is assigned to the polyline and to both texts.
                    ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, strAppNameTemp),
                                                       new TypedValue((int)DxfCode.ExtendedDataAsciiString, strAppNameTemp));


                    Point2dCollection pts = new Point2dCollection();
                    pts.Add(ptSta);
                    pts.Add(ptMid);
                    pts.Add(ptEnd);

                    Polyline polyTemp = new Polyline();
                    polyTemp.AddVertexAt(0, pts[0], 0, 0, 0);

                    // When start and bend are within 0.001 in Y, bend and shelf end both move to
                    // the bend's Y plus 0.01: start Y 100.0005 with bend Y 100.0 puts the shelf at
                    // 100.01. Both get the same Y, so the shelf stays horizontal.
                    if (Math.Abs(pts[0].Y - pts[1].Y) <= 0.001)
                    {
                        //处理一个CAD bug
                        double FixXX = pts[1].Y + 0.01;

                        polyTemp.AddVertexAt(1, new Point2d(pts[1].X, FixXX), 0, 0, 0);
                        polyTemp.AddVertexAt(2, new Point2d(pts[2].X, FixXX), 0, 0, 0);
                    }
                    else
                    {
                        polyTemp.AddVertexAt(1, pts[1], 0, 0, 0);
                        polyTemp.AddVertexAt(2, pts[2], 0, 0, 0);
                    }

                    // ACI colour from intColor; 256 makes it ByLayer.
                    polyTemp.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, intColor);
                    polyTemp.XData = rb;

                    polyTemp.LayerId = LayerId_Pline;

                    model.AppendEntity(polyTemp);
                    acTrans.AddNewlyCreatedDBObject(polyTemp, true);

                    //加入到组里
                    qilieGroup.Append(polyTemp.ObjectId);

                    if (strUpText.Length > 0)
                    {
                        // The upper text is centred on the shelf midpoint, 0.8 text heights above
                        // the bend: height 0.7 puts it 0.56 above. AlignmentPoint is set as well,
                        // because centred text is placed by that point.
                        Point3d ptDBTextU = new Point3d((ptMid.X + ptEnd.X) / 2, ptMid.Y + douTextHeight * 0.8, 0);
                        DBText textUp = new DBText();
                        textUp.TextString = strUpText;
                        textUp.Position = ptDBTextU;
                        textUp.Height = douTextHeight;
                        textUp.HorizontalMode = TextHorizontalMode.TextCenter;
                        textUp.VerticalMode = TextVerticalMode.TextVerticalMid;
                        textUp.AlignmentPoint = ptDBTextU;
                        textUp.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, intColor);
                        textUp.XData = rb;
                        textUp.WidthFactor = douWidthFactor;
                        textUp.TextStyleId = textStyleId;
                        textUp.LayerId = layerId_UpText;

                        model.AppendEntity(textUp);
                        acTrans.AddNewlyCreatedDBObject(textUp, true);
                        qilieGroup.Append(textUp.ObjectId);
                    }

                    if (strDoText.Length > 0)
                    {
                        // The lower text mirrors the upper one, 0.8 text heights below the bend.
                        Point3d ptDBTextD = new Point3d((ptMid.X + ptEnd.X) / 2, ptMid.Y - douTextHeight * 0.8, 0);
                        DBText textDo = new DBText();
                        textDo.TextString = strDoText;
                        textDo.Position = ptDBTextD;
                        textDo.Height = douTextHeight;

                        textDo.HorizontalMode = TextHorizontalMode.TextCenter;
                        textDo.VerticalMode = TextVerticalMode.TextVerticalMid;
                        textDo.AlignmentPoint = ptDBTextD;
                        textDo.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, intColor);
                        textDo.XData = rb;
                        textDo.WidthFactor = douWidthFactor;
                        textDo.TextStyleId = textStyleId;
                        textDo.LayerId = layerId_DoText;

                        model.AppendEntity(textDo);
                        acTrans.AddNewlyCreatedDBObject(textDo, true);
                        qilieGroup.Append(textDo.ObjectId);
                    }

                    // The group joins the transaction after its members have been appended and
                    // added.
                    acTrans.AddNewlyCreatedDBObject(qilieGroup, true);
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 移动排水扯旗到指定位置
        /// </summary>
        public void CheQi_Ps_Move()
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Moves one label picked by the user: gathers every polyline and text sharing the
            // picked entity's application name near it, lets the user click a new bend point,
            // keeps the leader's start, rebuilds the shelf with its old length and re-centres the
            // texts above and below.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    string AppName = "";
                    Point3d curPt = new Point3d();

                    PromptEntityResult result = aed.GetEntity("\n请选择排水扯旗对象");

                    if (result.Status == PromptStatus.OK)
                    {
                        Entity entity = acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as Entity;

                        if (entity is DBText || entity is Polyline)
                        {
                            if (entity.Layer.Contains("注记"))
                            {
                                DBText textTemp = acTrans.GetObject(result.ObjectId, OpenMode.ForWrite) as DBText;
                            }
                        }

                        // An entity without XData ends the command with a message; the transaction
                        // is disposed uncommitted and nothing changes.
                        ResultBuffer rb = entity.XData;
                        if (rb == null)
                        {
                            System.Windows.Forms.MessageBox.Show("您所选择的对象不具有属性！");
                            return;
                        }
                        ResultBufferEnumerator rbe = rb.GetEnumerator();
                        while (rbe.MoveNext())
                        {
                            TypedValue tv = rbe.Current;
                            if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                            {
                                AppName = tv.Value.ToString();
                            }

                            // curPt becomes the picked text's position or the polyline's bend
                            // vertex and centres the search window below.
                            if (entity is DBText)
                            {
                                curPt = (entity as DBText).Position;
                            }
                            else if (entity is Polyline)
                            {
                                curPt = (entity as Polyline).GetPoint3dAt(1);
                            }
                        }
                    }

                    List<ObjectId> polyIds = new List<ObjectId>();

                    if (AppName.Length != 0)
                    {
                        // Crossing window 30 by 30 centred on curPt; only parts of the label
                        // inside it are found.
                        Point3d ptJin = new Point3d(curPt.X + 15, curPt.Y + 15, curPt.Z);
                        Point3d ptDn = new Point3d(curPt.X - 15, curPt.Y - 15, curPt.Z);
                        TypedValue[] tvs = new TypedValue[]{
                                new TypedValue((int)DxfCode.Start, "LWPolyline,Text"),
                    };
                        PromptSelectionResult psr = aed.SelectCrossingWindow(ptJin, ptDn, new SelectionFilter(tvs));
                        if (psr.Status == PromptStatus.OK)
                        {
                            foreach (ObjectId lineObjId in psr.Value.GetObjectIds())
                            {
                                Entity entPolyLine = acTrans.GetObject(lineObjId, OpenMode.ForRead) as Entity;
                                ResultBuffer rb = entPolyLine.XData;
                                if (rb == null)
                                    continue;

                                ResultBufferEnumerator rbe = rb.GetEnumerator();
                                while (rbe.MoveNext())
                                {
                                    TypedValue tv = rbe.Current;
                                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                    {
                                        // Membership is decided by an equal application name
                                        // alone; the group is not consulted.
                                        if (AppName == tv.Value.ToString())
                                        {
                                            polyIds.Add(lineObjId);
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // With fewer than two parts found, a polyline and at least one text, the
                    // command ends without changes.
                    if (polyIds.Count < 2)
                        return;

                    Point3d oldPt1 = new Point3d();
                    double douLen = 0.0;

                    // Old start, bend and shelf length are read from the last polyline found;
                    // methodPsCheQiSub gives each label a single polyline.
                    foreach (ObjectId id in polyIds)
                    {
                        Entity entity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                        if (entity is Polyline)
                        {
                            Polyline polyLineTemp = entity as Polyline;

                            oldPt1 = polyLineTemp.GetPoint3dAt(0);
                            curPt = polyLineTemp.GetPoint3dAt(1);
                            douLen = CADFunction.GetDistance(polyLineTemp.GetPoint3dAt(1), polyLineTemp.GetPoint3dAt(2));
                        }
                    }

                    // The rubber band starts at the leader's start, which stays fixed.
                    PromptPointOptions pmt = new PromptPointOptions("\n请在扯旗起点处单击");
                    pmt.BasePoint = oldPt1;
                    pmt.UseBasePoint = true;
                    PromptPointResult pmtRes = aed.GetPoint(pmt);
                    if (pmtRes.Status == PromptStatus.OK)
                    {
                        Point3d newPt = pmtRes.Value;
                        // The new shelf keeps the old length and runs right, or left when the
                        // click lies left of the leader's start.
                        Point3d newPt2 = new Point3d(newPt.X + douLen, newPt.Y, newPt.Z);
                        if (newPt.X < oldPt1.X) //指向左
                            newPt2 = new Point3d(newPt.X - douLen, newPt.Y, newPt.Z);

                        // Vertical text offset from the last text's height: 0.8 times the height
                        // up to 2.0 (0.7 gives 0.56, matching methodPsCheQiSub), height / 2 + 0.3
                        // above that (3.0 gives 1.8).
                        double douTextHeight = 0.8;

                        foreach (ObjectId id in polyIds)
                        {
                            Entity entity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                            if (entity is DBText)
                            {
                                DBText textTemp = entity as DBText;
                                if (textTemp.Height < 0.8)
                                {
                                    douTextHeight = textTemp.Height * 0.8;
                                }
                                else if (textTemp.Height <= 1.0)
                                {
                                    douTextHeight = textTemp.Height * 0.8;
                                }
                                else if (textTemp.Height <= 2.0)
                                {
                                    douTextHeight = textTemp.Height * 0.8;
                                }
                                else
                                {
                                    douTextHeight = (textTemp.Height / 2.0) + 0.3;
                                }
                            }
                        }

                        // Both text slots are centred on the new shelf, one above and one below
                        // it.
                        Point3d ptText1 = new Point3d((newPt.X + newPt2.X) / 2, newPt.Y + douTextHeight, 0);
                        Point3d ptText2 = new Point3d((newPt.X + newPt2.X) / 2, newPt.Y - douTextHeight, 0);

                        foreach (ObjectId id in polyIds)
                        {
                            Entity entity = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                            if (entity is Polyline)
                            {
                                Polyline polyLineTemp = entity as Polyline;

                                // Only the bend and shelf end move; vertex 0, the leader start at
                                // the pipe or well, stays.
                                polyLineTemp.SetPointAt(1, new Point2d(newPt.X, newPt.Y));
                                polyLineTemp.SetPointAt(2, new Point2d(newPt2.X, newPt2.Y));
                            }
                            else if (entity is DBText)
                            {
                                DBText textTemp = entity as DBText;


                                // curPt now holds the polyline's old bend from the loop above;
                                // texts at or above it were upper texts and go above, the rest
                                // below.
                                if (textTemp.Position.Y >= curPt.Y)
                                {
                                    textTemp.AlignmentPoint = ptText1;
                                }
                                else
                                {
                                    textTemp.AlignmentPoint = ptText2;
                                }
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 读取排水扯旗属性写入到txt文件中
        /// </summary>
        public void ReadCheQiLineToTxtFile()
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Exports picked labels to a text file: one comma-separated line per leader polyline
            // with kind, number, bend X and Y, and shelf end X and Y, three decimals each.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Only lightweight polylines on 注记 are offered, so labels moved to CL_ layers
                    // are not exported here.
                    TypedValue[] tvs = new TypedValue[]{
                        new TypedValue((int)DxfCode.Start, "LWPolyline"),
                        new TypedValue((int)DxfCode.LayerName, "注记")//图层过滤
                        };
                    SelectionFilter sf = new SelectionFilter(tvs);

                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    pso.MessageForAdding = "请选择排水扯旗对象";
                    PromptSelectionResult psr = aed.GetSelection(pso, sf);

                    string AppNameRef = "";

                    if (psr.Status == PromptStatus.OK)
                    {
                        // create write file        
                        string strFileName = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00");
                        string strFileDir = "D:\\排水扯旗保存文件\\";
                        // The output folder is fixed and created when missing.
                        if (!System.IO.Directory.Exists(strFileDir))
                        {
                            System.IO.Directory.CreateDirectory(strFileDir);
                        }

                        // The file name is the current year, two-digit month and two-digit day
                        // with extension .lzx; it is opened for append in UTF-16, so a second
                        // export on the same day adds to the same file.
                        StreamWriter sw = new StreamWriter(strFileDir + strFileName + ".lzx", true, Encoding.Unicode);

                        foreach (ObjectId lineObjId in psr.Value.GetObjectIds())
                        {
                            Entity entPolyLine = acTrans.GetObject(lineObjId, OpenMode.ForRead) as Entity;
                            ResultBuffer rb = entPolyLine.XData;

                            if (rb == null)
                                continue;

                            ResultBufferEnumerator rbe = rb.GetEnumerator();
                            while (rbe.MoveNext())
                            {
                                TypedValue tv = rbe.Current;
                                if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                {
                                    AppNameRef = tv.Value.ToString();
                                }
                            }

                            if (entPolyLine is Polyline)
                            {
                                if (AppNameRef.Length > 0)
                                {
                                    string qilieType = "";
                                    // The kind word is chosen by GD, JD, PFK in that order; a name
                                    // containing none of them writes an empty kind.
                                    if (AppNameRef.ToUpper().Contains("GD"))  //管底
                                    {
                                        qilieType = "管底高";
                                    }
                                    else if (AppNameRef.ToUpper().Contains("JD"))  //井底
                                    {
                                        qilieType = "井底高";
                                    }
                                    else if (AppNameRef.ToUpper().Contains("PFK"))  //排放口
                                    {
                                        qilieType = "排放口";
                                    }

                                    if (AppNameRef.Contains("&"))
                                    {
                                        // The number is the text before the first &: a well number
                                        // or Ben-End.
                                        string strExnum = AppNameRef.Trim().Substring(0, AppNameRef.IndexOf("&"));

                                        Polyline poyLine = (Polyline)entPolyLine;
                                        Point2d pt1 = poyLine.GetPoint2dAt(0);
                                        Point2d pt2 = poyLine.GetPoint2dAt(1);

                                        // Vertex 1 is the bend and vertex 2 the shelf end; vertex
                                        // 0, the leader start, is not written.
                                        sw.WriteLine(qilieType + "," + strExnum + "," + poyLine.GetPoint2dAt(1).X.ToString("0.000") + "," + poyLine.GetPoint2dAt(1).Y.ToString("0.000")
                                                                                     + "," + poyLine.GetPoint2dAt(2).X.ToString("0.000") + "," + poyLine.GetPoint2dAt(2).Y.ToString("0.000"));
                                    }
                                }
                            }
                        }

                        sw.Close();
                    }
                }
            }
        }


        /// <summary>
        /// 更新排水扯旗所属图层
        /// </summary>
        public void CheQi_Ps_Update()
        {
        }

        /// <summary>
        /// 读取排水扯旗
        /// </summary>
        /// 
        public void ReadCheQiLineToMdb()
        {
            //获取到当前文档的的指针
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Saves the bend point and shelf direction of each picked label through the DAO
            // classes: well and outlet labels as point records, pipe labels as two pipe records,
            // one per end's fields. GetGxJDFromMdb reads these back for CheQi_Ps_SZ2 and
            // UpdatePsCheQi.
            Database db = HostApplicationServices.WorkingDatabase;

            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {

                    try
                    {

                        // 注记 and CL_* layers, so labels before and after CheQi_UpdateToPsLayer are
                        // both included.
                        TypedValue[] tvs = new TypedValue[]{
                        new TypedValue((int)DxfCode.Start, "LWPolyline"),
                        new TypedValue((int)DxfCode.LayerName, "注记,CL_*")//图层过滤
                        };
                        SelectionFilter sf = new SelectionFilter(tvs);

                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        pso.MessageForAdding = "请选择排水扯旗对象";
                        PromptSelectionResult psr = aed.GetSelection(pso, sf);

                        string AppNameRef = "";

                        if (psr.Status == PromptStatus.OK)
                        {
                            List<EntPipePoint> listPoint = new List<EntPipePoint>();
                            List<EntPipePline> listLineBen = new List<EntPipePline>();
                            List<EntPipePline> listLineEnd = new List<EntPipePline>();

                            foreach (ObjectId lineObjId in psr.Value.GetObjectIds())
                            {
                                Entity entPolyLine = acTrans.GetObject(lineObjId, OpenMode.ForRead) as Entity;
                                ResultBuffer rb = entPolyLine.XData;

                                if (rb == null)
                                    continue;

                                ResultBufferEnumerator rbe = rb.GetEnumerator();
                                while (rbe.MoveNext())
                                {
                                    TypedValue tv = rbe.Current;
                                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                                    {
                                        AppNameRef = tv.Value.ToString();
                                    }
                                }

                                if (entPolyLine is Polyline)
                                {
                                    if (AppNameRef.Length > 0)
                                    {
                                        if (AppNameRef.Contains("&"))
                                        {
                                            // The number before the first & decides whether this
                                            // is a point or a pipe label.
                                            string strExnum = AppNameRef.Trim().Substring(0, AppNameRef.IndexOf("&"));

                                            string strNumUp = strExnum.ToUpper();
                                            int splIndex = -1;

                                            // Separators are tried in array order, not by
                                            // position, and the first one present decides: in
                                            // Y1-2-W3 no -Y appears, so -W at index 4 splits it
                                            // into Y1-2 and W3, whereas a bare - would have split
                                            // at index 2.
                                            string[] strKeyArray = new string[] { "-Y", "-W", "-P", "-H", "-" };

                                            foreach (string strKey in strKeyArray)
                                            {
                                                if (strNumUp.Contains(strKey))
                                                {
                                                    splIndex = strNumUp.IndexOf(strKey);
                                                    break;
                                                }
                                            }

                                            Polyline poyLine = (Polyline)entPolyLine;
                                            // pt1 is the bend and pt2 the shelf end; the leader
                                            // start is not saved.
                                            Point2d pt1 = poyLine.GetPoint2dAt(1);
                                            Point2d pt2 = poyLine.GetPoint2dAt(2);

                                            // The direction word is 右 when the shelf runs to
                                            // larger X, otherwise 左; the readers turn these words
                                            // back into a shelf end.
                                            string dir = "左";
                                            if (pt1.X < pt2.X)  //指向右边
                                            {
                                                dir = "右";
                                            }

                                            // No separator means a well or outlet number; a well
                                            // number that itself contains a dash is read as a pipe
                                            // label.
                                            if (splIndex == -1)
                                            {
                                                EntPipePoint entPipePoint = new EntPipePoint();
                                                entPipePoint.ExpNum = strExnum;
                                                // Stored swapped: PsCheQiX gets the drawing Y and
                                                // PsCheQiY the drawing X, which GetGxJDFromMdb
                                                // undoes when it builds its arrays.
                                                entPipePoint.PsCheQiX = pt1.Y;
                                                entPipePoint.PsCheQiY = pt1.X;
                                                entPipePoint.PsCheQiDirection = dir;
                                                listPoint.Add(entPipePoint);
                                            }
                                            else
                                            {
                                                string strBenExnum = strExnum.Substring(0, splIndex);
                                                // The far-end number starts one past the split
                                                // index, skipping only the dash, so the letter after
                                                // it stays: Y12-W3 gives Y12 and W3.
                                                string strEndExnum = strExnum.Substring(splIndex + 1);

                                                // The start-side record carries the numbers in their
                                                // written order, with the bend and direction in the
                                                // Ben fields.
                                                EntPipePline entBen = new EntPipePline();
                                                entBen.PsCheQiBenX = pt1.Y;
                                                entBen.PsCheQiBenY = pt1.X;
                                                entBen.PsCheQiBenDirection = dir;
                                                entBen.BenExpNum = strBenExnum;
                                                entBen.EndExpNum = strEndExnum;
                                                listLineBen.Add(entBen);

                                                // The end-side record swaps the numbers and holds
                                                // the same bend and direction in the End fields.
                                                EntPipePline entEnd = new EntPipePline();
                                                entEnd.PsCheQiEndX = pt1.Y;
                                                entEnd.PsCheQiEndY = pt1.X;
                                                entEnd.PsCheQiEndDirection = dir;
                                                entEnd.BenExpNum = strEndExnum;
                                                entEnd.EndExpNum = strBenExnum;
                                                listLineEnd.Add(entEnd);
                                            }
                                        }
                                    }
                                }
                            }

                            // Each non-empty list goes to its DAO update and an empty list makes
                            // no call; the transaction is only read from and is not committed.
                            if (listPoint.Count > 0)
                            {
                                DaoPipePoint daoPipePoint = new DaoPipePoint();
                                daoPipePoint.UpdatePsCheQiCoordinateAndDirection(listPoint);
                            }
                            if (listLineBen.Count > 0)
                            {
                                DaoPipePline daoPipeLine = new DaoPipePline();
                                daoPipeLine.UpdateBenPsCheQiCoordinateAndDirection(listLineBen);
                            }
                            if (listLineEnd.Count > 0)
                            {
                                DaoPipePline daoPipeLine = new DaoPipePline();
                                daoPipeLine.UpdateEndPsCheQiCoordinateAndDirection(listLineEnd);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// 读取排水扯旗
        /// </summary>
        /// 
        public void CheQi_Ps_Update_FromMdb()
        {
            // Loads stored positions and redraws the selection through UpdatePsCheQi, which places
            // pipe labels only where a stored position exists.
            Dictionary<string, string[]> dicGxGD = new Dictionary<string, string[]>();
            Dictionary<string, string[]> dicGxJD = new Dictionary<string, string[]>();
            Dictionary<string, string[]> dicGPFK = new Dictionary<string, string[]>();

            GetGxJDFromMdb(dicGxGD, dicGxJD, dicGPFK);
            UpdatePsCheQi(dicGxGD, dicGxJD, dicGPFK);
        }

        /// <summary>
        /// Redraws labels from stored positions at a user-chosen height. It skips blocks named
        /// exactly SLX and layers containing ZJ or TEXT, needs non-null dictionaries, and draws a
        /// pipe-bottom label only where dicGxGD holds the pipe's key; size and well labels fall
        /// back to the eight-direction search.
        /// </summary>
        private void UpdatePsCheQi(Dictionary<string, string[]> dicGxGD, Dictionary<string, string[]> dicGxJD, Dictionary<string, string[]> dicGPFK)
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The height applies to every label in this run; cancelling returns before any
                // selection.
                PromptDoubleResult r = aed.GetDouble("请输入更新字高");
                if (r.Status != PromptStatus.OK)
                    return;

                double doubleH = r.Value;

                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.LayerName, "W*,P*,Y*,H*,雨水口,变径,泵站,排放口,窨井,窖井,排水闸,弯头,监测点,管线点,拍门,三通,雨水篦")//图层过滤
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);
                if (psr.Status != PromptStatus.OK)
                    return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId blockObjId in psr.Value.GetObjectIds())
                    {
                        BlockReference blockRef = acTrans.GetObject(blockObjId, OpenMode.ForRead) as BlockReference;

                        if (blockRef.Name.ToUpper() == "SLX" || blockRef.Layer.ToUpper().Contains("ZJ") || blockRef.Layer.ToUpper().Contains("TEXT"))//过滤阀门、正交检查井以及文字 
                            continue;

                        Point3d ptSta = blockRef.Position;

                        EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);

                        //2、获取标注信息
                        double surfH_W = ptSta.Z;
                        double bedH_W = 0.0;

                        if (entPipePoint.WellDepth != null && entPipePoint.WellDepth > 0)
                            bedH_W = surfH_W - entPipePoint.WellDepth.Value;

                        //3、获取连接线
                        Point3d ptUp = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X + 0.5, ptSta.Y + 0.5, 0);
                        // The 1-by-1 crossing square is searched in the current view, which this
                        // method does not change first.
                        Point3d ptDn = new Autodesk.AutoCAD.Geometry.Point3d(ptSta.X - 0.5, ptSta.Y - 0.5, 0);

                        TypedValue[] tvsLine = new TypedValue[]{
                            new TypedValue((int)DxfCode.Start, "Line,LWPOLYLINE"),
                            new TypedValue((int)DxfCode.LayerName, PsLineLayerFilter),//图层过滤
                           };
                        SelectionFilter sfLine = new SelectionFilter(tvsLine);
                        PromptSelectionResult psrLine = aed.SelectCrossingWindow(ptUp, ptDn, sfLine);

                        if (psrLine.Status == PromptStatus.OK)
                        {
                            double angle = 0.0;
                            List<double> listAngle = new List<double>();
                            // Pipes keyed by outward direction, built exactly as in CheQi_Ps.
                            SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                            foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                            {
                                Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                                EntPipePline entPipePline = null;
                                Line line = new Line();
                                if (entLine is Line)
                                {
                                    line = (Line)entLine;
                                    entPipePline = cadPipePline.GetPipePlineEntity(line);
                                }
                                else
                                    continue;

                                //3.1 获取连接线的朝向
                                if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.BenExpNum.ToUpper()))
                                {
                                    //a端作为起始端
                                    angle = Math.Round(line.Angle, 4);
                                    entPipePline.NoteX = line.StartPoint.X;
                                    entPipePline.NoteY = line.StartPoint.Y;
                                    // Start at this well: the block's Z minus the start depth.
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.BenDepth.Value;
                                }
                                else if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.EndExpNum.ToUpper()))
                                {
                                    //b端作为基础端
                                    angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                    entPipePline.NoteX = line.EndPoint.X;
                                    entPipePline.NoteY = line.EndPoint.Y;
                                    // End at this well: the block's Z minus the end depth, then
                                    // the numbers swap so BenExpNum is this well.
                                    entPipePline.NoteH = blockRef.Position.Z - entPipePline.EndDepth.Value;

                                    //端点交换
                                    string strTemp = entPipePline.BenExpNum;
                                    entPipePline.BenExpNum = entPipePline.EndExpNum;
                                    entPipePline.EndExpNum = strTemp;
                                }
                                entPipePline.Length = line.Length;
                                entPipePline.Angle = angle;

                                //3.2 按方向排序
                                if (angle < 0)
                                {
                                    angle = 2 * Math.PI - Math.Abs(angle);
                                }

                                // Equal directions are separated by 0.0001 steps.
                                while (emAngleEntPipeline.ContainsKey(angle))
                                    angle += 0.0001;

                                emAngleEntPipeline.Add(angle, entPipePline);

                                line.Dispose();
                            }

                            //4 处理连接管线信息
                            //4.1 绘制管径信息
                            bool haveExBtByDlg = false;
                            // Size labels on GCPL006/PSK blocks: the stored outlet position when
                            // dicGPFK has the well number, otherwise the eight-direction search at
                            // 3.5.
                            if (blockRef.Name.ToUpper() == "GCPL006" || blockRef.Name.ToUpper() == "PSK")
                            {
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    EntPipePline entPipeLine = emAngleEntPipeline[emAngleEntPipeline.Keys[n]];
                                    double dis = 3.5;

                                    string strCd = "";

                                    if (entPipeLine.D_S.ToUpper().Contains("X"))
                                    {
                                        double w = entPipeLine.Width;
                                        double h = entPipeLine.Height;
                                        string beginPointNum = entPipeLine.BenExpNum;

                                        if (w > 0 && h > 0)
                                        {
                                            strCd = w.ToString("0.00") + "X" + h.ToString("0.00");
                                        }
                                    }
                                    else
                                    {
                                        if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                        {
                                            strCd = "D" + entPipeLine.D_S.Trim();
                                        }
                                    }

                                    if (strCd.Length > 0 && entPipeLine.NoteH > 0)
                                    {
                                        Point2d ptMid = new Point2d();
                                        Point2d ptEnd = new Point2d();

                                        //计算文字的长度
                                        double length = CADFunction.GetStringLenght(strCd, doubleH, textStyleId, 0.8);

                                        //绘制排放口
                                        if (dicGPFK.ContainsKey(entPipePoint.ExpNum.Trim()))
                                        {
                                            // Items 2 and 3 give the shelf start, then an explicit
                                            // end or a direction word, as in CheQi_Ps_SZ2.
                                            string[] strPosArry = dicGPFK[entPipePoint.ExpNum.Trim()];

                                            ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));

                                            if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                            {
                                                ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                            }
                                            else
                                            {
                                                if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                                {
                                                    ptEnd = new Point2d(ptMid.X - length, ptMid.Y);
                                                }
                                                else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                                {

                                                    ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                                }
                                                else
                                                {
                                                    if (ptMid.X > ptSta.X)
                                                    {
                                                        ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                                    }
                                                    else
                                                    {
                                                        ptEnd = new Point2d(ptMid.X - length, ptMid.Y);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Last free direction wins; the fallback goes 5.25 out
                                            // at 45°.
                                            for (int i = 1; i <= 8; i++)
                                            {
                                                double angle1 = (double)i * 2 * Math.PI / 8.0;

                                                Point2d ptMid1 = new Point2d(ptSta.X + dis * Math.Cos(angle1), ptSta.Y + dis * Math.Sin(angle1));
                                                Point2d ptEnd1 = new Point2d(ptMid1.X + length, ptMid1.Y);

                                                Point3d j2Point1 = new Point3d(ptMid1.X, ptMid1.Y - 1.25, 0);
                                                Point3d j2Point2 = new Point3d(ptMid1.X + length, ptMid1.Y + 1.25, 0);

                                                if (angle1 > Math.PI / 2 && angle1 < Math.PI * 3 / 2)
                                                {
                                                    j2Point2 = new Point3d(ptMid1.X - length, ptMid1.Y + 1.25, 0);
                                                    ptEnd1 = new Point2d(ptMid1.X - length, ptMid1.Y);
                                                }

                                                if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                                {
                                                    ptMid = ptMid1;
                                                    ptEnd = ptEnd1;
                                                }
                                            }

                                            if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                            {
                                                ptMid = new Point2d(ptSta.X + dis * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + dis * 1.5 * Math.Sin(3.1415926 / 4));
                                                ptEnd = new Point2d(ptMid.X + length, ptMid.Y);
                                            }
                                        }

                                        // Drawn at the user's height with width factor 0.8, ACI 7.
                                        methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "PFK" + n.ToString("0000"), entPipePoint.ExpNum, strCd, entPipeLine.NoteH.ToString("0.00"), 7, doubleH);
                                        haveExBtByDlg = true;
                                    }
                                }
                            }

                            //没有外径时使用下面的扯旗
                            if (!haveExBtByDlg)
                            {
                                List<double> listH = new List<double>();
                                for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                {
                                    double defAgl = emAngleEntPipeline.Keys[n];
                                    EntPipePline entPipeLine = emAngleEntPipeline[defAgl];

                                    double notH = entPipeLine.NoteH;

                                    if (entPipeLine.NoteX == null || entPipeLine.NoteY == null)
                                        continue;
                                    Point3d ptNote = new Point3d(entPipeLine.NoteX.Value, entPipeLine.NoteY.Value, 0);

                                    // Only pipes with a positive height and a stored Ben-End entry
                                    // get a label; there is no free-space search and no gap logic
                                    // here.
                                    if (notH > 0)
                                    {
                                        string strKey = entPipeLine.BenExpNum.Trim() + "-" + entPipeLine.EndExpNum.Trim();
                                        if (dicGxGD.ContainsKey(strKey))
                                        {
                                            // Shelf length is the measured text alone, without the
                                            // 0.5 the other commands add.
                                            double strigTextLen = CADFunction.GetStringLenght(notH.ToString("0.00"), doubleH, textStyleId, 0.8);
                                            Point2d na = new Point2d(ptNote.X + 0.5 * Math.Cos(entPipeLine.Angle), ptNote.Y + 0.5 * Math.Sin(entPipeLine.Angle));

                                            string[] strPosArry = dicGxGD[strKey];
                                            Point2d ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));
                                            Point2d ptEnd = new Point2d();
                                            if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                            {
                                                ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                            }
                                            else
                                            {
                                                if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                                {
                                                    ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                                }
                                                else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                                {
                                                    ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                                }
                                                else
                                                {
                                                    if (ptMid.X > ptSta.X)
                                                    {
                                                        ptEnd = new Point2d(ptMid.X + strigTextLen, ptMid.Y);
                                                    }
                                                    else
                                                    {
                                                        ptEnd = new Point2d(ptMid.X - strigTextLen, ptMid.Y);
                                                    }
                                                }
                                            }

                                            // Same group suffix, texts and colour as the CheQi_Ps
                                            // pipe labels.
                                            methodPsCheQiSub(na, ptMid, ptEnd, "GD" + n.ToString("0000"), entPipeLine.BenExpNum + "-" + entPipeLine.EndExpNum, notH.ToString("0.00"), "", 2, doubleH);
                                            listH.Add(notH);
                                        }
                                    }
                                }
                            }
                        }


                        //绘制井底信息
                        if (surfH_W != 0 && entPipePoint.WellDepth != null && entPipePoint.WellDepth.Value > 0)
                        {
                            // Well label when the surface Z is non-zero and the depth positive,
                            // placed from dicGxJD or by the eight-direction search at radius 3.
                            double radiu = 3.0;
                            //计算文字的长度
                            double dd = CADFunction.GetStringLenght(surfH_W.ToString("0.00"), doubleH, textStyleId, 0.8);

                            Point2d ptMid = new Point2d();
                            Point2d ptEnd = new Point2d();

                            //获取井底高位置
                            if (dicGxJD.ContainsKey(entPipePoint.ExpNum.Trim()))
                            {
                                string[] strPosArry = dicGxJD[entPipePoint.ExpNum.Trim()];

                                ptMid = new Point2d(Convert.ToDouble(strPosArry[2]), Convert.ToDouble(strPosArry[3]));

                                if (strPosArry.Length > 4 & StringExpand.IsNumber(strPosArry[4]))
                                {
                                    ptEnd = new Point2d(Convert.ToDouble(strPosArry[4]), Convert.ToDouble(strPosArry[5]));
                                }
                                else
                                {
                                    if (strPosArry.Length == 5 && strPosArry[4] == "左")
                                    {
                                        ptEnd = new Point2d(ptMid.X - dd, ptMid.Y);
                                    }
                                    else if (strPosArry.Length == 5 && strPosArry[4] == "右")
                                    {

                                        ptEnd = new Point2d(ptMid.X + dd, ptMid.Y);
                                    }
                                    else
                                    {
                                        if (ptMid.X > ptSta.X)
                                        {
                                            ptEnd = new Point2d(ptMid.X + dd, ptMid.Y);
                                        }
                                        else
                                        {
                                            ptEnd = new Point2d(ptMid.X - dd, ptMid.Y);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 1; i <= 8; i++)
                                {
                                    double angle = (double)i * 2 * Math.PI / 8.0;

                                    Point2d ptMidTemp = new Point2d(ptSta.X + radiu * Math.Cos(angle), ptSta.Y + radiu * Math.Sin(angle));
                                    Point2d ptEndTemp = new Point2d(ptMidTemp.X + dd, ptMidTemp.Y);

                                    Point3d j2Point1 = new Point3d(ptMidTemp.X, ptMidTemp.Y - 1.25, 0);
                                    Point3d j2Point2 = new Point3d(ptMidTemp.X + dd, ptMidTemp.Y + 1.25, 0);

                                    if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
                                    {
                                        j2Point2 = new Point3d(ptMidTemp.X - dd, ptMidTemp.Y + 1.25, 0);
                                        ptEndTemp = new Point2d(ptMidTemp.X - dd, ptMidTemp.Y);
                                    }

                                    if (!CADFunction.IsHaveObject(j2Point1, j2Point2))
                                    {
                                        ptMid = ptMidTemp;
                                        ptEnd = ptEndTemp;
                                    }
                                }

                                if (ptMid.X == 0 && ptMid.Y == 0 && ptEnd.X == 0 && ptEnd.Y == 0)
                                {
                                    ptMid = new Point2d(ptSta.X + radiu * 1.5 * Math.Cos(3.1415926 / 4), ptSta.Y + radiu * 1.5 * Math.Sin(3.1415926 / 4));
                                    ptEnd = new Point2d(ptMid.X + dd, ptMid.Y);
                                }
                            }
                            // Same naming and colour as the CheQi_Ps well label, at the user's
                            // height.
                            methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), ptMid, ptEnd, "JD" + blockObjId.ToString(), entPipePoint.ExpNum, surfH_W.ToString("0.00"), bedH_W.ToString("0.00"), 3, doubleH);
                        }
                    }

                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 绘制选中井的管线管底信息
        /// </summary>
        public void CheQi_Ps_GD()
        {
            //获取到当前文档的的指针。
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Labels picked pipe lines by hand: the user picks lines and an end, each line is
            // oriented from that end, and for each line in direction order the user clicks the
            // bend point.
            Database db =HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                TypedValue[] tvsLine = new TypedValue[]{
                            new TypedValue((int)DxfCode.Start, "Line,LWPOLYLINE"),
                            new TypedValue((int)DxfCode.LayerName, PsLineLayerFilter),//图层过滤
                           };
                SelectionFilter sfLine = new SelectionFilter(tvsLine);
                PromptSelectionResult psrLine = aed.GetSelection(sfLine);

                if (psrLine.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        bool isStart = true;
                        // Keyword S labels each line at its start and E at its end; Enter takes
                        // the default S, and a cancelled prompt also leaves isStart true.
                        PromptKeywordOptions pko = new PromptKeywordOptions("\n选择管线管底高程的扯旗起终点：[起点(S)、终点(E)]<默认S>");
                        pko.Keywords.Add("S", "S", "S", false, true);
                        pko.Keywords.Add("E", "E", "E", false, true);
                        pko.Keywords.Default = "S";
                        PromptResult OriResult = aed.GetKeywords(pko);

                        if (OriResult.Status == PromptStatus.OK)
                        {
                            switch (OriResult.StringResult.ToUpper())
                            {
                                case "S": isStart = true; break;
                                case "E": isStart = false; break;
                                default: isStart = true; break;
                            }
                        }

                        double angle = 0.0;
                        List<double> listAngle = new List<double>();
                        // Pipes keyed by outward direction only to order the prompts.
                        SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                        foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                        {
                            Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                            EntPipePline entPipePline = null;
                            Line line = new Line();
                            if (entLine is Line)
                            {
                                line = (Line)entLine;
                                entPipePline = cadPipePline.GetPipePlineEntity(line);
                            }
                            else
                                continue;

                            //3.1 获取连接线的朝向
                            if (isStart)
                            {
                                //a端作为起始端
                                angle = Math.Round(line.Angle, 4);
                                entPipePline.NoteX = line.StartPoint.X;
                                entPipePline.NoteY = line.StartPoint.Y;
                                // The height here is the line's own start Z minus BenDepth, not a
                                // block's Z as in CheQi_Ps: start Z 12.50 with depth 1.80 gives
                                // 10.70.
                                entPipePline.NoteH = line.StartPoint.Z - entPipePline.BenDepth.Value;
                            }
                            else
                            {
                                //b端作为基础端
                                angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                // The E branch reverses the direction by π, uses the end vertex
                                // and EndDepth, and swaps the numbers so the label reads from the
                                // chosen end.
                                entPipePline.NoteX = line.EndPoint.X;
                                entPipePline.NoteY = line.EndPoint.Y;
                                entPipePline.NoteH = line.EndPoint.Z - entPipePline.EndDepth.Value;

                                //端点交换
                                string strTemp = entPipePline.BenExpNum;
                                entPipePline.BenExpNum = entPipePline.EndExpNum;
                                entPipePline.EndExpNum = strTemp;
                            }
                            entPipePline.Length = line.Length;
                            entPipePline.Angle = angle;

                            //3.2 按方向排序
                            if (angle < 0)
                            {
                                angle = 2 * Math.PI - Math.Abs(angle);
                            }

                            // Equal directions are separated by 0.0001 so each line still gets its
                            // prompt.
                            while (emAngleEntPipeline.ContainsKey(angle))
                                angle += 0.0001;

                            emAngleEntPipeline.Add(angle, entPipePline);

                            line.Dispose();
                        }

                        // Every line gets a prompt, in ascending direction order.
                        for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                        {
                            double defAgl = emAngleEntPipeline.Keys[n];
                            EntPipePline entPipeLine = emAngleEntPipeline[defAgl];

                            double notH = entPipeLine.NoteH;

                            Point3d ptNote = new Point3d(entPipeLine.NoteX.Value, entPipeLine.NoteY.Value, 0);

                            // Shelf length at height 1 and width factor 0.8, plus 0.5.
                            double strigTextLen = CADFunction.GetStringLenght(notH.ToString("0.00"), 1, textStyleId, 0.8) + 0.5;
                            Point2d na = new Point2d(ptNote.X + 0.5 * Math.Cos(entPipeLine.Angle), ptNote.Y + 0.5 * Math.Sin(entPipeLine.Angle));

                            // Rubber band from the leader start, 0.5 along the pipe from the note
                            // point; cancelling skips this line and moves on to the next.
                            PromptPointOptions pmt = new PromptPointOptions("\n请在扯旗起点处单击");
                            pmt.BasePoint = new Point3d(na.X, na.Y, 0);
                            pmt.UseBasePoint = true;
                            PromptPointResult pmtRes = aed.GetPoint(pmt);

                            if (pmtRes.Status == PromptStatus.OK)
                            {
                                Point2d na2 = new Point2d(pmtRes.Value.X, pmtRes.Value.Y);
                                // The shelf runs right from the click, or left when the click lies
                                // left of the leader start.
                                Point2d ptMidTemp = new Point2d(na2.X + strigTextLen, na2.Y);

                                if (na2.X < na.X)
                                {
                                    ptMidTemp = new Point2d(na2.X - strigTextLen, na2.Y);
                                }

                                // Drawn at height 1.0 with width factor 0.8, ACI 2, no lower text.
                                methodPsCheQiSub(na, na2, ptMidTemp, "GD" + n.ToString("0000"), entPipeLine.BenExpNum + "-" + entPipeLine.EndExpNum, notH.ToString("0.00"), "", 2, 1.0);
                            }
                        }

                        acTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 获取线端点高程信息
        /// </summary>
        private double GetLinePointHeight(Point3d linePoint)
        {
            // Returns the Z, rounded to three decimals, of the first block reference in a 1-by-1
            // crossing square whose X and Y equal linePoint's at three decimals; 0 when none
            // matches or nothing is selected. A block at (100.0004, 50.0) matches a point at
            // (100.0, 50.0), both rounding to 100.000. It opens its own lock and transaction.
            double dblHeight = 0;
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db =HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Point3d ptSta = new Point3d(linePoint.X + 0.5, linePoint.Y + 0.5, 0);
                Point3d ptEnd = new Point3d(linePoint.X - 0.5, linePoint.Y - 0.5, 0);

                TypedValue[] tvs = new TypedValue[]{
                       new TypedValue((int)DxfCode.Start, "Insert"),
                   };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.SelectCrossingWindow(ptSta, ptEnd, sf);
                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId cirObjId in psr.Value.GetObjectIds())
                        {
                            BlockReference blockRef = acTrans.GetObject(cirObjId, OpenMode.ForRead) as BlockReference;
                            Point3d HPoint = blockRef.Position;

                            if (Math.Round(linePoint.X, 3) == Math.Round(HPoint.X, 3) && Math.Round(linePoint.Y, 3) == Math.Round(HPoint.Y, 3))
                            {
                                dblHeight = Math.Round(HPoint.Z, 3);
                                break;
                            }
                        }
                    }
                }
            }
            return dblHeight;
        }

        /// <summary>
        /// 绘制单个井的井底信息
        /// </summary>
        public void CheQi_Ps_JD()
        {
            //获取到当前文档的的指针。
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Places a well label by hand for one picked block: surface Z above, bed height
            // (surface minus depth) below, with the bend where the user clicks.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Layers containing P anywhere, plus the listed names, qualify.
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.LayerName, "*P*,窨井,窖井,排水闸,拍门")//图层过滤
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);

                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        //处理井信息
                        Point3d ptSta = new Point3d();

                        EntPipePoint entPipePoint = null;
                        // Each pass overwrites ptSta and entPipePoint, so with several blocks
                        // selected only the last one in selection order is labelled.
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            BlockReference blockRef = acTrans.GetObject(id, OpenMode.ForRead) as BlockReference;
                            ptSta = blockRef.Position;

                            entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);
                        }

                        double surfH_W = ptSta.Z;
                        double bedH_W = 0.0;

                        // Only points whose Subsid contains 井, 闸, 化粪池 or 篦 are handled; others end
                        // without a message.
                        if (entPipePoint.Subsid.Contains("井") || entPipePoint.Subsid.Contains("闸") || entPipePoint.Subsid.Contains("化粪池") || entPipePoint.Subsid.Contains("篦"))
                        {
                            if (entPipePoint.WellDepth != null && entPipePoint.WellDepth.Value > 0)
                            {
                                bedH_W = surfH_W - entPipePoint.WellDepth.Value;
                                // A surface Z of 0 shows a message instead; a missing or
                                // non-positive depth shows the other message below.
                                if (surfH_W != 0 && entPipePoint.WellDepth.Value > 0)
                                {
                                    PromptPointOptions pmt = new PromptPointOptions("\n请在扯旗起点处单击");
                                    pmt.BasePoint = ptSta;
                                    pmt.UseBasePoint = true;
                                    PromptPointResult pmtRes = aed.GetPoint(pmt);
                                    if (pmtRes.Status == PromptStatus.OK)
                                    {
                                        // Shelf length at height 1 and width factor 0.8, plus 1;
                                        // the shelf runs left when the click lies left of the
                                        // well.
                                        double strigTextLen = CADFunction.GetStringLenght(surfH_W.ToString("0.00"), 1, textStyleId, 0.8) + 1;

                                        Point2d na2 = new Point2d(pmtRes.Value.X, pmtRes.Value.Y);
                                        Point2d ptMidTemp = new Point2d(na2.X + strigTextLen, na2.Y);

                                        if (na2.X < ptSta.X)
                                        {
                                            ptMidTemp = new Point2d(na2.X - strigTextLen, na2.Y);
                                        }

                                        methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), na2, ptMidTemp, "JD" + psr.Value.GetObjectIds().ToString(), entPipePoint.ExpNum, surfH_W.ToString("0.00"), bedH_W.ToString("0.00"), 3, 1.0);
                                    }
                                }
                                else
                                {
                                    WPF.WPFApplication.ShowMessageBox("井底高程不能为零,请检查!");
                                }
                            }
                            else
                            {
                                WPF.WPFApplication.ShowMessageBox("窨井深度为零或为非数值,请检查!");
                            }
                        }

                        acTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 绘制排放口信息
        /// </summary>
        public void CheQi_Ps_PFK()
        {
            //获取到当前文档的的指针。
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Places size labels by hand on picked blocks named GCPL006 or PSK: for each connected
            // Line with a size text and a non-zero height, the user clicks the bend. Blocks with
            // other names are examined but get nothing.
            Database db =HostApplicationServices.WorkingDatabase;
            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                TypedValue[] tvs = new TypedValue[]{
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.LayerName, "*P*,排放口")//图层过滤
                };
                SelectionFilter sf = new SelectionFilter(tvs);
                PromptSelectionResult psr = aed.GetSelection(sf);

                if (psr.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            BlockReference blockRef = acTrans.GetObject(id, OpenMode.ForRead) as BlockReference;
                            //获取标注信息
                            Point3d ptSta = blockRef.Position;
                            EntPipePoint entPipePoint = cadPipePoint.GetPointEntity(blockRef, false);

                            double surfH_W = ptSta.Z;

                            //获取连接线
                            Point3d ptUp = new Point3d(ptSta.X + 0.5, ptSta.Y + 0.5, 0);
                            // No zoom precedes the 1-by-1 crossing search, so it works on the
                            // current view.
                            Point3d ptDn = new Point3d(ptSta.X - 0.5, ptSta.Y - 0.5, 0);

                            TypedValue[] tvsLine = new TypedValue[]{
                                new TypedValue((int)DxfCode.Start, "Line,LWPOLYLINE"),
                                new TypedValue((int)DxfCode.LayerName, PsLineLayerFilter),//图层过滤
                               };
                            SelectionFilter sfLine = new SelectionFilter(tvsLine);
                            PromptSelectionResult psrLine = aed.SelectCrossingWindow(ptUp, ptDn, sfLine);

                            if (psrLine.Status == PromptStatus.OK)
                            {
                                double angle = 0.0;
                                List<double> listAngle = new List<double>();
                                // Pipes keyed by outward direction, which fixes the order of the
                                // prompts.
                                SortedList<double, EntPipePline> emAngleEntPipeline = new SortedList<double, EntPipePline>();

                                foreach (ObjectId lineId in psrLine.Value.GetObjectIds())
                                {
                                    Entity entLine = acTrans.GetObject(lineId, OpenMode.ForRead) as Entity;
                                    EntPipePline entPipePline = null;
                                    Line line = new Line();
                                    if (entLine is Line)
                                    {
                                        line = (Line)entLine;
                                        entPipePline = cadPipePline.GetPipePlineEntity(line);
                                    }
                                    else
                                        continue;

                                    //获取连接线的朝向
                                    if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.BenExpNum.ToUpper()))
                                    {
                                        //a端作为起始端
                                        angle = Math.Round(line.Angle, 4);
                                        entPipePline.NoteX = line.StartPoint.X;
                                        entPipePline.NoteY = line.StartPoint.Y;
                                        // Start at this block: the block's Z minus the start
                                        // depth.
                                        entPipePline.NoteH = blockRef.Position.Z - entPipePline.BenDepth.Value;
                                    }
                                    else if (entPipePoint.ExpNum.ToUpper().Equals(entPipePline.EndExpNum.ToUpper()))
                                    {
                                        //b端作为基础端
                                        angle = Math.Round((line.Angle - 180.0 / 180.0 * Math.PI), 4);
                                        entPipePline.NoteX = line.EndPoint.X;
                                        entPipePline.NoteY = line.EndPoint.Y;
                                        // End at this block: the block's Z minus the end depth,
                                        // numbers swapped.
                                        entPipePline.NoteH = blockRef.Position.Z - entPipePline.EndDepth.Value;

                                        //端点交换
                                        string strTemp = entPipePline.BenExpNum;
                                        entPipePline.BenExpNum = entPipePline.EndExpNum;
                                        entPipePline.EndExpNum = strTemp;
                                    }
                                    entPipePline.Length = line.Length;
                                    entPipePline.Angle = angle;

                                    //按方向排序
                                    if (angle < 0)
                                    {
                                        angle = 2 * Math.PI - Math.Abs(angle);
                                    }

                                    // Equal directions are separated by 0.0001 so each pipe keeps
                                    // its prompt.
                                    while (emAngleEntPipeline.ContainsKey(angle))
                                        angle += 0.0001;

                                    emAngleEntPipeline.Add(angle, entPipePline);

                                    line.Dispose();
                                }

                                if (blockRef.Name.ToUpper() == "GCPL006" || blockRef.Name.ToUpper() == "PSK")
                                {
                                    for (int n = 0; n < emAngleEntPipeline.Keys.Count; n++)
                                    {
                                        EntPipePline entPipeLine = emAngleEntPipeline[emAngleEntPipeline.Keys[n]];
                                        string strCd = "";

                                        if (entPipeLine.D_S.ToUpper().Contains("X"))
                                        {
                                            double w = entPipeLine.Width;
                                            double h = entPipeLine.Height;

                                            if (w > 0 && h > 0)
                                            {
                                                strCd = w.ToString("0.00") + "X" + h.ToString("0.00");
                                            }
                                        }
                                        else
                                        {
                                            if (StringExpand.IsNumber(entPipeLine.D_S.Trim()))
                                            {
                                                strCd = "D" + entPipeLine.D_S.Trim();
                                            }
                                        }

                                        // NoteH only has to be non-zero here, where the automatic
                                        // commands require it to be positive.
                                        if (strCd.Length > 0 && entPipeLine.NoteH != 0)
                                        {
                                            PromptPointOptions pmt = new PromptPointOptions("\n请在扯旗起点处单击");
                                            pmt.BasePoint = ptSta;
                                            pmt.UseBasePoint = true;
                                            PromptPointResult pmtRes = aed.GetPoint(pmt);
                                            if (pmtRes.Status == PromptStatus.OK)
                                            {
                                                // Shelf length at height 1 and width factor 0.8,
                                                // plus 1; the shelf runs left when the click lies
                                                // left of the block.
                                                double strigTextLen = CADFunction.GetStringLenght(strCd, 1, textStyleId, 0.8) + 1;

                                                Point2d na2 = new Point2d(pmtRes.Value.X, pmtRes.Value.Y);
                                                Point2d ptMidTemp = new Point2d(na2.X + strigTextLen, na2.Y);

                                                if (na2.X < ptSta.X)
                                                {
                                                    ptMidTemp = new Point2d(na2.X - strigTextLen, na2.Y);
                                                }

                                                // Upper text the size, lower text NoteH, ACI 7,
                                                // height 1.0.
                                                methodPsCheQiSub(new Point2d(ptSta.X, ptSta.Y), na2, ptMidTemp, "PFK" + n.ToString("0000"), entPipePoint.ExpNum, strCd, entPipeLine.NoteH.ToString("0.00"), 7, 1.0);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        acTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 旧版本排水扯旗读取程序
        /// </summary>
        public void CheQi_Ps_ReadOld()
        {
            Editor aed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;

            using (DocumentLock DLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            }
        }
    }
}
