/*
 * Maps a bool to Visibility for WPF bindings: true makes the bound element Visible, while false,
 * null or any non-bool value collapses it so it takes no layout space. The ValueConversion
 * attribute declares the bool-to-Visibility pairing, and ConvertBack throws NotSupportedException,
 * so only one-way bindings fit.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace RalmeNo.Implementation
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class GridVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value,
                               Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = false;

            if (value is bool)
            {
                isChecked = (bool)value;
            }

            return (isChecked) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value,
                                   Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
