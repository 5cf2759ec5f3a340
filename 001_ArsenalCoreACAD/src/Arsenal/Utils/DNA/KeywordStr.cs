using Arsenal.Core.Utils;

namespace Arsenal.Utils.DNA
{
    /// <summary>
    /// Type names that DNACadData matches values against, the culture of point text and the
    /// marker stored for a null value.
    /// </summary>
    public static class KeywordStr
    {
        public const string CULTURE = ArsenalTags.ARSE_NL_UNIVERSALNVARIANT_CODE;
        public const string NULL = Constants.XML_NULL;
        public const string VALUETYPE_BOOLEAN = "System.Boolean";
        public const string VALUETYPE_DOUBLE = "System.Double";
        public const string VALUETYPE_INT32 = "System.Int32";
        public const string VALUETYPE_STRING = "System.String";
        public const string VALUETYPE_OBJECTID = "Autodesk.AutoCAD.DatabaseServices.ObjectId";
        public const string VALUETYPE_OBJECTID_1 = "System.Nullable`1[" + VALUETYPE_OBJECTID + "]";
        public const string VALUETYPE_POINT3d = "Autodesk.AutoCAD.Geometry.Point3d";
        public const string VALUETYPE_POINT3d_1 = "System.Nullable`1[" + VALUETYPE_POINT3d + "]";
        public const string VALUETYPE_POINT2d = "Autodesk.AutoCAD.Geometry.Point2d";
        public const string VALUETYPE_POINT2d_1 = "System.Nullable`1[" + VALUETYPE_POINT2d + "]";
    }

    public static class KeywordKey
    {
        public const string BLANK = "";
        public const string LEFTPARENTHESES = "(";
        public const string RIGHTPARENTHESES = ")";
    }

    public static class DNAExtensions
    {
        /// <summary>
        /// Placeholder layer of a new hatch: the layer every drawing has.
        /// </summary>
        public const string EMPTY_DNA = "0";
    }
}
