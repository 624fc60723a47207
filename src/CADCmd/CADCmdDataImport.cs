/*
 * Import commands for survey coordinates, PDA spreadsheets, another pipe database and HY
 * spreadsheets. Each command creates an importer and calls its one method, and any exception
 * becomes a message with the command's own prefix. Five of the seven commands show the returned
 * text only when it is not null or empty. The coordinate update asks for confirmation first.
 */
using Com;
using Autodesk.AutoCAD.Runtime;
using WPFApplication = WPF.WPFApplication;
using PipeStandard.Import;
using DaoFactory;
using OfficeOpenXml;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// Inherits the WPF-loading constructor and the helpers of CADCmdBase. Each public command here
    /// is registered under both a short and a long command name.
    /// </summary>
    public class CADCmdDataImport : CADCmdBase
    {
        /// <summary>
        /// 导入GPS坐标数据
        /// </summary>
        [CommandMethod("IZB")]
        [CommandMethod("ImportCoordinatetData")]
        public void CmdImportCoordinatetData()
        {
            {
                try
                {
                    // A new importer object is created on each run.
                    ImportCoordinatetData importCoordinatetData = new ImportCoordinatetData();
                    string strResult = importCoordinatetData.ImportCoordinateToData();
                    // A null or empty result shows no message box, so the user sees nothing unless
                    // the importer returns text.
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        WPFApplication.ShowMessageBox(strResult);
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入测量坐标数据发生错误:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导入管调通PDA数据
        /// </summary>
        [CommandMethod("IYC")]
        [CommandMethod("ImportGdtPdaData")]
        public void CmdImportGdtPdaData()
        {
            {
                try
                {
                    ImportGdtPdaData importPdaData = new ImportGdtPdaData();
                    // Same pattern as IZB for another PDA format. The three PDA commands differ
                    // only in importer class, method and error prefix.
                    string strResult = importPdaData.ImportGdtPdaExcelToData();
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        WPFApplication.ShowMessageBox(strResult);
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入管调通PDA数据发生错误:" + ex.Message);
                }

            }
        }

        /// <summary>
        /// 导入管智绘PDA数据
        /// </summary>
        [CommandMethod("ITC")]
        [CommandMethod("ImportGzhPdaData")]
        public void CmdImportGzhPdaData()
        {
            {
                try
                {
                    ImportGzhPdaData importPdaData = new ImportGzhPdaData();
                    string strResult = importPdaData.ImportGzhPdaExcelToData();
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        WPFApplication.ShowMessageBox(strResult);
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入管智绘PDA数据发生错误:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导入管线精灵PDA数据
        /// </summary>
        [CommandMethod("ISP")]
        [CommandMethod("ImportSmartPipePdaData")]
        public void CmdImportSmartPipePdaData()
        {
            {
                try
                {
                    ImportSmartPipeData importPdaData = new ImportSmartPipeData();
                    string strResult = importPdaData.ImportSmartPipePdaExcelToData();
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        WPFApplication.ShowMessageBox(strResult);
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入管线采集精灵PDA数据发生错误:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 将坐标数据更新到管点表中
        /// </summary>
        [CommandMethod("ICP")]
        [CommandMethod("CoordinatetDataToPointTable")]
        public void CmdCoordinatetDataToPointTable()
        {
            {
                try
                {
                    // Here the confirm dialog sits inside the try, so its exceptions are caught
                    // too. Cancel skips the update without any message.
                    if (WPF.WPFApplication.ShowMessageBox_OKCancel("是否将测量坐标更新到管线点表中？"))
                    {
                        DaoCoordinatet daoCoordinatet = new DaoCoordinatet();
                        daoCoordinatet.CoordinatetDataToPointTable();
                        // The success message depends only on CoordinatetDataToPointTable
                        // returning without throwing; no count is reported.
                        WPFApplication.ShowMessageBox("坐标更新成功！");
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("将测量坐标更新到管线点表中发生错误:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导入天从管线数据库
        /// </summary>
        [CommandMethod("IDA")]
        [CommandMethod("ImportTcPipeSystemData")]
        public void CmdImportTcPipeSystemData()
        {
            {
                try
                {
                    ImportAccessData importAccessData = new ImportAccessData();
                    importAccessData.ImportTcPipeSystemData();
                    // Nothing is returned to check, so completion is announced whenever
                    // ImportTcPipeSystemData returns normally.
                    WPFApplication.ShowMessageBox("数据库导入完毕！");
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入数据库发生错误:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导入好友的管线EXCEL数据
        /// </summary>
        [CommandMethod("IHY")]
        [CommandMethod("ImportHYExcelData")]
        public void CmdImportHYExcelData()
        {
            {
                try
                {
                    ImportDataBase importDataBase = new ImportDataBase();
                    // The HY spreadsheet import uses the general ImportDataBase class but follows
                    // the same show-only-if-not-empty rule as the PDA imports.
                    string strResult = importDataBase.ImportHYExcelToData();
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        WPFApplication.ShowMessageBox(strResult);
                    }
                }
                catch (System.Exception ex)
                {
                    WPFApplication.ShowMessageBox("导入HYExcel数据发生错误:" + ex.Message);
                }
            }
        }
    }
}
