namespace ArsenalCoreACAD.Geometrics
{
    /// <summary>
    /// Frame drawn around an ArseText.
    /// </summary>
    public enum BoxShape
    {
        None,
        Rectangle,
        Cirecle,
        Oval
    }

    public static class Config
    {
        /// <summary>
        /// MLeader style used by ArseLeader: the one every drawing has.
        /// </summary>
        public const string CONST_LEADERSTYLENAME = "Standard";
    }
}
