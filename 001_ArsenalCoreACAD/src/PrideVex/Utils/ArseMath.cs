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
        /// Splits the closed outline at ptStart. Because the outline is closed, SplitLine joins the
        /// tail piece onto the first piece, so one piece remains, starting and ending at ptStart.
        /// </summary>
        public static ArseMath.MathLine ChangeStartPt(ArseMath.MathLine poligon, Point ptStart)
        {
            List<ArseMath.MathLine> list = poligon.SplitLine(new List<Point>()
            {
        ptStart
            });
            MathLine IsClosed = list.First();
            // The piece is reversed in place, so the returned outline runs the opposite way to the
            // input; list.First() below is this same reversed object.
            IsClosed.Reverse();
            IsClosed.IsClosed = true;
            return list.First();
        }

        public static Point PointCalc(Point start, Point end, double distance)
        {
            double x1 = start.X;
            double y1 = start.Y;
            double x2 = end.X;
            double y2 = end.Y;
            // Only the direction of end matters, not its distance. With start (0,0), end (3,4) and
            // distance 10, the result is (6,8), past end.
            double num1 = Math.Atan2(y2 - y1, x2 - x1);
            double num2 = x1 + distance * Math.Cos(num1);
            double num3 = y1 + distance * Math.Sin(num1);
            return new Point(num2, num3);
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
                // Parametric position along line 1 (0 at l1Start, 1 at l1End). For l1 (0,0)-(2,0)
                // and l2 (1,-1)-(1,1), both conditions are 0.5 and the point is (1,0). For
                // parallel or zero-length lines the shared denominator is 0, so the results are
                // infinite or NaN.
                this.Line1Condition = ((x1 - x3) * (y3 - y4) - (y1 - y3) * (x3 - x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
                // Parametric position along line 2, measured from l2Start.
                this.Line2Condition = -(((x1 - x2) * (y1 - y3) - (y1 - y2) * (x1 - x3)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4)));
                double num4 = x1 + this.Line1Condition * (x2 - x1);
                double num5 = y1 + this.Line1Condition * (y2 - y1);
                this.IntersectionPoint = new Point(num4, num5);
            }

            /// <summary>
            /// The bounds are strict, so crossings exactly at an endpoint of either segment do not
            /// count. NaN from parallel lines also fails every comparison here.
            /// </summary>
            public bool RealIntersection => 0.0 < this.Line1Condition && this.Line1Condition < 1.0 && (0.0 < this.Line2Condition && this.Line2Condition < 1.0);
        }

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
                List<Point> pointList = new List<Point>();
                // Works on a copy so the caller's list is not changed by the duplicate removal
                // below.
                lines.ForEach((Action<Point>)(x => pointList.Add(x)));
                lines = pointList;
                // Removes consecutive repeated points, which would otherwise form zero-length
                // segments with a zero denominator.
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
                        bool flag1 = false;
                        if (0.0 <= intersectionTwoLines.Line1Condition && intersectionTwoLines.Line1Condition <= 1.0)
                            flag1 = true;
                        else if (extendLine1 && point1 == lines.First() && intersectionTwoLines.Line1Condition <= 0.0)
                            flag1 = true;
                        else if (extendLine1 && point2 == lines.Last() && intersectionTwoLines.Line1Condition >= 1.0)
                            flag1 = true;
                        if (flag1)
                        {
                            // With extendLine2, line 2 counts as infinite, so any hit on the
                            // accepted part of line 1 is kept.
                            bool flag2 = extendLine2;
                            if (0.0 <= intersectionTwoLines.Line2Condition && intersectionTwoLines.Line2Condition <= 1.0)
                                flag2 = true;
                            if (flag1 & flag2)
                                this.IntersectionPoints.Add(intersectionTwoLines.IntersectionPoint);
                        }
                    }
                }
            }
        }

        public static double Angle2D(Point pt1, Point pt2)
        {
            // Signed turn from pt1 to pt2 around the origin, normalised to the range -π to π.
            double a = Math.Atan2(pt1.Y, pt1.X);
            double num = Math.Atan2(pt2.Y, pt2.X) - a;
            while (num > Math.PI)
                num -= 2.0 * Math.PI;
            while (num < -Math.PI)
                num += 2.0 * Math.PI;
            return num;
        }

        public class MathSegment
        {
            private Point startPoint;
            private Point endPoint;

            public MathSegment(Point startPt, Point entPt)
            {
                this.StartPt = startPt;
                this.EndPt = entPt;
            }

            public ArseMath.MathSegment Clone() => new ArseMath.MathSegment(this.StartPt, this.EndPt);

            public bool IsOver(Point pt)
            {
                // The point must lie between StartPt and EndPt. The tolerance is 1E-06 in drawing
                // units.
                double distance = this.StartPt.GetDistance(pt);
                return distance <= this.Length + 1E-06 && pt.GetDistance(ArseMath.PointCalc(this.StartPt, this.EndPt, distance)) < 1E-06;
            }

            public bool IntersectWith(ArseMath.MathSegment seg, out Point ptResult)
            {
                ArseMath.IntersectionTwoLines intersectionTwoLines = new ArseMath.IntersectionTwoLines(this.StartPt, this.EndPt, seg.StartPt, seg.EndPt);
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
            /// Points from EndPt back to StartPt, which is why PointAt subtracts it.
            /// </summary>
            public Vector Vector => this.StartPt - this.EndPt;
        }

        public class MathLine
        {
            private string name;
            private List<ArseMath.MathSegment> segments;
            private bool isClosed;
            private int boundaryIndex;

            public MathLine()
            {
                this.Segments = new List<ArseMath.MathSegment>();
                this.IsClosed = false;
            }

            public MathLine(List<Point> lstPt, bool isClosed)
            {
                this.Segments = new List<ArseMath.MathSegment>();
                foreach (Point newPt in lstPt)
                    this.AddPoint(newPt);
                // Closing repeats the first point, so a closed line always ends where it starts.
                if (isClosed)
                    this.AddPoint(lstPt.First());
                this.IsClosed = isClosed;
            }

            public List<Point> GetIntersections(List<ArseMath.MathLine> lines)
            {
                List<Point> intersections = new List<Point>();
                foreach (ArseMath.MathLine line in lines)
                    intersections.AddRange((IEnumerable<Point>)this.GetIntersections(line));
                // Distinct uses exact coordinate equality, so near-equal points from different
                // lines both remain.
                intersections = intersections.Distinct<Point>().ToList<Point>();
                return intersections;
            }

            public List<Point> GetIntersections(ArseMath.MathLine line)
            {
                List<Point> intersections = new List<Point>();
                foreach (ArseMath.MathSegment segment1 in this.Segments)
                {
                    foreach (ArseMath.MathSegment segment2 in line.Segments)
                    {
                        Point ptResult;
                        if (segment1.IntersectWith(segment2, out ptResult))
                            intersections.Add(ptResult);
                    }
                }
                return intersections;
            }

            public List<ArseMath.MathLine> SplitLine(List<Point> lstPtIntersection)
            {
                List<ArseMath.MathLine> list = new List<ArseMath.MathLine>();
                // With no split points, the line itself is returned, not a copy.
                if (lstPtIntersection.Count > 0)
                {
                    ArseMath.MathLine line = new ArseMath.MathLine();
                    foreach (ArseMath.MathSegment segment in this.Segments)
                    {
                        List<Point> list2 = new List<Point>();
                        foreach (Point item in lstPtIntersection)
                        {
                            if (segment.IsOver(item))
                                list2.Add(item);
                        }
                        if (list2.Count > 0)
                        {
                            // Points are sorted along the segment so the pieces follow the line's
                            // direction.
                            list2 = list2.OrderBy<Point, double>((Func<Point, double>)(X => X.GetDistance(segment.StartPt))).ToList<Point>();
                            Point startPt = segment.StartPt;
                            foreach (Point point in list2)
                            {
                                // A split point on the segment start adds no segment but still
                                // closes the current piece; an empty piece is not kept.
                                if (startPt != point)
                                    line.Segments.Add(new ArseMath.MathSegment(startPt, point));
                                if (line.Segments.Count > 0)
                                    list.Add(line);
                                line = new ArseMath.MathLine();
                                startPt = point;
                            }
                            if (startPt != segment.EndPt)
                                line.Segments.Add(new ArseMath.MathSegment(startPt, segment.EndPt));
                        }
                        else
                            line.Segments.Add(segment.Clone());
                    }
                    // For a closed line, the last piece wraps round to the first, so they are
                    // joined into one and the line start is not a cut.
                    if (this.IsClosed && line.Segments.Count > 0)
                        list.First().JoinLine(line);
                    else
                        list.Add(line);
                }
                else
                    list.Add(this);
                // Iterates over a copy because pieces are removed from the list.
                foreach (ArseMath.MathLine line in list.ToList<ArseMath.MathLine>())
                {
                    if (line.Length == 0.0)
                        list.Remove(line);
                }
                return list;
            }

            public void AddPoint(Point newPt)
            {
                Point startPt;
                if (this.Segments.Count == 0)
                {
                    startPt = newPt;
                }
                else
                {
                    startPt = this.Segments.Last<ArseMath.MathSegment>().EndPt;
                    // Drops the zero-length seed segment. AddPoint(A) gives (A,A), then
                    // AddPoint(B) replaces it with (A,B).
                    if (this.Segments.Last<ArseMath.MathSegment>().StartPt == this.Segments.Last<ArseMath.MathSegment>().EndPt)
                        this.Segments.Remove(this.Segments.Last<ArseMath.MathSegment>());
                }
                this.Segments.Add(new ArseMath.MathSegment(startPt, newPt));
            }

            public List<ArseMath.MathLine> SplitLine(ArseMath.MathLine line)
            {
                // Only strict crossings are found, so lines that merely touch at an endpoint are
                // not split.
                List<Point> lstPtIntersection = this.GetIntersections(line);
                return this.SplitLine(lstPtIntersection);
            }

            public List<ArseMath.MathLine> SplitLine(List<ArseMath.MathLine> cutingLines)
            {
                List<Point> lstPtIntersection = new List<Point>();
                foreach (ArseMath.MathLine cutingLine in cutingLines)
                    lstPtIntersection.AddRange((IEnumerable<Point>)this.GetIntersections(cutingLine));
                return this.SplitLine(lstPtIntersection);
            }

            public void Reverse()
            {
                List<ArseMath.MathSegment> mathSegmentList = new List<ArseMath.MathSegment>();
                // Inserting at index 0 reverses the order. The clones are then flipped, so
                // segments shared with other lines are left as they were.
                this.Segments.ForEach((Action<ArseMath.MathSegment>)(X => mathSegmentList.Insert(0, X.Clone())));
                mathSegmentList.ForEach((Action<ArseMath.MathSegment>)(X => X.Reverse()));
                this.Segments = mathSegmentList;
            }

            public List<ArseMath.MathSegment> CloneSegments()
            {
                List<ArseMath.MathSegment> mathSegmentList = new List<ArseMath.MathSegment>();
                this.Segments.ForEach((Action<ArseMath.MathSegment>)(X => mathSegmentList.Add(X.Clone())));
                return mathSegmentList;
            }

            /// <summary>
            /// Joins at whichever ends coincide, using exact equality. The argument may be reversed
            /// in place. Returns false and changes nothing when no ends meet.
            /// </summary>
            public bool JoinLine(ArseMath.MathLine line)
            {
                if (this.StartPt == line.StartPt)
                {
                    line.Reverse();
                    List<ArseMath.MathSegment> mathSegmentList = line.CloneSegments();
                    mathSegmentList.AddRange((IEnumerable<ArseMath.MathSegment>)this.Segments);
                    this.Segments = mathSegmentList;
                }
                else if (this.StartPt == line.EndPt)
                {
                    List<ArseMath.MathSegment> mathSegmentList = line.CloneSegments();
                    mathSegmentList.AddRange((IEnumerable<ArseMath.MathSegment>)this.Segments);
                    this.Segments = mathSegmentList;
                }
                else if (this.EndPt == line.StartPt)
                {
                    List<ArseMath.MathSegment> mathSegmentList = line.CloneSegments();
                    this.Segments.AddRange((IEnumerable<ArseMath.MathSegment>)mathSegmentList);
                }
                else
                {
                    if (!(this.EndPt == line.EndPt))
                        return false;
                    line.Reverse();
                    List<ArseMath.MathSegment> mathSegmentList = line.CloneSegments();
                    this.Segments.AddRange((IEnumerable<ArseMath.MathSegment>)mathSegmentList);
                }
                return true;
            }

            public List<ArseMath.MathLine> GetUnion(ArseMath.MathLine otherLine)
            {
                List<ArseMath.MathLine> mathLineList = new List<ArseMath.MathLine>();
                // Each outline is cut where it crosses the other.
                List<ArseMath.MathLine> source1 = this.SplitLine(otherLine);
                List<ArseMath.MathLine> source2 = otherLine.SplitLine(this);
                if (source1.Count == 0)
                {
                    if (this.Points.All<Point>((Func<Point, bool>)(X => otherLine.PointIsInside(X))))
                        mathLineList.Add(new ArseMath.MathLine(this.Points, this.IsClosed));
                    else if (otherLine.Points.All<Point>((Func<Point, bool>)(X => this.PointIsInside(X))))
                        mathLineList.Add(new ArseMath.MathLine(otherLine.Points, otherLine.IsClosed));
                }
                else
                {
                    foreach (ArseMath.MathLine mathLine in source1)
                    {
                        // A piece is kept if any segment midpoint lies outside the other outline.
                        if (mathLine.Segments.Any<ArseMath.MathSegment>((Func<ArseMath.MathSegment, bool>)(X => !otherLine.PointIsInside(X.MidPt))))
                            mathLineList.Add(mathLine);
                    }
                    foreach (ArseMath.MathLine mathLine in source2)
                    {
                        if (mathLine.Segments.Any<ArseMath.MathSegment>((Func<ArseMath.MathSegment, bool>)(X => !this.PointIsInside(X.MidPt))))
                            mathLineList.Add(mathLine);
                    }
                    foreach (ArseMath.MathLine mathLine1 in mathLineList.ToList<ArseMath.MathLine>())
                    {
                        // Skips pieces already absorbed by an earlier join.
                        if (mathLineList.Contains(mathLine1))
                        {
                            foreach (ArseMath.MathLine mathLine2 in mathLineList.ToList<ArseMath.MathLine>())
                            {
                                if (mathLine1 != mathLine2)
                                {
                                    // Set before joining so the merged result counts as closed.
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
            /// Sums signed turning angles round pt. A closed outline gives about ±2π for a point
            /// inside and about 0 for one outside, so π separates the two. The segments should form
            /// a closed loop.
            /// </summary>
            public bool PointIsInside(Point pt)
            {
                double a2d = 0.0;
                foreach (ArseMath.MathSegment segment in this.Segments)
                {
                    Point pt1 = new Point(segment.StartPt.X - pt.X, segment.StartPt.Y - pt.Y);
                    Point pt2 = new Point(segment.EndPt.X - pt.X, segment.EndPt.Y - pt.Y);
                    a2d += ArseMath.Angle2D(pt1, pt2);
                }
                return Math.Abs(a2d) >= Math.PI;
            }

            public Point PointAt(double dist)
            {
                double num = 0.0;
                foreach (ArseMath.MathSegment segment in this.Segments)
                {
                    double a = num;
                    double b = num + segment.Length;
                    if (a <= dist && dist < b)
                    {
                        double length = dist - a;
                        Vector vector = segment.Vector;
                        vector.Normalize();
                        Vector Vector = vector * length;
                        // Moves from StartPt towards EndPt, since Vector points backwards.
                        return segment.StartPt - Vector;
                    }
                    num = b;
                }
                // Distances at or beyond the total length, and negative ones, return the last end
                // point. Throws on a line with no segments.
                return this.Segments.Last<ArseMath.MathSegment>().EndPt;
            }

            public double LengthAt(Point ptTouching)
            {
                double num = 0.0;
                foreach (ArseMath.MathSegment segment in this.Segments)
                {
                    if (segment.IsOver(ptTouching))
                    {
                        // Stops at the first segment the point lies over, counting only part of
                        // that segment.
                        num += segment.StartPt.GetDistance(ptTouching);
                        break;
                    }
                    num += segment.Length;
                }
                return num;
            }

            public ArseMath.MathSegment SegmentAt(Point ptTouching)
            {
                ArseMath.MathSegment mathSegment = (ArseMath.MathSegment)null;
                foreach (ArseMath.MathSegment segment in this.Segments)
                {
                    // No break, so at a shared vertex the later segment wins. Returns null when
                    // the point is on no segment.
                    if (segment.IsOver(ptTouching))
                        mathSegment = segment;
                }
                return mathSegment;
            }

            public ArseMath.MathSegment SegmentAt(double dist)
            {
                ArseMath.MathSegment mathSegment = (ArseMath.MathSegment)null;
                double num = 0.0;
                foreach (ArseMath.MathSegment segment in this.Segments)
                {
                    double a = num;
                    double b = num + segment.Length;
                    // Half-open ranges, so a vertex belongs to the following segment and a
                    // distance at or past the total length returns null.
                    if (a <= dist && dist < b)
                    {
                        mathSegment = segment;
                        break;
                    }
                    num = b;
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
                get => this.Segments.Sum<ArseMath.MathSegment>((Func<ArseMath.MathSegment, double>)(X => X.Length));
            }

            public List<ArseMath.MathSegment> Segments
            {
                get => this.segments;
                set => this.segments = value;
            }

            /// <summary>
            /// For a closed line, the repeated end point is left out, so passing Points back into
            /// the constructor with isClosed set rebuilds the same outline.
            /// </summary>
            public List<Point> Points
            {
                get
                {
                    List<Point> points = new List<Point>();
                    if (this.Segments.Count > 0)
                    {
                        foreach (ArseMath.MathSegment segment in this.Segments)
                            points.Add(segment.StartPt);
                        if (!this.IsClosed)
                            points.Add(this.Segments.Last<ArseMath.MathSegment>().EndPt);
                    }
                    return points;
                }
            }

            /// <summary>
            /// Throws on a line with no segments, as does EndPt.
            /// </summary>
            public Point StartPt => this.Segments.First<ArseMath.MathSegment>().StartPt;

            public Point EndPt => this.Segments.Last<ArseMath.MathSegment>().EndPt;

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
