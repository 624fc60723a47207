using System;
using Com.Configure;
using Newtonsoft.Json;

namespace Com.Entity.Pipe
{
    /// <summary>
    /// 管线点
    /// </summary>
    public class EntPipePoint
    {
        #region 标识
        /// <summary>
        /// 主键Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 物探点号（以管线类型代码开头）
        /// </summary>
        public string ExpNum { get; set; } = "";

        /// <summary>
        /// 图上点号
        /// </summary>
        public string MapNum { get; set; } = "";

        /// <summary>
        /// 测点号
        /// </summary>
        public string MeasureNum { get; set; } = "";
        #endregion

        #region 坐标（X为纵坐标即图上Y，Y为横坐标即图上X）
        /// <summary>
        /// X坐标（纵坐标，图上Y）
        /// </summary>
        public double? X { get; set; }

        /// <summary>
        /// Y坐标（横坐标，图上X）
        /// </summary>
        public double? Y { get; set; }

        /// <summary>
        /// 地面高程
        /// </summary>
        public double? Z { get; set; }

        /// <summary>
        /// 图块旋转角度（弧度）
        /// </summary>
        public double Angle { get; set; }
        #endregion

        #region 属性
        /// <summary>
        /// 点特征
        /// </summary>
        public string Feature { get; set; } = "";

        /// <summary>
        /// 附属物
        /// </summary>
        public string Subsid { get; set; } = "";

        /// <summary>
        /// 构筑物
        /// </summary>
        public string Structure { get; set; } = "";

        /// <summary>
        /// 状态（删除、旧管、手工加高程等）
        /// </summary>
        public string State { get; set; } = "";

        /// <summary>
        /// 偏距
        /// </summary>
        public string Offset { get; set; } = "";

        /// <summary>
        /// 探查方法
        /// </summary>
        public string ExpMethod { get; set; } = "";

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; } = "";

        /// <summary>
        /// 管点备注
        /// </summary>
        public string Remark { get; set; } = "";
        #endregion

        #region 窨井
        /// <summary>
        /// 井规格
        /// </summary>
        public string WellSize { get; set; } = "";

        /// <summary>
        /// 窨井材质
        /// </summary>
        public string WellMaterial { get; set; } = "";

        /// <summary>
        /// 井脖深
        /// </summary>
        public int? WellNeck { get; set; }

        /// <summary>
        /// 井深
        /// </summary>
        public double? WellDepth { get; set; }

        /// <summary>
        /// 井内水深
        /// </summary>
        public double? WellWater { get; set; }

        /// <summary>
        /// 井内淤泥深
        /// </summary>
        public double? WellMud { get; set; }

        /// <summary>
        /// 井盖形状
        /// </summary>
        public string WellCoverShape { get; set; } = "";

        /// <summary>
        /// 井盖材质
        /// </summary>
        public string WellCoverMaterial { get; set; } = "";

        /// <summary>
        /// 井盖尺寸
        /// </summary>
        public string WellCoverSize { get; set; } = "";
        #endregion

        #region 工程信息
        /// <summary>
        /// 图幅名
        /// </summary>
        public string MapName { get; set; } = "";

        /// <summary>
        /// 道路名
        /// </summary>
        public string Road { get; set; } = "";

        /// <summary>
        /// 工程编号
        /// </summary>
        public string ProjectNo { get; set; } = "";

        /// <summary>
        /// 工程名称
        /// </summary>
        public string ProjectName { get; set; } = "";

        /// <summary>
        /// 区划
        /// </summary>
        public string Division { get; set; } = "";

        /// <summary>
        /// 权属单位
        /// </summary>
        public string Belong { get; set; } = "";

        /// <summary>
        /// 探测日期
        /// </summary>
        public DateTime? SurveyDate { get; set; }

        /// <summary>
        /// 探测单位
        /// </summary>
        public string SurveyUnit { get; set; } = "";

        /// <summary>
        /// 物探组
        /// </summary>
        public string ExpGroup { get; set; } = "";

        /// <summary>
        /// 测量组
        /// </summary>
        public string SurGroup { get; set; } = "";

        /// <summary>
        /// 内业组
        /// </summary>
        public string InsGroup { get; set; } = "";
        #endregion

        #region 标注位置（X为图上Y，Y为图上X）
        /// <summary>
        /// 物探点号文字位置X
        /// </summary>
        public double? ExpX { get; set; }

        /// <summary>
        /// 物探点号文字位置Y
        /// </summary>
        public double? ExpY { get; set; }

        /// <summary>
        /// 图上点号文字位置X
        /// </summary>
        public double? MapX { get; set; }

        /// <summary>
        /// 图上点号文字位置Y
        /// </summary>
        public double? MapY { get; set; }

        /// <summary>
        /// 说明文字位置X
        /// </summary>
        public double? ExplainX { get; set; }

        /// <summary>
        /// 说明文字位置Y
        /// </summary>
        public double? ExplainY { get; set; }

        /// <summary>
        /// 排水扯旗位置X
        /// </summary>
        public double? PsCheQiX { get; set; }

        /// <summary>
        /// 排水扯旗位置Y
        /// </summary>
        public double? PsCheQiY { get; set; }

        /// <summary>
        /// 排水扯旗方向（左、右）
        /// </summary>
        public string PsCheQiDirection { get; set; } = "";
        #endregion

        #region 界面与图形的临时值（不存入JSON）
        /// <summary>
        /// 列表中是否选中
        /// </summary>
        [JsonIgnore]
        public bool YesOrNo { get; set; }

        /// <summary>
        /// 图块的ObjectId
        /// </summary>
        [JsonIgnore]
        public object ObjectId { get; set; }
        #endregion

        #region 由配置得到的值（不存入JSON）
        /// <summary>
        /// 管点图块所在图层：类型代码 + Point
        /// </summary>
        [JsonIgnore]
        public string PointLayerName
        {
            get { return SystemConfigure.GetPipeTypeCode(ExpNum) + "Point"; }
        }

        /// <summary>
        /// 管点点号文字所在图层：类型代码 + 点号文字图层后缀
        /// </summary>
        [JsonIgnore]
        public string TextLayerName
        {
            get { return SystemConfigure.GetPipeTypeCode(ExpNum) + ComApplication.TextLayerNameSuffix; }
        }

        /// <summary>
        /// 图层颜色索引
        /// </summary>
        [JsonIgnore]
        public int LayerColor
        {
            get { return SystemConfigure.GetLayerColor(ExpNum); }
        }

        /// <summary>
        /// 图层真彩色（R、G、B）
        /// </summary>
        [JsonIgnore]
        public byte[] LayerRGBColor
        {
            get { return SystemConfigure.GetLayerRGBColor(ExpNum); }
        }

        /// <summary>
        /// 管点图块名（由附属物或点特征查配置得到）
        /// </summary>
        [JsonIgnore]
        public string BlockName
        {
            get { return SystemConfigure.GetBlockName(ExpNum, Subsid, Feature); }
        }
        #endregion
    }
}
