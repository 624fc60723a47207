/*
 * Reads and writes rows of the PipePline table through the DaoDataTable and DaoConnection helpers.
 * Every read starts from DaoDataTable.SelectPipePline, which uses the alias l, and appends a WHERE
 * clause and ORDER BY l.Id, so lists come back in Id order. Writes match a segment either by Id
 * alone or by its start number, end number and Id together. The label-position writers match by
 * start and end numbers only. The list-based methods do their per-row work inside
 * DaoConnection.Batch and return what the lambda returns.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.BasicData;

namespace DaoFactory.DaoPipe
{
    /// <summary>
    /// 管线段表的读写（点号比较不区分大小写）；读出的起止点探查方法和备注取自同号的管点
    /// </summary>
    public class DaoPipePline
    {
        #region 添加
        /// <summary>
        /// 添加一条管线段，返回新管线段的Id
        /// </summary>
        public long AddData(EntPipePline pline)
        {
            return DaoDataTable.Insert(DaoDataTable.PipePline, DaoDataTable.PipePlineColumns, pline);
        }

        /// <summary>
        /// 成批添加管线段（各得新的Id），返回添加的条数
        /// </summary>
        public int AddData(List<EntPipePline> plines)
        {
            // Each segment is inserted on its own. The result is the list count, not a row count
            // reported by the database, so an empty list returns 0.
            return DaoConnection.Batch(() =>
            {
                plines.ForEach(b => DaoDataTable.Insert(DaoDataTable.PipePline, DaoDataTable.PipePlineColumns, b));
                return plines.Count;
            });
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除Id为id的管线段
        /// </summary>
        public bool DeleteData(long id)
        {
            return DaoConnection.Execute("DELETE FROM PipePline WHERE Id = @p0", id) > 0;
        }

        /// <summary>
        /// 删除起点号、终点号和Id都相符的管线段
        /// </summary>
        public bool DeleteData(string benExpNum, string endExpNum, long id)
        {
            // Because the numbers must match as well as the Id, an Id whose row has since been
            // renumbered deletes nothing and returns false.
            return DaoConnection.Execute("DELETE FROM PipePline WHERE BenExpNum = @p0 AND EndExpNum = @p1 AND Id = @p2", benExpNum, endExpNum, id) > 0;
        }
        #endregion

        #region 查询
        /// <summary>
        /// 全部管线段
        /// </summary>
        public List<EntPipePline> GetData()
        {
            return DaoDataTable.Read<EntPipePline>(DaoDataTable.SelectPipePline + " ORDER BY l.Id");
        }

        /// <summary>
        /// 存有起点排水扯旗位置的管线段
        /// </summary>
        public List<EntPipePline> GetDataFromBenPsCheQi()
        {
            // Both coordinates must be non-null, so a row with only one of them set is left out.
            return DaoDataTable.Read<EntPipePline>(DaoDataTable.SelectPipePline + " WHERE l.PsCheQiBenX IS NOT NULL AND l.PsCheQiBenY IS NOT NULL ORDER BY l.Id");
        }

        /// <summary>
        /// 存有终点排水扯旗位置的管线段
        /// </summary>
        public List<EntPipePline> GetDataFromEndPsCheQi()
        {
            return DaoDataTable.Read<EntPipePline>(DaoDataTable.SelectPipePline + " WHERE l.PsCheQiEndX IS NOT NULL AND l.PsCheQiEndY IS NOT NULL ORDER BY l.Id");
        }

        /// <summary>
        /// 以该点号为起点或终点的管线段
        /// </summary>
        public List<EntPipePline> GetPipePlineDataFromExpNum(string expNum)
        {
            // The single parameter @p0 is used for both ends, so one argument matches either end.
            // A segment whose two ends carry this number appears once.
            return DaoDataTable.Read<EntPipePline>(DaoDataTable.SelectPipePline + " WHERE l.BenExpNum = @p0 OR l.EndExpNum = @p0 ORDER BY l.Id", expNum);
        }

        /// <summary>
        /// 是否已有连接这两个点号的管线段（不论方向）
        /// </summary>
        public bool HavePipePline(EntPipePline pline)
        {
            // Both directions are checked: if A→B is stored, a new B→A also counts as existing.
            // Only the two numbers are compared, so the Id and other fields play no part.
            return (long)DaoConnection.Scalar("SELECT COUNT(*) FROM PipePline WHERE (BenExpNum = @p0 AND EndExpNum = @p1) OR (BenExpNum = @p1 AND EndExpNum = @p0)",
                pline.BenExpNum, pline.EndExpNum) > 0;
        }
        #endregion

        #region 修改
        /// <summary>
        /// 用pline的全部属性修改起点号、终点号、Id都相符的管线段（可改点号）
        /// </summary>
        public bool ModifyData(EntPipePline pline, string oldBenExpNum, string oldEndExpNum, long id)
        {
            // The WHERE clause uses the old numbers while SET takes pline's values, which is what
            // lets the numbers change. Callers must pass the numbers as stored, not pline's new
            // ones.
            return DaoDataTable.Update(DaoDataTable.PipePline, DaoDataTable.PipePlineColumns, pline, "BenExpNum = @p0 AND EndExpNum = @p1 AND Id = @p2", oldBenExpNum, oldEndExpNum, id) > 0;
        }

        /// <summary>
        /// 按Id成批修改管线段的全部属性，返回修改的行数
        /// </summary>
        public int ModifyData(List<EntPipePline> plines)
        {
            // Matches by Id only, so each item must carry the Id it was read with. The result is
            // the sum of the rows each update reports.
            return DaoConnection.Batch(() => plines.Sum(b => DaoDataTable.Update(DaoDataTable.PipePline, DaoDataTable.PipePlineColumns, b, "Id = @p0", b.Id)));
        }

        /// <summary>
        /// 修改管线段的一个字段（字段标签如“管线状态”，或字段名），返回修改的行数
        /// </summary>
        public int ModifyPipePlineValue(string field, object value, string benExpNum, string endExpNum, long id)
        {
            // The field passes through the PipePlineLabels mapping into a column name that goes
            // into the SQL text. Only the value is sent as a parameter.
            return DaoConnection.Execute("UPDATE PipePline SET " + DaoDataTable.LabelToColumn(DaoDataTable.PipePlineLabels, field)
                + " = @p0 WHERE BenExpNum = @p1 AND EndExpNum = @p2 AND Id = @p3", value, benExpNum, endExpNum, id);
        }
        #endregion

        #region 标注位置
        /// <summary>
        /// 按起止点号写入起点排水扯旗的位置和方向，返回修改的行数
        /// </summary>
        public int UpdateBenPsCheQiCoordinateAndDirection(List<EntPipePline> plines)
        {
            return UpdateByExpNums(plines, "PsCheQiBenX", "PsCheQiBenY", "PsCheQiBenDirection");
        }

        /// <summary>
        /// 按起止点号写入终点排水扯旗的位置和方向，返回修改的行数
        /// </summary>
        public int UpdateEndPsCheQiCoordinateAndDirection(List<EntPipePline> plines)
        {
            return UpdateByExpNums(plines, "PsCheQiEndX", "PsCheQiEndY", "PsCheQiEndDirection");
        }

        /// <summary>
        /// 按起止点号写入管线注记的位置（为null时清除），返回修改的行数
        /// </summary>
        public int UpdatePipePlineNoteCoordinate(List<EntPipePline> plines)
        {
            return UpdateByExpNums(plines, "NoteX", "NoteY");
        }

        /// <summary>
        /// 在一个事务中按起止点号写入各管线段的这些字段
        /// </summary>
        private int UpdateByExpNums(List<EntPipePline> plines, params string[] columns)
        {
            // Only the named columns are written. Matching by the number pair means every stored
            // A→B segment gets the values, and if the list holds A→B twice the later item wins. A
            // segment stored as B→A is not touched.
            return DaoConnection.Batch(() => plines.Sum(b => DaoDataTable.Update(DaoDataTable.PipePline, columns, b, "BenExpNum = @p0 AND EndExpNum = @p1", b.BenExpNum, b.EndExpNum)));
        }
        #endregion
    }
}
