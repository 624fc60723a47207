using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Entity.Pipe;
using DaoBase.DaoPipe;
using DaoFactory;
using DaoFactory.DaoPipe;
using PipeStandard.Export;
using PipeStandard.Import;
using TortaFen.CADCmd;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 导入与数据处理的作业：IZB、IYC、ITC、ISP、ICP、IDA、IHY、DIN、TJS、TGL
    /// </summary>
    public class JobsImportTests : JobFixture
    {
        private readonly List<string> files = new List<string>();

        public override void Dispose()
        {
            base.Dispose();
            files.ForEach(b => File.Delete(b));
        }

        private string NewFile(string extension)
        {
            files.Add(TempFile(extension));
            return files.Last();
        }

        /// <summary>
        /// 管点、管线段的主要字段，用于比较导入的副本与原数据
        /// </summary>
        private static (List<string>, List<string>) PipeRows()
        {
            return (new DaoPipePoint().GetData().Select(b => string.Join(",", b.ExpNum, b.X, b.Y, b.Z, b.Subsid, b.WellDepth)).ToList(),
                new DaoPipePline().GetData().Select(b => string.Join(",", b.BenExpNum, b.EndExpNum, b.Material, b.D_S, b.BenDepth, b.EndDepth)).ToList());
        }

        [Fact]
        public void IZB_SurveyFileGoesToTheCoordinateTable()
        {
            string strFile = NewFile(".txt");
            File.WriteAllLines(strFile, new[] { "点号,X,Y,H", "C1,3000.5,500.25,12.5", "C2 3100 600 13" });
            Answer("");
            new CADCmdDataImport().CmdImportCoordinatetData();
            Assert.Equal("", Messages());
            Assert.Empty(new DaoCoordinatet().ReaderCoordinateNoPoint());

            Answer(strFile, "");
            new CADCmdDataImport().CmdImportCoordinatetData();
            Assert.Equal("提示：测量坐标导入完毕！共导入2个测点。", Messages());
            Assert.Equal(new[] { ("C1", 3000.5, 500.25, 12.5), ("C2", 3100.0, 600.0, 13.0) },
                new DaoCoordinatet().ReaderCoordinateNoPoint().Select(b => (b.MeasureNum, b.X, b.Y, b.H)));
        }

        [Theory]
        [InlineData("IYC", "管调通PDA数据")]
        [InlineData("ITC", "管智绘PDA数据")]
        [InlineData("ISP", "管线精灵PDA数据")]
        [InlineData("IHY", "HY管线Excel数据")]
        public void WorkbookImportsAddPointsAndSegments(string strCommand, string strTitle)
        {
            Func<string, string> export = strCommand == "IYC" ? new ExportGdtPdaData().ExportYcPdaData
                : strCommand == "IHY" ? (Func<string, string>)new ExportDataBase().ExportHYExcel : new ExportGzhPdaData().ExportTcPdaData;
            Action command = strCommand == "IYC" ? new CADCmdDataImport().CmdImportGdtPdaData
                : strCommand == "ITC" ? new CADCmdDataImport().CmdImportGzhPdaData
                : strCommand == "ISP" ? (Action)new CADCmdDataImport().CmdImportSmartPipePdaData : new CADCmdDataImport().CmdImportHYExcelData;
            AddSamplePipes();
            (List<string> points, List<string> plines) = PipeRows();
            string strFile = NewFile(".xlsx");
            export(strFile);

            Answer("");
            command();
            Assert.Equal("", Messages());
            Answer(strFile, "");
            command();
            Assert.Equal("提示：" + strTitle + "导入完毕！共导入管线点8个、管线段5条。", Messages());
            Assert.Equal(points.Concat(points), PipeRows().Item1);
            Assert.Equal(plines.Concat(plines), PipeRows().Item2);
        }

        [Fact]
        public void ICP_AfterOKSurveyCoordinatesGoToPointsWithTheSameSurveyNumber()
        {
            string strFile = NewFile(".txt");
            File.WriteAllLines(strFile, new[] { "C1,3000.5,500.25,12.5" });
            new ImportCoordinatetData().ImportCoordinateToData(strFile);
            DaoPipePoint daoPoint = new DaoPipePoint();
            daoPoint.AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "YS1", MeasureNum = "C1", X = 1, Y = 2, Z = 3 }, new EntPipePoint { ExpNum = "YS2", MeasureNum = "C2", X = 4 } });

            Answer("Cancel");
            new CADCmdDataImport().CmdCoordinatetDataToPointTable();
            Assert.Equal(1, daoPoint.GetData("YS1")[0].X);
            Answer("OK", "");
            new CADCmdDataImport().CmdCoordinatetDataToPointTable();
            Assert.EndsWith("提示：坐标更新成功！", Messages());
            EntPipePoint ys1 = daoPoint.GetData("YS1")[0];
            Assert.Equal(new double?[] { 3000.5, 500.25, 12.5, 4 }, new[] { ys1.X, ys1.Y, ys1.Z, daoPoint.GetData("YS2")[0].X });
        }

        [Fact]
        public void IDA_PipeSystemDatabaseIsAddedToTheDataFile()
        {
            AddSamplePipes();
            (List<string> points, List<string> plines) = PipeRows();
            string strFile = NewFile(".mdb");
            new ExportAccessData().ExportTcPipeSystemData(strFile);

            // 取消选择文件时什么也不导入（完毕的提示照样显示）
            Answer("", "", strFile, "");
            new CADCmdDataImport().CmdImportTcPipeSystemData();
            Assert.Equal(points, PipeRows().Item1);
            new CADCmdDataImport().CmdImportTcPipeSystemData();
            Assert.Equal("提示：数据库导入完毕！\n提示：数据库导入完毕！", Messages());
            Assert.Equal(points.Concat(points), PipeRows().Item1);
            Assert.Equal(plines.Concat(plines), PipeRows().Item2);
        }

        [Fact]
        public void DIN_DisposalWithTheWindowFlagsFillsLinesAnglesAndMapNumbers()
        {
            AddSamplePipes();
            DaoPipePoint daoPoint = new DaoPipePoint();
            daoPoint.ModifyPipePointValue("地面高程", 11.5, "YS2", daoPoint.GetData("YS2")[0].Id);
            // 窗口的默认勾选（处理管点、处理管线），未勾选填写图号
            Disposal(false);
            Assert.Equal(11.5, new DaoPipePline().GetPipePlineDataFromExpNum("YS1")[0].EndSurf_H);
            Assert.Equal(-Math.PI / 2, daoPoint.GetData("YS4")[0].Angle, 9);
            Assert.Equal("Y1", daoPoint.GetData("YS1")[0].MapNum);

            Disposal(true);
            Assert.All(daoPoint.GetData(), b => Assert.Equal(b.ExpNum, b.MapNum));
        }

        /// <summary>
        /// 数据入库窗口“确定”的做法：按勾选设置处理选项，DataDisposal，勾选填写图号时再UpdateMapNum
        /// </summary>
        private static void Disposal(bool isMapNum)
        {
            DaoPipeDisposeBase dao = new DaoPipeDispose();
            dao.IsDisposePipePoint = true;
            dao.IsDisposePipePline = true;
            dao.IsFillIFeatureOnPipeNum = false;
            dao.IsFillInMapName = false;
            dao.IsFillInMapNum = isMapNum;
            dao.IsFillInBelong = false;
            dao.DataDisposal();
            if (isMapNum)
            {
                dao.UpdateMapNum();
            }
        }

        [Fact]
        public void TJS_AfterOKDrainageWellDepthsAreTheDeepestPipeEnd()
        {
            AddSamplePipes();
            Answer("Cancel");
            new CADCmdDataEdit().CmdUpdateWellDeep();
            Assert.Equal(1.9, new DaoPipePoint().GetData("YS2")[0].WellDepth);
            Answer("OK");
            new CADCmdDataEdit().CmdUpdateWellDeep();
            Assert.Equal(new double?[] { 1.3, 1.6, 1.8, null, 1.7, 2.0, null, null }, new DaoPipePoint().GetData().Select(b => b.WellDepth));
        }

        [Fact]
        public void TGL_AfterOKPointsAreAddedWhereSegmentEndsDifferInType()
        {
            AddSamplePipes();
            new DaoPipePline().AddData(new EntPipePline { BenExpNum = "YS3", EndExpNum = "WS2" });
            Answer("Cancel");
            new CADCmdDataEdit().CmdBenEndPipeTypeDifferent();
            Assert.Equal(8, new DaoPipePoint().GetData().Count);
            Answer("OK", "");
            new CADCmdDataEdit().CmdBenEndPipeTypeDifferent();
            Assert.EndsWith("提示：处理完毕！共添加：1管线点！", Messages());
            Assert.Equal("YSWS2", new DaoPipePline().GetPipePlineDataFromExpNum("YS3").Last().EndExpNum);
            EntPipePoint added = new DaoPipePoint().GetData("YSWS2").Single();
            Assert.Equal((2990.0, 560.0, 9.9, ""), (added.X.Value, added.Y.Value, added.Z.Value, added.MapNum));
        }
    }
}
