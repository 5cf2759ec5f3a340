/*
 * Base view model for every slide canvas object: it holds the model and parent slide, exposes
 * position, selection, focus and animation state, and raises change notifications from its
 * setters. Subclasses override AnimatedStageTotal, AnimatedStageIterator, Clone and
 * FinalizeCanvasObj. Selection depends on the slide's drawing and edit modes, and IsContext checks
 * the list of objects registered when their drawing finishes.
 */
using System;
using System.Windows;
using Zennetro.Model;
using Zennetro.Service;
using Arsenal.Core.Utils;

namespace Zennetro.ViewModel
{
    public abstract class VMCanvasObj : NotifyPropertyChangedBase
    {
        #region Vars

        private bool _BeingDrawed;
        protected bool isEditMode;
        private VMSlide _vmSlide;
        protected int animatedStageIterator;
        private MDCanvasObj _md;
        bool _IsFocused;
        readonly int animatedStageTotal;
        bool _isAnimating;

        #endregion Vars

        protected VMCanvasObj(MDCanvasObj model, VMSlide parentSlide)
        {
            Model = model;
            ParentSlide = parentSlide;
            // The model is set first because subclasses' AnimatedStageTotal reads it. This virtual
            // call runs their override, so a new object starts fully revealed.
            animatedStageIterator = AnimatedStageTotal;
        }

        #region Methods

        /// <summary>
        /// The base returns null; the curve and image view models override it to copy their model.
        /// </summary>
        public virtual VMCanvasObj Clone() { return null; }

        public virtual void FinalizeCanvasObj() { }

        public virtual void IsSelected(bool isSelected) { }

        #endregion Methods

        #region Properties

        public VMSlide ParentSlide { get => _vmSlide; set => _vmSlide = value; }

        public MDCanvasObj Model { get => _md; set => _md = value; }

        /// <summary>
        /// Point is a struct, so the corner is replaced whole with one coordinate changed; Top does
        /// the same for Y.
        /// </summary>
        public double Left
        {
            get { return Model.LeftTopPt.X; }
            set { Model.LeftTopPt = new Point(value, Model.LeftTopPt.Y); FirePropertyChanged(nameof(Left)); }
        }

        public double Top
        {
            get { return Model.LeftTopPt.Y; }
            set { Model.LeftTopPt = new Point(Model.LeftTopPt.X, value); FirePropertyChanged(nameof(Top)); }
        }

        /// <summary>
        /// Background images are never selectable; other objects are selectable only while the
        /// slide is in edit mode and not drawing.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                if (this is VMCanvasImage img)
                    if (img.IsBackgroundImg)
                        return false;
                return !ParentSlide.DrawingOn && ParentSlide.IsEditMode;
            }
        }

        public bool IsContext
        {
            // True once FinalizeCanvasObj has added this object to MoveThumb's list.
            get { return DiagramDesigner.MoveThumb.objCanvasToSelectWhenBorned.Contains(this); }
        }

        public virtual int AnimatedStageTotal => animatedStageTotal;

        public virtual int AnimatedStageIterator { get => animatedStageIterator; set => animatedStageIterator = value; }

        /// <summary>
        /// Freehand, polygon, rectangle and arrow share the name "Curve"; every other type uses its
        /// enum name.
        /// </summary>
        public virtual string CanvasType
        {
            get
            {
                switch (Model.CanvasType)
                {
                    case Zennetro.Model.CanvasType.FreeHand:
                    case Zennetro.Model.CanvasType.Poligon:
                    case Zennetro.Model.CanvasType.Rectangle:
                    case Zennetro.Model.CanvasType.Arrow:
                        return "Curve";
                    case Zennetro.Model.CanvasType.Circle:
                    case Zennetro.Model.CanvasType.Text:
                    case Zennetro.Model.CanvasType.Image:
                        return Model.CanvasType.ToString();
                    default:
                        return Model.CanvasType.ToString();
                }
            }
        }

        public bool IsBeingDrawed { get { return _BeingDrawed; } set { _BeingDrawed = value; FirePropertyChanged(nameof(IsBeingDrawed)); } }

        public virtual bool IsEditMode { get { return isEditMode; } set { isEditMode = value; FirePropertyChanged(nameof(IsSelectable)); } }

        public virtual bool IsAnimating { get => _isAnimating; set => _isAnimating = value; }

        public virtual Visibility ShowObj => Visibility.Visible;

        public double OrderIndex { get { return Model.OrderIndex; } set { Model.OrderIndex = value; } }

        #endregion Properties

        /// <summary>
        /// Uses the canvas type's description as the display text.
        /// </summary>
        public override string ToString()
        {
            return Model.CanvasType.GetDescription();
        }

        public bool IsFocused
        {
            get => _IsFocused;
            set { _IsFocused = value; FirePropertyChanged(nameof(IsFocused)); }
        }
    }
}
