using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// Shows "-" for a field with no value (null or blank text), and the value's text otherwise.
    /// </summary>
    public class IsNullConverter : IValueConverter
    {
        public const string NoValueText = "-";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value?.ToString();
            return string.IsNullOrWhiteSpace(text) ? NoValueText : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
