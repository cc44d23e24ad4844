/*
 * Builds a scrollable page in code with two frames of text entries, one for customer location
 * fields and one for contact fields. Each entry is bound two-way to a view model property named by
 * its path. The view model constructor first runs the parameterless one to build the controls,
 * then sets the title and binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.ViewModels;
using QuadaFen.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyCustomerInfoPage : ContentPage
    {
        private ScrollView ScrollView;
        private Frame customerInfo;
        private Frame contactInfo;

        public WarrantyCustomerInfoPage()
        {
            InitializeComponent();
        }

        public WarrantyCustomerInfoPage(WarrantyCardDetailViewModel vm) : this()
        {
            Title = AppResources.CustomerInfo;
            // The frames and entries inherit this context, so every binding path resolves against
            // vm.
            BindingContext = vm;
        }

        private void InitializeComponent()
        {
            customerInfo = new Frame
            {
                Content = CreateFieldStack(
                    nameof(WarrantyCardDetailViewModel.EndCustomerName),
                    nameof(WarrantyCardDetailViewModel.Country),
                    nameof(WarrantyCardDetailViewModel.Province),
                    nameof(WarrantyCardDetailViewModel.CityId),
                    nameof(WarrantyCardDetailViewModel.CountyId),
                    nameof(WarrantyCardDetailViewModel.CustomerAddress),
                    nameof(WarrantyCardDetailViewModel.DistanceLevel),
                    nameof(WarrantyCardDetailViewModel.Postcode))
            };

            contactInfo = new Frame
            {
                Content = CreateFieldStack(
                    nameof(WarrantyCardDetailViewModel.Owner),
                    nameof(WarrantyCardDetailViewModel.OwnerTel),
                    nameof(WarrantyCardDetailViewModel.OwnerPhone),
                    nameof(WarrantyCardDetailViewModel.AlternativeContact),
                    nameof(WarrantyCardDetailViewModel.AlternativeContactTel),
                    nameof(WarrantyCardDetailViewModel.CustomerEmail))
            };

            ScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { customerInfo, contactInfo }
                }
            };

            Content = ScrollView;
        }

        /// <summary>
        /// Makes one Entry per path, passed as property names.
        /// </summary>
        private static StackLayout CreateFieldStack(params string[] bindingPaths)
        {
            var stack = new StackLayout();
            // Entries appear in argument order, so the names passed in set the on-screen field
            // order.
            foreach (var path in bindingPaths)
            {
                var entry = new Entry();
                // Source is left unset, so each path resolves against the inherited
                // BindingContext; TwoWay writes typed text back to that property.
                entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
                stack.Children.Add(entry);
            }
            return stack;
        }
    }
}
