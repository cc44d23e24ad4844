using QuadaFen.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views .WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportInfoEditableView : ContentView
    {
        public ReportInfoEditableView()
        {
            // Runs before subscribing so TopLevelLayout exists when a refresh arrives.
            InitializeComponent();
            // Images reload whenever a ThemeService sends "ThemeChanged"; the sender must use this
            // exact message name.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) => { RefreshImages(); });

        }

        void RefreshImages()
        {
            ThemeService.ReloadImages(TopLevelLayout);
        }
    }

}
