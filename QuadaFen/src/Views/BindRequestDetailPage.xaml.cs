/*
 * Shows one bind request, picked by id, through a view model set as binding context, then wires
 * the approve button.
 */
using QuadaFen.Models;
using QuadaFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    public partial class BindRequestDetailPage : ContentPage
    {
        public BindRequestDetailPage(long id)
        {
            // Must run first, because it loads the XAML and assigns ApproveButton, which is still
            // null before this call.
            InitializeComponent();
            BindingContext = new BindRequestDetailViewModel(id);
            ApplyApproveBindings(ApproveButton);
        }
    }
}
