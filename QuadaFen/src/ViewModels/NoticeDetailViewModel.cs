/*
 * Loads one notice when Shell navigation supplies its ItemId query value, and exposes its type
 * label, title, content, dates and a separator as bindable properties.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using System;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
    public class NoticeDetailViewModel : BaseViewModel
    {
        public string Id { get; set; }
        private string itemId;
        private string notificationType;
        public string Content
        {
            get => content;
            set { SetProperty(ref content, value); }
        }
        public string Separator
        {
            get => separator;
            set { SetProperty(ref separator, value); }
        }

        public string NotificationType
        {
            get => notificationType;
            set { SetProperty(ref notificationType, value); }
        }

        private string notificationTitle;
        public string NotificationTitle
        {
            get => notificationTitle;
            set { SetProperty(ref notificationTitle, value); }
        }

        private string content;
        private string separator;

        private DateTime? publishDate;
        public DateTime? PublishDate
        {
            get => publishDate;
            set { SetProperty(ref publishDate, value); }
        }

        private DateTime? expireDate;

        public DateTime? ExpireDate
        {
            get => expireDate;
            set { SetProperty(ref expireDate, value); }
        }

        /// <summary>
        /// Setting ItemId, as the QueryProperty attribute does during navigation, starts LoadItemId
        /// without awaiting it, so the properties fill in after the setter returns.
        /// </summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
                LoadItemId(value);
            }
        }
        /// <summary>
        /// Type code "03" maps to the ProductSupport label and "01" to SystemNotice; any other code
        /// leaves NotificationType as it was. Separator is set only once every other property has
        /// loaded, and any exception ends the load silently, keeping whatever was set before it.
        /// </summary>
        public async void LoadItemId(string itemId)
        {
            Logger.o.Info("NoticeDetailViewModel.LoadItemId");
            try
            {
                var item = await Utility.GetNotificationDataStore().GetInfoById(itemId);
                if (item.NotificationType == "03")
                {
                    NotificationType = AppResources.ProductSupport;
                }
                if (item.NotificationType == "01")
                {
                    NotificationType = AppResources.SystemNotice;
                }
                NotificationTitle = item.NotificationTitle;
                Content = item.Content;
                PublishDate = item.PublishDate;
                ExpireDate = item.ExpireDate;
                Separator = "-";
            }
            catch (Exception)
            {
            }
        }
    }
}
