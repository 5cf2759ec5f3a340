// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): value types with real math, for building and testing without AutoCAD.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A list whose Add returns the index of the added item.</summary>
    public abstract class GeCollection<T> : List<T>
    {
        protected GeCollection() { }
        protected GeCollection(IEnumerable<T> items) : base(items) { }

        public new int Add(T item)
        {
            base.Add(item);
            return Count - 1;
        }
    }

    public class Point2dCollection : GeCollection<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] points) : base(points) { }
    }

    public class Point3dCollection : GeCollection<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(points) { }
    }

    public class DoubleCollection : GeCollection<double>
    {
        public DoubleCollection() { }
        public DoubleCollection(double[] values) : base(values) { }
    }

    public class IntegerCollection : GeCollection<int>
    {
        public IntegerCollection() { }
        public IntegerCollection(int[] values) : base(values) { }
    }

    public class Curve2dCollection : GeCollection<Curve2d>
    {
        public Curve2dCollection() { }
        public Curve2dCollection(Curve2d[] curves) : base(curves) { }
    }
}
