using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ArsenalCoreACAD.CadProperties;
using ArsenalCoreACAD.Geometrics;
using ArsenalCoreACAD.Service;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using Extents = Arsenal.Core.Utils.GenericCadUtils.Extents;

namespace Program.Tests.ArsenalCoreACAD
{
    [Collection("AutoCAD")]
    public class GeometryTests
    {
        static readonly Matrix3d Move = Matrix3d.Displacement(new Vector3d(1, 1, 0));

        static void AssertBox(Extents ext, double minX, double minY, double maxX, double maxY)
        {
            Assert.Equal(new Point3d(minX, minY, 0), ext.MinPoint);
            Assert.Equal(new Point3d(maxX, maxY, 0), ext.MaxPoint);
        }

        static T Added<T>(ArseEntity ent, Database db) where T : Entity
        {
            ent.AddEntInCurSpace();
            return Assert.IsType<T>(Acad.Space(db).Last());
        }

        [Fact]
        public void LineAndCurveWithVertices()
        {
            var db = Acad.NewDoc().Database;
            var line = new ArseLine(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            Assert.Equal(new Point3d(10, 0, 0), Added<Line>(line, db).EndPoint);
            line.TransformBy(Move);
            AssertBox(line.GetExtents(), 1, 1, 11, 1);

            var curve = new ArseLine(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0) }, new List<double> { 0.5 }, true);
            curve.StartWidth = curve.EndWidth = 0.25;
            var poly = Added<Polyline2d>(curve, db);
            Assert.True(poly.Closed);
            Assert.Equal(0.25, poly.DefaultStartWidth);
            Assert.Equal(3, poly.Cast<ObjectId>().Count());
            // A mirror reverses the arcs.
            curve.TransformBy(Matrix3d.Mirroring(new Plane(Point3d.Origin, Vector3d.XAxis)));
            Assert.Equal(new[] { -0.5, 0, 0 }, curve.LstVertex.Select(v => v.Bulge));
            AssertBox(curve.GetExtents(), -4, 0, 0, 4);
            var copy = (ArseLine)curve.Clone();
            Assert.Equal(curve.LstVertex.Select(v => (v.Pt3d, v.Bulge)), copy.LstVertex.Select(v => (v.Pt3d, v.Bulge)));
            Assert.Equal((true, 0.25, 0.25), (copy.Closed, copy.StartWidth, copy.EndWidth));
            // Built back from the drawing's polyline.
            Assert.Equal(curve.LstVertex.Count, new ArseLine(poly).LstVertex.Count);
        }

        [Fact]
        public void CircleScalesItsRadius()
        {
            var db = Acad.NewDoc().Database;
            var circle = new ArseCircle(new Point3d(1, 1, 0), 2);
            Assert.Equal(2, Added<Circle>(circle, db).Radius);
            circle.TransformBy(Matrix3d.Scaling(2, Point3d.Origin));
            Assert.Equal((new Point3d(2, 2, 0), 4.0), (circle.Center, circle.Radius));
            AssertBox(circle.GetExtents(), -2, -2, 6, 6);
            Assert.Equal(4, ((ArseCircle)circle.Clone()).Radius);
        }

        [Fact]
        public void HatchMovesEveryVertexOnce()
        {
            var db = Acad.NewDoc().Database;
            var hatch = new ArseHatch(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0) });
            var added = Added<Hatch>(hatch, db);
            Assert.Equal((1, ArseHatch.PATTERN_SOLID), (added.NumberOfLoops, added.PatternName));
            hatch.TransformBy(Move);
            AssertBox(hatch.GetExtents(), 1, 1, 5, 5);
            var copy = (ArseHatch)hatch.Clone();
            Assert.Equal(hatch.LstLoops[0].Select(v => v.Pt3d), copy.LstLoops[0].Select(v => v.Pt3d));
        }

        [Fact]
        public void TextWithItsFrame()
        {
            var db = Acad.NewDoc().Database;
            var text = new ArseText(new Point3d(1, 1, 0), "Hi", 0, 2, AttachmentPoint.BottomLeft) { Box = BoxShape.Rectangle };
            text.AddEntInCurSpace();
            var space = Acad.Space(db);
            Assert.Equal("Hi", Assert.IsType<MText>(space[0]).Contents);
            var frame = Assert.IsType<Polyline2d>(space[1]);
            // The frame stands 0.6 off the text on every side, flat at the text's level.
            var box = frame.GeometricExtents;
            Assert.Equal(new Point3d(0.4, 0.4, 0), box.MinPoint);
            text.TransformBy(Move);
            AssertBox(text.GetExtents(), 2, 2, 2, 2);
        }

        [Fact]
        public void LeaderAndDimensionsMoveAsAWhole()
        {
            var db = Acad.NewDoc().Database;
            var leader = new ArseLeader(new Point3d(0, 0, 0), new Point3d(5, 2, 0), "Note", 1);
            Assert.True(leader.LeaderStyleId.IsValid);
            Added<MLeader>(leader, db);
            leader.TransformBy(Move);
            AssertBox(leader.GetExtents(), 1, 1, 6, 3);
            Assert.Equal("Note", ((ArseLeader)leader.Clone()).TextValue);

            var linear = new ArseLinearDim(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, -3, 0), styleName: "Standard");
            Assert.Equal(0, Added<RotatedDimension>(linear, db).Rotation, 9);
            linear.TransformBy(Move);
            AssertBox(linear.GetExtents(), 1, 1, 11, 1);
            Assert.Equal(new Point3d(1, -2, 0), linear.LinePt);

            var angular = new ArseAngularDim(new Point3d(10, 0, 0), new Point3d(0, 10, 0), Point3d.Origin, styleName: "Standard");
            Assert.Equal(new Point3d(5, 5, 0), Added<Point3AngularDimension>(angular, db).ArcPoint);
            angular.TransformBy(Move);
            AssertBox(angular.GetExtents(), 1, 1, 11, 11);
            Assert.Equal(new Point3d(1, 1, 0), angular.CenterPt);
            Assert.Equal(angular.DimStyleId, ((ArseAngularDim)angular.Clone()).DimStyleId);
            // Only the points inside a given area move.
            angular.TransformBy(Move, new Extents(new Point3d(0, 0, 0), new Point3d(2, 2, 0)));
            Assert.Equal((new Point3d(2, 2, 0), new Point3d(1, 11, 0)), (angular.CenterPt, angular.EndPt));
        }

        [Fact]
        public void CircleKeepsAValidScaleAndItsStylesVisibility()
        {
            var db = Acad.NewDoc().Database;
            Assert.Equal(1, Added<Circle>(new ArseCircle(new Point3d(1, 1, 0), 2), db).LinetypeScale);
            Assert.Equal(1, Added<Line>(new ArseLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), db).LinetypeScale);
            CadController.MdStyleMgd.GetStyleByName("Default").GetAttByID(CmdCADStyleAttTypeGroup.AttActive).Value = "False";
            var hidden = new ArseCircle(new Point3d(1, 1, 0), 2, "Default");
            Assert.False(hidden.Visible);
            Assert.False(hidden.Clone().Visible);
            Assert.False(new ArseLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "Default").Clone().Visible);
        }

        [Fact]
        public void HatchReadsTheArcsAndCirclesOfEdgeLoops()
        {
            Acad.NewDoc();
            var source = new Hatch();
            source.AppendLoop(HatchLoopTypes.Outermost, new Curve2dCollection(new Curve2d[] {
                new LineSegment2d(new Point2d(0, 0), new Point2d(1, 0)),
                new CircularArc2d(new Point2d(1, 0), new Point2d(Math.Sqrt(0.5), Math.Sqrt(0.5)), new Point2d(0, 1)),
                new LineSegment2d(new Point2d(0, 1), new Point2d(0, 0)) }), new IntegerCollection());
            source.AppendLoop(HatchLoopTypes.Outermost, new Curve2dCollection(new Curve2d[] {
                new CircularArc2d(new Point2d(5, 5), 1, 0, 2 * Math.PI, Vector2d.XAxis, true) }), new IntegerCollection());
            var hatch = new ArseHatch(source);
            double quarter = Math.Round(Math.Tan(Math.PI / 8), 9);
            Assert.Equal(quarter, Math.Round(hatch.GetBulge(Point2d.Origin, new Point2d(1, 0), new Point2d(0, 1)), 9));
            (double, double, double) Row(ArseVertex v) => (Math.Round(v.Pt2d.X, 9), Math.Round(v.Pt2d.Y, 9), Math.Round(v.Bulge, 9));
            // Each vertex holds the bulge of the edge that starts there.
            Assert.Equal(new[] { (0.0, 0.0, 0.0), (1.0, 0.0, quarter), (0.0, 1.0, 0.0), (0.0, 0.0, 0.0) }, hatch.LstLoops[0].Select(Row));
            // A clockwise full circle becomes two clockwise half arcs.
            Assert.Equal(new[] { (4.0, 5.0, -1.0), (6.0, 5.0, -1.0), (4.0, 5.0, -1.0) }, hatch.LstLoops[1].Select(Row));
        }

        [Fact]
        public void HatchCopyKeepsItsTransparency()
        {
            Acad.NewDoc();
            var hatch = new ArseHatch(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0) }) { Transparency = 128 };
            Assert.Equal(128, ((ArseHatch)hatch.Clone()).Transparency);
        }

        [Fact]
        public void VertexBulgeSurvivesRotationAndACommaCulture()
        {
            var vertex = new ArseVertex(new Point2d(1, 0), 0.5);
            vertex.TransformBy(Matrix3d.Rotation(2 * Math.PI / 3, Vector3d.ZAxis, Point3d.Origin));
            Assert.Equal(0.5, vertex.Bulge);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            try { Assert.Equal(0.5, vertex.Clone().Bulge); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void TextWithoutAStyleCopiesAndTurnsWithTheDrawing()
        {
            Acad.NewDoc();
            var text = new ArseText(new Point3d(1, 0, 0), "Hi", 0, 2, AttachmentPoint.BottomLeft);
            Assert.Equal("Hi", ((ArseText)text.Clone()).Contents);
            text.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
            text.TransformBy(Matrix3d.Scaling(2, Point3d.Origin));
            Assert.True(new Point3d(0, 2, 0).IsEqualTo(text.Location));
            Assert.Equal((Math.Round(Math.PI / 2, 9), 4.0), (Math.Round(text.Rotation, 9), Math.Round(text.TextHeight, 9)));
        }

        [Fact]
        public void DimensionsAndLeaderWithoutAStyleAreSavedUnderTheirOwnTag()
        {
            Acad.NewDoc();
            var linear = new ArseLinearDim(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, -3, 0));
            var angular = new ArseAngularDim(new Point3d(10, 0, 0), new Point3d(0, 10, 0), Point3d.Origin);
            Assert.False(linear.DimStyleId.IsValid || angular.DimStyleId.IsValid);
            Assert.Equal(ArseLinearDim.CONST_CLASS, linear.GetDNA().Name);
            Assert.Equal(ArseAngularDim.CONST_CLASS, ((ArseAngularDim)angular.Clone()).GetDNA().Name);
            Assert.DoesNotContain(ArseLeader.CONST_CLASS, new[] { ArseLinearDim.CONST_CLASS, ArseAngularDim.CONST_CLASS });
            var leader = new ArseLeader(new Point3d(0, 0, 0), new Point3d(5, 2, 0), "Note", 1) { LeaderStyleId = ObjectId.Null };
            Assert.Equal("Note", ((ArseLeader)leader.Clone()).TextValue);
        }

        [Fact]
        public void GenericWrapsAnyEntity()
        {
            var db = Acad.NewDoc().Database;
            var generic = new ArseGeneric(new Line(new Point3d(0, 0, 0), new Point3d(2, 3, 0))) { Layer = "Missing" };
            Assert.Same(generic.BaseEntity, Added<Line>(generic, db));
            Assert.Equal("0", generic.BaseEntity.Layer);
            generic.TransformBy(Move);
            AssertBox(generic.GetExtents(), 1, 1, 3, 4);
        }

        [Fact]
        public void ReadyMadeGeometryComesFromTheShippedFile()
        {
            Acad.NewDoc();
            var geo = CadController.GetComplexGeometry("Sample");
            Assert.Equal(new[] { typeof(ArseLine), typeof(ArseCircle), typeof(ArseText), typeof(ArseHatch) }, geo.Select(g => g.GetType()));
            Assert.Equal(new Point3d(10, 0, 0), ((ArseLine)geo[0]).PtEnd);
            Assert.Equal((new Point3d(5, 5, 0), 2.0, 2), (((ArseCircle)geo[1]).Center, ((ArseCircle)geo[1]).Radius, geo[1].Color));
            Assert.Equal(("Sample", AttachmentPoint.BottomLeft), (((ArseText)geo[2]).Contents, ((ArseText)geo[2]).Attachment));
            Assert.Equal(4, ((ArseHatch)geo[3]).LstLoops[0].Count);
            Assert.Empty(CadController.GetComplexGeometry("Unknown"));
        }

        [Fact]
        public void ExtentsGrowAndListTheirCornersFlat()
        {
            var ext = new Extents(new Point3d(0, 0, 0), new Point3d(2, 1, 3));
            ext.AddExtents(new Point3d(-1, 0, 0));
            Assert.Equal((3.0, 1.0, 3.0), (ext.Width, ext.Depth, ext.Height));
            Assert.Equal(new Point3d(0.5, 0.5, 1.5), ext.MiddlePoint);
            Assert.All(ext.ListPoints, p => Assert.Equal(0, p.Z));
            Assert.True(ext.IsInside(new Point3d(1, 1, 1)));
            Assert.False(ext.IsInside(new Point3d(1, 2, 1)));
            Assert.Throws<Exception>(() => new Extents().MinPoint);
        }
    }
}
