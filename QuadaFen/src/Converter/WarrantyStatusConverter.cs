/*
 * Turns a numeric warranty status into localized text from AppResources; only one-way conversion
 * is supported.
 */
using QuadaFen.Resources;
using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class WarrantyStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or non-numeric input leaves status at 0, which matches no case and yields an
            // empty string.
            int.TryParse(value?.ToString(), out int status);
            var returnText = string.Empty;
            // Codes are 10 saved, 20 pending, 50 rejected and 60 approved; for example, "50" gives
            // the rejected text, and any other code gives an empty string.
            switch (status)
            {
                case 60:
                    returnText = AppResources.Approved;
                    break;
                case 50:
                    returnText = AppResources.Rejected;
                    break;
                case 10:
                    returnText = AppResources.Saved;
                    break;
                case 20:
                    returnText = AppResources.Pending;
                    break;
            }

            return returnText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
