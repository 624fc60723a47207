// Stand-in for AutoCAD's .NET API: geometry structs (Autodesk.AutoCAD.Geometry).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// 三维点
    /// </summary>
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int i]
        {
            get { return i == 0 ? X : i == 1 ? Y : i == 2 ? Z : throw new IndexOutOfRangeException(); }
        }

        public static Point3d Origin
        {
            get { return new Point3d(0, 0, 0); }
        }

        public double DistanceTo(Point3d point)
        {
            return (point - this).Length;
        }

        public Vector3d GetVectorTo(Point3d point)
        {
            return point - this;
        }

        public Point3d TransformBy(Matrix3d m)
        {
            return m.Apply(X, Y, Z, 1);
        }

        public bool Equals(Point3d point)
        {
            // Coordinates are compared exactly in this stub, so == and != can tell apart points
            // that AutoCAD's operators treat as equal because AutoCAD compares them within the
            // global tolerance.
            return X == point.X && Y == point.Y && Z == point.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d && Equals((Point3d)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 17);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !a.Equals(b);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }
    }

    /// <summary>
    /// 二维点
    /// </summary>
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public Vector2d GetVectorTo(Point2d point)
        {
            return point - this;
        }

        public static Vector2d operator -(Point2d a, Point2d b)
        {
            return new Vector2d(a.X - b.X, a.Y - b.Y);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
        }
    }

    /// <summary>
    /// 三维向量
    /// </summary>
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d ZAxis
        {
            get { return new Vector3d(0, 0, 1); }
        }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// 两向量的夹角（0 到 π）
        /// </summary>
        public double GetAngleTo(Vector3d vector)
        {
            double d = (X * vector.X + Y * vector.Y + Z * vector.Z) / (Length * vector.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, d)));
        }

        public Vector3d TransformBy(Matrix3d m)
        {
            Point3d p = m.Apply(X, Y, Z, 0);
            return new Vector3d(p.X, p.Y, p.Z);
        }

        internal Vector3d Cross(Vector3d v)
        {
            return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        internal Vector3d Unit()
        {
            double l = Length;
            return new Vector3d(X / l, Y / l, Z / l);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }
    }

    /// <summary>
    /// 二维向量
    /// </summary>
    public struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }

        /// <summary>
        /// 与 X 轴的夹角，范围 [0, 2π)
        /// </summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(Y, X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        /// <summary>
        /// 两向量的夹角（0 到 π）
        /// </summary>
        public double GetAngleTo(Vector2d vector)
        {
            double d = (X * vector.X + Y * vector.Y) / (Length * vector.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, d)));
        }
    }

    /// <summary>
    /// 三维比例
    /// </summary>
    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>
    /// 4×4 变换矩阵（行主序，点为列向量）
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] m;

        private Matrix3d(double[] values)
        {
            m = values;
        }

        private double[] M
        {
            get { return m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; }
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(null); }
        }

        public static Matrix3d Displacement(Vector3d vector)
        {
            return new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });
        }

        public static Matrix3d Scaling(double scaleAll, Point3d center)
        {
            double s = scaleAll;
            return new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });
        }

        internal static Matrix3d Scaling(Scale3d f)
        {
            return new Matrix3d(new double[] { f.X, 0, 0, 0, 0, f.Y, 0, 0, 0, 0, f.Z, 0, 0, 0, 0, 1 });
        }

        /// <summary>
        /// 绕过 center 的 axis 轴旋转 angle 弧度
        /// </summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.Unit();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Matrix3d r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1
            });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }

        /// <summary>
        /// 以法向量定义的平面到世界坐标的变换（任意轴算法）
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d n = normal.Unit();
            Vector3d ax = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? new Vector3d(0, 1, 0) : Vector3d.ZAxis).Cross(n).Unit();
            Vector3d ay = n.Cross(ax).Unit();
            return new Matrix3d(new double[] { ax.X, ay.X, n.X, 0, ax.Y, ay.Y, n.Y, 0, ax.Z, ay.Z, n.Z, 0, 0, 0, 0, 1 });
        }

        /// <summary>
        /// 逆矩阵（仿射变换）
        /// </summary>
        public Matrix3d Inverse()
        {
            double[] a = M;
            double det = a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
            double[] r = new double[16];
            r[0] = (a[5] * a[10] - a[6] * a[9]) / det;
            r[1] = (a[2] * a[9] - a[1] * a[10]) / det;
            r[2] = (a[1] * a[6] - a[2] * a[5]) / det;
            r[4] = (a[6] * a[8] - a[4] * a[10]) / det;
            r[5] = (a[0] * a[10] - a[2] * a[8]) / det;
            r[6] = (a[2] * a[4] - a[0] * a[6]) / det;
            r[8] = (a[4] * a[9] - a[5] * a[8]) / det;
            r[9] = (a[1] * a[8] - a[0] * a[9]) / det;
            r[10] = (a[0] * a[5] - a[1] * a[4]) / det;
            for (int i = 0; i < 3; i++)
            {
                r[i * 4 + 3] = -(r[i * 4] * a[3] + r[i * 4 + 1] * a[7] + r[i * 4 + 2] * a[11]);
            }
            r[15] = 1;
            return new Matrix3d(r);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.M, y = b.M, r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
                    }
                }
            }
            return new Matrix3d(r);
        }

        internal Point3d Apply(double x, double y, double z, double w)
        {
            double[] a = M;
            return new Point3d(a[0] * x + a[1] * y + a[2] * z + a[3] * w, a[4] * x + a[5] * y + a[6] * z + a[7] * w, a[8] * x + a[9] * y + a[10] * z + a[11] * w);
        }
    }

    /// <summary>
    /// 三维点集合
    /// </summary>
    public class Point3dCollection : List<Point3d>
    {
    }

    /// <summary>
    /// 二维点集合
    /// </summary>
    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection()
        {
        }

        public Point2dCollection(Point2d[] points) : base(points)
        {
        }
    }

    /// <summary>
    /// 过三点的二维圆弧
    /// </summary>
    public class CircularArc2d
    {
        public CircularArc2d(Point2d startPoint, Point2d point, Point2d endPoint)
        {
            double ax = startPoint.X, ay = startPoint.Y, bx = point.X, by = point.Y, cx = endPoint.X, cy = endPoint.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            double ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
            double uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
            Center = new Point2d(ux, uy);
            Radius = (startPoint - Center).Length;
        }

        public Point2d Center { get; }
        public double Radius { get; }
    }
}
