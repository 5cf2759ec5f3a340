namespace DiagramDesigner
{
    /// <summary>
    /// Names of the size and angle properties of a canvas box, announced after a thumb changes them.
    /// </summary>
    public static class GlobalDim
    {
        public const string Height = nameof(Height);
        public const string Width = nameof(Width);
        public const string Rotation = nameof(Rotation);
    }
}
