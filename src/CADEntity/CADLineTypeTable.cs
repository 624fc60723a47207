/*
 * Builds linetypes in the working database's linetype table: a plain dashed type, a drain-flow
 * type that draws ">>" along the line, and complex types whose pattern embeds a label text. Each
 * method first looks the name up and returns the existing id, so repeat calls reuse one record.
 * Otherwise it fills a new record's dash, shape and text elements, adds it, registers it with the
 * transaction and commits. Text elements use text style ids returned by
 * CADTextStyle.CreateTextStyle. For the labelled types, a direction flag picks both the name
 * prefix and whether the label is drawn upright or turned half a turn.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace TortaFen.CADEntity
{
    public class CADLineTypeTable
    {
        /// <summary>
        /// Creates or reuses the linetype named "NullPipe": a dash of 1 followed by a gap of 0.5,
        /// repeated.
        /// </summary>
        public static ObjectId CreateNullPipeLineType()
        {
            Database pDatabase = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            ObjectId lTypeId = ObjectId.Null;
            using (Transaction pTrans = pDatabase.TransactionManager.StartTransaction())
            {
                LinetypeTable ltt = (LinetypeTable)pTrans.GetObject(pDatabase.LinetypeTableId, OpenMode.ForWrite);
                const string LtName = "NullPipe";
                if (ltt.Has(LtName))
                {
                    lTypeId = ltt[LtName];
                }
                else
                {
                    LinetypeTableRecord ltrec = new LinetypeTableRecord();
                    ltrec.AsciiDescription = "空管";
                    // The pattern length equals the sum of the absolute dash lengths, 1 + 0.5 =
                    // 1.5, so changing a dash means changing this total too.
                    ltrec.PatternLength = 1.5;
                    ltrec.NumDashes = 2;
                    ltrec.SetDashLengthAt(0, 1);
                    ltrec.SetDashLengthAt(1, -0.5);
                    ltrec.Name = LtName;
                    lTypeId = ltt.Add(ltrec);
                    pTrans.AddNewlyCreatedDBObject(ltrec, true);
                    // The commit sits only on the creation path; when the name already exists the
                    // transaction ends without a commit, which loses nothing since only a lookup
                    // was made.
                    pTrans.Commit();
                }
            }
            return lTypeId;
        }

        /// <summary>
        /// Creates or reuses a fixed drain linetype (a dash of 1.6, a text element drawing
        /// "&gt;&gt;" and a gap of 0.4) while holding a document lock on the active document.
        /// </summary>
        public static ObjectId CreateDrainLineType()
        {
            ObjectId lTypeId = ObjectId.Null;
            using (DocumentLock documentLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database pDatabase = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction pTrans = pDatabase.TransactionManager.StartTransaction())
                {
                    LinetypeTable ltt = (LinetypeTable)pTrans.GetObject(pDatabase.LinetypeTableId, OpenMode.ForWrite);
                    const string LtName = "排水线型";
                    if (ltt.Has(LtName))
                    {
                        lTypeId = ltt[LtName];
                    }
                    else
                    {
                        LinetypeTableRecord ltrec = new LinetypeTableRecord();

                        ltrec.Name = LtName;
                        ltrec.AsciiDescription = "排水流向";
                        ltrec.PatternLength = 2;
                        // Three elements: index 0 is the dash, index 1 gets no length here and
                        // only carries the text, and index 2 is the gap, so the 2.0 pattern length
                        // is 1.6 + 0.4.
                        ltrec.NumDashes = 3;
                        ltrec.SetDashLengthAt(0, 1.6);
                        // The id returned by CreateTextStyle becomes the style of the text
                        // element; the call runs while this transaction is still open.
                        ltrec.SetShapeStyleAt(1, CADTextStyle.CreateTextStyle("LinePsTypeFont", "txt.shx", "hzdx.shx"));
                        ltrec.SetShapeNumberAt(1, 0);
                        // The offset shifts the text relative to its position in the pattern, and
                        // the scale sets its size, both in pattern units.
                        ltrec.SetShapeOffsetAt(1, new Vector2d(-0.1, -0.128));
                        ltrec.SetShapeScaleAt(1, 0.25);
                        // Not UCS-oriented means the rotation of 0 is taken relative to the line's
                        // direction, so the ">>" turns with each segment.
                        ltrec.SetShapeIsUcsOrientedAt(1, false);
                        ltrec.SetShapeRotationAt(1, 0);
                        ltrec.SetTextAt(1, ">>");
                        ltrec.SetDashLengthAt(2, -0.4);
                        lTypeId = ltt.Add(ltrec);
                        pTrans.AddNewlyCreatedDBObject(ltrec, true);
                        pTrans.Commit();
                    }
                }
            }
            return lTypeId;
        }

        /// <summary>
        /// Passing ObjectId.Null for both styles makes the full overload obtain them through
        /// CreateTextStyle.
        /// </summary>
        public static ObjectId CreatePsLineType(string LineTypeText, bool bolAspect)
        {
            return CreatePsLineType(LineTypeText, bolAspect, ObjectId.Null, ObjectId.Null);
        }

        /// <summary>
        /// The name is built from the flow direction plus the text, so each direction and label
        /// pair gets its own line type; the pattern length grows by 0.08 per character.
        /// </summary>
        public static ObjectId CreatePsLineType(string LineTypeText, bool bolAspect, ObjectId objIdDrainLineFont, ObjectId objIdLineTypeFont)
        {
            Database pDatabase = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            ObjectId lTypeId = ObjectId.Null;
            using (Transaction pTrans = pDatabase.TransactionManager.StartTransaction())
            {
                // The label becomes part of the linetype name, where an asterisk is not allowed,
                // so "3*4" becomes "3X4" before it is used for both the name and the text.
                if (LineTypeText.Contains("*"))
                {
                    LineTypeText = LineTypeText.Replace("*", "X");
                }
                if (objIdDrainLineFont == ObjectId.Null)
                {
                    objIdDrainLineFont = CADTextStyle.CreateTextStyle("DrainLineFont", "txt.shx", "hzdxt.shx");
                }
                // Without a given style id, the label's text style comes from CreateTextStyle.
                if (objIdLineTypeFont == ObjectId.Null)
                {
                    objIdLineTypeFont = CADTextStyle.CreateTextStyle("LineTypeFont", "rs.shx", "hzdxt.shx");
                }
                LinetypeTable ltt = (LinetypeTable)pTrans.GetObject(pDatabase.LinetypeTableId, OpenMode.ForWrite);
                string LtName = "排水流向";
                // The prefix keeps the two directions apart: label "DN300" gives "正流向DN300" for
                // true and "反流向DN300" for false.
                if (bolAspect)
                {
                    LtName = "正流向" + LineTypeText;
                }
                else
                {
                    LtName = "反流向" + LineTypeText;
                }
                if (ltt.Has(LtName))
                {
                    lTypeId = ltt[LtName];
                }
                else
                {
                    LinetypeTableRecord ltrec = new LinetypeTableRecord();

                    ltrec.Name = LtName;
                    ltrec.AsciiDescription = "排水流向";
                    // The sum of the absolute dash lengths: a 4-character label gives 2.1 + 0.32 = 2.42.
                    ltrec.PatternLength = (2.1 + 0.08 * LineTypeText.Length);
                    // Four elements: a dash of 1.6, the ">>" text element with no length set, a
                    // 0.5 gap holding the label, and a trailing gap sized to the label.
                    ltrec.NumDashes = 4;
                    ltrec.SetDashLengthAt(0, 1.6);
                    ltrec.SetShapeStyleAt(1, CADTextStyle.CreateTextStyle("LinePsTypeFont", "txt.shx", "hzdx.shx"));
                    ltrec.SetShapeNumberAt(1, 0);
                    ltrec.SetShapeOffsetAt(1, new Vector2d(-0.1, -0.128));
                    ltrec.SetShapeScaleAt(1, 0.25);
                    ltrec.SetShapeIsUcsOrientedAt(1, false);
                    ltrec.SetShapeRotationAt(1, 0);
                    ltrec.SetTextAt(1, ">>");
                    ltrec.SetDashLengthAt(2, -0.5);
                    ltrec.SetShapeStyleAt(2, objIdLineTypeFont);
                    ltrec.SetShapeNumberAt(2, 0);
                    // Forward labels sit slightly before and below the gap's start. Reversed
                    // labels are turned by pi, and the x offset 0.08 × (n − 0.5) moves the anchor
                    // along the label: 4 characters give 0.28, with y 0.05.
                    if (bolAspect)
                    {
                        ltrec.SetShapeOffsetAt(2, new Vector2d(-0.2, -0.05));
                        ltrec.SetShapeRotationAt(2, (0));
                    }
                    else
                    {
                        ltrec.SetShapeOffsetAt(2, new Vector2d((0.08 * (LineTypeText.Length - 0.5)), 0.05));
                        ltrec.SetShapeRotationAt(2, Math.PI);   //180 DEGREE
                    }
                    ltrec.SetShapeScaleAt(2, 0.1);
                    ltrec.SetShapeIsUcsOrientedAt(2, false);
                    ltrec.SetTextAt(2, LineTypeText);
                    // The trailing gap allows 0.08 per label character at scale 0.1, so 4
                    // characters give 0.32 and the dash resumes after the text.
                    ltrec.SetDashLengthAt(3, -(0.08 * (LineTypeText.Length)));
                    lTypeId = ltt.Add(ltrec);
                    pTrans.AddNewlyCreatedDBObject(ltrec, true);
                    pTrans.Commit();
                }
            }
            return lTypeId;
        }

        /// <summary>
        /// Passing ObjectId.Null makes the full overload obtain the label style through
        /// CreateTextStyle.
        /// </summary>
        public static ObjectId CreateComplexLineType(string LineTypeText, bool bolAspect)
        {
            return CreateComplexLineType(LineTypeText, bolAspect, ObjectId.Null);
        }

        /// <summary>
        /// Label linetype named "正" or "反" plus the text: a dash of 2, a 0.2 gap carrying the label
        /// and a trailing gap of 0.08 per character, so "W" gives a pattern length of 2.2 + 0.08 =
        /// 2.28.
        /// </summary>
        public static ObjectId CreateComplexLineType(string LineTypeText, bool bolAspect, ObjectId objIdLineTypeFont)
        {
            Database pDatabase = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            ObjectId lTypeId = ObjectId.Null;
            using (Transaction pTrans = pDatabase.TransactionManager.StartTransaction())
            {
                if (objIdLineTypeFont == ObjectId.Null)
                {
                    objIdLineTypeFont = CADTextStyle.CreateTextStyle("LineTypeFont", "rs.shx", "hzdxt.shx");
                }
                LinetypeTable ltt = (LinetypeTable)pTrans.GetObject(pDatabase.LinetypeTableId, OpenMode.ForWrite);
                string LtName = "";
                if (bolAspect)
                {
                    LtName = "正" + LineTypeText;
                }
                else
                {
                    LtName = "反" + LineTypeText;
                }
                if (ltt.Has(LtName))
                {
                    lTypeId = ltt[LtName];
                }
                else
                {
                    LinetypeTableRecord ltrec = new LinetypeTableRecord();
                    ltrec.Name = LtName;
                    // The description repeats the label between underscores so the pattern can be
                    // previewed as plain text.
                    ltrec.AsciiDescription = "________ " + LineTypeText + " ________ " + LineTypeText + " ________ " + LineTypeText + " ________";
                    ltrec.PatternLength = (2.2 + 0.08 * LineTypeText.Length);
                    ltrec.NumDashes = 3;
                    ltrec.SetDashLengthAt(0, 2);
                    ltrec.SetDashLengthAt(1, -0.2);
                    ltrec.SetShapeStyleAt(1,objIdLineTypeFont);
                    ltrec.SetShapeNumberAt(1, 0);
                    // The reversed branch places the label as CreatePsLineType does: rotation pi
                    // with x offset 0.08 × (n − 0.5), so 2 characters give 0.12.
                    if (bolAspect)
                    {
                        ltrec.SetShapeOffsetAt(1, new Vector2d(-0.08, -0.05));
                        ltrec.SetShapeRotationAt(1, 0);   //0 DEGREE
                    }
                    else
                    {
                        ltrec.SetShapeOffsetAt(1, new Vector2d((0.08 * (LineTypeText.Length - 0.5)), 0.05));
                        ltrec.SetShapeRotationAt(1, Math.PI);   //180 DEGREE
                    }
                    ltrec.SetShapeScaleAt(1, 0.1);
                    ltrec.SetShapeIsUcsOrientedAt(1, false);
                    ltrec.SetTextAt(1, LineTypeText);
                    ltrec.SetDashLengthAt(2, -0.08 * (LineTypeText.Length));
                    lTypeId = ltt.Add(ltrec);
                    pTrans.AddNewlyCreatedDBObject(ltrec, true);
                    pTrans.Commit();
                }
            }
            return lTypeId;
        }

        public static ObjectId CreateNullPipeComplexLineType(string LineTypeText, bool bolAspect)
        {
            return CreateNullPipeComplexLineType(LineTypeText, bolAspect, ObjectId.Null);
        }

        /// <summary>
        /// Same label layout, but with three short dashes ahead of the label; names are "Null正" or
        /// "Null反" plus the text.
        /// </summary>
        public static ObjectId CreateNullPipeComplexLineType(string LineTypeText, bool bolAspect,ObjectId objIdLineTypeFont)
        {
            Database pDatabase = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            ObjectId lTypeId = ObjectId.Null;
            using (Transaction pTrans = pDatabase.TransactionManager.StartTransaction())
            {
                if (objIdLineTypeFont == ObjectId.Null)
                {
                    objIdLineTypeFont = CADTextStyle.CreateTextStyle("LineTypeFont", "rs.shx", "hzdxt.shx");
                }
                LinetypeTable ltt = (LinetypeTable)pTrans.GetObject(pDatabase.LinetypeTableId, OpenMode.ForWrite);
                string LtName = "";
                if (bolAspect)
                {
                    LtName = "Null正" + LineTypeText;
                }
                else
                {
                    LtName = "Null反" + LineTypeText;
                }
                if (ltt.Has(LtName))
                {
                    lTypeId = ltt[LtName];
                }
                else
                {
                    // A null or empty label creates nothing, so the method returns ObjectId.Null
                    // unless a type named just "Null正" or "Null反" already exists.
                    if (!string.IsNullOrEmpty(LineTypeText))
                    {
                        LinetypeTableRecord ltrec = new LinetypeTableRecord();
                        ltrec.Name = LtName;
                        ltrec.AsciiDescription = "---- " + LineTypeText + " ---- " + LineTypeText + " ---- " + LineTypeText + " ----";
                        // The sum of the absolute dash lengths: 3 characters give 2.33 + 0.24 = 2.57.
                        ltrec.PatternLength = (2.33 + 0.08 * LineTypeText.Length);
                        // Seven elements: dashes of 0.5 at indexes 0, 2 and 4, gaps of 0.25 at 1,
                        // 3 and 5 with the last of these carrying the label, and a trailing gap at
                        // 6.
                        ltrec.NumDashes = 7;
                        ltrec.SetDashLengthAt(0, 0.5);
                        ltrec.SetDashLengthAt(1, -0.25);
                        ltrec.SetDashLengthAt(2, 0.5);
                        ltrec.SetDashLengthAt(3, -0.25);
                        ltrec.SetDashLengthAt(4, 0.5);
                        ltrec.SetDashLengthAt(5, -0.25);
                        ltrec.SetShapeStyleAt(5, objIdLineTypeFont);
                        ltrec.SetShapeNumberAt(5, 0);
                        if (bolAspect)
                        {
                            ltrec.SetShapeOffsetAt(5, new Vector2d(-0.08, -0.05));
                            ltrec.SetShapeRotationAt(5, 0);   //0 DEGREE
                        }
                        else
                        {
                            ltrec.SetShapeOffsetAt(5, new Vector2d((0.08 * (LineTypeText.Length - 0.5)), 0.05));
                            ltrec.SetShapeRotationAt(5, Math.PI);   //180 DEGREE
                        }
                        ltrec.SetShapeScaleAt(5, 0.1);
                        ltrec.SetShapeIsUcsOrientedAt(5, false);
                        ltrec.SetTextAt(5, LineTypeText);
                        // This trailing gap is one character wider than the label, so 3 characters
                        // give 0.32; that extra 0.08 is why the fixed part of the pattern length
                        // is 2.33 rather than 2.25.
                        ltrec.SetDashLengthAt(6, -0.08 * (LineTypeText.Length + 1));
                        lTypeId = ltt.Add(ltrec);
                        pTrans.AddNewlyCreatedDBObject(ltrec, true);
                        pTrans.Commit();
                    }
                }
            }
            return lTypeId;
        }
    }
}
