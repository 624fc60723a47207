/*
 * Draws entities into the model space of a given database. AddLine turns a start point, a length
 * and an angle in degrees into a Line and passes it to Add, which appends all passed entities to
 * model space inside one transaction.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TortaFen
{
    /// <summary>
    /// 向模型空间添加实体
    /// </summary>
    public static class AddEntity2ModelSpaceTool
    {
        /// <summary>
        /// 由起点、长度和角度画直线到模型空间
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="startPoint">起点</param>
        /// <param name="length">长度</param>
        /// <param name="degree">角度值</param>
        public static void AddLine(Database db, Point3d startPoint, double length, double degree)
        {
            // Example: degree 90 and length 10 from (0,0,5) give an end point of about (0,10,5); Z
            // is carried over, so the line stays at the start point's height.
            double angle = BaseTool.degree2radian(degree);
            Point3d endPoint = new Point3d(startPoint.X + length * Math.Cos(angle), startPoint.Y + length * Math.Sin(angle), startPoint.Z);
            Add(db, new Line(startPoint, endPoint));
        }

        /// <summary>
        /// 把实体添加到模型空间
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="entities">实体</param>
        public static void Add(Database db, params Entity[] entities)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                foreach (Entity entity in entities)
                {
                    // Each entity is appended and then registered with the transaction; the commit
                    // after the loop writes them all together.
                    btr.AppendEntity(entity);
                    trans.AddNewlyCreatedDBObject(entity, true);
                }
                trans.Commit();
            }
        }
    }
}
