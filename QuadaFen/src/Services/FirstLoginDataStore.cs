/*
 * Loads and saves the profile a user fills in at first login, and supplies the option lists for
 * its pickers. The load and save methods copy the same nine fields between FirstLoginInfo and
 * UserFirstLoginDto, so a field added on one side must be added in both mappings. The location
 * lists are fetched level by level: GetProvinceList takes a nation code, GetCityList a province id
 * and GetCountyList a city id. Each list method passes its type value through to ApiHelper
 * unchanged. Every list method returns an empty list, never null, when the server sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions;
using Rg.Plugins.Popup.Animations;
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Common;

namespace QuadaFen.Services
{
    public class FirstLoginDataStore
    {
        #region Display user first login info
        /// <summary>
        /// Returns null when the server has no first-login record. Otherwise it returns a new
        /// FirstLoginInfo with the profile and location fields copied over.
        /// </summary>
        public async Task<FirstLoginInfo> GetUserFirstLoginInfo()
        {
            Logger.o.Info("FirstLoginDataStore.GetUserFirstLoginInfo");

            var userFirstLogin = await ApiHelper.GetUserFirstLoginInfo();

            if (userFirstLogin == null)
            {
                return null;
            }

            return new FirstLoginInfo
            {
                JobTitle = userFirstLogin.JobTitle,
                OperatableDepartment = userFirstLogin.OperatableDepartment,
                Department = userFirstLogin.Department,

                NationCode = userFirstLogin.NationCode,
                ProvinceId = userFirstLogin.ProvinceId,
                CityId = userFirstLogin.CityId,
                CountyId = userFirstLogin.CountyId,
                Email = userFirstLogin.Email,
                Mobile = userFirstLogin.Mobile
            };
        }
        #endregion Login info List

        #region Update first login user info
        /// <summary>
        /// Builds a UserFirstLoginDto from firstLoginInfo and returns ApiHelper's bool result.
        /// firstLoginInfo must not be null, because its fields are read directly.
        /// </summary>
        public async Task<Boolean> UpdateUserFirstLoginInfo(FirstLoginInfo firstLoginInfo)
        {
            Logger.o.Info("FirstLoginDataStore.UpdateUserFirstLoginInfo");

            return await ApiHelper.UpdateUserFirstLoginInfo(new UserFirstLoginDto
            {
                JobTitle = firstLoginInfo.JobTitle,
                OperatableDepartment = firstLoginInfo.OperatableDepartment,
                Department = firstLoginInfo.Department,
                NationCode = firstLoginInfo.NationCode,
                ProvinceId = firstLoginInfo.ProvinceId,
                CityId = firstLoginInfo.CityId,
                CountyId = firstLoginInfo.CountyId,
                Email = firstLoginInfo.Email,
                Mobile = firstLoginInfo.Mobile,
            });
        }
        #endregion Update first login user info

        #region Job title list
        /// <summary>
        /// Maps select-list items to JobTitle models, Value to Id and Text to JobTitleName, keeping
        /// the server's order.
        /// </summary>
        public async Task<IEnumerable<JobTitle>> GetJobTitleList()
        {
            Logger.o.Info("FirstLoginDataStore.GetJobTitleList");

            List<JobTitle> JobTitleList = new List<JobTitle>();

            var jobtitlelist_remote = await ApiHelper.GetJobTitleList();
            if (jobtitlelist_remote != null)
            {
                foreach (var selectlistitem in jobtitlelist_remote)
                {
                    JobTitle Model = new JobTitle();
                    Model.Id = selectlistitem.Value;
                    Model.JobTitleName = selectlistitem.Text;
                    JobTitleList.Add(Model);
                }
            }

            return JobTitleList;
        }
        #endregion Job title list

        #region Service dpartment list
        /// <summary>
        /// Unlike the select-list methods, this one reads typed ServiceDepartmentDto items and
        /// keeps their DepartmentCode as well as their Id.
        /// </summary>
        public async Task<IEnumerable<ServiceDepartment>> GetServiceDepartmentsList()
        {
            Logger.o.Info("FirstLoginDataStore.GetServiceDepartmentsList");

            List<ServiceDepartment> ServiceDepartmentList = new List<ServiceDepartment>();

            var servicedepartmentlist_remote = await ApiHelper.GetCurrentServiceDepartments();
            if (servicedepartmentlist_remote != null)
            {
                foreach (ServiceDepartmentDto serviceDepartmentDto in servicedepartmentlist_remote)
                {
                    ServiceDepartment Model = new ServiceDepartment();
                    Model.Id = serviceDepartmentDto.Id;
                    Model.DepartmentCode = serviceDepartmentDto.DepartmentCode;
                    // The name is picked by language at call time: DepartmentName_EN when
                    // Utility.IsEN() is true, DepartmentName_CN otherwise. A list loaded before a
                    // language change therefore keeps the names it was built with.
                    Model.DepartmentName = (Utility.IsEN() ? serviceDepartmentDto.DepartmentName_EN : serviceDepartmentDto.DepartmentName_CN);
                    ServiceDepartmentList.Add(Model);
                }
            }

            return ServiceDepartmentList;
        }
        #endregion Service dpartment list

        #region Nation List
        /// <summary>
        /// type goes to ApiHelper unchanged, so omitting it behaves exactly like passing 0.
        /// </summary>
        public async Task<IEnumerable<Nation>> GetNationList(int type = 0)
        {
            Logger.o.Info("FirstLoginDataStore.GetNationList");

            List<Nation> NationList = new List<Nation>();

            var nationlist_remote = await ApiHelper.GetNationList(type);
            if (nationlist_remote != null)
            {
                foreach (var selectlistitem in nationlist_remote)
                {
                    Nation Model = new Nation();
                    Model.Id = selectlistitem.Value;
                    Model.NationName = selectlistitem.Text;
                    NationList.Add(Model);
                }
            }

            return NationList;
        }
        #endregion Nation List

        #region Province List
        /// <summary>
        /// Lists the provinces for nationCode, with type passed through as in GetNationList. A null
        /// server list gives an empty list.
        /// </summary>
        public async Task<IEnumerable<Province>> GetProvinceList(string nationCode, int type = 0)
        {
            Logger.o.Info("FirstLoginDataStore.GetProvinceList");

            List<Province> ProvinceList = new List<Province>();

            var provincelist_remote = await ApiHelper.GetProvinceList(nationCode, type);
            if (provincelist_remote != null)
            {
                foreach (var selectlistitem in provincelist_remote)
                {
                    Province Model = new Province();
                    Model.Id = selectlistitem.Value;
                    Model.ProvinceName = selectlistitem.Text;
                    ProvinceList.Add(Model);
                }
            }

            return ProvinceList;
        }
        #endregion Province List

        #region City List
        /// <summary>
        /// Lists the cities for provinceId. The same null-to-empty rule applies.
        /// </summary>
        public async Task<IEnumerable<City>> GetCityList(string provinceId, int type = 0)
        {
            Logger.o.Info("FirstLoginDataStore.GetCityList");

            List<City> CityList = new List<City>();

            var citylist_remote = await ApiHelper.GetCityList(provinceId, type);
            if (citylist_remote != null)
            {
                foreach (var selectlistitem in citylist_remote)
                {
                    City Model = new City();
                    Model.Id = selectlistitem.Value;
                    Model.CityName = selectlistitem.Text;
                    CityList.Add(Model);
                }
            }

            return CityList;
        }
        #endregion City List

        #region County List
        /// <summary>
        /// Lists the counties for cityId. This is the last level of the location lists.
        /// </summary>
        public async Task<IEnumerable<County>> GetCountyList(string cityId, int type = 0)
        {
            Logger.o.Info("FirstLoginDataStore.GetCountyList");

            List<County> CountyList = new List<County>();

            var countylist_remote = await ApiHelper.GetCountyList(cityId, type);
            if (countylist_remote != null)
            {
                foreach (var selectlistitem in countylist_remote)
                {
                    County Model = new County();
                    Model.Id = selectlistitem.Value;
                    Model.CountyName = selectlistitem.Text;
                    CountyList.Add(Model);
                }
            }

            return CountyList;
        }
        #endregion County List

    }
}
