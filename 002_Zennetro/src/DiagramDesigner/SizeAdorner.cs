/*
 * Places a SizeChrome over a designer item in the same way as ResizeRotateAdorner: one visual
 * child, bound to the item through DataContext and arranged from the item's origin to the full
 * arrange size.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

#endregion

namespace DiagramDesigner
{
    public class SizeAdorner : Adorner
    {
        #region Properties

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        #region Data

        SizeChrome _chrome;
        VisualCollection _visualChildren;
        ContentControl _designerItem;

        #endregion
        #endregion

        #region Class Overrides

        public SizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            SnapsToDevicePixels = true;

            _designerItem = designerItem;
            _chrome = new SizeChrome();
            _chrome.DataContext = designerItem;
            // The VisualCollection makes the chrome this adorner's visual child, reported to WPF
            // through VisualChildrenCount and GetVisualChild.
            _visualChildren = new VisualCollection(this);

            _visualChildren.Add(_chrome);
        }
        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _chrome.Arrange(new Rect(new Point(0, 0), arrangeBounds));

            return arrangeBounds;
        }

        #endregion
    }

    
}
