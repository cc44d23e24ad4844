/*
 * Keeps this view's images in step with the theme by refreshing them once at construction and
 * again whenever ThemeService sends the "ThemeChanged" message.
 */
using QuadaFen.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepairInfoEditableView : ContentView
    {
        public RepairInfoEditableView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the named elements exist.
            RefreshImages();
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                RefreshImages();
            });
        }

        void RefreshImages()
        {
            // Force re-evaluation of the source string after the Light/Dark theme changes
            var cached = workorderplus.Source;
            // Assigning a different source before restoring the cached one forces the image to
            // reload.
            workorderplus.Source = "workorder_plus"; // Toggle to force refresh
            workorderplus.Source = cached;
            
            // Applies ThemeService's image reload to the whole layout.
            ThemeService.ReloadImages(TopLevelLayout);
        }
    }
}
