/*
 * Fetches one page of service letters from the API, filtered by creation and validity date ranges
 * and paged by skip count and limit, and maps each record into a display item with status flags.
 * GetItemsByConditionsAsync returns an empty page when the response or its data is missing, and
 * otherwise pairs the mapped items with the response's Amount. GetServiceLetterList makes no
 * request and yields an empty item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Util;

namespace QuadaFen.Services
{
    public class ServiceLetterDataStore
    {
        public async Task<ServiceLetterItem> GetServiceLetterList()
        {
            Logger.o.Info("ServiceLetterDataStore.GetServiceLetterList");

            // Wraps a new empty item in an already completed task.
            return await Task.FromResult(new ServiceLetterItem());
        }

        // ReSharper disable once InconsistentNaming
        public class PageServiceLetterList
        {
            public IEnumerable<ServiceLetterItem> ServiceLetterList;

            /// <summary>
            /// Set from the response's Amount, not counted from ServiceLetterList.
            /// </summary>
            public int amount;
        }

        public async Task<PageServiceLetterList> GetItemsByConditionsAsync(DateTime? createDateFrom, DateTime? createDateTo,
            DateTime? validFrom, DateTime? validTo, int skipCount, int requestedAmount)
        {
            Logger.o.Info("ServiceLetterDataStore.GetItemsByConditionsAsync");
            var serviceLetterItems = new List<ServiceLetterItem>();
            var serviceLetterListDto = await ApiHelper.GetServiceLetterList(new ServiceLetterListRequest
            {
                CreateDateFrom = createDateFrom,
                CreateDateTo = createDateTo,
                ValidFrom = validFrom,
                ValidTo = validTo,
                SkipCount = skipCount,
                Limit = requestedAmount
            });
            if (serviceLetterListDto?.Data == null)
            {
                // Callers get a null list here, not an empty one, so they must check for null.
                return new PageServiceLetterList {amount = 0, ServiceLetterList = null};
            }

            foreach (var dto in serviceLetterListDto.Data)
            {
                Logger.o.Info(dto.ToString());
                bool isActived;
                bool isNotActived;
                // Exact, case-sensitive match: any other status text, including other casing, sets
                // IsNotActived.
                if (dto.Status.Equals("Actived"))
                {
                    isActived = true;
                    isNotActived = false;
                }
                else
                {
                    isActived = false;
                    isNotActived = true;
                }

                // DateTime.Parse uses the current culture and throws on an unparseable
                // ReleaseDate, which ends the whole call rather than skipping one item.
                var serviceLetter = new ServiceLetterItem
                {
                    PublicationNo = dto.PublicationNo.ToString(),
                    ReleaseDate = DateTime.Parse(dto.ReleaseDate),
                    Status = dto.Status,
                    IsActived = isActived,
                    IsNotActived = isNotActived,
                    Description = dto.Description
                };
                serviceLetterItems.Add(serviceLetter);
            }

            return new PageServiceLetterList {ServiceLetterList = serviceLetterItems, amount = serviceLetterListDto.Amount};
        }
    }
}
