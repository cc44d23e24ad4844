using System;
using QuadaFen.Consts;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// Writes a date and time (a DateTime, or text that parses as one) as
    /// DateFormatString.yyyyMMddhhmmss; no value gives an empty string, unparsable text is shown
    /// as it is.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.ToString(DateFormatString.yyyyMMddhhmmss);
            }
            if (value is string text && DateTime.TryParse(text, out dateTime))
            {
                return dateTime.ToString(DateFormatString.yyyyMMddhhmmss);
            }
            return value?.ToString() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
