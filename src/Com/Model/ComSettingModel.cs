/*
 * Holds user settings as JSON in a fixed subfolder of the roaming application-data folder. Load
 * reads them back, or returns defaults when no file exists, and Save writes them.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Com.Model
{
    /// <summary>
    /// 用户设置：保存在用户应用程序数据文件夹下，供下次启动时读取
    /// </summary>
    public class ComSettingModel
    {
        #region 属性
        /// <summary>
        /// 当前管线标准的Id
        /// </summary>
        public int CurrentPipeStandardId { get; set; } = 1;

        /// <summary>
        /// 当前管线数据文件的路径
        /// </summary>
        public string CurrentDatabase { get; set; } = "";
        #endregion

        #region 读写
        /// <summary>
        /// 用户设置所在的文件夹
        /// </summary>
        public static string SettingFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TortaFen");
        }

        /// <summary>
        /// 读取用户设置；文件不存在时返回默认设置
        /// </summary>
        public static ComSettingModel Load()
        {
            string strFile = Path.Combine(SettingFolder(), "Settings.json");
            if (!File.Exists(strFile))
            {
                return new ComSettingModel();
            }
            // Properties absent from the file keep their initializer values; for example,
            // CurrentPipeStandardId stays 1.
            return JsonConvert.DeserializeObject<ComSettingModel>(File.ReadAllText(strFile));
        }

        /// <summary>
        /// 保存用户设置
        /// </summary>
        public void Save()
        {
            // Creates the folder on first save, and does nothing if the folder already exists.
            Directory.CreateDirectory(SettingFolder());
            // Overwrites the previous file with indented JSON.
            File.WriteAllText(Path.Combine(SettingFolder(), "Settings.json"), JsonConvert.SerializeObject(this, Formatting.Indented));
        }
        #endregion
    }
}
