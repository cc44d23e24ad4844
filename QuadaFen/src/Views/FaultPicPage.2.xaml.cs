/*
 * Builds a Xamarin.Forms page from its compiled XAML markup. The constructor shown does nothing
 * but load that markup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using QuadaFen.Components.FeedbackWrapper;
using QuadaFen.Models;
using QuadaFen.Utils;
using QuadaFen.ViewModels;
using QuadaFen.Views.SignaturePopup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuadaFen.Views.SignaturePopup.SignaturePopupPage;
using static QuadaFen.Views.SignaturePopup.SignaturePopupViewModel;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaultPicPage : ContentPage
    {
        public FaultPicPage(Models.WorkOrderInfo orderInfo)
        {
            // Creates the controls declared in the XAML. It must run before any code touches a
            // named element, since those fields stay null until then.
            InitializeComponent();
        }
    }
}
