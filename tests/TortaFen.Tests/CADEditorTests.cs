using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TortaFen.CADEdit;
using TortaFen.CADEntity;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 编辑器脚本输入、图层操作与图形文件
    /// </summary>
    public class CADEditorTests
    {
        private static string Frozen()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                return string.Join(",", lt.Cast<ObjectId>().Select(id => (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Where(l => l.IsFrozen).Select(l => l.Name));
            }
        }

        private static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                StandIn.Input.Enqueue(line);
            }
            new LayerManage().LayerWork();
            Assert.Empty(StandIn.Input);
        }

        [Fact]
        public void LayerWorkKeywordsFreezeAndShowLayers()
        {
            StandIn.NewDrawing();
            Database db = HostApplicationServices.WorkingDatabase;
            foreach (string name in new[] { "JS_L", "JS_P", "YS_L" })
            {
                CADLayer.CreateLayer(name, 1);
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                Line line = new Line(new Point3d(0, 0, 0), new Point3d(5, 5, 0));
                ms.AppendEntity(line);
                line.LayerId = ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))["JS_L"];
                tr.Commit();
            }
            Run("f", "JS");
            Assert.Equal("JS_L,JS_P", Frozen());
            Run("T");
            Assert.Equal("", Frozen());
            Assert.Equal("REGEN\r", StandIn.Commands.Dequeue());
            Run("R", "YS");
            Assert.Equal("JS_L,JS_P", Frozen());
            Run("A", "JS_P");
            Assert.Equal("JS_L", Frozen());
            Run("T");
            Run("G", "C -1,-1 1,1", "");
            Assert.Equal("JS_L", Frozen());
            Run("T");
            Run("", "ALL", "");
            Assert.Equal("JS_P,YS_L", Frozen());
            Run("*Cancel*");
            Assert.Equal("JS_P,YS_L", Frozen());
        }

        [Fact]
        public void GetValueTakesScriptedAnswerOrDefault()
        {
            StandIn.NewDrawing();
            StandIn.Input.Enqueue("2.5");
            Assert.Equal(2.5, CADGetInfo.GetValue("字高", 1));
            StandIn.Input.Enqueue("-3");
            StandIn.Input.Enqueue("4");
            Assert.Equal(4, CADGetInfo.GetValue("字高", 1));
            StandIn.Input.Enqueue("*Cancel*");
            Assert.Equal(1.5, CADGetInfo.GetValue("字高", 1.5));
            Assert.Equal(3, CADGetInfo.GetValue("字高", 3));
        }

        [Fact]
        public void SavedDrawingReadsBackWithXrecordAndXData()
        {
            StandIn.NewDrawing();
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId layerId = CADLayer.CreateLayer("JS_L", 3);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                Line line = new Line(new Point3d(1, 2, 3.5), new Point3d(11, 2, 4));
                ms.AppendEntity(line);
                line.LayerId = layerId;
                line.XData = new ResultBuffer(new TypedValue(1001, "JS1"), new TypedValue(1040, 1.5), new TypedValue(1001, "管线说明"), new TypedValue(1000, "一\n二"));
                line.CreateExtensionDictionary();
                ((DBDictionary)tr.GetObject(line.ExtensionDictionary, OpenMode.ForWrite)).SetAt("Pipe", new Xrecord { Data = new ResultBuffer(new TypedValue(1, "{\"Id\":7}"), new TypedValue(1, 8L)) });
                tr.Commit();
            }
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            db.SaveAs(path, DwgVersion.AC1800);
            Database back = new Database(false, true);
            back.ReadDwgFile(path, FileShare.Read, true, null);
            File.Delete(path);
            using (Transaction tr = back.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(back.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                Line line = (Line)tr.GetObject(ms.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal("JS_L", line.Layer);
                Assert.Equal(new Point3d(11, 2, 4), line.EndPoint);
                Assert.Equal(new object[] { "JS1", 1.5, "管线说明", "一\n二" }, line.XData.AsArray().Select(tv => tv.Value));
                TypedValue[] data = ((Xrecord)tr.GetObject(((DBDictionary)tr.GetObject(line.ExtensionDictionary, OpenMode.ForRead)).GetAt("Pipe"), OpenMode.ForRead)).Data.AsArray();
                Assert.Equal("{\"Id\":7}", data[0].Value);
                Assert.Equal(8L, data[1].Value);
                Assert.Equal(3, ((LayerTableRecord)tr.GetObject(line.LayerId, OpenMode.ForRead)).EntityColor.ColorIndex);
            }
        }
    }
}
