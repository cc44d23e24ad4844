using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RealTimeDataPage : ContentPage
    {
        /// <summary>
        /// The real-time tab of the equipment detail; the view model is shared with the other
        /// tabs and loads the values itself.
        /// </summary>
        public RealTimeDataPage(EquipmentDetailViewModel viewModel)
        {
            Logger.o.Info("RealTimeDataPage constructor");
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
