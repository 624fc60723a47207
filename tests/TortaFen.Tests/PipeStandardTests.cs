using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Com;
using Com.Entity;
using Com.Entity.Pipe;
using DaoFactory;
using DaoFactory.DaoPipe;
using PipeStandard.DataProcessing;
using PipeStandard.Excel;
using PipeStandard.Export;
using PipeStandard.Export.ResultsTable;
using PipeStandard.Import;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// PipeStandard库：导入导出的文件往返、成果表、起终点类型不一致的处理（在测试中新建的数据文件上）
    /// </summary>
    public class PipeStandardTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor, so this captures the path before
        /// UseNewDataFile switches it, and Dispose can put it back.
        /// </summary>
        private readonly string strOldDatabase = ComApplication.GetCurrentDatabase();
        private readonly List<string> files = new List<string>();

        public PipeStandardTests()
        {
            UseNewDataFile();
        }

        public void Dispose()
        {
            // The connection is closed before the temp data files are deleted.
            new DaoConnection().CloseDataConn();
            ComApplication.SetCurrentDatabase(strOldDatabase);
            files.ForEach(b => File.Delete(b));
        }

        private string Temp(string extension)
        {
            // The name is recorded before any file exists, so Dispose removes every temp file, and
            // File.Delete does not throw when one was never written.
            files.Add(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension));
            return files.Last();
        }

        private void UseNewDataFile()
        {
            // Each call gets an empty data file, so seeding in a loop never adds to earlier rows.
            new DaoConnection().CloseDataConn();
            ComApplication.SetCurrentDatabase(Temp(".mdb"));
            new DaoConnection().OpenDataConn();
        }

        private static void Seed()
        {
            new DaoPipePoint().AddData(new List<EntPipePoint>
            {
                new EntPipePoint { ExpNum = "JS1", X = 3000.5, Y = 500.25, Z = 10.1, Feature = "三通", WellNeck = 3, SurveyDate = new DateTime(2020, 5, 6), MapName = "A", ExpX = 12.5, Angle = 1.5 },
                new EntPipePoint { ExpNum = "JS2", Subsid = "阀门", MapName = "B" }
            });
            new DaoPipePline().AddData(new EntPipePline { BenExpNum = "JS1", EndExpNum = "JS2", Material = "PE", D_S = "200", BenDepth = 1.2, TotalHole = 4, BenX = 3000.5, NoteX = 7 });
        }

        /// <summary>
        /// 导出到文件，换一个新的数据文件后再导入，返回导入的管点、管线段
        /// </summary>
        private (List<EntPipePoint>, EntPipePline) RoundTrip(Func<string, string> export, Func<string, string> import, string strFile)
        {
            Seed();
            Assert.Contains("共导出管线点2个、管线段1条", export(strFile));
            // The import goes into a fresh data file, so every asserted value must have come
            // through the exported file.
            UseNewDataFile();
            Assert.Contains("共导入管线点2个、管线段1条", import(strFile));
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            // This relies on GetData returning points in insertion order.
            EntPipePoint js1 = points[0];
            EntPipePline pline = new DaoPipePline().GetData().Single();
            Assert.Equal(("JS1", 3000.5, 500.25, 10.1, "三通", 3, new DateTime(2020, 5, 6), "A"), (js1.ExpNum, js1.X.Value, js1.Y.Value, js1.Z.Value, js1.Feature, js1.WellNeck.Value, js1.SurveyDate.Value, js1.MapName));
            // JS2 had no X or WellNeck, and the round trip must leave them empty rather than zero.
            Assert.Equal(("JS2", "阀门", false, false), (points[1].ExpNum, points[1].Subsid, points[1].X.HasValue, points[1].WellNeck.HasValue));
            Assert.Equal(("JS1", "JS2", "PE", "200", 1.2, 4, false), (pline.BenExpNum, pline.EndExpNum, pline.Material, pline.D_S, pline.BenDepth.Value, pline.TotalHole.Value, pline.EndDepth.HasValue));
            return (points, pline);
        }

        [Fact]
        public void PdaWorkbooksRoundTripFieldDataOnly()
        {
            // The third pair reads the Gzh export with the SmartPipe importer, so both importers
            // must accept that layout.
            var pairs = new (Func<string, string>, Func<string, string>)[]
            {
                (new ExportGdtPdaData().ExportYcPdaData, new ImportGdtPdaData().ImportGdtPdaExcelToData),
                (new ExportGzhPdaData().ExportTcPdaData, new ImportGzhPdaData().ImportGzhPdaExcelToData),
                (new ExportGzhPdaData().ExportTcPdaData, new ImportSmartPipeData().ImportSmartPipePdaExcelToData)
            };
            foreach (var pair in pairs)
            {
                UseNewDataFile();
                (List<EntPipePoint> points, EntPipePline pline) = RoundTrip(pair.Item1, pair.Item2, Temp(".xlsx"));
                // PDA workbooks carry field data only: ExpX, BenX and NoteX come back empty and
                // Angle comes back as 0.
                Assert.Equal((false, 0.0, false, false), (points[0].ExpX.HasValue, points[0].Angle, pline.BenX.HasValue, pline.NoteX.HasValue));
            }
        }

        [Fact]
        public void HYWorkbookAndPipeSystemDatabasesRoundTripAllFields()
        {
            var pairs = new (Func<string, string>, Func<string, string>, string)[]
            {
                (new ExportDataBase().ExportHYExcel, new ImportDataBase().ImportHYExcelToData, ".xls"),
                (new ExportAccessData().ExportTcPipeSystemData, new ImportAccessData().ImportTcPipeSystemData, ".mdb"),
                (new ExportAccessData().ExportZyPipeSystemData, new ImportAccessData().ImportTcPipeSystemData, ".mdb")
            };
            foreach (var pair in pairs)
            {
                UseNewDataFile();
                (List<EntPipePoint> points, EntPipePline pline) = RoundTrip(pair.Item1, pair.Item2, Temp(pair.Item3));
                Assert.Equal((12.5, 1.5, 3000.5, 7.0), (points[0].ExpX.Value, points[0].Angle, pline.BenX.Value, pline.NoteX.Value));
            }
        }

        [Fact]
        public void DataTableRoundTripsWithHeaderRowFirst()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("序号", typeof(int));
            dt.Columns.Add("管线点号", typeof(string));
            dt.Columns.Add("X", typeof(double));
            dt.Rows.Add(1, "JS1", 3000.5);
            dt.Rows.Add(2, "JS2", DBNull.Value);
            ExcelEpplus excel = new ExcelEpplus { SheetName = "管线逻辑错误检查", CloumnWidth = new double[] { 8, 15, 12 } };
            string strFile = Temp(".xlsx");
            excel.ExportExcel(dt, strFile);
            DataTable read = excel.ReaderExcel(strFile);
            // The header comes back as the first data row, and DBNull comes back as an empty
            // string.
            Assert.Equal(new[] { "序号,管线点号,X", "1,JS1,3000.5", "2,JS2," }, read.Rows.Cast<DataRow>().Select(b => string.Join(",", b.ItemArray)));
        }

        [Fact]
        public void StatisticsAreWrittenAndAFolderGetsTheWorkloadFile()
        {
            string strFile = Temp(".xls");
            ExportExcel.ExportLineStat(new List<EntLineStatInfo> { new EntLineStatInfo { LayerName = "0", ColorIndex = 7, ObjectName = "直线", Number = 2, Length = 12.345 } }, strFile);
            // Row 0 is the header; the trailing 0 is a column the entity leaves unset.
            Assert.Equal("0,7,直线,2,12.345,0", string.Join(",", new ExcelEpplus { SheetName = "线段统计" }.ReaderExcel(strFile).Rows[1].ItemArray));

            string strFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ExportExcel.ExportWorkload(new List<EntPipeWorkLoad> { new EntPipeWorkLoad { GroupNum = "1", PipyMinTypeName = "总 计", PlineNum = 3, PlineLenght = 45.5 } }, strFolder);
            DataTable read = new ExcelEpplus { SheetName = "管线工作量统计" }.ReaderExcel(Path.Combine(strFolder, "管线工作量统计.xlsx"));
            Directory.Delete(strFolder, true);
            Assert.Equal("1,,总 计,3,45.5,0,0", string.Join(",", read.Rows[1].ItemArray));
        }

        [Fact]
        public void SurveyTextGoesToTheCoordinateTable()
        {
            string strFile = Temp(".txt");
            File.WriteAllLines(strFile, new[] { "点号,X,Y,H", "C1,3000.5,500.25,12.5", "C2,,3100,600,13", "C1 3001 501 14" });
            Assert.Equal("测量坐标导入完毕！共导入3个测点。", new ImportCoordinatetData().ImportCoordinateToData(strFile));
            // All three data lines are counted, yet only two rows come back and C1 holds its later
            // values. The empty field in the C2 line is skipped, and a space-separated line is
            // also read.
            Assert.Equal(new[] { ("C2", 3100.0, 600.0, 13.0), ("C1", 3001.0, 501.0, 14.0) }, new DaoCoordinatet().ReaderCoordinateNoPoint().Select(b => (b.MeasureNum, b.X, b.Y, b.H)));
        }

        [Fact]
        public void ResultsTableHasOneRowPerSegmentWholeAndPerMapSheet()
        {
            Seed();
            new DaoPipePline().AddData(new List<EntPipePline> { new EntPipePline { BenExpNum = "JS2", EndExpNum = "JS3" }, new EntPipePline { BenExpNum = "JS1", EndExpNum = "JS4" } });
            ExportResultsTableFactory export = new ExportResultsTableFactory();
            string strFile = Temp(".xlsx");
            Assert.Contains("共3条管线段", export.ExportCgb_All(strFile));
            ExcelEpplus excel = new ExcelEpplus { SheetName = "成果表" };
            // The map column follows the start point, so JS2-JS3 takes B from JS2, and JS3 has no
            // point, so its feature is empty.
            Assert.Equal(new[] { "A,JS1,JS2,给水,三通", "B,JS2,JS3,给水,", "A,JS1,JS4,给水,三通" }, excel.ReaderExcel(strFile).Rows.Cast<DataRow>().Skip(1).Select(b => string.Join(",", b.ItemArray.Take(5))));

            string strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Assert.Contains("共2个图幅", export.ExportCgb_Unit(strFolder));
            int[] counts = new[] { "A", "B" }.Select(b => excel.ReaderExcel(Path.Combine(strFolder, "成果表_" + b + ".xlsx")).Rows.Count).ToArray();
            Directory.Delete(strFolder, true);
            // Sheet A holds the header plus the two segments starting at JS1; sheet B holds the
            // header plus one.
            Assert.Equal(new[] { 3, 2 }, counts);
        }

        [Fact]
        public void PointsAreAddedWhereEndTypeDiffersFromTheLine()
        {
            new DaoPipePoint().AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "WS1", X = 10, Y = 20, Z = 3, MapNum = "WS1", Subsid = "检修井" }, new EntPipePoint { ExpNum = "YS1" } });
            new DaoPipePline().AddData(new[] { "JS1-JS2", "YS1-WS1", "YS2-WS1", "JS3-WS1", "YS3-DL9" }
                .Select(b => new EntPipePline { BenExpNum = b.Split('-')[0], EndExpNum = b.Split('-')[1], EndX = 5, EndY = 6 }).ToList());
            // The count is of points added, not lines changed: four end numbers change, but
            // YS1-WS1 and YS2-WS1 share the one new point YSWS1, giving YSWS1, JSWS1 and YSDL9.
            Assert.Equal(3, new DataPipePointAndPline().BenEndPipeTypeDifferent());
            Assert.Equal(new[] { "JS1-JS2", "YS1-YSWS1", "YS2-YSWS1", "JS3-JSWS1", "YS3-YSDL9" }, new DaoPipePline().GetData().Select(b => b.BenExpNum + "-" + b.EndExpNum));
            EntPipePoint added = new DaoPipePoint().GetData("YSWS1").Single();
            // The added point copies coordinates and Subsid from WS1 but leaves MapNum empty.
            Assert.Equal((10.0, 20.0, 3.0, "", "检修井"), (added.X.Value, added.Y.Value, added.Z.Value, added.MapNum, added.Subsid));
            // DL9 has no point of its own, so the added point takes its X from the line's EndX.
            Assert.Equal(5.0, new DaoPipePoint().GetData("YSDL9").Single().X.Value);
            // A second run adds nothing, because every end now carries its line's prefix.
            Assert.Equal(0, new DataPipePointAndPline().BenEndPipeTypeDifferent());
        }
    }
}
