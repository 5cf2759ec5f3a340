namespace Zennetro.Service
{
    /// <summary>
    /// The header art of the exported PDF pages; none ships with these sources, so it is a blank
    /// (transparent) placeholder of a header's shape.
    /// </summary>
    public static class ImageProvider
    {
        public static System.Drawing.Bitmap GetHeaderImage() => new System.Drawing.Bitmap(1600, 200);
    }
}
