/*
 * Registers AutoCAD commands that draw sample lines and arcs into model space, open WPF windows as
 * modal dialogs, and show the UcSystemMenu control in a palette set. The constructor loads the
 * MaterialDesign theme assemblies before any command method runs on the instance. Each command
 * works alone and shares no state with the others.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;

namespace TortaFen
{
    public class Demo
    {

        public Demo()
        {
            // The theme assemblies are loaded from the plug-in's own folder each time Demo is
            // constructed, when both are there; without them the commands still run.
            string strDllFolder = System.IO.Path.GetDirectoryName(typeof(Demo).Assembly.Location);
            if (System.IO.File.Exists(System.IO.Path.Combine(strDllFolder, "MaterialDesignColors.dll")) && System.IO.File.Exists(System.IO.Path.Combine(strDllFolder, "MaterialDesignThemes.Wpf.dll")))
            {
                var Assem0504_1 = System.Reflection.Assembly.LoadFile(System.IO.Path.Combine(strDllFolder, "MaterialDesignColors.dll"));
                var Assem0504_2 = System.Reflection.Assembly.LoadFile(System.IO.Path.Combine(strDllFolder, "MaterialDesignThemes.Wpf.dll"));
            }
        }

        [CommandMethod("LineDemo")]
        public void lineDemo()
        {
            Line line = new Line(new Point3d(50, 50, 0), new Point3d(50, 100, 0));//构造函数方式创建对象
            Line line1 = new Line();
            line1.StartPoint = new Point3d(100, 100, 0);//属性方式创建对象
            line1.EndPoint = new Point3d(150, 100, 0);
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            AddEntity2ModelSpaceTool.AddLine(database, new Point3d(50, 50, 0), 50, 60);
            MainWindow win = new MainWindow();
            // ShowDialog blocks until the window closes, so the command does not return before
            // then.
            win.ShowDialog();
        }

        [CommandMethod("ArcDemo")]
        public void arcDemo() 
        {
            Arc arc = new Arc();//属性方式 

            arc.Center = new Point3d(0, 0, 0);
            // AutoCAD sweeps an arc counterclockwise from StartAngle to EndAngle, so -45° to 45°
            // gives a 90° arc through the positive X axis, centred on the origin with radius 20.
            arc.StartAngle = -45 * Math.PI / 180;//弧度值  -0.7853981633974483
            arc.EndAngle = 45 * Math.PI / 180;   //弧度值   0.7853981633974483
            arc.Radius = 20;
            Arc arc1 = new Arc(new Point3d(50, 50, 0), 20, BaseTool.degree2radian(45), BaseTool.degree2radian(90));
            // The normal (0,0,1) is the Z axis, so arc2 lies in the XY plane like the others and
            // spans 45° to 90° around (100,100).
            Arc arc2 = new Arc(new Point3d(100, 100, 0), new Vector3d(0, 0, 1), 20, 45 * Math.PI / 180, 90 * Math.PI / 180);

            // WorkingDatabase is used here, where LineDemo takes the active document's database,
            // and all three arcs go in with one Add call.
            Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            AddEntity2ModelSpaceTool.Add(database, arc, arc1, arc2);


        }
        [CommandMethod("aaa")]
        public void arcDemo1()
        {
            MainWindow win = new MainWindow();
            win.ShowDialog();
        }
        [CommandMethod("bbb")]

        public void arcDemob()
        {
            Window1 win = new Window1();
            win.ShowDialog();
        }

        /// <summary>
        /// 非模式窗口
        /// </summary>
        [CommandMethod("ggg")]
        public void showPalettegg()
        {
            //// Create the palette group
            PaletteSet ps = new PaletteSet("昊璟易图 · 管线数据处理软件");
            ps.Size = new System.Drawing.Size(250, 1000);

            // A new PaletteSet and control are created on every ggg call, so running the command
            // again opens another palette.
            System.Windows.Controls.UserControl ctrl1 = new UcSystemMenu();

            ps.AddVisual("属性工具面板", ctrl1);
            ////Make the palette group visible
            ps.Visible = true;//WINDOWS下刷新，可以给调色板控件添加滚动条https://forums.autodesk.com/t5/net/how-to-create-scroll-bar-in-adding-palette-set-in-autocad/td-p/3115507
            ps.Size = new System.Drawing.Size(250, 1000);

            ////设置Ps.KeepFocus属性，为true时，设置在调色板设置的元素获得焦点，如果设为False，在调色板上设置的控件不能获得到鼠标点击事件，关闭窗口可以解决
            ////在调色板设置的按钮单击事件中调用主窗口，可以不受此限制。
            ps.KeepFocus = true;
        }



    }

}
