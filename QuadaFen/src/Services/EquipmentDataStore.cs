/*
 * Wraps the equipment and bind-request calls in ApiHelper for the views, turning view arguments
 * into request DTOs and server DTOs into app models. Each method logs its entry, awaits one or two
 * ApiHelper calls, and then does one of two things. The list searches and the bind update return
 * the server result as is. The other methods copy fields into a new model. The detail lookups
 * return null when the server sends no record, while the three select-list methods return an empty
 * list in that case. The class holds no state, so its methods can be called in any order.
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
    public class EquipmentDataStore
    {
        #region Equipment Search
        /// <summary>
        /// Builds an EquipmentSearchDto from the filter arguments and hands it to ApiHelper. limit
        /// and offset page the result, and the returned DTO is passed back without mapping.
        /// </summary>
        public async Task<EquipmentListDto> GetEquipmentsByParameters(int limit, int offset, string searchText, string machineModel, string machineType, string dealerOrECCodeList, string status,
            int totalHoursMin, int totalHoursMax, string LocationCode, string BoundStatus, string connect)
        {
            Logger.o.Info("EquipmentDataStore.GetEquipmentsByParameters");

            EquipmentSearchDto equipmentSearch = new EquipmentSearchDto();
            equipmentSearch.Limit = limit;
            equipmentSearch.Offset = offset;
            equipmentSearch.SearchText = searchText;
            equipmentSearch.MachineModel = machineModel;
            equipmentSearch.MachineType = machineType;
            equipmentSearch.DealerOrECCodeList = dealerOrECCodeList;
            equipmentSearch.Status = status;
            equipmentSearch.Connect = connect;
            // A 0..0 hours range is sent as no range, with both bounds set to null. Any other pair
            // is sent exactly as given. For example, min 0 and max 500 sends 0 and 500, and min
            // 100 with max 0 sends 100 and 0.
            if (totalHoursMax == 0 && totalHoursMin == 0)
            {
                equipmentSearch.TotalHoursMin = null;
                equipmentSearch.TotalHoursMax = null;
            }
            else
            {
                equipmentSearch.TotalHoursMin = totalHoursMin;
                equipmentSearch.TotalHoursMax = totalHoursMax;
            }
            equipmentSearch.Location = LocationCode;
            equipmentSearch.BoundStatus = BoundStatus;

            return await ApiHelper.GetEquipmentsByParameters(equipmentSearch);
        }
        #endregion Equipment Search

        #region Equipment Detail
        /// <summary>
        /// Combines two server calls for one serial number: the machine record with its
        /// configuration rows, and the real-time readings. Both calls are awaited one after the
        /// other before the null check, so the real-time request is made even when no machine
        /// record comes back.
        /// </summary>
        public async Task<EquipmentDetail> GetEquipmentBySerialNumber(string serialNumber )
        {
            Logger.o.Info("EquipmentDataStore.GetEquipmentBySerialNumber");

            var equipmentDetailModel = await ApiHelper.GetEquipmentBySerialNumber(serialNumber);
            var equipmentRealTimeData = await ApiHelper.GetEquipmentRealTimeDataBySerialNumber(serialNumber);

            // Null is returned only when the machine record is missing. The mapping below reads
            // equipmentRealTimeData directly, so it is expected to be non-null whenever the
            // machine record exists. In the result, a missing fuel percentage becomes -1:
            // eq_FuelPercent null gives -1, while a value of 0 stays 0.
            if(equipmentDetailModel == null)
            {
                return null;
            }

            // Display Equipment detail
            EquipmentDetail result = new EquipmentDetail
            {
                Dealer = equipmentDetailModel.MachineDto.Dealer,
                DealerCode = equipmentDetailModel.MachineDto.DealerCode,
                SerialNumber = equipmentDetailModel.MachineDto.SerialNumber,
                MachineModel = equipmentDetailModel.MachineDto.MachineModel,
                NameNote = equipmentDetailModel.MachineDto.NameNote,
                MachineType = equipmentDetailModel.MachineDto.MachineType,
                BoundStatus = equipmentDetailModel.MachineDto.BoundStatus,
                Customer = equipmentDetailModel.MachineDto.Customer,
                SubAccount = equipmentDetailModel.MachineDto.SubAccount,
                Country = equipmentDetailModel.MachineDto.Country,
                PostalCode = equipmentDetailModel.MachineDto.PostalCode,
                Address = equipmentDetailModel.MachineDto.Address,
                Contact = equipmentDetailModel.MachineDto.Contact,
                Industry = equipmentDetailModel.MachineDto.Industry,
                SecondHand = equipmentDetailModel.MachineDto.SecondHand,
                PreviousDealer = equipmentDetailModel.MachineDto.PreviousDealer,
                LastEditedBy = equipmentDetailModel.MachineDto.LastEditedBy,
                LastEditedTime = equipmentDetailModel.MachineDto.LastEditedTime,
                CountryCode = equipmentDetailModel.MachineDto.CountryCode,
                IndustryCode = equipmentDetailModel.MachineDto.IndustryCode,

                CustomerBelonged = equipmentDetailModel.MachineDto.CustomerBelonged,
                OrderType = equipmentDetailModel.MachineDto.OrderType,

                WarrantyDate = equipmentRealTimeData.eq_WarrantyDate,
                ReportTime = equipmentRealTimeData.eq_ReportTime,
                BatteryVoltage = equipmentRealTimeData.eq_BatteryVoltage,
                EngineSpeed = equipmentRealTimeData.eq_EngineSpeed,
                EngineCoolantTemperature = equipmentRealTimeData.eq_EngineCoolantTemperature,
                EngineOilPressure = equipmentRealTimeData.eq_EngineOilPressure,
                PLType = equipmentRealTimeData.eq_PLType,                

                TotalHour = equipmentRealTimeData.eq_TotalHour,
                TotalFuel = equipmentRealTimeData.eq_TotalFuel,

                TodayTotalWorkingHour = equipmentRealTimeData.eq_TodayTotalWorkingHour,
                TodayTotalFuelConsumption = equipmentRealTimeData.eq_TodayTotalFuelConsumption,
                TodayFuelperHour = equipmentRealTimeData.eq_TodayFuelperHour,
                Location = equipmentRealTimeData.eq_Location,
                LocationTime = equipmentRealTimeData.eq_LocationTime,
                FuelPercent = !equipmentRealTimeData.eq_FuelPercent.HasValue ? -1 : equipmentRealTimeData.eq_FuelPercent.Value,
                Status = equipmentRealTimeData.eq_Status,
                StatusDes = equipmentRealTimeData.eq_StatusDes,
                Eq_ID = equipmentRealTimeData.eq_ID,

            };

            // Configuration rows are copied only when ConfigDto is non-null and holds at least one
            // row. Otherwise EquipmentConfigurations is left unassigned on the result.
            if (equipmentDetailModel.ConfigDto != null && equipmentDetailModel.ConfigDto.Count > 0)
            {
                var equipmentConfigurationList = new List<EquipmentConfiguration>();
                // Each ConfigDto row maps one-to-one to an EquipmentConfiguration in server order,
                // so three rows give a three-item list.
                foreach (var configDto in equipmentDetailModel.ConfigDto)
                {
                    var equipmentConfiguration = new EquipmentConfiguration
                    {
                        Configuration = configDto.Configuration,
                        ConfigDesc = configDto.ConfigDesc,
                        ConfigurationValue = configDto.ConfigurationValue,
                        ConfigValueDesc = configDto.ConfigValueDesc
                    };
                    equipmentConfigurationList.Add(equipmentConfiguration);
                }
                result.EquipmentConfigurations = equipmentConfigurationList;
            }

            return result;
        }
        #endregion Equipment Detail

        #region Bind Request List Search
        /// <summary>
        /// Passes the paging and filter arguments straight to ApiHelper and returns its DTO
        /// unchanged.
        /// </summary>
        public async Task<BindRequestListDto> GetBindListByParameters(int limit, int offset, string searchText, string serialNumber, string approvalStatus)
        {
            Logger.o.Info("EquipmentDataStore.GetBindListByParameters");
            
            return await ApiHelper.GetBindListByParameters(limit, offset, searchText, serialNumber, approvalStatus);
        }
        #endregion Bind Request List Search

        #region Bind Request Detail
        /// <summary>
        /// Fetches one bind request by its numeric id and copies each field into a new
        /// BindRequestDetail. Null means the server returned no request for that id.
        /// </summary>
        public async Task<BindRequestDetail> GetBindRequestByBoundId(long boundId)
        {
            Logger.o.Info("EquipmentDataStore.GetBindRequestByBoundId");

            var bindRequestDtoModel = await ApiHelper.GetBindRequestByBoundId(boundId);

            if (bindRequestDtoModel == null)
            {
                return null;
            }

            return new BindRequestDetail
            {
                Id = bindRequestDtoModel.Id,
                Dealer = bindRequestDtoModel.Dealer,
                SerialNumber = bindRequestDtoModel.SerialNumber,
                Model = bindRequestDtoModel.Model,
                NameNote = bindRequestDtoModel.NameNote,
                EquipmentType = bindRequestDtoModel.EquipmentType,
                OrderType = bindRequestDtoModel.OrderType,
                Organization = bindRequestDtoModel.Organization,
                BoundStatus = bindRequestDtoModel.BoundStatus,
                PurchasingDate = bindRequestDtoModel.PurchasingDate,
                Industry = bindRequestDtoModel.Industry,
                SecondHand = bindRequestDtoModel.SecondHand,
                PreviousDealer = bindRequestDtoModel.PreviousDealer,
                Applicant = bindRequestDtoModel.Applicant,
                ApprovalType = bindRequestDtoModel.ApprovalType,
                RequestDate = bindRequestDtoModel.RequestDate,
                Customer = bindRequestDtoModel.Customer,
                CustomerCode = bindRequestDtoModel.CustomerCode,
                ApprovalStatus = bindRequestDtoModel.ApprovalStatus,
                ApproverTel = bindRequestDtoModel.ApproverTel,
                AdministratorTel = bindRequestDtoModel.AdministratorTel,
                Approver = bindRequestDtoModel.Approver,
                ApprovalDate = bindRequestDtoModel.ApprovalDate,
                Comments = bindRequestDtoModel.Comments
            };
        }
        #endregion Bind Request Detail

        #region Unbind Request Search
        /// <summary>
        /// Same pass-through as the bind list search, but paging and free text are the only
        /// filters.
        /// </summary>
        public async Task<UnBindRequestListDto> GetUnBindListByParameters(int limit, int offset, string searchText)
        {
            Logger.o.Info("EquipmentDataStore.GetUnBindListByParameters");

            return await ApiHelper.GetUnBindListByParameters(limit, offset, searchText);
        }
        #endregion Unbind Request Search

        #region Approve button
        /// <summary>
        /// Sends the bind request update and returns ApiHelper's bool unchanged. Callers learn
        /// whether the update succeeded only from that value.
        /// </summary>
        public async Task<bool> UpdateBindRequest(EQBindRequest eQBindRequest)
        {
            Logger.o.Info("EquipmentDataStore.UpdateBindRequest");

            return await ApiHelper.UpdateBindRequest(eQBindRequest);
        }
        #endregion Approve button

        #region Bind Request. EndCustomer List
        /// <summary>
        /// Turns the server's select-list items into EndCustomer models, mapping Value to Id and
        /// Text to EndCustomerName, and keeps the server's order.
        /// </summary>
        public async Task<IEnumerable<EndCustomer>> GetEndCustomerList()
        {
            Logger.o.Info("FirstLoginDataStore.GetEndCustomerList");

            List<EndCustomer> EndCustomerList = new List<EndCustomer>();

            var endcustomerlist = await ApiHelper.GetEndCustomerList();
            // A null server list gives an empty list rather than null, so callers can enumerate or
            // bind the result directly.
            if (endcustomerlist != null)
            {
                foreach (var selectlistitem in endcustomerlist)
                {
                    EndCustomer Model = new EndCustomer();
                    Model.Id = selectlistitem.Value;
                    Model.EndCustomerName = selectlistitem.Text;
                    EndCustomerList.Add(Model);
                }
            }

            return EndCustomerList;
        }
        #endregion Bind Request. EndCustomer List

        #region Bind Request. Order Type List - Dealer
        /// <summary>
        /// Same select-list conversion as GetEndCustomerList, but producing Dealer models with Text
        /// in DealerName.
        /// </summary>
        public async Task<IEnumerable<Dealer>> GetDealerList()
        {
            Logger.o.Info("EquipmentDataStore.GetDealerList");

            List<Dealer> DealerList = new List<Dealer>();

            var dealerlist = await ApiHelper.GetDealerList();
            if(dealerlist != null)
            {
                foreach (var selectlistitem in dealerlist)
                {
                    Dealer Model = new Dealer();
                    Model.Id = selectlistitem.Value;
                    Model.DealerName = selectlistitem.Text;
                    DealerList.Add(Model);
                }
            }
                        
            return DealerList;
        }
        #endregion Bind Request. Order Type List - Dealer

        #region Bind Request. Equipment List
        /// <summary>
        /// Same conversion for EquipmentModel items. An empty result means the server sent an empty
        /// list or null.
        /// </summary>
        public async Task<IEnumerable<EquipmentModel>> GetEquipmentTypeList()
        {
            Logger.o.Info("EquipmentDataStore.GetEquipmentTypeList");

            List<EquipmentModel> EquipmentModelList = new List<EquipmentModel>();

            var equipmentlist = await ApiHelper.GetEquipmentTypeList();
            if (equipmentlist != null)
            {
                foreach (var selectlistitem in equipmentlist)
                {
                    EquipmentModel Model = new EquipmentModel();
                    Model.Id = selectlistitem.Value;
                    Model.EquipmentModelName = selectlistitem.Text;
                    EquipmentModelList.Add(Model);
                }
            }

            return EquipmentModelList;
        }
        #endregion Bind Request. Equipment Type List
    }
}
