using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchNotificationDetailPage : ContentPage
    {
        private const string NotificationTypeFilter = "NotificationType";
        private const string PublishDateFilter = "PublishDate";
        private const string ExpireDateFilter = "ExpireDate";
        private const string LatestMonth = "LatestMonth";
        private const string LatestYear = "LatestYear";
        private const string OtherDate = "Other";

        private readonly SearchNotificationDetailViewModel _viewModel;

        /// <summary>
        /// Searches notices by keyword and by the type, publish date and expiry date filters; a
        /// filter counts only once its Confirm button has been pressed.
        /// </summary>
        public SearchNotificationDetailPage()
        {
            Logger.o.Info("SearchNotificationDetailPage()");
            InitializeComponent();
            BindingContext = _viewModel = new SearchNotificationDetailViewModel();
            ChangeOptionBackground();
            // The option colours are assigned in code, so a theme change repaints them.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                ChangeOptionBackground();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared so that the notice opened last can be opened again after coming back.
            ItemsListView.SelectedItem = null;
            _viewModel.OnAppearing();
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            await _viewModel.ExecuteLoadItemsCommand(true);
        }

        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // One of the last two rows coming into view starts loading the next page.
            if (e.ItemIndex + 2 > _viewModel.Items.Count)
            {
                await _viewModel.OnLoadNextPageCommand();
            }
        }

        private void NotificationType_Clicked(object sender, EventArgs e)
        {
            ShowFilter(NotificationTypeFilter);
        }

        private void PublishDate_Clicked(object sender, EventArgs e)
        {
            ShowFilter(PublishDateFilter);
        }

        private void ExpireDate_Clicked(object sender, EventArgs e)
        {
            ShowFilter(ExpireDateFilter);
        }

        /// <summary>
        /// Opens the panel of one filter and closes the others; a second tap on the open filter
        /// closes it.
        /// </summary>
        private void ShowFilter(string filterCategory)
        {
            _viewModel.FilterCategory = _viewModel.FilterCategory == filterCategory ? null : filterCategory;
            _viewModel.IsNotificationTypeVisible = _viewModel.FilterCategory == NotificationTypeFilter;
            _viewModel.IsPublishDateVisible = _viewModel.FilterCategory == PublishDateFilter;
            _viewModel.IsExpireDateVisible = _viewModel.FilterCategory == ExpireDateFilter;
        }

        private void NotificationTypeOption_Clicked(object sender, EventArgs e)
        {
            _viewModel.NotificationType = ((Button)sender).ClassId;
            ChangeOptionBackground();
        }

        private void PublishDateOption_Clicked(object sender, EventArgs e)
        {
            _viewModel.PublishDateType = ((Button)sender).ClassId;
            _viewModel.IsOtherPublishDateVisible = _viewModel.PublishDateType == OtherDate;
            ChangeOptionBackground();
        }

        private void ExpireDateOption_Clicked(object sender, EventArgs e)
        {
            _viewModel.ExpireDateType = ((Button)sender).ClassId;
            _viewModel.IsOtherExpireDateVisible = _viewModel.ExpireDateType == OtherDate;
            ChangeOptionBackground();
        }

        /// <summary>
        /// Takes the open filter's choice, closes its panel and searches again. A filter with
        /// nothing chosen is confirmed as not set.
        /// </summary>
        private async void FilterConfirm_Clicked(object sender, EventArgs e)
        {
            switch (_viewModel.FilterCategory)
            {
                case NotificationTypeFilter:
                    _viewModel.IsNotificationTypeConfirmed = !string.IsNullOrEmpty(_viewModel.NotificationType);
                    break;
                case PublishDateFilter:
                    _viewModel.PublishDateFrom = GetDateFrom(_viewModel.PublishDateType, PublishDateFromPicker);
                    _viewModel.PublishDateTo = GetDateTo(_viewModel.PublishDateType, PublishDateToPicker);
                    _viewModel.IsPublishDateCofirmed = !string.IsNullOrEmpty(_viewModel.PublishDateType);
                    break;
                case ExpireDateFilter:
                    _viewModel.ExpireDateFrom = GetDateFrom(_viewModel.ExpireDateType, ExpireDateFromPicker);
                    _viewModel.ExpireDateTo = GetDateTo(_viewModel.ExpireDateType, ExpireDateToPicker);
                    _viewModel.IsExpireDateCofirmed = !string.IsNullOrEmpty(_viewModel.ExpireDateType);
                    break;
            }
            ShowFilter(_viewModel.FilterCategory);
            await _viewModel.ExecuteLoadItemsCommand(true);
        }

        /// <summary>
        /// Empties the open filter's choice and takes back its confirmation.
        /// </summary>
        private void FilterClear_Clicked(object sender, EventArgs e)
        {
            switch (_viewModel.FilterCategory)
            {
                case NotificationTypeFilter:
                    _viewModel.NotificationType = null;
                    _viewModel.IsNotificationTypeConfirmed = false;
                    break;
                case PublishDateFilter:
                    _viewModel.PublishDateType = null;
                    _viewModel.IsOtherPublishDateVisible = false;
                    _viewModel.PublishDateFrom = null;
                    _viewModel.PublishDateTo = null;
                    _viewModel.IsPublishDateCofirmed = false;
                    break;
                case ExpireDateFilter:
                    _viewModel.ExpireDateType = null;
                    _viewModel.IsOtherExpireDateVisible = false;
                    _viewModel.ExpireDateFrom = null;
                    _viewModel.ExpireDateTo = null;
                    _viewModel.IsExpireDateCofirmed = false;
                    break;
            }
            ChangeOptionBackground();
        }

        /// <summary>
        /// The latest month or year reaches back from today; a range of its own starts at the
        /// first picker.
        /// </summary>
        private static DateTime? GetDateFrom(string dateType, DatePicker fromPicker)
        {
            switch (dateType)
            {
                case LatestMonth:
                    return DateTime.Today.AddMonths(-1);
                case LatestYear:
                    return DateTime.Today.AddYears(-1);
                case OtherDate:
                    return fromPicker.Date;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Ranges end with the whole of their last day: today, or the day in the second picker.
        /// </summary>
        private static DateTime? GetDateTo(string dateType, DatePicker toPicker)
        {
            switch (dateType)
            {
                case LatestMonth:
                case LatestYear:
                    return DateTime.Today.AddDays(1).AddSeconds(-1);
                case OtherDate:
                    return toPicker.Date.AddDays(1).AddSeconds(-1);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Highlights the chosen option of each filter; the option's code is its ClassId.
        /// </summary>
        private void ChangeOptionBackground()
        {
            foreach (var child in NotificationTypeGrid.Children)
            {
                SetOptionColor((Button)child, _viewModel.NotificationType == child.ClassId);
            }
            foreach (var child in PublishDateGrid.Children)
            {
                SetOptionColor((Button)child, _viewModel.PublishDateType == child.ClassId);
            }
            foreach (var child in ExpireDateGrid.Children)
            {
                SetOptionColor((Button)child, _viewModel.ExpireDateType == child.ClassId);
            }
        }

        private static void SetOptionColor(Button button, bool isSelected)
        {
            var current = Application.Current;
            button.BackgroundColor = (Color)current.Resources[isSelected ? "FrameButtonSelectedColor" : "FrameButtonUnselectColor"];
            // Unselected options use the button colour for the border, so only the chosen one
            // shows a border.
            button.BorderColor = (Color)current.Resources[isSelected ? "FrameBorderSelectedColor" : "FrameButtonUnselectColor"];
            button.TextColor = (Color)current.Resources[isSelected ? "FrameTextSelectedColor" : "FrameTextUnselectColor"];
        }
    }
}
