using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    /// <summary>
    /// True for every list index after the first, e.g. to draw a separator above all items but
    /// the top one.
    /// </summary>
    public class IndexToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is int index && index > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
