/*
 * Unlike DateTimeConverter, text is never parsed as a date, so a date that arrives as a string is
 * shown unformatted. Reusing NoValueText keeps the dash identical to IsNullConverter's.
 */
using System;
using QuadaFen.Consts;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// IsNullConverter for equipment times: a DateTime is written as DateFormatString.yyyyMMddhhmmss,
    /// no value as "-".
    /// </summary>
    public class IsNullConverterEq : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.ToString(DateFormatString.yyyyMMddhhmmss);
            }
            var text = value?.ToString();
            return string.IsNullOrWhiteSpace(text) ? IsNullConverter.NoValueText : text;
        }

        /// <summary>
        /// Returns null for every input, so nothing shown here is turned back into a date.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
