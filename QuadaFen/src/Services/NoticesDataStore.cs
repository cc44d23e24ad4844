/*
 * Fetches notice board entries for the notice screens: a single notice by id, and a filtered,
 * paged list. The list method turns the type filter into a list of type codes and sends one
 * NoticesBoardListRequest. It then maps each result to a NoticesItem with read and expiry flags.
 * The results come back in PageNoticeList, which pairs the items with the response's Amount.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Plugin.Permissions;
using Rg.Plugins.Popup.Animations;
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using Xamarin.Forms;

namespace QuadaFen.Services
{
    public class NoticesDataStore
    {
        #region get notice info by id
        /// <summary>
        /// id must be a decimal integer string, because int.Parse throws otherwise. Null is
        /// returned when the server sends no notice.
        /// </summary>
        public async Task<NoticesItem> GetInfoById(string id)
        {
            Logger.o.Info("NotificationDataStore.GetInfoById");

            var notice = await ApiHelper.GetNoticesBoardInfo(int.Parse(id));

            if (notice == null)
            {
                return null;
            }

            return await Task.FromResult(new NoticesItem()
            {
                NotificationType = notice.NoticeType,
                NotificationTitle = notice.Subject,
                PublishDate = notice.CreateDate,
                ExpireDate = notice.ValidTo,
                Content = notice.Content
            });
        }
        #endregion

        #region Noticeの一覧を取得する
        public async Task<PageNoticeList> GetItemsByConditionsAsync(string noticesTitle, string noticestype, DateTime? createDateFrom, DateTime? createDateTo,
            DateTime? validFrom, DateTime? validTo,
            int skipCount, int requestedAmount)
        {
            Logger.o.Info("NotificationDataStore.GetItemsByConditionsAsync");
            List<string> noticetypelist = new List<string>();
            // An empty filter or "All" expands to the two codes "03" and "01". Any other value is
            // sent unchanged as a one-element list.
            if (string.IsNullOrEmpty(noticestype) || noticestype == "All")
            {
                noticetypelist.Add("03");
                noticetypelist.Add("01");
            }
            else
            {
                noticetypelist.Add(noticestype);
            }

            List<NoticesItem> noticesItems = new List<NoticesItem>();

            var dtoList = await ApiHelper.GetNoticesBoardList(
                new NoticesBoardListRequest
                {
                    NoticeType = noticetypelist,
                    Subject = noticesTitle,
                    CreateDateFrom = createDateFrom,
                    CreateDateTo = createDateTo,
                    ValidFrom = validFrom,
                    ValidTo = validTo,
                    Offset = skipCount,
                    Limit = requestedAmount
                }
            );

            // A missing response or missing Data gives amount 0 and a null NoticeList rather than
            // an empty one, so callers must check for null.
            if (dtoList?.Data == null)
            {
                return new PageNoticeList { amount = 0, NoticeList = null };
            }

            foreach (NoticesBoardListResultDto dto in dtoList.Data)
            {
                // CreateDate and ValidTo arrive as strings and are parsed with DateTime.Parse
                // using the current culture.
                NoticesItem tempItem = new NoticesItem()
                {
                    Id = dto.ID.ToString(),
                    NotificationType = dto.NoticeType,
                    NotificationTitle = dto.Subject,
                    PublishDate = DateTime.Parse(dto.CreateDate),
                    ExpireDate = DateTime.Parse(dto.ValidTo),
                    Content = dto.Summary,
                };

                // Only the date parts are compared. A notice valid until today stays active, while
                // one valid until yesterday is marked expired with both read flags false.
                if (DateTime.TryParse(dto.ValidTo, out DateTime validDate) && validDate.Date < DateTime.Now.Date)
                {
                    tempItem.IsRead = false;
                    tempItem.IsNotRead = false;
                    tempItem.IsExpired = true;
                }
                else
                {
                    // For an active notice, IsNotRead is the inverse of IsRead, and dto.IsRead
                    // must have a value.
                    tempItem.IsRead = dto.IsRead.Value;
                    tempItem.IsNotRead = !tempItem.IsRead;
                    tempItem.IsExpired = false;
                }

                noticesItems.Add(tempItem);
            }

            // amount is taken from the response's Amount, not counted from noticesItems.
            return new PageNoticeList { NoticeList = noticesItems, amount = dtoList.Amount };
        }
        #endregion Noticeの一覧を取得する
        /// <summary>
        /// Result holder with public fields, returned by GetItemsByConditionsAsync.
        /// </summary>
        public class PageNoticeList
        {
            public IEnumerable<NoticesItem> NoticeList;
            public int amount;
        }
    }
}
