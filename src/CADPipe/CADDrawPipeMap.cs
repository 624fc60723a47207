using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Interop;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

using Com.Entity;
using TortaFen.CADPipe;
using TortaFen.CADApplication;


namespace TortaFen.CADPipe
{
    /// <summary>
    /// CAD绘图管道和管点
    /// </summary>
    public class CADDrawPipeMap
    {
        #region 绘制管道参数类
        /// <summary>
        /// 绘制管道参数类
        /// </summary>
        private CADParameter param = new CADParameter();
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public CADDrawPipeMap()
        {
        }
        #endregion

        #region 绘制管点事件函数
        /// <summary>
        /// 绘制管线和管点按钮事件
        /// </summary>
        /// <param name="sender"></param>
        private void WinDrawPipeMap_btnclick_DrawPipeMap(object sender)
        {
        }
        #endregion
    }
}
