namespace Zennetro.ViewModel
{
    /// <summary>
    /// Names of the drawing-style properties whose change the style view model announces.
    /// </summary>
    public static class NPChanged_Arg
    {
        public const string dLeft = nameof(dLeft);
        public const string dTop = nameof(dTop);
        public const string StrokeColorCode = nameof(StrokeColorCode);
        public const string StrokeColor = nameof(StrokeColor);
        public const string StrokeOpacity = nameof(StrokeOpacity);
        public const string StrokeThickness = nameof(StrokeThickness);
        public const string StrokeLine = nameof(StrokeLine);
        public const string ShowStrokeColor = nameof(ShowStrokeColor);
        public const string FillColorCode = nameof(FillColorCode);
        public const string FillColor = nameof(FillColor);
        public const string FillOpacity = nameof(FillOpacity);
        public const string ShowFillColor = nameof(ShowFillColor);
        public const string TextFont = nameof(TextFont);
        public const string TextSize = nameof(TextSize);
    }
}
