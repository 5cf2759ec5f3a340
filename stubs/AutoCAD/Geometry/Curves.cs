// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): value types with real math, for building and testing without AutoCAD.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Base of the 3D geometric entities; holds no unmanaged resource here.</summary>
    public abstract class Entity3d : IDisposable
    {
        public void Dispose() { }
    }

    public abstract class Curve3d : Entity3d
    {
        public abstract PointOnCurve3d GetClosestPointTo(Point3d point);
    }

    /// <summary>A point found on a curve.</summary>
    public class PointOnCurve3d
    {
        public PointOnCurve3d(Curve3d curve, Point3d point) { Curve = curve; Point = point; }

        public Curve3d Curve { get; }
        public Point3d Point { get; }
    }

    public class LineSegment3d : Curve3d
    {
        public LineSegment3d(Point3d startPoint, Point3d endPoint) { StartPoint = startPoint; EndPoint = endPoint; }

        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public Point3d MidPoint => StartPoint + (EndPoint - StartPoint) / 2;
        public double Length => StartPoint.DistanceTo(EndPoint);

        /// <summary>The foot of the perpendicular from point, clamped to the segment's ends.</summary>
        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            Vector3d d = EndPoint - StartPoint;
            double len2 = d.LengthSqrd;
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, (point - StartPoint).DotProduct(d) / len2));
            return new PointOnCurve3d(this, StartPoint + d * t);
        }
    }

    public abstract class Curve2d
    {
        public abstract Point2d StartPoint { get; }
        public abstract Point2d EndPoint { get; }
    }

    public class LineSegment2d : Curve2d
    {
        private readonly Point2d _start, _end;

        public LineSegment2d(Point2d startPoint, Point2d endPoint) { _start = startPoint; _end = endPoint; }

        public override Point2d StartPoint => _start;
        public override Point2d EndPoint => _end;
    }

    /// <summary>
    /// A circular arc. Angles are measured from ReferenceVector, counter-clockwise, or clockwise when
    /// IsClockWise; the arc runs from StartAngle to EndAngle in that sense.
    /// </summary>
    public class CircularArc2d : Curve2d
    {
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
            ReferenceVector = referenceVector.GetNormal();
            IsClockWise = isClockWise;
        }

        /// <summary>The arc through three points, from startPoint through point to endPoint; throws when they are collinear.</summary>
        public CircularArc2d(Point2d startPoint, Point2d point, Point2d endPoint)
        {
            double ax = startPoint.X, ay = startPoint.Y, bx = point.X, by = point.Y, cx = endPoint.X, cy = endPoint.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (d == 0) throw new ArgumentException("The three points are collinear.");
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            Center = new Point2d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d,
                                 (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d);
            Radius = Center.GetDistanceTo(startPoint);
            ReferenceVector = Vector2d.XAxis;
            IsClockWise = d < 0;
            StartAngle = AngleOf(startPoint);
            EndAngle = AngleOf(endPoint);
            if (EndAngle < StartAngle) EndAngle += 2 * Math.PI;
        }

        public Point2d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public Vector2d ReferenceVector { get; }
        public bool IsClockWise { get; }

        public override Point2d StartPoint => PointAt(StartAngle);
        public override Point2d EndPoint => PointAt(EndAngle);

        private Point2d PointAt(double angle)
        {
            double a = ReferenceVector.Angle + (IsClockWise ? -angle : angle);
            return Center + new Vector2d(Math.Cos(a), Math.Sin(a)) * Radius;
        }

        private double AngleOf(Point2d p)
        {
            double a = (p - Center).Angle - ReferenceVector.Angle;
            if (IsClockWise) a = -a;
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
