/*
 * Sets up the dark mode page: hides the shell tab bar, binds a DarkModeViewModel, and reloads
 * images under TopLevelLayout whenever ThemeService publishes "ThemeChanged".
 */
using QuadaFen.Controls;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    // 深色模式页
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkModePage : ContentPage
    {
        public DarkModePage()
        {
            InitializeComponent();

            Shell.SetTabBarIsVisible(this, false);

            this.BindingContext = new DarkModeViewModel();

            // Only messages from a ThemeService sender with this exact name reach the handler.
            MessagingCenter.Subscribe<ThemeService>(this,
                "ThemeChanged", (sender) =>
            {
                ThemeService.ReloadImages (TopLevelLayout);
            });
        }
    }
}
