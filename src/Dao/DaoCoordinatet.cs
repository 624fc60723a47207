/*
 * Reads survey coordinates from the Coordinate table and copies them onto matching pipe points.
 * The table's X and Y columns are the reverse of the entity and pipe point fields, so both queries
 * swap them.
 */
using System.Collections.Generic;
using Com.Entity;
using DaoFactory.BasicData;

namespace DaoFactory
{
    /// <summary>
    /// 测量坐标表（Coordinate：SurNum、X、Y、Surf_H）的读写；表中X为图上X，Y为图上Y，
    /// 与测量坐标实体和管点的X（纵坐标）、Y（横坐标）相反
    /// </summary>
    public class DaoCoordinatet
    {
        /// <summary>
        /// 测点号没有对应管点（管点的测点号）的测量坐标
        /// </summary>
        public List<EntCoordinate> ReaderCoordinateNoPoint()
        {
            // The IS NOT NULL filter is needed because, with a null in the subquery, NOT IN would
            // match no rows.
            return DaoDataTable.Read<EntCoordinate>("SELECT SurNum AS MeasureNum, Y AS X, X AS Y, Surf_H AS H FROM Coordinate "
                + "WHERE SurNum NOT IN (SELECT MeasureNum FROM PipePoint WHERE MeasureNum IS NOT NULL)");
        }

        /// <summary>
        /// 把测量坐标的X、Y、高程写入测点号相同的管点
        /// </summary>
        public void CoordinatetDataToPointTable()
        {
            // The WHERE clause leaves points that have no matching survey number unchanged, so the
            // subqueries cannot set their X, Y and Z to null.
            DaoConnection.Execute("UPDATE PipePoint SET X = (SELECT Y FROM Coordinate WHERE SurNum = PipePoint.MeasureNum), "
                + "Y = (SELECT X FROM Coordinate WHERE SurNum = PipePoint.MeasureNum), "
                + "Z = (SELECT Surf_H FROM Coordinate WHERE SurNum = PipePoint.MeasureNum) "
                + "WHERE MeasureNum IN (SELECT SurNum FROM Coordinate)");
        }
    }
}
