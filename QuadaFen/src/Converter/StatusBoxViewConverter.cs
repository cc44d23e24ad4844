/*
 * Gives a status box its background colour: online, in English or Chinese, gets the first hex
 * colour and every other value gets the second.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class StatusBoxViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string or null value becomes null here and so gets the fallback colour.
            var statusString = value as string;
            if (statusString == "Online" || statusString == "在线")
            {
                return Color.FromHex("#E6FFFC");
            }
            else if (statusString == "Others" || statusString == "其他")
            {
                return Color.FromHex("#E3E3E3");
            }

            return Color.FromHex("#E3E3E3");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
