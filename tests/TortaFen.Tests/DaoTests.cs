/*
 * Runs the Dao library against a fresh data file for each test. The constructor points
 * ComApplication at a new temporary path and reopens the connection. Dispose closes the
 * connection, restores the previous path and deletes the file. P and L build points and lines for
 * the tests. The tests then check adding, finding, changing and deleting by point number, label
 * and flag positions, survey coordinates, data disposal and the data checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Com;
using Com.Entity.Pipe;
using Com.Kind;
using DaoFactory;
using DaoFactory.DaoPipe;
using Microsoft.Data.Sqlite;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// Dao库：在测试中新建的数据文件上读写管点、管线、测量坐标，数据处理与数据检查
    /// </summary>
    public class DaoTests : IDisposable
    {
        /// <summary>
        /// The path is saved when the instance is made so that Dispose can restore it.
        /// </summary>
        private readonly string strOldDatabase = ComApplication.GetCurrentDatabase();
        /// <summary>
        /// A random name per instance keeps the files apart, and because xUnit builds a new
        /// instance for each test, every test starts with empty tables.
        /// </summary>
        private readonly string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mdb");

        public DaoTests()
        {
            ComApplication.SetCurrentDatabase(strFile);
            // Closing first makes OpenDataConn bind to the new path instead of keeping a
            // connection that is already open.
            new DaoConnection().CloseDataConn();
            new DaoConnection().OpenDataConn();
        }

        public void Dispose()
        {
            new DaoConnection().CloseDataConn();
            ComApplication.SetCurrentDatabase(strOldDatabase);
            File.Delete(strFile);
        }

        /// <summary>
        /// The defaults give a point with surface height 10 and Feature 直线点; passing null for x, y
        /// or z leaves that value unset.
        /// </summary>
        private static EntPipePoint P(string expNum, double? x, double? y, double? z = 10, string feature = "直线点", string subsid = "", double? wellDepth = null)
        {
            return new EntPipePoint { ExpNum = expNum, X = x, Y = y, Z = z, Feature = feature, Subsid = subsid, WellDepth = wellDepth };
        }

        /// <summary>
        /// The line takes its start and end coordinates and surface heights from the named points,
        /// so it sits exactly on them; First throws if a number is missing.
        /// </summary>
        private static EntPipePline L(List<EntPipePoint> points, string ben, string end, string material, string d_s, double benDepth, double endDepth)
        {
            EntPipePoint b = points.First(p => p.ExpNum == ben);
            EntPipePoint e = points.First(p => p.ExpNum == end);
            return new EntPipePline { BenExpNum = ben, EndExpNum = end, Material = material, D_S = d_s, BenDepth = benDepth, EndDepth = endDepth, BenX = b.X, BenY = b.Y, BenSurf_H = b.Z, EndX = e.X, EndY = e.Y, EndSurf_H = e.Z };
        }

        [Fact]
        public void PipePointsAreAddedFoundModifiedAndDeleted()
        {
            DaoPipePoint dao = new DaoPipePoint();
            long id = dao.AddData(new EntPipePoint { ExpNum = "JS1", X = 3000.5, WellNeck = 3, SurveyDate = new DateTime(2020, 5, 6), Subsid = "阀门" });
            // The list overload returns the number of rows added.
            Assert.Equal(2, dao.AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS2" }, new EntPipePoint { ExpNum = "JS3" } }));
            // Numbers are matched without regard to case.
            EntPipePoint point = dao.GetData("js1").Single();
            // An unset Remark reads back as an empty string, while the unset Y stays null.
            Assert.Equal((id, 3000.5, 3, new DateTime(2020, 5, 6), "阀门", ""), (point.Id, point.X.Value, point.WellNeck.Value, point.SurveyDate.Value, point.Subsid, point.Remark));
            Assert.Null(point.Y);
            // With a number alone, IsHasPoint returns the row id, or a negative value when no
            // point has that number.
            Assert.Equal(id, dao.IsHasPoint("JS1"));
            Assert.True(dao.IsHasPoint("JS9") < 0);
            // With an id, IsHasPoint asks whether some other point holds the number: JS1 belongs
            // to the given id itself, while JS2 does not.
            Assert.False(dao.IsHasPoint("JS1", id));
            Assert.True(dao.IsHasPoint("JS2", id));

            point.ExpNum = "JS1A";
            point.Remark = "推测";
            // The old number passed must match the row with this id; JS2 does not, so nothing is
            // updated.
            Assert.Equal(0, dao.ModifyData(point, "JS2", id));
            Assert.Equal(1, dao.ModifyData(point, "JS1", id));
            Assert.Equal(1, dao.ModifyExpNum("JS1B", id));
            // The keys are column captions: 地面高程 sets Z and 管点状态 sets State, as read back below.
            Assert.Equal(1, dao.ModifyPipePointValue(new Dictionary<string, object> { { "地面高程", 13.25 }, { "管点状态", "手工加高程" } }, "JS1B", id));
            Assert.Equal("手工加高程", dao.GetData("JS1B")[0].State);
            // A null value clears the field, which then reads back as an empty string.
            Assert.Equal(1, dao.ModifyPipePointValue("管点状态", null, "JS1B", id));
            point = dao.GetData("JS1B").Single();
            Assert.Equal(("推测", 13.25, ""), (point.Remark, point.Z.Value, point.State));
            // A column name outside the known captions is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => dao.ModifyPipePointValue("State = 0; DROP TABLE PipePoint; --", 1, "JS1B", id));

            new DaoPipePline().AddData(new EntPipePline { BenExpNum = "JS1B", EndExpNum = "JS2" });
            // One line ends at JS2, and the count ignores case.
            Assert.Equal(1, dao.GetExpNumPipeNum("js2"));
            // Deleting needs the number and the id of the same row.
            Assert.False(dao.DeleteData("JS2", id));
            Assert.True(dao.DeleteData("JS1B", id));
            Assert.True(dao.DeleteData(dao.GetData("JS3").Single()));
            Assert.Equal(new[] { "JS2" }, dao.GetData().Select(b => b.ExpNum));
        }

        [Fact]
        public void PipePlinesAreAddedFoundModifiedAndDeleted()
        {
            DaoPipePline dao = new DaoPipePline();
            // This point row supplies the start-point fields that are read together with the line.
            new DaoPipePoint().AddData(new EntPipePoint { ExpNum = "YS1", ExpMethod = "推测", Remark = "顶管" });
            long id = dao.AddData(new EntPipePline { BenExpNum = "YS1", EndExpNum = "YS2", D_S = "800X600", BenDepth = 1.5, TotalHole = 4 });
            Assert.Equal(2, dao.AddData(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS2", EndExpNum = "YS3" }, new EntPipePline { BenExpNum = "YS3", EndExpNum = "YS4" } }));
            EntPipePline pline = dao.GetPipePlineDataFromExpNum("ys1").Single();
            // BenExpMethod and BenRemark are joined from point YS1; YS2 has no point row, so
            // EndExpMethod is empty.
            Assert.Equal((id, "800X600", 1.5, 4, "推测", "顶管", ""), (pline.Id, pline.D_S, pline.BenDepth.Value, pline.TotalHole.Value, pline.BenExpMethod, pline.BenRemark, pline.EndExpMethod));
            Assert.Null(pline.EndDepth);
            // Lines are found by either end, so YS3 gives two.
            Assert.Equal(2, dao.GetPipePlineDataFromExpNum("YS3").Count);
            // The existence check ignores direction and case: ys2 to YS1 matches the stored
            // YS1-YS2.
            Assert.True(dao.HavePipePline(new EntPipePline { BenExpNum = "ys2", EndExpNum = "YS1" }));
            Assert.False(dao.HavePipePline(new EntPipePline { BenExpNum = "YS1", EndExpNum = "YS3" }));

            pline.EndExpNum = "YS5";
            pline.Material = "砼";
            // The old ends and the id must all match, and YS1-YS3 is not this row.
            Assert.False(dao.ModifyData(pline, "YS1", "YS3", id));
            Assert.True(dao.ModifyData(pline, "YS1", "YS2", id));
            // The row is now addressed by the new end YS5 that the previous update wrote.
            Assert.Equal(1, dao.ModifyPipePlineValue("管线状态", "旧管", "YS1", "YS5", id));
            EntPipePline reversed = dao.GetPipePlineDataFromExpNum("YS2").Single();
            reversed.BenExpNum = "YS3";
            reversed.EndExpNum = "YS2";
            // Both ends changed, so the list overload has to find the row by its id.
            Assert.Equal(1, dao.ModifyData(new List<EntPipePline> { reversed }));
            // Rows come back in the order they were added; unset Material and State read as empty
            // strings, which gives the double space.
            Assert.Equal(new[] { "YS1-YS5 砼 旧管", "YS3-YS2  ", "YS3-YS4  " }, dao.GetData().Select(b => b.BenExpNum + "-" + b.EndExpNum + " " + b.Material + " " + b.State));

            Assert.False(dao.DeleteData("YS1", "YS2", id));
            Assert.True(dao.DeleteData("YS1", "YS5", id));
            // Deleting by id alone needs no end numbers.
            Assert.True(dao.DeleteData(reversed.Id));
            Assert.Single(dao.GetData());
        }

        [Fact]
        public void LabelAndNotePositionsAreWrittenByNumber()
        {
            DaoPipePoint points = new DaoPipePoint();
            points.AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS1" }, new EntPipePoint { ExpNum = "JS2" } });
            // Matching ignores case; JS9 has no row, so one point is updated.
            Assert.Equal(1, points.UpdateExpNumCoordinate(new List<EntPipePoint> { new EntPipePoint { ExpNum = "js1", ExpX = 1, ExpY = 2 }, new EntPipePoint { ExpNum = "JS9", ExpX = 5, ExpY = 5 } }));
            Assert.Equal(1, points.UpdateMapNumCoordinate(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS1", MapX = 3, MapY = 4 } }));
            // Each update writes only its own pair of columns, so the other positions stay null.
            Assert.Equal(1, points.UpdateExplainCoordinate(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS2", ExplainX = 5, ExplainY = 6 } }));
            EntPipePoint js1 = points.GetData("JS1")[0];
            EntPipePoint js2 = points.GetData("JS2")[0];
            Assert.Equal(new double?[] { 1, 2, 3, 4, null, null }, new[] { js1.ExpX, js1.ExpY, js1.MapX, js1.MapY, js1.ExplainX, js1.ExplainY });
            Assert.Equal(new double?[] { null, null, 5, 6 }, new[] { js2.ExpX, js2.MapX, js2.ExplainX, js2.ExplainY });

            DaoPipePline plines = new DaoPipePline();
            plines.AddData(new List<EntPipePline> { new EntPipePline { BenExpNum = "JS1", EndExpNum = "JS2", NoteX = 7, NoteY = 8 }, new EntPipePline { BenExpNum = "JS2", EndExpNum = "JS3", NoteX = 7, NoteY = 8 } });
            // Both rows count as updated; the second carries no note position and clears its
            // earlier 7,8 to null.
            Assert.Equal(2, plines.UpdatePipePlineNoteCoordinate(new List<EntPipePline> { new EntPipePline { BenExpNum = "JS1", EndExpNum = "JS2", NoteX = 9, NoteY = 10 }, new EntPipePline { BenExpNum = "JS2", EndExpNum = "JS3" } }));
            Assert.Equal(new double?[] { 9, 10, null, null }, plines.GetData().SelectMany(b => new[] { b.NoteX, b.NoteY }));
        }

        [Fact]
        public void DrainageLeaderFlagPositionsAreStoredAndRead()
        {
            DaoPipePoint points = new DaoPipePoint();
            points.AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "YS1", Feature = "出水口" }, new EntPipePoint { ExpNum = "YS2" } });
            points.UpdatePsCheQiCoordinateAndDirection(new List<EntPipePoint> { new EntPipePoint { ExpNum = "YS1", PsCheQiX = 1, PsCheQiY = 2 } });
            // Only points that have a flag position are returned.
            EntPipePoint flagged = points.GetDataFromPsCheQi().Single();
            Assert.Equal(("YS1", "出水口", 1.0, 2.0), (flagged.ExpNum, flagged.Feature, flagged.PsCheQiX.Value, flagged.PsCheQiY.Value));

            // 在YS1-YS2终点一侧的扯旗：起点项（YS2,YS1）没有对应管线，终点项（已对调为YS1,YS2）写入终点一侧
            DaoPipePline plines = new DaoPipePline();
            plines.AddData(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS1", EndExpNum = "YS2" }, new EntPipePline { BenExpNum = "YS2", EndExpNum = "YS3" } });
            Assert.Equal(0, plines.UpdateBenPsCheQiCoordinateAndDirection(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS2", EndExpNum = "YS1", PsCheQiBenX = 3, PsCheQiBenY = 4, PsCheQiBenDirection = "左" } }));
            Assert.Equal(1, plines.UpdateEndPsCheQiCoordinateAndDirection(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS1", EndExpNum = "YS2", PsCheQiEndX = 3, PsCheQiEndY = 4, PsCheQiEndDirection = "左" } }));
            Assert.Equal(1, plines.UpdateBenPsCheQiCoordinateAndDirection(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS2", EndExpNum = "YS3", PsCheQiBenX = 5, PsCheQiBenY = 6, PsCheQiBenDirection = "右" } }));
            // Only start-side flags are listed, so YS1-YS2, which has an end-side flag, is left
            // out.
            EntPipePline ben = plines.GetDataFromBenPsCheQi().Single();
            Assert.Equal(("YS2", 5.0, 6.0, "右"), (ben.BenExpNum, ben.PsCheQiBenX.Value, ben.PsCheQiBenY.Value, ben.PsCheQiBenDirection));
            EntPipePline end = plines.GetPipePlineDataFromExpNum("YS1").Single();
            Assert.Equal((3.0, 4.0, "左"), (end.PsCheQiEndX.Value, end.PsCheQiEndY.Value, end.PsCheQiEndDirection));
        }

        [Fact]
        public void SurveyCoordinatesGoToPointsWithTheirNumber()
        {
            using (SqliteConnection conn = new SqliteConnection(new DaoConnection().ConnectionString()))
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                // The survey rows are written straight into the Coordinate table with SQL.
                cmd.CommandText = "INSERT INTO Coordinate (SurNum, X, Y, Surf_H) VALUES ('C1', 500.5, 3000.25, 12.5), ('C2', 600, 3100, 13)";
                cmd.ExecuteNonQuery();
            }
            DaoPipePoint points = new DaoPipePoint();
            points.AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS1", MeasureNum = "c1" }, new EntPipePoint { ExpNum = "JS2" } });
            // C1 is tied to JS1 through MeasureNum c1, with case ignored, so only C2 is returned;
            // the entity's X takes column Y (3100) and its Y takes column X (600).
            Assert.Equal(new[] { ("C2", 3100.0, 600.0, 13.0) }, new DaoCoordinatet().ReaderCoordinateNoPoint().Select(b => (b.MeasureNum, b.X, b.Y, b.H)));
            // Each survey row is copied into the point that has the same MeasureNum.
            new DaoCoordinatet().CoordinatetDataToPointTable();
            EntPipePoint js1 = points.GetData("JS1")[0];
            // The same swap applies here: the point's X gets 3000.25 from column Y, its Y gets
            // 500.5 from column X, and Z gets the surface height.
            Assert.Equal(new double?[] { 3000.25, 500.5, 12.5 }, new[] { js1.X, js1.Y, js1.Z });
            // JS2 has no MeasureNum and keeps its unset X.
            Assert.Null(points.GetData("JS2")[0].X);
        }

        [Fact]
        public void DisposalFillsLinesAnglesFeaturesSheetsOwnersMapNumbersAndWellDepths()
        {
            List<EntPipePoint> points = new List<EntPipePoint>
            {
                P("JS1", 3810300, 502600, feature: ""), P("JS2", 3810300, 502620, 11, ""), P("JS3", 3810320, 502620, feature: ""),
                P("JS4", 3810280, 502620), P("JS5", 3810300, 502640), P("YS0", null, null), P("YS1", null, null, subsid: "检修井"), P("YS2", null, null)
            };
            // Only JS1 has an owner, which shows how far Belong spreads.
            points[0].Belong = "水务";
            DaoPipePoint daoPoint = new DaoPipePoint();
            DaoPipePline daoPline = new DaoPipePline();
            daoPoint.AddData(points);
            daoPline.AddData(new[] { "JS1-JS2", "JS2-JS3", "JS2-JS4", "JS2-JS5" }.Select(b => new EntPipePline { BenExpNum = b.Split('-')[0], EndExpNum = b.Split('-')[1] }).ToList());
            daoPline.AddData(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS0", EndExpNum = "YS1", EndDepth = 2 }, new EntPipePline { BenExpNum = "YS1", EndExpNum = "YS2", BenDepth = 1.5 } });

            new DaoPipeDispose { IsFillIFeatureOnPipeNum = true, IsFillInMapName = true, IsFillInBelong = true }.DataDisposal();
            EntPipePline js12 = daoPline.GetPipePlineDataFromExpNum("JS1").Single();
            // The line ends take X, Y and surface height from their points, so JS2's height 11
            // lands at the end of JS1-JS2.
            Assert.Equal(new double?[] { 3810300, 502600, 10, 3810300, 502620, 11 }, new[] { js12.BenX, js12.BenY, js12.BenSurf_H, js12.EndX, js12.EndY, js12.EndSurf_H });
            Assert.Equal("水务", js12.Belong);
            EntPipePoint js1 = daoPoint.GetData("JS1")[0];
            EntPipePoint js2 = daoPoint.GetData("JS2")[0];
            EntPipePoint js3 = daoPoint.GetData("JS3")[0];
            // The angles treat Y as the drawing's horizontal axis: from JS1 towards JS2, Y grows
            // by 20, giving 0; from JS3 towards JS2, X falls by 20, giving -π/2.
            Assert.Equal((0.0, -Math.PI / 2), (js1.Angle, js3.Angle));
            // JS2, joined by four lines and with a blank Feature, gets 四通, while JS1 and JS3, with
            // one line each, stay blank; the owner reaches JS2 but not JS3.
            Assert.Equal(("", "四通", "水务", ""), (js1.Feature, js2.Feature, js2.Belong, js3.Belong));
            // The sheet name puts X before Y, in km with two decimals, and each part lies below
            // the point's own 3810.30 and 502.60.
            Assert.Equal("3810.25-502.50", js1.MapName);

            new DaoPipeDispose().UpdateMapNum();
            // MapNum, not ExpNum, is renumbered from 1 per prefix in stored order: YS0, YS1 and
            // YS2 become YS1, YS2 and YS3.
            Assert.Equal(new[] { "JS1", "JS2", "JS3", "JS4", "JS5", "YS1", "YS2", "YS3" }, daoPoint.GetData().Select(b => b.MapNum));
            // Only YS1, the manhole, gets a depth, taking 2 from YS0-YS1 rather than 1.5 from
            // YS1-YS2, while YS0 and YS2 stay null.
            Assert.Equal(1, daoPoint.UpdateWellDepth());
            Assert.Equal(new double?[] { null, 2, null }, new[] { "YS0", "YS1", "YS2" }.Select(b => daoPoint.GetData(b)[0].WellDepth));

            daoPoint.ModifyPipePointValue("地面高程", 15.0, "JS2", js2.Id);
            new DaoPipeDispose().DataDisposalToDrawMap();
            // Preparing the data for drawing refreshes the line ends from the changed point
            // height.
            Assert.Equal(15, daoPline.GetPipePlineDataFromExpNum("JS1")[0].EndSurf_H);
            daoPoint.ModifyPipePointValue("地面高程", 16.0, "JS2", js2.Id);
            new DaoPipeDispose().UpdatePipePointCoor();
            // UpdatePipePointCoor does the same refresh on its own.
            Assert.Equal(16, daoPline.GetPipePlineDataFromExpNum("JS1")[0].EndSurf_H);
        }

        [Fact]
        public void EachCheckFindsItsPlantedFaultAndCleanDataPasses()
        {
            DaoPipePoint daoPoint = new DaoPipePoint();
            DaoPipePline daoPline = new DaoPipePline();
            List<EntPipePoint> points = new List<EntPipePoint>
            {
                P("YS1", 1000, 500, subsid: "检修井", wellDepth: 2), P("YS2", 1000, 530, subsid: "检修井", wellDepth: 2.5), P("YS3", 1000, 560, subsid: "检修井", wellDepth: 3),
                P("JS1", 1100, 500), P("JS2", 1100, 520, feature: "", subsid: "阀门"), P("JS3", 1100, 540, feature: "转折点")
            };
            daoPoint.AddData(points);
            daoPline.AddData(new List<EntPipePline> { L(points, "YS1", "YS2", "砼", "300", 1.5, 1.8), L(points, "YS2", "YS3", "砼", "400", 1.9, 2.2), L(points, "JS1", "JS2", "钢", "100", 1, 1), L(points, "JS2", "JS3", "钢", "100", 1, 1) });
            DaoPipeDataCheck check = new DaoPipeDataCheck();
            // Every public chk field is switched on by reflection; the count pins how many options
            // exist, so a new option also gets checked here.
            FieldInfo[] options = typeof(DaoPipeDataCheck).GetFields().Where(b => b.Name.StartsWith("chk")).ToArray();
            Assert.Equal(16, options.Length);
            Array.ForEach(options, b => b.SetValue(check, true));
            // The base network passes every check.
            Assert.Empty(check.ExecutePipeDataCheck());

            List<EntPipePline> cleanJs = daoPline.GetData().Where(b => b.BenExpNum.StartsWith("JS")).ToList();
            // Moving the end of JS1-JS2 by 1, off JS2, plants a point-line position fault.
            cleanJs[0].EndX += 1;
            // An unknown material on JS2-JS3 plants a line attribute fault.
            cleanJs[1].Material = "纸";
            daoPline.ModifyData(cleanJs);
            // A note position at JS3 plants the extra-note fault.
            daoPoint.UpdateExplainCoordinate(new List<EntPipePoint> { new EntPipePoint { ExpNum = "JS3", ExplainX = 1100, ExplainY = 541 } });
            EntPipePoint ys1 = daoPoint.GetData("YS1")[0];
            // A well depth of 1, under a line that starts 1.5 deep at YS1, plants the in-well
            // fault.
            ys1.WellDepth = 1;
            daoPoint.ModifyData(ys1, "YS1", ys1.Id);
            points.AddRange(new[]
            {
                P("JS9", null, 600), P("JS5", 1200, 500, feature: "飞点"), P("QQ1", 1300, 500), P("RQ1", 1400, 500), P("RQ1", 1400, 600), P("RQ5", 1500, 500), P("RQ6", 1500, 520),
                P("DL1", 1600, 500), P("DL2", 1600, 520), P("JS6", 1200, 600, null), P("YS4", 1000, 590, subsid: "检修井", wellDepth: 3), P("YS5", 1000, 620, subsid: "检修井", wellDepth: 3),
                P("JS7", 1100, 480), P("JS8", 1100.05, 500), P("JS10", 1700, 500), P("JS11", 1700, 600)
            });
            // Skip(6) stores only the new points, while L still needs the full list.
            daoPoint.AddData(points.Skip(6).ToList());
            daoPline.AddData(new List<EntPipePline>
            {
                L(points, "RQ5", "RQ6", "钢", "100", 0, 1), L(points, "DL1", "DL2", "铜", "100", 0.7, 0.7), L(points, "DL2", "DL1", "铜", "100", 0.7, 0.7),
                L(points, "YS3", "YS4", "砼", "400", 2.2, 1.5), L(points, "YS4", "YS5", "砼", "300", 1.6, 1.7), L(points, "JS1", "JS7", "钢", "100", 1.3, 1), L(points, "JS10", "JS11", "钢", "100", 1, 1)
            });

            List<EntPipeDataCheck> results = check.ExecutePipeDataCheck();
            // Results follow the order of the checks, not of the data, and a line result adds its
            // end number.
            Assert.Equal(new[]
            {
                "管点坐标检查:JS9", "管点属性检查:JS5", "管线属性检查:JS2-JS3", "缺失编码检查:QQ1", "管点重复检查:RQ1", "管点重复检查:RQ1",
                "深度合理性检查:RQ5-RQ6", "多余注释检查:JS3", "点线位置检查:JS1-JS2", "管线重复检查:DL1-DL2", "管线重复检查:DL2-DL1", "必填项检查:JS6",
                "排水异常检查:YS3-YS4", "井内异常检查:YS1", "埋深一致性检查:JS1", "小管接大管检查:YS4-YS5", "管点间距检查:JS8", "管线超长检查:JS10-JS11"
            }, results.Select(b => b.CheckType + ":" + b.ExpNum + (b.CheckObject == "管线段" ? "-" + b.EndExpNum : "")));
            // IndexNum numbers the results from 1 in that order.
            Assert.Equal(Enumerable.Range(1, 18), results.Select(b => b.IndexNum));
            EntPipeDataCheck well = results[13];
            // The well result carries the point's own position and id, with the line's far end,
            // YS2, as EndExpNum.
            Assert.Equal(("管线点", "排水", "雨水", "YS2", 1000.0, 500.0, ys1.Id), (well.CheckObject, well.PipeMaxType, well.PipeMinType, well.EndExpNum, well.X.Value, well.Y.Value, well.PipeId));
            // A fresh check object has every option off and reports nothing.
            Assert.Empty(new DaoPipeDataCheck().ExecutePipeDataCheck());
            check.GXCCValue = 150;
            // Raising the length limit to 150 clears JS10-JS11, which is 100 long.
            Assert.DoesNotContain(check.ExecutePipeDataCheck(), b => b.CheckType == "管线超长检查");

            // The second import replaces the first instead of appending, so exactly the 18 results
            // read back.
            check.ImportDataCheck(results.Take(2).ToList());
            check.ImportDataCheck(results);
            Assert.Equal(results.Select(b => b.IndexNum + b.ErrorContent + b.X + b.PipeId), check.GetDataCheck().Select(b => b.IndexNum + b.ErrorContent + b.X + b.PipeId));
        }

        [Fact]
        public void DataNeedsAnOpenDataFile()
        {
            new DaoConnection().CloseDataConn();
            // Closing a connection that is already closed does not throw.
            new DaoConnection().CloseDataConn();
            Assert.Equal("没有打开管线数据库！", Assert.Throws<InvalidOperationException>(() => new DaoPipePoint().GetData()).Message);
            // The connection string is still built from the current path while the connection is
            // closed.
            Assert.Contains(strFile, new DaoConnection().ConnectionString());
            ComApplication.SetCurrentDatabase("");
            // With an empty path, opening does not throw, but data calls still fail.
            new DaoConnection().OpenDataConn();
            Assert.Throws<InvalidOperationException>(() => new DaoPipePline().GetData());
        }
    }
}
