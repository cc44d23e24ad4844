/*
 * Image that resets Source through a placeholder on every ThemeChanged message, because
 * reassigning the same source raises no change.
 */
using QuadaFen.Services;
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class ImageTheme : Image
    {
        public ImageTheme()
        {
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                var imgSource = Source;
                Source = "global_cloud";
                Source = imgSource;
            });
        }
    }
}
