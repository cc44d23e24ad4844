/*
 * Caches up to 200 service members fetched from the API in one page. A one-slot SemaphoreSlim
 * guards the cache field, so a reload and a reset never interleave. GetItemsAsync fills the cache
 * on first use or when forceRefresh is true. GetItemAsync and SearchItemsAsync only read what the
 * cache holds and give null before the first load. Add, update and delete change nothing.
 */
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Util;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuadaFen.Services
{
    public class ServiceMemberDataStore : IDataStore<ServiceMember>
    {
        /// <summary>
        /// Page size of the single request made; members past the first 200 are never fetched.
        /// </summary>
        private const int MaxServiceMember = 200;

        private List<ServiceMember> serviceMemberItems;

        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock that can be held across awaits.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        public ServiceMemberDataStore()
        {
            Logger.o.Info("ServiceMemberDataStore()");
        }

        public async Task ResetCache()
        {
            await semaphoreSlim.WaitAsync();
            // The next GetItemsAsync call then reloads from the API.
            serviceMemberItems = null;
            semaphoreSlim.Release();
        }

        public async Task<bool> AddItemAsync(ServiceMember item)
        {
            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(ServiceMember item)
        {
            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            return await Task.FromResult(true);
        }

        public async Task<ServiceMember> GetItemAsync(string id)
        {
            // Reads the cache without taking the semaphore. Matches on CWSID and yields null if no
            // member matches or nothing is loaded yet.
            return await Task.FromResult(serviceMemberItems?.FirstOrDefault(s => s.CWSID == id));
        }

        public async Task<IEnumerable<ServiceMember>> SearchItemsAsync(ServiceMember item)
        {
            return await Task.FromResult(serviceMemberItems);
        }

        public async Task<IEnumerable<ServiceMember>> GetItemsAsync(bool forceRefresh = false)
        {
            Logger.o.Info("ServiceMemberDataStore.GetItemsAsync");
            await semaphoreSlim.WaitAsync();
            try
            {
                // The non-short-circuit | evaluates both operands; with these two bools the result
                // is the same as ||.
                if (serviceMemberItems == null | forceRefresh)
                {
                    var latestServiceMemberItems = new List<ServiceMember>();
                    // Sends empty department and level lists, and passes forceRefresh on to the
                    // API helper as well.
                    var pagedServiceMemberResult = await ApiHelper.GetServiceMembers(new PagedMemberResultRequestDto
                    {
                        Limit = MaxServiceMember,
                        Offset = 0,
                        Department = new List<long>(),
                        Level = new List<string>()
                    }, forceRefresh);
                    if (pagedServiceMemberResult != null)
                    {
                        var serviceMemberDtos = pagedServiceMemberResult.data;
                        if (serviceMemberDtos != null)
                            foreach (var serviceMemberDto in serviceMemberDtos)
                            {
                                var serviceMember = new ServiceMember();
                                serviceMember.CWSID = serviceMemberDto.CWSID;
                                serviceMember.Name = serviceMemberDto.Name;
                                // Department stays null when the nested department DTO is missing.
                                serviceMember.Department = serviceMemberDto.MD_ServiceDepartmentDto?.DepartmentName_CN;

                                latestServiceMemberItems.Add(serviceMember);
                            }
                    }

                    // A null API result still replaces the cache with an empty list, so later
                    // calls return empty until a forced refresh or a reset.
                    serviceMemberItems = latestServiceMemberItems;
                    return latestServiceMemberItems;
                }

                return serviceMemberItems;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }
    }
}
