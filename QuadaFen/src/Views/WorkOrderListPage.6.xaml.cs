/*
 * Defines a Xamarin.Forms page compiled from XAML whose constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Common.Helpers;

using QuadaFen.ViewModels;
using QuadaFen.Models;
using QuadaFen.Services;


namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
        public WorkOrderListPage()
        {
            // Builds the controls declared in the XAML, so it must run before any of them are
            // used.
            InitializeComponent();


        }
    }
}
