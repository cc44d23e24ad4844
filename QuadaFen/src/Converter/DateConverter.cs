using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// Writes the date part only, as "yyyy/MM/dd" (the date part of DateFormatString); no value
    /// gives an empty string, unparsable text is shown as it is.
    /// </summary>
    public class DateConverter : IValueConverter
    {
        private const string DateFormat = "yyyy/MM/dd";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.ToString(DateFormat);
            }
            if (value is string text && DateTime.TryParse(text, out dateTime))
            {
                return dateTime.ToString(DateFormat);
            }
            return value?.ToString() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
