/*
 * Maps status text to colour resources for XAML bindings, and a boolean to localized yes/no text.
 * ApproveStatusColorConverter picks a resource key from the bound status string and the binding
 * parameter. It then looks that key up in the application resources, so every key it names must
 * exist there or the result falls back to black. BoolConverter turns true into the localized Yes
 * string and anything else into No.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class ApproveStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strResource;
            // Parameter "0" selects background keys and any other parameter selects text keys. A
            // null parameter throws here, so every binding must pass one.
            if (parameter.ToString() == "0")
            {
                if (value != null)
                {
                    // Each status matches both its English and its Chinese label. Unknown text
                    // falls to the awaiting key, so "Pending", for example, gets the awaiting
                    // background.
                    switch (value.ToString())
                    {
                        case "Awaiting Approval":
                            strResource = "EquipmentAwaitingBackgroundColor";
                            break;
                        case "待审批":
                            strResource = "EquipmentAwaitingBackgroundColor";
                            break;
                        case "Approved":
                            strResource = "EquipmentApprovedBackgroundColor";
                            break;
                        case "审批通过":
                            strResource = "EquipmentApprovedBackgroundColor";
                            break;
                        case "Rejected":
                            strResource = "EquipmentRejectedBackgroundColor";
                            break;
                        case "审批未通过":
                            strResource = "EquipmentRejectedBackgroundColor";
                            break;
                        default:
                            strResource = "EquipmentAwaitingBackgroundColor";
                            break;
                    }
                }
                else
                {
                    // A null status picks a separate no-colour key instead of the awaiting
                    // default.
                    strResource = "EquipmentNoColor";
                }
            }
            else
            {
                if (value != null)
                {
                    switch (value.ToString())
                    {
                        // Here the English awaiting label is "Awaiting"; "Awaiting Approval"
                        // reaches the default case, which picks the same awaiting text key.
                        case "Awaiting":
                            strResource = "EquipmentAwaitingTextColor";
                            break;
                        case "待审批":
                            strResource = "EquipmentAwaitingTextColor";
                            break;
                        case "Approved":
                            strResource = "EquipmentApprovedTextColor";
                            break;
                        case "审批通过":
                            strResource = "EquipmentApprovedTextColor";
                            break;
                        case "Rejected":
                            strResource = "EquipmentRejectedTextColor";
                            break;
                        case "审批未通过":
                            strResource = "EquipmentRejectedTextColor";
                            break;
                        default:
                            strResource = "EquipmentAwaitingTextColor";
                            break;
                    }
                }
                else
                {
                    strResource = "EquipmentNoColor";
                }
            }

            // TryGetValue leaves obj null when the key is missing, and the next line turns that
            // into black.
            Application.Current.Resources.TryGetValue(strResource, out var obj);
            return obj ?? Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 是否转换
    /// </summary>
    public class BoolConverter : IValueConverter
    {
        /// <summary>
        /// A null value throws here. Only a boxed true gives Yes, so false and non-bool values such
        /// as the string "true" give No.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Equals(true))
                return Resources.AppResources.Yes;
            else
                return Resources.AppResources.No;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "YES" gives true; every other value gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Equals("YES"))
                return true;
            else
                return false;
        }
    }
}
