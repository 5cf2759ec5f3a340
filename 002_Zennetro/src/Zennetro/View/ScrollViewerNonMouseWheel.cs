/*
 * Passes mouse wheel input on to the enclosing element: when its logical parent is a UIElement,
 * the event is marked handled and raised again on that parent as a fresh MouseWheel event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zennetro.View
{
    public class ScrollViewerNonMouseWheel : ScrollViewer
    {
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            var parent = this.Parent as UIElement;
            if (parent != null)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                parent.RaiseEvent(eventArg);
            }
            base.OnMouseWheel(e);
        }
    }
}
