using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Image and path helpers of the Zennetro views. The images looked up by key have no art in
    /// these sources, so a key gives a blank (transparent) placeholder of the asked size.
    /// </summary>
    public static partial class GenericUtils
    {
        public static DrawingImage GetImageFromRD(this string name, int size = 16, object owner = null)
        {
            double side = size > 0 ? size : 16;
            var image = new DrawingImage(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, side, side))));
            image.Freeze();
            return image;
        }

        public static System.Drawing.Bitmap GetBitmapFromRD(this string name, int size)
        {
            return new System.Drawing.Bitmap(Math.Max(size, 1), Math.Max(size, 1));
        }

        public static BitmapImage GetBitmapImage(this System.Drawing.Image img)
        {
            var ms = new MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            return LoadBitmapImage(ms);
        }

        public static ImageSource GetImageSource(this System.Drawing.Bitmap bmp) => bmp.GetBitmapImage();

        public static BitmapImage GetBitmapImageFromPath(string path)
        {
            using (var fs = File.OpenRead(path))
                return LoadBitmapImage(fs);
        }

        static BitmapImage LoadBitmapImage(Stream stream)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The path of toPath relative to the folder of the file fromPath (toPath itself when the
        /// two are on different drives).
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            var fromUri = new Uri(Path.GetFullPath(fromPath));
            var toUri = new Uri(Path.GetFullPath(toPath));
            if (fromUri.Scheme != toUri.Scheme)
                return toPath;
            var relative = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }

        [DllImport("user32.dll")]
        static extern bool PrintWindow(IntPtr hwnd, IntPtr hdc, uint flags);
        [DllImport("user32.dll")]
        static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);
        [StructLayout(LayoutKind.Sequential)]
        struct RECT { public int Left, Top, Right, Bottom; }

        /// <summary>
        /// Captures the window, less cutWidth and cutHeight of frame: half of cutWidth on each side
        /// and the rest of cutHeight (the title bar) at the top.
        /// </summary>
        public static System.Drawing.Bitmap PrintWindow(IntPtr hwnd, int cutWidth, int cutHeight)
        {
            GetWindowRect(hwnd, out RECT rc);
            int width = Math.Max(rc.Right - rc.Left, 1), height = Math.Max(rc.Bottom - rc.Top, 1);
            var full = new System.Drawing.Bitmap(width, height);
            using (var g = System.Drawing.Graphics.FromImage(full))
            {
                IntPtr hdc = g.GetHdc();
                PrintWindow(hwnd, hdc, 0);
                g.ReleaseHdc(hdc);
            }
            if (cutWidth == 0 && cutHeight == 0)
                return full;
            var area = new System.Drawing.Rectangle(cutWidth / 2, cutHeight - cutWidth / 2,
                Math.Max(width - cutWidth, 1), Math.Max(height - cutHeight, 1));
            using (full)
                return full.Clone(area, full.PixelFormat);
        }
    }
}
