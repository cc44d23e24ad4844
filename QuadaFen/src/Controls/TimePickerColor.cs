using Xamarin.Forms;

namespace QuadaFen.Controls
{
    /// <summary>
    /// Adds nothing to TimePicker; only its distinct type sets it apart (the TimePicker twin of
    /// DatePickerColor).
    /// </summary>
    public class TimePickerColor : TimePicker
    {
        public TimePickerColor()
        {
        }
    }
}
