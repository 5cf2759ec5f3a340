// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices extents): value types with real math, for building and testing without AutoCAD.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An axis-aligned rectangle; the constructor orders the corners.</summary>
    public struct Extents2d
    {
        public Extents2d(Point2d a, Point2d b)
        {
            MinPoint = new Point2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
            MaxPoint = new Point2d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        public Extents2d(double minX, double minY, double maxX, double maxY) : this(new Point2d(minX, minY), new Point2d(maxX, maxY)) { }

        public Point2d MinPoint { get; private set; }
        public Point2d MaxPoint { get; private set; }

        public void AddPoint(Point2d p) => this = new Extents2d(
            new Point2d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y)),
            new Point2d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y)));

        public void AddExtents(Extents2d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    /// <summary>An axis-aligned box; the constructor orders the corners.</summary>
    public struct Extents3d
    {
        public Extents3d(Point3d a, Point3d b)
        {
            MinPoint = new Point3d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
            MaxPoint = new Point3d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddPoint(Point3d p) => this = new Extents3d(
            new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z)),
            new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z)));

        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }

        /// <summary>Becomes the box around the eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d lo = MinPoint, hi = MaxPoint;
            this = new Extents3d(lo.TransformBy(m), lo.TransformBy(m));
            for (int i = 1; i < 8; i++)
                AddPoint(new Point3d((i & 1) == 0 ? lo.X : hi.X, (i & 2) == 0 ? lo.Y : hi.Y, (i & 4) == 0 ? lo.Z : hi.Z).TransformBy(m));
        }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }
}
