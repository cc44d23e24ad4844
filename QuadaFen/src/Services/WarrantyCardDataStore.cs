/*
 * Turns API warranty-card results into WarrantyCard models. Two single-card lookups, by id and by
 * machine number, copy fields from the WarrantyCard, Machine and Customer sections of the detail
 * DTO. The approval-status lookup fetches every matching card in one request and copies a summary
 * subset of fields. The machine-number search passes its filter and paging straight through and
 * returns the raw paged result. A null detail or list result from the API helper becomes null in
 * the three mapping lookups.
 */
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Util;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuadaFen.Services
{
    public partial class WarrantyCardDataStore : IDataStore<WarrantyCard>
    {
        public WarrantyCardDataStore()
        {
            Logger.o.Info("WarrantyCardDataStore()");
        }

        /// <summary>
        /// Fetches the full detail for id and copies it into a new model. The model's Id is the
        /// requested id, not a value read from the DTO.
        /// </summary>
        public async Task<WarrantyCard> GetItemAsync(int id)
        {
            Logger.o.Info("WarrantyCardDataStore.GetItemAsync");
            var warrantyCardDto = await ApiHelper.GetWarrantyCard(id);
            // A null from the API helper is passed on as null, not as an empty card.
            if (warrantyCardDto == null)
            {
                return null;
            }

            // The nested WarrantyCard, Machine and Customer sections are read without null checks,
            // so each must be present in a non-null DTO. Several names differ between DTO and
            // model. For example, ApprovalRemark feeds ApprovalComments, WarrantyRegNo feeds
            // WarrantyRegistrationNo, and BatchChangeDate feeds ChangeDate. MaintenanceCode and
            // MaintenanceUnit both take the DTO's MaintenanceCode.
            var warrantyCard = new WarrantyCard
            {
                Id = id,
                ApprovalStatus = warrantyCardDto.WarrantyCard.ApprovalStatus,
                ApprovalStatusName = warrantyCardDto.WarrantyCard.ApprovalStatusName,
                ApprovalDate = warrantyCardDto.WarrantyCard.ApprovalDate,
                ApprovalComments = warrantyCardDto.WarrantyCard.ApprovalRemark,
                WarrantyRegistrationNo = warrantyCardDto.WarrantyCard.WarrantyRegNo,
                MachineModel = warrantyCardDto.Machine.MachineModel,
                MachineNo = warrantyCardDto.Machine.MachineNo,
                EndCustomerName = warrantyCardDto.Customer.CustomerName,
                SalesUnitCode = warrantyCardDto.WarrantyCard.SalesUnitCode,
                MaintenanceCode = warrantyCardDto.WarrantyCard.MaintenanceCode,
                WarrantyStartDate = warrantyCardDto.WarrantyCard.WarrantyStartDate,
                InvoiceDate = warrantyCardDto.Machine.InvoiceDate,
                EngineNo = warrantyCardDto.Machine.EngineNo,
                EngineSupplier = warrantyCardDto.Machine.EngineSupplier,
                FrontFrameNo = warrantyCardDto.Machine.FrontFrameNo,
                CarReturned = warrantyCardDto.Machine.CarReturned,
                Country = warrantyCardDto.Customer.NationCode,
                Province = warrantyCardDto.Customer.ProvinceId,
                CustomerAddress = warrantyCardDto.Customer.CustomerAddress,
                DistanceLevel = warrantyCardDto.Customer.DistanceLevel,
                Postcode = warrantyCardDto.Customer.PostCode,
                Owner = warrantyCardDto.Customer.Owner,
                OwnerPhone = warrantyCardDto.Customer.OwnerPhone,
                OwnerTel = warrantyCardDto.Customer.OwnerTel,
                AlternativeContact = warrantyCardDto.Customer.AlternativeContact,
                AlternativeContactTel = warrantyCardDto.Customer.AlternativeContactTel,
                CustomerEmail = warrantyCardDto.Customer.CustomerEmail,
                MaintenanceUnit = warrantyCardDto.WarrantyCard.MaintenanceCode,

                MaintenanceUnitEmail = warrantyCardDto.WarrantyCard.MaintenanceUnitEmail,
                MaintenanceDept = warrantyCardDto.WarrantyCard.MaintenanceDeptId,
                MaintenanceDeptName = warrantyCardDto.WarrantyCard.MaintenanceDeptName,
                RegistrationDate = warrantyCardDto.WarrantyCard.RegistrationDate,
                PurchasingDate = warrantyCardDto.Machine.PurchasingDate,
                WarrantyEndDate = warrantyCardDto.WarrantyCard.WarrantyEndDate,
                FreeServiceStartDate = warrantyCardDto.WarrantyCard.FreeServiceStartDate,
                FreeServiceEndDate = warrantyCardDto.WarrantyCard.FreeServiceEndDate,
                ChangeDate = warrantyCardDto.WarrantyCard.BatchChangeDate,
                UserType = warrantyCardDto.WarrantyCard.UserType,
                JobTarget = warrantyCardDto.WarrantyCard.JobTarget,
                IndustEnv = warrantyCardDto.WarrantyCard.IndustEnv,
                CSA_CVA = warrantyCardDto.WarrantyCard.CSA_CVA,
                EPPServiceTypes = warrantyCardDto.WarrantyCard.EppServiceType,
                BuyoutTypes = warrantyCardDto.WarrantyCard.BuyOutType,
                RemoteInformationProcessing = warrantyCardDto.WarrantyCard.RemoteInfoProcessing,
                WorkingHoursMachineDelivered = warrantyCardDto.WarrantyCard.WarrantyHoursWhileDeliervy,
                DealerComments = warrantyCardDto.WarrantyCard.DealerComments,
                PickUpDate = warrantyCardDto.WarrantyCard.PickUpDate,
                CityId = warrantyCardDto.Customer.CityId,
                CountyId = warrantyCardDto.Customer.CountyId,
                ApplicationRemark = warrantyCardDto.WarrantyCard.ApplicationRemark,
                SalesUnitDisplayName = warrantyCardDto.WarrantyCard.SalesUnitDisplayName,
                MaintenanceUnitDisplayName = warrantyCardDto.WarrantyCard.MaintenanceUnitDisplayName,
                CqlComments = warrantyCardDto.WarrantyCard.CQLComments,
                ReturnDate = warrantyCardDto.Machine.ReturnedDate
            };
            // Unlike GetItemByMachineNoAsync, this path also sets MaintenanceCode, IndustEnv,
            // CityId, CountyId, ApplicationRemark, both display names, CqlComments and ReturnDate.
            return warrantyCard;
        }

        /// <summary>
        /// Looks up a card by machine number. Unlike GetItemAsync, it takes Id from the DTO,
        /// because only the machine number is passed in.
        /// </summary>
        public async Task<WarrantyCard> GetItemByMachineNoAsync(string machineNo)
        {
            Logger.o.Info("WarrantyCardDataStore.GetItemByMachineNoAsync");
            // machineNo, including null or empty, is handed to the helper unchanged.
            var warrantyCardDto = await ApiHelper.GetWarrantyCardByMachineNo(machineNo);
            if (warrantyCardDto == null)
            {
                return null;
            }

            // Uses the same DTO-to-model pairs as GetItemAsync for the fields listed here. Fields
            // not listed are left as the WarrantyCard constructor sets them.
            var warrantyCard = new WarrantyCard
            {
                Id = warrantyCardDto.WarrantyCard.Id,
                ApprovalStatus = warrantyCardDto.WarrantyCard.ApprovalStatus,
                ApprovalStatusName = warrantyCardDto.WarrantyCard.ApprovalStatusName,
                ApprovalDate = warrantyCardDto.WarrantyCard.ApprovalDate,
                ApprovalComments = warrantyCardDto.WarrantyCard.ApprovalRemark,
                WarrantyRegistrationNo = warrantyCardDto.WarrantyCard.WarrantyRegNo,
                MachineModel = warrantyCardDto.Machine.MachineModel,
                MachineNo = warrantyCardDto.Machine.MachineNo,
                EndCustomerName = warrantyCardDto.Customer.CustomerName,
                SalesUnitCode = warrantyCardDto.WarrantyCard.SalesUnitCode,
                WarrantyStartDate = warrantyCardDto.WarrantyCard.WarrantyStartDate,
                InvoiceDate = warrantyCardDto.Machine.InvoiceDate,
                EngineNo = warrantyCardDto.Machine.EngineNo,
                EngineSupplier = warrantyCardDto.Machine.EngineSupplier,
                FrontFrameNo = warrantyCardDto.Machine.FrontFrameNo,
                CarReturned = warrantyCardDto.Machine.CarReturned,
                Country = warrantyCardDto.Customer.NationCode,
                Province = warrantyCardDto.Customer.ProvinceId,
                CustomerAddress = warrantyCardDto.Customer.CustomerAddress,
                DistanceLevel = warrantyCardDto.Customer.DistanceLevel,
                Postcode = warrantyCardDto.Customer.PostCode,
                Owner = warrantyCardDto.Customer.Owner,
                OwnerPhone = warrantyCardDto.Customer.OwnerPhone,
                OwnerTel = warrantyCardDto.Customer.OwnerTel,
                AlternativeContact = warrantyCardDto.Customer.AlternativeContact,
                AlternativeContactTel = warrantyCardDto.Customer.AlternativeContactTel,
                CustomerEmail = warrantyCardDto.Customer.CustomerEmail,
                MaintenanceUnit = warrantyCardDto.WarrantyCard.MaintenanceCode,
                MaintenanceUnitEmail = warrantyCardDto.WarrantyCard.MaintenanceUnitEmail,
                MaintenanceDept = warrantyCardDto.WarrantyCard.MaintenanceDeptId,
                MaintenanceDeptName = warrantyCardDto.WarrantyCard.MaintenanceDeptName,
                RegistrationDate = warrantyCardDto.WarrantyCard.RegistrationDate,
                PurchasingDate = warrantyCardDto.Machine.PurchasingDate,
                WarrantyEndDate = warrantyCardDto.WarrantyCard.WarrantyEndDate,
                FreeServiceStartDate = warrantyCardDto.WarrantyCard.FreeServiceStartDate,
                FreeServiceEndDate = warrantyCardDto.WarrantyCard.FreeServiceEndDate,
                ChangeDate = warrantyCardDto.WarrantyCard.BatchChangeDate,
                UserType = warrantyCardDto.WarrantyCard.UserType,
                JobTarget = warrantyCardDto.WarrantyCard.JobTarget,
                CSA_CVA = warrantyCardDto.WarrantyCard.CSA_CVA,
                EPPServiceTypes = warrantyCardDto.WarrantyCard.EppServiceType,
                BuyoutTypes = warrantyCardDto.WarrantyCard.BuyOutType,
                RemoteInformationProcessing = warrantyCardDto.WarrantyCard.RemoteInfoProcessing,
                WorkingHoursMachineDelivered = warrantyCardDto.WarrantyCard.WarrantyHoursWhileDeliervy,
                DealerComments = warrantyCardDto.WarrantyCard.DealerComments,
                PickUpDate = warrantyCardDto.WarrantyCard.PickUpDate,
            };
            return warrantyCard;
        }

        /// <summary>
        /// Fetches every card whose approval status matches the given name, in one request. Each
        /// list row becomes a WarrantyCard with only the summary fields filled.
        /// </summary>
        public async Task<IEnumerable<WarrantyCard>> GetItemsByApprovalStatusAsync(string approvalStatus)
        {
            Logger.o.Info("WarrantyCardDataStore.GetItemsByApprovalStatusAsync");
            // Created before the call so that a result with no rows returns an empty list.
            var warrantyCardItems = new List<WarrantyCard>();

            var request = new WarrantyCardListRequest();
            // int.MaxValue as the limit asks for all matching rows in one page, so no paging loop
            // is needed. Offset keeps the request's default.
            request.Limit = int.MaxValue;
            // Utility converts the status name to its id. Unlike SearchItemsByMachineNoAsync, this
            // does not test approvalStatus for null or empty first.
            request.ApprovalStatus = Utility.GetApprovalStatusIdByName(approvalStatus);
            // Each multi-value filter is set to an empty array rather than left unset.
            request.BuyOutType = new string[] { };
            request.EnginerSupplier = new string[] { };
            request.SalesUnit = new string[] { };
            request.MaintenanceUnit = new string[] { };
            request.MachineModel = new string[] { };
            var pageWarrantyCardList = await ApiHelper.GetWarrantyCardList(request);

            // A null result returns null, while a result with no rows returns an empty list.
            if (pageWarrantyCardList == null)
            {
                return null;
            }

            // Data is iterated directly, so a non-null result also needs a non-null Data.
            foreach (var warrantyCardListItem in pageWarrantyCardList.Data)
            {
                // Fields not copied below, such as approval details and customer address, stay as
                // the constructor sets them.
                var warrantyCard = new WarrantyCard();
                warrantyCard.Id = warrantyCardListItem.Id;
                warrantyCard.ApprovalStatus = warrantyCardListItem.ApprovalStatus;
                warrantyCard.WarrantyRegistrationNo = warrantyCardListItem.WarrantyRegNo;
                warrantyCard.MachineModel = warrantyCardListItem.MachineModel;
                warrantyCard.MachineNo = warrantyCardListItem.MachineNo;
                warrantyCard.RegistrationDate = warrantyCardListItem.RegistrationDate;
                warrantyCard.PurchasingDate = warrantyCardListItem.PurchasingDate;
                // List rows carry SalesUnit, which goes into SalesUnitCode. MaintenanceUnit keeps
                // its name.
                warrantyCard.SalesUnitCode = warrantyCardListItem.SalesUnit;
                warrantyCard.MaintenanceUnit = warrantyCardListItem.MaintenanceUnit;
                // CustomerName maps to EndCustomerName, as in the detail lookups.
                warrantyCard.EndCustomerName = warrantyCardListItem.CustomerName;
                warrantyCard.Owner = warrantyCardListItem.Owner;
                warrantyCard.OwnerPhone = warrantyCardListItem.OwnerPhone;
                warrantyCard.WarrantyStartDate = warrantyCardListItem.WarrantyStartDate;
                warrantyCardItems.Add(warrantyCard);
            }
            return warrantyCardItems;
        }

        /// <summary>
        /// Runs one page of a machine-number search. offset and limit go straight into the request,
        /// so offset 20 with limit 10 asks for rows 21 to 30, the third page of ten.
        /// </summary>
        public async Task<PageWarrantyCardListResult> SearchItemsByMachineNoAsync(string approvalStatus, string machineNo, int offset, int limit)
        {
            Logger.o.Info("WarrantyCardDataStore.SearchItemsByMachineNoAsync");
            var request = new WarrantyCardListRequest();
            request.Offset = offset;
            request.Limit = limit;
            // A null or empty status sends a null ApprovalStatus. Any other name is converted to
            // its id.
            request.ApprovalStatus = !string.IsNullOrEmpty(approvalStatus) ? Utility.GetApprovalStatusIdByName(approvalStatus) : null;
            request.MachineNo = machineNo;
            // The paged result is returned unmapped. Whatever the helper returns, including null,
            // reaches the caller as list DTO items rather than WarrantyCard models.
            var result = await ApiHelper.GetWarrantyCardList(request);
            return result;
        }
    }
}
