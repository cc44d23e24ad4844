/*
 * Loads one warranty card by id and exposes its fields as bindable properties for a detail page.
 * Storing a new WarrantyCardId starts LoadWarrantyCardById, which fetches the card from the store
 * returned by Utility.GetWarrantyCardDataStore. It then copies the card's values into the matching
 * properties and derives IsOtherApplication from IndustEnv. All properties are plain
 * get/SetProperty pairs with no checks, so whatever the card holds, including null, is what the
 * page gets. A failed fetch is logged and leaves the previously shown card in place, so the
 * properties only ever hold values from the last card that loaded.
 */
using Xamarin.Forms;

using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;

using QuadaFen.Api.Dto;
using System;

namespace QuadaFen.ViewModels
{
    /// <summary>
    /// Shell sets WarrantyCardId from the navigation query parameter of the same name, and setting
    /// it triggers the load.
    /// </summary>
    [QueryProperty(nameof(WarrantyCardId), nameof(WarrantyCardId))]
    public class WarrantyCardDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the id last set through WarrantyCardId. LoadWarrantyCardById gets the id as a
        /// parameter and does not read this field, so the two stay in step only through the setter.
        /// </summary>
        private int warrantyCardId;

        private string warrantyRegistrationNo;
        private string approvalStatus;
        private string approvalStatusName;
        /// <summary>
        /// The date fields are nullable, so a card without the date passes null through to the page
        /// rather than DateTime.MinValue.
        /// </summary>
        private System.Nullable<System.DateTime> approvalDate;
        private string approvalComments;
        private string salesUnitCode;
        private System.Nullable<System.DateTime> changeDate;
        private string maintenanceUnitID;
        private string maintenanceCode;
        private string maintenanceUnitEmail;
        /// <summary>
        /// The department is a nullable long, while the unit id and code beside it are strings;
        /// keep the type when mapping it from the card.
        /// </summary>
        private Nullable<long> maintenanceDept;
        private string maintenanceDeptName;
        private string workingHoursMachineDelivered;
        private System.Nullable<System.DateTime> registrationDate;
        private System.Nullable<System.DateTime> purchasingDate;
        private System.Nullable<System.DateTime> warrantyStartDate;
        private System.Nullable<System.DateTime> warrantyEndDate;
        private System.Nullable<System.DateTime> freeServiceStartDate;
        private System.Nullable<System.DateTime> freeServiceEndDate;
        private string userType;
        private string jobTarget;
        private string industEnv;
        private string csa_cva;
        private string eppServiceTypes;
        private string buyoutTypes;
        /// <summary>
        /// The two bool fields, this one and carReturned, have no null state; a card value of false
        /// and a card never loaded both read as false.
        /// </summary>
        private bool remoteInformationProcessing;
        private string dealerComments;
        /// <summary>
        /// Backing field of the CqlComments property; the field name and the property name differ,
        /// so search for both when changing it.
        /// </summary>
        private string milarexComments;
        private string endCustomerCode;
        private string endCustomerName;
        private string country;
        private string province;
        private string customerAddress;
        private string distanceLevel;
        private string postcode;
        private string owner;
        private string ownerTel;
        private string ownerPhone;
        private string alternativeContact;
        private string alternativeContactTel;
        private string customerEmail;
        private string machineModel;
        private string machineNo;
        private System.Nullable<System.DateTime> invoiceDate;
        private string frontFrameNo;
        private string engineNo;
        private string engineSupplier;
        private bool carReturned;
        private System.Nullable<System.DateTime> returnDate;
        private System.Nullable<System.DateTime> pickUpDate;
        private string cityId;
        private string countyId;
        private string applicationRemark;
        private string salesUnitDisplayName;
        private string maintenanceUnitDisplayName;
        /// <summary>
        /// This is the only field not copied from the card. LoadWarrantyCardById computes it from
        /// IndustEnv after all the other values are copied.
        /// </summary>
        private bool isOtherApplication;

        public string WarrantyRegistrationNo
        {
            get => warrantyRegistrationNo;
            set => SetProperty(ref warrantyRegistrationNo, value);
        }

        /// <summary>
        /// Every set reloads the card, even when the value is unchanged.
        /// </summary>
        public int WarrantyCardId
        {
            get => warrantyCardId;
            set
            {
                // The id is stored first, so WarrantyCardId already reads the new id while the
                // load below is still running.
                this.SetProperty(ref warrantyCardId, value);
                // Fire-and-forget: the setter returns before the card loads, and exceptions from
                // loading the card are caught and logged inside the async void load.
                LoadWarrantyCardById(value);
            }
        }

        public string ApprovalStatus
        {
            get => approvalStatus;
            set => SetProperty(ref approvalStatus, value);
        }
        public string ApprovalStatusName
        {
            get => approvalStatusName;
            set => SetProperty(ref approvalStatusName, value);
        }
        public System.Nullable<System.DateTime> ApprovalDate
        {
            get => approvalDate;
            set => SetProperty(ref approvalDate, value);
        }
        public string ApprovalComments
        {
            get => approvalComments;
            set => SetProperty(ref approvalComments, value);
        }
        public string SalesUnitCode
        {
            get => salesUnitCode;
            set => SetProperty(ref salesUnitCode, value);
        }
        public System.Nullable<System.DateTime> ChangeDate
        {
            get => changeDate;
            set => SetProperty(ref changeDate, value);
        }
        /// <summary>
        /// This is the raw maintenance unit id; the text meant for display is held separately in
        /// MaintenanceUnitDisplayName, and both come from the card unchanged.
        /// </summary>
        public string MaintenanceUnitID
        {
            get => maintenanceUnitID;
            set => SetProperty(ref maintenanceUnitID, value);
        }

        public string MaintenanceCode
        {
            get => maintenanceCode;
            set => SetProperty(ref maintenanceCode, value);
        }
        public string MaintenanceUnitEmail
        {
            get => maintenanceUnitEmail;
            set => SetProperty(ref maintenanceUnitEmail, value);
        }
        /// <summary>
        /// Null means the card carries no department number; any formatting for display is left to
        /// the binding.
        /// </summary>
        public Nullable<long> MaintenanceDept
        {
            get => maintenanceDept;
            set => SetProperty(ref maintenanceDept, value);
        }
        public string MaintenanceDeptName
        {
            get => maintenanceDeptName;
            set => SetProperty(ref maintenanceDeptName, value);
        }
        public string WorkingHoursMachineDelivered
        {
            get => workingHoursMachineDelivered;
            set => SetProperty(ref workingHoursMachineDelivered, value);
        }
        public System.Nullable<System.DateTime> RegistrationDate
        {
            get => registrationDate;
            set => SetProperty(ref registrationDate, value);
        }
        public System.Nullable<System.DateTime> PurchasingDate
        {
            get => purchasingDate;
            set => SetProperty(ref purchasingDate, value);
        }
        public System.Nullable<System.DateTime> WarrantyStartDate
        {
            get => warrantyStartDate;
            set => SetProperty(ref warrantyStartDate, value);
        }
        public System.Nullable<System.DateTime> WarrantyEndDate
        {
            get => warrantyEndDate;
            set => SetProperty(ref warrantyEndDate, value);
        }
        public System.Nullable<System.DateTime> FreeServiceStartDate
        {
            get => freeServiceStartDate;
            set => SetProperty(ref freeServiceStartDate, value);
        }
        public System.Nullable<System.DateTime> FreeServiceEndDate
        {
            get => freeServiceEndDate;
            set => SetProperty(ref freeServiceEndDate, value);
        }
        public string UserType
        {
            get => userType;
            set => SetProperty(ref userType, value);
        }
        public string JobTarget
        {
            get => jobTarget;
            set => SetProperty(ref jobTarget, value);
        }
        public string IndustEnv
        {
            get => industEnv;
            set => SetProperty(ref industEnv, value);
        }
        public string CSA_CVA
        {
            get => csa_cva;
            set => SetProperty(ref csa_cva, value);
        }
        public string EPPServiceTypes
        {
            get => eppServiceTypes;
            set => SetProperty(ref eppServiceTypes, value);
        }
        public string BuyoutTypes
        {
            get => buyoutTypes;
            set => SetProperty(ref buyoutTypes, value);
        }
        public bool RemoteInformationProcessing
        {
            get => remoteInformationProcessing;
            set => SetProperty(ref remoteInformationProcessing, value);
        }
        public string DealerComments
        {
            get => dealerComments;
            set => SetProperty(ref dealerComments, value);
        }
        /// <summary>
        /// Exposes milarexComments; LoadWarrantyCardById fills it from the card's CqlComments
        /// value.
        /// </summary>
        public string CqlComments
        {
            get => milarexComments;
            set => SetProperty(ref milarexComments, value);
        }
        public string EndCustomerCode
        {
            get => endCustomerCode;
            set => SetProperty(ref endCustomerCode, value);
        }
        public string EndCustomerName
        {
            get => endCustomerName;
            set => SetProperty(ref endCustomerName, value);
        }

        public string Country
        {
            get => country;
            set => SetProperty(ref country, value);
        }
        public string Province
        {
            get => province;
            set => SetProperty(ref province, value);
        }
        public string CustomerAddress
        {
            get => customerAddress;
            set => SetProperty(ref customerAddress, value);
        }
        public string DistanceLevel
        {
            get => distanceLevel;
            set => SetProperty(ref distanceLevel, value);
        }
        public string Postcode
        {
            get => postcode;
            set => SetProperty(ref postcode, value);
        }
        public string Owner
        {
            get => owner;
            set => SetProperty(ref owner, value);
        }
        public string OwnerTel
        {
            get => ownerTel;
            set => SetProperty(ref ownerTel, value);
        }
        public string OwnerPhone
        {
            get => ownerPhone;
            set => SetProperty(ref ownerPhone, value);
        }
        public string AlternativeContact
        {
            get => alternativeContact;
            set => SetProperty(ref alternativeContact, value);
        }
        public string AlternativeContactTel
        {
            get => alternativeContactTel;
            set => SetProperty(ref alternativeContactTel, value);
        }
        public string CustomerEmail
        {
            get => customerEmail;
            set => SetProperty(ref customerEmail, value);
        }
        public string MachineModel
        {
            get => machineModel;
            set => SetProperty(ref machineModel, value);
        }
        public string MachineNo
        {
            get => machineNo;
            set => SetProperty(ref machineNo, value);
        }
        public System.Nullable<System.DateTime> InvoiceDate
        {
            get => invoiceDate;
            set => SetProperty(ref invoiceDate, value);
        }
        public string FrontFrameNo
        {
            get => frontFrameNo;
            set => SetProperty(ref frontFrameNo, value);
        }
        public string EngineNo
        {
            get => engineNo;
            set => SetProperty(ref engineNo, value);
        }
        public string EngineSupplier
        {
            get => engineSupplier;
            set => SetProperty(ref engineSupplier, value);
        }
        public bool CarReturned
        {
            get => carReturned;
            set => SetProperty(ref carReturned, value);
        }
        public System.Nullable<System.DateTime> ReturnDate
        {
            get => returnDate;
            set => SetProperty(ref returnDate, value);
        }
        public System.Nullable<System.DateTime> PickUpDate
        {
            get => pickUpDate;
            set => SetProperty(ref pickUpDate, value);
        }
        /// <summary>
        /// City and county are kept as string ids exactly as the card holds them; no lookup to
        /// names is done here.
        /// </summary>
        public string CityId
        {
            get => cityId;
            set => SetProperty(ref cityId, value);
        }
        public string CountyId
        {
            get => countyId;
            set => SetProperty(ref countyId, value);
        }
        public string ApplicationRemark
        {
            get => applicationRemark;
            set => SetProperty(ref applicationRemark, value);
        }
        public string SalesUnitDisplayName
        {
            get => salesUnitDisplayName;
            set => SetProperty(ref salesUnitDisplayName, value);
        }
        public string MaintenanceUnitDisplayName
        {
            get => maintenanceUnitDisplayName;
            set => SetProperty(ref maintenanceUnitDisplayName, value);
        }
        /// <summary>
        /// Written only by LoadWarrantyCardById, so it stays false until a card has loaded and
        /// changes only when another card loads.
        /// </summary>
        public bool IsOtherApplication
        {
            get => isOtherApplication;
            set => SetProperty(ref isOtherApplication, value);
        }

        /// <summary>
        /// async void, so callers cannot await it, and a second id set quickly can let an older
        /// response overwrite newer fields.
        /// </summary>
        public async void LoadWarrantyCardById(int warrantyCardId)
        {            
            Logger.o.Info("WarrantyCardViewModel.LoadWarrantyCardById");

            // Declared outside the try so the card can be used after the catch has dealt with
            // failures.
            WarrantyCard card;
            try
            {
                // The fetch sits in a try because an exception escaping an async void method
                // cannot be caught by the setter that started it.
                card = await Utility.GetWarrantyCardDataStore().GetItemAsync(warrantyCardId);
            }
            catch (Exception ex)
            {
                // The whole exception text goes to the log at Info level, and the method returns
                // before any property is touched.
                Logger.o.Info("WarrantyCardViewModel.LoadWarrantyCardById error: " + ex);
                return;
            }
            // An unknown id leaves all earlier values in place and does not clear the screen.
            if (card == null)
                return;
            // Copies the card field by field; any field added to the card must be added here too,
            // or it will not show.
            this.WarrantyRegistrationNo = card.WarrantyRegistrationNo;
            // The assignments run after the await, one property at a time, so a bound page can
            // show a mix of old and new values until the last line runs.
            this.SalesUnitCode = card.SalesUnitCode;
            this.EndCustomerName = card.EndCustomerName;
            this.ApprovalStatus = card.ApprovalStatus;
            this.ApprovalStatusName = card.ApprovalStatusName;
            this.ApprovalDate = card.ApprovalDate;
            this.ApprovalComments = card.ApprovalComments;
            this.ChangeDate = card.ChangeDate;
            this.MaintenanceUnitID = card.MaintenanceUnitID;
            this.MaintenanceCode = card.MaintenanceCode;
            this.MaintenanceUnitEmail = card.MaintenanceUnitEmail;
            this.MaintenanceDept = card.MaintenanceDept;
            this.MaintenanceDeptName = card.MaintenanceDeptName;
            this.WorkingHoursMachineDelivered = card.WorkingHoursMachineDelivered;
            this.RegistrationDate = card.RegistrationDate;
            this.PurchasingDate = card.PurchasingDate;
            this.PickUpDate = card.PickUpDate;
            this.WarrantyStartDate = card.WarrantyStartDate;
            this.WarrantyEndDate = card.WarrantyEndDate;
            this.FreeServiceStartDate = card.FreeServiceStartDate;
            this.FreeServiceEndDate = card.FreeServiceEndDate;
            this.UserType = card.UserType;
            this.JobTarget = card.JobTarget;
            this.IndustEnv = card.IndustEnv;
            this.CSA_CVA = card.CSA_CVA;
            this.EPPServiceTypes = card.EPPServiceTypes;
            this.BuyoutTypes = card.BuyoutTypes;
            // The bool is copied as is; unlike the strings and dates it cannot carry an empty
            // value from the card.
            this.RemoteInformationProcessing = card.RemoteInformationProcessing;
            this.DealerComments = card.DealerComments;
            this.CqlComments = card.CqlComments;
            this.EndCustomerCode = card.EndCustomerCode;
            this.EndCustomerName = card.EndCustomerName;
            this.Country = card.Country;
            this.Province = card.Province;
            this.CustomerAddress = card.CustomerAddress;
            this.DistanceLevel = card.DistanceLevel;
            this.Postcode = card.Postcode;
            this.Owner = card.Owner;
            this.OwnerTel = card.OwnerTel;
            this.OwnerPhone = card.OwnerPhone;
            this.AlternativeContact = card.AlternativeContact;
            this.AlternativeContactTel = card.AlternativeContactTel;
            this.CustomerEmail = card.CustomerEmail;
            this.MachineModel = card.MachineModel;
            this.MachineNo = card.MachineNo;
            this.InvoiceDate = card.InvoiceDate;
            this.FrontFrameNo = card.FrontFrameNo;
            this.EngineNo = card.EngineNo;
            this.EngineSupplier = card.EngineSupplier;
            // CarReturned and ReturnDate are copied separately with no check between them, so the
            // page shows whatever pairing the card holds.
            this.CarReturned = card.CarReturned;
            this.ReturnDate = card.ReturnDate;
            this.CityId = card.CityId;
            this.CountyId = card.CountyId;
            this.ApplicationRemark = card.ApplicationRemark;
            this.SalesUnitDisplayName = card.SalesUnitDisplayName;
            this.MaintenanceUnitDisplayName = card.MaintenanceUnitDisplayName;

            // Matches the "Other" industry environment in either language, as stored in Chinese or
            // English; any other value turns off the "other application" flag.
            if (card.IndustEnv == "其他" || card.IndustEnv == "Other")
            {
                // The comparison is exact and case-sensitive: "Other" gives true, while "other" or
                // "Other " with a trailing space gives false.
                IsOtherApplication = true;
            }
            else
            {
                // A null IndustEnv also ends here, so a card without an industry environment shows
                // the flag as false.
                IsOtherApplication = false;
            }
        }
    }
}
