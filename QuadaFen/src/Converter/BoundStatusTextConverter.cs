/*
 * Turns a boolean-like value into the localized bound or unbound label.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class BoundStatusTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text other than "true" or "false" in any letter case fails to parse, which leaves
            // boo false and shows the unbound label.
            bool.TryParse(value.ToString(), out var boo);
            string strText = string.Empty;
            if (boo)
            {
                strText = Resources.AppResources.EquipmentBound;
            }
            else
            {
                strText = Resources.AppResources.EquipmentUnbound;
            }

            return strText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
