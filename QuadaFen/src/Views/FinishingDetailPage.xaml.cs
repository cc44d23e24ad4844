/*
 * A tabbed work-order detail page that gets a detail view model from the factory, binds it, and
 * passes it to the first tab. The back gesture is blocked while the model reports unsaved edits.
 * While visible, the page registers a closing callback with the shell that can prompt the user. On
 * disappearing it clears the factory and removes the callback.
 */
using System;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishingDetailPage : Controls.STabbedPage
    {
        WorkOrderDetailViewModel myDetailViewModel;

        public FinishingDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            myDetailViewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            // The binding context is set before InitializeComponent, so bindings the XAML creates
            // resolve against this model.
            BindingContext = myDetailViewModel;

            InitializeComponent();

            this.Children.Add(new FinishingPage(myDetailViewModel) { Title = AppResources.Detail });
            this.Children.Add(new FaultPicPage());            
            this.Children.Add(new WorkOrderLogPage());

            myDetailViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes raised while busy are skipped, so the gesture keeps its last state until a
            // change arrives after the model is no longer busy.
            if (myDetailViewModel.IsBusy)
            {
                return;
            }

            this.IsBackGestureAllowed = !myDetailViewModel.IsModified;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This is re-registered on every appearance because OnDisappearing nulls it, for
            // example when another page covers this one.
            AppShell.PageClosing = OnPageClosing;
        }

        protected override void OnDisappearing()
        {
            ViewModelFactory.Factory.Clear();

            AppShell.PageClosing = null;

            base.OnDisappearing();
        }

        private async void OnPageClosing(System.Threading.Tasks.TaskCompletionSource<bool> shouldCancelWaiter)
        {
            var isCancel = false;

            if (myDetailViewModel.IsModified)
            {
                isCancel = await PopupAlert.DisplayAsync(AppResources.Notice, AppResources.UnsavedDataWarning, AppResources.ContinueEdit, AppResources.Quit);
            }

            // The waiter is completed on both paths, with false when nothing was modified, so the
            // shell's closing check gets an answer.
            shouldCancelWaiter.SetResult(isCancel);
        }
    }
}
