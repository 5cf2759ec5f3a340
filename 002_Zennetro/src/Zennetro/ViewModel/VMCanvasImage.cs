/*
 * Presents an image model on a slide, with an opacity that fades in over 100 animation steps up to
 * the image's own opacity. A background image always counts as in edit mode and takes its opacity
 * from the parent slide, except when the slide shows only the object or its context is inactive.
 * Setting FillOpacity or the iterator re-announces Opacity.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Zennetro.Model;

namespace Zennetro.ViewModel
{
    public class VMCanvasImage : VMCanvasBox
    {
        public VMCanvasImage(MDCanvasImage model, VMSlide parentSlide) : base(model, parentSlide) { }

        public override VMCanvasObj Clone()
        {
            return new VMCanvasImage(Model.Clone(true) as MDCanvasImage, ParentSlide);
        }

        public new MDCanvasImage Model { get => base.Model as MDCanvasImage; set => base.Model = value; }

        public bool IsBackgroundImg { get => Model.IsBackgroundImg; set => Model.IsBackgroundImg = value; }

        public virtual BitmapImage Img { get => Model.Img; set => Model.Img = value; }

        public override Visibility ShowObj => Visibility.Visible;

        /// <summary>
        /// A background image always reports edit mode; the setter still stores the flag.
        /// </summary>
        public override bool IsEditMode { get => IsBackgroundImg || isEditMode; set { isEditMode = value; FirePropertyChanged(nameof(IsSelectable)); } }

        public double Opacity
        {
            get
            {
                if (IsBackgroundImg)
                {
                    if (ParentSlide.ShowOnlyObject)
                        return 1;
                    if (!ParentSlide.Context.IsActiveContext)
                        return GetOpacityAnimated();
                    else
                        return ParentSlide.OpacitySnapShot;
                }
                else
                    return GetOpacityAnimated();
            }
        }

        /// <summary>
        /// Stages run from 0 to 100, so the iterator acts as a percent. With FillOpacity 60,
        /// iterator 30 gives 0.3 and iterator 80 is capped at 0.6. Showing only the object jumps
        /// straight to the full value.
        /// </summary>
        double GetOpacityAnimated()
        {
            double percent = animatedStageIterator / (double)AnimatedStageTotal;
            if (percent > (FillOpacity / 100) || ParentSlide.ShowOnlyObject)
                return FillOpacity / 100;
            else
                return percent;
        }

        /// <summary>
        /// The slide's opacity for a background snapshot; the slide announces its change on each image.
        /// </summary>
        public double OpacitySnapShot => ParentSlide.OpacitySnapShot;

        public double FillOpacity
        {
            get { return Model.Opacity; }
            set { Model.Opacity = value; FirePropertyChanged(nameof(FillOpacity)); FirePropertyChanged(nameof(Opacity)); }
        }

        /// <summary>
        /// Fixed at 100 so that GetOpacityAnimated can treat the iterator as a percentage.
        /// </summary>
        public override int AnimatedStageTotal => 100;

        public override int AnimatedStageIterator
        {
            get => animatedStageIterator;
            set
            {
                animatedStageIterator = value;
                FirePropertyChanged(nameof(Opacity));
                FirePropertyChanged("OpacityAnimated");
            }
        }
    }
}
