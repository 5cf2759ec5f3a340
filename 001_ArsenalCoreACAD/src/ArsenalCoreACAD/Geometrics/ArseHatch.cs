/*
 * Models a hatch as a list of closed boundary loops, each a list of ArseVertex points with bulges,
 * and converts it between an AutoCAD Hatch, plain point lists, DNACadData and drawn graphics.
 * Every constructor fills LstLoops, and all but the DNA one append a copy of each loop's first
 * vertex to close it. GetDNA writes those loops out vertex for vertex, so Clone can rebuild the
 * hatch from it. Draw and ViewportDraw set the fill type from Pattern, draw solid loops without
 * arcs as polygons at Elevation, and otherwise defer to the base class. GetDBObjects turns the
 * loops into a new Hatch database object.
 */
using static Arsenal.Core.Utils.GenericCadUtils;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArsenalCoreACAD.Geometrics
{
    public class ArseHatch : ArseEntity
    {
        public const string CONST_CLASS = "ArseHatch";
        public const string CONST_ATT_PATTERN = "Pattern";
        public const string CONST_ATT_SCALE = "Scale";
        public const string CONST_ATT_ANGLE = "Angle";
        public const string CONST_ATT_TRANSPARENCY = "Transparency";
        public const string CONST_ATT_ELEVATION = "Elevation";
        public const string CONST_ATT_ORIGIN = "Origin";
        public const string CONST_ATT_LOOP = "Loop";

        public const string PATTERN_SOLID = "SOLID";

        /// <summary>
        /// New hatches are solid unless Pattern is set, and the scale starts at 0.01.
        /// </summary>
        private string _pattern = PATTERN_SOLID;
        private double _scale = 0.01;
        private double _angle = 0;
        private double _transparency = 0;
        private double _elevation = 0;
        private Point2d _origin;
        /// <summary>
        /// Loops built by the non-DNA constructors end with a clone of their first vertex, so an
        /// n-point boundary holds n+1 entries.
        /// </summary>
        private List<List<ArseVertex>> _lstLoops; // Vertex, Bulge

        public ArseHatch(Hatch entity)
            : base(null)
        {
            LstLoops = new List<List<ArseVertex>>();

            // Loops are read inside the callback given to MGDTransaction.Open, and the pattern
            // properties are copied from the entity after that call.
            MGDTransaction.Open(
                (doc, ed, db, tr, selAct) =>
                {
                    for (var i = 0; i < entity.NumberOfLoops; i++)
                    {
                        var lstVertices = new List<ArseVertex>();
                        LstLoops.Add(lstVertices);

                        // Polyline loops already carry a bulge for each vertex, so they are copied
                        // as they are.
                        if (entity.GetLoopAt(i).IsPolyline)
                        {
                            foreach (BulgeVertex item in entity.GetLoopAt(i).Polyline)
                            {
                                lstVertices.Add(new ArseVertex(item.Vertex, item.Bulge));
                            }
                        }
                        else
                        {
                            // Non-polyline loops are stored as one vertex per curve, taken at the
                            // curve's start point, since a bulge applies to the segment starting
                            // at its vertex. Straight segments get bulge 0, and only circular
                            // arcs get a computed bulge, negative for a clockwise arc.
                            foreach (Curve2d curIt in entity.GetLoopAt(i).Curves)
                            {
                                var bulge = 0d;
                                if (curIt is CircularArc2d)
                                {
                                    var elm = curIt as CircularArc2d;

                                    // For a clockwise arc the end and start are swapped, so the
                                    // counter-clockwise sweep from end to start equals the arc's
                                    // clockwise sweep. The sign then marks the direction: an arc
                                    // running clockwise from 90° to 0° gives -tan(22.5°) ≈ -0.414.
                                    bulge = elm.IsClockWise ? -GetBulge(elm.Center, elm.EndPoint, elm.StartPoint) : GetBulge(elm.Center, elm.StartPoint, elm.EndPoint);

                                    // A full circle starts and ends at one point, so it is kept as
                                    // two half arcs through the opposite point.
                                    if (elm.StartPoint.IsEqualTo(elm.EndPoint))
                                    {
                                        // GetBulge gives 0 here because the swept angle comes out
                                        // as 0, so the bulge is forced to ±1, which is tan(180°/4)
                                        // for a half circle.
                                        bulge = elm.IsClockWise ? -1 : 1;
                                        lstVertices.Add(new ArseVertex(elm.Center + (elm.Center - elm.StartPoint), bulge));
                                    }
                                }

                                lstVertices.Add(new ArseVertex(curIt.StartPoint, bulge));
                            }
                        }

                        // Closes the loop by repeating its first vertex. First throws on a loop
                        // that yielded no vertices.
                        lstVertices.Add(lstVertices.First().Clone());
                    }
                });

            // Only the colour index is taken, and Transparency is not read from the entity, so it
            // keeps its default of 0.
            Color = entity.ColorIndex;
            Layer = entity.Layer;
            Pattern = entity.PatternName;
            Scale = entity.PatternScale;
            Angle = entity.PatternAngle;
            Elevation = entity.Elevation;
            Origin = entity.Origin;
        }

        /// <summary>
        /// Returns the bulge for an arc as the tangent of a quarter of its swept angle. The angle
        /// is measured from a to b counter-clockwise, so a at 0° and b at 90° sweeps 90° and gives
        /// tan(22.5°) ≈ 0.414.
        /// </summary>
        public double GetBulge(Point2d ptCenter, Point2d a, Point2d b)
        {
            var startAngle = Math.Atan2(a.Y - ptCenter.Y, a.X - ptCenter.X);

            var endAngle = Math.Atan2(b.Y - ptCenter.Y, b.X - ptCenter.X);

            // With a at 90° and b at 0° the difference is -90°, which the wrap below turns into
            // 270°, giving tan(67.5°) ≈ 2.414.
            double totalAngle = endAngle - startAngle;

            // Atan2 yields values in (-π, π], so a negative difference is wrapped into positive
            // range by adding 2π.
            if (totalAngle < 0)
            {
                totalAngle += 2 * Math.PI;
            }

            return Math.Tan(totalAngle / 4);
        }

        /// <summary>
        /// Builds a single loop from the X and Y of the given points, dropping Z. Bulges pair with
        /// points by index.
        /// </summary>
        public ArseHatch(List<Point3d> lstPt, List<double> lstBulges = null, string propertyId = null)
            : base(propertyId)
        {
            LstLoops = new List<List<ArseVertex>>();

            var lstVertices = new List<ArseVertex>();
            LstLoops.Add(lstVertices);

            if (lstBulges == null)
            {
                lstBulges = new List<double>();
            }

            // Points past the end of the bulge list get bulge 0, and extra bulges are ignored.
            // With 4 points and 2 bulges, vertices 0 and 1 take the bulges, 2 and 3 take 0, and
            // the closing clone makes 5 vertices.
            var lastIndex = (lstBulges.Count() - 1);

            for (var i = 0; i < lstPt.Count; i++)
            {
                var pt = new Point2d(lstPt[i].X, lstPt[i].Y);

                var bulge = 0d;

                if (i <= lastIndex)
                {
                    bulge = lstBulges[i];
                }

                lstVertices.Add(new ArseVertex(pt, bulge));
            }

            // An empty point list leaves one empty loop instead of a closing vertex.
            if (lstVertices.Count() > 0)
            {
                lstVertices.Add(lstVertices.First().Clone());
            }
        }

        /// <summary>
        /// Each tuple holds a point, whose Z is dropped, and the bulge of the segment starting
        /// there. Every non-empty loop gets its first vertex repeated at the end.
        /// </summary>
        public ArseHatch(List<List<Tuple<Point3d, double>>> lstLoops, string propertyId = null)
            : base(propertyId)
        {
            LstLoops = new List<List<ArseVertex>>();

            foreach (var lstLoop in lstLoops)
            {
                var lstVertices = new List<ArseVertex>();
                LstLoops.Add(lstVertices);

                foreach (var item in lstLoop)
                {
                    var pt = new Point2d(item.Item1.X, item.Item1.Y);
                    var bulge = item.Item2;

                    lstVertices.Add(new ArseVertex(pt, bulge));
                }

                if (lstVertices.Count() > 0)
                {
                    lstVertices.Add(lstVertices.First().Clone());
                }
            }
        }

        /// <summary>
        /// The property id falls back to null when the DNA lacks one. Transparency is the only
        /// attribute read with an explicit default of 0.
        /// </summary>
        public ArseHatch(DNACadData dna)
            : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
        {
            SetByDNA(dna);

            Pattern = dna.GetAtt<string>(CONST_ATT_PATTERN);
            Scale = dna.GetAtt<double>(CONST_ATT_SCALE);
            Angle = dna.GetAtt<double>(CONST_ATT_ANGLE);
            Transparency = dna.GetAtt(CONST_ATT_TRANSPARENCY, 0d);
            Elevation = dna.GetAtt<double>(CONST_ATT_ELEVATION);
            Origin = dna.GetAtt<Point2d>(CONST_ATT_ORIGIN);

            LstLoops = new List<List<ArseVertex>>();

            // Vertices are read exactly as GetDNA wrote them, with no closing vertex appended,
            // because the stored loops already contain it.
            foreach (DNACadData itLoop in dna.GetTags(CONST_ATT_LOOP))
            {
                var lstVertices = new List<ArseVertex>();
                LstLoops.Add(lstVertices);

                foreach (DNACadData itPoint in itLoop.GetTags(ArseVertex.CONST_CLASS))
                {
                    var pt = new ArseVertex(itPoint);

                    lstVertices.Add(pt);
                }
            }
        }

        public DNACadData GetDNA()
        {
            // Pattern settings become attributes of the class node, and each loop becomes a child
            // Loop node holding one child per vertex in order.
            var dna = base.GetDNA(CONST_CLASS);

            dna.AddOrSetAtt<string>(CONST_ATT_PATTERN, Pattern);
            dna.AddOrSetAtt<double>(CONST_ATT_SCALE, Scale);
            dna.AddOrSetAtt<double>(CONST_ATT_ANGLE, Angle);
            dna.AddOrSetAtt<double>(CONST_ATT_TRANSPARENCY, Transparency);
            dna.AddOrSetAtt<double>(CONST_ATT_ELEVATION, Elevation);
            dna.AddOrSetAtt<Point2d>(CONST_ATT_ORIGIN, Origin);

            foreach (var item in LstLoops)
            {
                var dnaLoop = new DNACadData(CONST_ATT_LOOP, true);
                dna.LstChildrens.Add(dnaLoop);

                foreach (var vertex in item)
                {
                    dnaLoop.LstChildrens.Add(vertex.GetDNA());
                }
            }

            return dna;
        }

        public override ArseEntity Clone()
        {
            // Rebuilding from GetDNA gives the copy new loop lists and newly constructed vertices.
            return new ArseHatch(GetDNA());
        }

        protected override void AssertEnvironment(WorldDraw wd)
        {
            base.AssertEnvironment(wd);

            // Only the SOLID pattern is filled; other patterns draw their boundaries unfilled. The
            // chosen fill type is kept in lastFillType.
            if (Pattern == PATTERN_SOLID)
            {
                wd.SubEntityTraits.FillType = FillType.FillAlways;
            }
            else
            {
                wd.SubEntityTraits.FillType = FillType.FillNever;
            }

            lastFillType = wd.SubEntityTraits.FillType;
        }

        protected override void AssertEnvironment(ViewportDraw wd)
        {
            base.AssertEnvironment(wd);

            if (Pattern == PATTERN_SOLID)
            {
                wd.SubEntityTraits.FillType = FillType.FillAlways;
            }
            else
            {
                wd.SubEntityTraits.FillType = FillType.FillNever;
            }

            lastFillType = wd.SubEntityTraits.FillType;
        }

        public override void Draw(WorldDraw wd)
        {
            if (Visible)
            {
                AssertEnvironment(wd);

                var hasBulge = LstLoops.Any(i => i.Any(a => a.Bulge != 0));

                // The polygon shortcut needs a solid pattern, no bulged segment in any loop, and
                // exactly one loop; every other case is drawn by the base class.
                if (Pattern == PATTERN_SOLID && (!hasBulge) && LstLoops.Count() == 1)
                {
                    foreach (var item in LstLoops)
                    {
                        // Each vertex is lifted to Elevation as its Z, so the polygon lies flat at
                        // the hatch's elevation.
                        wd.Geometry.Polygon(new Point3dCollection(item.ConvertAll(ToWorldPoint).ToArray()));
                    }
                }
                else
                {
                    base.Draw(wd);
                }

                RestoreEnvironment(wd);
            }
        }

        public override void ViewportDraw(ViewportDraw wd)
        {
            if (Visible)
            {
                AssertEnvironment(wd);

                var hasBulge = LstLoops.Any(i => i.Any(a => a.Bulge != 0));

                // Unlike Draw, this path does not limit the loop count, so each solid arc-free
                // loop is drawn as its own filled polygon.
                if (Pattern == PATTERN_SOLID && (!hasBulge))
                {
                    foreach (var item in LstLoops)
                    {
                        wd.Geometry.Polygon(new Point3dCollection(item.ConvertAll(ToViewportPoint).ToArray()));
                    }
                }
                else
                {
                    base.ViewportDraw(wd);
                }

                RestoreEnvironment(wd);
            }
        }

        public override List<DBObject> GetDBObjects()
        {
            var lstRet = new List<DBObject>();

            if (Visible && LstLoops.Count() > 0)
            {
                // A new Hatch is built on every call. Nothing is returned when the hatch is
                // invisible or has no loops.
                var hatch = new Hatch();
                hatch.Elevation = Elevation;
                hatch.PatternScale = Scale;
                hatch.Origin = Origin;
                hatch.Layer = DNAExtensions.EMPTY_DNA;
                hatch.SetHatchPattern(HatchPatternType.PreDefined, Pattern);
                hatch.PatternAngle = Angle;

                // Transparency is applied only when positive, so a value of 0 leaves the hatch's
                // default transparency untouched.
                if (Transparency > 0)
                {
                    var transp = new Autodesk.AutoCAD.Colors.Transparency((byte)Transparency);

                    hatch.Transparency = transp;
                }

                foreach (var item in LstLoops)
                {
                    var lstPoints = new Point2dCollection(
                        item.ConvertAll(a => a.Pt2d).ToArray());

                    var lstBulges = new DoubleCollection(
                        item.ConvertAll(a => a.Bulge).ToArray());

                    // A loop with no points ends the method before the hatch is added, so the list
                    // comes back empty and no loop after it is appended.
                    if (lstPoints.Count == 0) { return lstRet; }

                    // Every loop, holes included, is appended as an outermost loop, with its own
                    // points and the bulge of each segment.
                    hatch.AppendLoop(
                        HatchLoopTypes.Outermost,
                        lstPoints,
                        lstBulges
                    );
                }

                // Color and the final layer from GetValidLayer are set only after all loops are
                // appended.
                hatch.ColorIndex = Color;
                hatch.Layer = GetValidLayer();

                lstRet.Add(hatch);
            }

            return lstRet;
        }

        public override void SetToBricsCAD()
        {
        }

        /// <summary>
        /// The body is empty, so no snap points are added for a hatch.
        /// </summary>
        public override void GetOsnap(ObjectSnapModes snapMode, nint gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
        {
        }

        public override Extents GetExtents()
        {
            var lstPoints = new List<Point3d>();

            // Extents come only from vertex points, closing duplicates included; how far a bulged
            // segment swells past its end points is not counted.
            LstLoops.ForEach(c => c.ForEach(v => lstPoints.Add(v.Pt3d)));

            return new Extents(lstPoints);
        }

        public override void TransformBy(Matrix3d transform, Extents area = null)
        {
            // Vertices are transformed in place, with area passed through to each. Elevation,
            // Origin, Angle and Scale are left unchanged.
            foreach (var vertices in LstLoops)
            {
                foreach (var vertex in vertices)
                {
                    vertex.TransformBy(transform, area);
                }
            }
        }

        /// <summary>
        /// The vertex's own Z is dropped in favour of Elevation, and the viewport variant below
        /// does the same.
        /// </summary>
        private Point3d ToWorldPoint(ArseVertex vertex) => new Point3d(vertex.Pt3d.X, vertex.Pt3d.Y, Elevation);
        private Point3d ToViewportPoint(ArseVertex vertex) => new Point3d(vertex.Pt3d.X, vertex.Pt3d.Y, Elevation);

        public string Pattern { get => _pattern; set => _pattern = value; }
        public double Scale { get => _scale; set => _scale = value; }
        public double Angle { get => _angle; set => _angle = value; }
        public double Transparency { get => _transparency; set => _transparency = value; }
        public double Elevation { get => _elevation; set => _elevation = value; }
        public Point2d Origin { get => _origin; set => _origin = value; }
        public List<List<ArseVertex>> LstLoops { get => _lstLoops; set => _lstLoops = value; }
    }
}
