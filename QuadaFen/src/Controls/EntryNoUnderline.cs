/*
 * Empty subclass of Entry that adds no members, only a distinct type.
 */
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class EntryNoUnderline : Entry
    {
        public EntryNoUnderline()
        {
        }
    }
}
