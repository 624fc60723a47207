/*
 * Asks the user to select circles in the active drawing and writes a header row plus one
 * comma-separated row per circle: layer, color index, radius, and center X, Y and Z. The document
 * stays locked for the whole run, and the circles are read inside one transaction before the rows
 * go to the file writer.
 */
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcRx = Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Globalization;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace TortaFen.CADExport
{
    public class ExportEntityData
    {
        /// <summary>
        /// 读取圆形实体数据
        /// </summary>
        public static void GetCircleEntityData()
        {
            var doc = AcApp.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                Database acCurDb = HostApplicationServices.WorkingDatabase;

                //CAD 中的实体构成  Handle(自己定义的实体句柄，用于定位到绘图区中的该实体) + Entity(三大要素--对于不同的实体其自己的特性)
                //读取绘图区中所有圆形实体的半径、中心点、直径(图层、颜色、圆心高程)
                //前提 -- 圆全部在一个平面内

                //利用筛选条件，选择对应的实体
                TypedValue[] acTypValAr = new TypedValue[] { new TypedValue((int)DxfCode.Start, "Circle") };
                // The filter keeps only entities whose DXF type name is Circle, so each selected
                // id is expected to open as a Circle below.
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionResult acSSPrompt = ed.GetSelection(acSelFtr); //获取需要筛选的选择集   
                // Continues when the prompt returned OK, or when a selection set with at least one
                // item came back anyway.
                if (acSSPrompt.Status == PromptStatus.OK || (acSSPrompt.Value != null && acSSPrompt.Value.Count != 0))
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())//开启事务，在没有改动数据库信息时可以不开启
                    {
                        ObjectId[] m_IDs = acSSPrompt.Value.GetObjectIds();
                        List<string> dataLineInfos = new List<string>();
                        dataLineInfos.Add("图层名称,颜色,半径,圆心X坐标,圆心Y坐标,圆心Z高程");
                        for (int i = 0; i < m_IDs.Length; i++)
                        {
                            ObjectId objID = m_IDs[i];
                            Circle circle = acTrans.GetObject(objID, OpenMode.ForRead) as Circle;
                            Point3d centerPoint = circle.Center;
                            // Invariant culture keeps '.' as the decimal mark so numbers never
                            // clash with the comma separator; for example, radius 2.5 at (10,
                            // 4.25, 0) gives ...,2.50,10.000,4.250,0.000.
                            string dataLineInfo = circle.Layer + "," + circle.ColorIndex.ToString() + "," + circle.Radius.ToString("0.00", CultureInfo.InvariantCulture) + "," + centerPoint.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + centerPoint.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + centerPoint.Z.ToString("0.000", CultureInfo.InvariantCulture);
                            dataLineInfos.Add(dataLineInfo);
                        }
                        // The header and the circle rows are passed to the file writer in
                        // selection order.
                        Com.Function.FileClass.WriteFile(dataLineInfos);
                        acTrans.Commit();
                    }
                }
            }
        }
    }
}
