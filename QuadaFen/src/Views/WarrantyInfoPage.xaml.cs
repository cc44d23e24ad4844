/*
 * Shows warranty card details as a read-only page built entirely in code. InitializeComponent
 * stacks controls into one grid column, each bound by property name to the view model, and wraps
 * the grid in a scroll view. Bindings take effect once BindingContext is set.
 */
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyInfoPage : ContentPage
    {
        /// <summary>
        /// Built in code, not XAML.
        /// </summary>
        private ScrollView ScrollView;
        private Grid InfoGrid;
        private Frame otherInfo;

        public WarrantyInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() builds every control before BindingContext is assigned, so the
        /// bindings resolve against vm.
        /// </summary>
        public WarrantyInfoPage(WarrantyCardDetailViewModel vm) : this()
        {
            Title = AppResources.WarrantyInfo;
            BindingContext = vm;
        }

        /// <summary>
        /// Yields null when BindingContext is unset or holds another type.
        /// </summary>
        WarrantyCardDetailViewModel ViewModel => BindingContext as WarrantyCardDetailViewModel;

        void InitializeComponent()
        {
            InfoGrid = new Grid();

            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.ApprovalStatusName)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.ApprovalDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.ApprovalComments)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.SalesUnitDisplayName)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.SalesUnitCode)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.MaintenanceUnitDisplayName)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.MaintenanceCode)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.MaintenanceUnitEmail)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.MaintenanceDeptName)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.RegistrationDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.PickUpDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.WarrantyStartDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.WarrantyEndDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.FreeServiceStartDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.FreeServiceEndDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.ChangeDate)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.UserType)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.JobTarget)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.IndustEnv)));

            otherInfo = new Frame
            {
                Content = BoundLabel(nameof(WarrantyCardDetailViewModel.ApplicationRemark))
            };
            otherInfo.SetBinding(VisualElement.IsVisibleProperty, nameof(WarrantyCardDetailViewModel.IsOtherApplication));
            AddRow(otherInfo);

            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.CSA_CVA)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.EPPServiceTypes)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.BuyoutTypes)));

            var remoteProcessing = new CheckBox { IsEnabled = false };
            remoteProcessing.SetBinding(CheckBox.IsCheckedProperty, nameof(WarrantyCardDetailViewModel.RemoteInformationProcessing));
            AddRow(remoteProcessing);

            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.WorkingHoursMachineDelivered)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.DealerComments)));
            AddRow(BoundLabel(nameof(WarrantyCardDetailViewModel.CqlComments)));

            ScrollView = new ScrollView { Content = InfoGrid };
            Content = ScrollView;
        }

        void AddRow(View view)
        {
            // Row index is the current child count, so each view lands in the next row of column 0
            // and rows follow call order; moving an AddRow call reorders the page.
            InfoGrid.Children.Add(view, 0, InfoGrid.Children.Count);
        }

        static Label BoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
