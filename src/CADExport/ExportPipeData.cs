/*
 * Copies the drawing's pipe points and pipe lines into a newly created data file. It saves the
 * current database path, switches the shared current database to the new file, and reconnects so
 * the data access classes write there. The finally block restores the saved path and reconnects,
 * whether the export succeeded, was cancelled or failed.
 */
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcRx = Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;

using DaoFactory.DaoPipe;
using WPF;
using TortaFen.CADPipe;
using Com.Entity.Pipe;


namespace TortaFen.CADExport
{
    class ExportPipeData
    {
        /// <summary>
        /// 导出管线节点、管线
        /// </summary>
        public void ExportPlineAndPointToNewFile()
        {
            // Saved so the finally block can switch back to it.
            string currentmdb = Com.ComApplication.GetCurrentDatabase();
            //targetMdbConn是目标数据库的连接属性
            DaoFactory.DaoConnection targetMdbConn = new DaoFactory.DaoConnection();

            try
            {
                string path = WinDataFile.NewCreateDataFile();
                //取消的时候返回空值
                if (!string.IsNullOrEmpty(path))
                {
                    Com.ComApplication.SetCurrentDatabase(path);//更改GL中mdbpath存储的路径和currentMDB属性
                    targetMdbConn.CloseDataConn();
                    // Closing and reopening makes the connection use the path just set.
                    targetMdbConn.OpenDataConn();//需要更改过路径之后重新读取和连接

                    //CAD实体插入数据库
                    CADPipePointAndPline cadPipepoint = new CADPipePointAndPline();
                    List<EntPipePoint> pointlist = new List<EntPipePoint>();
                    List<EntPipePline> pilinelist = new List<EntPipePline>(); //用于管线段的新建和关联
                    
                    // Fills both lists in place from the drawing.
                    cadPipepoint.GetPointsAndPlines(pointlist, pilinelist, true); //在这个时候创建实体的代号
                    // Nothing is written when the drawing yielded no points and no lines; points
                    // are inserted before lines.
                    if (pointlist.Count > 0 || pilinelist.Count > 0)
                    {
                        DaoPipePoint daoPipepoint = new DaoPipePoint(); //数据访问层
                        daoPipepoint.AddData(pointlist);
                        DaoPipePline daoPipeline = new DaoPipePline();
                        daoPipeline.AddData(pilinelist);
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are shown in a message box, not rethrown.
                WPFApplication.ShowMessageBox("导出数据库发生错误：" + err.Message);
            }
            finally
            {
                //切换回导出管线的数据库         
                Com.ComApplication.SetCurrentDatabase(currentmdb);
                targetMdbConn.CloseDataConn();
                targetMdbConn.OpenDataConn();//需要更改过路径之后重新读取和连接
            }
        }
    }
}
