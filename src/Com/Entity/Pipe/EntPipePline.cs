/*
 * Holds one surveyed pipe segment between two pipe points, as stored in JSON through
 * Newtonsoft.Json, together with derived values marked JsonIgnore so they never reach the file.
 * Every type-specific value (layer names, colors, type names) is looked up through SystemConfigure
 * from the start point number BenExpNum alone, so changing BenExpNum changes all of them. The
 * geometry helpers read the nullable start and end coordinates and fall back to 0 or an empty
 * string when a needed value is missing. To draw a flag table, a caller sets MidX and MidY to the
 * intersection first and then calls GetCheQiText, which interpolates the pipe height at that
 * point.
 */
using System;
using Com.Configure;
using Com.ExpandMethod;
using Newtonsoft.Json;

namespace Com.Entity.Pipe
{
    /// <summary>
    /// 管线段
    /// </summary>
    public class EntPipePline
    {
        #region 标识
        /// <summary>
        /// 主键Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 起点点号（管线类型由它得到）
        /// </summary>
        public string BenExpNum { get; set; } = "";

        /// <summary>
        /// 终点点号
        /// </summary>
        public string EndExpNum { get; set; } = "";
        #endregion

        #region 起止点（X为纵坐标即图上Y，Y为横坐标即图上X）
        /// <summary>
        /// 起点X坐标
        /// </summary>
        public double? BenX { get; set; }

        /// <summary>
        /// 起点Y坐标
        /// </summary>
        public double? BenY { get; set; }

        /// <summary>
        /// 起点地面高程
        /// </summary>
        public double? BenSurf_H { get; set; }

        /// <summary>
        /// 起点埋深
        /// </summary>
        public double? BenDepth { get; set; }

        /// <summary>
        /// 起点探查方法
        /// </summary>
        public string BenExpMethod { get; set; } = "";

        /// <summary>
        /// 起点备注
        /// </summary>
        public string BenRemark { get; set; } = "";

        /// <summary>
        /// 终点X坐标
        /// </summary>
        public double? EndX { get; set; }

        /// <summary>
        /// 终点Y坐标
        /// </summary>
        public double? EndY { get; set; }

        /// <summary>
        /// 终点地面高程
        /// </summary>
        public double? EndSurf_H { get; set; }

        /// <summary>
        /// 终点埋深
        /// </summary>
        public double? EndDepth { get; set; }

        /// <summary>
        /// 终点探查方法
        /// </summary>
        public string EndExpMethod { get; set; } = "";

        /// <summary>
        /// 终点备注
        /// </summary>
        public string EndRemark { get; set; } = "";
        #endregion

        #region 属性
        /// <summary>
        /// 管线材质
        /// </summary>
        public string Material { get; set; } = "";

        /// <summary>
        /// 管径或断面（毫米，如300或800X600）
        /// </summary>
        public string D_S { get; set; } = "";

        /// <summary>
        /// 埋设方式
        /// </summary>
        public string Buried { get; set; } = "";

        /// <summary>
        /// 压力或电压
        /// </summary>
        public string PressureOrVoltage { get; set; } = "";

        /// <summary>
        /// 总孔数
        /// </summary>
        public int? TotalHole { get; set; }

        /// <summary>
        /// 已用孔数
        /// </summary>
        public int? UsedHole { get; set; }

        /// <summary>
        /// 电缆条数
        /// </summary>
        public int? CabNum { get; set; }

        /// <summary>
        /// 排列（行X列）
        /// </summary>
        public string RowXCol { get; set; } = "";

        /// <summary>
        /// 孔径
        /// </summary>
        public string HoleDiameter { get; set; } = "";

        /// <summary>
        /// 状态（删除、旧管等）
        /// </summary>
        public string State { get; set; } = "";

        /// <summary>
        /// 权属单位
        /// </summary>
        public string Belong { get; set; } = "";

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; } = "";

        /// <summary>
        /// 管线备注
        /// </summary>
        public string Remark { get; set; } = "";

        /// <summary>
        /// 线型（推测管线为“虚线”）
        /// </summary>
        public string LinetypeName { get; set; } = "";
        #endregion

        #region 工程信息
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
        /// 探测日期
        /// </summary>
        public DateTime? SurveyDate { get; set; }

        /// <summary>
        /// 探测单位
        /// </summary>
        public string SurveyUnit { get; set; } = "";
        #endregion

        #region 标注位置（X为图上Y，Y为图上X）
        /// <summary>
        /// 管线注记位置X
        /// </summary>
        public double? NoteX { get; set; }

        /// <summary>
        /// 管线注记位置Y
        /// </summary>
        public double? NoteY { get; set; }

        /// <summary>
        /// 起点排水扯旗位置X
        /// </summary>
        public double? PsCheQiBenX { get; set; }

        /// <summary>
        /// 起点排水扯旗位置Y
        /// </summary>
        public double? PsCheQiBenY { get; set; }

        /// <summary>
        /// 起点排水扯旗方向（左、右）
        /// </summary>
        public string PsCheQiBenDirection { get; set; } = "";

        /// <summary>
        /// 终点排水扯旗位置X
        /// </summary>
        public double? PsCheQiEndX { get; set; }

        /// <summary>
        /// 终点排水扯旗位置Y
        /// </summary>
        public double? PsCheQiEndY { get; set; }

        /// <summary>
        /// 终点排水扯旗方向（左、右）
        /// </summary>
        public string PsCheQiEndDirection { get; set; } = "";
        #endregion

        #region 绘图时的计算值
        /// <summary>
        /// 管线角度（弧度）
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// 注记用的管底（管顶）高程
        /// </summary>
        public double NoteH { get; set; }

        /// <summary>
        /// Explicit midpoint overrides, where null means the getters compute the midpoint from the
        /// end points. Being private, they are not written under Newtonsoft.Json's default
        /// settings. Once set through a setter, they can't go back to null.
        /// </summary>
        private double? dblMidX;
        private double? dblMidY;
        private double? dblMidSurf_H;

        /// <summary>
        /// 管线中点X（纵坐标）；扯旗时设为扯旗与管线交点的X
        /// </summary>
        [JsonIgnore]
        public double MidX
        {
            // If BenX or EndX is null, the lifted sum is null and the second ?? yields 0. For
            // example, BenX 10 and EndX 20 give 15.
            get { return dblMidX ?? (BenX + EndX) / 2 ?? 0; }
            set { dblMidX = value; }
        }

        /// <summary>
        /// 管线中点Y（横坐标）；扯旗时设为扯旗与管线交点的Y
        /// </summary>
        [JsonIgnore]
        public double MidY
        {
            get { return dblMidY ?? (BenY + EndY) / 2 ?? 0; }
            set { dblMidY = value; }
        }

        /// <summary>
        /// 管线中点的地面高程；扯旗时设为交点的高程
        /// </summary>
        [JsonIgnore]
        public double MidSurf_H
        {
            // Uses surface heights only, not depths, so this is ground level at the midpoint
            // rather than pipe height.
            get { return dblMidSurf_H ?? (BenSurf_H + EndSurf_H) / 2 ?? 0; }
            set { dblMidSurf_H = value; }
        }
        #endregion

        #region 界面与图形的临时值（不存入JSON）
        /// <summary>
        /// 列表中是否选中
        /// </summary>
        [JsonIgnore]
        public bool YesOrNo { get; set; }

        /// <summary>
        /// 与管点的连接情况
        /// </summary>
        [JsonIgnore]
        public string HasConnect { get; set; } = "";

        /// <summary>
        /// 起止点是否已对调显示
        /// </summary>
        [JsonIgnore]
        public bool IsAdjust { get; set; }

        /// <summary>
        /// 管线的ObjectId
        /// </summary>
        [JsonIgnore]
        public object ObjectId { get; set; }
        #endregion

        #region 由配置和自身属性得到的值（不存入JSON）
        /// <summary>
        /// 管线类型代码（由起点点号得到）
        /// </summary>
        [JsonIgnore]
        public string GetPipeTypeCode
        {
            // Every layer-name property below builds on this code, so all of them follow BenExpNum
            // and EndExpNum plays no part.
            get { return SystemConfigure.GetPipeTypeCode(BenExpNum); }
        }

        /// <summary>
        /// 管线小类名称
        /// </summary>
        [JsonIgnore]
        public string PipeType
        {
            get { return SystemConfigure.GetPipeMinTypeName(BenExpNum); }
        }

        /// <summary>
        /// 管线所在图层：类型代码 + 管线图层后缀
        /// </summary>
        [JsonIgnore]
        public string PlineLayerName
        {
            // The suffix comes from ComApplication, so changing that setting changes this layer
            // name for every segment.
            get { return GetPipeTypeCode + ComApplication.PlineLayerNameSuffix; }
        }

        /// <summary>
        /// 管线注记所在图层：类型代码 + 注记图层后缀
        /// </summary>
        [JsonIgnore]
        public string NoteLayerName
        {
            get { return GetPipeTypeCode + ComApplication.NoteLayerNameSuffix; }
        }

        /// <summary>
        /// 埋深标注所在图层：类型代码 + Ms
        /// </summary>
        [JsonIgnore]
        public string DeepLayerName
        {
            // Unlike the pline and note layers, this suffix and the next two are fixed strings in
            // this class rather than ComApplication settings.
            get { return GetPipeTypeCode + "Ms"; }
        }

        /// <summary>
        /// 管底高程标注所在图层：类型代码 + Gd
        /// </summary>
        [JsonIgnore]
        public string GDLayerName
        {
            get { return GetPipeTypeCode + "Gd"; }
        }

        /// <summary>
        /// 管线说明所在图层：类型代码 + Sm
        /// </summary>
        [JsonIgnore]
        public string ExplainLayerName
        {
            get { return GetPipeTypeCode + "Sm"; }
        }

        /// <summary>
        /// 图层颜色索引
        /// </summary>
        [JsonIgnore]
        public int LayerColor
        {
            // Colors are keyed on BenExpNum as well, matching the layer names.
            get { return SystemConfigure.GetLayerColor(BenExpNum); }
        }

        /// <summary>
        /// 图层真彩色（R、G、B）
        /// </summary>
        [JsonIgnore]
        public byte[] LayerRGBColor
        {
            get { return SystemConfigure.GetLayerRGBColor(BenExpNum); }
        }

        /// <summary>
        /// 线型中的文字：管线类型代码
        /// </summary>
        [JsonIgnore]
        public string LineTypeText
        {
            get { return GetPipeTypeCode; }
        }

        /// <summary>
        /// 管线注记文字：材质与管径（圆管加Φ），都为空时为空字符串
        /// </summary>
        [JsonIgnore]
        public string NoteTextString
        {
            // The numeric test separates round pipes from sections: "300" becomes "Φ300", while a
            // non-numeric value is kept as written. The outer Trim drops the separating space when
            // Material or the size part is empty. For example, Material "PE" and D_S "300" give
            // "PE Φ300".
            get { return (Material + " " + (StringExpand.IsNumber(D_S) ? "Φ" + D_S.Trim() : D_S)).Trim(); }
        }

        /// <summary>
        /// 宽度（米）：圆管为管径，方沟为断面的宽
        /// </summary>
        [JsonIgnore]
        public double Width
        {
            // Width and Height both go through SizeOfD_S, so a single diameter serves as both.
            get { return SizeOfD_S(0); }
        }

        /// <summary>
        /// 高度（米）：圆管为管径，方沟为断面的高
        /// </summary>
        [JsonIgnore]
        public double Height
        {
            get { return SizeOfD_S(1); }
        }

        /// <summary>
        /// 管线平面长度；未赋值时由起止点坐标计算，坐标不全时为0
        /// </summary>
        [JsonIgnore]
        public double Length
        {
            // An assigned value wins over the computed plane distance. Because the setter takes a
            // plain double, it can't be cleared back to the computed value.
            get { return length ?? Distance(false); }
            set { length = value; }
        }
        private double? length;

        /// <summary>
        /// 管线三维长度（按管线高程即地面高程减埋深计算），坐标不全时为0
        /// </summary>
        [JsonIgnore]
        public double Length_3D
        {
            // Always computed, so an assigned Length doesn't affect it.
            get { return Distance(true); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 扯旗表格的文字：管线类型、管径、材质、交点处的管线高程（需先给出交点MidX、MidY）
        /// </summary>
        public string[] GetCheQiText()
        {
            // PipeType is used when configuration gives a name; otherwise the type code is shown.
            string strType = PipeType == "" ? GetPipeTypeCode : PipeType;
            string strHeight = "";
            // The height cell stays empty unless both end coordinates and both surface heights
            // exist; a missing depth counts as 0.
            if (BenX.HasValue && BenY.HasValue && EndX.HasValue && EndY.HasValue && BenSurf_H.HasValue && EndSurf_H.HasValue)
            {
                double dx = EndX.Value - BenX.Value;
                double dy = EndY.Value - BenY.Value;
                // t is the projection of (MidX, MidY) onto the segment, as a fraction of its
                // length. A zero-length segment would divide by zero, so t is 0 there. Example:
                // start (0,0), end (10,0) and mid (4,3) give t = 40/100 = 0.4.
                double t = dx * dx + dy * dy == 0 ? 0 : ((MidX - BenX.Value) * dx + (MidY - BenY.Value) * dy) / (dx * dx + dy * dy);
                // Clamping keeps a point beyond either end from extrapolating past the end
                // heights.
                t = Math.Max(0, Math.Min(1, t));
                // Pipe height at each end is surface height minus depth.
                double benH = BenSurf_H.Value - (BenDepth ?? 0);
                double endH = EndSurf_H.Value - (EndDepth ?? 0);
                // Linear interpolation: with benH 18.5, endH 17 and t 0.4, the cell reads 17.900.
                // If MidX and MidY were never set, t is 0.5 and the midpoint height results.
                strHeight = (benH + (endH - benH) * t).ToString("0.000");
            }
            // The table expects this order: type, size, material, height.
            return new string[] { strType, D_S, Material, strHeight };
        }

        /// <summary>
        /// 由管径或断面得到尺寸（米）：index为0取宽，为1取高
        /// </summary>
        private double SizeOfD_S(int index)
        {
            // Normalizes "x" and "*" separators to "X", so "800x600" splits into 800 and 600,
            // while "300" stays a single element.
            string[] sizes = D_S.ToUpper().Replace("*", "X").Split('X');
            // A single element serves both indexes. Sizes are divided by 1000, so "800X600" gives
            // width 0.8 and height 0.6, and "300" gives 0.3 for both.
            return StringExpand.ToDouble(sizes.Length == 1 ? sizes[0] : sizes[index]) / 1000;
        }

        /// <summary>
        /// 起止点距离：is3D为true时计入管线高程差
        /// </summary>
        private double Distance(bool is3D)
        {
            // A missing plane coordinate makes both Length (when unassigned) and Length_3D 0.
            if (!BenX.HasValue || !BenY.HasValue || !EndX.HasValue || !EndY.HasValue)
            {
                return 0;
            }
            double dz = 0;
            // Without both surface heights, dz stays 0 and the 3D length equals the plane length.
            if (is3D && BenSurf_H.HasValue && EndSurf_H.HasValue)
            {
                // dz is the difference of pipe heights (surface minus depth), not of ground
                // heights.
                dz = (EndSurf_H.Value - (EndDepth ?? 0)) - (BenSurf_H.Value - (BenDepth ?? 0));
            }
            // Example: start (0,0) and end (3,4) give 5. Adding pipe heights 18.5 and 17 gives dz
            // = -1.5 and sqrt(25 + 2.25) ≈ 5.22.
            return Math.Sqrt(Math.Pow(EndX.Value - BenX.Value, 2) + Math.Pow(EndY.Value - BenY.Value, 2) + dz * dz);
        }
        #endregion
    }
}
