/*
 * Builds ServiceDepartment lists from two different API calls. GetServiceDepartmentsAsync maps the
 * current department DTOs and uses DepartmentName_CN as the name. GetItemsAsync maps the
 * Departments options of the work-order-create result by their Value and Text. The add, update and
 * delete members store nothing and simply report true.
 */
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuadaFen.Services
{
    public partial class ServiceDepartmentDataStore : IDataStore<ServiceDepartment>
    {
        public ServiceDepartmentDataStore()
        {
            Logger.o.Info("ServiceDepartmentDataStore()");
        }

        public async Task<bool> AddItemAsync(ServiceDepartment item)
        {
            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(ServiceDepartment item)
        {
            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            return await Task.FromResult(true);
        }

        public async Task<IEnumerable<ServiceDepartment>> GetServiceDepartmentsAsync()
        {
            Logger.o.Info("GetServiceDepartmentsAsync.GetServiceDepartmentsAsync");
            // In offline mode this returns null rather than an empty list, so callers must handle
            // both null and empty.
            if (Utility.GetOffLineOperationModeFlag()) return null;

            var serviceDepartmentItems = new List<ServiceDepartment>();
            var serviceDepartmentDtos = await ApiHelper.GetCurrentServiceDepartments();

            // A null DTO list gives an empty list, not null.
            if (serviceDepartmentDtos != null)
                foreach (var serviceDepartmentDto in serviceDepartmentDtos)
                {
                    var serviceDepartment = new ServiceDepartment
                    {
                        Id = serviceDepartmentDto.Id,
                        DepartmentCode = serviceDepartmentDto.DepartmentCode,
                        DepartmentName = serviceDepartmentDto.DepartmentName_CN
                    };

                    serviceDepartmentItems.Add(serviceDepartment);
                }
            return serviceDepartmentItems;
        }

        public async Task<IEnumerable<ServiceDepartment>> GetItemsAsync(bool forceRefresh = false)
        {
            Logger.o.Info("GetServiceDepartmentsAsync.GetItemsAsync");
            var serviceDepartmentItems = new List<ServiceDepartment>();
            // This path does not check the offline flag. A null result or a null Departments
            // collection both give an empty list.
            var apiResult = await ApiHelper.GetWorkOrderCreate();
            var departments = apiResult?.Departments;

            if (departments != null)
                foreach (var department in departments)
                {
                    // Value goes through Convert.ToInt32, so an option value of "12" becomes Id
                    // 12. DepartmentCode is not set on this path.
                    var serviceDepartment = new ServiceDepartment
                    {
                        Id = Convert.ToInt32(department.Value),
                        DepartmentName = department.Text
                    };

                    serviceDepartmentItems.Add(serviceDepartment);
                }

            return serviceDepartmentItems;
        }
    }
}
