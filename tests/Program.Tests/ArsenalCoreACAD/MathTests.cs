using System;
using System.Collections.Generic;
using System.Linq;
using P = System.Windows.Point;
using Autodesk.AutoCAD.Geometry;
using ArsenalCoreACAD.Utils;
using PrideVex.Utils;
using Xunit;
using static PrideVex.Utils.ArseMath;

namespace Program.Tests.ArsenalCoreACAD
{
    public class MathTests
    {
        static MathLine Square(double x, double y, double side) => new MathLine(new List<P>
            { new P(x, y), new P(x + side, y), new P(x + side, y + side), new P(x, y + side) }, true);

        [Fact]
        public void IntersectionsAnglesAndPointsAlongASegment()
        {
            var cross = new IntersectionTwoLines(new P(0, 0), new P(2, 0), new P(1, -1), new P(1, 1));
            Assert.True(cross.RealIntersection);
            Assert.Equal(new P(1, 0), cross.IntersectionPoint);
            Assert.False(new IntersectionTwoLines(new P(0, 0), new P(2, 0), new P(3, -1), new P(3, 1)).RealIntersection);
            var hits = new IntersectionLines(new List<P> { new P(0, 0), new P(2, 0) }, new P(3, -1), new P(3, 1));
            Assert.Equal(new P(3, 0), Assert.Single(hits.IntersectionPoints));
            var calc = PointCalc(new P(0, 0), new P(3, 4), 10);
            Assert.Equal(6, calc.X, 9);
            Assert.Equal(8, calc.Y, 9);
            Assert.Equal(Math.PI / 2, Angle2D(new P(1, 0), new P(0, 1)), 9);
            Assert.Equal(-Math.PI / 2, Angle2D(new P(0, 1), new P(1, 0)), 9);
            var seg = new MathSegment(new P(0, 0), new P(1, 0));
            Assert.True(seg.IsOver(new P(0.5, 0)));
            Assert.False(seg.IsOver(new P(2, 0)));
        }

        [Fact]
        public void LinePositionsAreMeasuredAlongTheSegments()
        {
            // The last segment lies on the first segment's line, beyond its end.
            var pts = new[] { (0, 0), (1, 0), (1, 1), (3, 1), (3, 0), (5, 0) }.Select(p => new P(p.Item1, p.Item2)).ToList();
            var line = new MathLine(pts, false);
            Assert.Equal(7, line.Length, 9);
            Assert.Equal(6, line.LengthAt(new P(4, 0)), 9);
            Assert.Same(line.Segments.Last(), line.SegmentAt(new P(4, 0)));
            Assert.Equal(new P(2, 1), line.PointAt(3));
            Assert.Same(line.Segments[2], line.SegmentAt(3.5));
            Assert.Equal(pts, line.Points);
            var sq = Square(0, 0, 2);
            Assert.True(sq.PointIsInside(new P(1, 1)));
            Assert.False(sq.PointIsInside(new P(3, 1)));
        }

        [Fact]
        public void ClosedOutlineRestartsAtAnyPointOfIt()
        {
            var moved = ChangeStartPt(Square(0, 0, 2), new P(2, 1));
            Assert.Equal(new P(2, 1), moved.StartPt);
            Assert.Equal(8, moved.Length, 9);
            Assert.True(moved.IsClosed);
            var same = ChangeStartPt(Square(0, 0, 2), new P(0, 0));
            Assert.Equal(new P(0, 0), same.StartPt);
            Assert.Equal(8, same.Length, 9);
            var open = new MathLine(new List<P> { new P(0, 0), new P(4, 0) }, false);
            var pieces = open.SplitLine(new List<P> { new P(1, 0), new P(3, 0) });
            Assert.Equal(new[] { 1.0, 2.0, 1.0 }, pieces.Select(p => p.Length));
        }

        [Fact]
        public void UnionOfOutlinesIsTheirOuterBoundary()
        {
            var union = Assert.Single(Square(0, 0, 2).GetUnion(Square(1, 1, 2)));
            Assert.Equal(12, union.Length, 9);
            Assert.DoesNotContain(new P(1, 1), union.Points);
            Assert.Contains(new P(3, 3), union.Points);
            var nested = Assert.Single(Square(0, 0, 4).GetUnion(Square(1, 1, 1)));
            Assert.Equal(16, nested.Length, 9);
            Assert.Equal(2, Square(0, 0, 1).GetUnion(Square(5, 5, 1)).Count);
        }

        [Fact]
        public void VectorAndPointHelpers()
        {
            Assert.Equal(0, Vector3d.XAxis.AngleClockWise(), 9);
            Assert.Equal(Math.PI / 2, (-Vector3d.YAxis).AngleClockWise(), 9);
            Assert.Equal(Math.PI, (-Vector3d.XAxis).AngleClockWise(), 9);
            Assert.Equal(3 * Math.PI / 2, Vector3d.YAxis.AngleClockWise(), 9);
            Assert.Equal(7 * Math.PI / 4, new Vector3d(1, 1, 0).AngleClockWise(), 9);
            Assert.Equal(3 * Math.PI / 2, Vector3d.YAxis.AngleClockWise(Vector3d.XAxis), 9);
            var pts = new List<Point3d> { new Point3d(5, 0, 0), new Point3d(1, 1, 0), new Point3d(1, -1, 0) };
            Assert.Equal(new Point3d(1, 1, 0), new Point3d(0, 0, 0).Nearest(pts));
            Assert.Equal(new Point3d(2, 3, 4), new Point3d(1, 1, 1).Add(1, 2, 3));
            Assert.Equal(new Point2d(1, 2), new Point3d(1, 2, 3).Get2D());
            Assert.Equal(new P(1, 2), new Point3d(1, 2, 3).GetPoint());
        }
    }
}
