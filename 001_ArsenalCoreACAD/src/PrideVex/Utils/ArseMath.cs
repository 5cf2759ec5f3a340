/*
 * Polyline geometry on System.Windows.Point for finding crossings, cutting outlines at points,
 * joining pieces and testing containment. MathSegment holds one directed piece, and MathLine
 * chains segments so that each one normally begins where the previous one ends. Crossings come
 * from IntersectionTwoLines, which feeds MathSegment.IntersectWith and then
 * MathLine.GetIntersections. SplitLine cuts a line at those points, and GetUnion and
 * ArseMath.ChangeStartPt build on SplitLine, JoinLine and PointIsInside. Point equality is exact,
 * so endpoint matching in JoinLine and SplitLine only works when the coordinates are
 * bit-identical.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Arsenal.Core.Utils;

namespace PrideVex.Utils
{
    public static class ArseMath
    {
        /// <summary>
        /// Cuts the closed outline at ptStart; for a closed line SplitLine joins the wrap-around
        /// tail onto the first piece, so that piece runs from ptStart around to ptStart. For
        /// example, A-B-C-D-A split at P on BC gives P-C-D-A-B-P.
        /// </summary>
        public static MathLine ChangeStartPt(MathLine poligon, Point ptStart)
        {
            List<MathLine> list = poligon.SplitLine(new List<Point>()
            {
        ptStart
            });
            MathLine piece = list.First();
            // piece is the same object that is returned, so the reversal and IsClosed show in the
            // result: P-C-D-A-B-P becomes P-B-A-D-C-P.
            piece.Reverse();
            piece.IsClosed = true;
            return list.First();
        }

        /// <summary>
        /// Moves distance units from start toward end, with no clamping to the segment. For
        /// example, (0,0), (3,4) and distance 10 give (6,8), and a negative distance goes backward.
        /// When start equals end, Atan2(0,0) is 0, so the point moves along +X.
        /// </summary>
        public static Point PointCalc(Point start, Point end, double distance)
        {
            double x1 = start.X;
            double y1 = start.Y;
            double x2 = end.X;
            double y2 = end.Y;
            double angle = Math.Atan2(y2 - y1, x2 - x1);
            double x = x1 + distance * Math.Cos(angle);
            double y = y1 + distance * Math.Sin(angle);
            return new Point(x, y);
        }

        public struct IntersectionTwoLines
        {
            public Point IntersectionPoint;
            public double Line1Condition;
            public double Line2Condition;

            public IntersectionTwoLines(
              Point l1Start,
              Point l1End,
              Point l2Start,
              Point l2End)
            {
                double x1 = l1Start.X;
                double y1 = l1Start.Y;
                double x2 = l1End.X;
                double y2 = l1End.Y;
                double x3 = l2Start.X;
                double y3 = l2Start.Y;
                double x4 = l2End.X;
                double y4 = l2End.Y;
                // For parallel lines the shared denominator is zero, so t and u become Infinity or
                // NaN and RealIntersection is false. For example, (0,0)-(2,0) against (1,-1)-(1,1)
                // has denominator 4 and numerator 2, so t = 0.5.
                this.Line1Condition = ((x1 - x3) * (y3 - y4) - (y1 - y3) * (x3 - x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
                this.Line2Condition = -(((x1 - x2) * (y1 - y3) - (y1 - y2) * (x1 - x3)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4)));
                double x = x1 + this.Line1Condition * (x2 - x1);
                double y = y1 + this.Line1Condition * (y2 - y1);
                this.IntersectionPoint = new Point(x, y);
            }

            /// <summary>
            /// The inequalities are strict, so segments that only touch at an endpoint are not
            /// reported as crossing.
            /// </summary>
            public bool RealIntersection => 0.0 < this.Line1Condition && this.Line1Condition < 1.0 && (0.0 < this.Line2Condition && this.Line2Condition < 1.0);
        }

        /// <summary>
        /// Finds where one line (lineStart to lineEnd) crosses a polyline given as points. It can
        /// also extend the polyline's first segment backward, its last segment forward, and the
        /// single line in both directions.
        /// </summary>
        public struct IntersectionLines
        {
            public List<Point> IntersectionPoints;

            public IntersectionLines(
              List<Point> lines,
              Point lineStart,
              Point lineEnd,
              bool extendLine1 = true,
              bool extendLine2 = true)
            {
                this.IntersectionPoints = new List<Point>();
                // Copies the caller's list before removing duplicates, so the argument is left
                // unchanged.
                List<Point> pointList = new List<Point>();
                lines.ForEach(x => pointList.Add(x));
                lines = pointList;
                // Consecutive equal points are removed because a zero-length segment makes the
                // denominator zero; walking backward keeps the indices valid while removing.
                for (int index = lines.Count - 1; index > 0; --index)
                {
                    if (lines[index] == lines[index - 1])
                        lines.RemoveAt(index);
                }
                for (int index = 0; index < lines.Count - 1; ++index)
                {
                    Point point1 = lines[index];
                    Point point2 = lines[index + 1];
                    IntersectionTwoLines intersectionTwoLines = new IntersectionTwoLines(point1, point2, lineStart, lineEnd);
                    if (intersectionTwoLines.RealIntersection)
                    {
                        this.IntersectionPoints.Add(intersectionTwoLines.IntersectionPoint);
                    }
                    else
                    {
                        // Outside (0,1) a crossing still counts if t is in [0,1], which lets
                        // endpoint touches in, or if extension is on and the segment is the first
                        // one (t <= 0) or the last one (t >= 1).
                        bool onLine1 = false;
                        if (0.0 <= intersectionTwoLines.Line1Condition && intersectionTwoLines.Line1Condition <= 1.0)
                            onLine1 = true;
                        else if (extendLine1 && point1 == lines.First() && intersectionTwoLines.Line1Condition <= 0.0)
                            onLine1 = true;
                        else if (extendLine1 && point2 == lines.Last() && intersectionTwoLines.Line1Condition >= 1.0)
                            onLine1 = true;
                        if (onLine1)
                        {
                            // With extendLine2 the single line acts as infinite, so any u is
                            // accepted; otherwise u must lie in [0,1].
                            bool onLine2 = extendLine2;
                            if (0.0 <= intersectionTwoLines.Line2Condition && intersectionTwoLines.Line2Condition <= 1.0)
                                onLine2 = true;
                            if (onLine1 & onLine2)
                                this.IntersectionPoints.Add(intersectionTwoLines.IntersectionPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Signed turn from the direction of pt1 to the direction of pt2, folded into [-π, π]. For
        /// example, directions of 170° and -170° give -340°, which folds to +20° in radians.
        /// </summary>
        public static double Angle2D(Point pt1, Point pt2)
        {
            double startAngle = Math.Atan2(pt1.Y, pt1.X);
            double angle = Math.Atan2(pt2.Y, pt2.X) - startAngle;
            while (angle > Math.PI)
                angle -= 2.0 * Math.PI;
            while (angle < -Math.PI)
                angle += 2.0 * Math.PI;
            return angle;
        }

        /// <summary>
        /// A directed segment whose endpoints can be changed; Clone and Reverse let callers copy
        /// and flip segments.
        /// </summary>
        public class MathSegment
        {
            private Point startPoint;
            private Point endPoint;

            public MathSegment(Point startPt, Point entPt)
            {
                this.StartPt = startPt;
                this.EndPt = entPt;
            }

            public MathSegment Clone() => new MathSegment(this.StartPt, this.EndPt);

            public bool IsOver(Point pt)
            {
                // The point must lie between StartPt and EndPt. The tolerance is 1E-06 in drawing
                // units.
                double distance = this.StartPt.GetDistance(pt);
                return distance <= this.Length + Constants.FUZZ && pt.GetDistance(PointCalc(this.StartPt, this.EndPt, distance)) < Constants.FUZZ;
            }

            /// <summary>
            /// ptResult is always set, even without a real crossing, so callers must check the
            /// return value before using it.
            /// </summary>
            public bool IntersectWith(MathSegment seg, out Point ptResult)
            {
                IntersectionTwoLines intersectionTwoLines = new IntersectionTwoLines(this.StartPt, this.EndPt, seg.StartPt, seg.EndPt);
                ptResult = intersectionTwoLines.IntersectionPoint;
                return intersectionTwoLines.RealIntersection;
            }

            public void Reverse()
            {
                Point startPt = this.StartPt;
                this.StartPt = this.EndPt;
                this.EndPt = startPt;
            }

            public Point StartPt
            {
                get => this.startPoint;
                set => this.startPoint = value;
            }

            public Point EndPt
            {
                get => this.endPoint;
                set => this.endPoint = value;
            }

            public Point MidPt
            {
                get => new Point((this.StartPt.X + this.EndPt.X) / 2.0, (this.StartPt.Y + this.EndPt.Y) / 2.0);
            }

            public double Length => this.StartPt.GetDistance(this.EndPt);

            /// <summary>
            /// The vector points from EndPt back to StartPt, which is why PointAt subtracts it to
            /// move forward.
            /// </summary>
            public Vector Vector => this.StartPt - this.EndPt;
        }

        /// <summary>
        /// An ordered chain of segments, where a closed line carries an explicit closing segment
        /// back to its first point.
        /// </summary>
        public class MathLine
        {
            private string name;
            private List<MathSegment> segments;
            private bool isClosed;
            private int boundaryIndex;

            public MathLine()
            {
                this.Segments = new List<MathSegment>();
                this.IsClosed = false;
            }

            /// <summary>
            /// AddPoint first creates a zero-length segment from the first point to itself and
            /// drops it when the next point arrives, so A, B, C gives A-B and B-C. A closed line
            /// adds the first point again to create C-A.
            /// </summary>
            public MathLine(List<Point> lstPt, bool isClosed)
            {
                this.Segments = new List<MathSegment>();
                foreach (Point newPt in lstPt)
                    this.AddPoint(newPt);
                if (isClosed)
                    this.AddPoint(lstPt.First());
                this.IsClosed = isClosed;
            }

            /// <summary>
            /// Distinct removes exactly equal points that several cutting lines share.
            /// </summary>
            public List<Point> GetIntersections(List<MathLine> lines)
            {
                List<Point> intersections = new List<Point>();
                foreach (MathLine line in lines)
                    intersections.AddRange(this.GetIntersections(line));
                intersections = intersections.Distinct().ToList();
                return intersections;
            }

            /// <summary>
            /// Tests every pair of segments; because RealIntersection is strict, touches at shared
            /// vertices are not returned.
            /// </summary>
            public List<Point> GetIntersections(MathLine line)
            {
                List<Point> intersections = new List<Point>();
                foreach (MathSegment segment1 in this.Segments)
                {
                    foreach (MathSegment segment2 in line.Segments)
                    {
                        Point ptResult;
                        if (segment1.IntersectWith(segment2, out ptResult))
                            intersections.Add(ptResult);
                    }
                }
                return intersections;
            }

            /// <summary>
            /// Walks the segments in order, cutting each one at the split points that lie on it,
            /// nearest to its start first. For example, open (0,0)-(10,0) cut at (4,0) gives pieces
            /// of length 4 and 6. Repeated split points add no extra pieces.
            /// </summary>
            public List<MathLine> SplitLine(List<Point> lstPtIntersection)
            {
                List<MathLine> list = new List<MathLine>();
                // With no split points the list holds this same instance, not a copy.
                if (lstPtIntersection.Count > 0)
                {
                    MathLine line = new MathLine();
                    foreach (MathSegment segment in this.Segments)
                    {
                        List<Point> pointsOnSegment = new List<Point>();
                        foreach (Point item in lstPtIntersection)
                        {
                            if (segment.IsOver(item))
                                pointsOnSegment.Add(item);
                        }
                        if (pointsOnSegment.Count > 0)
                        {
                            pointsOnSegment = pointsOnSegment.OrderBy(X => X.GetDistance(segment.StartPt)).ToList();
                            Point startPt = segment.StartPt;
                            foreach (Point point in pointsOnSegment)
                            {
                                // A split point on the segment start adds no segment but still
                                // closes the current piece; an empty piece is not kept.
                                if (startPt != point)
                                    line.Segments.Add(new MathSegment(startPt, point));
                                if (line.Segments.Count > 0)
                                    list.Add(line);
                                line = new MathLine();
                                startPt = point;
                            }
                            if (startPt != segment.EndPt)
                                line.Segments.Add(new MathSegment(startPt, segment.EndPt));
                        }
                        else
                            line.Segments.Add(segment.Clone());
                    }
                    // For a closed line the final piece continues through the start point, so it
                    // is merged with the first piece instead of being kept as a separate piece.
                    if (this.IsClosed && line.Segments.Count > 0)
                        list.First().JoinLine(line);
                    else
                        list.Add(line);
                }
                else
                    list.Add(this);
                // Iterates over a copy so that zero-length pieces can be removed from list during
                // the loop.
                foreach (MathLine line in list.ToList())
                {
                    if (line.Length == 0.0)
                        list.Remove(line);
                }
                return list;
            }

            /// <summary>
            /// Extends the chain from the previous end point, and a degenerate last segment is
            /// replaced. For example, adding A, B, B, C gives A-B and B-C, because the B-B segment
            /// is dropped when C arrives.
            /// </summary>
            public void AddPoint(Point newPt)
            {
                Point startPt;
                if (this.Segments.Count == 0)
                {
                    startPt = newPt;
                }
                else
                {
                    startPt = this.Segments.Last().EndPt;
                    if (this.Segments.Last().StartPt == this.Segments.Last().EndPt)
                        this.Segments.Remove(this.Segments.Last());
                }
                this.Segments.Add(new MathSegment(startPt, newPt));
            }

            /// <summary>
            /// Cuts this line wherever it crosses line.
            /// </summary>
            public List<MathLine> SplitLine(MathLine line)
            {
                List<Point> lstPtIntersection = this.GetIntersections(line);
                return this.SplitLine(lstPtIntersection);
            }

            /// <summary>
            /// Split points from all cutting lines are pooled without Distinct; duplicates do no
            /// harm because a repeated point produces only an empty piece, which is discarded.
            /// </summary>
            public List<MathLine> SplitLine(List<MathLine> cutingLines)
            {
                List<Point> lstPtIntersection = new List<Point>();
                foreach (MathLine cutingLine in cutingLines)
                    lstPtIntersection.AddRange(this.GetIntersections(cutingLine));
                return this.SplitLine(lstPtIntersection);
            }

            /// <summary>
            /// Builds new reversed clones in reverse order instead of flipping the existing segment
            /// objects, so lists that share those segments are not affected.
            /// </summary>
            public void Reverse()
            {
                List<MathSegment> mathSegmentList = new List<MathSegment>();
                this.Segments.ForEach(X => mathSegmentList.Insert(0, X.Clone()));
                mathSegmentList.ForEach(X => X.Reverse());
                this.Segments = mathSegmentList;
            }

            public List<MathSegment> CloneSegments()
            {
                List<MathSegment> mathSegmentList = new List<MathSegment>();
                this.Segments.ForEach(X => mathSegmentList.Add(X.Clone()));
                return mathSegmentList;
            }

            /// <summary>
            /// Attaches line at whichever endpoints match, checking this start before this end. It
            /// may reverse line in place, and it returns false, leaving both lines unchanged, when
            /// no endpoint matches. For example, this A-B and line C-A give C-A-B.
            /// </summary>
            public bool JoinLine(MathLine line)
            {
                if (this.StartPt == line.StartPt)
                {
                    line.Reverse();
                    List<MathSegment> mathSegmentList = line.CloneSegments();
                    mathSegmentList.AddRange(this.Segments);
                    this.Segments = mathSegmentList;
                }
                else if (this.StartPt == line.EndPt)
                {
                    List<MathSegment> mathSegmentList = line.CloneSegments();
                    mathSegmentList.AddRange(this.Segments);
                    this.Segments = mathSegmentList;
                }
                else if (this.EndPt == line.StartPt)
                {
                    List<MathSegment> mathSegmentList = line.CloneSegments();
                    this.Segments.AddRange(mathSegmentList);
                }
                else
                {
                    if (!(this.EndPt == line.EndPt))
                        return false;
                    line.Reverse();
                    List<MathSegment> mathSegmentList = line.CloneSegments();
                    this.Segments.AddRange(mathSegmentList);
                }
                return true;
            }

            /// <summary>
            /// Keeps the pieces of each outline that lie at least partly outside the other, then
            /// chains the kept pieces together through shared endpoints.
            /// </summary>
            public List<MathLine> GetUnion(MathLine otherLine)
            {
                List<MathLine> mathLineList = new List<MathLine>();
                List<MathLine> thisPieces = this.SplitLine(otherLine);
                List<MathLine> otherPieces = otherLine.SplitLine(this);
                // This branch runs only when this line yields no pieces; in that case whichever
                // line lies fully inside the other is copied.
                if (thisPieces.Count == 0)
                {
                    if (this.Points.All(X => otherLine.PointIsInside(X)))
                        mathLineList.Add(new MathLine(this.Points, this.IsClosed));
                    else if (otherLine.Points.All(X => this.PointIsInside(X)))
                        mathLineList.Add(new MathLine(otherLine.Points, otherLine.IsClosed));
                }
                else
                {
                    foreach (MathLine mathLine in thisPieces)
                    {
                        // A piece is kept if any segment midpoint lies outside the other outline.
                        if (mathLine.Segments.Any(X => !otherLine.PointIsInside(X.MidPt)))
                            mathLineList.Add(mathLine);
                    }
                    foreach (MathLine mathLine in otherPieces)
                    {
                        if (mathLine.Segments.Any(X => !this.PointIsInside(X.MidPt)))
                            mathLineList.Add(mathLine);
                    }
                    // Each remaining piece absorbs every piece it can join; absorbed pieces are
                    // removed, and the Contains check skips pieces already absorbed in an earlier
                    // pass.
                    foreach (MathLine mathLine1 in mathLineList.ToList())
                    {
                        if (mathLineList.Contains(mathLine1))
                        {
                            foreach (MathLine mathLine2 in mathLineList.ToList())
                            {
                                if (mathLine1 != mathLine2)
                                {
                                    mathLine1.IsClosed = true;
                                    if (mathLine1.JoinLine(mathLine2))
                                        mathLineList.Remove(mathLine2);
                                }
                            }
                        }
                    }
                }
                return mathLineList;
            }

            /// <summary>
            /// Sums the signed angles that each segment sweeps as seen from pt. Around a closed
            /// outline the sum is about ±2π for a point inside and about 0 for a point outside, so
            /// π is the threshold. This relies on the closing segment being present.
            /// </summary>
            public bool PointIsInside(Point pt)
            {
                double a2d = 0.0;
                foreach (MathSegment segment in this.Segments)
                {
                    Point pt1 = new Point(segment.StartPt.X - pt.X, segment.StartPt.Y - pt.Y);
                    Point pt2 = new Point(segment.EndPt.X - pt.X, segment.EndPt.Y - pt.Y);
                    a2d += Angle2D(pt1, pt2);
                }
                return Math.Abs(a2d) >= Math.PI;
            }

            /// <summary>
            /// Finds the segment whose cumulative length range [start, end) contains dist and steps
            /// into it. Distances that are negative or at least the total length return the last
            /// end point, and a line with no segments throws.
            /// </summary>
            public Point PointAt(double dist)
            {
                double covered = 0.0;
                foreach (MathSegment segment in this.Segments)
                {
                    double segStart = covered;
                    double segEnd = covered + segment.Length;
                    if (segStart <= dist && dist < segEnd)
                    {
                        double length = dist - segStart;
                        Vector vector = segment.Vector;
                        vector.Normalize();
                        // Because Vector points backward, subtracting the offset moves forward: on
                        // (0,0)-(10,0) with dist 3, the offset is (-3,0), which gives (3,0).
                        Vector offset = vector * length;
                        return segment.StartPt - offset;
                    }
                    covered = segEnd;
                }
                return this.Segments.Last().EndPt;
            }

            /// <summary>
            /// Distance along the line to the first segment that ptTouching lies on; a point not on
            /// the line returns the full length.
            /// </summary>
            public double LengthAt(Point ptTouching)
            {
                double length = 0.0;
                foreach (MathSegment segment in this.Segments)
                {
                    if (segment.IsOver(ptTouching))
                    {
                        length += segment.StartPt.GetDistance(ptTouching);
                        break;
                    }
                    length += segment.Length;
                }
                return length;
            }

            /// <summary>
            /// Without a break this returns the last matching segment, so a shared vertex resolves
            /// to the later segment; it returns null if ptTouching is on no segment.
            /// </summary>
            public MathSegment SegmentAt(Point ptTouching)
            {
                MathSegment mathSegment = null;
                foreach (MathSegment segment in this.Segments)
                {
                    if (segment.IsOver(ptTouching))
                        mathSegment = segment;
                }
                return mathSegment;
            }

            /// <summary>
            /// Returns null for a negative dist or one at or beyond the total length, because each
            /// range excludes its end.
            /// </summary>
            public MathSegment SegmentAt(double dist)
            {
                MathSegment mathSegment = null;
                double covered = 0.0;
                foreach (MathSegment segment in this.Segments)
                {
                    double segStart = covered;
                    double segEnd = covered + segment.Length;
                    if (segStart <= dist && dist < segEnd)
                    {
                        mathSegment = segment;
                        break;
                    }
                    covered = segEnd;
                }
                return mathSegment;
            }

            public string Name
            {
                get => this.name;
                set => this.name = value;
            }

            public double Length
            {
                get => this.Segments.Sum(X => X.Length);
            }

            public List<MathSegment> Segments
            {
                get => this.segments;
                set => this.segments = value;
            }

            /// <summary>
            /// Lists the start points, plus the final end point only for an open line, since a
            /// closed line ends at its first point. For example, a closed triangle A-B-C gives A,
            /// B, C.
            /// </summary>
            public List<Point> Points
            {
                get
                {
                    List<Point> points = new List<Point>();
                    if (this.Segments.Count > 0)
                    {
                        foreach (MathSegment segment in this.Segments)
                            points.Add(segment.StartPt);
                        if (!this.IsClosed)
                            points.Add(this.Segments.Last().EndPt);
                    }
                    return points;
                }
            }

            /// <summary>
            /// StartPt and EndPt throw on a line with no segments.
            /// </summary>
            public Point StartPt => this.Segments.First().StartPt;

            public Point EndPt => this.Segments.Last().EndPt;

            public bool IsClosed
            {
                get => this.isClosed;
                set => this.isClosed = value;
            }

            public int BoundaryIndex
            {
                get => this.boundaryIndex;
                set => this.boundaryIndex = value;
            }
        }
    }
}
