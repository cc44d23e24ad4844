/*
 * Image button that, on each ThemeChanged message from ThemeService, swaps its Source out and back
 * so the image is set again.
 */
using QuadaFen.Services;
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class ImageButtonTheme : ImageButton
    {
        public ImageButtonTheme()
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
