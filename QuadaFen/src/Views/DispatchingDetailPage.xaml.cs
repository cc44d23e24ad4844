/*
 * Builds a tabbed work-order page whose two tabs share one detail view model from the factory. The
 * back gesture follows that view model's modified flag, and while the page is shown a shell
 * closing hook warns about unsaved changes.
 */
using System.Threading.Tasks;
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DispatchingDetailPage : STabbedPage
	{
		private WorkOrderDetailViewModel myDetailViewModel;

		public DispatchingDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
		{
			myDetailViewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType,
				workOrderNo, workOrderSegmentNo);
			BindingContext = myDetailViewModel;

			InitializeComponent();
			Children.Add(new DispatchingPage(myDetailViewModel){Title = AppResources.Detail});
			Children.Add(new WorkOrderLogPage(myDetailViewModel));
			// This listens to the view model's property changes, and the handler then reads the view
			// model's state.
			myDetailViewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Changes raised while busy are skipped, so the gesture keeps its last setting until a
			// change arrives when not busy.
			if (myDetailViewModel.IsBusy) return;
			IsBackGestureAllowed = !myDetailViewModel.IsModified;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			AppShell.PageClosing = OnPageClosing;
		}

		protected override void OnDisappearing()
		{
			// Clears the factory and removes the closing hook installed in OnAppearing.
			ViewModelFactory.Factory.Clear();
			AppShell.PageClosing = null;

			base.OnDisappearing();
		}

		private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
		{
			bool shouldCancel = false;
			if (myDetailViewModel.IsModified)
			{
				shouldCancel = await PopupAlert.DisplayAsync(AppResources.Notice, AppResources.UnsavedDataWarning, AppResources.ContinueEdit, AppResources.Quit);
			}
			
			// The waiter is always completed, with false and no prompt when nothing is modified.
			shouldCancelWaiter.SetResult(shouldCancel);
		}
	}
}
