/*
 * Places each point's label text on its block: every selected block reference on a layer ending in
 * SPOINT is checked against nearby text on a layer ending in SMARK, and a lone match is moved to
 * the block's insertion point. All reads and writes happen in one transaction that is committed at
 * the end.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;

namespace TortaFen.CADCmd
{
    public class CADCmdTemp:CADCmdBase
    {
        [CommandMethod("FindTextString")]
        public void CmdFindTextString()
        {
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            Editor acCurEd = Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // The filter keeps the user's pick to Insert entities, so the as-cast to
                // BlockReference below yields a block; the layer value is a wildcard pattern
                // matching any name that ends in SPOINT.
                TypedValue[] acTypValAr = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Insert"), new TypedValue((int)DxfCode.LayerName, "*SPOINT") };
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acPmtSelRes = acCurEd.GetSelection(acSelFtr);
                if (acPmtSelRes.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acPmtSelRes.Value;
                    ObjectId[] arrObjIds = acSSet.GetObjectIds();
                    foreach (var item in arrObjIds)
                    {
                        BlockReference oldblock = acTrans.GetObject(item, OpenMode.ForRead) as BlockReference;
                        Point3d oldPoint = oldblock.Position;
                        // Builds a square search window 4 units wide centred on the block: a block
                        // at (100, 50) gives corners (102, 52) and (98, 48), with Z forced to 0.
                        double moveLen = 2;
                        Point3d maxPoint = new Point3d(oldPoint.X + moveLen, oldPoint.Y + moveLen, 0);
                        Point3d minPoint = new Point3d(oldPoint.X - moveLen, oldPoint.Y - moveLen, 0);
                        TypedValue[] acTypValAr1 = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Text"), new TypedValue((int)DxfCode.LayerName, "*SMARK")  };
                        // Crossing selection also catches text that only partly overlaps the
                        // window, filtered to Text entities on layers ending in SMARK.
                        PromptSelectionResult psr = acCurEd.SelectCrossingWindow(maxPoint, minPoint, new SelectionFilter(acTypValAr1));
                        if (psr.Status == PromptStatus.OK)
                        {
                            List<DBText> txTList = new List<DBText>();
                            ObjectId[] objIds = psr.Value.GetObjectIds();
                            foreach (var item2 in objIds)
                            {
                                DBText text = acTrans.GetObject(item2, OpenMode.ForWrite) as DBText;
                                txTList.Add(text);
                            }
                            // Text is moved only when exactly one candidate is found; with none or
                            // several the texts are left where they are, even though they were
                            // opened for write.
                            if (txTList.Count == 1)
                            {
                                txTList[0].Position = oldPoint;
                            }
                        }
                    }
                }
                // Commit runs whether or not a selection was made, so every text position set in
                // the loop is saved together.
                acTrans.Commit();
            }
        }
    }
}
