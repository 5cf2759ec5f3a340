using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System;
using System.Collections.Generic;
using ArsenalCoreACAD.Geometrics;

namespace ArsenalCoreACAD.Geometrics
{
    #region ArseCircle
    /// <summary>
    /// A circle in CAD.
    /// </summary>
    public class ArseCircle : ArseCurve
    {
        public const string CONST_CLASS = "ArseCircle";
        public const string CONST_ATT_CENTER = "Center";
        public const string CONST_ATT_RADIUS = "Radius";
        private Point3d m_center;
        private double m_radius;


        /// <summary>
        /// Creates an instance of the ArsenalCoreACAD.Geometrics.ArseCircle class.
        /// </summary>
        public ArseCircle() : base(null) { }

        /// <summary>
        /// Rebuilds a circle from a record; absent attributes give a center at the origin and a
        /// radius of 0.0. The saved style id decides visibility, as for a new circle.
        /// </summary>
        public ArseCircle(Arsenal.Utils.DNA.DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
        {
            // Calls the base loader directly so the shared attributes, including line type and
            // scale, are read before center and radius.
            base.SetByDNA(dna);

            Center = dna.GetAtt(CONST_ATT_CENTER, new Point3d());
            Radius = dna.GetAtt(CONST_ATT_RADIUS, 0.0);
        }

        /// <summary>
        /// Saves under the class name so the record can be told apart from other entity records.
        /// </summary>
        public Arsenal.Utils.DNA.DNACadData GetDNA()
        {
            var dna = base.GetDNA(CONST_CLASS);
            dna.AddOrSetAtt(CONST_ATT_CENTER, Center);
            dna.AddOrSetAtt(CONST_ATT_RADIUS, Radius);

            return dna;
        }

        /// <summary>
        /// Copies only center, radius, color index, layer, line type and scale from the drawing
        /// circle; the normal is not kept, and drawing uses the Z axis.
        /// </summary>
        public ArseCircle(Circle entity) : base(null)
        {
            Center = entity.Center;
            Radius = entity.Radius;
            Color = entity.ColorIndex;
            Layer = entity.Layer;
            LineType = entity.LinetypeId;
            LineTypeScale = entity.LinetypeScale;
        }

        /// <summary>
        /// Creates an instance of the ArsenalCoreACAD.Geometrics.ArseCircle class.
        /// </summary>
        /// <param name="center">Circle center.</param>
        /// <param name="radius">Circle radius</param>
        /// <param name="propertyId">Circle identifier.</param>
        public ArseCircle(Point3d center, double radius,
            string propertyId = null)
            : base(propertyId)
        {
            Center = center;

            Radius = radius;
        }

        /// <summary>
        /// Returns a deep copy of this element.
        /// </summary>
        public override ArseEntity Clone()
        {
            // The copy goes through a save and reload, so it holds exactly what GetDNA writes and
            // the loader reads back.
            return new ArseCircle(GetDNA());
        }

        /// <summary>
        /// Draws the current element.
        /// </summary>
        /// <param name="wd">Graphics rendering system in which to draw.</param>
        public override void Draw(WorldDraw wd)
        {
            // A hidden circle draws nothing; the environment is set before drawing and restored
            // after it so later drawing is unaffected.
            if (Visible)
            {
                AssertEnvironment(wd);

                wd.Geometry.Circle(Center, Radius, Vector3d.ZAxis);

                RestoreEnvironment(wd);
            }
        }

        /// <summary>
        /// Draws the current element.
        /// </summary>
        /// <param name="wd">Graphics rendering system in which to draw.</param>
        public override void ViewportDraw(ViewportDraw wd)
        {
            if (Visible)
            {
                AssertEnvironment(wd);

                wd.Geometry.Circle(Center, Radius, Vector3d.ZAxis);

                RestoreEnvironment(wd);
            }
        }

        /// <summary>
        /// Returns database objects.
        /// </summary>
        public override List<DBObject> GetDBObjects()
        {
            var dbObjects = new List<DBObject>();

            // A hidden circle yields an empty list, so callers get no database object for it.
            if (Visible)
            {
                var circle = new Circle(Center, Vector3d.ZAxis, Radius)
                {
                    ColorIndex = Color,
                    Layer = GetValidLayer(),
                };

                // An invalid line type id or an unset (zero) scale is not assigned, so the new
                // circle keeps its default line type or scale.
                if (LineType.IsValid)
                    circle.LinetypeId = LineType;

                if (LineTypeScale > 0)
                    circle.LinetypeScale = LineTypeScale;

                dbObjects.Add(circle);
            }

            return dbObjects;
        }

        /// <summary>
        /// Gets the object snaps for circle.
        /// </summary>
        /// <param name="snapMode">The type of object snap requested.</param>
        /// <param name="gsSelectionMark">Selection Mark</param>
        /// <param name="pickPoint">The position of the pick box when the mouse button was pressed.</param>
        /// <param name="lastPoint">The last selected point.</param>
        /// <param name="viewTransform">The view transformation.</param>
        /// <param name="snapPoints">A set of points in the WCS that represent snap locations, returned, for the given object.</param>
        public override void GetOsnap(
         Autodesk.AutoCAD.DatabaseServices.ObjectSnapModes snapMode,
         IntPtr gsSelectionMark,
         Autodesk.AutoCAD.Geometry.Point3d pickPoint,
         Autodesk.AutoCAD.Geometry.Point3d lastPoint,
         Autodesk.AutoCAD.Geometry.Matrix3d viewTransform,
         Autodesk.AutoCAD.Geometry.Point3dCollection snapPoints)
        {
            // Only the center snap is offered; every other snap mode adds no point.
            switch (snapMode)
            {
                case ObjectSnapModes.ModeCen:
                    snapPoints.Add(Center);
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Spans the center plus and minus the radius on X and Y; for center (2, 3) and radius 1
        /// that is X 1..3 and Y 2..4. Z is not widened.
        /// </summary>
        public override Arsenal.Core.Utils.GenericCadUtils.Extents GetExtents()
        {
            var extents = new Arsenal.Core.Utils.GenericCadUtils.Extents(Center);
            extents.AddX(Center.X + Radius);
            extents.AddY(Center.Y + Radius);
            extents.AddX(Center.X - Radius);
            extents.AddY(Center.Y - Radius);

            return extents;
        }

        /// <summary>
        /// Applies a transform to selected entities.
        /// </summary>
        /// <param name="transform">The transform to be applied.</param>
        /// <param name="area">Transformation area</param>
        public override void TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d transform,
            Arsenal.Core.Utils.GenericCadUtils.Extents area = null)
        {
            // Only a center inside the area, or any center when no area is given, is moved. The
            // radius follows the transform's scale.
            if ((area == null) || (area.IsInside(Center)))
            {
                Center = Center.TransformBy(transform);
                Radius = Vector3d.XAxis.MultiplyBy(Radius).TransformBy(transform).Length;
            }
        }
        /// <summary>
        /// Gets and sets a point representing the circle's center.
        /// </summary>
        public Point3d Center { get { return m_center; } set { m_center = value; } }
        /// <summary>
        /// Gets and sets a double, the circle's radius.
        /// </summary>
        public double Radius { get { return m_radius; } set { m_radius = value; } }


    }
    #endregion ArseCircle
}
