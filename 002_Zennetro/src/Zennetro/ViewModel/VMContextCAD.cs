/*
 * Connects a slide's CAD context model to the live AutoCAD drawing. The zoom window is kept as two
 * CAD points on the model: FirstPointToZoom is the minimum corner and SecondPointToZoom is the
 * maximum corner. Canvas objects are rescaled and shifted whenever that window, or the drawing
 * window's size or position, changes. When the context is active, the methods drive the AutoCAD
 * view (layout switch, animated zoom, wheel zoom, pan) and read the result back; otherwise they
 * edit the stored window directly. SetAnk and SetCanvasObjTransform share an anchor stored on the
 * model, so each transform is relative to the state the previous call recorded.
 */
using Arsenal.Core.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using ArsenalCoreACAD.Utils;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.View;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using Size = System.Drawing.Size;

namespace Zennetro.ViewModel
{
    public class VMContextCAD : VMContextBase
    {
        #region CTOR

        /// <summary>
        /// The CAD manager receives this context, so it can reach the model and the slide through
        /// it.
        /// </summary>
        public VMContextCAD(MDContextBase mdMarkCAD, VMSlide vmSlide) : base(mdMarkCAD, vmSlide)
        {
            CADMGR = new VMCADMGR(this);
        }

        #endregion
        #region Members

        /// <summary>
        /// Cleared while AnimateZoom sets intermediate views, so any SetCanvasObjTransform call
        /// during those frames returns at once and the canvas is transformed only once, for the
        /// final view.
        /// </summary>
        public bool _doObjTransform = true;
        Document _CurrentDoc;
        /// <summary>
        /// Static, so one flag mutes the ViewChanged handler for every CAD context at once.
        /// </summary>
        static bool _deactiveViewChange = false;

        VMCADMGR _CADMGR;

        #endregion

        #region virtual

        /// <summary>
        /// On desktop, no drawing is open, so the stored mark window is only widened to the slide's
        /// aspect. Otherwise the context is active when Controller.ActiveDWG accepts FilePath, and
        /// every note raises "ReDone" so bindings refresh.
        /// </summary>
        public override void InitializeContext()
        {
            if (Zennetro.Service.Controller.IsDesktop)
            {
                SetZoomBasedOnScreenSize();
                IsActiveContext = false;            //desktop is without context
            }
            else
            {
                IsActiveContext = Controller.ActiveDWG(FilePath);
                Notebook.RootNote.GetAllNotes(false).ForEach(vmNote => vmNote.FirePropertyChanged("ReDone"));
            }
        }

        /// <summary>
        /// No-op on desktop; otherwise edit mode is passed to the CAD manager, and status bar
        /// bubbles are closed when editing starts.
        /// </summary>
        public override void EditMode(bool isEdit)
        {
            if (Zennetro.Service.Controller.IsDesktop)
                return;
            CADMGR.EditMode(isEdit);
            if (isEdit)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.CloseBubbleWindows();
            }
        }

        #endregion
        #region static methods

        public static bool DeactiveViewChange { get => _deactiveViewChange; set => _deactiveViewChange = value; }

        /// <summary>
        /// Handler attached through CurrentDoc. It acts on the context of Controller._vmSlide
        /// rather than on the instance that subscribed, and it calls SetSlideDimensionAndPosition
        /// with the default forceTransform of true, so canvas objects are re-transformed after
        /// every handled view change.
        /// </summary>
        public static void ViewChanged(object sender, EventArgs e)
        {
            if (DeactiveViewChange)
                return;
            if (Controller._vmSlide == null)
                return;
            VMContextCAD vmContextCAD = Controller._vmSlide.Context as VMContextCAD;
            // An active context takes its window from the AutoCAD view; an inactive one refits the
            // stored window to the slide's aspect.
            if (vmContextCAD.IsActiveContext)
                vmContextCAD.SetZoomBasedOnCurrentCadView();
            else
                vmContextCAD.SetZoomBasedOnScreenSize();

            vmContextCAD.SetSlideDimensionAndPosition();
        }


        #endregion
        #region methods
        //zero pt upper left
        public void SetLayout()
        {
            if (!IsActiveContext)
                return;
            // Switching layouts raises ViewChanged. The static flag mutes that handler so it does
            // not recompute the zoom while the layout is changing. The flag is reset even if the
            // transaction throws.
            DeactiveViewChange = true;

            try
            {
                // A failure inside this callback, such as a SpaceIdToZoom that is not valid hex,
                // leaves the method through the finally block, so the flag is still cleared.
                MGDTransaction.Open((document, editor, database, transaction, ts) =>
                {
                    Layout layout = null;

                    // SpaceIdToZoom holds the handle of the layout's block record as hex text. If that
                    // handle no longer resolves to a live layout block record, the code falls back to
                    // looking up the layout by name in the layout dictionary.
                    long handleValue = Convert.ToInt64(MdMarkCAD.SpaceIdToZoom, 16);
                    Handle han = new Handle(handleValue);
                    ObjectId objId = database.GetObjectId(true, han, 0);
                    // All four checks are needed before the cast, because the handle may point to
                    // an erased object, to a non-block object, or to a block record that is not a
                    // layout.
                    if (objId.IsValid == true && objId.IsErased == false && objId.ObjectClass.DxfName == "BLOCK_RECORD" && ((BlockTableRecord)objId.GetObject(OpenMode.ForRead)).IsLayout)
                    {
                        BlockTableRecord btr = transaction.GetObject(objId, OpenMode.ForRead, false, false) as BlockTableRecord;
                        layout = transaction.GetObject(btr.LayoutId, OpenMode.ForRead, false, false) as Layout;
                    }
                    else
                    {
                        ObjectId layoutDicID = database.LayoutDictionaryId;
                        // Layout dictionary keys are layout names, so at most one entry matches
                        // SpaceNameToZoom.
                        foreach (DBDictionaryEntry item in (DBDictionary)layoutDicID.GetObject(OpenMode.ForRead))
                            if (item.Key == MdMarkCAD.SpaceNameToZoom)
                                layout = transaction.GetObject(item.Value, OpenMode.ForRead, false, false) as Layout;
                    }
                    if (layout == null)
                    {
                        // When neither the handle nor the name finds a layout, the user may rebind
                        // the mark to the current layout; on Yes the model is updated and the
                        // notebook database is saved. On No nothing changes and the current layout
                        // stays.
                        if (VICustomMessage.ShowDialog("The context of space \"" + MdMarkCAD.SpaceNameToZoom +
                            "\" is not exist. Current space is \"" + LayoutManager.Current.CurrentLayout +
                            "\" . Do you want to use Current space and save ?",
                             enButtonsOpt.YesNo, GenericUtils.GetImageFromRD("Zennetro.msg49.png", 60)) == enDlgResult.Yes)
                        {
                            MdMarkCAD.SetLayout();
                            MdMarkCAD.NoteParent.SaveDB();
                        }
                    }
                    else
                        if (LayoutManager.Current.CurrentLayout != layout.LayoutName)
                        try
                        {
                            // Any exception from the layout switch is swallowed, so the method
                            // ends on whichever layout AutoCAD kept.
                            LayoutManager.Current.CurrentLayout = layout.LayoutName;
                        }
                        catch { }
                }
              , null, true, true);
            }
            finally
            {
                DeactiveViewChange = false;
            }
        }

        /// <summary>
        /// Animates the live view from wherever it is to the window stored on the model, then
        /// animates the slide canvas. Does nothing for an inactive context.
        /// </summary>
        public void DoZoom()
        {
            if (IsActiveContext == false)
                return;
            Point2d min2dNext = new Point2d(MdMarkCAD.FirstPointToZoom.X, MdMarkCAD.FirstPointToZoom.Y);
            Point2d max2dNext = new Point2d(MdMarkCAD.SecondPointToZoom.X, MdMarkCAD.SecondPointToZoom.Y);
            AnimateZoom(min2dNext, max2dNext);
            SlideParent.AnimateCanvas();
        }

        public void AnimateZoom(Point2d min2dNext, Point2d max2dNext)
        {
            // 50 is used for any speed not listed below; None uses one frame, which jumps straight
            // to the target.
            int frameCount = 50;
            switch (Controller.SettingsLocal.AnimationSpeed)
            {
                case enAnimationSpeed.Fast:
                    frameCount = 20;
                    break;
                case enAnimationSpeed.Medium:
                    frameCount = 60;
                    break;
                case enAnimationSpeed.Slow:
                    frameCount = 90;
                    break;
                case enAnimationSpeed.None:
                    frameCount = 1;
                    break;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ViewTableRecord reEscapeView = doc.Editor.GetCurrentView();
            // Only the paper-space flag is copied from the current view; the center, height and
            // width are set frame by frame below.
            ViewTableRecord escapeView = new ViewTableRecord();
            escapeView.IsPaperspaceView = reEscapeView.IsPaperspaceView; ;
            var zoomPts = GenericCadUtils.GetCadZoomPts(doc);
            Point2d min2dCurr = zoomPts.Item1;
            Point2d max2dCurr = zoomPts.Item2;
            Point2d center2dCurr = new Point2d((min2dCurr.X + max2dCurr.X) / 2.0, (min2dCurr.Y + max2dCurr.Y) / 2.0);
            Point2d center2dNext = new Point2d((max2dNext.X + min2dNext.X) / 2.0, (max2dNext.Y + min2dNext.Y) / 2.0);

            // Per-frame increments: after frameCount frames, the center, width and height reach
            // the target exactly.
            double centerMX = (center2dNext.X - center2dCurr.X) / frameCount;
            double centerMY = (center2dNext.Y - center2dCurr.Y) / frameCount;
            double widthCurr = max2dCurr.X - min2dCurr.X;
            double heightCurr = max2dCurr.Y - min2dCurr.Y;
            double widthNext = max2dNext.X - min2dNext.X;
            double heightNext = max2dNext.Y - min2dNext.Y;

            double escMX = (widthCurr - widthNext) / frameCount;
            double escMY = (heightCurr - heightNext) / frameCount;

            // Animation runs when the center moves or the width or the height changes; otherwise
            // the view is already the target and only the refresh below runs.
            if (centerMX != 0 || centerMY != 0 || (escMY != 0 || escMX != 0))
            {
                _doObjTransform = false;
                double cc = center2dNext.GetDistanceTo(center2dCurr);
                double cminc = min2dNext.GetDistanceTo(min2dCurr);
                double cmaxc = max2dNext.GetDistanceTo(max2dCurr);

                double allc = cc + cminc + cmaxc;
                double a1 = max2dNext.Y - min2dNext.Y;
                double a2 = max2dCurr.Y - min2dCurr.Y;
                // Frames are skipped in proportion to the view heights compared with the total
                // movement. Example: both heights 100 and each of the three distances 10 gives
                // ceil(200 / 30) = 7, so with 50 frames only i = 1, 8, 15, …, 50 are drawn. When
                // the movement exceeds the summed heights, the step is 1.
                int frameStep = (int)Math.Ceiling((a1 + a2) / allc);
                frameStep = (frameStep <= 0) ? 1 : frameStep;
                for (int i = 1; i <= frameCount; i=i+frameStep)
                {
                    escapeView.CenterPoint = new Point2d(center2dCurr.X + centerMX * i, center2dCurr.Y + centerMY * i);
                    escapeView.Height = heightCurr - escMY * i;
                    escapeView.Width = widthCurr - escMX * i;

                    // update the current view
                    doc.Editor.SetCurrentView(escapeView);
                    // Blocks the calling thread between frames, so AutoCAD can redraw and the
                    // steps are seen as motion.
                    Thread.Sleep(6);
                }
                // The loop may stop before the last frame when frameStep is above 1, so the target
                // view is set exactly here.
                escapeView.CenterPoint = center2dNext;
                escapeView.Height = heightNext;
                escapeView.Width = widthNext;
                // update the current view
                doc.Editor.SetCurrentView(escapeView);
                _doObjTransform = true;
            }
            // Reads the final view back into the model and resizes and re-transforms the canvas,
            // so the stored window, the anchor and the canvas objects match what AutoCAD now
            // shows.
            SetZoomBasedOnCurrentCadView();
            SetSlideDimensionAndPosition();
        }

        public void SetZoomBasedOnCurrentCadView()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // In a layout other than the model layout, the stored window is updated only when
            // VIEWCTR (converted by the current UCS) equals the current view's center; otherwise
            // the method returns and the stored points stay as they are.
            if (LayoutManager.Current.CurrentLayout != Constants.SYS_MODEL_LAYOUT)
            {
                Point3d p3dCenter = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR")).TransformBy(doc.Editor.CurrentUserCoordinateSystem);
                ViewTableRecord reg = doc.Editor.GetCurrentView();
                if (p3dCenter.X != reg.CenterPoint.X || p3dCenter.Y != reg.CenterPoint.Y)
                    return;
            }
            var zoomPts = GenericCadUtils.GetCadZoomPts(doc);
            Point2d min2dNext = zoomPts.Item1;
            Point2d max2dNext = zoomPts.Item2;

            // These setters write through to the model, so the window read here is what gets saved
            // with the mark.
            FirstZoomCadPt = new Point(min2dNext.X, min2dNext.Y);
            SecondZoomCadPt = new Point(max2dNext.X, max2dNext.Y);
        }

        /// <summary>
        /// Widens the stored mark window on one axis so that its width-to-height ratio matches the
        /// slide's, keeping the center. Example: a 1600×900 slide gives a factor of 1.778. A
        /// 100×100 mark has factor 1, so delta = (100 × 1.778 − 100) / 2 = 38.9 is added on each
        /// side in X. A second call finds the ratios equal and adds zero.
        /// </summary>
        public override void SetZoomBasedOnScreenSize()
        {
            double screenFactor = SlideParent.dWidth / SlideParent.dHeight;
            double width = MdMarkCAD.SecondPointToZoom.X - MdMarkCAD.FirstPointToZoom.X;
            double height = MdMarkCAD.SecondPointToZoom.Y - MdMarkCAD.FirstPointToZoom.Y;
            Point vectMarkSize = new Point(width, height);
            double markFactor = vectMarkSize.X / vectMarkSize.Y;
            double x1, x2, y1, y2;
            if (screenFactor > markFactor)
            {
                // The slide is wider than the mark, so the X range grows to height × screenFactor
                // while Y is kept.
                double delta = (height * screenFactor - width) / 2;
                x1 = MdMarkCAD.FirstPointToZoom.X - delta;
                x2 = MdMarkCAD.SecondPointToZoom.X + delta;
                y1 = MdMarkCAD.FirstPointToZoom.Y;
                y2 = MdMarkCAD.SecondPointToZoom.Y;
            }
            else
            {
                // The mark is as wide as the slide or wider, so the Y range grows to width /
                // screenFactor while X is kept.
                double delta = (width / screenFactor - height) / 2;
                x1 = MdMarkCAD.FirstPointToZoom.X;
                x2 = MdMarkCAD.SecondPointToZoom.X;
                y1 = MdMarkCAD.FirstPointToZoom.Y - delta;
                y2 = MdMarkCAD.SecondPointToZoom.Y + delta;
            }
            FirstZoomCadPt = new Point(x1, y1);
            SecondZoomCadPt = new Point(x2, y2);

            SetCanvasObjTransform();
        }

        /// <summary>
        /// Scales both corners of the window about the CAD point under the cursor. A factor below 1
        /// pulls them toward the cursor and narrows the view; a factor above 1 pushes them away.
        /// Example: cursor (50,50), first corner (0,0), factor 0.6251711 gives lcx = 31.26, so the
        /// new first corner is (18.74,18.74).
        /// </summary>
        public void ZoomWinWhell(Point center, bool toUp)
        {
            double factor;
            if (toUp)
                factor = 0.6251711;
            else
                factor = 1.596066;
            // Without a live drawing, the stored points are changed directly and the canvas is
            // re-transformed from them.
            if (IsActiveContext == false)
            {
                Point centerCadPt = GetCadPtFromCanvasPt(center);
                double lcx = (centerCadPt.X - FirstZoomCadPt.X) * factor;
                double lcy = (centerCadPt.Y - FirstZoomCadPt.Y) * factor;
                FirstZoomCadPt = new Point(centerCadPt.X - lcx, centerCadPt.Y - lcy);
                lcx = (centerCadPt.X - SecondZoomCadPt.X) * factor;
                lcy = (centerCadPt.Y - SecondZoomCadPt.Y) * factor;
                SecondZoomCadPt = new Point(centerCadPt.X - lcx, centerCadPt.Y - lcy);
                SetCanvasObjTransform();
            }
            else
            {
                // With a live drawing, only the AutoCAD view of the document for FilePath is set;
                // the stored points are not written in this branch.
                Point centerCadPt = GetCadPtFromCanvasPt(center);
                Point3d cadCenter3dPt = new Point3d(centerCadPt.X, centerCadPt.Y, 0);
                Point3d screenMin3dPt = new Point3d(FirstZoomCadPt.X, FirstZoomCadPt.Y, 0);
                Point3d screenMax3dPt = new Point3d(SecondZoomCadPt.X, SecondZoomCadPt.Y, 0);

                screenMin3dPt = screenMin3dPt.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Scaling(factor, cadCenter3dPt));
                screenMax3dPt = screenMax3dPt.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Scaling(factor, cadCenter3dPt));
                Point2d screenMin2dPt = new Point2d(screenMin3dPt.X, screenMin3dPt.Y);
                Point2d screenMax2dPt = new Point2d(screenMax3dPt.X, screenMax3dPt.Y);
                Editor ed = Controller.GetOpendDoc(FilePath).Editor;
                ViewTableRecord reEscapeView = ed.GetCurrentView();
                ViewTableRecord escapeView = new ViewTableRecord();
                escapeView.IsPaperspaceView = reEscapeView.IsPaperspaceView;
                escapeView.CenterPoint = screenMin2dPt + (screenMax2dPt - screenMin2dPt) / 2.0;
                escapeView.Height = screenMax2dPt.Y - screenMin2dPt.Y;
                escapeView.Width = screenMax2dPt.X - screenMin2dPt.X;
                ed.SetCurrentView(escapeView);
            }
            SlideParent.WasChanged = true;
        }

        /// <summary>
        /// Moves the window so the drawing follows the pointer from prevPt to nextPt, both given in
        /// canvas coordinates.
        /// </summary>
        public void Pan(Point prevPt, Point nextPt)
        {
            if (prevPt == nextPt)
                return;
            if (IsActiveContext == false)
            {
                double distX = prevPt.X - nextPt.X;
                double distY = prevPt.Y - nextPt.Y;
                double factor = GetScreenFactor();
                // Canvas pixels become CAD units through the canvas-per-CAD scale. X is added and
                // Y is subtracted because canvas Y grows downward while CAD Y grows upward, so
                // dragging right moves the window left.
                distX = distX / factor;
                distY = distY / factor;
                FirstZoomCadPt = new Point(FirstZoomCadPt.X + distX, FirstZoomCadPt.Y - distY);
                SecondZoomCadPt = new Point(SecondZoomCadPt.X + distX, SecondZoomCadPt.Y - distY);
                SetCanvasObjTransform();
            }
            else
            {
                Point prevCadPt = GetCadPtFromCanvasPt(prevPt);
                Point nextCadPt = GetCadPtFromCanvasPt(nextPt);
                Point3d screenMin3dPt = new Point3d(FirstZoomCadPt.X, FirstZoomCadPt.Y, 0);
                Point3d screenMax3dPt = new Point3d(SecondZoomCadPt.X, SecondZoomCadPt.Y, 0);
                Point3d prevCad3dPt = new Point3d(prevCadPt.X, prevCadPt.Y, 0);
                Point3d nextCad3dPt = new Point3d(nextCadPt.X, nextCadPt.Y, 0);
                // Shifting by prev − next keeps the CAD point that was under prevPt under the
                // pointer at nextPt.
                screenMin3dPt = screenMin3dPt.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Displacement((prevCad3dPt - nextCad3dPt)));
                screenMax3dPt = screenMax3dPt.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(prevCad3dPt - nextCad3dPt));
                Point2d screenMin2dPt = new Point2d(screenMin3dPt.X, screenMin3dPt.Y);
                Point2d screenMax2dPt = new Point2d(screenMax3dPt.X, screenMax3dPt.Y);
                Editor ed = Controller.GetOpendDoc(FilePath).Editor;
                ViewTableRecord reEscapeView = ed.GetCurrentView();
                ViewTableRecord escapeView = new ViewTableRecord();
                escapeView.IsPaperspaceView = reEscapeView.IsPaperspaceView;
                escapeView.CenterPoint = screenMin2dPt + (screenMax2dPt - screenMin2dPt) / 2.0;
                escapeView.Height = screenMax2dPt.Y - screenMin2dPt.Y;
                escapeView.Width = screenMax2dPt.X - screenMin2dPt.X;
                ed.SetCurrentView(escapeView);
            }
            SlideParent.WasChanged = true;
        }

        /// <summary>
        /// Canvas units per CAD unit, taken from the heights. Example: a canvas 900 high over a
        /// window 300 high gives 3. A window of zero height makes the divisor zero.
        /// </summary>
        public double GetScreenFactor()
        {
            double cadHeight = SecondZoomCadPt.Y - FirstZoomCadPt.Y;
            return SlideParent.dHeight / cadHeight;
        }

        /// <summary>
        /// Maps a canvas point to CAD by flipping Y, measuring from the canvas center and scaling
        /// that offset onto the window center. Example: canvas 1600×900, factor 3, window center
        /// (100,50). Canvas (800,0) flips to (800,900), the offset is (0,450), and the result is
        /// (100,200), the top edge of the window. GetCanvasPtFromCadPt is the inverse.
        /// </summary>
        public Point GetCadPtFromCanvasPt(Point canvasPt)
        {
            double factor = GetScreenFactor();
            Point cadCenter = new Point((FirstZoomCadPt.X + SecondZoomCadPt.X) / 2, (FirstZoomCadPt.Y + SecondZoomCadPt.Y) / 2);
            //to cad dimension
            canvasPt = new Point(canvasPt.X, SlideParent.dHeight - canvasPt.Y);
            //vector
            Point screenCenterPt = new Point(SlideParent.dWidth / 2, SlideParent.dHeight / 2);
            Vector m = Point.Subtract(canvasPt, screenCenterPt);
            return new Point(cadCenter.X + m.X / factor, cadCenter.Y + m.Y / factor);
        }

        /// <summary>
        /// Offset from the window center in CAD, scaled to canvas units and placed around the
        /// canvas center, with Y flipped back at the end.
        /// </summary>
        public Point GetCanvasPtFromCadPt(Point cadPt)
        {
            double factor = GetScreenFactor();
            Point cadCenter = new Point((FirstZoomCadPt.X + SecondZoomCadPt.X) / 2, (FirstZoomCadPt.Y + SecondZoomCadPt.Y) / 2);
            Vector m = Point.Subtract(cadPt, cadCenter);
            Point3d vp = new Point3d(SlideParent.dWidth / 2, SlideParent.dHeight / 2, 0);
            Point3d tPoint = vp.Add(m.X * factor, m.Y * factor, 0);
            return new Point(tPoint.X, SlideParent.dHeight - tPoint.Y);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Captures the drawing window as the slide background. Crosshair colors (and, in the model
        /// layout, both preview variables) are saved, set to 0 for the capture, then restored with
        /// a second screen update.
        /// </summary>
        private void Snap()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            object scSysNplot = null;
            object scSysFp = null;
            object scSysLayoutCrosshairColor = null;
            object scSysModelCrosshairColor = null;
            //mouse coordinate might not be snapped when screen snapshot is taken. it seems to be nondeterministic
            using (doc.LockDocument())
            {
                scSysLayoutCrosshairColor = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LAYOUTCROSSHAIRCOLOR");
                scSysModelCrosshairColor = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CROSSHAIRCOLOR");
                if (LayoutManager.Current.CurrentLayout == Constants.SYS_MODEL_LAYOUT)
                {
                    scSysNplot = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("NPLOTPREVIEW");
                    scSysFp = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FULLPREVIEW");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("NPLOTPREVIEW", 0);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FULLPREVIEW", 0);

                }
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CROSSHAIRCOLOR", 0);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LAYOUTCROSSHAIRCOLOR", 0);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.UpdateScreen();
                // Capture arguments are passed as given; the resulting bitmap is edited, saved and
                // shown below.
                Bitmap CaptureColourful = GenericUtils.PrintWindow(doc.Window.Handle, 16, 39);
                if (LayoutManager.Current.CurrentLayout == Constants.SYS_MODEL_LAYOUT)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("NPLOTPREVIEW", scSysNplot);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FULLPREVIEW", scSysFp);
                }
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CROSSHAIRCOLOR", scSysModelCrosshairColor);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LAYOUTCROSSHAIRCOLOR", scSysLayoutCrosshairColor);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.UpdateScreen();
                using (Graphics g = Graphics.FromImage(CaptureColourful))
                {
                    CaptureColourful.GetPixel(0, 0);
                    //top rectangle
                    Color col = CaptureColourful.GetPixel(0, 0);
                    SolidBrush solidBrush = new SolidBrush(col);
                    // Two fixed regions of the capture are painted over with the color at pixel
                    // (0,0). The same color becomes the context background brush, so the painted
                    // regions and the background match.
                    g.FillRectangles(solidBrush, new RectangleF[]{
                    new RectangleF(new PointF(3, 9),new Size(160, 15)),
                    new RectangleF(new PointF(CaptureColourful.Width - 101, 8),new Size(91, 17))
                    }
                    );
                    ContextBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(col.A, col.R, col.G, col.B));
                }
                // The image is written into the notebook's temporary folder under the background
                // model's file name, and SelectedFile points to that copy.
                SlideParent.CanvBackGround.Model.SelectedFile =
                Path.Combine(NoteParent.Notebook.DBTempDir, SlideParent.CanvBackGround.Model.FileName);
                CaptureColourful.Save(SlideParent.CanvBackGround.Model.SelectedFile);
                SlideParent.CanvBackGround.Img = GenericUtils.GetBitmapImage(CaptureColourful);
            }
        }
        #endregion

        #region apply cancel

        /// <summary>
        /// For an active context, the drawing is captured first, then CAD changes are stored. If
        /// transient objects remain, they are written to a block file and the mark is added to the
        /// database; if none remain, the mark is deleted from it. The slide is saved in every case.
        /// </summary>
        public override void Apply()
        {
            SlideParent.enDrawingType = DrwingType.Nothing;
            if (IsActiveContext)
            {
                Snap();
                if (CADMGR.WasChanged)
                {
                    if (CADMGR.LstObjTransiente.Values.Count > 0)
                    {
                        MdMarkCAD.SaveBlockFile(CADMGR.LstObjTransiente.Values.ToList());
                        MdMarkCAD.AddInDb();
                    }
                    else
                        MdMarkCAD.DeleteFromDb();
                }
                // Stops the CAD manager reacting to drawing events once the slide has been
                // applied, and returns focus to the drawing view.
                CADMGR.EventsIsOn = false;
                Utils.SetFocusToDwgView();
            }
            NoteParent.SaveCADSlid(this);
        }

        /// <summary>
        /// Discards the transient objects. Setting CurrentDoc to null also detaches ViewChanged
        /// from the document.
        /// </summary>
        public override void Cancel()
        {
            SlideParent.enDrawingType = DrwingType.Nothing;
            CADMGR.EventsIsOn = false;
            CADMGR.ClearTransient(false);
            CurrentDoc = null;
        }

        /// <summary>
        /// Records the window's top-left CAD corner and the canvas-per-CAD scale. The next
        /// SetCanvasObjTransform measures its shift and scale against these values, so SetAnk must
        /// run after every transform.
        /// </summary>
        public override void SetAnk()
        {
            MdMarkCAD.AnkLeftTopCadPt = new Point(FirstZoomCadPt.X, SecondZoomCadPt.Y);
            double cadHeight = SecondZoomCadPt.Y - FirstZoomCadPt.Y;
            MdMarkCAD.AnkHeight = SlideParent.dHeight / cadHeight;
        }

        /// <summary>
        /// Moves canvas objects from the anchored window to the current one. Example: anchor scale
        /// 2, current scale 3, factor 1.5; a box 10 wide at Left 20 becomes 15 wide at Left 30,
        /// before the shift. The shift is the old left minus the new left in CAD units, times the
        /// new scale. Top subtracts the shift because the two Y axes are opposed.
        /// </summary>
        public override void SetCanvasObjTransform()
        {
            if (!_doObjTransform)
                return;
            double deltaXcad = MdMarkCAD.AnkLeftTopCadPt.X - FirstZoomCadPt.X;
            double deltaYcad = MdMarkCAD.AnkLeftTopCadPt.Y - SecondZoomCadPt.Y;
            double cadHeight = SecondZoomCadPt.Y - FirstZoomCadPt.Y;
            double screenFactor = SlideParent.dHeight / cadHeight;
            double factor = screenFactor / MdMarkCAD.AnkHeight;
            double deltax = deltaXcad * screenFactor;
            double deltay = deltaYcad * screenFactor;

            // Only boxes are moved and scaled; curves also scale stroke thickness and text size,
            // so lines and labels keep their size relative to the drawing.
            foreach (VMCanvasObj vmObj in SlideParent.LstCanvasObj)
            {
                if (vmObj is VMCanvasBox vmBox)
                {
                    vmBox.Width = vmBox.Width * factor;
                    vmBox.Height = vmBox.Height * factor;
                    vmBox.Left = vmBox.Left * factor;
                    vmBox.Top = vmBox.Top * factor;
                    vmBox.Left = vmBox.Left + deltax;
                    vmBox.Top = vmBox.Top - deltay;
                    if (vmBox is VMCanvasCurve vmCurve)
                    {
                        vmCurve.StrokeThickness = vmCurve.StrokeThickness * factor;
                        vmCurve.TextSize = vmCurve.TextSize * factor;
                    }
                }
            }
            // Re-anchors, so a repeated call with an unchanged window gives factor 1 and zero
            // shift.
            SetAnk();
        }

        /// <summary>
        /// Copies the drawing's graphics size and window location into the slide's size and
        /// position. The fixed offsets on the location are applied as given. Any change forces a
        /// canvas transform; on desktop, only forceTransform decides.
        /// </summary>
        public virtual void SetSlideDimensionAndPosition(bool forceTransform = true)
        {
            bool transform = forceTransform;
            if (!Controller.IsDesktop)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    if (SlideParent.dWidth != doc.GraphicsManager.DeviceIndependentDisplaySize.Width)
                    {
                        SlideParent.dWidth = doc.GraphicsManager.DeviceIndependentDisplaySize.Width;
                        transform = true;
                    }
                    if (SlideParent.dHeight != doc.GraphicsManager.DeviceIndependentDisplaySize.Height)
                    {
                        SlideParent.dHeight = doc.GraphicsManager.DeviceIndependentDisplaySize.Height;
                        transform = true;
                    }
                    double nextDoubleVal = doc.Window.DeviceIndependentLocation.X + 7;
                    if (SlideParent.dLeft != nextDoubleVal)
                    {
                        SlideParent.dLeft = nextDoubleVal;
                        transform = true;
                    }
                    nextDoubleVal = doc.Window.DeviceIndependentLocation.Y + 30;
                    if (SlideParent.dTop != nextDoubleVal)
                    {
                        SlideParent.dTop = nextDoubleVal;
                        transform = true;
                    }
                }
            }
            if (transform)
            {
                SetCanvasObjTransform();
                SlideParent.WasChanged = true;
            }
        }

        /// <summary>
        /// Polling path: passing false means objects are re-transformed only when the drawing
        /// window actually moved or resized.
        /// </summary>
        public override void Context_Tick()
        {
            SetSlideDimensionAndPosition(false);
        }

        /// <summary>
        /// Makes the active AutoCAD document window the owner of the WPF window, so the window
        /// stays tied to AutoCAD; with no active document, no owner is set.
        /// </summary>
        public override void SetOwnerWindows(System.Windows.Window win)
        {
            WindowInteropHelper wih = new WindowInteropHelper(win);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                wih.Owner = doc.Window.Handle;
        }

        public override void SetFocus()
        {
            Utils.SetFocusToDwgView();
        }
        #endregion

        #region properties
        /// <summary>
        /// Null when the base model is not an MDContextCAD.
        /// </summary>
        public MDContextCAD MdMarkCAD
        {
            get
            {
                return MdContextBase as MDContextCAD;
            }
        }

        /// <summary>
        /// Pass-through to the model, so every write here changes the saved zoom window.
        /// </summary>
        public Point FirstZoomCadPt
        {
            get
            {
                return MdMarkCAD.FirstPointToZoom;
            }
            set
            {
                MdMarkCAD.FirstPointToZoom = value;
            }
        }

        public Point SecondZoomCadPt
        {
            get
            {
                return MdMarkCAD.SecondPointToZoom;
            }
            set
            {
                MdMarkCAD.SecondPointToZoom = value;
            }
        }

        public VMCADMGR CADMGR { get => _CADMGR; set => _CADMGR = value; }
        /// <summary>
        /// Moves the ViewChanged subscription from the old document to the new one. Assigning the
        /// same document does nothing, so the handler is never attached twice.
        /// </summary>
        public Document CurrentDoc
        {
            get => _CurrentDoc;
            set
            {
                if (_CurrentDoc != value)
                {
                    if (_CurrentDoc != null)
                    {
                        _CurrentDoc.ViewChanged -= ViewChanged;
                    }
                    _CurrentDoc = value;
                    if (_CurrentDoc != null)
                    {
                        _CurrentDoc.ViewChanged += ViewChanged;
                    }
                }
            }
        }
        #endregion

        #region icommands

        virtual public ICommand icmdSetRepresentations
        {
            get
            {
                // Each get builds a new RelayCommand.
                return new RelayCommand(param => this.SetRepresentations(param));
            }
        }

        virtual public ICommand icmdRelink
        {
            get
            {
                return new RelayCommand(param => Relink(param));
            }
        }

        virtual public ICommand icmdShowFileLocation
        {
            get
            {
                return new RelayCommand(param => ShowFileLocation(param));
            }
        }

        private void SetRepresentations(object param)
        {
            SlideParent.NoteParent.SetCADSlide();
        }
        private void Relink(object param)
        {
            // Relinks with a flag that is true only for the 2D context type.
            RelinkAll(ContextType == Constants.SYS_2D_CONT_TYPE);
        }
        private void ShowFileLocation(object param)
        {
            ShowFileLocation();
        }
        public void ShowFileLocation()
        {
            // Opens Explorer with the file selected when it exists; otherwise a message naming the
            // path is shown.
            if (File.Exists(FilePath))
                Process.Start("explorer.exe", "/Select, " + FilePath);
            else
                VICustomMessage.ShowDialog("The file " + FilePath,
                                         enButtonsOpt.OK, GenericUtils.GetImageFromRD("Zennetro.AlertQ64.png", 60));
            }
        #endregion
    }
}
