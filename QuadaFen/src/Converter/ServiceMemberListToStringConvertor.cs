/*
 * Joins a list of service members into one display line, showing each as Name[Department] and
 * separating them with commas.
 */
using QuadaFen.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    class ServiceMemberListToStringConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value casts to null and yields an empty string; a value that is not a
            // List<ServiceMember> throws.
            List<ServiceMember> serviceMemberList = (List<ServiceMember>)value;

            string strServiceMember = string.Empty;
            if (value != null)
            {
                int i = 0;
                foreach (ServiceMember o in serviceMemberList)
                {
                    strServiceMember += o.Name + "[" + o.Department + "]";

                    i++;

                    // No separator follows the last item: with two members A/X and B/Y the result
                    // is "A[X], B[Y]".
                    if (serviceMemberList.Count > i)
                        strServiceMember += ", ";
                }
            }

            return strServiceMember;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
