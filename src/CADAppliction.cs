/*
 * Holds static state shared by commands, palettes and windows: the drawing parameters, the
 * ObjectIds of the pipe point and pipe line shown in the property palette, the pipe lines from the
 * last selection, and the palette set. It also registers, at most once, a resolver that looks for
 * missing assemblies beside this program's own file, and creates new drawings from templates in
 * the system folder. The nested ucPipeInfo class creates its tab control on first access, and the
 * panels it exposes are all reached through that one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using TortaFen;
using TortaFen.Uc;

/// <summary>
/// CAD应用程序：命令、面板和窗口共用的焦点、选择、绘图参数、当前对象和面板
/// （本类不含WPF类型的静态字段，WPF面板放在嵌套类ucPipeInfo中，首次使用时才加载）
/// </summary>
public class CADAppliction
{
    #region 共用数据
    /// <summary>
    /// 绘图参数（全局唯一）
    /// </summary>
    public static CADParameter Param { get; } = new CADParameter();

    /// <summary>
    /// 属性面板当前管点图块的ObjectId
    /// </summary>
    public static ObjectId PointObjectId { get; set; } = ObjectId.Null;

    /// <summary>
    /// 属性面板当前管线的ObjectId
    /// </summary>
    public static ObjectId PlineObjectId { get; set; } = ObjectId.Null;

    /// <summary>
    /// 最近一次选择的全部管线
    /// </summary>
    public static List<ObjectId> PlineObjectIds { get; } = new List<ObjectId>();

    /// <summary>
    /// 管线数据编辑面板（TPE命令首次创建）
    /// </summary>
    public static PaletteSet PaletteSetPipeInfo { get; set; }
    #endregion

    #region 焦点与选择
    /// <summary>
    /// 设置CAD的焦点：焦点交给图形窗口
    /// </summary>
    public static void SetCADFocus()
    {
        Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
    }

    /// <summary>
    /// 清除ＣＡＤ图纸上面的选择
    /// </summary>
    public static void EscSelectObject()
    {
        CADFunction.EscSelectObject();
    }

    /// <summary>
    /// 取消面板的保持焦点，使图形窗口能够接收输入
    /// </summary>
    public void SetPaletteKeepFocus_False()
    {
        // The palette set stays null until it has been created, so before then this call does
        // nothing.
        if (PaletteSetPipeInfo != null)
        {
            PaletteSetPipeInfo.KeepFocus = false;
        }
    }
    #endregion

    #region 程序集与图形文件
    /// <summary>
    /// 是否已登记程序集查找
    /// </summary>
    private static bool isLoadWPFDll = false;

    /// <summary>
    /// 加载界面所需的程序集：登记一次程序集查找，按名称到本程序所在文件夹中查找
    /// </summary>
    public static void LoadWPFDll()
    {
        // The flag keeps the handler from being subscribed twice, which would run the same lookup
        // again on every failed resolve.
        if (!isLoadWPFDll)
        {
            isLoadWPFDll = true;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveWPFDll;
        }
    }

    /// <summary>
    /// 按程序集名称返回本程序所在文件夹中的程序集，没有时返回null
    /// </summary>
    private static Assembly ResolveWPFDll(object sender, ResolveEventArgs args)
    {
        // EscapedCodeBase gives the location the assembly was originally loaded from, so the
        // folder is the install folder even when the runtime runs a shadow copy.
        string strFolder = Path.GetDirectoryName(new Uri(typeof(CADAppliction).Assembly.EscapedCodeBase).LocalPath);
        string strFile = Path.Combine(strFolder, new AssemblyName(args.Name).Name + ".dll");
        return File.Exists(strFile) ? Assembly.LoadFrom(strFile) : null;
    }

    /// <summary>
    /// 由系统文件夹中的样板新建CAD图形，作为当前文档和工作数据库
    /// </summary>
    /// <param name="strTemplateName">样板文件名</param>
    public void CreateTemplatePipeDocument(string strTemplateName)
    {
        Document doc = DocumentCollectionExtension.Add(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, Path.Combine(Com.ComApplication.SysPathString(), strTemplateName));
        // Making the new drawing's database the working one sends later calls that use the working
        // database to it instead of to the previously active drawing.
        HostApplicationServices.WorkingDatabase = doc.Database;
    }
    #endregion

    #region 属性工具面板
    /// <summary>
    /// 属性工具面板：一个UcPanelTabControl，首次使用时创建
    /// </summary>
    public static class ucPipeInfo
    {
        /// <summary>
        /// 属性工具面板控件
        /// </summary>
        private static UcPanelTabControl panelTabControl;

        /// <summary>
        /// 属性工具面板控件（首次使用时创建）
        /// </summary>
        public static UcPanelTabControl ucPanelTabControl
        {
            get
            {
                // The control is built on the first read and the same instance is returned
                // afterwards; the point and line property getters go through here, so reading
                // either one also creates it.
                if (panelTabControl == null)
                {
                    panelTabControl = new UcPanelTabControl();
                }
                return panelTabControl;
            }
        }

        /// <summary>
        /// 管点属性面板
        /// </summary>
        public static UcPointProperty ucPointProperty
        {
            get { return ucPanelTabControl.ucPointProperty; }
        }

        /// <summary>
        /// 管线属性面板
        /// </summary>
        public static UcPlineProperty ucPlineProperty
        {
            get { return ucPanelTabControl.ucPlineProperty; }
        }

        /// <summary>
        /// 显示管点属性面板
        /// </summary>
        public static void LoadPointPanel()
        {
            ucPanelTabControl.LoadPointPanel();
        }

        /// <summary>
        /// 显示管线属性面板
        /// </summary>
        public static void LoadPlinePanel()
        {
            ucPanelTabControl.LoadPlinePanel();
        }
    }
    #endregion
}

// CAD应用程序的命名空间（CADCoordinate、CADDrawPipeMap引用；其中没有类型）
namespace TortaFen.CADApplication
{
}
