/*
 * Reads and writes configuration lists as indented JSON files, and builds the path of a file
 * inside a standard's folder: system folder, then standard name, then file name.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Com.Configure
{
    /// <summary>
    /// 系统文件夹中配置文件（JSON）的读写
    /// </summary>
    internal static class ScConfigFile
    {
        /// <summary>
        /// 读取配置文件中的全部行（新增的管线标准尚无配置文件时为空）
        /// </summary>
        internal static List<T> Read<T>(string path)
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }

        /// <summary>
        /// 把全部行写回配置文件（新增的管线标准在此建立自己的文件夹）
        /// </summary>
        internal static void Write<T>(string path, List<T> rows)
        {
            // CreateDirectory does nothing when the folder already exists; the file itself is
            // overwritten with all rows.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(rows, Formatting.Indented));
        }

        /// <summary>
        /// 某个管线标准文件夹中的配置文件路径
        /// </summary>
        internal static string StandardFile(int standardId, string fileName)
        {
            // The id must name a standard listed in PipeStandard.json, since the lookup result's
            // StandardName is read directly.
            return Path.Combine(ComApplication.SysPathString(), new ScPipeStandard().GetStandard(standardId).StandardName, fileName);
        }
    }
}
