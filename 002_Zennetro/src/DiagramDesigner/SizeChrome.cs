/*
 * Control with no logic of its own, whose static constructor makes WPF look up its default style
 * by the SizeChrome type.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace DiagramDesigner
{
    public class SizeChrome : Control
    {
        #region Constructors

        static SizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeChrome), new FrameworkPropertyMetadata(typeof(SizeChrome)));
        }

        #endregion
    }
}
