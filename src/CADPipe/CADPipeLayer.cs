/*
 * Recolors each layer in the working database whose name starts with a key of the given map, using
 * the mapped AutoCAD color index. Inside a document lock, one transaction covers all layers, so
 * the changes commit together.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;

namespace TortaFen.CADPipe
{
    public class CADPipeLayer
    {
        /// <summary>
        /// 批量修改之坐图层颜色
        /// </summary>
        public void ModifyPsLayerColor(Dictionary<string, int> dic)
        {
            var db = HostApplicationServices.WorkingDatabase;
            // The active document stays locked while the layer table is open for write.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var tb = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    foreach (ObjectId id in tb)
                    {
                        var layerTableRecord = trans.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                        if (layerTableRecord != null)
                        {
                            // Every key is tested, so if several prefixes match, such as "A" and
                            // "AB" for layer "ABC", the last match in enumeration order sets the
                            // color.
                            foreach (KeyValuePair<string, int> item in dic)
                            {
                                // Both strings are upper-cased before the ordinal prefix test,
                                // which makes the match ignore case.
                                if (layerTableRecord.Name.ToUpper().StartsWith(item.Key.ToUpper(), StringComparison.Ordinal))
                                {
                                    layerTableRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)item.Value);
                                }
                            }
                        }
                    }
                    trans.Commit();
                    trans.Dispose();
                }
            }
            // This runs only after the lock has been released.
            CADAppliction.SetCADFocus();
        }
    }
}
