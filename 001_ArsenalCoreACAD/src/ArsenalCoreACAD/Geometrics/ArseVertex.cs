using Arsenal.Core.Utils;
using Autodesk.AutoCAD.Geometry;
using System;

using Arsenal.Utils.DNA;

namespace ArsenalCoreACAD.Geometrics
{
    #region ArseVertex
    /// <summary>
    /// A polyline vertex: a position and the bulge of the segment that starts there.
    /// </summary>
    public class ArseVertex
    {
        public const string CONST_CLASS = "ArseVertex";
        public const string CONST_ATT_POINT = "Point";
        public const string CONST_ATT_BULGE = "Bulge";

        private Point3d m_Pt3d;
        private double m_bulge;

        /// <summary>
        /// Creates an instance of the ArseVertex class.
        /// </summary>
        /// <param name="pt3d">Vertex position.</param>
        /// <param name="bulge">Vertex bulge.</param>
        public ArseVertex(Point3d pt3d, double bulge)
        {
            Pt3d = pt3d;
            Bulge = bulge;
        }

        /// <summary>
        /// Creates an instance of the ArseVertex class.
        /// </summary>
        /// <param name="pt2d">Vertex position in the XY plane.</param>
        /// <param name="bulge">Vertex bulge.</param>
        public ArseVertex(Point2d pt2d, double bulge)
        {
            // Sets only X and Y, so Z stays at its default of 0.
            Pt2d = pt2d;
            Bulge = bulge;
        }

        public ArseVertex(DNACadData dna)
        {
            Pt3d = dna.GetAtt(CONST_ATT_POINT, new Point3d());

            // The bulge is read as text and parsed with a fixed culture so the decimal separator
            // does not depend on the machine's regional settings.
            var culture = new System.Globalization.CultureInfo(ArsenalTags.ARSE_NL_UNIVERSALNVARIANT_CODE);
            var bulgeS = dna.GetAtt<string>(CONST_ATT_BULGE);
            // Throws when the bulge attribute is absent or not a number, unlike the point, which
            // falls back to the origin.
            Bulge = double.Parse(bulgeS, culture);
        }

        /// <summary>
        /// Returns a deep copy of this element.
        /// </summary>
        public virtual ArseVertex Clone()
        {
            // The copy goes through a save and reload, so the bulge passes through its text form.
            return new ArseVertex(GetDNA());
        }

        public DNACadData GetDNA()
        {
            var dna = new DNACadData(CONST_CLASS, true);
            dna.AddOrSetAtt(CONST_ATT_POINT, Pt3d);
            // The bulge is written as text in the same fixed culture the reader parses it with.
            dna.AddOrSetAtt(CONST_ATT_BULGE, Bulge.ToString(new System.Globalization.CultureInfo(ArsenalTags.ARSE_NL_UNIVERSALNVARIANT_CODE)));

            return dna;
        }

        /// <summary>
        /// Apply a transform to the current vertex.
        /// </summary>
        /// <param name="transform">The transform to be applied.</param>
        /// <param name="area">Transformation area</param>
        public virtual void TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d transform,
            Arsenal.Core.Utils.GenericCadUtils.Extents area = null)
        {
            if ((area == null) || (area.IsInside(Pt3d)))
            {
                // The bulge follows the same area rule as the point: no area means always
                // transform.
                Pt3d = Pt3d.TransformBy(transform);

                // The transformed X and Y axes are compared to decide whether the transform
                // mirrors, which reverses arc direction.
                Vector3d xAxis = Vector3d.XAxis;
                Vector3d yAxis = Vector3d.YAxis;

                xAxis = xAxis.TransformBy(transform);
                yAxis = yAxis.TransformBy(transform);

                Vector3d xPerp = xAxis.GetPerpendicularVector();
                double angleBetweenBulge = xPerp.GetAngleTo(yAxis);

                Vector3d yPerp = yAxis.GetPerpendicularVector();
                double angleBetweenLeft = yPerp.GetAngleTo(xAxis);

                // When either test signals a reversal, the bulge changes sign so the arc keeps
                // bending the same way on screen after the transform.
                if (!Arsenal.Core.Utils.Extensions.EqualWithFuzz(angleBetweenBulge, 0) || !Arsenal.Core.Utils.Extensions.EqualWithFuzz(angleBetweenLeft, Math.PI))
                {

                    Bulge = -Bulge;
                }

            }
        }

        
        /// <summary>
        /// Gets and sets a Autodesk.AutoCAD.Geometry.Point3d representing this vertex position.
        /// </summary>
        public Point3d Pt3d { get { return m_Pt3d; } set { m_Pt3d = value; } }

        /// <summary>
        /// Gets and sets a Autodesk.AutoCAD.Geometry.Point2d representing this vertex position.
        /// </summary>
        public Point2d Pt2d { get { return new Point2d(Pt3d.X, Pt3d.Y); }
                              // Setting the 2D position keeps the current Z.
                              set { Pt3d = new Point3d(value.X, value.Y, Pt3d.Z); }
        }

        /// <summary>
        /// Gets and sets a double, this vertex bulge.
        /// </summary>
        public double Bulge { get { return m_bulge; } set { m_bulge = value; } }
     
        
    }
    #endregion ArseVertex
}
