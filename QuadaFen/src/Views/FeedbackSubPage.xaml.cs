/*
 * Shows four feedback categories; tapping one asks ApiHelper for a callback string for that
 * category's key and pushes a FeedbackDetailPage with it and a localized title. All four handlers
 * share lastTapTime, which blocks taps for 500 ms. They also share CurrentPageLevel, the stack
 * depth that OnAppearing records. A handler returns early if the navigation stack is deeper than
 * that level, so OnAppearing must have run before taps count.
 */
using QuadaFen.Api;
using QuadaFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackSubPage : ContentPage
    {
        private FeedbackViewModel feedbackViewModel;
        /// <summary>
        /// Shared by all four handlers, so a tap on any frame blocks taps on every frame for 500
        /// ms; null until the first tap.
        /// </summary>
        private DateTime? lastTapTime;

        public int CurrentPageLevel { get; set; }

        public FeedbackSubPage()
        {
            NLog.ILogger logger = Util.Logger.o;
            logger.Info("FeedbackSubPage");
            InitializeComponent();

            feedbackViewModel = new FeedbackViewModel();
            this.BindingContext = feedbackViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refreshed on every appearance, so it is correct again after returning from a detail
            // page. Example: count 2 here gives level 2; once a detail page is pushed the count is
            // 3, which is greater than 2, so further taps return.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            OfflineNotice.UpdateNoticeBoard();
        }

        private async void RegularMaintenanceFrame_Tapped(object sender, EventArgs e)
        {
            NLog.ILogger logger = Util.Logger.o;
            logger.Info("FeedbackSubPage.RegularMaintenanceFrame_Tapped");
            // Example: a tap at 00.000 sets lastTapTime; a tap at 00.300 is dropped because 00.500
            // > 00.300; a tap at 00.600 passes.
            if (lastTapTime != null && ((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                return;

            lastTapTime = DateTime.Now;
            
            // prevent rapid click
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            string callbackString = await ApiHelper.GetCallbackString("PeriodParts", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(callbackString, QuadaFen.Resources.AppResources.FeedbackRegularMaintenance));
        }

        private async void WarrantyCardFrame_Tapped(object sender, EventArgs e)
        {
            NLog.ILogger logger = Util.Logger.o;
            logger.Info("FeedbackSubPage.WarrantyCardFrame_Tapped");
            if (lastTapTime != null && ((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                return;

            lastTapTime = DateTime.Now;
            
            // prevent rapid click
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // Same guards as the other handlers; only the category key and title differ.
            string callbackString = await ApiHelper.GetCallbackString("WarrantyCard", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(callbackString, QuadaFen.Resources.AppResources.FeedbackWarrantyCard));
        }

        private async void WarrantyPartsFrame_Tapped(object sender, EventArgs e)
        {
            NLog.ILogger logger = Util.Logger.o;
            logger.Info("FeedbackSubPage.WarrantyPartsFrame_Tapped");
            if (lastTapTime != null && ((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                return;

            lastTapTime = DateTime.Now;
            
            // prevent rapid click
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // The key sent here differs from the resource name used for the title.
            string callbackString = await ApiHelper.GetCallbackString("FreeWarrantyParts", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(callbackString, QuadaFen.Resources.AppResources.FeedbackWarrantyParts));
        }

        private async void ServiceReportFrame_Tapped(object sender, EventArgs e)
        {
            NLog.ILogger logger = Util.Logger.o;
            logger.Info("FeedbackSubPage.ServiceReportFrame_Tapped");
            // prevent too fast click
            if (lastTapTime != null && ((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                return;

            lastTapTime = DateTime.Now;
            
            // prevent rapid click
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // If this await throws, nothing is pushed and lastTapTime still holds this tap's time.
            string callbackString = await ApiHelper.GetCallbackString("ServiceReport", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(callbackString, QuadaFen.Resources.AppResources.FeedbackServiceReport));
        }
    }
}
