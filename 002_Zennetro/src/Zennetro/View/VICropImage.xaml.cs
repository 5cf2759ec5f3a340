/*
 * Lets the user pan and zoom an image with the mouse and crop the part under the rectCrop
 * rectangle into a preview. The constructor gives imgFindimg a TransformGroup holding a scale and
 * then a translate transform, and each handler finds its transform in that group by type. A drag
 * starts on left-button down, which captures the mouse and records the pointer and current offset.
 * Each move then shifts the image, and button up releases capture. Preview maps the rectangle into
 * source image units and cuts the bitmap.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Media.Imaging;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VICropImage.xam.
    /// </summary>
    public partial class VICropImage : Window
    {
        /// <summary>
        /// Translate offset (origin) and pointer position in contGrid (start), both taken when a
        /// drag begins; each move sets the offset to origin plus the pointer's displacement since
        /// start.
        /// </summary>
        Point origin;
        Point start;
        
        public VICropImage()
        {
            InitializeComponent();

            var group = new TransformGroup();
            var st = new ScaleTransform();
            group.Children.Add(st);
            var tt = new TranslateTransform();
            group.Children.Add(tt);
            imgFindimg.RenderTransform = group;
            imgFindimg.MouseWheel += image_MouseWheel;
            imgFindimg.MouseLeftButtonDown += image_MouseLeftButtonDown;
            imgFindimg.MouseLeftButtonUp += image_MouseLeftButtonUp;
            imgFindimg.MouseMove += image_MouseMove;
            
        }

        void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            var imgOffset = imgFindimg.TransformToAncestor(contGrid).
                Transform(new Point(0, 0));

            // A rectangle that reaches past the image is cut to it, so the crop keeps to the part
            // of the image inside the rectangle.
            Rect area = new Rect(
                Canvas.GetLeft(rectCrop) - imgOffset.X,
                Canvas.GetTop(rectCrop) - imgOffset.Y,
                rectCrop.Width, rectCrop.Height);
            area.Intersect(new Rect(0, 0, imgFindimg.ActualWidth, imgFindimg.ActualHeight));

            // Ratio of source size to displayed size, turning displayed units into source units: a
            // 1200-wide source shown 600 wide gives factorW 2, so an area X of 50 becomes 100.
            double factorW = (imgFindimg.Source.Width / imgFindimg.ActualWidth);
            double factorH = (imgFindimg.Source.Height / imgFindimg.ActualHeight);
            

            Int32Rect resultCrop = new Int32Rect();
            // Each value is truncated toward zero by the int cast.
            resultCrop.X = (int)(area.X * factorW);
            resultCrop.Y = (int)(area.Y * factorH);
            resultCrop.Width = (int)(area.Width * factorW);
            resultCrop.Height = (int)(area.Height * factorH);

            try
            {

                // CroppedBitmap throws when the rectangle misses the image (an empty area), and the
                // preview then keeps its previous image.
                var crop = new CroppedBitmap((BitmapSource)imgFindimg.Source, resultCrop);

                imgPreview.Source = crop;
            }
            catch { }            
        }

        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgFindimg.ReleaseMouseCapture();
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves shift the image only while a drag holds mouse capture, so plain hovering does
            // nothing.
            if (!imgFindimg.IsMouseCaptured) return;

            var tt = (TranslateTransform)((TransformGroup)imgFindimg.RenderTransform).
                Children.First(tr => tr is TranslateTransform);
            Vector v = start - e.GetPosition(contGrid);
            tt.X = origin.X - v.X;
            tt.Y = origin.Y - v.Y;
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgFindimg.CaptureMouse();
            var tt = (TranslateTransform)((TransformGroup)imgFindimg.RenderTransform).
                  Children.First(tr => tr is TranslateTransform);

            start = e.GetPosition(contGrid);            
            origin = new Point(tt.X, tt.Y);

        }

        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var st = (ScaleTransform)((TransformGroup)imgFindimg.RenderTransform).Children.First(tr => tr is ScaleTransform);
            // Each notch changes the scale by a fixed 0.05 whatever the delta's size; a step that
            // would take ScaleX below 0.02 or above 3 is dropped, so at 2.98 a further step up is
            // refused.
            double velocity = e.Delta > 0 ? 0.05 : -0.05;
            if (st.ScaleX + velocity < 0.02 || st.ScaleX + velocity > 3)
            {
                return;
            }

            // ScaleY moves in step with ScaleX, so the image keeps its proportions.
            st.ScaleX += velocity;
            st.ScaleY += velocity;
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }  
    }
}
