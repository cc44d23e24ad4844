/*
 * Backs a location picker in two ways: it filters and bulk-checks a caller-supplied list of
 * MultPickerItem for display, and it fetches province, city or county lists from
 * FirstLoginDataStore, shows them in a popup and reports the checked entries. Search text sets
 * each item's IsVisible, and RefreshDisplayedList then brings DisplayedItems in line with those
 * flags. Each Select*Command rebuilds its list and passes a 500 ms tap throttle kept in the shared
 * lastTapTime. It then closes the top popup, shows the matching picker, joins the checked Ids and
 * Texts into LocationCode and LocationName, and broadcasts both through MessagingCenter. Every
 * instance listens for the "SetValue" broadcast and copies it into LocationName.
 */
using Rg.Plugins.Popup.Services;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    class MultiPickerViewModel : BaseViewModel
    {
        /// <summary>
        /// Names of the MessagingCenter messages this view model sends with the chosen location.
        /// </summary>
        public const string SetValue = "SetValue";
        /// <summary>
        /// The Subscribe and Send calls in this class spell both names as literals with the same
        /// text, so editing a constant alone does not change the messages sent or received.
        /// </summary>
        public const string SetLocationCode = "SetLocationCode";

        /// <summary>
        /// Holds the caller's collection itself, not a copy, so check marks set here are seen by
        /// whoever passed it in, and DisplayedItems only ever holds items taken from it.
        /// </summary>
        readonly FullyObservableCollection<MultPickerItem> AllItems;
        public FullyObservableCollection<MultPickerItem> DisplayedItems { get; set; }
        public Command ToggleItemCommand { get; }
        public Command SelectAllCommand { get; }
        public Command SelectNoneCommand { get; }
        /// <summary>
        /// Time the last Select*Command got past the tap throttle, shared by the province, city and
        /// county commands, so a tap on any of them within 500 ms of the previous one stops short
        /// of the popup; null until the first command gets that far.
        /// </summary>
        private DateTime? lastTapTime;
        public FullyObservableCollection<MultPickerItem> ProvinceList { get; set; }
        public FullyObservableCollection<MultPickerItem> CityList { get; set; }
        public FullyObservableCollection<MultPickerItem> CountyList { get; set; }
        public Command SelectProvinceCommand { get; }
        public Command SelectCityCommand { get; }
        public Command SelectCountyCommand { get; }
        private readonly FirstLoginDataStore firstLoginDataStore;

        private string locationCode;
        public string LocationCode
        {
            get => locationCode;
            set { SetProperty(ref locationCode, value); }
        }

        private string locationName;
        public string LocationName
        {
            get => locationName;
            set { SetProperty(ref locationName, value); }

        }

        private string searchCriteria;
        public string SearchCriteria
        {
            get => searchCriteria;
            // OnSearchCriteriaChanged runs on every assignment, whatever SetProperty does with an
            // equal value.
            set
            {
                SetProperty(ref searchCriteria, value);
                OnSearchCriteriaChanged(value);
            }
        }
        /// <summary>
        /// The commands and the three location lists are created before RefreshDisplayedList runs,
        /// which fills DisplayedItems with the items already marked visible in the supplied
        /// collection.
        /// </summary>
        public MultiPickerViewModel(FullyObservableCollection<MultPickerItem> allItemsWithSelection)
        {
            Logger.o.Info("MultiPickerViewModel()");
            firstLoginDataStore = new FirstLoginDataStore();
            ToggleItemCommand = new Command<MultPickerItem>(OnToggleItemCommand);
            SelectAllCommand = new Command(OnSelectAllCommand);
            SelectNoneCommand = new Command(OnSelectNoneCommand);
            AllItems = allItemsWithSelection;

            SelectProvinceCommand = new Command(OnSelectProvinceCommand);
            SelectCityCommand = new Command(OnSelectCityCommand);
            SelectCountyCommand = new Command(OnSelectCountyCommand);


            ProvinceList = new FullyObservableCollection<MultPickerItem>();
            CityList = new FullyObservableCollection<MultPickerItem>();
            CountyList = new FullyObservableCollection<MultPickerItem>();

            DisplayedItems = new FullyObservableCollection<MultPickerItem>();

            RefreshDisplayedList();
            // No source filter is given, so a "SetValue" from any MultiPickerViewModel, this one
            // included, overwrites LocationName; each select command below therefore also hears
            // its own broadcast, which sets LocationName to the value it already holds.
            MessagingCenter.Subscribe<MultiPickerViewModel, string>(this, "SetValue", (sender, value) =>
            {
                LocationName = value;
            });
        }

        private void OnSelectAllCommand(object obj)
        {
            Logger.o.Info("MultiPickerViewModel.OnSelectAllCommand");
            foreach (var aItem in AllItems)
            {
                aItem.IsChecked = true;
            }
            // Checking does not change IsVisible, so this refresh only re-syncs DisplayedItems
            // with the current filter.
            RefreshDisplayedList();
        }

        private void OnSelectNoneCommand(object obj)
        {
            Logger.o.Info("MultiPickerViewModel.OnSelectNoneCommand");
            foreach (var aItem in AllItems)
            {
                aItem.IsChecked = false;
            }
            RefreshDisplayedList();
        }

        /// <summary>
        /// Works in two passes: first it appends visible items from AllItems that DisplayedItems
        /// lacks, then it removes any that are now hidden. Items that reappear go to the end, so
        /// with AllItems A, B, C, filtering down to C and then clearing the search leaves the order
        /// C, A, B.
        /// </summary>
        private void RefreshDisplayedList()
        {
            Logger.o.Info("MultiPickerViewModel.RefreshDisplayedList");

            for (int i = 0; i < AllItems.Count(); i++)
            {
                var item = AllItems.ElementAt(i);
                if (item.IsVisible == true && !DisplayedItems.Contains(item))
                {
                    DisplayedItems.Add(item);
                }
            }
            for (int i = 0; i < DisplayedItems.Count; i++)
            {
                var item = DisplayedItems.ElementAt(i);
                if (item.IsVisible == false)
                {
                    DisplayedItems.Remove(item);
                    // Step back after a removal so the item that slid into index i is checked too;
                    // without this the item right after each removed one would be skipped.
                    i--;
                }
            }
        }
        /// <summary>
        /// Empty or null text shows everything; otherwise checked items always stay visible and
        /// unchecked ones stay only if their Text contains the text, ignoring case. For example the
        /// search "FIELD" keeps an unchecked "Northfield", since both sides are lowered before the
        /// match.
        /// </summary>
        private void OnSearchCriteriaChanged(string criteria)
        {
            Logger.o.Info("MultiPickerViewModel.OnSearchCriteriaChanged");
            if (criteria == null || criteria.Length == 0)
            {
                foreach (var item in AllItems)
                {
                    item.IsVisible = true;
                }
            }
            else
            {
                foreach (var item in AllItems)
                {
                    if (item.IsChecked == true)
                    {
                        item.IsVisible = true;
                    }
                    else
                    {
                        item.IsVisible = item.Text.ToLower().Contains(criteria.ToLower());
                    }
                }
            }
            RefreshDisplayedList();
        }
        /// <summary>
        /// Flips the check mark only; visibility and DisplayedItems are left alone, so an item
        /// unchecked under an active search stays listed until the search changes.
        /// </summary>
        private void OnToggleItemCommand(MultPickerItem item)
        {
            item.IsChecked = !item.IsChecked;
        }

        /// <summary>
        /// obj is passed on as the query only when it is a string, otherwise null is passed. The
        /// list is cleared and refilled, every entry unchecked and visible, before the throttle is
        /// checked, so a throttled tap still replaces ProvinceList.
        /// </summary>
        async void OnSelectProvinceCommand(object obj)
        {
            Logger.o.Info("MultPickerViewModel.OnSelectProvinceCommand" + obj?.ToString());
            ProvinceList.Clear();
            var provinceList = await firstLoginDataStore.GetProvinceList(obj as string, 1);
            if (provinceList != null)
            {
                foreach (var province in provinceList)
                {
                    var pro = new MultPickerItem()
                    {
                        IsChecked = false,
                        IsVisible = true,
                        Id = province.Id,
                        Text = province.ProvinceName,
                        ReferredObject = province,
                    };
                    ProvinceList.Add(pro);
                }
            }

            //防連點
            if (lastTapTime != null)
            {
                DateTime newTime = (DateTime)lastTapTime;
                // Within 500 ms of the last tap that got through, return here: no popup, no change
                // to LocationCode or LocationName and no messages.
                if (newTime.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            /// 彈窗
            if (ProvinceList.Count() > 0)
            {
                // PopAsync(true) closes the popup now on top, with animation, before the province
                // picker opens; with an empty list neither call is made.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                await PopupProvincePicker.DisplayAsync(ProvinceList, AppResources.Province);
            }
            // Joins the Ids of checked entries with commas, so checked Ids 3 and 7 give "3,7";
            // with nothing checked or an empty list both values become empty strings and are still
            // broadcast.
            LocationCode = String.Join(",", ProvinceList.Where(a => a.IsChecked).Select(a => a.Id));
            LocationName = String.Join(",", ProvinceList.Where(a => a.IsChecked).Select(a => a.Text));
            // SetLocationCode goes out before SetValue, so listeners receive the code first.
            MessagingCenter.Send(this, "SetLocationCode", this.LocationCode);
            MessagingCenter.Send(this, "SetValue", this.LocationName);
        }
        /// <summary>
        /// Same flow as the province command, with GetCityList and PopupCityPicker feeding
        /// CityList.
        /// </summary>
        async void OnSelectCityCommand(object obj)
        {
            Logger.o.Info("MultPickerViewModel.OnSelectCityCommand" + obj?.ToString());
            CityList.Clear();
            var cityList = await firstLoginDataStore.GetCityList(obj as string, 1);
            if (cityList != null)
            {
                foreach (var city in cityList)
                {
                    var c = new MultPickerItem()
                    {
                        IsChecked = false,
                        IsVisible = true,
                        Id = city.Id,
                        Text = city.CityName,
                        ReferredObject = city,
                    };
                    CityList.Add(c);
                }
            }

            //防連點
            if (lastTapTime != null)
            {
                DateTime newTime = (DateTime)lastTapTime;
                if (newTime.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            /// 彈窗
            if (CityList.Count() > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                await PopupCityPicker.DisplayAsync(CityList, AppResources.City);
            }
            LocationCode = String.Join(",", CityList.Where(a => a.IsChecked).Select(a => a.Id));
            LocationName = String.Join(",", CityList.Where(a => a.IsChecked).Select(a => a.Text));
            MessagingCenter.Send(this, "SetLocationCode", this.LocationCode);
            MessagingCenter.Send(this, "SetValue", this.LocationName);

        }
        /// <summary>
        /// Same flow as the province command, with GetCountyList and PopupCountyPicker feeding
        /// CountyList.
        /// </summary>
        async void OnSelectCountyCommand(object obj)
        {
            Logger.o.Info("MultPickerViewModel.OnSelectCountyCommand" + obj?.ToString());
            CountyList.Clear();
            var countyList = await firstLoginDataStore.GetCountyList(obj as string, 1);
            if (countyList != null)
            {
                foreach (var county in countyList)
                {
                    var c = new MultPickerItem()
                    {
                        IsChecked = false,
                        IsVisible = true,
                        Id = county.Id,
                        Text = county.CountyName,
                        ReferredObject = county,
                    };
                    CountyList.Add(c);
                }
            }

            //防連點
            if (lastTapTime != null)
            {
                DateTime newTime = (DateTime)lastTapTime;
                if (newTime.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }

            lastTapTime = DateTime.Now;
            /// 彈窗
            if (CountyList.Count() > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                await PopupCountyPicker.DisplayAsync(CountyList, AppResources.County);
            }
            // LocationCode passes through the empty string before taking the joined county Ids.
            LocationCode = "";
            LocationCode = String.Join(",", CountyList.Where(a => a.IsChecked).Select(a => a.Id));
            LocationName = String.Join(",", CountyList.Where(a => a.IsChecked).Select(a => a.Text));
            MessagingCenter.Send(this, "SetLocationCode", this.LocationCode);
            MessagingCenter.Send(this, "SetValue", this.LocationName);
        }
    }
}
