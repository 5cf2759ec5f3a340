using ArsenalCoreACAD.CadProperties;
using ArsenalCoreACAD.Geometrics;

namespace ArsenalCoreACAD.Service
{
    /// <summary>
    /// Names under which CadController stores and finds its data.
    /// </summary>
    public static class DNAPathConsts
    {
        /// <summary>
        /// Record of the style set in the named objects dictionary; MDCadStyleMgd reads it back
        /// under the same name.
        /// </summary>
        public const string REGION_Way = MDCadStyleMgd.CONST_CLASS;
        /// <summary>
        /// Ready-made geometry file, relative to the assembly folder.
        /// </summary>
        public const string REGION_PATH_DB_COMPOSITION = "Service/Composition.xml";
        public const string REFERENCE_GEO_DB_COMP = "Composition";
        public const string REFERENCE_GEO_DB_COMP_NODE_GROUP_ATT = "Group";
        public const string REFERENCE_GEO_DB_COMP_NODE_LINE = ArseLine.CONST_CLASS;
        public const string REFERENCE_GEO_DB_COMP_NODE_TEXT = ArseText.CONST_CLASS;
        public const string REFERENCE_GEO_DB_COMP_NODE_HATCH = ArseHatch.CONST_CLASS;
        public const string REFERENCE_GEO_DB_COMP_NODE_CIRCLE = ArseCircle.CONST_CLASS;
    }
}
