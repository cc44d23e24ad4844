/*
 * Empty subclass of Editor that adds no members, only a distinct type.
 */
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class EditorNoUnderline : Editor
    {
        public EditorNoUnderline()
        {
        }
    }
}
