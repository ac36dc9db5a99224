/*
 * Declares two-way conversion of a value to a requested target type, with an optional parameter
 * and culture.
 */
using System;
using System.Globalization;

namespace PelneLor.Core
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
