/*
 * Registers AutoCAD commands that export the drawing's pipe data to other forms: PDA data, result
 * tables, databases, an Excel sheet or a new file. Each command builds a fresh exporter object for
 * that one call, so nothing is carried over between commands. Every command except the Excel one
 * first calls Com.SoftwareRegister.RegisValidate and does nothing further when it returns false.
 * Any exception is caught and shown in a message box, with the exception message appended to a
 * command-specific prefix.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// Most commands carry two CommandMethod attributes, a short alias and a long name, and both
    /// run the same method.
    /// </summary>
    public class CADCmdDataExport : CADCmdBase
    {
        /// <summary>
        /// 导出管调通PDA数据
        /// </summary>
        [CommandMethod("EYC")]
        [CommandMethod("ExportGdtPdaData")]
        public void CmdExportGdtPdaData()
        {
            try
            {
                // RegisValidate acts as a gate: when it returns false the command ends here, and
                // this method shows no message of its own.
                if (Com.SoftwareRegister.RegisValidate())
                {
                    PipeStandard.Export.ExportGdtPdaData export = new PipeStandard.Export.ExportGdtPdaData();
                    // The exporter returns its own message text; a null or empty string means
                    // there is nothing to report, so no box is shown.
                    string result = export.ExportYcPdaData();
                    if (!string.IsNullOrEmpty(result))
                    {
                        WPF.WPFApplication.ShowMessageBox(result);
                    }
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出管调通PDA数据发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出管智绘PDA数据
        /// </summary>
        [CommandMethod("ETC")]
        [CommandMethod("ExportGzhPdaData")]
        public void CmdExportGzhPdaData()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    PipeStandard.Export.ExportGzhPdaData export = new PipeStandard.Export.ExportGzhPdaData();
                    // Same flow as the EYC command, with a different exporter class and method;
                    // only a non-empty returned text is displayed.
                    string result = export.ExportTcPdaData();
                    if (!string.IsNullOrEmpty(result))
                    {
                        WPF.WPFApplication.ShowMessageBox(result);
                    }
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出管智绘PDA数据发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出成果表--全部数据
        /// </summary>
        [CommandMethod("ExportAllPipeDataCgb")]
        public void CmdExportAllPipeDataCgb()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    // One factory class backs both result-table commands; this one calls
                    // ExportCgb_All, and the unit command below calls ExportCgb_Unit.
                    PipeStandard.Export.ResultsTable.ExportResultsTableFactory export = new PipeStandard.Export.ResultsTable.ExportResultsTableFactory();
                    export.ExportCgb_All();
                    // This exporter returns nothing, so the completion message is shown whenever
                    // the call returns without throwing; failures appear only through the catch.
                    WPF.WPFApplication.ShowMessageBox("成果表导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出成果表发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出成果表--图幅数据
        /// </summary>
        [CommandMethod("ExportUnitPipeDataCgb")]
        public void CmdExportUnitPipeDataCgb()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    PipeStandard.Export.ResultsTable.ExportResultsTableFactory export = new PipeStandard.Export.ResultsTable.ExportResultsTableFactory();
                    export.ExportCgb_Unit();
                    WPF.WPFApplication.ShowMessageBox("成果表导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出成果表发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出管调通数据库
        /// </summary>
        [CommandMethod("EDA")]
        [CommandMethod("ExportTcPipeSystemData")]
        public void CmdExportTcPipeSystemData()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    // A single ExportAccessData class backs both database commands (EDA and EDZ);
                    // only the method called differs.
                    PipeStandard.Export.ExportAccessData export = new PipeStandard.Export.ExportAccessData();
                    export.ExportTcPipeSystemData();
                    WPF.WPFApplication.ShowMessageBox("数据库导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出数据库发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出助云数据库
        /// </summary>
        [CommandMethod("EDZ")]
        [CommandMethod("ExportZyPipeSystemData")]
        public void CmdExportZyPipeSystemData()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    PipeStandard.Export.ExportAccessData export = new PipeStandard.Export.ExportAccessData();
                    export.ExportZyPipeSystemData();
                    WPF.WPFApplication.ShowMessageBox("数据库导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出数据库发生错误:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出Excel数据库
        /// </summary>
        [CommandMethod("EHY")]
        [CommandMethod("ExportHYExcelData")]
        public void CmdExportHYExcelData()
        {
            try
            {
                // The save dialog supplies the target path, and cancelling it ends the command
                // with no export and no message; no registration check runs before this dialog.
                SaveFileDialog dia = new SaveFileDialog();
                dia.Filter = "Excel文件(*.xls)|*.xls";
                dia.Title = "导出Excel管线数据表";
                // Clearing the name opens the dialog with no suggested file name, and the filter
                // limits the choice to .xls.
                dia.FileName = "";
                if (dia.ShowDialog() == DialogResult.OK)
                {
                    string xlsFileName = dia.FileName;
                    PipeStandard.Export.ExportDataBase exportDataBase = new PipeStandard.Export.ExportDataBase();
                    exportDataBase.ExportHYExcel(xlsFileName);
                    // The confirmation names the chosen path so the user can find the written
                    // file.
                    WPF.WPFApplication.ShowMessageBox("导出完毕！请到" + xlsFileName + ",查看！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出Excel数据库发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 导出管线数据到新文件
        /// </summary>
        [CommandMethod("ESD")]
        [CommandMethod("ExportPlineAndPointToNewFile")]
        public void CmdExportPlineAndPointToNewFile()
        {
            try
            {
                if (Com.SoftwareRegister.RegisValidate())
                {
                    // Uses the exporter from the CADExport namespace rather than
                    // PipeStandard.Export; the completion text afterwards uses the same wording as
                    // the database commands.
                    CADExport.ExportPipeData export = new CADExport.ExportPipeData();
                    export.ExportPlineAndPointToNewFile();
                    WPF.WPFApplication.ShowMessageBox("数据库导出完毕！");
                }
            }
            catch (System.Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("导出数据库发生错误:" + ex.Message);
            }
        }
    }
}
