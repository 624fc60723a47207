/*
 * Turns straight line entities in the active drawing into pipeline-styled geometry. Each public
 * method locks the active document, asks the user to select lines, opens one transaction and walks
 * the selected ids, doing nothing unless the selection prompt returns OK. Two methods look up pipe
 * data for each line through CADPipePline. One draws a width-carrying polyline over the line via
 * the private changeLineWith. The other gives the line itself a heavier lineweight when the pipe's
 * category and diameter pass set thresholds. The third converts lines to polylines with one width
 * typed by the user, and no method erases the original lines.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Com.Configure;
using Com.Entity.Pipe;
using TortaFen.CADEntity;
using TortaFen.CADPipe;

namespace TortaFen.CADEdit
{
    /// <summary>
    /// Has no fields, so each public method runs on its own against whatever document is active
    /// when it is called.
    /// </summary>
    public class PlineEdit
    {
       
        /// <summary>
        /// 改变管线多段线线宽
        /// </summary>
        private void changeLineWith(Line lineObject,double douWith)
        {
            //获取当前图形数据库
            Database db = HostApplicationServices.WorkingDatabase;
            //获取文档，锁定文档
            DocumentLock acLckDocCur = Application.DocumentManager.MdiActiveDocument.LockDocument();
            // Draws a new open two-vertex polyline over lineObject with constant width douWith and
            // leaves lineObject untouched. It takes its own document lock and transaction, so it
            // can be called alone. When called from FromD_SChangePipeLineWith, whose transaction
            // is still open, this transaction is nested inside that one, and the new polyline is
            // kept only if the outer transaction also commits.
            using (acLckDocCur)
            {
                //启动事务

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //以读的方式打开块表
                    BlockTable bt =
                        (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    //以写的方式打开块表记录
                    BlockTableRecord lineBtr = (BlockTableRecord)trans.GetObject(
                        bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    //初始化点集组
                    Point2d[] Points = new Point2d[2];
                    // Only X and Y are copied, so any Z of the line is dropped; a start point of
                    // (5, 8, 3) becomes vertex (5, 8).
                    Points[0] = new Point2d(
                    lineObject.StartPoint.X,
                    lineObject.StartPoint.Y
                    );

                    Points[1] = new Point2d(
                    lineObject.EndPoint.X,
                    lineObject.EndPoint.Y

                    );
                    //定义点集
                    Point2dCollection PTs = new Point2dCollection(Points);
                    //定义点数量
                    int numOfPTs = PTs.Count;
                    //定义多段线
                    Polyline polyLine = new Polyline();
                    //添加顶点
                    for (int i = 0; i < numOfPTs; i++)
                        polyLine.AddVertexAt(i, PTs[i], 0, 0, 0);
                    //设置多段线开闭状态
                    polyLine.Closed = false;
                    // The polyline takes the line's layer but a fixed color, and the original line
                    // stays in place, so the drawing ends up holding both.
                    polyLine.LayerId = lineObject.LayerId;
                    //设置多段线线宽
                    polyLine.ConstantWidth = douWith;

                    //设置颜色
                    polyLine.Color = Color.FromColorIndex(ColorMethod.ByColor, 256);
                    //将多段线加入块表记录中
                    lineBtr.AppendEntity(polyLine);
                    //将多段线事物加入事务
                    trans.AddNewlyCreatedDBObject(polyLine, true);
                    //提交事务
                    trans.Commit();
                }

            }
        }
        /// <summary>
        /// For each selected pipe line, draws an overlaying polyline whose constant width is the
        /// pipe's Width value from its pipe data.
        /// </summary>
        public void FromD_SChangePipeLineWith()
        {
            //获取当前数据库
            Database database = HostApplicationServices.WorkingDatabase;
            //获取当前编辑器
            Editor edi = Application.DocumentManager.MdiActiveDocument.Editor;
            //使用using代码块
            //获取当前文档编辑器并锁定文档
            DocumentLock acLckDocCur = Application.DocumentManager.MdiActiveDocument.LockDocument();
            using (acLckDocCur)
            {
                // Admits only Line entities on layers whose name matches the wildcard *L*, that
                // is, names containing an L.
                TypedValue[] filList = new TypedValue[2] {  
                        new TypedValue((int)DxfCode.Start,"Line"),
                         new TypedValue((int)DxfCode.LayerName,"*L*")

                        };
                SelectionFilter filter = new SelectionFilter(filList);
                //获取当前选择集
                PromptSelectionResult acSSPrompt = edi.GetSelection(filter);
                // Cancelling or picking nothing gives a status other than OK, so no transaction is
                // started and nothing changes.
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    //开启事物
                    using (Transaction trans = database.TransactionManager.StartTransaction())
                    {

                        CADPipePline cadpipe = new CADPipePline();
                        //循环选择集
                        foreach (ObjectId line in acSSPrompt.Value.GetObjectIds())
                        {

                            // Read access is enough because only new polylines are written, never
                            // the selected lines.
                            Line lineObject = trans.GetObject(line, OpenMode.ForRead) as Line;
                            EntPipePline pipePlineEntity = cadpipe.GetPipePlineEntity(lineObject);
                            // Width is passed on unscaled, unlike the ×1000 step in
                            // FromPipeTypeAndD_SChangeLineWith, so the polyline width is in the
                            // pipe data's own unit.
                            double doule_width = pipePlineEntity.Width;

                            changeLineWith(lineObject, doule_width);
                        }
                        //提交事务
                        trans.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// 根据管线类型和管径设置线宽
        /// </summary>
        public void FromPipeTypeAndD_SChangeLineWith()
        {
            //获取当前数据库
            Database database = HostApplicationServices.WorkingDatabase;
            //获取当前编辑器
            Editor edi = Application.DocumentManager.MdiActiveDocument.Editor;
            //使用using代码块
            //获取当前文档编辑器并锁定文档
            DocumentLock acLckDocCur = Application.DocumentManager.MdiActiveDocument.LockDocument();
            // Sets lineweight 0.50 mm on each selected pipe line whose category and diameter, or
            // voltage for power lines, meet that category's rule. All other lines keep their
            // current lineweight.
            using (acLckDocCur)
            {
                // Uses the same type and *L* layer filter as FromD_SChangePipeLineWith.
                TypedValue[] filList = new TypedValue[2] {  
                        new TypedValue((int)DxfCode.Start,"Line"),
                         new TypedValue((int)DxfCode.LayerName,"*L*")

                        };
                SelectionFilter filter = new SelectionFilter(filList);
                //获取当前选择集
                PromptSelectionResult acSSPrompt = edi.GetSelection(filter);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    //开启事物
                    using (Transaction trans = database.TransactionManager.StartTransaction())
                    {

                        CADPipePline cadpipe = new CADPipePline();
                        //循环选择集
                        foreach (ObjectId line in acSSPrompt.Value.GetObjectIds())
                        {

                            // Opened for write because LineWeight may be changed at the end of the
                            // loop body.
                            Line lineObject = trans.GetObject(line, OpenMode.ForWrite) as Line;
                            EntPipePline pipePlineEntity = cadpipe.GetPipePlineEntity(lineObject);
                            //管线线宽  米转为毫米
                            double doule_width = pipePlineEntity.Width*1000;
                            // Starts false for every line and is set only by a matching rule;
                            // nothing ever resets the lineweight of a line that fails its rule.
                            bool flagForWith = false;
                            //获取大类管线管线名称
                            string bigPipeName = SystemConfigure.GetPipeMinTypeName( pipePlineEntity.BenExpNum);
                            //根据管径和管线大类筛选管线数据
                            switch (bigPipeName)
                            {
                                // A width of 300 or more qualifies; 0.3 → 300 is flagged, while
                                // 0.25 → 250 is not.
                                case "给水":
                                    if (doule_width >= 300)
                                    {
                                        flagForWith = true;
                                    }
                                    break;
                                // These five drainage names share a single threshold of 600.
                                case "排水":
                                case "雨水":
                                case "污水":
                                case "雨污合流":
                                    if (doule_width >= 600)
                                    {
                                        flagForWith = true;
                                    }
                                    break;
                                // Gas lines qualify at any diameter.
                                case "燃气":
                                case "煤气":
                                    flagForWith = true;
                                    break;
                                case "电力":
                                    double douVoltage = 0;
                                    // Voltage text is normalised so that "110kV" becomes "110KV"
                                    // and then "110".
                                    string ss = pipePlineEntity.PressureOrVoltage.ToUpper().Replace("KV", "");
                                    // Parsing happens only for non-empty text on a line with
                                    // nonzero width. When parsing is skipped or TryParse fails,
                                    // douVoltage is 0, so the line is not flagged.
                                    if (!string.IsNullOrEmpty(ss)&&doule_width!=0)
                                    {
                                        if (double.TryParse(ss, out douVoltage))
                                        {
                                        }
                                    }
                                    // The range includes 10 and excludes 220: 110 is flagged,
                                    // while 220 and 6 are not.
                                    if (douVoltage >= 10 && douVoltage < 220)
                                    {
                                        flagForWith = true;
                                    }
                                    break;
                                case "电信":
                                    if (doule_width >= 600)
                                    {
                                        flagForWith = true;
                                    }
                                    break;
                              
                                // Any other category name, including one the configuration does
                                // not recognise, leaves the line unflagged.
                                default:
                                    flagForWith = false;
                                    break;
                            }
                            // The weight is applied only once the switch has decided the flag, and
                            // the change is saved by the Commit below.
                            if(flagForWith)
                            lineObject.LineWeight = LineWeight.LineWeight050;
                        }
                        //提交事务
                        trans.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// 直线转多段线
        /// </summary>
        public void ReadLineCreatePline()
        {
            //获取当前数据库
            Database database = HostApplicationServices.WorkingDatabase;
            //获取当前编辑器
            Editor edi = Application.DocumentManager.MdiActiveDocument.Editor;
            //使用using代码块
            //获取当前文档编辑器并锁定文档
            DocumentLock acLckDocCur = Application.DocumentManager.MdiActiveDocument.LockDocument();
            // Converts every selected line into a two-vertex polyline of one user-entered width,
            // copying the line's layer, color index and linetype. The lines themselves remain.
            using (acLckDocCur)
            {
                // Filters on entity type only, with no layer pattern, unlike the two pipe methods.
                TypedValue[] filList = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "LINE") };
                SelectionFilter filter = new SelectionFilter(filList);
                //创建选择集
                PromptSelectionOptions pSelOp = new PromptSelectionOptions();
                //添加提示信息
                pSelOp.MessageForAdding = "请选择直线";
                //获取当前选择集
                PromptSelectionResult acSSPrompt = edi.GetSelection(pSelOp, filter);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    //开启事物
                    using (Transaction trans = database.TransactionManager.StartTransaction())
                    {
                        var blockTable = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                        // Model space is opened for write once, before the loop. The width is then
                        // asked once, after the selection, and used for every polyline.
                        var blockTableObj = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        //输入参数
                        double p_width = CADGetInfo.GetValue("请输入多段线线宽", 0);
                        //循环选择集
                        foreach (ObjectId line in acSSPrompt.Value.GetObjectIds())
                        {

                            // The direct cast relies on the LINE filter letting only Line entities
                            // into the selection.
                            Line lineObject = (Line)trans.GetObject(line, OpenMode.ForRead);
                            //多段线起始点
                            Point3d sPoint = lineObject.StartPoint;
                            //多段线终点
                            Point3d ePoint = lineObject.EndPoint;
                            //声明一段多线段
                            Polyline pLine = new Polyline();
                            // Giving both start and end width as p_width makes the segment a
                            // constant width, and bulge 0 keeps it straight. As in changeLineWith,
                            // only X and Y of the endpoints are used.
                            pLine.AddVertexAt(0, new Point2d(sPoint.X, sPoint.Y), 0, p_width, p_width);
                            pLine.AddVertexAt(1, new Point2d(ePoint.X, ePoint.Y), 0, p_width, p_width);
                            //设置和直线一样的图层
                            pLine.LayerId = lineObject.LayerId;
                            //设置和直线一样的颜色
                            pLine.ColorIndex = lineObject.ColorIndex;
                            //设置和直线一样的线型
                            pLine.LinetypeId = lineObject.LinetypeId;
                            //将多线段加入块表记录中
                            blockTableObj.AppendEntity(pLine);
                            //将多段线事物加入事务
                            trans.AddNewlyCreatedDBObject(pLine, true);

                        }
                        //提交事务
                        trans.Commit();
                    }
                }

            }
        }
    }
}
