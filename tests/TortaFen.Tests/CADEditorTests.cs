/*
 * Drives the layer command and the value prompt by queuing scripted answers into StandIn.Input
 * before each call, then reads the freeze state back from the working database. Run queues its
 * answers, calls LayerWork once and checks that every answer was consumed. Frozen lists the frozen
 * layer names, joined by commas, in the order the layer table enumerates them. Each test begins
 * with StandIn.NewDrawing, so layers made by an earlier test do not carry over.
 */
using System;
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
    /// 编辑器脚本输入与图层操作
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
            // A leftover answer means LayerWork asked fewer prompts than scripted, and it would
            // also shift the answers of the next Run.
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
            // The keyword is given as lowercase f, and only the two JS layers end up frozen while
            // YS_L stays thawed.
            Run("f", "JS");
            Assert.Equal("JS_L,JS_P", Frozen());
            Run("T");
            Assert.Equal("", Frozen());
            // Thawing all layers also queues a REGEN command, ending in a carriage return that
            // submits it.
            Assert.Equal("REGEN\r", StandIn.Commands.Dequeue());
            // With YS, every layer except YS_L is frozen again, which gives the same list that f
            // with JS gave from the all-thawed state.
            Run("R", "YS");
            Assert.Equal("JS_L,JS_P", Frozen());
            // Naming JS_P leaves JS_L as the only frozen layer.
            Run("A", "JS_P");
            Assert.Equal("JS_L", Frozen());
            Run("T");
            // The crossing window from -1,-1 to 1,1 touches the line from 0,0 to 5,5, so the layer
            // picked is JS_L, and the empty answer ends the selection.
            Run("G", "C -1,-1 1,1", "");
            Assert.Equal("JS_L", Frozen());
            Run("T");
            // The empty first answer takes the default option; ALL selects only the line, and
            // every layer except its JS_L ends frozen.
            Run("", "ALL", "");
            Assert.Equal("JS_P,YS_L", Frozen());
            // The cancel answer is consumed by the prompt and changes no layer.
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
            // The negative answer is refused and the prompt repeats, so the next queued answer, 4,
            // is returned.
            Assert.Equal(4, CADGetInfo.GetValue("字高", 1));
            StandIn.Input.Enqueue("*Cancel*");
            // Cancelling gives back the default instead of failing.
            Assert.Equal(1.5, CADGetInfo.GetValue("字高", 1.5));
            // With nothing queued, the default 3 is returned.
            Assert.Equal(3, CADGetInfo.GetValue("字高", 3));
        }
    }
}
