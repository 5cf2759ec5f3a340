// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): value types with real math, for building and testing without AutoCAD.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// A 4×4 transform acting on column vectors (p' = M·p), translation in the last column.
    /// a * b applies b first, then a. default(Matrix3d) is the identity.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] _m; // row-major; null means identity

        /// <summary>The 16 elements, row by row.</summary>
        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("Matrix3d needs 16 elements.", nameof(data));
            _m = (double[])data.Clone();
        }

        public double this[int row, int column] => _m == null ? (row == column ? 1 : 0) : _m[row * 4 + column];

        public static Matrix3d Identity => new Matrix3d();

        public double[] ToArray() => _m == null ? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } : (double[])_m.Clone();

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[]
        {
            1, 0, 0, v.X,
            0, 1, 0, v.Y,
            0, 0, 1, v.Z,
            0, 0, 0, 1
        });

        public static Matrix3d Scaling(double s, Point3d center) => new Matrix3d(new double[]
        {
            s, 0, 0, center.X * (1 - s),
            0, s, 0, center.Y * (1 - s),
            0, 0, s, center.Z * (1 - s),
            0, 0, 0, 1
        });

        /// <summary>Counter-clockwise (right-hand rule) rotation by angle radians about axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new Matrix3d(new double[]
            {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1
            });
            Vector3d o = center.GetAsVector();
            return Displacement(o) * r * Displacement(-o);
        }

        /// <summary>Reflection through the plane.</summary>
        public static Matrix3d Mirroring(Plane plane)
        {
            Vector3d n = plane.Normal;
            double d = plane.PointOnPlane.GetAsVector().DotProduct(n);
            return new Matrix3d(new double[]
            {
                1 - 2 * n.X * n.X, -2 * n.X * n.Y,    -2 * n.X * n.Z,    2 * d * n.X,
                -2 * n.Y * n.X,    1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z,    2 * d * n.Y,
                -2 * n.Z * n.X,    -2 * n.Z * n.Y,    1 - 2 * n.Z * n.Z, 2 * d * n.Z,
                0, 0, 0, 1
            });
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }

        public override string ToString()
            => "(" + string.Join(",", ToArray().Select(d => d.ToString("R", CultureInfo.InvariantCulture))) + ")";
    }

    /// <summary>An infinite plane through a point, with a unit normal.</summary>
    public class Plane
    {
        /// <summary>The XY plane through the origin.</summary>
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }

        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
    }
}
