/*
 * Exposes the plugin's drawing operations as AutoCAD commands, each method registered under one
 * short alias plus longer names through stacked CommandMethod attributes. Most handlers follow the
 * same order: an optional SoftwareRegister.RegisValidate gate, then CADAppliction.SetCADFocus,
 * then a single call into a worker class from the edit, pipe or export namespaces, which does the
 * real work. Handlers wrapped in try/catch turn any exception into a message box that carries
 * ex.Message, while unwrapped ones let exceptions leave the command. The class has no fields, so
 * commands share no state here; worker objects are created fresh on each call or reached through
 * static methods.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using TortaFen.CADEdit;
using TortaFen.CADExport;
using TortaFen.CADPipe;
using TortaFen.Win;
using WPF;
using Com;
using Exception = System.Exception;

namespace TortaFen.CADCmd
{
    public class CADCmdOperation : CADCmdBase
    {
        #region 管线制图

        /// <summary>
        /// Opens the pipe-map window only when RegisValidate returns true; on false the command
        /// ends quietly with no message from this method. Show returns at once, so the command
        /// finishes while the window stays open.
        /// </summary>
        [CommandMethod("DGX")]
        [CommandMethod("DrawPipeMap")]
        public void CmdDrawPipeMap()
        {
            if (SoftwareRegister.RegisValidate())
            {
                WinDrawPipeMap winDrawPipeMap = new WinDrawPipeMap();
                winDrawPipeMap.Show();
            }
        }

        #endregion

        #region 绘制成果坐标图

        /// <summary>
        /// Unlike DGX, this command has no registration gate and opens its window through
        /// Application.ShowModelessWindow, so the window stays open beside the drawing after the
        /// command ends.
        /// </summary>
        [CommandMethod("DZB")]
        [CommandMethod("DrawCoordinate")]
        public void CmdDrawCoordinate()
        {
            Application.ShowModelessWindow(new WinDrawCoordinate());
        }

        #endregion

        #region 飞线挪到文字

        /// <summary>
        /// The gate, the focus call and the static TextEdit call all sit inside the try, so an
        /// exception from any of them, the registration check included, is shown in a message box
        /// instead of reaching AutoCAD.
        /// </summary>
        [CommandMethod("TFM")]
        [CommandMethod("FleetnessMoveText")]
        public void CmdFleetnessMoveText()
        {
            try
            {
                if (SoftwareRegister.RegisValidate())
                {
                    CADAppliction.SetCADFocus();
                    TextEdit.FleetnessMoveText();
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("快速挪动点号发生错误："+ex.Message);
            }
        }

        #endregion

        #region 点号规则化模拟鼠标点击

        /// <summary>
        /// Registered under three names. Same flow as TFM but with no registration gate, so it runs
        /// whatever RegisValidate would return.
        /// </summary>
        [CommandMethod("DAM")]
        [CommandMethod("TAM")]
        [CommandMethod("AutoMoveText")]
        public void CmdAutoMoveText()
        {
            try
            {
                CADAppliction.SetCADFocus();
                TextEdit.AutoMoveText();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("自动移动点号发生错误："+ex.Message);
            }
        }

        #endregion

        #region 管线扯旗

        /// <summary>
        /// Gated and wrapped like TFM; a new CADPipeCheQi is built for each run, so nothing carries
        /// over from an earlier call.
        /// </summary>
        [CommandMethod("TCQ")]
        [CommandMethod("PipeCheQi")]
        public void CmdPipeCheQi()  //指定单元齐比较扯旗
        {
            try
            {
                if (SoftwareRegister.RegisValidate())
                {
                    CADAppliction.SetCADFocus();
                    CADPipeCheQi tp = new CADPipeCheQi();
                    tp.PipeCheQi();
                }
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("管线扯旗发生错误:"+ex.Message);
            }
        }


        /// <summary>
        /// Gated like TCQ but without try/catch, so an exception thrown inside CheQi_Ps propagates
        /// out of the command rather than being shown in a message box.
        /// </summary>
        [CommandMethod("CCQ")]
        [CommandMethod("PsGxCheQi")]
        public void CmdPsGxCheQi() //排水CAD扯旗
        {
            if (SoftwareRegister.RegisValidate())
            {
                CADAppliction.SetCADFocus();
                CADPipePsCheQi sx = new CADPipePsCheQi();
                sx.CheQi_Ps();
            }
        }        

        /// <summary>
        /// The ungated CADPipePsCheQi commands CDG, TCC, CSW, CGD, CDD and CFF share one shape: set
        /// focus, create a new worker, call one method, with no exception handling.
        /// </summary>
        [CommandMethod("CDG")]
        [CommandMethod("CheQiPsDmGd")]
        public void CmdCheQi_Ps_Dm_Gd() //排水 点旗 管底
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_Ps_Dm_Gd();
        }

        [CommandMethod("TCC")]
        [CommandMethod("PsGxTCCheQi")]
        public void CmdPsGxTCCheQi()//排水CAD负整理扯旗
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.TCCheQi_Ps();
        }

        [CommandMethod("CSW")]
        [CommandMethod("PsGxCheQiMove")]
        public void CmdPsGxCheQiMove() //排水扯旗后，移动点号到旗上
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_Ps_Move();
        }

        /// <summary>
        /// The completion message is reached only if ReadCheQiLineToMdb returns without throwing;
        /// on an exception the error box appears instead, so the user never sees both.
        /// </summary>
        [CommandMethod("CRC")]
        [CommandMethod("ReadCheQiLineToMdb")]
        public void CmdReadCheQiLineToMdb()  //读取扯旗线到数据库
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipePsCheQi ps = new CADPipePsCheQi();
                ps.ReadCheQiLineToMdb();
                WPFApplication.ShowMessageBox("读取扯旗数据完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("读取扯旗数据到数据库发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Failures inside the update are caught and reported, but on success no completion message
        /// is shown, unlike CRC.
        /// </summary>
        [CommandMethod("CGX")]
        [CommandMethod("CheQiPsUpdateFromMdb")]
        public void CmdCheQi_Ps_Update_FromMdb()   //根据数据库图，按管线特征更新扯旗线，点，并将旧图形放到未成果图层
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipePsCheQi ps = new CADPipePsCheQi();
                ps.CheQi_Ps_Update_FromMdb();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("根据旗数据进行扯旗更新发生错误：" + ex.Message);
            }
        }

        [CommandMethod("CGD")]
        [CommandMethod("PsGxCheQi_CGD")]
        public void CmdPsGxCheQi_CGD()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_Ps_GD();
        }

        [CommandMethod("CDD")]
        [CommandMethod("PsGxCheQi_CDD")]
        public void CmdPsGxCheQi_CDD()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_Ps_JD();
        }

        [CommandMethod("CFF")]
        [CommandMethod("PsGxCheQi_CFF")]
        public void CmdPsGxCheQi_CFF()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_Ps_PFK();
        }


        #region 排水新功能扯旗

        /// <summary>
        /// Calls CheQi_Ps_SZ2 with three null arguments; how those nulls are handled is decided
        /// inside the worker, not here.
        /// </summary>
        [CommandMethod("PSz")]
        [CommandMethod("CheQi_Ps_SZ2")]
        public void cmdCheQi_Ps_SZ2()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi sx = new CADPipePsCheQi();
            sx.CheQi_Ps_SZ2(null, null, null);
        }

        /// <summary>
        /// Ungated and unwrapped, in the same form as the CDG group above.
        /// </summary>
        [CommandMethod("GSz")]
        [CommandMethod("CheQi_Ps_Sz2_Update_FromMdb")]
        public void cmdCheQi_Ps_Sz2_Update_FromMdb()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi sx = new CADPipePsCheQi();
            sx.CheQi_Ps_Sz2_Update_FromMdb();
        }
        #endregion

        #endregion

        #region 图层改变

        /// <summary>
        /// Same shape as the other unwrapped CADPipePsCheQi commands: focus, new worker, one call.
        /// </summary>
        [CommandMethod("PGc")]
        [CommandMethod("CheQi_UpdateToPsLayer")]
        public void cmdCheQi_UpdateToPsLayer()
        {
            CADAppliction.SetCADFocus();
            CADPipePsCheQi ps = new CADPipePsCheQi();
            ps.CheQi_UpdateToPsLayer();
        }

        #endregion

        #region 扯单个多个管线点号

        /// <summary>
        /// TDH and TDD build the same CADPipeCheQi worker and differ only in calling MoveSingleGxDH
        /// or MoveMultipleGxDH.
        /// </summary>
        [CommandMethod("TDH")]
        [CommandMethod("MoveSingleGxDH")]
        public void CmdMoveSingleGxDH()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipeCheQi tp = new CADPipeCheQi();
                tp.MoveSingleGxDH();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("扯单点号发生错误：" + ex.Message);
            }
        }

        [CommandMethod("TDD")]
        [CommandMethod("MoveMultipleGxDH")]
        public void CmdMoveMultipleGxDH()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipeCheQi tp = new CADPipeCheQi();
                tp.MoveMultipleGxDH();
            }
            catch (Exception ex)
            {

                WPFApplication.ShowMessageBox("扯多点号发生错误：" + ex.Message);
            }
        }


        /// <summary>
        /// The int returned by ReadExpNumPlineToData is turned into text and inserted into the
        /// completion message; a return of 12, for example, puts 12 into the text the user sees.
        /// </summary>
        [CommandMethod("TRN")]
        [CommandMethod("ReadExpNumPlineToData")]
        public void CmdReadExpNumPlineToData()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipeCheQi tp = new CADPipeCheQi();
                int intCount = tp.ReadExpNumPlineToData();
                WPFApplication.ShowMessageBox("读取点号扯旗坐标一共：" + intCount.ToString() + "个！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("读取点号扯旗坐标发生错误："+ex.Message);
            }
        }

        #endregion

        #region 扯旗坐标

        /// <summary>
        /// CZD and CZC both build a new CADCoordinate and differ only in calling
        /// CheQiCoordinate_AutoCAD or CheQiCoordinate_Meterage.
        /// </summary>
        [CommandMethod("CZD")]
        [CommandMethod("CheQiCoordinateAutoCAD")]
        public void CmdCheQiCoordinateAutoCAD()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADCoordinate cl = new CADCoordinate();
                cl.CheQiCoordinate_AutoCAD();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("扯多点号发生错误："+ex.Message);
            }
        }

        [CommandMethod("CZC")]
        [CommandMethod("CheQiCoordinateMeterage")]
        public void CmdCheQiCoordinateMeterage()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADCoordinate cl = new CADCoordinate();
                cl.CheQiCoordinate_Meterage();
            }
            catch (Exception ex)
            {

                WPFApplication.ShowMessageBox("扯多点号发生错误：" + ex.Message);
            }

        }

        #endregion

        #region 批量标注

        /// <summary>
        /// The four batch-labelling commands call static BatchGraphicsDisposalAD methods, so no
        /// worker object is created; each one reports its own error text on failure.
        /// </summary>
        [CommandMethod("BZJ")]
        [CommandMethod("LableGxZjString")]
        public void CmdLableGxZjString()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxZjString();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("批量标注注记发生错误：" + ex.Message);
            }
        }

        [CommandMethod("BZX")]
        [CommandMethod("LableGxPSslx")]
        public void CmdLableGxPSslx()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxPSslx();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("批量标注流向发生错误：" + ex.Message);
            }
        }

        [CommandMethod("BZS")]
        [CommandMethod("LableGxMsText")]
        public void CmdLableGxMsText()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxMsText();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("批量标注埋深发生错误：" + ex.Message);
            }
        }

        [CommandMethod("BZG")]
        [CommandMethod("LableGxGdText")]
        public void CmdLableGxGdText()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxGdText();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("批量标注管顶（底）高程发生错误：" + ex.Message);
            }
        }

        #endregion

        #region 点号零高程检查

        /// <summary>
        /// Same static-call pattern as the batch-labelling group, for point numbers here and for
        /// pipe length in BZL below.
        /// </summary>
        [CommandMethod("BZD")]
        [CommandMethod("LableGxDHText")]
        public void CmdLableGxDHText()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxDHText();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("标注管线点号发生错误：" + ex.Message);
            }
        }

        [CommandMethod("BZL")]
        [CommandMethod("LableGxLenght")]
        public void CmdLableGxLenght()
        {
            try
            {
                CADAppliction.SetCADFocus();
                BatchGraphicsDisposalAD.LableGxLenght();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("标注管线长度发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// ShowDialog blocks the command until the window closes; no focus call or registration
        /// check comes before it.
        /// </summary>
        [CommandMethod("TGN")]
        [CommandMethod("FindPointHZero")]
        public void CmdFindPointHZero()
        {
            WinFindPointHZero win = new WinFindPointHZero();
            win.ShowDialog();
        }

        /// <summary>
        /// TRH and TRG are identical apart from the flag passed to UpdateRandomPointSurf_H: true
        /// here, false in TRG.
        /// </summary>
        [CommandMethod("TRH")]
        [CommandMethod("UpdateRandomPointSurf_H")]
        public void CmdUpdateRandomPointSurf_H()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipePoint tpp = new CADPipePoint();
                tpp.UpdateRandomPointSurf_H(true);
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("修改高程值发生错误：" + ex.Message);
            }
        }

        [CommandMethod("TRG")]
        [CommandMethod("UpdateRandomPointSurf_H_NoZero")]
        public void CmdUpdateRandomPointSurf_H_NoZero()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipePoint tpp = new CADPipePoint();
                tpp.UpdateRandomPointSurf_H(false);
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("修改高程值发生错误："+ex.Message);
            }
        }

        /// <summary>
        /// Uses a fresh CADPipePoint like TRH and TRG, but calls the method that takes no argument.
        /// </summary>
        [CommandMethod("TLH")]
        [CommandMethod("UpdateLatelyPointSurf_H")]
        public void CmdUpdateLatelyPointSurf_H()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADPipePoint tpp = new CADPipePoint();
                tpp.UpdateLatelyPointSurf_H();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("获取最近的一个高程值发生错误：" + ex.Message);
            }
        }

        #endregion

        #region 我的导出

        /// <summary>
        /// Reaches CADBlockTable through its namespace path and calls it statically; the completion
        /// message shows only after the export returns normally.
        /// </summary>
        [CommandMethod("ETK")]
        [CommandMethod("GetBlockTextAndPoint")]
        public void CmdGetBlockTextAndPoint()
        {
            try
            {
                CADAppliction.SetCADFocus();
                CADEntity.CADBlock.CADBlockTable.GetBlockTextAndPoint();
                WPFApplication.ShowMessageBox("图块属性导出完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("图块属性导出发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as ETK, using the static ExportEntityData.GetCircleEntityData.
        /// </summary>
        [CommandMethod("ETY")]
        [CommandMethod("GetCircleEntityData")]
        public void CmdGetCircleEntityData()
        {
            try
            {
                CADAppliction.SetCADFocus();
                ExportEntityData.GetCircleEntityData();
                WPFApplication.ShowMessageBox("圆的属性导出完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("图块属性导出发生错误："+ex.Message);
            }
        }

        /// <summary>
        /// Creates a TextEdit instance for GetTextObject, whereas TFM and DAM call TextEdit members
        /// statically.
        /// </summary>
        [CommandMethod("ETS")]
        [CommandMethod("GetTextObject")]
        public void CmdGetTextObject()
        {
            try
            {
                CADAppliction.SetCADFocus();
                TextEdit tet = new TextEdit();
                tet.GetTextObject();
                WPFApplication.ShowMessageBox("文本内容及坐标导出完毕！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("导出文本内容及坐标发生错误:" + ex.Message);
            }
        }

        #endregion

        #region 直线创建多段线

        /// <summary>
        /// Builds a new PlineEdit per run; the error text starts with a newline, so ex.Message
        /// appears on its own line in the box.
        /// </summary>
        [CommandMethod("TLP")]
        [CommandMethod("ReadLineCreatePline")]
        public void CmdReadLineCreate()
        {
            try
            {
                CADAppliction.SetCADFocus();
                PlineEdit pe = new PlineEdit();
                pe.ReadLineCreatePline();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("读取直线信息创建多段线错误：\n" + ex.Message);
            }
        }

        #endregion

        #region 批量修改管线线宽

        /// <summary>
        /// Uses the same PlineEdit worker as TLP, calling FromD_SChangePipeLineWith.
        /// </summary>
        [CommandMethod("TCW")]
        [CommandMethod("ChangePipeLineWith")]
        public void CmdChangePipeLineWith()
        {
            try
            {
                CADAppliction.SetCADFocus();
                PlineEdit pe = new PlineEdit();
                pe.FromD_SChangePipeLineWith();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("改变管线的线宽发生错误：" + ex.Message);
            }
        }

        #endregion
    }
}
