/*
 * Draws and reads pipe-survey annotations in the active AutoCAD drawing. PipeCheQi draws a flag
 * leader across pipe lines and writes one row of attribute text for each crossed pipe.
 * MoveSingleGxDH and MoveMultipleGxDH move point-number labels to a picked spot and link each
 * label back to its point with a three-vertex polyline on layer BD. PlineObjectAddXdata tags each
 * of those polylines with the label's text in xdata. The move commands search that xdata to erase
 * an older leader, and ReadExpNumPlineToData reads it to turn every tagged leader into a
 * point-number coordinate for the database. GetTextOriginPoint supplies a label's stored origin
 * point when its xdata holds one, and each command runs inside a document lock and a single
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using TortaFen.CADEntity;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace TortaFen.CADPipe
{
    /// <summary>
    /// Holds no fields; each public method is a self-contained command that prompts through the
    /// active document's editor and works on the working database.
    /// </summary>
    public class CADPipeCheQi
    {
        /// <summary>
        /// 扯旗
        /// </summary>
        public void PipeCheQi()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            // The lock is held for the whole command, around the prompts as well as the
            // transaction, because entities are added to model space while the user is still being
            // prompted.
            using (DocumentLock doc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                PromptPointOptions ppo1 = new PromptPointOptions("请在扯旗起点处单击");
                ppo1.BasePoint = new Point3d(0, 0, 0);
                // Cancelling either of the first two picks ends the command before any transaction
                // is opened, so nothing is drawn.
                PromptPointResult ppr1 = ed.GetPoint(ppo1);
                if (ppr1.Status == PromptStatus.OK)
                {
                    double xPoint = ppr1.Value.X;
                    double yPoint = ppr1.Value.Y;
                    // Picked points are flattened to Z = 0, so every entity this command creates
                    // lies in that plane whatever elevation the pick had.
                    Point3d pt = new Point3d(xPoint, yPoint, 0);
                    PromptPointOptions ppo2 = new PromptPointOptions("请在扯旗终点处单击");
                    ppo2.BasePoint = pt;
                    ppo2.UseBasePoint = true;
                    // GetCorner rubber-bands a rectangle from pt, and that rectangle is the
                    // crossing window later built from the same two points.
                    PromptPointResult ppr2 = ed.GetCorner(ppo2);
                    if (ppr2.Status == PromptStatus.OK)
                    {
                        double xPoint2 = ppr2.Value.X;
                        double yPoint2 = ppr2.Value.Y;
                        Point3d pt2 = new Point3d(xPoint2, yPoint2, 0);
                        CADPipePline cadPipedPline = new CADPipePline();

                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {
                            // shortestLine is reused as the current pipe in both loops. distances
                            // maps each crossing's distance from pt to its pipe, and keys later
                            // holds those distances in descending order.
                            Line shortestLine = null;
                            ArrayList keys = new ArrayList();
                            Dictionary<double, Line> distances = new Dictionary<double, Line>();

                            BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            string strTxtStyle = "PipeCheQiStyle";
                            ObjectId txtStyleID = CADTextStyle.CreateTextStyle(strTxtStyle, CADAppliction.Param.TextFontFileName, CADAppliction.Param.TextBigFontFileName);
                            string strLayer = "CheQi";
                            ObjectId layerID = CADLayer.CreateLayer(strLayer, 7);

                            // First leader segment, from the start click to the end click; its
                            // start may be moved onto the nearest pipe once the crossings are
                            // known.
                            Line l1 = new Line(pt, pt2);
                            l1.LayerId = layerID;
                            btr.AppendEntity(l1);
                            trans.AddNewlyCreatedDBObject(l1, true);

                            PromptPointOptions ppo3 = new PromptPointOptions("\n请在扯旗处单击");
                            ppo3.BasePoint = pt2;
                            ppo3.UseBasePoint = true;
                            PromptPointResult ppr3;

                            TypedValue[] tvs = new TypedValue[1];
                            // Only entities of type Line are candidates, so pipes drawn as
                            // polylines are never crossed by the flag.
                            tvs.SetValue(new TypedValue((int)DxfCode.Start, "Line"), 0);

                            //创建过滤器 
                            SelectionFilter sf = new SelectionFilter(tvs);
                            // The crossing window covers the whole rectangle spanned by pt and
                            // pt2, so it can return lines that touch the box without touching the
                            // leader; the extent test below bounds the crossing point only by each
                            // pipe's own extent.
                            PromptSelectionResult psr = ed.SelectCrossingWindow(pt, pt2, sf);
                            if (psr.Status == PromptStatus.OK)
                            {
                                // runDistances starts at 50 and only ever drops to a smaller
                                // crossing distance, so a crossing 50 or more from pt never
                                // changes it.
                                Double runDistances = 50;
                                foreach (ObjectId objId in psr.Value.GetObjectIds())
                                {
                                    shortestLine = trans.GetObject(objId, OpenMode.ForRead) as Line;
                                    Point3d intersection = CADFunction.GetIntersectionOfTwoLine(shortestLine.StartPoint, shortestLine.EndPoint, l1.StartPoint, l1.EndPoint, 0);
                                    double xmin = shortestLine.StartPoint.X;
                                    double xmax = shortestLine.EndPoint.X;
                                    double ymin = shortestLine.StartPoint.Y;
                                    double ymax = shortestLine.EndPoint.Y;
                                    if (xmin > xmax) { double xmintemp = xmin; xmin = xmax; xmax = xmintemp; }
                                    if (ymin > ymax) { double ymintemp = ymin; ymin = ymax; ymax = ymintemp; }
                                    // The crossing must lie within the pipe's extent on both axes,
                                    // give or take 0.001, so horizontal and vertical pipes count too.
                                    if (xmin - 0.001 < intersection.X && intersection.X < xmax + 0.001 && ymin - 0.001 < intersection.Y && intersection.Y < ymax + 0.001)
                                    {
                                        // Distance is measured from the start click, not from any
                                        // trimmed start, since the trim happens only after this
                                        // loop.
                                        double distance = CADFunction.GetDistance(pt, intersection);
                                        // Equal distances are nudged by 0.0001 until unique so
                                        // that no pipe is lost from the dictionary; two pipes both
                                        // crossed at 12.5 are stored under 12.5 and 12.5001.
                                        while (distances.ContainsKey(distance))
                                        {
                                            distance += 0.0001;
                                        }
                                        distances.Add(distance, shortestLine);
                                        if (runDistances > distance)
                                        {
                                            runDistances = distance;
                                        }
                                    }
                                }
                                // The lookup succeeds when some crossing was nearer than 50, and
                                // the leader's start is then moved onto that nearest pipe. With no
                                // crossing under 50, runDistances is still 50, and unless a
                                // crossing sits at exactly 50 the start stays at the click.
                                if (distances.ContainsKey(runDistances))
                                {
                                    Line line3 = distances[runDistances];
                                    l1.StartPoint = CADFunction.GetIntersectionOfTwoLine(line3.StartPoint, line3.EndPoint, l1.StartPoint, l1.EndPoint, 0);
                                }
                                // Sorted and then reversed, so the farthest pipe comes first and
                                // its text row is written lowest in the flag.
                                keys = new ArrayList(distances.Keys);
                                keys.Sort();
                                keys.Reverse();
                            }
                            // The third pick places the text block. If it is cancelled, the commit
                            // below still runs and the first leader segment, possibly trimmed, is
                            // kept on its own.
                            ppr3 = ed.GetCorner(ppo3);
                            if (ppr3.Status == PromptStatus.OK)
                            {
                                double xPoint3 = ppr3.Value.X;
                                double yPoint3 = ppr3.Value.Y;
                                Point3d pt3 = new Point3d(xPoint3, yPoint3, 0);
                                Line l2 = new Line(pt2, pt3);
                                l2.LayerId = layerID;
                                btr.AppendEntity(l2);
                                trans.AddNewlyCreatedDBObject(l2, true);
                                // ptd is the baseline for the first text row, 0.5 above the third
                                // pick; it rises by 2.25 for each row that is written.
                                Point3d ptd = new Point3d(pt3.X, pt3.Y + 0.5, pt3.Z);

                                foreach (double key in keys)
                                {

                                    shortestLine = distances[key];
                                    // The pipe's layer record supplies the color index that is
                                    // copied onto every text in that pipe's row.
                                    LayerTableRecord ltr = trans.GetObject(shortestLine.LayerId, OpenMode.ForRead) as LayerTableRecord;
                                    int colorIndex = ltr.EntityColor.ColorIndex;
                                    // Only pipes that carry an extension dictionary get a row; any
                                    // other pipe is skipped without advancing ptd, so it leaves no
                                    // gap in the stack.
                                    if (shortestLine.ExtensionDictionary != ObjectId.Null)
                                    {
                                        // The crossing is recomputed against the leader after any
                                        // trim of its start.
                                        Point3d intersection = CADFunction.GetIntersectionOfTwoLine(shortestLine.StartPoint, shortestLine.EndPoint, l1.StartPoint, l1.EndPoint, 0);

                                        Com.Entity.Pipe.EntPipePline pipeEntity = cadPipedPline.GetPipePlineEntity(shortestLine);
                                        // Coordinates go to the pipe entity with X and Y
                                        // exchanged: MidX takes the drawing Y and MidY the drawing
                                        // X. ReadExpNumPlineToData uses the same exchange for ExpX
                                        // and ExpY.
                                        pipeEntity.MidX = intersection.Y;
                                        pipeEntity.MidY = intersection.X;
                                        pipeEntity.MidSurf_H = intersection.Z;
                                        // GetCheQiText yields the row's strings. The switch places
                                        // only the first four, at x offsets 0.5, 6, 11.5 and 31
                                        // from ptd, and any further string passes through the
                                        // default case with no position set.
                                        string[] texts = pipeEntity.GetCheQiText();
                                        for (int i = 0; i < texts.Length; i++)
                                        {
                                            DBText txt = new DBText();
                                            txt.TextString = texts[i].ToString();
                                            double xOffset = 0;
                                            switch (i)
                                            {
                                                case 0:
                                                    xOffset = 0.5;
                                                    txt.Position = new Point3d(ptd.X + xOffset, ptd.Y, ptd.Z);
                                                    // The first string is squeezed or stretched to the
                                                    // width of a two-character reference string at
                                                    // height 1.5. If that string measures 6 and the
                                                    // reference measures 3, the width factor becomes
                                                    // 0.5.
                                                    double ltxtwith = CADFunction.GetStringLenght("管类", 1.5, txtStyleID);
                                                    txt.WidthFactor = ltxtwith / CADFunction.GetStringLenght(texts[i].ToString(), 1.5, txtStyleID);
                                                    break;
                                                case 1:
                                                    xOffset = 6;
                                                    txt.Position = new Point3d(ptd.X + xOffset, ptd.Y, ptd.Z);
                                                    break;
                                                case 2:
                                                    xOffset = 11.5;
                                                    txt.Position = new Point3d(ptd.X + xOffset, ptd.Y, ptd.Z);
                                                    break;
                                                case 3:
                                                    xOffset = 31;
                                                    txt.Position = new Point3d(ptd.X + xOffset, ptd.Y, ptd.Z);
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // Style, layer, pipe color and height 1.5 are applied
                                            // to every string, including any that fell to the
                                            // default case.
                                            txt.TextStyleId = txtStyleID;
                                            txt.LayerId = layerID;
                                            txt.ColorIndex = colorIndex;
                                            txt.Height = 1.5;
                                            btr.AppendEntity(txt);
                                            trans.AddNewlyCreatedDBObject(txt, true);
                                        }
                                        // The next row sits 2.25 higher, leaving 0.75 between rows
                                        // of 1.5-high text; the step happens once per pipe, not
                                        // per string.
                                        ptd = new Point3d(ptd.X, ptd.Y + 2.25, ptd.Z);
                                    }
                                }

                                // A 42-long horizontal line from the third pick underlines the
                                // block, so a string starting at offset 31 has 11 units of line
                                // under it.
                                double x1 = 42;
                                Point3d pt1 = new Point3d(pt3.X, pt3.Y, pt3.Z);
                                Point3d pt4 = new Point3d(pt3.X + x1, pt3.Y, pt3.Z);
                                Line l3 = new Line(pt1, pt4);
                                l3.LayerId = layerID;
                                btr.AppendEntity(l3);
                                trans.AddNewlyCreatedDBObject(l3, true);

                                // A vertical line from the third pick up to the final ptd closes
                                // the flag. With two rows written, ptd.Y is pt3.Y + 0.5 + 2 × 2.25
                                // = pt3.Y + 5.0; with none, the line is 0.5 high.
                                Line l4 = new Line(pt1, new Point3d(pt1.X, ptd.Y, pt1.Z));
                                l4.LayerId = layerID;
                                btr.AppendEntity(l4);
                                trans.AddNewlyCreatedDBObject(l4, true);
                            }
                            // A single commit covers the leader segments, the texts and the frame
                            // lines together.
                            trans.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移动管线点位
        /// </summary>
        public void MoveSingleGxDH()
        {
            //开始事务处理 
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock doc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                //让用户选择实体
                PromptEntityResult enRes = ed.GetEntity("\n请选择点号");
                // Anything other than a picked entity ends the command without opening a
                // transaction.
                if (enRes.Status == PromptStatus.OK)//选择成功
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // Layer BD holds the leaders: the search below filters on that name, and
                        // the new leader is put on it.
                        ObjectId buildBDLayer = CADLayer.CreateLayer("BD", 7);
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                       OpenMode.ForWrite) as BlockTableRecord;
                        Entity txtEntity = trans.GetObject(enRes.ObjectId, OpenMode.ForRead) as Entity;
                        // Only single-line text is moved. For any other entity a message is
                        // written and the transaction is committed with nothing changed.
                        if (txtEntity is DBText && txtEntity.Layer.ToUpper().Contains(""))
                        {
                            // The text is reopened for write because its position and
                            // justification are changed later.
                            DBText text = trans.GetObject(enRes.ObjectId, OpenMode.ForWrite) as DBText;
                            // isYdComplete marks a label whose xdata holds an origin point; such a
                            // label skips the block search, because the stored origin already
                            // gives its point.
                            bool isYdComplete = false;
                            Point3d vertex = new Point3d(text.Position.X, text.Position.Y, 0);
                            Point3d textOriPt = GetTextOriginPoint(text);
                            // Both coordinates must be non-zero for an origin to count as stored,
                            // because GetTextOriginPoint returns the world origin when either is
                            // missing.
                            if (textOriPt.X != 0.0 && textOriPt.Y != 0)
                            {
                                vertex = new Point3d(textOriPt.X,textOriPt.Y,0);
                                isYdComplete = true;
                            }
                            // Existing leaders are looked for in a 20 × 20 box centred on vertex,
                            // limited to polylines on layer BD.
                            PromptSelectionResult psr1 = ed.SelectCrossingWindow(new Point3d(vertex.X - 10, vertex.Y -10, vertex.Z), new Point3d(vertex.X + 10, vertex.Y +10, vertex.Z),
                                            new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, "BD"), new TypedValue((int)DxfCode.Start, "*Polyline") }));
                            if (psr1.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId item in psr1.Value.GetObjectIds())
                                {
                                    Polyline polyLine = trans.GetObject(item, OpenMode.ForWrite) as Polyline;
                                    ResultBuffer rb = polyLine.XData;
                                    // A polyline without xdata cannot carry this label's tag and
                                    // is passed over.
                                    if (rb == null)
                                        continue;
                                    var enumerator = rb.GetEnumerator();
                                    while (enumerator.MoveNext())
                                    {
                                        TypedValue tV = enumerator.Current;
                                        // Any xdata value equal to the label's text, with case
                                        // ignored, marks a leader of this label; both entries
                                        // PlineObjectAddXdata writes with the text match.
                                        if (tV.Value.ToString().ToUpper() == text.TextString.ToUpper())
                                        {
                                            // On a layer whose name contains T, a matching leader
                                            // is erased and its start, the point it was drawn
                                            // from, becomes vertex.
                                            if (text.Layer.ToUpper().Contains("T"))
                                            {
                                                vertex = polyLine.StartPoint;
                                                polyLine.Erase();
                                                // break ends only the scan of this polyline's xdata;
                                                // the outer loop goes on, so more than one matching
                                                // leader in the box can be erased.
                                                break;
                                            }
                                            else if (textOriPt.X != 0.0 && textOriPt.Y != 0)
                                            {
                                                // Without a T in the layer name, a leader is erased
                                                // only when its first vertex lies within 0.05 of the
                                                // stored origin on both axes.
                                                Point3d point = polyLine.GetPoint3dAt(0);
                                                if (Math.Abs(point.X - textOriPt.X) < 0.05 && Math.Abs(point.Y - textOriPt.Y) < 0.05)
                                                {
                                                    vertex = polyLine.StartPoint;
                                                    polyLine.Erase();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //选择窗选 
                            if (!isYdComplete)
                            {
                                // Without a stored origin, the label's point is found from nearby
                                // point blocks: inserts on layers matching *P* inside a 100 × 100
                                // box around vertex.
                                Point3d pt1 = new Point3d(vertex.X - 50, vertex.Y -50, vertex.Z);
                                Point3d pt2 = new Point3d(vertex.X +50, vertex.Y +50, vertex.Z);
                                SelectionFilter sf = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, "*P*"), new TypedValue((int)DxfCode.Start, "Insert") });
                                PromptSelectionResult psr = ed.SelectCrossingWindow(pt1, pt2, sf);
                                if (psr.Status == PromptStatus.OK)
                                {
                                    CADPipePoint cadPipePoint = new CADPipePoint();
                                    foreach (ObjectId item in psr.Value.GetObjectIds())
                                    {
                                        BlockReference ptBlockReference = trans.GetObject(item, OpenMode.ForRead) as BlockReference;
                                        // Blocks on layers whose name contains ZJ are never taken
                                        // as the label's point.
                                        if (ptBlockReference.Layer.ToUpper().Contains("ZJ"))
                                            continue;
                                        Com.Entity.Pipe.EntPipePoint ptEntity = cadPipePoint.GetPointEntity(ptBlockReference, false);
                                        // A block matches when its ExpNum or MapNum equals the
                                        // label with case ignored. A later match in the selection
                                        // overwrites an earlier one, so the last matching block
                                        // wins.
                                        if (ptEntity.ExpNum.ToUpper() == text.TextString.ToUpper() || ptEntity.MapNum.ToUpper() == text.TextString.ToUpper())
                                        {
                                            vertex = new Point3d(ptBlockReference.Position.X, ptBlockReference.Position.Y, 0D);
                                        }
                                        else
                                        {
                                            string strDh = ptEntity.ExpNum;
                                            if (strDh.Length >= 2)
                                            {
                                                // When the label does not match the exp or map
                                                // number directly, a rearranged ExpNum is tried. For
                                                // "LD", "LX" or "DM" prefixes, the third character
                                                // is moved to the front; "LDx12" becomes "xLD12",
                                                // and a bare "LD" has none to move and stays.
                                                // Otherwise the first two characters are swapped;
                                                // "AB7" becomes "BA7".
                                                if (strDh.Substring(0,2).ToUpper().Equals("LD")|| strDh.Substring(0, 2).ToUpper().Equals("LX")|| strDh.Substring(0, 2).ToUpper().Equals("DM"))
                                                {
                                                    strDh = strDh.Length > 2 ? strDh.Substring(2,1) + strDh.Substring(0,2).ToUpper() + strDh.Substring(3) : strDh;
                                                }
                                                else
                                                {
                                                    strDh = strDh.Substring(1, 1) + strDh.Substring(0, 1).ToUpper() + strDh.Substring(2);
                                                }
                                                // The rearranged number is also compared with case
                                                // ignored, and a match moves vertex to that block's
                                                // insertion point.
                                                if (strDh.ToUpper() == text.TextString.ToUpper())
                                                {
                                                    vertex = new Point3d(ptBlockReference.Position.X, ptBlockReference.Position.Y, 0D);
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                            // vertex is both the rubber-band base of this prompt and the first
                            // vertex of the new leader.
                            PromptPointOptions ppo = new PromptPointOptions("\n请输入新点位坐标");
                            ppo.UseBasePoint = true;
                            ppo.BasePoint = vertex;
                            PromptPointResult ppr = ed.GetPoint(ppo);
                            Point3d pt3d;
                            if (ppr.Status == PromptStatus.OK)
                            {
                                pt3d = new Point3d(ppr.Value.X, ppr.Value.Y, 0);
                            }
                            else
                            {
                                // Returning here disposes the transaction uncommitted, so any
                                // leader erased above stays in the drawing.
                                return;
                            }
                            //修改文字位置
                            double strWith = CADFunction.GetStringLenght(text.TextString, text.Height, text.TextStyleId,text.WidthFactor);
                            Point3d po1 = new Point3d();
                            Point3d po2 = new Point3d();
                            // When the old point lies right of the new one, the label ends at the
                            // new point; otherwise it starts there, so it always extends away from
                            // the leader. With pt3d at (100, 50), a width of 4 and vertex.X of
                            // 110, po1 is (96, 50.1) and po2 is (96, 50).
                            if (vertex.X > pt3d.X)
                            {
                                po1 = new Point3d(pt3d.X - strWith, pt3d.Y + 0.1, text.Position.Z);
                                po2 = new Point3d(pt3d.X - strWith, pt3d.Y, 0);
                            }
                            else
                            {
                                po1 = new Point3d(pt3d.X, pt3d.Y + 0.1, text.Position.Z);
                                po2 = new Point3d(pt3d.X + strWith, pt3d.Y, 0);
                            }
                            // Left-bottom justification with both Position and AlignmentPoint at
                            // po1 places the label's lower-left corner 0.1 above the underline.
                            text.HorizontalMode = TextHorizontalMode.TextLeft;
                            text.VerticalMode = TextVerticalMode.TextBottom;
                            text.Position = po1;
                            text.AlignmentPoint = po1;
                            // The leader runs from the old point to the new point and then along
                            // the underline to po2; ReadExpNumPlineToData relies on this vertex
                            // order.
                            Polyline pl2 = new Polyline();
                            pl2.AddVertexAt(0, new Point2d(vertex.X, vertex.Y), 0, 0, 0);
                            pl2.AddVertexAt(1, new Point2d(pt3d.X, pt3d.Y), 0, 0, 0);
                            pl2.AddVertexAt(2, new Point2d(po2.X, po2.Y), 0, 0, 0);
                            pl2.LayerId = buildBDLayer;
                            // Xdata is set before the leader is appended; it carries the label's
                            // text so that a later move can find and erase this leader.
                            PlineObjectAddXdata(trans, bt, text, pl2);
                            btr.AppendEntity(pl2);
                            trans.AddNewlyCreatedDBObject(pl2, true);
                        }
                        else
                        {
                            ed.WriteMessage("\n您所选择的不是管线点号！");
                        }
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Reads an origin point stored in a text's xdata and returns Point3d.Origin when there is
        /// none. Entries are read as pairs, a registered-app name followed by its value, and a
        /// value counts only when it comes right after one of the two names in the switch. Such a
        /// value must be stored as a real, because the cast unboxes a double. A result with either
        /// coordinate zero is dropped, so callers test both coordinates against zero to learn
        /// whether an origin is stored.
        /// </summary>
        private static Point3d GetTextOriginPoint(DBText textObject)
        {
            Point3d textOriPt = Point3d.Origin;
            ResultBuffer rb = textObject.XData;
            if (rb != null)
            {
                string appNames = "";
                double xPoint = 0.0;
                double yPoint = 0.0;
                var enumerator = rb.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    TypedValue tV = enumerator.Current;
                    if (tV.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        appNames = (string)tV.Value;
                    }
                    else
                    {
                        switch (appNames)
                        {
                            case "原点坐标X":
                                xPoint = (double)tV.Value;
                                break;
                            case "原点坐标Y":
                                yPoint = (double)tV.Value;
                                break;
                            default:
                                break;
                        }
                        // Clearing the name after every value means a name applies only to the
                        // single entry that follows it.
                        appNames = "";
                    }
                }
                if (xPoint != 0.0 && yPoint != 0)
                {
                    textOriPt = new Point3d(xPoint, yPoint, 0);
                }
            }
            return textOriPt;
        }

        /// <summary>
        /// 多选移动管线点位
        /// </summary>
        public void MoveMultipleGxDH()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock doc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //交互选择点位
                    PromptSelectionResult dsr = ed.GetSelection(new SelectionFilter(new TypedValue[]
                        { new TypedValue((int)DxfCode.LayerName, "*T*,缺陷代码*"), new TypedValue((int)DxfCode.Start, "Text") }));
                    // Texts are taken from layers matching either comma-separated pattern. If the
                    // selection is cancelled, control goes straight to the commit with nothing
                    // changed.
                    if (dsr.Status == PromptStatus.OK)
                    {
                        ObjectId buildBDLayer = CADLayer.CreateLayer("BD", 7);
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                       OpenMode.ForWrite) as BlockTableRecord;
                        // After the loop, vertex holds the last selected label's origin point, or
                        // its position when no origin is stored. It only serves as the prompt's
                        // base point and as the side test for the sort order.
                        Point3d vertex = new Point3d();
                        Dictionary<ObjectId, Point3d> objIdVertex = new Dictionary<ObjectId, Point3d>();
                        //获取文字对象ObjectId 、移动标线基点
                        foreach (ObjectId objId in dsr.Value.GetObjectIds())
                        {
                            DBText dtext = trans.GetObject(objId, OpenMode.ForWrite) as DBText;
                            vertex = dtext.Position;
                            Point3d textOriPt = GetTextOriginPoint(dtext);
                            if (textOriPt.X != 0.0 && textOriPt.Y != 0)
                            {
                                vertex = new Point3d(textOriPt.X, textOriPt.Y, 0);
                            }
                            // The dictionary keeps each label's own position, not its origin; the
                            // angles below are measured from those positions.
                            objIdVertex.Add(objId, dtext.Position);
                        }
                        //点击选择基点
                        PromptPointOptions ppo = new PromptPointOptions("\n请输入新点位坐标");
                        ppo.UseBasePoint = true;
                        ppo.BasePoint = vertex;
                        PromptPointResult ppr = ed.GetPoint(ppo);
                        Point3d pt3d;
                        if (ppr.Status == PromptStatus.OK)
                        {
                            pt3d = new Point3d(ppr.Value.X, ppr.Value.Y, 0);
                        }
                        else
                        {
                            // Cancelling returns before anything has been changed, so nothing is
                            // lost by leaving the transaction uncommitted.
                            return;
                        }
                        //计算距离/排序
                        List<double> angles = new List<double>();
                        Dictionary<double, ObjectId> angleObjIds = new Dictionary<double, ObjectId>();
                        foreach (KeyValuePair<ObjectId, Point3d> kv in objIdVertex)
                        {
                            // The angle from each label's position to the new point, as
                            // CADFunction.GetLineAngle measures it. Equal angles are nudged by
                            // 0.001 until unique, so every label keeps its own key.
                            double angle = CADFunction.GetLineAngle(kv.Value, pt3d);
                            while (angleObjIds.ContainsKey(angle))
                            {
                                angle += 0.001;
                            }
                            angleObjIds.Add(angle, kv.Key);
                            angles.Add(angle);
                        }
                        // Angles are sorted ascending when the base point lies right of the new
                        // point, and descending otherwise. Labels are stacked upward from pt3d in
                        // this order, so the sort decides which label lands lowest.
                        if (vertex.X > pt3d.X)
                        {
                            angles.Sort();
                        }
                        else
                        {
                            angles.Sort();
                            angles.Reverse();
                        }
                        foreach (double angle in angles)
                        {
                            ObjectId objId = angleObjIds[angle];
                            DBText text = trans.GetObject(objId, OpenMode.ForWrite) as DBText;
                            bool isYdComplete = false;
                            // For each label, vertex restarts at that label's position or stored
                            // origin, and it centres that label's leader search.
                            vertex = new Point3d(text.Position.X, text.Position.Y, 0);
                            Point3d textOriPt = GetTextOriginPoint(text);
                            if (textOriPt.X != 0.0 && textOriPt.Y != 0)
                            {
                                vertex = new Point3d(textOriPt.X, textOriPt.Y, 0);
                                isYdComplete = true;
                            }
                            //判断是否有标线
                            PromptSelectionResult psr1 = ed.SelectCrossingWindow(new Point3d(vertex.X - 10, vertex.Y - 10, vertex.Z), new Point3d(vertex.X + 10, vertex.Y + 10, vertex.Z),
                                            new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, "BD"), new TypedValue((int)DxfCode.Start, "*Polyline") }));
                            //移动标线
                            if (psr1.Status == PromptStatus.OK)
                            {
                                // Same leader match and erase rule as in MoveSingleGxDH, applied
                                // to each label in turn.
                                foreach (ObjectId item in psr1.Value.GetObjectIds())
                                {
                                    Polyline polyLine = trans.GetObject(item, OpenMode.ForWrite) as Polyline;
                                    ResultBuffer rb = polyLine.XData;
                                    if (rb == null)
                                        continue;
                                    var enumerator = rb.GetEnumerator();
                                    while (enumerator.MoveNext())
                                    {
                                        TypedValue tV = enumerator.Current;
                                        if (tV.Value.ToString().ToUpper() == text.TextString.ToUpper())
                                        {
                                            if (text.Layer.ToUpper().Contains("T"))
                                            {
                                                vertex = polyLine.StartPoint;
                                                polyLine.Erase();
                                                break;
                                            }
                                            else if (textOriPt.X != 0.0 && textOriPt.Y != 0)
                                            {
                                                Point3d point = polyLine.GetPoint3dAt(0);
                                                if (Math.Abs(point.X - textOriPt.X) < 0.05 && Math.Abs(point.Y - textOriPt.Y) < 0.05)
                                                {
                                                    vertex = polyLine.StartPoint;
                                                    polyLine.Erase();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //选择窗选相邻点位移动后标线连接点取0

                            Point3d ptOld = new Point3d(text.Position.X, text.Position.Y, 0);
                            // ptOld, not vertex, becomes the leader's first vertex. It starts at
                            // the label's position and is replaced by a matching block's position,
                            // or by the stored origin when one exists; vertex from the leader scan
                            // only centres the block search.
                            if (!isYdComplete)
                            {
                                // The block search box here is 300 × 300, and blocks on ZJ layers
                                // are not excluded.
                                Point3d pt1 = new Point3d(vertex.X - 150, vertex.Y - 150, vertex.Z);
                                Point3d pt2 = new Point3d(vertex.X + 150, vertex.Y + 150, vertex.Z);
                                SelectionFilter sf = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, "*P*"), new TypedValue((int)DxfCode.Start, "Insert") });
                                PromptSelectionResult psr = ed.SelectCrossingWindow(pt1, pt2, sf);
                                if (psr.Status == PromptStatus.OK)
                                {
                                    CADPipePoint cadPipePoint = new CADPipePoint();
                                    foreach (ObjectId item in psr.Value.GetObjectIds())
                                    {
                                        BlockReference ptBlockReference = trans.GetObject(item, OpenMode.ForRead) as BlockReference;
                                        Com.Entity.Pipe.EntPipePoint ptEntity = null;
                                        // A block on which GetPointEntity throws is skipped, so
                                        // one unreadable insert does not end the command.
                                        try
                                        {
                                            ptEntity = cadPipePoint.GetPointEntity(ptBlockReference, false);
                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                        if (ptEntity.ExpNum.ToUpper() == text.TextString.ToUpper()|| ptEntity.MapNum.ToUpper() == text.TextString.ToUpper())
                                        {
                                            ptOld = new Point3d(ptBlockReference.Position.X, ptBlockReference.Position.Y, 0);
                                        }
                                        else
                                        {
                                            string strDh = ptEntity.ExpNum;
                                            if (strDh.Length >= 2)
                                            {
                                                if (strDh.Substring(0, 2).ToUpper().Equals("LD") || strDh.Substring(0, 2).ToUpper().Equals("LX") || strDh.Substring(0, 2).ToUpper().Equals("DM"))
                                                {
                                                    strDh = strDh.Length > 2 ? strDh.Substring(2, 1) + strDh.Substring(0, 2).ToUpper() + strDh.Substring(3) : strDh;
                                                }
                                                else
                                                {
                                                    strDh = strDh.Substring(1, 1) + strDh.Substring(0, 1).ToUpper() + strDh.Substring(2);
                                                }
                                                if (strDh.ToUpper() == text.TextString.ToUpper())
                                                {
                                                    ptOld = new Point3d(ptBlockReference.Position.X, ptBlockReference.Position.Y, 0);
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                            else
                            {
                                ptOld = new Point3d(textOriPt.X, textOriPt.Y, textOriPt.Z);
                            }
                            double strWith = CADFunction.GetStringLenght(text.TextString, text.Height, text.TextStyleId,text.WidthFactor);
                            Point3d po1 = new Point3d();
                            Point3d po2 = new Point3d();
                            // The side test uses ptOld, so each label extends away from its own
                            // old point rather than from the shared base point.
                            if (ptOld.X > pt3d.X)
                            {
                                po1 = new Point3d(pt3d.X - strWith, pt3d.Y + 0.1, text.Position.Z);
                                po2 = new Point3d(pt3d.X - strWith, pt3d.Y, 0);
                            }
                            else
                            {
                                po1 = new Point3d(pt3d.X, pt3d.Y + 0.1, text.Position.Z);
                                po2 = new Point3d(pt3d.X + strWith, pt3d.Y, 0);
                            }
                            // Left/baseline justification, so Position places the text at po1
                            // whatever justification it had.
                            text.HorizontalMode = TextHorizontalMode.TextLeft;
                            text.VerticalMode = TextVerticalMode.TextBase;
                            text.Position = po1;
                            Polyline pl2 = new Polyline();
                            // Same three-vertex order as the single move: old point, new point,
                            // then the underline end.
                            pl2.AddVertexAt(0, new Point2d(ptOld.X, ptOld.Y), 0, 0, 0);
                            pl2.AddVertexAt(1, new Point2d(pt3d.X, pt3d.Y), 0, 0, 0);
                            pl2.AddVertexAt(2, new Point2d(po2.X, po2.Y), 0, 0, 0);
                            pl2.LayerId = buildBDLayer;
                            PlineObjectAddXdata(trans, bt, text, pl2);
                            btr.AppendEntity(pl2);
                            trans.AddNewlyCreatedDBObject(pl2, true);
                            // Each following label goes one text height plus 0.3 higher. With
                            // height 2 the placement point climbs 2.3 per label, and each leader's
                            // corner climbs with it.
                            pt3d = new Point3d(pt3d.X, pt3d.Y + text.Height + 0.3,pt3d.Z);
                        }
                    }
                    // One commit covers every moved label, every erased leader and every new
                    // leader.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Tags a leader with its label's text in two ways: under the fixed app name it stores the
        /// label's text, and under an app named by the label's text it stores the fixed string. Any
        /// app name not yet in the RegAppTable is registered first, because xdata can only use
        /// registered names. Any exception is caught and only its message is kept; the polyline
        /// then gets no xdata from this call.
        /// </summary>
        public static void PlineObjectAddXdata(Transaction trans, BlockTable bt, DBText textObject, Polyline plineObject)
        {
            try
            {
                // The table is opened for write because new records may be added to it.
                RegAppTable regTable = trans.GetObject(bt.Database.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                List<TypedValue> tvs = new List<TypedValue>()
                {
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "点号扯旗"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, textObject.TextString),
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName,textObject.TextString),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "点号扯旗"),
                };
                foreach (TypedValue tv in tvs)
                {
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        string strApp = tv.Value.ToString();
                        // The Has check registers each name only once, so a label that is moved
                        // again reuses its existing record.
                        if (!regTable.Has(strApp))
                        {
                            RegAppTableRecord regTableRecord = new RegAppTableRecord();
                            regTableRecord.Name = strApp;
                            regTable.Add(regTableRecord);
                            trans.AddNewlyCreatedDBObject(regTableRecord, true);
                        }
                    }
                }
                ResultBuffer resultBuffer = new ResultBuffer(tvs.ToArray());
                // The assembled buffer replaces the polyline's xdata as a whole.
                plineObject.XData = resultBuffer;
            }
            catch (Exception ex)
            {
                string ee = ex.Message;
            }
        }


        /// <summary>
        /// 读取点号扯旗线（TDH、TDD在BD图层画的、带“点号扯旗”扩展数据的标线），把各点号文字的位置作为物探点号坐标写入数据库
        /// </summary>
        /// <returns>写入坐标的管点个数</returns>
        public int ReadExpNumPlineToData()
        {
            // Stays 0 when the selection is cancelled or finds nothing.
            int count = 0;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock doc = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Selects only BD polylines that carry xdata under the fixed app name that
                // PlineObjectAddXdata writes.
                PromptSelectionResult psr = ed.GetSelection(new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, "BD"), new TypedValue((int)DxfCode.Start, "*Polyline"),
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "点号扯旗") }));
                if (psr.Status == PromptStatus.OK)
                {
                    List<Com.Entity.Pipe.EntPipePoint> points = new List<Com.Entity.Pipe.EntPipePoint>();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId objId in psr.Value.GetObjectIds())
                        {
                            Polyline polyLine = trans.GetObject(objId, OpenMode.ForRead) as Polyline;
                            TypedValue[] values = polyLine.XData.AsArray();
                            // Index of that app entry; the entry after it holds the label's text,
                            // which becomes ExpNum.
                            int index = Array.FindIndex(values, b => b.TypeCode == (int)DxfCode.ExtendedDataRegAppName && b.Value.ToString() == "点号扯旗");
                            // 标线的第二、三个顶点是点号文字下的横线，文字左下角在横线左端之上0.1处
                            Point2d ptCorner = polyLine.GetPoint2dAt(1);
                            Point2d ptEnd = polyLine.GetPoint2dAt(2);
                            Com.Entity.Pipe.EntPipePoint point = new Com.Entity.Pipe.EntPipePoint();
                            point.ExpNum = values[index + 1].Value.ToString();
                            // ExpX is the underline's Y plus 0.1, the label's base height, and
                            // ExpY is the smaller X of the underline's ends, which is the label's
                            // left edge in both placements. With a corner at (100, 50) and an end
                            // at (96, 50), ExpX is 50.1 and ExpY is 96. X and Y are exchanged here
                            // as for MidX and MidY in PipeCheQi.
                            point.ExpX = ptCorner.Y + 0.1;
                            point.ExpY = Math.Min(ptCorner.X, ptEnd.X);
                            points.Add(point);
                        }
                        // The transaction only reads entities; the coordinates are written after
                        // it closes, in one call whose result is returned as the count.
                        trans.Commit();
                    }
                    count = new DaoFactory.DaoPipe.DaoPipePoint().UpdateExpNumCoordinate(points);
                }
            }
            return count;
        }
    }
}
