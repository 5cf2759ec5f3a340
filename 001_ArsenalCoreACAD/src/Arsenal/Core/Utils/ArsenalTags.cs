namespace Arsenal.Core.Utils
{
    public static class ArsenalTags
    {
        /// <summary>
        /// Invariant culture, for numbers stored as text.
        /// </summary>
        public const string ARSE_NL_UNIVERSALNVARIANT_CODE = "";
    }
}

namespace Arsenal.Constant
{
    public static class GlobalConst
    {
        /// <summary>
        /// Layer used when an entity's own layer is missing: the layer every drawing has.
        /// </summary>
        public static string MdLayerBase = "0";
    }
}
