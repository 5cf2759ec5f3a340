/*
 * Makes a designer item draggable and selectable, using one static selection list of item views
 * shared by every thumb. On load each thumb finds its ContentControl and the VMCanvasBox behind
 * it, and selects itself if that object was queued in objCanvasToSelectWhenBorned. A drag moves
 * the item's view model, or every selected view model together when more than one item is
 * selected. Mouse-up on either button updates the selection, with Shift adding or toggling the
 * item.
 */
#region

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zennetro.ViewModel;
using Zennetro.Service;
using System.Collections.Generic;
using System.Linq;
using dz;

#endregion

namespace DiagramDesigner
{
    [System.Windows.Markup.ContentProperty(nameof(Content))]
    public partial class MoveThumb : Thumb
    {
        #region Constructors

        public MoveThumb()
        {
            DragDelta += this.MoveThumb_DragDelta;
            // المانی که انتخاب میشود را در لیست انتخاب می اضافه می کنیم
            this.PreviewMouseLeftButtonUp += MouseUpToSelect;
            // Right-click reuses the left-click path with keepSelection set, so right-clicking an
            // item that is already selected keeps the group selected.
            this.PreviewMouseRightButtonUp += MouseRightUpToSelect;
            Loaded += MoveThumb_Loaded;
        }

        #endregion

        System.Windows.Controls.ContentControl _CContrl;

        /// <summary>
        /// Content as defined in XAML will be transferred to this ContentPropertyAttribute.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(fa.Dx(),
            typeof(object), typeof(MoveThumb), new PropertyMetadata(default(object)));
        public object Content { get => this.GetValue(ContentProperty); set => this.SetValue(ContentProperty, value); }

        public VMCanvasBox canvasObj;
        private void MoveThumb_Loaded(object sender, RoutedEventArgs e)
        {
            _CContrl = this.DataContext as ContentControl;
            canvasObj = _CContrl.DataContext as VMCanvasBox;
            // Requires this thumb's DataContext to be a ContentControl; an object queued before
            // its view existed is selected here and dequeued, so a later reload does not select it
            // again.
            if (objCanvasToSelectWhenBorned.Contains(canvasObj))
            {
                _lstSelControl.Add(_CContrl);
                Selector.SetIsSelected(_CContrl, true);
                if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
                    Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;
                objCanvasToSelectWhenBorned.Remove(canvasObj);
            }
        }

        /// <summary>
        /// Objects to select as soon as their thumb loads; an entry leaves the list once used, or
        /// when ClearSelection drops it.
        /// </summary>
        public static List<VMCanvasObj> objCanvasToSelectWhenBorned = new List<VMCanvasObj>();
        public static List<Control> _lstSelControl = new List<Control>();
        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (canvasObj != null)
            {
                // Marks the next mouse-up as the end of a drag, so releasing the button keeps the
                // current selection instead of toggling or clearing it.
                keepSelection = true;
                var v = new Vector(e.HorizontalChange, e.VerticalChange);
                var m = Matrix.Identity;
                m.Rotate(canvasObj.Rotation);
                // The thumb's change is measured in the item's rotated frame; rotating it by the
                // item's Rotation in degrees gives canvas units, e.g. Rotation 90 turns (10, 0)
                // into about (0, 10).
                Vector delta = v * m;



                if (_lstSelControl != null && _lstSelControl.Count > 1)
                {
                    List<VMCanvasObj> cvObj = new List<VMCanvasObj>();
                    if (!_lstSelControl.Contains(_CContrl))
                    {
                        // Dragging an unselected item while others are selected first selects it:
                        // without Shift the others are cleared, with Shift it joins the group.
                        MouseUpToSelect(sender, null);
                    }
                    _lstSelControl.ForEach(b => cvObj.Add((VMCanvasObj)b.DataContext));

                    if (cvObj.Contains(canvasObj))
                    {
                        foreach (VMCanvasObj lcvObj in cvObj)
                        {
                            lcvObj.Left += delta.X;
                            lcvObj.Top += delta.Y;
                        }
                    }                    
                }
                else
                {
                    canvasObj.Left += delta.X;
                    canvasObj.Top += delta.Y;
                }
            }
        }


        static bool deactivateClearSelection;

        public static bool DeactivateClearSelection { get => deactivateClearSelection;
            set => deactivateClearSelection = value; }
        /// <summary>
        /// With keepFirstContext true the first queued object stays queued, e.g. [A, B, C] becomes
        /// [A]; the method does nothing while DeactivateClearSelection is true.
        /// </summary>
        public static void ClearSelection(bool keepFirstContext=false)
        {

            if (DeactivateClearSelection)
                return;
            foreach (Control cView in _lstSelControl.ToList())
            {
                Selector.SetIsSelected(cView, false);
                _lstSelControl.Remove(cView);
            }

            foreach (VMCanvasCurve vmo in objCanvasToSelectWhenBorned.ToList())
            {
                if (!keepFirstContext || objCanvasToSelectWhenBorned.First() != vmo)
                {
                    objCanvasToSelectWhenBorned.Remove(vmo);
                    vmo.FirePropertyChanged(fa.Dw());
                }
            }

            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
                Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;
        }

        bool keepSelection;
        public void MouseRightUpToSelect(object sender, MouseButtonEventArgs e)
        {
            keepSelection = true;
            MouseUpToSelect(sender, e);
        }

        /// <summary>
        /// Without Shift, a plain click clears the selection and selects this item alone, even if
        /// it was already selected; after a drag or right-click on a selected item the group is
        /// kept. With Shift the item is toggled: added if absent, removed if present.
        /// </summary>
        public void MouseUpToSelect(object sender, MouseButtonEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
            {

                if (!keepSelection
                    || !_lstSelControl.Contains(_CContrl))
                    ClearSelection();

            }

            if (_lstSelControl.Contains(_CContrl))
            {
                if (!keepSelection)
                {
                    _lstSelControl.Remove(_CContrl);
                    Selector.SetIsSelected(_CContrl, false);
                }
            }
            else
            {
                _lstSelControl.Add(_CContrl);
                Selector.SetIsSelected(_CContrl, true);
            }

            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
                Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;

            // Reset so only the mouse-up right after a drag or right-click keeps the selection.
            keepSelection = false;
            // Turns off edit mode on every other object of the current slide, so only this one can
            // remain in edit mode.
            foreach (var cObj in Controller._vmSlide.LstCanvasObj)
            {
                if (cObj.IsEditMode && cObj != canvasObj)
                {
                    cObj.IsEditMode = false;
                }
            }
        }
    }
}
