/*
 * Loads one machine's detail record by serial number and exposes each of its fields as a bindable
 * property for a detail page. A load starts from the constructor, from InitializeAsync, or
 * whenever SerialNumber is set, including through Shell query navigation via the QueryProperty
 * attribute. LoadEquipmentBySerialNumber fetches an EquipmentDetail from the equipment data store
 * and copies its values into the properties. It then formats the telemetry values with units, or
 * with dashes when there is no Eq_ID, and fills the configuration list. A single-permit semaphore
 * lets only one load run at a time, and a refreshing popup stays open while that load runs.
 */
using System;
using QuadaFen.Models;
using System.Threading.Tasks;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Resources;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Xaml.Extensions;
using QuadaFen.Views;
using System.Threading;

namespace QuadaFen.ViewModels
{
    /// <summary>
    /// Shell copies the SerialNumber query parameter into the SerialNumber property, and that
    /// property's setter then starts a load.
    /// </summary>
    [QueryProperty(nameof(SerialNumber), nameof(SerialNumber))]
    public class EquipmentDetailViewModel : BaseViewModel
    {
        public Command SaveCommand { get; }
        private readonly EquipmentDataStore equipmentDataStore;
        private bool isCQLUser;
        private string dealer;
        private string dealerCode;
        private string serialNumber;
        private string machineModel;
        private string nameNote;
        private string machineType;
        private string boundStatus;
        private string customer;
        private string subAccount;
        private string country;
        private string postalCode;
        private string address;
        private string contact;
        private string industry;
        private bool secondHand;
        private string previousDealer;
        private string lastEditedBy;
        private string lastEditedTime;
        private string reportTime;
        private string batteryVoltage;
        private string engineSpeed;
        private string engineCoolantTemperature;
        private string engineOilPressure;
        private string totalHour;
        private string totalFuel;
        private string pLType;
        private long fuelPercent;
        private string todayTotalWorkingHour;
        private string todayTotalFuelConsumption;
        private string todayFuelperHour;
        private string location;
        private string locationTime;
        private string status;
        private string statusDes;
        private string warrantyDate;
        private int eq_ID;
        private string countryCode;
        private string industryCode;
        private string customerBelonged;
        private string orderType;
        private string userBelongedTitle;
        private string userBelonged;
        private bool configHasValue;
        /// <summary>
        /// Holds one permit. A load takes it with a zero timeout and gives it back in its finally
        /// block, so a load request made while another load runs is dropped, not queued.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        public bool IsCQLUser
        {
            // The getter recomputes the flag from the signed-in user's profile on every read and
            // writes it into the field. A value passed to the setter therefore lasts only until
            // the next read.
            get => isCQLUser = "CQL".Equals(AuthService.I.UserProfile.UserType);
            set => SetProperty(ref isCQLUser, value);
        }
        public string Dealer 
        {
            get => dealer;
            set => SetProperty(ref dealer, value);
        }
        public string DealerCode
        {
            get => dealerCode;
            set => SetProperty(ref dealerCode, value);
        }
        public string SerialNumber 
        {
            get => serialNumber;
            set
            {
                SetProperty(ref serialNumber, value);
                // The load is started without awaiting it, so the setter returns at once. When
                // LoadEquipmentBySerialNumber itself assigns SerialNumber from the fetched record,
                // this call finds the semaphore taken and returns immediately, so the load does
                // not recurse.
                _ = LoadEquipmentBySerialNumber(value);
            }
        }
        public string MachineModel 
        {
            get => machineModel;
            set => SetProperty(ref machineModel, value);
        }
        public string NameNote 
        {
            get => nameNote;
            set => SetProperty(ref nameNote, value);
        }
        public string MachineType 
        {
            get => machineType;
            set => SetProperty(ref machineType, value);
        }
        public string BoundStatus
        {
            get => boundStatus;
            set => SetProperty(ref boundStatus, value);
        }
        public string Customer 
        {
            get => customer;
            set => SetProperty(ref customer, value);
        }
        public string SubAccount 
        {
            get => subAccount;
            set => SetProperty(ref subAccount, value);
        }
        public string Country 
        {
            get => country;
            set => SetProperty(ref country, value);
        }
        public string PostalCode 
        {
            get => postalCode;
            set => SetProperty(ref postalCode, value);
        }
        public string Address 
        {
            get => address;
            set => SetProperty(ref address, value);
        }
        public string Contact 
        {
            get => contact;
            set => SetProperty(ref contact, value);
        }
        public string Industry 
        {
            get => industry;
            set => SetProperty(ref industry, value);
        }
        public bool SecondHand 
        {
            get => secondHand;
            set => SetProperty(ref secondHand, value);
        }
        public string PreviousDealer 
        {
            get => previousDealer;
            set => SetProperty(ref previousDealer, value);
        }
        public string LastEditedBy 
        {
            get => lastEditedBy;
            set => SetProperty(ref lastEditedBy, value);
        }
        public string LastEditedTime 
        {
            get => lastEditedTime;
            set => SetProperty(ref lastEditedTime, value);
        }
        public string ReportTime 
        {
            get => reportTime;
            set => SetProperty(ref reportTime, value);
        }
        public string BatteryVoltage 
        {
            get => batteryVoltage;
            set => SetProperty(ref batteryVoltage, value);
        }
        public string EngineSpeed 
        {
            get => engineSpeed;
            set => SetProperty(ref engineSpeed, value);
        }
        public string EngineCoolantTemperature 
        {
            get => engineCoolantTemperature;
            set => SetProperty(ref engineCoolantTemperature, value);
        }
        public string EngineOilPressure 
        {
            get => engineOilPressure;
            set => SetProperty(ref engineOilPressure, value);
        }
        public string TotalHour 
        {
            get => totalHour;
            set => SetProperty(ref totalHour, value);
        }
        public string TotalFuel 
        {
            get => totalFuel;
            set => SetProperty(ref totalFuel, value);
        }
        public string PLType 
        {
            get => pLType;
            set => SetProperty(ref pLType, value);
        }
        /// <summary>
        /// Set to -1 when the record's Eq_ID is 0; otherwise it is copied from the record.
        /// </summary>
        public long FuelPercent 
        {
            get => fuelPercent;
            set => SetProperty(ref fuelPercent, value);
        }
        public string TodayTotalWorkingHour 
        {
            get => todayTotalWorkingHour;
            set => SetProperty(ref todayTotalWorkingHour, value);
        }
        public string TodayTotalFuelConsumption 
        {
            get => todayTotalFuelConsumption;
            set => SetProperty(ref todayTotalFuelConsumption, value);
        }
        public string TodayFuelperHour 
        {
            get => todayFuelperHour;
            set => SetProperty(ref todayFuelperHour, value);
        }
        public string Location 
        {
            get => location;
            set => SetProperty(ref location, value);
        }
        public string LocationTime 
        {
            get => locationTime;
            set => SetProperty(ref locationTime, value);
        }
        public string Status 
        {
            get => status;
            set => SetProperty(ref status, value);
        }
        public string StatusDes 
        {
            get => statusDes;
            set => SetProperty(ref statusDes, value);
        }
        public string WarrantyDate 
        {
            get => warrantyDate;
            set => SetProperty(ref warrantyDate, value);
        }
        public int Eq_ID 
        {
            get => eq_ID;
            set => SetProperty(ref eq_ID, value);
        }
        public string CountryCode 
        {
            get => countryCode;
            set => SetProperty(ref countryCode, value);
        }
        public string IndustryCode 
        {
            get => industryCode;
            set => SetProperty(ref industryCode, value);
        }
        public string CustomerBelonged 
        {
            get => customerBelonged;
            set => SetProperty(ref customerBelonged, value);
        }
        public string OrderType 
        {
            get => orderType;
            set => SetProperty(ref orderType, value);
        }
        public string UserBelongedTitle 
        {
            get => userBelongedTitle;
            set => SetProperty(ref userBelongedTitle, value);
        }
        public string UserBelonged 
        {
            get => userBelonged;
            set => SetProperty(ref userBelonged, value);
        }
        /// <summary>
        /// Holds copies of the record's configuration entries. ConfigHasValue tells the view
        /// whether any entries were found.
        /// </summary>
        public ObservableCollection<EquipmentConfiguration> EquipmentConfigurationList { get; set; }
        public bool ConfigHasValue 
        {
            get => configHasValue;
            set => SetProperty(ref configHasValue, value);
        }

        /// <summary>
        /// Setting SerialNumber here already starts one load. InitializeAsync then starts another,
        /// which returns at once if the first load still holds the semaphore.
        /// </summary>
        public EquipmentDetailViewModel(string serialNumber)
        {
            Logger.o.Info($"EquipmentDetailViewModel() SerialNumber={serialNumber}");
            this.SerialNumber = serialNumber;
            this.equipmentDataStore = Utility.GetEquipmentDataStore();
            this.EquipmentConfigurationList = new ObservableCollection<EquipmentConfiguration>();
            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Keeps the task of the startup load so that callers can await it or observe whether it
        /// failed.
        /// </summary>
        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info($"EquipmentDetailViewModel.InitializeAsync");
            //Load pass-in Equipment
            await LoadEquipmentBySerialNumber(this.SerialNumber);
        }

        /// <summary>
        /// Returns without doing anything while another load is in progress. Otherwise it shows the
        /// refreshing popup, fetches the record and copies it into the properties. If the store
        /// returns null, every property keeps its prior value. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        public async Task LoadEquipmentBySerialNumber(string serialNumber)
        {
            Logger.o.Info($"EquipmentDetailViewModel.LoadEquipmentBySerialNumber");
            // Wait(0) does not block: it takes the permit if it is free and returns false if not.
            // This early return sits before the try, so a skipped call never reaches the Release
            // in finally. If it did, the count would rise above one and two loads could run
            // together.
            if (!runningSemaphore.Wait(0))
                return;
            await PopupRefreshing.DisplayAsync();
            try
            {
                IsBusy = true;
                EquipmentDetail eq = await equipmentDataStore.GetEquipmentBySerialNumber(serialNumber);
                if (eq != null)
                {
                    Dealer = eq.Dealer;
                    DealerCode = eq.DealerCode;
                    // Assigning SerialNumber re-enters its setter. The load call in that setter
                    // returns at once because this load still holds the semaphore.
                    SerialNumber = eq.SerialNumber;
                    MachineModel = eq.MachineModel;
                    NameNote = eq.NameNote;
                    MachineType = eq.MachineType;
                    BoundStatus = eq.BoundStatus;
                    Customer = eq.Customer;
                    SubAccount = eq.SubAccount;
                    Country = eq.Country;
                    PostalCode = eq.PostalCode;
                    Address = eq.Address;
                    Contact = eq.Contact;
                    Industry = eq.Industry;
                    SecondHand = eq.SecondHand;
                    PreviousDealer = eq.PreviousDealer;
                    LastEditedBy = eq.LastEditedBy;
                    LastEditedTime = eq.LastEditedTime;
                    CountryCode = eq.CountryCode;
                    WarrantyDate = eq.WarrantyDate;
                    IndustryCode = eq.IndustryCode;
                    CustomerBelonged = eq.CustomerBelonged;

                    Eq_ID = eq.Eq_ID;
                    // When Eq_ID is 0, the record's telemetry fields are not read. Each of them is
                    // shown as a dash, and FuelPercent is set to -1.
                    if (Eq_ID == 0)
                    {
                        ReportTime = "-";
                        BatteryVoltage = "-";
                        EngineSpeed = "-";
                        EngineCoolantTemperature = "-";
                        EngineOilPressure = "-";
                        TotalHour = "-";
                        TotalFuel = "-";
                        PLType = "-";
                        FuelPercent = -1;
                        Status = "-";
                        StatusDes = "-";
                        TodayTotalWorkingHour = "-";
                        TodayTotalFuelConsumption = "-";
                        TodayFuelperHour = "-";
                        Location = "-";
                        LocationTime = "-";
                    }
                    else
                    {
                        ReportTime = eq.ReportTime;
                        // Units are appended to the raw readings. For example, a BatteryVoltage of
                        // 24.1 becomes "24.1V" and an EngineSpeed of 1500 becomes "1500r/min".
                        // TotalHour, TotalFuel and the daily figures are passed through unchanged.
                        BatteryVoltage = eq.BatteryVoltage + "V";
                        EngineSpeed = eq.EngineSpeed + "r/min";
                        EngineCoolantTemperature = eq.EngineCoolantTemperature + "°C";
                        EngineOilPressure = eq.EngineOilPressure + "MPa";
                        TotalHour = eq.TotalHour;
                        TotalFuel = eq.TotalFuel;
                        PLType = eq.PLType;
                        FuelPercent = eq.FuelPercent;
                        Status = eq.Status;
                        StatusDes = eq.StatusDes;
                        TodayTotalWorkingHour = eq.TodayTotalWorkingHour;
                        TodayTotalFuelConsumption = eq.TodayTotalFuelConsumption;
                        TodayFuelperHour = eq.TodayFuelperHour;
                        Location = eq.Location;
                        LocationTime = eq.LocationTime;
                    }


                    OrderType = eq.OrderType;

                    // Users whose profile type is "CQL" see the customer-belonged label and value;
                    // all other users see the sub-account label and value. UserBelonged reads the
                    // CustomerBelonged and SubAccount properties set above, so these lines must
                    // stay after those assignments.
                    UserBelongedTitle = "CQL".Equals(AuthService.I.UserProfile.UserType) ? AppResources.EquipmentCustomerBelonged : AppResources.EquipmentSubAccount;
                    UserBelonged = "CQL".Equals(AuthService.I.UserProfile.UserType) ? CustomerBelonged : SubAccount;

                    // Each entry is copied into a new EquipmentConfiguration with four fields
                    // carried over, then added to the bound list, after whatever the list already
                    // holds. ConfigHasValue is true only when the record has at least one entry.
                    if (eq.EquipmentConfigurations != null && eq.EquipmentConfigurations.Count>0)
                    {
                        foreach (EquipmentConfiguration sd in eq.EquipmentConfigurations)
                        {
                            EquipmentConfiguration ec = new EquipmentConfiguration();
                            ec.Configuration = sd.Configuration;
                            ec.ConfigDesc = sd.ConfigDesc;
                            ec.ConfigurationValue = sd.ConfigurationValue;
                            ec.ConfigValueDesc = sd.ConfigValueDesc;
                            EquipmentConfigurationList.Add(ec);
                        }
                        ConfigHasValue = true;
                    }
                    else
                    {
                        ConfigHasValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed fetch or copy is only logged. The properties keep whatever values they
                // held when the exception was thrown.
                Logger.o.Error(ex);
            }
            finally
            {
                // Runs after a success, a null result and an error alike. The semaphore is
                // released last, so a new load cannot start until the popup has closed.
                IsBusy = false;
                Logger.o.Info("EQUIPMENTDETAIL:PopupRefreshing.Close");
                await PopupRefreshing.Close();
                runningSemaphore.Release();
            }
        }
    }
}
