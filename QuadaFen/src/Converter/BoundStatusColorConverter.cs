/*
 * Chooses a bound or unbound colour resource from a boolean-like value, looked up in the
 * application resources with black as the fallback.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class BoundStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value whose text does not parse as a boolean, such as "yes", counts as false and
            // so as unbound; a null value throws.
            bool.TryParse(value.ToString(), out var boo);

            string strResource;
            if (parameter.ToString() == "0")
            {
                if (boo)
                    strResource = "EquipmentBindBackgroundColor";
                else
                    strResource = "EquipmentUnBindBackgroundColor";
            }
            else if (parameter.ToString() == "1")
            {
                if (boo)
                    strResource = "EquipmentBindTextColor";
                else
                    strResource = "EquipmentUnBindTextColor";
            }
            else
            {
                // A parameter other than "0" or "1" always gets the bound background key, whatever
                // the value.
                strResource = "EquipmentBindBackgroundColor";
            }

            Application.Current.Resources.TryGetValue(strResource, out var obj);
            return obj ?? Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
