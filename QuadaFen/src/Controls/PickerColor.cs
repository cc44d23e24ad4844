/*
 * Empty subclass of Picker that adds no members, only a distinct type.
 */
using Xamarin.Forms;
namespace QuadaFen.Controls
{
    public class PickerColor : Picker
    {
        public PickerColor()
        {
        }
    }
}
