/*
 * Shows and hides a resize/rotate adorner for a designer item according to the ShowDecorator
 * property. The adorner is built on the first show and wraps the ContentControl found in this
 * control's DataContext. When ShowDecorator turns false the adorner is only hidden, not removed;
 * unloading removes it from the adorner layer, so a later show builds a fresh one. Each show also
 * moves keyboard focus to a drawing-area control held by Controller, unless preventDrawAreaFocus
 * was set just before.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using dz;

#endregion

namespace DiagramDesigner
{
    public class DesignerItemDecorator : Control
    {
        #region Properties

        #region ShowDecorator Attached DependencyProperty

        /// <summary>
        /// Defaults to false, so no adorner exists until the value first becomes true; every change
        /// of value runs OnShowDecoratorChanged.
        /// </summary>
        public static readonly DependencyProperty ShowDecoratorProperty = DependencyProperty.Register(fa.DW(), typeof(bool), typeof(DesignerItemDecorator),
                    new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowDecoratorChanged)));

        public bool ShowDecorator
        {
            get { return (bool)GetValue(ShowDecoratorProperty); }
            set { SetValue(ShowDecoratorProperty, value); }
        }

        #endregion

        #endregion

        #region Data

        Adorner _decoratorAdorner;

        #endregion

        #region Constructors

        public DesignerItemDecorator()
        {
            Unloaded += this.DesignerItemDecoratorControl_Unloaded;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// One-shot flag: ShowAdorner skips the focus call once while it is true and then resets it
        /// to false.
        /// </summary>
        public static bool preventDrawAreaFocus;
        #endregion

        #region Private Methods

        void HideAdorner()
        {
            if (_decoratorAdorner != null)
                _decoratorAdorner.Visibility = Visibility.Hidden;
        }

        void ShowAdorner()
        {
            if (_decoratorAdorner == null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                // With no adorner layer yet, for example before the control is in a visual tree,
                // nothing is created and the next show tries again.
                if (adornerLayer != null)
                {
                    ContentControl designerItem = this.DataContext as ContentControl;

                    _decoratorAdorner = new ResizeRotateAdorner(designerItem);
                    adornerLayer.Add(_decoratorAdorner);

                    if (ShowDecorator)
                        _decoratorAdorner.Visibility = Visibility.Visible;
                    else
                        _decoratorAdorner.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                _decoratorAdorner.Visibility = Visibility.Visible;
            }
            if(!preventDrawAreaFocus)
                Zennetro.Service.Controller._dlgSlideContent._dci.Focus();
            preventDrawAreaFocus = false;
        }

        #endregion

        #region Event Handlers

        void DesignerItemDecoratorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_decoratorAdorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                    adornerLayer.Remove(_decoratorAdorner);
                // Clearing the field makes the next ShowAdorner build and add a new adorner.
                _decoratorAdorner = null;
            }
        }

        private static void OnShowDecoratorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DesignerItemDecorator decorator = (DesignerItemDecorator)d;
            if ((bool)e.NewValue == true)
                decorator.ShowAdorner();
            else
                decorator.HideAdorner();
        }
        #endregion
    }
}
