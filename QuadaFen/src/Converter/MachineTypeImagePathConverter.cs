/*
 * Maps a machine type name to an equipment image name. It accepts either the English or the
 * Chinese label for each of the four types, so both languages share one image per type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class MachineTypeImagePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The empty start value is always replaced by one of the branches below.
            string strBackImage = string.Empty;
            if (value != null)
            {
                // Matching is exact and case-sensitive, so "wheel loader" in lower case, for
                // example, falls to the default.
                switch (value.ToString())
                {
                    case "平地机":
                        strBackImage = "equipment_mg";
                        break;
                    case "Motor Grader":
                        strBackImage = "equipment_mg";
                        break;
                    case "压路机":
                        strBackImage = "equipment_sc";
                        break;
                    case "Soil Compactor":
                        strBackImage = "equipment_sc";
                        break;
                    case "推土机":
                        strBackImage = "equipment_tt";
                        break;
                    case "Track Type Tractor":
                        strBackImage = "equipment_tt";
                        break;
                    case "装载机":
                        strBackImage = "equipment_wl";
                        break;
                    case "Wheel Loader":
                        strBackImage = "equipment_wl";
                        break;
                    // Any unlisted type, like a null value below, shows the no-data image, so the
                    // result is never an empty string.
                    default:
                        strBackImage = "global_nodata";
                        break;
                }
            }
            else
            {
                strBackImage = "global_nodata";
            }

            return strBackImage;
        }
              
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
