/*
 * Defines an attached bool property that moves keyboard focus to the element it is set on when it
 * becomes true, so a binding can request focus.
 */
using System.Windows;

namespace Arsenal.Core.Utils
{
    public static class FocusExtension
    {
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        public static readonly DependencyProperty IsFocusedProperty =
           DependencyProperty.RegisterAttached(
            ba.bp.y(),
                    typeof(bool),
                    typeof(FocusExtension),
                    new UIPropertyMetadata(false,
                    (obj, args) =>
                    {
                        // The callback runs only when the value changes, so to focus again the
                        // value must go back to false first; a target that is not a UIElement
                        // makes the cast throw.
                        var element = (UIElement)obj;
                        if ((bool)args.NewValue)
                        {
                            element.Focus();
                        }
                    }));
    }
}
