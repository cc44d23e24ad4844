/*
 * Code-behind for a first-login form that binds to a FirstLoginViewModel and rebuilds it on
 * appearing when a shared Utility flag asks for it. Province, city and county pickers cascade:
 * province and city selections clear the lists below them, load the next level through the view
 * model, then enable the next picker. Other handlers open a verification-code page, ignoring
 * repeat taps, and log out through AuthService.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Models;
using QuadaFen.ViewModels;
using QuadaFen.Services;
using QuadaFen.Controls;
using QuadaFen.Util;
using Rg.Plugins.Popup.Pages;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DomesticMinorDealerFirstLoginPage : ContentPage
    {
        FirstLoginViewModel firstLoginViewModel;
        /// <summary>
        /// Time of the last accepted tap on the receive-code label; null until the first tap.
        /// </summary>
        DateTime? lastTapTime = null;

        public DomesticMinorDealerFirstLoginPage()
        {
            InitializeComponent();

            firstLoginViewModel = new FirstLoginViewModel();
            BindingContext = firstLoginViewModel;
        }

        protected override void OnAppearing()
        {
            // Resetting the flag afterward keeps the view model from being rebuilt on every
            // appearance; rebuilding discards entered values.
            if (Utility.GetNeedRefreshFirstLoginViewModel())
            {
                firstLoginViewModel = new FirstLoginViewModel();
                BindingContext = firstLoginViewModel;
                Utility.SetNeedRefreshFirstLoginViewModel(false);
            }
            base.OnAppearing();
        }

        private async void IsReceiveCodeLabel_Tapped(object sender, EventArgs e)
        {
            if (this.lastTapTime.HasValue)
            {
                // A second tap 0.3 s after the first returns here without updating lastTapTime, so
                // rapid taps push only one page.
                if (0.5 > (DateTime.Now - this.lastTapTime.Value).TotalSeconds)
                {
                    return;
                }
            }
            this.lastTapTime = DateTime.Now;

            await this.Navigation.PushAsync(new VerificationCodePage());
        }

        async void ProvincePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing both lower levels first stops cities and counties from the previous
            // province staying selectable.
            firstLoginViewModel.CityList.Clear();
            firstLoginViewModel.CountyList.Clear();
            string provincesId = firstLoginViewModel.SelectedProvince == null ? "" : firstLoginViewModel.SelectedProvince.Id;
            if (!string.IsNullOrEmpty(provincesId))
            {
                await firstLoginViewModel.ExecuteLoadCity(provincesId);
            }
            // The city picker is enabled even when no province is selected and nothing was loaded.
            CityPicker.IsEnabled = true;
        }

        async void CityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker's item is copied into the view model before its Id is read.
            firstLoginViewModel.SelectedCity = (City)CityPicker.SelectedItem;
            firstLoginViewModel.CountyList.Clear();
            string CityId = firstLoginViewModel.SelectedCity == null ? "" : firstLoginViewModel.SelectedCity.Id;
            if (!string.IsNullOrEmpty(CityId))
            {
                await firstLoginViewModel.ExecuteLoadcounty(CityId);
            }
            CountyPicker.IsEnabled = true;

            // With no counties for the city, the notice is blanked and the picker enabled above is
            // disabled again.
            if (firstLoginViewModel.CountyList != null)
            {
                if (firstLoginViewModel.CountyList.Count > 0)
                {
                    CountyNotice.Text = "* ";
                }
                else
                {
                    CountyNotice.Text = "  ";
                    CountyPicker.IsEnabled = false;
                }
            }
        }

        void CountyPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            string CountyId = firstLoginViewModel.SelectedCounty == null ? "" : firstLoginViewModel.SelectedCounty.Id;
            if (!string.IsNullOrEmpty(CountyId))
            {
                firstLoginViewModel.GetCountyID(CountyId);
            }
        }

        async void LoginOut_Clicked(System.Object sender, System.EventArgs e)
        {
            await AuthService.I.Logout();
        }
    }
}
