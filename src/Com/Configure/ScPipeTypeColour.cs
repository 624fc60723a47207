/*
 * Describes one pipe type of a standard, with its class names, code and layer colour, and reads or
 * saves a standard's PipeTypeColour.json. SystemConfigure matches point numbers against
 * PipeMinTypeCode to find a type.
 */
using System.Collections.Generic;

namespace Com.Configure
{
    /// <summary>
    /// 管线类型及颜色（标准文件夹中PipeTypeColour.json的一行）；点号以管线类型代码开头
    /// </summary>
    public class ScPipeTypeColour
    {
        #region 属性
        /// <summary>
        /// 类型Id（在本标准内唯一）
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 管线大类名称
        /// </summary>
        public string PipeMaxTypeName { get; set; } = "";

        /// <summary>
        /// 管线小类名称
        /// </summary>
        public string PipeMinTypeName { get; set; } = "";

        /// <summary>
        /// 管线小类代码（点号的开头，也是图层名的前缀）
        /// </summary>
        public string PipeMinTypeCode { get; set; } = "";

        /// <summary>
        /// 图层颜色（AutoCAD颜色索引）；有值时图层按ColourRGB的真彩色创建
        /// </summary>
        public int? ColourIndex { get; set; }

        /// <summary>
        /// 图层真彩色，格式“R,G,B”
        /// </summary>
        public string ColourRGB { get; set; } = "";
        #endregion

        #region 读写
        /// <summary>
        /// 读取某个管线标准的全部管线类型
        /// </summary>
        public List<ScPipeTypeColour> GetPipeTypeColours(int standardId)
        {
            // A standard without this file gives an empty list.
            return ScConfigFile.Read<ScPipeTypeColour>(ScConfigFile.StandardFile(standardId, "PipeTypeColour.json"));
        }

        /// <summary>
        /// 保存某个管线标准的全部管线类型，并重新读取当前标准的配置
        /// </summary>
        public void SavePipeTypeColours(int standardId, List<ScPipeTypeColour> pipeTypeColours)
        {
            ScConfigFile.Write(ScConfigFile.StandardFile(standardId, "PipeTypeColour.json"), pipeTypeColours);
            // Reload loads the current standard, so saving another standard's types writes the
            // file but leaves the loaded configuration as it was.
            SystemConfigure.Reload();
        }
        #endregion
    }
}
