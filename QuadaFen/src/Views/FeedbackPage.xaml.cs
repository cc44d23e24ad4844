/*
 * A menu page where each tapped tile resolves a URL for its key through
 * ApiHelper.GetCallbackString and pushes a FeedbackDetailPage titled with a localized string. The
 * after-sales tile is the exception: CN dealers get a FeedbackSubPage instead. All five tap
 * handlers run the same two guards first: a 500 ms debounce on the shared lastTapTime, and a check
 * against the navigation depth that OnAppearing records in CurrentPageLevel.
 */
using Xamarin.Forms;
using QuadaFen.ViewModels;
using System;
using QuadaFen.Resources;
using QuadaFen.Api;
using QuadaFen.Util;
using QuadaFen.Services;

namespace QuadaFen.Views
{
    public partial class FeedbackPage : ContentPage
    {
        FeedbackViewModel feedbackViewModel;
        /// <summary>
        /// Shared by every tap handler, so a quick tap on a different tile is also ignored. It
        /// stays null until the first tap, which lets that tap through.
        /// </summary>
        private DateTime? lastTapTime = null;
        /// <summary>
        /// Holds the Shell navigation stack depth while this page is on top. The handlers treat a
        /// larger count as another page already being pushed above it.
        /// </summary>
        public int CurrentPageLevel { get; set; }

        public FeedbackPage()
        {
            Logger.o.Info("FeedbackPage");
            InitializeComponent();
            feedbackViewModel = new FeedbackViewModel();
            BindingContext = feedbackViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so coming back from a detail page resets the depth
            // the handlers compare against.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            OfflineNotice.UpdateNoticeBoard();
        }

        private async void EBookFrame_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info("FeedbackPage.EBookFrame_Tapped");
            if (lastTapTime.HasValue)
            {
                // For example, a tap at t passes. A second tap at t+300 ms is dropped because
                // t+500 is later than now. A tap at t+600 passes. A dropped tap does not move
                // lastTapTime.
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                    return;
            }
            // The time is stored before the depth check, so a tap that the depth check rejects
            // still starts a new 500 ms window.
            lastTapTime = DateTime.Now;

            // The depth only grows after PushAsync, so a tap made while the URL is still awaited
            // is caught only by the debounce.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // The page is pushed only after the URL call finishes.
            string url = await ApiHelper.GetCallbackString("MenuEBook", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(url, AppResources.FeedbackEBook));
        }

        private async void OperationManualFrame_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info("FeedbackPage.OperationManualFrame_Tapped");
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                    return;
            }
            lastTapTime = DateTime.Now;

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            string url = await ApiHelper.GetCallbackString("ServiceManualOMM", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(url, AppResources.FeedbackOperationManual));
        }

        private async void ServiceManualFrame_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info("FeedbackPage.ServiceManualFrame_Tapped");
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                    return;
            }
            lastTapTime = DateTime.Now;

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            string url = await ApiHelper.GetCallbackString("MenuServiceManual", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage( url, AppResources.FeedbackServiceManual));
        }

        private async void AfterSalesServiceFrame_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info("FeedbackPage.AfterSalesServiceFrame_Tapped");
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                    return;
            }
            lastTapTime = DateTime.Now;

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // Dealers go to a sub-page without fetching a URL. Everyone else follows the same path
            // as the other tiles.
            if (AuthService.I.UserProfile.IsCNDealer)
                await Shell.Current.Navigation.PushAsync(new FeedbackSubPage());
            else
            {
                string url = await ApiHelper.GetCallbackString("MenuAfterSalesService", true);
                await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(url, AppResources.FeedbackAfterSalesService));
            }
        }

        private async void EquipmentFrame_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info("FeedbackPage.EquipmentFrame_Tapped");
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                    return;
            }
            lastTapTime = DateTime.Now;

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            // The key is passed exactly as it is spelled here.
            string url = await ApiHelper.GetCallbackString("EquipmentlMenu", true);
            await Shell.Current.Navigation.PushAsync(new FeedbackDetailPage(url, AppResources.FeedbackEquipment));
        }
    }
}
