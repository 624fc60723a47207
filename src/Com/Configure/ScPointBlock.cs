/*
 * Describes which block is drawn for a pipe point with a given appurtenance or feature name, and
 * reads or saves a standard's PointBlock.json. SystemConfigure looks rows up by name and type
 * code, and collects the block names of rows with IsRotation set.
 */
using System.Collections.Generic;

namespace Com.Configure
{
    /// <summary>
    /// 管点图块（标准文件夹中PointBlock.json的一行）：附属物或点特征对应的图块
    /// </summary>
    public class ScPointBlock
    {
        #region 属性
        /// <summary>
        /// 适用的管线小类代码；为空表示适用于所有类型
        /// </summary>
        public List<string> PipeMinTypeCodes { get; set; } = new List<string>();

        /// <summary>
        /// 附属物或点特征名称（“探测点”为其余管点的图块）
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 图块名（图块文件为“管线点图块文件\图块名.dwg”）
        /// </summary>
        public string BlockName { get; set; } = "";

        /// <summary>
        /// 图块是否按管点角度旋转
        /// </summary>
        public bool IsRotation { get; set; }
        #endregion

        #region 读写
        /// <summary>
        /// 读取某个管线标准的全部管点图块
        /// </summary>
        public List<ScPointBlock> GetPointBlocks(int standardId)
        {
            return ScConfigFile.Read<ScPointBlock>(ScConfigFile.StandardFile(standardId, "PointBlock.json"));
        }

        /// <summary>
        /// 保存某个管线标准的全部管点图块，并重新读取当前标准的配置
        /// </summary>
        public void SavePointBlocks(int standardId, List<ScPointBlock> pointBlocks)
        {
            ScConfigFile.Write(ScConfigFile.StandardFile(standardId, "PointBlock.json"), pointBlocks);
            // Reloading refreshes the lookup rows and rotation list of the current standard only;
            // rows saved for another standard take effect after switching to it.
            SystemConfigure.Reload();
        }
        #endregion
    }
}
