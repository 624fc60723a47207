using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Com;
using Com.Configure;
using Com.Entity.Pipe;
using Com.Model;
using DaoFactory.DaoPipe;
using TortaFen.CADPipe;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 系统菜单的管线标准选择、标准与参数窗口的保存（SBZ、STC、SPB、SPS）、演示命令（LineDemo、ArcDemo）
    /// </summary>
    public class JobsMenuTests : JobFixture
    {
        private readonly int intOldStandardId = ComApplication.CurrentPipeStandardId;

        private readonly string strSysPath = ComApplication.SysPathString();

        /// <summary>
        /// 测试前系统文件夹中的配置文件及其内容，测试后写回
        /// </summary>
        private readonly Dictionary<string, string> dicOldFiles = new Dictionary<string, string>();

        public JobsMenuTests()
        {
            foreach (string file in Directory.GetFiles(strSysPath, "*.json", SearchOption.AllDirectories))
            {
                dicOldFiles[file] = File.ReadAllText(file);
            }
        }

        public override void Dispose()
        {
            if (Directory.Exists(Path.Combine(strSysPath, "测试标准")))
            {
                Directory.Delete(Path.Combine(strSysPath, "测试标准"), true);
            }
            foreach (KeyValuePair<string, string> item in dicOldFiles)
            {
                File.WriteAllText(item.Key, item.Value);
            }
            ComApplication.SetCurrentPipeStandard(intOldStandardId);
            base.Dispose();
        }

        [Fact]
        public void SSM_ChosenStandardGivesTheNextDrawingItsTypesAndBlockFolder()
        {
            AddSamplePipes();
            // SBZ：标准窗口里新增一行并保存；新标准的文件夹及图块文件由用户放入，其配置由各窗口保存
            List<ScPipeStandard> standards = new ScPipeStandard().GetStandards();
            standards.Add(new ScPipeStandard { Id = standards.Max(b => b.Id) + 1, StandardName = "测试标准" });
            new ScPipeStandard().SaveStandards(standards);
            string strBlockFolder = Path.Combine(strSysPath, "测试标准", "管线点图块文件");
            Directory.CreateDirectory(strBlockFolder);
            File.Copy(Path.Combine(strSysPath, "通用标准", "管线点图块文件", "PYJ.dwg"), Path.Combine(strBlockFolder, "YSJ.dwg"));
            int intNewId = standards.Last().Id;
            List<ScPipeTypeColour> colours = new ScPipeTypeColour().GetPipeTypeColours(intOldStandardId);
            colours.Single(b => b.PipeMinTypeCode == "YS").ColourRGB = "0,128,255";
            new ScPipeTypeColour().SavePipeTypeColours(intNewId, colours);
            List<ScPointBlock> blocks = new ScPointBlock().GetPointBlocks(intOldStandardId);
            blocks.Single(b => b.Name == "检修井" && b.PipeMinTypeCodes.Contains("YS")).BlockName = "YSJ";
            new ScPointBlock().SavePointBlocks(intNewId, blocks);

            // 菜单的标准列表选中它（listPipeStandard_SelectionChanged所做的）
            ScPipeStandard chosen = new ScPipeStandard().GetStandards().Single(b => b.StandardName == "测试标准");
            ComApplication.CurrentPipeStandardId = chosen.Id;
            ComApplication.SetCurrentPipeStandard(chosen.Id);

            BlockReference well = DrawPoint("YS2");
            Assert.Equal("YSJ", well.Name);
            Assert.Equal("0,128,255", LayerColour(well));
            Assert.Equal(chosen.Id, ComSettingModel.Load().CurrentPipeStandardId);
        }

        [Fact]
        public void STC_SPB_SPS_SavedEditsAreWhatTheNextCommandUses()
        {
            AddSamplePipes();
            DaoPipeDataCheck check = new DaoPipeDataCheck { chkGxSS = true };
            Assert.Empty(check.ExecutePipeDataCheck());
            int intId = ComApplication.CurrentPipeStandardId;

            // 各窗口读出当前标准的全部行，用户改动后整表保存
            List<ScPipeTypeColour> colours = new ScPipeTypeColour().GetPipeTypeColours(intId);
            colours.Single(b => b.PipeMinTypeCode == "YS").ColourRGB = "0,128,255";
            new ScPipeTypeColour().SavePipeTypeColours(intId, colours);
            List<ScPointBlock> blocks = new ScPointBlock().GetPointBlocks(intId);
            blocks.Single(b => b.Name == "检修井" && b.PipeMinTypeCodes.Contains("YS")).BlockName = "JXJ";
            new ScPointBlock().SavePointBlocks(intId, blocks);
            List<ScPipeSelectList> lists = new ScPipeSelectList().GetPipeSelectLists(intId);
            foreach (ScPipeSelectList item in lists.Where(b => b.Name == "管线材质"))
            {
                item.Values.Remove("PVC");
            }
            new ScPipeSelectList().SavePipeSelectLists(intId, lists);

            BlockReference well = DrawPoint("YS2");
            Assert.Equal("JXJ", well.Name);
            Assert.Equal("0,128,255", LayerColour(well));
            Assert.Equal(new[] { "YS4", "WS1" }, check.ExecutePipeDataCheck().Select(b => b.ExpNum));
        }

        [Fact]
        public void LineDemo_ArcDemo_DrawTheirLineAndThreeArcs()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // LineDemo画的直线（其后的MainWindow是WPF窗口）
            AddEntity2ModelSpaceTool.AddLine(db, new Point3d(50, 50, 0), 50, 60);
            // ArcDemo本身；程序集旁没有主题程序集，Demo照样建成
            new Demo().arcDemo();

            List<Entity> entities = Drawn<Entity>();
            Line line = (Line)entities[0];
            Assert.Equal(new Point3d(50, 50, 0), line.StartPoint);
            Assert.Equal(75, line.EndPoint.X, 6);
            Assert.Equal(50 + 25 * System.Math.Sqrt(3), line.EndPoint.Y, 6);
            Arc[] arcs = entities.Skip(1).Cast<Arc>().ToArray();
            Assert.Equal(new[] { 0.0, 50, 100 }, arcs.Select(b => b.Center.X));
            Assert.Equal(-System.Math.PI / 4, arcs[0].StartAngle, 6);
            Assert.Equal(arcs[2].StartAngle, arcs[1].StartAngle, 9);
            Assert.Equal(arcs[2].EndAngle, arcs[1].EndAngle, 9);
        }

        /// <summary>
        /// 由数据文件中的管点画出管点图块（新的CADPipePoint读取当前标准）
        /// </summary>
        private static BlockReference DrawPoint(string strExpNum)
        {
            EntPipePoint point = new DaoPipePoint().GetData().Single(b => b.ExpNum == strExpNum);
            new CADPipePoint().DrawPoint(point);
            return Drawn<BlockReference>().Single();
        }

        private static string LayerColour(Entity entity)
        {
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                return ((LayerTableRecord)tr.GetObject(entity.LayerId, OpenMode.ForRead)).Color.ToString();
            }
        }
    }
}
