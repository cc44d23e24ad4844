/*
 * Colours a status label: online, in English or Chinese, gets one hex colour, and any other value,
 * including null or a non-string, gets the other.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class StatusLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var statusString = value as string;
            if (statusString == "Online" || statusString == "在线")
            {
                return Color.FromHex("#2CA496");
            }

            return Color.FromHex("#666465");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
