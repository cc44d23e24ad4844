/*
 * Shows a web page for the given URL in a Xamarin.Forms web view, with a loading popup covering it
 * during the first load. OnAppearing opens the popup while _pageLoaded is false, and the web
 * view's Navigated handler sets that flag and closes the popup, so later appearances skip it.
 */
using QuadaFen.Resources;
using QuadaFen.Util;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceManualMediaIOSPlayerPage : ContentPage
    {
        #region "Global Variables"
        /// <summary>
        /// Set on every appearance to the depth of the Shell navigation stack, e.g. 3 when two
        /// pages sit beneath this one.
        /// </summary>
        public int CurrentPageLevel
        {
            get;
            set;
        }
        private bool _pageLoaded;
        #endregion

        #region "Main"
        public ServiceManualMediaIOSPlayerPage(string url)
        {
            Logger.o.Info("ServiceManualMediaIOSPlayerPage()");
            InitializeComponent();
            MediaPlayerWebView.Source = url;
        }
        #endregion

        #region "Internal Function"
        /// <summary>
        /// Shows the loading overlay until the web view has loaded once. MediaPlayerWebView_Navigated
        /// closes it once the page has loaded.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            if (!_pageLoaded)
                await PopupRefreshing.DisplayAsync();
        }
        #endregion

        #region "Events"
        private async void MediaPlayerWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Set before awaiting Close so an OnAppearing that runs while the popup is still
            // closing does not reopen it.
            _pageLoaded = true;
            Logger.o.Info("SERVICEMANUAL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
        }
        #endregion
    }
}
