/*
 * Adds size, rotation and mirroring to a canvas object, reading and writing each value straight
 * through to the MDCanvasBox model and raising change notifications. For the view, a mirror flag
 * becomes a scale of -1 or 1. The mirror setters notify only on a real change, and they also
 * announce the derived ScaleX or ScaleY.
 */
using System.Xaml;
using Zennetro.Model;

namespace Zennetro.ViewModel
{
    // uma caixa com tamanho
    public abstract class VMCanvasBox : VMCanvasObj
    {
        protected VMCanvasBox(MDCanvasBox model, VMSlide parentSlide)  : base(model, parentSlide)
        {
        }

        /// <summary>
        /// Hides the base Model with a typed view; the `as` cast yields null if the stored model is
        /// not an MDCanvasBox.
        /// </summary>
        public new MDCanvasBox Model { get => base.Model as MDCanvasBox; set => base.Model = value; }

        public virtual double Width { get { return Model.Width; } set { Model.Width = value; FirePropertyChanged(nameof(Width)); } }

        public virtual double Height { get { return Model.Height; } set { Model.Height = value; FirePropertyChanged(nameof(Height)); } }

        public virtual double Rotation { get { return Model.Rotation; } set { Model.Rotation = value; FirePropertyChanged(nameof(Rotation)); } }

        public virtual bool HorizMirrored { get { return Model.HorizMirrored; } set { if (Model.HorizMirrored != value) { Model.HorizMirrored = value; FirePropertyChanged(nameof(HorizMirrored)); FirePropertyChanged(nameof(ScaleX)); } } }

        public virtual bool VertMirrored { get { return Model.VertMirrored; } set { if (Model.VertMirrored != value) { Model.VertMirrored = value; FirePropertyChanged(nameof(VertMirrored)); FirePropertyChanged(nameof(ScaleY)); } } }

        public virtual double ScaleX => HorizMirrored ? -1 : 1;

        public virtual double ScaleY => VertMirrored ? -1 : 1;
    }
}
