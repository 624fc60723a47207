/*
 * Describes one pipe standard and reads or saves the whole standard list in PipeStandard.json in
 * the system folder. Each call reads the file again, so GetStandard scans a freshly loaded list
 * every time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Com.Configure
{
    /// <summary>
    /// 管线标准（系统文件夹中PipeStandard.json的一行）；标准名称也是该标准配置所在的文件夹名
    /// </summary>
    public class ScPipeStandard
    {
        #region 属性
        /// <summary>
        /// 标准Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 标准名称
        /// </summary>
        public string StandardName { get; set; } = "";
        #endregion

        #region 读写
        /// <summary>
        /// 读取全部管线标准
        /// </summary>
        public List<ScPipeStandard> GetStandards()
        {
            return ScConfigFile.Read<ScPipeStandard>(StandardsFile());
        }

        /// <summary>
        /// 按Id读取管线标准，不存在时返回null
        /// </summary>
        public ScPipeStandard GetStandard(int id)
        {
            // Returns null for an unknown id; callers that build file paths from StandardName need
            // an existing id.
            return GetStandards().FirstOrDefault(b => b.Id == id);
        }

        /// <summary>
        /// 保存全部管线标准
        /// </summary>
        public void SaveStandards(List<ScPipeStandard> standards)
        {
            // Because a standard's name is also its folder name, changing a StandardName here
            // makes later reads look in a different folder for that standard's files.
            ScConfigFile.Write(StandardsFile(), standards);
        }

        /// <summary>
        /// 管线标准配置文件的路径
        /// </summary>
        private static string StandardsFile()
        {
            return Path.Combine(ComApplication.SysPathString(), "PipeStandard.json");
        }
        #endregion

        /// <summary>
        /// 下拉列表中显示标准名称
        /// </summary>
        public override string ToString()
        {
            return StandardName;
        }
    }
}
