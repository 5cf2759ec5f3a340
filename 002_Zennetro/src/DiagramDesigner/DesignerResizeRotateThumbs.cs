/*
 * Two WPF Thumb subclasses let a user resize and rotate a designer item on a canvas by dragging,
 * writing the results into a VMCanvasBox view model and raising its change notifications. Each
 * thumb captures state in DragStarted (presenter, canvas, view model, starting size or angle), and
 * every DragDelta reads that state, so DragDelta relies on DragStarted having run first.
 * ResizeThumb reads its own HorizontalAlignment and VerticalAlignment to know which edge or corner
 * it drags. It flips mirroring when the box is dragged past zero size, keeps proportions while
 * Control is held, and shows a SizeAdorner for the length of the drag. RotateThumb turns mouse
 * movement around the item's transform origin into a whole-degree rotation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Zennetro.ViewModel;
using System.Windows.Forms;

namespace DiagramDesigner
{
  public class ResizeThumb : Thumb
  {

    private RotateTransform rotateTransform;
    private double angle;
    private Adorner hintAdorner;
    private Point transformOrigin;
    private ContentPresenter presenter;
    private Canvas canvas;
    private VMCanvasBox box;
    /// <summary>
    /// Running size of the item, updated by each drag delta; it turns negative when the dragged
    /// edge crosses the opposite one.
    /// </summary>
    private double width;
    private double height;
    /// <summary>
    /// Mirroring flags as they were when the drag started, so a flip is always toggled relative to
    /// the start state rather than on every delta.
    /// </summary>
    private bool horzMirrored;
    private bool vertMirrored;

    public ResizeThumb()
    {
      DragStarted += ResizeThumb_DragStarted;
      DragDelta += ResizeThumb_DragDelta;
      DragCompleted += ResizeThumb_DragCompleted;
    }

    void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
    {
      // DataContext is expected to be the designer ContentControl, and its visual parent is the
      // ContentPresenter hosted by the canvas.
      ContentControl designerItem = DataContext as ContentControl;
      presenter = VisualTreeHelper.GetParent(designerItem) as ContentPresenter;
      if (presenter == null) return;
      canvas = VisualTreeHelper.GetParent(presenter) as Canvas;
      DependencyObject parent = VisualTreeHelper.GetParent(presenter);
      // The canvas used for the adorner layer is the presenter's grandparent.
      canvas = VisualTreeHelper.GetParent(parent) as Canvas;
      box = presenter.DataContext as VMCanvasBox;
      // Width and height start from the rendered size and are then adjusted by each delta.
      width = presenter.ActualWidth;
      height = presenter.ActualHeight;
      horzMirrored = box.HorizMirrored;
      vertMirrored = box.VertMirrored;
      // The size hint is shown only when a canvas and its adorner layer are found; DragCompleted
      // removes it.
      if (canvas != null)
      {
        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(canvas);
        if (adornerLayer != null)
        {
          hintAdorner = new SizeAdorner(designerItem);
          adornerLayer.Add(hintAdorner);
        }
      }
    }

    void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
      // With no presenter from DragStarted, the delta is swallowed without changing the box.
      if (presenter == null)
      {
        e.Handled = true;
        return;
      }
      double deltaHorizontal = e.HorizontalChange;
      double deltaVertical = e.VerticalChange;
      // Degrees are converted to radians for the position corrections below, which keep the
      // opposite edge in place on screen while the box is rotated.
      double theta = (box.Rotation * Math.PI) / 180.0;
      double relativeX = 0.5;
      double relativeY = 0.5;
      double w = box.Width;
      double h = box.Height;
      double left = box.Left;
      double top = box.Top;
      double wPostRelativeX = 0.0;
      double wPostRelativeY = 0.0;
      System.Windows.HorizontalAlignment ha = HorizontalAlignment;
      System.Windows.VerticalAlignment va = VerticalAlignment;
      // Holding Control switches on aspect-ratio mode.
      bool keepAspectRatio = (System.Windows.Forms.Control.ModifierKeys == Keys.Control);
      // Mirror detection runs for every non-proportional drag and, in proportional mode, only for
      // edge thumbs.
      if (!(keepAspectRatio) || (ha == System.Windows.HorizontalAlignment.Stretch) || (va == System.Windows.VerticalAlignment.Stretch))
      {
        switch (HorizontalAlignment)
        {
          case System.Windows.HorizontalAlignment.Left:
            width -= deltaHorizontal;
            // Example: width 100 and delta 130 give width -30, so the flag flips; width returns to
            // 100 and, with box.Width 100, the delta becomes 30, applied as a right-edge drag.
            box.HorizMirrored = ((width < 0.0)) ? !horzMirrored : horzMirrored;
            if (width < 0.0)
            {
              ha = System.Windows.HorizontalAlignment.Right;
              width = width + deltaHorizontal;
              deltaHorizontal = deltaHorizontal - box.Width;
            }
            break;
          case System.Windows.HorizontalAlignment.Right:
            width += deltaHorizontal;
            box.HorizMirrored = ((width < 0.0)) ? !horzMirrored : horzMirrored;
            if (width < 0.0)
            {
              ha = System.Windows.HorizontalAlignment.Left;
              width = width - deltaHorizontal;
              deltaHorizontal = deltaHorizontal + box.Width;
            }
            break;
        }
        switch (VerticalAlignment)
        {
          case System.Windows.VerticalAlignment.Bottom:
            height += deltaVertical;
            box.VertMirrored = ((height < 0.0)) ? !vertMirrored : vertMirrored;
            if (height < 0.0)
            {
              va = System.Windows.VerticalAlignment.Top;
              height = height - deltaVertical;
              deltaVertical = deltaVertical + box.Height;
            }
            break;
          case System.Windows.VerticalAlignment.Top:
            height -= deltaVertical;
            box.VertMirrored = ((height < 0.0)) ? !vertMirrored : vertMirrored;
            if (height < 0.0)
            {
              va = System.Windows.VerticalAlignment.Bottom;
              height = height + deltaVertical;
              deltaVertical = deltaVertical - box.Height;
            }
            break;
        }
      }
      // resizeRatio is the plain width/height, while ratio carries the signs of the dragged edges.
      // For a top-left corner with w 200 and h 100, ratio = (200·-1)/(100·-1) = 2.
      double resizeRatio = w / h;
      double availDirX = (ha == System.Windows.HorizontalAlignment.Left) ? -1 : 1;
      double availDirY = (va == System.Windows.VerticalAlignment.Top) ? -1 : 1;
      double ratio = w * availDirX / (h * availDirY);
      // In proportional mode, edge thumbs shift the position by half the size change.
      double denominator = (keepAspectRatio) ? 2.0 : 1.0;
      if (keepAspectRatio)
      {
        if ((((ha == System.Windows.HorizontalAlignment.Left) || (ha == System.Windows.HorizontalAlignment.Right)) && (((va == System.Windows.VerticalAlignment.Top) || (va == System.Windows.VerticalAlignment.Bottom)))))
        {
          var absDHorizontal = Math.Abs(deltaHorizontal);
          var absDVertical = Math.Abs(deltaVertical);

          // The smaller delta drives the other one: dh 10, dv 30 and ratio 2 give dv = 5.
          if (absDHorizontal < absDVertical)
            deltaVertical = deltaHorizontal / ratio;
          else
            deltaHorizontal = deltaVertical * ratio;
        }
      }

      switch (ha)
      {
        // At theta 0 the sine and 1-cos terms vanish, so a left-edge drag moves left by exactly
        // the delta and shrinks the width by the same amount.
        case System.Windows.HorizontalAlignment.Left:
          wPostRelativeX = deltaHorizontal;
          top += wPostRelativeX * Math.Sin(theta) - relativeX * wPostRelativeX * Math.Sin(theta);
          left += wPostRelativeX * Math.Cos(theta) + relativeX * wPostRelativeX * (1.0 - Math.Cos(theta));
          w -= wPostRelativeX;
          break;
        // A right-edge drag changes position only to compensate for rotation; at theta 0, top and
        // left stay unchanged.
        case System.Windows.HorizontalAlignment.Right:
          wPostRelativeX = -deltaHorizontal;
          top += -(relativeX * wPostRelativeX * Math.Sin(theta));
          left += wPostRelativeX * relativeX * (1.0 - Math.Cos(theta));
          w -= wPostRelativeX;
          break;
        // A top or bottom edge thumb in proportional mode derives the width change from the
        // vertical delta times the original width/height.
        case System.Windows.HorizontalAlignment.Stretch:
          if (keepAspectRatio)
          {
            wPostRelativeX = ((va == System.Windows.VerticalAlignment.Bottom) ? -deltaVertical : deltaVertical) * (resizeRatio);
            top += ((wPostRelativeX * Math.Sin(theta)) - (relativeX * wPostRelativeX * Math.Sin(theta))) / (denominator);
            left += ((wPostRelativeX * Math.Cos(theta)) + (relativeX * wPostRelativeX * (1.0 - Math.Cos(theta)))) / (denominator);
            w -= wPostRelativeX;
          }
          break;
      }

      switch (va)
      {
        case System.Windows.VerticalAlignment.Bottom:
          wPostRelativeY = -deltaVertical;
          top += (relativeY * wPostRelativeY * (1.0 - Math.Cos(-theta)));
          left += -(wPostRelativeY * relativeY * Math.Sin(-theta));
          h -= wPostRelativeY;
          break;
        // At theta 0 a top-edge drag moves top by the delta and shrinks the height by the same
        // amount.
        case System.Windows.VerticalAlignment.Top:
          wPostRelativeY = deltaVertical;
          top += (wPostRelativeY * Math.Cos(-theta)) + (relativeY * wPostRelativeY * (1.0 - Math.Cos(-theta)));
          left += (wPostRelativeY * Math.Sin(-theta)) - (relativeY * wPostRelativeY * Math.Sin(-theta));
          h -= wPostRelativeY;
          break;
        // A left or right edge thumb in proportional mode derives the height change from the
        // horizontal delta divided by the original ratio.
        case System.Windows.VerticalAlignment.Stretch:
          if (keepAspectRatio)
          {
            wPostRelativeY = ((ha == System.Windows.HorizontalAlignment.Right) ? -deltaHorizontal : deltaHorizontal) / (resizeRatio);
            top += ((wPostRelativeY * Math.Cos(-theta)) + (relativeY * wPostRelativeY * (1.0 - Math.Cos(-theta)))) / (denominator);
            left += ((wPostRelativeY * Math.Sin(-theta)) - (relativeY * wPostRelativeY * Math.Sin(-theta))) / (denominator);
            h -= wPostRelativeY;
          }
          break;
      }



      box.Top = top;
      box.Left = left;
      // Sizes are clamped to 0.001 so the box never gets a zero or negative dimension.
      box.Height = (h <= 0.0) ? 0.001 : h;
      box.FirePropertyChanged(GlobalDim.Height);
      box.Width = (w <= 0.0) ? 0.001 : w;
      box.FirePropertyChanged(GlobalDim.Width);
      e.Handled = true;
    }

    void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
    {
      if (hintAdorner != null)
      {
        // The canvas captured in DragStarted is reused to find the layer the hint was added to.
        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(canvas);

        if (adornerLayer != null)
          adornerLayer.Remove(hintAdorner);
        hintAdorner = null;
      }
    }


  }



  public class RotateThumb : Thumb
  {

    private double rotationAngle;
    private RotateTransform rotateTransform;
    private Vector startVector;
    private Point centerPoint;
    private ContentPresenter presenter;
    private Canvas canvas;
    private VMCanvasBox vm;

    public RotateThumb()
    {
      DragDelta += RotateThumb_DragDelta;
      DragStarted += RotateThumb_DragStarted;
    }

    void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
    {
      ContentControl designerItem = DataContext as ContentControl;
      presenter = VisualTreeHelper.GetParent(designerItem) as ContentPresenter;
      vm = presenter.DataContext as VMCanvasBox;
      if (presenter != null)
      {
        canvas = VisualTreeHelper.GetParent(presenter) as Canvas;
        if (canvas != null)
        {
          // The rotation centre is the presenter's RenderTransformOrigin scaled by its size and
          // translated into canvas coordinates.
          centerPoint = presenter.TranslatePoint(new Point(presenter.Width * presenter.RenderTransformOrigin.X, presenter.Height * presenter.RenderTransformOrigin.Y), canvas);
          Point startPoint = Mouse.GetPosition(canvas);
          // The start vector from the centre to the mouse is the reference that later mouse
          // positions are measured against.
          startVector = Point.Subtract(startPoint, centerPoint);
          rotateTransform = presenter.RenderTransform as RotateTransform;
          // Without an existing RotateTransform, one at 0 degrees is installed so DragDelta can
          // update its angle.
          if (rotateTransform == null)
          {
            presenter.RenderTransform = new RotateTransform(0);
            rotationAngle = 0;
          }
          else
            rotationAngle = rotateTransform.Angle;
        }
      }
    }

    void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
      if (presenter != null & canvas != null)
      {
        Point currentPoint = Mouse.GetPosition(canvas);
        Vector deltaVector = Point.Subtract(currentPoint, centerPoint);
        // AngleBetween gives the signed angle in degrees from the start vector to the current one.
        // It is added to the starting angle and rounded to whole degrees, so the view model and
        // the transform get the same value.
        double angle = Vector.AngleBetween(startVector, deltaVector);
        vm.Rotation = rotationAngle + Math.Round(angle, 0);
        vm.FirePropertyChanged(GlobalDim.Rotation);
        var transform = presenter.RenderTransform as RotateTransform;
        transform.Angle = rotationAngle + Math.Round(angle, 0);
        // A new layout pass is requested so the rotated item is laid out again with the updated
        // angle.
        presenter.InvalidateMeasure();
      }
    }



  }
}
