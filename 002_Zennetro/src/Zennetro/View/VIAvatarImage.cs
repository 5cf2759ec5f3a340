/*
 * Lets the user pan and zoom a photo inside a fixed frame, then saves a square crop of it as the
 * current user's avatar. The constructor loads the file, rotates it according to its EXIF
 * orientation, fits it so its longer side is 500 display pixels, and wires the mouse handlers.
 * Panning and zooming never change the bitmap itself; they only change brdImg's size and margins,
 * and AdjustLeftNeTop clamps those margins after every change. On save, Button_Click maps the
 * fixed 128-pixel square at display offset (190, 160) back to bitmap pixels, using
 * m_imgShownWidth, which the constructor and the wheel handler keep equal to the shown width.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Arsenal.Core.Utils;
using Zennetro.Service;
using Point = System.Windows.Point;

namespace Zennetro.View
{
  public partial class VIAvatarImage: Window
    {
        /// <summary>
        /// Loaded and oriented once in the constructor; each handler returns early if it is null,
        /// and the save crops from it at full resolution.
        /// </summary>
        private Bitmap m_processBitmap;
        /// <summary>
        /// Last pointer position, relative to canvasContainer, from which each mouse-move delta is
        /// measured; the constructor seeds it with the bitmap centre, but the first button press
        /// replaces it.
        /// </summary>
        private Point _prev;
        /// <summary>
        /// Displayed image width, which the save uses to turn display offsets into bitmap pixels;
        /// it has to be updated whenever brdImg.Width changes.
        /// </summary>
        private double m_imgShownWidth = 0;

        /// <summary>
        /// The folder and the id are joined without adding a separator, so FolderAppData must
        /// already end with one.
        /// </summary>
        public static string AvatarImageFilePath => Controller.FolderAppData + Controller.UserCurrent.Id + ".png";

        /// <summary>
        /// Set correct orientation to the bitmap according to EXIF metadata
        /// </summary>
        /// <param name="bitmapProcess"></param>
        private void SetCorrectOrientation(Bitmap bitmapProcess)
        {
            // Get the orientation property
            PropertyItem orientationProperty =
                bitmapProcess.PropertyItems.FirstOrDefault(x => x.Id == 0x0112);

            // Images without the orientation tag are left as loaded.
            if (orientationProperty == null) return;

            // Only the first byte of the tag value is read; values other than 2 to 8 pass every
            // test below and leave the bitmap unchanged.
            byte byOrientation = orientationProperty.Value[0];

            // RotateFlip changes the bitmap in place, so the caller's reference sees the rotated
            // image without anything being returned.
            if (byOrientation == 0x2) bitmapProcess.RotateFlip(RotateFlipType.RotateNoneFlipX);
            if (byOrientation == 0x3) bitmapProcess.RotateFlip(RotateFlipType.Rotate180FlipNone);
            if (byOrientation == 0x4) bitmapProcess.RotateFlip(RotateFlipType.Rotate180FlipX);
            if (byOrientation == 0x5) bitmapProcess.RotateFlip(RotateFlipType.Rotate90FlipX);
            if (byOrientation == 0x6) bitmapProcess.RotateFlip(RotateFlipType.Rotate90FlipNone);
            if (byOrientation == 0x7) bitmapProcess.RotateFlip(RotateFlipType.Rotate270FlipX);
            if (byOrientation == 0x8) bitmapProcess.RotateFlip(RotateFlipType.Rotate270FlipNone);
        }

        /// <summary>
        /// Display pixels per bitmap pixel; the wheel handler adds its step to this and derives the
        /// shown size from it.
        /// </summary>
        private double zoomRatio = 1;

        public VIAvatarImage(string imgPath)
        {
            InitializeComponent();
            //------------------------------------------------------
            m_processBitmap = new Bitmap(imgPath); // open the file!

            // Orientation is fixed before any size is read, so the widths and heights below are
            // those of the rotated image.
            SetCorrectOrientation(m_processBitmap);

            // Fit into a 500 by 500 box: a 4000 x 3000 bitmap becomes 500 x 375 (integer
            // division), with a top margin of (500 - 375) / 2 = 62.5 to centre it vertically.
            if (m_processBitmap.Width > m_processBitmap.Height)
            {
                brdImg.Width = 500;
                brdImg.Height = m_processBitmap.Height * 500 / m_processBitmap.Width;

                double marginTop = (500 - brdImg.Height) / 2;
                brdImg.Margin = new Thickness(0,marginTop,0,0);
            }
            else
            {
                // Portrait or square: the height becomes 500 and the width scales, so 3000 x 4000
                // gives 375 wide with a left margin of 62.5.
                brdImg.Width = m_processBitmap.Width * 500 / m_processBitmap.Height;
                brdImg.Height = 500;

                double marginLeft = (500 - brdImg.Width) / 2;
                brdImg.Margin = new Thickness(marginLeft, 0, 0, 0);
            }

            // canvasContainer is sized to the full bitmap, and drag positions are measured
            // relative to it.
            canvasContainer.Width = m_processBitmap.Width;
            canvasContainer.Height = m_processBitmap.Height;
            m_img.Source = m_processBitmap.GetImageSource();
            _prev = new Point(m_processBitmap.Width/2, m_processBitmap.Height/2);

            m_imgShownWidth = brdImg.Width;

            zoomRatio = 500.0/m_processBitmap.Width;

            grdImageHolder.MouseWheel += grdImageHolder_MouseWheel;
            grdImageHolder.MouseLeftButtonDown += grdImageHolder_MouseLeftButtonDown;
            grdImageHolder.MouseMove += grdImageHolder_MouseMove;
            grdImageHolder.MouseLeftButtonUp += V_MouseUp;

            DataContext = this;
        }

        /// <summary>
        /// Zoom in and out from mouse wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdImageHolder_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_processBitmap == null)
                return;

            // Each wheel notch changes the shown width by 10 display pixels: for a 2000-pixel-wide
            // bitmap the step is 10 / 2000 = 0.005, and 2000 * 0.005 = 10.
            double delta = e.Delta > 0 ? 10.0 / m_processBitmap.Width : -(10.0 / m_processBitmap.Width);

            zoomRatio += delta;

            // A first lower bound; the 128-pixel rule below usually raises the ratio further.
            if (zoomRatio < 0.05)
                zoomRatio = 0.05;

            double newWidth = m_processBitmap.Width * zoomRatio;
            double newHeight = m_processBitmap.Height * zoomRatio;

            // The shorter side is held at 128 display pixels or more, the size of the saved
            // square, so the crop always fits inside the image; for example, a 1000 x 2000 bitmap
            // cannot go below a ratio of 0.128.
            if (newWidth <= newHeight)
            {
                if (newWidth < 128)
                {
                    zoomRatio = 128 / (double)m_processBitmap.Width;
                }
            }
            else
            {
                if (newHeight < newWidth)
                {
                    if (newHeight < 128)
                    {
                        zoomRatio = 128 / (double)m_processBitmap.Height;
                    }
                }
            }

            newWidth = m_processBitmap.Width * zoomRatio;
            newHeight = m_processBitmap.Height * zoomRatio;

            double diffW = newWidth - brdImg.Width;
            double diffH = newHeight - brdImg.Height;

            // Shift the margins so the point 250 display pixels into the holder stays over the
            // same image point while the margin is non-positive: with margin -100 and width 1000
            // growing to 1010, moveLeft = 350 * 10 / 1000 = 3.5, and the new margin of -103.5 puts
            // image x 353.5 (still 35% across) at 250.
            double moveLeft = (Math.Abs(brdImg.Margin.Left) + 250) * diffW / brdImg.Width;
            double moveTop = (Math.Abs(brdImg.Margin.Top) + 250) * diffH / brdImg.Height;
            double left = brdImg.Margin.Left - moveLeft;
            double top = brdImg.Margin.Top - moveTop;

            brdImg.Width = newWidth;
            brdImg.Height = newHeight;

            // Clamp against the new size before applying so the image always covers the crop
            // circle.
            AdjustLeftNeTop(ref left, ref top);

            brdImg.Margin = new Thickness(left, top, 0, 0);

            // Keeps the save's scale factor in step with the new size.
            m_imgShownWidth = brdImg.Width;
        }

        /// <summary>
        /// Allow user to move the image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdImageHolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_processBitmap == null)
                return;

            // Drag start point; it is taken relative to canvasContainer, which stays in place while
            // the margin changes move brdImg inside it.
            _prev = e.GetPosition(canvasContainer);
        }

        private void grdImageHolder_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_processBitmap == null)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(canvasContainer);
                // Delta since the previous event; adding it to the margin makes the image follow
                // the pointer.
                double x = (position.X - _prev.X);
                double y = (position.Y - _prev.Y);

                double left = brdImg.Margin.Left + x;
                double top = brdImg.Margin.Top + y;

                AdjustLeftNeTop(ref left, ref top);

                brdImg.Margin = new Thickness(left, top, 0, 0);

                // Moving the reference point on every event keeps each delta incremental instead
                // of cumulative from the press.
                _prev = position;
            }
        }

        /// <summary>
        /// Clamps a proposed top-left margin so the 128-pixel save square at display offset (190,
        /// 160) lies inside the image: l &lt;= 190 keeps the square's left edge at or right of the
        /// image's left edge, and l &gt;= -(Width - 318), where 318 = 190 + 128, keeps its right
        /// edge within the image; 160 and 288 do the same vertically. For a width of 600, l ranges
        /// from -282 to 190.
        /// </summary>
        private void AdjustLeftNeTop(ref double l, ref double t)
        {
            if (l > 190)
                l = 190;

            if (t > 160)
                t = 160;

            if (l < -(brdImg.Width - 318))
                l = -(brdImg.Width - 318);

            if (t < -(brdImg.Height - 288))
                t = -(brdImg.Height - 288);
        }

        private void V_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_processBitmap == null)
                return;

            _prev = e.GetPosition(canvasContainer);
        }

        /// <summary>
        /// Save image and set dialog response to true
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_processBitmap != null)
            {
                try
                {
                    // Bitmap pixels per display pixel: a 2000-wide bitmap shown 500 wide gives 4.
                    double cropScale = m_processBitmap.Width / m_imgShownWidth;
                    // Display offset of the save square inside the image; AdjustLeftNeTop keeps it
                    // between 0 and the shown width minus 128.
                    double left = 190 - brdImg.Margin.Left;
                    double top = 160 - brdImg.Margin.Top;

                    double width = 128 * cropScale;
                    double height = 128 * cropScale;

                    // With scale 4 and margins (-100, -40), left 290 and top 200 map to a
                    // rectangle at (1160, 800) sized 512 x 512; the int casts truncate toward
                    // zero.
                    var cropRect = new Rectangle((int)(left * cropScale), (int)(top * cropScale),
                        (int)width, (int)height);

                    Bitmap target = m_processBitmap.Clone(cropRect, m_processBitmap.PixelFormat);

                    EncoderParameters ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 75L);
                    // Encodes as JPEG at quality 75 whatever the path's extension; First throws if
                    // no JPEG encoder is registered, and the catch below shows that message.
                    ImageCodecInfo myImageCodecInfo = ImageCodecInfo.GetImageEncoders().First(x => x.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);

                    // Any previous avatar file is removed before the new one is written.
                    if (File.Exists(AvatarImageFilePath))
                        File.Delete(AvatarImageFilePath);

                    target.Save(AvatarImageFilePath, myImageCodecInfo, ep);

                    // DialogResult is set only once the save succeeds; on any exception the dialog
                    // stays open and the error is shown.
                    DialogResult = true;

                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Cancel path: the dialog reports false and no file is written.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
