/*
 * Picks a progress image name for one step of a status log by comparing the bound status with the
 * step number passed as the binding parameter; both must be boxed ints.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    class LogImagePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strBackImage = "global_unfinish";

            int statusValue = (int)value;

            // Step 10 only shows ended or not ended, and ended means status 9 or 2.
            if (parameter != null && (int)parameter == 10)
            {
                if (statusValue == 9 || statusValue == 2)
                {
                    strBackImage = "global_end";
                }
                else
                {
                    strBackImage = "global_notend";
                }
            }
            else
            {
                if (statusValue > (int)parameter || statusValue == 2 || statusValue == 9)
                {
                    strBackImage = "global_process";
                }
                // Runs after the earlier check and overrides it: with step 2 and status 2 the
                // result is inprogress. With step 3, status 5 gives process while status 1 keeps
                // unfinish.
                if (statusValue == (int)parameter && statusValue != 9)
                {
                    strBackImage = "global_inprogress";
                }
            }

            return strBackImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
