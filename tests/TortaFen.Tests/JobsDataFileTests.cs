using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Com;
using DaoFactory;
using DaoFactory.DaoPipe;
using TortaFen.CADCmd;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 数据文件作业：新建（DND）、打开（DOD）、关闭（DGD）、最近打开（DRF）与连接字符串（ggg）
    /// </summary>
    public class JobsDataFileTests : JobFixture
    {
        /// <summary>
        /// 测试中另建的文件，结束时删除
        /// </summary>
        private readonly List<string> files = new List<string>();

        public override void Dispose()
        {
            base.Dispose();
            files.ForEach(File.Delete);
        }

        private string OtherFile()
        {
            string strFile = TempFile(".mdb");
            files.Add(strFile);
            return strFile;
        }

        private static Pane DataPane()
        {
            return Application.StatusBar.Panes[CADCommand.PaneCollectionIndex];
        }

        [Fact]
        public void NewDataFileBecomesCurrentWithTablesCancelKeepsItReplaceEmptiesIt()
        {
            string strNew = OtherFile();
            Answer(strNew);
            new CADCmdDataBase().CmdNewDataFile();
            Assert.Equal(strNew, ComApplication.GetCurrentDatabase());
            Assert.Equal("管线数据库：" + strNew, DataPane().Text);
            AddSamplePipes();
            Assert.Equal(8, new DaoPipePoint().GetData().Count);

            Answer("");
            new CADCmdDataBase().CmdNewDataFile();
            Assert.Equal(strNew, ComApplication.GetCurrentDatabase());
            Assert.Equal("管线数据库：" + strNew, DataPane().Text);
            Assert.Equal(8, new DaoPipePoint().GetData().Count);

            // 另存为同名文件并确认替换（此处的确认框为OK/Cancel）：得到新的空数据文件
            Answer(strNew, "OK");
            new CADCmdDataBase().CmdNewDataFile();
            Assert.Equal(strNew, ComApplication.GetCurrentDatabase());
            Assert.Empty(new DaoPipePoint().GetData());
        }

        [Fact]
        public void OpenDataFileConnectsExistingFileAndReportsBadFile()
        {
            AddSamplePipes();
            new DaoConnection().CloseDataConn();
            ComApplication.SetCurrentDatabase("");
            Answer(DataFile);
            new CADCmdDataBase().CmdOpenDataFile();
            Assert.Equal("管线数据库：" + DataFile, DataPane().Text);
            Assert.Equal(8, new DaoPipePoint().GetData().Count);

            string strBad = OtherFile();
            File.WriteAllText(strBad, "不是数据库的文字文件\n");
            Answer(strBad, "OK");
            new CADCmdDataBase().CmdOpenDataFile();
            Assert.Contains("提示：数据库连接错误：", Messages());
        }

        [Fact]
        public void CloseDataFileClosesConnectionAndClearsPane()
        {
            DataPane().Text = "管线数据库：" + DataFile;
            Answer("OK");
            new CADCmdDataBase().CmdCloseDataFile();
            Assert.Equal("", DataPane().Text);
            Assert.Contains("提示：已经关闭数据库的连接！", Messages());
            Assert.Throws<InvalidOperationException>(() => new DaoPipePoint().GetData());
        }

        [Fact]
        public void RecentlyOpenDataReopensKeptFileAndDoesNothingWithoutOne()
        {
            AddSamplePipes();
            new DaoConnection().CloseDataConn();
            DataPane().Text = "";
            new CADCmdDataBase().CmdRecentlyOpenData();
            Assert.Equal("管线数据库：" + DataFile, DataPane().Text);
            Assert.Equal(8, new DaoPipePoint().GetData().Count);

            new DaoConnection().CloseDataConn();
            ComApplication.SetCurrentDatabase("");
            DataPane().Text = "";
            new CADCmdDataBase().CmdRecentlyOpenData();
            Assert.Equal("", DataPane().Text);
            Assert.Equal("", Messages());
        }

        [Fact]
        public void GggThroughHostShowsConnectionStringOfCurrentFile()
        {
            string strScript = TempFile(".scr");
            files.Add(strScript);
            File.WriteAllText(strScript, "ggg\nOK\n");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                AcadHost.Program.Main(new[] { strScript });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("命令 ggg 重复：TortaFen.Demo.showPalettegg 未注册，保留 TortaFen.CADCmd.CADCmdDataBase.cmdGGG", output.ToString());
            Assert.Contains("提示：Data Source=" + DataFile, output.ToString());
        }
    }
}
