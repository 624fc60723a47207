using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;
using TortaFen.CADCmd;
using TortaFen.CADEntity;
using TortaFen.CADPipe;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 管线数据编辑面板的作业：TSQ、TSG、TGD、TGX、TQD、TZD、TDA、TDE、TDS、TDW与面板各按钮。
    /// 面板是WPF：各测试从按钮处理程序调用的类开始，参数与处理程序相同
    /// </summary>
    public class JobsPaletteTests : JobFixture
    {
        private readonly DaoPipePoint daoPoint = new DaoPipePoint();
        private readonly DaoPipePline daoPline = new DaoPipePline();
        private readonly CADPipePoint cadPoint = new CADPipePoint();
        private readonly CADPipePline cadPline = new CADPipePline();

        /// <summary>
        /// 模型空间中带扩展字典（管线数据）的实体
        /// </summary>
        private static List<T> PipeObjects<T>() where T : Entity
        {
            return Drawn<T>().Where(b => b.ExtensionDictionary != ObjectId.Null).ToList();
        }

        private List<EntPipePoint> DrawnPoints()
        {
            return PipeObjects<BlockReference>().Select(b => cadPoint.GetPipePointEntity(b)).ToList();
        }

        private List<EntPipePline> DrawnLines()
        {
            return PipeObjects<Line>().Select(b => cadPline.GetPipePlineEntity(b)).ToList();
        }

        /// <summary>
        /// 图上该点号的管点图块
        /// </summary>
        private List<BlockReference> Blocks(string expNum)
        {
            return PipeObjects<BlockReference>().Where(b => cadPoint.GetPipePointEntity(b).ExpNum == expNum).ToList();
        }

        /// <summary>
        /// 图上该起止点号的管线
        /// </summary>
        private List<Line> Lines(string ben, string end)
        {
            return PipeObjects<Line>().Where(b => cadPline.GetPipePlineEntity(b).BenExpNum == ben && cadPline.GetPipePlineEntity(b).EndExpNum == end).ToList();
        }

        /// <summary>
        /// 图上该点号的管点：图层 位置
        /// </summary>
        private string PointAt(string expNum)
        {
            return string.Join(";", Blocks(expNum).Select(b => b.Layer + " " + b.Position.X + "," + b.Position.Y));
        }

        /// <summary>
        /// 图上该起止点号的管线：图层 起点 终点
        /// </summary>
        private string LineAt(string ben, string end)
        {
            return string.Join(";", Lines(ben, end).Select(b => b.Layer + " " + b.StartPoint.X + "," + b.StartPoint.Y + " " + b.EndPoint.X + "," + b.EndPoint.Y));
        }

        private static ViewTableRecord View()
        {
            return Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView();
        }

        [Fact]
        public void TGD_TQD_TZD_PickedBlockGivesItsRowAndBecomesTheCurrentPoint()
        {
            DrawSampleMap();
            EntPipePoint ys4 = daoPoint.GetData("YS4")[0];
            // 框中没有管点：没有结果，当前管点不变
            CADAppliction.PointObjectId = ObjectId.Null;
            Answer("W 600,3100 610,3110", "");
            Assert.Null(cadPoint.GetPointBlock(false));
            Assert.True(CADAppliction.PointObjectId.IsNull);

            Answer("C 539,3029 541,3031", "");
            EntPipePoint picked = cadPoint.GetPointBlock(false);
            // TGD以isSelect载入：编辑、删除按这一行（点号与Id）进行；TQD、TZD取点号与坐标
            Assert.Equal(("YS4", ys4.Id, ys4.X, ys4.Y, ys4.Z), (picked.ExpNum, picked.Id, picked.X, picked.Y, picked.Z));
            Assert.Equal(Blocks("YS4").Single().ObjectId, CADAppliction.PointObjectId);
        }

        [Fact]
        public void TSQ_TSG_PickFirstPointAndSegmentAreReadAsTheHandlerReadsThem()
        {
            DrawSampleMap();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            FieldInfo handlers = typeof(Document).GetField("ImpliedSelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            new CADCommand().CmdSelectObjcet_Open();
            Assert.Equal("doc_ImpliedSelectionChanged", ((EventHandler)handlers.GetValue(doc)).GetInvocationList().Single().Method.Name);
            new CADCommand().CmdSelectObject_CLose();
            Assert.Null(handlers.GetValue(doc));

            // 处理程序的非WPF部分：先选择集中有扩展字典的图块（图层含P）与直线（图层含L）
            doc.Editor.SetImpliedSelection(new[] { Blocks("YS4").Single().ObjectId, Lines("YS4", "YS2").Single().ObjectId });
            ObjectId[] ids = doc.Editor.SelectImplied().Value.GetObjectIds();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockReference blockRef = ids.Select(b => tr.GetObject(b, OpenMode.ForRead)).OfType<BlockReference>().Single(b => b.Layer.ToUpper().Contains("P"));
                Line lineEntity = ids.Select(b => tr.GetObject(b, OpenMode.ForRead)).OfType<Line>().Single(b => b.Layer.ToUpper().Contains("L"));
                Assert.Equal(daoPoint.GetData("YS4")[0].Id, cadPoint.GetPipePointEntity(blockRef, false).Id);
                Assert.Equal(daoPline.GetPipePlineDataFromExpNum("YS4")[0].Id, cadPline.GetPipePlineEntity(lineEntity).Id);
            }
        }

        [Fact]
        public void TDA_TDW_AddedPointIsStoredDrawnWithItsSegmentsAndZoomedTo()
        {
            DrawSampleMap();
            // 管线页先录入了YS3→YS5，点尚未录入
            daoPline.AddData(new EntPipePline { BenExpNum = "YS3", EndExpNum = "YS5", Material = "砼", D_S = "400" });
            EntPipePoint form = new EntPipePoint { ExpNum = "YS5", X = 3000, Y = 620, Z = 9.6, Feature = "直线点", Subsid = "检修井" };

            Assert.True(daoPoint.IsHasPoint(form.ExpNum) < 0);
            form.Id = 0;
            form.Id = daoPoint.AddData(form);
            CADAppliction.PointObjectId = cadPoint.DrawPoint(form, CADAppliction.Param);
            cadPoint.DrawUpdatePipeLine(form.ExpNum, CADAppliction.Param);

            Assert.Equal(9.6, daoPoint.GetData("YS5")[0].Z);
            Assert.Equal("YSPoint 620,3000", PointAt("YS5"));
            Assert.Equal(form.Id, DrawnPoints().Single(b => b.ExpNum == "YS5").Id);
            Assert.Equal("YSLine 580,3000 620,3000", LineAt("YS3", "YS5"));

            // TDW：以点为中心的20×20视图
            CADViewTable.ZoomWindow(new Point3d(form.Y.Value + 10, form.X.Value + 10, 0), new Point3d(form.Y.Value - 10, form.X.Value - 10, 0));
            Assert.Equal((new Point2d(620, 3000), 20.0, 20.0), (View().CenterPoint, View().Width, View().Height));

            // 添加已有的点号并确认编辑：按键入的点号和为它查到的Id改写，图上原有的管点与管线换成新画的
            EntPipePoint again = new EntPipePoint { ExpNum = "YS4", X = 3030, Y = 545, Z = 10.4 };
            long id = daoPoint.IsHasPoint(again.ExpNum);
            Assert.Equal(1, daoPoint.ModifyData(again, again.ExpNum, id));
            again.Id = id;
            Assert.NotNull(cadPoint.GetPointBlock(again.ExpNum, id));
            cadPoint.DeletePipeLine(CADAppliction.PointObjectId, again.ExpNum, false);
            cadPoint.DeletePoint(CADAppliction.PointObjectId);
            CADAppliction.PointObjectId = cadPoint.DrawPoint(again, CADAppliction.Param);
            cadPoint.DrawUpdatePipeLine(again.ExpNum, CADAppliction.Param);
            Assert.Equal(10.4, daoPoint.GetData("YS4")[0].Z);
            Assert.Equal(("YSPoint 545,3030", "YSLine 545,3030 540,3000"), (PointAt("YS4"), LineAt("YS4", "YS2")));
        }

        [Fact]
        public void PointTabCoordinateButtons_FillTheFormFromAPickedPlaceOrObject()
        {
            DrawSampleMap();
            // X坐标：点取的位置；Y坐标、地面高程：选中的最后一个对象（此处是YS4的图块）
            Answer("620,3000,9.6");
            Com.Struct.Point p = cadPoint.GetPointFromMap();
            Assert.Equal((620.0, 3000.0, 9.6), (p.x, p.y, p.z));
            Answer("C 539,3029 541,3031", "");
            p = cadPoint.GetPointFromObject();
            Answer("C 539,3029 541,3031", "");
            Assert.Equal((540.0, 3030.0, 10.1, 10.1), (p.x, p.y, p.z, cadPoint.GetPointZValue()));
        }

        [Fact]
        public void TDE_EditedPointIsRewrittenAndRedrawnWithItsRenumberedSegments()
        {
            DrawSampleMap();
            Answer("C 539,3029 541,3031", "");
            EntPipePoint form = cadPoint.GetPointBlock(false);
            string strExpNum = form.ExpNum;
            long logPointId = form.Id;
            // 改成别的管点已用的点号：不编辑
            form.ExpNum = "YS1";
            Assert.True(daoPoint.IsHasPoint(form.ExpNum, form.Id));

            form.ExpNum = "YS6";
            form.X = 3040;
            Assert.False(daoPoint.IsHasPoint(form.ExpNum, form.Id));
            Assert.Equal(1, daoPoint.ModifyData(form, strExpNum, logPointId));
            cadPoint.DeletePipeLine(CADAppliction.PointObjectId, form.ExpNum, false);
            cadPoint.DrawUpdatePipeLine(form.ExpNum, CADAppliction.Param);
            CADAppliction.PointObjectId = cadPoint.ModifyPoint(CADAppliction.PointObjectId, form, CADAppliction.Param);

            Assert.Equal((3040.0, logPointId), (daoPoint.GetData("YS6")[0].X.Value, daoPoint.GetData("YS6")[0].Id));
            Assert.Equal("YS6", daoPline.GetData().Single(b => b.EndExpNum == "YS2" && b.Material == "PVC").BenExpNum);
            Assert.Equal(("", "YSPoint 540,3040"), (PointAt("YS4"), PointAt("YS6")));
            Assert.Equal(("", "YSLine 540,3040 540,3000"), (LineAt("YS4", "YS2"), LineAt("YS6", "YS2")));
            Assert.Equal(5, DrawnLines().Count);

            // 不给参数时按默认参数重画
            form.X = 3045;
            CADAppliction.PointObjectId = cadPoint.ModifyPoint(CADAppliction.PointObjectId, form);
            Assert.Equal("YSPoint 540,3045", PointAt("YS6"));
        }

        [Fact]
        public void TDS_DeletedPointLeavesFileAndDrawingWithItsSegmentsWhenConfirmed()
        {
            DrawSampleMap();
            Answer("C 539,3029 541,3031", "");
            EntPipePoint form = cadPoint.GetPointBlock(false);

            Assert.True(daoPoint.DeleteData(form.ExpNum, form.Id));
            cadPoint.DeletePipeLine(CADAppliction.PointObjectId, form.ExpNum, true);
            cadPoint.DeletePoint(CADAppliction.PointObjectId);

            Assert.Empty(daoPoint.GetData("YS4"));
            Assert.Empty(daoPline.GetPipePlineDataFromExpNum("YS4"));
            Assert.Equal(("", ""), (PointAt("YS4"), LineAt("YS4", "YS2")));
            Assert.Equal((7, 4, 4), (DrawnPoints().Count, DrawnLines().Count, daoPline.GetData().Count));
        }

        [Fact]
        public void TGX_SegmentButtons_AddEditSwappedLocateAndDelete()
        {
            DrawSampleMap();
            // 添加：YS3→YS4（已有的同一对点号不再添加）
            EntPipePline form = new EntPipePline { BenExpNum = "YS3", EndExpNum = "YS4", BenX = 3000, BenY = 580, BenSurf_H = 9.8, EndX = 3030, EndY = 540, EndSurf_H = 10.1, BenDepth = 1.8, EndDepth = 0.9, Material = "PVC", D_S = "200" };
            Assert.False(daoPline.HavePipePline(form));
            form.Id = -1;
            form.Id = daoPline.AddData(form);
            CADAppliction.PlineObjectId = cadPline.DrawPline(form, CADAppliction.Param);
            Assert.True(daoPline.HavePipePline(new EntPipePline { BenExpNum = "YS4", EndExpNum = "YS3" }));
            Assert.Equal("YSLine 580,3000 540,3030", LineAt("YS3", "YS4"));

            // TGX选取这条管线，互换起终点后修改
            CADAppliction.PlineObjectId = ObjectId.Null;
            Answer("C 559,3014 561,3016", "");
            EntPipePline picked = cadPline.GetPlineLine();
            Assert.Equal((form.Id, Lines("YS3", "YS4").Single().ObjectId), (picked.Id, CADAppliction.PlineObjectId));
            EntPipePline swapped = new EntPipePline { BenExpNum = "YS4", EndExpNum = "YS3", BenX = 3030, BenY = 540, BenSurf_H = 10.1, EndX = 3000, EndY = 580, EndSurf_H = 9.8, BenDepth = 0.9, EndDepth = 1.8, Material = "PVC", D_S = "200", Id = picked.Id };
            Assert.True(daoPline.ModifyData(swapped, picked.BenExpNum, picked.EndExpNum, picked.Id));
            cadPline.DeletePline(CADAppliction.PlineObjectId);
            CADAppliction.PlineObjectId = cadPline.DrawPline(swapped, CADAppliction.Param);
            Assert.Equal(("", "YSLine 540,3030 580,3000"), (LineAt("YS3", "YS4"), LineAt("YS4", "YS3")));
            Assert.Equal(0.9, daoPline.GetData().Single(b => b.Id == form.Id).BenDepth);

            // 定位：以两端为角点的视图
            CADViewTable.ZoomWindow(new Point3d(swapped.BenY.Value, swapped.BenX.Value, 0), new Point3d(swapped.EndY.Value, swapped.EndX.Value, 0));
            Assert.Equal((new Point2d(560, 3015), 40.0, 30.0), (View().CenterPoint, View().Width, View().Height));

            Assert.True(daoPline.DeleteData(swapped.BenExpNum, swapped.EndExpNum, swapped.Id));
            cadPline.DeletePline(CADAppliction.PlineObjectId);
            Assert.Equal((5, 5), (daoPline.GetData().Count, DrawnLines().Count));
        }

        [Fact]
        public void State_PickedPointAndSegmentAreRedrawnWithTheNewStateOnItsLayer()
        {
            DrawSampleMap();
            Answer("C 539,3029 541,3031", "");
            Assert.Equal(2, new CADPipePointAndPline().UpdatePipeState("旧管"));

            Assert.Equal("旧管", daoPoint.GetData("YS4")[0].State);
            Assert.Equal("旧管", daoPline.GetPipePlineDataFromExpNum("YS4")[0].State);
            Assert.Equal("旧管", DrawnPoints().Single(b => b.ExpNum == "YS4").State);
            Assert.Equal("旧管", DrawnLines().Single(b => b.BenExpNum == "YS4").State);
            Assert.Equal(("YSPoint_Old 540,3030", "YSLine_Old 540,3030 540,3000"), (PointAt("YS4"), LineAt("YS4", "YS2")));
        }

        [Fact]
        public void BatchEdit_FieldRoadAndGroundLevelOfTheSelectionAreWrittenAndRedrawn()
        {
            DrawSampleMap();
            CADPipePointAndPline cadPipePointAndPline = new CADPipePointAndPline();
            // 选择对象（管点）：YS1、YS2、YS3
            Answer("C 499,2999 581,3001", "");
            List<EntPipePoint> points = cadPoint.GetPipePoints(true);
            Assert.Equal(3, points.Sum(b => cadPipePointAndPline.UpdatePointValue(b, "Remark", "复测")));
            // 同一选择再编辑（地面高程加0.5）
            Assert.Equal(3, points.Sum(b => cadPipePointAndPline.UpdatePointValue(b, "地面高程", b.Z += 0.5)));
            // 字段名写错：不写入
            Assert.Throws<ArgumentException>(() => cadPipePointAndPline.UpdatePointValue(points[0], "Remak", "x"));

            Assert.Equal(new[] { "YS1 复测 10.7", "YS2 复测 10.5", "YS3 复测 10.3" },
                daoPoint.GetData().Where(b => b.ExpNum.StartsWith("YS") && b.ExpNum != "YS4").Select(b => b.ExpNum + " " + b.Remark + " " + b.Z));
            Assert.Equal(new[] { "YS1 复测 10.7", "YS2 复测 10.5", "YS3 复测 10.3" },
                DrawnPoints().Where(b => b.Remark != "").Select(b => b.ExpNum + " " + b.Remark + " " + b.Z).OrderBy(b => b));
            Assert.Equal(8, DrawnPoints().Count);

            // 选择对象（管段）：道路名称
            Answer("W 499,2999 581,3001", "");
            List<EntPipePline> plines = cadPline.GetPipePlines(true);
            Assert.Equal(2, plines.Sum(b => cadPipePointAndPline.UpdatePlineValue(b, "Road", "人民路")));
            Assert.Equal(new[] { "YS1 人民路", "YS2 人民路" }, daoPline.GetData().Where(b => b.Road != "").Select(b => b.BenExpNum + " " + b.Road));
            Assert.Equal(new[] { "YS1 人民路", "YS2 人民路" }, DrawnLines().Where(b => b.Road != "").Select(b => b.BenExpNum + " " + b.Road).OrderBy(b => b));
            Assert.Equal(5, DrawnLines().Count);
        }

        [Fact]
        public void BatchReplace_PickedPointsAreRenumberedInFileAndDrawingUnlessTheNumberIsTaken()
        {
            DrawSampleMap();
            long ys3 = daoPoint.GetData("YS3")[0].Id;
            // 起始位置1、长度1、替换文本W：YS1→WS1（已有）、YS3→WS3
            int intChangeNum = 0, intSameNumCount = 0;
            void Replace(bool chkTXUpdatePlinePoint)
            {
                foreach (EntPipePoint entPipePoint in cadPoint.GetPipePoints(true))
                {
                    entPipePoint.ExpNum = "W" + entPipePoint.ExpNum.Substring(1);
                    if (daoPoint.IsHasPoint(entPipePoint.ExpNum, entPipePoint.Id))
                    {
                        intSameNumCount++;
                        continue;
                    }
                    intChangeNum += new CADPipePointAndPline().UpdatePointExpNum(entPipePoint, chkTXUpdatePlinePoint);
                }
            }
            Answer("C 499,2999 501,3001", "C 579,2999 581,3001", "");
            Replace(false);

            Assert.Equal((1, 1), (intChangeNum, intSameNumCount));
            Assert.Equal((ys3, 1, 0), (daoPoint.GetData("WS3")[0].Id, daoPoint.GetData("YS1").Count, daoPoint.GetData("YS3").Count));
            Assert.Equal(("", "WSPoint 580,3000", "YSPoint 500,3000"), (PointAt("YS3"), PointAt("WS3"), PointAt("YS1")));
            Assert.Equal(ys3, DrawnPoints().Single(b => b.ExpNum == "WS3").Id);
            // 未勾选“同时更新管段点号”：管段仍是旧点号
            Assert.Equal(("YS3", "YSLine 540,3000 580,3000"), (daoPline.GetPipePlineDataFromExpNum("YS2").Single(b => b.D_S == "400").EndExpNum, LineAt("YS2", "YS3")));

            // 勾选：YS4→WS4，管段随之改号并重画
            Answer("C 539,3029 541,3031", "");
            Replace(true);
            Assert.Equal(2, intChangeNum);
            Assert.Equal("WS4", daoPline.GetPipePlineDataFromExpNum("YS2").Single(b => b.D_S == "200").BenExpNum);
            Assert.Equal(("", "WSLine 540,3030 540,3000"), (LineAt("YS4", "YS2"), LineAt("WS4", "YS2")));
        }

        [Fact]
        public void Depth_SegmentsBetweenThePickedEndsGetTheNewDepthAndAreRedrawn()
        {
            DrawSampleMap();
            Answer("C 519,2999 521,3001", "");
            List<EntPipePline> list = cadPline.GetPipePlines_UpdateDeep();
            EntPipePline pline = list.Single();
            pline.BenDepth = 1.45;
            Assert.True(daoPline.ModifyData(pline, pline.BenExpNum, pline.EndExpNum, pline.Id));
            cadPline.DeletePline(pline.ObjectId);
            cadPline.DrawPline(pline);

            Assert.Equal(1.45, daoPline.GetPipePlineDataFromExpNum("YS1")[0].BenDepth);
            Assert.Equal(1.45, DrawnLines().Single(b => b.BenExpNum == "YS1").BenDepth);
            Assert.Equal(5, DrawnLines().Count);
        }

        [Fact]
        public void Colour_DrainageLayersTakeTheirColours()
        {
            DrawSampleMap();
            new CADPipeLayer().ModifyPsLayerColor(new Dictionary<string, int> { { "Y", 150 }, { "W", 6 }, { "P", 16 }, { "H", 16 } });
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                Func<string, short> colour = name => ((LayerTableRecord)tr.GetObject(lt[name], OpenMode.ForRead)).Color.ColorIndex;
                Assert.Equal(new short[] { 150, 150, 6, 6 }, new[] { "YSPoint", "YSLine", "WSPoint", "WSLine" }.Select(colour));
                Assert.NotEqual(150, colour("JSLine"));
            }
        }
    }
}
