/*
 * Shows a popup that filters work orders by source, by the SiteOrNot value and by service
 * department, and reports whether the user committed. DisplayAsync builds the page on the caller's
 * view model, pushes it, and awaits a TaskCompletionSource. OnDisappearing completes that task
 * with popupResult, which Cancel or Commit set just before they remove the page. Every click
 * writes straight into the shared view model, then repaints the matching group of frames from
 * application resources. A theme change triggers the same repaint.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.ViewModels;
using QuadaFen.Models;
using QuadaFen.Services;

namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WorkOrderFilterPage : PopupPage
	{
		/// <summary>
		/// Completed once, in OnDisappearing, so DisplayAsync can await the popup's closing as a
		/// plain Task&lt;bool&gt;.
		/// </summary>
		readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
		WorkOrderFilterViewModel allWorkOrderViewModel;
		/// <summary>
		/// Holds the outcome until the page disappears: true only after Commit, false for Cancel or
		/// any other dismissal.
		/// </summary>
		bool popupResult;

		private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

		/// <summary>
		/// Instantiate the Popup
		/// </summary>
		WorkOrderFilterPage(WorkOrderFilterViewModel allWorkOrderVM)
		{
			// The view model must be assigned before the two repaint calls, because both read its
			// WorkOrderSource and SiteOrNot values.
			InitializeComponent();
			BindingContext = allWorkOrderViewModel = allWorkOrderVM;
			popupResult = false;
			ChangeFromBackground();
			ChangeSiteOrNotBackground();
			// Colours are copied out of Application.Current.Resources, not bound to them, so both
			// groups are painted again whenever ThemeService sends "ThemeChanged".
			MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
			{
				ChangeFromBackground();
				ChangeSiteOrNotBackground();
			});
		}

		/// <summary>
		/// Highlights one of three frames from SiteOrNot: "全部" selects FrameLocalAll, "Y" selects
		/// FrameYes, and any other value, including "N" or null, selects FrameNo. Unselected frames
		/// use the button colour for their border as well as their background, so no separate
		/// border shows.
		/// </summary>
		private void ChangeSiteOrNotBackground()
		{
			var current = Application.Current;

			if (allWorkOrderViewModel.SiteOrNot == "全部")
			{
				FrameLocalAll.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameLocalAll.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				Local.TextColor = (Color)current.Resources["FrameTextSelectedColor"];

				FrameYes.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameYes.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				Yes.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameNo.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameNo.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				No.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
			else if (allWorkOrderViewModel.SiteOrNot == "Y")
			{
				FrameYes.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameYes.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				Yes.TextColor = (Color)current.Resources["FrameTextSelectedColor"];

				FrameLocalAll.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameLocalAll.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				Local.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameNo.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameNo.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				No.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
			else
			{
				FrameNo.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameNo.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				No.TextColor = (Color)current.Resources["FrameTextSelectedColor"];

				FrameLocalAll.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameLocalAll.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				Local.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameYes.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameYes.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				Yes.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
		}

		/// <summary>
		/// Works like ChangeSiteOrNotBackground for WorkOrderSource: "全部" selects FrameFromAll,
		/// "CC派工" selects FrameFromCC, and every other value falls to FrameFromAgency. For example,
		/// "代理提报" from FromAgency_Clicked takes the else branch.
		/// </summary>
		private void ChangeFromBackground()
		{
			var current = Application.Current;

			if (allWorkOrderViewModel.WorkOrderSource == "全部")
			{
				FrameFromAll.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameFromAll.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				FromAll.TextColor = (Color)current.Resources["FrameTextSelectedColor"];


				FrameFromCC.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromCC.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromCC.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameFromAgency.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromAgency.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromAgency.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
			else if (allWorkOrderViewModel.WorkOrderSource == "CC派工")
			{
				FrameFromCC.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameFromCC.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				FromCC.TextColor = (Color)current.Resources["FrameTextSelectedColor"];

				FrameFromAll.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromAll.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromAll.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameFromAgency.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromAgency.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromAgency.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
			else
			{
				FrameFromAgency.BackgroundColor = (Color)current.Resources["FrameButtonSelectedColor"];
				FrameFromAgency.BorderColor = (Color)current.Resources["FrameBorderSelectedColor"];
				FromAgency.TextColor = (Color)current.Resources["FrameTextSelectedColor"];

				FrameFromAll.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromAll.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromAll.TextColor = (Color)current.Resources["FrameTextUnselectColor"];

				FrameFromCC.BackgroundColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FrameFromCC.BorderColor = (Color)current.Resources["FrameButtonUnselectColor"];
				FromCC.TextColor = (Color)current.Resources["FrameTextUnselectColor"];
			}
		}

		/// <summary>
		/// When this popup is dismissed, complete the task with the popup result.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Runs for both Cancel and Commit, because each removes the page, so the awaiting
			// DisplayAsync sees whichever flag was set last.
			_taskCompletionSource.SetResult(popupResult);
		}

		private void ContentFrame_Clicked(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Resets all three filters: both choices go back to "全部", the department selection string
		/// is emptied, and each department item becomes unchecked and visible again. Both frame
		/// groups are then repainted.
		/// </summary>
		private void Clear_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.WorkOrderSource = "全部";
			allWorkOrderViewModel.SiteOrNot = "全部";
			allWorkOrderViewModel.SelectedServiceDepartmentList = string.Empty;
			foreach (MultPickerItem item in allWorkOrderViewModel.ServiceDepartmentList)
			{
				item.IsChecked = false;
				item.IsVisible = true;
			}
			ChangeFromBackground();
			ChangeSiteOrNotBackground();
		}

		private async void Cancel_Clicked(object sender, System.EventArgs e)
		{
			// The flag is set before RemovePageAsync so that OnDisappearing reads it. Choices
			// already written to the view model stay in place; only the returned bool tells the
			// caller to ignore them.
			popupResult = false;
			await PopupNavigation.Instance.RemovePageAsync(this);
		}

		private async void Commit_Clicked(object sender, System.EventArgs e)
		{
			// Returning true tells the caller to apply the values that the click handlers have
			// already stored in the view model.
			popupResult = true;
			await PopupNavigation.Instance.RemovePageAsync(this);
		}

		/// <summary>
		/// Helper function to instantiate and display the popup
		/// </summary>
		public static async Task<bool> DisplayAsync(WorkOrderFilterViewModel allWorkOrderViewModel)
		{
			// Awaits PopupHolder.Instance.WaitForPINClosed before this popup is created or pushed.
			await PopupHolder.Instance.WaitForPINClosed();
			var popup = new WorkOrderFilterPage(allWorkOrderViewModel)
			{
				popupResult = false
			};

			await PopupNavigation.Instance.PushAsync(popup);
			// PushAsync only shows the page. This second await holds the caller until
			// OnDisappearing sets the result.
			return await popup.PopupClosedTask;
		}

		/// <summary>
		/// Each of the six choice handlers below stores its value in the view model and repaints
		/// only its own group. Source values go to WorkOrderSource, and the Local, Yes and No
		/// values go to SiteOrNot.
		/// </summary>
		private void FromAll_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.WorkOrderSource = "全部";
			ChangeFromBackground();
		}

		private void FromCC_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.WorkOrderSource = "CC派工";
			ChangeFromBackground();
		}

		private void FromAgency_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.WorkOrderSource = "代理提报";
			ChangeFromBackground();
		}

		private void Local_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.SiteOrNot = "全部";
			ChangeSiteOrNotBackground();
		}

		private void Yes_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.SiteOrNot = "Y";
			ChangeSiteOrNotBackground();
		}

		private void No_Clicked(object sender, System.EventArgs e)
		{
			allWorkOrderViewModel.SiteOrNot = "N";
			ChangeSiteOrNotBackground();
		}
	}
}
