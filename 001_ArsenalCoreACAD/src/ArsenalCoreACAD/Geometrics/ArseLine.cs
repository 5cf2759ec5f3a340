/*
 * Holds a polyline as an ordered list of vertices with bulges, a closed flag and start and end
 * widths. It can be built from AutoCAD Line, Polyline2d and Polyline entities, from point lists,
 * or from a DNA record. GetDNA writes the flag, the widths as pt-BR text and one child per vertex,
 * and the DNA constructor reads them back; Clone depends on that round trip. Drawing and
 * GetDBObjects use plain primitives or a Line only when there is no width, no valid linetype and
 * no bulge. In every other case they fall back to the base drawing or to a Polyline2d.
 */
using Arsenal.Utils.DNA;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArsenalCoreACAD.Geometrics
{
    /// <summary>
    /// Every constructor creates LstVertex, so members that index it assume a list exists. Draw and
    /// ViewportDraw also check it for null, because the public setter can replace it.
    /// </summary>
    public class ArseLine : ArseCurve
    {
        public const string CONST_CLASS = "ArseLine";

        public const string CONST_ATT_CLOSED = "Closed";
        public const string CONST_ATT_STARTWIDTH = "StartWidth";
        public const string CONST_ATT_ENDWIDTH = "EndWidth";
        /// <summary>
        /// Culture used both to format widths in GetDNA and to parse them in the DNA constructor,
        /// so the decimal comma matches both ways; 0.5 is written as "0,5".
        /// </summary>
        public const string CONST_CIUL_BR = "pt-BR";

        public ArseLine() 
        {
            LstVertex = new List<ArseVertex>();            
        }

        /// <summary>
        /// The base receives the record's property id attribute, or null as the default when it is
        /// absent.
        /// </summary>
        public ArseLine(DNACadData dna)
            : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
        {
            SetByDNA(dna);
            var cl = new System.Globalization.CultureInfo(CONST_CIUL_BR);
            Closed = dna.GetAtt<bool>(CONST_ATT_CLOSED, false);
            var sWid = dna.GetAtt<string>(CONST_ATT_STARTWIDTH, null);
            var eWid = dna.GetAtt<string>(CONST_ATT_ENDWIDTH, null);
            // Widths are parsed with pt-BR rules, so "1,25" reads as 1.25; a null string from a
            // missing attribute makes double.Parse throw.
            StartWidth = double.Parse(sWid, cl);
            EndWidth = double.Parse(eWid, cl);
            LstVertex = new List<ArseVertex>();

            // Each child tagged with the vertex class becomes one vertex, appended in the order
            // GetTags returns them, matching the children GetDNA adds.
            var lstArseV = dna.GetTags(ArseVertex.CONST_CLASS);
            foreach (DNACadData cDna in lstArseV)
            {
                var arseV = new ArseVertex(cDna);
                LstVertex.Add(arseV);
            }
        }

        /// <summary>
        /// Builds the record on the base DNA tagged with CONST_CLASS, sets the closed flag and both
        /// widths, then adds one vertex child per entry in list order.
        /// </summary>
        public DNACadData GetDNA()
        {
            var result = base.GetDNA(CONST_CLASS);
            var cl = new System.Globalization.CultureInfo(CONST_CIUL_BR);

            result.AddOrSetAtt<bool>(CONST_ATT_CLOSED, Closed);
            // Widths go out as pt-BR strings (1.25 becomes "1,25") so the DNA constructor can
            // parse them with the same culture.
            result.AddOrSetAtt<string>(CONST_ATT_STARTWIDTH, StartWidth.ToString(cl));
            result.AddOrSetAtt<string>(CONST_ATT_ENDWIDTH, EndWidth.ToString(cl));
            foreach (ArseVertex arsV in LstVertex)
            {
                result.LstChildrens.Add(arsV.GetDNA());
            }
            return result;
        }

        /// <summary>
        /// A Line becomes two vertices with zero bulge; the widths keep their default of 0.
        /// </summary>
        public ArseLine(Line entity)
        {
            LstVertex = new List<ArseVertex>();
            LstVertex.Add(new ArseVertex(entity.StartPoint, 0));
            LstVertex.Add(new ArseVertex(entity.EndPoint, 0));
            Color = entity.ColorIndex;
            Layer = entity.Layer;
            LineType = entity.LinetypeId;
            LineTypeScale = entity.LinetypeScale;
            Closed = false;
        }

        public ArseLine(Polyline2d entity)
        {
            LstVertex = new List<ArseVertex>();
            // Enumerating the Polyline2d yields vertex ObjectIds, so each vertex is opened for
            // read through the transaction passed to the callback.
            ArsenalCoreACAD.Utils.MGDTransaction.Open((dwg, ed, db, tr, fc) =>
            {
                foreach (ObjectId item in entity)
                {
                    var v2d = (Vertex2d)tr.GetObject(item, OpenMode.ForRead);
                    LstVertex.Add(new ArseVertex(v2d.Position, v2d.Bulge));
                }
            });
            Color = entity.ColorIndex;
            Layer = entity.Layer;
            LineType = entity.LinetypeId;
            LineTypeScale = entity.LinetypeScale;
            Closed = entity.Closed;
            // Only the default widths are kept; per-vertex widths are not copied.
            StartWidth = entity.DefaultStartWidth;
            EndWidth = entity.DefaultEndWidth;
        }

        public ArseLine(Autodesk.AutoCAD.DatabaseServices.Polyline entity)
        {
            LstVertex = new List<ArseVertex>();
            // Only the 2D point of each vertex is passed, so the polyline's Elevation is not
            // copied here.
            for (int i = 0; i < entity.NumberOfVertices; i++)
            {
                LstVertex.Add(new ArseVertex(entity.GetPoint2dAt(i), entity.GetBulgeAt(i)));
            }            
            Color = entity.ColorIndex;
            Layer = entity.Layer;
            LineType = entity.LinetypeId;
            LineTypeScale = entity.LinetypeScale;
            Closed = entity.Closed;
            // The one constant width serves as both the start and end width.
            StartWidth = entity.ConstantWidth;
            EndWidth = entity.ConstantWidth;
        }

        public ArseLine(Point3d ptStart, Point3d ptEnd, string propertyId = null)
            : base(propertyId)
        {
            LstVertex = new List<ArseVertex>();
            LstVertex.Add(new ArseVertex(ptStart, 0));
            LstVertex.Add(new ArseVertex(ptEnd, 0));
        }

        /// <summary>
        /// Bulges pair with points by index; missing trailing bulges are 0 and extra bulges are
        /// ignored. With 3 points and bulges [0.5], the vertices get 0.5, 0 and 0.
        /// </summary>
        public ArseLine(Point3dCollection lstPt, List<double> lstBulges = null, bool closed = false, string propertyId = null)
            : base(propertyId)
        {
            LstVertex = new List<ArseVertex>();
            if (lstBulges == null)
                lstBulges = new List<double>();
            var finalBulgeIndex = lstBulges.Count() - 1;
            for (int i = 0; i < lstPt.Count; i++)
            {
                double bulge = 0;
                if (i <= finalBulgeIndex)
                    bulge = lstBulges[i];
                LstVertex.Add(new ArseVertex(lstPt[i], bulge));
            }
            Closed = closed;
        }

        /// <summary>
        /// Same bulge pairing as the Point3dCollection overload: a null or short bulge list pads
        /// with 0.
        /// </summary>
        public ArseLine(List<Point3d> lstPt, List<double> lstBulges = null, bool closed = false, string propertyId = null)
            : base(propertyId)
        {
            LstVertex = new List<ArseVertex>();
            if (lstBulges == null)
                lstBulges = new List<double>();
            var finalBulgeIndex = lstBulges.Count() - 1;
            for (int i = 0; i < lstPt.Count; i++)
            {
                double bulge = 0;
                if (i <= finalBulgeIndex)
                    bulge = lstBulges[i];
                LstVertex.Add(new ArseVertex(lstPt[i], bulge));
            }
            Closed = closed;
        }

        /// <summary>
        /// Each tuple gives one vertex: Item1 is the point and Item2 its bulge.
        /// </summary>
        public ArseLine(List<Tuple<Point3d, double>> lstPt, bool closed = false, string propertyId = null)
            : base(propertyId)
        {
            LstVertex = new List<ArseVertex>();
            foreach (var pt in lstPt)
            {
                LstVertex.Add(new ArseVertex(pt.Item1, pt.Item2));
            }
            Closed = closed;
        }

        /// <summary>
        /// Copies by writing this line to DNA and reading it back, so the copy holds only what that
        /// round trip carries, with the widths passing through pt-BR text.
        /// </summary>
        public override ArseEntity Clone()
        {
            return new ArseLine(this.GetDNA());
        }

        public List<ArseVertex> LstVertex { get; set; }
        public bool Closed { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }

        public Point3d PtStart
        {
            get
            {
                return LstVertex.FirstOrDefault().Pt3d;
            }
            set
            {
                // Overwrites the first vertex when one exists; on an empty list it adds one with
                // zero bulge.
                if (LstVertex.Count >= 1)
                {
                    LstVertex[0].Pt3d = value;
                }
                else
                {
                    LstVertex.Add(new ArseVertex(value, 0));
                }
            }
        }

        public Point3d PtEnd
        {
            get
            {
                return LstVertex.LastOrDefault().Pt3d;
            }
            set
            {
                // With fewer than two vertices the value is appended instead of overwriting. [A]
                // becomes [A, B], and on an empty list the new point is also PtStart.
                if (LstVertex.Count >= 2)
                {
                    LstVertex[LstVertex.Count - 1].Pt3d = value;
                }
                else
                {
                    LstVertex.Add(new ArseVertex(value, 0));
                }
            }
        }

        /// <summary>
        /// Fewer than two vertices draws nothing. RestoreEnvironment runs after AssertEnvironment
        /// whenever the line is visible, whether or not any geometry was emitted.
        /// </summary>
        public override void Draw(WorldDraw wd)
        {
            if (Visible)
            {
                AssertEnvironment(wd);
                if (LstVertex != null && LstVertex.Count > 1)
                {
                    // Any non-zero bulge means arcs, which the plain primitives below cannot show,
                    // so those lines go to base.Draw.
                    var hasBulge = LstVertex.Any(f => f.Bulge != 0);
                    if (StartWidth == 0 && EndWidth == 0)
                    {
                        if (!LineType.IsValid && !hasBulge)
                        {
                            // With exactly two vertices Closed has no effect here; a single world
                            // line is drawn.
                            if (LstVertex.Count == 2)
                                wd.Geometry.WorldLine(LstVertex[0].Pt3d, LstVertex[1].Pt3d);
                            else
                            {
                                // A closed line with three or more vertices becomes a polygon; an
                                // open one becomes a polyline through the vertex points in list
                                // order.
                                if (Closed)
                                    wd.Geometry.Polygon(new Point3dCollection(LstVertex.ConvertAll(f => f.Pt3d).ToArray()));
                                else
                                    wd.Geometry.Polyline(new Point3dCollection(LstVertex.ConvertAll(f => f.Pt3d).ToArray()), Vector3d.ZAxis, new IntPtr(1));
                            }
                        }
                        else
                            base.Draw(wd);
                    }
                    else
                        base.Draw(wd);
                }
                RestoreEnvironment(wd);
            }
        }

        /// <summary>
        /// Mirrors Draw for viewport geometry, with base.ViewportDraw as the fallback; changes to
        /// one branch layout should be made in both.
        /// </summary>
        public override void ViewportDraw(ViewportDraw wd)
        {
            if (Visible)
            {
                AssertEnvironment(wd);
                if (LstVertex != null && LstVertex.Count > 1)
                {
                    var hasBulge = LstVertex.Any(f => f.Bulge != 0);
                    if (StartWidth == 0 && EndWidth == 0)
                    {
                        if (!LineType.IsValid && !hasBulge)
                        {
                            if (LstVertex.Count == 2)
                                wd.Geometry.WorldLine(LstVertex[0].Pt3d, LstVertex[1].Pt3d);
                            else
                            {
                                if (Closed)
                                    wd.Geometry.Polygon(new Point3dCollection(LstVertex.ConvertAll(f => f.Pt3d).ToArray()));
                                else
                                    wd.Geometry.Polyline(new Point3dCollection(LstVertex.ConvertAll(f => f.Pt3d).ToArray()), Vector3d.ZAxis, new IntPtr(1));
                            }
                        }
                        else
                            base.ViewportDraw(wd);
                    }
                    else
                        base.ViewportDraw(wd);
                }
                RestoreEnvironment(wd);
            }
        }

        /// <summary>
        /// Returns an empty list for fewer than two vertices or when not visible; otherwise it
        /// returns exactly one entity.
        /// </summary>
        public override List<DBObject> GetDBObjects()
        {
            var result = new List<DBObject>();
            if (LstVertex.Count < 2)
            {
                return result;
            }
            if (Visible)
            {
                var hasBulge = LstVertex.Any(f => f.Bulge != 0);
                // A plain Line is produced only for two vertices with zero widths, no valid
                // linetype and no bulge; Closed is not checked in this case.
                if (LstVertex.Count == 2 && StartWidth == 0 && EndWidth == 0 && !LineType.IsValid && !hasBulge)
                {
                    var line = new Line(LstVertex[0].Pt3d, LstVertex[1].Pt3d);
                    line.ColorIndex = Color;
                    line.Layer = GetValidLayer();
                    if (LineType.IsValid)
                        line.LinetypeId = LineType;
                    // An unset (zero) scale is not assigned, so the line keeps its default scale.
                    if (LineTypeScale > 0)
                        line.LinetypeScale = LineTypeScale;
                    result.Add(line);

                }
                else
                {
                    var lstPt3D = new Point3dCollection(LstVertex.ConvertAll(f => f.Pt3d).ToArray());
                    var lstBulges = new DoubleCollection(LstVertex.ConvertAll(f => f.Bulge).ToArray());
                    // A simple Polyline2d takes the elevation from the first vertex's Z, uses the
                    // widths as its default start and end widths, and takes one bulge per vertex
                    // in the same order.
                    var polyline = new Polyline2d(Poly2dType.SimplePoly, lstPt3D, LstVertex.First().Pt3d.Z, Closed, StartWidth, EndWidth, lstBulges);
                    polyline.ColorIndex = Color;
                    polyline.Layer = GetValidLayer();
                    if (LineTypeScale > 0)
                        polyline.LinetypeScale = LineTypeScale;
                    if (LineType.IsValid)
                        polyline.LinetypeId = LineType;
                    result.Add(polyline);
                }
            }
            return result;
        }

        /// <summary>
        /// Obtém os pontos de snap de acordo com o snapmode
        /// </summary>
        /// <param name="snapMode">O modo de Snap específico</param>
        /// <param name="pickPoint">Ponto de pick selecionado</param>
        /// <param name="lastPoint">Ultimo ponto do comando</param>
        /// <param name="snapPoints">Coleção dos pontos de snap que serão devolvidos</param>
        public override void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
        {
            // Walks the segments in order. For an open A, B, C line, End gives A, B and C, and Mid
            // gives the midpoints of AB and BC. When closed, Mid also gives the midpoint of CA.
            // Other snap modes add nothing.
            for (int i = 0; i < LstVertex.Count; i++)
            {
                var pt1 = LstVertex[i].Pt3d;
                Point3d pt2;
                // On a closed line the last vertex pairs with the first. On an open line the last
                // vertex starts no segment and gives only its end snap. With one closed vertex,
                // the segment runs from that point to itself.
                if (i + 1 == LstVertex.Count)
                {
                    if (!Closed)
                    {
                        if (snapMode == ObjectSnapModes.ModeEnd)
                            snapPoints.Add(pt1);
                        break;
                    }
                    pt2 = LstVertex[0].Pt3d;
                }
                else
                    pt2 = LstVertex[i + 1].Pt3d;

                var line = new LineSegment3d(pt1, pt2);
                switch (snapMode)
                {
                    // ModeNear adds the nearest point on every segment, one point per segment,
                    // not only on the segment nearest the pick.
                    case ObjectSnapModes.ModeNear:
                        snapPoints.Add(line.GetClosestPointTo(pickPoint).Point);
                        break;
                    case ObjectSnapModes.ModeMid:
                        snapPoints.Add(line.MidPoint);
                        break;
                    case ObjectSnapModes.ModeEnd:
                        snapPoints.Add(pt1);
                        break;
                    default:
                        break;
                }
                // The temporary segment is disposed on each pass, once its snap point has been
                // read.
                line.Dispose();
            }
        }

        /// <summary>
        /// Extents come from the vertex points only, so bulge arcs and widths do not enlarge them.
        /// </summary>
        public override Arsenal.Core.Utils.GenericCadUtils.Extents GetExtents()
        {
            return new Arsenal.Core.Utils.GenericCadUtils.Extents(LstVertex.ConvertAll(f => f.Pt3d));
        }

        /// <summary>
        /// Each vertex is transformed with the same matrix and area; Closed and the widths are left
        /// unchanged.
        /// </summary>
        public override void TransformBy(Matrix3d transform, Arsenal.Core.Utils.GenericCadUtils.Extents area = null)
        {
            foreach (ArseVertex v in LstVertex)
            {
                v.TransformBy(transform, area);
            }
        }
    }
}
