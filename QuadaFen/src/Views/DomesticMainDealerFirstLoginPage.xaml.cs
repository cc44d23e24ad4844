/*
 * Code-behind for a first-login page that binds a FirstLoginViewModel and rebuilds it on appearing
 * when a utility flag asks for it. Three tap handlers share one timestamp to ignore quick repeat
 * taps before showing tip popups or opening the verification-code page. The province, city and
 * county pickers cascade: each selection clears the lists below it, loads the next level through
 * the view model and enables the next picker. A logout button hands off to the auth service.
 */
using System;
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms.Xaml;
using QuadaFen.Services;
using QuadaFen.Util;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DomesticMainDealerFirstLoginPage
    {
        private FirstLoginViewModel firstLoginViewModel;
        /// <summary>
        /// Shared by all three tap handlers, so a tap on any of them within 500 ms of the last
        /// accepted tap on any other is also ignored.
        /// </summary>
        private DateTime? lastTapTime;
		public DomesticMainDealerFirstLoginPage()
        {
            InitializeComponent();

            this.firstLoginViewModel = new FirstLoginViewModel();
            this.BindingContext = this.firstLoginViewModel;
        }

        protected override void OnAppearing()
        {
            // The flag is cleared after the rebuild, so later appearances keep the same view model
            // until something sets the flag again.
            if (Utility.GetNeedRefreshFirstLoginViewModel())
            {
                this.firstLoginViewModel = new FirstLoginViewModel();
                this.BindingContext = this.firstLoginViewModel;
                Utility.SetNeedRefreshFirstLoginViewModel(false);
            }
            base.OnAppearing();
        }

        private static bool FirstLoginFlag { get; set; }

        async void JobTitle_Clicked(System.Object sender, System.EventArgs e)
        {
            // Example: a tap at 0 ms is accepted, one at 300 ms returns here without updating the
            // stamp, and one at 600 ms is accepted.
            if (this.lastTapTime != null && this.lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
            {
                return;
            }
            this.lastTapTime = DateTime.Now;

            await PopupMessage.DisplayAsync(AppResources.FirstLoginJobTitleTips, "");
        }

        async void Department_Clicked(System.Object sender, System.EventArgs e)
        {
            if (this.lastTapTime != null && this.lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
            {
                return;
            }
            this.lastTapTime = DateTime.Now;
            await PopupMessage.DisplayAsync(AppResources.FirstLoginDepartmentTips, "");
        }

        async void IsReceiveCodeLabel_Tapped(System.Object sender, System.EventArgs e)
        {
            if (this.lastTapTime != null && this.lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
            {
                return;
            }
            this.lastTapTime = DateTime.Now;
            await this.Navigation.PushAsync(new VerificationCodePage());
        }

        async void ProvincePicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {

            // Both lower lists are cleared first so cities and counties of the previous province
            // don't remain. The city picker is enabled even when no province id is available.
            this.firstLoginViewModel.CityList.Clear();
            this.firstLoginViewModel.CountyList.Clear();

            var provinceId = this.firstLoginViewModel.SelectedProvince == null ? "" : this.firstLoginViewModel.SelectedProvince.Id;

            if (!string.IsNullOrEmpty(provinceId))
            {
                await this.firstLoginViewModel.ExecuteLoadCity(provinceId);
            }

            this.CityPicker.IsEnabled = true;
        }

        async void CityPicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // The selected city is copied from the picker into the view model before its id is
            // read.
            this.firstLoginViewModel.SelectedCity = (City)CityPicker.SelectedItem;

            this.firstLoginViewModel.CountyList.Clear();

            var cityId = this.firstLoginViewModel.SelectedCity == null ? "" : this.firstLoginViewModel.SelectedCity.Id;

            if (!string.IsNullOrEmpty(cityId))
            {
                await this.firstLoginViewModel.ExecuteLoadcounty(cityId);
            }

            this.CountyPicker.IsEnabled = true;

            // An asterisk is shown when the chosen city has counties; otherwise two spaces keep
            // the label's width.
            if (this.firstLoginViewModel.CountyList != null)
            {
                if (this.firstLoginViewModel.CountyList.Count > 0)
                {
                    CountyNotice.Text = "* ";
                }
                else
                {
                    CountyNotice.Text = "  ";
                }
            }
        }

        void CountyPicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            var countyId = this.firstLoginViewModel.SelectedCounty == null ? "" : this.firstLoginViewModel.SelectedCounty.Id;

            // With no county selected or an empty id, the view model is not told about any county.
            if (!string.IsNullOrEmpty(countyId))
            {
                this.firstLoginViewModel.GetCountyID(countyId);
            }
        }

        async void LoginOut_Clicked(System.Object sender, System.EventArgs e)
        {
            await AuthService.I.Logout();
        }
    }
}
