/*
 * Turns a bound value into Visible or Collapsed for WPF bindings, optionally inverting the test,
 * and supports only the one-way direction.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Arsenal.Core.Utils
{
    public class BooleanToVisibilityConverter : IValueConverter
    {

        public bool IsReversed
        {
            get; set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean maps null to false and parses "True"/"False" strings; a value it
            // cannot convert makes it throw.
            var booleanValue = System.Convert.ToBoolean(value);
            if (this.IsReversed)
            {
                booleanValue = !booleanValue;
            }

            if (booleanValue)
            {
                return Visibility.Visible;
            }
            else
            {
                // Collapsed, unlike Hidden, also frees the layout space the element took.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
