// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): value types with real math, for building and testing without AutoCAD.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Distances below which two points (EqualPoint) or two vectors (EqualVector) count as equal.</summary>
    public class Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }

        public double EqualVector { get; }
        public double EqualPoint { get; }

        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
    }

    /// <summary>A vector in the plane.</summary>
    public struct Vector2d : IEquatable<Vector2d>
    {
        public Vector2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y);
        /// <summary>Angle from +X, counter-clockwise, in [0, 2π).</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(Y, X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        /// <summary>Unsigned angle between the two vectors, in [0, π].</summary>
        public double GetAngleTo(Vector2d v) => Math.Atan2(Math.Abs(X * v.Y - Y * v.X), DotProduct(v));
        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public Vector2d GetNormal() => Length == 0 ? this : this / Length;
        /// <summary>This vector turned 90° counter-clockwise.</summary>
        public Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);
        public Vector2d MultiplyBy(double d) => this * d;
        public Vector2d DivideBy(double d) => this / d;
        public Vector2d Negate() => -this;
        public bool IsEqualTo(Vector2d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector2d v, Tolerance tol) => (this - v).Length <= tol.EqualVector;

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static Vector2d operator *(Vector2d a, double d) => new Vector2d(a.X * d, a.Y * d);
        public static Vector2d operator *(double d, Vector2d a) => a * d;
        public static Vector2d operator /(Vector2d a, double d) => new Vector2d(a.X / d, a.Y / d);
        public static bool operator ==(Vector2d a, Vector2d b) => a.Equals(b);
        public static bool operator !=(Vector2d a, Vector2d b) => !a.Equals(b);

        public bool Equals(Vector2d v) => X == v.X && Y == v.Y;
        public override bool Equals(object obj) => obj is Vector2d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:R},{1:R})", X, Y);
    }

    /// <summary>A vector in space.</summary>
    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(LengthSqrd);
        public double LengthSqrd => X * X + Y * Y + Z * Z;
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        /// <summary>Unsigned angle between the two vectors, in [0, π].</summary>
        public double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        /// <summary>Angle from this vector to v, counter-clockwise seen from the tip of refAxis, in [0, 2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d refAxis)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(refAxis) < 0 ? 2 * Math.PI - a : a;
        }
        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public Vector3d GetNormal() => Length == 0 ? this : this / Length;
        /// <summary>
        /// A unit vector perpendicular to this one: ZAxis × this, so a vector in the XY plane is turned
        /// 90° counter-clockwise (X gives Y, Y gives -X); a vector close to Z uses YAxis × this.
        /// </summary>
        public Vector3d GetPerpendicularVector()
            => (Math.Abs(X) < 1.0 / 64 && Math.Abs(Y) < 1.0 / 64 ? YAxis : ZAxis).CrossProduct(this).GetNormal();
        public Vector3d MultiplyBy(double d) => this * d;
        public Vector3d DivideBy(double d) => this / d;
        public Vector3d Negate() => -this;
        public Vector3d Add(Vector3d v) => this + v;
        public Vector3d Subtract(Vector3d v) => this - v;

        /// <summary>Applies the matrix's linear part (no translation).</summary>
        public Vector3d TransformBy(Matrix3d m) => new Vector3d(
            m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
            m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
            m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        /// <summary>Rotates counter-clockwise (right-hand rule) by angle radians about axis.</summary>
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector3d v, Tolerance tol) => (this - v).Length <= tol.EqualVector;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.X * d, a.Y * d, a.Z * d);
        public static Vector3d operator *(double d, Vector3d a) => a * d;
        public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.X / d, a.Y / d, a.Z / d);
        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);

        public bool Equals(Vector3d v) => X == v.X && Y == v.Y && Z == v.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:R},{1:R},{2:R})", X, Y, Z);
    }
}
