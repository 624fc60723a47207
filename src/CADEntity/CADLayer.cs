/*
 * Gets or creates a named layer in the working database, with three overloads that differ only in
 * how the new layer's colour is given. Each locks the active document and opens the layer table
 * for write inside a transaction. When the name exists, it returns that layer's id unchanged and
 * ignores the colour arguments. Otherwise it adds a new record with the name and colour, registers
 * it with the transaction and commits, so the layer exists only after the commit.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace TortaFen.CADEntity
{
    public class CADLayer
    {
        /// <summary>
        /// ColorInt is cast to short and used as an AutoCAD Color Index, so 1 gives ACI colour 1.
        /// </summary>
        public static ObjectId CreateLayer(string LayerName, int ColorInt)
        {
            ObjectId layerId;
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LayerTable layer = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    if (layer.Has(LayerName))
                    {
                        layerId = layer[LayerName];
                    }
                    else
                    {
                        LayerTableRecord layerRecord = new LayerTableRecord();
                        layerRecord.Name = LayerName;
                        layerRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)ColorInt);
                        layerId = layer.Add(layerRecord);
                        // Registering the new record lets the transaction own it and write it to
                        // the database together with the table change.
                        trans.AddNewlyCreatedDBObject(layerRecord, true);
                    }
                    // On the existing-name path nothing was changed, so this commit only closes
                    // the lookup.
                    trans.Commit();
                }
            }
            return layerId;
        }

        /// <summary>
        /// byteColors is read at indexes 0, 1 and 2 as red, green and blue, so it needs at least
        /// three entries, and only when the layer is new.
        /// </summary>
        public static ObjectId CreateLayer(string LayerName, byte[] byteColors, bool isToColorInt7 = true, int intColorIndex = 7)
        {
            ObjectId layerId;
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LayerTable layer = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    if (layer.Has(LayerName))
                    {
                        layerId = layer[LayerName];
                    }
                    else
                    {
                        LayerTableRecord layerRecord = new LayerTableRecord();
                        layerRecord.Name = LayerName;
                        // Pure black becomes an index colour when isToColorInt7 is true: {0,0,0}
                        // with defaults gives ACI 7, and with intColorIndex 3 gives ACI 3. {0,0,0}
                        // with the flag false, or any other triple such as {255,0,0}, becomes that
                        // RGB colour.
                        if (isToColorInt7 == true && byteColors[0] == 0 && byteColors[1] == 0 && byteColors[2] == 0)
                        {
                            if (intColorIndex == 7)
                            {
                                layerRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, 7);
                            }
                            else
                            {
                                layerRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)intColorIndex);
                            }
                        }
                        else
                        {
                            layerRecord.Color = Color.FromRgb(byteColors[0], byteColors[1], byteColors[2]);
                        }
                        layerId = layer.Add(layerRecord);
                        trans.AddNewlyCreatedDBObject(layerRecord, true);
                    }
                    trans.Commit();
                }
            }
            return layerId;
        }

        /// <summary>
        /// The given Color object is assigned to the new layer directly, so an index colour, an RGB
        /// colour or any other colour method passes through as given.
        /// </summary>
        public static ObjectId CreateLayer(string LayerName, Color color)
        {
            ObjectId layerId;
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LayerTable layer = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    if (layer.Has(LayerName))
                    {
                        layerId = layer[LayerName];
                    }
                    else
                    {
                        LayerTableRecord layerRecord = new LayerTableRecord();
                        layerRecord.Name = LayerName;
                        layerRecord.Color = color;
                        layerId = layer.Add(layerRecord);
                        trans.AddNewlyCreatedDBObject(layerRecord, true);
                    }
                    trans.Commit();
                }
            }
            return layerId;
        }
    }
}
