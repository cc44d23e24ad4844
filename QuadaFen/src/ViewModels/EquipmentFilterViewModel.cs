/*
 * Holds the choices a user makes on an equipment filter page, together with the option lists those
 * choices come from. InitializeAsync fills three picker lists with unchecked MultPickerItem
 * entries: dealers or end customers depending on whether the user's profile type is "CQL", then
 * machine models, then nations. Three commands each open a popup over one of those lists and, once
 * it closes, turn the checked items into comma-separated id and name strings. Location values can
 * also arrive through MessagingCenter messages from MultiPickerViewModel. Second-hand, equipment
 * status and bound status start as "All".
 */
using System;
using System.Collections.Generic;
using QuadaFen.Models;
using System.Threading.Tasks;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Resources;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Xaml.Extensions;
using QuadaFen.Views;
using System.Linq;

namespace QuadaFen.ViewModels
{
    public class EquipmentFilterViewModel : BaseViewModel
    {
        public Command SelectEndCustomerCommand { get; }
        public Command SelectEquipmentModelCommand { get; }
        public Command SelectCountryCommand { get; }
        /// <summary>
        /// Shared by all three select commands. A tap on any of them within 500 ms of the last
        /// accepted tap on any other is therefore ignored.
        /// </summary>
        private DateTime? lastTapTime;

        private int currentPageLevel;
        private readonly EquipmentDataStore equipmentDataStore;
        private readonly FirstLoginDataStore firstLoginDataStore;

        private string searchCriteria;
        private string userTitle;
        private string userId;
        private string userName;
        private string machineModelId;
        private string machineModelName;
        private List<string> machineTypes;
        private string machineType;
        private string secondHand = "All";
        private int totalHoursMin;
        private int totalHoursMax;
        private string equipmentStatus = "All";
        private string status = "";
        private string equipmentBoundStatus = "All";
        private string locationName;
        private string locationCode;

        public string SearchCriteria
        {
            get => searchCriteria;
            set
            {
                // Both null and empty input are stored as null, so an empty box and an untouched
                // box hold the same value.
                if (string.IsNullOrEmpty(value))
                {
                    SetProperty(ref searchCriteria, null);
                }
                else
                {
                    SetProperty(ref searchCriteria, value);
                }
            }
        }
        public string UserTitle
        {
            // Recomputed from the user's profile type on every read: "CQL" users get the dealer
            // label and all others get the customer-name label. Anything set through the setter is
            // replaced on the next read.
            get => userTitle = "CQL".Equals(AuthService.I.UserProfile.UserType) ? AppResources.EquipmentDealer : AppResources.CustomerName;
            set => SetProperty(ref userTitle, value);
        }
        /// <summary>
        /// Holds dealers for "CQL" users and end customers for everyone else. The IsChecked flags
        /// on these items are read after the picker popup closes.
        /// </summary>
        public FullyObservableCollection<MultPickerItem> UserList { get; set; }
        public string UserId
        {
            get => userId;
            set => SetProperty(ref userId, value);
        }
        public string UserName
        {
            get => userName;
            set => SetProperty(ref userName, value);
        }
        public FullyObservableCollection<MultPickerItem> EquipmentModelList { get; set; }
        public string MachineModelId
        {
            get => machineModelId;
            set => SetProperty(ref machineModelId, value);
        }
        public string MachineModelName
        {
            get => machineModelName;
            set => SetProperty(ref machineModelName, value);
        }
        public List<string> MachineTypes
        {
            get => machineTypes;
            set => SetProperty(ref machineTypes, value);
        }
        public string MachineType
        {
            // Built from MachineTypes on every read. For example, a list holding "A" and "B" gives
            // "A,B", and an empty list gives an empty string. The machineType field is not read by
            // this getter.
            get => String.Join(",", MachineTypes.ToArray());
            set => SetProperty(ref machineType, value);
        }
        public string SecondHand 
        { 
            get => secondHand; 
            set => SetProperty(ref secondHand, value); 
        }
        public int TotalHoursMin
        {
            get => totalHoursMin;
            set => SetProperty(ref totalHoursMin, value);
        }
        public int TotalHoursMax
        {
            get => totalHoursMax;
            set => SetProperty(ref totalHoursMax, value);
        }
        public string EquipmentStatus
        {
            get => equipmentStatus;
            set => SetProperty(ref equipmentStatus, value);
        }
        public string Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }
        public string EquipmentBoundStatus
        {
            get => equipmentBoundStatus;
            set => SetProperty(ref equipmentBoundStatus, value);
        }
        public string LocationName
        {
            get => locationName;
            set
            {
                SetProperty(ref locationName, value);
            }
        }
        public string LocationCode
        {
            get => locationCode;
            set
            {
                SetProperty(ref locationCode, value); 
            }
        }
        /// <summary>
        /// Filled with nations during initialization. OnSelectCountryCommand reads the checked
        /// entries after its popup closes.
        /// </summary>
        public FullyObservableCollection<MultPickerItem> CountryList { get; set; }

        /// <summary>
        /// Creates its own data store instances, the empty lists and the three commands, then
        /// starts loading the lists before registering for picker messages.
        /// </summary>
        public EquipmentFilterViewModel()
        {
            Logger.o.Info($"EquipmentFilterViewModel");
            equipmentDataStore = new EquipmentDataStore();
            firstLoginDataStore = new FirstLoginDataStore();
            this.MachineTypes = new List<string>();
            this.UserList = new FullyObservableCollection<MultPickerItem>();
            this.EquipmentModelList = new FullyObservableCollection<MultPickerItem>();
            this.CountryList = new FullyObservableCollection<MultPickerItem>();
            SelectEndCustomerCommand = new Command(OnSelectEndCustomerCommand);
            SelectEquipmentModelCommand = new Command(OnSelectEquipmentModelCommand);
            SelectCountryCommand = new Command(OnSelectCountryCommand);

            Initialization = InitializeAsync();

            //Subscribe the result from MultiPickerView
            MessagingCenter.Subscribe<MultiPickerViewModel, string>(
                this,
                nameof(MultiPickerViewModel.SetValue),
                (sender, value) =>
                {
                    // Runs whenever MultiPickerViewModel sends its SetValue message with a string;
                    // the string becomes the displayed location name.
                    LocationName = value;
                });
            // The SetLocationCode message supplies the matching code. OnSelectCountryCommand later
            // overwrites both location values from CountryList's checked items.
            MessagingCenter.Subscribe<MultiPickerViewModel, string>(
                this,
                nameof(MultiPickerViewModel.SetLocationCode),
                (sender, value) =>
                {
                    LocationCode = value;
                });
        }

        public Task Initialization { get; private set; }
        /// <summary>
        /// Awaits each fetch in turn, so the lists fill one after another. A null response leaves
        /// its list empty and the next fetch still runs. Nothing here catches exceptions, so a
        /// throwing fetch ends the method and faults Initialization.
        /// </summary>
        private async Task InitializeAsync()
        {
            Logger.o.Info($"EquipmentFilterViewModel.InitializeAsync");

            if ("CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                IEnumerable<Dealer> dealerResponse = await equipmentDataStore.GetDealerList();
                if (dealerResponse != null)
                {
                    foreach (Dealer de in dealerResponse)
                    {
                        MultPickerItem item = new MultPickerItem { IsChecked = false, IsVisible = true, Id = de.Id, Text = de.DealerName, ReferredObject = de };
                        this.UserList.Add(item);
                    }
                }
            }
            else
            {
                IEnumerable<EndCustomer> endCustomerResponse = await equipmentDataStore.GetEndCustomerList();
                if (endCustomerResponse != null)
                {
                    foreach (EndCustomer ec in endCustomerResponse)
                    {
                        MultPickerItem item = new MultPickerItem { IsChecked = false, IsVisible = true, Id = ec.Id, Text = ec.EndCustomerName, ReferredObject = ec };
                        this.UserList.Add(item);
                    }
                }
            }

            IEnumerable<EquipmentModel> equipmentResponse = await equipmentDataStore.GetEquipmentTypeList();
            if (equipmentResponse != null)
            {
                foreach (EquipmentModel ed in equipmentResponse)
                {
                    MultPickerItem item = new MultPickerItem { IsChecked = false, IsVisible = true, Id = ed.Id, Text = ed.EquipmentModelName, ReferredObject = ed };
                    this.EquipmentModelList.Add(item);
                }
            }

            IEnumerable<Nation> nationResponse = await firstLoginDataStore.GetNationList(1);
            if (nationResponse != null)
            {
                foreach (Nation c in nationResponse)
                {
                    MultPickerItem item = new MultPickerItem { IsChecked = false, IsVisible = true, Id = c.Id, Text = c.NationName, ReferredObject = c };
                    this.CountryList.Add(item);
                }
            }
        }

        /// <summary>
        /// After the debounce check it awaits the popup, then rebuilds UserId and UserName from the
        /// checked items. For example, checked items with ids 3 and 7 named A and B give "3,7" and
        /// "A,B". With nothing checked, both become empty strings.
        /// </summary>
        private async void OnSelectEndCustomerCommand(object obj)
        {
            Logger.o.Info($"EquipmentFilterViewModel.OnSelectEndCustomerCommand");
            if (lastTapTime != null)
            {
                // Suppose a tap at time t is accepted. A tap at t+300 ms is rejected because t+500
                // ms is still later than now, while a tap at t+600 ms passes. lastTapTime is
                // updated only for accepted taps.
                if (((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;

            await PopupMultiPicker.DisplayAsync(UserList, AppResources.EquipmentFilterSelectEndCustomer);

            UserId = String.Join(",", this.UserList.Where(a => a.IsChecked).Select(a => a.Id));
            UserName = String.Join(",", this.UserList.Where(a => a.IsChecked).Select(a => a.Text));
        }

        private async void OnSelectEquipmentModelCommand(object obj)
        {
            Logger.o.Info($"EquipmentFilterViewModel.OnSelectEquipmentModelCommand");
            if (lastTapTime != null)
            {
                if (((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;

            await PopupMultiPicker.DisplayAsync(EquipmentModelList, AppResources.EquipmentFilterSelectMachineModel);

            // Built the same way as the user selection, but from the machine model list, so it
            // reflects the state of every item once the popup has closed.
            MachineModelId = String.Join(",", this.EquipmentModelList.Where(a => a.IsChecked).Select(a => a.Id));
            MachineModelName = String.Join(",", this.EquipmentModelList.Where(a => a.IsChecked).Select(a => a.Text));
        }

        private async void OnSelectCountryCommand(object obj)
        {
            Logger.o.Info($"EquipmentFilterViewModel.OnSelectCountryCommand");
            if (lastTapTime != null)
            {
                if (((DateTime)lastTapTime).AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;

            await PopupCountryPicker.DisplayAsync(CountryList, AppResources.EquipmentCountry);

            // LocationCode is emptied before the new joined value is assigned. The checked
            // countries then define both location values, replacing anything the MessagingCenter
            // handlers set.
            LocationCode = "";
            LocationCode = String.Join(",", this.CountryList.Where(a => a.IsChecked).Select(a => a.Id));
            LocationName = String.Join(",", this.CountryList.Where(a => a.IsChecked).Select(a => a.Text));
        }

        public void OnAppearing()
        {
            // Records how many pages are on the Shell navigation stack when this page appears.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }
        public void OnDisAppearing()
        {
        }
    }
}
