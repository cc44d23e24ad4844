/*
 * Collects notice search fields from a form and packs them into a NoticesItem. It hands that item
 * to the registered IDataStore's SearchItemsAsync, then navigates back one level. SearchCommand is
 * enabled only when both type and title hold non-whitespace text, and every property change
 * re-checks this.
 */
using System;
using Xamarin.Forms;
using Cmd = Xamarin.Forms.Command;
using QuadaFen.Models;
using QuadaFen.Services;
using System.Diagnostics.CodeAnalysis;
using QuadaFen.Util;

namespace QuadaFen.ViewModels
{
    [SuppressMessage("Major Bug", "S3925:\"ISerializable\" should be implemented correctly", Justification = "<Pending>")]
    public class SearchNotificationViewModel : BaseViewModel
    {
        public bool HasValue
        {
            get => hasValue;
            set => SetProperty(ref hasValue, value);
        }

        bool hasValue = true;

        /// <summary>
        /// Resolved through DependencyService on every access rather than cached.
        /// </summary>
        public IDataStore<NoticesItem> DataStore => DependencyService.Get<IDataStore<NoticesItem>>();

        public SearchNotificationViewModel()
        {
            SearchCommand = new Cmd(OnSearch, ValidateSave);
            this.PropertyChanged += (_, __) => { SearchCommand.ChangeCanExecute(); };
        }

        private string notificationType;
        private string notificationTitle;
        /// <summary>
        /// The dates start at default(DateTime), which is DateTime.MinValue, and are sent as such
        /// if never set.
        /// </summary>
        private DateTime publishDate;
        private DateTime expireDate;

        /// <summary>
        /// Only type and title are required; the dates are not checked.
        /// </summary>
        private bool ValidateSave()
        {
            return !String.IsNullOrWhiteSpace(notificationType)
                   && !String.IsNullOrWhiteSpace(notificationTitle);
        }

        public string NotificationType
        {
            get => notificationType;
            set => SetProperty(ref notificationType, value);
        }

        public string NotificationTitle
        {
            get => notificationTitle;
            set => SetProperty(ref notificationTitle, value);
        }

        public DateTime PublishDate
        {
            get => publishDate;
            set => SetProperty(ref publishDate, value);
        }

        public DateTime ExpireDate
        {
            get => expireDate;
            set => SetProperty(ref expireDate, value);
        }

        public Cmd SearchCommand { get; }

        async void OnSearch()
        {
            Logger.o.Info("SearchNotificationViewModel.OnSearch");

            NoticesItem item = new NoticesItem()
            {
                NotificationTitle = this.NotificationTitle,
                NotificationType = this.NotificationType,
                PublishDate = this.PublishDate,
                ExpireDate = this.ExpireDate
            };

            // The search result is not read here. Once it completes, the page pops back with the
            // relative route "..".
            await DataStore.SearchItemsAsync(item);
            
            await Shell.Current.GoToAsync("..");
        }
    }
}
