// Stand-in for AutoCAD's managed API: entities that keep what is set on them and transform their geometry, for building and testing without AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Poly2dType { SimplePoly = 0 }
    public enum HatchLoopTypes { Outermost = 16 }
    public enum HatchPatternType { PreDefined = 1 }
    public enum AttachmentPoint { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum ContentType { MTextContent = 2 }
    public enum TextAttachmentType { AttachmentBottomLine = 7 }
    public enum LeaderDirectionType { LeftLeader = 1, RightLeader = 2 }
    public enum PlotType { Window = 4 }
    public enum StdScaleType { ScaleToFit = 0 }
    public enum PlotRotation { Degrees000 = 0 }

    /// <summary>Grows a box point by point; bulged segments add the arc's extreme points.</summary>
    internal sealed class ExtentsBuilder
    {
        double x0 = double.MaxValue, y0 = double.MaxValue, z0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue, z1 = double.MinValue;
        public bool Empty => x0 > x1;
        public Extents3d Result => new Extents3d(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
        public void Add(Point3d p)
        {
            x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
            x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
        }
        /// <summary>The segment from a to b in a plane of constant Z; bulge is tan of a quarter of the included angle, counter-clockwise positive.</summary>
        public void AddSegment(Point3d a, Point3d b, double bulge)
        {
            Add(a); Add(b);
            double c = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            if (bulge == 0 || c == 0) return;
            double theta = 4 * Math.Atan(bulge), d = c / 2 / Math.Tan(theta / 2);
            double ux = (b.X - a.X) / c, uy = (b.Y - a.Y) / c;
            double cx = (a.X + b.X) / 2 - uy * d, cy = (a.Y + b.Y) / 2 + ux * d;
            double r = Math.Sqrt((a.X - cx) * (a.X - cx) + (a.Y - cy) * (a.Y - cy)), start = Math.Atan2(a.Y - cy, a.X - cx);
            for (int q = 0; q < 4; q++)
            {
                double ang = q * Math.PI / 2, delta = theta > 0 ? ang - start : start - ang;
                delta -= 2 * Math.PI * Math.Floor(delta / (2 * Math.PI));
                if (delta <= Math.Abs(theta)) Add(new Point3d(cx + r * Math.Cos(ang), cy + r * Math.Sin(ang), a.Z));
            }
        }
    }

    /// <summary>Helpers for matrices acting on planar data.</summary>
    internal static class Xform
    {
        public static double Det(Matrix3d m) =>
            m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        public static bool Mirrors(Matrix3d m) => Det(m) < 0;
        /// <summary>The length the matrix gives a unit vector along X.</summary>
        public static double Scale(Matrix3d m) => Len(new Vector3d(1, 0, 0).TransformBy(m));
        /// <summary>The angle in the XY plane of the direction at angle a after the transform.</summary>
        public static double Angle(Matrix3d m, double a)
        {
            var v = new Vector3d(Math.Cos(a), Math.Sin(a), 0).TransformBy(m);
            return Math.Atan2(v.Y, v.X);
        }
        public static double Len(Vector3d v) => Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
        public static Point2d To2d(Point2d p, double z, Matrix3d m, out double newZ)
        {
            var q = new Point3d(p.X, p.Y, z).TransformBy(m);
            newZ = q.Z;
            return new Point2d(q.X, q.Y);
        }
    }

    public abstract class Entity : DBObject
    {
        public int ColorIndex { get; set; } = 256;
        public string Layer { get; set; } = "0";
        public ObjectId LinetypeId { get; set; }
        public double LinetypeScale { get; set; } = 1;
        public Transparency Transparency { get; set; }

        public virtual void TransformBy(Matrix3d transform) { }
        internal virtual void AddExtents(ExtentsBuilder box) { }

        public virtual Extents3d GeometricExtents =>
            TryGetExtents(out var e) ? e : throw new AcException(ErrorStatus.InvalidExtents);

        internal bool TryGetExtents(out Extents3d extents)
        {
            var box = new ExtentsBuilder();
            AddExtents(box);
            extents = box.Empty ? default : box.Result;
            return !box.Empty;
        }
    }

    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get => throw new AcException(ErrorStatus.NotApplicable); set => throw new AcException(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => throw new AcException(ErrorStatus.NotApplicable); set => throw new AcException(ErrorStatus.NotApplicable); }
    }

    public class Line : Curve
    {
        Point3d start, end;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public override void TransformBy(Matrix3d transform) { start = start.TransformBy(transform); end = end.TransformBy(transform); }
        internal override void AddExtents(ExtentsBuilder box) { box.Add(start); box.Add(end); }
    }

    public class Circle : Curve
    {
        public Circle() { Normal = Vector3d.ZAxis; }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; }
        public double Radius { get; set; }

        public override void TransformBy(Matrix3d transform)
        {
            var n = Normal;
            var u = Math.Abs(n.X) < 0.9 ? new Vector3d(0, n.Z, -n.Y) : new Vector3d(-n.Z, 0, n.X);
            Radius *= Xform.Len(u.TransformBy(transform)) / Xform.Len(u);
            Center = Center.TransformBy(transform);
            var t = n.TransformBy(transform);
            Normal = t / Xform.Len(t);
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            double l = Xform.Len(Normal), nx = Normal.X / l, ny = Normal.Y / l, nz = Normal.Z / l;
            var d = new Vector3d(Radius * Math.Sqrt(1 - nx * nx), Radius * Math.Sqrt(1 - ny * ny), Radius * Math.Sqrt(1 - nz * nz));
            box.Add(Center - d);
            box.Add(Center + d);
        }
    }

    /// <summary>A lightweight polyline: 2D vertices at an elevation.</summary>
    public class Polyline : Curve
    {
        sealed class Vertex { internal Point2d point; internal double bulge, startWidth, endWidth; }
        List<Vertex> vertices = new List<Vertex>();
        double elevation;

        public int NumberOfVertices => vertices.Count;
        public bool Closed { get; set; }
        public Point2d GetPoint2dAt(int index) => vertices[index].point;
        public double GetBulgeAt(int index) => vertices[index].bulge;
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, new Vertex { point = pt, bulge = bulge, startWidth = startWidth, endWidth = endWidth });

        /// <summary>The width shared by every segment end; throws when the widths differ.</summary>
        public double ConstantWidth
        {
            get
            {
                var widths = vertices.SelectMany(v => new[] { v.startWidth, v.endWidth }).Distinct().ToList();
                return widths.Count == 0 ? 0 : widths.Count == 1 ? widths[0] : throw new AcException(ErrorStatus.NotApplicable);
            }
            set { foreach (var v in vertices) v.startWidth = v.endWidth = value; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double z = elevation, s = Xform.Scale(transform);
            bool mirror = Xform.Mirrors(transform);
            foreach (var v in vertices)
            {
                v.point = Xform.To2d(v.point, elevation, transform, out z);
                if (mirror) v.bulge = -v.bulge;
                v.startWidth *= s; v.endWidth *= s;
            }
            elevation = z;
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                if (i == vertices.Count - 1 && !Closed) { box.Add(P(i)); break; }
                box.AddSegment(P(i), P((i + 1) % vertices.Count), vertices[i].bulge);
            }
        }
        Point3d P(int i) => new Point3d(vertices[i].point.X, vertices[i].point.Y, elevation);
    }

    public class Vertex2d : Entity
    {
        public Point3d Position { get; set; }
        public double Bulge { get; set; }
    }

    public class Polyline2d : Curve, IEnumerable
    {
        List<Vertex2d> vertices = new List<Vertex2d>();

        public Polyline2d() { }
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            for (int i = 0; i < vertices.Count; i++)
                this.vertices.Add(new Vertex2d { Position = new Point3d(vertices[i].X, vertices[i].Y, elevation), Bulge = bulges != null && i < bulges.Count ? bulges[i] : 0 });
            Elevation = elevation;
            Closed = closed;
            DefaultStartWidth = startWidth;
            DefaultEndWidth = endWidth;
        }

        public bool Closed { get; set; }
        public double Elevation { get; set; }
        public double DefaultStartWidth { get; set; }
        public double DefaultEndWidth { get; set; }
        internal override IEnumerable<DBObject> SubObjects => vertices;

        /// <summary>The ids of the vertices, which have ids once the polyline is in a database.</summary>
        public IEnumerator GetEnumerator() => vertices.Select(v => v.ObjectId).ToList().GetEnumerator();

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = Xform.Mirrors(transform);
            double s = Xform.Scale(transform);
            foreach (var v in vertices)
            {
                v.Position = v.Position.TransformBy(transform);
                if (mirror) v.Bulge = -v.Bulge;
            }
            Elevation = new Point3d(0, 0, Elevation).TransformBy(transform).Z;
            DefaultStartWidth *= s;
            DefaultEndWidth *= s;
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                if (i == vertices.Count - 1 && !Closed) { box.Add(vertices[i].Position); break; }
                box.AddSegment(vertices[i].Position, vertices[(i + 1) % vertices.Count].Position, vertices[i].Bulge);
            }
        }
    }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }
        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }

    public class BulgeVertexCollection : List<BulgeVertex> { }

    /// <summary>A boundary loop given as vertices with bulges, or as edge curves.</summary>
    public class HatchLoop
    {
        internal HatchLoopTypes loopType;
        internal List<BulgeVertex> vertices = new List<BulgeVertex>();
        internal Curve2dCollection curves;
        public bool IsPolyline => curves == null;
        public BulgeVertexCollection Polyline
        {
            get
            {
                var c = new BulgeVertexCollection();
                c.AddRange(vertices.Select(v => new BulgeVertex(v.Vertex, v.Bulge)));
                return c;
            }
        }
        public Curve2dCollection Curves => curves ?? new Curve2dCollection();
    }

    public class Hatch : Entity
    {
        List<HatchLoop> loops = new List<HatchLoop>();
        public double Elevation { get; set; }
        public Point2d Origin { get; set; }
        public double PatternAngle { get; set; }
        public double PatternScale { get; set; } = 1;
        public string PatternName { get; private set; } = "";
        public HatchPatternType PatternType { get; private set; }
        public int NumberOfLoops => loops.Count;

        public void SetHatchPattern(HatchPatternType patType, string patName) { PatternType = patType; PatternName = patName; }
        public HatchLoop GetLoopAt(int loopIndex) => loops[loopIndex];

        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            var loop = new HatchLoop { loopType = loopType };
            for (int i = 0; i < vertices.Count; i++) loop.vertices.Add(new BulgeVertex(vertices[i], bulges != null && i < bulges.Count ? bulges[i] : 0));
            loops.Add(loop);
        }

        public void AppendLoop(HatchLoopTypes loopType, Curve2dCollection edgePtrs, IntegerCollection edgeTypes) => loops.Add(new HatchLoop { loopType = loopType, curves = edgePtrs });

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = Xform.Mirrors(transform);
            double z = Elevation;
            foreach (var v in loops.SelectMany(l => l.vertices))
            {
                v.Vertex = Xform.To2d(v.Vertex, Elevation, transform, out z);
                if (mirror) v.Bulge = -v.Bulge;
            }
            Origin = Xform.To2d(Origin, Elevation, transform, out z);
            PatternAngle = Xform.Angle(transform, PatternAngle);
            PatternScale *= Xform.Scale(transform);
            Elevation = z;
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            foreach (var l in loops)
                for (int i = 0; i < l.vertices.Count; i++)
                {
                    BulgeVertex a = l.vertices[i], b = l.vertices[(i + 1) % l.vertices.Count];
                    box.AddSegment(new Point3d(a.Vertex.X, a.Vertex.Y, Elevation), new Point3d(b.Vertex.X, b.Vertex.Y, Elevation), a.Bulge);
                }
        }
    }

    /// <summary>Its extents are estimated from the text: no fonts are measured here.</summary>
    public class MText : Entity
    {
        internal const double CharWidth = 0.7, LineSpacing = 5.0 / 3;
        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public double Rotation { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public ObjectId TextStyleId { get; set; }

        public override void TransformBy(Matrix3d transform)
        {
            TextHeight *= Xform.Len(new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0).TransformBy(transform));
            Rotation = Xform.Angle(transform, Rotation);
            Location = Location.TransformBy(transform);
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            var lines = (Contents ?? "").Split(new[] { "\\P", "\n" }, StringSplitOptions.None);
            double w = lines.Max(l => l.Length) * TextHeight * CharWidth, h = TextHeight * (1 + (lines.Length - 1) * LineSpacing);
            int col = ((int)Attachment - 1) % 3, row = ((int)Attachment - 1) / 3;
            double x0 = -col * w / 2, y0 = -h + row * h / 2, cos = Math.Cos(Rotation), sin = Math.Sin(Rotation);
            foreach (var (x, y) in new[] { (x0, y0), (x0 + w, y0), (x0, y0 + h), (x0 + w, y0 + h) })
                box.Add(new Point3d(Location.X + x * cos - y * sin, Location.Y + x * sin + y * cos, Location.Z));
        }
    }

    public class MLeader : Entity
    {
        sealed class LeaderLine { internal int leader; internal List<Point3d> points = new List<Point3d>(); }
        List<LeaderLine> lines = new List<LeaderLine>();
        List<Vector3d> doglegs = new List<Vector3d>();
        MText mtext;

        public double ArrowSize { get; set; } = 4;
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public double DoglegLength { get; set; } = 8;
        public double LandingGap { get; set; } = 2;
        public ObjectId MLeaderStyle { get; set; }
        public double TextHeight { get; set; } = 4;
        public TextAttachmentType TextAttachmentType { get; private set; }
        public MText MText { get => mtext; set => mtext = (MText)value?.Clone(); }

        public int AddLeader() { doglegs.Add(default); return doglegs.Count - 1; }
        public int AddLeaderLine(int leaderIndex) { lines.Add(new LeaderLine { leader = leaderIndex }); return lines.Count - 1; }
        public void AddFirstVertex(int leaderLineIndex, Point3d point) => lines[leaderLineIndex].points.Insert(0, point);
        public void AddLastVertex(int leaderLineIndex, Point3d point) => lines[leaderLineIndex].points.Add(point);
        public void SetDogleg(int leaderIndex, Vector3d vector) => doglegs[leaderIndex] = vector;
        public void SetTextAttachmentType(TextAttachmentType type, LeaderDirectionType leaderDirection) => TextAttachmentType = type;

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var l in lines) l.points = l.points.Select(p => p.TransformBy(transform)).ToList();
            doglegs = doglegs.Select(v => v.TransformBy(transform)).ToList();
            double s = Xform.Scale(transform);
            ArrowSize *= s; DoglegLength *= s; LandingGap *= s; TextHeight *= s;
            mtext?.TransformBy(transform);
        }

        internal override void AddExtents(ExtentsBuilder box)
        {
            foreach (var p in lines.SelectMany(l => l.points)) box.Add(p);
            if (ContentType == ContentType.MTextContent) mtext?.AddExtents(box);
        }
    }

    public class MLeaderStyle : DBObject
    {
        public string Name { get; set; }
        public Color LeaderLineColor { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);

        public ObjectId PostMLeaderStyleToDb(Database db, string styleName)
        {
            Name = styleName;
            return ((DBDictionary)db.MLeaderStyleDictionaryId.obj).SetAt(styleName, this);
        }
    }

    public abstract class Dimension : Entity
    {
        public int Dimdec { get; set; } = 4;
        public ObjectId DimensionStyle { get; set; }
        public string DimensionText { get; set; } = "";
        public double Dimscale { get; set; } = 1;
        public Point3d TextPosition { get; set; }
        public double TextRotation { get; set; }

        internal abstract Point3d[] Points { get; set; }
        public override void TransformBy(Matrix3d transform)
        {
            Points = Points.Select(p => p.TransformBy(transform)).ToArray();
            TextPosition = TextPosition.TransformBy(transform);
            TextRotation = Xform.Angle(transform, TextRotation);
        }
        internal override void AddExtents(ExtentsBuilder box) { foreach (var p in Points) box.Add(p); }
    }

    public class RotatedDimension : Dimension
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public double Rotation { get; set; }
        internal override Point3d[] Points
        {
            get => new[] { XLine1Point, XLine2Point, DimLinePoint };
            set { XLine1Point = value[0]; XLine2Point = value[1]; DimLinePoint = value[2]; }
        }
        public override void TransformBy(Matrix3d transform)
        {
            Rotation = Xform.Angle(transform, Rotation);
            base.TransformBy(transform);
        }
    }

    public class Point3AngularDimension : Dimension
    {
        public Point3d CenterPoint { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d ArcPoint { get; set; }
        internal override Point3d[] Points
        {
            get => new[] { CenterPoint, XLine1Point, XLine2Point, ArcPoint };
            set { CenterPoint = value[0]; XLine1Point = value[1]; XLine2Point = value[2]; ArcPoint = value[3]; }
        }
    }

    public class Viewport : Entity { }

    public class GeoLocationData : DBObject
    {
        public Point3d DesignPoint { get; set; }
        public Point3d ReferencePoint { get; set; }
        public UnitsValue HorizontalUnits { get; set; }
        public double HorizontalUnitsScale { get; set; } = 1;
        public UnitsValue VerticalUnits { get; set; }
        public double VerticalUnitsScale { get; set; } = 1;
        public double NorthDirection { get; set; }
        public Vector3d UpDirection { get; set; } = Vector3d.ZAxis;

        /// <summary>No coordinate systems are installed here: longitude and latitude in degrees go to spherical Mercator metres.</summary>
        public Point3d TransformFromLonLatAlt(Point3d geoPt)
        {
            const double R = 6378137;
            return new Point3d(R * geoPt.X * Math.PI / 180, R * Math.Log(Math.Tan(Math.PI / 4 + geoPt.Y * Math.PI / 360)), geoPt.Z);
        }
    }

    public static class UnitsConverter
    {
        static readonly double[] metres = { 1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000 };
        /// <summary>What a length in the first unit is multiplied by to give it in the second; undefined units count as equal to any.</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to) =>
            from == UnitsValue.Undefined || to == UnitsValue.Undefined ? 1 : metres[(int)from] / metres[(int)to];
    }

    public class PlotSettings : DBObject
    {
        internal bool modelType, useStandardScale, centered;
        internal PlotType plotType;
        internal Extents2d windowArea;
        internal StdScaleType stdScaleType;
        internal PlotRotation rotation;
        internal string device, media, styleSheet;

        public PlotSettings(bool modelType) { this.modelType = modelType; }
        public bool ModelType => modelType;

        public void CopyFrom(RXObject other)
        {
            if (!(other is PlotSettings p)) throw new AcException(ErrorStatus.InvalidInput);
            (modelType, useStandardScale, centered, plotType, windowArea, stdScaleType, rotation, device, media, styleSheet) =
                (p.modelType, p.useStandardScale, p.centered, p.plotType, p.windowArea, p.stdScaleType, p.rotation, p.device, p.media, p.styleSheet);
        }
    }

    /// <summary>Sets what it is given; no plot devices or style sheets are installed here.</summary>
    public class PlotSettingsValidator : RXObject
    {
        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();
        public StringCollection GetPlotStyleSheetList() => new StringCollection();
        public void SetCurrentStyleSheet(PlotSettings plotSet, string styleSheetName) => plotSet.styleSheet = styleSheetName;
        public void SetPlotCentered(PlotSettings plotSet, bool isCentered) => plotSet.centered = isCentered;
        public void SetPlotConfigurationName(PlotSettings plotSet, string plotDeviceName, string mediaName) { plotSet.device = plotDeviceName; plotSet.media = mediaName; }
        public void SetPlotRotation(PlotSettings plotSet, PlotRotation rotationType) => plotSet.rotation = rotationType;
        public void SetPlotType(PlotSettings plotSet, PlotType plotType) => plotSet.plotType = plotType;
        public void SetPlotWindowArea(PlotSettings plotSet, Extents2d window) => plotSet.windowArea = window;
        public void SetStdScaleType(PlotSettings plotSet, StdScaleType scaleType) => plotSet.stdScaleType = scaleType;
        public void SetUseStandardScale(PlotSettings plotSet, bool useStandard) => plotSet.useStandardScale = useStandard;
    }
}
