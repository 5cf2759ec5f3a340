/*
 * Control with no logic of its own; the static constructor makes WPF apply the default style keyed
 * by the ResizeRotateChrome type, which supplies its look.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace DiagramDesigner
{
    public class ResizeRotateChrome : Control
    {
        #region Constructors

        static ResizeRotateChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(typeof(ResizeRotateChrome)));
        }
        
        #endregion
    }
}
