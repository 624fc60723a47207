/*
 * Prompts the user in the active drawing to select objects while holding a document lock on it,
 * and accepts only objects that pass a combined layer-name and entity-type filter.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace TortaFen.CADEntity
{
    public class CADEntityXData
    {
        public void ReadXData_GzCG()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (DocumentLock documentLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The fourteen entries form one OR over three AND groups, each pairing a
                // layer-name wildcard with an entity-type match; the operator entries must open
                // and close in matching pairs.
                TypedValue[] filterType = new TypedValue[14];
                filterType[0] = new TypedValue((int)DxfCode.Operator, "<or");
                filterType[1] = new TypedValue((int)DxfCode.Operator, "<and");
                // First group: block references (DXF type INSERT) on layers whose names end in
                // "Point".
                filterType[2] = new TypedValue((int)DxfCode.LayerName, "*Point");
                filterType[3] = new TypedValue((int)DxfCode.Start, "Insert");
                filterType[4] = new TypedValue((int)DxfCode.Operator, "and>");
                filterType[5] = new TypedValue((int)DxfCode.Operator, "<and");
                // Second group: layers ending in "Line" with the entity type named by this exact
                // string.
                filterType[6] = new TypedValue((int)DxfCode.LayerName, "*Line");
                filterType[7] = new TypedValue((int)DxfCode.Start, "符合库关联曲线");
                filterType[8] = new TypedValue((int)DxfCode.Operator, "and>");
                filterType[9] = new TypedValue((int)DxfCode.Operator, "<and");
                filterType[10] = new TypedValue((int)DxfCode.LayerName, "*Line");
                // Third group: layers ending in "Line" with any entity type whose name ends in
                // "line".
                filterType[11] = new TypedValue((int)DxfCode.Start, "*line");
                filterType[12] = new TypedValue((int)DxfCode.Operator, "and>");
                filterType[13] = new TypedValue((int)DxfCode.Operator, "or>");
                SelectionFilter sfilter = new SelectionFilter(filterType);
                // Any status other than OK, such as a cancelled prompt, skips the block below.
                PromptSelectionResult acSSPrompt = ed.GetSelection(sfilter);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                }
            }
        }
    }
}
