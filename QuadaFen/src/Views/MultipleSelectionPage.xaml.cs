/*
 * Hosts a multiple-selection view built from login info, a selectable item collection and a title;
 * when the page disappears it hands results back through its view model and raises a shared return
 * flag.
 */
using QuadaFen.Models;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleSelectionPage : ContentPage
    {
        MultipleSelectionViewModel MultipleSelectionViewModel;

        public MultipleSelectionPage(FirstLoginInfo loginInfo, FullyObservableCollection<MultPickerItem> allItemsWithSelection, string title)
        {
            InitializeComponent();

            MultipleSelectionViewModel = new MultipleSelectionViewModel(loginInfo, allItemsWithSelection, title);
            // Bindings in the XAML resolve against this view model.
            BindingContext = MultipleSelectionViewModel;
        }

        protected override void OnDisappearing()
        {
            MultipleSelectionViewModel.ReturnResults();
            // Set after ReturnResults, so the results are handed back before the flag is raised.
            Utility.SetReturnFromMultipleSelectionPageFlag(true);
            base.OnDisappearing();
        }
    }
}
