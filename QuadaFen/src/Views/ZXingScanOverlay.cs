using Xamarin.Forms;

namespace QuadaFen.Views
{
    /// <summary>
    /// How ZXingScanOverlay looks: the colour of the scan frame and line, and whether the scanner
    /// offers the flash.
    /// </summary>
    public class ZXingScanOverlayOptions
    {
        public Color ScanColor { get; set; } = Color.Green;

        public bool ShowFlash { get; set; }
    }

    /// <summary>
    /// The view over the camera while a code is scanned: a dark screen with a square scan frame
    /// and a scan line across it.
    /// </summary>
    public class ZXingScanOverlay : Grid
    {
        public ZXingScanOverlayOptions Options { get; }

        public ZXingScanOverlay(ZXingScanOverlayOptions options)
        {
            Options = options;
            BackgroundColor = Color.Black;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var scanArea = new Frame
            {
                BorderColor = options.ScanColor,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                CornerRadius = 0,
                Padding = 0,
                WidthRequest = 240,
                HeightRequest = 240,
                HorizontalOptions = LayoutOptions.Center,
                Content = new BoxView
                {
                    Color = options.ScanColor,
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            Children.Add(scanArea, 0, 1);
        }
    }
}
