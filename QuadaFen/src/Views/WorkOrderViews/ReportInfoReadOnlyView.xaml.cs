/*
 * Code-behind for a read-only report view: it gets a WorkOrderDetailViewModel from the factory,
 * and tapping the reporter or contact phone places a call to that number.
 */
using System;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportInfoReadOnlyView : ContentView {

        private readonly WorkOrderDetailViewModel _viewModel;
        public ReportInfoReadOnlyView() {
            _viewModel = ViewModelFactory.Factory.GetViewModel<WorkOrderDetailViewModel>();
            InitializeComponent();
        }

        private void ReporterTel_Tapped(object sender, System.EventArgs e) {
            // Null numbers and numbers whose length is not exactly 11 are ignored silently, so a
            // 10-character number places no call.
            if (_viewModel.ReporterTel != null && _viewModel.ReporterTel.Length == 11) {
                WorkOrderDetailViewModel.PlacePhoneCall(_viewModel.ReporterTel);
            }
        }

        private void ContactTel_Tapped(object sender, System.EventArgs e) {
            // Same 11-character rule, applied to the contact number.
            if (_viewModel.ContactTel != null && _viewModel.ContactTel.Length == 11) {
                WorkOrderDetailViewModel.PlacePhoneCall(_viewModel.ContactTel);
            }
        }
    }
}
