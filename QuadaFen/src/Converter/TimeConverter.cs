/*
 * Trims a time string to hours and minutes for display; null shows as an empty string, and
 * converting back always yields null.
 */
using System;
using Xamarin.Forms;
using QuadaFen.Resources;

namespace QuadaFen.Converter
{
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var dateParts = value.ToString().Split(':');
                // For example, "08:30:00" gives "08:30"; text with no colon throws
                // IndexOutOfRangeException.
                return dateParts[0] + ":" + dateParts[1];
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
