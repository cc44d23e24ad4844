/*
 * Empty subclass of SearchBar that adds no members, only a distinct type.
 */
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class SearchBarNoCancel : SearchBar
    {
        public SearchBarNoCancel()
        {

        }

    }
}
