/*
 * Empty subclass of DatePicker that adds no members, only a distinct type.
 */
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class DatePickerColor : DatePicker
    {
        public DatePickerColor()
        {
        }
    }
}
