/*
 * Collects general utility commands: layer-state handling, exporting every block to DWG files
 * after a confirmation prompt, opening workload and line statistics windows, and sending an
 * AutoLISP expression that lists an entity's extended data. Each command builds its own worker or
 * window, and only the block export is wrapped in exception handling.
 */
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using TortaFen.CADEdit;
using TortaFen.CADEntity.CADBlock;
using TortaFen.Win;
using WPF;
using Exception = System.Exception;

namespace TortaFen.CADCmd
{
    public class CADCmdTools : CADCmdBase
    {
        #region 图层状态管理
        [CommandMethod("DTC")]
        [CommandMethod("LayerWork")]
        public void CmdLayerWork()
        {
            CADAppliction.SetCADFocus();
            LayerManage ld = new LayerManage();
            ld.LayerWork();
        }
        #endregion

        #region 图块导出dwg文件

        [CommandMethod("EAB")]
        [CommandMethod("ExprotAllBlock")]
        public void CmdExprotAllBlock()
        {
            try
            {
                // The export runs only when the OK/Cancel prompt returns true; cancelling ends the
                // command with no message.
                if(WPFApplication.ShowMessageBox_OKCancel("是否要导出图中所有图块为Dwg文件？"))
                {
                    CADBlockTable.ExprotAllBlock();
                    WPFApplication.ShowMessageBox("程序执行完毕！");                
                }              
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("程序执行错误：" + ex.Message);
            }
        }
        #endregion      

        #region 当时工作量统计

        /// <summary>
        /// TGZ and TLS open their windows with Show, so each command returns while the window stays
        /// open.
        /// </summary>
        [CommandMethod("TGZ")]
        [CommandMethod("ShowPipeWorkLoadStat")]
        public void CmdShowPipeWorkLoadStat()
        {
            WinPipeWorkLoadStat win = new WinPipeWorkLoadStat();
            win.Show();
        }

        [CommandMethod("TLS")]
        [CommandMethod("ShowWinLineStat")]
        public void CmdShowWinLineStat()
        {
            WinLineStat win = new WinLineStat();
            win.Show();

        }

        [CommandMethod("LGD")]
        [CommandMethod("LispGetXData")]
        public void CmdListGetXData()
        {
            CADAppliction.SetCADFocus();
            // AutoLISP sent through InputCommand: entsel asks the user to pick one entity, car
            // takes its name, and entget with the application list "*" returns the entity's data
            // together with extended data for every registered application.
            String strCmd = "(entget(car(entsel))(list\"*\"))";
            InputCommand(strCmd);
        }
        #endregion
    }
}
