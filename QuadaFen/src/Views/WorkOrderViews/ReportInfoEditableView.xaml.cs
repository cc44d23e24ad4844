/*
 * Reloads the images under TopLevelLayout whenever a ThemeService sender publishes the
 * "ThemeChanged" message.
 */
using QuadaFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportInfoEditableView : ContentView
    {
        public ReportInfoEditableView()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, so TopLevelLayout already exists when a theme
            // change triggers RefreshImages.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) => { RefreshImages(); });

        }

        void RefreshImages()
        {
            ThemeService.ReloadImages(TopLevelLayout);
        }
    }

}
