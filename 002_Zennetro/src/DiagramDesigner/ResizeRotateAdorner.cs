/*
 * Draws a ResizeRotateChrome over a designer item. The chrome is the adorner's only visual child,
 * has the item as its DataContext for bindings, and is arranged to fill the whole adorned size.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

#endregion

namespace DiagramDesigner
{
    public class ResizeRotateAdorner : Adorner
    {
        #region Private Members     

        private VisualCollection _visualChildren;
        private ResizeRotateChrome _chrome;
        #endregion

        #region Class Overrides

        public ResizeRotateAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            SnapsToDevicePixels = true;
            _chrome = new ResizeRotateChrome();
            _chrome.DataContext = designerItem;
            // A VisualCollection owned by this adorner makes the chrome its visual child;
            // GetVisualChild and VisualChildrenCount expose it to WPF layout and rendering.
            _visualChildren = new VisualCollection(this);
            _visualChildren.Add(_chrome);
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            this._chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        #endregion
    }
}
