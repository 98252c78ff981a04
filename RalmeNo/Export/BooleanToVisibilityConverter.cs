/*
 * Turns a bound bool into Visibility for WPF bindings: true shows the element, while false, null
 * or any non-bool value collapses it. ConvertBack throws, so only one-way bindings suit it.
 */
using System.Windows.Data;
using System.Windows;
using System;

namespace RalmeNo.Export
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            bool boolValue = false;

            if (value is bool)
                boolValue = (bool)value;

            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
