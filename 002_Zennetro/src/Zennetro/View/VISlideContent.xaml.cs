/*
 * Turns mouse and keyboard input on the slide drawing area into calls on the VMSlide held in
 * DataContext, with positions taken relative to tHMain. The left button starts and ends drawing or
 * selection, the middle button turns panning on and off, and the wheel passes only its direction.
 * Key releases finish, discard or delete objects, keeping the slide's view-model list and its
 * MdSlide model list in step. A hit-test routine lists the tags of paths under a click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DiagramDesigner;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.ViewModel;
using Path = System.Windows.Shapes.Path;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VISlideContent.xaml
    /// </summary>
    public partial class VISlideContent : UserControl
    {
        /// <summary>
        /// Filled by ResultadoHitTest during each hit test and cleared at the start of every
        /// Find_ImgShow run.
        /// </summary>
        List<HitTestResult> hitResultsList = new List<HitTestResult>();

        public VISlideContent()
        {
            InitializeComponent();
        }        

        private void DrawArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var seuSlide = (this.DataContext as VMSlide);

            if (seuSlide != null)
            {
                // The left button goes to the slide with the point in tHMain's space; the middle
                // button starts panning, which ends on its release or when the pointer leaves the
                // area.
                if (e.ChangedButton == MouseButton.Left)
                    seuSlide.MouseLeftButtonDown(e.GetPosition(tHMain));
                else if (e.ChangedButton == MouseButton.Middle)
                    seuSlide.DoingPan = true;
            }
        }
        private void DrawArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var seuSlide = (this.DataContext as VMSlide);

            if (seuSlide != null)
            {

                if (e.ChangedButton == MouseButton.Left)
                {
                    seuSlide.MouseLeftButtonUp(e.GetPosition(tHMain));
                    // After a left release the selection is cleared with true, and text boxes
                    // leave edit mode unless the slide is drawing text.
                    MoveThumb.ClearSelection(true);
                    IsTextEditMode(false);
                }
                else if (e.ChangedButton == MouseButton.Middle)
                    seuSlide.DoingPan = false;
            }

            // Keyboard focus returns to tHMain after any button release, even when no slide is
            // bound.
            tHMain.Focus();
        }
        private void DrawArea_MouseMove(object sender, MouseEventArgs e)
        {
            var seuSlide = (this.DataContext as VMSlide);
            if (seuSlide != null)
            {
                seuSlide.MouseMove(e.GetPosition(tHMain));
            }
        }
        private void DrawArea_MouseLeave(object sender, MouseEventArgs e)
        {
            var seuSlide = (this.DataContext as VMSlide);
            if (seuSlide != null)
            {
                // Leaving the area while a polygon is being drawn ends it as though the left
                // button were released at the exit point; other objects in progress are left as
                // they are.
                if (seuSlide.ObjBeengDrawed != null)
                    if (seuSlide.ObjBeengDrawed.Model.CanvasType == CanvasType.Poligon)
                    {
                        seuSlide.MouseLeftButtonUp(e.GetPosition(tHMain));
                    }

                seuSlide.DoingPan = false;
            }
        }

        #region Commands

        void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as VMSlide).CopyCommand();
        }
        void CutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as VMSlide).CutCommand();
        }

        void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as VMSlide).PasteCommand();
        }

        #endregion

        public void DrawArea_KeyUp(object sender, KeyEventArgs e)
        {
            VMSlide slide = this.DataContext as VMSlide;
            
            // Return finishes only polygons and images; objects of other types in progress are
            // left alone.
            if (e.Key == Key.Return)
            {
                if (slide.ObjBeengDrawed != null)
                    if (slide.ObjBeengDrawed.Model.CanvasType == CanvasType.Poligon || slide.ObjBeengDrawed.Model.CanvasType == CanvasType.Image)
                        slide.ObjBeengDrawed.FinalizeCanvasObj();

            }

            if (e.Key == Key.Escape)
            {                
                if (slide.ObjBeengDrawed != null)
                {
                    // Escape with an image in progress removes it from both lists, stops drawing
                    // mode and leaves text edit mode; any other object in progress is removed from
                    // both lists while the drawing type stays as it was.
                    if (slide.ObjBeengDrawed is VMCanvasImage)
                    {
                        slide.LstCanvasObj.Remove(slide.ObjBeengDrawed);
                        slide.MdSlide.LstCanvasObj.Remove(slide.ObjBeengDrawed.Model);              
                        slide.enDrawingType = DrwingType.Nothing;
                        IsTextEditMode(false);
                    }
                    else
                    {
                        slide.LstCanvasObj.Remove(slide.ObjBeengDrawed);
                        slide.MdSlide.LstCanvasObj.Remove(slide.ObjBeengDrawed.Model);
                    }

                    slide.ObjBeengDrawed = null;                    
                }
                else
                {                    
                    // Escape with nothing in progress clears the selection and leaves drawing and
                    // text edit mode.
                    MoveThumb.ClearSelection(false);
                    slide.enDrawingType = DrwingType.Nothing;
                    IsTextEditMode(false);
                }

            }

            if (e.Key == Key.Delete)
            {
                slide.EraseSelectedObjects();
            }
        }
        
        /// <summary>
        /// Sets IsEditMode to estado on every VMCanvasBox of the slide; while the slide is drawing
        /// text nothing changes.
        /// </summary>
        void IsTextEditMode(bool estado)
        {
            var seuSlide = (this.DataContext as VMSlide);
            if(!seuSlide.DrawingText)
                foreach (VMCanvasObj obj in seuSlide.LstCanvasObj)
                {
                    if (obj is VMCanvasBox)
                        ((VMCanvasBox)obj).IsEditMode = estado;
                }
        }       

        private void MouseWhee(object sender, MouseWheelEventArgs e)
        {
            var seuSlide = (this.DataContext as VMSlide);
            if (seuSlide != null)
            {
                // Only the direction is passed: true for a positive delta, false for a negative or
                // zero one.
                seuSlide.MouseWhee(e.GetPosition(tHMain), (e.Delta > 0));
            }
        }

        private void IconContainer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            VMCanvasObj objeto = (sender as ContentControl).DataContext as VMCanvasObj;
            
            // Only Text objects react to a double-click; the listed shapes and any unlisted types
            // do nothing. A Text object must be a VMCanvasCurve or the cast throws.
            if (objeto != null)
                switch (objeto.Model.CanvasType)
                {
                    case CanvasType.FreeHand:
                    case CanvasType.Poligon:
                    case CanvasType.Rectangle:
                    case CanvasType.Circle:
                    case CanvasType.Arrow:
                        break;
                    case CanvasType.Text:
                    {
                        ((VMCanvasCurve)objeto).IsEditMode = true;
                            VMCanvasCurve tObj = (VMCanvasCurve)objeto;

                        // The event is marked handled, IsFocused goes false then true so it
                        // changes even if already set, and
                        // DesignerItemDecorator.preventDrawAreaFocus is raised.
                        e.Handled = true;
                            tObj.IsFocused = false;
                            tObj.IsFocused = true;
                            DesignerItemDecorator.preventDrawAreaFocus = true;
                        }
                        break;
                }
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // A text box loaded for an object already in edit mode takes keyboard focus at once.
            if(((sender as TextBox).DataContext as VMCanvasObj).IsEditMode)
                ((TextBox)sender).Focus();
        }

        #region HitTest

        private void Find_ImgShow(object sender, MouseButtonEventArgs e)
        {
            Point edvt = e.GetPosition((UIElement)sender);

            hitResultsList.Clear();
            VisualTreeHelper.HitTest(tHMain, FiltroHitTest, ResultadoHitTest,
                new PointHitTestParameters(edvt));

            // Each hit path is made hit-test invisible and the test is run again to reach shapes
            // underneath. The loop runs over a copy, since each test adds to the list.
            foreach (HitTestResult hit in hitResultsList.ToArray())
            {
                ((Path)hit.VisualHit).IsHitTestVisible = false;

                VisualTreeHelper.HitTest(tHMain, FiltroHitTest, ResultadoHitTest,
                    new PointHitTestParameters(edvt));                
            }

            // Paths hit above stay hit-test invisible after the method ends. Tags are joined one
            // per line, and the message box shows only when at least one path was hit.
            string txt = null;

            foreach (HitTestResult hit in hitResultsList)
            {
                Path hitPath = (Path)hit.VisualHit;
                txt += hitPath.Tag + "\n";
            }

            if(hitResultsList.Count > 0)
                MessageBox.Show(txt);
        }
                
        /// <summary>
        /// Reports only elements whose type is exactly Path, not subclasses; any other element is
        /// skipped itself, but its children are still tested.
        /// </summary>
        HitTestFilterBehavior FiltroHitTest(DependencyObject target)
        {
            if (target.GetType() == typeof(Path))
                return HitTestFilterBehavior.Continue;
            else
                return HitTestFilterBehavior.ContinueSkipSelf;
        }

        /// <summary>
        /// Keeps every hit whose ToString text lacks "Found_Img"; returning Continue lets the test
        /// go on to every visual under the point, not just the topmost.
        /// </summary>
        HitTestResultBehavior ResultadoHitTest(HitTestResult result)
        {
            if (!result.VisualHit.ToString().Contains("Found_Img"))
                hitResultsList.Add(result);

            return HitTestResultBehavior.Continue;
        }

        #endregion

        #region Others

        /// <summary>
        /// Raises a synthetic right-button release from the sender, as a right-click on that
        /// element would.
        /// </summary>
        void OpenObjectMenu(object sender, RoutedEventArgs mouseEvt)
        {
            var args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount,
                MouseButton.Right)
            {
                RoutedEvent = Mouse.MouseUpEvent,
                Source = sender,
            };
            
            InputManager.Current.ProcessInput(args);
        }


        #endregion
    }
}
