namespace ArsenalCoreACAD.CadProperties
{
    /// <summary>
    /// Kind of value a style setting holds, which decides its editor.
    /// </summary>
    public enum StyleAttType
    {
        CHECKBOX,
        DOUBLE,
        COLOR,
        LINETYPE,
        TEXTSTYLE,
        LAYER,
        HATCH,
        MLEADER
    }

    /// <summary>
    /// IDs of the style settings that MDCadStyle applies, and the separator inside a colour value.
    /// </summary>
    public static class CmdCADStyleAttTypeGroup
    {
        public const string AttActive = nameof(AttActive);
        public const string AttColor = nameof(AttColor);
        public const string AttLayer = nameof(AttLayer);
        public const string AttLineType = nameof(AttLineType);
        public const string AttLineTypeScale = nameof(AttLineTypeScale);
        public const string AttTextStyle = nameof(AttTextStyle);
        public const string AttLeadStyle = nameof(AttLeadStyle);
        public const string AttTextHeight = nameof(AttTextHeight);
        public const string AttHatchScale = nameof(AttHatchScale);
        public const string AttHatchAngle = nameof(AttHatchAngle);
        public const string AttHatchPatternName = nameof(AttHatchPatternName);
        public const string AttPolylineWidth = nameof(AttPolylineWidth);
        public const string AttSplit = "_BYCOLOR_/";
    }
}
