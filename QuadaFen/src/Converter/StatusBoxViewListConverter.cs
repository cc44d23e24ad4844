/*
 * Uses the same online and others colours as the status box converter, but a status matching
 * neither label gets a transparent background instead of the others colour.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class StatusBoxViewListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value matches neither label and so is transparent.
            var statusString = value as string;
            if (statusString == "Online" || statusString == "在线")
            {
                return Color.FromHex("#E6FFFC");
            }
            else if (statusString == "Others" || statusString == "其他")
            {
                return Color.FromHex("#E3E3E3");
            }

            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
