using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using TortaFen.CADCmd;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 程序的黏合部分：样板新建的图形、不加载WPF的命令类与选择
    /// </summary>
    public class GlueTests
    {
        [Fact]
        public void TemplateDrawingBecomesWorkingDrawingWithSurveyPointBlock()
        {
            StandIn.NewDrawing();
            Document before = Application.DocumentManager.MdiActiveDocument;
            new CADAppliction().CreateTemplatePipeDocument("acadiso.dwt");
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Assert.NotSame(before, doc);
            Assert.Same(doc.Database, HostApplicationServices.WorkingDatabase);
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                Assert.True(bt.Has("Ty_GXD"));
            }
        }

        [Fact]
        public void LineAngleFollowsTheLineAndOffsetEndsMoveInward()
        {
            Point3d o = Point3d.Origin;
            Assert.Equal(System.Math.PI * 3 / 4, CADFunction.GetLineAngle(o, new Point3d(-1, 1, 0)), 9);
            Assert.Equal(System.Math.PI * 7 / 4, CADFunction.GetLineAngle(o, new Point3d(1, -1, 0)), 9);
            Assert.Equal(System.Math.PI / 2, CADFunction.GetLineAngle(o, new Point3d(0, 1, 0)), 9);
            Point3d s = o, e = new Point3d(0, 10, 0);
            CADFunction.GetLineSEpoint(ref s, ref e, 1, out Point3d sm, out Point3d em);
            Assert.Equal(1, sm.Y, 9);
            Assert.Equal(9, em.Y, 9);
        }

        [Fact]
        public void CommandClassesLoadNoWpfAndEscClearsPickfirst()
        {
            StandIn.NewDrawing();
            new CADCommand();
            new CADCmdDataBase();
            new CADCmdOperation();
            new CADCmdParameter();
            new CADCmdTemp();
            new CADCmdDataEdit();
            new CADCmdDataExport();
            new CADCmdDataImport();
            new CADCmdTools();

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ObjectId lineId = CADEntity.CADEntity.ValnoniaCreateLine(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            ed.SetImpliedSelection(new[] { lineId });
            CADAppliction.EscSelectObject();
            CADAppliction.SetCADFocus();
            Assert.Equal(PromptStatus.Error, ed.SelectImplied().Status);
        }
    }
}
