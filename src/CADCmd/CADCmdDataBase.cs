/*
 * Commands that choose, reconnect to or close the pipeline data file, and show the current choice
 * in one AutoCAD status bar pane picked by CADCommand.PaneCollectionIndex. New and open store the
 * chosen path with ComApplication.SetCurrentDatabase, then close and reopen a DaoConnection.
 * Recent reconnects with the path from GetCurrentDatabase and does not set it. On success each of
 * these writes the label plus the path to the pane and returns focus to CAD; close clears the pane
 * instead.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

using WPF;
using DaoFactory;

using System;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// CAD命令：数据库操作
    /// </summary>
    public class CADCmdDataBase:CADCmdBase
    {
        /// <summary>
        /// 创建新的数据文件
        /// </summary>
        [CommandMethod("DND")]
        [CommandMethod("NewDataFile")]
        public  void CmdNewDataFile()
        {
            //返回数据库路径数据库
            string strDataPath = WinDataFile.NewCreateDataFile();
            // A null or empty path from the dialog ends the command with no change. Unlike open,
            // this command has no try/catch, so an exception from the connection calls is not
            // caught here.
            if (!string.IsNullOrEmpty(strDataPath))
            {
                //获取状态栏
                PaneCollection dataColl = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes;
                Pane dataPane = dataColl[CADCommand.PaneCollectionIndex];

                Com.ComApplication.SetCurrentDatabase(strDataPath);
                DaoConnection dao = new DaoConnection();
                dao.CloseDataConn();
                dao.OpenDataConn();

                //显示当前数据库到状态栏
                dataPane.Text = @"管线数据库：" + strDataPath;
                //设置CAD的焦点
                CADAppliction.SetCADFocus();
            }
        }
        /// <summary>
        /// Shows the result of DaoConnection.ConnectionString in a message box; it calls neither
        /// OpenDataConn nor CloseDataConn.
        /// </summary>
        [CommandMethod("ggg")]
        public void cmdGGG()
        {
            DaoConnection dao = new DaoConnection();
            WPFApplication.ShowMessageBox(dao.ConnectionString());
        }
        /// <summary>
        /// 打开的数据文件
        /// </summary>
        [CommandMethod("DOD")]
        [CommandMethod("OpenDataFile")]
        public void CmdOpenDataFile()
        {
            //返回数据库路径数据库
            string strDataPath = WinDataFile.OpenDataFile();
            // Connection failures are caught and shown in a message box; after a failure the
            // current database may already point to the new path, the old connection is closed
            // and the status bar shows no database.
            try
            {
                // WinDataFile.OpenDataFile runs before the try, so the catch covers only the steps
                // below.
                if (!string.IsNullOrEmpty(strDataPath))
                {
                    //获取状态栏
                    PaneCollection dataColl = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes;
                    Pane dataPane = dataColl[CADCommand.PaneCollectionIndex];

                    Com.ComApplication.SetCurrentDatabase(strDataPath);
                    DaoConnection dao = new DaoConnection();
                    dao.CloseDataConn();
                    dataPane.Text = "";
                    dao.OpenDataConn();

                    //显示当前数据库到状态栏
                    dataPane.Text = @"管线数据库：" + strDataPath;
                    //设置CAD的焦点
                    CADAppliction.SetCADFocus();
                }
            }
            catch (System.Exception ex)
            {
               WPFApplication. ShowMessageBox("数据库连接错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 关闭打开的数据文
        /// </summary>
        [CommandMethod("DGD")]
        [CommandMethod("CloseDataFile")]
        public void CmdCloseDataFile()
        {
            // No check is made for an open connection. The pane is cleared and the confirmation
            // shown whenever CloseDataConn returns without throwing.
            try {
                DaoConnection dao = new DaoConnection();
                dao.CloseDataConn();
                
                //显示当前数据库到状态栏
                PaneCollection dataColl = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes;
                Pane dataPane = dataColl[CADCommand.PaneCollectionIndex];
                dataPane.Text = "";

                //设置CAD的焦点
                CADAppliction.SetCADFocus();
                WPFApplication.ShowMessageBox("已经关闭数据库的连接！");
            }
            catch (System.Exception ex) 
            {
                WPFApplication.ShowMessageBox("关闭数据连接发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 最近打开数据库
        /// </summary>
        [CommandMethod("DRF")]
        [CommandMethod("RecentlyOpenData")]
        public void CmdRecentlyOpenData()
        {
            //返回最近使用的数据库路径
            string strDataPath = Com.ComApplication.GetCurrentDatabase();
            // Unlike open, this command makes no SetCurrentDatabase call. The reconnect uses
            // whatever GetCurrentDatabase returned, and a null or empty value leaves both the
            // connection and the pane untouched.
            try
            {
                if (!string.IsNullOrEmpty(strDataPath))
                {
                    //获取状态栏
                    PaneCollection dataColl = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes;
                    Pane dataPane = dataColl[CADCommand.PaneCollectionIndex];

                    DaoConnection dao = new DaoConnection();
                    dao.CloseDataConn();
                    // Clearing the pane before OpenDataConn means a failed reconnect leaves it
                    // blank rather than naming the path.
                    dataPane.Text = "";
                    dao.OpenDataConn();

                    //显示当前数据库到状态栏
                    dataPane.Text = @"管线数据库：" + strDataPath;
                    //设置CAD的焦点
                    CADAppliction.SetCADFocus();
                }
            }
            catch (System.Exception ex)
            {
                WPFApplication.ShowMessageBox("数据库连接错误：" + ex.Message);
            }
        }
    }
}
