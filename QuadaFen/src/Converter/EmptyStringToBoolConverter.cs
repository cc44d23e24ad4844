using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// True when the text has content, e.g. to show a field only when it is filled in.
    /// </summary>
    public class EmptyStringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
