/*
 * Base for the command classes below. Its constructor calls CADAppliction.LoadWPFDll each time a
 * command object is created, and its helpers send command text to the active drawing or change its
 * view.
 */
using Com.Struct;
using TortaFen.CADEntity;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// CAD命令集基类
    /// </summary>
    public class CADCmdBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public CADCmdBase() { CADAppliction.LoadWPFDll(); }

        /// <summary>
        /// 输入AutoCAD命令
        /// </summary>
        /// <param name="strCmdText"></param>
        public void InputCommand(string strCmdText)
        {
            // The trailing space submits the command like Enter. The string is queued for the
            // active document rather than run at once, with activate set to true and echo off.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute
                (strCmdText + " ", true, false, false);
        }

        /// <summary>
        /// 设置屏幕显示的范围
        /// </summary>
        /// <param name="ptLowerLeft">左下角点</param>
        /// <param name="ptUpperRight">右上角点</param>
        public void ZoomWindow(Point ptLowerLeft, Point ptUpperRight)
        {
            // The document lock is held only while CADViewTable.ZoomWindow runs, and the using
            // block releases it even if that call throws.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                CADViewTable.ZoomWindow(ptLowerLeft, ptUpperRight);
            }
        }

        /// <summary>
        /// 缩放至图形界限
        /// </summary>
        public void ZoomExtents()
        {
            // The space between zoom and e answers the zoom option prompt with the extents option.
            InputCommand("zoom e");
        }
    }
}
