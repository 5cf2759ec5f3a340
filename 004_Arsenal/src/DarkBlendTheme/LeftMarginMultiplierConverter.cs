/*
 * Turns a TreeViewItem into a left margin that grows by Length for each level of nesting. Depth is
 * found by climbing the visual tree from one TreeViewItem ancestor to the next until a TreeView or
 * the root is reached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DarkBlendTheme
{
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        public double Length { get; set; }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);

            // With Length 19 and depth 2, the left margin is 38.
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns on its first pass, so this acts as an if, and each ancestor
            // item adds one.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);

            // This skips the visual elements that sit between items. Reaching a TreeView gives
            // null from the cast, which ends the count.
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                if (parent == null) return null;
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as TreeViewItem;
        }
    }
}
