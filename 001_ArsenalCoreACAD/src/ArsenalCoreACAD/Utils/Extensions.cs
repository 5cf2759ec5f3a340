/*
 * Extension and helper methods for AutoCAD geometry: dropping Z to get 2D or WPF points, finding
 * the nearest point, measuring clockwise angles, zero-padding an id's index, and converting points
 * between drawing coordinates and geolocated coordinates. The geolocation pair builds a single
 * transform from a GeoLocationData's reference point, design point, north direction and unit
 * settings. It uses GetScaleMatrix for the scaling and IsValidLatLon to decide whether the
 * reference point holds longitude and latitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

using System.Windows;
using System.Windows.Media.Imaging;

namespace ArsenalCoreACAD.Utils
{
    public static class Extensions
    {
        public static Point2d Get2D(this Point3d pt)
        {
            return new Point2d(pt.X, pt.Y);
        }

        /// <summary>
        /// Scans the list once, starting from the first element. The strict less-than keeps the
        /// earliest point on ties, and First throws on an empty list.
        /// </summary>
        public static Point3d Nearest(this Point3d pt, List<Point3d> lstPt)
        {
            double distance = lstPt.First().DistanceTo(pt);
            Point3d pointRs = lstPt.First();
            foreach (Point3d ptRef in lstPt)
            {
                double distanceRef = ptRef.DistanceTo(pt);
                if(distanceRef < distance)
                {
                    distance = distanceRef;
                    pointRs = ptRef;
                }
            }
            return pointRs;
        }

        /// <summary>
        /// Gets vector angle clockwise between it and X Axis
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static double AngleClockWise( this Vector3d vec)
        {
            Vector3d vecNorm = vec.GetNormal();
            // The angle is measured from X, and the negative Y test puts the result in the 0 to
            // 2π range.
            double angle = vecNorm.GetAngleTo(Vector3d.XAxis);
            // Example: (0,1,0) is π/2 from X but π from -Y, so it becomes 3π/2; (0,-1,0) is 0 from
            // -Y and stays π/2. Every vector with a positive Y is mirrored this way.
            var perpAngle = vecNorm.GetAngleTo(-Vector3d.YAxis);
            if (perpAngle > Math.PI / 2) angle = 2*Math.PI - angle;
            return angle;
        }

        /// <summary>
        /// Gets vector angle clockwise between it and a Reference Vector
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static double AngleClockWise(this Vector3d vec,Vector3d vecRef)
        {
            Vector3d vecNorm = vec.GetNormal();
            double angle = vecNorm.GetAngleTo(vecRef);
            // Measured against the reference vector turned a quarter clockwise, as the overload
            // above uses -Y for X (GetPerpendicularVector turns it counter-clockwise in the XY
            // plane).
            var perpAngle = vecNorm.GetAngleTo(-vecRef.GetPerpendicularVector());
            // Results lie in [0, 2π). A vector along the reference itself gives 0, because its
            // angle to the turned reference is exactly π/2 and is not mirrored.
            if (perpAngle > Math.PI / 2) angle = 2 * Math.PI - angle;
            return angle;
        }

        /// <summary>
        /// Pads the index with zeros to the digit count of the last index. With 12 ids the width is
        /// 2, so index 3 gives "03"; an id that is absent gives "-1".
        /// </summary>
        public static string IndexOfToString(this ObjectIdCollection thisList, ObjectId item)
            => thisList.IndexOf(item).ToString().PadLeft((thisList.Count - 1).ToString().Length, '0');

        public static Point3d Add(this Point3d pt, double x, double y, double z)
        {
            return new Point3d(pt.X + x, pt.Y + y, pt.Z + z);
        }

        public static Point GetPoint(this Point3d pt)
        {
            return new Point(pt.X, pt.Y);
        }

        public static Point GetPoint(this Point2d pt)
        {
            return new Point(pt.X, pt.Y);
        }

        #region Geolocation
        /// <summary>
        /// Any exception while reading the geo data object yields null instead of propagating.
        /// </summary>
        static public GeoLocationData GetGeoLocationData(Database db)
        {
            try
            {
                ObjectId geoDataObjId = db.GeoDataObject;
                return (GeoLocationData)geoDataObjId.GetObject(OpenMode.ForRead);

            }
            catch (System.Exception) { }
            return null;
        }

        /// <summary>
        /// Gets point UTM 
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d UTMtoWCS(this GeoLocationData geo, Point3d pt)
        {
            Point3d originPoint = Point3d.Origin;
            // A reference point whose X and Y fall in longitude and latitude ranges is converted
            // with TransformFromLonLatAlt; otherwise it is used as is.
            if (IsValidLatLon(geo.ReferencePoint.X, geo.ReferencePoint.Y))
                originPoint = geo.TransformFromLonLatAlt(geo.ReferencePoint);
            else
                originPoint = geo.ReferencePoint;

            // The matrices compose right to left: the point is first displaced by designPt minus
            // originPoint, then scaled, then rotated by NorthDirection about UpDirection through
            // DesignPoint.
            Matrix3d matTrans = Matrix3d.Rotation(geo.NorthDirection, geo.UpDirection, geo.DesignPoint);
            //Fix scale factor
            double hUnitConvert = UnitsConverter.GetConversionFactor(UnitsValue.Millimeters, geo.HorizontalUnits);
            double vUnitConvert = UnitsConverter.GetConversionFactor(UnitsValue.Millimeters, geo.VerticalUnits);
            double drawingUnitsConvert = UnitsConverter.GetConversionFactor(UnitsValue.Millimeters, geo.Database.Insunits);
            // X is scaled by the millimetre-to-horizontal-units factor, and Y and Z by the
            // millimetre-to-vertical-units factor.
            matTrans = matTrans * GetScaleMatrix(hUnitConvert, vUnitConvert, vUnitConvert);
            // The design point is scaled on X and Y by the unit scales, and on Z by the
            // millimetre-to-drawing-units factor, before the offset is taken.
            Point3d designPt = geo.DesignPoint.TransformBy(GetScaleMatrix
                (geo.HorizontalUnitsScale, geo.VerticalUnitsScale, drawingUnitsConvert));

            matTrans = matTrans * Matrix3d.Displacement(designPt - originPoint);

            pt = pt.TransformBy(matTrans);
            return pt;
        }

        /// <summary>
        /// Gets point WCS
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d WCStoUTM(this GeoLocationData geo, Point3d pt)
        {
            Point3d originPoint = Point3d.Origin;
            if (IsValidLatLon(geo.ReferencePoint.X, geo.ReferencePoint.Y))
                originPoint = geo.TransformFromLonLatAlt(geo.ReferencePoint);
            else
                originPoint = geo.ReferencePoint;

            // Here the factor converts drawing units to millimetres, the opposite direction to the
            // factor in UTMtoWCS.
            double drawingUnitsConvert = UnitsConverter.GetConversionFactor(geo.Database.Insunits, UnitsValue.Millimeters);

            Matrix3d matScale = GetScaleMatrix
                (geo.HorizontalUnitsScale, geo.VerticalUnitsScale, drawingUnitsConvert);
            Point3d designPt = geo.DesignPoint.TransformBy(matScale);

            Matrix3d matTrans =
                Matrix3d.Displacement(originPoint - designPt);

            matTrans = matTrans * matScale;
            // Applied right to left: rotation by the negative north direction, then matScale, then
            // displacement by originPoint minus the scaled design point.
            matTrans = matTrans *
                Matrix3d.Rotation
                (-geo.NorthDirection, geo.UpDirection, geo.DesignPoint);

            pt = pt.TransformBy(matTrans);
            return pt;

        }
        /// <summary>
        /// Diagonal matrix in row-major order with no translation, so it scales about the origin.
        /// </summary>
        private static Matrix3d GetScaleMatrix(double scaleX, double scaleY, double scaleZ)
        {
            Matrix3d mat = new Matrix3d(new double[16] { scaleX, 0, 0, 0,
                                              0, scaleY, 0, 0,
                                              0, 0, scaleZ, 0,
                                              0, 0, 0, 1 });
            return mat;
        }

        /// <summary>
        /// Gets valid Lat and Lon point
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <returns></returns>
        public static bool IsValidLatLon(double lon, double lat)
        {
            // The bounds are inclusive, and the argument order is lon then lat, matching callers
            // that pass ReferencePoint.X then Y. For example, (2.17, 41.38) passes and (450000,
            // 4580000) fails.
            return (lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180);

        }

        #endregion
    }
}
