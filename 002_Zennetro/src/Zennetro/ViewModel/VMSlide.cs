/*
 * Acts as the view model for one slide. It wraps an MDSlide model, a context (a CAD context when
 * the model's context is MDContextCAD, otherwise a base one) and an observable list of
 * canvas-object view models that mirrors MdSlide.LstCanvasObj. The drawing tool is kept in
 * enDrawingType and exposed through one boolean per tool. The mouse handlers use it to create a
 * shape on button down (on button up for polygons), reshape it on move and finalize it on up.
 * ShowSlide registers the instance as Controller._vmSlide and hosts it in the desktop panel or a
 * new VISlide window. Apply commits the slide into its note, while Cancel asks whether to keep
 * edits and then tears the view down.
 */
using Arsenal.Core.Utils;
using DiagramDesigner;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public partial class VMSlide : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Offset added to both X and Y of pasted copies. CopyCommand resets it to 20 and each
        /// internal paste adds 20, so successive pastes land at +20, +40, +60 from the originals.
        /// </summary>
        double addLeft = 20;
        /// <summary>
        /// Backing field for enDrawingType; DrwingType.Nothing means selection mode.
        /// </summary>
        DrwingType drawingType;
        /// <summary>
        /// Object currently under construction by the mouse handlers; null when nothing is being
        /// drawn.
        /// </summary>
        VMCanvasObj objBeengDrawed;
        bool isPanning;
        bool isEditMode;
        double left;
        double top;
        int zoomLevel;
        Brush backgroundColor;
        /// <summary>
        /// Marker text put on the system clipboard by CopyCommand. PasteCommand uses LstCopiedObj
        /// only while the clipboard text still equals this, so copying anything else anywhere stops
        /// the internal paste.
        /// </summary>
        const string fname_Copied = "canvas_copy";
        /// <summary>
        /// Static, so objects copied on one slide can be pasted into another VMSlide instance.
        /// </summary>
        static List<MDCanvasObj> LstCopiedObj;
        /// <summary>
        /// Single static timer shared by all slides; TimerEventProcessor forwards its ticks to
        /// whichever slide is active.
        /// </summary>
        static System.Windows.Forms.Timer SlideTimer;
        public static bool CopiedFromCad;
        /// <summary>
        /// Set by every edit path (mouse, paste, delete, reorder). Cancel reads it to decide
        /// whether to prompt, and the IsEditMode setter clears it.
        /// </summary>
        bool wasChanged;
        /// <summary>
        /// True only while GetCanvasPrintscreen renders the slide, so the visibility properties
        /// hide all editing chrome from the capture.
        /// </summary>
        bool showOnlyObject;
        string message;
        DrawingImage iconMsg;
        string linkMsg;
        Action actionLinkBt;
        /// <summary>
        /// Backing field for OpacitySnapShot, which the constructor sets to 0.
        /// </summary>
        double opacitySnapShot;
        BitmapImage thumbnail;
        /// <summary>
        /// Model behind this view model; dWidth, dHeight and the object list write straight through
        /// to it.
        /// </summary>
        public MDSlide MdSlide { get; set; }
        public VMNote NoteParent { get; set; }
        /// <summary>
        /// Resolved through NoteParent on each read, so it needs NoteParent to be set.
        /// </summary>
        public VMNotebook NotebookParent { get => NoteParent.Notebook; }
        public VMContextBase Context { get; set; }
        /// <summary>
        /// Mirrors MdSlide.LstCanvasObj; every add or remove in this class is done on both lists so
        /// they stay in step.
        /// </summary>
        public ObservableCollection<VMCanvasObj> LstCanvasObj { get; set; }
        /// <summary>
        /// Reading this property has a side effect. When no background image exists, one is
        /// created, sized from Controller._vmSlide (the active slide, not necessarily this one),
        /// and inserted at index 0 of both lists so it sits beneath all other objects. So
        /// Controller._vmSlide must be non-null in that case.
        /// </summary>
        public VMCanvasImage CanvBackGround
        {
            get
            {
                // Returns the first image flagged IsBackgroundImg; any later ones are ignored.
                foreach (VMCanvasObj canvasObj in LstCanvasObj)
                {
                    if (canvasObj is VMCanvasImage)
                    {
                        VMCanvasImage canvasImg = (VMCanvasImage)canvasObj;
                        if (canvasImg.IsBackgroundImg)
                        {
                            return canvasImg;
                        }
                    }
                }

                MDCanvasImage mdImage = new MDCanvasImage(MdSlide);
                mdImage.IsBackgroundImg = true;
                mdImage.Height = Service.Controller._vmSlide.dHeight;
                mdImage.Width = Service.Controller._vmSlide.dWidth;
                MdSlide.LstCanvasObj.Insert(0, mdImage);
                VMCanvasImage vmImg = new VMCanvasImage(mdImage, this);
                LstCanvasObj.Insert(0, vmImg);

                return vmImg;
            }
        }
        /// <summary>
        /// Raises change notification so bindings that react to the in-progress object refresh.
        /// </summary>
        public VMCanvasObj ObjBeengDrawed
        {
            get => objBeengDrawed;
            set
            {
                objBeengDrawed = value;
                FirePropertyChanged(nameof(ObjBeengDrawed));
            }
        }
        /// <summary>
        /// Switching tools re-raises every derived mode property so each toggle button reflects the
        /// single active tool. It re-raises ShowObj on each object because visibility depends on
        /// the mode, and it clears the current selection.
        /// </summary>
        public DrwingType enDrawingType
        {
            get => drawingType;
            set
            {
                drawingType = value;
                FirePropertyChanged(nameof(enDrawingType));
                FirePropertyChanged(nameof(Selection));
                FirePropertyChanged(nameof(DrawingOn));
                FirePropertyChanged(nameof(DrawingFreeHand));
                FirePropertyChanged(nameof(DrawingPoligon));
                FirePropertyChanged(nameof(DrawingRectangle));
                FirePropertyChanged(nameof(DrawingCircle));
                FirePropertyChanged(nameof(DrawingArrow));
                FirePropertyChanged(nameof(DrawingText));
                FirePropertyChanged(nameof(AddImage));

                // Each object recomputes ShowObj, which may depend on the drawing mode.
                foreach (VMCanvasObj canvasObj in LstCanvasObj)
                {
                    canvasObj.FirePropertyChanged("ShowObj");
                }

                MoveThumb.ClearSelection();

                // Returning to selection while an object is still in progress drops the
                // in-progress flag and reference without calling FinalizeCanvasObj, then gives
                // focus back to the drawing view.
                if (value == DrwingType.Nothing && ObjBeengDrawed != null)
                {
                    ObjBeengDrawed.IsBeingDrawed = false;
                    ObjBeengDrawed = null;
                    Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
                }
                else
                {
                    // Any other mode change sends keyboard focus to the slide's canvas control, if
                    // the content dialog exists.
                    Controller._dlgSlideContent?.customControl.Focus();
                }


            }
        }
        /// <summary>
        /// Static, so the choice to show the style dialog carries across slides; IsEditMode and
        /// ShowSlide reopen the dialog when it is set.
        /// </summary>
        static bool showDlgStyle;
        /// <summary>
        /// Setting true opens (or just focuses) the style dialog and setting false closes it; the
        /// flag is stored before either call.
        /// </summary>
        public bool ShowDlgStyle
        {
            get => showDlgStyle;
            set
            {
                showDlgStyle = value;

                if (showDlgStyle)
                {
                    ShowSltyle();
                }
                else
                {
                    CloseSltyle();
                }


                FirePropertyChanged(nameof(ShowDlgStyle));
            }
        }
        /// <summary>
        /// True when no tool is active. Setting it true from a tool is the only path in this class
        /// that turns a tool off; the tool setters below never do.
        /// </summary>
        public bool Selection
        {
            get => enDrawingType == DrwingType.Nothing;
            set
            {
                if (value && (enDrawingType != DrwingType.Nothing))
                {
                    // The pending-selection list is copied first because the enDrawingType setter
                    // calls MoveThumb.ClearSelection, which may empty it. It is restored right
                    // after so those objects still get selected.
                    var l_ObjCanvas = MoveThumb.objCanvasToSelectWhenBorned.ToList();
                    enDrawingType = DrwingType.Nothing;

                    MoveThumb.objCanvasToSelectWhenBorned = l_ObjCanvas;

                    if (l_ObjCanvas.Count > 0)
                    {
                        // Rebinds an open style dialog to the shared current style once objects
                        // are about to be selected.
                        if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
                        {
                            Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;

                        }
                    }

                }
                else
                {
                    // Setting false, or true while already selecting, changes nothing and only
                    // re-raises the value, so a two-way-bound toggle button snaps back to the real
                    // state.
                    FirePropertyChanged(nameof(Selection));

                    Controller._dlgSlideContent.customControl.Focus();
                }
            }
        }

        /// <summary>
        /// Setting true activates freehand. Setting false, or true when already active, leaves the
        /// mode as it is and only re-raises the property and refocuses the canvas. DrawingPoligon,
        /// DrawingRectangle, DrawingCircle, DrawingArrow and DrawingText follow the same pattern.
        /// </summary>
        public bool DrawingFreeHand
        {
            get => enDrawingType == DrwingType.FreeHand;
            set
            {
                if (value && (enDrawingType != DrwingType.FreeHand))
                {
                    enDrawingType = DrwingType.FreeHand;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingFreeHand));

                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }
        /// <summary>
        /// Polygon mode; unlike the other curves, its first shape is created on button up in
        /// MouseLeftButtonUp.
        /// </summary>
        public bool DrawingPoligon
        {
            get => enDrawingType == DrwingType.Poligon;
            set
            {
                if (value && (enDrawingType != DrwingType.Poligon))
                {
                    enDrawingType = DrwingType.Poligon;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingPoligon));
                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }

        /// <summary>
        /// Rectangle mode; MouseLeftButtonDown seeds four corner points for MouseMove to reshape.
        /// </summary>
        public bool DrawingRectangle
        {
            get => enDrawingType == DrwingType.Rectangle;
            set
            {
                if (value && (enDrawingType != DrwingType.Rectangle))
                {
                    enDrawingType = DrwingType.Rectangle;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingRectangle));
                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }
        /// <summary>
        /// Circle mode; MouseLeftButtonDown seeds five points, with the center at index 0 and the
        /// start corner at index 1.
        /// </summary>
        public bool DrawingCircle
        {
            get => enDrawingType == DrwingType.Circle;
            set
            {
                if (value && (enDrawingType != DrwingType.Circle))
                {
                    enDrawingType = DrwingType.Circle;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingCircle));
                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }
        /// <summary>
        /// Arrow mode; MouseMove replaces the whole point list from ArrowPts.
        /// </summary>
        public bool DrawingArrow
        {
            get => enDrawingType == DrwingType.Arrow;
            set
            {
                if (value && (enDrawingType != DrwingType.Arrow))
                {
                    enDrawingType = DrwingType.Arrow;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingArrow));
                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }

        /// <summary>
        /// Text mode; the text frame is drawn as a rectangle and created already in edit mode.
        /// </summary>
        public bool DrawingText
        {
            get => enDrawingType == DrwingType.Text;
            set
            {
                if (value && (enDrawingType != DrwingType.Text))
                {
                    enDrawingType = DrwingType.Text;
                }
                else
                {
                    FirePropertyChanged(nameof(DrawingText));
                    Controller._dlgSlideContent?.customControl.Focus();
                }
            }
        }

        /// <summary>
        /// Unlike the other tools, activating image mode first asks for a file, and the mode and
        /// new object exist only when the dialog returns OK. The image is created at its natural
        /// pixel size and marked as being drawn, so MouseMove makes it follow the pointer until
        /// MouseLeftButtonUp places it.
        /// </summary>
        public bool AddImage
        {
            get => enDrawingType == DrwingType.Image;
            set
            {
                if (value && (enDrawingType != DrwingType.Image))
                {
                    var openFile = new System.Windows.Forms.OpenFileDialog();

                    // Only files with PNG or JPEG extensions are offered.
                    openFile.Filter = "Image Files(*.PNG;)|*.PNG;|Jpeg Files (*.JPEG)|*.JPEG;";
                    openFile.Title = "Please, select an image.";
                    openFile.RestoreDirectory = true;

                    if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        enDrawingType = DrwingType.Image;
                        MoveThumb.ClearSelection();

                        var mdIng = new MDCanvasImage(MdSlide);
                        mdIng.SelectedFile = openFile.FileName;
                        mdIng.Img = GenericUtils.GetBitmapImageFromPath(openFile.FileName);
                        MdSlide.LstCanvasObj.Add(mdIng);

                        var vmObj = new VMCanvasImage(mdIng, this);

                        // AnimateCanvas treats an iterator at or past AnimatedStageTotal as
                        // finished. Starting at this large value puts the new object in that state
                        // from the outset instead of mid-animation, as long as the totals stay
                        // below it.
                        vmObj.AnimatedStageIterator = 100000000;
                        ObjBeengDrawed = vmObj;
                        vmObj.IsBeingDrawed = true;

                        // The view model takes its size from the loaded bitmap's dimensions.
                        vmObj.Height = mdIng.Img.Height;
                        vmObj.Width = mdIng.Img.Width;
                        LstCanvasObj.Add(vmObj);

                        wasChanged = true;
                    }
                }
                else
                {
                    FirePropertyChanged(nameof(AddImage));
                }
            }
        }
        /// <summary>
        /// True for any tool other than selection; raised together with the other mode properties.
        /// </summary>
        public bool DrawingOn => enDrawingType != DrwingType.Nothing;

        /// <summary>
        /// Last pointer position seen by MouseMove; panning moves by the difference between it and
        /// the new point.
        /// </summary>
        Point prevMouseLocation = new Point();
        public bool DoingPan
        {
            get => isPanning;
            set
            {
                isPanning = value;
                FirePropertyChanged(nameof(DoingPan));
            }
        }
        /// <summary>
        /// Builds the context and wraps the model objects. Only MDCanvasCurve and MDCanvasImage
        /// items get view models; other model types are left out of LstCanvasObj.
        /// </summary>
        public VMSlide(MDSlide mdSlide, VMNote parent)
        {
            this.MdSlide = mdSlide;
            this.NoteParent = parent;

            // A CAD model context gets VMContextCAD, which the zoom, pan, relink and script
            // features require; anything else gets the base context.
            if (MdSlide.Context is MDContextCAD)
            {
                this.Context = new VMContextCAD(MdSlide.Context, this);
            }
            else
            {
                this.Context = new VMContextBase(MdSlide.Context, this);
            }

            LstCanvasObj = new ObservableCollection<VMCanvasObj>();

            // Iterates over a copy of the model list, so changes made to MdSlide.LstCanvasObj
            // while wrapping items cannot break the enumeration.
            var lstTemp = new List<MDCanvasObj>(MdSlide.LstCanvasObj);

            foreach (MDCanvasObj mdObj in lstTemp)
            {
                if (mdObj is MDCanvasCurve)
                {
                    LstCanvasObj.Add(new VMCanvasCurve(mdObj as MDCanvasCurve, this));
                }

                if (mdObj is MDCanvasImage)
                {
                    LstCanvasObj.Add(new VMCanvasImage(mdObj as MDCanvasImage, this));
                }
            }

            // Rebuilds the collection sorted by OrderIndex so the stacking order matches the saved
            // one. Replacing the instance is harmless here because nothing is bound to it yet.
            LstCanvasObj = new ObservableCollection<VMCanvasObj>(LstCanvasObj.OrderBy(x => x.OrderIndex));

            OpacitySnapShot = 0;
        }
        /// <summary>
        /// Clones the model with argument true and builds a fresh view model, context and object
        /// list for the same note. Apply uses this to keep the saved slide apart from the one being
        /// edited.
        /// </summary>
        public VMSlide Clone()
        {
            var vm = new VMSlide(MdSlide.Clone(true), NoteParent);
            return vm;
        }
        /// <summary>
        /// Always enters in view mode before the slide is displayed.
        /// </summary>
        public virtual void Show()
        {
            IsEditMode = false;

            ShowSlide();
        }
        /// <summary>
        /// Every accepted assignment, on or off, clears WasChanged. The setter raises all the
        /// visibility properties that depend on edit mode, notifies each object, tells the context,
        /// and reopens the style dialog when entering edit mode with ShowDlgStyle remembered.
        /// </summary>
        public bool IsEditMode
        {
            get => isEditMode;
            set
            {
                // '&' binds tighter than '&&', so this reads (not desktop and turning on) && check
                // fails, and CheckLiluia is only called in the non-desktop, turning-on case. On
                // desktop, or when switching off, the setter always proceeds; otherwise a failed
                // check makes the assignment a silent no-op.
                if (!Controller.IsDesktop & value && !AtobaCore.CheckLiluia("FEATURE_KEY", null))
                {
                    return;
                }

                WasChanged = false;
                isEditMode = value;
                FirePropertyChanged("IsEditMode");
                FirePropertyChanged("BackgroundColor");
                FirePropertyChanged("IsEditModeVisib");
                FirePropertyChanged("IsNotEditModeVisib");
                FirePropertyChanged("IsImageVisib");
                FirePropertyChanged("CADMGRVisib");
                FirePropertyChanged("CloseVisib");

                foreach (VMCanvasObj canvasObj in LstCanvasObj)
                {
                    canvasObj.FirePropertyChanged("ShowObj");
                    canvasObj.FirePropertyChanged("IsEditMode");
                }

                Context.EditMode(value);

                if (isEditMode && showDlgStyle)
                {
                    ShowSltyle();
                }
            }
        }
        /// <summary>
        /// Message, IconMsg, LinkMsg and ActionLinkBt raise no change notification; SetMessage
        /// fills them all together.
        /// </summary>
        public string Message { get => message; set => message = value; }
        public DrawingImage IconMsg { get => iconMsg; set => iconMsg = value; }
        public string LinkMsg { get => linkMsg; set => linkMsg = value; }
        public Action ActionLinkBt { get => actionLinkBt; set => actionLinkBt = value; }
        /// <summary>
        /// During a screenshot (showOnlyObject true), this and the other chrome visibilities below
        /// collapse.
        /// </summary>
        public Visibility NoteNameVisib { get => !showOnlyObject ? Visibility.Visible : Visibility.Collapsed; }
        public Visibility MessageVisib { get => !string.IsNullOrWhiteSpace(Message) ? Visibility.Visible : Visibility.Collapsed; }
        public Visibility LinkBtVisib { get => !string.IsNullOrWhiteSpace(LinkMsg) ? Visibility.Visible : Visibility.Collapsed; }
        /// <summary>
        /// Edit controls show only in edit mode and outside screenshots.
        /// </summary>
        public Visibility IsEditModeVisib { get => !showOnlyObject ? (isEditMode ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed; }
        /// <summary>
        /// Image controls show only in edit mode in the non-desktop host.
        /// </summary>
        public Visibility IsImageVisib { get => !showOnlyObject ? (isEditMode && !Controller.IsDesktop ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed; }
        /// <summary>
        /// Controls for entering edit mode show only to the user who owns the note, outside edit
        /// mode and outside screenshots.
        /// </summary>
        public Visibility IsNotEditModeVisib { get => (Controller.UserCurrent.Id == NoteParent.MdNote.User.Id ? (!showOnlyObject ? (!isEditMode ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed) : Visibility.Collapsed); }
        public Visibility CopyZoomScripVisib { get => (Controller.IsDesktop ? (!showOnlyObject ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed); }
        /// <summary>
        /// The screenshot button is shown only in the non-desktop host, when the note already has a
        /// saved slide and the context is active.
        /// </summary>
        public Visibility ScreenShotVisib { get => (Controller.IsDesktop ? Visibility.Collapsed : (NoteParent.Slide == null || !Context.IsActiveContext ? Visibility.Collapsed : Visibility.Visible)); }
        /// <summary>
        /// Same rule as IsImageVisib: edit mode, non-desktop host, not during a screenshot.
        /// </summary>
        public Visibility CADMGRVisib { get => !showOnlyObject ? (isEditMode ? (!Controller.IsDesktop ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed) : Visibility.Collapsed; }
        /// <summary>
        /// Close is offered only in the non-desktop host and outside edit mode, since Apply and
        /// Cancel cover edit mode.
        /// </summary>
        public Visibility CloseVisib { get => !showOnlyObject ? (isEditMode ? Visibility.Collapsed : (!Controller.IsDesktop ? Visibility.Visible : Visibility.Collapsed)) : Visibility.Collapsed; }
        /// <summary>
        /// Position fields with change notification; they are kept here and not written to the
        /// model.
        /// </summary>
        public double dLeft
        {
            get => left;
            set
            {
                left = value;
                FirePropertyChanged(nameof(dLeft));
            }
        }
        public double dTop
        {
            get => top;
            set
            {
                top = value;
                FirePropertyChanged(nameof(dTop));
            }
        }
        /// <summary>
        /// Width and height live in the model, so they persist. ShowSlide overwrites them from the
        /// host panel size on desktop.
        /// </summary>
        public double dWidth
        {
            get => MdSlide.Width;
            set
            {
                MdSlide.Width = value;
                FirePropertyChanged(nameof(dWidth));
            }
        }
        public double dHeight
        {
            get => MdSlide.Height;
            set
            {
                MdSlide.Height = value;
                FirePropertyChanged(nameof(dHeight));
            }
        }
        public bool WasChanged
        {
            get => wasChanged;
            set => wasChanged = value;
        }
        /// <summary>
        /// Label shown for the slide, taken from the parent note's number.
        /// </summary>
        public string NoteName { get => NoteParent.MdNote.Number; }

        /// <summary>
        /// Raises no notification; GetCanvasPrintscreen sets it around rendering a temporary
        /// window.
        /// </summary>
        public bool ShowOnlyObject { get => showOnlyObject; set => showOnlyObject = value; }

        public System.Windows.Point PrevMouseLocation
        {
            get => prevMouseLocation;
            set => prevMouseLocation = value;
        }
        #region procedures
        #region mouse procedures
        /// <summary>
        /// Only a CAD context zooms on the wheel, and each zoom marks the slide changed so Cancel
        /// will prompt.
        /// </summary>
        public void MouseWhee(Point pt, bool toUp)
        {
            if (Context is VMContextCAD)
            {
                (Context as VMContextCAD).ZoomWinWhell(pt, toUp);
                WasChanged = true;
            }
        }
        /// <summary>
        /// While an object is in progress, reshapes it according to the active tool. With no object
        /// in progress and panning on, pans the CAD view. Every call ends by recording pt as the
        /// previous location.
        /// </summary>
        public void MouseMove(Point pt)
        {
            if (ObjBeengDrawed != null)
            {
                if (ObjBeengDrawed is VMCanvasCurve)
                {
                    var curve = ObjBeengDrawed as VMCanvasCurve;

                    var l_ptResult = pt;

                    // With Ctrl held, l_ptResult is moved so its offset from the first point has
                    // equal X and Y magnitudes, the smaller of the two, keeping the quadrant.
                    // Example: first point (10,10), pointer (40,20) gives vector (30,10), so the
                    // result is (20,20). Only the rectangle, circle and text branches use
                    // l_ptResult; freehand, polygon and arrow use the raw pt.
                    if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                    {
                        var l_ptInit = curve.Points.First();
                        var vector = pt - l_ptInit;

                        var l_aX = Math.Abs(vector.X);
                        var l_aY = Math.Abs(vector.Y);

                        // Vertical offset dominates: Y is cut down to |X| with its own sign and X
                        // is kept.
                        if (l_aX < l_aY)
                        {
                            if (vector.Y < 0)
                                l_aY = -l_aX;
                            else
                                l_aY = l_aX;

                            l_aX = vector.X;
                            
                        }
                        else
                        {
                            l_aY = vector.Y;

                            if (vector.X < 0)
                            {
                                if (vector.Y < 0)
                                {
                                    l_aX = l_aY;
                                }
                                else
                                {
                                    l_aX = -l_aY;
                                }
                            }
                            else if (vector.Y < 0)
                            {
                                l_aX = -l_aY;
                            }
                            else
                            {
                                l_aX = l_aY;
                            }


                        }
                        

                        l_ptResult = new Point (l_ptInit.X +l_aX , l_ptInit.Y +l_aY);
                    }



                    // A freehand point is added only after the pointer moves more than 6 units
                    // from the last point, which limits the point count on slow strokes.
                    if (DrawingFreeHand && curve.Points.Last().GetDistance(pt) > 6)
                    {
                        curve.Points.Add(pt);
                    }

                    // The polygon's last point is a rubber-band vertex that follows the pointer;
                    // earlier vertices stay fixed.
                    if (DrawingPoligon)
                    {
                        curve.Points.RemoveAt(curve.Points.Count - 1);
                        curve.Points.Add(pt);
                    }

                    // Rebuilt from the fixed first corner and the pointer in the order start,
                    // (start.X, end.Y), end, (end.X, start.Y). Example: start (0,0) and end (4,3)
                    // give (0,0), (0,3), (4,3), (4,0).
                    if (DrawingRectangle)
                    {
                        var ptInit = curve.Points.First();
                        curve.Points.Clear();
                        curve.Points.Add(ptInit);
                        curve.Points.Add(new Point(ptInit.X, l_ptResult.Y));
                        curve.Points.Add(l_ptResult);
                        curve.Points.Add(new Point(l_ptResult.X, ptInit.Y));
                    }

                    // The start corner is read from index 1 because index 0 holds the center. Five
                    // points are rebuilt: the center as the midpoint of the two corners, then
                    // start, the two other corners and end. Example: start (0,0) and end (10,6)
                    // give center (5,3) and corners (0,0), (10,0), (10,6), (0,6).
                    if (DrawingCircle)
                    {
                        var ptInit = curve.Points[1];
                        var ptCent = new Point((ptInit.X + l_ptResult.X) / 2, (ptInit.Y + l_ptResult.Y) / 2);

                        var ptTmp1 = new Point(l_ptResult.X, ptInit.Y);
                        var ptTmp2 = new Point(ptInit.X, l_ptResult.Y);

                        curve.Points.Clear();
                        curve.Points.Add(ptCent);
                        curve.Points.Add(ptInit);
                        curve.Points.Add(ptTmp1);
                        curve.Points.Add(l_ptResult);
                        curve.Points.Add(ptTmp2);

                        // This branch also raises Width and Height; the other shapes raise only
                        // the geometry string.
                        curve.FirePropertyChanged(nameof(curve.Width));
                        curve.FirePropertyChanged(nameof(curve.Height));
                    }

                    if (DrawingArrow)
                    {
                        var ptInit = curve.Points.First();
                        // The list is replaced wholesale, so whatever ArrowPts returns becomes the
                        // new point count.
                        curve.Points = curve.ArrowPts(ptInit, pt);
                    }

                    // The text frame uses the same four-corner rectangle as DrawingRectangle.
                    if (DrawingText)
                    {
                        var ptInit = curve.Points.First();
                        curve.Points.Clear();
                        curve.Points.Add(ptInit);
                        curve.Points.Add(new Point(ptInit.X, l_ptResult.Y));
                        curve.Points.Add(l_ptResult);
                        curve.Points.Add(new Point(l_ptResult.X, ptInit.Y));
                    }

                    // Raised once for every curve so the rendered path follows the new points.
                    curve.FirePropertyChanged(nameof(curve.StrGeoMetry));
                }
                else if (ObjBeengDrawed is VMCanvasImage)
                {
                    var imgObj = ObjBeengDrawed as VMCanvasImage;

                    // The pointer becomes the image's bottom-left corner, so the image sits above
                    // and to the right of it.
                    if (AddImage)
                    {
                        imgObj.Left = pt.X;
                        imgObj.Top = pt.Y - imgObj.Height;
                    }

                }

                // Only reshaping marks the slide changed; a plain hover or pan does not.
                wasChanged = true;
            }

            if (DoingPan && ObjBeengDrawed == null)
            {
                if (Context is VMContextCAD)
                {
                    (Context as VMContextCAD).Pan(PrevMouseLocation, pt);
                }
            }
            PrevMouseLocation = pt;
        }
        /// <summary>
        /// Starts a new shape for freehand, rectangle, circle, arrow or text; polygons start on
        /// button up and images in AddImage. Each new curve is added to both lists and gets a clone
        /// of the current style, so later style edits don't change it. Its seed point count matches
        /// what MouseMove expects: freehand 1, rectangle 4, circle 5, arrow 12, text 4.
        /// </summary>
        public void MouseLeftButtonDown(Point pt)
        {
            if (DrawingFreeHand)
            {
                MoveThumb.ClearSelection();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.FreeHand);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                // Freehand strokes are open and unfilled regardless of the current style's fill.
                vmObj.FillColor = Brushes.Transparent;
                vmObj.IsClosed = false;
                vmObj.IsBeingDrawed = true;
                vmObj.Points.Add(pt);
                LstCanvasObj.Add(vmObj);
            }

            if (DrawingRectangle)
            {
                MoveThumb.ClearSelection();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.Rectangle);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                vmObj.IsClosed = true;
                vmObj.IsBeingDrawed = true;

                // Four coincident corners that MouseMove spreads into a rectangle.
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                LstCanvasObj.Add(vmObj);
            }
            if (DrawingCircle)
            {
                MoveThumb.ClearSelection();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.Circle);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                vmObj.IsClosed = true;
                vmObj.IsBeingDrawed = true;

                vmObj.Points.Add(pt); //Ponto do centro;
                vmObj.Points.Add(pt); //Ponto inicial;
                vmObj.Points.Add(pt); //Primeiro Auxiliar
                vmObj.Points.Add(pt); //ponto final e segundo auxiliar;
                vmObj.Points.Add(pt);
                LstCanvasObj.Add(vmObj);
            }

            if (DrawingArrow)
            {
                MoveThumb.ClearSelection();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.Arrow);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                vmObj.IsClosed = false;
                vmObj.IsBeingDrawed = true;

                // Twelve coincident points as a placeholder; the first MouseMove replaces them
                // with the arrow from ArrowPts.
                vmObj.Points.Add(pt);//inicial
                vmObj.Points.Add(pt);//final
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);

                LstCanvasObj.Add(vmObj);
            }
            if (DrawingText)
            {
                MoveThumb.ClearSelection();
                // Other objects leave edit mode so only the new text box is being edited.
                TrunoffEditModeFromObjects();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.Text);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                vmObj.IsClosed = true;
                vmObj.IsBeingDrawed = true;
                // A new text box starts in edit mode so typing can begin straight away.
                vmObj.IsEditMode = true;
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                LstCanvasObj.Add(vmObj);
            }

            // Stamps the last object's OrderIndex with its position so a new shape stacks on top.
            // This also runs when no shape was created, where it re-stamps the existing last
            // object.
            if (LstCanvasObj.Count() > 1)
            {
                LstCanvasObj.Last().OrderIndex = LstCanvasObj.IndexOf(LstCanvasObj.Last());
            }

            // Set on every left press, even in selection mode.
            wasChanged = true;
        }
        /// <summary>
        /// Ends or extends the in-progress object. Most curve types finalize here. A polygon closes
        /// and finalizes when released within 5 units of its first point; otherwise it appends a
        /// point. A released image is finalized and the tool goes back to selection.
        /// </summary>
        public void MouseLeftButtonUp(Point pt)
        {
            if (ObjBeengDrawed != null)
            {
                if (ObjBeengDrawed is VMCanvasCurve)
                {
                    var curve = ObjBeengDrawed as VMCanvasCurve;

                    switch (curve.Model.CanvasType)
                    {
                        case CanvasType.FreeHand:
                        case CanvasType.Rectangle:
                        case CanvasType.Circle:
                        case CanvasType.Arrow:
                            curve.FinalizeCanvasObj();
                            break;

                        case CanvasType.Poligon:

                            var firstPoint = curve.Points.First();

                            if (firstPoint.GetDistance(pt) < 5)
                            {
                                curve.IsClosed = true;
                                curve.FinalizeCanvasObj();
                            }
                            else
                            {
                                // Appending a copy of pt fixes the current rubber-band vertex and
                                // starts a new one that MouseMove will drag.
                                curve.Points.Add(pt);
                                curve.FirePropertyChanged(nameof(curve.StrGeoMetry));
                            }
                            break;

                        case CanvasType.Text:
                            curve.FinalizeCanvasObj();
                            break;

                        default:
                            break;
                    }
                }
                else if (ObjBeengDrawed is VMCanvasImage)
                {
                    var imgObj = ObjBeengDrawed as VMCanvasImage;

                    imgObj.FinalizeCanvasObj();
                    // Going back to Nothing also clears ObjBeengDrawed through the enDrawingType
                    // setter.
                    enDrawingType = DrwingType.Nothing;
                }
            }
            else if (DrawingPoligon)
            {
                MoveThumb.ClearSelection();
                var mdCurve = new MDCanvasCurve(MdSlide, CanvasType.Poligon);
                MdSlide.LstCanvasObj.Add(mdCurve);

                var vmObj = new VMCanvasCurve(mdCurve, this);

                vmObj.AnimatedStageIterator = 100000000;
                ObjBeengDrawed = vmObj;
                vmObj.Model.Style = Controller._vmCurrentStyle.Model.Clone();
                vmObj.IsClosed = false;
                vmObj.IsBeingDrawed = true;
                vmObj.Points.Add(pt);
                vmObj.Points.Add(pt);
                LstCanvasObj.Add(vmObj);

                LstCanvasObj.Last().OrderIndex = LstCanvasObj.IndexOf(LstCanvasObj.Last());
            }

            wasChanged = true;
        }
        #endregion
        /// <summary>
        /// Leaves edit mode on every object that is in it; used before starting a new text box.
        /// </summary>
        public void TrunoffEditModeFromObjects()
        {
            foreach (VMCanvasObj canvasObj in LstCanvasObj)
            {
                if (canvasObj.IsEditMode)
                {
                    canvasObj.IsEditMode = false;
                }
            }
        }

        #region context operations
        /// <summary>
        /// Makes this the active slide. On desktop, the slide size is taken from the host panel
        /// first. Any previously active slide is cancelled (which may show its save prompt) before
        /// this one registers in Controller._vmSlide. Iterators are reset so objects start
        /// unanimated.
        /// </summary>
        public void ShowSlide()
        {
            if (Controller.IsDesktop)
            {
                dWidth = Controller._dlgSlideContent.ActualWidth;
                dHeight = Controller._dlgSlideContent.ActualHeight;
            }

            Context.InitializeContext();

            // Cancel runs before the new assignment, so it deregisters or closes the old slide,
            // not this one.
            Controller._vmSlide?.Cancel();
            Controller._vmSlide = this;

            foreach (VMCanvasObj canvObj in LstCanvasObj)
            {
                canvObj.AnimatedStageIterator = 0;
            }

            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
            {
                Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;
            }


            // Desktop reuses the existing content panel and animates at once. Otherwise a new
            // VISlide window is created on each call, owned by the context, with the slide timer
            // started.
            if (Controller.IsDesktop)
            {
                Controller._dlgSlideContent.DataContext = this;
                Controller._vmPalette.ShowSlideInDesktop = true;
                AnimateCanvas();
            }
            else
            {
                Controller._dlgSlide = new VISlide();
                Controller._dlgSlideContent = Controller._dlgSlide.SlideContent;
                Controller._dlgSlide.DataContext = this;
                Controller._dlgSlide.Focusable = false;

                Context.SetOwnerWindows(Controller._dlgSlide);
                Controller._dlgSlide.ShowActivated = true;

                // The 500 ms timer drives Context_Tick while the slide window is open.
                InitSlidTimer();

                var vmContCad = Context as VMContextCAD;

                // For a context that is not active, a CAD slide with a file path gets a relink
                // message, and the view is fitted to the screen. A file slide is opened by
                // InitializeContext and has no drawing view to fit.
                if (!Context.IsActiveContext)
                {
                    if (vmContCad != null && !string.IsNullOrEmpty(Context.FilePath))
                    {
                        Action action = () => RelinkDlg();

                        this.SetMessage(TH_Images.wng_Msg_24, TH_Insert_Program_Image.unlink_16, TH_Insert_Program_Dlg.btlink_unlink, action);
                    }

                    vmContCad?.SetSlideDimensionAndPosition();
                    vmContCad?.SetZoomBasedOnScreenSize();

                    AnimateCanvas();
                }
                else
                {
                    // An active context clears any message. This branch uses vmContCad without a
                    // null check, so it relies on an active context being a CAD context.
                    SetMessage(null, null, null, null);

                    vmContCad.SetLayout();
                    vmContCad.DoZoom();
                    vmContCad.CADMGR.Initialize();
                }

                Controller._dlgSlide.Show();
                Context.SetFocus();

                // Reopens the style dialog when the slide is shown already in edit mode.
                if (IsEditMode)
                {
                    ShowSltyle();
                }

            }

        }
        /// <summary>
        /// Asks whether to relink CAD files. The message names both the absolute and the relative
        /// path, or just one when they are equal. Only a Yes answer calls RelinkAll(true).
        /// </summary>
        public void RelinkDlg()
        {
            var vmContCad = Context as VMContextCAD;

            string l_fileName = Get_Wng_Msg_24 + vmContCad.MdMarkCAD.AbsoluteFilePath + Get_Wng_Msg_25 + vmContCad.MdMarkCAD.FullRelativePath + Get_Wng_Msg_26;

            if (vmContCad.MdMarkCAD.AbsoluteFilePath == vmContCad.MdMarkCAD.FullRelativePath)
            {
                l_fileName = WngMsg30 + vmContCad.MdMarkCAD.AbsoluteFilePath + Get_Wng_Msg_26;
            }

            var l_resultDlg = VICustomMessage.ShowDialog(l_fileName, enButtonsOpt.YesNo,
                                                                 GenericUtils.GetImageFromRD(TH_Insert_Program_Image.unlink_16, 60));

            if (l_resultDlg == enDlgResult.Yes)
            {
                vmContCad.RelinkAll(true);
            }
        }

        /// <summary>
        /// Runs on a thread-pool task, marshalling each view-model change to the UI thread with
        /// synchronous Dispatcher.Invoke. Visible objects animate in list order and overlap: each
        /// next object starts once the latest started one passes 40% of its stages. The loop
        /// returns when none are left animating.
        /// </summary>
        public void AnimateCanvas()
        {
            Task.Run(() =>
            {
                if (Controller._dlgSlideContent == null)
                {
                    return;
                }
                int increment;

                // Stages advanced per tick: Slow 1, Medium 2, Fast 3, and any other value falls
                // back to 1; None means no animation.
                switch (Controller.SettingsLocal.AnimationSpeed)
                {
                    case enAnimationSpeed.Slow: increment = 1; break;
                    case enAnimationSpeed.Medium: increment = 2; break;
                    case enAnimationSpeed.Fast: increment = 3; break;
                    case enAnimationSpeed.None: increment = 0; break;
                    default: increment = 1; break;
                }

                if (increment == 0)
                {
                    // With animation off, every object is set straight to its final stage and the
                    // task ends.
                    LstCanvasObj.ToList().ForEach(x => x.AnimatedStageIterator = x.AnimatedStageTotal);
                    return;
                }

                List<VMCanvasObj> lstCanvasObj = new List<VMCanvasObj>();

                // Only visible objects take part; each is reset to stage 0 and flagged as being
                // drawn.
                Controller._dlgSlideContent.Dispatcher.Invoke(() =>
                {
                    foreach (VMCanvasObj c in this.LstCanvasObj)
                    {
                        if (c.ShowObj == System.Windows.Visibility.Visible)
                        {
                            c.AnimatedStageIterator = 0;
                            c.IsBeingDrawed = true;
                            lstCanvasObj.Add(c);
                        }
                    }
                });

                if (lstCanvasObj.Count == 0)
                {
                    return;
                }

                // Minimum tick period in milliseconds, the same value in both hosts.
                int milSegundoWait = Controller.IsDesktop ? 8 : 8;

                List<VMCanvasObj> lstVMCanvasAnimating = new List<VMCanvasObj>();
                lstVMCanvasAnimating.Add(lstCanvasObj.First());
                lstVMCanvasAnimating.Last().IsAnimating = true;

                while (true)
                {
                    var stopwatch = Stopwatch.StartNew();
                    Controller._dlgSlideContent.Dispatcher.Invoke(() =>
                    {
                        foreach (VMCanvasObj c in lstVMCanvasAnimating.ToList())
                        {
                            if (c.IsAnimating)
                            {
                                // An object that has reached its total leaves the animating list
                                // and drops its drawing flags. Example: total 100 at Medium (step
                                // 2) reaches 100 after 50 ticks and is removed on tick 51.
                                if (c.AnimatedStageIterator >= c.AnimatedStageTotal)
                                {
                                    c.IsBeingDrawed = false;
                                    c.IsAnimating = false;
                                    lstVMCanvasAnimating.Remove(c);
                                }
                                else
                                {

                                    c.AnimatedStageIterator += increment;
                                }
                            }
                        }
                    });

                    if (lstVMCanvasAnimating.Count == 0)
                    {
                        return;
                    }

                    // Staggering rule, checked against the most recently started object. Example:
                    // total 100 at step 2 passes 40 on tick 21, so the next object in lstCanvasObj
                    // starts then.
                    if (lstVMCanvasAnimating.Last().AnimatedStageTotal * 0.4 < lstVMCanvasAnimating.Last().AnimatedStageIterator)
                    {
                        // Next returns the element after it in lstCanvasObj, and the null check
                        // handles the end of the list.
                        var vCnv = lstCanvasObj.ToList().Next(lstVMCanvasAnimating.Last());

                        if (vCnv != null)
                        {
                            vCnv.IsAnimating = true;
                            lstVMCanvasAnimating.Add(vCnv);
                        }
                    }

                    stopwatch.Stop();
                    var tempoExecucao = stopwatch.ElapsedMilliseconds;

                    // Sleeps only for what remains of the tick, so slow UI updates are not padded
                    // further; at 8 ms, the 51-tick example above takes at least about 408 ms.
                    if (tempoExecucao < milSegundoWait)
                    {
                        Thread.Sleep(milSegundoWait - (int)tempoExecucao);
                    }
                }
            });
        }
        #region apply procedures
        /// <summary>
        /// Commits the edit. It closes the style dialog and leaves edit mode (clearing WasChanged),
        /// then lets the context apply. Image files for kept images are persisted and those of
        /// removed images deleted, and empty text boxes are dropped. A clone then becomes the
        /// note's saved slide, so the saved copy is separate from this instance. Finally the
        /// thumbnail, settings and note are saved.
        /// </summary>
        public void Apply()
        {
            if (showDlgStyle)
            {
                CloseSltyle();
            }

            // These setters leave the active tool unchanged when given false; they only re-raise
            // their properties.
            DrawingFreeHand = false;
            DrawingArrow = false;
            DrawingCircle = false;
            DrawingRectangle = false;
            DrawingText = false;

            IsEditMode = false;
            Context.Apply();

            foreach (var vmImage in LstCanvasObj.Where(x => x is VMCanvasImage))
            {
                (vmImage as VMCanvasImage).Model.AddFileDb();
            }

            foreach (var mdImage in MdSlide.LstCanvasObjRemoved.Where(x => x is MDCanvasImage))
            {
                (mdImage as MDCanvasImage).DeleteFileDb();
            }

            // Text boxes whose text is empty or whitespace are removed from both lists before
            // cloning, so the saved copy never contains them. ToList lets the loop remove from
            // LstCanvasObj while iterating.
            foreach (VMCanvasCurve vmCurve in LstCanvasObj.Where(x => x.CanvasType == CanvasType.Text.ToString()
                                                                                           && string.IsNullOrWhiteSpace((x as VMCanvasCurve).Text)).ToList())
            {
                LstCanvasObj.Remove(vmCurve);
                MdSlide.LstCanvasObj.Remove(vmCurve.Model);
            }


            NoteParent.Slide = Clone();
            NoteParent.MdNote.Slide = NoteParent.Slide.MdSlide;

            // The thumbnail is rendered from the saved clone, not from this instance.
            NoteParent.Slide.UpdateThumbnail();
            NoteParent.FirePropertyChanged(nameof(NoteParent.Thumbnail));

            SetSettings();
            // Note text equal to WngMsg_7 is reset to null before the note is saved.
            if (NoteParent.MdNote.Text == WngMsg_7)
            {
                NoteParent.Text = null;
            }

            NoteParent.SaveDB();

            FirePropertyChanged(nameof(Cancel));
        }
        /// <summary>
        /// Cancel(true) returns true only when the user picks the dialog's Cancel button. In that
        /// case, on desktop, a fresh clone of the note's saved slide is shown.
        /// </summary>
        public void CancelEdition()
        {
            if (Cancel(true))
            {
                if (Controller.IsDesktop)
                {
                    NoteParent.Slide.Clone().Show();
                }
            }

        }
        /// <summary>
        /// Renders the slide and scales it to 250 pixels wide, keeping the aspect with integer
        /// math. Example: 1000x600 gives 250x150, and 1000x601 also gives 150 because 150250/1000
        /// truncates.
        /// </summary>
        public void UpdateThumbnail()
        {
            var bitmap = GetCanvasPrintscreen();

            int newWidth = 250;
            int newHeigh = bitmap.Height * newWidth / bitmap.Width;
            var resized = new System.Drawing.Bitmap(bitmap, new System.Drawing.Size(newWidth, newHeigh));

            Thumbnail = GenericUtils.GetBitmapImage(resized);
        }
        /// <summary>
        /// Creates a temporary VISlide bound to this slide with the context background. It sets
        /// ShowOnlyObject so the chrome collapses, shows the window so it has a handle, captures it
        /// with PrintWindow, then closes it and clears the flag.
        /// </summary>
        public System.Drawing.Bitmap GetCanvasPrintscreen()
        {
            VISlide printDialog = new VISlide();
            printDialog.DataContext = this;
            this.ShowOnlyObject = true;
            printDialog.SlideContent.customControl.Background = Context.ContextBackgroundColor;
            printDialog.Show();
            var hWnd = new System.Windows.Interop.WindowInteropHelper(printDialog).Handle;
            var bitmap = GenericUtils.PrintWindow(hWnd, 0, 0);
            printDialog.Close();

            this.ShowOnlyObject = false;

            return bitmap;

        }
        #endregion
        /// <summary>
        /// Prompts only when the slide changed in edit mode: Yes applies, No discards, and Cancel
        /// returns true at once, leaving everything as it was. Otherwise it closes the style
        /// dialog, stops the timer and, outside desktop, cancels the context and closes the slide
        /// window. It returns false whenever the slide was actually left.
        /// </summary>
        public bool Cancel(bool hasCancelButton = false)
        {
            if (wasChanged && IsEditMode)
            {
                // The third button appears only when the caller asks for it; a null text leaves it
                // out.
                string cancelBtnText = hasCancelButton ? TH_Insert_Program_Dlg.but_Cancel : null;

                var resultDlg = VICustomMessage.ShowDialog(WngMsg_2 + this.NoteParent.TitleToShow + TH_Insert_Program_Dlg.text23,
                                                         enButtonsOpt.Custom,
                                                         this.NoteParent.Thumbnail,
                                                         true,
                                                         customBtn_2: TH_Insert_Program_Dlg.btn_exibir,
                                                         customBtn_3: cancelBtnText,
                                                         iconMessage: GenericUtils.GetImageFromRD(TH_Images.wng_Msg_5, 50),
                                                         iconBtn_1: GenericUtils.GetImageFromRD(TH_Images.slide_button_16, 16),
                                                         iconBtn_2: GenericUtils.GetImageFromRD(TH_Images.but_Ok,16));

                switch (resultDlg)
                {
                    case enDlgResult.No:
                        break;

                    case enDlgResult.Yes:
                        Apply();
                        break;

                    case enDlgResult.Cancel:
                        return true;
                }
            }

            if (showDlgStyle)
            {
                CloseSltyle();
            }

            StopSlidTimer();

            if (!Controller.IsDesktop)
            {
                Context.Cancel();
                if (Controller._dlgSlide != null && !Controller._dlgSlide.IsClosed)
                {
                    Controller._dlgSlide.Close();
                    // Focus goes to the context of the slide still registered in
                    // Controller._vmSlide, which is deregistered only further down.
                    Controller._vmSlide.Context.SetFocus();
                }
            }

            DrawingFreeHand = false;
            DrawingArrow = false;
            DrawingCircle = false;
            DrawingRectangle = false;
            DrawingText = false;

            // A changed slide, or one not in edit mode, is deregistered as the active slide. An
            // unchanged slide in edit mode only leaves edit mode and stays active. After Yes,
            // Apply has already left edit mode, so this takes the first branch.
            if (wasChanged || !IsEditMode)
            {
                Controller._vmSlide = null;
                Controller._vmPalette.ShowSlideInDesktop = false;
            }
            else
            {
                IsEditMode = false;
            }

            this.SetSettings();

            return false;
        }
        /// <summary>
        /// Runs the action that SetMessage attached to the message's link button, if any.
        /// </summary>
        public void BtLink()
        {
            if (ActionLinkBt != null)
            {
                ActionLinkBt.Invoke();
            }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Writes the local settings file only when the default style has changed.
        /// </summary>
        public void SetSettings()
        {
            if (Controller.SettingsLocal.DefaultStyle.WasChanged)
            {
                Controller.SettingsLocal.SaveSettingsFile();
            }
        }
        #endregion

        #region Message 
        /// <summary>
        /// Passing null or whitespace for the icon keeps the previous IconMsg; the other three
        /// values are always replaced, and null hides them through the visibility properties.
        /// </summary>
        public void SetMessage(string message, string iconMsg, string linkMsg, Action actionLinkBt)
        {
            Message = message;

            if (!string.IsNullOrWhiteSpace(iconMsg))
            {
                IconMsg = GenericUtils.GetImageFromRD(iconMsg, 16);
            }

            LinkMsg = linkMsg;
            ActionLinkBt = actionLinkBt;
        }
        #endregion

        #region Timers 
        /// <summary>
        /// A WinForms timer, so ticks arrive on the UI thread every 500 ms.
        /// </summary>
        public void InitSlidTimer()
        {
            SlideTimer = new System.Windows.Forms.Timer();
            SlideTimer.Tick += TimerEventProcessor;
            SlideTimer.Interval = 500;
            SlideTimer.Start();
        }
        /// <summary>
        /// Stops the timer and clears the static reference so a later InitSlidTimer starts from
        /// scratch.
        /// </summary>
        public void StopSlidTimer()
        {
            if (SlideTimer != null)
            {
                SlideTimer.Stop();
                SlideTimer = null;
            }
        }
        /// <summary>
        /// Static handler that forwards to whichever slide is active, not the one that started the
        /// timer, and only while the slide window is open.
        /// </summary>
        static void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            if (Controller._vmSlide != null && Controller._dlgSlide != null && !Controller._dlgSlide.IsClosed)
            {
                Controller._vmSlide.Context.Context_Tick();
            }
        }
        #endregion
        #region SLIDE_STYLE layout
        /// <summary>
        /// An already open style dialog is only focused. A new one is owned by the desktop or slide
        /// window. When the stored position sums to 0, it is placed at the owner's center. In the
        /// non-desktop host nothing is shown until the slide window has loaded.
        /// </summary>
        public void ShowSltyle()
        {
            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
            {
                Controller._dlgDrawingStyle.Focus();
                return;
            }

            Controller._dlgDrawingStyle = new VIDrawingStyle();
            Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;

            if (Controller.IsDesktop)
            {
                Controller._dlgDrawingStyle.Owner = Controller._dlgDesktop;
                // The sum is tested, so a position such as (-100, 100) also counts as unset and
                // gets recentered.
                if (Controller._vmCurrentStyle.dLeft + Controller._vmCurrentStyle.dTop == 0)
                {
                    Controller._vmCurrentStyle.dLeft = Controller._dlgDesktop.Left + Controller._dlgDesktop.Width / 2;
                    Controller._vmCurrentStyle.dTop = Controller._dlgDesktop.Top + Controller._dlgDesktop.Height / 2;
                }
            }
            else
            {
                if (!Controller._dlgSlide.IsLoaded)
                {
                    return;
                }

                Controller._dlgDrawingStyle.Owner = Controller._dlgSlide;
                if (Controller._vmCurrentStyle.dLeft + Controller._vmCurrentStyle.dTop == 0)
                {
                    Controller._vmCurrentStyle.dLeft = Controller._dlgSlide.Left + Controller._dlgSlide.Width / 2;
                    Controller._vmCurrentStyle.dTop = Controller._dlgSlide.Top + Controller._dlgSlide.Height / 2;
                }
            }
            // The flag is raised only for the duration of Show, around the focus change the new
            // window causes.
            MoveThumb.DeactivateClearSelection = true;
            Controller._dlgDrawingStyle.Show();
            MoveThumb.DeactivateClearSelection = false;
        }
        /// <summary>
        /// Closes the style dialog only if it is open; ShowDlgStyle keeps its value.
        /// </summary>
        public void CloseSltyle()
        {
            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
            {
                Controller._dlgDrawingStyle.Close();
            }
        }
        #endregion
        #region manage shapes
        /// <summary>
        /// Deletes the selected objects from both lists of their parent slide and records their
        /// models in LstCanvasObjRemoved, so Apply can delete image files. Nothing is deleted while
        /// any selected object is in edit mode.
        /// </summary>
        public void EraseSelectedObjects()
        {
            if (MoveThumb._lstSelControl == null)
            {
                return;
            }

            var lstVMCanvas = new List<VMCanvasObj>();
            MoveThumb._lstSelControl.ForEach(x => lstVMCanvas.Add(x.DataContext as VMCanvasObj));

            if (lstVMCanvas.Any(x => x.IsEditMode))
            {
                return;
            }
            foreach (var vmCanv in lstVMCanvas)
            {
                vmCanv.ParentSlide.LstCanvasObj.Remove(vmCanv);
                vmCanv.ParentSlide.MdSlide.LstCanvasObj.Remove(vmCanv.Model);
                vmCanv.ParentSlide.MdSlide.LstCanvasObjRemoved.Add(vmCanv.Model);
            }

            wasChanged = true;

            MoveThumb.ClearSelection();
        }
        /// <summary>
        /// Toggles horizontal mirroring; selected items whose data context is not a VMCanvasBox are
        /// skipped.
        /// </summary>
        public void HorizMirrorSelectedObjects()
        {
            if (MoveThumb._lstSelControl == null)
            {
                return;
            }

            foreach (Control li in MoveThumb._lstSelControl)
            {
                VMCanvasBox contItem = (li as ContentControl).DataContext as VMCanvasBox;
                if (contItem != null)
                {
                    contItem.HorizMirrored = !contItem.HorizMirrored;
                }
            }
        }

        /// <summary>
        /// Toggles vertical mirroring, with the same VMCanvasBox filter as the horizontal version.
        /// </summary>
        public void VertMirrorSelectedObjects()
        {
            if (MoveThumb._lstSelControl == null)
            {
                return;
            }

            foreach (Control li in MoveThumb._lstSelControl)
            {
                VMCanvasBox contItem = (li as ContentControl).DataContext as VMCanvasBox;
                if (contItem != null)
                {
                    contItem.VertMirrored = !contItem.VertMirrored;
                }
            }
        }

        /// <summary>
        /// Changes z-order. Selected objects get val added to their OrderIndex, all objects are
        /// sorted and renumbered 0..n-1, and only unselected objects are removed and reinserted so
        /// the collection matches. Selected items never leave the collection. Example: [A,B,C] with
        /// A selected and val 1.5 gives A=1.5, the order B,A,C, and B moved to index 0.
        /// </summary>
        public void MoveElementsOneStep(double val)
        {
            if (MoveThumb._lstSelControl == null)
            {
                return;
            }

            var lstVMCanvas = LstCanvasObj.ToList();
            List<VMCanvasObj> lstVMCanvasSelected = new List<VMCanvasObj>();

            foreach (Control li in MoveThumb._lstSelControl)
            {
                VMCanvasObj canvasItem = (li as ContentControl).DataContext as VMCanvasObj;
                canvasItem.OrderIndex += val;
                lstVMCanvasSelected.Add(canvasItem);
            }

            var bkgImg = LstCanvasObj.FirstOrDefault(x => x is VMCanvasImage && (x as VMCanvasImage).IsBackgroundImg) as VMCanvasImage;

            if (bkgImg != null)
            {
                // The background is pinned at -2n, below anything a step of at most -n can reach,
                // so it always sorts first.
                bkgImg.OrderIndex = -(LstCanvasObj.Count() * 2);
            }

            lstVMCanvas = lstVMCanvas.OrderBy(x => x.OrderIndex).ToList();
            // Renumbering to consecutive integers is what lets ±1.5 pass exactly one neighbour on
            // the next call.
            lstVMCanvas.ForEach(x => x.OrderIndex = lstVMCanvas.IndexOf(x));
            var lstVMCanvasMoved = new List<VMCanvasObj>();

            foreach (var vmCanv in LstCanvasObj)
            {
                int currIndex = LstCanvasObj.IndexOf(vmCanv);
                if (lstVMCanvas.IndexOf(vmCanv) != currIndex && !lstVMCanvasSelected.Contains(vmCanv))
                {
                    lstVMCanvasMoved.Add(vmCanv);

                }
            }

            lstVMCanvasMoved.ForEach(x => LstCanvasObj.Remove(x));

            for (int i = 0; i < lstVMCanvas.Count; i++)
            {
                var vmCanv = lstVMCanvas[i];
                if (lstVMCanvasMoved.Contains(vmCanv))
                {
                    LstCanvasObj.Insert(i, vmCanv);
                }
            }

            wasChanged = true;

            // Reading CanvBackGround creates a background image if none exists.
            FirePropertyChanged(nameof(CanvBackGround));
        }
        #endregion
        #region  management copy/cut/paste

        /// <summary>
        /// Only in edit mode. Stores references to the selected models sorted by OrderIndex, so
        /// pasted copies keep their relative stacking, then writes the marker to the clipboard. The
        /// models are cloned at paste time, so a paste reflects their state when pasted.
        /// </summary>
        public void CopyCommand()
        {
            if (isEditMode)
            {
                LstCopiedObj = new List<MDCanvasObj>();

                foreach (Control li in MoveThumb._lstSelControl)
                {
                    VMCanvasObj canvasItem = (li as ContentControl).DataContext as VMCanvasObj;
                    if (canvasItem != null)
                    {
                        LstCopiedObj.Add(canvasItem.Model);
                    }
                }

                LstCopiedObj = LstCopiedObj.OrderBy(x => x.OrderIndex).ToList();

                addLeft = 20;

                Clipboard.SetText(fname_Copied);
            }
        }
        /// <summary>
        /// Copies and then erases. LstCopiedObj still holds the erased models, so they can be
        /// pasted back.
        /// </summary>
        public void CutCommand()
        {
            if (isEditMode)
            {
                this.CopyCommand();
                this.EraseSelectedObjects();
            }
        }
        /// <summary>
        /// A clipboard image takes priority, used only outside desktop and when no format matched
        /// the identifier below. Otherwise the internal copy list is pasted, which needs edit mode
        /// and the clipboard marker.
        /// </summary>
        public void PasteCommand()
        {
            var imgCopiedFrom = System.Windows.Forms.Clipboard.GetImage();
            var dataObject = System.Windows.Forms.Clipboard.GetDataObject();

            bool cadCopied = false;
            if (dataObject != null)
            {
                foreach (string format in dataObject.GetFormats())
                {
                    // A format name containing this fixed identifier sets cadCopied, which blocks
                    // both paste paths.
                    if (format.Contains("CADAA3DCB11-1B06-11D3-A9FC-0060B0F1753E"))
                    {
                        cadCopied = true;
                        break;
                    }
                }
            }

            if (imgCopiedFrom != null && !cadCopied && !Controller.IsDesktop)
            {
                MoveThumb.ClearSelection();

                var mdImage = new MDCanvasImage(MdSlide);

                mdImage.Img = GenericUtils.GetBitmapImage(imgCopiedFrom);

                // The bitmap is saved under the model's file name in the notebook's temporary
                // folder before being registered with AddFileDb.
                mdImage.SelectedFile = Path.Combine(NotebookParent.DBTempDir, mdImage.FileName);

                mdImage.Img.Save(mdImage.SelectedFile);

                // The image is scaled to fit the slide with its aspect kept and then centered.
                // Example: 2000x1000 on an 800x600 slide becomes 800x400 at left-top (0,100).
                double img_prpt = (double)imgCopiedFrom.Width / (double)imgCopiedFrom.Height;

                double new_width = imgCopiedFrom.Width;
                double new_heigth = imgCopiedFrom.Height;

                if (new_width > dWidth)
                {
                    new_width = dWidth;
                    new_heigth = dWidth / img_prpt;
                }

                if (new_heigth > dHeight)
                {
                    new_heigth = dHeight;
                    new_width = dHeight * img_prpt;
                }

                mdImage.Width = new_width;
                mdImage.Height = new_heigth;

                mdImage.LeftTopPt = new Point((dWidth - new_width) / 2, (dHeight - new_heigth) / 2);
                mdImage.AddFileDb();

                var vmImage = new VMCanvasImage(mdImage, this);

                LstCanvasObj.Add(vmImage);
                MdSlide.LstCanvasObj.Add(mdImage);

                // Queued for selection, the same pending list that the Selection setter preserves.
                MoveThumb.objCanvasToSelectWhenBorned.Add(vmImage);
                vmImage.FirePropertyChanged("ShowObj");
                wasChanged = true;
            }
            else if (LstCopiedObj != null && Clipboard.GetText() == fname_Copied)
            {
                if (isEditMode && (!cadCopied))
                {
                    MoveThumb.ClearSelection();

                    foreach (MDCanvasObj obj in LstCopiedObj)
                    {
                        // Only MDCanvasBox models are pasted; each is cloned with argument false
                        // and offset by addLeft on both axes.
                        if (obj is MDCanvasBox)
                        {
                            MDCanvasBox mdCanv = (obj.Clone(false) as MDCanvasBox);
                            mdCanv.LeftTopPt = mdCanv.LeftTopPt.Add(addLeft, addLeft);

                            VMCanvasObj vmObj = null;
                            if (obj is MDCanvasCurve)
                            {
                                vmObj = new VMCanvasCurve(mdCanv as MDCanvasCurve, this);
                            }

                            if (obj is MDCanvasImage)
                            {
                                vmObj = new VMCanvasImage(mdCanv as MDCanvasImage, this);
                            }

                            LstCanvasObj.Add(vmObj);
                            MdSlide.LstCanvasObj.Add(mdCanv);

                            MoveThumb.objCanvasToSelectWhenBorned.Add(vmObj);
                            vmObj.FirePropertyChanged("ShowObj");
                        }
                    }

                    // Grows by 20 after each paste so repeated pastes cascade instead of stacking
                    // exactly.
                    addLeft += 20;
                    wasChanged = true;
                }

            }
        }
        #endregion


        #endregion


        /// <summary>
        /// Delegates to the context; IsEditMode raises the change notification for it.
        /// </summary>
        public Brush BackgroundColor => Context.BackgroundColor;
        /// <summary>
        /// Decoded lazily from the model's base64 text on first read. Any failure, including a null
        /// or invalid string, is swallowed and leaves null, so a later read tries again.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Thumbnail
        {
            get
            {
                if (thumbnail == null)
                {
                    try
                    {
                        var ms = new MemoryStream(Convert.FromBase64String(MdSlide.ThumbnailBase64));
                        thumbnail = GenericUtils.GetBitmapImage(System.Drawing.Image.FromStream(ms));

                    }
                    catch { }
                }

                return thumbnail;
            }

            // Stores the image back into the model as BMP-encoded base64, or clears it when set to
            // null.
            set
            {
                thumbnail = value;
                if (thumbnail != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(thumbnail));
                        encoder.Save(stream);
                        byte[] imageData = stream.ToArray();
                        MdSlide.ThumbnailBase64 = Convert.ToBase64String(imageData);
                    }
                }
                else
                {
                    MdSlide.ThumbnailBase64 = null;


                }

                FirePropertyChanged(nameof(Thumbnail));
            }
        }

        /// <summary>
        /// Each image object is notified so it re-reads this value; other object types are not.
        /// </summary>
        public double OpacitySnapShot
        {
            get => opacitySnapShot;
            set
            {
                opacitySnapShot = value;
                LstCanvasObj.Where(x => x is VMCanvasImage).Cast<VMCanvasImage>().ToList().ForEach(x => x.FirePropertyChanged(nameof(x.OpacitySnapShot)));
            }
        }

        #region commands
        /// <summary>
        /// Each command getter returns a new RelayCommand on every read, wrapping one method of
        /// this class.
        /// </summary>
        public virtual ICommand icmdBtLink
        {
            get => new RelayCommand(new Action<object>(this.OnBtLinkExecute));
        }
        void OnBtLinkExecute(object o)
        {
            BtLink();
        }

        public virtual ICommand icmdApply
        {
            get => new RelayCommand(new Action<object>(this.OnApplyExecute));
        }
        void OnApplyExecute(object o)
        {
            Apply();
        }

        public virtual ICommand icmdCancelEdition
        {
            get => new RelayCommand(new Action<object>(this.OnCanceEditionlExecute));
        }
        void OnCanceEditionlExecute(object o)
        {
            CancelEdition();
        }

        public virtual ICommand icmdEditMode
        {
            get => new RelayCommand(new Action<object>(this.OnEditModelExecute));
        }
        void OnEditModelExecute(object o)
        {
            IsEditMode = true;
        }

        public virtual ICommand icmdCancel
        {
            get => new RelayCommand(new Action<object>(this.OnCanceExecute));
        }
        void OnCanceExecute(object o)
        {
            Cancel();
        }


        public virtual ICommand icmdSlidScript
        {
            get => new RelayCommand(new Action<object>(this.OnScripExecute));
        }
        void OnScripExecute(object o)
        {
            // Copies the CAD slide script to the clipboard; this assumes a CAD context.
            Clipboard.SetText((Context as VMContextCAD).MdMarkCAD.GetSlideScript());
        }



        public virtual ICommand icmdHorizMirror
        {
            get => new RelayCommand(new Action<object>(this.OnHorizMirrorExecute));
        }
        void OnHorizMirrorExecute(object o)
        {
            HorizMirrorSelectedObjects();
        }

        public virtual ICommand icmdVertMirror
        {
            get => new RelayCommand(new Action<object>(this.OnVertMirrorExecute));
        }
        void OnVertMirrorExecute(object o)
        {
            VertMirrorSelectedObjects();
        }

        public virtual ICommand icmdRiseToTop
        {
            get => new RelayCommand(new Action<object>(this.OnRiseToTopExecute));
        }
        void OnRiseToTopExecute(object o)
        {
            // Adding the object count moves the selection past every other object, to the top of
            // the order.
            MoveElementsOneStep(LstCanvasObj.Count());
        }

        public virtual ICommand icmdRiseOneStep
        {
            get => new RelayCommand(new Action<object>(this.OnRiseOneStepExecute));
        }
        void OnRiseOneStepExecute(object o)
        {
            // +1.5 lands between the next two integer slots, so each selected object passes
            // exactly one neighbour.
            MoveElementsOneStep(1.5);
        }

        public virtual ICommand icmdLowerOneStep
        {
            get => new RelayCommand(new Action<object>(this.OnLowerOneStepExecute));
        }
        void OnLowerOneStepExecute(object o)
        {
            // -1.5 moves each selected object below exactly one neighbour.
            MoveElementsOneStep(-1.5);
        }

        public virtual ICommand icmdLowerToBottom
        {
            get => new RelayCommand(new Action<object>(this.OnLowerToBottomExecute));
        }
        void OnLowerToBottomExecute(object o)
        {
            // Subtracting the count moves the selection below every other object except the
            // background, which is pinned lower still.
            MoveElementsOneStep(-LstCanvasObj.Count());
        }

        public virtual ICommand icmdCopy
        {
            get => new RelayCommand(new Action<object>(this.OnCopyExecute));
        }
        void OnCopyExecute(object o)
        {
            CopyCommand();
        }

        public virtual ICommand icmdCut
        {
            get => new RelayCommand(new Action<object>(this.OnCutExecute));
        }
        void OnCutExecute(object o)
        {
            CutCommand();
        }

        public virtual ICommand icmdPaste
        {
            get => new RelayCommand(new Action<object>(this.OnPasteExecute));
        }
        void OnPasteExecute(object o)
        {
            PasteCommand();
        }

        public virtual ICommand icmdDelete
        {
            get => new RelayCommand(new Action<object>(this.OnDeleteExecute));
        }
        void OnDeleteExecute(object o)
        {
            EraseSelectedObjects();
        }
        #endregion
    }
}
