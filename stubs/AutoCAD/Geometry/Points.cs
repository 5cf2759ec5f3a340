// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): value types with real math, for building and testing without AutoCAD.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A point in the plane.</summary>
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public static Point2d Origin => new Point2d(0, 0);

        public double GetDistanceTo(Point2d p) => (this - p).Length;
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public Vector2d GetAsVector() => new Vector2d(X, Y);
        public Point2d Add(Vector2d v) => this + v;
        public Point2d Subtract(Vector2d v) => this - v;
        public Point2d MultiplyBy(double d) => new Point2d(X * d, Y * d);
        public Point2d DivideBy(double d) => new Point2d(X / d, Y / d);
        public bool IsEqualTo(Point2d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point2d p, Tolerance tol) => GetDistanceTo(p) <= tol.EqualPoint;

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);

        public bool Equals(Point2d p) => X == p.X && Y == p.Y;
        public override bool Equals(object obj) => obj is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        /// <summary>"(x,y)" in the invariant culture.</summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:R},{1:R})", X, Y);
    }

    /// <summary>A point in space.</summary>
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d p) => (this - p).Length;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d Add(Vector3d v) => this + v;
        public Point3d Subtract(Vector3d v) => this - v;
        public Point3d MultiplyBy(double d) => new Point3d(X * d, Y * d, Z * d);
        public Point3d DivideBy(double d) => new Point3d(X / d, Y / d, Z / d);

        /// <summary>Applies the matrix to the point, translation included (p' = M·p).</summary>
        public Point3d TransformBy(Matrix3d m)
        {
            double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3];
            double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3];
            double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3];
            double w = m[3, 0] * X + m[3, 1] * Y + m[3, 2] * Z + m[3, 3];
            return w == 1 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        /// <summary>Rotates counter-clockwise (right-hand rule) by angle radians about axis through center.</summary>
        public Point3d RotateBy(double angle, Vector3d axis, Point3d center) => TransformBy(Matrix3d.Rotation(angle, axis, center));
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point3d p, Tolerance tol) => DistanceTo(p) <= tol.EqualPoint;

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public bool Equals(Point3d p) => X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        /// <summary>"(x,y,z)" in the invariant culture.</summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:R},{1:R},{2:R})", X, Y, Z);
    }
}
