using System;
using System.Collections.Generic;
using Com;
using Com.Struct;

namespace TortaFen
{
    /// <summary>
    /// CAD打印图参数
    /// </summary>
    public class CADParameter
    {
        #region 全局属性
        /// <summary>
        /// 是否换行注记坐标
        /// </summary>
        private bool _IsFHNoteCoor = false;
        /// <summary>
        /// 注记坐标是否要靠近管线起止点
        /// </summary>
        public bool IsFHNoteCoor
        {
            get { return _IsFHNoteCoor; }
            set { _IsFHNoteCoor = value; }
        }

        /// <summary>
        /// 是否根据管线长度绘制注记文字
        /// </summary>
        private bool _IsAccordingToPipeLenghtDrawText = true;
        /// <summary>
        /// 是否根据管线长度绘制注记文字
        /// </summary>
        public bool IsAccordingToPipeLenghtDrawText
        {
            get { return _IsAccordingToPipeLenghtDrawText; }
            set { _IsAccordingToPipeLenghtDrawText = value; }
        }

        private bool _IsFHDHTextCoor = false;
        /// <summary>
        /// 注记坐标是否要靠近管线起止点
        /// </summary>
        public bool IsFHDHTextCoor
        {
            get { return _IsFHDHTextCoor; }
            set { _IsFHDHTextCoor = value; }
        }

        private bool _IsDrawPointExplain = false;
        /// <summary>
        /// 是否绘制点符号解释
        /// </summary>
        public bool IsDrawPointExplain
        {
            get { return _IsDrawPointExplain; }
            set { _IsDrawPointExplain = value; }
        }

        private bool _IsDrawPlineExplain = false;
        /// <summary>
        /// 是否绘制管线符号解释
        /// </summary>
        public bool IsDrawPlineExplain
        {
            get { return _IsDrawPlineExplain; }
            set { _IsDrawPlineExplain = value; }
        }
        /// <summary>
        /// 是否绘制设施断面
        /// </summary>
        private bool _IsDrawSsDx = true;
        /// <summary>
        /// 是否绘制设施断面
        /// </summary>
        public bool IsDrawSsDx
        {
            get { return _IsDrawSsDx; }
            set { _IsDrawSsDx = value; }
        }


        /// <summary>
        /// 计算大比例尺下的png名称
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public virtual string CalculationMapName(double x, double y, int Numteric = 0)
        {
            // Returns an empty string when either coordinate is below 1000, whose snapped value
            // has fewer than the four characters a name takes, or when either number's string
            // form has four characters or fewer.
            string strReturn = "";
            if (x >= 1000 && y >= 1000)
            {
                string x2 = x.ToString();
                string y2 = y.ToString();

                // The string length test counts the decimal point and fraction digits, so a value
                // such as 1000.5 passes this check.
                if (y2.Length > 4 && x2.Length > 4)
                {
                    // Snaps y down to a multiple of 200 and keeps its first four characters. For
                    // example, 3456789.2 gives 3456600, which becomes "3456".
                    string stry = (Math.Floor(Convert.ToDouble(y2) / 200) * 200).ToString().Substring(0, 4);
                    // The divisor works out to 250 in integer arithmetic, so x snaps down to a
                    // multiple of 250. For example, 512345.7 gives 512250, which becomes "5122".
                    string strx = (Math.Floor(Convert.ToDouble(x2) / (200 * 250 / 200)) * (200 * 250 / 200)).ToString().Substring(0, 4);
                    // The sheet name is always the four y characters followed by the four x
                    // characters. The 200 and 250 steps match the MapHeight and MapWidth defaults,
                    // but they are written as literals here, so overriding those properties does
                    // not change the grid.
                    strReturn = stry + strx;
                }
            }
            return strReturn;
        }

        /// <summary>
        /// 照片编码转换为坐标
        /// </summary>
        /// <returns></returns>
        public virtual Point FromMapNameToPoint(string strMapName)
        {
            // The base class always returns a default Point and ignores strMapName. Subclasses are
            // expected to override this to reverse CalculationMapName.
            Point point = new Point();
            return point;
        }
        /// <summary>
        /// 字符文件文件名称
        /// </summary>
        private string _TextFontFileName = "txt.shx";
        /// <summary>
        /// 字符文件文件名称
        /// </summary>
        public virtual string TextFontFileName
        {
            get { return _TextFontFileName; }
            set { _TextFontFileName = value; }
        }

        /// <summary>
        /// 大形字符文件名
        /// </summary>
        private string _TextBigFontFileName = "Hztxt.shx";
        /// <summary>
        /// 大形字符文件文件名称
        /// </summary>
        public string TextBigFontFileName
        {
            get { return _TextBigFontFileName; }
            set { _TextBigFontFileName = value; }
        }


        /// <summary>
        /// 是否注记
        /// </summary>
        private bool _isDrawNoteText = false;
        /// <summary>
        /// 是否注记管线长度
        /// </summary>
        public bool IsDrawNoteText
        {
            get { return _isDrawNoteText; }
            set { _isDrawNoteText = value; }
        }


        /// <summary>
        /// 是否注记管线深度
        /// </summary>
        private bool _IsDrawDeep = false;
        /// <summary>
        /// 是否注记管线深度
        /// </summary>
        public bool IsDrawDeep
        {
            get { return _IsDrawDeep; }
            set { _IsDrawDeep = value; }
        }
        /// <summary>
        /// 是否注记管线标高
        /// </summary>
        private bool _IsDrawGD = false;
        /// <summary>
        /// 是否注记管线标高
        /// </summary>
        public bool IsDrawGD
        {
            get { return _IsDrawGD; }
            set { _IsDrawGD = value; }
        }
        /// <summary>
        /// 注记文字高度
        /// </summary>
        private double _NoteTextHeight = 1.0;
        /// <summary>
        /// 注记文字高度
        /// </summary>
        public virtual double NoteTextHeight
        {
            get { return _NoteTextHeight; }
            set { _NoteTextHeight = value; }
        }
        /// <summary>
        /// 注记文字宽度
        /// </summary>
        private double _NoteWidthFactor = 1.0;
        /// <summary>
        /// 注记文字宽度
        /// </summary>
        public virtual double NoteWidthFactor
        {
            get { return _NoteWidthFactor; }
            set { _NoteWidthFactor = value; }
        }

        /// <summary>
        /// 离管线距离
        /// </summary>
        private double _Dis = 0;
        /// <summary>
        /// 离管线距离
        /// </summary>
        public double Dis
        {
            get { return _Dis; }
            set { _Dis = value; }
        }
        /// <summary>
        /// 注记文字高度
        /// </summary>
        private double _OtherTextHeight = 1.0;
        /// <summary>
        /// 注记文字高度
        /// </summary>
        public double OtherTextHeight
        {
            get { return _OtherTextHeight; }
            set { _OtherTextHeight = value; }
        }

        /// <summary>
        /// 是绘制属性参考点
        /// </summary>
        private bool _IsDrawAttributeReference = true;
        /// <summary>
        /// 是否绘制属性参考点
        /// </summary>
        public bool IsDrawAttributeReference
        {
            get { return _IsDrawAttributeReference; }
            set { _IsDrawAttributeReference = value; }
        }

        /// <summary>
        /// 是否绘制点号
        /// </summary>
        private bool _IsDrawDH = false;
        /// <summary>
        /// 是否绘制管点号
        /// </summary>
        public virtual bool IsDrawDHText
        {
            get { return _IsDrawDH; }
            set { _IsDrawDH = value; }
        }
        /// <summary>
        /// 点文字高度
        /// </summary>
        private double _DHTextHeight = 1.0;
        /// <summary>
        /// 点文字高度
        /// </summary>
        public virtual double DHTextHeight
        {
            get { return _DHTextHeight; }
            set { _DHTextHeight = value; }
        }
        /// <summary>
        /// 点文字宽度
        /// </summary>
        private double _DHTextWidthFactor = 1.0;
        /// <summary>
        /// 点文字宽度
        /// </summary>
        public virtual double DHTextWidthFactor
        {
            get { return _DHTextWidthFactor; }
            set { _DHTextWidthFactor = value; }
        }
        /// <summary>
        /// 管线水平方式
        /// </summary>
        private Com.Enums.EHorizontalMode _TextHorizontal = Com.Enums.EHorizontalMode.Left;
        /// <summary>
        /// 点文字水平方式
        /// </summary>
        public virtual Com.Enums.EHorizontalMode TextHorizontal
        {
            get { return _TextHorizontal; }
            set { _TextHorizontal = value; }
        }
        /// <summary>
        /// 管线垂直方式
        /// </summary>
        private Com.Enums.EVerticalMode _TextVertical = Com.Enums.EVerticalMode.Bottom;
        /// <summary>
        /// 管线垂直方式
        /// </summary>
        public virtual Com.Enums.EVerticalMode TextVertical
        {
            get { return _TextVertical; }
            set { _TextVertical = value; }
        }

        /// <summary>
        /// 是否点号
        /// </summary>
        private Com.Enums.EDHTextObject _DrawTextObject = Com.Enums.EDHTextObject.None;
        /// <summary>
        /// 是否管点号
        /// </summary>
        public Com.Enums.EDHTextObject DrawTextObject
        {
            get { return _DrawTextObject; }
            set { _DrawTextObject = value; }
        }

        /// <summary>
        /// 图块比例系统
        /// </summary>
        private double _BlockScaleFactors = 1.0;
        /// <summary>
        /// 图块比例系统
        /// </summary>
        public virtual double BlockScaleFactors
        {
            get { return _BlockScaleFactors; }
            set { _BlockScaleFactors = value; }
        }
        /// <summary>
        /// 图块旋转角
        /// </summary>
        private List<string> _BlockRotations = new List<string>();
        /// <summary>
        /// 图块旋转角
        /// </summary>
        public virtual List<string> BlockRotations
        {
            get
            {
                // A new factory is built on every read, so each access returns the factory's list
                // and not the _BlockRotations field. Changes made to a returned list are not kept
                // by this class.
                Com.SystemParameter.SystemParameterStandardFactory systemParameterStandardFactory = new Com.SystemParameter.SystemParameterStandardFactory();
                return systemParameterStandardFactory.GetBlockRotations();
            }
        }

        /// <summary>
        /// 是否绘制管线流向
        /// </summary>
        private bool _IsDrawPSFlow = true;
        /// <summary>
        /// 是否绘制管线流向
        /// </summary>
        public bool IsDrawPSFlow
        {
            get { return _IsDrawPSFlow; }
            set { _IsDrawPSFlow = value; }
        }

        /// <summary>
        /// 是否绘制断面里程
        /// </summary>
        private bool _IsDrawDmGc = false;
        /// <summary>
        /// 是否绘制断面里程
        /// </summary>
        public bool IsDrawDmGc
        {
            get { return _IsDrawDmGc; }
            set { _IsDrawDmGc = value; }
        }

        /// <summary>
        /// 渠口宽度
        /// </summary>
        private double _CanalWidth= 2.0;
        /// <summary>
        /// 渠口宽度
        /// </summary>
        public virtual double CanalWidth
        {
            // Read-only. Subclasses change the canal width by overriding this property, because
            // nothing assigns _CanalWidth.
            get { return _CanalWidth; }
        }

        /// <summary>
        /// 是否绘制明渠流向
        /// </summary>
        private bool _IsDrawCanal = false;
        /// <summary>
        /// 是否绘制明渠流向
        /// </summary>
        public  bool IsDrawCanal
        {
            get { return _IsDrawCanal; }
            set { _IsDrawCanal = value; }
        }

        /// <summary>
        /// 是否检核管底曲变半径（根据企业标准不同，有的单位的曲变半径可以被接受，有的不可被接受）
        /// </summary>
        private bool _IsDrawGdQB = false;
        /// <summary>
        /// 是否绘制管顶曲变半径注记
        /// </summary>
        public bool IsDrawGdQB
        {
            get { return _IsDrawGdQB; }
            set { _IsDrawGdQB = value; }
        }



        /// <summary>
        /// 管顶曲变半径注记限值管径/曲变半径
        /// </summary>
        private double _GdQBGj = 0;
        /// <summary>
        /// 管顶曲变半径注记限值管径/曲变半径
        /// </summary>
        public  double GdQBGj
        {
            get { return _GdQBGj; }
            set { _GdQBGj = value; }
        }

        /// <summary>
        /// 是否绘制管侧曲变半径注记半径小于管径（根据企业标准不同，有的单位的曲变半径可以被接受，有的不可被接受）
        /// </summary>
        private bool _IsDrawGqQB = false;
        /// <summary>
        /// 是否管侧曲变半径注记半径小于管径
        /// </summary>
        public bool IsDrawGqQB
        {
            get { return _IsDrawGqQB; }
            set { _IsDrawGqQB = value; }
        }



        /// <summary>
        /// 管侧曲变半径注记限值管外径/曲变半径
        /// </summary>
        private double _GqQBKd = 0;
        /// <summary>
        /// 管侧曲变半径注记限值管外径/曲变半径
        /// </summary>
        public double GqQBKd
        {
            get { return _GqQBKd; }
            set { _GqQBKd = value; }
        }


        #endregion
        /// <summary>
        /// 处理线型是否取值修改线型参数
        /// </summary>
        private bool _IsTakeModifyLineStyle = true;
        /// <summary>
        /// 处理线型是否取值修改线型参数
        /// </summary>
        public bool IsTakeModifyLineStyle
        {
            get { return _IsTakeModifyLineStyle; }
            set { _IsTakeModifyLineStyle = value; }
        }

        /// <summary>
        /// 绘图范围宽度
        /// </summary>
        private int _MapWidth = 250;
        /// <summary>
        /// 绘图范围宽度
        /// </summary>
        public virtual int MapWidth
        {
            // Read-only. MapWidth, MapHeight and OverLength can only be changed by overriding them
            // in a subclass.
            get { return _MapWidth; }
        }

        /// <summary>
        /// 绘图范围高度
        /// </summary>
        private int _MapHeight = 200;
        /// <summary>
        /// 绘图范围高度
        /// </summary>
        public virtual int MapHeight
        {
            get { return _MapHeight; }
        }

        /// <summary>
        /// 图幅之间管线超出长度
        /// </summary>
        private double _OverLength = 70;
        /// <summary>
        /// 图幅之间管线超出长度
        /// </summary>
        public virtual double OverLength
        {
            get { return _OverLength; }
        }

        /// <summary>
        /// 是否共用设施
        /// </summary>
        private bool _isGxSC = false;
        /// <summary>
        /// 是否共用设施
        /// </summary>
        public bool IsGxSC
        {
            get { return _isGxSC; }
            set { _isGxSC = value; }
        }

        /// <summary>
        /// 是否绘制虚线（公共管线）
        /// </summary>
        private bool _IsDottedLine = false;
        /// <summary>
        /// 是否绘制虚线（公共管线）
        /// </summary>
        public bool IsDottedLine
        {
            get { return _IsDottedLine; }
            set { _IsDottedLine = value; }
        }
        /// <summary>
        /// 是否根据坐标判断管高，若管线高程自下而上依次增大，则使用树杈分析
        /// </summary>
        private bool _GDElevation = false;
        /// <summary>
        /// 是否根据坐标判断管高、若管线高程自下而上依次增大，则使用树杈分析
        /// </summary>
        public bool IsGDElevation
        {
            get { return _GDElevation; }
            set { _GDElevation = value; }
        }
        /// <summary>
        /// 注记管顶高
        /// </summary>
        private bool _IsGzSzPsMap = false;
        /// <summary>
        /// 管顶高断面是否单独生成文件
        /// </summary>
        public bool IsGzSzPsMap
        {
            get => _IsGzSzPsMap;
            set => _IsGzSzPsMap = value;
        }
        private bool _IsUpdateGxZB = false;

        /// <summary>
        /// 是否同步城市坐标
        /// </summary>
        public bool IsUpdateGxZB
        {
            get => _IsUpdateGxZB;
            set => _IsUpdateGxZB = value;
        }
    }
}
