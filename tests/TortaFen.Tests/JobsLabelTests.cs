using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using TortaFen.CADCmd;
using TortaFen.CADPipe;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 标注与扯旗的作业：TCQ、CCQ、CDG、TCC、CSW、CRC、CGX、CGD、CDD、CFF、PSz、GSz、PGc、TDH、TDD、TRN、CZD、CZC、BZJ、BZX、BZS、BZG、BZD、BZL
    /// </summary>
    public class JobsLabelTests : JobFixture
    {
        private static string App(Entity entity)
        {
            return entity.XData == null ? "" : entity.XData.AsArray().First(b => b.TypeCode == 1001).Value.ToString();
        }

        /// <summary>
        /// 排水扯旗：每条标线“点号&amp;类型:上下文字（颜色）”，类型取GD、JD、PFK
        /// </summary>
        private static string[] Flags()
        {
            List<DBText> texts = Drawn<DBText>();
            return Drawn<Polyline>().Where(b => App(b).Contains("&")).Select(b =>
            {
                string[] name = App(b).Split('&');
                string strStyle = name[1].StartsWith("PFK") ? "PFK" : name[1].Substring(0, 2);
                return name[0] + "&" + strStyle + ":" + string.Join("/", texts.Where(t => App(t) == App(b)).OrderByDescending(t => t.Position.Y).Select(t => t.TextString))
                    + "(" + b.ColorIndex + ")";
            }).OrderBy(b => b).ToArray();
        }

        private static Polyline Leader(string name)
        {
            return Drawn<Polyline>().Single(b => App(b).StartsWith(name + "&"));
        }

        private static string Vertices(Polyline polyline)
        {
            return string.Join(" ", Enumerable.Range(0, polyline.NumberOfVertices).Select(i => polyline.GetPoint2dAt(i)).Select(p => Math.Round(p.X, 2) + "," + Math.Round(p.Y, 2)));
        }

        private static string Texts(string layer)
        {
            return string.Join("; ", Drawn<DBText>().Where(b => b.Layer == layer).Select(b => b.TextString + "@" + Math.Round(b.Position.X, 2) + "," + Math.Round(b.Position.Y, 2)));
        }

        private static long PointId(string expNum)
        {
            return new DaoPipePoint().IsHasPoint(expNum);
        }

        /// <summary>
        /// 排水扯旗标线的前两个顶点和文字伸出的方向
        /// </summary>
        private static string Flag(string name)
        {
            Polyline leader = Leader(name);
            return Vertices(leader).Substring(0, Vertices(leader).LastIndexOf(' ')) + (leader.GetPoint2dAt(2).X > leader.GetPoint2dAt(1).X ? " 右" : " 左");
        }

        private static void EraseFlags()
        {
            Drawn<Entity>(l => l.Where(b => b.Layer == "注记").ToList().ForEach(b => b.Erase()));
        }

        /// <summary>
        /// 管线YS1—YS2中间的雨水篦YS5：它不是这条管线的端点
        /// </summary>
        private static void AddGrateOnPipe(CADParameter param)
        {
            new DaoPipePoint().AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "YS5", MapNum = "Y5", X = 3000, Y = 520, Z = 10.1, Feature = "直线点", Subsid = "雨水篦" } });
        }

        /// <summary>
        /// YS2旁的路灯点，点号只有两个字：LD
        /// </summary>
        private static void AddLampBesideYS2(CADParameter param)
        {
            new DaoPipePoint().AddData(new List<EntPipePoint> { new EntPipePoint { ExpNum = "LD", MapNum = "L", X = 3010, Y = 545, Z = 10.1, Feature = "直线点", Subsid = "" } });
        }

        /// <summary>
        /// 把管线YS1—YS2画成多段线（TLP）后删去它的直线
        /// </summary>
        private static void ReplaceLineByPolyline()
        {
            Answer("C 510,2999 530,3001", "", "0.3");
            new CADCmdOperation().CmdReadLineCreate();
            Drawn<Line>(l => l.Single(b => b.StartPoint.X == 500 && b.StartPoint.Y == 3000).Erase());
        }

        [Fact]
        public void TCQ_TableGivesEachCrossedPipeItsTypeSizeMaterialAndHeightAtTheCrossing()
        {
            // 命令受注册检查保护：从它调用的CADPipeCheQi起
            DrawSampleMap();
            // 竖直扯旗线穿过三条水平管线：雨水管在中点（管底8.90→8.50），污水、给水管在三分之一处
            Answer("520,3010", "520,2975", "530,3020");
            new CADPipeCheQi().PipeCheQi();

            Assert.Equal("给水@530.5,3020.5; 100@536,3020.5; 球墨铸铁@541.5,3020.5; 9.300@561,3020.5; 污水@530.5,3022.75; 300@536,3022.75; PVC@541.5,3022.75; 8.300@561,3022.75; "
                + "雨水@530.5,3025; 300@536,3025; 砼@541.5,3025; 8.700@561,3025", Texts("CheQi"));
            Assert.Equal(new Point3d(520, 3000, 0), Drawn<Line>().First(b => b.Layer == "CheQi").StartPoint);
        }

        [Fact]
        public void CCQ_FlagsWellBottomsAndTheInvertOfEachPipeAtTheWell()
        {
            // 命令受注册检查保护：从它调用的CADPipePsCheQi起；选中YS1、YS2两口井
            DrawSampleMap(AddGrateOnPipe);
            Answer("1", "W 495,2995 545,3005", "");
            new CADPipePsCheQi().CheQi_Ps();
            string[] flags = { "YS1&JD:10.20/8.60(3)", "YS1-YS2&GD:8.90(2)", "YS2&JD:10.00/8.10(3)", "YS2-YS1&GD:8.50(2)", "YS2-YS3&GD:8.40(2)", "YS2-YS4&GD:8.80(2)" };
            Assert.Equal(flags, Flags());
            Assert.True(Drawn<Entity>().Where(b => App(b).Contains("&")).All(b => b.Layer == "注记"));
            // 全部管线的扯旗（不分图层）相同；YS5上穿过的管线不以它为端点，不标
            EraseFlags();
            Answer("1", "W 495,2995 545,3005", "");
            new CADPipePsCheQi().CheQi_GxAll();
            Assert.Equal(flags, Flags());
            // YS1、YS5只有多段线经过：YS1只标井底
            EraseFlags();
            ReplaceLineByPolyline();
            Answer("1", "W 495,2995 545,3005", "");
            new CADPipePsCheQi().CheQi_Ps();
            Assert.Equal(new[] { "YS1&JD:10.20/8.60(3)", "YS2&JD:10.00/8.10(3)", "YS2-YS3&GD:8.40(2)", "YS2-YS4&GD:8.80(2)" }, Flags());
        }

        [Fact]
        public void CDG_FlagsGroundAndLowestInvertOfEachPickedWell()
        {
            // 选中YS1—YS3、WS1、WS2和其间的管线：地面高程在上，所连管线的最低管底在下
            DrawSampleMap();
            Answer("1", "W 495,2985 585,3005", "");
            new CADCmdOperation().CmdCheQi_Ps_Dm_Gd();
            Assert.Equal(new[] { "WS1&GD:10.20/8.50(256)", "WS2&GD:9.90/7.90(256)", "YS1&GD:10.20/8.90(256)", "YS2&GD:10.00/8.40(256)", "YS3&GD:9.80/8.00(256)" }, Flags());
        }

        [Fact]
        public void TCC_FlagsInferredPointsAndWidensInferredLines()
        {
            DrawSampleMap(p =>
            {
                new DaoPipePoint().ModifyPipePointValue("Remark", "推测", "YS3", PointId("YS3"));
                new DaoPipePline().ModifyPipePlineValue("Remark", "推测", "WS1", "WS2", new DaoPipePline().GetPipePlineDataFromExpNum("WS1")[0].Id);
            });
            Answer("1", "ALL", "");
            new CADCmdOperation().CmdPsGxTCCheQi();
            Assert.Equal(new[] { "YS3&JD:推测(1)" }, Flags());
            Polyline wide = Drawn<Polyline>().Single(b => App(b) == "");
            Assert.Equal(("WSLine", "500,2990 560,2990", 2.0), (wide.Layer, Vertices(wide), wide.ConstantWidth));
        }

        [Fact]
        public void CSW_MovesTheLeaderAndTextsOfAFlagTogether()
        {
            DrawSampleMap();
            Answer("W 535,2995 545,3005", "", "545,3005");
            new CADCmdOperation().CmdPsGxCheQi_CDD();
            double dblTail = Leader("YS2").GetPoint2dAt(2).X - 545;
            // 选中旗上的文字，新折点在井的左边：横线向左
            Answer("L", "530,3010");
            new CADCmdOperation().CmdPsGxCheQiMove();
            Assert.Equal("540,3000 530,3010 " + Math.Round(530 - dblTail, 2) + ",3010", Vertices(Leader("YS2")));
            Assert.Equal(new[] { new Point3d(530 - dblTail / 2, 3010.8, 0), new Point3d(530 - dblTail / 2, 3009.2, 0) },
                Drawn<DBText>().Where(b => App(b).StartsWith("YS2&")).OrderByDescending(b => b.Position.Y).Select(b => b.AlignmentPoint));
            // 再移到井的右边：横线向右，文字仍一上一下
            Answer("L", "550,3015");
            new CADCmdOperation().CmdPsGxCheQiMove();
            Assert.Equal("540,3000 550,3015 " + Math.Round(550 + dblTail, 2) + ",3015", Vertices(Leader("YS2")));
            Assert.Equal(new[] { "10.00@" + new Point3d(550 + dblTail / 2, 3015.8, 0), "8.10@" + new Point3d(550 + dblTail / 2, 3014.2, 0) },
                Drawn<DBText>().Where(b => App(b).StartsWith("YS2&")).OrderByDescending(b => b.Position.Y).Select(b => b.TextString + "@" + b.AlignmentPoint));
        }

        [Fact]
        public void CGD_CDD_CFF_DrawFlagsWhereTheUserPicks()
        {
            // YS3做成排放口（图块PSK，排放口扯旗只认PSK、GCPL006图块）
            DrawSampleMap(p => new DaoPipePoint().ModifyPipePointValue("Subsid", "排放口", "YS3", PointId("YS3")));
            Answer("W 495,2995 545,3005", "", "S", "520,3005");
            new CADCmdOperation().CmdPsGxCheQi_CGD();
            Answer("W 535,2995 545,3005", "", "535,2995");
            new CADCmdOperation().CmdPsGxCheQi_CDD();
            Answer("W 575,2995 585,3005", "", "585,3005");
            new CADCmdOperation().CmdPsGxCheQi_CFF();
            // 没有井深的雨水篦：提示
            Answer("W 535,3025 545,3035", "", "");
            new CADCmdOperation().CmdPsGxCheQi_CDD();

            Assert.Equal(new[] { "YS1-YS2&GD:8.90(2)", "YS2&JD:10.00/8.10(3)", "YS3&PFK:D400/8.00(7)" }, Flags());
            Assert.Equal(new[] { "500.5,3000 520,3005 右", "540,3000 535,2995 左", "580,3000 585,3005 右" }, new[] { Flag("YS1-YS2"), Flag("YS2"), Flag("YS3") });
            Assert.Equal("提示：窨井深度为零或为非数值,请检查!", Messages());
        }

        [Fact]
        public void CRC_CGX_StoreFlagPositionsAndRedrawTheFlagsThereFacingTheSameWay()
        {
            DrawSampleMap(AddGrateOnPipe);
            // 起点旗（YS1处）、终点旗（YS3处）、井旗的折点在井的正上方
            Answer("W 495,2995 545,3005", "", "S", "520,3005");
            new CADCmdOperation().CmdPsGxCheQi_CGD();
            Answer("W 535,2995 585,3005", "", "E", "570,2995");
            new CADCmdOperation().CmdPsGxCheQi_CGD();
            Answer("W 535,2995 545,3005", "", "540,3005");
            new CADCmdOperation().CmdPsGxCheQi_CDD();
            Answer("ALL", "", "");
            new CADCmdOperation().CmdReadCheQiLineToMdb();

            Assert.Equal("提示：读取扯旗数据完毕！", Messages());
            List<EntPipePline> plines = new DaoPipePline().GetData();
            EntPipePline ys1 = plines.Single(b => b.BenExpNum == "YS1");
            EntPipePline ys3 = plines.Single(b => b.EndExpNum == "YS3");
            EntPipePoint ys2 = new DaoPipePoint().GetData("YS2")[0];
            Assert.Equal((3005.0, 520.0, "右", 2995.0, 570.0, "左", 3005.0, 540.0, "右"), (ys1.PsCheQiBenX, ys1.PsCheQiBenY, ys1.PsCheQiBenDirection,
                ys3.PsCheQiEndX, ys3.PsCheQiEndY, ys3.PsCheQiEndDirection, ys2.PsCheQiX, ys2.PsCheQiY, ys2.PsCheQiDirection));

            EraseFlags();
            Answer("1", "W 495,2995 585,3005", "");
            new CADCmdOperation().CmdCheQi_Ps_Update_FromMdb();
            Assert.Equal(new[] { "YS1&JD:10.20/8.60(3)", "YS1-YS2&GD:8.90(2)", "YS2&JD:10.00/8.10(3)", "YS3&JD:9.80/7.70(3)", "YS3-YS2&GD:8.00(2)" }, Flags());
            Assert.Equal(new[] { "500.5,3000 520,3005 右", "579.5,3000 570,2995 左", "540,3000 540,3005 右" }, new[] { Flag("YS1-YS2"), Flag("YS3-YS2"), Flag("YS2") });
        }

        [Fact]
        public void PSz_GSz_FlagWellsAutomaticallyOrAtTheStoredPosition()
        {
            DrawSampleMap(AddGrateOnPipe);
            // 井旗之下是井上各管线的管底高程：地面高程减该端埋深
            Answer("W 535,2995 545,3005", "");
            new CADCmdOperation().cmdCheQi_Ps_SZ2();
            Assert.Equal(new[] { "YS2&JD:10.00/8.10(3)", "YS2-YS1&GD:D300/8.50(2)", "YS2-YS3&GD:D400/8.40(2)", "YS2-YS4&GD:D200/8.80(2)" }, Flags());
            Assert.Equal("540,3000 542.12,2997.88 右", Flag("YS2"));

            EraseFlags();
            // 数据文件中存有YS2的扯旗位置：按它画，字高0.7
            new DaoPipePoint().UpdatePsCheQiCoordinateAndDirection(new List<EntPipePoint> { new EntPipePoint { ExpNum = "YS2", PsCheQiX = 3006, PsCheQiY = 530, PsCheQiDirection = "右" } });
            Answer("W 535,2995 545,3005", "");
            new CADCmdOperation().cmdCheQi_Ps_Sz2_Update_FromMdb();
            Assert.Equal("540,3000 530,3006 右", Flag("YS2"));
            Assert.Equal(new[] { "YS2&JD:10.00/8.10(3)", "YS2-YS1&GD:D300/8.50(2)", "YS2-YS3&GD:D400/8.40(2)", "YS2-YS4&GD:D200/8.80(2)" }, Flags());
            Assert.All(Drawn<DBText>().Where(b => b.Layer == "注记"), b => Assert.Equal(0.7, b.Height));

            // YS5上穿过的管线不以它为端点；YS1—YS2画成多段线后，YS1只有多段线经过：都不标管底
            EraseFlags();
            Answer("W 515,2995 525,3005", "");
            new CADCmdOperation().cmdCheQi_Ps_SZ2();
            ReplaceLineByPolyline();
            Answer("W 495,2995 505,3005", "");
            new CADCmdOperation().cmdCheQi_Ps_SZ2();
            Assert.Equal(new[] { "YS1&JD:10.20/8.60(3)" }, Flags());
        }

        [Fact]
        public void PGc_MovesFlagsOntoTheLayerOfTheirDrainageType()
        {
            DrawSampleMap();
            Answer("1", "W 495,2985 585,3005", "");
            new CADCmdOperation().CmdCheQi_Ps_Dm_Gd();
            Answer("ALL", "");
            new CADCmdOperation().cmdCheQi_UpdateToPsLayer();
            Assert.Equal(new[] { "CL_污水层|256", "CL_雨水层|256" }, Drawn<Entity>().Where(b => App(b).Contains("&")).Select(b => b.Layer + "|" + b.ColorIndex).Distinct().OrderBy(b => b));
        }

        [Fact]
        public void TDH_MovesALabelWithALeaderFromItsPoint()
        {
            // 附近的管点图块中有两个字的点号LD，也照样比对
            DrawSampleMap(AddLampBesideYS2);
            Answer("W 535,2995 545,3005", "", "1");
            new CADCmdOperation().CmdLableGxDHText();
            // 点号文字被挪离了管点（没有原点坐标）：标线从同号的管点图块引出
            Drawn<DBText>(l => l.Single().Position = new Point3d(543, 3004, 0));
            Answer("L", "550,3010");
            new CADCmdOperation().CmdMoveSingleGxDH();
            // 再选中标线：不是点号
            Answer("L");
            new CADCmdOperation().CmdMoveSingleGxDH();

            Polyline leader = Drawn<Polyline>().Single();
            Assert.Equal(("BD", "540,3000 550,3010"), (leader.Layer, Vertices(leader).Substring(0, Vertices(leader).LastIndexOf(' '))));
            Assert.Contains(new TypedValue(1000, "YS2"), leader.XData.AsArray());
            Assert.Equal(new Point3d(550, 3010.1, 0), Drawn<DBText>().Single().Position);
            Assert.Equal("\n您所选择的不是管线点号！", Messages());
        }

        [Fact]
        public void TDD_TRN_StackLabelsOnLeadersAndStoreTheLabelPositions()
        {
            // 附近的管点图块中有两个字的点号LD，也照样比对
            DrawSampleMap(AddLampBesideYS2);
            Answer("W 495,2995 545,3005", "", "1");
            new CADCmdOperation().CmdLableGxDHText();
            // 点号文字YS1、YS2被挪离了管点
            Drawn<DBText>(l => l.ForEach(b => b.Position = new Point3d(b.Position.X + 3, 3004, 0)));
            // YS2先单个扯过一次（左下对齐）
            Answer("L", "550,3010");
            new CADCmdOperation().CmdMoveSingleGxDH();
            Answer("ALL", "", "560,3020");
            new CADCmdOperation().CmdMoveMultipleGxDH();
            // 各点号文字按与新点位的角度排成行，行距为字高加0.3；标线从各自的管点引出
            Assert.Equal(new[] { "BD|500,3000 560,3021.3 563,3021.3", "BD|540,3000 560,3020 563,3020" }, Drawn<Polyline>().Select(b => b.Layer + "|" + Vertices(b)).OrderBy(b => b));
            // 再扯一次：各自的旧标线换成新标线
            Answer("ALL", "", "580,3030");
            new CADCmdOperation().CmdMoveMultipleGxDH();
            Assert.Equal(new[] { "BD|500,3000 580,3031.3 583,3031.3", "BD|540,3000 580,3030 583,3030" }, Drawn<Polyline>().Select(b => b.Layer + "|" + Vertices(b)).OrderBy(b => b));

            // 文字的位置按测量坐标（X为图上Y）写入物探点号位置
            Answer("ALL", "", "");
            new CADCmdOperation().CmdReadExpNumPlineToData();
            Assert.Equal("提示：读取点号扯旗坐标一共：2个！", Messages());
            Assert.Equal(Drawn<DBText>().OrderBy(b => b.TextString).Select(b => (b.Position.Y, b.Position.X)),
                new DaoPipePoint().GetData().Where(b => b.ExpX != null).OrderBy(b => b.ExpNum).Select(b => (b.ExpX.Value, b.ExpY.Value)));
        }

        [Fact]
        public void CZD_CZC_CalloutThePickedPointInDrawingOrSurveyOrder()
        {
            DrawSampleMap();
            Answer("2", "520,3000,8.7", "530,3010");
            new CADCmdOperation().CmdCheQiCoordinateAutoCAD();
            Answer("2", "520,3000,8.7", "510,3010");
            new CADCmdOperation().CmdCheQiCoordinateMeterage();
            Assert.Equal("X:520.000@531,3012.8; Y:3000.000@531,3010.4; H:8.700@531,3007.6; X:3000.000@490.5,3012.8; Y:520.000@490.5,3010.4; H:8.700@490.5,3007.6", Texts("扯注坐标值"));
            Assert.Equal(new[] { "550.5,3010 530,3010 520,3000", "489.5,3010 510,3010 520,3000" }, Drawn<Polyline>().Select(b => Vertices(b)));
        }

        [Fact]
        public void BZJ_BZX_BZS_BZG_BZL_LabelEachPickedPipe()
        {
            DrawSampleMap();
            // 选中的只有YS1→YS2（砼300，埋深1.3→1.5）；流向不问字高
            foreach (Action command in new Action[] { new CADCmdOperation().CmdLableGxZjString, new CADCmdOperation().CmdLableGxMsText,
                new CADCmdOperation().CmdLableGxGdText, new CADCmdOperation().CmdLableGxLenght })
            {
                Answer("W 495,2985 545,3005", "", "1");
                command();
            }
            Answer("W 495,2985 545,3005", "");
            new CADCmdOperation().CmdLableGxPSslx();
            // 长度标在管线中点之上0.25
            Assert.Equal("YSZj|砼 Φ300@(520,3000.25,10.1); YSMs|1.30@(501,3000,10.2); YSMs|1.50@(539,3000,10); YSGd|8.90@(501,3000,10.2); YSGd|8.50@(539,3000,10); "
                + "YSLEN|YS L:40.00M@(520,3000.25,10.1)", string.Join("; ", Drawn<DBText>().Select(b => b.Layer + "|" + b.TextString + "@" + (b.HorizontalMode == TextHorizontalMode.TextLeft && b.VerticalMode == TextVerticalMode.TextBase ? b.Position : b.AlignmentPoint))));
            Assert.Equal("YSZj@(520,3000,0)", string.Join("; ", Drawn<BlockReference>().Where(b => b.Name == "SLX").Select(b => b.Layer + "@" + b.Position)));

            // 没有地面高程的管段：埋深照标，管底高程空着
            new CADPipePline().DrawPline(new List<EntPipePline> { new EntPipePline { BenExpNum = "YS8", EndExpNum = "YS9", BenX = 3100, BenY = 500, EndX = 3100, EndY = 540, BenDepth = 1.1, EndDepth = 1.2 } }, CADAppliction.Param);
            int count = Drawn<DBText>().Count;
            foreach (Action command in new Action[] { new CADCmdOperation().CmdLableGxMsText, new CADCmdOperation().CmdLableGxGdText })
            {
                Answer("W 495,3095 545,3105", "", "1");
                command();
            }
            Assert.Equal("YSMs|1.10@(501,3100,0); YSMs|1.20@(539,3100,0); YSGd|@(501,3100,0); YSGd|@(539,3100,0)",
                string.Join("; ", Drawn<DBText>().Skip(count).Select(b => b.Layer + "|" + b.TextString + "@" + b.AlignmentPoint)));
        }

        [Fact]
        public void BZD_LabelsEachPickedPointWithItsNumber()
        {
            DrawSampleMap();
            Answer("W 495,2975 545,3005", "", "1.5");
            new CADCmdOperation().CmdLableGxDHText();
            Assert.Equal("YSText|YS1@(500,3000,10.2) 1.5; YSText|YS2@(540,3000,10) 1.5; WSText|WS1@(500,2990,10.2) 1.5; JSText|JS1@(500,2980,10.3) 1.5",
                string.Join("; ", Drawn<DBText>().Select(b => b.Layer + "|" + b.TextString + "@" + b.Position + " " + b.Height)));
        }
    }
}
