/*
 * Editing and lookup commands for pipe point and pipeline data. Some commands open WPF windows:
 * dispose and self-check open theirs only after SoftwareRegister.RegisValidate passes, dispose
 * shows its window modally and the others modelessly, and the point finder uses AutoCAD's modeless
 * host. The coordinate commands focus the drawing, take a text from CADPipeText and show it.
 * Drainage flow, well depth and connection fixes run batch updates, the last two only after the
 * user confirms. Each non-window command catches exceptions from its work and reports them with
 * its own prefix.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using TortaFen.Win;
using WPFApplication = WPF.WPFApplication;
using Com;
using TortaFen.CADPipe;
using PipeStandard.DataProcessing;
using DaoFactory.DaoPipe;
using PipeStandard.QueryData;
using WPF.WinWPF;
using System.Windows;
using DaoFactory.BasicData;
using DaoFactory;
using DaoBase.DaoPipe;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// CAD命令：数据编辑
    /// </summary>
    public class CADCmdDataEdit : CADCmdBase
    {
        /// <summary>
        /// 数据入库
        /// </summary>
        [CommandMethod("DIN")]
        [CommandMethod("DisposeData")]
        public void CmdDisposeData()
        {
            // When validation fails, nothing further happens here. ShowDialog then blocks the
            // command until the window is closed.
            if (SoftwareRegister.RegisValidate())
            {
                WinDataDispose disposeFrm = new WinDataDispose();
                disposeFrm.ShowDialog();
            }
        }

        /// <summary>
        /// 图属数据查询
        /// </summary>
        [CommandMethod("DDQ")]
        [CommandMethod("PipeDataQuery")]
        public void CmdWinPipeDataQuery()
        {
            {
                // Unlike DIN and TPC, this command has no registration check. Show returns at once
                // and leaves the window open beside the drawing.
                WinPipeDataQuery pipeDataQueryFrm = new WinPipeDataQuery();
                pipeDataQueryFrm.Show();
            }
        }
        
        /// <summary>
        /// 图属数据自检
        /// </summary>
        [CommandMethod("TPC")]
        [CommandMethod("PipeDataCheck")]
        public void CmdPipeDataCheck()
        {
            if (SoftwareRegister.RegisValidate())
            {
                // Opened without ShowDialog, so the command returns while the check window stays
                // open.
                WinPipeDataCheck pipeDataCheckFrm = new WinPipeDataCheck();
                pipeDataCheckFrm.Show();
            }
        }

        /// <summary>
        /// 管点数据
        /// </summary>
        [CommandMethod("PPD")]
        [CommandMethod("PipePointData")]
        public void CmdPipePointData()
        {
            {
                // Each call creates a new window, so repeating the command opens separate
                // instances.
                WinPipePointData pipePointData = new WinPipePointData();
                pipePointData.Show();
            }
        }

        /// <summary>
        /// 管线数据
        /// </summary>
        [CommandMethod("PPL")]
        [CommandMethod("PipePlineData")]
        public void CmdPipePlineData()
        {
            {
                WinPipePlineData pipePlineData = new WinPipePlineData();
                pipePlineData.Show();
            }
        }

        /// <summary>
        /// 查找管点
        /// </summary>
        [CommandMethod("TFD")]
        [CommandMethod("FindExpNum")]
        public void CmdFindExpNum()
        {
            {
                WinFindExpNum winFindExpNum = null;
                try
                {
                    if (winFindExpNum == null)
                    {
                        winFindExpNum = new WinFindExpNum();
                    }
                    // ShowModelessWindow hosts the WPF window inside AutoCAD. On any exception the
                    // catch builds a fresh window and shows it once more; a second failure escapes
                    // the command.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(winFindExpNum);

                }
                catch
                {
                    winFindExpNum = new WinFindExpNum();
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(winFindExpNum);

                }
            }
        }

        /// <summary>
        /// 返回物探点号的坐标值
        /// </summary>
        [CommandMethod("TRW")]
        [CommandMethod("ReturnExpNumCoordinate")]
        public void CmdReturnExpNumCoordinate()
        {
            {
                try
                {
                    // Focus goes to the drawing before CADPipeText is called, and the returned
                    // string is shown unchanged in a message box.
                    CADAppliction.SetCADFocus();
                    string coordString = CADPipeText.ReturnExpNumCoordinate();
                    WPFApplication.ShowMessageBox(coordString);
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("返回物探点号坐标发生错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 返回图上点号的坐标值
        /// </summary>
        [CommandMethod("TRT")]
        [CommandMethod("ReturnMapNumCoordinate")]
        public  void CmdReturnMapNumCoordinate()
        {
            {
                try
                {
                    CADAppliction.SetCADFocus();
                    // Same sequence as TRW, using the map number lookup; only the lookup and the
                    // error prefix differ.
                    string coordString = CADPipeText.ReturnMapNumCoordinate();
                    WPFApplication.ShowMessageBox(coordString);
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("返回图上点号坐标发生错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 返回管点说明的坐标值
        /// </summary>
        [CommandMethod("TRD")]
        [CommandMethod("ReturnPointExplainCoordinate")]
        public  void CmdReturnPointExplainCoordinate()
        {
            {
                try
                {
                    CADAppliction.SetCADFocus();
                    string coordString = CADPipeText.ReturnPointExplainCoordinate();
                    WPFApplication.ShowMessageBox(coordString);
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("返回管点说明坐标发生错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 返回管线注记的坐标值
        /// </summary>
        [CommandMethod("TRX")]
        [CommandMethod("ReturnPlineNoteCoordinate")]
        public  void CmdReturnPlineNoteCoordinate()
        {
            {
                try
                {
                    CADAppliction.SetCADFocus();
                    string coordString = CADPipeText.ReturnPipePlineNoteCoordinate();
                    WPFApplication.ShowMessageBox(coordString);
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("返回管线注记坐标发生错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 修改排水流向
        /// </summary>
        [CommandMethod("TSX")]
        [CommandMethod("ModifyDrainageFlow")]
        public void CmdModifyDrainageFlow()
        {
            {
                try
                {
                    // As in the coordinate commands, focus is set on the drawing first, and a new
                    // CADPipePline is created for each run.
                    CADAppliction.SetCADFocus();
                    CADPipePline cadPipeLine = new CADPipePline();
                    // The count returned by ModifyDrainageFlow is reported as the number of
                    // changed records; for example, 3 gives a message saying 3 records were
                    // modified.
                    int intFlowCount = cadPipeLine.ModifyDrainageFlow();
                    WPFApplication.ShowMessageBox("排水流向共修改："+intFlowCount.ToString()+"条记录！");
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("排水流向修改发生错误:\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 更新排水井深
        /// </summary>
        [CommandMethod("TJS")]
        [CommandMethod("UpdateWellDeep")]
        public void CmdUpdateWellDeep()
        {
            {
                // Cancel ends the command with no update, and the prompt warns that the update
                // cannot be reverted. The dialog call sits outside the try, so only the update's
                // errors are caught.
                if (WPF.WPFApplication.ShowMessageBox_OKCancel("是否要进行排水井深更新？\n更新后，数据将无法返回！"))
                {
                    try
                    {
                        DaoPipePoint pipePoint = new DaoPipePoint();
                        int intCount = pipePoint.UpdateWellDepth();
                    }
                    catch (System.Exception ex)
                    {
                        WPFApplication.ShowMessageBox("排水井深更新发生错误：\n" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 对线点类型不一致的线点添加管线
        /// </summary>
        [CommandMethod("TGL")]
        [CommandMethod("BenEndPipeTypeDifferent")]
        public void CmdBenEndPipeTypeDifferent()
        {
            {
                // Same confirm-then-run guard as TJS. The returned count is reported as the number
                // of pipe points added.
                if (WPF.WPFApplication.ShowMessageBox_OKCancel("是否要对起终点不致的连接点号进行处理？\n处理后，数据将无法返回！"))
                {
                    try
                    {
                        DataPipePointAndPline batchButOperate = new DataPipePointAndPline();
                        int intCount = batchButOperate.BenEndPipeTypeDifferent();
                        WPFApplication.ShowMessageBox("处理完毕！共添加：" + intCount.ToString() + "管线点！");
                    }
                    catch (System.Exception ex)
                    {
                        WPFApplication.ShowMessageBox("数据处理发生错误：\n" + ex.Message);
                    }
                }
            }
        }
    }
}
