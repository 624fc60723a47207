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
