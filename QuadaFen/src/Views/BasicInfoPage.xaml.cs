/*
 * Shows equipment basic info bound to a view model. It records the navigation stack depth whenever
 * it appears. On tap it pushes the configuration page, passing the same view model.
 */
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BasicInfoPage : ContentPage
	{
        public int CurrentPageLevel { get; set; }
        public EquipmentDetailViewModel equipmentDetailViewModel;
        public BasicInfoPage (EquipmentDetailViewModel viewModel)
		{
            Logger.o.Info("BasicInfoPage constructor");
            InitializeComponent();

            BindingContext = equipmentDetailViewModel = viewModel;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Taken on each appearance so the tap handler can tell whether a page is already
            // pushed above this one.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        async void EquipmentConfigurationInfo_Tapped(object sender, System.EventArgs e)
        {
            Logger.o.Info("BasicInfoPage EquipmentConfigurationInfo_Tapped");   
            // A deeper stack means a push already happened; e.g. depth 2 recorded, first tap
            // pushes to 3, a quick second tap returns here.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new ConfigurationInfoPage(equipmentDetailViewModel));
        }
    }
}
