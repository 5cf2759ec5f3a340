/*
 * One-way converter that rounds a boxed double to a whole number with Math.Round's default
 * midpoint-to-even rule, so 2.5 shows as 2; ConvertBack returns null.
 */
using System;
using System.Globalization;

namespace DiagramDesigner
{
    public class DoubleFormatConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Round((double)value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
