using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// Negates a bool, e.g. to show a "no data" view while HasValue is false.
    /// </summary>
    public class OppositeBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
