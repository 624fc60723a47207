/*
 * One row of a standard's selection lists, plus the code that reads, saves and merges them.
 * GetDicPipeSelectLists turns the pipe type id into its type code, filters rows by name, then
 * fills a dictionary first from rows for all types and then from rows for that code, so
 * type-specific values replace general ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace Com.Configure
{
    /// <summary>
    /// 属性选择列表（标准文件夹中PipeSelectList.json的一行）：某个属性名称的可选值
    /// </summary>
    public class ScPipeSelectList
    {
        #region 属性
        /// <summary>
        /// 适用的管线小类代码；为空表示适用于所有类型
        /// </summary>
        public List<string> PipeMinTypeCodes { get; set; } = new List<string>();

        /// <summary>
        /// 属性名称（如“管线材质”）
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 可选值
        /// </summary>
        public List<string> Values { get; set; } = new List<string>();
        #endregion

        #region 读写
        /// <summary>
        /// 返回某个管线类型的选择列表：属性名称 → 可选值；指定类型的行优先于通用的行
        /// </summary>
        /// <param name="standardId">管线标准Id</param>
        /// <param name="pipeTypeColourId">管线类型Id</param>
        /// <param name="name">只取该属性名称；为空时取全部</param>
        public Dictionary<string, List<string>> GetDicPipeSelectLists(int standardId, int pipeTypeColourId, string name)
        {
            ScPipeTypeColour pipeType = new ScPipeTypeColour().GetPipeTypeColours(standardId).FirstOrDefault(b => b.Id == pipeTypeColourId);
            // An unknown type id yields an empty code, so normally only the rows for all types
            // apply.
            string strCode = pipeType == null ? "" : pipeType.PipeMinTypeCode;
            List<ScPipeSelectList> rows = GetPipeSelectLists(standardId).Where(b => name == "" || b.Name == name).ToList();
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
            foreach (ScPipeSelectList item in rows.Where(b => b.PipeMinTypeCodes.Count == 0))
            {
                dic[item.Name] = item.Values;
            }
            // Example: a general row gives a name the values A and B, and a row for code JS gives
            // it C; for a JS type the result maps that name to C only. Within each pass a later
            // row with the same name also replaces an earlier one.
            foreach (ScPipeSelectList item in rows.Where(b => b.PipeMinTypeCodes.Contains(strCode)))
            {
                dic[item.Name] = item.Values;
            }
            return dic;
        }

        /// <summary>
        /// 读取某个管线标准的全部选择列表行
        /// </summary>
        public List<ScPipeSelectList> GetPipeSelectLists(int standardId)
        {
            return ScConfigFile.Read<ScPipeSelectList>(ScConfigFile.StandardFile(standardId, "PipeSelectList.json"));
        }

        /// <summary>
        /// 保存某个管线标准的全部选择列表行
        /// </summary>
        public void SavePipeSelectLists(int standardId, List<ScPipeSelectList> pipeSelectLists)
        {
            ScConfigFile.Write(ScConfigFile.StandardFile(standardId, "PipeSelectList.json"), pipeSelectLists);
        }
        #endregion
    }
}
