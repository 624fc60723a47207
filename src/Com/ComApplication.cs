/*
 * Keeps program-wide settings: the current pipe standard id, the current data file path, the
 * system folder, fixed layer-name suffixes and display switches. The standard id and data file
 * path are persisted through ComSettingModel, which is loaded fresh on each read or change;
 * switching the standard also makes SystemConfigure reread that standard's configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Configure;
using Com.Model;

namespace Com
{
    /// <summary>
    /// 程序全局状态：当前管线标准、当前数据文件、系统文件夹、图层后缀及显示开关
    /// </summary>
    public static class ComApplication
    {
        #region 当前管线标准
        /// <summary>
        /// 启动时读取上次保存的管线标准；保存的标准已不存在时取第一个标准
        /// </summary>
        static ComApplication()
        {
            // At least one standard must be listed in PipeStandard.json: when the saved id is not
            // among them, the first listed standard's id is used instead.
            int intId = ComSettingModel.Load().CurrentPipeStandardId;
            List<ScPipeStandard> standards = new ScPipeStandard().GetStandards();
            CurrentPipeStandardId = standards.Any(b => b.Id == intId) ? intId : standards.First().Id;
        }

        /// <summary>
        /// 当前管线标准的Id
        /// </summary>
        public static int CurrentPipeStandardId { get; set; }

        /// <summary>
        /// 切换当前管线标准：保存供下次启动使用，并重新读取该标准的配置
        /// </summary>
        /// <param name="id">管线标准Id</param>
        public static void SetCurrentPipeStandard(int id)
        {
            // The property is set before Reload because Reload reads CurrentPipeStandardId to
            // decide which standard's files to load.
            CurrentPipeStandardId = id;
            ComSettingModel setting = ComSettingModel.Load();
            setting.CurrentPipeStandardId = id;
            setting.Save();
            SystemConfigure.Reload();
        }
        #endregion

        #region 当前数据文件
        /// <summary>
        /// 设置当前管线数据文件，并保存供下次启动使用
        /// </summary>
        /// <param name="path">数据文件路径</param>
        public static void SetCurrentDatabase(string path)
        {
            // The settings are loaded again before the change, so other saved values such as the
            // standard id are written back unchanged.
            ComSettingModel setting = ComSettingModel.Load();
            setting.CurrentDatabase = path;
            setting.Save();
        }

        /// <summary>
        /// 返回当前管线数据文件的路径（未设置时为空字符串）
        /// </summary>
        public static string GetCurrentDatabase()
        {
            return ComSettingModel.Load().CurrentDatabase;
        }
        #endregion

        #region 系统文件夹
        /// <summary>
        /// 系统文件夹：程序集旁的SysData，存放管线标准配置及各标准的管线点图块文件
        /// （按程序集的原始位置定位，影像复制加载时也指向安装目录）
        /// </summary>
        public static string SysPathString()
        {
            // For an assembly in folder F the result is F\SysData.
            string strAssembly = new Uri(typeof(ComApplication).Assembly.EscapedCodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(strAssembly), "SysData");
        }
        #endregion

        #region 图层后缀与扩展键
        /// <summary>
        /// 管线图层名的后缀（管线类型代码 + 后缀）
        /// </summary>
        public static string PlineLayerNameSuffix
        {
            // Layer names are built as type code plus suffix, e.g. code JS gives the pipe layer
            // JSLine.
            get { return "Line"; }
        }

        /// <summary>
        /// 管点点号文字图层名的后缀（管线类型代码 + 后缀）
        /// </summary>
        public static string TextLayerNameSuffix
        {
            get { return "Text"; }
        }

        /// <summary>
        /// 管线注记文字图层名的后缀（管线类型代码 + 后缀）
        /// </summary>
        public static string NoteLayerNameSuffix
        {
            get { return "Zj"; }
        }

        /// <summary>
        /// 管线实体扩展字典中Xrecord的键名，也用作扩展数据的注册应用名
        /// </summary>
        public static string SerchKeyString
        {
            get { return "TortaFen_PipeData"; }
        }
        #endregion

        #region 显示开关
        /// <summary>
        /// 状态为“删除”的管点、管线是否绘制到单独的_DEL图层
        /// </summary>
        public static bool IsStateDelete { get; set; } = true;

        /// <summary>
        /// 状态为“旧管”的管点、管线是否绘制到单独的_Old图层
        /// </summary>
        public static bool IsStateOldPipe { get; set; } = true;

        /// <summary>
        /// 排水扯旗是否标注全部文字（否则略去重复的管底高程及过短管段的标注）
        /// </summary>
        public static bool IsPsCheQiAllText { get; set; } = false;
        #endregion
    }
}
