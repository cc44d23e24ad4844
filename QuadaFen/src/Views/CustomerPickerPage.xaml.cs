/*
 * Shows a customer picker: the constructor binds a view model built from the request detail and
 * customer list, and the view model returns its results whenever the page disappears.
 */
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerPickerPage : ContentPage
	{
		private CustomerPickerViewModel customerPickerViewModel;

		public CustomerPickerPage(BindRequestDetail bindRequestDetail, FullyObservableCollection<MultPickerItem> customerList)
		{
			InitializeComponent();
			customerPickerViewModel = new CustomerPickerViewModel(bindRequestDetail, customerList);
			// Set after InitializeComponent, so the bindings declared in XAML resolve against this
			// view model.
			BindingContext = customerPickerViewModel;
		}

		protected override void OnDisappearing()
		{
			// Runs on each disappearance, including back navigation, so picks are handed back
			// without a confirm button.
			customerPickerViewModel.ReturnResults();
			base.OnDisappearing();
		}
	}
}
